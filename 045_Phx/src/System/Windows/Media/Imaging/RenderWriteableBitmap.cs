using System.Windows.Media.Imaging;
using JetBrains.Annotations;
using Phx;
using Phx.Components.Infrastructure;
using System.Diagnostics;

namespace System.Windows.Media.Imaging;
public static class RenderWriteableBitmap
{

    /// <summary>
    /// to avoid d3d 2GB memeory leak
    /// </summary>
    static RenderTargetBitmap? bitmap;

    [ThreadSafe]
    [NotNull]
    /// <summary>
    /// use RenderTargetBitmap to render a visual to a bitmap and return it.
    /// !Note: to avoid a d3d memory leak, we only use the RenderTargetBitmap to render to a 
    /// WriteableBitmap and return it.
    /// </summary>
    public static BitmapSource Render([NotNull] Visual visual, int width, int height)
    {
        // The shared target is a dispatcher object, so callers off the UI thread get their own
        // RenderTargetBitmap.
        if (ApplicationSettings.UIDispatcher == null || !ApplicationSettings.UIDispatcher.CheckAccess()) {
            Trace.WriteLine("RenderWriteableBitmap.Render called async -> gdi resource critical");
            RenderTargetBitmap tmpBmp = new RenderTargetBitmap(width, height, ScreenInformation.RawDpiX, ScreenInformation.RawDpiY, System.Windows.Media.PixelFormats.Pbgra32);
            tmpBmp.Render(visual);
            return tmpBmp;
        }

        // Created at 1280x1280, or larger when a request does not fit, and reused while requests
        // fit inside it.
        if (bitmap == null || bitmap.PixelWidth < width || bitmap.PixelHeight < height)
            bitmap = new RenderTargetBitmap(Math.Max(1280, width), Math.Max(1280, height), ScreenInformation.RawDpiX, ScreenInformation.RawDpiY, System.Windows.Media.PixelFormats.Pbgra32);

        var tmp = new WriteableBitmap(width, height, ScreenInformation.RawDpiX, ScreenInformation.RawDpiY, System.Windows.Media.PixelFormats.Pbgra32, null);

        // Pbgra32 has 4 bytes per pixel; 100x50 gives stride 400 and a 20000-byte buffer.
        var pix = bitmap.Format.BitsPerPixel / 8;

        lock (bitmap) {
            // Clearing first keeps pixels of an earlier visual out of the copy.
            bitmap.Clear();
            bitmap.Render(visual);

            var tempBuffer = new byte[width * height * pix];
            bitmap.CopyPixels(new Int32Rect(0, 0, width, height), tempBuffer, width * pix, 0);
            tmp.WritePixels(new Int32Rect(0, 0, width, height), tempBuffer, width * pix, 0);
        }
        return tmp;
    }
}
