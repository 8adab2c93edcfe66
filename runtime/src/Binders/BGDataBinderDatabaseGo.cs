using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Database binder: finds the loaded MonoBehaviours whose class has a string field BGDatabaseEntityId holding a row id,
    /// and writes the row's values into their fields/properties of the same names and types (BGDBAutoMapRegistry).
    /// </summary>
    public class BGDataBinderDatabaseGo : BGDataBinderGoA
    {
        /// <summary>
        /// Classes of one kind of objects with the id field, and how to find their loaded objects
        /// </summary>
        public abstract class BinderConfigurationA
        {
            private List<KeyValuePair<FieldInfo, Type>> types;

            /// <summary>
            /// Base class of the objects
            /// </summary>
            protected abstract Type BaseType { get; }

            /// <summary>
            /// Runs the action for each class with the id field (the id FieldInfo, the class)
            /// </summary>
            public void ForEach(Action<FieldInfo, Type> action)
            {
                if (types == null)
                {
                    var list = new List<KeyValuePair<FieldInfo, Type>>();
                    foreach (var type in BGUtil.GetAllSubTypes(BaseType))
                    {
                        var idField = BGPrivate.GetField(type, BGDBAutoMapRegistry.EntityIdMember);
                        if (idField != null && idField.FieldType == typeof(string)) list.Add(new KeyValuePair<FieldInfo, Type>(idField, type));
                    }

                    types = list;
                }

                foreach (var pair in types) action(pair.Key, pair.Value);
            }

            /// <summary>
            /// The loaded objects of the class
            /// </summary>
            public abstract Object[] Find(Type type);
        }

        private class BinderConfigurationMonoBehaviour : BinderConfigurationA
        {
            protected override Type BaseType => typeof(MonoBehaviour);

            public override Object[] Find(Type type) => FindObjectsOfType(type);
        }

        /// <summary>
        /// The MonoBehaviour classes
        /// </summary>
        public static readonly BinderConfigurationA BinderConfigMB = new BinderConfigurationMonoBehaviour();

        [SerializeField] private bool debugMode;
        [SerializeField] private bool liveUpdate;

        private bool listening;

        /// <summary>
        /// Log every written value
        /// </summary>
        public bool DebugMode
        {
            get => debugMode;
            set => debugMode = value;
        }

        public bool LiveUpdate
        {
            get => liveUpdate;
            set => liveUpdate = value;
        }

        /// <summary>
        /// The row id held by the object's BGDatabaseEntityId field (empty if none or invalid); the FieldInfo is looked up once
        /// </summary>
        public static BGId GetId(Object obj, ref FieldInfo idFieldInfo)
        {
            if (obj == null) return BGId.Empty;
            if (idFieldInfo == null || !idFieldInfo.DeclaringType.IsInstanceOfType(obj)) idFieldInfo = BGPrivate.GetField(obj.GetType(), BGDBAutoMapRegistry.EntityIdMember);
            if (idFieldInfo == null) return BGId.Empty;
            return BGId.TryParse(idFieldInfo.GetValue(obj) as string, out var id) ? id : BGId.Empty;
        }

        /// <summary>the database is loaded first (BGRepo.I), as Bind loads it</summary>
        public override string Error => BGRepo.I != null && BGRepo.Ok ? null : "Database is not loaded: " + BGRepo.DefaultRepoErrorOnLoad;

        public override void Bind()
        {
            var repo = BGRepo.I;
            BinderConfigMB.ForEach((idField, type) =>
            {
                var fieldInfo = idField;
                foreach (var obj in BinderConfigMB.Find(type))
                {
                    var id = GetId(obj, ref fieldInfo);
                    var entity = id.IsEmpty ? null : repo.GetEntity(id);
                    if (entity == null)
                    {
                        if (debugMode) Debug.Log(BGUtil.Format("BGDataBinderDatabaseGo: object $ of type $ has no valid entity id [$]", obj.name, type.FullName, id));
                        continue;
                    }

                    BGDBAutoMapRegistry.Instance.GetAutoMappedConfig(entity.Meta, type, true).Bind(entity, obj, debugMode, s => Debug.Log(s));
                }
            });

            if (!liveUpdate || !Application.isPlaying || listening) return;
            listening = true;
            repo.Events.OnAnyChange += OnAnyChange;
        }

        private void OnAnyChange(object sender, BGEventArgsAnyChange e) => BindChecked();

        private void OnDestroy()
        {
            if (!listening) return;
            listening = false;
            BGRepo.I.Events.OnAnyChange -= OnAnyChange;
        }
    }
}
