/*
 * Tracks which table row, and which field cell, is active, by comparing GUI control ids. Ids are
 * sampled at the start of each row and after each cell, and the hot control or keyboard control
 * that falls inside a span marks that entity or field as active. Selected entities and the active
 * row are then tinted on Repaint. The active cell is written back into the view source's edit
 * request, and AfterShowData picks up requests made elsewhere. The two tint textures are static
 * and shared by every instance.
 */
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGTableEntityRowHighlighter
    {
        /// <summary>
        /// Control ids bounding the current row and the previous cell, used as exclusive lower
        /// bounds in the checks.
        /// </summary>
        private int controlAtRowStart, controlAtFieldEnd;
        private BGId activeEntityId;
        private BGId activeFieldId;
        private BGEntitySelection selection;
        private BGEntityViewContext.ViewSource viewSource;
        private bool sendTabKey;

        private static Texture2D selectedTexture;

        public static Texture2D SelectedTexture => BGEditorUtility.Texture1X1(ref selectedTexture,
            () => (BGGuiSkin) BGEditorPrefs.GuiSkin == BGGuiSkin.Dark
                ? BGEditorPrefs.SelectedRowColorDS
                : BGEditorPrefs.SelectedRowColor);

        private static Texture2D currentTexture;

        private static Texture2D CurrentTexture => BGEditorUtility.Texture1X1(ref currentTexture,
            () => (BGGuiSkin) BGEditorPrefs.GuiSkin == BGGuiSkin.Dark
                ? BGEditorPrefs.CurrentRowColorDS
                : BGEditorPrefs.CurrentRowColor);

        private const bool Disabled = false;

        public BGEntitySelection Selection
        {
            set
            {
                selection = value;
                // A new selection clears the active cell.
                SetActiveCell(BGId.Empty, BGId.Empty);
            }
        }

        //#win update 4069
        private static int LastControl => GUIUtility.GetControlID(FocusType.Passive) - 1;

        public BGEntityViewContext.ViewSource ViewSource
        {
            set => viewSource = value;
        }

        public void Reset()
        {
            //#27.0 fire destructors
            if (selectedTexture != null)
            {
                Object.DestroyImmediate(selectedTexture);
                selectedTexture = null;
            }

            if (currentTexture != null)
            {
                Object.DestroyImmediate(currentTexture);
                currentTexture = null;
            }
        }

        public void Started()
        {
            // A left mouse release that leaves no keyboard focus or hot control clears the active
            // cell.
            if (Event.current.type == EventType.MouseUp && Event.current.button == 0 &&
                GUIUtility.keyboardControl == 0 && GUIUtility.hotControl == 0)
            {
                //no effect - cancel
                SetActiveCell(BGId.Empty, BGId.Empty);
            }
        }

        public void RowStarted(BGEntity entity)
        {
            controlAtRowStart = LastControl;
        }

        public void RowEnded(BGEntity entity)
        {
            var controlAtRowEnd = LastControl;

            // The hot control takes priority; the keyboard control is checked only when the hot
            // control did not fall inside this row.
            if (RowEndedCheckControl(entity, GUIUtility.hotControl, controlAtRowEnd)) return;
            RowEndedCheckControl(entity, GUIUtility.keyboardControl, controlAtRowEnd);
        }

        public void BeforeShowData()
        {
        }

        public void AfterShowData()
        {
            //#24
            var id = viewSource.LastEditRequestEntityId;
            // A pending edit request for a different entity becomes the active cell, and the hot
            // control is reset.
            if (!id.IsEmpty && activeEntityId != id)
            {
                SetActiveCell(id, viewSource.LastEditRequestFieldId);
                BGEditorUtility.ResetHotControl();
            }
        }

        public void FieldPostProcess(BGEntity entity, BGFieldViewContext context, BGTableView<BGEntity>.Column column)
        {
            var currentControlId = LastControl;
            // The field checks run only when an id exists. controlAtFieldEnd then moves to the
            // current id, so the next cell's span starts after this one.
            if (currentControlId > 0)
            {
                if (!FieldPostProcessCheckControl(context, GUIUtility.hotControl, currentControlId, true, column))
                    FieldPostProcessCheckControl(context, GUIUtility.keyboardControl, currentControlId, false, column);

                controlAtFieldEnd = currentControlId;
            }

            // Tinting is drawn only on Repaint.
            if (!BGEditorUtility.EventIsRepaint) return;

            // The active cell itself, matched on field and entity, is not tinted.
            if (column is BGFieldColumnI cf && cf.Field.Id == activeFieldId && entity.Id == activeEntityId) return;
            
            // Selection takes priority over the current-row tint.
            if (selection.IsSelected(entity))
            {
                GUI.DrawTextureWithTexCoords(context.LastRect, SelectedTexture, new Rect(0, 0, 1, 1));
            }
            else if (entity.Id == activeEntityId)
            {
                GUI.DrawTextureWithTexCoords(context.LastRect, CurrentTexture, new Rect(0, 0, 1, 1));
            }
        }

        private void SetActiveCell(BGId entityId, BGId fieldId)
        {
            // Mirroring the ids into the view source keeps AfterShowData from applying the same
            // request again.
            if (viewSource != null)
            {
                viewSource.LastEditRequestEntityId = entityId;
                viewSource.LastEditRequestFieldId = fieldId;
            }

            activeEntityId = entityId;
            activeFieldId = fieldId;
        }


        private bool RowEndedCheckControl(BGEntity entity, int hotControl, int controlAtRowEnd)
        {
            // The row must have created controls, and the control must lie strictly between the
            // row's bounds. For example, a row from 100 to 108 with a hot control of 104 makes
            // this entity active, and the field id from the view source is kept.
            if (controlAtRowEnd <= controlAtRowStart || hotControl <= controlAtRowStart ||
                hotControl >= controlAtRowEnd) return false;

            SetActiveCell(entity.Id, viewSource.LastEditRequestFieldId);
            return true;
        }

        private bool FieldPostProcessCheckControl(BGFieldViewContext context, int hotControl, int currentControlId,
            bool isMouse, BGTableView<BGEntity>.Column column)
        {
            if (column is BGFieldColumnI columnField)
            {
                // Only field columns qualify. The control must come after the row start and after
                // the previous cell end, and be no later than the current id; for example, after
                // 104, with 110 current, 107 matches.
                if (hotControl <= controlAtRowStart) return false;
                if (hotControl <= controlAtFieldEnd || hotControl > currentControlId) return false;

                activeFieldId = columnField.Field.Id;

                return true;
            }

            return false;
        }
    }
}
