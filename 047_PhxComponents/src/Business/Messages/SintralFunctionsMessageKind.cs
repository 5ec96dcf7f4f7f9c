/*
 * Lists Sintral function message kinds, valued ActionMessage.RSF_BaseId plus offsets 0 to 31 with
 * no gaps. The names point at the item involved: NP, WMF, MSEC and cycle indexes and values,
 * separators and brackets, WM variants, missing keys, and YC fields.
 */
using Phx.Components.Data.PatternData;

namespace Phx.Components.Business.Messages;

public enum SintralFunctionsMessageKind
{
    /// <summary>
    /// Has no explicit + 0, but its value is RSF_BaseId, the same as offset zero.
    /// </summary>
    RSF_NPIndex = ActionMessage.RSF_BaseId,

    RSF_NPValue = ActionMessage.RSF_BaseId + 1,

    RSF_WMFIndex = ActionMessage.RSF_BaseId + 2,

    RSF_MSECIndex = ActionMessage.RSF_BaseId + 3,

    RSF_MSECValue = ActionMessage.RSF_BaseId + 4,

    RSF_YarnColor = ActionMessage.RSF_BaseId + 5,

    RSF_Colon = ActionMessage.RSF_BaseId + 6,

    RSF_YcType = ActionMessage.RSF_BaseId + 7,

    RSF_Parenthesis = ActionMessage.RSF_BaseId + 8,

    RSF_Bracket = ActionMessage.RSF_BaseId + 9,

    RSF_UnexpectedChar = ActionMessage.RSF_BaseId + 10,

    RSF_WMFWMMin = ActionMessage.RSF_BaseId + 11,

    RSF_WMFWMMax = ActionMessage.RSF_BaseId + 12,

    RSF_WMFNMin = ActionMessage.RSF_BaseId + 13,

    RSF_WMFNMax = ActionMessage.RSF_BaseId + 14,

    RSF_WM = ActionMessage.RSF_BaseId + 15,

    RSF_WMTurnBack = ActionMessage.RSF_BaseId + 16,

    RSF_WMC = ActionMessage.RSF_BaseId + 17,

    RSF_WMI = ActionMessage.RSF_BaseId + 18,

    RSF_WMPlusC = ActionMessage.RSF_BaseId + 19,

    RSF_WMKPlusC = ActionMessage.RSF_BaseId + 20,

    RSF_CycleIndex = ActionMessage.RSF_BaseId + 21,

    RSF_CycleValue = ActionMessage.RSF_BaseId + 22,

    RSF_LRSeparation = ActionMessage.RSF_BaseId + 23,

    /// <summary>
    /// Offsets 24 to 27 are the key-not-found kinds for NP, MSEC, WMF and cycle, in that order,
    /// unlike the index kinds at 0, 3, 2 and 21.
    /// </summary>
    RSF_NPKeyNotFound = ActionMessage.RSF_BaseId + 24,

    RSF_MSECKeyNotFound = ActionMessage.RSF_BaseId + 25,

    RSF_WMFKeyNotFound = ActionMessage.RSF_BaseId + 26,

    RSF_CycleKeyNotFound = ActionMessage.RSF_BaseId + 27,

    RSF_EqualSignRequired = ActionMessage.RSF_BaseId + 28,

    RSF_OnlyOneKeyDefinition = ActionMessage.RSF_BaseId + 29,

    RSF_YcTrackNumber = ActionMessage.RSF_BaseId + 30,

    /// <summary>
    /// 'Specified machine setting is not a Sintral function: {0}'
    /// </summary>
    RSF_NoFunctionFound = ActionMessage.RSF_BaseId + 31
}
