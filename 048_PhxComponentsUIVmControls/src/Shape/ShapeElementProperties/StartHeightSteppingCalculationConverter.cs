using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

using Phx.Components.Data.PatternData.Shape;

namespace Phx.Components.UI.VmControls.Shape.ShapeElementProperties
{
    /// <summary>
    /// Shows a start-height field when the sub item start height is a single input (another
    /// version also showed it for its ElementRowConfiguration input type). Expects the bool-like
    /// value first and the ShapeInputType second.
    /// </summary>
    public class StartHeightSteppingCalculationConverter : MarkupExtension, IMultiValueConverter
    {
        /// <summary>
        /// Returning itself lets the converter be used inline in XAML without a separate resource.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Any count other than two, or an unset binding value, collapses the field.
            if ((values.Length == 2) &&
                (values[1] != DependencyProperty.UnsetValue) &&
                (values[0] != DependencyProperty.UnsetValue))
            {
                // A value that does not parse as a boolean is read as false.
                Boolean.TryParse(values[0].ToString(), out var subItemStartHeightIsSingleInput);
                if ((subItemStartHeightIsSingleInput) ||
                    (!subItemStartHeightIsSingleInput && false /* other version: (ShapeInputType)values[1] == ShapeInputType.ElementRowConfiguration (no such input type here) */))
                {
                    return Visibility.Visible;
                }
            }

            return Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // One-way only.
            throw new NotSupportedException();
        }
    }
}
