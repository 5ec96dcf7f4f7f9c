/*
 * Rasterizes an ImageLibrary drawing brush into an image source with the same size rules as
 * GetImageSourceFromImageLibraryConverter. It loads the brush with a true second argument, routes
 * the bitmap through NonDefaultImageProvider, and applies the parsed size without consulting the
 * brush's Viewbox. The single-value Convert needs a non-null value and prefers it over the
 * parameter as the string source. The multi-value Convert joins its non-null values into one
 * string and passes it in as the value.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Markup;
using ActiproSoftware.Windows.Media;
using Phx.Components.UI.BasicControls.Extensions;
using static Phx.Components.UI.BasicControls.Helpers.ImageProviders;

namespace Phx.Components.UI.BasicControls.Converter
{
    public class GetImageSourceFromImageLibraryIgnoreThemeConverter : MarkupExtension, IValueConverter, IMultiValueConverter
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
                string? s = value as string ?? parameter as string;
                if (s != null)
                {
                    // Width comes from the two characters before the last three, and height from
                    // the last two, so "Icon32x24" gives 32 by 24. The name needs at least five
                    // characters.
                    if (int.TryParse(s.Substring(s.Length - 5, 2), out int width) &&
                        int.TryParse(s.Substring(s.Length - 2, 2), out int height))
                    {
                        return NonDefaultImageProvider.GetImageSource(ImageLibrary.LoadDrawingBrush(s, true).CreateBitmap(width, height), new ImageProviderRequest());
                    }
                    else if (int.TryParse(s.Substring(s.Length - 2, 2), out height))
                    {
                        // With only a trailing two-digit number, the bitmap is square: "Edit24"
                        // gives 24 by 24.
                        return NonDefaultImageProvider.GetImageSource(ImageLibrary.LoadDrawingBrush(s, true).CreateBitmap(height, height), new ImageProviderRequest());

                    }
                    else
                    {
                        // With no size found, the bitmap is 16 by 16.
                        return NonDefaultImageProvider.GetImageSource(ImageLibrary.LoadDrawingBrush(s, true).CreateBitmap(16, 16), new ImageProviderRequest());
                    }
                }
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
    }
}
