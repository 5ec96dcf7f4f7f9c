namespace Phx.Components.Technic;

using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Container for data related to a color range on the current row.
/// A color range is defined by consecutive needles knitting-in the same color.
/// </summary>
public class ColorRangeInfo
{
    /// <summary>
    /// Color of the color range.
    /// </summary>
    public Key16 Color;

    /// <summary>
    /// Span of needles.
    /// </summary>
    public PhxSpan<int> Span;

    /// <summary>
    /// Left neighboring color range.
    /// </summary>
    public NeighborInfo LeftNeighbor;

    /// <summary>
    /// Right neighboring color range.
    /// </summary>
    public NeighborInfo RightNeighbor;

    /// <summary>
    /// Direction of the carriage when working on the current color range
    /// </summary>
    public CarriageDirection? Direction;

    /// <summary>
    /// True, if direction has been forced by constraint machine
    /// </summary>
    public bool IsForcedDirection;

    /// <summary>
    /// List of colors used in this color range.
    /// </summary>
    public HashSet<SingleColorInfo> UsedColorInfo;

    /// <summary>
    /// True, if information is valid, false otherwise.
    /// </summary>
    public bool Valid;

    /// <summary>
    /// True, if intarsia is a whole width over all needles, else false.
    /// </summary>
    public bool IsWholeWidth;

    /// <summary>
    /// Container for information related to color range.
    /// </summary>
    public class NeighborInfo
    {
        /// <summary>
        /// Neighbor color of a color range
        /// </summary>
        public int color;

        /// <summary>
        /// True, if neighbor color is outside the shape, false otherwise.
        /// </summary>
        public bool isOutside;

        /// <summary>
        /// True, if neighbor color is border of a shape, false otherwise.
        /// </summary>
        public bool isBorder;
    }

    /// <summary>
    /// Container for single color info.
    /// </summary>
    public class SingleColorInfo
    {
        /// <summary>
        /// Color key of single color
        /// </summary>
        public ushort ColorKey;

        /// <summary>
        /// Main color key of single color.
        /// </summary>
        public ushort MainColorKey;

        /// <summary>
        /// Constructor for container.
        /// </summary>
        public SingleColorInfo()
        {
        }

        /// <summary>
        /// Constructor for container.
        /// </summary>
        /// <param name="colorKey">Color key of single color</param>
        /// <param name="mainColorKey">Main color key of single color</param>
        public SingleColorInfo(ushort colorKey, ushort mainColorKey)
        {
            this.ColorKey = colorKey;
            this.MainColorKey = mainColorKey;
        }
    }
}

/// <summary>
/// Container for data related to a yarn carrier color range on the current row.
/// A yarn carrier color range is defined by consecutive needles knitting-in the same main yarn carrier color.
/// </summary>
public class YcRangeInfo
{
    /// <summary>
    /// Special single main color used, if more than one single main color is used.
    /// </summary>
    public ushort SingleMainYcColor;

    /// <summary>
    /// Span of needles.
    /// </summary>
    public PhxSpan<int> Span;

    /// <summary>
    /// Left neighboring color range.
    /// </summary>
    public NeighborInfo LeftNeighbor;

    /// <summary>
    /// Right neighboring color range.
    /// </summary>
    public NeighborInfo RightNeighbor;

    /// <summary>
    /// Direction of the carriage when working on the current color range
    /// </summary>
    public CarriageDirection? Direction;

    /// <summary>
    /// Last direction of the carriage in a horizontal movement when working on the current color range.
    /// (If the yarn carrier is moved inside the pattern, there is can be a certain direction to be used when
    /// changing its position.)
    /// </summary>
    public CarriageDirection? LastHorizontalDirection;

    /// <summary>
    /// True, if direction has been forced by constraint machine
    /// </summary>
    public bool IsForcedDirection;

    /// <summary>
    /// True, if a knit-out is necessary for current color range.
    /// </summary>
    public bool DoKnitOut;

    /// <summary>
    /// True, if knit-in of yarn carrier has to be suppressed.
    /// </summary>
    public bool DoSuppressKnitIn;

    /// <summary>
    /// List of colors used in this color range.
    /// </summary>
    public List<UsedColorInfo> UsedColors;

    /// <summary>
    /// True, if information is valid, false otherwise.
    /// </summary>
    public bool IsValid;

    /// <summary>
    /// Yarn carrier table entry.
    /// </summary>
    public ITableItemRefColorParameter CPTableEntry;

    /// <summary>
    /// True, if knit-out is prohibited.
    /// </summary>
    public bool IsKnitOutProhibited;

    /// <summary>
    /// Direction to be used when knitting-out.
    /// </summary>
    public CarriageDirection? DirectionForKnitOut;

    /// <summary>
    /// Position to move the yarn carrier to for the knit-out.
    /// </summary>
    public int KnitOutToPosition;

    /// <summary>
    /// True, if intarsia binding to the left is suppressed, false otherwise.
    /// </summary>
    public bool IntarsiaBindingSuppressedLeft;

    /// <summary>
    /// True, if intarsia binding to the right is suppressed, false otherwise.
    /// </summary>
    public bool IntarsiaBindingSuppressedRight;

    /// <summary>
    /// True, if the active yc definition is a multigauge one.
    /// </summary>
    public bool IsMultigauge;

    /// <summary>
    /// True, if the active yc color is used in a jacquard pattern.
    /// </summary>
    public bool IsJacquard;

    /// <summary>
    /// True, if the neighbor is a connection point (e.g. Light Sleeve) and the counter part has the same color
    /// </summary>
    public bool IsConnectionPoint;

    /// <summary>
    /// True, if the dir of the CP to the left & right is the same - important for WS Wiring Mode
    /// </summary>
    public bool IsCpSameDirection;

    /// <summary>
    /// Defines in which fabric piece this color range is positioned.
    /// </summary>
    [System.Obsolete("Use variable MultiPieceNumber and KwPieceNumber", false)]
    public byte FabricPieceNumber;

    /// <summary>
    /// Defines in which fabric piece this color range is positioned (multi fabric range).
    /// </summary>
    public byte MultiPieceNumber;

    /// <summary>
    /// Defines in which fabric piece this color range is positioned (knitting width).
    /// </summary>
    public byte KwPieceNumber;

    /// <summary>
    /// Index of the move if a yarn carrier is moved in a row with move set.
    /// </summary>
    public int RowIndexMoved;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="mainYcColor">Main yarn carrier color number.</param>
    /// <param name="startPos">Start needle position.</param>
    /// <param name="cntPos">Count of needles.</param>
    /// <param name="multiPieceNumber">Multi fabric range number.</param>
    /// <param name="kwPieceNumber">Knitting width range number.</param>
    /// <param name="rowIndexMoved">Row index of moving, -1 if row is not part of a move.</param>
    public YcRangeInfo(
        ushort mainYcColor,
        int startPos,
        int cntPos,
        byte multiPieceNumber,
        byte kwPieceNumber,
        int rowIndexMoved)
    {
        this.SingleMainYcColor = mainYcColor;
        this.Span = new PhxSpan<int> { Start = startPos, Count = cntPos };
        this.Direction = null;
        this.LastHorizontalDirection = null;
        this.IsForcedDirection = false;
        this.DoKnitOut = false;
        this.DoSuppressKnitIn = false;
        this.IsValid = true;
        this.LeftNeighbor = new NeighborInfo();
        this.RightNeighbor = new NeighborInfo();
        this.UsedColors = new List<UsedColorInfo>();
        this.CPTableEntry = null;
        this.IsKnitOutProhibited = false;
        this.DirectionForKnitOut = null;
        this.KnitOutToPosition = -1;
        this.IntarsiaBindingSuppressedLeft = false;
        this.IntarsiaBindingSuppressedRight = false;
        this.IsMultigauge = false;
        this.IsJacquard = false;
        this.IsConnectionPoint = false;
        this.IsCpSameDirection = false;
        this.MultiPieceNumber = multiPieceNumber;
        this.KwPieceNumber = kwPieceNumber;
        this.RowIndexMoved = rowIndexMoved;
    }

    /// <summary>
    /// Copies data from this instance to destination instance.
    /// </summary>
    /// <param name="dstYcRangeInfo">Destination yarn carrier range instance.</param>
    /// <param name="fromPos">Needle pos from where to copy.</param>
    /// <param name="toPos">Needle pos to where to copy.</param>
    /// <returns>Returns true, if yarn carriers are equal and data was copied, else false.</returns>
    public bool CopyDataTo(YcRangeInfo dstYcRangeInfo, int fromPos, int toPos)
    {
        // If the main yarn carrier colours differ, nothing is copied and the destination is left
        // untouched.
        if (this.SingleMainYcColor != dstYcRangeInfo.SingleMainYcColor)
        {
            return false;
        }

        // Clamp the requested interval to this range. Example: this span Start 10, Count 20 covers
        // needles 10..29, so a request of 5..40 becomes 10..29. Every later comparison uses the
        // clamped values.
        fromPos = System.Math.Max(fromPos, this.Span.Start);
        toPos = System.Math.Min(toPos, this.Span.Start + this.Span.Count - 1);
        // These direction and state flags are always copied once the colours match, whatever the
        // interval.
        dstYcRangeInfo.Direction = this.Direction;
        dstYcRangeInfo.LastHorizontalDirection = this.LastHorizontalDirection;
        dstYcRangeInfo.IsForcedDirection = this.IsForcedDirection;
        dstYcRangeInfo.IsValid = this.IsValid;
        dstYcRangeInfo.IsConnectionPoint = this.IsConnectionPoint;
        dstYcRangeInfo.IsKnitOutProhibited = this.IsKnitOutProhibited;
        // Knit-out data moves only with the end that performs the knit-out. For the left-to-right
        // directions, both ranges must end at toPos. For the right-to-left ones, both must start
        // at fromPos. Because && binds tighter than ||, the two direction cases are alternatives.
        // If DoKnitOut is false, the destination keeps its own knit-out fields.
        if (this.DoKnitOut &&
            ((this.Direction is CarriageDirection.LeftToRight or CarriageDirection.LeftToRightYCA) &&
             (this.Span.Start + this.Span.Count - 1 == toPos &&
              dstYcRangeInfo.Span.Start + dstYcRangeInfo.Span.Count - 1 == toPos) ||
             (this.Direction is CarriageDirection.RightToLeft or CarriageDirection.RightToLeftYCA) &&
             (this.Span.Start == fromPos && dstYcRangeInfo.Span.Start == fromPos)))
        {
            dstYcRangeInfo.DoKnitOut = this.DoKnitOut;
            dstYcRangeInfo.DoSuppressKnitIn = this.DoSuppressKnitIn;
            dstYcRangeInfo.DirectionForKnitOut = this.DirectionForKnitOut;
            dstYcRangeInfo.KnitOutToPosition = this.KnitOutToPosition;
            dstYcRangeInfo.CPTableEntry = this.CPTableEntry;
        }

        // The left neighbour is rewritten only when the destination does not already reach left of
        // fromPos. Otherwise its own left side stays as it is.
        if (dstYcRangeInfo.Span.Start >= fromPos)

            // from pos is shape border, yarn carrier is knit-in from outside
        {
            // When this range itself starts at fromPos, its left neighbour is still the real one
            // and is copied field by field, together with the left binding suppression.
            if (this.Span.Start == fromPos)

                // it is the same yarn carrier range as the original range
            {
                dstYcRangeInfo.LeftNeighbor.designColor = this.LeftNeighbor.designColor;
                dstYcRangeInfo.LeftNeighbor.ycDefinitionColor = this.LeftNeighbor.ycDefinitionColor;
                dstYcRangeInfo.LeftNeighbor.isBorder = this.LeftNeighbor.isBorder;
                dstYcRangeInfo.LeftNeighbor.isOutside = this.LeftNeighbor.isOutside;
                dstYcRangeInfo.LeftNeighbor.isSpickel = this.LeftNeighbor.isSpickel;
                dstYcRangeInfo.LeftNeighbor.isMultigauge = this.LeftNeighbor.isMultigauge;
                dstYcRangeInfo.LeftNeighbor.isConnectionPoint = this.LeftNeighbor.isConnectionPoint;
                dstYcRangeInfo.IntarsiaBindingSuppressedLeft = this.IntarsiaBindingSuppressedLeft;
            }
            else
            {
                // Otherwise the needle at fromPos - 1 belongs to this range, so the neighbour
                // becomes the used colour covering that needle. Border, outside, spickel and
                // connection-point flags are cleared because the neighbour lies inside the same
                // range. If no used colour covers it, Key16.Empty.Key is used.
                var ucLeft = this.UsedColors.FirstOrDefault(uc =>
                    uc.Span.Start <= fromPos - 1 && !(uc.Span.Start + uc.Span.Count - 1 < fromPos - 1));
                dstYcRangeInfo.LeftNeighbor.designColor = ucLeft?.DesignColor ?? Key16.Empty.Key;
                dstYcRangeInfo.LeftNeighbor.ycDefinitionColor = ucLeft?.YcDefinitionColor ?? Key16.Empty.Key;
                dstYcRangeInfo.LeftNeighbor.isBorder = false;
                dstYcRangeInfo.LeftNeighbor.isOutside = false;
                dstYcRangeInfo.LeftNeighbor.isSpickel = false;
                dstYcRangeInfo.LeftNeighbor.isMultigauge = this.IsMultigauge;
                dstYcRangeInfo.LeftNeighbor.isConnectionPoint = false;
                dstYcRangeInfo.IntarsiaBindingSuppressedLeft = false;
            }
        }

        // This is the right-hand mirror of the left-side handling, keyed on toPos and the needle
        // at toPos + 1.
        if (dstYcRangeInfo.Span.Start + dstYcRangeInfo.Span.Count - 1 <= toPos)

            // to pos is shape border, yarn carrier is knit-out to outside
        {
            if (this.Span.Start + this.Span.Count - 1 == toPos)

                // it is the same yarn carrier range as the original range
            {
                dstYcRangeInfo.RightNeighbor.designColor = this.RightNeighbor.designColor;
                dstYcRangeInfo.RightNeighbor.ycDefinitionColor = this.RightNeighbor.ycDefinitionColor;
                dstYcRangeInfo.RightNeighbor.isBorder = this.RightNeighbor.isBorder;
                dstYcRangeInfo.RightNeighbor.isOutside = this.RightNeighbor.isOutside;
                dstYcRangeInfo.RightNeighbor.isSpickel = this.RightNeighbor.isSpickel;
                dstYcRangeInfo.RightNeighbor.isMultigauge = this.RightNeighbor.isMultigauge;
                dstYcRangeInfo.RightNeighbor.isConnectionPoint = this.RightNeighbor.isConnectionPoint;
                dstYcRangeInfo.IntarsiaBindingSuppressedRight = this.IntarsiaBindingSuppressedRight;
            }
            else
            {
                var ucRight = this.UsedColors.FirstOrDefault(uc =>
                    uc.Span.Start <= toPos + 1 && !(uc.Span.Start + uc.Span.Count - 1 < toPos + 1));
                dstYcRangeInfo.RightNeighbor.designColor = ucRight?.DesignColor ?? Key16.Empty.Key;
                dstYcRangeInfo.RightNeighbor.ycDefinitionColor = ucRight?.YcDefinitionColor ?? Key16.Empty.Key;
                dstYcRangeInfo.RightNeighbor.isBorder = false;
                dstYcRangeInfo.RightNeighbor.isOutside = false;
                dstYcRangeInfo.RightNeighbor.isSpickel = false;
                dstYcRangeInfo.RightNeighbor.isMultigauge = this.IsMultigauge;
                dstYcRangeInfo.RightNeighbor.isConnectionPoint = false;
                dstYcRangeInfo.IntarsiaBindingSuppressedRight = false;
            }
        }

        // Capture the end before Span.Start moves, so that widening to the left keeps the old
        // right end.
        var colorRangeEndPos = dstYcRangeInfo.Span.Start + dstYcRangeInfo.Span.Count - 1;
        // Only grow, never shrink. Example: destination 15..25 with interval 10..30 becomes Start
        // 10, Count 16, then Count 21, giving 10..30.
        if (dstYcRangeInfo.Span.Start > fromPos)
            /* the color range starts further inside, this color range's content is not part of the right side of a KW split */
        {
            dstYcRangeInfo.Span.Start = fromPos;
            dstYcRangeInfo.Span.Count = colorRangeEndPos - fromPos + 1;
        }

        if (colorRangeEndPos < toPos)
            /* the color range ends further inside, this color range's content is not part of the left side of a KW split */
        {
            dstYcRangeInfo.Span.Count = toPos - dstYcRangeInfo.Span.Start + 1;
        }

        // Only used colours of this range that overlap the clamped interval are transferred, each
        // clipped to it.
        foreach (var used in this.UsedColors.Where(uc =>
                     uc.Span.Start <= toPos && !(uc.Span.Start + uc.Span.Count - 1 < fromPos)))
        {
            var startUsedColor = used.Span.Start;
            var endUsedColor = used.Span.Start + used.Span.Count - 1;
            var startPos = Math.Max(startUsedColor, fromPos);
            var endPos = Math.Min(endUsedColor, toPos);
            // Candidates are destination entries with the same design colour that overlap or
            // directly touch the clipped span. The ±1 lets adjacent pieces join into one entry.
            // The query is materialised, so adding to the destination list inside the loop does
            // not disturb it.
            var dstUsedColors = dstYcRangeInfo.UsedColors.Where(uc =>
                uc.DesignColor == used.DesignColor && uc.Span.Start <= endPos + 1 &&
                !(uc.Span.Start + uc.Span.Count - 1 < startPos - 1)).ToList();
            var removeUsedColors = new List<UsedColorInfo>();
            var merged = false;
            foreach (var dstUsed in dstUsedColors)
            {
                var startPosDstUc = dstUsed.Span.Start;
                var endPosDstUc = dstUsed.Span.Start + dstUsed.Span.Count - 1;

                // The first candidate with the same YC definition colour absorbs the source piece.
                // startPos and endPos are widened to the merged bounds, so any later candidates
                // are trimmed against the merged interval.
                if (dstUsed.YcDefinitionColor == used.YcDefinitionColor && !merged)
                {
                    startPos = Math.Min(startPosDstUc, startPos);
                    endPos = Math.Max(endPosDstUc, endPos);
                    dstUsed.Span.Start = startPos;
                    dstUsed.Span.Count = endPos - startPos + 1;
                    merged = true;
                    continue;
                }

                // check, if new used color needs continuation before or after
                if (startPosDstUc >= startPos && endPosDstUc <= endPos)
                {
                    removeUsedColors.Add(dstUsed);
                }
                else if (startPosDstUc < startPos && endPosDstUc <= endPos)
                {
                    dstUsed.Span.Count = startPos - startPosDstUc;
                }
                else if (startPosDstUc >= startPos && endPosDstUc > endPos)
                {
                    dstUsed.Span.Start = endPos + 1;
                    dstUsed.Span.Count = endPosDstUc - dstUsed.Span.Start + 1;
                }
                else if (startPosDstUc < startPos && endPosDstUc > endPos)
                {
                    dstUsed.Span.Count = startPos - startPosDstUc;
                    var newStart = endPos + 1;
                    var newUsed = new UsedColorInfo(dstUsed.DesignColor, dstUsed.SingleDesignColor,
                        dstUsed.YcDefinitionColor, dstUsed.SingleYcDefinitionColor, newStart,
                        endPosDstUc - newStart + 1);
                    dstYcRangeInfo.UsedColors.Add(newUsed);
                }
            }

            // Without a merge partner, the clipped source piece is added as a new entry.
            if (!merged)
            {
                UsedColorInfo newUsedColor = new UsedColorInfo(used.DesignColor, used.SingleDesignColor,
                    used.YcDefinitionColor, used.SingleYcDefinitionColor, startPos, endPos - startPos + 1);
                dstYcRangeInfo.UsedColors.Add(newUsedColor);
            }

            // Removal is deferred until after the candidate loop and applies only to this source
            // piece's candidates.
            foreach (var remove in removeUsedColors)
            {
                dstYcRangeInfo.UsedColors.Remove(remove);
            }

            removeUsedColors.Clear();
        }

        return true;
    }

    /// <summary>
    /// Removes data in region from span of this instance.
    /// </summary>
    /// <param name="fromPos">Needle pos from where to remove.</param>
    /// <param name="toPos">Needle pos to where to remove.</param>
    /// <returns>Returns always true.</returns>
    public bool RemoveData(int fromPos, int toPos)
    {
        // If the interval covers the whole range, the range is emptied rather than trimmed. It is
        // marked invalid with Span 0/0 and RowIndexMoved -1, and the method returns early.
        if (fromPos <= this.Span.Start && toPos >= this.Span.Start + this.Span.Count - 1)
        {
            // intervall covers the whole range
            this.IsValid = false;
            this.Span.Start = 0;
            this.Span.Count = 0;
            this.Direction = null;
            this.LastHorizontalDirection = null;
            this.IsForcedDirection = false;
            this.DoKnitOut = false;
            this.DoSuppressKnitIn = false;
            this.LeftNeighbor = new NeighborInfo();
            this.RightNeighbor = new NeighborInfo();
            this.UsedColors.Clear();
            this.CPTableEntry = null;
            this.IsKnitOutProhibited = false;
            this.DirectionForKnitOut = null;
            this.KnitOutToPosition = -1;
            this.IntarsiaBindingSuppressedLeft = false;
            this.IntarsiaBindingSuppressedRight = false;
            this.IsMultigauge = false;
            this.IsJacquard = false;
            this.RowIndexMoved = -1;
            return true;
        }

        // End needle of the range before any trimming. Later steps compare against this original
        // end.
        var endPos = this.Span.Start + this.Span.Count - 1;
        // Knit-out data is dropped only when the removed part includes the end where the knit-out
        // happens: the right end for the left-to-right directions, the left start for the
        // right-to-left ones. Removing the other side keeps it.
        if (this.DoKnitOut && (((this.Direction is CarriageDirection.LeftToRight or CarriageDirection.LeftToRightYCA) &&
                                toPos >= endPos) ||
                               ((this.Direction is CarriageDirection.RightToLeft or CarriageDirection.RightToLeftYCA) &&
                                fromPos <= this.Span.Start)))
        {
            // Current knit-out information is not valid anymore
            this.DoKnitOut = false;
            this.DoSuppressKnitIn = false;
            this.IsKnitOutProhibited = false;
            this.DirectionForKnitOut = null;
            this.KnitOutToPosition = -1;
            this.CPTableEntry = null;
        }

        // Trim from the left. Example: span 10..29 with removal 0..14 becomes Start 15, Count 15.
        if (fromPos <= this.Span.Start)

            // remove data from left side of range
        {
            this.Span.Start = toPos + 1;
            this.Span.Count = endPos - this.Span.Start + 1;
            // The new left neighbour is the used colour covering toPos, the last removed needle.
            // This works only because UsedColors is trimmed later in the method, so the removed
            // needle is still found. Key16.Empty.Key is used if nothing covers it.
            this.LeftNeighbor.designColor = this.UsedColors.FirstOrDefault(uc =>
                uc.Span.Start <= toPos && !(uc.Span.Start + uc.Span.Count - 1 < toPos))?.DesignColor ??
                                            Key16.Empty.Key;

            this.LeftNeighbor.ycDefinitionColor = this.UsedColors.FirstOrDefault(uc =>
                uc.Span.Start <= toPos && !(uc.Span.Start + uc.Span.Count - 1 < toPos))?.YcDefinitionColor ??
                                                  Key16.Empty.Key;

            this.LeftNeighbor.isBorder = false;
            this.LeftNeighbor.isOutside = false;
            this.LeftNeighbor.isSpickel = false;
            this.LeftNeighbor.isMultigauge = this.IsMultigauge;
            this.LeftNeighbor.isConnectionPoint = false;
            this.IntarsiaBindingSuppressedLeft = false;
        }

        // Trim from the right. The new end is fromPos - 1, and the neighbour is the used colour
        // still covering the first removed needle. If the interval lies strictly inside the span,
        // neither trim applies and the span keeps its bounds; only the used colours below are cut.
        if (toPos >= endPos)

            // remove data from right side of range
        {
            endPos = fromPos - 1;
            this.Span.Count = endPos - this.Span.Start + 1;
            this.RightNeighbor.designColor = this.UsedColors.FirstOrDefault(uc =>
                uc.Span.Start <= fromPos && !(uc.Span.Start + uc.Span.Count - 1 < fromPos))?.DesignColor ??
                                             Key16.Empty.Key;

            this.RightNeighbor.ycDefinitionColor = this.UsedColors.FirstOrDefault(uc =>
                uc.Span.Start <= fromPos && !(uc.Span.Start + uc.Span.Count - 1 < fromPos))?.YcDefinitionColor ??
                                                   Key16.Empty.Key;

            this.RightNeighbor.isBorder = false;
            this.RightNeighbor.isOutside = false;
            this.RightNeighbor.isSpickel = false;
            this.RightNeighbor.isMultigauge = this.IsMultigauge;
            this.RightNeighbor.isConnectionPoint = false;
            this.IntarsiaBindingSuppressedRight = false;
        }

        List<UsedColorInfo> removeUsedColors = new List<UsedColorInfo>();
        // ToList is needed because the split case adds to UsedColors while the loop runs.
        foreach (var used in this.UsedColors.Where(uc =>
                     uc.Span.Start <= toPos && !(uc.Span.Start + uc.Span.Count - 1 < fromPos)).ToList())
        {
            var startUsedColor = used.Span.Start;
            var endUsedColor = used.Span.Start + used.Span.Count - 1;

            // check, if current used color needs continuation before or after
            if (startUsedColor >= fromPos && endUsedColor <= toPos)
            {
                // used color is completely in removed area -> remove completely
                removeUsedColors.Add(used);
            }
            else if (startUsedColor < fromPos && endUsedColor <= toPos)
            {
                // new ending
                used.Span.Count = fromPos - startUsedColor;
            }
            else if (startUsedColor >= fromPos && endUsedColor > toPos)
            {
                // new start
                used.Span.Start = toPos + 1;
                // Count is taken from the old end, so the right part keeps its original last
                // needle.
                used.Span.Count = endUsedColor - used.Span.Start + 1;
            }
            else if (startUsedColor < fromPos && endUsedColor > toPos)
            {
                // one part to the left and one part to the right needs to be added
                used.Span.Count = fromPos - startUsedColor;
                var newStart = toPos + 1;
                UsedColorInfo newUsed = new UsedColorInfo(used.DesignColor, used.SingleDesignColor,
                    used.YcDefinitionColor, used.SingleYcDefinitionColor, newStart, endUsedColor - newStart + 1);
                // The left part keeps the existing entry and the right part becomes a new one with
                // the same colours.
                this.UsedColors.Add(newUsed);
            }
        }

        // Entries are removed after the loop so the enumeration is not changed mid-walk.
        foreach (var removeUc in removeUsedColors)
        {
            this.UsedColors.Remove(removeUc);
        }

        removeUsedColors.Clear();

        // Every path returns true, so the result says nothing about whether any data was removed.
        return true;
    }

    /// <summary>
    /// Container for information related to color range.
    /// </summary>
    public class NeighborInfo
    {
        /// <summary>
        /// Neighbor design color of a color range.
        /// </summary>
        public ushort designColor;

        /// <summary>
        /// Neighbor YC definition color of a color range.
        /// </summary>
        public ushort ycDefinitionColor;

        /// <summary>
        /// True, if neighbor color is outside the shape, false otherwise.
        /// </summary>
        public bool isOutside;

        /// <summary>
        /// True, if neighbor color is border of a shape, false otherwise.
        /// </summary>
        public bool isBorder;

        /// <summary>
        /// True, if neighbor color is a spickel.
        /// </summary>
        public bool isSpickel;

        /// <summary>
        /// True, if neighbor color's table item is multigauge
        /// </summary>
        public bool isMultigauge;

        /// <summary>
        /// True, if neighbor is a connection point (e.g. Light Sleeve)
        /// </summary>
        public bool isConnectionPoint;
    }

    /// <summary>
    /// Container for info about a single used color.
    /// </summary>
    public class UsedColorInfo
    {
        /// <summary>
        /// Color depicted by this used color info.
        /// </summary>
        public ushort DesignColor;

        /// <summary>
        /// Special color of a multi-design color - if color is not a multi-design color, it is equal to DesignColor.
        /// </summary>
        public ushort SingleDesignColor;

        /// <summary>
        /// Color name of the YC definition for DesignColor - only important in multi-gauges or dual-side patterns.
        /// </summary>
        public ushort YcDefinitionColor;

        /// <summary>
        /// Color name of the YC definition for SingleDesignColor (only differs for multi-design colors) - only
        /// important in multi-gauges or dual-side patterns.
        /// </summary>
        public ushort SingleYcDefinitionColor;

        /// <summary>
        /// Span of the color depicted by this used color info.
        /// </summary>
        public PhxSpan<int> Span;

        /// <summary>
        /// Constructor.
        /// </summary>
        public UsedColorInfo()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="designColor">Design color to save.</param>
        /// <param name="singleDesignColor">Special color of a multi-design color (if not multi-design color equal to
        /// design color)</param>
        /// <param name="ycDefinitionColor">YC color name of design color.</param>
        /// <param name="singleYcDefinitionColor">YC color name of special color (if not multi-design color equal to YC
        /// color name of design color).</param>
        /// <param name="startPos">Needle position where color starts.</param>
        /// <param name="cntPos">Number of consecutive needles knitted in this color.</param>
        public UsedColorInfo(
            ushort designColor,
            ushort singleDesignColor,
            ushort ycDefinitionColor,
            ushort singleYcDefinitionColor,
            int startPos,
            int cntPos)
        {
            this.DesignColor = designColor;
            this.SingleDesignColor = singleDesignColor;
            this.YcDefinitionColor = ycDefinitionColor;
            this.SingleYcDefinitionColor = singleYcDefinitionColor;
            this.Span = new PhxSpan<int> { Start = startPos, Count = cntPos };
        }
    }
}
