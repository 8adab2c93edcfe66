using System.Collections.Generic;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Adds custom node definitions to the calculation graph view.
    /// </summary>
    public interface BGCalcCustomNodeProviderI
    {
        IEnumerable<BGCalcUnitDefinition> GetDefinitions(BGCalcGraphViewContext context);
    }
}
