/*
 * Renders merge conflicts as a table with one row per conflict, showing the repo #0, #1 and #2
 * values and letting the user pick #1 or #2 with the "u" buttons. Rows that have their own Gui
 * show a Details button instead. Clicking it stores the row in currentModel, and Gui then draws
 * that model's own GUI until BACK calls ResetCurrentModel. The header shows the OnBack button when
 * one is set, otherwise a warning while any conflict is unresolved. The models list is shared with
 * Provider, so the Models setter refills it in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGMerge3ConflictsTable : BGTableView<BGMergeConflictA>
    {
        private BGMergeConflictA currentModel; //model showing details GUI
        private BGMergeTableContext tableContext; //context for model showing details GUI

        //header content
        private readonly BGPager<BGMergeConflictA> pager;

        //models
        private readonly List<BGMergeConflictA> models; //merged table models
        public List<BGMergeConflictA> Models
        {
            get { return models; }
            set
            {
                models.Clear(); //we want to keep same list, so no need to set Provider again (we could, just to be more strict)
                models.AddRange(value);
            }
        }

        private readonly BGMergeTableA.TextureProviderSource textureProviderSource = new BGMergeTableA.TextureProviderSource();


        public BGMerge3ConflictsTable(List<BGMergeConflictA> models, bool usePager) : base("Conflicts", null)
        {
            this.models = models;
            // Provider closes over the readonly list, so it always returns whatever the Models
            // setter has copied into it.
            Provider = () => this.models;
            
            // Without a pager, pager stays null and AdditionalHeader draws nothing.
            if (usePager)
                pager = new BGPager<BGMergeConflictA>(null, null);

            //what source/action
            Add(new Column("What changed?")
            {
                GetWidth = () => 100,
                Tooltip = () => "What is the source of the change? (Addon/Meta/Field/Entities)",
                Gui = (model, context) =>
                {
                    GUILayout.Label(model.Source.ToString(), BGStyle.CellLB, context.Options);
                    BGMergeOverlay.Overlay(textureProviderSource, model.Source);
                }
            });

            //object id
            Add(new Column("Object")
            {
                GetWidth = () => 140,
                Tooltip = () => "Details about the source of the change",
                Gui = (model, context) =>
                {
                    var text = model.Object;
                    GUILayout.Label(new GUIContent(text, text), BGStyle.CellLB, context.Options);
                }
            });

            // The value and apply columns are disabled for rows with a custom Gui, and ValueGui
            // draws an empty label for them.
            Add(new Column("Repo #0 value")
            {
                GetWidth = () => 120,
                Gui = (model, context) => ValueGui(0, model, context),
                IsDisabled = m => m.Gui != null
            });

            Add(new Column("Repo #1 value")
            {
                GetWidth = () => 120,
                Gui = (model, context) => ValueGui(1, model, context),
                IsDisabled = m => m.Gui != null
            });

            Add(new Column("Repo #2 value")
            {
                GetWidth = () => 120,
                Gui = (model, context) => ValueGui(2, model, context),
                IsDisabled = m => m.Gui != null
            });

            Add(new Column("Can apply repo #2 value")
            {
                GetWidth = () => 150,
                Gui = (model, context) =>
                {
                    // CanApply returns null when the repo #2 value can be applied; otherwise it
                    // returns a reason, which is shown in the invalid style.
                    var text = model.CanApply();
                    GUILayout.Label(new GUIContent(text, text), text != null ? BGStyle.CellButtonInvalidLB : BGStyle.CellLB, context.Options);
                },
                IsDisabled = m => m.Gui != null
            });

            Add(new Column("E")
            {
                GetWidth = () => 60,
                Tooltip = () => "The number of unresolved conflicts",
                Gui = (model, context) =>
                {
                    var unresolvedCount = model.UnresolvedCount;
                    GUILayout.Label(unresolvedCount == 0 ? "" : unresolvedCount + "", BGStyle.CellLB, context.Options);
                    // The red overlay is drawn only on Repaint, because GetLastRect has no real
                    // layout rect during Layout events.
                    if (unresolvedCount > 0 && BGEditorUtility.EventIsRepaint)
                        GUI.DrawTextureWithTexCoords(GUILayoutUtility.GetLastRect(), BGMergeOverlay.RedTexture, new Rect(0, 0, 1, 1));
                }
            });

            Add(new Column("Details")
            {
                GetWidth = () => 100,
                Tooltip = () => "Details about the changes",
                Gui = (model, context) =>
                {
                    if (model.Gui == null)
                        GUILayout.Label(new GUIContent(model.Details, model.Details), BGStyle.CellLB, context.Options);
                    else if (GUILayout.Button(model.Details, BGStyle.CellButtonLB, context.Options))
                    {
                        // Switches the table into details mode. BackHeader is passed as the header
                        // so the details view can return to the table.
                        currentModel = model;
                        tableContext = new BGMergeTableContext {Header = BackHeader};
                    }
                }
            });
        }

        private void BackHeader()
        {
            if (!GUILayout.Button(new GUIContent("BACK ", BGBinaryResources.BGNavigateBack.Texture), BGStyle.ButtonBack, GUILayout.Width(100), GUILayout.Height(18))) return;
            ResetCurrentModel();
        }

        /// <summary>
        /// Repo #0 is shown read-only. Repos #1 and #2 get a label plus a "u" button that calls
        /// Resolve(repoIndex == 2), so true picks #2 and false picks #1.
        /// </summary>
        private void ValueGui(int repoIndex, BGMergeConflictA model, BGFieldViewContext context)
        {
            if (model.Gui != null)
            {
                using (BGUsingEditor.DisableGUI(true))
                    GUILayout.Label(new GUIContent(""), BGStyle.CellLB, context.Options);
                return;
            }

            string value;
            var active = false;
            switch (repoIndex)
            {
                case 0:
                    value = model.Value0;
                    break;
                case 1:
                    value = model.Value1;
                    // Because of the short-circuit, ResolvingValue.Value is read only when
                    // IsResolved is true. Example: IsResolved true with ResolvingValue false marks
                    // #1 as active and #2 as inactive.
                    active = model.IsResolved && !model.ResolvingValue.Value;
                    break;
                case 2:
                    value = model.Value2;
                    active = model.IsResolved && model.ResolvingValue.Value;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(repoIndex));
            }

            if (repoIndex == 0)
            {
                using (BGUsingEditor.DisableGUI(true))
                    GUILayout.Label(new GUIContent(value, value), BGStyle.CellLB, context.Options);
            }
            else
            {
                // The label is made narrower by MinRowHeight to leave room for the small "u"
                // button on the same row.
                var childContext = new BGFieldViewContext(context.Width - BGEditorUtility.MinRowHeight, context.Height, 0, 2);
                GUILayout.Label(new GUIContent(value, value), BGStyle.CellLB, childContext.Options);
                var rect = GUILayoutUtility.GetLastRect();

                // && binds tighter than ||, so the button is disabled when this side is already
                // chosen, or, for repo #2 only, when CanApply reports a reason.
                using (BGUsingEditor.DisableGUI(active || repoIndex == 2 && model.CanApply() != null))
                {
                    if (GUILayout.Button(new GUIContent("u", value ?? ""), BGStyle.CellButtonLB, BGEditorUtility.OptionsMinRect))
                        model.Resolve(repoIndex == 2);
                }

                if (BGEditorUtility.EventIsRepaint)
                {
                    // With no ResolvingValue, both the #1 and #2 labels get the red overlay; once
                    // a side is chosen, only the active side turns green.
                    if (!model.ResolvingValue.HasValue)
                        GUI.DrawTextureWithTexCoords(rect, BGMergeOverlay.RedTexture, new Rect(0, 0, 1, 1));
                    else if (active)
                        GUI.DrawTextureWithTexCoords(rect, BGMergeOverlay.GreenTexture, new Rect(0, 0, 1, 1));
                }
            }
        }


        /// <summary>
        /// True for an empty list, since All over no items returns true.
        /// </summary>
        public bool AllResolved => models.All(conflictA => conflictA.IsResolved);


        //if != null, override standard button and action
        public Action OnBack
        {
            // The getter is private, so only this table can invoke the callback; other code can
            // only assign it.
            private get; set;
        }

        protected override void OnHeaderDraw()
        {
            BGEditorUtility.Horizontal(() =>
            {
                if (OnBack != null)
                {
                    // This return only leaves the lambda, skipping the callback when the button
                    // was not pressed.
                    if (!GUILayout.Button(new GUIContent("BACK ", BGBinaryResources.BGNavigateBack.Texture), BGStyle.ButtonBack, GUILayout.Width(100), GUILayout.Height(18))) return;
                    OnBack();
                    // ExitGUI throws ExitGUIException to end the current GUI pass right after the
                    // callback, so nothing further is laid out in this frame.
                    GUIUtility.ExitGUI();
                } else if (HasError)
                    GUILayout.Label(" Resolve all conflicts to proceed ", BGStyle.Attention, GUILayout.Width(200), GUILayout.Height(18));
            });
        }

        /// <summary>
        /// The exact negation of AllResolved; it drives the warning label when no OnBack is set.
        /// </summary>
        private bool HasError => models.Any(model => !model.IsResolved);

        protected override void AdditionalHeader()
        {
            if (pager == null) return;
            BGEditorUtility.Horizontal(new GUIStyle(BGStyle.TableBack) {padding = new RectOffset(0, 0, 1, 1)}, () =>
            {
                pager.Gui();
                GUILayout.FlexibleSpace();
            });
        }

        public override void Gui()
        {
            // While a details model is set, the table itself is not drawn at all.
            if (currentModel != null)
                currentModel.Gui(tableContext);
            else base.Gui();
        }

        public void ResetCurrentModel()
        {
            // Clearing both fields returns Gui to drawing the table.
            tableContext = null;
            currentModel = null;
        }
    }
}
