/*
 * Lists plating border design message kinds as ActionMessage.PBD_BaseId plus offsets 0 to 3, with
 * no gaps.
 */
using Phx.Components.Data.PatternData;

namespace Phx.Components.Business.Messages;

public enum PlatingBorderDesignMessageKind
{
    PBD_NoSelectionInPattern = ActionMessage.PBD_BaseId + 0,

    PBD_NoPlatingInSearchArea = ActionMessage.PBD_BaseId + 1,

    PBD_NewPlatingColor = ActionMessage.PBD_BaseId + 2,

    PBD_NewPlatingColorError = ActionMessage.PBD_BaseId + 3
}
