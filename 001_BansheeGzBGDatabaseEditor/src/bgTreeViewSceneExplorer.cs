/*
 * Builds an editor tree of every scene GameObject that carries a BGEntityGo or a data binder
 * component, grouped under one root node per scene. Rebuild collects those components, creates a
 * node for each owning GameObject and for each ancestor up to the scene root, and attaches the
 * component to the node's model. ItemUi then draws each row with an icon and, when validation is
 * on, gathers component errors into a log shown beside the row. SceneObjectModel holds either a
 * scene or a GameObject together with the components attached to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEditor;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGTreeViewSceneExplorer : BGTreeView<BGTreeViewSceneExplorer.SceneObjectModel>
    {
        /// <summary>
        /// Rebuild runs before HeightProvider is set, so the tree is already filled when the view
        /// is first shown.
        /// </summary>
        public BGTreeViewSceneExplorer() : base("Scene Objects")
        {
            Rebuild();
            // The view height is the split pane height less two minimum row heights.
            HeightProvider = () => BGRepoWindow.Instance.SplitPaneHeight - BGEditorUtility.MinRowHeight * 2;
        }

        /// <summary>
        /// Discards the old tree and rebuilds it from the components currently found. Entities are
        /// added before binders, and both pass through Add, so a GameObject holding several
        /// components gets one node whose model collects them all.
        /// </summary>
        public void Rebuild()
        {
            Roots.Clear();
            // Both lookup maps exist only for this rebuild: scene2Node gives the root node per
            // scene, and id2Go maps a GameObject instance id to its node.
            var scene2Node = new Dictionary<Scene, BGTreeNode<SceneObjectModel>> ();
            var id2Go = new Dictionary<int, BGTreeNode<SceneObjectModel>>();

            var entities = UnityEngine.Object.FindObjectsOfType<BGEntityGo>();
            if (entities != null)
            {
                foreach (var go in entities)
                {
                    // EnsureScene must run before Add, because Add reads scene2Node for the
                    // GameObject's scene without checking the key.
                    EnsureScene(go.gameObject, scene2Node);
                    Add(go, model => model.AddEntity(go), scene2Node, id2Go);
                }
            }


            var binders = UnityEngine.Object.FindObjectsOfType<BGDataBinderGoA>();
            if (binders != null)
            {
                foreach (var go in binders)
                {
                    EnsureScene(go.gameObject, scene2Node);
                    Add(go, model =>
                    {
                        // Only these four binder types are recorded. A binder of any other subtype
                        // still gets a node, but that node's model has no component in its lists.
                        var field = go as BGDataBinderFieldGo;
                        if (field != null) model.AddFieldBinder(field);
                        else
                        {
                            var template = go as BGDataBinderTemplateGo;
                            if (template != null) model.AddTemplateBinder(template);
                            else
                            {
                                var graph = go as BGDataBinderGraphGo;
                                if (graph != null) model.AddGraphBinder(graph);
                                else
                                {
                                    var batch = go as BGDataBinderBatchGo;
                                    if (batch != null) model.AddBatchBinder(batch);
                                }
                            }
                        }
                    }, scene2Node, id2Go);
                }
            }
        }

        /// <summary>
        /// Adds a root node for the GameObject's scene the first time that scene is seen, so each
        /// scene appears once in Roots.
        /// </summary>
        private void EnsureScene(GameObject go, Dictionary<Scene, BGTreeNode<SceneObjectModel>> scene2Node)
        {
            var scene = go.scene;
            if(!scene2Node.ContainsKey(scene))
            {
                var node = new BGTreeNode<SceneObjectModel>(this, new SceneObjectModel(go.scene));
                scene2Node.Add(go.scene, node);
                Roots.Add(node);
            }
           
        }

        /// <summary>
        /// Finds or creates the node for the component's GameObject, applies action to that node's
        /// model, and links any new nodes into the hierarchy. For a chain Root &gt; A &gt; B where
        /// only B has a component, this creates B, then A, then Root, links B to A and A to Root,
        /// and finally links Root to the scene node.
        /// </summary>
        private void Add<T>(T go, Action<SceneObjectModel> action, Dictionary<Scene, BGTreeNode<SceneObjectModel>> scene2Node, Dictionary<int, BGTreeNode<SceneObjectModel>> id2Go) where T : Component
        {
            var instanceId = go.gameObject.GetInstanceID();
            //already have such obj node
            if (id2Go.ContainsKey(instanceId))
            {
                // The node may already exist because an earlier component sat on the same
                // GameObject or because it was created as an ancestor of one. In either case the
                // component is only added to that node's model.
                action(id2Go[instanceId].Model);
                return;
            }

            var parent = go.transform.parent;
            if (parent != null)
            {
                //create node
                var node = new BGTreeNode<SceneObjectModel>(this, new SceneObjectModel(go.gameObject));
                action(node.Model);

                // The node is registered before the ancestor walk starts, so a later component on
                // the same GameObject reuses it.
                id2Go.Add(go.gameObject.GetInstanceID(), node);

                while (parent != null)
                {
                    var parentInstanceId = parent.gameObject.GetInstanceID();

                    //already have an entry for this parent? link to it and stop!
                    if (id2Go.ContainsKey(parentInstanceId))
                    {
                        //we got a parent, so link and that's all
                        node.Parent = id2Go[parentInstanceId];
                        // The rest of the chain above this ancestor is already linked, so the walk
                        // can stop here.
                        return;
                    }

                    //no such parent!     
                    var parentNode = new BGTreeNode<SceneObjectModel>(this, new SceneObjectModel(parent.gameObject));
                    id2Go.Add(parent.gameObject.GetInstanceID(), parentNode);
                    node.Parent = parentNode;

                    // The walk moves up one level, and the next ancestor found becomes the parent
                    // of this new node.
                    node = parentNode;
                    parent = parent.gameObject.transform.parent;
                }

                //doesn't have a parent, link to scene
                if (node.Parent == null) node.Parent = scene2Node[go.gameObject.scene];
            }
            else
            {
                //create node / no need for parent
                var node = new BGTreeNode<SceneObjectModel>(this, new SceneObjectModel(go.gameObject))
                {
                    Parent = scene2Node[go.gameObject.scene]
                };
                // Indexer assignment here does the same as Add, because this id was shown above to
                // be absent.
                id2Go[node.Model.InstanceId] = node;
                action(node.Model);
            }
        }

        /// <summary>
        /// Every branch gives the row a left padding of 21, the same width as the icon rectangle,
        /// so labels line up whether or not an icon is drawn. Entities take the icon before binders
        /// when a GameObject has both.
        /// </summary>
        protected override void ItemUi(SceneObjectModel obj, GUIStyle style, bool isCurrent)
        {
            BGEditorUtility.Horizontal(() =>
            {
                Texture2D image;
                GUIStyle localStyle;

                //what icon?
                if (obj.HasEntities)
                {
                    image = BGBinaryResources.BGEntityIcon.Texture;
                    localStyle = new GUIStyle(style) {padding = new RectOffset(21, style.padding.right, style.padding.top, style.padding.bottom)};
                }
                else
                {
                    if (obj.HasFieldBinders || obj.HasTemplateBinders || obj.HasGraphBinders || obj.HasBatchBinders)
                    {
                        image = BGBinaryResources.BGBinderIcon.Texture;
                        localStyle = new GUIStyle(style) { padding = new RectOffset(21, style.padding.right, style.padding.top, style.padding.bottom) };
                    }
                    else
                    {
                        image = null;
                        localStyle = new GUIStyle(style) { padding = new RectOffset(21, style.padding.right, style.padding.top, style.padding.bottom) };
                    }
                }

                // The base row is drawn first, so GetLastRect below returns this row's rectangle.
                base.ItemUi(obj, localStyle, isCurrent);

                //extra stuff, but only during repaint
                if (BGEditorUtility.EventIsRepaint)
                {
                    if (image != null)
                    {
                        //draw icon to the left
                        var rect1 = GUILayoutUtility.GetLastRect();
                        // The copied rectangle keeps the row's position and height but is cut to
                        // the 21 pixel padding width, so the icon sits to the left of the label.
                        var rect2 = new Rect(rect1) {width = 21};
                        GUI.Label(rect2, new GUIContent("", image));
                    }

                    if (BGValidation.On)
                    {
                        if (obj.HasEntities || obj.HasFieldBinders || obj.HasTemplateBinders || obj.HasGraphBinders || obj.HasBatchBinders)
                        {
                            // The log is created only when the first error is found, so rows
                            // without errors allocate nothing and show no marker.
                            BGValidationLog log = null;

                             if (obj.HasEntities)
                            {
                                var entitites = obj.AttachedEntities;
                                // An entity component whose Entity is null counts as one error,
                                // even when several such components share the GameObject.
                                if (entitites.Any(go => go.Entity == null))
                                {
                                    log = log ?? new BGValidationLog();
                                    log.Add("Entity is not defined");
                                }
                            }

                            if (obj.HasFieldBinders)
                            {
                                var fields = obj.AttachedFieldBinders;
                                fields.ForEach(go =>
                                {
                                    if (go.Error != null)
                                    {
                                        log = log ?? new BGValidationLog();
                                        log.Add(go.Error);
                                    }
                                });
                            }

                            if (obj.HasTemplateBinders)
                            {
                                var templates = obj.AttachedTemplateBinders;
                                templates.ForEach(go =>
                                {
                                    if (go.Error != null)
                                    {
                                        log = log ?? new BGValidationLog();
                                        log.Add(go.Error);
                                    }
                                });
                            }

                            if (obj.HasGraphBinders)
                            {
                                var graphs = obj.AttachedGraphBinders;
                                graphs.ForEach(go =>
                                   {
                                       try{
                                       // Graph binders are checked by reading ValueToBind. The
                                       // value is ignored, and only an exception counts as an
                                       // error.
                                       var value = go.ValueToBind;
                                       }catch (Exception e)
                                       {
                                           log = log ?? new BGValidationLog();
                                           // A fallback text is used for the case where Message is
                                           // null.
                                           log.Add(e.Message ?? "unknown graph binder error");
                                       }
                                   }
                                );
                            }

                            if (obj.HasBatchBinders)
                            {
                                var batches = obj.AttachedBatchBinders;
                                batches.ForEach(go =>
                                {
                                    if (go.Error != null)
                                    {
                                        log = log ?? new BGValidationLog();
                                        log.Add(go.Error);
                                    }
                                });
                            }

                            if (log != null)
                            {
                                BGValidation.Show(BGValidation.GetErrorRectFromLastRect(), log);
                            }
                        }
                    }
                }
            });
        }

        #region model
        /// <summary>
        /// A model is either a scene root, built from a Scene, or a hierarchy object, built from a
        /// GameObject. The component lists stay null until the first matching Add call.
        /// </summary>
        public class SceneObjectModel : BGObjectWithNameI
        {
            /// <summary>
            /// Set only for scene models, from BGId.NewId in the constructor, so a scene gets a new
            /// id on every Rebuild.
            /// </summary>
            private readonly BGId sceneId;

            public string Name { get; private set; }
            public readonly int InstanceId;
            public readonly bool isScene;

            /// <summary>
            /// Each Has property below returns false for a scene model, whatever its lists hold.
            /// </summary>
            public bool IsScene => isScene;

            public GameObject GameObject { get; private set; }

            /// <summary>
            /// For a GameObject, the id is made from its instance id: the four bytes returned by
            /// BitConverter fill the start of a 16 byte array, and the other twelve bytes stay
            /// zero. Two models of the same GameObject therefore get equal ids, even across
            /// rebuilds.
            /// </summary>
            public BGId Id {
                get
                {
                    if (isScene) return sceneId;
                    var bytes = new byte[16];
                    BitConverter.GetBytes(InstanceId).CopyTo(bytes, 0);
                    return new BGId(bytes);
                }
            }
            //entity
            private List<BGEntityGo> attachedEntities;

            public List<BGEntityGo> AttachedEntities => attachedEntities;

            public bool HasEntities => !isScene && !BGUtil.IsEmpty(attachedEntities);

            //binder
            private List<BGDataBinderFieldGo> attachedFieldBinders;

            public List<BGDataBinderFieldGo> AttachedFieldBinders => attachedFieldBinders;

            public bool HasFieldBinders => !isScene && !BGUtil.IsEmpty(attachedFieldBinders);

            private List<BGDataBinderTemplateGo> attachedTemplateBinders;

            public List<BGDataBinderTemplateGo> AttachedTemplateBinders => attachedTemplateBinders;

            public bool HasTemplateBinders => !isScene && !BGUtil.IsEmpty(attachedTemplateBinders);

            private List<BGDataBinderGraphGo> attachedGraphBinders;

            public List<BGDataBinderGraphGo> AttachedGraphBinders => attachedGraphBinders;

            public bool HasGraphBinders => !isScene && !BGUtil.IsEmpty(attachedGraphBinders);

            private List<BGDataBinderBatchGo> attachedBatchBinders;

            public List<BGDataBinderBatchGo> AttachedBatchBinders => attachedBatchBinders;

            public bool HasBatchBinders => !isScene && !BGUtil.IsEmpty(attachedBatchBinders);


            /// <summary>
            /// Leaves InstanceId at zero and GameObject at null. Scene models are therefore told
            /// apart by isScene, not by those fields.
            /// </summary>
            public SceneObjectModel(Scene scene)
            {
                isScene = true;
                sceneId = BGId.NewId;
                Name = scene.name;
            }

            /// <summary>
            /// Instance id and name are copied when the model is built, so a later rename shows
            /// only after Rebuild.
            /// </summary>
            public SceneObjectModel(GameObject go)
            {
                GameObject = go;
                InstanceId = go.GetInstanceID();
                Name = go.name;
            }

            /// <summary>
            /// Each of these Add methods creates its list lazily, and duplicates are not checked.
            /// Add calls each of them once per component found.
            /// </summary>
            public void AddEntity(BGEntityGo go)
            {
                attachedEntities = attachedEntities ?? new List<BGEntityGo>();
                attachedEntities.Add(go);
            }

            public void AddFieldBinder(BGDataBinderFieldGo go)
            {
                attachedFieldBinders = attachedFieldBinders ?? new List<BGDataBinderFieldGo>();
                attachedFieldBinders.Add(go);
            }

            public void AddTemplateBinder(BGDataBinderTemplateGo go)
            {
                attachedTemplateBinders = attachedTemplateBinders ?? new List<BGDataBinderTemplateGo>();
                attachedTemplateBinders.Add(go);
            }

            public void AddGraphBinder(BGDataBinderGraphGo go)
            {
                attachedGraphBinders = attachedGraphBinders ?? new List<BGDataBinderGraphGo>();
                attachedGraphBinders.Add(go);
            }

            public void AddBatchBinder(BGDataBinderBatchGo go)
            {
                attachedBatchBinders = attachedBatchBinders ?? new List<BGDataBinderBatchGo>();
                attachedBatchBinders.Add(go);
            }
        }
        #endregion
    }
}
