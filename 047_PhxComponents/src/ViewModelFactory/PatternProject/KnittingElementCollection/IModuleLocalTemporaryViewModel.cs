using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;

/// <summary>
/// The contract of ModuleLocalTemporaryViewModel, as its callers use it.
/// </summary>
public interface IModuleLocalTemporaryViewModel : IModuleLocalViewModel
{
}
