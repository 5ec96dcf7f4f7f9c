using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;
using System.Windows.Media;

namespace Phx.Components.ViewModelFactory.StaticRepositories.SystemModification;

/// <summary>
/// One entry of the fixed list that SystemModificationViewModel holds.
/// </summary>
public interface ISystemModificationItemViewModel : IStaticRepositoryItem<(SystemModificationKind Front, SystemModificationKind Rear)>
{
}
