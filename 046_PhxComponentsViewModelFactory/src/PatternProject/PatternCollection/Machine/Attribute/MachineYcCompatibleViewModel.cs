/*
 * Exposes a machine's YC compatibility attribute to the UI as a read-only mapping from each YC
 * type to a table of its compatibility with other YC types. Unlike the editable attribute view
 * models, it subscribes to no attribute events and needs no cleanup.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine.Attribute
{
    public class MachineYcCompatibleViewModel : BindingBase, IMachineYcCompatibleViewModel, IRepositoryBindingBase, INotifyPropertyChanged
    {
        public MachineYcCompatibleViewModel(MachineDataViewModel parentViewModel, IMcAttribYcCompatible dataAttribute)
        {
            ParentViewModel = parentViewModel;
            DataAttribute = dataAttribute;
        }

        public IMcAttribYcCompatible DataAttribute { get; private set; }

        public MachineDataViewModel ParentViewModel { get; }

        public IReadOnlyDictionary<YcType, IReadOnlyDictionary<YcType, YcCompatibility>> YcCompatibleTypeMapping
            => DataAttribute.YcCompatibleTypeMapping;

        public void UpdateMachineData(IMcAttribYcCompatible dataAttribute)
        {
            // Swapping the attribute is the only step here that refreshes bindings, since no
            // change events are received.
            DataAttribute = dataAttribute;
            OnAllPropertiesChanged();
        }
    }
}
