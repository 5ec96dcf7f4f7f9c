namespace Phx.Framework.Util
{
    /// <summary>
    /// The layouts of the native blocks that <see cref="System.Xml.Linq.YElement"/> holds through its
    /// shared pointer: a 16-byte block whose first 8 bytes are the handle of the element it points at
    /// (see <see cref="Phx.Framework.NativeCaller"/>, which makes and frees these blocks).
    /// </summary>
    public static class std
    {
        /// <summary>
        /// The 16-byte block of one shared pointer: the element's handle, then a word kept free.
        /// </summary>
        public struct DataBlock
        {
            public long Handle;
            public long Reserved;
        }

        /// <summary>
        /// The shared reference at the start of a <see cref="DataBlock"/>, as the release call takes it.
        /// </summary>
        public struct NativeNode
        {
            public long Handle;
        }
    }
}
