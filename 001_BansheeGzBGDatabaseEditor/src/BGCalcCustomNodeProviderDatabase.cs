/*
 * Builds the node-menu entries for database access in a calc graph. For every meta in the
 * repository it adds a Get node and a Count node, and it adds a Set node when the graph context is
 * CalculateCell. Each of these nodes is bound to the meta's Id through a creation delegate. In
 * CalculateCell mode, four generic cell and entity nodes are added after all the per-meta entries.
 * The path strings become the folder hierarchy in the search window.
 */
using System.Collections.Generic;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGCalcCustomNodeProviderDatabase : BGCalcCustomNodeProviderI
    {
        public IEnumerable<BGCalcUnitDefinition> GetDefinitions(BGCalcGraphViewContext context)
        {
            var graph = context.Graph;
            List<BGCalcUnitDefinition> result = new List<BGCalcUnitDefinition>();
            // ForEachMeta calls ToDefinitions once per meta, and each call appends to the same
            // result list.
            BGRepo.I.ForEachMeta(meta => ToDefinitions(result, meta, graph, context));

            if (context.ContextType == BGCalcGraphTypeEnum.CalculateCell)
            {
                result.Add(BGCalcUnitDefinition.CreateDefinition(typeof(BGCalcUnitCellSetValue), "Database/Generic/cell/Cell set value"));
                result.Add(BGCalcUnitDefinition.CreateDefinition(typeof(BGCalcUnitCellSetValue2), "Database/Generic/cell/Cell set value2"));
                result.Add(BGCalcUnitDefinition.CreateDefinition(typeof(BGCalcUnitCreateEntity), "Database/Generic/entity/New entity"));
                result.Add(BGCalcUnitDefinition.CreateDefinition(typeof(BGCalcUnitDeleteEntity), "Database/Generic/entity/Delete entity"));
            }

            return result;
        }

        private static void ToDefinitions(List<BGCalcUnitDefinition> result, BGMetaEntity meta, BGCalcGraph calcGraph, BGCalcGraphViewContext context)
        {
            // The meta name appears in both the folder and the entry, so a meta named Items yields
            // "Database/Meta [Items]/Get [Items]". The delegate reads meta.Id only when a node is
            // actually created.
            var def = BGCalcUnitDefinition.CreateDefinition(typeof(BGCalcUnitDbGet), "Database/Meta [" + meta.Name + "]/Get [" + meta.Name + "]");
            def.CreateDelegate = () =>
            {
                var unit = new BGCalcUnitDbGet();
                unit.Init(meta.Id);
                return unit;
            };
            result.Add(def);

            if (context.ContextType == BGCalcGraphTypeEnum.CalculateCell)
            {
                def = BGCalcUnitDefinition.CreateDefinition(typeof(BGCalcUnitDbSet), "Database/Meta [" + meta.Name + "]/Set [" + meta.Name + "]");
                def.CreateDelegate = () =>
                {
                    var unit = new BGCalcUnitDbSet();
                    unit.Init(meta.Id);
                    return unit;
                };
                result.Add(def);
            }

            def = BGCalcUnitDefinition.CreateDefinition(typeof(BGCalcUnitDbCount), "Database/Meta [" + meta.Name + "]/Count [" + meta.Name + "]");
            def.CreateDelegate = () =>
            {
                var unit = new BGCalcUnitDbCount();
                unit.Init(meta.Id);
                return unit;
            };
            result.Add(def);
        }
    }
}
