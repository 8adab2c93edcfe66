/*
 * Calculated fields whose row values come from running a graph. The field keeps its graph in its
 * config as a JSON string, parsed on the first Graph read. A row may store a BGFieldCalcValue
 * holding either its own graph, also parsed on first read, or overrides for the field graph's
 * public variables. Reading a value picks the row graph or the field graph, runs it on a pooled
 * BGCalcFlowContext with those overrides and converts the result to the field type; assigning a
 * value throws. Stored values are written in a binary form, which is also used to compare them and
 * to copy them between fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// A calculated field: a row's value is the result of the field's graph run for that row
    /// </summary>
    public interface BGFieldCalcI
    {
        /// <summary>the field's graph (null: none)</summary>
        BGCalcGraph Graph { get; set; }

        /// <summary>type code of the graph's result (null: the graph gives no result)</summary>
        BGCalcTypeCode ResultCode { get; }

        /// <summary>runs the row's graph with the given values of public variables; returns the result</summary>
        object Calculate(BGEntity entity, Dictionary<byte, object> overrides);
    }

    /// <summary>
    /// Stored value of a calc field's row: the row's own graph, or values of the field graph's public
    /// variables that differ for this row (overrides). Null (no stored value) means the field graph as is.
    /// </summary>
    public class BGFieldCalcValue
    {
        /// <summary>
        /// Supplies the repository and the field graph whose variables can be overridden.
        /// </summary>
        private readonly BGField field;
        private readonly List<BGCalcVarLite> vars = new List<BGCalcVarLite>();
        private BGCalcGraph graph;
        /// <summary>
        /// Graph JSON that has not been parsed yet; it takes precedence over graph until it is
        /// parsed.
        /// </summary>
        private string graphContent;

        public BGFieldCalcValue(BGField field, BGEntity entity)
        {
            this.field = field;
        }

        /// <summary>the row's own graph (null: uses the field graph)</summary>
        public BGCalcGraph Graph
        {
            get
            {
                if (graphContent != null)
                {
                    // The content is cleared before parsing, so later reads return the parsed
                    // graph instead of parsing again.
                    var content = graphContent;
                    graphContent = null;
                    graph = BGCalcGraph.ExistingGraph();
                    graph.Repo = field.Repo;
                    graph.FromJsonString(content);
                }

                return graph;
            }
            set
            {
                // Setting a graph discards any JSON still waiting to be parsed.
                graphContent = null;
                graph = value;
                if (graph != null) graph.Repo = field.Repo;
            }
        }

        /// <summary>no own graph and no overrides</summary>
        public bool IsEmpty => graph == null && graphContent == null && vars.Count == 0;

        public BGCalcVarLite GetVar(byte id)
        {
            foreach (var variable in vars)
                if (variable.Id == id)
                    return variable;
            return null;
        }

        /// <summary>adds an override of the field graph's variable</summary>
        public BGCalcVarLite AddVar(byte id)
        {
            // Adding an existing override returns it unchanged.
            var existing = GetVar(id);
            if (existing != null) return existing;
            var graphVar = ((BGFieldCalcI) field).Graph?.GetVars()?.GetVar(id);
            if (graphVar == null) throw new BGException("Variable with id $ is not found in the field's graph", id);
            // The override starts with the graph variable's type code and current value; an id
            // that is not in the field graph throws.
            var variable = new BGCalcVarLite(id, graphVar.TypeCode, graphVar.Value);
            vars.Add(variable);
            return variable;
        }

        public void RemoveVar(byte id)
        {
            var variable = GetVar(id);
            if (variable != null) vars.Remove(variable);
        }

        /// <summary>the overrides as variable id -> value</summary>
        public Dictionary<byte, object> GetOverrides()
        {
            // Null when there are no overrides; callers pass null as "no overrides".
            if (vars.Count == 0) return null;
            var result = new Dictionary<byte, object>();
            foreach (var variable in vars) result[variable.Id] = variable.Value;
            return result;
        }

        internal void Write(BGBinaryWriter writer)
        {
            // Format: the graph string (the pending JSON is used as is, without parsing), the
            // override count, then for each override its id byte, type code int, code config
            // string and value string. Read consumes the same order.
            writer.AddString(graphContent ?? graph?.ToJsonString());
            writer.AddInt(vars.Count);
            foreach (var variable in vars)
            {
                writer.AddByte(variable.Id);
                writer.AddInt(variable.TypeCode.TypeCode);
                writer.AddString(variable.TypeCode.ConfigToString());
                writer.AddString(variable.TypeCode.ValueToString(variable.Value));
            }
        }

        internal static BGFieldCalcValue Read(BGField field, BGBinaryReader reader)
        {
            // The graph stays as a string until Graph is first read.
            var result = new BGFieldCalcValue(field, null) {graphContent = reader.ReadString()};
            var count = reader.ReadInt();
            for (var i = 0; i < count; i++)
            {
                var id = reader.ReadByte();
                var code = BGCalcTypeCodeRegistry.Get(reader.ReadInt(), reader.ReadString(), field.Repo);
                result.vars.Add(new BGCalcVarLite(id, code, code.ValueFromString(reader.ReadString(), field.Repo)));
            }

            return result;
        }

        /// <summary>
        /// Base64 of the binary form, used to compare stored values.
        /// </summary>
        internal string ToContentString()
        {
            using (var writer = new BGBinaryWriter())
            {
                Write(writer);
                return Convert.ToBase64String(writer.ToArray());
            }
        }

        /// <summary>
        /// Writing and reading back gives an independent copy bound to the target field.
        /// </summary>
        internal BGFieldCalcValue CloneTo(BGField toField)
        {
            using (var writer = new BGBinaryWriter())
            {
                Write(writer);
                return Read(toField, new BGBinaryReader(writer.ToArray()));
            }
        }
    }

    /// <summary>
    /// Base of calc fields. The field graph is kept in the field's settings (as the graph's JSON string);
    /// a row may store its own graph or variable overrides (BGFieldCalcValue). Values can not be set.
    /// </summary>
    public abstract class BGFieldCalcA<T> : BGField<T>, BGStorable<BGFieldCalcValue>, BGFieldCalcI
    {
        /// <summary>
        /// One entry per row, in row-index order; null means the row uses the field graph as is.
        /// </summary>
        private readonly BGFieldStore<BGFieldCalcValue> store = new BGFieldStore<BGFieldCalcValue>();
        private BGCalcGraph graph;
        private string graphContent;

        protected BGFieldCalcA(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        protected BGFieldCalcA(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        public abstract BGCalcTypeCode ResultCode { get; }

        /// <summary>graph type its units are offered for</summary>
        protected virtual BGCalcGraphTypeEnum GraphType => BGCalcGraphTypeEnum.CalculateAll;

        public override bool ReadOnly => true;

        public override bool StoredValueIsTheSameAsValueType => false;

        public BGCalcGraph Graph
        {
            get
            {
                if (graphContent != null)
                {
                    var content = graphContent;
                    graphContent = null;
                    graph = BGCalcGraph.ExistingGraph();
                    graph.Repo = Repo;
                    // Same lazy parsing as the row value: the JSON is dropped once parsed and the
                    // repository is set before parsing.
                    graph.FromJsonString(content);
                }

                return graph;
            }
            set
            {
                graphContent = null;
                graph = value;
                if (graph != null) graph.Repo = Repo;
                // Row values depend on the graph, so replacing it fires a value change.
                FireValueChanged(-1);
            }
        }

        //================================================================================================
        //                                              Values
        //================================================================================================
        public override T this[int entityIndex]
        {
            // The graph is run on every read; results are not cached.
            get => Calculate(entityIndex);
            set => throw new BGException("Field $ is calculated: its value can not be set", FullName);
        }

        private T Calculate(int entityIndex)
        {
            var stored = store[entityIndex];
            var rowGraph = stored?.Graph;
            // A row graph, when present, runs without the row's overrides; otherwise the field
            // graph runs with them.
            return FromResult(Run(Meta.GetEntity(entityIndex), rowGraph ?? Graph, rowGraph == null ? stored?.GetOverrides() : null));
        }

        /// <summary>
        /// Merges the row's stored overrides with the given ones, and the given ones win; stored
        /// {1:5} with given {1:7, 2:3} gives {1:7, 2:3}. With a row graph, only the given overrides
        /// are used.
        /// </summary>
        public object Calculate(BGEntity entity, Dictionary<byte, object> overrides)
        {
            var stored = store[entity.Index];
            var rowGraph = stored?.Graph;
            Dictionary<byte, object> allOverrides = null;
            if (rowGraph == null)
            {
                allOverrides = stored?.GetOverrides();
                if (overrides != null)
                {
                    if (allOverrides == null) allOverrides = new Dictionary<byte, object>();
                    // GetOverrides builds a new dictionary on each call, so filling it here leaves
                    // the stored value unchanged.
                    foreach (var pair in overrides) allOverrides[pair.Key] = pair.Value;
                }
            }
            else allOverrides = overrides;

            return FromResult(Run(entity, rowGraph ?? Graph, allOverrides));
        }

        /// <summary>runs the graph for the row</summary>
        protected object Run(BGEntity entity, BGCalcGraph graphToRun, Dictionary<byte, object> overrides)
        {
            // No graph gives null, which FromResult turns into default(T).
            if (graphToRun == null) return null;
            // The context comes from a pool and is returned in finally, even when the graph
            // throws.
            var context = BGCalcFlowContext.Get();
            try
            {
                context.CurrentEntity = entity;
                context.Graph = graphToRun;
                context.GraphType = GraphType;
                context.SetVarOverrides(overrides);
                return graphToRun.Execute(context);
            }
            finally
            {
                BGCalcFlowContext.Return(context);
            }
        }

        /// <summary>the field value of a graph result</summary>
        protected virtual T FromResult(object result)
        {
            // Null gives default(T), for example 0 or false. A convertible result is changed with
            // the invariant culture; a graph returning 2.7 for an int field gives 3, and one
            // returning long 3 gives 3.
            if (result == null) return default;
            if (result is T typed) return typed;
            if (result is IConvertible && typeof(IConvertible).IsAssignableFrom(typeof(T))) return (T) Convert.ChangeType(result, typeof(T), CultureInfo.InvariantCulture);
            throw new BGException("Graph result [$] of type $ can not be converted to $", result, result.GetType().Name, typeof(T).Name);
        }

        public BGFieldCalcValue GetStoredValue(int entityIndex) => store[entityIndex];

        public void SetStoredValue(int entityIndex, BGFieldCalcValue value)
        {
            // The change is fired for this row only.
            store[entityIndex] = value;
            FireValueChanged(entityIndex);
        }

        /// <summary>
        /// With no stored value, the row falls back to the field graph with no overrides.
        /// </summary>
        public override void ClearValue(int entityIndex) => SetStoredValue(entityIndex, null);

        public override string ValueToString(T value) => value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);

        /// <summary>
        /// Values are computed from the graph, so parsing text yields only the default.
        /// </summary>
        public override T ValueFromString(string value) => default;

        /// <summary>values of a calc field come from its graph: nothing to set</summary>
        public override void FromString(int entityIndex, string value)
        {
        }

        public override void CopyValue(BGField fromField, BGId fromEntityId, int fromEntityIndex, BGId toEntityId)
        {
            // Only stored values from a calc field of the same T are copied; any other source is
            // ignored.
            if (!(fromField is BGFieldCalcA<T> typed)) return;
            var value = typed.store[fromEntityIndex];
            // The value is cloned through the binary form, so the two rows do not share one
            // object.
            SetStoredValue(EntityIndex(toEntityId), value?.CloneTo(this));
        }

        public override bool AreStoredValuesEqual(BGField otherField, int entityIndex, int otherEntityIndex)
        {
            if (!(otherField is BGFieldCalcA<T> typed)) return false;
            // Compares the serialized forms; two rows without stored values are equal.
            return string.Equals(store[entityIndex]?.ToContentString(), typed.store[otherEntityIndex]?.ToContentString());
        }

        protected internal override void OnEntitiesCountChanged(int count)
        {
            while (store.Count < count) store.Add(null);
        }

        /// <summary>
        /// These three hooks keep the store aligned with row indexes when rows are added, deleted
        /// or swapped.
        /// </summary>
        protected internal override void OnEntityAdded(int entityIndex) => store.Add(null);

        protected internal override void OnEntityDeleted(int entityIndex) => store.RemoveAt(entityIndex);

        protected internal override void OnEntitiesSwapped(int entityIndex1, int entityIndex2) => store.Swap(entityIndex1, entityIndex2);

        public override void WriteValue(BGBinaryWriter writer, int entityIndex)
        {
            var value = store[entityIndex];
            // A flag is written first so that Read knows whether a stored value follows.
            writer.AddBool(value != null);
            value?.Write(writer);
        }

        public override void ReadValue(BGBinaryReader reader, int entityIndex) => store[entityIndex] = reader.ReadBool() ? BGFieldCalcValue.Read(this, reader) : null;

        //================================================================================================
        //                                              Config: the graph
        //================================================================================================
        public override string ConfigToString() => graphContent ?? graph?.ToJsonString();

        public override void ConfigFromString(string config)
        {
            graph = null;
            // Parsing is deferred to the first Graph read; an empty or null config leaves the
            // field with no graph.
            graphContent = string.IsNullOrEmpty(config) ? null : config;
        }

        public override byte[] ConfigToBytes()
        {
            var config = ConfigToString();
            // The config travels as the UTF-8 bytes of the JSON string; no graph gives null.
            return config == null ? null : Encoding.UTF8.GetBytes(config);
        }

        public override void ConfigFromBytes(ArraySegment<byte> config) =>
            ConfigFromString(config.Array == null || config.Count == 0 ? null : Encoding.UTF8.GetString(config.Array, config.Offset, config.Count));
    }

    [BGField.FieldDescriptor(Name = "calcBool", Folder = "Calculated", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerCalcBool")]
    public class BGFieldCalcBool : BGFieldCalcA<bool>
    {
        public BGFieldCalcBool(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldCalcBool(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        public override BGCalcTypeCode ResultCode => BGCalcTypeCodeRegistry.Bool;
    }

    [BGField.FieldDescriptor(Name = "calcInt", Folder = "Calculated", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerCalcInt")]
    public class BGFieldCalcInt : BGFieldCalcA<int>
    {
        public BGFieldCalcInt(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldCalcInt(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        public override BGCalcTypeCode ResultCode => BGCalcTypeCodeRegistry.Int;
    }

    [BGField.FieldDescriptor(Name = "calcFloat", Folder = "Calculated", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerCalcFloat")]
    public class BGFieldCalcFloat : BGFieldCalcA<float>
    {
        public BGFieldCalcFloat(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldCalcFloat(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        public override BGCalcTypeCode ResultCode => BGCalcTypeCodeRegistry.Float;
    }

    [BGField.FieldDescriptor(Name = "calcString", Folder = "Calculated", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerCalcString")]
    public class BGFieldCalcString : BGFieldCalcA<string>
    {
        public BGFieldCalcString(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldCalcString(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        public override BGCalcTypeCode ResultCode => BGCalcTypeCodeRegistry.String;

        /// <summary>
        /// Any non-string result is converted with the invariant culture; for example, 1.5f gives
        /// "1.5".
        /// </summary>
        protected override string FromResult(object result) => result == null ? null : result as string ?? Convert.ToString(result, CultureInfo.InvariantCulture);
    }

    [BGField.FieldDescriptor(Name = "calcObject", Folder = "Calculated", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerCalcObject")]
    public class BGFieldCalcObject : BGFieldCalcA<object>
    {
        public BGFieldCalcObject(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldCalcObject(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        public override BGCalcTypeCode ResultCode => BGCalcTypeCodeRegistry.Object;
    }

    /// <summary>
    /// Calc field giving a list: the graph's result is a list (a single value gives a list of one)
    /// </summary>
    [BGField.FieldDescriptor(Name = "calcList", Folder = "Calculated", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerCalcList")]
    public class BGFieldCalcList : BGFieldCalcA<IList>
    {
        public BGFieldCalcList(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldCalcList(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        /// <summary>
        /// The graph may return any object; FromResult makes it a list.
        /// </summary>
        public override BGCalcTypeCode ResultCode => BGCalcTypeCodeRegistry.Object;

        protected override IList FromResult(object result)
        {
            // A list is returned as is; any other value is wrapped, so 5 gives a list holding 5.
            if (result == null) return null;
            if (result is IList list) return list;
            return new List<object> {result};
        }

        public override string ValueToString(IList value)
        {
            if (value == null) return null;
            var items = new List<string>();
            // Items are converted with the invariant culture, and null items stay null before the
            // items are joined.
            foreach (var item in value) items.Add(item == null ? null : Convert.ToString(item, CultureInfo.InvariantCulture));
            return BGFieldCodec.JoinList(items);
        }
    }

    /// <summary>
    /// Value of an action calc field: Action runs the row's graph (null if there is no graph)
    /// </summary>
    public class BGFieldCalcActionValue
    {
        /// <summary>
        /// Null when neither the row nor the field has a graph.
        /// </summary>
        public readonly Action Action;

        public BGFieldCalcActionValue(Action action)
        {
            Action = action;
        }

        public override string ToString() => Action == null ? "[None]" : "[Action]";
    }

    /// <summary>
    /// Calc field whose graph is an action: the value is a BGFieldCalcActionValue; calling its Action runs the graph for the row
    /// </summary>
    [BGField.FieldDescriptor(Name = "calcAction", Folder = "Calculated", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerCalcAction")]
    public class BGFieldCalcAction : BGFieldCalcA<BGFieldCalcActionValue>
    {
        public BGFieldCalcAction(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldCalcAction(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        /// <summary>
        /// An action graph yields no result, so no result code is given.
        /// </summary>
        public override BGCalcTypeCode ResultCode => null;

        /// <summary>
        /// The context is told that this is an action graph.
        /// </summary>
        protected override BGCalcGraphTypeEnum GraphType => BGCalcGraphTypeEnum.ACTION;

        public override BGFieldCalcActionValue this[int entityIndex]
        {
            get
            {
                // Reading the value does not run the graph; it only builds a runner.
                var stored = GetStoredValue(entityIndex);
                var rowGraph = stored?.Graph;
                var graphToRun = rowGraph ?? Graph;
                if (graphToRun == null) return new BGFieldCalcActionValue(null);
                var entity = Meta.GetEntity(entityIndex);
                var overrides = rowGraph == null ? stored?.GetOverrides() : null;
                // The row, the chosen graph and the overrides are captured when the value is read,
                // so the Action keeps running that graph even if the field's graph is replaced
                // afterwards.
                return new BGFieldCalcActionValue(() => Run(entity, graphToRun, overrides));
            }
            set => throw new BGException("Field $ is calculated: its value can not be set", FullName);
        }
    }
}
