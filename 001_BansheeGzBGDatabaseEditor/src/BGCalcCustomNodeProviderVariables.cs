/*
 * Lists a Get node and a Set node for each variable of the edited graph, each bound to the
 * variable's Id and type code. It returns null when there is no graph, no vars object or no
 * variables.
 */
using System.Collections.Generic;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGCalcCustomNodeProviderVariables : BGCalcCustomNodeProviderI
    {
        public IEnumerable<BGCalcUnitDefinition> GetDefinitions(BGCalcGraphViewContext context)
        {
            var graph = context.Graph;

            // The null-conditional lets a missing graph fall through to the null check below.
            var vars = graph?.GetVars(false);
            if (vars == null) return null;

            var variables = vars.Variables;

            if (variables.Count == 0) return null;

            var result = new List<BGCalcUnitDefinition>();

            foreach (var variable in variables)
            {
                var def = BGCalcUnitDefinition.CreateDefinition(typeof(BGCalcUnitGetVar), "Variables/Get [" + variable.Name + "] [" + variable.TypeCode.Name + "]");
                // Since C# 5, each foreach iteration gets its own variable, so every delegate
                // binds to the Id and type code of its own variable.
                def.CreateDelegate = () =>
                {
                    var setResult = new BGCalcUnitGetVar();
                    setResult.Init(variable.Id, variable.TypeCode);
                    return setResult;
                };
                result.Add(def);

                def = BGCalcUnitDefinition.CreateDefinition(typeof(BGCalcUnitSetVar), "Variables/Set [" + variable.Name + "] [" + variable.TypeCode.Name + "]");
                def.CreateDelegate = () =>
                {
                    var unit = new BGCalcUnitSetVar();
                    unit.Init(variable.Id, variable.TypeCode);
                    return unit;
                };
                result.Add(def);
            }

            return result;
        }
    }
}
