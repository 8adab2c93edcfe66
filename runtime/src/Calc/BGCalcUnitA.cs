using System;
using System.Collections.Generic;
using UnityEngine;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// A node of a calc graph
    /// </summary>
    public interface BGCalcUnitI
    {
        BGCalcGraph Graph { get; }
        string Title { get; }
        Vector2 Position { get; set; }

        List<BGCalcPortI> Ports { get; }
        List<BGCalcControlInputI> InControls { get; }
        List<BGCalcValueInputI> InValues { get; }
        List<BGCalcControlOutputI> OutControls { get; }
        List<BGCalcValueOutputI> OutValues { get; }
        BGCalcPortI FindPort(string id);

        /// <summary>the unit's own variables (its settings)</summary>
        BGCalcVarLiteContainer GetVars(bool createIfMissing);

        /// <summary>label of a variable the editor shows on the node (null: not shown)</summary>
        string GetPublicVarLabel(byte varId);
    }

    /// <summary>
    /// A unit that sets its variables after it is created by its parameterless constructor (editor's node menu)
    /// </summary>
    public interface BGCalcUnitInitializable
    {
        void Init();
    }

    /// <summary>
    /// Puts a unit into the editor's node menu: name is the menu path ("Math/Int/Add"); hidden units are not listed
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class BGCalcUnitDefinitionAttribute : Attribute
    {
        public readonly string name;
        public bool hidden;

        public BGCalcUnitDefinitionAttribute(string name)
        {
            this.name = name;
        }
    }

    /// <summary>
    /// Base of all units. A unit builds its ports in Definition (called when it joins a graph and again
    /// when its settings change the ports); its settings are unit variables, saved with the graph.
    /// Every unit needs a public parameterless constructor.
    /// </summary>
    public abstract class BGCalcUnitA : BGCalcUnitI
    {
        private BGCalcGraph graph;
        private Vector2 position;
        private BGCalcVarLiteContainer vars;

        private readonly List<BGCalcPortI> ports = new List<BGCalcPortI>();
        private readonly List<BGCalcControlInputI> inControls = new List<BGCalcControlInputI>();
        private readonly List<BGCalcValueInputI> inValues = new List<BGCalcValueInputI>();
        private readonly List<BGCalcControlOutputI> outControls = new List<BGCalcControlOutputI>();
        private readonly List<BGCalcValueOutputI> outValues = new List<BGCalcValueOutputI>();

        /// <summary>id within the graph</summary>
        public byte Id { get; internal set; }

        public BGCalcGraph Graph => graph;

        public abstract string Title { get; }

        public Vector2 Position
        {
            get => position;
            set
            {
                if (position.Equals(value)) return;
                position = value;
                FireChange();
            }
        }

        public List<BGCalcPortI> Ports => new List<BGCalcPortI>(ports);
        public List<BGCalcControlInputI> InControls => inControls;
        public List<BGCalcValueInputI> InValues => inValues;
        public List<BGCalcControlOutputI> OutControls => outControls;
        public List<BGCalcValueOutputI> OutValues => outValues;

        /// <summary>the repo the unit's database objects are in</summary>
        protected BGRepo Repo => graph?.Repo ?? BGRepo.I;

        internal void SetPositionSilently(Vector2 value) => position = value;

        internal void InitInGraph(BGCalcGraph graph)
        {
            this.graph = graph;
            foreach (var port in ports) ((BGCalcPortA) port).DisconnectAll(false);
            ports.Clear();
            inControls.Clear();
            inValues.Clear();
            outControls.Clear();
            outValues.Clear();
            Definition();
        }

        /// <summary>creates the ports</summary>
        protected abstract void Definition();

        public BGCalcPortI FindPort(string id)
        {
            foreach (var port in ports)
                if (port.Id == id)
                    return port;
            return null;
        }

        public virtual string GetPublicVarLabel(byte varId) => null;

        internal void FireChange() => graph?.FireChange();

        public override string ToString() => Title;

        //================================================================================================
        //                                              Ports
        //================================================================================================
        protected BGCalcControlInput ControlInput(string id, string name, Func<BGCalcFlowContext, BGCalcControlOutputI> action) => AddPort(new BGCalcControlInput(this, id, name, action), inControls);

        protected BGCalcControlOutput ControlOutput(string id, string name) => AddPort(new BGCalcControlOutput(this, id, name), outControls);

        protected BGCalcValueInput ValueInput(BGCalcTypeCode typeCode, string id, string name, bool supportDefaultValue = true) =>
            AddPort(new BGCalcValueInput(this, id, name, typeCode, supportDefaultValue), inValues);

        protected BGCalcValueOutput ValueOutput(BGCalcTypeCode typeCode, string id, string name, Func<BGCalcFlowContext, object> getter) =>
            AddPort(new BGCalcValueOutput(this, id, name, typeCode, getter), outValues);

        /// <summary>a port not in the port lists yet (added by AddPortLater)</summary>
        protected BGCalcValueInput ValueInputDetached(BGCalcTypeCode typeCode, string id, string name, bool supportDefaultValue = true) =>
            new BGCalcValueInput(this, id, name, typeCode, supportDefaultValue);

        protected void AddValueInput(BGCalcValueInput port) => AddPort(port, inValues);

        private TPort AddPort<TPort, TList>(TPort port, List<TList> list) where TPort : BGCalcPortA, TList
        {
            if (FindPort(port.Id) != null) throw new BGException("Unit $ already has a port with id $", Title, port.Id);
            ports.Add(port);
            list.Add(port);
            return port;
        }

        /// <summary>removes the port and its links</summary>
        protected void RemovePort(BGCalcPortI port)
        {
            if (port == null || !ports.Remove(port)) return;
            ((BGCalcPortA) port).DisconnectAll(false);
            if (port is BGCalcControlInputI ci) inControls.Remove(ci);
            if (port is BGCalcControlOutputI co) outControls.Remove(co);
            if (port is BGCalcValueInputI vi) inValues.Remove(vi);
            if (port is BGCalcValueOutputI vo) outValues.Remove(vo);
        }

        /// <summary>removes the ports and their links</summary>
        protected void RemovePorts(params BGCalcPortI[] portsToRemove)
        {
            foreach (var port in portsToRemove) RemovePort(port);
        }

        /// <summary>the one of the four source inputs the source chooses</summary>
        protected static BGCalcValueInput SourceInput(BGCalcUnitSourceEnum source, BGCalcValueInput objectInput, BGCalcValueInput indexInput, BGCalcValueInput idInput,
            BGCalcValueInput nameInput)
        {
            switch (source)
            {
                case BGCalcUnitSourceEnum.Entity: return objectInput;
                case BGCalcUnitSourceEnum.Index: return indexInput;
                case BGCalcUnitSourceEnum.Id: return idInput;
                case BGCalcUnitSourceEnum.Name: return nameInput;
                default: throw new ArgumentOutOfRangeException();
            }
        }

        //================================================================================================
        //                                              Variables
        //================================================================================================
        public BGCalcVarLiteContainer GetVars(bool createIfMissing)
        {
            if (vars == null && createIfMissing) vars = new BGCalcVarLiteContainer(OnVarChangedInternal);
            return vars;
        }

        public BGCalcVarLite GetVar(byte id) => vars?.GetVar(id);

        protected object GetVarValue(byte id) => vars?.GetVar(id)?.Value;

        protected T GetVarValue<T>(byte id, T defaultValue = default)
        {
            var value = GetVarValue(id);
            return value == null ? defaultValue : (T) value;
        }

        protected void SetVarValue(byte id, BGCalcTypeCode typeCode, object value) => GetVars(true).SetVar(id, typeCode, value);

        private void OnVarChangedInternal(BGCalcVarLite variable)
        {
            if (graph != null) OnVarChanged(variable.Id);
            FireChange();
        }

        /// <summary>a unit variable was changed from outside (the editor)</summary>
        protected virtual void OnVarChanged(byte varId)
        {
        }

        //================================================================================================
        //                                              Flow helpers
        //================================================================================================
        /// <summary>an exception with the unit's title under key "u"</summary>
        protected BGException Error(string message, params object[] parameters)
        {
            var e = new BGException(message, parameters);
            e.Data["u"] = Title;
            return e;
        }
    }
}
