/*
 * Binding converter that shows a stored integer as a decimal by dividing it by the
 * ConverterParameter, and multiplies it back on edit; as a markup extension it can be written
 * inline in XAML.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Phx.Components.UI.VmControls.Pattern.Configuration.Converter
{
	public class IntegerToFloatingPointConverter : MarkupExtension, IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value == null || parameter == null)
			{
				return null;
			}

			if (int.TryParse(value.ToString(), out int intValue) && int.TryParse(parameter.ToString(), out int divider))
			{
				// The number of decimals comes from the divider's power of ten: with divider 100,
				// Log10 gives 2, so 1234 shows as 12.34.
				var roundingValue = (int)Math.Log10(divider);
				return Math.Round((double)intValue / divider, roundingValue);
			}

			return null;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value == null || parameter == null)
			{
				return null;
			}

			if (double.TryParse(value.ToString(), out double doubleValue) && int.TryParse(parameter.ToString(), out int multiplier))
			{
				// With multiplier 100, an edited 12.34 gives 1234; the result is rounded to a
				// whole number before the cast.
				return (int)Math.Round(doubleValue * multiplier);
			}

			return null;
		}

		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			return this;
		}
	}
}
