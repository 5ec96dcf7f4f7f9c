/*
 * Wraps a machine clamp attribute for binding. Read-only flags and configuration lists pass
 * straight through, and writes to UsedConfigId go through a ModifyMachineData transaction. Changes
 * reported by the attribute's DataChanged event are relayed as a UsedConfigId property
 * notification when that property changed, and always as an AttributeChanged event.
 * UpdateMachineData moves the subscription to a new attribute, and Cleanup removes it.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine.Attribute
{
    public class MachineClampViewModel : BindingBase, IMachineClampViewModel
    {
        /// <summary>
        /// Holds the AttributeChanged subscribers; Cleanup empties it so that no handler is called
        /// once the view model is retired.
        /// </summary>
        private readonly UiWeakEvent _attributeChangedUiWeakEvent = new UiWeakEvent();

        public MachineClampViewModel(MachineDataViewModel parentViewModel, IMcAttribClamp dataAttribute)
        {
            ParentViewModel = parentViewModel;
            DataAttribute = dataAttribute;

            DataAttribute.DataChanged += OnDataAttributeChanged;
        }

        #region IMcAttribClamp Members


        /// <summary>
        /// Gets the data attribute interface.
        /// </summary>
        public IMcAttribClamp DataAttribute { get; private set; }

        /// <summary>
        /// Flag if clamp delay is possible
        /// </summary>
        public bool IsClampDelay
        {
            get { return DataAttribute.IsClampDelay; }
        }

        /// <summary>
        /// True if Clamp is possible
        /// </summary>
        public bool IsClampPossible
        {
            get { return DataAttribute.IsClampPossible; }
        }

        public MachineDataViewModel ParentViewModel { get; }

        /// <summary>
        /// Possible configuration list
        /// </summary>
        public IEnumerable<IMcAttribClampItem> PossibleConfigurations
        {
            get { return DataAttribute.PossibleConfigurations; }
        }

        /// <summary>
        /// actual configuration to use (from <see cref="PossibleConfigurations"/>) | may be null
        /// </summary>
        public IMcAttribClampItem UsedConfig
        {
            get { return DataAttribute.UsedConfig; }
        }

        /// <summary>
        /// Currently used configuration 'ConfigId' from possible configuration list 
        /// </summary>
        public int UsedConfigId
        {
            get { return DataAttribute.UsedConfigId; }
            set
            {
                // Equal ids skip the transaction, so rewriting the current id leaves no
                // modification behind.
                if (UsedConfigId != value)
                {
                    // No PropertyChanged is raised here; the notification arrives from
                    // OnDataAttributeChanged once the attribute reports UsedConfigId.
                    TransactionManagerHelper.UseTransaction(TransactionId.ModifyMachineData,
                        () => DataAttribute.UsedConfigId = value);
                }
            }
        }
        #endregion

        #region ICleanup Members

        public void Cleanup()
        {
            DataAttribute.DataChanged -= OnDataAttributeChanged;
            _attributeChangedUiWeakEvent.Clear();
        }
        #endregion

        #region System.ComponentModel.INotifyPropertyChanged Members

        public event EventHandler<EventArgs<ClampProperties>> AttributeChanged
        {
            add { _attributeChangedUiWeakEvent.Add(value); }
            remove { _attributeChangedUiWeakEvent.Remove(value); }
        }

        private void OnDataAttributeChanged(object sender, EventArgs<ClampProperties> e)
        {
            // UsedConfigId is the only writable wrapper property, so it is the only one
            // re-notified; other properties are just relayed.
            if (e.Argument == ClampProperties.UsedConfigId)
                OnPropertyChanged(() => UsedConfigId);

            // Re-raises the same property with this view model as sender.
            _attributeChangedUiWeakEvent.FireEvent(this, new EventArgs<ClampProperties>(e.Argument));
        }
        #endregion


        /// <summary>
        /// Updates the using data attribute instance.
        /// </summary>
        /// <param name="dataAttribute">Data attribute.</param>
        public void UpdateMachineData(IMcAttribClamp dataAttribute)
        {
            // Detaches from the old attribute before replacing it, so the old attribute's changes
            // no longer reach this view model.
            DataAttribute.DataChanged -= OnDataAttributeChanged;

            DataAttribute = dataAttribute;

            DataAttribute.DataChanged += OnDataAttributeChanged;

            // Reports UsedConfigId to AttributeChanged listeners because the new attribute may
            // hold another configuration and the swap raises no DataChanged. The other properties
            // are covered for bindings by OnAllPropertiesChanged.
            _attributeChangedUiWeakEvent.FireEvent(this,
                                                   new EventArgs<ClampProperties>(ClampProperties.UsedConfigId));
            OnAllPropertiesChanged();
        }
    }
}
