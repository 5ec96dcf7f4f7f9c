/*
 * Wraps the supported yarn carrier attribute for bindings. The drive type and the possible Yc
 * types are written through transactions, while IsYcTypeAutarc, AllSupportedYcTypes and
 * YcTypeOption read or ask the wrapped IMcAttribSupportedYc directly. Changes reported by the
 * attribute arrive through DataChanged and are forwarded to AttributeChanged listeners; a change
 * to the possible types also raises a property notification. UpdateMachineData moves the
 * subscription to a new attribute, and Cleanup detaches it and clears the listeners.
 */
#region

using Phx.Components.Data;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;

#endregion

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine.Attribute;

/// <summary>
/// Provides all needed supported Yc parameters for bindings.
/// </summary>
public class MachineSupportedYcViewModel : BindingBase, IMachineSupportedYcViewModel, ICleanup
{
    #region Constructor

    /// <summary>
    /// DataChanged is subscribed at once, so a null attribute throws here. The handler stays
    /// attached until Cleanup or UpdateMachineData removes it.
    /// </summary>
    public MachineSupportedYcViewModel(MachineDataViewModel parentViewModel, IMcAttribSupportedYc dataAttribute)
    {
        ParentViewModel = parentViewModel;
        DataAttribute = dataAttribute;

        DataAttribute.DataChanged += OnDataAttributeChanged;
    }

    #endregion

    #region Interface ISupportedYcMachineData

    /// <inheritdoc />
    public IMcAttribSupportedYc DataAttribute { get; private set; }

    #endregion

    #region Properties from ISupportedYcMachineDataViewModel

    /// <inheritdoc />
    public IntarsiaYarnCarrierDriveType IntarsiaYarnCarrierDriveType
    {
        get => DataAttribute.IntarsiaYarnCarrierDriveType;
        set
        {
            // Writing the current drive type again opens no transaction and changes nothing.
            if (IntarsiaYarnCarrierDriveType != value)
            {
                TransactionManagerHelper.UseTransaction(
                    TransactionId.SetEnabledFlag,
                    () => DataAttribute.IntarsiaYarnCarrierDriveType = value);
            }
        }
    }

    /// <inheritdoc />
    public bool IsYcTypeAutarc => DataAttribute.IsYcTypeAutarc;

    /// <inheritdoc />
    public MachineDataViewModel ParentViewModel { get; }

    /// <inheritdoc />
    public ICollection<IMcAttribSupportedYcItem> PossibleYcTypes
    {
        get => DataAttribute.PossibleYcTypes;
        set
        {
            // The check is by reference. Assigning the same collection instance opens no
            // transaction even if its items were changed in place, while a new collection with
            // equal items is still written.
            if (!ReferenceEquals(PossibleYcTypes, value))
            {
                TransactionManagerHelper.UseTransaction(
                    TransactionId.SetEnabledFlag,
                    () => DataAttribute.PossibleYcTypes = value);
            }
        }
    }

    /// <inheritdoc />
    public IEnumerable<IMcAttribSupportedYcItem> AllSupportedYcTypes => DataAttribute.AllSupportedYcTypes;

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

    #region Methods

    /// <inheritdoc />
    public bool YcTypeOption(YcType x)
    {
        return DataAttribute.YcTypeOption(x);
    }

    #endregion

    #region Events

    /// <summary>
    /// Holds the AttributeChanged subscribers. With no modifier, the field is private.
    /// </summary>
    readonly UiWeakEvent attributeChangedUiWeakEvent = new();

    /// <inheritdoc />
    public event EventHandler<EventArgs<SupportedYcProperties>> AttributeChanged
    {
        add => attributeChangedUiWeakEvent.Add(value);
        remove => attributeChangedUiWeakEvent.Remove(value);
    }

    /// <summary>
    /// Does fire the event.
    /// </summary>
    /// <param name="sender">Source of the event.</param>
    /// <param name="e">Event argument.</param>
    void OnDataAttributeChanged(object sender, EventArgs<SupportedYcProperties> e)
    {
        // As the code stands, only PossibleYarnCarrierTypes raises a property notification; every
        // other argument is only forwarded to AttributeChanged listeners.
        switch (e.Argument)
        {
            // An IntarsiaMarginAutarcMax change refreshes the drive type binding; other arguments
            // only get forwarded.
            // case SupportedYcProperties.IntarsiaMarginAutarcMax: (other version)
            // {
            //     OnPropertyChanged(() => IntarsiaYarnCarrierDriveType);
            //     break;
            // }
            case SupportedYcProperties.PossibleYarnCarrierTypes:
            {
                OnPropertyChanged(() => PossibleYcTypes);
                break;
            }
        }

        // Forwarded for every argument, with this view model as sender.
        attributeChangedUiWeakEvent.FireEvent(this, new EventArgs<SupportedYcProperties>(e.Argument));
    }

    #endregion

    #region Methods

    /// <summary>
    /// Updates the machine data.
    /// </summary>
    /// <param name="dataAttribute">New machine data attribute data.</param>
    public void UpdateMachineData(IMcAttribSupportedYc dataAttribute)
    {
        // Detaching from the old attribute before replacing it keeps a single attribute feeding
        // this handler. A null argument fails at the re-subscribe, after the swap has already
        // happened.
        DataAttribute.DataChanged -= OnDataAttributeChanged;
        DataAttribute = dataAttribute;
        DataAttribute.DataChanged += OnDataAttributeChanged;
        OnAllPropertiesChanged();
    }

    #endregion
}
