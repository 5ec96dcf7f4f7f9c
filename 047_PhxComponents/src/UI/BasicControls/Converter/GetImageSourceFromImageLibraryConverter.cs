/*
 * Rasterizes an ImageLibrary drawing brush into an image source. It chooses the bitmap size from
 * digits at the end of the image name and passes the bitmap through ImageProvider.Default. The
 * single-value Convert needs a non-null value; it takes the name from the value when that is a
 * string, and otherwise from a string parameter. The multi-value Convert joins its non-null values
 * into one string and passes it in as the value.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Markup;
using ActiproSoftware.Windows.Media;
using Phx.Components.UI.BasicControls.Extensions;

namespace Phx.Components.UI.BasicControls.Converter
{
    /// <summary>
    /// Konvertiert einen ImageLip path zurück in den ImageSource.
    /// </summary>
    public class GetImageSourceFromImageLibraryConverter : MarkupExtension, IValueConverter, IMultiValueConverter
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
            if (value != null)
            {
                // A non-string value still lets a string parameter through. A null value returns
                // null even when a parameter is set.
                string? s = value as string ?? parameter as string;

                if (s != null)
                {
                    // Example: "Icon32x24" parses "32" as width and "24" as height. The name needs
                    // at least five characters for these reads.
                    if (int.TryParse(s.Substring(s.Length - 5, 2), out int width) &&
                        int.TryParse(s.Substring(s.Length - 2, 2), out int height))
                    {
                        ///Wenn an preset Stelle die Breite und die Höhe stand, dann auch den Source alls Bitmap generieren.
                        ///Nur so sind sichere verschiedene Breiten und Höhen zu generieren.
                        var brush = ImageLibrary.LoadDrawingBrush(s);
                        if (brush == null)
                        {
                            return null;
                        }
                        // A non-empty Viewbox wins over the parsed numbers, with its size
                        // truncated to int. The parsed width and height are used only when the
                        // Viewbox is empty.
                        if (brush.Viewbox != new System.Windows.Rect())
                        {
                            return ImageProvider.Default.GetImageSource(ImageLibrary.LoadDrawingBrush(s).CreateBitmap((int)brush.Viewbox.Width, (int)brush.Viewbox.Height), new ImageProviderRequest());
                        }
                        return ImageProvider.Default.GetImageSource(ImageLibrary.LoadDrawingBrush(s).CreateBitmap(width, height), new ImageProviderRequest());

                    }
                    else if (int.TryParse(s.Substring(s.Length - 2, 2), out height))
                    {
                        // Only the last two characters are digits, so the bitmap is square:
                        // "Edit24" gives 24 by 24.
                        return ImageProvider.Default.GetImageSource(ImageLibrary.LoadDrawingBrush(s).CreateBitmap(height, height), new ImageProviderRequest());

                    }
                    else
                    {
                        // A name with no size gives the 16 by 16 default.
                        return ImageProvider.Default.GetImageSource(ImageLibrary.LoadDrawingBrush(s).CreateBitmap(16, 16), new ImageProviderRequest());

                    }

                }
            }

            return null;
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length > 0)
            {
                var convertString = values.Where(value => value != null).Aggregate(string.Empty, (current, value) => current + value);
                return Convert(convertString, null, null, null);
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion

        #endregion
    }
}
