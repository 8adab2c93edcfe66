using System;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// 128-bit identifier of every database object (table, field, row, key, index, view).
    /// Stored as two unsigned longs; its string form is the short form (its 16 bytes in base64 without padding, 22 chars);
    /// the Guid form is read too.
    /// </summary>
    [Serializable]
    public struct BGId : IEquatable<BGId>, IComparable<BGId>
    {
        public static readonly BGId Empty = new BGId(0UL, 0UL);

        private readonly ulong a;
        private readonly ulong b;

        public ulong A => a;
        public ulong B => b;

        public bool IsEmpty => a == 0 && b == 0;

        /// <summary>
        /// New unique id
        /// </summary>
        public static BGId NewId => new BGId(Guid.NewGuid());

        public BGId(ulong a, ulong b)
        {
            this.a = a;
            this.b = b;
        }

        public BGId(Guid guid) : this(guid.ToByteArray())
        {
        }

        public BGId(byte[] bytes) : this(bytes, 0)
        {
        }

        public BGId(byte[] bytes, int offset)
        {
            if (bytes == null || bytes.Length < offset + 16) throw new BGException("Can not create id: 16 bytes are required");
            a = BitConverter.ToUInt64(bytes, offset);
            b = BitConverter.ToUInt64(bytes, offset + 8);
        }

        /// <summary>
        /// Parses the string form; throws if the value is not an id.
        /// </summary>
        public BGId(string value) : this(ParseGuid(value))
        {
        }

        private static Guid ParseGuid(string value)
        {
            if (!TryParseGuid(value, out var guid)) throw new BGException("Can not parse id from string: $", value);
            return guid;
        }

        /// <summary>
        /// The Guid form or the short form (22 chars: the 16 bytes in base64 without padding, as the editor's fixed ids are written)
        /// </summary>
        private static bool TryParseGuid(string value, out Guid guid)
        {
            guid = Guid.Empty;
            if (string.IsNullOrEmpty(value)) return false;
            value = value.Trim();
            if (Guid.TryParse(value, out guid)) return true;
            if (value.Length != 22) return false;
            var bytes = new byte[16];
            if (!Convert.TryFromBase64String(value + "==", bytes, out var written) || written != 16) return false;
            guid = new Guid(bytes);
            return true;
        }

        /// <summary>
        /// The id of the string form; Empty if the value is null, empty or not an id (the editor's callers test IsEmpty)
        /// </summary>
        public static BGId Parse(string value) => TryParse(value, out var id) ? id : Empty;

        public static bool TryParse(string value, out BGId id)
        {
            if (TryParseGuid(value, out var guid))
            {
                id = new BGId(guid);
                return true;
            }

            id = Empty;
            return false;
        }

        /// <summary>
        /// The two halves of the id (for generated code: new BGId(part1, part2))
        /// </summary>
        public void ToULongKeys(out ulong part1, out ulong part2)
        {
            part1 = a;
            part2 = b;
        }

        public byte[] ToByteArray()
        {
            var bytes = new byte[16];
            BitConverter.TryWriteBytes(new Span<byte>(bytes, 0, 8), a);
            BitConverter.TryWriteBytes(new Span<byte>(bytes, 8, 8), b);
            return bytes;
        }

        public Guid ToGuid() => new Guid(ToByteArray());

        public override string ToString() => Convert.ToBase64String(ToByteArray()).Substring(0, 22);

        public bool Equals(BGId other) => a == other.a && b == other.b;

        public override bool Equals(object obj) => obj is BGId other && Equals(other);

        public override int GetHashCode() => a.GetHashCode() * 397 ^ b.GetHashCode();

        public int CompareTo(BGId other)
        {
            var result = a.CompareTo(other.a);
            return result != 0 ? result : b.CompareTo(other.b);
        }

        public static bool operator ==(BGId left, BGId right) => left.Equals(right);
        public static bool operator !=(BGId left, BGId right) => !left.Equals(right);
    }
}
