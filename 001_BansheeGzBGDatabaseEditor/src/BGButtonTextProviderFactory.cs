using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using UnityEditor;
using UnityEngine;
using System.Reflection;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Sent to button text provider initialization
    /// </summary>
    public class BGButtonTextInitRequest
    {
        /// <summary>
        /// what field has this provider
        /// </summary>
        public readonly BGField Field;

        /// <summary>
        /// external parameters set by user
        /// </summary>
        public readonly IDictionary<string, string> Parameters;
        
        public BGButtonTextInitRequest(BGField field, IDictionary<string, string> parameters)
        {
            Field = field;
            Parameters = parameters;
        }
    }
    
    /// <summary>
    /// Marks class as "BGButtonTextProviderI" implementation, it is used to build fields buttons text
    /// </summary>
    public class BGButtonTextProviderAttribute : Attribute
    {
        /// <summary>
        /// Ex: text tag processor
        /// </summary>
        public string Name;
        
        /// <summary>
        /// Ex: Parse any text, supports tags me=() and var[]
        /// </summary>
        public string Description;
        
        /// <summary>
        /// true - built in button text provider
        /// </summary>
        public bool BuiltIn;
    }
    
    public static class BGButtonTextProviderFactory
    {
        //attempt to create BGButtonTextProviderI from configuration of the given field
        public static BGButtonTextProviderI GetButtonTextProvider(BGField field)
        {
            //any settings?
            if (!BGSettingsEditor.Model.Id2FieldConfig.TryGetValue(field.Id, out var fieldConfig)) return null;

            BGButtonTextProviderI provider;
            
            switch (fieldConfig.BTMode)
            {
                case BGFieldConfigModel.BTModeEnum.Class:
                    // Any error while resolving or creating the class is logged and returns null,
                    // which falls back to the default text.
                    try
                    {
                        //check type
                        BGException.ThrowIf(string.IsNullOrEmpty(fieldConfig.BTProviderClass) , "Type is not set");
                        var type = BGUtil.GetType(fieldConfig.BTProviderClass);
                        
                        BGException.ThrowIf(type == null , "Type $ is not found", fieldConfig.BTProviderClass);
                        BGException.ThrowIf(!typeof(BGButtonTextProviderI).IsAssignableFrom(type) , "Type $ does not implement BGButtonTextProviderI", fieldConfig.BTProviderClass);
                        
                        //create
                        provider = (BGButtonTextProviderI) Activator.CreateInstance(type);

                    }
                    catch (Exception e)
                    {
                        Debug.Log("Can not create button text provider for field "+field.FullName+", fallback to default..");
                        Debug.LogException(e);
                        return null;
                    }
                    break;
                case BGFieldConfigModel.BTModeEnum.Graph:
                    try
                    {
                        BGException.ThrowIf(string.IsNullOrEmpty(fieldConfig.BTGraph) , "Graph is not created");
                        
                        //populate graph with saved data
                        var graph = BGCalcGraph.ExistingGraph();
                        // The graph is loaded from the JSON saved in the field configuration on
                        // every call, so each provider gets its own graph.
                        graph.FromJsonString(fieldConfig.BTGraph);
                        provider = new BGButtonTextProviderGraph(graph);

                    }
                    catch (Exception e)
                    {
                        Debug.Log("Can not create button text provider for field "+field.FullName+", fallback to default..");
                        Debug.LogException(e);
                        return null;
                    }
                    break;
                default:
                    // Unlike creation failures, an unknown mode throws and is not turned into a
                    // fallback.
                    throw new ArgumentException("BTMode");
            }
            
            //initialize if providers supports this 
            if (provider is BGButtonTextProviderInitializableI initializableProvider) initializableProvider.Init(new BGButtonTextInitRequest(field, fieldConfig.BTParameters));

            return provider;
        }
    }

    /// <summary>
    /// Uses graph to build result string
    /// </summary>
    public class BGButtonTextProviderGraph : BGButtonTextProviderI
    {
        private readonly BGCalcGraph graph;
        public BGButtonTextProviderGraph(BGCalcGraph graph)
        {
            this.graph = graph;
        }

        public BGButtonTextResponse GetButtonText(BGButtonTextRequest request)
        {
            // The context comes from a shared pool and is returned in finally, even when the graph
            // throws.
            var context = BGCalcFlowContext.Get();
            try
            {
                context.CurrentEntity = request.Entity;
                context.Graph = graph;
                context.GraphType = BGCalcGraphTypeEnum.String;

                return new BGButtonTextResponse {Text = graph.Execute<string>(context)};
            }
            finally
            {
                BGCalcFlowContext.Return(context);
            }
        }
    }
}
