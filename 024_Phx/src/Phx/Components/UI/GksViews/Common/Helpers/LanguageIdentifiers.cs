/*
 * Holds translation keys as string constants, each value spelled exactly like its own name, so
 * code can name a key through a checked identifier instead of a bare literal. The constants share
 * no state and depend on no call order. Because they are const, each value is fixed into the code
 * that uses it, so changing a value means rebuilding that code as well.
 */
namespace Phx.Components.Data.Language;

/// <summary>
/// The translation keys that the grading views' tool tips name; each constant is its own key.
/// </summary>
public static class LanguageIdentifiers
{
    /// <summary>
    /// Every name and value here are spelled identically, unusual spellings included, so a new key
    /// is added by writing the same text twice, unchanged.
    /// </summary>
    public const string CurveParameterControl_Label_CurveType = "CurveParameterControl_Label_CurveType";

    public const string GksView_ScreenTipHeader_StartupArea = "GksView_ScreenTipHeader_StartupArea";

    public const string GksView_StitchDensityTransitionTooltip1 = "GksView_StitchDensityTransitionTooltip1";

    public const string GradingView_KnittingRangeAssignment_ErrorNegativeHeight = "GradingView_KnittingRangeAssignment_ErrorNegativeHeight";

    /// <summary>
    /// These ShapeLine entries all follow the Error or ErrorState pattern. They sit together only
    /// because the list is in name order; nothing in the code groups them.
    /// </summary>
    public const string GradingView_ShapeLine_ErrorInconsistentLineFunction = "GradingView_ShapeLine_ErrorInconsistentLineFunction";

    public const string GradingView_ShapeLine_ErrorStateEndLineDeviation = "GradingView_ShapeLine_ErrorStateEndLineDeviation";

    public const string GradingView_ShapeLine_ErrorStateLineCrossing = "GradingView_ShapeLine_ErrorStateLineCrossing";

    public const string GradingView_ShapeLine_ErrorStateLineInsideStart = "GradingView_ShapeLine_ErrorStateLineInsideStart";

    public const string GradingView_ShapeLine_ErrorStateStartDataInconsitent = "GradingView_ShapeLine_ErrorStateStartDataInconsitent";

    public const string GradingView_ShapeLine_ErrorStateStitchDensitiyTransitionNotSupportedForLineFunction = "GradingView_ShapeLine_ErrorStateStitchDensitiyTransitionNotSupportedForLineFunction";

    /// <summary>
    /// Cm and Inch are two separate keys for the radio buttons of OptionsDlgGradingControl, and
    /// neither value is derived from the other.
    /// </summary>
    public const string OptionsDlgGradingControl_RadioButton_Cm = "OptionsDlgGradingControl_RadioButton_Cm";

    public const string OptionsDlgGradingControl_RadioButton_Inch = "OptionsDlgGradingControl_RadioButton_Inch";

    public const string ShapeDeviationPoint_ToolTipHeader = "ShapeDeviationPoint_ToolTipHeader";

    public const string ShapeDimensioningVector_ControlDimension = "ShapeDimensioningVector_ControlDimension";

    public const string ShapeDimensioningVector_CorrectionValue = "ShapeDimensioningVector_CorrectionValue";

    public const string ShapeDimensioningVector_Dimension = "ShapeDimensioningVector_Dimension";

    public const string ShapeDimensioningVector_MainDimension = "ShapeDimensioningVector_MainDimension";

    public const string ShapeGradingProperties_Headline_FadeOut = "ShapeGradingProperties_Headline_FadeOut";

    public const string ShapeGradingProperties_RadioBttn_Stitch = "ShapeGradingProperties_RadioBttn_Stitch";

    public const string ShapeGradingYarnView_KnittingAreaInfo_ToolTip_Offset = "ShapeGradingYarnView_KnittingAreaInfo_ToolTip_Offset";

    public const string ShapeLineTable_Header_Module = "ShapeLineTable_Header_Module";

    public const string ShapeMainLineVectorGks_CompletionShapeLine = "ShapeMainLineVectorGks_CompletionShapeLine";

    public const string ShapeMainLineVectorGks_Length = "ShapeMainLineVectorGks_Length";

    public const string ShapeMainLineVectorGks_ShapeLine = "ShapeMainLineVectorGks_ShapeLine";

    /// <summary>
    /// A few keys, such as this one and StitchInputFormatContextSubMenuLineTable, have no
    /// underscore-separated prefix. They are keys all the same, since the value is simply the name.
    /// </summary>
    public const string ShapeMarkContentAlignmentHeaderTables = "ShapeMarkContentAlignmentHeaderTables";

    public const string ShapeMarkVectorGks_ShapeMarkPointOfLine = "ShapeMarkVectorGks_ShapeMarkPointOfLine";

    public const string ShapeMarkVectorGks_StitchDensityTransition = "ShapeMarkVectorGks_StitchDensityTransition";

    public const string ShapePointVectorGks_Fixed = "ShapePointVectorGks_Fixed";

    public const string ShapePointVectorGks_Formel = "ShapePointVectorGks_Formel";

    public const string ShapePointVectorGks_ShapePoint = "ShapePointVectorGks_ShapePoint";

    public const string SingleShapeViewModel_Touren = "SingleShapeViewModel_Touren";

    public const string StitchInputFormatContextSubMenuLineTable = "StitchInputFormatContextSubMenuLineTable";

    public const string YarnCarrierDialog_FPM_NoTechnicElementAssigned = "YarnCarrierDialog_FPM_NoTechnicElementAssigned";
}
