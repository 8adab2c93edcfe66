// Stands in for the visual-scripting packages installed in a project (Unity Visual Scripting, FlowCanvas): the base types the unit/node generators look up by name.
namespace Unity.VisualScripting
{
    /// <summary>base type of Visual Scripting units (the Bolt generator checks that the package is installed by this name)</summary>
    public abstract class Unit
    {
    }
}

namespace FlowCanvas.Nodes
{
    /// <summary>base type of FlowCanvas simplex nodes (the FlowCanvas generator checks that the asset is installed by this name)</summary>
    public abstract class SimplexNode
    {
    }
}
