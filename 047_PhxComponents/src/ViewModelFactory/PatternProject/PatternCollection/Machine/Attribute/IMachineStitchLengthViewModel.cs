/*
 * Exposes an IMcAttribStitchLength record with stitch cam lookups: MinMaxValues returns a
 * StitchCamMinMax, and each search returns a StitchCamItem.
 */
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.ViewModelFactory.Base;
using System.ComponentModel;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine.Attribute;

public interface IMachineStitchLengthViewModel : IRepositoryBindingBase, INotifyPropertyChanged
{
    IMcAttribStitchLength DataAttribute { get; }

    StitchCamMinMax MinMaxValues();

    /// <summary>
    /// The two searches differ only in the key: a ushort mm value here, a ushort np value below.
    /// </summary>
    StitchCamItem SearchWithMillimeter(ushort mm);

    StitchCamItem SearchWithNp(ushort np);
}
