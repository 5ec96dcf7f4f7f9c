/*
 * Lists jacquard border design message kinds, valued ActionMessage.JBD_BaseId plus offsets 0, 1
 * and 2.
 */
using Phx.Components.Data.PatternData;

namespace Phx.Components.Business.Messages;

public enum JacquardBorderDesignMessageKind
{
    JBD_NoSelectionInPattern = ActionMessage.JBD_BaseId + 0,

    JBD_NoJacquardRangeFoundToExtend = ActionMessage.JBD_BaseId + 1,

    JBD_NoJacquardInSearchArea = ActionMessage.JBD_BaseId + 2
}
