/*
 * Supplies calculation-graph node definitions for localization. These are a get-locale node, a
 * set-locale node for UI graphs only, and one get-localized-value node per single-value
 * localization meta. It returns null rather than an empty list when the addon is missing or the
 * localization delegate is null or cannot be obtained.
 */
using System.Collections.Generic;
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGCalcCustomNodeProviderLocalization : BGCalcCustomNodeProviderI
    {
        public IEnumerable<BGCalcUnitDefinition> GetDefinitions(BGCalcGraphViewContext context){

            //checking if we have localization database loaded/enabled
            var addon = BGRepo.I.Addons.Get<BGAddonLocalization>();
            if(addon==null) return null;

            try{
                var del = BGCalcUnitLocalizationDelegateProvider.Delegate; //if we fail with some compilation error or missing type - exit
                if(del==null) return null;
            }catch{
                 return null;
            }

            var result = new List<BGCalcUnitDefinition>();
            var definition = BGCalcUnitDefinition.CreateDefinition(typeof(BGCalcUnitGetCurrentLocale),"Localization/Get locale");
            // Each creation of the node builds a fresh unit.
            definition.CreateDelegate = ()=> new BGCalcUnitGetCurrentLocale();
            result.Add(definition);

            if(context.ContextType==BGCalcGraphTypeEnum.Ui){
                definition = BGCalcUnitDefinition.CreateDefinition(typeof(BGCalcUnitSetCurrentLocale),"Localization/Set locale");
                definition.CreateDelegate = ()=> new BGCalcUnitSetCurrentLocale();
                result.Add(definition);
            }


            //adding each field of localized meta
            BGRepo.I.ForEachMeta(meta=>{

                // The filter below keeps only BGMetaLocalizationSingleValue metas. For example, a
                // meta named Items gets the menu path "Localization/Meta [Items]/Get localized
                // value".
                definition = BGCalcUnitDefinition.CreateDefinition(typeof(BGCalcUnitGetLocalizedValue),"Localization/Meta ["+meta.Name+"]/Get localized value");
                // The lambda captures this iteration's meta, so each unit is initialized with its
                // own meta id even though the definition variable is reused.
                definition.CreateDelegate = ()=>{
                    var unit = new BGCalcUnitGetLocalizedValue();
                    unit.Init(meta.Id);
                    return unit;
                };
                result.Add(definition);



            }, meta=> meta is BGMetaLocalizationSingleValue);

            return result;
        }
    }
}
