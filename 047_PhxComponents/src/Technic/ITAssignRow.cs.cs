using System.Collections.Generic;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic;

/// <summary>
/// Per-row assignment data holding reference row uids, racking shifts and the up/down transfer
/// lists used to decide where rows are inserted.
/// </summary>
public interface ITAssignRow
{
    /// <summary>
    /// All structure of an row.
    /// </summary>
    public uint UidReferenceRow
    {
        get;
        set;
    }


    /// <summary>
    /// UidReferenceRow of the next KnitRow.
    /// </summary>
    public uint MaKnitReferenceRow
    {
        get;
        set;
    }


    /// <summary>
    /// UidReferenceRow of refeference or approve row with RackingValue.
    /// </summary>
    public uint UidRefeferenceRowRacking
    {
        get;
        set;
    }


    /// <summary>
    /// Calculated shift back rear due to racking.
    /// </summary>
    public int NAShiftRear
    {
        // Shift values are int, so they can be negative; IsShiftRelativeRacking controls whether
        // they are read as relative values.
        get;
        set;
    }


    /// <summary>
    /// Calculated shift back front due to racking.
    /// </summary>
    public int NAShiftFront
    {
        get;
        set;
    }


    /// <summary>
    /// NAShift is relative with actual NANetto.
    /// </summary>
    public bool IsShiftRelativeRacking
    {
        get;
        set;
    }


    /// <summary>
    /// Calculated Insert-Row-Number with generaly for Empty-Rows.
    /// </summary>
    public int MaNumber
    {
        get;
        set;
    }


    /// <summary>
    /// Row-Attribut referencePatternId is isIntershapeSection.
    /// </summary>
    public bool IsReferencePatternIsKnitRow
    {
        get;
        set;
    }


    /// <summary>
    /// Is UpKnitrows contains striping-pattern
    /// </summary>
    public bool IsSplitGNAFlottRow
    {
        get;
        set;
    }


    /// <summary>
    /// IsRowsInsertByFormModul: UidRow inserted by KnitElement #8000078
    /// Rows inserted by formmodul must perhaps split.
    /// </summary>
    public bool IsRowsInsertByFormModul
    {
        get;
        set;
    }


    /// <summary>
    ///  Knit direction front, split ref color module and connection point in front; split multicolor pattern 
    /// </summary>
    public IList<IStructStructTranfer> AUp
    {
        // Lists of IStructStructTranfer entries for the front ("up") side, while ADown holds the
        // rear side.
        get;
        set;
    }


    /// <summary>
    ///  Knit direction rear, split ref color module and connection point in rear; split multicolor pattern
    /// </summary>
    public IList<IStructStructTranfer> ADown
    {
        get;
        set;
    }


    /// <summary>
    /// Non GNA break array
    /// </summary>
    public IList<byte> AConnect
    {
        get;
        set;
    }


    /// <summary>
    /// member to intitialize the array struct.
    /// </summary>
    public void Init();


    /// <summary>
    /// Returns the target row uid and whether to insert before it through out parameters; the
    /// boolean result tells the caller whether a row was found.
    /// </summary>
    public bool GetRowToInsertFor(
        int nVecIndex,
        bool bUp,
        out uint pnUidRow,
        out bool pbInsertBefore);
}
