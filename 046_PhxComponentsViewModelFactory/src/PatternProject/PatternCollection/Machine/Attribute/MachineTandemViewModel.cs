/*
 * Wraps the tandem attribute for bindings. Coupling width and the enabled flag are written through
 * transactions, while availability, needle bed width, needle count, system distance and the
 * possible tandem list are read from IMcAttribTandem on every get. PossibleCouplingWidthList
 * builds a new list on each read, skipping zero widths and keeping duplicates, so items with
 * widths 0, 4 and 4 give 4, 4. DataChanged from the attribute reaches OnDataAttributeChanged,
 * which notifies on IsEnabled and forwards every change. UpdateMachineData moves the subscription,
 * and Cleanup detaches it and clears the listeners.
 */
#region

using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;

#endregion

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine.Attribute;

/// <summary>
/// Provides all needed tandem parameters for bindings.
/// </summary>
public class MachineTandemViewModel : BindingBase, IMachineTandemViewModel, ICleanup
{
    #region Constructor

    /// <summary>
    /// The attribute is subscribed to at once, so it must not be null.
    /// </summary>
    public MachineTandemViewModel(MachineDataViewModel parentViewModel, IMcAttribTandem dataAttribute)
    {
        ParentViewModel = parentViewModel;
        DataAttribute = dataAttribute;

        DataAttribute.DataChanged += OnDataAttributeChanged;
    }

    #endregion

    #region Interface ITandemMachineData

    public IMcAttribTandem DataAttribute { get; private set; }

    #endregion

    #region Properties from ITandemMachineDataViewModel

    /// <inheritdoc />
    public int CouplingWidth
    {
        get => DataAttribute.CouplingWidth;
        set
        {
            // An equal width opens no transaction; a different one is written inside a transaction
            // under the coupling width id.
            if (CouplingWidth != value)
            {
                TransactionManagerHelper.UseTransaction(
                    TransactionId.SetTandemCouplingWidth,
                    () => DataAttribute.CouplingWidth = value);
            }
        }
    }

    /// <inheritdoc />
    public bool IsAvailable => DataAttribute.IsAvailable;

    /// <inheritdoc />
    public bool IsEnabled
    {
        get => DataAttribute.IsEnabled;
        set
        {
            // Same pattern as CouplingWidth, and it runs under the same transaction id.
            if (IsEnabled != value)
            {
                TransactionManagerHelper.UseTransaction(
                    TransactionId.SetTandemCouplingWidth,
                    () => DataAttribute.IsEnabled = value);
            }
        }
    }

    /// <inheritdoc />
    public double NeedleBedWidth => DataAttribute.NeedleBedWidth;

    /// <inheritdoc />
    public int NeedleCount => DataAttribute.NeedleCount;

    /// <inheritdoc />
    public MachineDataViewModel ParentViewModel { get; }

    /// <inheritdoc />
    public IEnumerable<IMcAttribTandemItem> PossibleTandemList => DataAttribute.PossibleTandemList;

    /// <inheritdoc />
    public IEnumerable<int> PossibleCouplingWidthList => PossibleTandemList
        .Where(x => x.CouplingWidth is not 0)
        .Select(x => x.CouplingWidth)
        .ToList();

    /// <inheritdoc />
    public double SysDistance => DataAttribute.SysDistance;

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

    /// <summary>
    /// Holds the AttributeChanged subscribers until Cleanup clears them.
    /// </summary>
    private readonly UiWeakEvent attributeChangedUiWeakEvent = new();

    /// <inheritdoc />
    public event EventHandler<EventArgs<TandemProperties>> AttributeChanged
    {
        add => attributeChangedUiWeakEvent.Add(value);
        remove => attributeChangedUiWeakEvent.Remove(value);
    }

    /// <summary>
    /// Does fire the event.
    /// </summary>
    /// <param name="sender">Source of the event.</param>
    /// <param name="e">Event argument.</param>
    void OnDataAttributeChanged(object sender, EventArgs<TandemProperties> e)
    {
        // Only IsEnabled gets a property notification here; any other argument is only passed on
        // to AttributeChanged listeners.
        switch (e.Argument)
        {
            case TandemProperties.IsEnabled:
            {
                OnPropertyChanged(() => IsEnabled);
                break;
            }
            // Coupling width, needle bed width and needle count can change together, so all three
            // are raised.
            // case TandemProperties.Attribute: (other version)
            // {
            //     OnPropertyChanged(() => CouplingWidth);
            //     OnPropertyChanged(() => NeedleBedWidth);
            //     OnPropertyChanged(() => NeedleCount);
            //     break;
            // }
        }

        // Sent for each argument, with this view model as sender.
        attributeChangedUiWeakEvent.FireEvent(this, new EventArgs<TandemProperties>(e.Argument));
    }

    #endregion

    #region Methods

    /// <summary>
    /// Updates the machine data.
    /// </summary>
    /// <param name="dataAttribute">New machine data attribute data.</param>
    public void UpdateMachineData(IMcAttribTandem dataAttribute)
    {
        // Unsubscribing first keeps the old attribute from still driving this view model. A null
        // argument throws at the re-subscribe, after the field has already changed.
        DataAttribute.DataChanged -= OnDataAttributeChanged;
        DataAttribute = dataAttribute;
        DataAttribute.DataChanged += OnDataAttributeChanged;
        OnAllPropertiesChanged();
    }

    #endregion
}
