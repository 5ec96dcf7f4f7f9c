/*
 * Message kinds for knit-in and knit-out processing, prefixed KIO_ and numbered 101 to 123 without
 * gaps. Unlike most sibling enums it starts at 101, so 100 is unnamed here. Errors and warnings
 * share one range, and only the name tells them apart, as with KIO_FullWidthWarning beside
 * KIO_NoSegmentError.
 */
namespace Phx.Components.Technic.Messages;

#region Process Unit KnitIn Message Kind
public enum ProcessUnitKnitInOutMessageKind
{
    KIO_KeVariantError1x1 = 101, 
    KIO_KeVariantErrorAllNeedles = 102, 
    KIO_UnsupportedM1Module = 103, 
    KIO_TileRepetitionWidthError = 104, 
    KIO_TileProcessingOrderError = 105, 
    KIO_TileDirectionError = 106, 
    KIO_TileError = 107, 
    KIO_KeMissingForKicking = 108, 
    KIO_FullWidthWarning = 109, 
    KIO_NoSegmentError = 110, 
    KIO_OffsetIgnoredWarning = 111, 
    KIO_NoMatchWarning = 112, 
    KIO_IncompleteMatchWarning = 113, 
    KIO_YcNotReachable = 114, 
    KIO_IvalidKnittingElement = 115, 
    KIO_LocalizeFailed = 116, 
    KIO_WrongFabricType = 117, 
    KIO_KnittingElementNotFound = 118, 
    KIO_RegionNotFound = 119, 
    KIO_KnittingElementForKnotNotFound = 120, 
    KIO_TileYcCountError = 121,
    KIO_KnotWarning = 122,
    KIO_InconsistentDataFound = 123,
}
#endregion
