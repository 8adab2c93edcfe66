/*
 * Runs after the per-field builders and retypes the properties of fields that may point to rows of
 * several tables, skipping view relations. If a field has exactly one possible target table, its
 * property simply takes that table's generated class. With several targets, the fields shared by
 * every target under the same name and generated type become a partial interface, and each target
 * class is made to extend it. The relation property is then retyped to that interface, or to a
 * list of it.
 */
using System.Collections.Generic;
using BansheeGz.BGDatabase;
using BansheeGz.BGDatabase.Editor;

namespace BansheeGz.BGDatabase.Editor
{

	public static class BGManyRelationsPostProcessor
	{

		public static void Process(BGExtensionClassesGenerator generator, BGCodeGenClasses builder)
		{
			BGRepo.I.ForEachMeta(meta =>
			{
				meta.ForEachField(field =>
				{
					var manyTablesRelationI = (BGManyTablesRelationI)field;
					var relations = manyTablesRelationI.RelatedMetas;

					var count = relations.Count;

					// Zero targets leave the property as is. One target needs no shared interface,
					// and a missing generated property also leaves the field alone.
					if (count == 0) return;
					if (count == 1)
					{
						var property = GetProperty(generator, builder, field);
						if (property == null) return;

						var type = generator.GetMetaClass(relations[0]);

						switch (manyTablesRelationI)
						{
							case BGFieldManyRelationsSingle single:
								ModifyExistingSingleProperty(single, property, type);
								return;
							case BGFieldManyRelationsMultiple multiple:
								ModifyExistingMultiProperty(multiple, property, type);
								return;
						}

						return;
					}

					//find common fields:
					HashSet<System.Tuple<string, string>>[] metaFields = new HashSet<System.Tuple<string, string>>[relations.Count];
					// Collects, for each target table, the set of (database field name, generated
					// property type) pairs. Entity-name fields are excluded by ForEachField.
					for (int i = 0; i < relations.Count; i++)
					{
						BGMetaEntity relation = relations[i];

						var commonFields = metaFields[i] = new HashSet<System.Tuple<string, string>>();
						ForEachField(generator, builder, relation, (name, type) => { commonFields.Add(System.Tuple.Create(name, type)); });
					}

					// metaFields[0] is intersected in place and becomes the result. For example,
					// {(hp,int),(title,string)} and {(hp,int),(speed,float)} leave {(hp,int)}. An
					// empty set stops early and produces nothing.
					HashSet<System.Tuple<string, string>> commonFieldA = metaFields[0];
					for (int i = 1; i < metaFields.Length; i++)
					{
						commonFieldA.IntersectWith(metaFields[i]);
						if (commonFieldA.Count == 0) break;
					}

					if (commonFieldA.Count == 0) return;

					var metaClass = generator.GetMetaClass(meta);

					// For meta class Unit and field Target, the interface is named
					// Unit_Relation_Target and extends BGAbstractEntityI. It gets one property per
					// common field, get-only when that field is read-only in the first target
					// table.
					var interfaze = new BGCodeGenInterface()
					{
						InterfaceName = metaClass + "_Relation_" + generator.GetFieldName(field),
						IsPartial = true,
						Extends = new string[] { "BGAbstractEntityI" }

					};

					foreach (var commonField in commonFieldA)
					{
						var sampleFieldFromCommon = relations[0].GetField(commonField.Item1, true);
						var property = new BGCodeGenInterface.Property(generator.GetFieldName(sampleFieldFromCommon), commonField.Item2, sampleFieldFromCommon.ReadOnly ? BGCodeGenInterface.Property.PropertyTypeEnum.GetOnly : BGCodeGenInterface.Property.PropertyTypeEnum.GetSet);
						interfaze.Add(property);
					}

					builder.AddInterface(interfaze);

					foreach (var relationMeta in relations)
					{
						var classInterface = builder.GetClass(generator.GetMetaClass(relationMeta));
						// Appending the interface to each target class's base list lets the
						// retyped relation property hold entities from any of them.
						classInterface.Extends = classInterface.Extends + ", " + interfaze.InterfaceName;
					}

					var manyProperty = GetProperty(generator, builder, field);

					switch (manyTablesRelationI)
					{
						case BGFieldManyRelationsSingle single:
							ModifyExistingSingleProperty(single, manyProperty, interfaze.InterfaceName);
							return;
						case BGFieldManyRelationsMultiple multiple:
							ModifyExistingMultiProperty(multiple, manyProperty, interfaze.InterfaceName);
							return;
					}


				}, field => field is BGManyTablesRelationI && !(field is BGFieldViewRelationSingle || field is BGFieldViewRelationMultiple));
			});


		}

		private static void ModifyExistingSingleProperty(BGFieldManyRelationsSingle single, BGCodeGenClass.Property property, string type)
		{
			var fieldPropertyName = BGExtensionClassesFieldMeta.GetFieldPropertyName(property.ProperyName);
			property.Type = type;
			property.Getter = b =>
			{
				b.AppendLine("return ($) $[Index];", type, fieldPropertyName);
			};
			property.Setter = b => { b.AppendLine("$[Index] = (BGEntity) value;", fieldPropertyName); };
		}

		private static void ModifyExistingMultiProperty(BGFieldManyRelationsMultiple multiple, BGCodeGenClass.Property property, string type)
		{
			var fieldPropertyName = BGExtensionClassesFieldMeta.GetFieldPropertyName(property.ProperyName);
			property.Type = BGCodeGenClass.GenericList(type);
			property.Getter = b =>
			{
				BGExtensionClassesFieldRelationMultiple.ConvertToList(b, fieldPropertyName, type);
			};

			property.Setter = b =>
			{
				BGExtensionClassesFieldRelationMultiple.ConvertFromList(b, type, fieldPropertyName);
			};
		}

		/// <summary>
		/// Reports field.Name, the database name, together with the property type found under the
		/// generated field name. The interface step later looks the field up again in the first
		/// target table by that database name.
		/// </summary>
		private static void ForEachField(BGExtensionClassesGenerator generator, BGCodeGenClasses builder, BGMetaEntity meta, System.Action<string, string> action)
		{
			var metaClassName = generator.GetMetaClass(meta);
			var metaClass = builder.GetClass(metaClassName);

			meta.ForEachField(field =>
			{
				var name = generator.GetFieldName(field);
				var property = metaClass.GetProperty(name);
				var type = property.Type;
				action(field.Name, type);
			}, relatedField => !(relatedField is BGFieldEntityName));
		}

		/// <summary>
		/// Returns null when the owning meta has no generated class. Otherwise it returns whatever
		/// the class's lookup by generated field name gives.
		/// </summary>
		private static BGCodeGenClass.Property GetProperty(BGExtensionClassesGenerator generator, BGCodeGenClasses builder, BGField field)
		{
			BGCodeGenClass metaClass = builder.GetClass(generator.GetMetaClass(field.Meta));

			var property = metaClass?.GetProperty(generator.GetFieldName(field));
			return property;
		}


	}

}
