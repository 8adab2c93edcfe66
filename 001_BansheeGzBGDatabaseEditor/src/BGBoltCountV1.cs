/*
 * Defines a generated Visual Scripting unit named "Count" that reports how many entities a meta
 * holds. The constructor registers an int output and a flow method whose emitted body returns the
 * meta's CountEntities. The definition method then binds that output to the method, after the base
 * definition has been emitted.
 */
namespace BansheeGz.BGDatabase.Editor
{
    public class BGBoltCountV1 : BGBoltMetaAV1
    {
        public const string CountFieldName = "count";
        public const string CountMethodName = "Count";
        
    
        public BGBoltCountV1(BGBoltMetaAV1.BuildContext context) : base(context, "Count")
        {
            
            AddOutput(CountFieldName);
            AddFlowMethod(CountMethodName, "int", b =>
            {
                b.AppendLine("return $.CountEntities;", "MetaDefault");
            });
        }

        protected override void DefinitionMethodInternal(BGCodeGenBuilder.BuilderI b)
        {
            base.DefinitionMethodInternal(b);
            
            
            //content
            BGBoltV1.NewOutput(b, CountFieldName, "int", CountMethodName);
        }
    }
}
