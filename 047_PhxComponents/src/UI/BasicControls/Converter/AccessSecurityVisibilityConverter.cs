namespace Phx.Components.UI.BasicControls.Converter;

using System;
using System.Globalization;
using System.Windows;
using Phx.Components.Infrastructure;

/// <summary>
/// AccessSecurityVisibilityConverter.
/// </summary>
/// <seealso cref="System.Windows.Markup.MarkupExtension" />
/// <seealso cref="System.Windows.Data.IValueConverter" />
public class AccessSecurityVisibilityConverter : System.Windows.Markup.MarkupExtension, System.Windows.Data.IValueConverter
{
    /// <summary>
    /// When implemented in a derived class, returns an object that is provided as the value of the target property for this markup extension.
    /// </summary>
    /// <param name="serviceProvider">A service provider helper that can provide services for the markup extension.</param>
    /// <returns>
    /// The object value to set on the property where the extension is applied.
    /// </returns>
    public override object ProvideValue(IServiceProvider serviceProvider) => this;

    /// <summary>
    /// Converts the security rights right to Visibility.
    /// </summary>
    /// <param name="value">Value ofd the binding source (property of a view model, for example).</param>
    /// <param name="targetType">The type of the binding target property.</param>
    /// <param name="parameter">The converter parameter to use string or SecurityRight.</param>
    /// <param name="culture">The culture to use in the converter.</param>
    /// <returns>A <see cref="Visibility" /> as stored in the value.</returns>
    public object? Convert(object value, Type targetType, object parameter, CultureInfo culture) => parameter is not null && Enum.TryParse(parameter.ToString(), out SecurityRights rights) &&
                                                                                                  AccessSecurity.IsRightGranted(rights)
        ? Visibility.Visible
        : (object)Visibility.Collapsed;

    /// <summary>
    /// Not implemented.
    /// </summary>
    /// <param name="value">Must be null.</param>
    /// <param name="targetType">Nat implemented.</param>
    /// <param name="parameter">Not implemented.</param>
    /// <param name="culture">Not implemented.</param>
    /// <returns>Null.</returns>
    public object? ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture) => null;
}
