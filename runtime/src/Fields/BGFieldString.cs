/*
 * Declares two concrete string field kinds, one for one-line strings and one for multi-line text,
 * that add only constructors. Storage, text conversion and binary reading and writing all come
 * from BGFieldStringA.
 */
namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Field holding one-line strings
    /// </summary>
    [BGField.FieldDescriptor(Name = "string", Folder = "Primitives", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerString")]
    public class BGFieldString : BGFieldStringA
    {
        public BGFieldString(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldString(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }
    }

    /// <summary>
    /// Field holding multi-line text
    /// </summary>
    [BGField.FieldDescriptor(Name = "text", Folder = "Primitives", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerText")]
    public class BGFieldText : BGFieldStringA
    {
        public BGFieldText(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldText(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }
    }
}
