// Stand-in for the WriteableBitmapEx library, which no registry here serves: reading and writing
// single pixels of a WPF writeable bitmap and converting an image to a premultiplied BGRA32
// writeable bitmap, which is what the shape and pattern element image imports call.
namespace System.Windows.Media.Imaging
{
    /// <summary>
    /// Single pixel access on a writeable bitmap of 32 bits per pixel (BGRA or premultiplied BGRA,
    /// as <see cref="BitmapFactory.ConvertToPbgra32Format"/> gives).
    /// </summary>
    public static class WriteableBitmapExtensions
    {
        /// <summary>
        /// The colour of the pixel at (x, y); a premultiplied pixel is returned with its colour
        /// channels divided by its alpha.
        /// </summary>
        public static Color GetPixel(this WriteableBitmap bmp, int x, int y)
        {
            var pixel = new byte[4];
            bmp.CopyPixels(new Int32Rect(x, y, 1, 1), pixel, 4, 0);
            byte a = pixel[3];
            if (bmp.Format == PixelFormats.Pbgra32 && a != 0 && a != 255)
            {
                return Color.FromArgb(a, (byte)(pixel[2] * 255 / a), (byte)(pixel[1] * 255 / a), (byte)(pixel[0] * 255 / a));
            }

            return Color.FromArgb(a, pixel[2], pixel[1], pixel[0]);
        }

        /// <summary>
        /// Sets the pixel at (x, y) to the colour (premultiplied for a premultiplied bitmap).
        /// </summary>
        public static void SetPixel(this WriteableBitmap bmp, int x, int y, Color color)
        {
            byte r = color.R, g = color.G, b = color.B;
            if (bmp.Format == PixelFormats.Pbgra32 && color.A != 255)
            {
                r = (byte)(r * color.A / 255);
                g = (byte)(g * color.A / 255);
                b = (byte)(b * color.A / 255);
            }

            bmp.WritePixels(new Int32Rect(x, y, 1, 1), new[] { b, g, r, color.A }, 4, 0);
        }
    }

    /// <summary>
    /// Creates writeable bitmaps.
    /// </summary>
    public static class BitmapFactory
    {
        /// <summary>
        /// A writeable copy of the image in premultiplied BGRA32 (the image itself when it already
        /// is one).
        /// </summary>
        public static WriteableBitmap ConvertToPbgra32Format(BitmapSource source)
        {
            if (source is WriteableBitmap writeable && source.Format == PixelFormats.Pbgra32)
            {
                return writeable;
            }

            return new WriteableBitmap(source.Format == PixelFormats.Pbgra32
                ? source
                : new FormatConvertedBitmap(source, PixelFormats.Pbgra32, null, 0));
        }
    }
}
