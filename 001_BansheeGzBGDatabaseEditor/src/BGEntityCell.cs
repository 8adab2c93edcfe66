/*
 * Builds and serves a static map from column keys ("MetaName.fieldName", or a meta name plus a
 * system column id) to the renderer that draws that cell in the table editor. Init first creates,
 * by reflection, every renderer implementation that is not a colour renderer and registers it for
 * the keys its filter selects. When coloring is enabled, Init then adds colour renderers built
 * from per-field and per-entity settings. For each key the higher Priority wins. Colour renderers
 * that lose, or that are replaced, are chained as delegates. The context class carries the column,
 * field, entity and a default draw action to the chosen renderer, which can draw over the default
 * cell.
 */
using System;
using System.Collections.Generic;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public abstract class BGEntityCellRendererA : BGEntityCellRendererI
    {
        public abstract BGEntityCellRendererFilter Filter { get; }

        public abstract void RenderCell(BGEntityCellRendererContext context);

        public virtual void Reset()
        {
        }

        public virtual int Priority
        {
            get { return 0; }
        }
    }

    public class BGEntityCellRendererContext
    {
        internal Action DefaultRenderer;
        public readonly string ColumnName;
        public BGField Field;
        public BGEntity Entity;
        public BGFieldViewContext Context;

        /// <summary>
        /// Reads through the entity's index, so Field and Entity must both be set before use.
        /// </summary>
        public object Value => Field.GetValue(Entity.Index);

        public BGEntityCellRendererContext(string columnName)
        {
            ColumnName = columnName;
        }

        /// <summary>
        /// DefaultRenderer must have been assigned, or the call throws. The returned rect is
        /// right-aligned to the last layout rect, with the context's size. Example: last rect xMax
        /// 300, Context.Width 100 gives x 200, width 100.
        /// </summary>
        public Rect RenderDefault()
        {
            DefaultRenderer();
            var lastRect = GUILayoutUtility.GetLastRect();
            return new Rect(lastRect.xMax - Context.Width, lastRect.y, Context.Width, Context.Height);
        }
    }

    public class BGEntityCellRendererFilter
    {
        /// <summary>
        /// Each entry picks a meta by name. IncludeFields, when not null, is a whitelist and
        /// ExcludeFields is ignored. Otherwise every field and system column is taken except the
        /// names in ExcludeFields.
        /// </summary>
        public readonly MetaFilter[] MetaFilters;


        public BGEntityCellRendererFilter(params MetaFilter[] metaFilters)
        {
            MetaFilters = metaFilters;
        }

        public class MetaFilter
        {
            public readonly string MetaName;
            public string[] IncludeFields;
            public string[] ExcludeFields;

            public MetaFilter(string metaName)
            {
                MetaName = metaName;
            }
        }
    }

    public static class BGEntityCellRendererProvider
    {
        public const string SystemFieldId = "_id";
        public const string SystemFieldIsValid = "_isValid";
        public const string SystemFieldSelected = "_selected";
        public const string SystemFieldIndex = "_index";
        public const string SystemFieldPopupEditor = "_popupEditor";
        public const string SystemFieldDelete = "_deleteButton";

        /// <summary>
        /// Pseudo-columns that a whole-table renderer is also registered for, so the row's id,
        /// index, selection and button cells match its fields.
        /// </summary>
        private static readonly string[] SystemColumns = {
            SystemFieldId,
            SystemFieldIsValid,
            SystemFieldIndex,
            SystemFieldSelected,
            SystemFieldPopupEditor,
            SystemFieldDelete
        };

        private static readonly Dictionary<string, BGEntityCellRendererI> FieldName2Renderer =
            new Dictionary<string, BGEntityCellRendererI>();

        /// <summary>
        /// Runs once, on first use of the provider. Call Init again to rebuild the map.
        /// </summary>
        static BGEntityCellRendererProvider()
        {
            Init();
        }

        public static void Init()
        {
            // Cleared first, so if the repository is not ready the map stays empty and GetRenderer
            // returns null for every key.
            FieldName2Renderer.Clear();
            if (!BGRepo.Ok) return;

            // Colour renderers are left out of this discovery and are built from the coloring
            // settings further down.
            var list = BGUtil.GetAllImplementations(typeof(BGEntityCellRendererI), type =>
                !typeof(BGCellColorRenderer).IsAssignableFrom(type));

            if (list != null && list.Count > 0)
            {
                foreach (var type in list)
                {
                    BGEntityCellRendererI renderer;
                    try
                    {
                        // A type that cannot be created is logged and skipped, so one bad
                        // implementation does not stop the others from registering.
                        renderer = (BGEntityCellRendererI) Activator.CreateInstance(type);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                        continue;
                    }

                    var filter = renderer.Filter;

                    if (filter == null)
                    {
                        Debug.Log("No filter provided by renderer " + renderer.GetType().FullName +
                                  " . Skipping renderer..");
                        continue;
                    }

                    foreach (var metaFilter in filter.MetaFilters)
                    {
                        var meta = BGRepo.I.GetMeta(metaFilter.MetaName);
                        if (meta == null)
                        {
                            Debug.Log("Can not find a meta with name " + metaFilter.MetaName +
                                      ". Skipping meta..");
                            continue;
                        }

                        if (metaFilter.IncludeFields != null) //1) whitelist
                        {
                            // Keys are built from the listed names without checking them against
                            // the meta. The continue skips both the blacklist path and the system
                            // columns.
                            foreach (var fieldName in metaFilter.IncludeFields) AddRenderer(
                                metaFilter.MetaName + "." + fieldName, renderer);
                            continue;
                        }

                        //2) blacklist
                        var excludeFields = metaFilter.ExcludeFields;
                        meta.ForEachField(field =>
                        {
                            // Exclusions match the short field name, while the key uses the
                            // field's full name.
                            if (excludeFields != null &&
                                Array.Find(excludeFields, s => s == field.Name) != null) return;

                            AddRenderer(field.FullName, renderer);
                        });

                        //add system fields
                        foreach (var systemColumn in SystemColumns)
                            if (excludeFields == null ||
                                Array.Find(excludeFields, s => s == systemColumn) == null)
                                AddRenderer(meta.Name + "." + systemColumn, renderer);
                    }
                }
            }

            if (BGColoringSettings.Enabled)
            {
                // Per-field settings add one colour renderer for a single column. Settings whose
                // meta or field id no longer resolves are skipped.
                BGColoringSettings.Model.ForEachFieldsSetting(fields =>
                {
                    var meta = BGRepo.I.GetMeta(new BGId(fields.MetaId));
                    if (meta == null) return;

                    fields.ForEachFieldSetting(field =>
                    {
                        var metaField = meta.GetField(new BGId(field.FieldId), false);
                        if (metaField == null) return;

                        switch (field.Mode)
                        {
                            case BGColoringModelField.BGColoringModeEnum.SolidColor:
                                AddColorRenderer(metaField.FullName,
                                    new BGCellColorRendererSolidColor(field));
                                break;

                            case BGColoringModelField.BGColoringModeEnum.EnumValueBased:
                                AddColorRenderer(metaField.FullName,
                                    new BGCellColorRendererEnum(field, meta));
                                break;

                            case BGColoringModelField.BGColoringModeEnum.SingleRelationBased:
                                AddColorRenderer(metaField.FullName,
                                    new BGCellColorRendererRelation(field, meta));
                                break;

                            case BGColoringModelField.BGColoringModeEnum.Code:
                                AddColorRenderer(metaField.FullName,
                                    new BGCellColorRendererCode(field));
                                break;

                            case BGColoringModelField.BGColoringModeEnum.Graph:
                                AddColorRenderer(metaField.FullName,
                                    new BGCellColorRendererGraph(field));
                                break;
                        }
                    });
                });
                
                // Per-entity settings colour every column of the meta, system columns included.
                BGColoringSettings.Model.ForEachEntitySetting(entity =>
                {
                    var meta = BGRepo.I.GetMeta(new BGId(entity.MetaId));
                    if (meta == null) return;
                    
                    switch(entity.Mode)
                    {
                        case BGColoringModelEntity.BGColoringModeEnum.EnumValueBased:
                            AddEnumRenderers(entity, meta);
                            break;
                        
                        case BGColoringModelEntity.BGColoringModeEnum.SingleRelationBased:
                            AddRelationRenderers(entity, meta);
                            break;
                        
                        case BGColoringModelEntity.BGColoringModeEnum.Code:
                            AddCodeRenderers(entity, meta);
                            break;

                        case BGColoringModelEntity.BGColoringModeEnum.Graph:
                            AddGraphRenderers(entity, meta);
                            break;
                    }
                });
            }
        }

        private static void AddEnumRenderers(BGColoringModelEntity entity, BGMetaEntity meta)
        {
            AddCachedEntityRenderers(meta, new BGCellColorRendererEnum(entity, meta));
        }

        private static void AddRelationRenderers(BGColoringModelEntity entity, BGMetaEntity meta)
        {
            AddCachedEntityRenderers(meta, new BGCellColorRendererRelation(entity, meta));
        }

        private static void AddCodeRenderers(BGColoringModelEntity entity, BGMetaEntity meta)
        {
            var providerInstance = entity.ProviderInstance;
            // No renderer is added when the setting has no provider instance.
            if (providerInstance == null) return;

            AddCachedEntityRenderers(meta, new BGCellColorRendererCode(entity));
        }

        private static void AddGraphRenderers(BGColoringModelEntity entity, BGMetaEntity meta)
        {
            // Skipped when there is no graph model or its graph is empty.
            if (entity.GraphModel == null || string.IsNullOrEmpty(entity.GraphModel.Graph)) return;

            AddCachedEntityRenderers(meta, new BGCellColorRendererGraph(entity));
        }

        private static void AddCachedEntityRenderers(BGMetaEntity meta, BGCellColorRenderer delegateRenderer)
        {
            // One cache and one delegate are shared by every wrapper created for this meta, while
            // each column key gets its own wrapper instance.
            var cache = new BGCellColorRendererCachedWithDelegate.EntityTextureCache();
            meta.ForEachField(field =>
                AddColorRenderer(field.FullName,
                    new BGCellColorRendererCachedWithDelegate(delegateRenderer, cache)));

            foreach (var systemColumn in SystemColumns)
                AddColorRenderer(meta.Name + "." + systemColumn,
                    new BGCellColorRendererCachedWithDelegate(delegateRenderer, cache));
        }

        /// <summary>
        /// Builds a priority chain for the key. Example: existing priority 2 and new 1, so the
        /// existing renderer stays and the new one becomes its DelegateRenderer, replacing any
        /// delegate set before. With existing 1 and new 2, the new one is stored and takes the old
        /// one as its delegate. If the existing entry is not a colour renderer, it is either kept
        /// with nothing attached or replaced without chaining.
        /// </summary>
        private static void AddColorRenderer(string key, BGCellColorRenderer renderer)
        {
            if (FieldName2Renderer.TryGetValue(key, out var existingRenderer))
            {
                if (existingRenderer.Priority >= renderer.Priority)
                {
                    if (existingRenderer is BGCellColorRenderer colorRenderer)
                        colorRenderer.DelegateRenderer = renderer;
                }
                else
                {
                    FieldName2Renderer[key] = renderer;
                    if (existingRenderer is BGCellColorRenderer colorRenderer)
                        renderer.DelegateRenderer = colorRenderer;
                }
            }

            else FieldName2Renderer[key] = renderer;
        }

        private static void AddRenderer(string key, BGEntityCellRendererI renderer)
        {
            //if already registered and priority less or equals than filter's priority
            if (FieldName2Renderer.TryGetValue(key, out var existingRenderer) &&
                existingRenderer.Priority >= renderer.Priority)
                return;

            FieldName2Renderer[key] = renderer;
        }

        public static BGEntityCellRendererI GetRenderer(string key)
        {
            // Null means no renderer is registered for the key, and the caller keeps the default
            // cell drawing.
            return FieldName2Renderer.TryGetValue(key, out var entry) ? entry : null;
        }
    }
}
