namespace Phx.Components.Technic;

using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;

/// <summary>
/// Instances will keep corresponding knitting information for on a KE-Key.
/// </summary>
public class RangeInfo
{
    /// <summary>
    /// Gets or sets continuous colors area, <see cref="Key16" /> objects.
    /// </summary>
    public List<Key16> Colors { get; set; } = new List<Key16>();

    /// <summary>
    /// Gets or sets continuous yarn area, <see cref="Key16" /> objects.
    /// </summary>
    public List<Key16> Ycolors { get; set; } = new List<Key16>();

    /// <summary>
    /// Gets or sets the key of the wave.
    /// </summary>
    public KeKey16 KeKey { get; set; }

    /// <summary>
    /// Gets or sets Needle of the left end of the range.
    /// </summary>
    /// <remarks>
    /// Note: this is not necessarily the first needle used on a scan line of a labyrinth or the first colorfield
    /// encountered while walking along a scan line (see <see cref="FromNeedleOrg" />).
    /// </remarks>
    public int FromNeedle { get; set; }

    /// <summary>
    /// Gets or sets Right end of the range.
    /// </summary>
    public int ToNeedle { get; set; }

    /// <summary>
    /// Gets or sets needle of the left end of the range.
    /// </summary>
    public int FromNeedleOrg { get; set; }

    /// <summary>
    /// Gets or sets the original end (for cases in which <see cref="ToNeedle" /> takes special knit-out into
    /// account).
    /// </summary>
    public int ToNeedleOrg { get; set; }

    /// <summary>
    /// Gets or sets information stored at the KE-Key the range belongs to.
    /// </summary>
    public IRowData Row { get; set; }

    /// <summary>
    /// Gets or sets the row holding the move symbols.
    /// </summary>
    public IRowData RowMoveSymbols { get; set; }

    /// <summary>
    /// Gets or sets the reference color index.
    /// </summary>
    public int RefColorIndex { get; set; }

    /// <summary>
    /// Gets or sets distance to knitted area (measured in DOTs).
    /// </summary>
    public int DistToKnit { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether range is valid (can be used for convenient invalidation).
    /// </summary>
    public bool IsValid { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether it uses two different yarn carriers.
    /// </summary>
    public bool IsTwoYc { get; set; }

    /// <summary>
    /// Gets or sets source row for copying with symbol positioning (Intarsia start/end, Kaw KI/KO)
    /// Origin row with all symbol indexes / positions
    /// </summary>
    public IRowData SrcRow { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether range is the left border of the MC-Shape.
    /// </summary>
    public bool IsLeftSideAtShapeBorder { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether range is the right border of the MC-Shape.
    /// </summary>
    public bool IsRightSideAtShapeBorder { get; set; }

    /// <summary>
    /// Gets or sets the first update row.
    /// </summary>
    public IRowData FirstUpdateRow { get; set; }

    /// <summary>
    /// Gets or sets the last update row.
    /// </summary>
    public IRowData LastUpdateRow { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the intarsia is a whole width over all needles.
    /// </summary>
    public bool IsWholeWidth { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this is a special IC binding-off area (when V-Opening or V-Closing
    /// occurs during an intarsia continuation).
    /// </summary>
    public bool IsVjavV { get; set; }

    /// <summary>
    /// Gets or sets the layer the range belongs to.
    /// </summary>
    public KwLayer Layer { get; set; }

    /// <summary>
    /// Gets or sets the fabric piece number.
    /// </summary>
    public byte MultiPieceNumber { get; set; }

    /// <summary>
    /// Gets or sets the final suggested direction for binding off.
    /// </summary>
    public CarriageDirection? BindOffDirection { get; set; }

    /// <summary>
    /// Represents different possibilities of error in binding off.
    /// </summary>
    public enum BindingOffErrorCode
    {
        /// <summary>
        /// Used when non specified error happen
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// use when there is no KA to 'tack' to near this IC (by vertical distance or range)
        /// </summary>
        NoKnittingFound = 1,
    }

    /// <summary>Gets or sets the cause of error from IsBindingOffNextTo procedure</summary>
    /// <remarks>
    /// if <see cref="BindOffDirection" /> is null, impossible to decide on direction. otherwise, this holds extended info
    /// on failure, if there is any
    /// </remarks>
    public BindingOffErrorCode ErrorCode { get; set; }
}
