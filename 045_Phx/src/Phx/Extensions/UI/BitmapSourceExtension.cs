/*
 * Converts between WPF BitmapSource images and GDI+ Bitmap objects, and adds helpers to load,
 * save, scale and composite images. GetBitmap copies raw pixel rows from a BitmapSource into a
 * locked Bitmap buffer, optionally inside a margin. CreateFromBitmap goes the other way by
 * round-tripping the image through PNG in memory. The OverlayImage overloads share one pattern:
 * validate the inputs, draw the base image and the overlay into a DrawingVisual, then render that
 * visual into a RenderTargetBitmap sized from ScreenInformation DPI. The geometry overload wraps
 * its drawing in a brush and delegates to the brush overload. No state is kept between calls.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using Phx.Components.Infrastructure;

namespace Phx.Extensions.UI
{
    /// <summary>
    /// Extension methods to convert <see cref="BitmapSource" /> to <see cref="Bitmap" />
    /// </summary>
    public static class BitmapSourceExtension
    {
        /// <summary>
        /// Gets the bitmap from the specified <see cref="BitmapSource"/>.
        /// </summary>
        /// <param name="bitmapSource">The bitmap source.</param>
        public static Bitmap GetBitmap(this BitmapSource bitmapSource)
        {
            // The Bitmap gets the source's pixel size and the GDI+ default 32-bit ARGB format.
            // CopyPixels writes raw bytes without converting them, so the source is expected to
            // have a matching 4-byte-per-pixel layout.
            var bitmap = new Bitmap(bitmapSource.PixelWidth, bitmapSource.PixelHeight);
            BitmapData data = bitmap.LockBits(new Rectangle(System.Drawing.Point.Empty, bitmap.Size), ImageLockMode.WriteOnly, bitmap.PixelFormat);
            // Int32Rect.Empty copies the whole source. The buffer size passed is Height times
            // Stride, which is the full locked area, and the Bitmap's own stride sets the row
            // pitch.
            bitmapSource.CopyPixels(Int32Rect.Empty, data.Scan0, data.Height * data.Stride, data.Stride);
            // UnlockBits must follow the copy so GDI+ commits the written pixels before the Bitmap
            // is returned.
            bitmap.UnlockBits(data);

            return bitmap;
        }

        /// <summary>
        /// Copies the source into a larger Bitmap, leaving the given number of columns and rows
        /// around it. Example: a 10x10 source with every margin set to 2 gives a 14x14 Bitmap with
        /// a stride of 56 bytes, so copying starts 2 x 56 + 2 x 4 = 120 bytes into the buffer.
        /// </summary>
        public static Bitmap GetBitmap(this BitmapSource bitmapSource, int left, int top, int right, int bottom)
        {
            var bitmap = new Bitmap(bitmapSource.PixelWidth + left + right, bitmapSource.PixelHeight + top + bottom);
            BitmapData data = bitmap.LockBits(new Rectangle(System.Drawing.Point.Empty, bitmap.Size), ImageLockMode.WriteOnly, bitmap.PixelFormat);
            // Starting the destination at the offset row and column, while keeping the target
            // stride, places each source row inside its padded row. The size shrinks by the
            // skipped bytes so the copy stays within the locked buffer. The 4 is the number of
            // bytes per pixel.
            bitmapSource.CopyPixels(Int32Rect.Empty, data.Scan0 + top * data.Stride + left * 4, (data.Height - top) * data.Stride - left * 4, data.Stride);
            bitmap.UnlockBits(data);

            return bitmap;
        }

        /// <summary>
        /// Encodes the image as a single-frame PNG. File.Create replaces any existing file at that
        /// path, and the using block closes the stream once Save returns.
        /// </summary>
        public static void SaveToFile(this BitmapSource bitmapSource, string fileName)
        {
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmapSource));

            using (Stream stream = File.Create(fileName))
            {
                encoder.Save(stream);
            }
        }

        /// <summary>
        /// Loads an image and transforms to a sized <see cref="BitmapSource"/>
        /// </summary>
        /// <param name="fileName">Filename of Image to load</param>
        /// <param name="decodePixelWidth">Pixel width as source bitmap</param>
        /// <param name="decodePixelHeight">Pixel height as source bitmap</param>
        /// <returns>A sized <see cref="BitmapSource"/></returns>
        public static BitmapSource LoadSizedImage(string fileName, int decodePixelWidth, int decodePixelHeight)
        {
            // The image is decoded from an in-memory copy of the file bytes, so ReadAllBytes has
            // already closed the file before decoding starts.
            var bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            // A zero or negative size leaves that decode dimension unset, so it comes from the
            // file. Setting only one of the two lets WPF keep the aspect ratio.
            if (decodePixelWidth > 0)
            {
                bitmapImage.DecodePixelWidth = decodePixelWidth;
            }

            if (decodePixelHeight > 0)
            {
                bitmapImage.DecodePixelHeight = decodePixelHeight;
            }

            bitmapImage.StreamSource = new MemoryStream(File.ReadAllBytes(fileName));
            bitmapImage.CreateOptions = BitmapCreateOptions.None;
            bitmapImage.CacheOption = BitmapCacheOption.Default;
            // All properties must be set between BeginInit and EndInit, because EndInit starts
            // decoding with whatever values are set at that point.
            bitmapImage.EndInit();

            return bitmapImage;
        }

        /// <summary>
        /// Converts a GDI+ Bitmap to a WPF image by saving it as PNG into memory and decoding that
        /// stream. A null bitmap yields null.
        /// </summary>
        public static BitmapSource CreateFromBitmap(this BitmapSource dummy, Bitmap bitmap)
        {
            BitmapSource source;
            if (bitmap != null)
            {
                using (var memoryStream = new MemoryStream())
                {
                    bitmap.Save(memoryStream, ImageFormat.Png);
                    // Save leaves the stream position at the end, so the stream is rewound before
                    // the decoder reads it.
                    memoryStream.Position = 0;
                    var bitmapImage = new BitmapImage();
                    bitmapImage.BeginInit();
                    bitmapImage.StreamSource = memoryStream;
                    // OnLoad decodes the whole image during EndInit. This is required because the
                    // memory stream is disposed when the using block ends.
                    bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                    bitmapImage.EndInit();
                    source = bitmapImage;
                }
            }
            else
            {
                source = null;
            }

            return source;
        }

        /// <summary>
        /// Overlays an image in a specified target rectangle on top (useful i.e. for overlaying watermarks).
        /// </summary>
        /// <param name="baseImage">BaseImage.</param>
        /// <param name="overlayImageSource">OverlayImage</param>
        /// <param name="targetRect">Target Rectangle - overlayImage is rendered to this location on the top of baseImage</param>
        /// <returns>a non-editable <see cref="BitmapSource" /> rendered from composition (Rendering is resource intensive, call only when really necessary)</returns>
        public static BitmapSource OverlayImage(this BitmapSource baseImage, BitmapSource overlayImageSource, Rect targetRect)
        {
            if (baseImage == null)
            {
                throw new ArgumentNullException("baseImage");
            }

            if (overlayImageSource == null)
            {
                throw new ArgumentNullException("overlayImageSource");
            }

            // Width and Height are device-independent units, so targetRect must be given in the
            // same units and must lie fully inside the base image.
            if (!new Rect(0, 0, baseImage.Width, baseImage.Height).Contains(targetRect))
            {
                throw new InvalidOperationException("The Target Rectangle is not fully contained in the Image");
            }

            // The base image is drawn first at its full size and the overlay second, so the
            // overlay paints on top. Close ends recording; until it is called the visual holds no
            // content to render.
            var drawingVisual = new DrawingVisual();
            DrawingContext drawingContext = drawingVisual.RenderOpen();
            drawingContext.DrawImage(baseImage, new Rect(0, 0, baseImage.Width, baseImage.Height));
            drawingContext.DrawImage(overlayImageSource, targetRect);
            drawingContext.Close();

            // The output size converts the DIU size to whole pixels at screen DPI, so images whose
            // DPI differs from the screen are rescaled.
            var renderBitmap = new RenderTargetBitmap((int)Math.Ceiling(baseImage.Width * Components.Infrastructure.ScreenInformation.RawDpiX / 96.0), (int)Math.Ceiling(baseImage.Height * Components.Infrastructure.ScreenInformation.RawDpiY / 96.0), Components.Infrastructure.ScreenInformation.RawDpiX, Components.Infrastructure.ScreenInformation.RawDpiY, PixelFormats.Pbgra32);
            // Example of the sizing: a base image 100 units wide on a 144 DPI screen becomes
            // ceil(100 x 144 / 96) = 150 pixels wide.
            renderBitmap.Render(drawingVisual);

            // Render has rasterized the visual into renderBitmap; the WriteableBitmap is built
            // from those rendered pixels.
            return new WriteableBitmap(renderBitmap);
        }

        /// <summary>
        /// Wraps the geometry in a DrawingGroup inside a DrawingBrush and delegates to the brush
        /// overload, which repeats the null and bounds checks.
        /// </summary>
        public static BitmapSource OverlayImage(this BitmapSource baseImage, GeometryDrawing overlayDrawing, Rect targetRect)
        {
            if (baseImage == null)
            {
                throw new ArgumentNullException("baseImage");
            }

            if (overlayDrawing == null)
            {
                throw new ArgumentNullException("overlayDrawing");
            }

            if (!new Rect(0, 0, baseImage.Width, baseImage.Height).Contains(targetRect))
            {
                throw new InvalidOperationException("The Target Rectangle is not fully contained in the Image");
            }

            var drawingBrush = new DrawingBrush();

            // Create a drawing group.
            var drawingGroup = new DrawingGroup();

            // Add the geometry drawing to the drawing group.
            drawingGroup.Children.Add(overlayDrawing);

            // Set the drawing brush's drawing to the drawing group.
            drawingBrush.Drawing = drawingGroup;

            return OverlayImage(baseImage, drawingBrush, targetRect);
        }

        /// <summary>
        /// Fills targetRect with the brush on top of the base image instead of drawing a second
        /// bitmap. Recording, sizing and rendering otherwise match the BitmapSource overlay.
        /// </summary>
        public static BitmapSource OverlayImage(this BitmapSource baseImage, DrawingBrush overlayBrush, Rect targetRect)
        {
            if (baseImage == null)
            {
                throw new ArgumentNullException("baseImage");
            }

            if (overlayBrush == null)
            {
                throw new ArgumentNullException("overlayBrush");
            }

            if (!new Rect(0, 0, baseImage.Width, baseImage.Height).Contains(targetRect))
            {
                throw new InvalidOperationException("The Target Rectangle is not fully contained in the Image");
            }

            var drawingVisual = new DrawingVisual();
            DrawingContext drawingContext = drawingVisual.RenderOpen();
            drawingContext.DrawImage(baseImage, new Rect(0, 0, baseImage.Width, baseImage.Height));

            // A null pen draws no outline, so only the brush content appears inside targetRect.
            drawingContext.DrawRectangle(overlayBrush, null, targetRect);

            drawingContext.Close();

            // Output pixel size and DPI come from ScreenInformation in the same way as in the
            // BitmapSource overlay.
            var renderBitmap = new RenderTargetBitmap((int)Math.Ceiling(baseImage.Width * Components.Infrastructure.ScreenInformation.RawDpiX / 96.0), (int)Math.Ceiling(baseImage.Height * Components.Infrastructure.ScreenInformation.RawDpiY / 96.0), Components.Infrastructure.ScreenInformation.RawDpiX, Components.Infrastructure.ScreenInformation.RawDpiY, PixelFormats.Pbgra32);
            renderBitmap.Render(drawingVisual);

            return new WriteableBitmap(renderBitmap);
        }

        /// <summary>
        /// Width and height are in device-independent units, the same as bitmapSource.Width and
        /// Height. Values below 1 are rejected.
        /// </summary>
        public static BitmapSource Resize(this BitmapSource bitmapSource, double width, double height)
        {
            if (bitmapSource == null)
            {
                throw new ArgumentNullException("bitmapSource");
            }

            if (width < 1)
            {
                throw new ArgumentOutOfRangeException("width");
            }

            if (height < 1)
            {
                throw new ArgumentOutOfRangeException("height");
            }

            // The scale factors are target size over source size, so 200 wide to 100 gives 0.5.
            // The origin at 0,0 keeps the result anchored at the top-left.
            return new TransformedBitmap(bitmapSource, new ScaleTransform(width / bitmapSource.Width, height / bitmapSource.Height, 0, 0));
        }
    }
}
