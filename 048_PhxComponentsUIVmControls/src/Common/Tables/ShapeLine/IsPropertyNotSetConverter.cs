using System;
using System.Globalization;
using System.Windows.Data;

namespace Phx.Components.UI.VmControls.Common.Tables.ShapeLine;

/// <summary>
/// True when the bound row value is not set (null): the shape line table's cells then show their
/// default value (the IsDefault bindings of the rows' nullable values). One-way.
/// </summary>
public sealed class IsPropertyNotSetConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value == null;

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Binding.DoNothing;
}
