/*
 * Message kinds for the knit-in-before-start step, all prefixed KIS_ and given explicit values
 * from 100 to 124. The eight NoRowRepeat members cover every combination of Left/Right, In/Out and
 * Inner/Outer. The default value 0 names no member.
 */
namespace Phx.Components.Technic.Messages;

#region Process Unit KnitIn Before Start Message Kind
public enum ProcessUnitKnitInBeforeStartMessageKind
{
    KIS_KeNotInDb = 100, 
    KIS_WrongCarriageDirInKe = 101, 
    KIS_KeCountMarks = 102, 
    KIS_KeNoLeftYc = 103, 
    KIS_Ke1PiecePattern2Pieces = 104, 
    KIS_Ke2PiecesPattern1Piece = 105, 
    KIS_KeCountYcAutarc = 106, 
    KIS_KeNoRowRepeatLeftInInner = 107, 
    KIS_KeNoRowRepeatLeftInOuter = 108, 
    KIS_KeNoRowRepeatLeftOutInner = 109, 
    KIS_KeNoRowRepeatLeftOutOuter = 110, 
    KIS_KeNoRowRepeatRightInInner = 111, 
    KIS_KeNoRowRepeatRightInOuter = 112, 
    /// <summary>
    /// The numbering skips 113, so casting 113 to this enum yields an unnamed value rather than a
    /// member.
    /// </summary>
    KIS_KeNoRowRepeatRightOutInner = 114, 
    KIS_KeNoRowRepeatRightOutOuter = 115, 
    KIS_KeCheckFailed = 116, 
    KIS_WrongColorInKe = 117, 
    KIS_ColorInKeYarnfeederNotFound = 118, 
    KIS_KeNotEnoughSearchAreas = 119, 
    KIS_WrongCarriageDirInKeToBasePosition = 120, 
    KIS_CorrespondingKePositionNotFound = 121, 
    KIS_KeRegionNotFound = 122, 
    KIS_KeWrongFabricType = 123, 
    KIS_KeLocalizeFailed = 124,
}
#endregion
