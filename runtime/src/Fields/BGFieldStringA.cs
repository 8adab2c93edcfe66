/*
 * Base for string-valued fields: the stored value is the string itself, so text conversion returns
 * its input unchanged, null included, and binary I/O goes straight to the writer's and reader's
 * string calls.
 */
namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Base of fields holding strings (string, text, row name)
    /// </summary>
    public abstract class BGFieldStringA : BGFieldStoredA<string>
    {
        protected BGFieldStringA(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        protected BGFieldStringA(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        public override bool CanBeUsedAsKey => true;

        public override string ValueToString(string value) => value;

        public override string ValueFromString(string value) => value;

        protected override void Write(BGBinaryWriter writer, string value) => writer.AddString(value);

        protected override string Read(BGBinaryReader reader) => reader.ReadString();
    }
}
