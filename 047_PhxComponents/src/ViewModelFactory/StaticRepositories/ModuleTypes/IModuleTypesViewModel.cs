using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ModuleTypes;

/// <summary>
/// Fixed list of ModuleTypes entries.
/// </summary>
public interface IModuleTypesViewModel : IStaticRepository<IModuleTypesItemViewModel>
{
}
