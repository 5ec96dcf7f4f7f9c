/*
 * Binds IMcAttribTandem data. IsEnabled and CouplingWidth are writable, PossibleTandemList and
 * PossibleCouplingWidthList supply candidate values, and the remaining getters give the needle
 * count, bed width and system distance. AttributeChanged reports edits as TandemProperties.
 */
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.ViewModelFactory.Base;
using System.ComponentModel;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine.Attribute;

public interface IMachineTandemViewModel : IRepositoryBindingBase, INotifyPropertyChanged
{
    int CouplingWidth { get; set; }

    IMcAttribTandem DataAttribute { get; }
    bool IsAvailable { get; }
    bool IsEnabled { get; set; }
    double NeedleBedWidth { get; }
    int NeedleCount { get; }

    IEnumerable<IMcAttribTandemItem> PossibleTandemList { get; }

    IEnumerable<int> PossibleCouplingWidthList { get; }
    double SysDistance { get; }

    event EventHandler<EventArgs<TandemProperties>>? AttributeChanged;
}
