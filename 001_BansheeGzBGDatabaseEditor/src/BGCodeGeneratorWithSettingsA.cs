/*
 * Derives generated names from a settings model. Class and field names receive the configured
 * prefix, and a null prefix leaves the name unchanged; for example, prefix "D" with meta "Item"
 * gives "DItem". The package comes straight from the settings. Input checks validate both the
 * field and class prefixes. Subclasses supply only the Settings model.
 */
using BansheeGz.BGDatabase;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public abstract class BGCodeGeneratorWithSettingsA : BGCodeGeneratorA
    {


        public abstract BGCodeGenModel Settings { get; }


        public override string GetMetaClass(BGMetaEntity meta)
        {
            return GetMetaClass(meta.Name);
        }

        public override string GetMetaClass(string metaName)
        {
            return Settings.ClassesNamePrefix == null ? metaName : Settings.ClassesNamePrefix + metaName;
        }

        public override string GetFieldName(BGField field)
        {
            return Settings.FieldsNamePrefix == null ? field.Name : Settings.FieldsNamePrefix + field.Name;
        }

        public override string GetPackage()
        {
            return Settings.Package;
        }

        public override void CheckInputErrors(bool batch, bool checkCrossErrors)
        {
            CheckPrefix("Field", Settings.FieldsNamePrefix);
            CheckPrefix("Class", Settings.ClassesNamePrefix);
        }
        
        
    }
}
