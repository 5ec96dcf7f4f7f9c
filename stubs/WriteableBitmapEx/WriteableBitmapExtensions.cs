// Stand-in for the WriteableBitmapEx library, which no registry here serves: reading and writing
// single pixels of a WPF writeable bitmap, converting an image to a premultiplied BGRA32
// writeable bitmap (the shape and pattern element image imports), and a blank bitmap with another
// bitmap drawn over it (the layout management dialog's screenshot).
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

        /// <summary>
        /// Draws the source rectangle of the source bitmap over the destination rectangle of this
        /// bitmap (both premultiplied BGRA32), scaled to it by nearest pixels and blended by the
        /// source's alpha; what falls outside this bitmap is cut off.
        /// </summary>
        public static void Blit(this WriteableBitmap bmp, Rect destRect, WriteableBitmap source, Rect sourceRect)
        {
            WriteableBitmap src = BitmapFactory.ConvertToPbgra32Format(source);
            int width = bmp.PixelWidth, height = bmp.PixelHeight;
            int srcWidth = src.PixelWidth, srcHeight = src.PixelHeight;
            var dest = new int[width * height];
            var pixels = new int[srcWidth * srcHeight];
            bmp.CopyPixels(dest, width * 4, 0);
            src.CopyPixels(pixels, srcWidth * 4, 0);
            int x0 = Math.Max(0, (int)destRect.X), y0 = Math.Max(0, (int)destRect.Y);
            int x1 = Math.Min(width, (int)(destRect.X + destRect.Width)), y1 = Math.Min(height, (int)(destRect.Y + destRect.Height));
            for (int y = y0; y < y1; y++)
            {
                int sy = (int)(sourceRect.Y + (y - destRect.Y) * sourceRect.Height / destRect.Height);
                for (int x = x0; x < x1; x++)
                {
                    int sx = (int)(sourceRect.X + (x - destRect.X) * sourceRect.Width / destRect.Width);
                    if (sx < 0 || sy < 0 || sx >= srcWidth || sy >= srcHeight)
                    {
                        continue;
                    }

                    uint s = (uint)pixels[sy * srcWidth + sx];
                    uint d = (uint)dest[y * width + x];
                    uint inverse = 255 - (s >> 24);
                    uint result = 0;
                    for (int shift = 0; shift < 32; shift += 8)
                    {
                        uint channel = ((s >> shift) & 0xFF) + ((d >> shift) & 0xFF) * inverse / 255;
                        result |= Math.Min(channel, 255u) << shift;
                    }

                    dest[y * width + x] = (int)result;
                }
            }

            bmp.WritePixels(new Int32Rect(0, 0, width, height), dest, width * 4, 0);
        }
    }

    /// <summary>
    /// Creates writeable bitmaps.
    /// </summary>
    public static class BitmapFactory
    {
        /// <summary>
        /// A new transparent premultiplied BGRA32 bitmap of the given size (96 dpi).
        /// </summary>
        public static WriteableBitmap New(int pixelWidth, int pixelHeight)
        {
            return new WriteableBitmap(pixelWidth, pixelHeight, 96, 96, PixelFormats.Pbgra32, null);
        }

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
