/*
 * Row rule for clamping, with fixed values 0, 6 and 7; the last three names are aliases of these.
 */
namespace Phx.Components.Data.PatternData.Tables;

public enum ClampRowKind
{
    NoAction = 0,
    ClampAfterDesignRows = 6,
    ClampAfterTechnicRows = 7,
    None = NoAction,
    PatternClampAfterNAppPictRows = ClampAfterDesignRows,
    PatternClampAfterNTechnicRows = ClampAfterTechnicRows,
}
