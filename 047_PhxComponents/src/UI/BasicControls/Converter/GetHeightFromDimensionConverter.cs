/*
 * Reads the Height of a Dimension<T> for each of eleven built-in numeric element types and returns
 * it boxed as that type, so a Dimension<double> yields a double. Any other value gives null,
 * including null itself and a Dimension over another element type. ProvideValue returns the
 * instance so the converter can be used inline in XAML.
 */
using Phx.Components.Data;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Phx.Components.UI.BasicControls.Converter
{
    public class GetHeightFromDimensionConverter : MarkupExtension, IValueConverter
    {

        #region Implementations of IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Each case matches one closed generic type exactly. A new element type needs its own
            // case, or it falls through to default.
            switch (value)
            {
                case Dimension<byte> dimension:
                    return dimension.Height;
                case Dimension<sbyte> dimension:
                    return dimension.Height;
                case Dimension<ushort> dimension:
                    return dimension.Height;
                case Dimension<short> dimension:
                    return dimension.Height;
                case Dimension<uint> dimension:
                    return dimension.Height;
                case Dimension<int> dimension:
                    return dimension.Height;
                case Dimension<ulong> dimension:
                    return dimension.Height;
                case Dimension<long> dimension:
                    return dimension.Height;
                case Dimension<float> dimension:
                    return dimension.Height;
                case Dimension<double> dimension:
                    return dimension.Height;
                case Dimension<decimal> dimension:
                    return dimension.Height;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns Binding.DoNothing instead of throwing, so a two-way binding does not write back a value.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }

        #endregion
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
