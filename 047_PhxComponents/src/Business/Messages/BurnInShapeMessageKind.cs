/*
 * Lists burn-in-shape message kinds; each value is ActionMessage.BIS_BaseId plus an offset from 0
 * to 6 with no gaps, so BIS_MtsMustHaveSameYPosition is BIS_BaseId + 6.
 */
using Phx.Components.Data.PatternData;

namespace Phx.Components.Business.Messages;

public enum BurnInShapeMessageKind
{
    BIS_MoreAreasAsSupported = ActionMessage.BIS_BaseId + 0,

    BIS_InvalidForm = ActionMessage.BIS_BaseId + 1,

    BIS_ExistingRAZErrors = ActionMessage.BIS_BaseId + 2,

    BIS_MixedAreasNotSupported = ActionMessage.BIS_BaseId + 3,

    BIS_MtsMixedStarts = ActionMessage.BIS_BaseId + 4,

    BIS_MtsNotSupported = ActionMessage.BIS_BaseId + 5,

    BIS_MtsMustHaveSameYPosition = ActionMessage.BIS_BaseId + 6
}
