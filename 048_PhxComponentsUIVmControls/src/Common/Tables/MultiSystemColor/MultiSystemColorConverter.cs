/*
 * Combines two bound values into a tuple of an optional carriage direction and an integer
 * position. With any other count of values it returns null, and converting back also returns null.
 */
using System.Globalization;
using System.Windows.Data;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.UI.VmControls.Common.Tables.MultiSystemColor;

public class MultiSystemColorConverter : IMultiValueConverter
{
    #region IMultiValueConverter Members

    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        Tuple<CarriageDirection?, int>? converted = null;
        if (values.Length == 2)
        {
            // A first value that is not a CarriageDirection gives a null direction rather than an
            // error.
            CarriageDirection? carriageDirection = values[0] as CarriageDirection?;
            int position = int.Parse(values[1].ToString());
            converted = new Tuple<CarriageDirection?, int>(carriageDirection, position);
        }
        return converted;
    }

    public object[]? ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        return null;
    }

    #endregion
}
