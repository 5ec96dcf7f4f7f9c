/*
 * Message kinds for knitting to the opposite side, prefixed KOS_ and numbered from 100 to 118.
 */
namespace Phx.Components.Technic.Messages;

#region Process Unit Knit To Opposite Side Message Kind
public enum ProcessUnitKnitToOppositeSideMessageKind
{
    KOS_KeNotInDb = 100, 
    KOS_YcBlocked = 101, 
    KOS_UnsupportedM1Module = 102, 
    KOS_Q_QW_IsKnitting = 103, 
    KOS_CanNotKnitToOppositeSideOverFabricPiece = 104, 
    KOS_IvalidKnittingElement = 105, 
    KOS_NoRangeMarkFound = 106, 
    KOS_NoRangeMarkLeftFound = 107, 
    KOS_NoRangeMarkRightFound = 108, 
    /// <summary>
    /// Value 109 is skipped, so this member is 110. The gap is held by the explicit value, not by
    /// position, so reordering members leaves every number unchanged.
    /// </summary>
    KOS_NoMatchingRowFound = 110, 
    KOS_WrongFabricType = 111, 
    KOS_KnittingElementForKnitToInterspaceNotFound = 112, 
    KOS_KnittingElementRegionNotFound = 113, 
    KOS_LocalizeFailed = 114, 
    KOS_KnittingElementForKnitToOppositeSideNotFound = 115, 
    KOS_NoAttributeRowFound = 116,
    KOS_NoSearchRowFound = 117,
    KOS_NoRepeatRowFound = 118,
}
#endregion
