/*
 * Lists the shape-from-pattern message kinds, valued ActionMessage.SFP_BaseId plus 0 and 1.
 */
using Phx.Components.Data.PatternData;

namespace Phx.Components.Business.Messages;

public enum CreateShapeFromPatternMessageKind
{
    SFP_NoInsideShapeAreaFound = ActionMessage.SFP_BaseId + 0,

    SFP_OverlappingShapePartsFound = ActionMessage.SFP_BaseId + 1,
}
