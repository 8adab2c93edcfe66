/*
 * Meta pane for localization metas. It disables duplication and warns which parts the meta manages
 * itself. When fields are managed it removes the add-field action, and it shows the meta's locale
 * field type as a read-only text field.
 */
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGPaneLocalizationMeta : BGPaneEntityMeta
    {
        private readonly bool manageEntities;
        private readonly bool manageFields;

        protected override bool DuplicateSupported => false;

        protected override string Warning
        {
            get
            {
                // For example, with both flags set the text is "This meta manages its own fields
                // and entities", and with only fields it is "...its own fields". With neither flag
                // set, null means no warning.
                if (manageEntities || manageFields)
                    return "This meta manages its own " + (manageFields ? "fields" : "") + (manageEntities ? (manageFields ? " and entities" : " entities") : "");

                return null;
            }
        }

        public BGPaneLocalizationMeta(BGMetaLocalizationA meta, bool manageEntities, bool manageFields) : base(meta)
        {
            this.manageEntities = manageEntities;
            this.manageFields = manageFields;

            // Clearing OnAdd removes adding fields from the fields table, since this meta's fields
            // are managed by the meta itself.
            if (manageFields)
            {
                ((BGTableView<BGField>) FieldsTable).OnAdd = null;
            }
        }


        protected override void AdditionalFields()
        {
            base.AdditionalFields();

            // The field type is shown inside a disabled GUI scope, so it is read-only here.
            using (BGUsingEditor.DisableGUI(true))
            {
                using (BGUsingEditor.LabelWidth(80))
                {
                    EditorGUILayout.DelayedTextField("Field Type", BGLocaleFieldAttribute.Get(((BGMetaLocalizationA) Meta).FieldType).Name,
                        BGStyle.Editor_textField);
                }
            }
        }
    }
}
