using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.PresserFootSystemSideKind;

/// <summary>
/// One entry of the fixed list that PresserFootSystemSideKindViewModel holds.
/// </summary>
public interface IPresserFootSystemSideKindItemViewModel : IStaticRepositoryItem<PresserFootSystemSide>
{
}
