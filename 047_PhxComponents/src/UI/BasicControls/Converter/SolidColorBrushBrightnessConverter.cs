using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace Phx.Components.UI.BasicControls.Converter
{
    /// <summary>
    /// Konvertiert die <see cref="SolidColorBrush"/> in eine hellere oder dunklere Variante, je nach übergebenem Helligkeitswert (-1 bis 1).
    /// </summary>
    public class SolidColorBrushBrightnessConverter : MarkupExtension, IValueConverter, IMultiValueConverter
    {
        /// <summary>
        /// When implemented in a derived class, returns an object that is provided as the value of the target property for this markup extension.
        /// </summary>
        /// <param name="serviceProvider">A service provider helper that can provide services for the markup extension.</param>
        /// <returns>
        /// The object value to set on the property where the extension is applied.
        /// </returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Returning the instance lets the converter be written inline in XAML as a markup
            // extension, so each use site gets the one object the parser created.
            return this;
        }

        /// <summary>
        /// Converts a value. The brush is darkened by a fixed factor.
        /// </summary>
        /// <param name="value">Die Quellfarbe.</param>
        /// <param name="targetType">Der Typ des Bindungsziels.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">Die zu verwendende Kultur im <see cref="IValueConverter"/> implementierungs-Converter.</param>
        /// <returns>
        /// A converted value. If the method returns <see langword="null" />, the valid null value is used.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is SolidColorBrush solidBrush)
            {
                // Darkens by a fixed quarter: each channel is scaled by 0.75, so a channel of 200
                // becomes 150. The alpha channel is kept.
                var newColor = ChangeColorBrightness(solidBrush.Color, -0.25f);
                SolidColorBrush brush = new SolidColorBrush(newColor);

                // A frozen brush cannot be changed and can be shared across threads, so the
                // binding target may not modify it.
                brush.Freeze();
                return brush;
            }

            // Anything that is not a SolidColorBrush, including null, is passed through unchanged.
            return value;
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns <see langword="null" />, the valid null value is used.
        /// </returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        /// <summary>
        /// Converts the source values to a value for the binding target. The data binding engine calls this method when it propagates the values from source bindings to the binding target.
        /// </summary>
        /// <param name="values">The array of values that the source bindings in the <see cref="MultiBinding" /> produces.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns <see langword="null" />, the valid null value is used. A return value of <see cref="T:System.Windows.DependencyProperty" />.<see cref="F:System.Windows.DependencyProperty.UnsetValue" />
        /// indicates that the converter did not produce a value, and that the binding will use the <see cref="P:System.Windows.Data.BindingBase.FallbackValue" /> if is available or the default value.
        /// A return value of <see cref="T:System.Windows.Data.Binding" />.<see cref="F:System.Windows.Data.Binding.DoNothing" /> indicates that the binding does not transfer the value or use the <see cref="P:System.Windows.Data.BindingBase.FallbackValue" />
        /// or the default value.
        /// </returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Exactly two values are expected: the brush first, then the brightness factor. Any
            // other count returns the array itself rather than a brush.
            if (values != null && values.Length == 2)
            {
                if (values[0] is not SolidColorBrush solidBrush)
                {
                    return null;
                }

                // The factor is parsed from its string form with the current thread culture, so
                // "0,5" and "0.5" may parse differently. A null second value throws here before
                // the parse.
                if (!float.TryParse(values[1].ToString(), out float factor))
                {
                    return null;
                }

                // The factor is not clamped. Below -1 the scale turns negative, and above 1 the
                // result passes 255, so the byte casts give wrapped or undefined-looking channels.
                var newColor = ChangeColorBrightness(solidBrush.Color, factor);
                SolidColorBrush brush = new SolidColorBrush(newColor);

                brush.Freeze();
                return brush;
            }

            return values;
        }

        /// <summary>
        /// Converts a binding target value to the source binding values.
        /// </summary>
        /// <param name="value">The value that the binding target produces.</param>
        /// <param name="targetTypes">The array of types to convert to. The array length indicates the number and types of values that are suggested for the method to return.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// An array of values that have been converted from the target value back to the source values.
        /// </returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }

        /// <summary>
        /// Changes the color by the correctionFactor (-1 to 1)
        /// </summary>
        /// <param name="color">The color.</param>
        /// <param name="correctionFactor">The correction factor.</param>
        /// <returns>The new color with the changed brightness</returns>
        private static Color ChangeColorBrightness(Color color, float correctionFactor)
        {
            float red = color.R;
            float green = color.G;
            float blue = color.B;

            // Negative factors scale toward black: a factor of -0.25 multiplies each channel by
            // 0.75.
            if (correctionFactor < 0)
            {
                correctionFactor = 1 + correctionFactor;
                red *= correctionFactor;
                green *= correctionFactor;
                blue *= correctionFactor;
            }
            else
            {
                // Positive factors move each channel toward 255 by that fraction: a channel of 100
                // with factor 0.5 becomes 100 + 155 × 0.5 = 177.5, which is truncated to 177.
                red = ((255 - red) * correctionFactor) + red;
                green = ((255 - green) * correctionFactor) + green;
                blue = ((255 - blue) * correctionFactor) + blue;
            }

            // The byte casts truncate rather than round.
            return System.Windows.Media.Color.FromArgb(color.A, (byte)red, (byte)green, (byte)blue);
        }
    }
}
