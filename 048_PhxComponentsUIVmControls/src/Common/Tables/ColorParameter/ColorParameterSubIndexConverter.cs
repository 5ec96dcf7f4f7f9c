/*
 * Value converter, usable inline in XAML as a markup extension, that renders a sub-index as a
 * slash suffix: 3 becomes "/3", and 0 becomes an empty string, so no suffix is shown.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Phx.Components.UI.VmControls.Common.Tables.ColorParameter;

public class ColorParameterSubIndexConverter : MarkupExtension, IValueConverter
{
    #region Implementation of IValueConverter

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // The bound value must be a boxed ushort; unboxing any other numeric type throws
        // InvalidCastException.
        var subIndex = (ushort)value;
        var result = string.Empty;
        if (subIndex != 0)
        {
            result = $"/{subIndex}";
        }

        return result;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return null;
    }

    #endregion

    #region Implementation of MarkupExtension

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        return this;
    }

    #endregion
}
