/*
 * Offers one literal node for each of a fixed list of five type codes (Bool, String, Int, Float,
 * Color). Each node is created by a delegate that initializes a BGCalcUnitLiteral with its type
 * code.
 */
using System.Collections.Generic;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGCalcCustomNodeProviderLiterals : BGCalcCustomNodeProviderI
    {
        public IEnumerable<BGCalcUnitDefinition> GetDefinitions(BGCalcGraphViewContext context)
        {
            List<BGCalcUnitDefinition> result = new List<BGCalcUnitDefinition>();

            var types = new[] {BGCalcTypeCodeRegistry.Bool, BGCalcTypeCodeRegistry.String, BGCalcTypeCodeRegistry.Int, BGCalcTypeCodeRegistry.Float, BGCalcTypeCodeRegistry.Color};

            foreach (var type in types)
            {
                result.Add(ToDefinition(type));
            }

            return result;
        }

        private static BGCalcUnitDefinition ToDefinition(BGCalcTypeCode typeCode)
        {
            // The path repeats the type name, so a code named X becomes "By type/X/X literal" in
            // its own folder.
            var def = BGCalcUnitDefinition.CreateDefinition(typeof(BGCalcUnitLiteral), "By type/" + typeCode.Name + "/" + typeCode.Name + " literal");
            def.CreateDelegate = () =>
            {
                var unit = new BGCalcUnitLiteral();
                unit.Init(typeCode);
                return unit;
            };

            return def;
        }
    }
}
