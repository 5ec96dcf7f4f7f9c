using Phx.Components.Infrastructure;

using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Phx.Extensions.UI
{
    public static class FrameworkElementExtension
    {
        private static readonly Action emptyDelegate = delegate { };

        public static RenderTargetBitmap ToImage(this FrameworkElement controlToRender)
        {
            // ActualWidth and ActualHeight are used, so an element sized by layout still has a
            // usable size, and they are scaled from DIPs to pixels at the screen DPI. Fractions are
            // truncated, e.g. 100.7 becomes 100.
            RenderTargetBitmap Image = new((int)(controlToRender.ActualWidth * ScreenInformation.RawDpiX / 96.0), (int)(controlToRender.ActualHeight * ScreenInformation.RawDpiY / 96.0), ScreenInformation.RawDpiX, ScreenInformation.RawDpiY, PixelFormats.Default);
            Image.Render(controlToRender);
            return Image;
        }

        public static void Refresh(this DispatcherObject uiElement)
        {
            // Invoking an empty delegate at Render priority blocks until the dispatcher has run
            // queued work at that priority and above, so pending layout and rendering happen
            // first.
            uiElement.Dispatcher.Invoke(DispatcherPriority.Render, emptyDelegate);
        }
    }
}
