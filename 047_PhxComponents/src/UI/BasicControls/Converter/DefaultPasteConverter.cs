using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Data;

namespace Phx.Components.UI.BasicControls.Converter
{
    /// <summary>
    /// Converts a value taken from the clipboard of a DataGridBase into the type of the property
    /// that the pasted cell is bound to. Tables with own rules derive from it.
    /// </summary>
    public class DefaultPasteConverter : IValueConverter
    {
        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert(value, targetType, parameter, culture, out _);
        }

        /// <summary>
        /// success is true when the value fits the target type (as it is or converted), false
        /// when it cannot be converted; the result is null then. A null value fits only a type
        /// that can hold null.
        /// </summary>
        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture, out bool? success)
        {
            var type = Nullable.GetUnderlyingType(targetType) ?? targetType;

            if (value == null)
            {
                success = !targetType.IsValueType || type != targetType;
                return null;
            }

            if (targetType.IsInstanceOfType(value))
            {
                success = true;
                return value;
            }

            try
            {
                object result;
                if (type.IsEnum)
                {
                    result = value is string text ? Enum.Parse(type, text, true) : Enum.ToObject(type, value);
                }
                else if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
                {
                    result = System.Convert.ChangeType(value, type, culture);
                }
                else
                {
                    var typeConverter = TypeDescriptor.GetConverter(type);
                    if (!typeConverter.CanConvertFrom(value.GetType()))
                    {
                        success = false;
                        return null;
                    }

                    result = typeConverter.ConvertFrom(null, culture, value);
                }

                success = true;
                return result;
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException || e is NotSupportedException)
            {
                success = false;
                return null;
            }
        }

        /// <summary>
        /// Pasting goes one way only.
        /// </summary>
        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
