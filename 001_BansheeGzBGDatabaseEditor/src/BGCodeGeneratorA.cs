/*
 * Base for code generators. Generate refuses a null context, validates input, and then delegates
 * to GenerateInternal; batch mode is inferred from whether the context collects output paths.
 * Static helpers turn runtime Types into C# type names for generated code. Protected helpers
 * validate name prefixes and suffixes. An optional post-processor is located by type name on first
 * use and applied to generated classes through PostProcess.
 */
using System;
using System.Collections.Generic;
using BansheeGz.BGDatabase;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public abstract class BGCodeGeneratorA : BGCodeGeneratorI
    {

        /// <summary>
        /// Set on the first PostProcess call and never reset, so the type lookup runs at most once
        /// per generator instance, even when it found nothing.
        /// </summary>
        private bool postProcessorLoadTried;
        private CustomGeneratorPostProcess postProcessor;

        public abstract string Name { get; }
        public void Generate(BGCodeGeneratorIContext context)
        {
            if(context == null) throw new Exception("Can not generate: context is null");
            CheckInputErrors(context.paths != null, true);
            GenerateInternal(context);
        }


        public abstract string GetMetaClass(string metaName);
        public abstract string GetMetaClass(BGMetaEntity meta);
        public string GetMetaClassWithPackage(BGMetaEntity meta)
        {
            var package = GetPackage();
            // For package "Game" and meta class "Item" the result is "Game.Item". With a null or
            // empty package it is just "Item".
            return           (string.IsNullOrEmpty(package) ? "" : package+ ".") + GetMetaClass(meta);
        }

        public abstract string GetFieldName(BGField field);
        public abstract string GetPackage();
        public abstract void CheckInputErrors(bool batch, bool checkCrossErrors);
        
        protected abstract void GenerateInternal(BGCodeGeneratorIContext context);

        /// <summary>
        /// Builds C# syntax for generic types from reflection names. For List&lt;int&gt;, the
        /// definition's FullName is "System.Collections.Generic.List`1". The arity suffix is cut at
        /// the backtick, and the argument FullNames are appended, giving
        /// "System.Collections.Generic.List&lt;System.Int32&gt;". Arguments use FullName directly,
        /// not GetTypeName, so their '+' separators are kept.
        /// </summary>
        public static string GetValueType(Type valueType)
        {
            string type;
            if (valueType.IsGenericType)
            {

                type = valueType.GetGenericTypeDefinition().FullName;
                // The i > 0 guard leaves the name untouched when it has no backtick.
                int i = type.IndexOf('`');
                if (i > 0) type = type.Remove(i);
                type += "<";
                var genericArguments = valueType.GetGenericArguments();
                for (var i1 = 0; i1 < genericArguments.Length; i1++)
                {
                    var t = genericArguments[i1];
                    if (i1 != 0) type += ",";
                    type += t.FullName;
                }

                type += ">";
            }
            else
            {
                type = GetTypeName(valueType);
            }

            return type;
        }
        
        protected void CheckPrefix(string target, string prefix)
        {
            if (string.IsNullOrEmpty(prefix)) return;
            // A prefix may start only with a letter or an underscore and may contain no spaces.
            // Null or empty prefixes pass.
            BGEditorUtility.Throw(!char.IsLetter(prefix[0]) && prefix[0] != '_', target+" Prefix should start with a letter or underscore");
            BGEditorUtility.Throw(prefix.IndexOf(' ') != -1, target+" Prefix should not contain space");
        }
        
        protected void CheckSuffix(string target, string suffix)
        {
            if (string.IsNullOrEmpty(suffix)) return;
            BGEditorUtility.Throw(suffix.IndexOf(' ') != -1, target+" Suffix should not contain space");
        }


        public interface CustomGeneratorPostProcess
        {
            void PostExtensionClass(BGMetaEntity meta, BGCodeGenClass codeGenClass);
            void PostMonoClass(BGMetaEntity meta, BGCodeGenClass codeGenClass);
        }


        /// <summary>
        /// If the named type cannot be resolved, or its instance does not implement
        /// CustomGeneratorPostProcess, postProcessor stays null and every call returns without
        /// invoking the processor.
        /// </summary>
        protected void PostProcess(Action<CustomGeneratorPostProcess> processor)
        {
            if (!postProcessorLoadTried)
            {
                postProcessorLoadTried = true;
                var type = BGUtil.GetType(BGLocalizationEditorUglyHacks.PostProcessorClass);
                if (type != null) postProcessor = Activator.CreateInstance(type) as CustomGeneratorPostProcess;
            }
            if(postProcessor==null) return;
            processor(postProcessor);
        }
        
        public static string GetListClass(string typeName)
        {
            return "List<" + typeName + ">";
        }

        public static string GetTypeName(Type type)
        {
            // Nested types are reported with '+', which C# source does not accept, so
            // "Outer+Inner" becomes "Outer.Inner".
            return type.FullName.Replace('+','.');
        }

    }
}
