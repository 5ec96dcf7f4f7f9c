using Phx.Components.Data.PatternData.Machine;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.YcType;

/// <summary>
/// Fixed list of YcType entries.
/// </summary>
public interface IYcTypeViewModel : IStaticRepository<IYcTypeItemViewModel>
{
}
