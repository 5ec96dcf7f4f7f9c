using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Phx.Components.UI.BasicControls.Converter
{
    /// <summary>
    /// Konvertiert double Werte in 3 stellige Strings mit 2 Nachkommastellen.
    /// </summary>
    public class ThreeDigitConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// When implemented in a derived class, returns an object that is provided as the value of the target property for this markup extension.
        /// </summary>
        /// <param name="serviceProvider">A service provider helper that can provide services for the markup extension.</param>
        /// <returns>
        /// The object value to set on the property where the extension is applied.
        /// </returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns <see langword="null" />, the valid null value is used.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null and unlisted types, such as float or long, give an empty string.
            string wert = string.Empty;

            if (value != null)
            {
                if (value is string)
                {
                    wert = value.ToString();
                }
                else if (value is ushort)
                {
                    ushort wertU = (ushort)value;
                    // The "00" format pads to at least two digits, so 5 becomes "05". Larger
                    // numbers are not cut: 123 stays "123".
                    wert = string.Format("{0,2:00}", wertU);
                }
                else if (value is int)
                {
                    int wertU = (int)value;
                    wert = string.Format("{0,2:00}", wertU);
                }
                else if (value is byte)
                {
                    // A byte is widened to int so it uses the same two-digit format as the other
                    // integer types.
                    int wertU = System.Convert.ToInt32(value);
                    wert = string.Format("{0,2:00}", wertU);
                }
                else if (value is double)
                {
                    double wertU = System.Convert.ToDouble(value);
                    // Only the double branch uses the binding culture, so its decimal separator
                    // follows the culture: 3.14159 gives "3.14" or "3,14". Values are rounded to
                    // two decimals, not limited to three digits.
                    wert = string.Format(culture, "{0,2:F2}", wertU);
                }
            }

            return wert;
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns <see langword="null" />, the valid null value is used.
        /// </returns>
        /// <exception cref="NotSupportedException">Converting back is not supported.</exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The formatted text cannot be turned back, so two-way bindings through this converter
            // fail on write-back.
            throw new NotSupportedException();
        }
    }
}
