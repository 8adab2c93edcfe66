/*
 * Types a Unity object list field as a generic list of its asset type. It emits a getter that
 * passes the stored value at Index through BGCodeGenUtils.CastList for that element type. A null
 * asset type skips all of this, and no setter is assigned.
 */
using System;
using BansheeGz.BGDatabase.Editor;
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{

	[BGExtensionClassesGenerator.FieldBuilder(FieldTypes = new Type[] { typeof(BGFieldUnityObjectList) })]
	public class BGExtensionClassesFieldUnityObjectList : BGExtensionClassesField
	{

		public override void Init(BGField field, string name, BGExtensionClassesGenerator generator)
		{
			base.Init(field, name, generator);

			BGFieldUnityObjectList objField = (BGFieldUnityObjectList)field;
			if (objField.AssetType == null)
			{
				return;
			}

			var itemType = BGCodeGeneratorA.GetTypeName(objField.AssetType);
			Type = BGCodeGenClass.GenericList(itemType);
			var fieldPropertyName = BGExtensionClassesFieldMeta.GetFieldPropertyName(name);

			Getter = b =>
			{
				b.AppendLine("BGCodeGenUtils.CastList<$>($[Index]);", itemType, fieldPropertyName);
			};

		}
		public override object Clone()
		{
			return new BGExtensionClassesFieldUnityObjectList();
		}
	}

}
