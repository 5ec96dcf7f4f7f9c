using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.YarnQualityUnit;

/// <summary>
/// Fixed list of YarnQualityUnit entries.
/// </summary>
public interface IYarnQualityUnitViewModel : IStaticRepository<IYarnQualityUnitItemViewModel>
{
}
