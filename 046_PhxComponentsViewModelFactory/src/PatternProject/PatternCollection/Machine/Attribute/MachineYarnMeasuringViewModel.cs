/*
 * Exposes a machine's yarn measuring attribute to the UI: supplier type, Stixx option, Stixx type
 * and mounting type. Each of the four editable properties reads straight from the wrapped
 * attribute and writes through a transaction, skipping equal values. Notifications flow the other
 * way. The attribute's DataChanged event, subscribed in the constructor, is turned into a property
 * notification and re-raised through AttributeChanged. Cleanup and UpdateMachineData are the two
 * places that detach from an attribute.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine.Attribute
{
    public class MachineYarnMeasuringViewModel : BindingBase, IMachineYarnMeasuringViewModel, IRepositoryBindingBase, INotifyPropertyChanged, ICleanup
    {
        private readonly UiWeakEvent attributeChangedUiWeakEvent = new();

        public MachineYarnMeasuringViewModel(MachineDataViewModel parentViewModel, IMcAttribYarnMeasuring dataAttribute)
        {
            ParentViewModel = parentViewModel;
            DataAttribute = dataAttribute;
            DataAttribute.DataChanged += OnDataAttributeChanged;
        }

        public IMcAttribYarnMeasuring DataAttribute { get; private set; }

        public FournisseurType FournisseurTypeId
        {
            get => DataAttribute.FournisseurTypeId;
            set
            {
                // The write runs through TransactionManagerHelper.UseTransaction under the machine
                // admin transaction id. No notification is raised here; it comes back through
                // OnDataAttributeChanged if the attribute reports the change.
                if (FournisseurTypeId != value)
                {
                    value = TransactionManagerHelper.UseTransaction(
                        TransactionId.PhxMachineAdminUI,
                        () => DataAttribute.FournisseurTypeId = value);
                }
            }
        }

        public MachineDataViewModel ParentViewModel { get; }

        public bool StixxOption
        {
            get => DataAttribute.StixxOption;
            set
            {
                // Same pattern as FournisseurTypeId: an unchanged value never reaches the
                // transaction helper.
                if (StixxOption != value)
                {
                    value = TransactionManagerHelper.UseTransaction(
                        TransactionId.PhxMachineAdminUI,
                        () => DataAttribute.StixxOption = value);
                }
            }
        }

        public StixxExtensionType StixxTypeId
        {
            get => DataAttribute.StixxTypeId;
            set
            {
                if (StixxTypeId != value)
                {
                    value = TransactionManagerHelper.UseTransaction(
                        TransactionId.PhxMachineAdminUI,
                        () => DataAttribute.StixxTypeId = value);
                }
            }
        }

        public YarnMeasuringMountingType YarnMeasuringMountingTypeId
        {
            get => DataAttribute.YarnMeasuringMountingTypeId;
            set
            {
                if (YarnMeasuringMountingTypeId != value)
                {
                    value = TransactionManagerHelper.UseTransaction(
                        TransactionId.PhxMachineAdminUI,
                        () => DataAttribute.YarnMeasuringMountingTypeId = value);
                }
            }
        }

        public void Cleanup()
        {
            // Without this call the attribute's event still references this view model, and it
            // keeps forwarding changes.
            DataAttribute.DataChanged -= OnDataAttributeChanged;
            attributeChangedUiWeakEvent.Clear();
        }

        public event EventHandler<EventArgs<YarnMeasuringProperties>>? AttributeChanged
        {
            add => attributeChangedUiWeakEvent.Add(value);
            remove => attributeChangedUiWeakEvent.Remove(value);
        }

        private void OnDataAttributeChanged(object? sender, EventArgs<YarnMeasuringProperties> e)
        {
            // Each of the four property kinds maps to its bindable property, and any other kind
            // only reaches AttributeChanged listeners. The forwarded arguments carry the same
            // property kind in a new EventArgs instance, with this view model as the sender.
            switch (e.Argument)
            {
                case YarnMeasuringProperties.StixxOption:
                    OnPropertyChanged(() => StixxOption);
                    break;
                case YarnMeasuringProperties.StixxTypeId:
                    OnPropertyChanged(() => StixxTypeId);
                    break;
                case YarnMeasuringProperties.FournisseurTypeId:
                    OnPropertyChanged(() => FournisseurTypeId);
                    break;
                case YarnMeasuringProperties.YarnMeasuringMountingTypeId:
                    OnPropertyChanged(() => YarnMeasuringMountingTypeId);
                    break;
            }
            attributeChangedUiWeakEvent.FireEvent(this, new EventArgs<YarnMeasuringProperties>(e.Argument));
        }

        public void UpdateMachineData(IMcAttribYarnMeasuring dataAttribute)
        {
            // Unsubscribing before the swap matters, because otherwise the old attribute would
            // keep calling this handler. OnAllPropertiesChanged then refreshes every binding,
            // since all four values may differ on the new attribute.
            DataAttribute.DataChanged -= OnDataAttributeChanged;
            DataAttribute = dataAttribute;
            DataAttribute.DataChanged += OnDataAttributeChanged;

            OnAllPropertiesChanged();
        }
    }
}
