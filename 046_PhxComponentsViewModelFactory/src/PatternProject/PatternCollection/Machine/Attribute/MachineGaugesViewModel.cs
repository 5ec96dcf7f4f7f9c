using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine.Attribute
{
    /// <summary>
    /// Wraps the gauge attribute; GaugeId and NeedleHookGaugeId are the writable values and each is
    /// written in its own undo transaction.
    /// </summary>
    public class MachineGaugesViewModel : BindingBase, IMachineGaugesViewModel
    {
        private readonly UiWeakEvent _attributeChangedUiWeakEvent = new UiWeakEvent();

        public MachineGaugesViewModel(MachineDataViewModel parentViewModel, IMcAttribGauges dataAttribute)
        {
            ParentViewModel = parentViewModel;
            DataAttribute = dataAttribute;

            DataAttribute.DataChanged += OnDataAttributeChanged;
        }

        #region IMcAttribGauges Members

        /// <summary>
        /// Gets the data attribute interface.
        /// </summary>
        public IMcAttribGauges DataAttribute { get; private set; }

        /// <summary>
        /// Gets the Density
        /// </summary>
        public double Density
        {
            get { return DataAttribute.Density; }
        }

        /// <summary>
        /// Gets the gauge
        /// </summary>
        public string Gauge
        {
            get { return DataAttribute.Gauge; }
        }

        /// <summary>
        /// Gets or sets the gauge Id.
        /// </summary>
        public byte GaugeId
        {
            get { return DataAttribute.GaugeId; }
            set
            {
                // Skips the transaction when the id is unchanged; byte keeps the id in 0..255.
                if (GaugeId != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.ModifyMachineData,
                        () => DataAttribute.GaugeId = value);
                }
            }
        }

        /// <summary>
        /// Gets the list of possible gauge configurations.
        /// </summary>
        public IEnumerable<IMcAttribGaugesItem> GaugesList
        {
            get { return DataAttribute.GaugesList; }
        }

        /// <summary>
        /// Gets the stitch count for range in 50mm.
        /// </summary>
        public int NeedleCount
        {
            get { return DataAttribute.NeedleCount; }
        }

        /// <summary>
        /// Gets or sets the needle hook gauge ID.
        /// </summary>
        public int NeedleHookGaugeId
        {
            get { return DataAttribute.NeedleHookGaugeId; }
            set
            {
                // Setting the hook gauge alone does not touch GaugeId; a GaugeId change, though,
                // refreshes both.
                if (NeedleHookGaugeId != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.ModifyMachineData,
                        () => DataAttribute.NeedleHookGaugeId = value);
                }
            }
        }

        /// <summary>
        /// Gets the Nadelanzahl/50 (cm) .
        /// </summary>
        public double NPResolution
        {
            get { return DataAttribute.NPResolution; }
        }

        public MachineDataViewModel ParentViewModel { get; }

        /// <summary>
        /// Gets the possible gauge ids.
        /// </summary>
        public IEnumerable<int> PossibleGaugeIds
        {
            get { return DataAttribute.PossibleGaugeIds; }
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

        public event EventHandler<EventArgs<GaugeProperties>> AttributeChanged
        {
            add { _attributeChangedUiWeakEvent.Add(value); }
            remove { _attributeChangedUiWeakEvent.Remove(value); }
        }

        #endregion

        #region Methods the IMachineGaugesViewModel interface

        /// <returns>A list with all needle hook gauges for the current machine.</returns>
        public IEnumerable<int> NeedleHookGaugeIds()
        {
            return DataAttribute.NeedleHookGaugeIds();
        }

        /// <summary>
        /// Gets a list of needle hook gauges for the current machine and given gauge.
        /// Following rules will be applied to get trustworthy gauges:
        /// <list type="bullet">
        /// <item>GaugeId will be verified</item>
        /// <item>If GetMachineData.NeedleHookGaugeNeedleHookGaugeAvail is true, all machine GaugeIDs between needlegauge and needlehookgauge will be part of the returned list</item>
        /// <item>If GetMachineData.NeedleHookGaugeNeedleHookGaugeAvail is false, the list will contain the given gauge, the next lower ( = next finer) gauge, and the next higher (= next coarser) gauge</item>
        /// </list>
        /// </summary>
        /// <returns>A list with all needle hook gauges for the current machine and given gauge.</returns>
        public IEnumerable<int> NeedleHookGaugeIds(int gaugeId)
        {
            return DataAttribute.NeedleHookGaugeIds(gaugeId);
        }
        #endregion


        /// <summary>
        /// Updates the using data attribute instance.
        /// </summary>
        /// <param name="dataAttribute">Data attribute.</param>
        public void UpdateMachineData(IMcAttribGauges dataAttribute)
        {
            // Unhook before replacing the attribute so the old one stops raising into this view
            // model.
            DataAttribute.DataChanged -= OnDataAttributeChanged;

            DataAttribute = dataAttribute;

            DataAttribute.DataChanged += OnDataAttributeChanged;

            OnAllPropertiesChanged();
        }

        /// <summary>
        /// Maps data-level gauge changes onto the bound properties before forwarding the raw change
        /// to subscribers.
        /// </summary>
        private void OnDataAttributeChanged(object sender, EventArgs<GaugeProperties> e)
        {
            switch (e.Argument)
            {
                case GaugeProperties.GaugeId:
                    // A new gauge can change which hook gauge applies, so both bindings refresh.
                    OnPropertyChanged(() => GaugeId);
                    OnPropertyChanged(() => NeedleHookGaugeId);
                    break;
                
                // case GaugeProperties.GaugeCount: (other version)
                //     OnPropertyChanged(() => GaugeId);
                //     // The parent's full name depends on the gauge count, so it is rebuilt here.
                //     ParentViewModel.UpdateFullName();
                //     break;

                case GaugeProperties.NeedleHookGaugeId:
                    OnPropertyChanged(() => NeedleHookGaugeId);
                    break;
            }

            // Forwarded for every property, including ones the switch does not handle.
            _attributeChangedUiWeakEvent.FireEvent(this, new EventArgs<GaugeProperties>(e.Argument));
        }
    }
}
