/*
 * Serializable base holding the generator class, class and field name prefixes, and a package
 * name.
 */
using System;
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{
    [Serializable]
    public class BGCodeGenModel
    {
        public string GeneratorClass;
        public string ClassesNamePrefix;
        public string FieldsNamePrefix;
        public string Package;
    }
}
