/*
 * Turns image bytes and brushes into frozen WPF bitmaps, GDI+ bitmaps and cursors. A brush is
 * painted into a RenderTargetBitmap at the screen's DPI and converted to a System.Drawing bitmap.
 * That bitmap's icon handle is wrapped in WpfCursorFromBitmap, so the WPF Cursor owns the native
 * handle and frees it through DestroyIcon when released.
 */
namespace Phx.Components.UI.BasicControls.Extensions;

using System;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ActiproSoftware.Windows.Media;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Extensions.UI;
using Brushes = System.Windows.Media.Brushes;
using Cursor = System.Windows.Input.Cursor;
using Cursors = System.Windows.Input.Cursors;
using Image = System.Drawing.Image;
using PixelFormat = System.Windows.Media.PixelFormat;

public static class BrushExtension
{
    /// <summary>
    /// creates a <see cref="ImageSource"/> <see cref="System.Windows.Media.Imaging.BitmapImage"/> based on a
    /// <see cref="System.Byte"/> array of an image.
    /// </summary>
    /// <remarks>
    /// In this case the complete byte array is within the source code embedded as resource.
    /// </remarks>
    /// <param name="byteStream">Embedded <see cref="System.Byte"/> array of an image.</param>
    /// <returns>
    /// A <see cref="ImageSource"/> <see cref="System.Windows.Media.Imaging.BitmapImage"/>.
    /// </returns>
    public static ImageSource ToImageSource(this byte[] byteStream)
    {
        BitmapImage returnValue = new();

        using MemoryStream tempStream = new(byteStream);
        returnValue.BeginInit();
        // OnLoad makes EndInit read the whole stream into memory, so the image stays valid after
        // the using statement disposes tempStream when the method returns.
        returnValue.CacheOption = BitmapCacheOption.OnLoad;
        returnValue.StreamSource = tempStream;
        returnValue.EndInit();

        // The Actipro provider is attached before freezing, because a frozen object no longer
        // accepts property changes.
        ImageProvider.SetProvider(returnValue, ImageProviders.NonDefaultImageProvider);

        // Freezing makes the image immutable, so it can be shared across threads.
        returnValue.Freeze();
        return returnValue;
    }

    public static BitmapSource CreateBitmap(this Brush brush, int xpos, int ypos, bool freeze = true)
    {
        // xpos and ypos are the bitmap's pixel width and height, not a position. The whole area is
        // filled with the brush, so 32 and 32 give a 32x32 swatch.
        RenderTargetBitmap target = new(xpos, ypos, ScreenInformation.RawDpiX, ScreenInformation.RawDpiY, PixelFormats.Default);
        DrawingVisual visual = new();

        using (DrawingContext tempContext = visual.RenderOpen())
        {
            tempContext.DrawRectangle(brush, null, new Rect(0, 0, xpos, ypos));
        }

        target.Render(visual);

        if (freeze)
        {
            target.Freeze();
        }

        return target;
    }

    public static System.Drawing.Bitmap CreateWin32Bitmap(this Brush brush, int xpos, int ypos) => CreateBitmap(brush, xpos, ypos).GetBitmap();

    public static Cursor CreateCursor(this Brush brush, int xpos, int ypos) => WpfCursorFromBitmap.CreateCursor(brush.CreateWin32Bitmap(xpos, ypos));
}

public class WpfCursorFromBitmap : SafeHandle
{
    protected WpfCursorFromBitmap(System.Drawing.Bitmap cursorBitmap)
        : base(new IntPtr(-1), true) => handle = cursorBitmap.GetHicon();

    public override bool IsInvalid => handle == new IntPtr(-1);

    [DllImport("user32", PreserveSig = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2020:MarkReliabilityAttributesCorrectly", Justification = "API not found.")]
    private static extern bool DestroyIcon(IntPtr hIcon);

    public static Cursor CreateCursor(System.Drawing.Bitmap cursorBitmap) => CursorInteropHelper.Create(new WpfCursorFromBitmap(cursorBitmap));

    public static Cursor CreateCursor(BitmapSource cursorBitmap) => CreateCursor(cursorBitmap.GetBitmap(0, 0, 3, 3));

    /// <summary>
    /// The SafeHandle machinery calls this when the owning Cursor releases the handle. Resetting
    /// the handle to -1 afterwards makes IsInvalid report true.
    /// </summary>
    protected override bool ReleaseHandle()
    {
        bool returnValue = DestroyIcon(handle);
        handle = new IntPtr(-1);
        return returnValue;
    }
}
