using System;
using System.Collections.Generic;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Kind of a port. Each kind has two names: by direction (In, Out, InValue, OutValue) and by the
    /// side a link is kept on (a control output links To a control input, a value input links To a
    /// value output; control inputs and value outputs are the Direct ends).
    /// </summary>
    public enum BGCalcPortTypeEnum
    {
        /// <summary>control input</summary>
        In = 0,
        ToDirectInput = 0,

        /// <summary>control output (links to one control input)</summary>
        Out = 1,
        ToControlInput = 1,

        /// <summary>value input (links to one value output)</summary>
        InValue = 2,
        ToValueInput = 2,

        /// <summary>value output</summary>
        OutValue = 3,
        FromDirectOutput = 3,
    }

    /// <summary>
    /// A port of a unit
    /// </summary>
    public interface BGCalcPortI
    {
        /// <summary>id, unique within the unit</summary>
        string Id { get; }

        string Name { get; }
        BGCalcUnitI Unit { get; }
        BGCalcPortTypeEnum PortType { get; }
        BGCalcTypeCode TypeCode { get; }
        Type Type { get; }
        bool IsInput { get; }

        /// <summary>Can the port have one link only?</summary>
        bool IsSingle { get; }

        bool IsConnected { get; }
        List<BGCalcPortI> ConnectedPorts { get; }
        bool CanConnectTo(BGCalcPortI port);
        void Connect(BGCalcPortI port, bool fireEvents);
        void Disconnect(BGCalcPortI port, bool fireEvents);
    }

    public interface BGCalcControlInputI : BGCalcPortI
    {
        /// <summary>Runs the unit from this input and returns the output the flow goes on from (null: stop)</summary>
        BGCalcControlOutputI Run(BGCalcFlowContext context);
    }

    public interface BGCalcControlOutputI : BGCalcPortI
    {
        BGCalcControlInputI ConnectedPort { get; }
    }

    public interface BGCalcValueInputI : BGCalcPortI
    {
        BGCalcValueOutputI ConnectedPort { get; }

        /// <summary>Can the input have a value of its own when not connected?</summary>
        bool SupportDefaultValue { get; }

        bool HasDefaultValue { get; }
        object DefaultValue { get; set; }

        /// <summary>Value of the input: of the connected output, else the default value</summary>
        object GetValue(BGCalcFlowContext context);
    }

    public interface BGCalcValueOutputI : BGCalcPortI
    {
        object GetValue(BGCalcFlowContext context);
    }

    /// <summary>
    /// Base of all ports: keeps the links
    /// </summary>
    public abstract class BGCalcPortA : BGCalcPortI
    {
        private readonly string id;
        private readonly string name;
        private readonly BGCalcUnitA unit;
        private readonly BGCalcTypeCode typeCode;
        protected readonly List<BGCalcPortI> connections = new List<BGCalcPortI>();

        public string Id => id;
        public string Name => name;
        public BGCalcUnitI Unit => unit;
        public BGCalcTypeCode TypeCode => typeCode;
        public Type Type => typeCode.Type;
        public abstract BGCalcPortTypeEnum PortType { get; }
        public bool IsInput => PortType == BGCalcPortTypeEnum.In || PortType == BGCalcPortTypeEnum.InValue;
        public bool IsSingle => PortType == BGCalcPortTypeEnum.Out || PortType == BGCalcPortTypeEnum.InValue;
        public bool IsConnected => connections.Count > 0;
        public List<BGCalcPortI> ConnectedPorts => new List<BGCalcPortI>(connections);

        protected BGCalcPortA(BGCalcUnitA unit, string id, string name, BGCalcTypeCode typeCode)
        {
            if (string.IsNullOrEmpty(id)) throw new BGException("Port id can not be empty");
            this.unit = unit;
            this.id = id;
            this.name = name ?? id;
            this.typeCode = typeCode ?? throw new BGException("Port type code can not be null");
        }

        protected BGCalcPortI Single => connections.Count == 0 ? null : connections[0];

        public bool CanConnectTo(BGCalcPortI port)
        {
            if (port == null || port == this || port.Unit == Unit) return false;
            BGCalcPortI input, output;
            if (IsInput)
            {
                if (port.IsInput) return false;
                input = this;
                output = port;
            }
            else
            {
                if (!port.IsInput) return false;
                input = port;
                output = this;
            }

            var inputIsControl = input.PortType == BGCalcPortTypeEnum.In;
            var outputIsControl = output.PortType == BGCalcPortTypeEnum.Out;
            if (inputIsControl || outputIsControl) return inputIsControl && outputIsControl;

            return AreCompatible(output.TypeCode, input.TypeCode);
        }

        /// <summary>
        /// Can a value of the output's code go to an input of the other code?
        /// </summary>
        public static bool AreCompatible(BGCalcTypeCode from, BGCalcTypeCode to)
        {
            if (to is BGCalcTypeCodeObject || to is BGCalcTypeCodeString) return true;
            if (from is BGCalcTypeCodeObject) return true;
            if (to is BGCalcTypeCodeEntityRuntime runtime && from is BGCalcTypeCodeEntityRuntime fromRuntime && runtime.Meta != null && fromRuntime.Meta != null)
                return runtime.Meta == fromRuntime.Meta;
            if (to.Type.IsAssignableFrom(from.Type)) return true;
            return IsNumeric(from.Type) && IsNumeric(to.Type);
        }

        private static bool IsNumeric(Type type) => type == typeof(int) || type == typeof(float) || type == typeof(byte) || type == typeof(short) || type == typeof(sbyte) || type == typeof(ushort);

        public void Connect(BGCalcPortI port, bool fireEvents)
        {
            if (!CanConnectTo(port)) throw new BGException("Can not connect port $.$ to port $.$", Unit.Title, Name, port?.Unit.Title, port?.Name);
            var other = (BGCalcPortA) port;
            if (connections.Contains(other)) return;
            if (IsSingle) DisconnectAll(false);
            if (other.IsSingle) other.DisconnectAll(false);
            connections.Add(other);
            other.connections.Add(this);
            if (fireEvents) unit.FireChange();
        }

        public void Disconnect(BGCalcPortI port, bool fireEvents)
        {
            var other = port as BGCalcPortA;
            if (other == null || !connections.Remove(other)) return;
            other.connections.Remove(this);
            if (fireEvents) unit.FireChange();
        }

        /// <summary>Removes all links of the port</summary>
        public void DisconnectAll(bool fireEvents)
        {
            if (connections.Count == 0) return;
            foreach (var port in new List<BGCalcPortI>(connections)) Disconnect(port, false);
            if (fireEvents) unit.FireChange();
        }

        public override string ToString() => Unit.Title + "." + Name;
    }

    /// <summary>
    /// Control input: runs the unit's action
    /// </summary>
    public class BGCalcControlInput : BGCalcPortA, BGCalcControlInputI
    {
        private readonly Func<BGCalcFlowContext, BGCalcControlOutputI> action;

        public override BGCalcPortTypeEnum PortType => BGCalcPortTypeEnum.In;

        public BGCalcControlInput(BGCalcUnitA unit, string id, string name, Func<BGCalcFlowContext, BGCalcControlOutputI> action)
            : base(unit, id, name, BGCalcTypeCodeRegistry.Control)
        {
            this.action = action ?? throw new BGException("Control input action can not be null");
        }

        public BGCalcControlOutputI Run(BGCalcFlowContext context) => action(context);
    }

    /// <summary>
    /// Control output: the flow goes on to the linked control input
    /// </summary>
    public class BGCalcControlOutput : BGCalcPortA, BGCalcControlOutputI
    {
        public override BGCalcPortTypeEnum PortType => BGCalcPortTypeEnum.Out;

        public BGCalcControlInputI ConnectedPort => (BGCalcControlInputI) Single;

        public BGCalcControlOutput(BGCalcUnitA unit, string id, string name) : base(unit, id, name, BGCalcTypeCodeRegistry.Control)
        {
        }
    }

    /// <summary>
    /// Value input: takes the value of the linked output, else its default value
    /// </summary>
    public class BGCalcValueInput : BGCalcPortA, BGCalcValueInputI
    {
        private readonly bool supportDefaultValue;
        private object defaultValue;

        public override BGCalcPortTypeEnum PortType => BGCalcPortTypeEnum.InValue;

        public BGCalcValueOutputI ConnectedPort => (BGCalcValueOutputI) Single;

        public bool SupportDefaultValue => supportDefaultValue;

        public bool HasDefaultValue => supportDefaultValue && defaultValue != null;

        public object DefaultValue
        {
            get => defaultValue ?? TypeCode.DefaultValue;
            set
            {
                if (!supportDefaultValue) throw new BGException("Port $ does not support default value", Name);
                defaultValue = value == null ? null : TypeCode.Convert(value);
                ((BGCalcUnitA) Unit).FireChange();
            }
        }

        public BGCalcValueInput(BGCalcUnitA unit, string id, string name, BGCalcTypeCode typeCode, bool supportDefaultValue) : base(unit, id, name, typeCode)
        {
            this.supportDefaultValue = supportDefaultValue && typeCode.SupportDefaultValue;
        }

        internal void SetDefaultValueSilently(object value) => defaultValue = value;

        public object GetValue(BGCalcFlowContext context)
        {
            var connected = ConnectedPort;
            if (connected == null) return supportDefaultValue ? DefaultValue : TypeCode.DefaultValue;
            return TypeCode.Convert(connected.GetValue(context));
        }

        /// <summary>Typed value of the input</summary>
        public T GetValue<T>(BGCalcFlowContext context)
        {
            var value = GetValue(context);
            return value == null ? default : (T) value;
        }
    }

    /// <summary>
    /// Value output: its value is computed by the unit when asked (or set by the unit while it runs)
    /// </summary>
    public class BGCalcValueOutput : BGCalcPortA, BGCalcValueOutputI
    {
        private readonly Func<BGCalcFlowContext, object> getter;

        public override BGCalcPortTypeEnum PortType => BGCalcPortTypeEnum.OutValue;

        /// <param name="getter">computes the value; null: the value set by the unit while running (BGCalcFlowContext.SetOutput)</param>
        public BGCalcValueOutput(BGCalcUnitA unit, string id, string name, BGCalcTypeCode typeCode, Func<BGCalcFlowContext, object> getter) : base(unit, id, name, typeCode)
        {
            this.getter = getter;
        }

        public object GetValue(BGCalcFlowContext context)
        {
            if (getter == null) return context.GetOutput(this);
            context.EnterOutput(this);
            try
            {
                return getter(context);
            }
            catch (Exception e)
            {
                if (!e.Data.Contains("u")) e.Data["u"] = Unit.Title;
                throw;
            }
            finally
            {
                context.ExitOutput(this);
            }
        }
    }
}
