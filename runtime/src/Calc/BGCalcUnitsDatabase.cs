/*
 * Graph units that read and write database tables, fields and rows. Two abstract bases share one
 * way of choosing an input: a Source variable picks one of four ports (object, index, id, name),
 * only that port is attached to the unit, and changing the variable swaps the attached port and
 * raises OnSourceChange. The Get, Set and Count units are bound to a table id stored as a unit
 * variable; GetEntity finds the row from the attached port and throws when it is missing or
 * belongs to another table. The Find-based units (Get meta, Get field, Get entity) return null for
 * an out-of-range index or an unset object instead of throwing. The remaining units run on control
 * flow: they set cell values, create or delete rows, or run a calc field's graph with variable
 * overrides.
 */
using System;
using System.Collections.Generic;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Base of units working on a row of one table (variable 1: the table id). Variable 2 (Source) says how
    /// the row is given: by a row, an index, an id or a name; one source input port (ids "a".."d") is shown for it.
    /// </summary>
    public abstract class BGCalcUnitDbRowBasedA : BGCalcUnitA
    {
        /// <summary>
        /// Ids of the variables read by MetaId and Source; Init and AddSourcePort store these two
        /// ids in the unit's variables.
        /// </summary>
        public const byte MetaVarId = 1;
        public const byte SourceVarId = 2;

        /// <summary>
        /// All four ports are created detached; only the one matching Source is added to the unit,
        /// and the others stay here so a change of Source can attach another one.
        /// </summary>
        private BGCalcValueInput entityInput, indexInput, idInput, nameInput;

        /// <summary>the source was changed (the source port was replaced)</summary>
        public event Action OnSourceChange;

        /// <summary>
        /// A missing table variable yields BGId.Empty, which makes Meta null.
        /// </summary>
        public BGId MetaId => GetVarValue(MetaVarId, BGId.Empty);

        /// <summary>the table (null if deleted)</summary>
        public BGMetaEntity Meta => MetaId.IsEmpty ? null : Repo?.GetMeta(MetaId);

        /// <summary>
        /// Used in titles, so a unit whose table is gone still gets a readable title.
        /// </summary>
        protected string MetaName => Meta?.Name ?? "[missing table]";

        public BGCalcUnitSourceEnum Source
        {
            // A missing Source variable reads as Entity.
            get => GetVarValue(SourceVarId, BGCalcUnitSourceEnum.Entity);
            // The setter expects the variable to exist already, which Init or AddSourcePort
            // ensures.
            set => GetVar(SourceVarId).Value = value;
        }

        public BGCalcValueInput EntityInput => entityInput;
        public BGCalcValueInput IndexInput => indexInput;
        public BGCalcValueInput IdInput => idInput;
        public BGCalcValueInput NameInput => nameInput;

        public virtual void Init(BGId metaId)
        {
            // The table id and the source (Entity) are written together, so a freshly initialized
            // unit expects a row on port "a".
            SetVarValue(MetaVarId, BGCalcTypeCodeRegistry.BGId, metaId);
            SetVarValue(SourceVarId, BGCalcTypeCodeRegistry.Source, BGCalcUnitSourceEnum.Entity);
        }

        /// <summary>creates the four source ports and adds the one of the current source</summary>
        protected void AddSourcePort()
        {
            // A unit without a Source variable gets one set to Entity here, so Source and its
            // setter can be used afterwards.
            if (GetVar(SourceVarId) == null) SetVarValue(SourceVarId, BGCalcTypeCodeRegistry.Source, BGCalcUnitSourceEnum.Entity);
            var meta = Meta;
            // When the table exists, the row port is typed to that table's rows; otherwise it
            // falls back to the generic Entity code.
            entityInput = ValueInputDetached(meta == null ? BGCalcTypeCodeRegistry.Entity : new BGCalcTypeCodeEntityRuntime(meta), "a", "Entity");
            indexInput = ValueInputDetached(BGCalcTypeCodeRegistry.Int, "b", "Index");
            idInput = ValueInputDetached(BGCalcTypeCodeRegistry.BGId, "c", "Id");
            nameInput = ValueInputDetached(BGCalcTypeCodeRegistry.String, "d", "Name");
            // Only one port is attached; for example, Source = Index attaches port "b" and leaves
            // "a", "c" and "d" detached.
            AddValueInput(SourcePort);
        }

        /// <summary>
        /// Expression-bodied, so it is re-evaluated on every read and always follows the current
        /// Source.
        /// </summary>
        private BGCalcValueInput SourcePort => SourceInput(Source, entityInput, indexInput, idInput, nameInput);

        protected override void OnVarChanged(byte varId)
        {
            // Only a change of Source affects the ports; a change of the table id is ignored here.
            if (varId != SourceVarId) return;
            // All four ports are removed before the new one is added, so at most one source port
            // is attached at a time whatever the previous source was.
            RemovePorts(entityInput, indexInput, idInput, nameInput);
            AddValueInput(SourcePort);
            // Listeners are notified after the port swap, so they see the new port.
            OnSourceChange?.Invoke();
        }

        /// <summary>
        /// Only Source gets a public label; the table id variable returns null.
        /// </summary>
        public override string GetPublicVarLabel(byte varId) => varId == SourceVarId ? "Source" : null;

        /// <summary>the table, or an error if it was deleted</summary>
        protected BGMetaEntity GetMeta()
        {
            var meta = Meta;
            // The $ placeholders in the message are filled from the arguments that follow.
            if (meta == null) throw Error("Table with id $ is not found", MetaId);
            return meta;
        }

        /// <summary>the row given by the source input (an error if not found)</summary>
        protected BGEntity GetEntity(BGCalcFlowContext context)
        {
            var meta = GetMeta();
            BGEntity entity;
            // Each case leaves entity null when nothing matches, and the single check after the
            // switch turns every such null into an error.
            switch (Source)
            {
                case BGCalcUnitSourceEnum.Entity:
                    entity = entityInput.GetValue(context) as BGEntity;
                    // A null row is allowed to pass this check and is rejected after the switch; a
                    // row from another table fails here instead.
                    if (entity != null && entity.MetaId != meta.Id) throw Error("Row $ is not a row of the table $", entity.FullName, meta.Name);
                    break;
                case BGCalcUnitSourceEnum.Index:
                    var index = indexInput.GetValue<int>(context);
                    // The bounds are checked before GetEntity; for example, index 3 on a table
                    // with 3 rows gives null and then the "not found" error.
                    entity = index >= 0 && index < meta.CountEntities ? meta.GetEntity(index) : null;
                    break;
                case BGCalcUnitSourceEnum.Id:
                    entity = meta.GetEntity(idInput.GetValue<BGId>(context));
                    break;
                case BGCalcUnitSourceEnum.Name:
                    entity = meta.GetEntity(nameInput.GetValue<string>(context));
                    break;
                default:
                    // Reached only for a Source value that is not one of the four handled cases.
                    throw new ArgumentOutOfRangeException();
            }

            if (entity == null) throw Error("Row of the table $ is not found (source=$)", meta.Name, Source);
            return entity;
        }
    }

    /// <summary>
    /// Reads the values of a row of a table: one output per field (port id = field id)
    /// </summary>
    public class BGCalcUnitDbGet : BGCalcUnitDbRowBasedA
    {
        public override string Title => "Get [" + MetaName + "]";

        protected override void Definition()
        {
            // The source port is added first, then one output per field; if the table is missing,
            // only the source port exists.
            AddSourcePort();
            var meta = Meta;
            meta?.ForEachField(field =>
            {
                // Only the field id is captured, not the field object, and the output port id is
                // that id's string rather than the field name.
                var fieldId = field.Id;
                ValueOutput(BGCalcTypeCodes.ForType(field.ValueType), fieldId.ToString(), field.Name, context =>
                {
                    var entity = GetEntity(context);
                    // The field is looked up again at evaluation time in the row's table, so a
                    // field removed after the ports were built gives an error rather than a value.
                    var f = entity.Meta.GetField(fieldId, false);
                    if (f == null) throw Error("Field with id $ is not found", fieldId);
                    return f.GetValue(entity.Index);
                });
            });
        }
    }

    /// <summary>
    /// Writes values to a row of a table: one input per writable field (port id = field id); only linked inputs are written
    /// </summary>
    public class BGCalcUnitDbSet : BGCalcUnitDbRowBasedA
    {
        public override string Title => "Set [" + MetaName + "]";

        protected override void Definition()
        {
            // The "out" port is returned by the "in" handler, so control continues there after the
            // writes.
            var output = ControlOutput("out", "Out");
            // This list is filled by the ForEachField call below, after the handler is defined;
            // the handler reads it only when it runs, when the list is already complete.
            var fieldInputs = new List<Tuple<BGId, BGCalcValueInput>>();
            ControlInput("in", "In", context =>
            {
                var entity = GetEntity(context);
                foreach (var tuple in fieldInputs)
                {
                    // An unlinked input is skipped, so that field keeps its current value.
                    if (tuple.Item2.ConnectedPort == null) continue;
                    // The field is looked up again in the row's table at run time, so a removed
                    // field raises an error.
                    var field = entity.Meta.GetField(tuple.Item1, false);
                    if (field == null) throw Error("Field with id $ is not found", tuple.Item1);
                    field.SetValue(entity.Index, tuple.Item2.GetValue(context));
                }

                return output;
            });
            AddSourcePort();
            // An input is made only for fields passing the second lambda, which excludes those
            // whose ReadonlyFinal is true; the port id is the field id's string.
            Meta?.ForEachField(field => fieldInputs.Add(Tuple.Create(field.Id, ValueInput(BGCalcTypeCodes.ForType(field.ValueType), field.Id.ToString(), field.Name, false))),
                field => !field.ReadonlyFinal);
        }
    }

    /// <summary>
    /// Number of rows of a table (variable 1: the table id)
    /// </summary>
    public class BGCalcUnitDbCount : BGCalcUnitA
    {
        /// <summary>
        /// Same id as the table variable of the row-based units, but this class has no source
        /// variable.
        /// </summary>
        public const byte MetaVarId = 1;

        public BGId MetaId => GetVarValue(MetaVarId, BGId.Empty);

        public BGMetaEntity Meta => MetaId.IsEmpty ? null : Repo?.GetMeta(MetaId);

        public override string Title => "Count [" + (Meta?.Name ?? "[missing table]") + "]";

        public void Init(BGId metaId) => SetVarValue(MetaVarId, BGCalcTypeCodeRegistry.BGId, metaId);

        /// <summary>
        /// The count is read from the table each time the output is evaluated, so it reflects rows
        /// added or deleted since the previous read.
        /// </summary>
        protected override void Definition() => ValueOutput(BGCalcTypeCodeRegistry.Int, "count", "Count", context =>
        {
            var meta = Meta;
            if (meta == null) throw Error("Table with id $ is not found", MetaId);
            return meta.CountEntities;
        });
    }

    /// <summary>
    /// Base of units finding a database object (table, field, row). Variable 1 (Source) says how it is
    /// given: by a database object (DbObjectInput), an index, an id or a name; one port (ids "a".."d") is shown for it.
    /// </summary>
    public abstract class BGCalcUnitWithSource : BGCalcUnitA, BGCalcUnitInitializable
    {
        /// <summary>
        /// Here id 1 is the source; these units have no table variable.
        /// </summary>
        public const byte SourceVarId = 1;

        /// <summary>
        /// Same detached-port scheme as the row-based base: one of the four is attached according
        /// to Source.
        /// </summary>
        private BGCalcValueInput dbObjectInput, indexInput, idInput, nameInput;

        /// <summary>the source was changed (the source port was replaced)</summary>
        public event Action OnSourceChange;

        public BGCalcUnitSourceEnum Source
        {
            get => GetVarValue(SourceVarId, BGCalcUnitSourceEnum.Entity);
            set => GetVar(SourceVarId).Value = value;
        }

        public BGCalcValueInput DbObjectInput => dbObjectInput;
        public BGCalcValueInput IndexInput => indexInput;
        public BGCalcValueInput IdInput => idInput;
        public BGCalcValueInput NameInput => nameInput;

        /// <summary>code of the database object input</summary>
        protected abstract BGCalcTypeCode DbObjectCode { get; }

        /// <summary>
        /// Label of port "a", the object port.
        /// </summary>
        protected abstract string DbObjectName { get; }

        /// <summary>
        /// Source starts as Entity, meaning the object port "a".
        /// </summary>
        public void Init() => SetVarValue(SourceVarId, BGCalcTypeCodeRegistry.Source, BGCalcUnitSourceEnum.Entity);

        protected void AddSourcePort()
        {
            // A unit without a Source variable is initialized here before its ports are built.
            if (GetVar(SourceVarId) == null) Init();
            dbObjectInput = ValueInputDetached(DbObjectCode, "a", DbObjectName);
            indexInput = ValueInputDetached(BGCalcTypeCodeRegistry.Int, "b", "Index");
            idInput = ValueInputDetached(BGCalcTypeCodeRegistry.BGId, "c", "Id");
            nameInput = ValueInputDetached(BGCalcTypeCodeRegistry.String, "d", "Name");
            AddValueInput(SourcePort);
        }

        /// <summary>
        /// Re-evaluated on each read, so it follows the current Source.
        /// </summary>
        private BGCalcValueInput SourcePort => SourceInput(Source, dbObjectInput, indexInput, idInput, nameInput);

        protected override void OnVarChanged(byte varId)
        {
            if (varId != SourceVarId) return;
            // All four ports are removed first, then the one for the new Source is attached and
            // listeners are notified.
            RemovePorts(dbObjectInput, indexInput, idInput, nameInput);
            AddValueInput(SourcePort);
            OnSourceChange?.Invoke();
        }

        public override string GetPublicVarLabel(byte varId) => varId == SourceVarId ? "Source" : null;

        /// <summary>finds the object by the current source</summary>
        protected object Find(BGCalcFlowContext context, Func<object, object> byDbObject, Func<int, object> byIndex, Func<BGId, object> byId, Func<string, object> byName)
        {
            object result;
            switch (Source)
            {
                case BGCalcUnitSourceEnum.Entity:
                    var dbObject = dbObjectInput.GetValue(context);
                    result = dbObject == null ? null : byDbObject(dbObject);
                    break;
                case BGCalcUnitSourceEnum.Index:
                    result = byIndex(indexInput.GetValue<int>(context));
                    break;
                case BGCalcUnitSourceEnum.Id:
                    result = byId(idInput.GetValue<BGId>(context));
                    break;
                case BGCalcUnitSourceEnum.Name:
                    result = byName(nameInput.GetValue<string>(context));
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return result;
        }

        /// <summary>
        /// BGException is thrown directly here rather than through Error, because this method is
        /// static.
        /// </summary>
        protected static BGMetaEntity MetaFrom(BGCalcValueInput metaInput, BGCalcFlowContext context)
        {
            // Any value that is not a table, including null, counts as not set.
            var meta = metaInput.GetValue(context) as BGMetaEntity;
            if (meta == null) throw new BGException("Table is not set");
            return meta;
        }
    }

    /// <summary>
    /// A table: of a row (source Entity), or by index, id or name
    /// </summary>
    [BGCalcUnitDefinition("Database/Generic/meta/Get meta")]
    public class BGCalcUnitGetMeta : BGCalcUnitWithSource
    {
        public override string Title => "Get meta";
        protected override BGCalcTypeCode DbObjectCode => BGCalcTypeCodeRegistry.Entity;
        protected override string DbObjectName => "Entity";

        protected override void Definition()
        {
            // Port "a" takes a row here; the table is read from the row.
            AddSourcePort();
            ValueOutput(BGCalcTypeCodeRegistry.Meta, "meta", "Meta", context =>
            {
                // Repo is captured once per evaluation and shared by the three lookups.
                var repo = Repo;
                // A non-row object on port "a" fails the cast. The index is bounds-checked; with 2
                // tables, index 2 gives null.
                return Find(context, o => ((BGEntity) o).Meta,
                    i => i >= 0 && i < repo.CountMeta ? repo.GetMeta(i) : null,
                    id => repo.GetMeta(id),
                    name => repo.GetMeta(name));
            });
        }
    }

    /// <summary>
    /// A field of a table: of a cell (source Entity), or by index, id or name in the table
    /// </summary>
    [BGCalcUnitDefinition("Database/Generic/field/Get field")]
    public class BGCalcUnitGetField : BGCalcUnitWithSource
    {
        public override string Title => "Get field";
        protected override BGCalcTypeCode DbObjectCode => BGCalcTypeCodeRegistry.Cell;
        protected override string DbObjectName => "Cell";

        protected override void Definition()
        {
            // The table port "m" is always present but is read only for the index, id and name
            // sources.
            var metaInput = ValueInput(BGCalcTypeCodeRegistry.Meta, "m", "Meta");
            AddSourcePort();
            ValueOutput(BGCalcTypeCodeRegistry.Field, "field", "Field", context =>
            {
                // With the Entity source, the field comes from the cell itself and the table input
                // is not read.
                if (Source == BGCalcUnitSourceEnum.Entity) return Find(context, o => ((BGCalcCell) o).Field, null, null, null);
                // The other sources need the table, and an unset table throws here.
                var meta = MetaFrom(metaInput, context);
                return Find(context, null,
                    i => i >= 0 && i < meta.CountFields ? meta.GetField(i) : null,
                    id => meta.GetField(id, false),
                    name => meta.GetField(name, false));
            });
        }
    }

    /// <summary>
    /// A row of a table: of a cell (source Entity), or by index, id or name in the table
    /// </summary>
    [BGCalcUnitDefinition("Database/Generic/entity/Get entity")]
    public class BGCalcUnitGetEntity : BGCalcUnitWithSource
    {
        public override string Title => "Get entity";
        protected override BGCalcTypeCode DbObjectCode => BGCalcTypeCodeRegistry.Cell;
        protected override string DbObjectName => "Cell";

        protected override void Definition()
        {
            var metaInput = ValueInput(BGCalcTypeCodeRegistry.Meta, "m", "Meta");
            AddSourcePort();
            ValueOutput(BGCalcTypeCodeRegistry.Entity, "entity", "Entity", context =>
            {
                // With the Entity source, the row comes from the cell and the table input is
                // ignored.
                if (Source == BGCalcUnitSourceEnum.Entity) return Find(context, o => ((BGCalcCell) o).Entity, null, null, null);
                var meta = MetaFrom(metaInput, context);
                // Index lookups outside 0..CountEntities-1 give null rather than an error.
                return Find(context, null,
                    i => i >= 0 && i < meta.CountEntities ? meta.GetEntity(i) : null,
                    id => meta.GetEntity(id),
                    name => meta.GetEntity(name));
            });
        }
    }

    /// <summary>
    /// Sets the value of a cell
    /// </summary>
    public class BGCalcUnitCellSetValue : BGCalcUnitA
    {
        public override string Title => "Cell set value";

        protected override void Definition()
        {
            var output = ControlOutput("out", "Out");
            // Both locals are null when the handler is created and are assigned below, before the
            // handler can run.
            BGCalcValueInput cell = null, value = null;
            ControlInput("in", "In", context =>
            {
                var c = cell.GetValue(context) as BGCalcCell;
                if (c == null) throw Error("Cell is not set");
                // The value is written through the cell's Value setter, so the cell's own field
                // and row receive it.
                c.Value = value.GetValue(context);
                return output;
            });
            cell = ValueInput(BGCalcTypeCodeRegistry.Cell, "cell", "Cell");
            value = ValueInput(BGCalcTypeCodeRegistry.Object, "value", "Value");
        }
    }

    /// <summary>
    /// Sets the value of a field of a row
    /// </summary>
    public class BGCalcUnitCellSetValue2 : BGCalcUnitA
    {
        public override string Title => "Cell set value";

        protected override void Definition()
        {
            var output = ControlOutput("out", "Out");
            BGCalcValueInput field = null, entity = null, value = null;
            ControlInput("in", "In", context =>
            {
                // Both inputs are read before either check, so an unset field is reported before
                // an unset row.
                var f = field.GetValue(context) as BGField;
                var e = entity.GetValue(context) as BGEntity;
                if (f == null) throw Error("Field is not set");
                if (e == null) throw Error("Entity is not set");
                // A temporary cell is built from the field and the row so that the value goes
                // through the same cell setter as in the single-cell unit.
                new BGCalcCell(f, e).Value = value.GetValue(context);
                return output;
            });
            field = ValueInput(BGCalcTypeCodeRegistry.Field, "field", "Field");
            entity = ValueInput(BGCalcTypeCodeRegistry.Entity, "entity", "Entity");
            value = ValueInput(BGCalcTypeCodeRegistry.Object, "value", "Value");
        }
    }

    /// <summary>
    /// Adds a row to a table; the new row is given by the Entity output
    /// </summary>
    public class BGCalcUnitCreateEntity : BGCalcUnitA
    {
        public override string Title => "New entity";

        protected override void Definition()
        {
            var output = ControlOutput("out", "Out");
            BGCalcValueInput meta = null;
            // This output has no evaluator (null is passed); the "in" handler stores the new row
            // in the context through SetOutput.
            BGCalcValueOutput entity = null;
            ControlInput("in", "In", context =>
            {
                var m = meta.GetValue(context) as BGMetaEntity;
                if (m == null) throw Error("Table is not set");
                // The new row is created and published to the Entity output before control moves
                // to "out".
                context.SetOutput(entity, m.NewEntity());
                return output;
            });
            meta = ValueInput(BGCalcTypeCodeRegistry.Meta, "meta", "Meta");
            entity = ValueOutput(BGCalcTypeCodeRegistry.Entity, "entity", "Entity", null);
        }
    }

    /// <summary>
    /// Deletes a row
    /// </summary>
    public class BGCalcUnitDeleteEntity : BGCalcUnitA
    {
        public override string Title => "Delete entity";

        protected override void Definition()
        {
            var output = ControlOutput("out", "Out");
            BGCalcValueInput entity = null;
            ControlInput("in", "In", context =>
            {
                var e = entity.GetValue(context) as BGEntity;
                if (e == null) throw Error("Entity is not set");
                // The row is deleted on the table; the handler then continues to "out".
                e.Delete();
                return output;
            });
            entity = ValueInput(BGCalcTypeCodeRegistry.Entity, "entity", "Entity");
        }
    }

    /// <summary>
    /// Value of a calc field's cell (variable 1), computed with the public variables of the field's graph
    /// given by the inputs (port ids "v" + variable id)
    /// </summary>
    [BGCalcUnitDefinition("Database/Generic/cell/Call calculated")]
    public class BGCalcUnitCallCalculated : BGCalcUnitA, BGCalcUnitInitializable
    {
        /// <summary>
        /// Id of the variable holding the cell; the cell can be null until one is chosen.
        /// </summary>
        public const byte CellVarId = 1;

        /// <summary>the cell was changed (value ports were rebuilt)</summary>
        public event Action OnCellChange;

        /// <summary>
        /// Null when the variable is missing or holds something other than a cell.
        /// </summary>
        public BGCalcCell Cell => GetVarValue(CellVarId) as BGCalcCell;

        public override string Title => "Call calculated" + (Cell == null ? "" : " [" + Cell + "]");

        public void Init() => SetVarValue(CellVarId, BGCalcTypeCodeRegistry.Cell, null);

        protected override void Definition()
        {
            // Init sets the cell variable to null, so a unit without a chosen cell has no variable
            // inputs and an Object result.
            if (GetVar(CellVarId) == null) Init();
            DefineValuePorts();
        }

        /// <summary>
        /// Builds one input per public variable of the cell's field graph, with port id "v" +
        /// variable id (variable 3 gives "v3"). The result port takes the field's ResultCode, or
        /// Object when there is none.
        /// </summary>
        private void DefineValuePorts()
        {
            var calcField = Cell?.Field as BGFieldCalcI;
            // The variable ids are kept with their ports so that the evaluator can map input
            // values back to graph variables.
            var inputs = new List<Tuple<byte, BGCalcValueInput>>();
            var graph = calcField?.Graph;
            var vars = graph?.GetVars();
            if (vars != null)
                foreach (var variable in vars.Variables)
                {
                    if (!variable.IsPublic) continue;
                    inputs.Add(Tuple.Create(variable.Id, ValueInput(variable.TypeCode, "v" + variable.Id, variable.Name)));
                }

            ValueOutput(calcField?.ResultCode ?? BGCalcTypeCodeRegistry.Object, "result", "Result", context =>
            {
                var cell = Cell;
                if (cell == null) throw Error("Cell is not set");
                // The field is checked again at evaluation time, because the cell can change after
                // the ports were built.
                if (!(cell.Field is BGFieldCalcI field)) throw Error("Field $ is not a calculated field", cell.Field.FullName);
                var overrides = new Dictionary<byte, object>();
                foreach (var tuple in inputs)
                    if (tuple.Item2.ConnectedPort != null || tuple.Item2.HasDefaultValue)
                        overrides[tuple.Item1] = tuple.Item2.GetValue(context);
                // The row's stored overrides are merged with these inside Calculate, and the
                // values given here win on a clash.
                return field.Calculate(cell.Entity, overrides);
            });
        }

        protected override void OnVarChanged(byte varId)
        {
            if (varId != CellVarId) return;
            // The port collections are copied before the loop because RemovePort changes them
            // while they are iterated.
            foreach (var port in new List<BGCalcValueInputI>(InValues)) RemovePort(port);
            foreach (var port in new List<BGCalcValueOutputI>(OutValues)) RemovePort(port);
            // All ports are rebuilt for the new cell's graph, and then listeners are notified.
            DefineValuePorts();
            OnCellChange?.Invoke();
        }

        /// <summary>
        /// Only the cell variable has a public label.
        /// </summary>
        public override string GetPublicVarLabel(byte varId) => varId == CellVarId ? "Cell" : null;
    }
}
