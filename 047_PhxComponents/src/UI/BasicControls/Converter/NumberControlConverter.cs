using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Phx.Components.UI.BasicControls.Converter
{
    /// <summary>
    /// Binds the double? Value of a NumberControl to a number property of any numeric type (byte,
    /// ushort, int, decimal, ... or their nullable forms). A value that the property cannot hold
    /// (empty for a non-nullable type, out of its range) gives DependencyProperty.UnsetValue back,
    /// which the binding reports as a conversion error and does not write.
    /// </summary>
    public class NumberControlConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is IConvertible convertible && !(value is string))
                return convertible.ToDouble(culture);

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var type = Nullable.GetUnderlyingType(targetType) ?? targetType;

            if (value == null)
                return !targetType.IsValueType || type != targetType ? null : DependencyProperty.UnsetValue;

            try
            {
                return System.Convert.ChangeType(value, type, culture);
            }
            catch (Exception e) when (e is OverflowException || e is InvalidCastException || e is FormatException)
            {
                return DependencyProperty.UnsetValue;
            }
        }
    }
}
