using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.YpiInstructionKind;

/// <summary>
/// One entry of the fixed list that YpiInstructionKindViewModel holds.
/// </summary>
public interface IYpiInstructionKindItemViewModel : IStaticRepositoryItem<Data.PatternData.State.YpiInstructionKind>
{
}
