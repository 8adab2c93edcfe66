/*
 * Edits localized asset fields in the editor. A cell edit resolves the field's delegate field and
 * that field's row for the entity, then hands drawing to the manager for the delegate field's
 * type. If resolving throws, the message is shown instead. The settings action opens a popup for
 * choosing and configuring the field's asset loader.
 */
using System;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFieldManagerLocaleAsset : BGFieldManagerA


    {
        public override Action<BGField> GetEditSettings()
        {
            return EditAction;
        }

        //settings should be present in all values
        public override void Edit(BGEntityViewContext context, BGField field, BGEntity entity, BGFieldViewContext fieldContext)
        {
            // Without the localization addon, a label replaces the editor.
            var addon = field.Meta.Repo.Addons.Get<BGAddonLocalization>();
            if(addon==null) {
                BGEditorUtility.Label("No localization addon", fieldContext.Options);
                return;
            }
            
            BGField targetField = null;
            BGEntity delegateEntity = null;
            
            // Any exception thrown while ensuring or resolving the delegate row is drawn in the
            // cell by IsActionValid, and editing stops.
            var isActionValid = BGFieldManagerLocaleString.IsActionValid(() => {
                var target = field as BGFieldLocaleWithDelegateI;
                target.EnsureDelegateEntity(entity.Id);
                targetField = target.FieldDelegate;
                delegateEntity = targetField.Meta[entity.Id];
            }, fieldContext.Options, fieldContext.Last);

            if (!isActionValid) return;

            // The manager is looked up by the delegate field's runtime type, so the cell uses that
            // field's ordinary editor.
            var targetManager = GetManager(targetField.GetType(), false);
            targetManager.Edit(context, targetField, delegateEntity, fieldContext);
        }


        /// <summary>
        /// Lists every known loader type by its attribute name and preselects the field's current
        /// loader; the index is -1 if that loader's type is not in the list.
        /// </summary>
        private readonly Action<BGField> EditAction = field =>
        {

            var target = (BGAssetLoaderA.WithLoaderI) field;

            BGPopup.Popup("Field settings", 400, 200, popup =>
            {
                var loaderTypes = BGAssetLoaderA.LoaderTypes;
                
                var displayedOptions = loaderTypes.ConvertAll(BGAttribute.GetName).ToArray();
                var index = loaderTypes.FindIndex(type => type == target.AssetLoader.GetType());

                var value = EditorGUILayout.Popup("Loader", index, displayedOptions, BGStyle.Editor_MiniPopup);

                // Picking another type replaces the loader with a new instance of that type.
                // ExitGUI then ends this GUI pass so the old loader's settings are not drawn
                // against the new one.
                if (value != index)
                {
                    target.AssetLoader = BGUtil.Create<BGAssetLoaderA>(loaderTypes[value]);
                    GUIUtility.ExitGUI();
                }

                var loaderManager = BGAssetLoaderManagerA.GetManager(target.AssetLoader.GetType());
                loaderManager.Edit(target.AssetLoader);
            });
        };
    }
}
