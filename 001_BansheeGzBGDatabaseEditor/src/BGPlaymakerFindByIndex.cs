/*
 * Emits source for a partial PlayMaker action class, extending FsmStateAction, that finds entities
 * whose indexed field value lies in a range. The constructor adds the From and To inputs, two
 * inclusive flags, an FsmArray output and the not-found event. It also adds three generated
 * methods: Reset clears every variable, OnEnter runs the range query when the output is bound, and
 * SetResult fills or clears the array.
 */
using System;
using System.Collections.Generic;

namespace BansheeGz.BGDatabase.Editor {
	public class BGPlaymakerFindByIndex : BGCodeGenClass {
		protected BGIndex index;
		private const string ResultListVar = "_ResultIndexes";

		// types supported in interval
		private static readonly Dictionary<Type, string> FieldValueType2PlaymakerVariableType;

		static BGPlaymakerFindByIndex() {
			// Maps each value type the range inputs accept to the PlayMaker variable type used for
			// From and To; any other type makes IsSupported false.
			FieldValueType2PlaymakerVariableType = new Dictionary<Type, string> {
				{typeof (bool), "FsmBool"},
				{typeof (int), "FsmInt"},
				{typeof (float), "FsmFloat"},
				{typeof (string), "FsmString"}
			};
		}

		public static bool IsSupported(BGIndex index) {
			// An index with no field can't be typed, so it is rejected before the map lookup.
			if (index.Field == null) return false;
			return FieldValueType2PlaymakerVariableType.ContainsKey(index.Field.ValueType);
		}

		/// <summary>
		/// The generated class name is the generator's meta class name, then FindByIndex, then the
		/// index name; the index should pass IsSupported, since GetFieldField needs its field type
		/// in the map.
		/// </summary>
		public BGPlaymakerFindByIndex(BGPlaymakerActionsGenerator generator, BGIndex index) : base(
			generator.GetMetaClass(index.Meta) + "FindByIndex" + index.Name) {
			
			this.index = index;

			IsPartial = true;
			Extends = "FsmStateAction";

			generator.AddActionCategoryWithTooltip(this, "\"Find list of entities  by index value range\"");

			//meta
			Add(BGExtensionClassesMeta.GetMetaProperty(index.Meta));
			//index
			Add(new BGExtensionClassesIndex(index));
			//not found
			BGPlaymakerActionsGenerator.AddNotFoundEvent(this);

			//fields

			Add(GetFieldField(index.Field, "From"));
			Add(GetFieldField(index.Field, "To"));

			var property = new Property {
				VariableName = "FromInclusive",
				Type = "FsmBool",
				IsPublic = true
			};
			property.Attributes.Add(new Attribute("HutongGames.PlayMaker.Tooltip",
				"\"Should low value be included (true) or excluded (false)\""));
			Add(property);

			property = new Property {
				VariableName = "ToInclusive",
				Type = "FsmBool",
				IsPublic = true
			};
			property.Attributes.Add(new Attribute("HutongGames.PlayMaker.Tooltip",
				"\"Should upper value be included (true) or excluded (false)\""));
			Add(property);

			//result
			var result = new Property {
				VariableName = ResultListVar,
				Type = "FsmArray",
				IsPublic = true
			};
			result.Attributes.Add(new Attribute("HutongGames.PlayMaker.Tooltip", "\"Result entities indexes\""));
			result.Attributes.Add(new Attribute("ArrayEditor", "VariableType.Int"));
			result.Attributes.Add(new Attribute("UIHint", "UIHint.Variable"));
			Add(result);

			//Reset
			Add(new Method("Reset", "void", builder => {
				builder.AppendLine("$=null;", "From");
				builder.AppendLine("$=null;", "To");
				builder.AppendLine("$=null;", "FromInclusive");
				builder.AppendLine("$=null;", "ToInclusive");

				builder.AppendLine("$=null;", ResultListVar);
			}) {IsOverride = true});

			//setresult
			Add(new Method("SetResult", "void", builder => {
				// A null or empty result clears the array, otherwise each entity's Index is copied
				// into an object array that is saved back; the not-found event is fired afterwards
				// for the same empty case.
				builder.AppendLine("if(result==null || result.Count==0)");
				using (builder.Braces) {
					builder.AppendLine("$.Reset();", ResultListVar);
				}
				builder.AppendLine("else");
				using (builder.Braces) {
					// add to array
					builder.AppendLine("var _rtzxxdzzsdf_values = new object[result.Count];");
					builder.AppendLine("for (var i = 0; i < result.Count; i++) _rtzxxdzzsdf_values[i] = result[i].Index;");

					builder.AppendLine("$.Values = _rtzxxdzzsdf_values;", ResultListVar);

					// save changes
					builder.AppendLine("$.SaveChanges();", ResultListVar);

				}

				builder.AppendLine("if(result == null || result.Count==0) ");
				using (builder.Braces) {
					BGPlaymakerActionsGenerator.FireNotFoundEvent(builder);
				}
			}, new MethodArg("result", "List<BGEntity>")));


			//onenter
			Add(new Method("OnEnter", "void", builder => {
				// The query runs only when the output variable is bound; Finish is emitted outside
				// the block so the action ends either way.
				builder.AppendLine("if(!$.IsNone)", ResultListVar);
				using (builder.Braces) {
					var propertyName = BGExtensionClassesFieldMeta.GetFieldPropertyName(index.Name);	
					// Placeholders fill in order, so for an int field this emits
					// FindEntitiesByIndex(new
					// BGIndexOperatorBetween<System.Int32>(From.Value,To.Value,FromInclusive.Value,ToInclusive.Value))
					// on the index property.
					builder.AppendLine("var result = $.FindEntitiesByIndex(new BGIndexOperatorBetween<$>($,$,$,$));",
						propertyName, index.Field.ValueType.FullName, "From.Value", "To.Value", "FromInclusive.Value", "ToInclusive.Value");	
					builder.AppendLine("SetResult(result);");
				}
				
				builder.AppendLine("Finish();");
			}) {IsOverride = true});
		}

		private Property GetFieldField(BGField field, string name) {
			string type;
			// TryGetValue leaves type null for a field type outside the map, hence the IsSupported
			// precondition.
			FieldValueType2PlaymakerVariableType.TryGetValue(field.ValueType, out type);
			var result = new Property {
				VariableName = name,
				Type = type,
				IsPublic = true
			};
			result.Attributes.Add(new Attribute("HutongGames.PlayMaker.Tooltip",
				"\"" + name + " value for [" + field.Name + "] field\""));
			return result;
		}
	}
}
