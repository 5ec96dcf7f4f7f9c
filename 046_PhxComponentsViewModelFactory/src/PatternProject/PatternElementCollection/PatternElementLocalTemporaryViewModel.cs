namespace Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;

using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.ViewModelFactory.PatternProject;

/// <summary>
/// IPatternElementLocalTemporaryViewModel implementation
/// </summary>
public class PatternElementLocalTemporaryViewModel : PatternElementLocalViewModel
    , IPatternElementLocalTemporaryViewModel
{
    /// <summary>Initializes a new instance of the <see cref="PatternElementLocalTemporaryViewModel" /> class.</summary>
    /// <param name="parentViewModel">The parent view model.</param>
    /// <param name="patternElementData">The pattern element data.</param>
    /// <returns>A new instance of the <see cref="PatternElementLocalTemporaryViewModel" /> class.</returns>
    public PatternElementLocalTemporaryViewModel(PatternElementCollectionViewModel parentViewModel, IPatternElementData patternElementData)
        : base(parentViewModel, patternElementData)
    {
    }
}
