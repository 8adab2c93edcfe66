/*
 * Generates a unit with no control ports that outputs the entity's meta name, its index, its id as
 * text and the value of each field of the view's delegate meta. Each output gets a flow method
 * that returns its value. The emitted Definition ties every output to the __entity input with a
 * Requirement hint.
 */
namespace BansheeGz.BGDatabase.Editor {
	public class BGBoltViewGetV1 : BGBoltViewAV1 {
		private const string metaNameOutput = "_metaName";
		private const string metaNameMethod = "_getMetaName";

		private const string indexNameOutput = "_index";
		private const string indexNameMethod = "_getIndex";

		private const string idNameOutput = "_id";
		private const string idNameMethod = "_getId";

		public BGBoltViewGetV1(BuildContext context) : base(context) {

			ClassName = context.ClassNameProvider(view.Name) + "_Get";
			//method _Get<T>

			var getCustomType = new Method("_Get", "T", b => {
				// Emitted helper that every per-field getter calls to read a value by field name,
				// typed as that field's value type.
				b.AppendLine("return entity.Get<T>(name);", entityFieldName);
			}, new MethodArg("name", "string"),new MethodArg("entity", "BGEntity"));
			getCustomType.Add(new GenericParameter("T"));
			Add(getCustomType);

			//output of meta
			AddOutput(metaNameOutput);
			AddFlowMethod(metaNameMethod, "string", builder => {
				builder.AppendLine("return " + GetEntity + ".MetaName;");
			});

			//output of index
			AddOutput(indexNameOutput);
			AddFlowMethod(indexNameMethod, "int", builder => {
				builder.AppendLine("return " + GetEntity + ".Index;");
			});

			//output of id
			AddOutput(idNameOutput);
			AddFlowMethod(idNameMethod, "string", builder => {
				builder.AppendLine("return " + GetEntity + ".Id.ToString();");
			});

			//for each field
			view.DelegateMeta.ForEachField(field => {
				AddOutput(field.Name);
				AddFlowMethod(GetMethodName(field), field.ValueType.FullName, b => {
					// For a field hp of type System.Int32 this emits return
					// _Get<System.Int32>("hp", flow.GetValue<BGEntity>(__entity));.
					b.AppendLine("return _Get<" + field.ValueType.FullName + ">(\"" + field.Name + "\", " + GetEntity + ");");
				});
			});
		}

		private static string GetMethodName(BGField field) => "_get_" + field.Name;

		protected override void DefinitionMethodInternal(BGCodeGenBuilder.BuilderI b) {
			base.DefinitionMethodInternal(b);
			NewOutputWithRequirement(b, metaNameOutput, "string", metaNameMethod, entityFieldName);
			NewOutputWithRequirement(b, indexNameOutput, "int", indexNameMethod, entityFieldName);
			NewOutputWithRequirement(b, idNameOutput, "string", idNameMethod, entityFieldName);
			view.DelegateMeta.ForEachField(field => {
				NewOutputWithRequirement(b, field.Name, field.ValueType.FullName, GetMethodName(field), entityFieldName);
			});
		}
	}
}
