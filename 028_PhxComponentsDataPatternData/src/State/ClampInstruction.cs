
/*
 * Lists clamp instructions. DontClamp is pinned to 3, which leaves 2 unassigned, so the members
 * after it run from 4 to 11.
 */
namespace Phx.Components.Data.PatternData.State;

[M1PlusImport]
[EnumNativeExport(true)]
public enum ClampInstruction
{
    Undefined,
    Clamp,
    DontClamp=3,
    ClampOnPatternEnd,
    /// <summary>
    /// Nur am Anfang wird geklammert
    /// </summary>
    ClampOnStartEnd,
    ClampAfterDesignRows,
    ClampAfterTechnicRows,
    ClampOpenAfterRows,
    ClampOpen,
    ClampDoNotOpen,
    ClampOutsideCollectionClamp
}
