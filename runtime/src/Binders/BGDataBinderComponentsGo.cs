/*
 * Writes one value into a named field or property of every component of a chosen class returned by
 * FindObjectsOfType, filtered by include and exclude tags. The value comes from one of three
 * sub-binders selected by sourceType: a cell binder, a template or a graph. The Meta, Entity and
 * field properties always configure the cell binder, whatever the selection. Error validates the
 * class, the member, its setter and the source, then checks that the source's value type fits the
 * member, and Bind refuses to run while Error is non-null. With live update in play mode, Bind
 * subscribes BindChecked once to the active source's change listeners, and OnDestroy unsubscribes
 * it.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Components binder: writes one value (a cell, a template text or a graph result) into a field or property of
    /// every loaded component of a class (optionally only on objects with / without a tag).
    /// </summary>
    public class BGDataBinderComponentsGo : BGDataBinderGoA
    {
        /// <summary>
        /// Where the value comes from (the order of the inspector's buttons)
        /// </summary>
        public enum DataBinderComponentsSourceType
        {
            Field,
            Template,
            Graph
        }

        /// <summary>
        /// Resolved by full name through BGUtil.GetType each time TargetComponentType is read;
        /// nothing is cached.
        /// </summary>
        [SerializeField] private string targetComponentClassName;
        [SerializeField] private string targetFieldName;
        [SerializeField] private string includeTag;
        [SerializeField] private string excludeTag;
        /// <summary>
        /// Stored as its enum value, so reordering the members of DataBinderComponentsSourceType
        /// changes what saved components use.
        /// </summary>
        [SerializeField] private DataBinderComponentsSourceType sourceType;
        [SerializeField] private bool liveUpdate;
        [SerializeField] private BGDBField fieldSource = new BGDBField();
        [SerializeField] private BGDBTemplate templateSource = new BGDBTemplate();
        [SerializeField] private BGDBGraph graphSource = new BGDBGraph();

        /// <summary>
        /// The sub-binder that received BindChecked as a listener, or null. It is set on the first
        /// live Bind and not moved if sourceType changes later.
        /// </summary>
        private BGDBA listeningSource;

        /// <summary>
        /// Serialized sub-binders can come back null, so these accessors recreate them on demand.
        /// </summary>
        private BGDBField FieldSource => fieldSource ?? (fieldSource = new BGDBField());
        private BGDBTemplate TemplateSource => templateSource ?? (templateSource = new BGDBTemplate());

        private BGDBGraph GraphSource
        {
            get
            {
                if (graphSource == null) graphSource = new BGDBGraph();
                // Graph type and context are reapplied on every read, so the graph always
                // evaluates as a meta-field graph on this game object.
                graphSource.GraphType = BGCalcGraphTypeEnum.MetaField;
                graphSource.SetContext(gameObject, false);
                return graphSource;
            }
        }

        //================================================================================================
        //                                              Target
        //================================================================================================
        /// <summary>
        /// Full name of the target component class
        /// </summary>
        public string TargetComponentClassName
        {
            get => targetComponentClassName;
            set => targetComponentClassName = value;
        }

        /// <summary>
        /// The target component class (null if not set, not found or not a component)
        /// </summary>
        public Type TargetComponentType
        {
            get
            {
                if (string.IsNullOrEmpty(targetComponentClassName)) return null;
                var type = BGUtil.GetType(targetComponentClassName);
                // A type that exists but is not a Component yields null, which Error reports as
                // not found.
                return type != null && typeof(Component).IsAssignableFrom(type) ? type : null;
            }
        }

        /// <summary>
        /// Name of the target field or property
        /// </summary>
        public string TargetFieldName
        {
            get => targetFieldName;
            set => targetFieldName = value;
        }

        /// <summary>
        /// The target field (FieldInfo) or property (PropertyInfo) (null if not found)
        /// </summary>
        public MemberInfo TargetField
        {
            get
            {
                var type = TargetComponentType;
                if (type == null || string.IsNullOrEmpty(targetFieldName)) return null;
                var flags = Flags(true);
                // Includes non-public instance members, and a field wins over a property of the
                // same name.
                return (MemberInfo) type.GetField(targetFieldName, flags) ?? type.GetProperty(targetFieldName, flags);
            }
        }

        /// <summary>
        /// Only objects with this tag (empty: any)
        /// </summary>
        public string IncludeTag
        {
            get => includeTag;
            set => includeTag = value;
        }

        /// <summary>
        /// Not objects with this tag (empty: none excluded)
        /// </summary>
        public string ExcludeTag
        {
            get => excludeTag;
            set => excludeTag = value;
        }

        //================================================================================================
        //                                              Source
        //================================================================================================
        public DataBinderComponentsSourceType SourceType
        {
            get => sourceType;
            set => sourceType = value;
        }

        public bool LiveUpdate
        {
            get => liveUpdate;
            set => liveUpdate = value;
        }

        public BGMetaEntity Meta
        {
            get => FieldSource.Meta;
            set => FieldSource.Meta = value;
        }

        public BGEntity Entity
        {
            get => FieldSource.Entity;
            set => FieldSource.Entity = value;
        }

        public string EntityIdString
        {
            get => FieldSource.EntityIdString;
            set => FieldSource.EntityIdString = value;
        }

        public BGField Field
        {
            get => FieldSource.Field;
            set => FieldSource.Field = value;
        }

        public string FieldIdString
        {
            get => FieldSource.FieldIdString;
            set => FieldSource.FieldIdString = value;
        }

        public BGDBField.FieldPath FieldPath => FieldSource.BindSourceProvider.FieldPath;

        public string Template
        {
            get => TemplateSource.Template;
            set => TemplateSource.Template = value;
        }

        public int GraphTypeCode
        {
            get => GraphSource.TypeCode;
            set => GraphSource.TypeCode = value;
        }

        /// <summary>
        /// The graph (created with its start unit if there is none)
        /// </summary>
        public BGCalcGraph Graph => GraphSource.EnsureGraph();

        public byte[] GraphContent
        {
            get => GraphSource.GraphContent;
            set => GraphSource.GraphContent = value;
        }

        private BGDBA Source
        {
            get
            {
                switch (sourceType)
                {
                    case DataBinderComponentsSourceType.Field: return FieldSource;
                    case DataBinderComponentsSourceType.Template: return TemplateSource;
                    case DataBinderComponentsSourceType.Graph: return GraphSource;
                    // An out-of-range stored value throws here, and the same happens in Error.
                    default: throw new ArgumentOutOfRangeException(nameof(sourceType));
                }
            }
        }

        /// <summary>
        /// The value written to the components
        /// </summary>
        public object ValueToBind => Source.ValueToBind;

        //================================================================================================
        //                                              Binding
        //================================================================================================
        public override string Error
        {
            get
            {
                if (string.IsNullOrEmpty(targetComponentClassName)) return "Component class is not set";
                if (TargetComponentType == null) return BGUtil.Format("Component class $ is not found", targetComponentClassName);
                if (string.IsNullOrEmpty(targetFieldName)) return "Target field/property is not set";
                var member = TargetField;
                if (member == null) return BGUtil.Format("Field/property $ is not found in $", targetFieldName, targetComponentClassName);
                // A property with only a getter is rejected, but a private setter is accepted
                // because GetSetMethod(true) includes non-public ones.
                if (member is PropertyInfo property && property.GetSetMethod(true) == null) return BGUtil.Format("Property $ has no setter", targetFieldName);

                string error;
                Type valueType;
                switch (sourceType)
                {
                    case DataBinderComponentsSourceType.Field:
                        error = FieldSource.SourceError;
                        valueType = error == null ? FieldSource.FieldType : null;
                        break;
                    case DataBinderComponentsSourceType.Template:
                        error = null;
                        // Fill reports errors through the callback; the null-coalescing keeps only
                        // the first one.
                        BGDBTemplate.Fill(Template, e => error = error ?? e);
                        // Template output is always text, so the member must accept a string.
                        valueType = typeof(string);
                        break;
                    case DataBinderComponentsSourceType.Graph:
                        error = null;
                        // A graph typed as object leaves valueType null, which skips the
                        // assignability check below.
                        valueType = GraphSource.TargetType == typeof(object) ? null : GraphSource.TargetType;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(sourceType));
                }

                if (error != null) return error;
                var memberType = MemberType(member);
                // For example, a string template bound to an int member fails here with "Value of
                // type String can not be assigned to ... of type Int32". An int cell bound to an
                // object member passes, since object accepts any type.
                if (valueType != null && !memberType.IsAssignableFrom(valueType))
                    return BGUtil.Format("Value of type $ can not be assigned to $ of type $", valueType.Name, targetFieldName, memberType.Name);
                return null;
            }
        }

        /// <summary>
        /// Writes the value into every matching loaded component
        /// </summary>
        public override void Bind()
        {
            // The member is read before validation but only used after it; Error is evaluated a
            // second time to build the exception message.
            var member = TargetField;
            if (Error != null) throw new BGException(Error);
            // The value is computed once, and the same object is written to every matching
            // component.
            var value = ValueToBind;
            // The cast to Component holds because Error rejects classes that are not Component
            // subclasses.
            foreach (var found in FindObjectsOfType(TargetComponentType))
            {
                var component = (Component) found;
                // The include filter runs before the exclude filter; if both name the same tag,
                // every component is skipped.
                if (!string.IsNullOrEmpty(includeTag) && !component.CompareTag(includeTag)) continue;
                if (!string.IsNullOrEmpty(excludeTag) && component.CompareTag(excludeTag)) continue;
                if (member is FieldInfo field) field.SetValue(component, value);
                else ((PropertyInfo) member).SetValue(component, value, null);
            }

            // Only the first live Bind in play mode subscribes; later calls, including those made
            // by the listener itself, return here.
            if (!liveUpdate || !Application.isPlaying || listeningSource != null) return;
            listeningSource = Source;
            // The listener is BindChecked, so a change that leaves the binder invalid logs or
            // ignores the error instead of throwing.
            listeningSource.AddFieldsListeners(BindChecked);
        }

        private void OnDestroy()
        {
            listeningSource?.RemoveFieldsListeners();
            listeningSource = null;
        }
    }
}
