using System.Globalization;
using System.Reflection;
using System.Windows.Data;
using System.Windows.Markup;
namespace Phx.Components.UI.VmControls.Common.DebuggingTreeView;

/// <summary>
///     Provides an implementation of the <see cref="IValueConverter" /> interface for
///     property binding.
/// </summary>
public class PropertyConverter : MarkupExtension, IValueConverter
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
        // A new descriptor list is built on every conversion, so the displayed values are current
        // but nothing is cached.
        return this.Create(value);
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
        // Returning this lets XAML use the converter inline as a markup extension, without
        // declaring a resource.
        return this;
    }

    #endregion

    #endregion

    #region Methods

    /// <summary>
    ///     Creates a list of all available property descriptors for the <paramref name="item" />.
    /// </summary>
    /// <param name="item">
    ///     The data item to return the property descriptor.
    /// </param>
    /// <returns>
    ///     List of property descriptors. Will not return null.
    /// </returns>
    private List<PropertyDescriptor> Create(object item)
    {
        List<PropertyDescriptor> properties = new ();
        if (item != null)
        {
            // Only public instance properties are listed; indexers pass the filter and are
            // included.
            foreach (PropertyInfo propInfo in item.GetType().GetProperties().Where(itm => itm.CanRead))
            {
                // GetGetMethod returns null for a non-public getter, so such properties are
                // skipped.
                MethodInfo getter = propInfo.GetGetMethod();
                if (getter != null)
                {
                    // A null setter is passed, so assigning Value on these descriptors would
                    // throw.
                    PropertyDescriptor propertyDescriptor = new PropertyDescriptor(propInfo.Name, item, null, getter);
                    properties.Add(propertyDescriptor);
                }
            }
        }

        return properties;
    }
    #endregion
}
