using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Native;

namespace Phx.Components.Business;

/// <summary>
/// Builds a pattern element holding the chosen layers of a single pattern's design state: the base
/// layer (the design state's content), the pending forms and the finishing layer, burned in the
/// way BurnInShapeEmulator does. The pattern's modified flag is left as it was.
/// </summary>
internal class StateLayerMerger : IStateLayerMerger
{
    public bool IsRealCutOut { get; set; }

    /// <summary>
    /// Maps the mode to the three layers: the eight design view modes by their names, the layer
    /// switcher's eight modes by its comments (Layer 1 base, 2 shape/control, 4 finishing).
    /// </summary>
    public IPatternElementStateData CreateMergedState(ISinglePatternData singlePatternData, RasterImageDesignViewMode designViewMode, bool showFormSymbols = true)
    {
        switch (designViewMode)
        {
            case RasterImageDesignViewMode.DesignStateOnly:
            case RasterImageDesignViewMode.BaseLayer:
                return this.CreateMergedState(singlePatternData, true, false, false, showFormSymbols);
            case RasterImageDesignViewMode.DesignStateWithForm:
            case RasterImageDesignViewMode.BaseAndControlLayer:
                return this.CreateMergedState(singlePatternData, true, true, false, showFormSymbols);
            case RasterImageDesignViewMode.DesignStateWithTransparentFormAndOverlay:
            case RasterImageDesignViewMode.BaseAndFinishingLayer:
                return this.CreateMergedState(singlePatternData, true, false, true, showFormSymbols);
            case RasterImageDesignViewMode.DesignStateWithFormAndOverlay:
            case RasterImageDesignViewMode.BaseAndControlAndFinishingLayer:
                return this.CreateMergedState(singlePatternData, true, true, true, showFormSymbols);
            case RasterImageDesignViewMode.OnlyForms:
            case RasterImageDesignViewMode.ControlLayer:
                return this.CreateMergedState(singlePatternData, false, true, false, showFormSymbols);
            case RasterImageDesignViewMode.OnlyOverlay:
            case RasterImageDesignViewMode.FinishingLayer:
                return this.CreateMergedState(singlePatternData, false, false, true, showFormSymbols);
            case RasterImageDesignViewMode.OnlyFormsAndOverlay:
            case RasterImageDesignViewMode.ControlAndFinishingLayer:
                return this.CreateMergedState(singlePatternData, false, true, true, showFormSymbols);
            default:
                // None, AllLayersInvisible
                return this.CreateMergedState(singlePatternData, false, false, false, showFormSymbols);
        }
    }

    /// <summary>
    /// A new pattern element of the design state's size gets the design state's content when the
    /// base layer is asked for (else it starts empty); the pending forms and the finishing layer are
    /// then burned in by BurnInShape: emulated, or for real when IsRealCutOut is set (the real
    /// cut-out empties the needles outside the form and may remove rows of the copy).
    /// showFormSymbols has no effect on the merged data: the renderer draws form symbols under its
    /// own option.
    /// </summary>
    public IPatternElementStateData CreateMergedState(ISinglePatternData singlePatternData, bool withBaseLayer = true, bool withPendingForm = true, bool withFinishingLayer = true, bool showFormSymbols = true)
    {
        var designState = singlePatternData.DesignState;

        // Captured before the new pattern element is created, since creating it marks the project
        // as modified.
        var isModified = singlePatternData.PatternProject.IsModified;

        var mergedElement = singlePatternData.PatternProject.PatternElementCollection.CreatePatternElement();
        mergedElement.CreatePatternElement(designState.NrOfNeedles, designState.NrOfRows);
        if (withBaseLayer)
        {
            designState.CopyContent(mergedElement.StateData, true);
        }

        if (withPendingForm || withFinishingLayer)
        {
            var burnInShape = DependencyInjectionFactory.GetInstance<IBurnInShape>();
            if (this.IsRealCutOut)
            {
                ((BurnInShape)burnInShape).CutOutCopy(singlePatternData, mergedElement.StateData, !withFinishingLayer, !withPendingForm);
            }
            else
            {
                if (!withFinishingLayer)
                {
                    burnInShape.EmulateCutOutWithOutFinishingState(singlePatternData, mergedElement.StateData);
                }
                else if (!withPendingForm)
                {
                    burnInShape.EmulateCutOutWithOutPendingForm(singlePatternData, mergedElement.StateData);
                }
                else
                {
                    burnInShape.EmulateCutOut(singlePatternData, mergedElement.StateData);
                }

                mergedElement.MetaData.Source = PatternElementSource.EmulatedBurnInShape;
            }
        }

        // Clears the modified flag only if the project was unmodified before, so a merged view
        // does not prompt the user to save.
        if (!isModified)
        {
            singlePatternData.PatternProject.ResetModify();
        }

        return mergedElement.StateData;
    }
}
