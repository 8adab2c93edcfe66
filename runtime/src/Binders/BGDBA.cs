using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Binder model: one target (a component's field or property, possibly reached through a path of members)
    /// and the value to write into it. Single binder components hold one; the batch binder holds lists of them.
    /// </summary>
    [Serializable]
    public abstract class BGDBA
    {
        [SerializeField] private GameObject targetGameObject;
        [SerializeField] private Component targetComponent;
        [SerializeField] private string targetFieldName;
        [SerializeField] private bool isTargetProperty;
        [SerializeField] private List<BGDataBinderGoA.PathItem> path = new List<BGDataBinderGoA.PathItem>();
        [SerializeField] private bool includePrivate;
        [SerializeField] private bool liveUpdate;

        private Action liveUpdateListener;

        /// <summary>
        /// The game object holding the target component
        /// </summary>
        public GameObject TargetGameObject
        {
            get => targetGameObject;
            set => targetGameObject = value;
        }

        public Component TargetComponent
        {
            get => targetComponent;
            set => targetComponent = value;
        }

        /// <summary>
        /// Name of the target field or property (the last member of the path)
        /// </summary>
        public string TargetFieldName
        {
            get => targetFieldName;
            set => targetFieldName = value;
        }

        public bool IsTargetProperty
        {
            get => isTargetProperty;
            set => isTargetProperty = value;
        }

        /// <summary>
        /// Members between the component and the target member (e.g. material for SpriteRenderer.material.color)
        /// </summary>
        public List<BGDataBinderGoA.PathItem> Path
        {
            get => path ?? (path = new List<BGDataBinderGoA.PathItem>());
            set => path = value ?? new List<BGDataBinderGoA.PathItem>();
        }

        /// <summary>
        /// May the target be a non-public field/property?
        /// </summary>
        public bool IncludePrivate
        {
            get => includePrivate;
            set => includePrivate = value;
        }

        /// <summary>
        /// Bind again when the source values change (at runtime)
        /// </summary>
        public bool LiveUpdate
        {
            get => liveUpdate;
            set => liveUpdate = value;
        }

        /// <summary>
        /// The target FieldInfo/PropertyInfo (null if not set or not found)
        /// </summary>
        public MemberInfo TargetAsMember =>
            targetComponent == null ? null : BGDataBinderGoA.FindMember(targetComponent.GetType(), path, targetFieldName, isTargetProperty, includePrivate);

        /// <summary>
        /// Type of the target member (null if not found)
        /// </summary>
        protected Type TargetMemberType => BGDataBinderGoA.MemberType(TargetAsMember);

        /// <summary>
        /// Display form of the target: Component.path.member (null if not set)
        /// </summary>
        public string TargetAsString => BGDataBinderGoA.TargetToString(targetComponent, path, targetFieldName);

        /// <summary>
        /// The value the binder writes to the target
        /// </summary>
        public abstract object ValueToBind { get; }

        /// <summary>
        /// Type of the value the binder writes (null if unknown)
        /// </summary>
        protected abstract Type ValueType { get; }

        /// <summary>
        /// Why the binder can not bind (null if it can): the target part; subclasses add the source part
        /// </summary>
        public virtual string Error
        {
            get
            {
                if (targetComponent == null) return "Target component is not set";
                if (string.IsNullOrEmpty(targetFieldName)) return "Target field/property is not set";
                var member = TargetAsMember;
                if (member == null) return BGUtil.Format("Target field/property $ is not found", TargetAsString);
                var valueType = ValueType;
                var memberType = BGDataBinderGoA.MemberType(member);
                if (valueType != null && !memberType.IsAssignableFrom(valueType))
                    return BGUtil.Format("Value of type $ can not be assigned to $ of type $", valueType.Name, TargetAsString, memberType.Name);
                return null;
            }
        }

        /// <summary>
        /// Writes ValueToBind to the target
        /// </summary>
        public virtual void Bind() => BGDataBinderGoA.SetValue(targetComponent, path, targetFieldName, isTargetProperty, includePrivate, ValueToBind);

        /// <summary>
        /// Current value of the target
        /// </summary>
        public object TargetValue => BGDataBinderGoA.GetValue(targetComponent, path, targetFieldName, isTargetProperty, includePrivate);

        //================================================================================================
        //                                              Live update
        //================================================================================================
        /// <summary>
        /// Runs the action whenever a value the binder reads changes (replaces a listener added before)
        /// </summary>
        public void AddFieldsListeners(Action action)
        {
            RemoveFieldsListeners();
            liveUpdateListener = action;
            ForEachSourceField(field => field.ValueChanged += OnSourceChanged);
        }

        /// <summary>
        /// Stops the live update
        /// </summary>
        public void RemoveFieldsListeners()
        {
            if (liveUpdateListener == null) return;
            ForEachSourceField(field => field.ValueChanged -= OnSourceChanged);
            liveUpdateListener = null;
        }

        private void OnSourceChanged(object sender, BGEventArgsField e) => liveUpdateListener?.Invoke();

        /// <summary>
        /// The fields whose values the binder reads
        /// </summary>
        protected abstract void ForEachSourceField(Action<BGField> action);
    }
}
