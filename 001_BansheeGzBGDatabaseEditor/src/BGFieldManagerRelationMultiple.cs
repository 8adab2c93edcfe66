/*
 * Edits a field that links one entity to a list of entities in another table. The inline button
 * shows the linked names or a provider's text, and clicking it opens a resizable popup. The
 * popup's left pane is a table of the current list, whose edits are written straight back into the
 * field. Its right pane is an entity chooser whose picks are appended to that list, and already
 * linked entities are hidden unless the field allows duplicates. The settings editor and the
 * field-creation handler both expose the same duplicates flag.
 */
using System;
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFieldManagerRelationMultiple : BGFieldManagerRelationA
    {
        #region Implementation of BGFieldManagerA

        /// <summary>
        /// Pixels taken off the split pane's left width to get the width of the related-entities
        /// table.
        /// </summary>
        private const int Spacer = 18;
        /// <summary>
        /// Starting width, in pixels, of the split pane's left section that holds the
        /// related-entities table.
        /// </summary>
        private const int LeftSectionWidth = 320;

        private readonly List<BGEntity> candidates = new List<BGEntity>();

        public override string SettingsToString(BGField field)
        {
            var relation = (BGFieldRelationMultiple) field;
            // For a target table named Items with duplicates allowed this gives "Related: Items
            // Duplicates:True".
            return "Related: " + relation.To.Name + " " + "Duplicates" + ":" + relation.AllowDuplicates;
        }

        public override void Edit(BGEntityViewContext context, BGField field, BGEntity entity, BGFieldViewContext fieldContext)
        {
            var relation = (BGFieldRelationMultiple) field;
            // related is the list stored for this entity, and hasRelation picks the button style
            // for linked versus unlinked cells.
            var related = relation[entity.Index];
            var hasRelation = !BGUtil.IsEmpty(related);

            var nameField = GetNameField(relation.To);
// ReSharper disable once PossibleNullReferenceException
            var text = !BGFieldManagerWithButtonA.GetTextFromTextProvider(ButtonTextProvider, field, entity, out var message) ? BGEditorUtility.GetButtonText(related, e => nameField[e.Index]) : message;
            // Returns at once unless the button was clicked this frame, so the popup setup below
            // runs once per click.
            if (!GUILayout.Button(new GUIContent(text, text), BGFieldManagerWithButtonA.GetButtonStyle(fieldContext.Last, hasRelation), fieldContext.Options)) return;

            context.SetLastEditRequestEntityId(entity.Id, @field.Id);

            BGEditorUtility.ResetKeyboardControl();

            // The table re-reads the list on each call, and its setter stores the edited list and
            // flags the field as updated. The width 302 is used only until the split pane replaces
            // the width getter below.
            var table = new BGRelatedEntitiesTable(() => relation[entity.Index], list =>
            {
                relation[entity.Index] = list;
                context.SetLastUpdatedFieldId(relation.Id);
            }, () => 302, context);

            var manager = BGMetaManagerA.GetManager(relation.To.GetType());
            var chooser = manager.GetEntityChoser(relation.To);
            // The chooser offers no clear action; clearing the value is wired to the table's
            // OnClear instead.
            chooser.ClearValueDisabled = true;

            // Re-reads the stored list on every test, so when duplicates are off an entity just
            // added drops out of the chooser on the next draw.
            chooser.Filter = e =>
            {
                if (relation.AllowDuplicates) return true;
                var list = relation[entity.Index];
                return list == null || !list.Contains(e);
            };

            var chooserGui = new BGScrollView.DefaultScrollView(chooser.Gui);

            // Built lazily on the popup's first draw, because the callbacks wired there need the
            // popup instance to close it.
            RelationSplitPane splitPane = null;

            Open(field, entity);

            var popup = BGPopup2.GetPopup("Select values for [" + entity.Name + "." + relation.Name + "]", popup =>
                {
                    // The wiring runs only on the first draw; later draws just render the existing
                    // split pane.
                    if (splitPane == null)
                    {
                        // Clearing removes the whole value for this entity, marks the field
                        // updated and closes the popup.
                        table.OnClear = () =>
                        {
                            relation.ClearValue(entity.Index);

                            context.SetLastUpdatedFieldId(field.Id);
                            popup.Close();
                        };
                        splitPane = new RelationSplitPane(new BGView.DefaultView(
                                () => BGEditorUtility.Horizontal(() => BGEditorUtility.Vertical(table.Gui)))
                            , new BGView.DefaultView(() => BGEditorUtility.Vertical(chooserGui.Gui)));


                        // The table width follows the split pane: a left width of 320 gives a
                        // table 302 wide.
                        table.getWidth = () => (int) splitPane.GetLeftWidth() - Spacer;
                        chooser.OnSelect = e =>
                        {
                            if (e == null) return;
                            // A navigation click jumps to the picked entity and closes the popup
                            // instead of adding it.
                            if (BGEntityNavigation.OnNavigationButtonPressed(e, BGEntityNavigation.EffectOrigin.Inspector))
                            {
                                popup.Close();
                                return;
                            }

                            var list = relation[entity.Index];

                            // A null stored value becomes a new list, and the list is assigned
                            // back so that a new or changed list is stored through the field's
                            // setter.
                            if (list == null) list = new List<BGEntity>();
                            list.Add(e);
                            relation[entity.Index] = list;
                            chooser.Selected = null;

                            context.SetLastUpdatedFieldId(field.Id);
                            // ExitGUI ends the current IMGUI pass right after the change, so the
                            // rest of this frame is not laid out against the old list.
                            GUIUtility.ExitGUI();
                        };

                        // Returning true tells the table the right-click was used for navigation;
                        // false leaves it to the table's own handling.
                        table.RightClickInterceptor = e =>
                        {
                            if (BGEntityNavigation.OnNavigationButtonPressed(e, BGEntityNavigation.EffectOrigin.Inspector))
                            {
                                popup.Close();
                                return true;
                            }

                            return false;
                        };
                    }

                    splitPane.Gui();
                },
                null,
                w => BGEditorUtility.SaveWindowPosition(w, "BGZ.D.WPRM"));

            // Reopens at the position saved under the same key as the close callback, using the
            // multiple-relation width and height settings.
            BGEditorUtility.ShowWindowWithPosition(popup, "BGZ.D.WPRM", BGSettingsEditor.Model.MRWidthProp,
                BGSettingsEditor.Model.MRHeightProp);
        }

        public override Action<BGField> GetEditSettings()
        {
            return field =>
            {
                var typed = (BGFieldRelationMultiple) field;
                BGPopup.Popup("Edit relation settings", 500, 200, popup =>
                    {
                        //allow duplicates
                        var val = GUILayout.Toggle(typed.AllowDuplicates, "Allow duplicates", BGStyle.Editor_toggle);
                        // Turning the flag on applies at once; turning it off waits for
                        // confirmation, because the prompt warns that existing duplicates will be
                        // removed.
                        if (val != typed.AllowDuplicates)
                            if (val) typed.AllowDuplicates = true;
                            else
                                BGEditorUtility.Confirm("All duplicates will be removed! Are you sure?", () => { typed.AllowDuplicates = false; });
                    },
                    null, null
                );
            };
        }

        public override AddHandler GetAddHandler()
        {
            return new AddHandlerRelationMultiple(this);
        }


        public override BGField NewField(BGMetaEntity meta, string name, BGMetaEntity related)
        {
            return new BGFieldRelationMultiple(meta, name, related);
        }

        #endregion

        #region UI

        private class AddHandlerRelationMultiple : AddHandlerRelation
        {

            /// <summary>
            /// Checkbox state kept between OnGui calls and copied onto the new field in AddField.
            /// </summary>
            private bool allowDuplicates;

            public AddHandlerRelationMultiple(BGFieldManagerRelationA manager) : base(manager)
            {
            }

            public override void OnGui(BGMetaEntity meta, Type fieldType)
            {
                base.OnGui(meta, fieldType);

                allowDuplicates = GUILayout.Toggle(allowDuplicates, "Allow duplicates", BGStyle.Editor_toggle);
            }

            public override void AddField(BGMetaEntity meta, string name, Type fieldType)
            {
                var related = GetRelated();
                // Creates the field through the owning manager's NewField, then applies the chosen
                // duplicates flag.
                var relation = (BGFieldRelationMultiple) manager.NewField(meta, name, related);
                relation.AllowDuplicates = allowDuplicates;
            }
        }

        public class RelationSplitPane : BGSplitPane<BGView.DefaultView, BGView.DefaultView>
        {
            public RelationSplitPane(BGView.DefaultView leftView, BGView.DefaultView rightView) : base(leftView, rightView)
            {
                SetLeftWidth(LeftSectionWidth);
                // The pane height follows the multiple-relation height setting, read on each call.
                HeightGetter = () => BGSettingsEditor.Model.MRHeightProp;
            }
        }

        #endregion
    }
}
