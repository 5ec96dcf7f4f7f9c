using ActiproSoftware.Windows.Themes;
using Phx.Components.UI.BasicControls.Extensions;
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Markup;

namespace Phx.Components.UI.BasicControls.Converter
{
    public class GetImageSourceToggleNotCustomThemeConverter : MarkupExtension, IValueConverter, IMultiValueConverter
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        #region Implementations of IValueConverter
        #region Members

        /// <summary>
        /// Statt den beiden Values sollen die beiden Parameter genommen werden. Dort wird der Image Path rein gelegt. Somit ist es möglich diesen Converter auch mit dem ParaTemplate Style des Gridviews zu benutzen.
        /// Zunächst sollte geprüft werden, ob es sich bei beiden um nicht null handelt:
        /// Methode:
        /// Zeichenkette muss nicht null und nicht leer sein, Ergebnis ausgeben.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a bool and the parameter a non-empty name. Any other value,
            // including the string built by the multi-value Convert, returns null.
            if (value != null && parameter != null && value is bool isShown)
            {
                if (parameter is string sParameter && !string.IsNullOrEmpty(sParameter))
                {
                    int size = 16;
                    // The size is read from the two digits before the "_White" suffix, or else
                    // from the last two characters. "Edit24_White" gives 24 and "Edit24" gives 24.
                    // Names too short to hold the two digits keep the default size.
                    if (sParameter.EndsWith("_White", StringComparison.Ordinal))
                    {
                        if (sParameter.Length >= 8 && int.TryParse(sParameter.Substring(sParameter.Length - 8, 2), out int width))
                        {
                            size = width;
                        }
                    }
                    else
                    {
                        if (sParameter.Length >= 2 && int.TryParse(sParameter.Substring(sParameter.Length - 2, 2), out int height))
                        {
                            size = height;
                        }
                    }
                    // When false, the "_White" suffix is toggled, switching to the other variant
                    // at the size already read.
                    if (!isShown)
                    {
                        ///Hier wird dann geprüft ob der String auf _White endet, falls nicht wird "_White" angehängt.
                        if (sParameter.EndsWith("_White", StringComparison.Ordinal))
                        {
                            sParameter = sParameter.Remove(sParameter.Length - 6, 6);
                        }
                        else
                        {
                            sParameter += "_White";
                        }
                    }

                    return ImageLibrary.LoadDrawingBrush(sParameter).CreateBitmap(size, size);
                }
            }

            return null;
        }
        #endregion
        #endregion

        #region Implementations of IMultiValueConverter

        #region Members

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length > 0)
            {
                // The bool value is passed as the value and the image name value as the parameter.
                var isShownValue = values.FirstOrDefault(value => value is bool);
                var imageName = values.FirstOrDefault(value => value is string);
                return Convert(isShownValue, targetType, imageName, culture);
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion

        #endregion
    }
}
