/*
 * Maps a HorizontalAlignment to the TextAlignment of the same name, except that Stretch becomes
 * Justify. Any other input, null included, throws ArgumentException.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Phx.Components.UI.BasicControls.Converter
{
    public class HorizontalTextAlignConverter : MarkupExtension, IValueConverter
    {
        #region Methods

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        #endregion

        #region IValueConverter

        #region Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // An enum value outside the four named members matches no case and reaches the throw
            // below.
            if (value is HorizontalAlignment align)
                switch (align)
                {
                    case HorizontalAlignment.Right: return TextAlignment.Right;
                    case HorizontalAlignment.Left: return TextAlignment.Left;
                    case HorizontalAlignment.Stretch: return TextAlignment.Justify;
                    case HorizontalAlignment.Center: return TextAlignment.Center;
                }

            throw new ArgumentException("This converter requires a value of type HorizontalAlignment.");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back is not supported, so the binding works in one direction only.
            throw new NotSupportedException();
        }

        #endregion

        #endregion
    }
}
