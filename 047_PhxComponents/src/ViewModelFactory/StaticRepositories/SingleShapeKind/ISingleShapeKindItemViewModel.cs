using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.SingleShapeKind;

/// <summary>
/// One entry of the fixed list that SingleShapeKindViewModel holds.
/// </summary>
public interface ISingleShapeKindItemViewModel : IStaticRepositoryItem<Data.PatternData.Tables.SingleShapeKind>
{
}
