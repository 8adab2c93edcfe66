using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Where a graph is used; the editor offers units by it
    /// </summary>
    public enum BGCalcGraphTypeEnum
    {
        /// <summary>a calc field's graph (value of a row)</summary>
        CalculateAll = 0,
        /// <summary>a graph run on a game object (current GameObject): the binders' graphs</summary>
        CalculateRow,
        /// <summary>a graph run on a row that changes the database (write units, no result): the action field's graph</summary>
        CalculateCell,
        ACTION = CalculateCell,
        Binder = CalculateRow,
        BINDER_GO = CalculateRow,
        Field = 3,
        Graph,
        String,
        Ui,
        MetaField = CalculateRow
    }

    /// <summary>
    /// Calc graph: units linked by ports. Running it starts at the GraphStart unit and follows the
    /// control links; a unit pulls the values of its value inputs from the linked outputs. The
    /// SetResult unit sets the graph's result.
    /// </summary>
    public class BGCalcGraph : BGCalcVarsOwnerI
    {
        /// <summary>max number of units</summary>
        public const int MaxUnits = 255;

        private readonly List<BGCalcUnitA> units = new List<BGCalcUnitA>();
        private BGCalcVarContainer vars;
        private BGRepo repo;
        private int batchLevel;
        private bool changedInBatch;
        private bool silent;

        /// <summary>any change of units, links, positions or variables</summary>
        public event Action OnAnyChange;

        /// <summary>the database objects of the graph are looked up in (default: BGRepo.I)</summary>
        public BGRepo Repo
        {
            get => repo ?? BGRepo.I;
            set => repo = value;
        }

        public int UnitsCount => units.Count;

        /// <summary>the unit the graph starts from (null if none)</summary>
        public BGCalcUnitGraphStart StartUnit
        {
            get
            {
                foreach (var unit in units)
                    if (unit is BGCalcUnitGraphStart start)
                        return start;
                return null;
            }
        }

        private BGCalcGraph()
        {
        }

        /// <summary>a new graph with its start unit</summary>
        public static BGCalcGraph NewGraph(BGCalcTypeCode resultCode = null)
        {
            var graph = new BGCalcGraph();
            graph.AddUnit(new BGCalcUnitGraphStart());
            return graph;
        }

        /// <summary>an empty graph to load saved content into</summary>
        public static BGCalcGraph ExistingGraph() => new BGCalcGraph();

        //================================================================================================
        //                                              Units
        //================================================================================================
        /// <summary>builds the unit's ports for this graph without adding the unit</summary>
        public void Init(BGCalcUnitI unit) => ((BGCalcUnitA) unit).InitInGraph(this);

        public void AddUnit(BGCalcUnitI unit)
        {
            var unitA = unit as BGCalcUnitA ?? throw new BGException("Unit should extend BGCalcUnitA");
            if (units.Contains(unitA)) return;
            if (units.Count >= MaxUnits) throw new BGException("Max number of units=$ was already added", MaxUnits);
            if (unitA is BGCalcUnitGraphStart && StartUnit != null) throw new BGException("Graph can have one start unit only");
            var id = 0;
            while (FindUnit((byte) id) != null) id++;
            AddUnit(unitA, (byte) id);
        }

        internal void AddUnit(BGCalcUnitA unit, byte id)
        {
            unit.Id = id;
            units.Add(unit);
            unit.InitInGraph(this);
            FireChange();
        }

        public BGCalcUnitI FindUnit(byte id)
        {
            foreach (var unit in units)
                if (unit.Id == id)
                    return unit;
            return null;
        }

        public List<BGCalcUnitI> FindUnits(Predicate<BGCalcUnitI> filter)
        {
            var result = new List<BGCalcUnitI>();
            foreach (var unit in units)
                if (filter == null || filter(unit))
                    result.Add(unit);
            return result;
        }

        public void ForEachUnit(Action<BGCalcUnitI> action, Predicate<BGCalcUnitI> filter)
        {
            foreach (var unit in new List<BGCalcUnitA>(units))
                if (filter == null || filter(unit))
                    action(unit);
        }

        /// <summary>removes the unit and its links</summary>
        public void RemoveUnit(BGCalcUnitI unit)
        {
            var unitA = unit as BGCalcUnitA;
            if (unitA == null || !units.Remove(unitA)) return;
            foreach (var port in unitA.Ports) ((BGCalcPortA) port).DisconnectAll(false);
            FireChange();
        }

        public void RemoveUnits(List<BGCalcUnitI> toRemove) => Batch(() => toRemove.ForEach(RemoveUnit), true);

        /// <summary>removes all units and variables</summary>
        public void Clear()
        {
            foreach (var unit in units)
            foreach (var port in unit.Ports)
                ((BGCalcPortA) port).DisconnectAll(false);
            units.Clear();
            vars?.Clear();
            FireChange();
        }

        //================================================================================================
        //                                              Variables
        //================================================================================================
        public BGCalcVarContainer GetVars(bool createIfMissing = false)
        {
            if (vars == null && createIfMissing) vars = new BGCalcVarContainer(this);
            return vars;
        }

        public void OnVarsChange() => FireChange();

        //================================================================================================
        //                                              Events
        //================================================================================================
        /// <summary>runs the action as one change: single change events are not fired, one event is fired after (if fireEvent)</summary>
        public void Batch(Action action, bool fireEvent)
        {
            batchLevel++;
            try
            {
                action();
            }
            finally
            {
                batchLevel--;
            }

            if (batchLevel == 0 && (fireEvent || changedInBatch))
            {
                changedInBatch = false;
                if (fireEvent || !silent) OnAnyChange?.Invoke();
            }
        }

        internal void FireChange()
        {
            if (silent) return;
            if (batchLevel > 0)
            {
                changedInBatch = true;
                return;
            }

            OnAnyChange?.Invoke();
        }

        internal void WithEventsDisabled(Action action)
        {
            var old = silent;
            silent = true;
            try
            {
                action();
            }
            finally
            {
                silent = old;
            }
        }

        //================================================================================================
        //                                              Run
        //================================================================================================
        /// <summary>runs the graph and returns its result (set by SetResult; null if not set)</summary>
        public object Execute(BGCalcFlowContext context)
        {
            if (context.Graph == null) context.Graph = this;
            context.StartRun(this);
            var start = StartUnit;
            if (start == null) throw new BGException("Graph has no start unit");

            BGCalcControlOutputI output = start.Out;
            var steps = 0;
            while (output != null)
            {
                var input = output.ConnectedPort;
                if (input == null) break;
                if (++steps > BGCalcFlowContext.MaxSteps) throw new BGException("Graph did not end after $ steps: is there an endless loop?", BGCalcFlowContext.MaxSteps);
                try
                {
                    output = input.Run(context);
                }
                catch (Exception e)
                {
                    if (!e.Data.Contains("u")) e.Data["u"] = input.Unit.Title;
                    throw;
                }
            }

            return context.Result;
        }

        /// <summary>runs the graph and returns its result as T (default if not set)</summary>
        public T Execute<T>(BGCalcFlowContext context)
        {
            var result = Execute(context);
            if (result == null) return default;
            if (result is T typed) return typed;
            if (result is IConvertible && typeof(IConvertible).IsAssignableFrom(typeof(T)))
                return (T) global::System.Convert.ChangeType(result, typeof(T), global::System.Globalization.CultureInfo.InvariantCulture);
            throw new BGException("Graph result [$] of type $ can not be converted to $", result, result.GetType().Name, typeof(T).Name);
        }

        //================================================================================================
        //                                              Save/load
        //================================================================================================
        public byte[] ToBytes() => Encoding.UTF8.GetBytes(new BGCalcSaverString(this).Save());

        /// <summary>loads the content saved by ToBytes (the graph should be empty)</summary>
        public void FromBytes(ArraySegment<byte> bytes) => new BGCalcLoaderString().Load(this, Encoding.UTF8.GetString(bytes.Array, bytes.Offset, bytes.Count));

        public string ToJsonString() => new BGCalcSaverString(this).Save();

        /// <summary>loads the content saved by ToJsonString (the graph should be empty)</summary>
        public void FromJsonString(string json) => new BGCalcLoaderString().Load(this, json);

        internal List<BGCalcUnitA> Units => units;
    }

    /// <summary>
    /// State of one run of a graph: current row/game object, variable values, outputs set by units, the result.
    /// Pooled: take one with Get and give it back with Return.
    /// </summary>
    public class BGCalcFlowContext
    {
        /// <summary>max number of control steps of one run</summary>
        public const int MaxSteps = 100000;

        private const int MaxDepth = 64;

        [ThreadStatic] private static Stack<BGCalcFlowContext> pool;
        [ThreadStatic] private static int depth;

        private readonly Dictionary<byte, object> varValues = new Dictionary<byte, object>();
        private readonly Dictionary<BGCalcValueOutputI, object> outputs = new Dictionary<BGCalcValueOutputI, object>();
        private readonly HashSet<BGCalcValueOutputI> evaluating = new HashSet<BGCalcValueOutputI>();
        private Dictionary<byte, object> overrides;
        private BGCalcGraph runGraph;

        public BGEntity CurrentEntity;
        public GameObject CurrentGameObject;
        public BGCalcGraph Graph;
        public BGCalcGraphTypeEnum GraphType;

        /// <summary>result set by SetResult</summary>
        public object Result;

        public static BGCalcFlowContext Get()
        {
            if (depth >= MaxDepth) throw new BGException("Calc graphs call each other too deep ($ levels): is there a recursive call?", MaxDepth);
            depth++;
            if (pool == null) pool = new Stack<BGCalcFlowContext>();
            return pool.Count > 0 ? pool.Pop() : new BGCalcFlowContext();
        }

        public static void Return(BGCalcFlowContext context)
        {
            if (context == null) return;
            depth--;
            context.Reset();
            if (pool == null) pool = new Stack<BGCalcFlowContext>();
            pool.Push(context);
        }

        private void Reset()
        {
            varValues.Clear();
            outputs.Clear();
            evaluating.Clear();
            overrides = null;
            runGraph = null;
            CurrentEntity = null;
            CurrentGameObject = null;
            Graph = null;
            GraphType = default;
            Result = null;
        }

        internal void StartRun(BGCalcGraph graph)
        {
            runGraph = graph;
            varValues.Clear();
            outputs.Clear();
            evaluating.Clear();
            Result = null;
        }

        /// <summary>values of public variables to use instead of the graph's ones (a row's overrides)</summary>
        public void SetVarOverrides(Dictionary<byte, object> values) => overrides = values;

        //------------------------ variables
        public object GetVar(byte id)
        {
            if (varValues.TryGetValue(id, out var value)) return value;
            if (overrides != null && overrides.TryGetValue(id, out value)) return value;
            var variable = (runGraph ?? Graph)?.GetVars()?.GetVar(id);
            if (variable == null) throw new BGException("Variable with id $ is not found", id);
            return variable.Value;
        }

        public void SetVar(byte id, object value) => varValues[id] = value;

        //------------------------ outputs
        public void SetOutput(BGCalcValueOutputI output, object value) => outputs[output] = value;

        public object GetOutput(BGCalcValueOutputI output) => outputs.TryGetValue(output, out var value) ? value : output.TypeCode.DefaultValue;

        internal void EnterOutput(BGCalcValueOutputI output)
        {
            if (!evaluating.Add(output)) throw new BGException("Cycle in graph: value of $.$ depends on itself", output.Unit.Title, output.Name);
        }

        internal void ExitOutput(BGCalcValueOutputI output) => evaluating.Remove(output);
    }
}
