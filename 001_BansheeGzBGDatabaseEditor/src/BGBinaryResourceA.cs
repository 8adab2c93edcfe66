/*
 * Abstract base for a binary resource: it keeps an offset and a length, both fixed at
 * construction, and leaves the byte array to subclasses through Data.
 */
using BansheeGz.BGDatabase.Editor;

namespace BansheeGz.BGDatabase.Editor
{
    public abstract class BGBinaryResourceA
    {
        private readonly int offset;
        private readonly int length;

        public BGBinaryResourceA(int offset, int length)
        {
            this.offset = offset;
            this.length = length;
        }
        
        protected abstract byte[] Data { get; }
        
        public int Offset => offset;

        public int Length => length;
    }
}
