/*
 * Lists state selection message kinds as ActionMessage.SSE_BaseId plus offsets 0 to 8, with no
 * gaps.
 */
using Phx.Components.Data.PatternData;

namespace Phx.Components.Business.Messages;

public enum StateSelectionMessageKind
{
    SSE_InsertUpBelowInKnittingElement = ActionMessage.SSE_BaseId + 0,

    SSE_DeleteAboveBelowInKnittingElement = ActionMessage.SSE_BaseId + 1,

    SSE_NoSelection = ActionMessage.SSE_BaseId + 2,

    SSE_SelectionHeighAsPattern = ActionMessage.SSE_BaseId + 3,

    SSE_SelectionWideAsPattern = ActionMessage.SSE_BaseId + 4,

    SSE_HorizontalMultipleSelection = ActionMessage.SSE_BaseId + 5,

    SSE_VerticalMultipleSelection = ActionMessage.SSE_BaseId + 6,

    SSE_PatternMaxNeedles = ActionMessage.SSE_BaseId + 7,

    /// <summary>
    /// Offset 8 is the last, so SSE_InsertJacquardModuleNotSupported equals SSE_BaseId + 8.
    /// </summary>
    SSE_InsertJacquardModuleNotSupported = ActionMessage.SSE_BaseId + 8
}
