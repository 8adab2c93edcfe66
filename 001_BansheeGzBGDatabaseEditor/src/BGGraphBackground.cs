using UnityEngine;
using UnityEngine.UIElements;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Grid drawn behind the nodes of a graph view (calc graph, diagram): fills its parent, with a line
    /// every spacing pixels and a thick line every ThickLineEvery lines over the background color.
    /// (The editor stand-in draws nothing: the element keeps the settings and fills its parent.)
    /// </summary>
    public class BGGraphBackground : VisualElement
    {
        /// <summary>every which line is drawn thick</summary>
        public const int ThickLineEvery = 10;

        private readonly Color lineColor;
        private readonly Color thickLineColor;
        private readonly Color backgroundColor;
        private readonly float spacing;

        public BGGraphBackground(Color lineColor, Color thickLineColor, Color backgroundColor, float spacing)
        {
            this.lineColor = lineColor;
            this.thickLineColor = thickLineColor;
            this.backgroundColor = backgroundColor;
            this.spacing = spacing <= 0 ? 1 : spacing;
            name = "BGGraphBackground";
            this.StretchToParentSize();
        }
    }
}
