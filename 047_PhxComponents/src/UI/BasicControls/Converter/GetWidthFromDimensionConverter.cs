/*
 * Reads the Width of a Dimension<T> for each of eleven built-in numeric element types and returns
 * it boxed as that type. Null, other values and other element types give null. ProvideValue
 * returns the instance for inline XAML use.
 */
using Phx.Components.Data;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Phx.Components.UI.BasicControls.Converter
{
    public class GetWidthFromDimensionConverter : MarkupExtension, IValueConverter
    {

        #region Implementations of IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Cases match exact closed generic types, so a Dimension<int> returns an int, and any
            // other element type falls through to default.
            switch (value)
            {
                case Dimension<byte> dimension:
                    return dimension.Width;
                case Dimension<sbyte> dimension:
                    return dimension.Width;
                case Dimension<ushort> dimension:
                    return dimension.Width;
                case Dimension<short> dimension:
                    return dimension.Width;
                case Dimension<uint> dimension:
                    return dimension.Width;
                case Dimension<int> dimension:
                    return dimension.Width;
                case Dimension<ulong> dimension:
                    return dimension.Width;
                case Dimension<long> dimension:
                    return dimension.Width;
                case Dimension<float> dimension:
                    return dimension.Width;
                case Dimension<double> dimension:
                    return dimension.Width;
                case Dimension<decimal> dimension:
                    return dimension.Width;
                default:
                    return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The height converter returns Binding.DoNothing, but this one returns null, so a
            // two-way binding hands null back to the source.
            return null;
        }

        #endregion
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
