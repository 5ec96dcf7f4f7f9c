/*
 * Exposes one plush attribute of the machine data to bindings. The knitting systems are read
 * straight from the wrapped IMcAttribPlush on every get, and only IsEnabled can be written,
 * through a transaction. The constructor subscribes to the attribute's DataChanged, and
 * OnDataAttributeChanged turns an IsEnabled change into a property notification and forwards every
 * change to AttributeChanged listeners. UpdateMachineData moves that subscription to a new
 * attribute, and Cleanup detaches it and drops the listeners.
 */
#region

using Phx.Components.Data;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;

#endregion

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine.Attribute;

/// <summary>
/// Provides all needed plush parameters for bindings.
/// </summary>
public class MachinePlushViewModel : BindingBase, IMachinePlushViewModel, ICleanup
{
    #region Constructor

    /// <summary>
    /// DataChanged is subscribed right away, so the attribute must not be null; the subscription
    /// holds until Cleanup or UpdateMachineData detaches it.
    /// </summary>
    public MachinePlushViewModel(MachineDataViewModel parentViewModel, IMcAttribPlush dataAttribute)
    {
        ParentViewModel = parentViewModel;
        DataAttribute = dataAttribute;

        DataAttribute.DataChanged += OnDataAttributeChanged;
    }

    #endregion

    #region Interface IPlushMachineData

    public IMcAttribPlush DataAttribute { get; private set; }

    public bool IsAvailable => DataAttribute.IsAvailable;

    public bool IsEnabled
    {
        get => DataAttribute.IsEnabled;
        set
        {
            // An unchanged value opens no transaction. The setter raises no PropertyChanged
            // itself, so the binding only refreshes when the attribute's DataChanged reports
            // IsEnabled.
            if (IsEnabled != value)
            {
                TransactionManagerHelper.UseTransaction(
                    TransactionId.SetEnabledFlag,
                    () => DataAttribute.IsEnabled = value);
            }
        }
    }

    #endregion

    #region Properties from IPlushMachineDataViewModel

    /// <inheritdoc />
    public MachineDataViewModel ParentViewModel { get; }

    /// <inheritdoc />
    public IControlDataEnums.KnittingSystem System1 => DataAttribute.System1;

    /// <inheritdoc />
    public IControlDataEnums.KnittingSystem System2 => DataAttribute.System2;

    /// <inheritdoc />
    public IControlDataEnums.KnittingSystem TandemSystem1 => DataAttribute.TandemSystem1;

    /// <inheritdoc />
    public IControlDataEnums.KnittingSystem TandemSystem2 => DataAttribute.TandemSystem2;

    #endregion

    #region ICleanup

    /// <inheritdoc />
    public void Cleanup()
    {
        DataAttribute.DataChanged -= OnDataAttributeChanged;

        // remove all weak event listeners
        attributeChangedUiWeakEvent.Clear();
    }

    #endregion

    #region Events

    private readonly UiWeakEvent attributeChangedUiWeakEvent = new();

    /// <summary>
    /// Notifies that an attribute of this plush object has changed.
    /// </summary>
    public event EventHandler<EventArgs<PlushProperties>> AttributeChanged
    {
        add => attributeChangedUiWeakEvent.Add(value);
        remove => attributeChangedUiWeakEvent.Remove(value);
    }

    /// <summary>
    /// Reacts on changes in machine data.
    /// </summary>
    /// <param name="sender">Source of the event.</param>
    /// <param name="e">Event argument.</param>
    private void OnDataAttributeChanged(object sender, EventArgs<PlushProperties> e)
    {
        // Only IsEnabled maps to a property notification; any other argument is only forwarded.
        switch (e.Argument)
        {
            case PlushProperties.IsEnabled:
            {
                OnPropertyChanged(() => IsEnabled);
                break;
            }
        }

        // Every argument is forwarded, with this view model as sender instead of the data
        // attribute.
        attributeChangedUiWeakEvent.FireEvent(this, new EventArgs<PlushProperties>(e.Argument));
    }

    #endregion

    #region Methods

    /// <summary>
    /// Updates the machine data.
    /// </summary>
    /// <param name="dataAttribute">New machine data attribute data.</param>
    public void UpdateMachineData(IMcAttribPlush dataAttribute)
    {
        // Detaching before the swap stops the old attribute from still calling into this instance.
        // A null argument throws at the re-subscribe, after the field has already been replaced.
        DataAttribute.DataChanged -= OnDataAttributeChanged;
        DataAttribute = dataAttribute;
        DataAttribute.DataChanged += OnDataAttributeChanged;
        OnAllPropertiesChanged();
    }

    #endregion
}
