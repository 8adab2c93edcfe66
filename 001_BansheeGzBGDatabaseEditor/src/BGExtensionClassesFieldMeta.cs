/*
 * Generates a public static property that lazily resolves a field object by its id and caches it
 * in a private static backing field. The getter returns the cached object or fetches it through
 * BGCodeGenUtils.GetField, passing a callback that resets the cache to null.
 */
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{
    //field meta object generation
    public class BGExtensionClassesFieldMeta : BGCodeGenClass.Property
    {
        /// <summary>
        /// Name becomes _Name. Other generators call this to reference the same property from their
        /// own code.
        /// </summary>
        public static string GetFieldPropertyName(string name)
        {
            return "_" + name;
        }

        public BGExtensionClassesFieldMeta(BGField field, string name)
        {
            IsPublic = true;
            IsStatic = true;
            ProperyName = GetFieldPropertyName(name);
            Type =field.GetType().FullName;

            var fieldName = "_ufle12jhs77_" + name;

            PreBuild = builder => builder.AppendLine("private static $ $;", Type, fieldName);

            Getter = builder =>
            {
                // The id is split into two ulong halves, emitted as UL literals that rebuild the
                // BGId in generated code.
                field.Id.ToULongKeys(out var part1, out var part2);
                builder.AppendLine(
                    "$ ?? ($ = BGCodeGenUtils.GetField<$>($, new BGId($UL, $UL), () => $ = null));", fieldName,
                    fieldName, Type, "MetaDefault", part1, part2, fieldName);
            };
        }
    }
}
