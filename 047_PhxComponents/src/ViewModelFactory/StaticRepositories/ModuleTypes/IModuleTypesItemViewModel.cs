using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ModuleTypes;

/// <summary>
/// One entry of the fixed list that ModuleTypesViewModel holds.
/// </summary>
public interface IModuleTypesItemViewModel : IStaticRepositoryItem<Phx.Components.Data.PatternData.KnittingElements.ModuleTypes>
{
}
