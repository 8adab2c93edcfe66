/*
 * Shared base for localization meta managers. It caches the locale field types, found as
 * BGFieldLocaleI implementations carrying BGLocaleFieldAttribute. It creates one add handler
 * lazily and keeps it, and that handler draws the field-type popup whose index subclasses use when
 * building the meta.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor {
    public abstract class BGMetaManagerLocalizationA : BGMetaManagerA
    {
        private static readonly List<Type> AllLocaleFields = new List<Type>();

        protected static List<Type> Fields
        {
            get
            {
                // The list is filled on first access and reused afterwards. If the search finds no
                // types, it is repeated on every access.
                if (AllLocaleFields.Count > 0) return AllLocaleFields;

                BGEditorUtility.ForEachWithAttribute<BGLocaleFieldAttribute>(BGUtil.GetAllImplementations(typeof(BGFieldLocaleI)),
                    (type, attr) => { AllLocaleFields.Add(type); });
                return AllLocaleFields;
            }
        }

        private AddHandler addHandler;
        
        
        /// <summary>
        /// One handler per manager instance keeps the popup selection between GUI passes.
        /// </summary>
        public override BGMetaManagerA.AddHandler GetAddHandler() => addHandler ?? (addHandler = NewAddHandler());


        protected abstract AddHandler NewAddHandler();

        protected abstract class LocalizationAddHandlerA : AddHandler
        {
            /// <summary>
            /// Index into Fields, set by the popup in OnGui and read by subclasses in AddMeta.
            /// </summary>
            protected int fieldTypeIndex;

            public override void OnGui()
            {
                fieldTypeIndex = EditorGUILayout.Popup("Field Type", fieldTypeIndex, Fields
                    .ConvertAll(type => BGLocaleFieldAttribute.Get(type).Name).ToArray(), BGStyle.Editor_MiniPopup);
            }


        }
    }
}
