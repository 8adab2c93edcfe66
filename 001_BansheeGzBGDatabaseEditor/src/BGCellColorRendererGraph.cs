/*
 * Colors cells by running a calc graph that the settings store as JSON, once per entity, and
 * turning the resulting color into a cached 1x1 texture.
 */
using System.Collections.Generic;
using BansheeGz.BGDatabase;
using BansheeGz.BGDatabase.Editor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGCellColorRendererGraph : BGCellColorRenderer
    {
        protected readonly BGCalcGraph graph;
        private readonly Dictionary<Color32,Texture2D> color2Texture = new Dictionary<Color32, Texture2D>();

        public BGCellColorRendererGraph(BGColoringModelCell settings) : base(settings)
        {
            // Without a stored graph the field stays null and every cell is left untinted.
            if (settings?.GraphModel == null || string.IsNullOrWhiteSpace(settings.GraphModel.Graph))
                return;
				
            graph = BGCalcGraph.ExistingGraph();
            graph.FromJsonString(settings.GraphModel.Graph);
        }

        public override Texture2D GetTexture(BGEntityCellRendererContext context)
        {
            if (graph == null)
                return null;
            
            // The context is pooled; it is returned in the finally block even if the graph throws.
            var calcContext = BGCalcFlowContext.Get();

            Color result;
            try
            {
                calcContext.CurrentEntity = context.Entity;
                calcContext.Graph = graph;
                calcContext.GraphType = BGCalcGraphTypeEnum.Field;
                result = graph.Execute<Color>(calcContext);
            }
            finally
            {
                BGCalcFlowContext.Return(calcContext);
            }

            // A result that is almost fully transparent (alpha below 0.0001) means no tint.
            if (result.a < 0.0001)
                return null;

            // Keys are Color32, so results that differ only below 8-bit precision reuse one
            // texture; destroyed textures are rebuilt.
            if (color2Texture.TryGetValue(result, out var texture))
            {
                return texture != null? texture : Set(result);
            }

            return Set(result);
        }

        private Texture2D Set(Color color)
        {
            var  result = BGEditorUtility.Texture1X1(color);
            color2Texture[color] = result;
            return result;
        }
    }
}
