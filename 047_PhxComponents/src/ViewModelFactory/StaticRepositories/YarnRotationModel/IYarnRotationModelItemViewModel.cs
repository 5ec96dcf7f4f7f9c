using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.YarnRotationModel;

/// <summary>
/// One entry of the fixed list that YarnRotationModelViewModel holds.
/// </summary>
public interface IYarnRotationModelItemViewModel : IStaticRepositoryItem<Data.PatternData.Yarn.YarnRotationModel>
{
}
