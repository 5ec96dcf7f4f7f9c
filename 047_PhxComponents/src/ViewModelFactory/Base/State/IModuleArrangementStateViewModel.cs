using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.KnittingArrangeElementCollection;

namespace Phx.Components.ViewModelFactory.Base.State;

/// <summary>
/// The contract of ModuleArrangementStateViewModel, as its callers use it.
/// </summary>
public interface IModuleArrangementStateViewModel : IStateBaseViewModel
{
}
