using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.YarnQualityUnit;

/// <summary>
/// One entry of the fixed list that YarnQualityUnitViewModel holds.
/// </summary>
public interface IYarnQualityUnitItemViewModel : IStaticRepositoryItem<Data.PatternData.Tables.YarnQualityUnit>
{
}
