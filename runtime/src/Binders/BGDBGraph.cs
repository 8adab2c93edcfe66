using System;
using UnityEngine;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Graph binder model: the result of a calc graph (run with the binder's game object as context) is written to the target.
    /// The graph is stored as base64 text of its saved form.
    /// </summary>
    [Serializable]
    public class BGDBGraph : BGDBA
    {
        [SerializeField] private string graphContent;
        [SerializeField] private int typeCode = BGCalcTypeCodeRegistry.String.TypeCode;

        private BGCalcGraph graph;
        private string graphLoadedFrom;
        private GameObject contextGameObject;
        private BGCalcGraphTypeEnum graphType = BGCalcGraphTypeEnum.Binder;

        /// <summary>
        /// Type code of the graph's result (BGCalcTypeCode.TypeCode)
        /// </summary>
        public int TypeCode
        {
            get => typeCode;
            set => typeCode = value;
        }

        /// <summary>
        /// Saved form of the graph (null if none)
        /// </summary>
        public byte[] GraphContent
        {
            get => string.IsNullOrEmpty(graphContent) ? null : Convert.FromBase64String(graphContent);
            set
            {
                graphContent = value == null ? null : Convert.ToBase64String(value);
                if (value == null) graph = null;
                graphLoadedFrom = graphContent;
            }
        }

        /// <summary>
        /// The graph (null if there is none yet: see EnsureGraph)
        /// </summary>
        public BGCalcGraph Graph
        {
            get
            {
                if (string.IsNullOrEmpty(graphContent)) return graph;
                if (graph == null || !string.Equals(graphLoadedFrom, graphContent))
                {
                    //content written from outside (e.g. saved by the editor through serialization): load it,
                    //unless it is the current graph's own saved form
                    if (graph == null || !string.Equals(Convert.ToBase64String(graph.ToBytes()), graphContent))
                    {
                        graph = BGCalcGraph.ExistingGraph();
                        graph.FromBytes(new ArraySegment<byte>(GraphContent));
                    }

                    graphLoadedFrom = graphContent;
                }

                return graph;
            }
        }

        /// <summary>
        /// The graph, created (with its start unit) if there is none
        /// </summary>
        public BGCalcGraph EnsureGraph()
        {
            var existing = Graph;
            if (existing != null) return existing;
            graph = BGCalcGraph.NewGraph(ResultTypeCode);
            return graph;
        }

        private BGCalcTypeCode ResultTypeCode => BGCalcTypeCodeRegistry.Get(typeCode);

        /// <summary>
        /// Type of the graph's result
        /// </summary>
        public Type TargetType => ResultTypeCode?.Type;

        /// <summary>
        /// The game object the graph runs for; loadGraph also loads the graph from its saved form now
        /// </summary>
        public void SetContext(GameObject gameObject, bool loadGraph = true)
        {
            contextGameObject = gameObject;
            if (loadGraph) EnsureGraph();
        }

        /// <summary>
        /// The kind of graph run (Binder for batch binders, BINDER_GO for a graph binder component)
        /// </summary>
        internal BGCalcGraphTypeEnum GraphType
        {
            get => graphType;
            set => graphType = value;
        }

        protected override Type ValueType => TargetType == typeof(object) ? null : TargetType;

        /// <summary>
        /// Result of the graph (throws if the graph throws)
        /// </summary>
        public override object ValueToBind
        {
            get
            {
                var g = Graph;
                if (g == null) return null;
                var context = BGCalcFlowContext.Get();
                try
                {
                    context.CurrentGameObject = contextGameObject != null ? contextGameObject : TargetGameObject;
                    context.GraphType = graphType;
                    var result = g.Execute(context);
                    var code = ResultTypeCode;
                    return code == null ? result : code.Convert(result);
                }
                finally
                {
                    BGCalcFlowContext.Return(context);
                }
            }
        }

        public override string Error
        {
            get
            {
                if (Graph == null) return "Graph is not set";
                return base.Error;
            }
        }

        protected override void ForEachSourceField(Action<BGField> action)
        {
            var g = Graph;
            (g == null ? BGRepo.I : g.Repo).ForEachField(action);
        }
    }
}
