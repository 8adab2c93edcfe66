using System;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Base attribute for the pluggable classes of the database (table types, field types, loaders,
    /// add-ons, jobs...). Name is the display name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class BGAttribute : Attribute
    {
        public string Name;

        /// <summary>
        /// Full name of the editor class that manages the described class (field, table and add-on descriptors)
        /// </summary>
        public string ManagerType;

        /// <summary>
        /// Display name of the class from its BGAttribute (null if the class has none)
        /// </summary>
        public static string GetName(Type type)
        {
            if (type == null) return null;
            var attribute = BGUtil.GetAttribute<BGAttribute>(type, false);
            return attribute == null ? null : attribute.Name;
        }
    }
}
