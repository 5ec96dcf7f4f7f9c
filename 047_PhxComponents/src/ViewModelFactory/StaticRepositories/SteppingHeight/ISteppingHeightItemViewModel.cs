using Phx.Components.Data.PatternData.Shape;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.SteppingHeight;

/// <summary>
/// One entry of the fixed list that SteppingHeightViewModel holds.
/// </summary>
public interface ISteppingHeightItemViewModel : IStaticRepositoryItem<Data.PatternData.Shape.SteppingHeight>
{
}
