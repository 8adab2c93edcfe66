/*
 * Connects the editor to localization and third-party visual-scripting types only through full
 * type-name strings and reflection, so none of those types is needed at compile time. The
 * registration methods add an entry, keyed by the single-value localization table class name, to a
 * dictionary the caller supplies, and they ignore any exception. The predicate methods compare
 * table and field class names to keep localization system tables out of Playmaker generation,
 * batch updates and row copy/move. ResetStyles clears cached textures, GUI styles and icons held
 * in static fields of the light and dark resource classes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BansheeGz.BGDatabase;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public static class BGLocalizationEditorUglyHacks
    {
		#region 3rd party code support via reflection
		
		//We add resolvers in reflection manner
		
		//Playmaker
		public static void PlaymakerCustomProcessors(Dictionary<string, BGPlaymakerActionsGenerator.CustomPlaymakerProcessor> metaClass2Processor)
		{
			// Any exception from creating the processor or storing it is ignored, so this
			// registration can never stop the caller's own processor setup.
			try
			{
				metaClass2Processor["BansheeGz.BGDatabase.BGMetaLocalizationSingleValue"] = BGUtil.Create<BGPlaymakerActionsGenerator.CustomPlaymakerProcessor>("BansheeGz.BGDatabase.Editor.BGLocalizationPlaymaker");
			}
			catch
			{
				//ignored
			}
		}
		
		//Bolt
		public static void BoltCustomProcessors(Dictionary<string, Type> metaClass2Processor)
		{
			try
			{
				var type = BGUtil.GetType("BansheeGz.BGDatabase.Editor.BGLocalizationBolt");
				// The entry is written only when the type resolves, and the indexer overwrites any
				// processor already stored under the same key.
				if (type != null) metaClass2Processor["BansheeGz.BGDatabase.BGMetaLocalizationSingleValue"] = type;
			}
			catch
			{
				//ignored
			}
		}
		
		//FlowCanvas
		public static void FlowCanvasCustomProcessors(Dictionary<string, Type> metaClass2Processor)
		{
			try
			{
				var type = BGUtil.GetType("BansheeGz.BGDatabase.Editor.BGLocalizationFlowCanvas");
				// Works the same way as the Bolt registration, with the FlowCanvas localization
				// type.
				if (type != null) metaClass2Processor["BansheeGz.BGDatabase.BGMetaLocalizationSingleValue"] = type;				
			}
			catch
			{
				//ignored
			}
		}
        
        /// <summary>
        /// Returns false for the two localization system tables and for a nested table named
        /// "Locale" whose owner relation points to the settings table. Every other table is
        /// supported. The checks compare exact full type names, so a subclass with a different name
        /// counts as supported.
        /// </summary>
        public static bool PlaymakerIsSupported(BGMetaEntity meta)
        {
            var metaClassName = meta.GetType().FullName;
            
            //system meta classes
            if(string.Equals(metaClassName, "BansheeGz.BGDatabase.BGMetaLocalizationSettings")) return false;
            if(string.Equals(metaClassName, "BansheeGz.BGDatabase.BGMetaLocalization")) return false;
                
            //locale stuff
            if (meta is BGMetaNested nested && string.Equals(nested.Name, "Locale") && "BansheeGz.BGDatabase.BGMetaLocalizationSettings".Equals(nested.OwnerRelation.RelatedMeta.GetType().FullName)) return false;

            return true;
        }
		#endregion
		
        #region data binder related
        /// <summary>
        /// added binding for values lists
        /// </summary>
        public static bool IsLocalizationSingleValue(BGMetaEntity meta) =>
		//not a type case, we have lots of single value types
		"BansheeGz.BGDatabase.BGMetaLocalizationSingleValue".Equals(meta.GetType().FullName);

        /// <summary>
        /// Gets the table's value type through GetTableType and tests it against type with
        /// BGUtil.IsAssignable. A non-localization table, or one with no ValueType property, yields
        /// false.
        /// </summary>
        public static bool IsAssignableFrom(Type type, BGMetaEntity meta)
        {
            var tableType = GetTableType(meta);
            if(tableType == null) return false;
            var result = BGUtil.IsAssignable(tableType, type);
            return result;
        }

        public static Type GetTableType(BGMetaEntity meta)
        {
            if (!IsLocalizationSingleValue(meta)) return null;
            
            // ValueType is looked up among public and non-public instance properties. The value is
            // cast with "as", so a value that is not a Type gives null.
            var propertyInfo = meta.GetType().GetProperty("ValueType", BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic);
            if(propertyInfo == null) return null;
            
            return propertyInfo.GetValue(meta, null) as Type; 
        }
        
        // data binder has a problem: it does not show fields "Locale" for tables like "bg_localization_single_value_sound", it shows only "Value"
        public static void DataBinderFillSpecialFields(BGMetaEntity meta, List<BGFieldRelationSingle> basePath, List<BGDBField.FieldPath> fieldList)
        {
            // For single-value localization tables only, adds a pseudo field path named
            // DataBinderLocale under basePath, so the binder offers the locale next to Value.
            if (IsLocalizationSingleValue(meta)) fieldList.Add(new BGDBField.FieldPath(DataBinderLocale, basePath));
        }

		public const string DataBinderLocale = "$locale";
		#endregion

        public static string SettingsModelClass => "BansheeGz.BGDatabase.Editor.BGSettingsLocalization";
        public static string PostProcessorClass => "BansheeGz.BGDatabase.Editor.BGLocalizationCodeGenPostProcessor";
        /// <summary>
        /// A field is excluded in three cases: a relation field whose class full name contains
        /// BGFieldLocalized, any field whose class full name starts with BGFieldLocale (ordinal
        /// prefix match), or the entity-name field of a nested table named "Locale".
        /// </summary>
        public static bool ExcludedFromBatchUpdate(BGField field)
        {
            if(field is BGRelationI && field.GetType().FullName.Contains("BGFieldLocalized")) return true;
            
            if(field.GetType().FullName.StartsWith("BansheeGz.BGDatabase.BGFieldLocale", StringComparison.Ordinal)) return true;
                //for case Locale.Name
            
            if (string.Equals(field.Meta.Name, "Locale") && field.Meta is BGMetaNested && field is BGFieldEntityName) return true;

            return false;
        }
        
        /// <summary>
        /// Matches on the short class name (Type.Name), while PlaymakerIsSupported uses FullName.
        /// Any nested table named "Locale" is excluded, whatever its owner.
        /// </summary>
        public static bool ExcludedFromRowsCopyMove(BGMetaEntity meta)
        {
            var className = meta.GetType().Name;
            
            if(className == "BGMetaLocalization" || className == "BGMetaLocalizationSettings") return true;

            //for case Locale.Name
            
            if(meta is BGMetaNested && "Locale".Equals(meta.Name)) return true;

            return false;
        }

        /// <summary>
        /// Each of the three steps skips a class that cannot be resolved, so calling this without
        /// the localization types loaded does nothing.
        /// </summary>
        public static void ResetStyles()
        {
            //reset textures
            var textureResources = new[] {"BansheeGz.BGDatabase.Editor.BGLocalizationResourcesLight", "BansheeGz.BGDatabase.Editor.BGLocalizationResourcesDark"};
            string[] styleResources = {"BansheeGz.BGDatabase.Editor.BGStyleLocalizationLight", "BansheeGz.BGDatabase.Editor.BGStyleLocalizationDark"};
            
            foreach (var resourceClass in textureResources)
            {
                var type = BGUtil.GetType(resourceClass);
                if(type == null) continue;
                
                //get fields 
                var fields = type.GetFields(BindingFlags.Static | BindingFlags.Public);
                foreach (var fieldInfo in fields) 
                {
                    if(fieldInfo.FieldType.Name != "BGEditorLocalizationIcon") continue;
                    // The cast throws if a matching field holds some other type. A null value is
                    // skipped by the null-conditional call.
                    var resoure = (BGBinaryResourceTexture) fieldInfo.GetValue(null);
                    resoure?.ReleaseTexture();
                }
            }
            
            
            //reset styles
            foreach (var resourceClass in styleResources)
            {
                var type = BGUtil.GetType(resourceClass);
                if(type == null) continue;
                
                //get fields 
                var fields = type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                foreach (var fieldInfo in fields) 
                {
                    if(fieldInfo.FieldType != typeof(GUIStyle)) continue;
                    // Non-public static GUIStyle fields are cleared too. The texture loop reads
                    // public fields only.
                    fieldInfo.SetValue(null, null);
                }
                
            }
            
            
            //special reset
            var iconType = BGUtil.GetType("BansheeGz.BGDatabase.Editor.BGEditorLocalizationIcon");
            if(iconType == null) return;
            // Reset may be public or non-public and is invoked as a static method with no
            // arguments. If it is absent, nothing is called.
            var resetMethod = iconType.GetMethod("Reset", BindingFlags.Static | BindingFlags.NonPublic| BindingFlags.Public);
            resetMethod?.Invoke(null, null);
        }
    }
    
}
