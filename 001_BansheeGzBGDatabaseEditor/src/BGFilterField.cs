/*
 * Draws an on/off name filter in the editor and applies it to a list of entities. Gui shows a
 * label that turns red while text is present, a search field and a Clear button; typing stores the
 * text in Value and calls the optional changed callback. Filter then keeps only the entities whose
 * Name contains that text.
 */
using System;
using System.Collections.Generic;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
	public class BGFilterField<T> : BGView
		where T : BGEntity
	{
		public string Value;

		private readonly GUIStyle labelActiveStyle;
		private readonly GUIStyle labelStyle;
		private readonly string tooltip;
		private readonly string name;
		private readonly long labelWidth;
		private readonly long fieldWidth;
		private readonly Action changed;
		private GUIStyle fieldStyle;

		public BGFilterField(string name, string tooltip, long labelWidth, long fieldWidth, Action changed = null)
		{
			this.tooltip = tooltip;
			this.name = name;
			this.labelWidth = labelWidth;
			this.fieldWidth = fieldWidth;
			this.changed = changed;
			
			labelActiveStyle=new GUIStyle {normal = {textColor = Color.red}};
			labelStyle = new GUIStyle();
		}

		public bool On => !string.IsNullOrEmpty(Value);

		public override void Gui()
		{
			BGEditorUtility.Assign(ref fieldStyle, () => new GUIStyle("SearchTextField"));
			BGEditorUtility.Horizontal(new GUIStyle("Box"), () =>
			{
				if (string.IsNullOrEmpty(Value))
					EditorGUILayout.LabelField(new GUIContent(name + "[off]:", tooltip), labelStyle, GUILayout.Width(labelWidth));
				else
					EditorGUILayout.LabelField(new GUIContent(name + " [on]:", tooltip), labelActiveStyle, GUILayout.Width(labelWidth));

				string v = EditorGUILayout.TextField(Value, fieldStyle, GUILayout.Width(fieldWidth));
				// The callback runs only when the edited text differs from Value; the Clear button
				// below sets Value without calling it.
				if (!string.Equals(Value, v))
				{
					Value = v;
					changed?.Invoke();
				}

				using (BGUsingEditor.DisableGUI(string.IsNullOrEmpty(Value)))
				{
					if (BGEditorUtility.Button("Clear"))
					{
						Value = null;
						// Dropping keyboard focus lets the search field redraw empty instead of
						// keeping its own edit text.
						GUIUtility.keyboardControl = 0;
					}
				}
			});
		}

		public List<T> Filter(List<T> list)
		{
			if (!On) return list;

			if (string.IsNullOrEmpty(Value)) return list;

			// Entities with a null or empty Name are dropped; matching is a case-insensitive
			// ordinal substring test, so "ab" keeps "CrAB".
			return list.FindAll(entity => !string.IsNullOrEmpty(entity.Name) && entity.Name.IndexOf(Value, StringComparison.OrdinalIgnoreCase) >= 0);
		}
	}
}
