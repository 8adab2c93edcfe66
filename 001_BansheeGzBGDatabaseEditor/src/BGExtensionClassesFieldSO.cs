/*
 * Generates a typed getter for a scriptable-object field, casting the stored value at Index to the
 * configured scriptable-object type.
 */
using System;
using BansheeGz.BGDatabase.Editor;
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{

	[BGExtensionClassesGenerator.FieldBuilder(FieldTypes = new Type[] { typeof(BGFieldUnityScriptableObject) })]
	public class BGExtensionClassesFieldSO : BGExtensionClassesField
	{
		public override void Init(BGField field, string name, BGExtensionClassesGenerator generator)
		{
			base.Init(field, name, generator);

			BGFieldUnityScriptableObject soField = (BGFieldUnityScriptableObject)field;

			// A missing type, or one that does not derive from ScriptableObject, leaves Type and
			// Getter as base.Init set them. ScriptableObject itself fails IsSubclassOf, so it also
			// falls back.
			if (soField.ScriptableObjectType == null || !soField.ScriptableObjectType.IsSubclassOf(typeof(UnityEngine.ScriptableObject)))
			{
				return;
			}

			// GetTypeName gives the full name with a nested type's '+' separator replaced with '.'.
			Type = BGCodeGeneratorA.GetTypeName(soField.ScriptableObjectType);
			var fieldPropertyName = BGExtensionClassesFieldMeta.GetFieldPropertyName(name);

			Getter = b =>
			{
				b.AppendLine("return ($) $[Index];", Type, fieldPropertyName);
			};

		}
		public override object Clone()
		{
			return new BGExtensionClassesFieldSO();
		}
	}

}
