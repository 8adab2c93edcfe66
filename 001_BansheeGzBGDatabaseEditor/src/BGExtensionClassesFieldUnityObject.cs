/*
 * Generates a getter for a Unity object field that casts the value at Index to the field's asset
 * type, named through GetTypeName. With no asset type set, Init stops after base.Init and adds no
 * typed getter.
 */
using System;
using BansheeGz.BGDatabase.Editor;
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{

	[BGExtensionClassesGenerator.FieldBuilder(FieldTypes = new Type[] { typeof(BGFieldUnityObject) })]
	public class BGExtensionClassesFieldUnityObject : BGExtensionClassesField
	{

		public override void Init(BGField field, string name, BGExtensionClassesGenerator generator)
		{
			base.Init(field, name, generator);

			BGFieldUnityObject objField = (BGFieldUnityObject)field;
			if (objField.AssetType == null)
			{
				return;
			}

			Type = BGCodeGeneratorA.GetTypeName(objField.AssetType);
			var fieldPropertyName = BGExtensionClassesFieldMeta.GetFieldPropertyName(name);

			Getter = b =>
			{
				b.AppendLine("return ($) $[Index];", Type, fieldPropertyName);
			};

		}
		public override object Clone()
		{
			return new BGExtensionClassesFieldUnityObject();
		}
	}

}
