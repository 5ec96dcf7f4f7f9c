/*
 * Exposes a machine's YC stagger attribute to the UI: the editable YDF value and the per-track
 * left and right stagger values in normal, clamp and KaW variants. Writes to YDF go through a
 * transaction, while the stagger lookups forward their out parameters straight from the attribute.
 * DataChanged reports from the attribute, subscribed in the constructor, become property
 * notifications and are re-raised through AttributeChanged until Cleanup or UpdateMachineData
 * detaches them.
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
    public class MachineYcStaggerViewModel : BindingBase, IMachineYcStaggerViewModel, IRepositoryBindingBase, INotifyPropertyChanged, ICleanup
    {
        private readonly UiWeakEvent attributeChangedUiWeakEvent = new();

        public MachineYcStaggerViewModel(MachineDataViewModel parentViewModel, IMcAttribYcStagger dataAttribute)
        {
            ParentViewModel = parentViewModel;
            DataAttribute = dataAttribute;
            DataAttribute.DataChanged += OnDataAttributeChanged;
        }

        public IMcAttribYcStagger DataAttribute { get; private set; }

        public MachineDataViewModel ParentViewModel { get; }

        public int YDF
        {
            get => DataAttribute.YDF;
            set
            {
                // Equal values never reach the transaction. The YDF notification arrives later
                // through OnDataAttributeChanged if the attribute reports the change.
                if (YDF != value)
                {
                    value = TransactionManagerHelper.UseTransaction(
                        TransactionId.PhxMachineAdminUI,
                        () => DataAttribute.YDF = value);
                }
            }
        }

        public void Cleanup()
        {
            DataAttribute.DataChanged -= OnDataAttributeChanged;
            attributeChangedUiWeakEvent.Clear();
        }

        public event EventHandler<EventArgs<YcStaggerProperties>>? AttributeChanged
        {
            add => attributeChangedUiWeakEvent.Add(value);
            remove => attributeChangedUiWeakEvent.Remove(value);
        }

        /// <summary>
        /// Left and right come straight from the attribute for the given track, and the same holds
        /// for the clamp and KaW variants below.
        /// </summary>
        public void GetStagger(int track, out int left, out int right)
        {
            DataAttribute.GetStagger(track, out left, out right);
        }

        public void GetStaggerClamp(int track, out int left, out int right)
        {
            DataAttribute.GetStaggerClamp(track, out left, out right);
        }

        public void GetStaggerKaw(int track, out int left, out int right)
        {
            DataAttribute.GetStaggerKaw(track, out left, out right);
        }

        private void OnDataAttributeChanged(object? sender, EventArgs<YcStaggerProperties> e)
        {
            // Stagger changes have no bindable property because the values are fetched through the
            // Get methods. Those three cases therefore only reach AttributeChanged listeners.
            switch (e.Argument)
            {
                case YcStaggerProperties.YDF:
                    OnPropertyChanged(() => YDF);
                    break;
                case YcStaggerProperties.YcStagger:
                    break;
                case YcStaggerProperties.YcStaggerClamp:
                    break;
                case YcStaggerProperties.YcStaggerKaw:
                    break;
            }
            attributeChangedUiWeakEvent.FireEvent(this, new EventArgs<YcStaggerProperties>(e.Argument));
        }

        public void UpdateMachineData(IMcAttribYcStagger dataAttribute)
        {
            // The handler is moved before the refresh so the old attribute no longer calls into
            // this view model after the swap.
            DataAttribute.DataChanged -= OnDataAttributeChanged;
            DataAttribute = dataAttribute;
            DataAttribute.DataChanged += OnDataAttributeChanged;

            OnAllPropertiesChanged();
        }
    }
}
