using System;
using System.Globalization;
using System.Windows.Data;

namespace Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.Controls.Slot.Converter;

/// <summary>
/// Returns true if the value does not match the enum value given as parameter
/// </summary>
[ValueConversion(typeof(DateTime), typeof(string))]
public class InvertedEnumValueToBooleanConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter,
        CultureInfo culture)
    {
        // Compares the parameter with the value's string form, so the parameter must be given as
        // the enum member's name; a null parameter or value throws instead of returning a result.
        return !parameter.Equals(value.ToString());
    }

    public object ConvertBack(object value, Type targetType, object parameter,
        CultureInfo culture)
    {
        // One-way only: the boolean cannot be mapped back to a single enum value.
        throw new NotSupportedException("ConvertBack in YarnColorRangesToUShortConverter");
    }
}
