using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.TableColorTypes;

/// <summary>
/// One entry of the fixed list that TableColorTypesViewModel holds.
/// </summary>
public interface ITableColorTypesItemViewModel : IStaticRepositoryItem<Phx.Components.Data.PatternData.Tables.TableColorTypes>
{
}
