/*
 * Holds what a graph view needs: the graph, the result type code and a graph kind. The graph is
 * either fixed at construction or, when that is null, fetched from the provider on each read of
 * Graph.
 */
using System;

namespace BansheeGz.BGDatabase.Editor{
    
	public class BGCalcGraphViewContext{
	    public readonly BGCalcTypeCode ResultCode;
	    public readonly BGCalcGraphTypeEnum ContextType;
	    
	    private readonly BGCalcGraph graph;
	    private readonly Func<BGCalcGraph> graphProvider;

	    public BGCalcGraph Graph => graph ?? graphProvider();

	    /// <summary>
	    /// When omitted, contextType takes the enum's default value.
	    /// </summary>
	    public BGCalcGraphViewContext(BGCalcGraph graph, BGCalcTypeCode resultCode, BGCalcGraphTypeEnum contextType = default){
	        this.graph = graph;
	        ResultCode = resultCode;
	        ContextType = contextType;
	    }

	    public BGCalcGraphViewContext(Func<BGCalcGraph> graphProvider, BGCalcTypeCode resultCode, BGCalcGraphTypeEnum contextType){
	        this.graphProvider = graphProvider;
	        ResultCode = resultCode;
	        ContextType = contextType;
	    }
	}
}
