using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
namespace Phx.Components.UI.VmControls.Common.DebuggingTreeView;

/// <summary>
///     Provides an implementation of the <see cref="IValueConverter" /> interface for
///     property binding.
/// </summary>
public class PropertyNameConverter : MarkupExtension, IValueConverter
{
    #region Interfaces

    #region IValueConverter

    /// <summary>
    ///     Converts the given value.
    /// </summary>
    /// <param name="value">
    ///     Value to convert.
    /// </param>
    /// <param name="targetType">
    ///     Type of resulting value, ignored.
    /// </param>
    /// <param name="parameter">
    ///     Optional parameter, can be <c>null</c>.
    /// </param>
    /// <param name="culture">
    ///     Culture information, ignored.
    /// </param>
    /// <returns>
    ///     A bindable object.
    /// </returns>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // A null value throws here, because nothing checks it before ToString is called.
        return value.ToString();
    }

    /// <summary>
    ///     Converts back the given value.
    /// </summary>
    /// <param name="value">
    ///     Value to convert back, ignored.
    /// </param>
    /// <param name="targetType">
    ///     Type of resulting value, ignored.
    /// </param>
    /// <param name="parameter">
    ///     Optional parameter, can be <c>null</c>.
    /// </param>
    /// <param name="culture">
    ///     Culture information, ignored.
    /// </param>
    /// <returns>
    ///     Always returns <c>null</c>.
    /// </returns>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return null;
    }

    /// <summary>
    ///     Provides the markup extension itself for value conversion.
    /// </summary>
    /// <param name="serviceProvider">
    ///     An service provider which is not used.
    /// </param>
    /// <returns>
    ///     The markup extension.
    /// </returns>
    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        return this;
    }

    #endregion

    #endregion
}
