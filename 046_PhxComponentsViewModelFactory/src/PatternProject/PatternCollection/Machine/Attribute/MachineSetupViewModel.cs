/*
 * Wraps one setup attribute of the machine data for bindings. The possible setup types are read
 * from IMcAttribSetup on each get, and the selected Type is written through a transaction. Changes
 * reported by the attribute come in through DataChanged: a Type change raises a property
 * notification, and every change is passed on to AttributeChanged listeners. UpdateMachineData
 * rewires the subscription to a new attribute, and Cleanup detaches it and clears the listeners.
 */
#region

using Phx.Components.Data;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;

#endregion

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine.Attribute;

/// <summary>
/// Provides all needed setup parameters for bindings.
/// </summary>
public class MachineSetupViewModel : BindingBase, IMachineSetupViewModel, ICleanup
{
    #region Constructor

    /// <summary>
    /// The attribute must not be null, since DataChanged is subscribed immediately.
    /// </summary>
    public MachineSetupViewModel(MachineDataViewModel parentViewModel, IMcAttribSetup dataAttribute)
    {
        ParentViewModel = parentViewModel;
        DataAttribute = dataAttribute;

        DataAttribute.DataChanged += OnDataAttributeChanged;
    }

    #endregion

    #region Interface ISetupMachineData

    /// <inheritdoc />
    public IMcAttribSetup DataAttribute { get; private set; }

    #endregion

    #region Properties from ISetupMachineDataViewModel

    /// <inheritdoc />
    public MachineDataViewModel ParentViewModel { get; }

    /// <inheritdoc />
    public SetupType[] PossibleSetupTypes => DataAttribute.PossibleSetupTypes;

    /// <inheritdoc />
    public SetupType Type
    {
        get => DataAttribute.Type;
        set
        {
            // Setting the current type again opens no transaction. The new value reaches the
            // binding only through the attribute's DataChanged event, not from this setter.
            if (Type != value)
            {
                TransactionManagerHelper.UseTransaction(
                    TransactionId.SetEnabledFlag,
                    () => DataAttribute.Type = value);
            }
        }
    }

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

    /// <inheritdoc />
    public event EventHandler<EventArgs<SetupProperties>> AttributeChanged
    {
        add => attributeChangedUiWeakEvent.Add(value);
        remove => attributeChangedUiWeakEvent.Remove(value);
    }

    /// <summary>
    /// Does fire the event.
    /// </summary>
    /// <param name="sender">Source of the event.</param>
    /// <param name="e">Event argument.</param>
    private void OnDataAttributeChanged(object sender, EventArgs<SetupProperties> e)
    {
        switch (e.Argument)
        {
            case SetupProperties.Type:
            {
                OnPropertyChanged(() => Type);
                break;
            }
        }

        // Forwarded for each argument, after any Type notification, with this view model as
        // sender.
        attributeChangedUiWeakEvent.FireEvent(this, new EventArgs<SetupProperties>(e.Argument));
    }

    #endregion

    #region Methods

    /// <summary>
    /// Updates the machine data.
    /// </summary>
    /// <param name="dataAttribute">New machine data attribute data.</param>
    public void UpdateMachineData(IMcAttribSetup dataAttribute)
    {
        // The order is unsubscribe, replace, resubscribe. Skipping the first step would leave the
        // old attribute raising changes into this view model.
        DataAttribute.DataChanged -= OnDataAttributeChanged;
        DataAttribute = dataAttribute;
        DataAttribute.DataChanged += OnDataAttributeChanged;
        OnAllPropertiesChanged();
    }

    #endregion
}
