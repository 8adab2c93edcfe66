/*
 * Typed variables at two levels. BGCalcVarLite and BGCalcVarLiteContainer hold a unit's settings
 * by byte id; a value written through the Value setter is converted to the variable's type code
 * and reported through an onChange callback that the container hands out. BGCalcVar and
 * BGCalcVarContainer add a unique name and a public flag for graph variables, and they notify the
 * owning BGCalcVarsOwnerI after an add, remove, rename, flag change or value change. Ids are
 * bytes, so a graph gets at most 255 variables (ids 1..255). Both containers can copy their
 * variables into another unit or owner.
 */
using System;
using System.Collections.Generic;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// A variable of a unit (its settings, like a literal's value or a table id): id, type code and value
    /// </summary>
    public class BGCalcVarLite
    {
        private readonly byte id;
        private readonly BGCalcTypeCode typeCode;
        private object value;
        /// <summary>
        /// Assigned by BGCalcVarLiteContainer.SetVar when it creates the variable.
        /// </summary>
        internal Action<BGCalcVarLite> onChange;

        public byte Id => id;
        public BGCalcTypeCode TypeCode => typeCode;

        public object Value
        {
            get => value;
            set
            {
                // A null write stores null rather than the type's default, unlike the constructor.
                // The new value is compared after conversion, so a write that converts to the
                // current value fires nothing.
                var newValue = value == null ? null : typeCode.Convert(value);
                if (Equals(this.value, newValue)) return;
                this.value = newValue;
                // The subclass hook runs before the onChange callback.
                OnValueChanged();
                onChange?.Invoke(this);
            }
        }

        public BGCalcVarLite(byte id, BGCalcTypeCode typeCode, object value)
        {
            this.id = id;
            this.typeCode = typeCode ?? throw new BGException("Variable type code can not be null");
            // A null start value becomes the type code's default.
            this.value = value == null ? typeCode.DefaultValue : typeCode.Convert(value);
        }

        protected virtual void OnValueChanged()
        {
        }

        /// <summary>
        /// Stores the value as given, with no conversion and no events; callers convert it first.
        /// </summary>
        internal void SetValueSilently(object newValue) => value = newValue;

        public override string ToString() => id + "[" + typeCode.Name + "]=" + value;
    }

    /// <summary>
    /// The variables of a unit
    /// </summary>
    public class BGCalcVarLiteContainer
    {
        private readonly List<BGCalcVarLite> variables = new List<BGCalcVarLite>();
        private readonly Action<BGCalcVarLite> onChange;

        public int Count => variables.Count;

        public List<BGCalcVarLite> Variables => variables;

        /// <summary>
        /// This callback is handed to every variable this container creates.
        /// </summary>
        public BGCalcVarLiteContainer(Action<BGCalcVarLite> onChange)
        {
            this.onChange = onChange;
        }

        public BGCalcVarLite GetVar(byte id)
        {
            foreach (var variable in variables)
                if (variable.Id == id)
                    return variable;
            return null;
        }

        /// <summary>Adds a variable or, if it exists with the same code, sets its value</summary>
        public BGCalcVarLite SetVar(byte id, BGCalcTypeCode typeCode, object value)
        {
            var variable = GetVar(id);
            if (variable != null && Equals(variable.TypeCode, typeCode))
            {
                variable.SetValueSilently(value == null ? typeCode.DefaultValue : typeCode.Convert(value));
                return variable;
            }

            if (variable != null) variables.Remove(variable);
            variable = new BGCalcVarLite(id, typeCode, value) {onChange = onChange};
            variables.Add(variable);
            return variable;
        }

        public void RemoveVar(byte id)
        {
            var variable = GetVar(id);
            if (variable != null) variables.Remove(variable);
        }

        /// <summary>Copies the variables (values included) to the unit</summary>
        public void CloneTo(BGCalcUnitI unit)
        {
            // Existing variables in the target that have the same id and code are updated
            // silently; the others are replaced or added.
            var to = unit.GetVars(true);
            foreach (var variable in variables) to.SetVar(variable.Id, variable.TypeCode, variable.Value);
        }
    }

    /// <summary>
    /// Holder of graph variables (a graph, or a copy made by the editor)
    /// </summary>
    public interface BGCalcVarsOwnerI
    {
        /// <summary>
        /// With createIfMissing false, implementations may return null.
        /// </summary>
        BGCalcVarContainer GetVars(bool createIfMissing = false);

        /// <summary>a variable was added, removed or changed</summary>
        void OnVarsChange();
    }

    /// <summary>
    /// A variable of a graph: has a name, may be public (then a calc field's row can override its value).
    /// Units read (GetVar) and write (SetVar) it while the graph runs; the value here is its start value.
    /// </summary>
    public class BGCalcVar : BGCalcVarLite
    {
        /// <summary>
        /// May be null, so every use goes through a null-conditional and then no owner is notified.
        /// </summary>
        private readonly BGCalcVarContainer container;
        private string name;
        private bool isPublic;

        /// <summary>the value was changed</summary>
        public event Action OnValueChange;

        public string Name
        {
            get => name;
            set
            {
                // An unchanged name returns before validation, and the uniqueness check skips this
                // variable itself.
                if (string.Equals(name, value)) return;
                if (string.IsNullOrEmpty(value)) throw new BGException("Variable name can not be empty");
                var other = container?.GetVar(value);
                if (other != null && other != this) throw new BGException("Variable name should be unique. Variable with name '$' already exists", value);
                name = value;
                container?.Owner?.OnVarsChange();
            }
        }

        public bool IsPublic
        {
            get => isPublic;
            set
            {
                // The owner is notified only on a real change.
                if (isPublic == value) return;
                isPublic = value;
                container?.Owner?.OnVarsChange();
            }
        }

        /// <summary>
        /// The name is not validated here; AddVar checks that it is non-empty and unique.
        /// </summary>
        public BGCalcVar(BGCalcVarContainer container, byte id, string name, BGCalcTypeCode typeCode, object value) : base(id, typeCode, value)
        {
            this.container = container;
            this.name = name;
        }

        /// <summary>
        /// Variables made by BGCalcVarContainer get no onChange, so this override is how their
        /// value changes reach the owner.
        /// </summary>
        protected override void OnValueChanged()
        {
            OnValueChange?.Invoke();
            container?.Owner?.OnVarsChange();
        }

        /// <summary>Adds a new variable to the graph</summary>
        public static BGCalcVar Create(BGCalcGraph graph, string name, BGCalcTypeCode typeCode) => graph.GetVars(true).AddVar(name, typeCode);
    }

    /// <summary>
    /// The variables of a graph
    /// </summary>
    public class BGCalcVarContainer
    {
        private readonly BGCalcVarsOwnerI owner;
        private readonly List<BGCalcVar> variables = new List<BGCalcVar>();

        public BGCalcVarsOwnerI Owner => owner;
        public int Count => variables.Count;
        public List<BGCalcVar> Variables => variables;

        public BGCalcVarContainer(BGCalcVarsOwnerI owner)
        {
            this.owner = owner;
        }

        public BGCalcVar GetVar(byte id)
        {
            foreach (var variable in variables)
                if (variable.Id == id)
                    return variable;
            return null;
        }

        public BGCalcVar GetVar(string name)
        {
            foreach (var variable in variables)
                if (string.Equals(variable.Name, name))
                    return variable;
            return null;
        }

        /// <summary>Adds a variable with a new id (max 255 variables)</summary>
        public BGCalcVar AddVar(string name, BGCalcTypeCode typeCode)
        {
            if (string.IsNullOrEmpty(name)) throw new BGException("Variable name can not be empty");
            if (GetVar(name) != null) throw new BGException("Variable name should be unique. Variable with name '$' already exists", name);
            for (var id = 1; id <= byte.MaxValue; id++)
            {
                if (GetVar((byte) id) != null) continue;
                var variable = new BGCalcVar(this, (byte) id, name, typeCode, null);
                variables.Add(variable);
                owner?.OnVarsChange();
                return variable;
            }

            throw new BGException("Max number of variables (255) is reached");
        }

        /// <summary>
        /// Keeps the given id and adds no owner notification of its own; setting IsPublic to true
        /// still notifies the owner through that setter.
        /// </summary>
        internal BGCalcVar AddVar(byte id, string name, BGCalcTypeCode typeCode, object value, bool isPublic)
        {
            if (GetVar(id) != null) throw new BGException("Variable with id $ already exists", id);
            var variable = new BGCalcVar(this, id, name, typeCode, value);
            variable.IsPublic = isPublic;
            variables.Add(variable);
            return variable;
        }

        public void RemoveVar(byte id)
        {
            var variable = GetVar(id);
            if (variable == null) return;
            variables.Remove(variable);
            owner?.OnVarsChange();
        }

        /// <summary>
        /// Removes all variables without notifying the owner.
        /// </summary>
        internal void Clear() => variables.Clear();

        /// <summary>Copies all variables (ids, names, values) to another owner</summary>
        public void CloneTo(BGCalcVarsOwnerI otherOwner)
        {
            // Variables in the target with the same id are replaced and the others are kept; the
            // owner is notified once at the end.
            var to = otherOwner.GetVars(true);
            foreach (var variable in variables)
            {
                to.RemoveVarSilently(variable.Id);
                to.AddVar(variable.Id, variable.Name, variable.TypeCode, variable.Value, variable.IsPublic);
            }

            otherOwner.OnVarsChange();
        }

        private void RemoveVarSilently(byte id)
        {
            var variable = GetVar(id);
            if (variable != null) variables.Remove(variable);
        }
    }
}
