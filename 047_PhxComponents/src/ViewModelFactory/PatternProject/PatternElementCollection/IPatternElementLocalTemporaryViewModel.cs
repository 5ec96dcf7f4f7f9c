using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;

/// <summary>
/// The contract of PatternElementLocalTemporaryViewModel, as its callers use it.
/// </summary>
public interface IPatternElementLocalTemporaryViewModel : IPatternElementLocalViewModel
{
}
