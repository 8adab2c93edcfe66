/*
 * Generates Addressables helper methods for generated entity classes and view interfaces. A field
 * qualifies when it uses the Addressables asset loader. Each field storing a single string gets a
 * Load<Field>Async method and a Get<Field>AddressablesAddress method, and each field storing a
 * list of strings gets a list-loading method. Two static flags, set once by resolving types by
 * name, pick the variant. Without the code-gen helper type, the load body is written out inline
 * and list fields only log a warning; with it, each load method is one expression that calls the
 * helper. LoadAsyncMethodInfo derives the name, return type and callback argument, which the class
 * methods and the interface signatures share.
 */
using System;
using System.Collections.Generic;
using BansheeGz.BGDatabase;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public static class BGExtensionClassesAddressables
    {
        /// <summary>
        /// True when the monitor type resolves; the inline load body then reports each loaded asset
        /// to it. Like the flag below, it is evaluated once, when the class is initialised.
        /// </summary>
        private static bool AddressablesUnloadingSupported = BGUtil.GetType("BansheeGz.BGDatabase.BGAddressablesMonitor") != null;
        /// <summary>
        /// Chooses between the inline-body branch and the helper-delegating branch of the class
        /// AddTo.
        /// </summary>
        private static bool CodeGenUtilsFound = BGUtil.GetType("BansheeGz.BGDatabase.BGAddressablesCodeGenUtils") != null;

        /// <summary>
        /// indexName is the row-index expression that is pasted into generated code, and idName is
        /// passed only to the monitor call. For each single field, the load method is added before
        /// the address method.
        /// </summary>
        public static void AddTo(BGCodeGenClass codeGenClass, BGMetaEntity meta, Func<BGField, string> fieldNameProvider, string indexName, string idName)
        {
            // Fallback branch: single fields get full inline bodies, and list fields get no method
            // at all, only a console warning.
            if (!CodeGenUtilsFound)
            {
                ForEachAddressablesSingleField(meta, field =>
                {
                    codeGenClass.Add(GetOldAddressablesLoadMethod(field, fieldNameProvider, indexName, idName));
                    codeGenClass.Add(GetGetAddressMethod(field, fieldNameProvider, indexName));
                });
                ForEachAddressablesMultiField(meta, field =>
                {
                    Debug.Log("BGDatabase: WARNING can not generate LoadAsync method for " + field.FullName + " field. Upgrade Addressables plugin to version >=1.4");
                });
                // Returning here keeps the helper-based branch from adding a second Load method
                // with the same name.
                return;
            }

            ForEachAddressablesSingleField(meta, field =>
            {
                //Load<FieldName>Async method
                var info = new LoadAsyncMethodInfo(field, fieldNameProvider);
                // For a non-array field named Icon, this emits the expression body
                // "BGAddressablesCodeGenUtils.LoadAsync(_Icon, <indexName>, completedCallback);".
                // Array value types call LoadAllAsync instead.
                var loadMethod = new BGCodeGenClass.Method(info.name, info.returnType,
                    b => b.AppendLine("BGAddressablesCodeGenUtils.$($, $, completedCallback);", info.delegateMethodName, info.metaFieldName, indexName), info.callbackMethodArg)
                {
                    UseExpressionBody = true
                };
                codeGenClass.Add(loadMethod);

                //Get<FieldName>AddressablesAddress method
                codeGenClass.Add(GetGetAddressMethod(field, fieldNameProvider, indexName));
            });

            ForEachAddressablesMultiField(meta, field =>
            {
                // The cast requires every list field that passes the multi-field filter to be a
                // BGFieldUnityObjectList; any other type throws InvalidCastException here.
                var fieldCast = (BGFieldUnityObjectList) field;
                var fieldName = fieldNameProvider(field);
                var metaFieldName = BGExtensionClassesFieldMeta.GetFieldPropertyName(fieldName);
                // If no asset type is set, elements are typed as UnityEngine.Object.
                var arrayElementType =  fieldCast.AssetType != null ? BGCodeGeneratorA.GetValueType(fieldCast.AssetType) : "UnityEngine.Object";
                // The handle is nullable so that the generated method can return null. The
                // callback argument below takes a List of the same element type.
                var returnType =  "UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationHandle<IList<" + arrayElementType + ">>?";
                var loadMethod = new BGCodeGenClass.Method("Load" + fieldName + "Async", returnType,
                    b => b.AppendLine("BGAddressablesCodeGenUtils.LoadListAsync($, $, completedCallback);", metaFieldName, indexName),
                        new BGCodeGenClass.MethodArg("completedCallback", BGCodeGenClass.GenericAction(BGCodeGenClass.Generic("List", arrayElementType))))
                {UseExpressionBody = true};
                codeGenClass.Add(loadMethod);
            });
        }

        /// <summary>
        /// Interface counterpart for views. It emits signatures only, taken from the view's
        /// delegate meta, and covers single fields only. It does not depend on the helper flag, and
        /// LoadAsyncMethodInfo keeps its load signature identical to the class method's.
        /// </summary>
        public static void AddTo(BGCodeGenInterface codeGenClass, BGMetaView view, Func<BGField, string> fieldNameProvider, string indexName, string idName)
        {
            ForEachAddressablesSingleField(view.DelegateMeta, field =>
            {
                var fieldName = fieldNameProvider(field);
                codeGenClass.Add(new BGCodeGenInterface.Method("Get" + fieldName + "AddressablesAddress", "string"));
                var info = new LoadAsyncMethodInfo(field, fieldNameProvider);
                codeGenClass.Add(new BGCodeGenInterface.Method(info.name, info.returnType, info.callbackMethodArg));
            });
        }

        /// <summary>
        /// Emits an expression body such as "_Icon.GetAddressablesAddress(&lt;indexName&gt;);",
        /// which returns the stored address string.
        /// </summary>
        private static BGCodeGenClass.Method GetGetAddressMethod(BGField field, Func<BGField, string> fieldNameProvider, string indexName)
        {
            var fieldName = fieldNameProvider(field);
            var metaFieldName = BGExtensionClassesFieldMeta.GetFieldPropertyName(fieldName);
            var getMethod = new BGCodeGenClass.Method("Get" + fieldName + "AddressablesAddress", "string", b => b.AppendLine("$.GetAddressablesAddress($);", metaFieldName, indexName))
            {UseExpressionBody = true};
            return getMethod;
        }

        /// <summary>
        /// Builds the inline load method used when the helper type is missing. The return type is
        /// AsyncOperationHandle&lt;T&gt;?, where T is the field's asset type if set and otherwise
        /// its value type. For array value types it is AsyncOperationHandle&lt;IList&lt;E&gt;&gt;?
        /// with E as the element type.
        /// </summary>
        private static BGCodeGenClass.Method GetOldAddressablesLoadMethod(BGField field, Func<BGField, string> fieldNameProvider, string indexName, string idName)
        {
            var fieldName = fieldNameProvider(field);
            var metaFieldName = BGExtensionClassesFieldMeta.GetFieldPropertyName(fieldName);
            string returnType;
            var typeIsArray = field.ValueType.IsArray;
            var arrayElementType = typeIsArray ? BGCodeGeneratorA.GetValueType(field.ValueType.GetElementType()) : null;
            string valueType;
            // Both branches build the return type the same way; only valueType differs.
            if (field is BGFieldUnityObject f && f.AssetType != null)
            {
                valueType = BGCodeGeneratorA.GetValueType(f.AssetType);
                returnType = "UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationHandle" +
                             (typeIsArray ? "<IList<" + arrayElementType + ">>" : "<" + valueType + ">") + "?";
            }
            else
            {
                valueType = BGCodeGeneratorA.GetValueType(field.ValueType);;
                returnType = "UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationHandle" +
                             (typeIsArray ? "<IList<" + arrayElementType + ">>" : "<" + valueType + ">") + "?";
            }


            var loadMethod = new BGCodeGenClass.Method("Load" + fieldName + "Async", returnType,
                    b =>
                    {
                        // The generated body checks the assets cache first, then resolves the
                        // address, and only then starts an Addressables load. A cache hit invokes
                        // the callback synchronously and returns null, so a null result means
                        // either no asset or an asset served from the cache.
                        b.AppendLine("string path = null;");
                        b.AppendLine("if (BGAssetsCache.Enabled)");
                        using (b.Braces)
                        {
                            b.AppendLine("path = $.GetStoredValue($);", metaFieldName, indexName);
                            // An empty stored value returns null without invoking the callback.
                            b.AppendLine("if(string.IsNullOrEmpty(path)) return null;");
                            // Array fields query TryToGetAll and others TryToGet. The type pattern
                            // only accepts a cached object of the expected type; anything else
                            // falls through to a real load.
                            b.AppendLine("if (BGAssetsCache.TryToGet$(path, out var asset) && asset is $ a)",
                                typeIsArray ? "All" : "", valueType);
                            using (b.Braces)
                            {
                                b.AppendLine("completedCallback?.Invoke(a);");
                                b.AppendLine("return null;");
                            }
                        }

                        b.AppendLine("var address = $.GetAddressablesAddress($);", metaFieldName, indexName);
                        // An empty address returns null, and the callback is not invoked.
                        b.AppendLine("if(string.IsNullOrEmpty(address)) return null;");
                        if (typeIsArray)
                        {
                            b.AppendLine("var handle = UnityEngine.AddressableAssets.Addressables.LoadAssetAsync<IList<" +
                                         arrayElementType + ">>(address);");
                            // The Completed handler is attached only when a callback is given.
                            // Monitor registration and cache insertion live inside it, so they
                            // also run only in that case.
                            b.AppendLine("if(completedCallback != null) handle.Completed += op => {");
                            // A failed load exits the handler without calling the callback.
                            b.AppendLine(
                                "    if (op.Status != UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationStatus.Succeeded) return;");
                            // This line is emitted only if the monitor type existed when the code
                            // was generated.
                            if (AddressablesUnloadingSupported) 
                            {
                                b.AppendLine("    if (BGAddressablesMonitor.Enabled) BGAddressablesMonitor.AssetWasLoaded($, $);", metaFieldName, idName);
                            }
                            // path is the stored value read in the cache block above. It is only
                            // assigned when the cache is enabled, which is the same condition this
                            // line checks.
                            b.AppendLine("    if (BGAssetsCache.Enabled) BGAssetsCache.AddAll(path, ($)op.Result);",
                                valueType);
                            b.AppendLine("    completedCallback(op.Result);");
                            b.AppendLine("};");
                        }
                        else
                        {
                            b.AppendLine("var handle = UnityEngine.AddressableAssets.Addressables.LoadAssetAsync<" +
                                         valueType + ">(address);");
                            b.AppendLine("if(completedCallback != null) handle.Completed += op => {");
                            b.AppendLine(
                                "    if (op.Status != UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationStatus.Succeeded) return;");
                            if (AddressablesUnloadingSupported)
                            {
                                b.AppendLine("    if (BGAddressablesMonitor.Enabled) BGAddressablesMonitor.AssetWasLoaded($, $);", metaFieldName, idName);
                            }
                            b.AppendLine("    if (BGAssetsCache.Enabled) BGAssetsCache.Add(path, op.Result);");
                            b.AppendLine("    completedCallback(op.Result);");
                            b.AppendLine("};");
                        }

                        // The handle is returned so the caller can track or release the load.
                        b.AppendLine("return handle;");
                    },
                    new BGCodeGenClass.MethodArg("completedCallback",
                        BGCodeGenClass.GenericAction(typeIsArray ? BGCodeGenClass.Generic("IList", arrayElementType) : valueType)))
                ;
            return loadMethod;
        }

        /// <summary>
        /// Selects fields that expose an asset loader, store a single string and use the
        /// Addressables loader. The second argument to ForEachField is the filter.
        /// </summary>
        private static void ForEachAddressablesSingleField(BGMetaEntity meta, Action<BGField> action)
        {
            meta.ForEachField(action,
                field => field is BGAssetLoaderA.WithLoaderI i && field is BGStorable<string> && i.AssetLoader is BGAssetLoaderAddressables);
        }

        /// <summary>
        /// Same filter, except that storage must be a list of strings.
        /// </summary>
        private static void ForEachAddressablesMultiField(BGMetaEntity meta, Action<BGField> action)
        {
            meta.ForEachField(action,
                field => field is BGAssetLoaderA.WithLoaderI i && field is BGStorable<List<string>> && i.AssetLoader is BGAssetLoaderAddressables);
        }

        /// <summary>
        /// Name, return type, helper method name and callback argument derived from a field. Both
        /// AddTo overloads use it, so the class methods and the interface methods match.
        /// </summary>
        private class LoadAsyncMethodInfo
        {
            internal readonly string name;
            internal readonly string metaFieldName;
            internal readonly string returnType;
            internal readonly string delegateMethodName;
            internal readonly BGCodeGenClass.MethodArg callbackMethodArg;

            internal LoadAsyncMethodInfo(BGField field, Func<BGField, string> fieldNameProvider)
            {
                var fieldName = fieldNameProvider(field);
                name = "Load" + fieldName + "Async";
                metaFieldName = BGExtensionClassesFieldMeta.GetFieldPropertyName(fieldName);
                var valueType = BGCodeGeneratorA.GetValueType(field.ValueType);
                var typeIsArray = field.ValueType.IsArray;
                var arrayElementType = typeIsArray ? BGCodeGeneratorA.GetValueType(field.ValueType.GetElementType()) : null;
                if (field is BGFieldUnityObject f && f.AssetType != null)
                {
                    valueType = BGCodeGeneratorA.GetValueType(f.AssetType);
                }

                var templateType = typeIsArray ? "<IList<" + arrayElementType + ">>" : "<" + valueType + ">";
                // Array value types go to the helper's LoadAllAsync with an IList callback; all
                // others go to LoadAsync.
                delegateMethodName = typeIsArray ? "LoadAllAsync" : "LoadAsync";
                returnType = "UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationHandle" + templateType + "?";
                callbackMethodArg = new BGCodeGenClass.MethodArg("completedCallback",
                    BGCodeGenClass.GenericAction(typeIsArray ? BGCodeGenClass.Generic("IList", arrayElementType) : valueType));
            }
        }
    }
}
