using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Phx.Components.UI.BasicControls.Converter
{
    /// <summary>
    /// True when every bound value is true (the stitch length table enables a cell only when all
    /// its conditions hold); a value that is not a bool counts as false.
    /// </summary>
    public class AndConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return values.All(value => value is true);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
