/*
 * Edits fields that relate a row to a locale row. It shows the related row's value in the current
 * locale's column, through the manager for that column's field type, plus a button that copies the
 * related row's id. A missing related row, an empty current locale or a missing matching column
 * each show a message instead. The add handler offers localization metas, other than the one being
 * edited, whose field type matches the one named by the new field type's
 * BGLocalizedFieldAttribute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFieldManagerLocalized : BGFieldManagerA
    {
        /// <summary>
        /// Created once through Assign on first use and reused on later draws.
        /// </summary>
        private GUIContent copyContent;

        public override void Edit(BGEntityViewContext context, BGField field, BGEntity entity, BGFieldViewContext fieldContext)
        {

            //grab related locale
            var localeEntity = ((BGFieldLocalizedI) field).GetTo(entity.Index);
            if (localeEntity == null)
            {
                BGEditorUtility.Label("Can not find locale entity", fieldContext.Options);
                return;
            }

            //grab related locale Meta
            var localeMeta = ((BGRelationI) field).RelatedMeta;

            //get current Locale
            var localizationAddon = field.Meta.Repo.Addons.Get<BGAddonLocalization>();

            // The current locale's name doubles as the column name looked up in the locale meta.
            var currentLocale = localizationAddon.CurrentLocale;
            if (string.IsNullOrEmpty(currentLocale))
            {
                GUILayout.Label("No current Locale", new GUIStyle(BGStyle.Cell) {normal = {textColor = Color.red}}, fieldContext.Options);
                return;
            }

            //grab field with the name of current Locale
            var localeField = localeMeta.GetField(currentLocale, true);
            // For example, a current locale "en" needs a field named "en" in the related locale
            // meta.
            if (localeField == null)
            {
                BGEditorUtility.Label("Can not find field " + currentLocale, fieldContext.Options);
                return;
            }

            //shrinking context a little to fit copy button
            var localeFieldContext = fieldContext.Width > 30 ? new BGFieldViewContext(fieldContext.Width - 22, fieldContext.Height, fieldContext.ColumnIndex, fieldContext.ColumnsCount) : fieldContext;

            // When the width is over 30, the nested editor gets 22 less width to leave room for
            // the 21-wide copy button; for example, width 100 gives 78. At 30 or below, the full
            // context is used and no button is drawn.
            GetManager(localeField.GetType(), false).Edit(context, localeField, localeEntity, localeFieldContext);


            //copy button
            if (fieldContext.Width > 30)
            {
                BGEditorUtility.Assign(ref copyContent, () => new GUIContent("", "Copy related entity's Id to clipboard"));
                if (GUILayout.Button(copyContent, BGStyle.Copy, BGEditorUtility.GetOptions(21, 19)))
                {
                    // Appending "" turns the id into the clipboard string.
                    BGEditorUtility.CopyToClipboard(localeEntity.Id + "");
                }
            }
        }

        /// <summary>
        /// For example, a field related to a meta named Locales shows "Related: Locales".
        /// </summary>
        public override string SettingsToString(BGField field)
        {

            return "Related: " + ((BGRelationI) field).RelatedMeta.Name;
        }

        public override AddHandler GetAddHandler()
        {
            return new AddHandlerLocalizedField();
        }

        private class AddHandlerLocalizedField : AddHandler
        {
            
            
            /// <summary>
            /// Kept between OnGui and AddField as an index into the list GetAllLocalizationMetas
            /// builds. That list is rebuilt on each call, so both calls rely on the same ordering.
            /// </summary>
            private int relatedIndex;

            public override void OnGui(BGMetaEntity meta, Type fieldType)
            {
                
                relatedIndex =  EditorGUILayout.Popup("Related", relatedIndex, GetAllLocalizationMetas(meta, fieldType)
                    .ConvertAll(delegate (BGMetaEntity m) {
                        return m.Name;
                    }).ToArray(), BGStyle.Editor_MiniPopup, new GUILayoutOption[0]);
            }

            /// <summary>
            /// Throws when no matching localization meta exists. Otherwise it creates the field
            /// bound to the meta at the selected index.
            /// </summary>
            public override void AddField(BGMetaEntity meta, string name, Type fieldType)
            {
                var localizationMetas = GetAllLocalizationMetas(meta, fieldType);
                if (localizationMetas.Count == 0) throw new BGException("Related meta of type 'localization' is required field!");
                
                BGUtil.Create<BGField>(fieldType, false, meta, name, (BGMetaLocalization) localizationMetas[relatedIndex]);
            }
            
            
            /// <summary>
            /// Collects metas from BGRepo.I that are BGMetaLocalization, are not targetMeta, and
            /// have a FieldType equal to the TargetFieldType declared by fieldType's
            /// BGLocalizedFieldAttribute.
            /// </summary>
            private List<BGMetaEntity> GetAllLocalizationMetas(BGMetaEntity targetMeta, Type fieldType)
            {

                var localeFieldType = BGLocalizedFieldAttribute.Get(fieldType).TargetFieldType;
                var result = new List<BGMetaEntity>();
                BGRepo.I.ForEachMeta(meta => { result.Add(meta); },
                    meta => {
                        if (!meta.Equals(targetMeta) && meta is BGMetaLocalization localizationMeta)
                            return localizationMeta.FieldType == localeFieldType;
                        return false;
                    });
                return result;
            }
        }
    }
}
