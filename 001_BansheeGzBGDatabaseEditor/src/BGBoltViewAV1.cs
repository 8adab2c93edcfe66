/*
 * Base for generated units backed by a view: each adds a BGEntity input named __entity and emits
 * its ValueInput in Definition, and subclasses read that entity from flow through GetEntity. view
 * is assigned after the base constructor returns, so subclass constructors and the later
 * Definition code can use it.
 */
namespace BansheeGz.BGDatabase.Editor {
	public abstract class BGBoltViewAV1 : BGBoltV1 {
		protected readonly BGMetaView view;

		protected static string entityFieldName = "__entity";
		protected string GetEntity => "flow.GetValue<BGEntity>(" + entityFieldName + ")";

		protected BGBoltViewAV1(BuildContext context) : base(context) {
			this.context = context;
			view =context.View;

			Extends = "Unit";
			AddInput(entityFieldName);
		}

		protected readonly BuildContext context;

		protected override void DefinitionMethodInternal(BGCodeGenBuilder.BuilderI b) {
			NewInput(b, entityFieldName, "BGEntity");
		}

		public new class BuildContext : BGBoltV1.BuildContext {
			public readonly BGMetaView View;
			public readonly System.Func<BGField, string> FieldNameProvider;
			public readonly System.Func<string, string> ClassNameProvider;

			public BuildContext(int version, BGMetaView view, System.Func<BGField, string> fieldNameProvider, System.Func<string, string> classNameProvider, string category) : base(category) {
				View = view;
				FieldNameProvider = fieldNameProvider;
				ClassNameProvider = classNameProvider;
			}
		}
	}
}
