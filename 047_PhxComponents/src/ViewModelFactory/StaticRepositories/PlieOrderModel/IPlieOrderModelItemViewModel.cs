using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.PlieOrderModel;

/// <summary>
/// One entry of the fixed list that PlieOrderModelViewModel holds.
/// </summary>
public interface IPlieOrderModelItemViewModel : IStaticRepositoryItem<Data.PatternData.Yarn.PlieOrderModel>
{
}
