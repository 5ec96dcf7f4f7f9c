namespace System.Windows.Media.Imaging
{
    /// <summary>
    /// A context on a writeable bitmap opened in a read/write mode, as GetBitmapContext creates it
    /// (written: declared nowhere; only its two constructors are called). Its owner decides when
    /// it ends.
    /// </summary>
    public readonly struct BitmapContext
    {
        private readonly WriteableBitmap writeableBitmap;
        private readonly ReadWriteMode mode;

        public BitmapContext(WriteableBitmap writeableBitmap)
            : this(writeableBitmap, ReadWriteMode.ReadWrite)
        {
        }

        public BitmapContext(WriteableBitmap writeableBitmap, ReadWriteMode mode)
        {
            this.writeableBitmap = writeableBitmap;
            this.mode = mode;
        }
    }
}
