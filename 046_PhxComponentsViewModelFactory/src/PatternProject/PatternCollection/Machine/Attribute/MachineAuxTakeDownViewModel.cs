/*
 * Wraps one auxiliary take-down attribute of a machine for the UI. Reads pass straight through to
 * the data attribute, and writes to IsEnabled go through a transaction. Change notifications from
 * the data come back out as property-changed and AttributeChanged events. The owning
 * MachineDataViewModel creates it, can swap in a new data attribute through UpdateMachineData, and
 * calls Cleanup to drop the data subscription and all listeners.
 */
using System;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine.Attribute;

public class MachineAuxTakeDownViewModel : BindingBase, IMachineAuxTakeDownViewModel, ICleanup
{
    /// <summary>
    /// Holds the AttributeChanged listeners; Cleanup empties it.
    /// </summary>
    private readonly UiWeakEvent attributeChangedUiWeakEvent = new UiWeakEvent();

    public MachineAuxTakeDownViewModel(MachineDataViewModel parentViewModel, IMcAttribAuxTakeDown dataAttribute)
    {
        ParentViewModel = parentViewModel;
        DataAttribute = dataAttribute;

        DataAttribute.DataChanged += OnDataAttributeChanged;
    }

    public IMcAttribAuxTakeDown DataAttribute { get; private set; }
    public bool HasTakeDownPressureOption => DataAttribute.HasTakeDownPressureOption;

    public bool IsEnabled
    {
        get => DataAttribute.IsEnabled;
        set
        {
            // An equal value skips the transaction entirely; a different one is written to the
            // data attribute inside a transaction tagged UpdateMachineAttribute.
            if (IsEnabled != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.UpdateMachineAttribute, () => DataAttribute.IsEnabled = value);
            }
        }
    }

    public MachineDataViewModel ParentViewModel { get; }
    public AuxTakeDownType TypeId => DataAttribute.TypeId;

    public void Cleanup()
    {
        DataAttribute.DataChanged -= OnDataAttributeChanged;
        attributeChangedUiWeakEvent.Clear();
    }

    public event EventHandler<EventArgs<AuxTakeDownProperties>>? AttributeChanged
    {
        add => attributeChangedUiWeakEvent.Add(value);
        remove => attributeChangedUiWeakEvent.Remove(value);
    }

    private void OnDataAttributeChanged(object sender, EventArgs<AuxTakeDownProperties> e)
    {
        // IsEnabled is the only argument that raises a specific PropertyChanged here; any other
        // argument raises none but is still forwarded below.
        switch (e.Argument)
        {
            case AuxTakeDownProperties.IsEnabled:
                OnPropertyChanged(() => IsEnabled);
                break;
        }
        // Every change is forwarded to AttributeChanged listeners with the same argument and this
        // view model as sender.
        attributeChangedUiWeakEvent.FireEvent(this, new EventArgs<AuxTakeDownProperties>(e.Argument));
    }

    public void UpdateMachineData(IMcAttribAuxTakeDown dataAttribute)
    {
        // Unsubscribe from the old attribute before replacing it, otherwise changes on the
        // discarded data would still reach this view model; OnAllPropertiesChanged then refreshes
        // every binding at once.
        DataAttribute.DataChanged -= OnDataAttributeChanged;
        DataAttribute = dataAttribute;
        DataAttribute.DataChanged += OnDataAttributeChanged;

        OnAllPropertiesChanged();
    }
}
