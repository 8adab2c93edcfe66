/*
 * Keeps a lazily built registry from meta types to editor managers, which supply meta and entity
 * views, an add handler and an entity chooser. Picking an entity goes through a popup. ChoseObject
 * opens a chooser for a known meta, while SelectEntity first shows a meta tree and then a chooser
 * for the meta picked there. In both, the chosen entity goes to a callback and the popup closes.
 * EntityChoser and AddHandler are the abstract types that subclasses fill in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public abstract class BGMetaManagerA
    {
        private static readonly Dictionary<Type, BGMetaManagerA> type2Manager = new Dictionary<Type, BGMetaManagerA>();
        /// <summary>
        /// Cache of meta types whose descriptor does not set SkipInList, filled on the first read
        /// of TopLevelMetas.
        /// </summary>
        private static readonly List<Type> topLevelMetas = new List<Type>();

        private static Dictionary<Type, BGMetaManagerA> Type2Manager
        {
            get
            {
                if (type2Manager.Count == 0)
                {
                    BGEditorUtility.LoadManagers<BGMetaManagerA, BGMetaEntity.MetaDescriptor>(BGMetaEntity.MetaTypes, type2Manager);
                }

                return type2Manager;
            }
        }

        public static List<Type> TopLevelMetas
        {
            get
            {
                if (topLevelMetas.Count == 0)
                {
                    topLevelMetas.AddRange(BGMetaEntity.MetaTypes.FindAll(type => !BGUtil.GetAttribute<BGMetaEntity.MetaDescriptor>(type).SkipInList));
                }

                return topLevelMetas;
            }
        }

        /// <summary>
        /// Compares exact runtime types, so a subclass of a listed type does not count as top
        /// level.
        /// </summary>
        public static bool IsTopLevel(BGMetaEntity meta) => TopLevelMetas.Contains(meta.GetType());

        public class MetaStructureChanged : Exception
        {
        }

        public abstract BGPaneMeta GetMetaView(BGMetaEntity meta);
        public abstract BGView GetEntityView(BGMetaEntity meta, BGEntityViewContext entityViewContext);

        public virtual string MetaTypeName => "Custom";
        public virtual string CanBeDeleted => null;

        public static BGMetaManagerA GetManager(Type metaType)
        {
            return BGUtil.Get(Type2Manager, metaType);
        }

        public static void ForEachManager(Action<BGMetaManagerA> action)
        {
            foreach (var item in Type2Manager)
            {
                action(item.Value);
            }
        }

        public virtual AddHandler GetAddHandler()
        {
            return null;
        }

        /// <summary>
        /// The chooser is built before the popup opens. The second callback wires OnSelect so that
        /// a choice closes the popup, runs the action, then calls GUIUtility.ExitGUI to end the
        /// current GUI pass.
        /// </summary>
        public virtual void ChoseObject(BGMetaEntity meta, Action<BGEntity> action)
        {
            var objectChoser = GetEntityChoser(meta);
            BGPopup.Popup("Choose entity", BGSettingsEditor.Model.SRWidthProp, BGSettingsEditor.Model.SRHeightProp,
                popup => { objectChoser.Gui(); },
                popup =>
                {
                    objectChoser.OnSelect = entity =>
                    {
                        popup.Close();
                        action(entity);
                        GUIUtility.ExitGUI();
                    };
                }
            );
        }

        /// <summary>
        /// Default chooser for any meta; managers may override this to supply a different one.
        /// </summary>
        public virtual EntityChoser GetEntityChoser(BGMetaEntity meta) => new BGEntityChoser(meta);

        /// <summary>
        /// Callers set OnSelect, Selected and Filter and then call Gui on every GUI pass;
        /// ClearValueDisabled hides the Clear value button.
        /// </summary>
        public abstract class EntityChoser
        {
            public bool ClearValueDisabled { set; get; }
            public abstract Action<BGEntity> OnSelect { set; }
            public abstract BGEntity Selected { set; }
            public abstract Predicate<BGEntity> Filter { set; }

            public abstract void Gui();
        }

        public abstract class AddHandler
        {
            public abstract void OnGui();
            public abstract BGMetaEntity AddMeta(string name);
        }

        public virtual void PostProcess(BGTreeViewMeta tree)
        {
        }

        /// <summary>
        /// Locals captured by the popup lambda hold its state between GUI passes: meta is null
        /// while the tree is shown and becomes the picked meta after a tree click.
        /// </summary>
        public static void SelectEntity(Action<BGEntity> setter, Predicate<BGMetaEntity> metaFilter = null, BGMetaEntity currentMeta = null, BGEntity currentEntity = null)
        {
            BGTreeViewMeta tree = null;

            var meta = currentMeta;
            BGMetaEntity entityChooserMeta = null;
            BGMetaManagerA.EntityChoser entityChooser = null;

            var popup = BGPopup.GetPopup("Choose an entity", popup =>
            {
                // The tree is built on the first pass and kept. Selecting in it sets meta and ends
                // the pass, so the next pass shows the chooser.
                if (tree == null)
                {
                    tree = new BGTreeViewMeta(new BGTreeViewMeta.TreeConfig {metaFilter = metaFilter}) {OnSelect = m =>
                    {
                        meta = (BGMetaEntity) m;
                        GUIUtility.ExitGUI();
                    }, UseScrollView = true };
                }

                if (meta == null)
                {
                    var t = tree;

                    // While the tree is shown, Clear value sends null to setter and closes the
                    // popup.
                    if (GUILayout.Button("Clear value", BGStyle.Button))
                    {
                        setter(null);
                        popup.Close();
                    }

                    t.Gui();
                    return;
                }

                // A new chooser is made when none exists or the meta has changed; it preselects
                // currentEntity and closes the popup after handing the choice to setter.
                if (entityChooser == null || !Equals(entityChooserMeta, meta))
                {
                    entityChooserMeta = meta;
                    entityChooser = GetManager(meta.GetType()).GetEntityChoser(meta);
                    entityChooser.Selected = currentEntity;
                    entityChooser.OnSelect = e =>
                    {
                        setter(e);
                        popup.Close();
                    };
                }

                // Going back clears meta and the tree selection; the old chooser stays and is
                // reused if the same meta is picked again.
                if (GUILayout.Button("<< Back to meta selection", BGStyle.Button))
                {
                    meta = null;
                    tree.Selected = null;
                }

                entityChooser.Gui();
            }, null, w => { BGEditorUtility.SaveWindowPosition(w, "BGZ.D.WPRS"); });

            // The window position is saved and restored under the same key, and the size comes
            // from the settings model.
            BGEditorUtility.ShowWindowWithPosition(popup, "BGZ.D.WPRS", BGSettingsEditor.Model.SRWidthProp, BGSettingsEditor.Model.SRHeightProp);
        }
    }
}
