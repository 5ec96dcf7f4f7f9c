using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.SingleShapePositionAtBody;

/// <summary>
/// One entry of the fixed list that SingleShapePositionAtBodyViewModel holds.
/// </summary>
public interface ISingleShapePositionAtBodyItemViewModel : IStaticRepositoryItem<Data.PatternData.Tables.SingleShapePositionAtBody>
{
}
