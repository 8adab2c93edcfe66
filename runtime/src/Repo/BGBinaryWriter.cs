/*
 * Turns values into bytes in memory and parses them back using a read cursor. BGBinaryWriter
 * appends values through a BinaryWriter over a MemoryStream, and ToArray returns the result.
 * BGBinaryReader walks a byte array or segment and checks bounds before each read. Strings, byte
 * arrays and lists share one layout: a 4-byte int count, with -1 meaning null, followed by the
 * payload. The format carries no type tags, so the reader must call Read methods in the same order
 * and with the same types the writer used.
 */
using System;
using System.IO;
using System.Text;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Writer of the database's binary format: little-endian numbers, length-prefixed strings and byte arrays.
    /// </summary>
    public class BGBinaryWriter : IDisposable
    {
        /// <summary>
        /// Grows as values are appended; the writer below owns it and writes into it.
        /// </summary>
        private readonly MemoryStream stream;
        private readonly BinaryWriter writer;

        public BGBinaryWriter()
        {
            stream = new MemoryStream();
            // The encoding only affects BinaryWriter's own string and char writes, which this
            // class never uses; AddString encodes the text itself.
            writer = new BinaryWriter(stream, Encoding.UTF8);
        }

        public void AddBool(bool value) => writer.Write(value);
        public void AddByte(byte value) => writer.Write(value);
        public void AddShort(short value) => writer.Write(value);
        public void AddInt(int value) => writer.Write(value);
        public void AddLong(long value) => writer.Write(value);
        public void AddFloat(float value) => writer.Write(value);
        public void AddDouble(double value) => writer.Write(value);
        public void AddDecimal(decimal value) => writer.Write(value);

        public void AddId(BGId id)
        {
            // Two values in a row; ReadId reads them back as two 8-byte ulongs.
            writer.Write(id.A);
            writer.Write(id.B);
        }

        /// <summary>
        /// Null-able string: -1 length for null
        /// </summary>
        public void AddString(string value)
        {
            if (value == null)
            {
                writer.Write(-1);
                return;
            }

            // The prefix is the UTF-8 byte count, not the character count: "é" gets a prefix of 2.
            // An empty string writes 0 and no bytes, and it reads back as "", not null.
            var bytes = Encoding.UTF8.GetBytes(value);
            // A plain 4-byte int, not BinaryWriter's 7-bit encoded length, so ReadString can parse
            // it with ReadInt.
            writer.Write(bytes.Length);
            writer.Write(bytes);
        }

        /// <summary>
        /// Null-able byte array: -1 length for null
        /// </summary>
        public void AddByteArray(byte[] value)
        {
            if (value == null)
            {
                writer.Write(-1);
                return;
            }

            writer.Write(value.Length);
            writer.Write(value);
        }

        public void AddByteArray(ArraySegment<byte> value)
        {
            // A default ArraySegment has a null Array, so it is written as null, the same as a
            // null byte[].
            if (value.Array == null)
            {
                writer.Write(-1);
                return;
            }

            writer.Write(value.Count);
            // Writes only the Count bytes starting at Offset, not the whole backing array.
            writer.Write(value.Array, value.Offset, value.Count);
        }

        /// <summary>
        /// Writes a count-prefixed list of items
        /// </summary>
        public void AddArray<T>(System.Collections.Generic.IList<T> list, Action<T> writeItem)
        {
            if (list == null)
            {
                writer.Write(-1);
                return;
            }

            writer.Write(list.Count);
            // writeItem must write each item exactly as the reader's readItem will read it back.
            foreach (var item in list) writeItem(item);
        }

        public byte[] ToArray()
        {
            // Pushes any buffered bytes into the stream before the copy is taken.
            writer.Flush();
            return stream.ToArray();
        }

        public void Dispose()
        {
            writer.Dispose();
        }
    }

    /// <summary>
    /// Reader of what BGBinaryWriter wrote
    /// </summary>
    public class BGBinaryReader
    {
        private readonly byte[] data;
        private int position;
        private readonly int end;

        public BGBinaryReader(byte[] data) : this(new ArraySegment<byte>(data))
        {
        }

        public BGBinaryReader(ArraySegment<byte> segment)
        {
            // A default segment gives an empty reader with end 0, so IsEnd is true at once. The
            // byte[] constructor throws on null, because ArraySegment rejects a null array.
            data = segment.Array ?? Array.Empty<byte>();
            // The position is an absolute index into data, not an index relative to the segment.
            position = segment.Offset;
            end = segment.Offset + segment.Count;
        }

        public bool IsEnd => position >= end;

        private void Need(int count)
        {
            // Example: with end 10 and position 8, ReadInt needs 4 bytes; 12 > 10, so it throws
            // and the position stays at 8.
            if (position + count > end) throw new BGException("Can not read binary data: unexpected end of data at position $", position);
        }

        public bool ReadBool()
        {
            Need(1);
            // Any nonzero byte reads as true.
            return data[position++] != 0;
        }

        public byte ReadByte()
        {
            Need(1);
            return data[position++];
        }

        public short ReadShort()
        {
            Need(2);
            var value = BitConverter.ToInt16(data, position);
            position += 2;
            return value;
        }

        public int ReadInt()
        {
            Need(4);
            var value = BitConverter.ToInt32(data, position);
            position += 4;
            return value;
        }

        public long ReadLong()
        {
            Need(8);
            var value = BitConverter.ToInt64(data, position);
            position += 8;
            return value;
        }

        public ulong ReadULong()
        {
            Need(8);
            var value = BitConverter.ToUInt64(data, position);
            position += 8;
            return value;
        }

        public float ReadFloat()
        {
            Need(4);
            var value = BitConverter.ToSingle(data, position);
            position += 4;
            return value;
        }

        public double ReadDouble()
        {
            Need(8);
            var value = BitConverter.ToDouble(data, position);
            position += 8;
            return value;
        }

        public decimal ReadDecimal()
        {
            var bits = new int[4];
            // Reads the four ints in the order the decimal(int[]) constructor expects: low, mid,
            // high, then flags.
            for (var i = 0; i < 4; i++) bits[i] = ReadInt();
            return new decimal(bits);
        }

        public BGId ReadId()
        {
            var a = ReadULong();
            var b = ReadULong();
            return new BGId(a, b);
        }

        public string ReadString()
        {
            var length = ReadInt();
            // A negative prefix (-1 from AddString) means null, and no payload follows.
            if (length < 0) return null;
            Need(length);
            var value = System.Text.Encoding.UTF8.GetString(data, position, length);
            position += length;
            return value;
        }

        public byte[] ReadByteArray()
        {
            // Reads through the segment and then copies it, so the result does not share memory
            // with data.
            var segment = ReadByteArraySegment();
            if (segment.Array == null) return null;
            var result = new byte[segment.Count];
            Buffer.BlockCopy(segment.Array, segment.Offset, result, 0, segment.Count);
            return result;
        }

        /// <summary>
        /// Byte array without copying (Array is null for a null array)
        /// </summary>
        public ArraySegment<byte> ReadByteArraySegment()
        {
            var length = ReadInt();
            if (length < 0) return default;
            Need(length);
            // Shares data without copying, so later changes to the source array show through the
            // segment.
            var segment = new ArraySegment<byte>(data, position, length);
            position += length;
            return segment;
        }

        /// <summary>
        /// Reads a count-prefixed list (null if written as null)
        /// </summary>
        public System.Collections.Generic.List<T> ReadArray<T>(Func<T> readItem)
        {
            var count = ReadInt();
            if (count < 0) return null;
            // A count of 0 gives an empty list rather than null; the list is pre-sized to count.
            var result = new System.Collections.Generic.List<T>(count);
            for (var i = 0; i < count; i++) result.Add(readItem());
            return result;
        }
    }
}
