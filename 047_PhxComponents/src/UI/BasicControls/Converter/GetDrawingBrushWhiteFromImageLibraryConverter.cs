/*
 * Loads the "_White" variant of an image name as a drawing brush from ImageLibrary, and falls back
 * to the name as given when the variant loads as null. In a light theme that brush is returned. In
 * a dark theme, BitmapSourceFromBrush rasterizes the brush at the screen's DPI,
 * ImageProvider.Default turns the bitmap into an image source, and the result is returned wrapped
 * in an ImageBrush. The single-value Convert takes the name from a string parameter before the
 * value. The multi-value Convert joins its non-null values into one string and passes it in as the
 * value.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ActiproSoftware.Windows.Media;
using ActiproSoftware.Windows.Themes;
using Phx.Components.Infrastructure;
using Brushes = System.Windows.Media.Brushes;

namespace Phx.Components.UI.BasicControls.Converter
{
    public class GetDrawingBrushWhiteFromImageLibraryConverter : MarkupExtension, IValueConverter, IMultiValueConverter
    {
        #region Methods

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        #endregion

        #region IValueConverter

        #region Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string s = parameter as string ?? value as string;
            if (s != null && s != string.Empty)
            {
                string newImagePath = s;
                // The last six characters are compared, so the name needs at least six.
                // "Edit_White" is kept as is, and "Edit24" becomes "Edit24_White".
                if (!String.Equals(s.Substring(s.Length - 6, 6), "_White"))
                {
                    newImagePath += "_White";
                }
                var img = ImageLibrary.LoadDrawingBrush(newImagePath);
                if (img == null)
                {
                    img = ImageLibrary.LoadDrawingBrush(s);
                }
                if (ThemeManager.IsDarkTheme(ThemeManager.CurrentTheme))
                {
                    var bitmapSource = BitmapSourceFromBrush(img);
                    if (bitmapSource == null)
                    {
                        // Null here means neither the "_White" variant nor the plain name loaded.
                        return null;
                    }
                    return new ImageBrush(ImageProvider.Default.GetImageSource(bitmapSource, new ImageProviderRequest()));
                }
                return img;
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion

        #endregion

        #region IMultiValueConverter

        #region Members

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length > 0)
            {
                // Example: {"Edit", null, "24"} joins to "Edit24". All-null input joins to an
                // empty string, which yields null.
                var convertString = values.Where(value => value != null).Aggregate(string.Empty, (current, value) => current + value);
                return Convert(convertString, null, null, null);
            }

            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion

        #endregion

        #region Helpers
        /// <summary>
        /// Draws the brush over a rectangle the size of its Viewbox into a Pbgra32
        /// RenderTargetBitmap of the same pixel size. Convert.ToInt32 rounds halves to even, so a
        /// width of 16.5 gives 16 and 17.5 gives 18.
        /// </summary>
        static BitmapSource BitmapSourceFromBrush(DrawingBrush? drawingBrush)
        {
            if (drawingBrush is null)
            {
                return null;
            }
            var pixelFormat = PixelFormats.Pbgra32;
            var renderTarget = new RenderTargetBitmap(System.Convert.ToInt32(drawingBrush.Viewbox.Size.Width), System.Convert.ToInt32(drawingBrush.Viewbox.Size.Height), ScreenInformation.RawDpiX, ScreenInformation.RawDpiY, pixelFormat);
            var drawingVisual = new DrawingVisual();
            // Disposing the context closes it, which commits the rectangle to the visual before
            // Render draws it.
            using (var drawingContext = drawingVisual.RenderOpen())
            {
                drawingContext.DrawRectangle(drawingBrush, null, new Rect(0, 0, System.Convert.ToInt32(drawingBrush.Viewbox.Size.Width), System.Convert.ToInt32(drawingBrush.Viewbox.Size.Height)));
            }

            renderTarget.Render(drawingVisual);
            return renderTarget;
        }

        #endregion
    }
}
