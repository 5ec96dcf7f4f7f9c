using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.SintralInstructionPosition;

/// <summary>
/// One entry of the fixed list that SintralInstructionPositionViewModel holds.
/// </summary>
public interface ISintralInstructionPositionItemViewModel : IStaticRepositoryItem<Data.PatternData.Tables.SintralInstructionPosition>
{
}
