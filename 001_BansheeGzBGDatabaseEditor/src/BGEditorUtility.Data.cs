using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Helpers for database rows and assets: display names, generated names, button texts,
    /// change events, scanning assets.
    /// </summary>
    public static partial class BGEditorUtility
    {
        /// <summary>
        /// Maximum length of a button text built from a list.
        /// </summary>
        private const int MaxButtonTextLength = 100;

        /// <summary>
        /// True if the editor settings choose a name field for the table (a string field of it),
        /// to be shown instead of the row name.
        /// </summary>
        public static bool IsMetaHasCustomNameField(BGMetaEntity meta)
        {
            if (meta == null) return false;
            var fieldId = BGSettingsEditor.Model.GetNameFieldId(meta.Id);
            if (fieldId.IsEmpty) return false;
            return meta.GetField(fieldId, false) is BGField<string>;
        }

        /// <summary>
        /// The display name of a row: the value of the table's custom name field if one is set,
        /// otherwise the row name; "#index" if that is empty.
        /// </summary>
        public static string GetEntityName(BGEntity entity)
        {
            if (entity == null) return "null";
            string name;
            var meta = entity.Meta;
            if (IsMetaHasCustomNameField(meta))
                name = ((BGField<string>) meta.GetField(BGSettingsEditor.Model.GetNameFieldId(meta.Id), false))[entity.Index];
            else name = entity.Name;
            return string.IsNullOrEmpty(name) ? "#" + entity.Index : name;
        }

        /// <summary>
        /// A row name not used by any other row of the table: baseName (or the table name if it is
        /// empty) followed by "_" and the first free number; a baseName that already ends with
        /// "_number" counts on from that number.
        /// </summary>
        public static string GenerateEntityName(BGMetaEntity meta, string baseName = null)
        {
            var names = new HashSet<string>();
            meta.ForEachEntity(entity =>
            {
                if (entity.Name != null) names.Add(entity.Name);
            });

            string prefix;
            int number;
            if (string.IsNullOrEmpty(baseName))
            {
                prefix = meta.Name;
                number = Math.Max(1, meta.CountEntities);
            }
            else
            {
                // a name that ends with _number continues from that number: Item_3 -> Item_4
                prefix = baseName;
                number = 1;
                var separator = baseName.LastIndexOf('_');
                if (separator > 0 && separator < baseName.Length - 1 && int.TryParse(baseName.Substring(separator + 1), out var last) && last >= 0)
                {
                    prefix = baseName.Substring(0, separator);
                    number = last + 1;
                }
            }

            while (true)
            {
                var name = prefix + "_" + number;
                if (!names.Contains(name)) return name;
                number++;
            }
        }

        /// <summary>
        /// Button text for a list value: "[count] v1, v2, ..." cut at a maximum length; "[0]" for an
        /// empty or null list.
        /// </summary>
        public static string GetButtonText(IList list)
        {
            if (list == null || list.Count == 0) return "[0]";
            var builder = new StringBuilder();
            builder.Append('[').Append(list.Count).Append("] ");
            for (var i = 0; i < list.Count; i++)
            {
                if (i > 0) builder.Append(", ");
                builder.Append(list[i] == null ? "null" : list[i].ToString());
                if (builder.Length >= MaxButtonTextLength) break;
            }

            return Cut(builder);
        }

        /// <summary>
        /// Button text for rows: "[count] name1, name2, ..." with the names from the provider, cut
        /// at a maximum length; "[0]" for no rows.
        /// </summary>
        public static string GetButtonText(IEnumerable<BGEntity> entities, Func<BGEntity, string> nameProvider)
        {
            var list = entities == null ? new List<BGEntity>() : new List<BGEntity>(entities);
            if (list.Count == 0) return "[0]";
            var builder = new StringBuilder();
            builder.Append('[').Append(list.Count).Append("] ");
            for (var i = 0; i < list.Count; i++)
            {
                if (i > 0) builder.Append(", ");
                var entity = list[i];
                builder.Append(entity == null ? "null" : nameProvider(entity) ?? "");
                if (builder.Length >= MaxButtonTextLength) break;
            }

            return Cut(builder);
        }

        private static string Cut(StringBuilder builder)
        {
            return builder.Length <= MaxButtonTextLength ? builder.ToString() : builder.ToString(0, MaxButtonTextLength) + "...";
        }

        /// <summary>
        /// Fires the repo's "any change" event after a batch of changes made without events, and
        /// marks the keys and indexes of every table dirty, so they are rebuilt on next use.
        /// </summary>
        public static void FireAnyChangeAndMarkDirtyKeysAndIndexes(BGRepo repo)
        {
            if (repo == null) return;
            repo.ForEachMeta(meta =>
            {
                meta.ForEachKey(key => key.MarkDirty());
                meta.ForEachIndex(index => index.MarkDirty());
            });
            repo.Events.FireAnyChange();
        }

        /// <summary>
        /// Calls the action for every asset of the ScriptableObject type in the project; returns
        /// how many assets there were.
        /// </summary>
        public static int ForEachAssetOfType(Type type, Action<ScriptableObject> action)
        {
            var count = 0;
            foreach (var guid in AssetDatabase.FindAssets("t:" + type.Name))
            {
                var path = AssetDatabase.GUIDToAssetPath(guid);
                if (string.IsNullOrEmpty(path)) continue;
                foreach (var asset in AssetDatabase.LoadAllAssetsAtPath(path))
                {
                    // FindAssets matches by name only, so assets of another type with the same name
                    // and sub-assets of other types are skipped
                    if (!(asset is ScriptableObject scriptableObject) || !type.IsInstanceOfType(asset)) continue;
                    count++;
                    action(scriptableObject);
                }
            }

            return count;
        }
    }
}
