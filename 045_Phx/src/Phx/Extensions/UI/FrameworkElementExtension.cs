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
            // Width and Height are cast, not ActualWidth/ActualHeight, so an element with no
            // explicit size gives NaN here and the bitmap size is not usable. Fractions are
            // truncated, e.g. 100.7 becomes 100.
            RenderTargetBitmap Image = new((int)controlToRender.Width, (int)controlToRender.Height, ScreenInformation.RawDpiX, ScreenInformation.RawDpiY, PixelFormats.Default);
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
