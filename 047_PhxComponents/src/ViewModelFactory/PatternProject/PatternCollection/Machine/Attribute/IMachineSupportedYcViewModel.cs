/*
 * Describes which Yc types a machine supports. AllSupportedYcTypes and the settable
 * PossibleYcTypes collection hold IMcAttribSupportedYcItem entries, and YcTypeOption answers a
 * yes/no question for one YcType. AttributeChanged reports edits with a SupportedYcProperties
 * payload.
 */
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.ViewModelFactory.Base;
using System.ComponentModel;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine.Attribute;

public interface IMachineSupportedYcViewModel : IRepositoryBindingBase, INotifyPropertyChanged
{
    IMcAttribSupportedYc DataAttribute { get; }

    IntarsiaYarnCarrierDriveType IntarsiaYarnCarrierDriveType { get; set; }

    bool IsYcTypeAutarc { get; }

    /// <summary>
    /// Unlike the getter-only AllSupportedYcTypes, this collection can be replaced as a whole
    /// through its setter.
    /// </summary>
    ICollection<IMcAttribSupportedYcItem> PossibleYcTypes { get; set; }

    IEnumerable<Data.PatternData.Machine.IMcAttribSupportedYcItem> AllSupportedYcTypes { get; }

    bool YcTypeOption(YcType x);

    event EventHandler<EventArgs<SupportedYcProperties>>? AttributeChanged;
}
