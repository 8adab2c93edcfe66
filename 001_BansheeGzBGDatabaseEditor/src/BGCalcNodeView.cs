/*
 * Builds the GraphView node for one calculation unit. The constructor takes its title and position
 * from the unit. It then fills the input container with an editable row for each public variable,
 * followed by one port view per control and value port. Subclasses override Title, IsDelayed and
 * Release, and use the protected helpers together with FindPort and FindPorts to rebuild ports
 * when their unit changes. Port lookups walk only the direct children of inputContainer and then
 * outputContainer, skipping non-port elements such as the variable rows.
 */
using System;
using System.Collections.Generic;
using UnityEditor.Experimental.GraphView;
using UnityEngine;
using UnityEngine.UIElements;

namespace BansheeGz.BGDatabase.Editor
{
	public class BGCalcNodeView : UnityEditor.Experimental.GraphView.Node
	{
		private readonly BGCalcUnitI unit;
		private readonly BGCalcGraphView graph;

		public BGCalcUnitI Unit => unit;

		public BGCalcGraphView Graph => graph;

		protected virtual string Title => unit.Title;

		public BGCalcNodeView(BGCalcGraphView graph, BGCalcUnitI unit)
		{
			this.graph = graph;
			this.unit = unit;
			UseDefaultStyling();

			//title
			title = Title;

			//position
			SetPosition(new Rect(unit.Position, Vector2.one));

			//ports
			AddPublicVars();
			// Runs after AddPublicVars, so variable rows sit above the input ports in
			// inputContainer.
			AddPorts();

			MarkDirtyRepaint();
		}

		/// <summary>
		/// Control ports are added before value ports, so in each container the control ports come
		/// first.
		/// </summary>
		protected void AddPorts()
		{
			AddPorts(true, unit.InControls);
			AddPorts(true, unit.InValues);
			AddPorts(false, unit.OutControls);
			AddPorts(false, unit.OutValues);
		}

		//vars
		protected void AddPublicVars()
		{
			// Nothing is added when GetVars(false) is null or empty. A variable gets a row only if
			// its type code supports a default value and the unit returns a non-null label for it;
			// a null label hides it.
			if (unit.GetVars(false)==null || unit.GetVars(false).Count == 0) return;
			for (int i = 0; i < unit.GetVars(false).Count; i++)
			{
				BGCalcVarLite variable = unit.GetVars(false).Variables[i];
				//no default value- no control
				if (!variable.TypeCode.SupportDefaultValue) continue;

				string label;
				if ((label = unit.GetPublicVarLabel(variable.Id)) == null) continue;

				AddPublicVar(label, variable);
			}
		}

		protected void AddPublicVar(string label, BGCalcVarLite variable)
		{
			// The row is named after the variable id, for example id 3 gives "3", so
			// RemovePublicVar can find it again with Q.
			VisualElement element = new VisualElement
			{
				style =
				{
					flexDirection = FlexDirection.Row,
					marginLeft = 10
				},
				name = variable.Id.ToString()
			};
			element.Add(new Label(label) { style = { marginTop = 4 } });
			
			// Edits in the control are written straight back to variable.Value through the
			// callback; the IsDelayed result is passed through to the control factory.
			VisualElement control = BGCalcTypeCodeControlFactory.Create(variable.TypeCode, variable.Value, o=>variable.Value = o, IsDelayed(variable));
			element.Add(control);
			inputContainer.Add(element);
		}

		/// <summary>
		/// Returns false for every variable here; subclasses override it per variable.
		/// </summary>
		protected virtual bool IsDelayed(BGCalcVarLite variable)
		{
			return false;
		}

		protected void RemovePublicVar(byte varId)
		{
			// Q looks the row up by the name given in AddPublicVar; if no such row exists, nothing
			// changes.
			VisualElement element = inputContainer.Q(varId.ToString());
			if (element==null) return;
			inputContainer.Remove(element);
			MarkDirtyRepaint();
		}


		protected void AddPorts<T>(bool inbound, List<T> ports) where T : BGCalcPortI
		{
			if (inbound)
			{
				foreach (T port in ports)
				{
					AddInputPort(port);
				}
			}
			else
			{
				foreach (T port in ports)
				{
					AddOutputPort(port);
				}
			}
		}


		//port: index <0 appends port to the end, >0 inserts it at index
		public void AddOutputPort<T>(T port, int index = -1) where T : BGCalcPortI
		{
			BGCalcPortView portView = new BGCalcPortView(this, port);
			// Only negative indexes append; zero takes the Insert branch and places the port
			// first.
			if (index < 0)
			{
				outputContainer.Add(portView);
			}
			else
			{
				outputContainer.Insert(index, portView);
			}
		}

		public void AddInputPort<T>(T port, int index = -1) where T : BGCalcPortI
		{
			BGCalcPortView portView = new BGCalcPortView(this, port);
			if (index < 0)
			{
				inputContainer.Add(portView);
			}
			else
			{
				inputContainer.Insert(index, portView);
			}
		}

		/// <summary>
		/// Input ports are searched before output ports, and the first match wins. A null filter
		/// matches the first port view found; null is returned when nothing matches.
		/// </summary>
		public BGCalcPortView FindPort(Predicate<BGCalcPortView> filter)
		{
			BGCalcPortView result;
			return FindPort(inputContainer, filter, out result)
				? result
				: FindPort(outputContainer, filter, out result)
					? result
					: null;
		}

		/// <summary>
		/// Collects input matches and then output matches in child order into a new list, which may
		/// be empty.
		/// </summary>
		public List<BGCalcPortView> FindPorts(Predicate<BGCalcPortView> filter)
		{
			List<BGCalcPortView> result=new List<BGCalcPortView>();
			FindPorts(inputContainer, filter, result);
			FindPorts(outputContainer, filter, result);
			return result;
		}

		private static void FindPorts(VisualElement container, Predicate<BGCalcPortView> filter, List<BGCalcPortView> result)
		{
			for (int i = 0; i < container.childCount; i++)
			{
				VisualElement visualElement = container[i];

				BGCalcPortView portView = visualElement as BGCalcPortView;
				if (portView == null) continue;

				if (filter != null && !filter(portView)) continue;
				result.Add(portView);
			}
		}

		private static bool FindPort(VisualElement container, Predicate<BGCalcPortView> filter, out BGCalcPortView findPort)
		{
			for (int i = 0; i < container.childCount; i++)
			{
				VisualElement visualElement = container[i];

				BGCalcPortView port = visualElement as BGCalcPortView;
				if (port == null) continue;

				if (filter != null && !filter(port)) continue;
				findPort = port;
				return true;

			}

			findPort = null;
			return false;
		}

		public override string ToString()
		{
			return Unit.Title+" "+base.ToString();
		}


		/// <summary>
		/// Does nothing here; subclasses use it to unhook the unit event handlers they attached in
		/// their constructors.
		/// </summary>
		public virtual void Release()
		{
		}
	}
}
