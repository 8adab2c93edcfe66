/*
 * A graph edge type for calc graph views that adds nothing to GraphView's Edge.
 */
using UnityEditor.Experimental.GraphView;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGCalcEdgeView : Edge
    {
    }
}
