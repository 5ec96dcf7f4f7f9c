using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.DirectionType;

/// <summary>
/// One entry of the fixed list that DirectionTypeViewModel holds.
/// </summary>
public interface IDirectionTypeItemViewModel : IStaticRepositoryItem<Phx.Components.Data.PatternData.Tables.DirectionType?>
{
}
