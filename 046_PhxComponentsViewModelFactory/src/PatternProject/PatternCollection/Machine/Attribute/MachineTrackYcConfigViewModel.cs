/*
 * Exposes a machine's track YC configuration attribute to the UI. Read-only properties pass
 * through to the wrapped attribute, while writes to UsedConfigId go through a transaction. The
 * constructor subscribes to the attribute's DataChanged event. OnDataAttributeChanged turns those
 * reports into property notifications and re-raises them through AttributeChanged. Cleanup or
 * UpdateMachineData detaches from an attribute, and until then the subscription keeps this view
 * model reachable from it.
 */
using System;
using System.Collections.Generic;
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
    public class MachineTrackYcConfigViewModel : BindingBase, IMachineTrackYcConfigViewModel, IRepositoryBindingBase, INotifyPropertyChanged, ICleanup
    {
        private readonly UiWeakEvent attributeChangedUiWeakEvent = new();

        public MachineTrackYcConfigViewModel(MachineDataViewModel parentViewModel, IMcAttribTrackYcConfig dataAttribute)
        {
            ParentViewModel = parentViewModel;
            DataAttribute = dataAttribute;
            DataAttribute.DataChanged += OnDataAttributeChanged;
        }

        public int[] ConfigIds => DataAttribute.ConfigIds;

        public IMcAttribTrackYcConfig DataAttribute { get; private set; }
        public bool HighResolution => DataAttribute.HighResolution;
        public MachineDataViewModel ParentViewModel { get; }

        public int TrackCount => DataAttribute.TrackCount;
        public int UsedConfigId
        {
            get => DataAttribute.UsedConfigId;
            set
            {
                // Equal values are skipped. The setter raises no notification itself, so the UI
                // learns of the change only when the attribute reports it through DataChanged.
                if (UsedConfigId != value)
                {
                    value = TransactionManagerHelper.UseTransaction(
                        TransactionId.PhxMachineAdminUI,
                        () => DataAttribute.UsedConfigId = value);
                }
            }
        }

        public int YcCountPerSystem => DataAttribute.YcCountPerSystem;

        public int YcCountPerTrack => DataAttribute.YcCountPerTrack;

        public int YcCountPerTrackClamp => DataAttribute.YcCountPerTrackClamp;

        public int YcCountPerTrackKaW => DataAttribute.YcCountPerTrackKaW;

        public void Cleanup()
        {
            DataAttribute.DataChanged -= OnDataAttributeChanged;
            // Both steps are needed: the first stops this object from hearing the attribute, and
            // the second drops the handlers registered on AttributeChanged.
            attributeChangedUiWeakEvent.Clear();
        }

        public event EventHandler<EventArgs<TrackYcConfigProperties>>? AttributeChanged
        {
            add => attributeChangedUiWeakEvent.Add(value);
            remove => attributeChangedUiWeakEvent.Remove(value);
        }

        public IEnumerable<IMcAttribTrackYcConfigItem> GetTrackYcConfig(int configId)
        {
            return DataAttribute.GetTrackYcConfig(configId);
        }

        private void OnDataAttributeChanged(object? sender, EventArgs<TrackYcConfigProperties> e)
        {
            // Only UsedConfigId is a bindable property here. Every argument, handled or not, still
            // reaches AttributeChanged listeners, who receive this view model as the sender.
            switch (e.Argument)
            {
                case TrackYcConfigProperties.UsedConfigId:
                    OnPropertyChanged(() => UsedConfigId);
                    break;
            }
            attributeChangedUiWeakEvent.FireEvent(this, new EventArgs<TrackYcConfigProperties>(e.Argument));
        }


        public void UpdateMachineData(IMcAttribTrackYcConfig dataAttribute)
        {
            // The handler moves from the old attribute to the new one before all bindings are
            // refreshed, so later changes to the old attribute no longer reach this view model.
            DataAttribute.DataChanged -= OnDataAttributeChanged;
            DataAttribute = dataAttribute;
            DataAttribute.DataChanged += OnDataAttributeChanged;

            OnAllPropertiesChanged();
        }
    }
}
