/*
 * Generates a unit with control ports whose Enter writes each connected input into the entity
 * taken from __entity; unconnected inputs leave their fields unchanged. Overriding EnterMethod is
 * what makes the base class add the control ports and the Enter method.
 */
using System;

namespace BansheeGz.BGDatabase.Editor {
	public class BGBoltViewSetV1 : BGBoltViewAV1 {
		public override Action<BGCodeGenBuilder.BuilderI> EnterMethod => Enter;

		public BGBoltViewSetV1(BuildContext context) : base(context) {
			ClassName = context.ClassNameProvider(view.Name) + "_Set";
			IterateFields(field => {
				AddInput(field.Name);
			});
		}

		protected override void DefinitionMethodInternal(BGCodeGenBuilder.BuilderI b) {
			base.DefinitionMethodInternal(b);
			IterateFields(field => {
				NewInput(b, field.Name, field.ValueType.FullName);
			});
		}

		private void Enter(BGCodeGenBuilder.BuilderI b) {
			b.AppendLine("var entity = " + GetEntity + ";");
			IterateFields(field => {
				b.AppendLine("if(" + field.Name + ".hasValidConnection) entity.Set<"+ field.ValueType.FullName + ">(\"" + field.Name + "\", flow.GetValue<"+ field.ValueType.FullName + ">(" + field.Name + "));");
			});
		}

		void IterateFields(Action<BGField> action) {
			// Shared by all three passes, so the declared inputs, their definitions and the Enter
			// writes cover the same non-ReadonlyFinal fields.
			view.DelegateMeta.ForEachField(action, field => !field.ReadonlyFinal);
		}
	}
}
