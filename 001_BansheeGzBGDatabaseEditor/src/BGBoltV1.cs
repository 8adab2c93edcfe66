/*
 * Generates the source of a partial class that extends Unit and serves as a visual-scripting node.
 * The constructor declares the class shape. The Definition method body is emitted later through
 * DefinitionMethod, which subclasses extend with DefinitionMethodInternal. A subclass that returns
 * a non-null EnterMethod gets a control input, a control output and an Enter flow method;
 * otherwise the node has value ports only. Ports are declared as DoNotSerialize properties and
 * assigned in the emitted Definition, so every port property needs a matching ValueInput or
 * ValueOutput line there. Field processors, chosen by each database field's runtime type, emit
 * that field's getter and setter code.
 */
using System;
using System.Collections.Generic;
using BansheeGz.BGDatabase.Editor;

namespace BansheeGz.BGDatabase.Editor {
	public abstract class BGBoltV1 : BGCodeGenClass {
		public const string IndexFieldName = "_Index";
		public const string IdFieldName = "_Id";
		public const string NameFieldName = "_Name";

		public const string ControlIn = "_in";
		public const string ControlOut = "_out";
		public const string EnterMethodName = "Enter";

		protected readonly BuildContext buildContext;
		public BuildContext Context => buildContext;

		/// <summary>
		/// Evaluated inside the base constructor through RequireControls, before any subclass
		/// constructor body runs, so an override must return its delegate without relying on state
		/// that the subclass constructor sets.
		/// </summary>
		public virtual Action<BGCodeGenBuilder.BuilderI> EnterMethod => null;
		public bool RequireControls => EnterMethod != null;

		protected BGBoltV1(BuildContext context) {
			buildContext = context;

			IsPartial = true;
			Extends = "Unit";
			// The category is wrapped in quotes because it becomes a string literal argument in
			// the emitted attribute.
			Add(new Attribute("UnitCategory", "\"" + context.Category + "\""));

			// The control ports are declared here and assigned in DefinitionMethod. Both places
			// test the same RequireControls, so each declaration stays paired with its assignment.
			if (RequireControls) {
				AddNonSerializableProperty(ControlIn, "ControlInput");
				AddNonSerializableProperty(ControlOut, "ControlOutput");
			}
			// DefinitionMethod is only handed over as a delegate and not run here, so it can read
			// fields that subclass constructors set after this point.
			Add(new Method("Definition", "void", DefinitionMethod) {IsOverride = true, AccessLevel = AccessLevel.Protected});

			if (RequireControls) {
				// The emitted Enter body is the subclass's statements followed by return _out;,
				// which passes the flow on through the control output.
				var method = AddFlowMethod(EnterMethodName, "ControlOutput", b => {
					EnterMethod(b);
					b.AppendLine("return $;", ControlOut);
				});
				method.AccessLevel = AccessLevel.Package;
			}
		}

		protected abstract void DefinitionMethodInternal(BGCodeGenBuilder.BuilderI b);
		public void DefinitionMethod(BGCodeGenBuilder.BuilderI b) {
			if (RequireControls) {
				// With ControlIn "_in" and EnterMethodName "Enter", this emits _in =
				// ControlInput("_in", Enter);. The next lines emit _out = ControlOutput("_out");
				// and then Succession(_in, _out);.
				b.AppendLine("$ = ControlInput(\"$\", $);", ControlIn, ControlIn, EnterMethodName);
				b.AppendLine("$ = ControlOutput(\"$\");", ControlOut, ControlOut);
				Succession(b, ControlIn, ControlOut);
			}
			DefinitionMethodInternal(b);
		}

		/// <summary>
		/// The property only declares the port; the emitted Definition must assign it.
		/// </summary>
		public Property AddNonSerializableProperty(string name, string type) {
			var property = new Property {
				IsPublic = true,
				VariableName = name,
				Type = type,
				Attributes = new List<Attribute> {new Attribute("DoNotSerialize", null),}
			};
			Add(property);
			return property;
		}
		public void AddInput(string name) {
			AddNonSerializableProperty(name, "ValueInput");
		}
		public void AddOutput(string name) {
			AddNonSerializableProperty(name, "ValueOutput");
		}

		/// <summary>
		/// A null or empty default produces ValueInput&lt;T&gt;("name") with no default argument.
		/// Otherwise the default is pasted verbatim as source: name x, type int and default 5 give
		/// x = ValueInput&lt;int&gt;("x", 5);. A string default must therefore already carry its
		/// quotes.
		/// </summary>
		public static void NewInput(BGCodeGenBuilder.BuilderI builder, string name, string type, string defaultValue = null) {
			if (string.IsNullOrEmpty(defaultValue)) {
				builder.AppendLine("$ = ValueInput<$>(\"$\");", name, type, name);
				return;
			}
			builder.AppendLine("$ = ValueInput<$>(\"$\", $);", name, type, name, defaultValue);
		}

		/// <summary>
		/// methodName names the emitted flow method that computes the output's value, as in _index
		/// = ValueOutput&lt;int&gt;("_index", _getIndex);.
		/// </summary>
		public static void NewOutput(BGCodeGenBuilder.BuilderI builder, string name, string type, string methodName) {
			builder.AppendLine("$ = ValueOutput<$>(\"$\", $);", name, type, name, methodName);
		}

		/// <summary>
		/// The Requirement hint marks the output as depending on the dependsOn input, for example
		/// Requirement(__entity, _index);.
		/// </summary>
		protected static void NewOutputWithRequirement(BGCodeGenBuilder.BuilderI b, string name, string type, string methodName, string dependsOn) {
			NewOutput(b, name, type, methodName);
			Requirement(b, dependsOn, name);
		}

		/// <summary>
		/// Every flow method takes one parameter named flow of type Flow, which the emitted bodies
		/// rely on when they call flow.GetValue or GetIndex(flow).
		/// </summary>
		public Method AddFlowMethod(string name, string returnType, Action<BGCodeGenBuilder.BuilderI> build) {
			var method = new Method(name, returnType, build, new MethodArg("flow", "Flow"));
			Add(method);
			return method;
		}

		/// <summary>
		/// Returns source text, not a value: FlowGetValue("int", "x") gives
		/// flow.GetValue&lt;int&gt;(x).
		/// </summary>
		protected static string FlowGetValue(string type, string var) => "flow.GetValue<" + type + ">(" + var + ")";

		protected static void Assignment(BGCodeGenBuilder.BuilderI b, string arg1, string arg2) => HintMethod("Assignment", b, arg1, arg2);
		protected static void Requirement(BGCodeGenBuilder.BuilderI b, string arg1, string arg2) => HintMethod("Requirement", b, arg1, arg2);
		protected static void Succession(BGCodeGenBuilder.BuilderI b, string arg1, string arg2) => HintMethod("Succession", b, arg1, arg2);

		/// <summary>
		/// Emits a call statement of the form Name(arg1, arg2);, used for the Assignment,
		/// Requirement and Succession port hints.
		/// </summary>
		private static void HintMethod(string methodName, BGCodeGenBuilder.BuilderI b, string arg1, string arg2) {
			b.AppendLine("$($, $);", methodName, arg1, arg2);
		}


		/// <summary>
		/// Lookup uses the exact runtime type of a field, so an unlisted type, including a subclass
		/// of a listed type, falls back to the base FieldProcessor. The two view relation types map
		/// to the base processor explicitly. Because they take the table branch, they skip the
		/// stored-value type check that unlisted fields get when setters are built.
		/// </summary>
		protected static readonly Dictionary<Type, Type> fieldType2Processor = new Dictionary<Type, Type>() {
			{typeof(BGFieldRelationSingle), typeof(FieldProcessorRelationSingle)},
			{typeof(BGFieldRelationMultiple), typeof(FieldProcessorRelationMultiple)},
			{typeof(BGFieldNested), typeof(FieldProcessorRelationNested)},
			{typeof(BGFieldEnum), typeof(FieldProcessorEnum)},
			{typeof(BGFieldEnumByte), typeof(FieldProcessorEnum)},
			{typeof(BGFieldEnumShort), typeof(FieldProcessorEnum)},
			{typeof(BGFieldEnumList), typeof(FieldProcessorEnumList)},
			{typeof(BGFieldUnityObject), typeof(FieldProcessorUnityObject)},
			{typeof(BGFieldViewRelationSingle), typeof(FieldProcessor)},
			{typeof(BGFieldViewRelationMultiple), typeof(FieldProcessor)},
		};

		/// <summary>
		/// Creates a fresh processor for each field, fills in the owning class, the field and the
		/// name from nameProvider, then passes the processor to action. With forSet true, a field
		/// is dropped when it is ReadonlyFinal, when its processor reports DoNoSupportSetter, or,
		/// for unlisted types, when its stored value type differs from its value type. With forSet
		/// false, every field is passed on.
		/// </summary>
		protected void ForEachField(List<BGField> fields, Action<FieldProcessor> action, Func<BGField, string> nameProvider, bool forSet = false) {
			fields.ForEach(field => {
				if (forSet && field.ReadonlyFinal) return;
				
				FieldProcessor fieldProcessor;
				Type processorType;
				if (fieldType2Processor.TryGetValue(field.GetType(), out processorType)) {
					// Every mapped processor type needs a public parameterless constructor for
					// this call.
					fieldProcessor = Activator.CreateInstance(processorType) as FieldProcessor;
					if (forSet && fieldProcessor.DoNoSupportSetter) return;
				}
				else {
					if(forSet && !field.StoredValueIsTheSameAsValueType) return; //type is different, we can not provide setter
					fieldProcessor = new FieldProcessor();
				}

				fieldProcessor.BoltClass = this;
				fieldProcessor.Field = field;
				fieldProcessor.FieldName = nameProvider(field);
				action(fieldProcessor);
			});
		}

		/// <summary>
		/// Default emitter for one field: it declares the port and the backing field meta, and
		/// emits the getter and setter code. BoltClass, Field and FieldName must be set before any
		/// member is used, as ForEachField does.
		/// </summary>
		public class FieldProcessor {
			public BGBoltV1 BoltClass;
			public BGField Field;
			public string FieldName;

			public virtual bool DoNoSupportSetter => false;

			public virtual string FieldType => BGCodeGeneratorA.GetValueType(Field.ValueType);
			public virtual void NewInput(BGCodeGenBuilder.BuilderI b) => BGBoltV1.NewInput(b, FieldName, FieldType);
			public virtual void NewOutput(BGCodeGenBuilder.BuilderI b) => BGBoltV1.NewOutput(b, FieldName, FieldType, GetterMethodName());
			/// <summary>
			/// For FieldName "hp" the getter method is named __gethp.
			/// </summary>
			protected string GetterMethodName() => "__get" + FieldName;

			public virtual void AddInput() => BoltClass.AddNonSerializableProperty(FieldName, "ValueInput");
			public virtual void AddOutput() => BoltClass.AddNonSerializableProperty(FieldName, "ValueOutput");
			public void AddField() => BoltClass.Add(new BGExtensionClassesFieldMeta(Field, FieldName));

			public virtual void AddGetterMethod() {
				BoltClass.AddFlowMethod(GetterMethodName(), FieldType, b => {
					b.AppendLine("return $[GetIndex(flow)];", BGExtensionClassesFieldMeta.GetFieldPropertyName(FieldName));
				});
			}

			/// <summary>
			/// The emitted line refers to locals named index and flow, so it must be placed where
			/// the surrounding emitted code has both in scope. An input without a valid connection
			/// leaves the stored value untouched.
			/// </summary>
			public virtual void AddSetterMethod(BGCodeGenBuilder.BuilderI b) {
				b.AppendLine("if($.hasValidConnection) $[index]=flow.GetValue<$>($);", FieldName, BGExtensionClassesFieldMeta.GetFieldPropertyName(FieldName), FieldType, FieldName);
			}
		}

		/// <summary>
		/// Exposes a single relation as the related entity's index rather than as the entity
		/// itself.
		/// </summary>
		public class FieldProcessorRelationSingle : FieldProcessor {
			public override string FieldType => "int";

			public override void AddGetterMethod() {
				BoltClass.AddFlowMethod(GetterMethodName(), FieldType, b => {
					//BGEntity
					b.AppendLine("var e = $[GetIndex(flow)];", BGExtensionClassesFieldMeta.GetFieldPropertyName(FieldName));
					// An empty relation reads as -1.
					b.AppendLine("if(e==null) return -1;");
					b.AppendLine("return e.Index;");
				});
			}

			public override void AddSetterMethod(BGCodeGenBuilder.BuilderI b) {
				b.AppendLine("if($.hasValidConnection)", FieldName);
				using (b.Braces) {
					var fieldName = BGExtensionClassesFieldMeta.GetFieldPropertyName(FieldName);
					b.AppendLine("var eIndex = flow.GetValue<$>($);", FieldType, FieldName);
					// The setter mirrors the getter: a negative index clears the relation, and an
					// index at or beyond the related meta's entity count throws. With 3 entities,
					// index 3 throws and index 2 sets the third entity.
					b.AppendLine("if(eIndex < 0) $[index]=null;", fieldName);
					b.AppendLine("else");
					using (b.Braces) {
						b.AppendLine("var rel = (BGRelationI) $;", fieldName);
						b.AppendLine("var relMeta = rel.RelatedMeta;");
						b.AppendLine("if(eIndex>=relMeta.CountEntities) throw new Exception(\"Can not set relation value, cause index to set (\"+eIndex+\") is greater or equal to the number of entities (\"+relMeta.CountEntities+\")!\");");
						b.AppendLine("$[index]=relMeta.GetEntity(eIndex);", fieldName);
					}
				}
			}
		}

		/// <summary>
		/// Exposes a multiple relation as a list of the related entities' indexes.
		/// </summary>
		public class FieldProcessorRelationMultiple : FieldProcessor {
			public override string FieldType => "List<int>";

			public override void AddGetterMethod() {
				BoltClass.AddFlowMethod(GetterMethodName(), FieldType, b => {
					b.AppendLine("var list = $[GetIndex(flow)];", BGExtensionClassesFieldMeta.GetFieldPropertyName(FieldName));
					// A missing list and an empty list both read as null, not as an empty list.
					b.AppendLine("if(list==null || list.Count==0) return null;");
					b.AppendLine("else");
					using (b.Braces) {
						b.AppendLine("var result = new List<int>();");
						b.AppendLine("foreach(var e in list) result.Add(e.Index);");
						b.AppendLine("return result;");
					}
				});
			}

			public override void AddSetterMethod(BGCodeGenBuilder.BuilderI b) {
				b.AppendLine("if($.hasValidConnection)", FieldName);
				using (b.Braces) {
					var fieldName = BGExtensionClassesFieldMeta.GetFieldPropertyName(FieldName);
					b.AppendLine("var list = flow.GetValue<$>($);", FieldType, FieldName);
					// A null or empty input list clears the field. Otherwise each index is checked
					// against the entity count, which is read once before the loop. The first
					// index at or beyond that count throws before the field is assigned, so a
					// failing set leaves the field unchanged.
					b.AppendLine("if(list==null || list.Count==0) $[index]=null;", fieldName);
					b.AppendLine("else");
					using (b.Braces) {
						b.AppendLine("var result = new List<BGEntity>();");
						b.AppendLine("var rel = (BGRelationI) $;", fieldName);
						b.AppendLine("var relMeta = rel.RelatedMeta;");
						b.AppendLine("var count = relMeta.CountEntities;");
						b.AppendLine("foreach(var eIndex in list)");
						using (b.Braces) {
							b.AppendLine("if(eIndex>=count) throw new Exception(\"Can not set relation value, cause index to set (\"+eIndex+\") is greater or equal to the number of entities (\"+count+\")!\");");	
							b.AppendLine("result.Add(relMeta.GetEntity(eIndex));");
						}
						b.AppendLine("$[index]=result;", fieldName);
					}
				}
			}
		}

		/// <summary>
		/// Reads like a multiple relation, but DoNoSupportSetter makes ForEachField skip it when
		/// setters are built.
		/// </summary>
		public class FieldProcessorRelationNested : FieldProcessorRelationMultiple {
			public override bool DoNoSupportSetter => true;
		}

		public class FieldProcessorEnum : FieldProcessor {
			/// <summary>
			/// The field is cast to BGFieldEnumI, so any field type mapped to this processor must
			/// implement that interface.
			/// </summary>
			public override string FieldType => BGExtensionClassesFieldEnum.GetEnumTypeName(((BGFieldEnumI) Field).EnumType);

			public override void AddGetterMethod() {
				BoltClass.AddFlowMethod(GetterMethodName(), FieldType, b => {
					// The emitted getter casts the stored value to the enum type.
					b.AppendLine("return ($) $[GetIndex(flow)];",FieldType, BGExtensionClassesFieldMeta.GetFieldPropertyName(FieldName));
				});
			}
			public override void AddSetterMethod(BGCodeGenBuilder.BuilderI b) {
				b.AppendLine("if($.hasValidConnection) $[index] = flow.GetValue<$>($);", FieldName, BGExtensionClassesFieldMeta.GetFieldPropertyName(FieldName), FieldType, FieldName);
			}
		}

		public class FieldProcessorEnumList : FieldProcessor {

			/// <summary>
			/// The field is cast to BGFieldEnumList, so only that field type may use this
			/// processor.
			/// </summary>
			string EnumType => BGExtensionClassesFieldEnum.GetEnumTypeName(((BGFieldEnumList) Field).EnumType);
			public override string FieldType => BGCodeGeneratorA.GetListClass(EnumType);

			public override void AddGetterMethod() {
				// Getter and setter bodies come from the enum list builder. Only the index
				// expression differs: GetIndex(flow) in the getter and the index local in the
				// setter.
				BoltClass.AddFlowMethod(GetterMethodName(), FieldType, b => BGExtensionClassesFieldEnumList.BuildGetter(b, EnumType, BGExtensionClassesFieldMeta.GetFieldPropertyName(FieldName), "GetIndex(flow)"));
			}

			public override void AddSetterMethod(BGCodeGenBuilder.BuilderI b) {
				b.AppendLine("if($.hasValidConnection)",FieldName);
				using (b.Braces) {
					var listType = EnumType;
					// The emitted code reads the input as List<EnumType> into a local named value
					// before the shared setter code.
					b.AppendLine("var value = flow.GetValue<List<$>>($);", listType, FieldName);
					BGExtensionClassesFieldEnumList.BuildSetter(b, listType, BGExtensionClassesFieldMeta.GetFieldPropertyName(FieldName), "index");
				}
			}
		}

		public class FieldProcessorUnityObject : FieldProcessor {
			/// <summary>
			/// Without an asset type the port is typed UnityEngine.Object and the getter returns
			/// the stored value uncast; with one, the getter casts to that type.
			/// </summary>
			bool HasCustomType => ((BGFieldUnityObject) Field).AssetType != null;
			/// <summary>
			/// No setter is generated for these fields.
			/// </summary>
			public override bool DoNoSupportSetter => true;
			public override string FieldType {
				get {
					var assetType =	((BGFieldUnityObject) Field).AssetType;
					return assetType != null ? BGCodeGeneratorA.GetTypeName(assetType) : "UnityEngine.Object";
				}
			}
			
			public override void AddGetterMethod() {
				BoltClass.AddFlowMethod(GetterMethodName(), FieldType, b => {
					if (HasCustomType) {
						b.AppendLine("return ($) $[GetIndex(flow)];", FieldType, BGExtensionClassesFieldMeta.GetFieldPropertyName(FieldName));
					}
					else {
						b.AppendLine("return $[GetIndex(flow)];", BGExtensionClassesFieldMeta.GetFieldPropertyName(FieldName));
					}
				});
			}
		}

		
		/// <summary>
		/// Carries the UnitCategory value written on the generated class.
		/// </summary>
		public class BuildContext {
			public readonly string Category;
			public BuildContext(string category) {
				Category = category;
			}
		}

		public interface CustomProcessorI {
			void Definition(BGBoltV1 bolt, BGCodeGenBuilder.BuilderI builderI);
			void Build(BGBoltV1 bolt);
		}
	}
}
