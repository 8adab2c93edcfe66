/*
 * Shows a literal calculation unit as a node in the editor graph view, with the unit's own title
 * as the node heading.
 */
using UnityEditor.Experimental.GraphView;
using UnityEngine;
using UnityEngine.UIElements;

namespace BansheeGz.BGDatabase.Editor
{


    public class BGCalcNodeViewLiteral : BGCalcNodeView
    {


        readonly VisualElement defaultValueControl;

        protected override string Title => Unit.Title;

        /// <summary>
        /// Hands the graph and unit to the base view and adds no setup of its own.
        /// </summary>
        public BGCalcNodeViewLiteral(BGCalcGraphView graph, BGCalcUnitLiteral unit) : base(graph, unit)
        {

        }

    }


}
