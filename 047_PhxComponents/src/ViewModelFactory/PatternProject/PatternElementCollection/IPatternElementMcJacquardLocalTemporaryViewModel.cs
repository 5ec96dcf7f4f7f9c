using Phx.Components.Data.PatternData.KnittingElements.MCJacquard;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;

/// <summary>
/// The contract of PatternElementMcJacquardLocalTemporaryViewModel, as its callers use it.
/// </summary>
public interface IPatternElementMcJacquardLocalTemporaryViewModel : IPatternElementMcJacquardLocalViewModel
{
}
