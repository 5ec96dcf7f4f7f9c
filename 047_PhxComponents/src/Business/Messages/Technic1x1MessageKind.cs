using Phx.Components.Data.PatternData;

namespace Phx.Components.Business.Messages;

/// <summary>
/// Messages for switching selected needles between 1x1 and AllNeedles, at offsets 0 to 4 on
/// OXO_BaseId.
/// </summary>
public enum Technic1x1MessageKind
{
    /// <summary>
    /// 'Set to 1x1: No 1x1 Kel available for selected needles camc.'
    /// </summary>
    OXO_NoKeRegion1x1 = ActionMessage.OXO_BaseId + 0,

    /// <summary>
    /// 'Set to AllNeedles: No AllNeedles Kel available for selected needles camc.'
    /// </summary>
    OXO_NoKeRegionAllNeedles = ActionMessage.OXO_BaseId + 1,

    /// <summary>
    /// 'Set to AllNeedles: Selection contains less then 3 design rows.'
    /// </summary>
    OXO_KeRegionInvalidNrOfDesignRows = ActionMessage.OXO_BaseId + 2,

    /// <summary>
    /// 'Set to 1x1: No KM {0} available for selected needles camc.'
    /// </summary>
    OXO_KeCreateRegion1x1Failed = ActionMessage.OXO_BaseId + 3,

    //'Operation cannot be perfomed on the selection: 1x1 ranges find in KEl selection. \This operation toggles the 1x1 type of all overlapping KELs with a CAMC difference greater zero.{0}{0}Perform on all confirmed camcs?{0}{0}[Yes, No]'
    OXO_Check1x1ToAllNeedles = ActionMessage.OXO_BaseId + 4,
}
