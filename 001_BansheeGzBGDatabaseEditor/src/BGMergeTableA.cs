/*
 * Base editor table listing merge changes, one row per change, with columns for source, operation,
 * name, id and details. Rows come from the protected list field, which subclasses fill, and the
 * source and operation cells are colour-tinted by kind. When a change has its own Gui, clicking
 * its details replaces the whole table with that view until the BACK header button clears it.
 * Clicking an id shows a floating 'Id is copied!' notice at the mouse position recorded at the
 * start of each Gui call.
 */
using System;
using UnityEditor;
using UnityEngine;
using System.Collections.Generic;
using System.Dynamic;
using BansheeGz.BGDatabase;
using System.Linq;

namespace BansheeGz.BGDatabase.Editor
{
    public abstract class BGMergeTableA : BGTableView<BGMergeModelA>
    {
        /// <summary>
        /// Maps each operation to a tint; all six OperationEnum values are registered, because the
        /// overlay indexer throws on a missing key.
        /// </summary>
        public class TextureProviderOperation : BGMergeOverlay.TextureProviderA<BGMergeModelA.OperationEnum>
        {
            protected override void Init()
            {
                //https://mokole.com/palette.html
                Add(BGMergeModelA.OperationEnum.Added, New(0, 255, 13));
                Add(BGMergeModelA.OperationEnum.Deleted, New(255, 37, 0));
                Add(BGMergeModelA.OperationEnum.Changed, New(0, 9, 255));
                Add(BGMergeModelA.OperationEnum.OrderChanged, New(255, 172, 0));
                Add(BGMergeModelA.OperationEnum.LocaleAdded, New(255, 0, 239));
                Add(BGMergeModelA.OperationEnum.LocaleDeleted, New(0, 255, 252));
            }
        }
        /// <summary>
        /// Maps each source kind to a tint; all twelve SourceEnum values are registered.
        /// </summary>
        public class TextureProviderSource : BGMergeOverlay.TextureProviderA<BGMergeModelA.SourceEnum>
        {
            protected override void Init()
            {
                Add(BGMergeModelA.SourceEnum.Addon, New(255, 0, 46));
                Add(BGMergeModelA.SourceEnum.Entities, New(0, 255, 13));
                Add(BGMergeModelA.SourceEnum.Entity, New(0, 128, 13));
                Add(BGMergeModelA.SourceEnum.Field, New(255, 222, 0));
                Add(BGMergeModelA.SourceEnum.Fields, New(255, 0, 236));
                Add(BGMergeModelA.SourceEnum.Meta, New(0, 17, 255));
                Add(BGMergeModelA.SourceEnum.Metas, New(255, 173, 0));
                Add(BGMergeModelA.SourceEnum.NotDefined, New(50, 0, 7));
                Add(BGMergeModelA.SourceEnum.Key, New(253, 226, 149));
                Add(BGMergeModelA.SourceEnum.Index, New(251, 207, 160));
                Add(BGMergeModelA.SourceEnum.View, New(227, 193, 187));
                Add(BGMergeModelA.SourceEnum.Locale, New(190, 120, 255));
            }
        }

        private readonly BGMergeTableA.TextureProviderOperation textureProviderOperation = new TextureProviderOperation();
        private readonly BGMergeTableA.TextureProviderSource textureProviderSource = new TextureProviderSource();

        /// <summary>
        /// Default width is 100; AddColumn binds each column by its name.
        /// </summary>
        private readonly BGColumnWidthHandler<string, BGMergeModelA> columnWidthHandler;

        /// <summary>
        /// Read through Provider on each draw, so reassigning it in a subclass takes effect on the
        /// next repaint.
        /// </summary>
        protected List<BGMergeModelA> list;

        /// <summary>
        /// When not null, Gui draws this view instead of the table.
        /// </summary>
        protected BGView customGui; //used to substitute default table sometimes, i.e. to show details


        protected System.Action OnReturn;
    
        protected BGMergeTableA(string name) : base(name)
        {
            Provider = () => list;
            columnWidthHandler = new BGColumnWidthHandler<string, BGMergeModelA>(100);
            AddColumns();
            // Height is the window's split pane height minus four minimum row heights, computed
            // anew on each draw.
            HeightProvider =
                () => BGRepoWindow.Instance.SplitPaneHeight - BGEditorUtility.MinRowHeight *
                    4;
        }

        private void AddColumns()
        {
            AddColumn(new Column("What changed?")
            {
                GetWidth = () => 100,
                Tooltip = () => "What is the source of the change? (Addon/Meta/Field/Entities)",
                Gui = (model, context) =>
                {
                    GUILayout.Label(model.Source.ToString(), BGStyle.CellLB, context.Options);
                    BGMergeOverlay.Overlay(textureProviderSource, model.Source);
                }
            });
            AddColumn(new Column("Operation")
            {
                GetWidth = () => 100,
                Tooltip = () => "Operation (add/remove/change)",
                Gui = (model, context) =>
                {
                    GUILayout.Label(model.Operation.ToString(), BGStyle.CellLB, context.Options);
                    BGMergeOverlay.Overlay(textureProviderOperation, model.Operation);
                }
            });
            AddColumn(new Column("Full name")
            {
                GetWidth = () => 200,
                Tooltip = () => "Source name (Addon/Meta/field)",
                Gui = (model, context) => GUILayout.Label(model.SourceName, BGStyle.CellLB, context.Options)
            });
            AddColumn(new Column("Id (if any)")
            {
                GetWidth = () => 60,
                Tooltip = () => "Id of Meta/Field, press to copy to the clipboard",
                Gui = (model, context) =>
                {
                    // An empty id is shown as a plain label; only a real id becomes a copy button.
                    var sourceId = model.SourceId;
                    if (string.IsNullOrEmpty(sourceId))
                    {
                        GUILayout.Label(model.SourceId, BGStyle.CellLB, context.Options);
                        return;
                    }
                    if (GUILayout.Button(sourceId, BGStyle.CellButtonLB, context.Options))
                    {
                        BGEditorUtility.CopyToClipboard(sourceId);
                        // Starts the notice at the mouse position recorded at the start of Gui.
                        Effect.Start(mousePos);
                    }
                }
            });
            AddColumn(new Column("Details")
            {
                GetWidth = () => 200,
                Tooltip = () => "Details about the changes",
                Gui = (model, context) =>
                {
                    if (model.Gui == null)
                    {
                        GUILayout.Label(new GUIContent(model.Details, model.Details), BGStyle.Cell, context.Options);
                        return;
                    }

                    // The view is only swapped on click. The new context's Header is BackHeader,
                    // so the custom view can draw a way back.
                    if (!GUILayout.Button(model.Details, BGStyle.CellButton, context.Options)) return;
                    var tableContext = new BGMergeTableContext {Header = BackHeader};
                    // Setting customGui makes the next Gui call draw the model's view instead of
                    // the table.
                    customGui = new DefaultView(() => { model.Gui(tableContext); });
                }
            });
        }

        /// <summary>
        /// Clearing customGui brings the table back on the next draw.
        /// </summary>
        private void BackHeader()
        {
            if (!GUILayout.Button(
                    new GUIContent("BACK ", BGBinaryResources.BGNavigateBack.Texture), BGStyle.ButtonBack,
                    GUILayout.Width(100), GUILayout.Height(18)
                )) return;
            customGui = null;
        }

        /// <summary>
        /// Registers the column's width under its name before adding it to the table.
        /// </summary>
        protected void AddColumn(Column column)
        {
            columnWidthHandler.Bind(column, column.Name);
            Add(column);
        }

        /// <summary>
        /// The mouse position is recorded before drawing so id clicks can place the notice.
        /// Effect.Process runs after either view, so the notice keeps animating while a details
        /// view is open.
        /// </summary>
        public override void Gui()
        {
            mousePos = Event.current.mousePosition;
            if (customGui != null) customGui.Gui();
            else base.Gui();
            Effect.Process();
        }


        private BGEditorUtility.EditorFloatingEffect effect;

        /// <summary>
        /// Created on first use and reused afterwards.
        /// </summary>
        private BGEditorUtility.EditorFloatingEffect Effect
        {
            get
            {
                if (effect != null) return effect;
                effect = new BGEditorUtility.EditorFloatingEffect(BGRepoWindow.Instance, "Id is copied!", .3f);
                return effect;
            }
        }

        private Vector2 mousePos;
    }
}
