/*
 * Base for every node generated for one meta. It fixes the class name, adds the meta property,
 * lets the subclass's locator add its GetIndex method, and lets an optional custom processor
 * extend both construction and definition. The definition emits the locator's key input first.
 * ForEachField wraps each meta field in a processor object used to emit per-field members.
 */
using System;
using System.Collections.Generic;
using BansheeGz.BGDatabase.Editor;

namespace BansheeGz.BGDatabase.Editor
{
    public abstract class BGFlowCanvasMetaAV1 : BGFlowCanvasV1
    {
        /// <summary>
        /// Maps a meta's runtime type full name to a processor type; the static constructor fills
        /// it once.
        /// </summary>
        private static readonly Dictionary<string, Type> metaClass2Processor = new Dictionary<string, Type>();

        static BGFlowCanvasMetaAV1()
        {
            BGLocalizationEditorUglyHacks.FlowCanvasCustomProcessors(metaClass2Processor);
        }
    

        private readonly BuildContext context;
        /// <summary>
        /// Overridden by lookup-based nodes, each access returning a new locator. Null means the
        /// node has no key input and no GetIndex method.
        /// </summary>
        public virtual BGFlowCanvasLocatorV1 Locator => null;
        public BuildContext Context => context;
        private readonly FlowCanvasCustomMetaProcessorI customProcessor;

        protected BGFlowCanvasMetaAV1(BuildContext context, string classNamePostfix) : base(context)
        {
            this.context = context;

            if (metaClass2Processor.TryGetValue(context.Meta.GetType().FullName, out var customType))
            {

                    // The as cast leaves customProcessor null when the registered type does not
                    // implement the interface, which disables custom processing.
                    customProcessor = Activator.CreateInstance(customType) as FlowCanvasCustomMetaProcessorI;

            }

            // For a meta named Hero and the postfix "GetById", the class name is whatever the
            // provider returns for "Hero", followed by "GetById".
            ClassName = context.ClassNameProvider.Invoke(context.Meta.Name) + classNamePostfix;

            Add(BGExtensionClassesMeta.GetMetaProperty(context.Meta));

            // Locator is virtual and read from the base constructor, before subclass constructors
            // run, so overrides must not depend on fields those constructors set.
            Locator?.AddGetIndexMethod(this);

            customProcessor?.Build(this);

        }

        protected override void DefinitionMethodInternal(BGCodeGenBuilder.BuilderI b)
        {
            var locator = Locator;

            if (locator != null)
            {
                var key = locator.FieldName;
                var type = locator.FieldType;
                NewInput(b, key, type);
            }


            customProcessor?.Definition(this, b);

        }

        public void ForEachField(Action<FieldProcessor> action, bool forSet = false)
        {
            context.Meta.ForEachField(field =>
            {
                // With forSet, three kinds of field are skipped: read-only final fields, fields
                // whose processor rejects setters, and fields without a processor whose stored
                // value differs from their value type.
                if (forSet && field.ReadonlyFinal) return;

                FieldProcessor processor;
                if (fieldType2Processor.TryGetValue(field.GetType(), out var type))
                {
                    processor = Activator.CreateInstance(type) as FieldProcessor;
                    if (forSet && processor.DoNoSupportSetter) return;
                }
                else
                {
                    if (forSet && !field.StoredValueIsTheSameAsValueType) return;

                    processor = new FieldProcessor();
                }

                processor.FlowCanvas = this;
                processor.Field = field;
                processor.FieldName = context.FieldNameProvider.Invoke(field);

                action.Invoke(processor);

            });
        }

        public interface FlowCanvasCustomMetaProcessorI
        {
            void Definition(BGFlowCanvasMetaAV1 flowCanvas, BGCodeGenBuilder.BuilderI builderI);
            void Build(BGFlowCanvasMetaAV1 flowCanvas);
        }

        public class BuildContext : BGFlowCanvasV1.BuildContext
        {
            public readonly BGMetaEntity Meta;
            public readonly Func<BGField, string> FieldNameProvider;
            public readonly Func<string, string> ClassNameProvider;

            public BuildContext(int version, BGMetaEntity meta, Func<BGField, string> fieldNameProvider, Func<string, string> classNameProvider, string category) : base(category)
            {
                Meta = meta;
                FieldNameProvider = fieldNameProvider;
                ClassNameProvider = classNameProvider;
            }
        }
    }
}
