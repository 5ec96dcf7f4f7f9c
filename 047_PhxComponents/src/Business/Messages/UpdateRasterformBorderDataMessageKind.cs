/*
 * Lists raster form border data message kinds as ActionMessage.URF_BaseId plus offsets 0 to 12,
 * without gaps.
 */
using Phx.Components.Data.PatternData;

namespace Phx.Components.Business.Messages;

public enum UpdateRasterformBorderDataMessageKind
{
    URF_ForFormModuleNoFormStepFound = ActionMessage.URF_BaseId + 0,

    URF_FormStepWithoutFormModule = ActionMessage.URF_BaseId + 1,

    URF_BorderColorWithoutFormFlag = ActionMessage.URF_BaseId + 2,

    URF_FormFlagWithoutBorderColor = ActionMessage.URF_BaseId + 3,

    URF_BorderColorWithoutBorderReference = ActionMessage.URF_BaseId + 4,

    URF_HoleInShapeElement = ActionMessage.URF_BaseId + 5,

    URF_NecklineSymbolsNotPairwise = ActionMessage.URF_BaseId + 6,

    URF_WrongDirectionOfAlignSymbol = ActionMessage.URF_BaseId + 7,

    /// <summary>
    /// Offsets 8, 9 and 11 cover fade-out and stitch length symbols lacking a border reference or
    /// module, and offset 12 covers a stitch length symbol lacking an SlIndex.
    /// </summary>
    URF_FadeOutSymbolWithoutBorderReference = ActionMessage.URF_BaseId + 8,

    URF_StitchLengthSymbolWithoutBorderReference = ActionMessage.URF_BaseId + 9,

    URF_BorderColorWrongDirection = ActionMessage.URF_BaseId + 10,

    URF_FadeOutSymbolWithoutModule = ActionMessage.URF_BaseId + 11,

    URF_StitchLengthSymbolWithoutSlIndex = ActionMessage.URF_BaseId + 12,
}
