using System;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine.Attribute
{
    /// <summary>
    /// Objekt zum Verwalten von Nackenblechprüfungen.
    /// </summary>
    public class MachineCombViewModel : BindingBase, IMachineCombViewModel
    {
        private readonly UiWeakEvent _attributeChangedUiWeakEvent = new UiWeakEvent();

        public MachineCombViewModel(MachineDataViewModel parentViewModel, IMcAttribComb dataAttribute)
        {
            ParentViewModel = parentViewModel;
            DataAttribute = dataAttribute;

            DataAttribute.DataChanged += OnDataAttributeChanged;
        }

        #region IMcAttribComb Members


        /// <summary>
        /// Gets the data attribute interface.
        /// </summary>
        public IMcAttribComb DataAttribute { get; private set; }

        /// <summary>
        /// True if it is checked
        /// Protected by 'IsAvailable'. <br/>
        /// -> "IsAvailable && (check1 || check2 || check3 || check4 || ...)" returns true.
        /// </summary>
        public bool Check
        {
            get { return DataAttribute.Check; }
        }

        /// <summary>
        /// returns if is available (value from machine section)
        /// </summary>
        public bool IsAvailable
        {
            get { return DataAttribute.IsAvailable; }
        }

        /// <summary>
        /// Makes the necessary checks in the components according to the pattern
        /// </summary>
        public bool IsEnabled
        {
            get { return DataAttribute.IsEnabled; }
            set
            {
                // Skips the undo transaction when the value is unchanged.
                if (IsEnabled != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.ModifyMachineData,
                        () => DataAttribute.IsEnabled = value);
                }
            }
        }

        public MachineDataViewModel ParentViewModel { get; }

        /// <summary>
        /// 0: normal, 1: cap, 2: V.I.K, 3: Reissverschluss
        /// </summary>
        public CombType TypeId
        {
            get { return DataAttribute.TypeId; }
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

        public event EventHandler<EventArgs<CombProperties>> AttributeChanged
        {
            add { _attributeChangedUiWeakEvent.Add(value); }
            remove { _attributeChangedUiWeakEvent.Remove(value); }
        }

        private void OnDataAttributeChanged(object sender, EventArgs<CombProperties> e)
        {
            // An availability change can also change what IsEnabled reports, so both raise
            // IsEnabled; Check and IsAvailable get no property change of their own.
            if (e.Argument == CombProperties.IsEnabled /* || e.Argument == CombProperties.Availability (other version: CombProperties holds no Availability) */)
                OnPropertyChanged(() => IsEnabled);

            _attributeChangedUiWeakEvent.FireEvent(this, new EventArgs<CombProperties>(e.Argument));
        }
        #endregion


        /// <summary>
        /// Updates the using data attribute instance.
        /// </summary>
        /// <param name="dataAttribute">Data attribute.</param>
        public void UpdateMachineData(IMcAttribComb dataAttribute)
        {
            // Move the handler from the old attribute to the new one so only the current attribute
            // drives updates.
            DataAttribute.DataChanged -= OnDataAttributeChanged;

            DataAttribute = dataAttribute;

            DataAttribute.DataChanged += OnDataAttributeChanged;

            OnAllPropertiesChanged();
        }
    }
}
