/*
 * Binds IMcAttribYarnMeasuring data through four writable settings: the StixxOption flag and three
 * enum-typed ids. AttributeChanged reports edits as YarnMeasuringProperties, and
 * INotifyPropertyChanged serves bindings.
 */
using System.ComponentModel;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine.Attribute;

public interface IMachineYarnMeasuringViewModel : IRepositoryBindingBase, INotifyPropertyChanged
{
    event EventHandler<EventArgs<YarnMeasuringProperties>>? AttributeChanged;
    bool StixxOption { get; set; }
    StixxExtensionType StixxTypeId { get; set; }
    FournisseurType FournisseurTypeId { get; set; }
    YarnMeasuringMountingType YarnMeasuringMountingTypeId { get; set; }
    IMcAttribYarnMeasuring DataAttribute { get; }
}
