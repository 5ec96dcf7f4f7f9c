namespace System.Windows.Media.Imaging;

/// <summary>
/// Helper class to provide extensions for a bitmap context
/// </summary>
public static class WriteableBitmapContextExtensions
{
    /// <summary>
    /// Gets the bitmap context for the specified writable bmp.
    /// </summary>
    /// <param name="bmp">The BMP.</param>
    /// <returns>the bmp context <see cref="BitmapContext"/></returns>
    public static BitmapContext GetBitmapContext(this WriteableBitmap bmp)
    {
        // BitmapContext is not created or disposed anywhere else here; the caller owns the
        // returned context and decides when it ends.
        return new BitmapContext(bmp);
    }

    /// <summary>
    /// Gets the bitmap context for the specified writable bmp.
    /// </summary>
    /// <param name="bmp">The BMP.</param>
    /// <param name="mode">The mode.</param>
    /// <returns>the bmp context <see cref="BitmapContext"/> <see cref="ReadWriteMode"/></returns>
    public static BitmapContext GetBitmapContext(this WriteableBitmap bmp, ReadWriteMode mode)
    {
        // Same as the overload above, but the mode is passed through to BitmapContext unchanged.
        return new BitmapContext(bmp, mode);
    }
}
