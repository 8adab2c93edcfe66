/*
 * Extends generated Playmaker actions for single-value tables whose field type is
 * BGFieldLocaleString. It adds a public FsmString Locale variable, and on entering get-by-id,
 * get-by-index or get-by-name actions it writes the current locale's string into that variable.
 * Reset clears the variable.
 */
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Playmaker support
    /// </summary>
    public class BGLocalizationPlaymaker : BGPlaymakerActionsGenerator.CustomPlaymakerProcessor
    {
        public bool Supported(BGMetaEntity meta)
        {
            // The as-cast gives null for other metas, so the comparison is false and those tables
            // are not supported.
            return ((meta as BGMetaLocalizationSingleValue)?.FieldType == typeof(BGFieldLocaleString));
        }

        public void Created(BGCodeGenClass builder)
        {
            builder.Add(new BGCodeGenClass.Property {IsPublic = true, VariableName = "Locale", Type = "FsmString", Attributes = new System.Collections.Generic.List<BGCodeGenClass.Attribute> {new BGCodeGenClass.Attribute("UIHint", "UIHint.Variable")}});
        }

        public void OnEnterGetById(BGCodeGenBuilder.BuilderI b)
        {
            AddLocaleField(b);
        }

        public void OnEnterGetByIndex(BGCodeGenBuilder.BuilderI b)
        {
            AddLocaleField(b, true);
        }
        
        public void OnEnterGetByName(BGCodeGenBuilder.BuilderI b)
        {
            AddLocaleField(b);
        }

        private static void AddLocaleField(BGCodeGenBuilder.BuilderI b, bool locateEntityFirst = false)
        {
            var locale = "Locale";
            // The Locale value is written only when the variable is not set to none in Playmaker.
            b.AppendLine("if(!$.IsNone)", locale);
            using (b.Braces)
            {
                // Only the get-by-index variant declares entity here, from the index field. For
                // the id and name variants, the emitted line uses an entity variable it does not
                // declare.
                if (locateEntityFirst)
                {
                    b.AppendLine("var entity=$.GetEntity($);", "MetaDefault",  "as_dfa_fghsafa475_fasdfr3wetjr_index");
                }
                b.AppendLine("$.Value = entity.Get<$>(BGAddonLocalization.DefaultRepoCurrentLocale);", locale, "string");
            }
        }

        public void Reset(BGCodeGenBuilder.BuilderI b)
        {
            b.AppendLine("$ = null;", "Locale");
        }
    }
}
