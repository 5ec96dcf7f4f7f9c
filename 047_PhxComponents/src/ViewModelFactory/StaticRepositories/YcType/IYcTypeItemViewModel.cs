using Phx.Components.Data.PatternData.Machine;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.YcType;

/// <summary>
/// One entry of the fixed list that YcTypeViewModel holds.
/// </summary>
public interface IYcTypeItemViewModel : IStaticRepositoryItem<Data.PatternData.Machine.YcType>
{
}
