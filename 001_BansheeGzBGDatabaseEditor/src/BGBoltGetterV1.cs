/*
 * Shared base for getter units. It adds one output per meta field, plus an entity output and an
 * exists output. Every output depends on the GetIndex method that the base constructor registered
 * through the subclass's locator. DefinitionMethodInternal runs the base declarations, then the
 * subclass extras, then binds each output to its method and makes it require the locator input.
 */
namespace BansheeGz.BGDatabase.Editor
{
    public abstract class BGBoltGetterV1 : BGBoltMetaAV1
    {
        protected const string EntityName = "_Entity";
        protected const string EntityGetMethod = "__getEntity";
        protected const string ExistsName = "_Exists";
        protected const string ExistsGetMethod = "__getExists";

        protected const string GetIdMethod = "GetId";

        protected BGBoltGetterV1(BuildContext context,string postfix) : base(context, postfix)
        {
            // Three passes over the fields: backing fields, then output ports, then getter
            // methods.
            ForEachField(processor => processor.AddField());
            ForEachField(processor => processor.AddOutput());
            ForEachField(processor => processor.AddGetterMethod());

            AddOutput(EntityName);
            AddOutput(ExistsName);
             
            // GetIndex already exists here because the base constructor registered it through the
            // locator before this body runs.
            AddFlowMethod(EntityGetMethod, typeof(BGEntity).FullName, b => b.AppendLine("return $.GetEntity(GetIndex(flow));","MetaDefault"));

            // The locator is fetched when the lambda runs and emits an exists check that returns
            // false instead of throwing.
            AddFlowMethod(ExistsGetMethod,typeof(bool).FullName, b => Locator.ExistMethod(b));
            

        }

        protected abstract void AdditionalDefinitionMethod(BGCodeGenBuilder.BuilderI b);

        protected override void DefinitionMethodInternal(BGCodeGenBuilder.BuilderI b)
        {
            base.DefinitionMethodInternal(b);

            AdditionalDefinitionMethod(b);

            var locator = Locator;
            NewOutputWithRequirement(b, EntityName, typeof(BGEntity).FullName, EntityGetMethod, locator.FieldName);
            NewOutputWithRequirement(b,ExistsName, typeof(bool).FullName, ExistsGetMethod, locator.FieldName);
            
            ForEachField(processor =>
            {
                processor.NewOutput(b);
                // Each field output requires the locator input, the same as the entity and exists
                // outputs.
                Requirement(b, locator.FieldName, processor.FieldName);
                
            });
        }

        protected void AddGetIdMethod()
        {
            // Throws in the emitted code whenever GetIndex throws, because the index is resolved
            // first.
            AddFlowMethod(GetIdMethod, "string", b => b.AppendLine("return $.GetEntity(GetIndex(flow)).Id.ToString();","MetaDefault"));
        }
    }
}
