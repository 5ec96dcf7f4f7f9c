using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.OperationMode;

/// <summary>
/// One entry of the fixed list that OperationModeViewModel holds.
/// </summary>
public interface IOperationModeItemViewModel : IStaticRepositoryItem<OperationModeSfo>
{
}
