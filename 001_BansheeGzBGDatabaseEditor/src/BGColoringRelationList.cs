/*
 * Lists a meta's entities headed by a NoValue placeholder row. Each row is named through the
 * meta's configured name field when that is a string field of the meta, otherwise through its
 * default NameField.
 */
using System;
using System.Collections.Generic;
using BansheeGz.BGDatabase;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGColoringRelationList : BGListView<object>
    {
        /// <summary>
        /// Sentinel row meaning no related entity; it is matched by reference and shown as "[No
        /// value]".
        /// </summary>
        public static readonly object NoValue = new object();

        private readonly List<BGEntity> entities = new List<BGEntity>();
        private readonly List<object> list = new List<object>();


        public BGColoringRelationList(BGMetaEntity meta) : base("Entities")
        {
            Provider = () =>
            {
                // Rebuilt in reused buffers on each call, so NoValue sits at index 0 and the
                // entities follow in the order FindEntities returns them.
                meta.FindEntities(null, entities);
                list.Clear();
                list.Add(NoValue);
                list.AddRange(entities);
                return list;
            };

            BGField<string> nameField;
            BGId nameId = BGSettingsEditor.Model.GetNameFieldId(meta.Id);
            // Falls back to NameField when no name field is configured, the meta lacks it, or its
            // value type is not string, so the cast below cannot fail.
            if (nameId.IsEmpty == false && meta.HasField(nameId) && meta.GetField(nameId).ValueType == typeof(string))
            {
                nameField = (BGField<string>)meta.GetField(nameId);
            }
            else
            {
                nameField = meta.NameField;
            }
            customNameProvider = entity =>
            {
                BGEntity e = entity as BGEntity;
                return e != null ? nameField[e.Index] : "[No value]";
            };
        }
    }
}
