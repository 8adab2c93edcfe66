using System;
using UnityEngine;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Field binder: writes one cell's value (table, row and field chosen in the inspector) into a field or
    /// property of a component on the same game object. The target type chosen first filters the fields and targets offered.
    /// </summary>
    public class BGDataBinderFieldGo : BGDataBinderSingleGoA<BGDBField>
    {
        [SerializeField] private string targetTypeString;

        /// <summary>
        /// Full name of the target type
        /// </summary>
        public string TargetTypeString => targetTypeString;

        /// <summary>
        /// Type of the value to bind, chosen in the inspector (null if not set or not found)
        /// </summary>
        public Type TargetType
        {
            get => string.IsNullOrEmpty(targetTypeString) ? null : BGUtil.GetType(targetTypeString);
            set => targetTypeString = value?.FullName;
        }

        public BGMetaEntity Meta
        {
            get => Binder.Meta;
            set => Binder.Meta = value;
        }

        public BGId MetaId => Binder.MetaId;

        public BGEntity Entity
        {
            get => Binder.Entity;
            set => Binder.Entity = value;
        }

        public BGId EntityId => Binder.EntityId;

        public string EntityIdString
        {
            get => Binder.EntityIdString;
            set => Binder.EntityIdString = value;
        }

        public BGField Field
        {
            get => Binder.Field;
            set => Binder.Field = value;
        }

        /// <summary>
        /// The field path in stored form
        /// </summary>
        public string FieldIdString
        {
            get => Binder.FieldIdString;
            set => Binder.FieldIdString = value;
        }

        /// <summary>
        /// The field path (null if not set or not found)
        /// </summary>
        public BGDBField.FieldPath FieldPath => Binder.BindSourceProvider.FieldPath;

        public int FunctionCode
        {
            get => Binder.FunctionCode;
            set => Binder.FunctionCode = value;
        }

        public string FunctionClass
        {
            get => Binder.FunctionClass;
            set => Binder.FunctionClass = value;
        }

        public void AssignFunction(BGFBFuntion function) => Binder.AssignFunction(function);

        public bool IsUsingSpecialField => Binder.IsUsingSpecialField;

        public override string Error => string.IsNullOrEmpty(targetTypeString) ? "Target type is not set" : Binder.Error;

        public override bool SupportReverseBinding => true;

        public override void ReverseBind()
        {
            var error = Error;
            if (error != null) throw new BGException(error);
            Binder.ReverseBind();
        }
    }
}
