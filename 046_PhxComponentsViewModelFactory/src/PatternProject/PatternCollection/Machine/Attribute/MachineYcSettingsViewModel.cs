/*
 * Exposes a machine's YC settings attribute to the UI and passes queries straight through to it.
 * It subscribes to no attribute events and holds no state beyond the attribute and its parent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine.Attribute
{
    public class MachineYcSettingsViewModel : BindingBase, IMachineYcSettingsViewModel, IRepositoryBindingBase, INotifyPropertyChanged
    {
        public MachineYcSettingsViewModel(MachineDataViewModel parentViewModel, IMcAttribYcSettings dataAttribute)
        {
            ParentViewModel = parentViewModel;
            DataAttribute = dataAttribute;
        }

        public IMcAttribYcSettings DataAttribute { get; private set; }

        public MachineDataViewModel ParentViewModel { get; }

        /// <summary>
        /// The clamp and kw flags are passed on unchanged. The result comes from whichever
        /// attribute is current, so it follows UpdateMachineData.
        /// </summary>
        public IEnumerable<IMcAttribYcSettingItem> PossibleDalranixYcSettings(bool clamp, bool kw)
        {
            return DataAttribute.PossibleDalranixYcSettings(clamp, kw);
        }

        public void UpdateMachineData(IMcAttribYcSettings dataAttribute)
        {
            DataAttribute = dataAttribute;
            OnAllPropertiesChanged();
        }
    }
}
