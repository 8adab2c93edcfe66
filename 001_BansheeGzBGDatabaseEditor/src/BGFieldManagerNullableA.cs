/*
 * Edits a nullable struct field inside a table cell: an empty value shows a Create button, and a
 * set value shows a remove button next to an editor for the struct. The field context's width is
 * split between the two while drawing and restored afterwards.
 */
namespace BansheeGz.BGDatabase.Editor
{
    public abstract class BGFieldManagerNullableA<T> : BGFieldManagerA where T:struct
    {
        protected BGEntityViewContext entityContext;
        private BGFieldCachedStructNullableA<T> field;
        
        protected abstract T Edit(T value, BGFieldViewContext fieldContext);

        protected virtual bool CustomGui => false;

        public override void Edit(BGEntityViewContext entityContext, BGField field, BGEntity entity,
            BGFieldViewContext fieldContext)
        {
            this.entityContext = entityContext;
            try
            {
                // A field that is not the expected typed nullable field is logged with its name
                // and types, and the cast error is rethrown.
                this.field = (BGFieldCachedStructNullableA<T>) field;
            }
            catch (System.InvalidCastException e)
            {
                UnityEngine.Debug.LogError(
                    BGUtil.Format(
                        "Can not cast field ($) of type ($) to typed field with value of type ($)",
                        field.FullName, field.GetType().FullName, typeof(T).FullName));

                UnityEngine.Debug.LogException(e);
                throw;
            }

            var val = this.field[entity.Index];
            if (!val.HasValue)
            {
                if (!UnityEngine.GUILayout.Button("Create",
                    fieldContext.Last ? BGStyle.CellButtonNoValue : BGStyle.CellButtonNoValueLB,
                    fieldContext.Options)) return;
                // Create stores the struct's default value, so the value now exists and later
                // frames show the editor.
                this.field[entity.Index] = new T();
                BGEditorUtility.ResetHotControl();
                return;
            }

            // The original width is saved so the finally block restores it even on an early return
            // or exception; with width 100 and a row height of 18, the remove button gets 18 and
            // the editor 82.
            var width = fieldContext.Width;
            try
            {
                //remove button
                fieldContext.Set(BGEditorUtility.MinRowHeight, fieldContext.Height);
                if (BGEditorUtility.RemoveButton(fieldContext))
                {
                    this.field[entity.Index] = default(T?);
                    BGEditorUtility.ResetHotControl();
                    return;
                }

                //editor
                fieldContext.Set(width - BGEditorUtility.MinRowHeight, fieldContext.Height);
                if (CustomGui)
                {
                    ShowCustomGui(field, entity, val.Value, fieldContext);
                }
                else
                {
                    var newValue = Edit(val.Value, fieldContext);
                    // The result of Edit is stored on every draw, whether or not it changed.
                    this.field[entity.Index] = newValue;
                }
            }
            finally
            {
                fieldContext.Set(width, fieldContext.Height);
            }
        }

        /// <summary>
        /// Does nothing by default; subclasses that turn on CustomGui draw and store the value
        /// here.
        /// </summary>
        protected virtual void ShowCustomGui(BGField field, BGEntity entity, T value, BGFieldViewContext context)
        {
        }
    }
}
