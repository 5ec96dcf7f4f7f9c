/*
 * Lists design jacquard message kinds, each valued ActionMessage.CJA_BaseId plus a gapless offset
 * from 0 to 8.
 */
using Phx.Components.Data.PatternData;

namespace Phx.Components.Business.Messages;

public enum CreateDesignJacquardMessageKind
{
    CJA_KeNotInDb = ActionMessage.CJA_BaseId + 0,

    CJA_UnsupportedM1Module = ActionMessage.CJA_BaseId + 1,

    CJA_KeVariantError1x1 = ActionMessage.CJA_BaseId + 2,

    CJA_KeVariantErrorAllNeedles = ActionMessage.CJA_BaseId + 3,

    CJA_KeNoTileFound = ActionMessage.CJA_BaseId + 4,

    CJA_TestStateForNotExistingJacquardsInTable = ActionMessage.CJA_BaseId + 5,

    CJA_AddColorToSurroundingJacquard_CorrectSurroundedJacquard = ActionMessage.CJA_BaseId + 6,

    CJA_RemoveColorFromSurroundingJacquard_CorrectSurroundedJacquard = ActionMessage.CJA_BaseId + 7,

    /// <summary>
    /// This is the highest offset in this enum, so a kind added after it would take CJA_BaseId + 9.
    /// </summary>
    CJA_NeedleActionsInOverlay = ActionMessage.CJA_BaseId + 8
}
