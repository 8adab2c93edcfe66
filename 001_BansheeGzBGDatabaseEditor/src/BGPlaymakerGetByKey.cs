/*
 * Emits source for a partial PlayMaker action class that fetches entities by a key of one or more
 * fields, returning the first match as an entity index, all matches as an index array, or both. A
 * static list of field processors, one per concrete FieldProcessorA subclass, decides three
 * things: which key fields are supported, what PlayMaker variable type each input gets, and how
 * each value is appended to the lookup list. The constructor adds one input per key field, the two
 * outputs, Reset, two SetResult overloads and OnEnter. Generated OnEnter requires the first key
 * field and adds later fields through ProcessFieldKey.
 */
using System;
using System.Collections.Generic;

namespace BansheeGz.BGDatabase.Editor {
	public class BGPlaymakerGetByKey : BGCodeGenClass {
		protected BGKey key;
		private const string ResultVar = "_ResultIndex";
		private const string ResultListVar = "_ResultIndexes";

		//Processors
		private static readonly List<FieldProcessorA> Processors;

		/// <summary>
		/// Processors are found by reflection, so adding a concrete subclass below registers it; a
		/// type that fails to instantiate is logged and skipped instead of failing type
		/// initialisation.
		/// </summary>
		static BGPlaymakerGetByKey() {
			Processors = new List<FieldProcessorA>();
			var processorTypes = BGUtil.GetAllSubTypes(typeof(FieldProcessorA),
				type => {
					return !type.IsAbstract;
				});
			foreach (var type in processorTypes)
				try {
					var processor = Activator.CreateInstance(type) as FieldProcessorA;
					if (processor == null) throw new BGException("instance is null");
					Processors.Add(processor);
				} catch (Exception e) {
					UnityEngine.Debug.Log("Can not create type instance " + e.Message);
				}
		}

		private static FieldProcessorA GetProcessor(BGField field) {
			// The first processor in the list whose Comply accepts the field is used; null means
			// no processor handles it.
			return Processors.Find(processor => processor.Comply(field));
		}

		///<summary> if all this key fields processors exits</summary>
		public static bool IsSupported(BGKey key) {
			// A key with zero fields passes, since the loop never runs.
			for (var i = 0; i < key.CountFields; i++) {
				var field = key.GetField(i);
				var processor = GetProcessor(field);
				if (processor == null) return false;
			}
			return true;
		}

		public BGPlaymakerGetByKey(BGPlaymakerActionsGenerator generator, BGKey key) : base(
			generator.GetMetaClass(key.Meta) + "GetByKey" + key.Name) {
			this.key = key;

			IsPartial = true;
			Extends = "FsmStateAction";

			generator.AddActionCategoryWithTooltip(this, "\"Fetch the first entity or list of entities  by key value\"");

			//meta
			Add(BGExtensionClassesMeta.GetMetaProperty(key.Meta));
			//key
			Add(new BGExtensionClassesKey(key));
			//not found
			BGPlaymakerActionsGenerator.AddNotFoundEvent(this);

			//fields
			key.ForEachField(field => {
				var property = GetFieldField(field);
				// Only the first key field is marked required, matching generated OnEnter, which
				// logs an error when it is unset and treats later fields as optional.
				if (Equals(key.GetField(0), field)) property.Attributes.Add(new Attribute("RequiredField"));
				Add(property);
			});

			//result
			var result = new Property {
				VariableName = ResultVar,
				Type = "FsmInt",
				IsPublic = true
			};
			result.Attributes.Add(new Attribute("HutongGames.PlayMaker.Tooltip",
				"\"Result entity index, -1 if not found\""));
			result.Attributes.Add(new Attribute("UIHint", "UIHint.Variable"));
			Add(result);

			//result 2
			result = new Property {
				VariableName = ResultListVar,
				Type = "FsmArray",
				IsPublic = true
			};
			result.Attributes.Add(new Attribute("HutongGames.PlayMaker.Tooltip",
				"\"Result entities indexes, null if not found\""));
			result.Attributes.Add(new Attribute("ArrayEditor", "VariableType.Int"));
			result.Attributes.Add(new Attribute("UIHint", "UIHint.Variable"));
			Add(result);

			//Reset
			Add(new Method("Reset", "void", builder => {
				key.ForEachField(field => { builder.AppendLine("$=null;", field.Name); });
				builder.AppendLine("$=null;", ResultVar);
				builder.AppendLine("$=null;", ResultListVar);
			}) {IsOverride = true});

			//setresult
			{
				Add(new Method("SetResult", "void",
					builder => {
						// Overload for the single-entity output: an index of -1 means not found
						// and fires the not-found event, with the optional error logged first.
						builder.AppendLine("if(error != null) Debug.Log(error);");
						builder.AppendLine("$.Value = index;", ResultVar);
						builder.AppendLine("if(index == -1) ");
						using (builder.Braces) {
							BGPlaymakerActionsGenerator.FireNotFoundEvent(builder);
						}
					},
					new MethodArg("index", "int"), new MethodArg("error", "string") {DefaultValue = "null"}));
			}

			//setresult
			{
				Add(new Method("SetResult", "void",
					builder => {
						// Overload for the list output: a null or empty list clears the array and
						// fires the not-found event, otherwise each entity's Index is copied into
						// the array and saved.
						builder.AppendLine("if(error != null) Debug.Log(error);");
						builder.AppendLine("if(result==null || result.Count==0)");
						using (builder.Braces) {
							builder.AppendLine("$.Reset();", ResultListVar);
						}
						builder.AppendLine("else");
						using (builder.Braces) {
							// add to array
							builder.AppendLine("var _rtzxxdzzsdf_values = new object[result.Count];");
							builder.AppendLine(
								"for (var i = 0; i < result.Count; i++) _rtzxxdzzsdf_values[i] = result[i].Index;");

							builder.AppendLine("$.Values = _rtzxxdzzsdf_values;", ResultListVar);

							// save changes
							builder.AppendLine("$.SaveChanges();", ResultListVar);
						}

						builder.AppendLine("if(result == null || result.Count==0) ");
						using (builder.Braces) {
							BGPlaymakerActionsGenerator.FireNotFoundEvent(builder);
						}
					},
					new MethodArg("result", "List<BGEntity>"), new MethodArg("error", "string") {DefaultValue = "null"}));
			}

			//onenter
			Add(new Method("OnEnter", "void", builder => {
				// Nothing is looked up unless at least one output is bound; each output then runs
				// its own lookup inside its own braces, so the generated names result and list can
				// be declared twice without clashing.
				builder.AppendLine("if(!$.IsNone || !$.IsNone)", ResultVar, ResultListVar);
				using (builder.Braces) {
					//result
					{
						builder.AppendLine("if(!$.IsNone)", ResultVar);
						using (builder.Braces) {
							var property = BGExtensionClassesFieldMeta.GetFieldPropertyName(key.Name);
							var field = key.GetField(0);
							builder.AppendLine("if(!$.IsNone)", field.Name);
							using (builder.Braces) {
								builder.AppendLine("BGEntity result;");
								// A single-field key passes the field value straight to
								// GetEntityByKey; otherwise values are collected into a list in
								// key field order and passed as an array.
								if (key.CountFields == 1)
									builder.AppendLine("result = $.GetEntityByKey($.Value);", property, field.Name);
								else {
									builder.AppendLine("var list = new  List<object>();");
									// The first field is already known to be set here, so it is
									// added without a check; ProcessFieldKey handles fields from
									// position 1 on.
									GetProcessor(field).AddToList(builder, field, 0, key);
									ProcessFieldKey(builder, key, 1);
									builder.AppendLine("result = $.GetEntityByKey(list.ToArray());", property);
								}
								builder.AppendLine("SetResult(result==null ? -1 : result.Index);", field.Name);
							}
							// An unset first field gives -1 and a logged error, which also fires
							// the not-found event.
							builder.AppendLine("else SetResult(-1, \"Required field $ is not set!\");", field.Name);
						}
					}

					//result 2
					{
						builder.AppendLine("if(!$.IsNone)", ResultListVar);
						using (builder.Braces) {
							var property = BGExtensionClassesFieldMeta.GetFieldPropertyName(key.Name);
							var field = key.GetField(0);
							builder.AppendLine("if(!$.IsNone)", field.Name);
							using (builder.Braces) {
								builder.AppendLine("List<BGEntity> result;");
								if (key.CountFields == 1)
									builder.AppendLine("result = $.GetEntitiesByKey($.Value);", property, field.Name);
								else {
									builder.AppendLine("var list = new  List<object>();");
									GetProcessor(field).AddToList(builder, field, 0, key);
									ProcessFieldKey(builder, key, 1);
									builder.AppendLine("result = $.GetEntitiesByKey(list.ToArray());", property);
								}
								builder.AppendLine("SetResult(result);");
							}
							// Same rule for the list output: a null result with a logged error, so
							// the array is cleared and not-found fires.
							builder.AppendLine("else SetResult(null, \"Required field $ is not set!\");", field.Name);
						}
					}
				}

				builder.AppendLine("Finish();");
			}) {IsOverride = true});
		}

		private Property GetFieldField(BGField field) {
			var result = new Property {
				VariableName = field.Name,
				IsPublic = true
			};

			result.Attributes.Add(new Attribute("HutongGames.PlayMaker.Tooltip",
				"\"Key value for [" + field.Name + "] field\""));

			// GetProcessor returns null for unsupported fields, so this relies on the key having
			// passed IsSupported.
			var processor = GetProcessor(field);
			processor.Process(result, field);
			return result;
		}

		/// <summary>
		/// Recursively emits, for each field from the given position, an add nested inside a check
		/// that the field is set, so the list holds the key's fields up to the first unset one. For
		/// a key A, B, C called with position 1 it emits if(!B.IsNone){ add B; if(!C.IsNone){ add
		/// C; } }.
		/// </summary>
		protected static void ProcessFieldKey(BGCodeGenBuilder.BuilderI b, BGKey key, int index) {
			// Recursion ends once the position passes the last field.
			if (key.CountFields <= index) return; //done

			var field = key.GetField(index);

			b.AppendLine("if(!$.IsNone)", field.Name);

			using (b.Braces) {
				GetProcessor(field).AddToList(b, field, index, key);
				ProcessFieldKey(b, key, index + 1);
			}
		}

		#region Processors

		/// <summary>
		/// Processor contract: Comply selects fields, Process sets the input property's type and
		/// attributes, and AddToList emits code that appends the input's value to the generated
		/// list, by default its Value.
		/// </summary>
		private abstract class FieldProcessorA {
			public abstract bool Comply(BGField field);
			public abstract void Process(Property property, BGField field);

			public virtual void AddToList(BGCodeGenBuilder.BuilderI b, BGField field, int i, BGKey bgKey) {
				b.AppendLine("list.Add($.Value);", field.Name);
			}
		}

		private class FieldProcessorInt : FieldProcessorA {
			public override bool Comply(BGField field) {
				return field is BGFieldInt;
			}

			public override void Process(Property property, BGField field) {
				property.Type = "FsmInt";
			}
		}

		private class FieldProcessorEnum : FieldProcessorA {
			public override bool Comply(BGField field) {
				return field is BGFieldEnumI;
			}

			public override void Process(Property property, BGField field) {
				var enumField = field as BGFieldEnumI;
				property.Type = "FsmEnum";
				// FsmEnum needs the concrete enum type, supplied through the ObjectType attribute.
				property.Attributes.Add(new Attribute("ObjectType", "typeof(" + BGCodeGeneratorA.GetTypeName(enumField.EnumType) + ")"));
			}
		}

		private class FieldProcessorString : FieldProcessorA {
			public override bool Comply(BGField field) {
				return field is BGFieldStringA;
			}

			public override void Process(Property property, BGField field) {
				property.Type = "FsmString";
			}
		}

		private class FieldProcessorBool : FieldProcessorA {
			public override bool Comply(BGField field) {
				return field is BGFieldBool;
			}

			public override void Process(Property property, BGField field) {
				property.Type = "FsmBool";
			}
		}

		private class FieldProcessorRelationSingle : FieldProcessorA {
			public override bool Comply(BGField field) {
				return field is BGFieldRelationSingle;
			}

			public override void Process(Property property, BGField field) {
				// The input is an int holding the related entity's index; AddToList turns it into
				// the entity itself.
				property.Type = "FsmInt";
			}

			public override void AddToList(BGCodeGenBuilder.BuilderI b, BGField field, int i, BGKey key) {
				// Emitted names carry the field position as a suffix, because nested blocks can't
				// redeclare names from an outer block. The generated code fetches the relation
				// field at position i of the key and adds null for an index outside 0 to
				// CountEntities-1; for example -1, or 5 with 5 entities, adds null.
				b.AppendLine("var _relatedIndex" + i + "=$.Value;", field.Name);
				b.AppendLine("var relation" + i + "=$.GetField($) as BGFieldRelationSingle;",
					BGExtensionClassesFieldMeta.GetFieldPropertyName(key.Name), i);
				b.AppendLine("var relatedMeta" + i + "=relation" + i + ".RelatedMeta;");
				b.AppendLine(
					"var val" + i + "=_relatedIndex" + i + " < 0 || _relatedIndex" + i + " >= relatedMeta" + i + ".CountEntities?(BGEntity)null:relatedMeta" + i + ".GetEntity(_relatedIndex" + i + ");");
				b.AppendLine("list.Add(val" + i + ");", field.Name);
			}
		}

		#endregion
	}
}
