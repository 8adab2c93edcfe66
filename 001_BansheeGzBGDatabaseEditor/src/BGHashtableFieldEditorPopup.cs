/*
 * Edits an entry value whose manager opens its own popup. When the popup opens, the current field
 * is renamed to "<name>e" and watched for ValueChanged, and a copy of its configuration is created
 * under the original name to serve further draws. Changes made in the popup go to the Entry whose
 * row was being drawn when the popup opened. Repo events are turned on because ValueChanged must
 * fire.
 */
using System;
using Object = UnityEngine.Object;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGHashtableFieldEditorPopup : BGHashtableFieldEditorA
    {
        private BGFieldHashtableValuesTable.Entry currentVal;
        private BGFieldHashtableValuesTable.Entry edited;
        private readonly string editFieldName;

        public BGHashtableFieldEditorPopup(BGField field, BGFieldManagerA manager,
            Func<BGFieldHashtableValuesTable.Entry, object> getter,
            Action<BGFieldHashtableValuesTable.Entry, object> setter) : base(field, manager, getter, setter)
        {
            editFieldName = field.Name + "e";
            field.Meta.Repo.Events.On = true;
            ((BGFieldManagerA.PopupEditorI) manager).OnOpen += OnOpenPressed;
        }

        public override void Dispose()
        {
            ((BGFieldManagerA.PopupEditorI) Manager).OnOpen -= OnOpenPressed;
        }

        /// <summary>
        /// Any edit field left from an earlier opening is unhooked and deleted first, so only one
        /// "&lt;name&gt;e" field exists.
        /// </summary>
        private void OnOpenPressed(object sender, BGField f, BGEntity entity)
        {
            //clear garbage
            BGField editField = field.Meta.GetField(editFieldName);
            if (editField != null)
            {
                editField.ValueChanged -= DelegateUpdated;
                editField.Delete();
            }

            var currentFieldName = field.Name;

            //create edit field
            field.Name = editFieldName;
            editField = field;
            editField.ValueChanged += DelegateUpdated;
            var id = editField.ConfigToBytes();
            field = BGField.Create(editField.Meta, editField.GetType().AssemblyQualifiedName,
                BGId.NewId, currentFieldName,
                new ArraySegment<byte>(id == null ? Array.Empty<byte>() : id),
                false, null, null, false);

            // currentVal is non-null only while Gui runs Manager.Edit. Updates are therefore
            // routed only if the popup opens during that call. Otherwise edited is null and
            // DelegateUpdated ignores them.
            edited = currentVal;
        }

        public override void Gui(BGFieldViewContext context, BGFieldHashtableValuesTable.Entry val)
        {
            currentVal = val;
            field.SetValue(0, getter(val));
            Manager.Edit(entityContext, field, field.Meta.GetEntity(0), context);
            currentVal = null;
        }

        private void DelegateUpdated(object sender, BGEventArgsField e)
        {
            if (edited != null)
            {
                modified = true;
                // Reads row 0 of the changed field and stores it into the entry that was being
                // drawn when the popup opened.
                setter(edited, e.Entity.Meta.GetField(e.FieldId).GetValue(0));
            }
        }
    }
}
