using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using System.Windows;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ControlDataGroup;

/// <summary>
/// One entry of the fixed list that ControlDataGroupKindViewModel holds.
/// </summary>
public interface IControlDataGroupKindItemViewModel : IStaticRepositoryItem<ViewModelFactory.Base.ControlDataGroupKind>
{
}
