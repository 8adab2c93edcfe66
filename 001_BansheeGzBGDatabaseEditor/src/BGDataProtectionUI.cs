/*
 * Provides an editor "paint mode" for data-protection rules: a toolbar turns it on and picks a
 * brush (Gui), and per-header, per-cell and per-row handlers draw the current rules and add or
 * remove them in the shared BGModdingRepoProtection on click. Gui stores the toggle and brush in
 * `enabled` and `paintMode`, which the cell and row handlers then read. Each handler keeps its own
 * drag flag. A click inside a cell or row control starts a drag, and later events over other
 * controls keep painting until a MouseUp. Painting requires a protection object, BGDeltaManager.Ok
 * being false, and the toggle being on.
 */
using System;
using BansheeGz.BGDatabase.Editor;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGDataProtectionUI
    {
        private readonly BGModdingRepoProtection repoProtection;

        /// <summary>
        /// The button contents carry only tooltips. Their look comes from the BGStyle On/Off styles
        /// that Gui picks from the current state.
        /// </summary>
        private readonly GUIContent enableContent = new GUIContent("", "If it's set to true- it enables data protection paint mode." +
                                                                       "In this mode, data protection rules are assigned instead of changing data values");

        private readonly GUIContent enablePaintContent = new GUIContent("", "Paint 'Edit enabled' rule. Click on rows/cells to add the rule");

        private readonly GUIContent disablePaintContent = new GUIContent("", "Paint 'Edit disabled' rule. Click on rows/cells to add the rule");

        private readonly GUIContent clearPaintContent = new GUIContent("", "Remove rules. Click on rows/cells to remove all rules");

        private readonly Action reset;

        private readonly Func<bool> isDeltaOn;
        /// <summary>
        /// Set by the first toolbar button. It only affects cells through PaintEnabled.
        /// </summary>
        private bool enabled;
        /// <summary>
        /// Starts as Enable, the enum's first member, until a brush button selects another mode.
        /// </summary>
        private DataProtectionPaintEnum paintMode;

        /// <summary>
        /// Each flag is set when a click lands inside its control and cleared by the next MouseUp
        /// its handler sees. While a flag is set, any event over another control of the same kind
        /// also paints, so dragging across cells applies the brush to each one.
        /// </summary>
        private bool cellDragStarted;
        private bool rowEditDragStarted;
        private bool rowDeleteDragStarted;

        /// <summary>
        /// Both fields are passed by ref to BGEditorUtility.Texture1X1 with a colour factory. Green
        /// and red at 0.1 alpha tint cells whose edit is allowed or blocked.
        /// </summary>
        private static Texture2D enabledTexture;
        private static Texture2D disabledTexture;

        private static Texture2D EnabledTexture
        {
            get
            {
                return BGEditorUtility.Texture1X1(ref enabledTexture, () => new Color(0, 1, 0, 0.1f));
            }
        }

        private static Texture2D DisabledTexture
        {
            get
            {
                return BGEditorUtility.Texture1X1(ref disabledTexture, () => new Color(1, 0, 0, 0.1f));
            }
        }

        public BGModdingRepoProtection RepoProtection
        {
            get
            {
                return repoProtection;
            }
        }

        public bool On
        {
            get
            {
                return repoProtection != null;
            }
        }

        /// <summary>
        /// All three must hold: a protection object exists, BGDeltaManager.Ok is false, and the
        /// toolbar toggle is on.
        /// </summary>
        public bool PaintEnabled
        {
            get
            {
                return repoProtection != null && !BGDeltaManager.Ok && enabled;
            }
        }

        public DataProtectionPaintEnum PaintMode
        {
            get
            {
                return paintMode;
            }
        }

        public BGDataProtectionUI(BGMetaEntity meta, BGModdingRepoProtection repoProtection, Func<bool> isDeltaOn, Action reset)
        {
            this.repoProtection = repoProtection;
            this.isDeltaOn = isDeltaOn;
            this.reset = reset;
        }

        public void Gui()
        {
            // Nothing is drawn without protection rules or while BGDeltaManager.Ok is true,
            // matching the conditions in PaintEnabled.
            if (repoProtection == null || BGDeltaManager.Ok)
            {
                return;
            }

            GUILayout.Space(4);
            if (GUILayout.Button(enableContent, enabled ? BGStyle.ButtonProtectionOn : BGStyle.ButtonProtectionOff, BGEditorUtility.OptionsToolBarButton))
            {
                // Toggling runs the caller's reset callback and then ends this GUI pass through
                // BGEditorUtility.ExitGui.
                enabled = !enabled;
                reset();
                BGEditorUtility.ExitGui();
            }

            // The three brush buttons appear only while paint mode is on. Each uses its "On" style
            // when it matches paintMode.
            if (enabled)
            {
                if (GUILayout.Button(enablePaintContent, paintMode == DataProtectionPaintEnum.Enable ? BGStyle.ButtonProtectionAddOn : BGStyle.ButtonProtectionAddOff, BGEditorUtility.OptionsToolBarButton))
                {
                    paintMode = DataProtectionPaintEnum.Enable;
                }

                if (GUILayout.Button(disablePaintContent, paintMode == DataProtectionPaintEnum.Disable ? BGStyle.ButtonProtectionRemoveOn : BGStyle.ButtonProtectionRemoveOff, BGEditorUtility.OptionsToolBarButton))
                {
                    paintMode = DataProtectionPaintEnum.Disable;
                }

                if (GUILayout.Button(clearPaintContent, paintMode == DataProtectionPaintEnum.Clear ? BGStyle.ButtonProtectionClearOn : BGStyle.ButtonProtectionClearOff, BGEditorUtility.OptionsToolBarButton))
                {
                    paintMode = DataProtectionPaintEnum.Clear;
                }
            }
        }

        /// <summary>
        /// This only needs a protection object, not paint mode. It draws a square icon,
        /// MinRowHeight wide, at the left of the header for a field-level rule. A setting of None
        /// draws nothing.
        /// </summary>
        public void ProcessHeader(BGField field, Rect headerRect)
        {
            if (RepoProtection == null)
            {
                return;
            }

            var fieldEnabled = RepoProtection.GetFieldEdit(field.MetaId, field.Id);
            var icon = GetIcon(fieldEnabled);
            if (icon != null)
            {
                var ctx = new Rect(headerRect);
                ctx.width = BGEditorUtility.MinRowHeight;
                GUI.DrawTexture(ctx, icon.Texture);
            }
        }

        public void ProcessCell(BGField field, BGEntity entity, BGFieldViewContext context)
        {
            if (!PaintEnabled)
            {
                return;
            }

            // The drag ends here, so the check below returns on this same MouseUp instead of
            // painting.
            if (cellDragStarted && Event.current.type == EventType.MouseUp)
            {
                cellDragStarted = false;
            }

            // In Repaint the whole cell is tinted red or green by IsEditDisabled. An icon is added
            // only when Get returns an explicit per-cell value rather than null.
            if (Event.current.type == EventType.Repaint)
            {
                var enabled = repoProtection.Get(field.MetaId, field.Id, entity.Id);
                var rect = context.LastRect;
                var texture = repoProtection.IsEditDisabled(field.MetaId, field.Id, entity.Id) ? DisabledTexture : EnabledTexture;
                GUI.DrawTextureWithTexCoords(rect, texture, new Rect(0, 0, 1, 1));
                var icon = GetIcon(enabled);
                if (icon != null)
                {
                    var ctx = new Rect(rect);
                    // The icon sits flush with the right edge. For a cell spanning x 100 to 180,
                    // it covers 180 - MinRowHeight to 180.
                    ctx.x = rect.xMax - BGEditorUtility.MinRowHeight;
                    ctx.width = BGEditorUtility.MinRowHeight;
                    GUI.DrawTexture(ctx, icon.Texture);
                }
            }

            // Only a MouseDown, or any event during a drag, can paint. Other events end here after
            // drawing.
            if (Event.current.type != EventType.MouseDown && !cellDragStarted)
            {
                return;
            }

            var lastRect = context.LastRect;
            if (!lastRect.Contains(Event.current.mousePosition))
            {
                return;
            }

            // Clicking a cell starts the drag, and every cell the pointer then passes receives the
            // same brush.
            cellDragStarted = true;
            switch (PaintMode)
            {
                case DataProtectionPaintEnum.Enable:
                    repoProtection.AddEnabled(field.MetaId, field.Id, entity.Id);
                    break;
                case DataProtectionPaintEnum.Disable:
                    repoProtection.AddDisabled(field.MetaId, field.Id, entity.Id);
                    break;
                case DataProtectionPaintEnum.Clear:
                    repoProtection.Remove(field.MetaId, field.Id, entity.Id);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// A null value means no explicit rule and gives no icon. True gives the "remove" icon and
        /// false gives the "add" icon.
        /// </summary>
        private BGEditorIcon GetIcon(bool? disabled)
        {
            if (!disabled.HasValue)
            {
                return null;
            }

            return disabled.Value ? BGBinaryResources.BGProtectionRemoveOn : BGBinaryResources.BGProtectionAddOn;
        }

        /// <summary>
        /// The Whole and Element variants share one icon per direction. An unknown value throws.
        /// </summary>
        private BGEditorIcon GetIcon(BGModdingRepoProtection.FieldSettingEnum enabled)
        {
            switch (enabled)
            {
                case BGModdingRepoProtection.FieldSettingEnum.None:
                    return null;
                case BGModdingRepoProtection.FieldSettingEnum.EnableWhole:
                case BGModdingRepoProtection.FieldSettingEnum.EnableElement:
                    return BGBinaryResources.BGProtectionAddOn;
                case BGModdingRepoProtection.FieldSettingEnum.DisableWhole:
                case BGModdingRepoProtection.FieldSettingEnum.DisableElement:
                    return BGBinaryResources.BGProtectionRemoveOn;
                default:
                    throw new ArgumentOutOfRangeException(nameof(enabled), enabled, null);
            }
        }

        /// <summary>
        /// Enable paints with AddRowDelete(..., false) and Disable with true. Clear removes the
        /// row-delete rule.
        /// </summary>
        public void ProcessRowDelete(BGEntity entity, BGFieldViewContext context)
        {
            ProcessRowUpdate(entity, context, ref rowDeleteDragStarted, repoProtection.GetRowDelete(entity.MetaId, entity.Id), () => repoProtection.AddRowDelete(entity.MetaId, entity.Id, false), () => repoProtection.AddRowDelete(entity.MetaId, entity.Id, true), () => repoProtection.RemoveRowDelete(entity.MetaId, entity.Id));
        }

        public void ProcessRowEdit(BGEntity entity, BGFieldViewContext context)
        {
            ProcessRowUpdate(entity, context, ref rowEditDragStarted, repoProtection.GetRowEdit(entity.MetaId, entity.Id), () => repoProtection.AddRowEdit(entity.MetaId, entity.Id, false), () => repoProtection.AddRowEdit(entity.MetaId, entity.Id, true), () => repoProtection.RemoveRowEdit(entity.MetaId, entity.Id));
        }

        /// <summary>
        /// The flag is passed by ref so one routine can drive either rowEditDragStarted or
        /// rowDeleteDragStarted. Unlike ProcessCell, this routine does not check PaintEnabled
        /// itself. The row cell is always drawn as an empty label: a plain cell when value is null,
        /// otherwise the remove or add style for true or false.
        /// </summary>
        private void ProcessRowUpdate(BGEntity entity, BGFieldViewContext context, ref bool dragStarted, bool? value, Func<bool> enable, Func<bool> disable, Func<bool> clear)
        {
            if (dragStarted && Event.current.type == EventType.MouseUp)
            {
                dragStarted = false;
            }

            if (!value.HasValue)
            {
                GUILayout.Label("", BGStyle.CellLB, context.Options);
            }
            else
            {
                GUILayout.Label("", value.Value ? BGStyle.ButtonProtectionRemoveOn : BGStyle.ButtonProtectionAddOn, context.Options);
            }

            // Hit testing and dragging work as in ProcessCell, but the GUI pass is ended through
            // ExitGui only when the chosen callback returns true.
            if (Event.current.type != EventType.MouseDown && !dragStarted)
            {
                return;
            }

            var lastRect = context.LastRect;
            if (!lastRect.Contains(Event.current.mousePosition))
            {
                return;
            }

            dragStarted = true;
            switch (PaintMode)
            {
                case DataProtectionPaintEnum.Enable:
                    if (enable())
                    {
                        BGEditorUtility.ExitGui();
                    }

                    break;
                case DataProtectionPaintEnum.Disable:
                    if (disable())
                    {
                        BGEditorUtility.ExitGui();
                    }

                    break;
                case DataProtectionPaintEnum.Clear:
                    if (clear())
                    {
                        BGEditorUtility.ExitGui();
                    }

                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Without a protection object nothing is blocked, so both queries return false.
        /// </summary>
        public bool IsAddDisabled(BGId metaId)
        {
            if (RepoProtection == null)
            {
                return false;
            }

            return RepoProtection.IsAddDisabled(metaId);
        }

        public bool IsDeleteDisabled(BGId metaId, BGId entityId)
        {
            if (RepoProtection == null)
            {
                return false;
            }

            return RepoProtection.IsDeleteDisabled(metaId, entityId);
        }

        public enum DataProtectionPaintEnum
        {
            Enable, Disable, Clear
        }
    }
}
