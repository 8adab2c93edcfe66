/*
 * Draws one entity field as a table column. Each cell is edited through the field manager and then
 * passed on to data protection, optional row highlighting and keyboard shortcuts. The constructor
 * decides once whether cells are read-only. It also sets up the tooltip, header drawing and
 * post-processing callbacks that the base column calls.
 */
using System;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGColumnField : BGTableView<BGEntity>.Column, BGFieldColumnI
    {
        #region private

        protected readonly BGField field;
        protected readonly BGDataProtectionUI protectionUi;
        protected readonly BGFieldManagerA editor;
        protected readonly BGEntityViewContext entityContext;
        private readonly BGTableShortCutsController shortCutsController;
        private readonly bool columnDisabled;

        #endregion

        #region interface BGFieldColumnI

        /// <summary>
        /// Optional; when set, it is called for each drawn cell after editing.
        /// </summary>
        public BGTableEntityRowHighlighter rowHighLighter = null;

        public BGField Field => field;

        
        #endregion

        #region public

        public BGColumnField(BGEntityViewContext entityContext, BGField field, BGFieldManagerA editor, BGEntitySelection selection, BGDataProtectionUI protectionUi, BGTableShortCutsController shortCutsController) : base(field.Name)
        {
            this.field = field;
            this.protectionUi = protectionUi;
            this.editor = editor;
            this.entityContext = entityContext;
            this.shortCutsController = shortCutsController;
            UseGuiMethod = true;
            // && binds before ||. System fields other than the entity name are read-only, and
            // every field is read-only while protection painting is on. The value is fixed when
            // the column is built.
            columnDisabled = field.System && !(field is BGFieldEntityName) || protectionUi.PaintEnabled;

            #region Tooltip

            // Built each time it is requested, so it reflects the current validation log. The
            // navigation hint is added only for the two single-relation field types.
            Tooltip = () =>
            {
                var tooltip = field.Description + (string.IsNullOrEmpty(field.Comment) ? "" : $" ({field.Comment})");
                if (BGValidation.On)
                {
                    var log = BGValidation.GetFieldLog(field.Id);
                    if (log!=null && log.HasError) tooltip = tooltip + Environment.NewLine + log.ToString(10);
                }

                if (field is BGFieldRelationSingle || field is BGFieldManyRelationsSingle)
                    tooltip = tooltip + Environment.NewLine + "Right+Click to navigate to related entity";
                return tooltip;
            };

            #endregion

            #region OnHeaderDraw

            if (protectionUi.PaintEnabled)
            {
                // The header callback is set only in protection painting mode.
                OnHeaderDraw = position => { protectionUi.ProcessHeader(field, position); };
            }

            #endregion

            #region Post process

            if (editor is BGFieldManagerA.FieldPostProcessor postProcessor)
            {
                // Managers that implement FieldPostProcessor have PostProcess called through the
                // base column's OnComplete.
                OnComplete = () => { postProcessor.PostProcess(); };
            }

            #endregion
        }

        public override void OnGui(BGEntity row, BGFieldViewContext context)
        {
            using (BGUsingEditor.DisableGUI(columnDisabled))
            {
                editor.Edit(entityContext, field, row, context);
            }

            //user edit protection
            protectionUi.ProcessCell(field, row, context);

            rowHighLighter?.FieldPostProcess(row, context, this);

            shortCutsController?.Process(context, field, row);
        }


        #endregion


    }
}
