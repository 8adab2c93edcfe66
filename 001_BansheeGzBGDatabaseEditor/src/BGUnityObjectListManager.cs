/*
 * Edits a list-of-assets field for one entity by turning each stored path into an entity of a
 * private in-memory repo that has a single field. This lets the existing single-value sprite or
 * object field manager draw and edit every element. Any add, delete, update, reorder or batch in
 * that repo calls Commit, which copies the paths back into the original field in entity order and
 * repaints the window. The constructor fills the repo before subscribing, so the initial load does
 * not commit. Dispose detaches the handlers and clears the private repo.
 */
using System;
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGUnityObjectListManager : IDisposable
    {
        //---------------parent stuff
        private readonly BGFieldUnityObjectList field;
        private readonly BGEntity entity;

        //----------------delegate stuff
        private readonly BGField delegateField;
        private readonly BGFieldManagerA delegateManager;

        private readonly BGEntityViewContext entityContext;

        /// <summary>
        /// Shared loader manager for the field's loader, used to resolve dropped objects and to
        /// check that they load back.
        /// </summary>
        private readonly BGAssetLoaderManagerA loaderManager;

        // ----------------internal stuff
        private readonly List<BGEntity> data = new List<BGEntity>();


        public BGUnityObjectListManager(BGFieldUnityObjectList field, BGEntity entity)
        {
            this.field = field;
            this.entity = entity;
            loaderManager = BGAssetLoaderManagerA.GetShared(field.AssetLoader);

            //repo is just internal storage
            var repo = new BGRepo();
            var meta = new BGMetaRow(repo, "m") {EmptyName = true};
            // A sprite list gets a sprite field, so elements are stored as sprite location paths.
            // Any other type gets an object field that copies the type constraint (only when one
            // is set) and the subclass flag.
            if (field.AssetType == typeof(Sprite))
                delegateField = new BGFieldUnitySprite(meta, "f")
                {
                    AssetLoader = field.AssetLoader
                };
            else
            {
                var objectField = new BGFieldUnityObject(meta, "f")
                {
                    AssetLoader = field.AssetLoader
                };
                if (field.AssetType != null) objectField.AssetType = field.AssetType;
                objectField.AllowSubclasses = field.AllowSubclasses;
                delegateField = objectField;
            }

            delegateManager = BGFieldManagerA.GetManager(delegateField.GetType(), true);
            entityContext = new BGEntityViewContext(BGEntityViewContext.ModeEnum.Table);

            //load data
            var values = field.GetStoredValue(entity.Index);
            // Each stored path becomes one entity, so list order becomes entity index order.
            if (values != null && values.Count > 0)
            {
                var strField = (BGStorable<string>) delegateField;
                foreach (var value in values)
                {
                    var newEntity = meta.NewEntity();
                    strField.SetStoredValue(newEntity.Index, value);
                }
            }


            //auto save
            delegateField.Meta.AnyEntityAdded += AnyEntityChanged;
            delegateField.Meta.AnyEntityDeleted += AnyEntityChanged;
            delegateField.Meta.AnyEntityUpdated += AnyEntityChanged;
            delegateField.Meta.EntitiesOrderChanged += EntitiesOrderChanged;

            repo.Events.OnBatchUpdate += OnBatch;
            // Events are switched on only after the initial fill and the subscriptions.
            repo.Events.On = true;
        }

        private void EntitiesOrderChanged(object sender, BGEventArgsEntitiesOrder e)
        {
            Commit();
        }

        private void OnBatch(object sender, BGEventArgsBatch e)
        {
            Commit();
        }


        private void AnyEntityChanged(object sender, BGEventArgsAnyEntity e)
        {
            Commit();
        }

        public void Dispose()
        {
            delegateField.Meta.AnyEntityAdded -= AnyEntityChanged;
            delegateField.Meta.AnyEntityDeleted -= AnyEntityChanged;
            delegateField.Meta.AnyEntityUpdated -= AnyEntityChanged;
            delegateField.Meta.EntitiesOrderChanged -= EntitiesOrderChanged;
            delegateField.Repo.Events.OnBatchUpdate -= OnBatch;
            delegateField.Repo.Clear();
        }

        /// <summary>
        /// Entity index i becomes list position i; for example, with three entities the loop reads
        /// indexes 0, 1 and 2 and writes a three-element list. A fresh list is written each time
        /// rather than changing the stored one.
        /// </summary>
        private void Commit()
        {
            //copy internal list to the cache of original field
            var count = delegateField.Meta.CountEntities;
            var values = new List<string>(count);
            var stored = (BGStorable<string>) delegateField;
            for (var i = 0; i < count; i++) values.Add(stored.GetStoredValue(i));
            field.SetStoredValue(entity.Index, values);

            BGRepoWindow.RepaintInstance();
        }


        /// <summary>
        /// Fills the shared data list with all entities of the private meta, using a null filter. A
        /// later call refills the same instance.
        /// </summary>
        public List<BGEntity> Provider()
        {
            delegateField.Meta.FindEntities(null, data);
            return data;
        }

        /// <summary>
        /// Draws one element by running the delegate manager's Edit on that row of the private
        /// repo. Edits land there and reach the real field through Commit.
        /// </summary>
        public void Button(BGFieldViewContext context, BGEntity row)
        {
            delegateManager.Edit(entityContext, delegateField, row, context);
        }

        /// <summary>
        /// Draws a drop box with the drag-here icon set 10 pixels inside it, and handles objects
        /// dropped onto the box.
        /// </summary>
        public void ProcessAddArea()
        {
            GUILayout.Space(8);
            var texture = BGBinaryResources.BGDragHere.Texture;
            var rect = GUILayoutUtility.GetRect(texture.width + 20, 16);
            GUI.Box(rect, "", BGStyle.TableName);
            var image = new Rect(rect)
            {
                x = rect.x + 10,
                width = texture.width
            };
            GUI.DrawTexture(image, texture);

            BGEditorUtility.DragAreaMulti(rect, list =>
            {
                // Sprite lists reject drops outright and show an info message.
                if (field.AssetType == typeof(Sprite))
                {
                    BGEditorUtility.ShowInfo(
                        "Sprite list field does not currently support adding sprites with drag'n'drop. Use 'plus' icon to add new entries.",
                        true);
                    return;
                }

                var skippedCount = 0;
                var valuesToAdd = new List<string>();
                foreach (var o in list)
                {
                    // Each object passes three filters in order: the type constraint, path
                    // resolution by the loader (exceptions are logged), and a check that the
                    // resolved path loads back. A failure at any step only counts the object as
                    // skipped.
                    if (CanBeAssigned(o) != null)
                    {
                        skippedCount++;
                        continue;
                    }

                    string newPath;
                    try
                    {
                        newPath = loaderManager.ResolvePath(field.AssetLoader, o);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                        skippedCount++;
                        continue;
                    }

                    //check path
                    var message = CheckIfAvailable(newPath);
                    if (message != null)
                    {
                        skippedCount++;
                        continue;
                    }

                    valuesToAdd.Add(newPath);
                }

                if (valuesToAdd.Count > 0)
                {
                    var storable = (BGStorable<string>) delegateField;
                    // All accepted paths are added inside one Batch, whose OnBatchUpdate event
                    // triggers a Commit.
                    delegateField.Meta.Repo.Events.Batch(() =>
                    {
                        foreach (var path in valuesToAdd)
                        {
                            var newEntity = delegateField.Meta.NewEntity();
                            storable.SetStoredValue(newEntity.Index, path);
                        }
                    });
                }

                //show message if any ignored
                if (skippedCount > 0)
                    BGEditorUtility.ShowInfo(string.Format("{0} objects were skipped, cause they can not be loaded properly with following settings: ", skippedCount)
                                             + " loader=" + field.AssetLoader.Name + ", object type=" + GetObjectType(), true);
            });
        }

        private string GetObjectType()
        {
            return field.AssetType == null ? "UnityEngine.Object" : field.AssetType.FullName;
        }

        /// <summary>
        /// A null return means accepted, and a null AssetType accepts any object. Otherwise an
        /// exact type match passes, and a subclass passes only when AllowSubclasses is true.
        /// Example: with constraint Texture, a Texture2D passes only with that flag.
        /// </summary>
        internal string CanBeAssigned(Object o)
        {
            var constraint = field.AssetType;
            if (constraint == null) return null;

            if (constraint == o.GetType()) return null;

            var allowSubclasses = field.AllowSubclasses;

            return !allowSubclasses
                ? "Assets of type " + o.GetType().FullName + " can not be assigned to this field. This field accepts type " + constraint.FullName + " only"
                : !o.GetType().IsSubclassOf(constraint)
                    ? "Assets of type " + o.GetType().FullName + " can not be assigned to this field. This field accepts type " + constraint.FullName + " and all it's subclasses only"
                    : null;
        }

        /// <summary>
        /// Loads the resolved path back through the delegate manager using the field's loader. A
        /// null result yields the message, and the object is skipped. Delegate managers of any
        /// other type throw.
        /// </summary>
        private string CheckIfAvailable(string newPath)
        {
            Object chosen;
            switch (delegateManager)
            {
                case BGFieldManagerUnityObject unityObjectManager:
                    chosen = unityObjectManager.Load(loaderManager, field.AssetLoader, newPath);
                    break;
                case BGFieldManagerUnitySprite spriteManager:
                    chosen = spriteManager.Load(loaderManager, field.AssetLoader, newPath);
                    break;
                default:
                    throw new Exception("Unsupported type " + delegateManager.GetType().FullName);
            }

            return chosen == null
                ? "Value was set, however chosen asset can not be resolved with chosen field loader [" + field.AssetLoader.GetType().Name + "] "
                : null;
        }

        /// <summary>
        /// New and Delete change the private meta, and its added and deleted events commit the
        /// list.
        /// </summary>
        public BGEntity New()
        {
            return delegateField.Meta.NewEntity();
        }

        public void Delete(BGEntity val)
        {
            val.Delete();
        }
    }
}
