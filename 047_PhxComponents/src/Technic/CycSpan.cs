/*
 * Builds one yarn-carrier span from a chain of knitting elements linked through RightNeighbor, and
 * provides the checks and edits that a reordering step uses to move spans between rows. The
 * constructor walks the chain once. It records the column bounds and the stitches at each end, ORs
 * system-function bits into a front and a rear mask, and collects each distinct fdf in order of
 * first appearance with its movement normalized to a left/right Nic32 range. SetRelationsFromKEs
 * links spans through the upper neighbours of their elements. Span1CanKnitBeforeSpan2 and
 * CanBeTogether rule on ordering and merging. Once DestinationRow is set, ExecuteMoveInPattern
 * moves needle data, yarn carriers and kick metadata into the destination row, and
 * ExecuteMoveBackInPattern undoes that move.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;

namespace Phx.Components.Technic
{
    /// <summary>
    /// order/yarn carrier bundle after combining neigbour cols, so yarn changes are reduced
    /// ... special values:
    /// OriginalRow >= 0,  Color == -1      ... yc is autaric
    /// OriginalRow >= 0,  Color == -2      ... yc is autaric and restricted
    /// OriginalRow == -1, Color == -3      ... yarn coloring space for autaric yc
    /// OriginalRow == -2, Color == -4      ... yarn coloring space with restriction
    /// OriginalRow == -3, OriginalRow == 0 ... technical marking for Yarn (Technic)
    /// OriginalRow == -4 ... technical marking for not autaric Yarn-changes (MP-56M)
    /// OriginalRow == -5 ... technical marking for normal pattern Color (PHX)
    /// </summary>
    public class CycSpan
    {
        /// <summary> original row for this span</summary>
        public int OriginalRow;

        /// <summary> most left col which can be knitted</summary>
        public int LeftCol;

        /// <summary> most left col which contains heated needles (and so needs yarn insertion)</summary>
        public int LeftColNonTechnicInsertion;

        /// <summary> most right col which can be knitted</summary>
        public int RightCol;

        /// <summary> most right col which contains heated needles (and so needs yarn insertion)</summary>
        public int RightColNonTechnicInsertion;

        /// <summary> FDF movement positions in nibbles (unswapped and in Nic32 coordinate system)</summary>
        public int[] LeftFdfPosNic32;

        /// <summary> FDF movement Positions in Nibbles (unswapped and in Nic32 coordinate system)</summary>
        public int[] RightFdfPosNic32;

        /// <summary>Spans which have smaller cols</summary>
        public HashSet<CycSpan> SmalerSpans;

        /// <summary>Spans which have larger cols</summary>
        public HashSet<CycSpan> LargerSpans;

        /// <summary> resulting rearranged (and so destination row) for this row</summary>
        public int DestinationRow;

        /// <summary>the leftmost Ke of this Span</summary>
        public CYCKnittingElement LeftmostKe;

        /// <summary>the leftmost Ke of this Span which is not a Masche or Fang</summary>
        public CYCKnittingElement LeftmostKeThatIsNotAFloat;

        /// <summary>the rightmost Ke of this Span which is not a Masche or Fang</summary>
        public CYCKnittingElement RightmostKeThatIsNotAFloat;

        /// <summary>this spans patterndata-fdefinition according to its appearance in the fdefinitions collection</summary>
        public int SpanIndex;

        /// <summary>technical information: color as RGB</summary>
        public uint Color;

        /// <summary>collection of all FDF-positions used by this span</summary>
        public int[] FdfIndex;

        /// <summary>collection of all FDF-info used by this span</summary>
        public CYCFdfInfo[] FdfInfo;

        /// <summary>collection of all FDF-movements used by this span</summary>
        public CYCFdfMovement[] FdfMovement;

        /// <summary>
        /// Carriage direction taken from the leftmost element. When it is null, both
        /// CdIsLeftToRight and CdIsRightToLeft return false, so the span takes part in no
        /// direction-based rule.
        /// </summary>
        public Data.PatternData.State.CarriageDirection? Cd;
        /// <summary>
        /// Bit flags set here for centre side, link direction and whether the pattern move has been
        /// applied; ExecuteMoveInPattern and ExecuteMoveBackInPattern test and toggle
        /// MoveHasBeenExecuted.
        /// </summary>
        public CycSpanFlags Flags;

        public int NumSmallerSpansProcessed;

        /// <summary>
        /// Each mask is the OR of the system-function index of every element on that bed; transfer
        /// actions set the bit in both masks.
        /// </summary>
        public ushort SysFunctionMaskFront;
        public ushort SysFunctionMaskRear;

        /// <summary>
        /// Kept from the constructor so the move methods can reach stateData to read and write
        /// rows.
        /// </summary>
        CycCollisionHandling CollisionHandling;

        /// <summary>
        /// The element chain must start at leftmostKe and end with a null RightNeighbor. Every
        /// element in it gets its SpanOfKE pointed at this span, so construct spans before calling
        /// SetRelationsFromKEs.
        /// </summary>
        public CycSpan(int originalRow, CYCKnittingElement leftmostKe, CYCFdfInfo[] fdfInfos, CycCollisionHandling collisionHandling, int needleBedCenter)
        {
            this.OriginalRow = originalRow;
            this.LeftmostKe = leftmostKe;
            this.SmalerSpans = new HashSet<CycSpan>();
            this.LargerSpans = new HashSet<CycSpan>();
            LeftCol = leftmostKe.KnitCol;
            // RightCol starts equal to LeftCol and only grows as the walk compares each element's
            // KnitCol against it.
            RightCol = LeftCol;

            // These start at the extreme ints so Min/Max take the first non-ignored column. If
            // every element has IgnoreDuringOrder set, they stay at int.MaxValue and int.MinValue.
            LeftColNonTechnicInsertion = int.MaxValue;
            RightColNonTechnicInsertion = int.MinValue;

            // When the leftmost element's fdf has no info entry, Color falls back to -1 cast to
            // uint (all bits set) instead of an RGB value.
            Color = (uint)((fdfInfos[leftmostKe.FdfIndex.Key] == null) ? -1 : fdfInfos[leftmostKe.FdfIndex.Key].RgbColor);
            SysFunctionMaskFront = 0;
            SysFunctionMaskRear = 0;

            Cd = leftmostKe.Cd;

            // Scratch buffers with room for 32 distinct fdfs; they are copied into arrays of the
            // exact size once the walk ends.
            int[] fdfIndices = new int[32];
            int numFdfsUsed = 0;
            CYCFdfMovement[] fdfMovements = new CYCFdfMovement[32];

            /* find all fdf used by this span */

            /* start running through the span */

            CYCKnittingElement ke2 = leftmostKe;
            // Both stay null when the chain holds no Masche or Fang, and Span1CanKnitBeforeSpan2
            // treats that case as unrestricted.
            LeftmostKeThatIsNotAFloat = null;
            RightmostKeThatIsNotAFloat = null;
            while (ke2 != null)
            {
                if (ke2.Typ == CYCKnittingElement.KnittingElementType.Fang || ke2.Typ == CYCKnittingElement.KnittingElementType.Masche)
                {
                    if (LeftmostKeThatIsNotAFloat == null)
                    {
                        LeftmostKeThatIsNotAFloat = ke2;
                    }
                    RightmostKeThatIsNotAFloat = ke2;
                }

                /* System function handling
                 * there are three elements (front system, rear system, lace system) for all 16 (more?) SysIndex in Stitbibliothek.xml
                 * we handle the system function element of ke2 based on index
                 */

                var sysIndex = CycNeedleActionTables.CycNeedleActionToCycSysfunction[(byte)ke2.NeedleAction];

                // An index of zero means the needle action has no system function, so neither mask
                // changes.
                if (sysIndex != 0)
                {
                    // Transfer actions in either direction, plain or split, touch both beds, so
                    // the bit is set on the front and the rear mask.
                    if ((ke2.NeedleAction == CYCNeedleAction.GebenNachHinten) || (ke2.NeedleAction == CYCNeedleAction.GebenNachVorne) || (ke2.NeedleAction == CYCNeedleAction.GebenSplitNachHinten) || (ke2.NeedleAction == CYCNeedleAction.GebenSplitNachVorne))
                    {
                        SysFunctionMaskFront |= sysIndex;
                        SysFunctionMaskRear |= sysIndex;
                    }
                    else
                    {
                        // Only bed values 0 and 1 are mapped; an element with any other Bed value
                        // adds nothing to either mask.
                        if (ke2.Bed == 0)
                            SysFunctionMaskFront |= sysIndex;
                        if (ke2.Bed == 1)
                            SysFunctionMaskRear |= sysIndex;
                    }
                }

                // This back-pointer is what SetRelationsFromKEs and CycSpanRows read to find the
                // span of a neighbouring element.
                ke2.SpanOfKE = this;

                RightCol = Math.Max(RightCol, ke2.KnitCol);

                // Elements flagged IgnoreDuringOrder widen LeftCol/RightCol but not the
                // non-technic insertion bounds.
                if (ke2.IgnoreDuringOrder == false)
                {
                    LeftColNonTechnicInsertion = Math.Min(LeftColNonTechnicInsertion, ke2.KnitCol);
                    RightColNonTechnicInsertion = Math.Max(RightColNonTechnicInsertion, ke2.KnitCol);
                }
                // Fdf key 0 is not collected; only keys greater than zero count as an fdf of this
                // span.
                if (ke2.FdfIndex.Key > 0)
                {
                    // Each fdf is kept once, in order of first appearance from left to right. Keys
                    // A,A,B,A,C give FdfIndex [A,B,C], and each entry keeps the movement of the
                    // element where the key first appeared.
                    if (numFdfsUsed == 0)
                    {
                        /* first fdf used by this span */
                        fdfIndices[numFdfsUsed] = ke2.FdfIndex.Key;
                        fdfMovements[numFdfsUsed] = ke2.FdfMovement;
                        numFdfsUsed++;
                    }
                    else if (fdfIndices[numFdfsUsed - 1] != ke2.FdfIndex.Key)
                    {
                        // Set when the key turns up among the earlier entries. The last entry is
                        // left out of the search because the else-if above has already compared
                        // against it.
                        bool searchAgainInOlderFdfs = false;
                        for (int ii = 0; ii < numFdfsUsed - 1; ii++)
                        {
                            if (fdfIndices[ii] == ke2.FdfIndex.Key)
                            {
                                searchAgainInOlderFdfs = true;
                                break;
                            }
                        }
                        if (searchAgainInOlderFdfs == false)
                        {
                            /* a new (to this span) fdf comes up */
                            fdfIndices[numFdfsUsed] = ke2.FdfIndex.Key;
                            fdfMovements[numFdfsUsed] = ke2.FdfMovement;
                            numFdfsUsed++;
                        }
                    }
                }

                ke2 = ke2.RightNeighbor;
            }

            // All five per-fdf arrays share the same length and index, so position ii in one
            // matches position ii in the others.
            this.FdfIndex = new int[numFdfsUsed];
            this.FdfInfo = new CYCFdfInfo[numFdfsUsed];
            this.LeftFdfPosNic32 = new int[numFdfsUsed];
            this.RightFdfPosNic32 = new int[numFdfsUsed];
            this.FdfMovement = new CYCFdfMovement[numFdfsUsed];

            for (int ii = 0; ii < numFdfsUsed; ii++)
            {
                this.FdfIndex[ii] = fdfIndices[ii];
                this.FdfInfo[ii] = fdfInfos[fdfIndices[ii]];
                this.FdfMovement[ii] = fdfMovements[ii];
            }

            // Each movement is normalized so that LeftFdfPosNic32 is the smaller position. A null
            // movement leaves both entries at 0.
            for (int ii = 0; ii < numFdfsUsed; ii++)
            {
                if (fdfMovements[ii] != null)
                {
                    // Equal before and after positions fall into the else branch; left and right
                    // are then the same value.
                    if (fdfMovements[ii].AbsPosBeforeNic32 < fdfMovements[ii].AbsPosAftNic32)
                    {
                        /* positive speed (right) */
                        this.LeftFdfPosNic32[ii] = fdfMovements[ii].AbsPosBeforeNic32;
                        this.RightFdfPosNic32[ii] = fdfMovements[ii].AbsPosAftNic32;

                        // For autarkic carrier types the left bound is pushed out to at least 12
                        // nibbles left of LeftCol's Nic32 position, rounded down. For example, a
                        // move 100→300 with LeftCol mapping to 90 gives l1 = 78 and a left bound
                        // of 78.
                        if ((FdfInfo[ii].YcType == Phx.Components.Data.PatternData.Machine.YcType.Autarkic) ||
                            (FdfInfo[ii].YcType == Phx.Components.Data.PatternData.Machine.YcType.AutarcWarp1Inch) ||
                            (FdfInfo[ii].YcType == Phx.Components.Data.PatternData.Machine.YcType.AutarcWarp2Inch) ||
                            (FdfInfo[ii].YcType == Phx.Components.Data.PatternData.Machine.YcType.AutarcWarpHole))
                        {
                            int l1 = collisionHandling.NeedlePositionToNic32(LeftCol, CycCollisionHandling.RoundingType.eRoundDown) - 12;
                            this.LeftFdfPosNic32[ii] = Math.Min(LeftFdfPosNic32[ii], l1);
                        }
                    }
                    else
                    {
                        /* negative speed (left) */
                        this.LeftFdfPosNic32[ii] = fdfMovements[ii].AbsPosAftNic32;
                        this.RightFdfPosNic32[ii] = fdfMovements[ii].AbsPosBeforeNic32;

                        if ((FdfInfo[ii].YcType == Phx.Components.Data.PatternData.Machine.YcType.Autarkic) ||
                            (FdfInfo[ii].YcType == Phx.Components.Data.PatternData.Machine.YcType.AutarcWarp1Inch) ||
                            (FdfInfo[ii].YcType == Phx.Components.Data.PatternData.Machine.YcType.AutarcWarp2Inch) ||
                            (FdfInfo[ii].YcType == Phx.Components.Data.PatternData.Machine.YcType.AutarcWarpHole))
                        {
                            // Mirror of the rightward case: for autarkic types the right bound
                            // reaches at least 12 nibbles past RightCol's rounded-up Nic32
                            // position.
                            int r1 = collisionHandling.NeedlePositionToNic32(RightCol, CycCollisionHandling.RoundingType.eRoundUp) + 12;
                            RightFdfPosNic32[ii] = Math.Max(RightFdfPosNic32[ii], r1);
                        }
                    }
                }
            }

            // A span counts as left of centre only if it ends before the centre column, and as
            // right of centre only if it starts at or after it. A span that straddles the centre
            // gets neither flag.
            if (RightCol < needleBedCenter)
            {
                Flags |= CycSpanFlags.IsLeftOfCenter;
            }

            if (LeftCol >= needleBedCenter)
            {
                Flags |= CycSpanFlags.IsRightOfCenter;

            }

            CollisionHandling = collisionHandling;
        }



        /// <summary>
        /// check Ke-Up-Neighbors and then build the link-structure between spans
        /// </summary>
        internal void SetRelationsFromKEs()
        {
            // Cache of the last linked pair, so that a run of neighbouring elements with the same
            // upper and lower span adds the link only once.
            CycSpan oldUpperSpan = null;
            CycSpan oldLowerSpan = null;

            for (CYCKnittingElement ke = this.LeftmostKe; ke != null; ke = ke.RightNeighbor)
            {
                /* process up neighbors */
                var upperNeighbor = ke.UpperNeighbor;

                if (upperNeighbor != null)
                {
                    // An upper neighbour flagged IgnoreDuringOrder still creates a link when this
                    // element is a plain transfer to the back or to the front.
                    if (upperNeighbor.IgnoreDuringOrder == false || ke.NeedleAction == CYCNeedleAction.GebenNachHinten || ke.NeedleAction == CYCNeedleAction.GebenNachVorne)
                    {
                        var thisUpperSpan = upperNeighbor.SpanOfKE;
                        var thisLowerSpan = this;

                        // An ignored element does not stand for this span. The lower end of the
                        // link becomes the span of a non-ignored lower neighbour; if several
                        // qualify, the last one in the list wins.
                        if (ke.IgnoreDuringOrder == true)
                        {
                            thisLowerSpan = null;

                            if (ke.LowerNeighbors != null)
                            {
                                foreach (var lowerNeighbor in ke.LowerNeighbors)
                                {
                                    if (lowerNeighbor.IgnoreDuringOrder == false)
                                    {
                                        thisLowerSpan = lowerNeighbor.SpanOfKE;
                                    }
                                }
                            }
                        }

                        // With no usable lower span, the cache is reset so that the next valid
                        // pair is linked again even if it equals the earlier one.
                        if (thisLowerSpan == null)
                        {
                            oldLowerSpan = null;
                        }

                        else if (thisUpperSpan != oldUpperSpan || thisLowerSpan != oldLowerSpan)
                        {
                            oldUpperSpan = thisUpperSpan;
                            oldLowerSpan = thisLowerSpan;

                            // No link is made when the upper span is this span itself; otherwise
                            // both link sets are updated and both spans are flagged.
                            if (this != thisUpperSpan)
                            {
                                thisLowerSpan.LargerSpans.Add(thisUpperSpan);
                                thisUpperSpan.SmalerSpans.Add(thisLowerSpan);

                                thisLowerSpan.Flags |= CycSpanFlags.HasOutgoingLinks;
                                thisUpperSpan.Flags |= CycSpanFlags.HasIncomingLinks;
                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// A span with no collected fdf (empty position arrays) or with the CanNotBeMerged flag can
        /// never be merged.
        /// </summary>
        internal bool CanBeMerged()
        {
            if (LeftFdfPosNic32.Length == 0)
            {
                return false;
            }

            if ((Flags & CycSpanFlags.CanNotBeMerged) != 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Maps only the two FromDefaultRight values to true; every other value, and null, gives
        /// false.
        /// </summary>
        internal static bool CdIsLeftToRight(Data.PatternData.State.CarriageDirection? cd)
        {
            if (cd == null)
                return false;
            if (cd == Data.PatternData.State.CarriageDirection.FromDefaultRight_FirstRound ||
                cd == Data.PatternData.State.CarriageDirection.FromDefaultRight_LastRound)
                return true;
            return false;

        }
        /// <summary>
        /// Maps only the two FromDefaultLeft values to true; every other value, and null, gives
        /// false.
        /// </summary>
        internal static bool CdIsRightToLeft(Data.PatternData.State.CarriageDirection? cd)
        {
            if (cd == null)
                return false;
            if (cd == Data.PatternData.State.CarriageDirection.FromDefaultLeft_FirstRound ||
                cd == Data.PatternData.State.CarriageDirection.FromDefaultLeft_LastRound)
                return true;
            return false;
        }

        /// <summary>
        /// Decides whether knitting span1 first keeps span2's yarn insertion secure. It returns
        /// false only when span2 runs in the same direction, continues past span1's leading end,
        /// neither span contains the other, and some pair of fdfs has rails on the wrong side given
        /// the bed of span1's end stitch.
        /// </summary>
        internal static bool Span1CanKnitBeforeSpan2(CycSpan span1, CycSpan span2, bool doSecureYarnInsertion)
        {
            /* every row has to have an secure yarn insertion */

            bool doesPrecedeSecureYarnInsertion = false;
            bool isOnTheOuterSideOfExistingYarnCarrier = false;

            // Without secure yarn insertion there is no ordering constraint.
            if (!doSecureYarnInsertion) return true;

            if (span1.LeftmostKeThatIsNotAFloat == null) return true;

            if (CdIsLeftToRight(span1.Cd) && CdIsLeftToRight(span2.Cd))
            {
                // Left-to-right case: span2 starts at or just after span1's right end and goes
                // past it. With span1 at cols 10..20 and span2 at 21..30, 21 <= 21 and 30 > 20, so
                // the rule applies.
                if (span2.LeftCol <= span1.RightCol + 1 && span2.RightCol > span1.RightCol)
                {
                    doesPrecedeSecureYarnInsertion = true;
                    // The outer side is taken from whether span1's last Masche/Fang is on bed 0.
                    isOnTheOuterSideOfExistingYarnCarrier = span1.RightmostKeThatIsNotAFloat.Bed == 0 ? true : false;
                }
            }
            else if (CdIsRightToLeft(span1.Cd) && CdIsRightToLeft(span2.Cd))
            {
                // Right-to-left mirror: span2 starts left of span1 and ends at or just before
                // span1's left column.
                if (span2.LeftCol < span1.LeftCol && span2.RightCol >= span1.LeftCol - 1)
                {
                    doesPrecedeSecureYarnInsertion = true;
                    isOnTheOuterSideOfExistingYarnCarrier = (span1.LeftmostKeThatIsNotAFloat?.Bed == 0) ? true : false;
                }
            }

            if (!doesPrecedeSecureYarnInsertion) return true;

            // Set when one span's columns lie fully within the other's for the given direction;
            // containment lifts the rail check.
            bool LeftoutspansHaveBothPoints = false;

            if (CdIsLeftToRight(span1.Cd) && span2.LeftCol >= span1.LeftCol && span2.LeftCol <= span1.RightCol && 
                span2.RightCol >= span1.LeftCol && span2.RightCol <= span1.RightCol)
                LeftoutspansHaveBothPoints = true;
            if (CdIsRightToLeft(span1.Cd) && span2.RightCol <= span1.RightCol && span2.RightCol >= span1.LeftCol &&
                span2.LeftCol <= span1.RightCol && span2.LeftCol >= span1.LeftCol)
                LeftoutspansHaveBothPoints = true;

            if (CdIsLeftToRight(span2.Cd) && span1.LeftCol >= span2.LeftCol && span1.LeftCol <= span2.RightCol &&
                span1.RightCol >= span2.LeftCol && span1.RightCol <= span2.RightCol)
                LeftoutspansHaveBothPoints = true;
            if (CdIsRightToLeft(span2.Cd) && span1.RightCol <= span2.RightCol && span1.RightCol >= span2.LeftCol &&
                span1.LeftCol <= span2.RightCol && span1.LeftCol >= span2.LeftCol)
                LeftoutspansHaveBothPoints = true;

            if (LeftoutspansHaveBothPoints == true)
            {
                return true;
            }

            // Compares every fdf of span1 with every fdf of span2 by rail (Schiene). The higher
            // rail must not be on the outer side and the lower rail must not be on the inner side;
            // equal rails are never rejected.
            for (int s1 = 0; s1 < span1.FdfIndex.Length; s1++)
            {
                int move1Start = span1.LeftFdfPosNic32[s1];
                int move1End = span1.RightFdfPosNic32[s1];

                for (int s2 = 0; s2 < span2.FdfIndex.Length; s2++)
                {
                    int move2Start = span2.LeftFdfPosNic32[s2];
                    int move2End = span2.RightFdfPosNic32[s2];

                    if (move2Start <= move2End)
                    {
                        if (span1.FdfInfo[s1].Schiene > span2.FdfInfo[s2].Schiene)
                        {
                            if (isOnTheOuterSideOfExistingYarnCarrier == true)
                                return false;
                        }
                        else if (span1.FdfInfo[s1].Schiene < span2.FdfInfo[s2].Schiene)
                        {
                            if (isOnTheOuterSideOfExistingYarnCarrier == false)
                                return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Requires both spans to be mergeable, their columns to be apart by more than the gap,
        /// their rows to be compatible, and, inside a shared intarsia area, enough distance between
        /// their carriers.
        /// </summary>
        internal bool CanBeTogether(CycSpanRows rows, CYCIntarsiaArea intarsiaArea, CycSpan other)
        {
            if (!CanBeMerged())
            {
                return false;
            }
            if (!other.CanBeMerged())
            {
                return false;
            }
            int minGap = 4;
            int maxLeftCol = Math.Max(LeftCol, other.LeftCol);
            // The larger left column must exceed the smaller right column by more than 4. Spans
            // 0..10 and 15..20 pass because 14 < 15; spans 0..10 and 14..20 fail because 14 >= 14.
            // Overlapping spans always fail.
            if (Math.Min(RightCol, other.RightCol) + minGap >= maxLeftCol)
            {
                return false;
            }
            int row1 = OriginalRow;
            int row2 = other.OriginalRow;
            if (!rows.CanBeTogether(row1, row2))
            {
                return false;
            }
            // The intarsia check applies only when the visual rows of both spans fall inside the
            // area's start..end range, bounds included.
            if (intarsiaArea != null)
            {
                int visualRow1 = rows.SpanRows[OriginalRow].VisualRow;
                int visualRow2 = rows.SpanRows[other.OriginalRow].VisualRow;
                CYCIntarsiaArea area1 = null;
                CYCIntarsiaArea area2 = null;
                if (intarsiaArea.startVisualRow <= visualRow1 && intarsiaArea.endVisualRow >= visualRow1)
                {
                    area1 = intarsiaArea;
                }
                if (intarsiaArea.startVisualRow <= visualRow2 && intarsiaArea.endVisualRow >= visualRow2)
                {
                    area2 = intarsiaArea;
                }
                if (area1 != null && area2 != null)
                {
                    // The colour index is the first fdf key minus 65, or -1 when the span has no
                    // fdf; for example, key 66 gives colour index 1.
                    int ci = -1;
                    if(FdfIndex.Length!=0)
                        ci = FdfIndex[0] - 65;
                    CYCIntarsiaAreaColor areaColor = area1.colors.FirstOrDefault((CYCIntarsiaAreaColor x) => x.colorIndex == ci);
                    int ci2 = -1;
                    if (other.FdfIndex.Length != 0)
                        ci2 = other.FdfIndex[0] - 65;
                    // Carriers closer than 10 (in the units of GetMinDistBetweenYarnCarriers)
                    // block merging.
                    if (intarsiaArea.GetMinDistBetweenYarnCarriers(ci, ci2) < 10)
                    {
                        return false;
                    }
                    return true;
                }
            }
            return true;
        }

        /// <summary>
        /// Reads the raw after-position of the movement, not the normalized RightFdfPosNic32, so
        /// for a leftward move it is the smaller of the two positions.
        /// </summary>
        internal int FdfPosAfterNic32(int index)
        {
            // Throws IndexOutOfRange when index is past the arrays; int.MinValue is returned when
            // there are no movements at all or the movement at index is null.
            if (this.FdfMovement == null || this.FdfMovement[index] == null)
            {
                return int.MinValue;
            }
            else
            {
                return (this.FdfMovement[index].AbsPosAftNic32);
            }
        }

        /// <summary>
        /// Returns the raw start position of the movement at index, under the same null and range
        /// behaviour as FdfPosAfterNic32.
        /// </summary>
        internal int FdfPosBeforeNic32(int index)
        {
            if (this.FdfMovement == null || this.FdfMovement[index] == null)
            {
                return int.MinValue;
            }
            else
            {
                return (this.FdfMovement[index].AbsPosBeforeNic32);
            }
        }

        /* only work if no destinations are events or Yc's */
        internal void ExecuteMoveInPattern()
        {
            // The flag makes repeated calls harmless and is the only thing
            // ExecuteMoveBackInPattern checks before undoing the move.
            if ((Flags & CycSpanFlags.MoveHasBeenExecuted) != 0)
            {
                return;
            }
            Flags |= CycSpanFlags.MoveHasBeenExecuted;

            int startCol = LeftCol;
            int endCol = RightCol;

            Data.PatternData.State.IRowData originalrow = CollisionHandling.stateData.GetRowByIndex(OriginalRow);
            Data.PatternData.State.IRowData destrow = CollisionHandling.stateData.GetRowByIndex(DestinationRow);

            // Needle data for columns LeftCol..RightCol is copied into the destination row and
            // then cleared in the original row. When the two rows are the same, nothing is copied.
            if (OriginalRow != DestinationRow)
            {
                originalrow.CopyNeedles(startCol, startCol, endCol - startCol + 1, CYCWriter.AllNeedleData, Data.PatternData.State.ConsiderRacking.SourceAndDestinationPosition, destrow);
                originalrow.ClearNeedles(startCol, endCol - startCol + 1, true, CYCWriter.AllNeedleData);
            }

            var destYCs = destrow.GetOrDefault<Data.PatternData.State.IControlDataYcs>(Data.PatternData.State.ControlDataKind.Ycs).GetWriteable();
            // Kick data stored on the original row's metadata under "YcKickDataDict", or null when
            // there is none.
            var dict = (Dictionary<Key16, YcKickData>)originalrow.MetaData.GetCustomMetaData("YcKickDataDict")?.Value;

            foreach (var fdfIndex in FdfIndex)
            {
                Key16 key = (Key16)fdfIndex;
                var originalYCs = originalrow.GetOrDefault<Data.PatternData.State.IControlDataYcs>(Data.PatternData.State.ControlDataKind.Ycs).GetWriteable();
                var originalYC = originalYCs.GetYC(key).GetWriteable();

                // Each fdf's carrier is taken out of the original row's carrier list and placed
                // into the destination row's list.
                originalYCs.Remove(originalYC);

                // The direction of the first movement decides the placement for every fdf: at the
                // front if it runs rightward, otherwise at the end. The final sort overrides this
                // except between carriers with equal ColorPosLeftNeedle.
                if (FdfPosBeforeNic32(0) < FdfPosAfterNic32(0))
                {
                    destYCs.Insert(0, originalYC);
                }
                else
                {
                    destYCs.Add(originalYC);
                }
                if ((dict != null) && (dict.TryGetValue(key, out YcKickData kickData) == true))
                {
                    kickData.rowUidKicked = destrow.RowId;

                    // Every row from DestinationRow up to just before OriginalRow gets this key's
                    // kick data in a new metadata item. The loop does nothing when the destination
                    // row is not below the original row.
                    for (int i = DestinationRow; i < OriginalRow; i++)
                    {
                        var kickedrow = CollisionHandling.stateData.GetRowByIndex(i);
                        var dict2 = (Dictionary<Key16, YcKickData>)kickedrow.MetaData.GetCustomMetaData("YcKickDataDict")?.Value;
                        // Rows without a dictionary get a fresh one before the key is written.
                        if (dict2 == null)
                        {
                            dict2 = new Dictionary<Key16, YcKickData>();
                        }
                        dict2[key] = kickData;

                        CustomMetaDataItem newData = new CustomMetaDataItem();
                        newData.Value = dict2;

                        kickedrow.MetaData.SetCustomMetaData("YcKickDataDict", newData);
                    }
                }

            }
            // Carriers are reordered by ColorPosLeftNeedle; OrderBy is stable, so the insertion
            // order above still decides ties.
            var list = destYCs.OrderBy(x => x.ColorPosLeftNeedle).ToList();
            destYCs.Clear();
            foreach (var yc in list)
            {
                destYCs.Add(yc);
            }
        }

        /// <summary>
        /// this moves back the data which have been moved during optimizing order
        /// preconditions:
        ///  - !ExecuteMoveInPattern_wasExecutedThisTime
        ///  - !m_bIsMouldedRow
        ///  - all destrows don't support gaining
        ///  - all related rows are regular rows and elements are not involved in events (except some specialevents which don't affect no pattern-data ... e.g LoopRangeMarkerEvents)
        ///  - all spans ordered to this destination have been moved back
        /// </summary>
        internal void ExecuteMoveBackInPattern()
        {
            // Only a span whose move was applied is reverted, and clearing the flag allows
            // ExecuteMoveInPattern to run again later.
            if ((Flags & CycSpanFlags.MoveHasBeenExecuted) == 0)
            {
                return;
            }

            Flags &= (~CycSpanFlags.MoveHasBeenExecuted);

            int startCol = LeftCol;
            int endCol = RightCol;
            Data.PatternData.State.IRowData originalrow = CollisionHandling.stateData.GetRowByIndex(OriginalRow);
            Data.PatternData.State.IRowData destrow = CollisionHandling.stateData.GetRowByIndex(DestinationRow);

            // Reverses the needle copy: data in LeftCol..RightCol goes back to the original row
            // and is cleared in the destination row.
            if (OriginalRow != DestinationRow)
            {
                destrow.CopyNeedles(startCol, startCol, endCol - startCol + 1, CYCWriter.AllNeedleData, Data.PatternData.State.ConsiderRacking.SourceAndDestinationPosition, originalrow);
                destrow.ClearNeedles(startCol, endCol - startCol + 1, true, CYCWriter.AllNeedleData);
            }

            var origYCs = originalrow.GetOrDefault<Data.PatternData.State.IControlDataYcs>(Data.PatternData.State.ControlDataKind.Ycs).GetWriteable();
            var origYcCount = origYCs.Count;
            // The kick dictionary is read from the row just before the destination row; with
            // DestinationRow 0 there is none and the kick-data step is skipped.
            var dict = (DestinationRow > 0) ? CollisionHandling.stateData.GetRowByIndex(DestinationRow - 1).MetaData.GetCustomMetaData("YcKickDataDict") : null;
            var dict2 = (Dictionary<Key16, YcKickData>)dict?.Value;

            foreach (var fdfIndex in FdfIndex)
            {
                Key16 key = (Key16)fdfIndex;
                var destYCs = destrow.GetOrDefault<Data.PatternData.State.IControlDataYcs>(Data.PatternData.State.ControlDataKind.Ycs).GetWriteable();
                var yc = destYCs.GetYC(key).GetWriteable();

                // Carriers are appended back to the original row without sorting, so their order
                // there can differ from before the move.
                destYCs.Remove(yc);
                origYCs.Add(yc);

                if (dict2 != null)
                {
                    // If the key is present, its kick points back to the original row and is
                    // written into the rows between; if it is absent, the key is removed from
                    // those rows.
                    var found = dict2.TryGetValue(key, out YcKickData kickData); 
                    if(found)
                        kickData.rowUidKicked = originalrow.RowId;

                    for (int i = DestinationRow; i < OriginalRow; i++)
                    {
                        var kickedrow = CollisionHandling.stateData.GetRowByIndex(i);
                        var dict3 = (Dictionary<Key16, YcKickData>)kickedrow.MetaData.GetCustomMetaData("YcKickDataDict")?.Value;
                        if (dict3 == null)
                        {
                            dict3 = new Dictionary<Key16, YcKickData>();
                        }
                        if (found)
                            dict3[key] = kickData;
                        else                        
                            dict3.Remove(key);
                        

                        CustomMetaDataItem newData = new CustomMetaDataItem();
                        newData.Value = dict3;
                        kickedrow.MetaData.SetCustomMetaData("YcKickDataDict", newData);
                    }
                }
            }
        }

        /// <summary>
        /// Shows the original row, the column range and the name of the first fdf.
        /// </summary>
        public override string ToString()
        {
            return $"{this.OriginalRow}: ({this.LeftCol}..{this.RightCol}) {this.FdfInfo[0].Name}";
        }
    }
}
