using System.Reflection;
using Phx.Components.UI.BasicControls.BaseClasses;
namespace Phx.Components.UI.VmControls.Common.DebuggingTreeView;

/// <summary>
///     PropertyDescriptor is a concrete class which encapsulates the name and
///     the data type of a property.
/// </summary>
public class PropertyDescriptor : BindingBase
{
    #region Constructors and Destructors

    /// <summary>
    ///     Initializes a new instance of the <see cref="PropertyDescriptor" /> class.
    ///     Constructor.
    /// </summary>
    /// <param name="propertyName">
    ///     Name of the data object's property.
    /// </param>
    /// <param name="dataObject">
    ///     The instance whose property should be displayed.
    /// </param>
    /// <param name="setter">
    ///     The setter to call for setting a property value.
    /// </param>
    /// <param name="getter">
    ///     The getter to call for getting a property value.
    /// </param>
    public PropertyDescriptor(string propertyName, object dataObject, MethodInfo setter, MethodInfo getter)
    {
        this.PropertyName = propertyName;
        this.dataObject = dataObject;
        // The descriptor subscribes to the data object and never unsubscribes, so the data object
        // keeps the descriptor alive as long as it lives.
        if (this.dataObject is INotifyPropertyChanged)
        {
            ((INotifyPropertyChanged)this.dataObject).PropertyChanged += this.OnDataObjectChanged;
        }

        this.setter = setter;
        this.getter = getter;
    }

    #endregion

    #region Properties

    /// <summary>
    ///     Gets the name of the property.
    /// </summary>
    public string PropertyName { get; }

    /// <summary>
    ///     Gets a property's value.
    /// </summary>
    public object Value
    {
        // Each read calls the getter through reflection, and exceptions come back wrapped in
        // TargetInvocationException.
        get => this.getter.Invoke(this.dataObject, null);

        set => this.setter.Invoke(this.dataObject, new[] { value });
    }

    #endregion

    #region Fields

    /// <summary>
    ///     Instance of the object with the property of interest.
    /// </summary>
    private readonly object dataObject;

    /// <summary>
    ///     The getter to call for getting a property value.
    /// </summary>
    private readonly MethodInfo getter;

    /// <summary>
    ///     The setter to call for setting a property value.
    /// </summary>
    private readonly MethodInfo setter;

    #endregion

    #region Methods

    /// <summary>
    ///     Called when the data object was changed.
    /// </summary>
    /// <param name="sender">
    ///     Sender.
    /// </param>
    /// <param name="e">
    ///     Event parameter.
    /// </param>
    private void OnDataObjectChanged(object sender, PropertyChangedEventArgs e)
    {
        // Notifications for other properties, or with a null or empty name meaning that all
        // properties changed, do not refresh this value.
        if (e.PropertyName == this.PropertyName)
        {
            this.OnPropertyChanged(() => this.Value);
        }
    }
    #endregion
}
