/*
 * Lists raster form fade-out message kinds, each ActionMessage.FAD_BaseId plus a gapless offset
 * from 0 to 8.
 */
using Phx.Components.Data.PatternData;

namespace Phx.Components.Business.Messages;
public enum RasterFormFadeoutMessageKind
{
    FAD_MarkPositionOutOfRange = ActionMessage.FAD_BaseId + 0,

    FAD_MarkWrongTypeOfKnittingElement = ActionMessage.FAD_BaseId + 1,

    FAD_MarkInvalidKnittingElement = ActionMessage.FAD_BaseId + 2,

    FAD_FadeOutWithConnectionKe = ActionMessage.FAD_BaseId + 3,

    FAD_MarkWrongFabricTypeOfKnittingElement = ActionMessage.FAD_BaseId + 4,

    FAD_MarkMissingKwLayerOfKnittingElement = ActionMessage.FAD_BaseId + 5,

    FAD_FadeoutForCuttedKnittingElementsWrong = ActionMessage.FAD_BaseId + 6,

    FAD_FadeoutMissingKnittingElement = ActionMessage.FAD_BaseId + 7,

    /// <summary>
    /// Offset 8 is the highest, so FAD_KeWrongSize is FAD_BaseId + 8 and a next kind would use + 9.
    /// </summary>
    FAD_KeWrongSize = ActionMessage.FAD_BaseId + 8
}
