using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.YarnRotationModel;

/// <summary>
/// Fixed list of YarnRotationModel entries.
/// </summary>
public interface IYarnRotationModelViewModel : IStaticRepository<IYarnRotationModelItemViewModel>
{
}
