/*
 * Negates a boolean for WPF data binding and returns false for any non-boolean input; the reverse
 * conversion throws, so the converter only supports bindings that flow from source to target.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Phx.Components.UI.UserControls.HueSlider.Converters
{
    [ValueConversion(typeof(bool), typeof(bool))]
    public class BoolToInvertedBoolConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Boolean)
            {
                bool v = (Boolean)value;
                return !v;
            }
            // Null or any non-bool value, such as a string "true", ends here as false rather than
            // being negated.
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any binding that writes back to its source through this converter raises this
            // exception.
            throw new NotImplementedException("ConvertBack() of BoolToInvertedBoolConverter is not implemented");
        }

        #endregion
    }
}
