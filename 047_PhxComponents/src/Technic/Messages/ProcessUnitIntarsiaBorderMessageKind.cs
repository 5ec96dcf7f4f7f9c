/*
 * Message kinds for intarsia border processing, prefixed IBO_ and numbered 100 to 110 without
 * gaps. Because every value is explicit, a new member needs the next free number, 111.
 */
namespace Phx.Components.Technic.Messages;

#region Process Unit Intarsia Border Message Kind
public enum ProcessUnitIntarsiaBorderMessageKind
{
    IBO_KeNotInDb = 100, 
    IBO_KeCheckFailed = 101, 
    IBO_NotEnoughPositionsForBorderTreatmentEntry = 102, 
    IBO_InvalidSymbolOrCombinationOfSymbolsInRepeatRow = 103, 
    IBO_CreatePatternElementFailed = 104, 
    IBO_NotAllPositionsMatched = 105, 
    IBO_WeftYarnAndWeftFixRowsProblem = 106, 
    IBO_NotEnoughPositionsForIntarsiaBindingEntry = 107, 
    IBO_KeRegionNotFound = 108, 
    IBO_KeWrongFabricType = 109, 
    IBO_KeLocalizeFailed = 110,
}
#endregion
