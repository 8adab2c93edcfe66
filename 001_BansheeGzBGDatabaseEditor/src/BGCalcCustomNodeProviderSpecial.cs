/*
 * Three providers of "Special" nodes. Each returns null when the context has no ResultCode, and
 * otherwise a single definition that depends on the graph type. Get current entity is offered for
 * CalculateAll and CalculateCell graphs. Get current GameObject is offered only for CalculateRow
 * graphs. Set result is offered for every type except CalculateCell.
 */
using System.Collections.Generic;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGCalcCustomNodeProviderGetCurrentEntity : BGCalcCustomNodeProviderI
    {
        public IEnumerable<BGCalcUnitDefinition> GetDefinitions(BGCalcGraphViewContext context)
        {
            // A null return is skipped by the search tree builder, so in that case this provider
            // adds no entries.
            if (context.ResultCode == null) return null;
            if (context.ContextType != BGCalcGraphTypeEnum.CalculateAll &&
                context.ContextType != BGCalcGraphTypeEnum.CalculateCell) return null;

            var result = new List<BGCalcUnitDefinition>();

            var func = BGCalcUnitDefinition.CreateDefinition(typeof(BGCalcUnitGetCurrentEntity), "Special/Get current entity");
            func.CreateDelegate = () => new BGCalcUnitGetCurrentEntity();
            result.Add(func);

            return result;
        }
    }

    public class BGCalcCustomNodeProviderGetCurrentGameObject : BGCalcCustomNodeProviderI
    {
        public IEnumerable<BGCalcUnitDefinition> GetDefinitions(BGCalcGraphViewContext context)
        {
            if (context.ResultCode == null) return null;
            if (context.ContextType != BGCalcGraphTypeEnum.CalculateRow) return null;

            var result = new List<BGCalcUnitDefinition>();

            var func = BGCalcUnitDefinition.CreateDefinition(typeof(BGCalcUnitGetCurrentGameObject), "Special/Get current GameObject");
            func.CreateDelegate = () => new BGCalcUnitGetCurrentGameObject();
            result.Add(func);

            return result;
        }
    }

    public class BGCalcCustomNodeProviderSetResult : BGCalcCustomNodeProviderI
    {
        public IEnumerable<BGCalcUnitDefinition> GetDefinitions(BGCalcGraphViewContext context)
        {
            if (context.ResultCode == null) return null;
            if (context.ContextType == BGCalcGraphTypeEnum.CalculateCell) return null;

            var result = new List<BGCalcUnitDefinition>();

            var func = BGCalcUnitDefinition.CreateDefinition(typeof(BGCalcUnitSetResult), "Special/Set result");
            func.CreateDelegate = () =>
            {
                var setResult = new BGCalcUnitSetResult();
                // The lambda captures the context, so ResultCode is read when the node is created,
                // not when the menu is built.
                setResult.Init(context.ResultCode);
                return setResult;
            };
            result.Add(func);

            return result;
        }
    }
}
