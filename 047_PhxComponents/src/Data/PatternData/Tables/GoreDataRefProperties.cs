/*
 * Names a property of a gore data reference.
 */
namespace Phx.Components.Data.PatternData.Tables;

public enum GoreDataRefProperties
{
    IsBindOff,
    IsAlignNumberOfRows,
    NumberOfRowsInGore,
    NumberOfRowsAdditional,
}
