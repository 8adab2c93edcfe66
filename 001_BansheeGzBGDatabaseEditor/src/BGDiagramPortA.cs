/*
 * Base for diagram ports: a horizontal GraphView port whose direction and single or multi capacity
 * come from two flags, with the label exposed as Caption for width estimates.
 */
using System;
using UnityEditor.Experimental.GraphView;

namespace BansheeGz.BGDatabase.Editor
{
    public abstract class BGDiagramPortA : Port, BGDiagramPortI
    {
        public string Caption => portName;

        protected BGDiagramPortA(bool input, bool allowMulti, Type type) :
            base(Orientation.Horizontal, input? Direction.Input : Direction.Output, allowMulti ? Capacity.Multi : Capacity.Single, type)
        {
        }
    }
}
