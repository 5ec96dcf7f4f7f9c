using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.ViewModelFactory.Base;
using PlieModelKindData = Phx.Components.Data.PatternData.Yarn;

namespace Phx.Components.ViewModelFactory.StaticRepositories.PlieModelKind;

/// <summary>
/// One entry of the fixed list that PlieModelKindViewModel holds.
/// </summary>
public interface IPlieModelKindItemViewModel : IStaticRepositoryItem<PlieModelKindData.PlieModelKind>
{
}
