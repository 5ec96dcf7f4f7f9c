/*
 * Lists the KwStart message kinds, valued ActionMessage.KWS_BaseId plus offsets 0 through 4.
 */
using Phx.Components.Data.PatternData;

namespace Phx.Components.Business.Messages;

public enum KwStartMessageKind
{
    KWS_KwStartModuleNotFitForShortTube = ActionMessage.KWS_BaseId + 0,

    KWS_KwStartModuleStartsNotWithLengthCompensation = ActionMessage.KWS_BaseId + 1,

    KWS_KwStartModuleLengthCompensationOnlyOnce = ActionMessage.KWS_BaseId + 2,

    KWS_KwStartNoCompatibleEndSegmentForShortTube = ActionMessage.KWS_BaseId + 3,

    /// <summary>
    /// Offset 4 is the last value, so the five kinds cover KWS_BaseId to KWS_BaseId + 4.
    /// </summary>
    KWS_KwStartTooSmallRowDifferenceBetweenFirstRowOfTubularAndBaseline = ActionMessage.KWS_BaseId + 4
}
