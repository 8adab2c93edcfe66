/*
 * Edits an entry value in place: it copies the value into row 0 of the field, draws the manager's
 * editor, copies the result back, and sets modified when the value differs.
 */
using System;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGHashtableFieldEditorInlined : BGHashtableFieldEditorA
    {
        public BGHashtableFieldEditorInlined(BGField field, BGFieldManagerA manager,
            Func<BGFieldHashtableValuesTable.Entry, object> getter,
            Action<BGFieldHashtableValuesTable.Entry, object> setter) : base(field, manager, getter, setter)
        {
        }

        public override void Gui(BGFieldViewContext context, BGFieldHashtableValuesTable.Entry val)
        {
            var val0 = getter(val);
            field.SetValue(0, val0);
            Manager.Edit(entityContext, field, field.Meta.GetEntity(0), context);
            setter(val, field.GetValue(0));
            // Once set, modified stays true for the editor's lifetime.
            modified = modified || !Equals(val0, getter(val));
        }
    }
}
