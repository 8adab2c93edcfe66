/*
 * Edits a field that holds a list of Unity objects by reusing the single-object reference editor.
 * It supplies a button label with the list size and stored id, and a ping action that highlights
 * and selects the first object's game object.
 */
using System;
using System.Collections.Generic;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFieldManagerReferenceToUnityObjectList : BGFieldManagerReferenceA<List<BGWithId>>
    {
        public override void Edit(BGEntityViewContext context, BGField field, BGEntity entity, BGFieldViewContext fieldContext)
        {
            var f = (BGFieldReferenceToUnityObjectList) field;

            var storedValue = f.GetStoredValue(entity.Index);
            var value = f[entity.Index];

            BGFieldManagerReferenceToUnityObject.Edit(f, entity, fieldContext, storedValue, value,  GetButtonText(storedValue, value),
                () =>
                {
                    // Null or empty lists do nothing; only the first element is pinged and
                    // selected.
                    if(value==null || value.Count==0) return;
                    EditorGUIUtility.PingObject(value[0].gameObject);
                    Selection.activeGameObject = value[0].gameObject;
                    
                });
        }

        /// <summary>
        /// For example, a stored id with 3 resolved objects gives "[3] " followed by the id. A null
        /// list counts as 0, and an empty id gives an empty label.
        /// </summary>
        private string GetButtonText(BGId storedValue, List<BGWithId> value) => storedValue.IsEmpty ? "" : ("[" + (value?.Count ?? 0) + "] " + storedValue);
    }
}
