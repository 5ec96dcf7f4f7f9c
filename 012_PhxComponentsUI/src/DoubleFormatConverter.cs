/*
 * Formats a bound double with a fixed numeric format for display and turns every comma into a
 * period. The same instance acts as a XAML markup extension and as a value converter; conversion
 * back always yields an empty string.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Property = Phx.Components.UI.BasicControls.Helpers.Property;
using TableView;
using devDept.Geometry;

namespace Phx.Components.UI
{
    class DoubleFormatConverter : System.Windows.Markup.MarkupExtension, System.Windows.Data.IValueConverter
    {
        readonly string format;

        public DoubleFormatConverter(string format)
        {
            this.format = format;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string convertedValue = string.Empty;

            // Null and any value that is not a boxed double fall through and give an empty string.
            if (value != null  && value is double )
            {
                // ToString uses the current culture, not the culture argument. For example, in a
                // comma-decimal culture 2.5 with format N2 gives "2,50", which the Replace turns
                // into "2.50".
                convertedValue = ((double)value).ToString(this.format).Replace(",",".");
            }

            return convertedValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return string.Empty;
        }
    }
}
