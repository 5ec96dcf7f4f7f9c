/*
 * Wraps a machine memory upgrade attribute for binding. Writes to MemoryID are wrapped in a
 * ModifyMachineData transaction and skipped when the value is unchanged. The list of possible
 * memory configurations passes straight through. Every DataChanged event from the attribute is
 * relayed as AttributeChanged, with this view model as sender. The class raises no PropertyChanged
 * for MemoryID except through OnAllPropertiesChanged in UpdateMachineData.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine.Attribute
{
    public class MachineMemoryUpgradeViewModel : BindingBase, IMachineMemoryUpgradeViewModel
    {
        private readonly UiWeakEvent _attributeChangedUiWeakEvent = new UiWeakEvent();

        public MachineMemoryUpgradeViewModel(MachineDataViewModel parentViewModel, IMcAttribMemoryUpgrade dataAttribute)
        {
            ParentViewModel = parentViewModel;
            DataAttribute = dataAttribute;

            DataAttribute.DataChanged += OnDataAttributeChanged;
        }

        #region IMcAttribMemoryUpgrade Members


        /// <summary>
        /// Gets the data attribute interface.
        /// </summary>
        public IMcAttribMemoryUpgrade DataAttribute { get; private set; }

        /// <summary>
        /// Memory config ID 0..2
        /// </summary>
        public int MemoryID
        {
            get { return DataAttribute.MemoryID; }
            set
            {
                // Equal ids skip the transaction, so rebinding the current value records no
                // modification; the setter raises no notification of its own.
                if (MemoryID != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.ModifyMachineData,
                        () => DataAttribute.MemoryID = value);
                }
            }
        }

        public MachineDataViewModel ParentViewModel { get; }

        /// <summary>
        /// Possible memory configuration list
        /// </summary>
        public IEnumerable<IMcAttribMemoryUpgradeItem> PossibleMachineMemoryConfigurations
        {
            get { return DataAttribute.PossibleMachineMemoryConfigurations; }
        }
        #endregion

        #region ICleanup Members

        /// <summary>
        /// Call before discarding the view model: the attribute's DataChanged event keeps a
        /// reference to it through the handler.
        /// </summary>
        public void Cleanup()
        {
            DataAttribute.DataChanged -= OnDataAttributeChanged;
            _attributeChangedUiWeakEvent.Clear();
        }
        #endregion

        #region System.ComponentModel.INotifyPropertyChanged Members

        public event EventHandler<EventArgs<MemoryUpgradeProperties>> AttributeChanged
        {
            add { _attributeChangedUiWeakEvent.Add(value); }
            remove { _attributeChangedUiWeakEvent.Remove(value); }
        }

        /// <summary>
        /// Relays every property unfiltered and raises no PropertyChanged, so MemoryID bindings are
        /// not refreshed from here.
        /// </summary>
        private void OnDataAttributeChanged(object sender, EventArgs<MemoryUpgradeProperties> e)
        {
            _attributeChangedUiWeakEvent.FireEvent(this, new EventArgs<MemoryUpgradeProperties>(e.Argument));
        }
        #endregion


        /// <summary>
        /// Updates the using data attribute instance.
        /// </summary>
        /// <param name="dataAttribute">Data attribute.</param>
        public void UpdateMachineData(IMcAttribMemoryUpgrade dataAttribute)
        {
            // Detaches from the old attribute before replacing it, so that attribute no longer
            // raises events into this view model.
            DataAttribute.DataChanged -= OnDataAttributeChanged;

            DataAttribute = dataAttribute;

            DataAttribute.DataChanged += OnDataAttributeChanged;

            // All properties now read the new attribute, so every binding is re-notified;
            // AttributeChanged listeners get no event for the swap.
            OnAllPropertiesChanged();
        }
    }
}
