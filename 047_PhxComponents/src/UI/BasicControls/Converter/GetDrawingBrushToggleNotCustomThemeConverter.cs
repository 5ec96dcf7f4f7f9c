/*
 * Turns an image name into a drawing brush from ImageLibrary. While the current theme is dark, it
 * swaps a "_White" suffix: a name ending in "_White" loses it, and any other name gains it. In a
 * light theme the name is loaded as given. The single-value Convert reads the name from the
 * parameter when value and parameter are both set, and from the value when only the value is set.
 * The multi-value Convert joins its non-null values into one string and sends it through the
 * single-value path as the value.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Markup;
using ActiproSoftware.Windows.Themes;

namespace Phx.Components.UI.BasicControls.Converter
{
    public class GetDrawingBrushToggleNotCustomThemeConverter : MarkupExtension, IValueConverter, IMultiValueConverter
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        #region IValueConverter

        #region Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // With both set, the value is ignored. A parameter that is not a non-empty string
            // gives null without falling back to the value.
            if (value != null & parameter != null)
            {
                if (parameter is string sParameter && !string.IsNullOrEmpty(sParameter))
                {
                    if (ThemeManager.IsDarkTheme(ThemeManager.CurrentTheme))
                    {
                        // Example: "Edit_White" becomes "Edit" and "Edit" becomes "Edit_White". A
                        // bare "_White" is not longer than six characters, so it gains a second
                        // suffix instead.
                        if (sParameter.Length > 6 && sParameter.Substring(sParameter.Length - 6, 6) == "_White")
                        {
                            sParameter = sParameter.Remove(sParameter.Length - 6, 6);
                        }
                        else
                        {
                            sParameter += "_White";
                        }
                    }
                    return ImageLibrary.LoadDrawingBrush(sParameter, false);
                }
            }
            else if (value != null)
            {
                if (value is string sValue && !string.IsNullOrEmpty(sValue))
                {
                    if (ThemeManager.IsDarkTheme(ThemeManager.CurrentTheme))
                    {
                        if (sValue.Length > 6 && sValue.Substring(sValue.Length - 6, 6) == "_White")
                        {
                            sValue = sValue.Remove(sValue.Length - 6, 6);
                        }
                        else
                        {
                            sValue += "_White";
                        }
                    }
                    return ImageLibrary.LoadDrawingBrush(sValue, false);
                }
            }

            // Reached when the value is null, or when the chosen name is not a non-empty string.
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
                // Example: {"Edit", null, 24} joins to "Edit24". All-null input joins to an empty
                // string, which the single-value path turns into null.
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
