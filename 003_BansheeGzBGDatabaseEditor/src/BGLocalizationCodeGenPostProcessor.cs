/*
 * Adds a LocalizedValue property to classes generated for localization tables. Its getter and
 * setter read and write the current locale's field at the row index. Extension classes index by
 * their own Index, and Mono classes index by Entity.Index.
 */
using System;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Adds a localized value property to generated classes
    /// </summary>
    public class BGLocalizationCodeGenPostProcessor : BGCodeGeneratorA.CustomGeneratorPostProcess
    {
        public const string LocaleField = "LocalizedValue";

        public void PostExtensionClass(BGMetaEntity meta, BGCodeGenClass codeGenClass)
        {
            AddLocalizedProperty(meta, codeGenClass, "Index");
        }

        public void PostMonoClass(BGMetaEntity meta, BGCodeGenClass codeGenClass)
        {
            AddLocalizedProperty(meta, codeGenClass, "Entity.Index");
        }

        private void AddLocalizedProperty(BGMetaEntity meta, BGCodeGenClass codeGenClass, string indexName)
        {
            // Tables that are not localization tables get no property.
            if (!(meta is BGMetaLocalizationA metaTranslation)) return;

            var fieldTypeFullName = BGDBLocaleFieldValueProvider.GetValueTypeByField(metaTranslation).FullName;

            codeGenClass.Add(new BGCodeGenClass.Property
            {
                Type = fieldTypeFullName,
                ProperyName = LocaleField,
                Getter = b => b.AppendLine("return $.GetField<$>(BGAddonLocalization.DefaultRepoCurrentLocale)[$];",
                    "MetaDefault", fieldTypeFullName, indexName),
                Setter = b => b.AppendLine(
                    "$.GetField<$>(BGAddonLocalization.DefaultRepoCurrentLocale)[$] = value;", "MetaDefault",
                    fieldTypeFullName, indexName)
            });
        }
    }
}
