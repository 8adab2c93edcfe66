// Stands in for UnityEditor.SerializedObject and SerializedPropertyType: a view of an object's serialized fields (read and written through reflection).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    public enum SerializedPropertyType
    {
        Generic = -1,
        Integer = 0,
        Boolean = 1,
        Float = 2,
        String = 3,
        Color = 4,
        ObjectReference = 5,
        LayerMask = 6,
        Enum = 7,
        Vector2 = 8,
        Vector3 = 9,
        Vector4 = 10,
        Rect = 11,
        ArraySize = 12,
        Character = 13,
        AnimationCurve = 14,
        Bounds = 15,
        Gradient = 16,
        Quaternion = 17,
        ExposedReference = 18,
        FixedBufferSize = 19,
        Vector2Int = 20,
        Vector3Int = 21,
        RectInt = 22,
        BoundsInt = 23,
        ManagedReference = 24,
        Hash128 = 25
    }

    /// <summary>
    /// The serialized fields of one object (or several of the same type): public fields and non-public
    /// ones with [SerializeField], nested [Serializable] classes, arrays and lists. There is no copy:
    /// a property reads the live field and a write goes straight to it, so Update has nothing to
    /// fetch and ApplyModifiedProperties only reports whether something was written.
    /// </summary>
    public class SerializedObject : IDisposable
    {
        private readonly Object[] targets;
        internal readonly Dictionary<string, bool> Expanded = new Dictionary<string, bool>();
        private bool modified;

        public SerializedObject(Object obj) : this(new[] {obj})
        {
        }

        public SerializedObject(Object[] objs)
        {
            if (objs == null || objs.Length == 0 || objs.Any(o => ReferenceEquals(o, null)))
                throw new ArgumentException("Object at index 0 is null");
            targets = objs.ToArray();
        }

        public Object targetObject => targets[0];

        public Object[] targetObjects => targets.ToArray();

        public bool isEditingMultipleObjects => targets.Length > 1;

        public bool hasModifiedProperties => modified;

        internal void MarkModified() => modified = true;

        /// <summary>The property at a path ("field", "nested.field", "list.Array.data[2]", "list.Array.size"), or null if there is none.</summary>
        public SerializedProperty FindProperty(string propertyPath)
        {
            if (string.IsNullOrEmpty(propertyPath)) return null;
            var property = new SerializedProperty(this, propertyPath);
            return property.IsValid ? property : null;
        }

        /// <summary>A property before the first one; Next/NextVisible step through the fields.</summary>
        public SerializedProperty GetIterator() => new SerializedProperty(this, "");

        /// <summary>Fields are read live, so there is nothing to fetch.</summary>
        public void Update()
        {
        }

        /// <summary>Writes already went to the fields; returns whether any happened since the last call.</summary>
        public bool ApplyModifiedProperties()
        {
            var result = modified;
            modified = false;
            return result;
        }

        public void Dispose()
        {
        }
    }
}
