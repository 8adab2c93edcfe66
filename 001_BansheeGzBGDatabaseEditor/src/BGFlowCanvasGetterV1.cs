/*
 * Shared base for nodes that read one entity located by the subclass's locator. The constructor
 * adds a field and a getter method per meta field, plus __getEntity and __getExists methods that
 * each take the locator's key parameter. The definition then emits, in order: the key input,
 * subclass-specific outputs, the _Entity and _Exists outputs, and one output per field. Each
 * output calls those methods with the key input.
 */
using BansheeGz.BGDatabase.Editor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public abstract class BGFlowCanvasGetterV1 : BGFlowCanvasMetaAV1
    {
        protected const string EntityName = "_Entity", EntityGetMethod = "__getEntity", ExistsName = "_Exists", ExistsGetMethod = "__getExists", GetIdMethod = "GetId";


        protected BGFlowCanvasGetterV1(BuildContext context, string postfix) : base(context, postfix)
        {
            ForEachField(processor => processor.AddField());
            ForEachField(processor => processor.AddGetterMethod(Locator));

            //entity
            Locator.AddMethodWithKeyParameter(this, EntityGetMethod, typeof(BGEntity).FullName, b =>
            {
                // KeyParameterToIndex turns the key parameter into an index expression. Index
                // lookups use the raw input value; id and name lookups use a GetIndex call.
                b.AppendLine("return $.GetEntity($);", "MetaDefault", Locator.KeyParameterToIndex());
            });
            Locator.AddMethodWithKeyParameter(this, ExistsGetMethod, typeof(bool).FullName, b =>
            {
                Locator.ExistMethod(b);
            });
        }

        protected override void DefinitionMethodInternal(BGCodeGenBuilder.BuilderI b)
        {
            base.DefinitionMethodInternal(b);

            AdditionalDefinitionMethod(b);
            var locator = Locator;
            NewOutputWithRequirement(b, EntityName, typeof(BGEntity).FullName, Locator.FunctionWithKeyParameter(EntityGetMethod));
            NewOutputWithRequirement(b, ExistsName, typeof(bool).FullName, Locator.FunctionWithKeyParameter(ExistsGetMethod));
            ForEachField(processor => processor.NewOutput(b, locator));
        }

        protected abstract void AdditionalDefinitionMethod(BGCodeGenBuilder.BuilderI b);

        protected void AddGetIdMethod()
        {
            Locator.AddMethodWithKeyParameter(this, GetIdMethod, "string", b => b.AppendLine("return $.GetEntity($).Id.ToString();", "MetaDefault", Locator.KeyParameterToIndex()));
        }

        
        /// <summary>
        /// Forwards to NewOutput with the same arguments.
        /// </summary>
        protected static void NewOutputWithRequirement(BGCodeGenBuilder.BuilderI b, string name, string type,
            string methodName)
        {
            NewOutput(b,name,type,methodName);
        }
    }
}
