/*
 * Builds a state that shows a pattern after the pattern's first pending form has been burned in.
 * The three public methods set the two mode fields and then call CreateInternal, which reads them
 * to choose among the three IBurnInShape emulations. If there are no pending forms, or the first
 * one has no rastered form, the design state itself is returned. Otherwise the design is copied
 * into a new pattern element, which is cut, tagged as an emulated burn-in shape and returned. If
 * the project was unmodified beforehand, its modified flag is reset afterwards.
 */
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using System.Linq;

namespace Phx.Components.Business;

internal class BurnInShapeEmulator : IBurnInShapeEmulator
{
    /// <summary>
    /// Set by the public entry points just before each CreateInternal call; at most one of the two
    /// is true.
    /// </summary>
    private bool isIgnoringFinshingState;
    private bool isIgnoringPendingForm;

    public IStateDataBase Create(IDesignStateData designState)
    {
        isIgnoringFinshingState = false;
        isIgnoringPendingForm = false;
        return CreateInternal(designState);
    }

    public IStateDataBase CreateWithoutFinishingState(IDesignStateData designState)
    {
        isIgnoringFinshingState = true;
        isIgnoringPendingForm = false;
        return CreateInternal(designState);
    }

    public IStateDataBase CreateWithoutPendingForm(IDesignStateData designState)
    {
        isIgnoringFinshingState = false;
        isIgnoringPendingForm = true;
        return CreateInternal(designState);
    }

    private IStateDataBase CreateInternal(IDesignStateData designState)
    {
        var pattern = designState.SinglePattern;
        // Without pending forms the input object itself is returned and no pattern element is
        // created.
        if (pattern.PendingForms.Count == 0)
        {
            return designState;
        }

        // Captured before a pattern element is created and filled, so that an unmodified project
        // can be reset below.
        var isModified = pattern.PatternProject.IsModified;

        var burnInStateRaw = pattern.PatternProject.PatternElementCollection.CreatePatternElement();
        burnInStateRaw.CreatePatternElement(designState.NrOfNeedles, designState.NrOfRows);
        designState.CopyContent(burnInStateRaw.StateData, true);

        // Only the first pending form's raster is checked, and the IBurnInShape emulations receive
        // the whole pattern.
        if (pattern.PendingForms.First().RasteredForm is null)
        {
            return designState;
        }

        var burnInShape = DependencyInjectionFactory.GetInstance<IBurnInShape>();
        if (isIgnoringFinshingState)
        {
            burnInShape.EmulateCutOutWithOutFinishingState(pattern, burnInStateRaw.StateData);
        }
        else if (isIgnoringPendingForm)
        {
            burnInShape.EmulateCutOutWithOutPendingForm(pattern, burnInStateRaw.StateData);
        }
        else
        {
            burnInShape.EmulateCutOut(pattern, burnInStateRaw.StateData);
        }

        // Tags the copy so it can be told apart from normal pattern elements.
        burnInStateRaw.MetaData.Source = PatternElementSource.EmulatedBurnInShape;

        if (!isModified)
        {
            pattern.PatternProject.ResetModify();
        }

        return burnInStateRaw.StateData;
    }
}
