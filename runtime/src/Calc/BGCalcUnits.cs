/*
 * Defines concrete calc graph units on top of BGCalcUnitA, plus a helper that maps .NET types to
 * calc type codes. Each unit keeps its settings in unit variables under fixed byte ids and builds
 * its ports from them in Definition. Port getters and control actions are lambdas that run later,
 * during a flow, and read the flow context or the unit's variables at that time. The enum literal
 * and merge units change their ports when a setting changes: OnVarChanged removes and re-adds
 * ports, then raises an event.
 */
using System;
using System.Collections.Generic;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// The unit a graph starts from: its control output leads to the first unit to run
    /// </summary>
    public class BGCalcUnitGraphStart : BGCalcUnitA
    {
        public BGCalcControlOutput Out { get; private set; }

        public override string Title => "Start";

        protected override void Definition() => Out = ControlOutput("out", "Out");
    }

    /// <summary>
    /// A constant value of a type code (variable 1 holds it)
    /// </summary>
    public class BGCalcUnitLiteral : BGCalcUnitA
    {
        public const byte ValueVarId = 1;

        /// <summary>
        /// With no value variable the type name part is empty, so the title is just " literal".
        /// </summary>
        public override string Title => (GetVar(ValueVarId)?.TypeCode.Name ?? "") + " literal";

        public void Init(BGCalcTypeCode typeCode) => SetVarValue(ValueVarId, typeCode, null);

        protected override void Definition()
        {
            // A literal created without Init gets an Int variable with a null value, so the output
            // port always has a type; when Definition runs again, an existing variable keeps its
            // type code.
            var variable = GetVar(ValueVarId) ?? GetVars(true).SetVar(ValueVarId, BGCalcTypeCodeRegistry.Int, null);
            // The getter reads the variable on each call, so editing the value needs no port
            // rebuild; the port's type code is fixed when Definition runs.
            ValueOutput(variable.TypeCode, "value", "Value", context => GetVar(ValueVarId).Value);
        }

        public override string GetPublicVarLabel(byte varId) => varId == ValueVarId ? "Value" : null;
    }

    /// <summary>
    /// A constant value of an enum type (variable 1: the enum type's full name, variable 2: the value)
    /// </summary>
    [BGCalcUnitDefinition("By type/Enum/Enum literal")]
    public class BGCalcUnitEnumLiteral : BGCalcUnitA, BGCalcUnitInitializable
    {
        public const byte TypeVarId = 1;
        public const byte ValueVarId = 2;

        /// <summary>the enum type was changed (the value variable and result port were rebuilt)</summary>
        public event Action OnEnumTypeChange;

        public BGCalcValueOutput ResultPort { get; private set; }

        public Type EnumType
        {
            get
            {
                // Variable 1 holds a type name; a name that does not resolve, or resolves to a
                // non-enum type, gives null, which Title and DefineResult treat as no type chosen.
                var type = BGUtil.GetType(GetVarValue(TypeVarId) as string);
                return type != null && type.IsEnum ? type : null;
            }
        }

        public override string Title => "Enum literal" + (EnumType == null ? "" : " [" + EnumType.Name + "]");

        /// <summary>
        /// The empty name leaves EnumType null, so a new unit has no value variable and no output
        /// until a type is set.
        /// </summary>
        public void Init() => SetVarValue(TypeVarId, BGCalcTypeCodeRegistry.String, "");

        protected override void Definition()
        {
            if (GetVar(TypeVarId) == null) Init();
            DefineResult();
        }

        private void DefineResult()
        {
            var type = EnumType;
            // Without an enum type there is no value to hold, so the value variable goes and
            // ResultPort becomes null, which RemovePort ignores on the next change.
            if (type == null)
            {
                GetVars(true).RemoveVar(ValueVarId);
                ResultPort = null;
                return;
            }

            var code = new BGCalcTypeCodeEnum(type);
            var variable = GetVar(ValueVarId);
            // Equal type codes keep the stored value, so rebuilding the unit keeps the chosen enum
            // value; a different code resets it to null.
            if (variable == null || !Equals(variable.TypeCode, code)) SetVarValue(ValueVarId, code, null);
            ResultPort = ValueOutput(code, "value", "Value", context => GetVarValue(ValueVarId));
        }

        protected override void OnVarChanged(byte varId)
        {
            if (varId != TypeVarId) return;
            // Removing the port also removes its links, since links typed for the old enum no
            // longer fit; the value variable is dropped so DefineResult recreates it as null under
            // the new code.
            RemovePort(ResultPort);
            GetVars(true).RemoveVar(ValueVarId);
            DefineResult();
            OnEnumTypeChange?.Invoke();
        }

        public override string GetPublicVarLabel(byte varId) => varId == TypeVarId ? "Enum type" : varId == ValueVarId ? "Value" : null;
    }

    /// <summary>
    /// Adds two ints
    /// </summary>
    [BGCalcUnitDefinition("Math/Int/Add")]
    public class BGCalcUnitIntAdd : BGCalcUnitA
    {
        public override string Title => "Add (int)";

        protected override void Definition()
        {
            var x = ValueInput(BGCalcTypeCodeRegistry.Int, "x", "X");
            var y = ValueInput(BGCalcTypeCodeRegistry.Int, "y", "Y");
            // Both inputs are read each time the sum is requested; e.g. x = 2 and y = 3 give 5.
            ValueOutput(BGCalcTypeCodeRegistry.Int, "sum", "Sum", context => x.GetValue<int>(context) + y.GetValue<int>(context));
        }
    }

    /// <summary>
    /// Control flow joins: whichever of its control inputs runs, the flow goes on from its output.
    /// Variable 1 is the number of inputs.
    /// </summary>
    [BGCalcUnitDefinition("Flow/Merge")]
    public class BGCalcUnitWithInPortsCount : BGCalcUnitA, BGCalcUnitInitializable
    {
        public const byte CountVarId = 1;

        private BGCalcControlOutput output;
        private readonly List<BGCalcControlInput> inputs = new List<BGCalcControlInput>();

        /// <summary>the number of inputs was changed (ports were added or removed)</summary>
        public event Action OnCountChange;

        /// <summary>
        /// Counts the inputs actually built, which can differ from variable 1 until SyncInputs has
        /// run.
        /// </summary>
        public int Count => inputs.Count;

        public override string Title => "Merge";

        /// <summary>
        /// The count is stored as a byte, so it ranges from 0 to 255; a new merge starts with two
        /// inputs.
        /// </summary>
        public void Init() => SetVarValue(CountVarId, BGCalcTypeCodeRegistry.Byte, (byte) 2);

        public BGCalcControlInput GetInput(int index) => inputs[index];

        protected override void Definition()
        {
            if (GetVar(CountVarId) == null) Init();
            // InitInGraph has already removed every port, so the old input references are stale;
            // clearing them makes SyncInputs rebuild all inputs from zero.
            inputs.Clear();
            output = ControlOutput("out", "Out");
            SyncInputs();
        }

        private void SyncInputs()
        {
            // A missing variable gives 0 and removes all inputs; the stored value must be a boxed
            // byte, because unboxing it to byte fails for any other type.
            var count = (int) GetVarValue<byte>(CountVarId);
            // Inputs are removed from the end, so ids stay contiguous: going from 3 to 1 removes
            // "2", then "1".
            while (inputs.Count > count)
            {
                RemovePort(inputs[inputs.Count - 1]);
                inputs.RemoveAt(inputs.Count - 1);
            }

            while (inputs.Count < count)
            {
                // The id is the input's index, e.g. "0", "1"; ids freed by shrinking are reused
                // when the count grows again, and those ports are gone, so AddPort finds no
                // duplicate.
                var id = inputs.Count.ToString(System.Globalization.CultureInfo.InvariantCulture);
                // Each input returns the same output field, so flow goes on from the single output
                // whichever input ran.
                inputs.Add(ControlInput(id, "In " + id, context => output));
            }
        }

        protected override void OnVarChanged(byte varId)
        {
            if (varId != CountVarId) return;
            // Only the count variable changes ports; the event lets listeners redraw after the
            // ports are synced.
            SyncInputs();
            OnCountChange?.Invoke();
        }

        public override string GetPublicVarLabel(byte varId) => varId == CountVarId ? "Inputs" : null;
    }

    /// <summary>
    /// The row the graph runs for
    /// </summary>
    public class BGCalcUnitGetCurrentEntity : BGCalcUnitA
    {
        public override string Title => "Current entity";

        protected override void Definition() => ValueOutput(BGCalcTypeCodeRegistry.Entity, "entity", "Entity", context => context.CurrentEntity);
    }

    /// <summary>
    /// The game object the graph runs for
    /// </summary>
    public class BGCalcUnitGetCurrentGameObject : BGCalcUnitA
    {
        public override string Title => "Current GameObject";

        protected override void Definition() => ValueOutput(BGCalcTypeCodeRegistry.Object, "gameObject", "GameObject", context => context.CurrentGameObject);
    }

    /// <summary>
    /// Sets the graph's result. Variable 1 only keeps the result's type code.
    /// </summary>
    public class BGCalcUnitSetResult : BGCalcUnitA
    {
        public const byte CodeVarId = 1;

        public override string Title => "Set result";

        /// <summary>
        /// Without the variable the result is typed as Object.
        /// </summary>
        public BGCalcTypeCode ResultCode => GetVar(CodeVarId)?.TypeCode ?? BGCalcTypeCodeRegistry.Object;

        public void Init(BGCalcTypeCode resultCode) => SetVarValue(CodeVarId, resultCode ?? BGCalcTypeCodeRegistry.Object, null);

        protected override void Definition()
        {
            var output = ControlOutput("out", "Out");
            BGCalcValueInput value = null;
            // The action captures the local value port, assigned a few lines later; it runs only
            // during a flow, after Definition has finished, so by then it holds the port.
            ControlInput("in", "In", context =>
            {
                // The result is the value input's value at the moment control passes through this
                // unit.
                context.Result = value.GetValue(context);
                return output;
            });
            value = ValueInput(ResultCode, "result", "Result");
        }
    }

    /// <summary>
    /// Base of units bound to a graph variable (variable 1: the graph variable id, variable 2: keeps its type code)
    /// </summary>
    public abstract class BGCalcUnitVarA : BGCalcUnitA
    {
        public const byte IdVarId = 1;
        public const byte CodeVarId = 2;

        /// <summary>
        /// A missing id variable gives 0.
        /// </summary>
        public byte VarId => GetVarValue<byte>(IdVarId);

        public BGCalcTypeCode VarCode => GetVar(CodeVarId)?.TypeCode ?? BGCalcTypeCodeRegistry.Object;

        /// <summary>the graph variable (null if deleted)</summary>
        public BGCalcVar GraphVar => Graph?.GetVars()?.GetVar(VarId);

        /// <summary>
        /// A deleted variable shows as, e.g., "[missing var 3]" in the title.
        /// </summary>
        protected string VarName => GraphVar?.Name ?? "[missing var " + VarId + "]";

        public void Init(byte varId, BGCalcTypeCode typeCode)
        {
            SetVarValue(IdVarId, BGCalcTypeCodeRegistry.Byte, varId);
            SetVarValue(CodeVarId, typeCode, null);
        }
    }

    /// <summary>
    /// Value of a graph variable
    /// </summary>
    public class BGCalcUnitGetVar : BGCalcUnitVarA
    {
        public override string Title => "Get [" + VarName + "]";

        /// <summary>
        /// Reads the variable's value for the current run from the flow context by id.
        /// </summary>
        protected override void Definition() => ValueOutput(VarCode, "value", "Value", context => context.GetVar(VarId));
    }

    /// <summary>
    /// Sets a graph variable for the rest of the run
    /// </summary>
    public class BGCalcUnitSetVar : BGCalcUnitVarA
    {
        public override string Title => "Set [" + VarName + "]";

        protected override void Definition()
        {
            var output = ControlOutput("out", "Out");
            BGCalcValueInput value = null;
            ControlInput("in", "In", context =>
            {
                // The graph variable may have been deleted after the unit was made; the error
                // carries the unit's title under key "u".
                if (GraphVar == null) throw Error("Variable with id $ is not found", VarId);
                context.SetVar(VarId, value.GetValue(context));
                return output;
            });
            value = ValueInput(VarCode, "value", "Value");
        }
    }

    /// <summary>
    /// Type codes for .NET types of field values
    /// </summary>
    internal static class BGCalcTypeCodes
    {
        /// <summary>
        /// Matching is by exact type, so a subclass of BGEntity, a nullable type or null falls
        /// through to Object; each enum type gets a new code object per call.
        /// </summary>
        public static BGCalcTypeCode ForType(Type type)
        {
            if (type == typeof(int)) return BGCalcTypeCodeRegistry.Int;
            if (type == typeof(float)) return BGCalcTypeCodeRegistry.Float;
            if (type == typeof(bool)) return BGCalcTypeCodeRegistry.Bool;
            if (type == typeof(string)) return BGCalcTypeCodeRegistry.String;
            if (type == typeof(byte)) return BGCalcTypeCodeRegistry.Byte;
            if (type == typeof(short)) return BGCalcTypeCodeRegistry.Short;
            if (type == typeof(sbyte)) return BGCalcTypeCodeRegistry.SByte;
            if (type == typeof(ushort)) return BGCalcTypeCodeRegistry.UShort;
            if (type == typeof(BGId)) return BGCalcTypeCodeRegistry.BGId;
            if (type == typeof(UnityEngine.Vector2)) return BGCalcTypeCodeRegistry.Vector2;
            if (type == typeof(UnityEngine.Vector3)) return BGCalcTypeCodeRegistry.Vector3;
            if (type == typeof(UnityEngine.Vector4)) return BGCalcTypeCodeRegistry.Vector4;
            if (type == typeof(UnityEngine.Color)) return BGCalcTypeCodeRegistry.Color;
            if (type == typeof(BGEntity)) return BGCalcTypeCodeRegistry.Entity;
            if (type != null && type.IsEnum) return new BGCalcTypeCodeEnum(type);
            return BGCalcTypeCodeRegistry.Object;
        }
    }
}
