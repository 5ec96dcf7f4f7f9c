using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.ColorArrangeElementCollection;

namespace Phx.Components.ViewModelFactory.Base.State;

/// <summary>
/// The contract of ColorArrangementStateViewModel, as its callers use it.
/// </summary>
public interface IColorArrangementStateViewModel : IStateBaseViewModel
{
}
