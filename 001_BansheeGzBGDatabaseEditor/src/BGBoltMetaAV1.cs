/*
 * Base for units generated for one meta. The constructor sets the class name from the meta name
 * plus a postfix and adds the meta property. When the subclass supplies a locator, it adds that
 * locator's input and GetIndex method. It then runs a custom processor registered for the meta's
 * runtime class. DefinitionMethodInternal declares the locator input with a type-based default and
 * hands over to that processor. Subclasses call base.DefinitionMethodInternal before adding their
 * own declarations.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public abstract class BGBoltMetaAV1 : BGBoltV1
    {
        public class BuildContext : BGBoltV1.BuildContext
        {
            public readonly BGMetaEntity Meta;
            public readonly Func<BGField, string> FieldNameProvider;
            public readonly Func<string, string> ClassNameProvider;
            /// <param name="fieldNameProvider">generates variable name for a BGField for a code</param>
            /// <param name="classNameProvider">generates class name for a meta name</param>
            public BuildContext(int version, BGMetaEntity meta, Func<BGField, string> fieldNameProvider, Func<string, string> classNameProvider, string category) : base(category)
            {
                Meta = meta;
                ClassNameProvider = classNameProvider;
                FieldNameProvider = fieldNameProvider;
            }
        }

        /// <summary>
        /// Maps a meta's full class name to a processor type; the static constructor fills it once
        /// for all instances.
        /// </summary>
        private static readonly Dictionary<string, Type> metaClass2Processor = new Dictionary<string, Type>();

        private BGBoltV1.CustomProcessorI customProcessor;
        protected BGBoltMetaAV1.BuildContext context;
        protected virtual BGBoltLocatorV1 Locator => null;
        public BuildContext Context => context;

        static BGBoltMetaAV1()
        {
            BGLocalizationEditorUglyHacks.BoltCustomProcessors(metaClass2Processor);
        }

        protected BGBoltMetaAV1(BGBoltMetaAV1.BuildContext context,string classNamePostfix = null) : base(context)
        {
            this.context = context;
            // The postfix is appended to the class name the provider gives for the meta name, e.g.
            // "GetById" or "FindByIndex" plus the index name.
            ClassName = context.ClassNameProvider(context.Meta.Name)+ classNamePostfix;
            Add(BGExtensionClassesMeta.GetMetaProperty(context.Meta));
            
            // Locator is virtual and is read here in the base constructor, so the subclass
            // override runs before the subclass constructor body. The overrides shown only create
            // a new locator and depend on no subclass state.
            var locator = Locator;
            if (locator!=null)
            {
                AddInput(locator.FieldName);
                locator.AddGetIndexMethod(this);    
            }

            CustomProcessorI instance = null;
            if (metaClass2Processor.TryGetValue(context.Meta.GetType().FullName, out var customProccessor))
            {
                // Activator.CreateInstance needs a public parameterless constructor, and the as
                // cast leaves null for a type that is not a CustomProcessorI.
                instance = Activator.CreateInstance(customProccessor)  as CustomProcessorI;
            }

            customProcessor = instance;
            customProcessor?.Build(this);
        }

        protected override void DefinitionMethodInternal(BGCodeGenBuilder.BuilderI b)
        {
            var locator = Locator;
            if (locator!=null)
            {
                string defaultValue = null;
                var fieldType = locator.FieldType;
                // Only "int" and "string" get defaults (-1 and an empty string literal); any other
                // type gets null.
                switch (fieldType)
                {
                    case "int": defaultValue = "-1";
                        break;
                    case "string": defaultValue = "\"\"";
                        break;
                }
                NewInput(b, locator.FieldName, fieldType, defaultValue );
            }
            customProcessor?.Definition(this,b);
            
        }
        /// <summary>
        /// forSet is passed through to the shared ForEachField together with the fields returned by
        /// FindFields(null, null).
        /// </summary>
        protected void ForEachField(Action<FieldProcessor> action, bool forSet = false)
        {
            ForEachField(context.Meta.FindFields(null, null), action, context.FieldNameProvider, forSet);
        }
    }
}
