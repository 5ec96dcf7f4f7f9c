/*
 * Builds knit-in insert records for one reference row from the gap between the previous carriage
 * movement and the current yarn-carrier range, and collects them in two shared lists.
 * ComputeKnitInRow reads the span fields shapeEdges, currentShapeSpanIndex and
 * completePieceShapeSpan and the tracking flags leftBorderWithTracking and
 * rightBorderWithTracking, so these must be set before it is called. It adds items to
 * knitInInsertInfosLeft when the range moves left to right and to knitInInsertInfosRight
 * otherwise. The reference row's carriage direction then decides which side of the range is
 * measured. CheckFullWidth only ever raises the isFullWidth flag on a record that spans the whole
 * piece.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Translation;

namespace Phx.Components.Technic
{
    public partial class ProcessUnitKnitInOut : ProcessUnitTechnicBase, IProcessUnitKnitInOut
    {
        #region Private methods

        /// <summary>
        /// Each accepted gap becomes one KnitInsertInfo; gaps no longer than minLength, an empty
        /// shape, or an unmatched carriage direction add nothing. prevMovement.ycSpan may be
        /// adjusted in place before it is measured.
        /// </summary>
        void ComputeKnitInRow(KnitRangeInfo currentRange, PrevMovement prevMovement, bool isPlating, bool isAutarkic, ushort minLength, bool knitInAllColors)
        {
            int right, left, width;
            bool isAddTableItem = false;
            // rowIndex is one less than the visual row number and is the high part of every
            // sortKey built below.
            int rowIndex = currentRange.refRow.VisualRowNumber - 1;

            // With no carriage direction instruction the enum's default value is used; only the
            // four directions tested below lead to an item.
            CarriageDirection refDirection= currentRange.refRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).CarriageDirectionInstruction.GetValueOrDefault();

            // Left edge of the current shape span; the LeftToRight branch uses it both for the
            // tracking correction and as "right".
            var leftShapeBorder = shapeEdges[currentShapeSpanIndex].Item1.Start;

            // Without any inside-shape span there is nothing to knit into, so the method leaves
            // both lists untouched.
            var shapeSpans = currentRange.insertRow.GetInsideShapeSpans().ToList();
            if (shapeSpans.Count == 0) return;

            // The previous movement's span is corrected only when it ended on a border that uses
            // tracking.
            if (prevMovement.onBorder)
            {
                if (prevMovement.borderWithTracking)
                {
                    // Coming back leftward on a tracked left border: the start is moved to the
                    // shape border and the count shrinks by the same amount, so the span's end
                    // stays fixed. Example: border 5, start 2 gives diff 3, start 5 and count
                    // reduced by 3.
                    if (leftBorderWithTracking && !prevMovement.leftToRight)
                    {
                        int diff = leftShapeBorder - prevMovement.ycSpan.Start; // korrigieren
                        prevMovement.ycSpan.Start = leftShapeBorder;
                        prevMovement.ycSpan.Count -= diff;
                    }
                    // Going rightward on a tracked right border: the count grows by the distance
                    // from the previous shape span's end to the current shape edge's end, so the
                    // span now ends where the current shape does; a negative diff shrinks it.
                    if (rightBorderWithTracking && prevMovement.leftToRight)
                    {
                        var rightShapeBorder = SpanEnd(shapeEdges[currentShapeSpanIndex].Item1);
                        var rightSpanBorder = SpanEnd(prevMovement.shapeSpan);
                        var diff = rightShapeBorder - rightSpanBorder; // korrigieren
                        prevMovement.ycSpan.Count += diff;
                    }
                }
            }

            // Moving left to right, the gap lies on the left side of the current range and the
            // item goes to knitInInsertInfosLeft.
            if (currentRange.directionToMove == CarriageDirection.LeftToRight)
            {
                right = leftShapeBorder;
                left = prevMovement.ycSpan.Start;
                // Reference row also runs left to right: the previous movement's start is compared
                // with the current range's start.
                if (refDirection == CarriageDirection.LeftToRight || refDirection == CarriageDirection.LeftToRightLeftTensioner)
                {
                    // The previous start lies left of the current range, so the gap runs from
                    // there up to the current start.
                    if (left < currentRange.ycSpan.Start)
                    {
                        // A negative index means the position lies in no inside-shape span; a
                        // different index means the gap reaches into another span.
                        int index = SpanIndexFromPosition(shapeSpans, left);
                        isAddTableItem = index != currentShapeSpanIndex;
                        // Nothing is added when the position is outside the shape, or when it
                        // stays in the current span and the range already starts at the left shape
                        // border.
                        if (index < 0 || (!isAddTableItem && currentRange.ycSpan.Start == right)) return;

                        // Clamps the gap start to the start of the span found, so the item never
                        // starts left of that shape span.
                        left = Math.Max(left, shapeSpans[index].Start);
                        // Width counts both end positions. Example: current start 20, left 10
                        // gives width 11; with minLength 5, 10 > 5 so the item is kept.
                        width = currentRange.ycSpan.Start - left + 1;
                        if (width - 1 > minLength)
                        {
                            // Kick-back item on the left side; this path does not call
                            // CheckFullWidth, so isFullWidth stays false.
                            var kiInfo = new KnitInsertInfo
                            {
                                isKnitIn = true,
                                span = { Start = left, Count = width },
                                refRow = currentRange.refRow,
                                tableItemYc = currentRange.tableItemYc,
                                designColor = currentRange.designColor,
                                ycDefinitionColor = currentRange.ycDefinitionColor,
                                direction = currentRange.directionToMove,
                                side = AttribSide.LeftSide,
                                doKickBack = true,
                                isFullWidth = false,
                                fabricPieceNumber = shapeEdges[currentShapeSpanIndex].Item2,

                                doSuppressKnitIn = currentRange.refRow.MetaData.GetCustomMetaData("DoSuppressKnitIn") != null
                            };
                            // Kick-back position is the end of the inserted span, the point next
                            // to the current range's start.
                            kiInfo.posKickBack = SpanEnd(kiInfo.span);
                            // Orders items by row first and by width within a row, as long as
                            // width stays below ROWFACTOR.
                            kiInfo.sortKey = rowIndex * ROWFACTOR + width;
                            kiInfo.isPlating = isPlating;
                            kiInfo.isAutarkic = isAutarkic;
                            kiInfo.doAllPlatingColors = knitInAllColors;

                            // Plating colors are deduplicated: an item with the same sortKey,
                            // color key and span start is added only once; other colors are always
                            // appended.
                            if (kiInfo.ycDefinitionColor.GetTableColorType() == TableColorTypes.PlatingYcColor)
                            {
                                if (knitInInsertInfosLeft.Find(e => (e.sortKey == kiInfo.sortKey && e.ycDefinitionColor.Key == kiInfo.ycDefinitionColor.Key && e.span.Start == kiInfo.span.Start)) is null)
                                    knitInInsertInfosLeft.Add(kiInfo);
                            }
                            else
                            {
                                knitInInsertInfosLeft.Add(kiInfo);
                            }

                        }
                    }
                    else
                    {
                        // Previous start lies at or right of the current start: the gap runs from
                        // the current start to the previous start, and the item is knitted right
                        // to left without kick-back.
                        width = prevMovement.ycSpan.Start - currentRange.ycSpan.Start + 1;
                        if (width - 1 > minLength)
                        {
                            var kiInfo = new KnitInsertInfo
                            {
                                isKnitIn = true,
                                span = { Start = currentRange.ycSpan.Start, Count = width },
                                refRow = currentRange.refRow,
                                tableItemYc = currentRange.tableItemYc,
                                designColor = currentRange.designColor,
                                ycDefinitionColor = currentRange.ycDefinitionColor,
                                direction = CarriageDirection.RightToLeft,
                                side = AttribSide.LeftSide,
                                doKickBack = false,
                                isFullWidth = false,
                                fabricPieceNumber = shapeEdges[currentShapeSpanIndex].Item2,
                                doSuppressKnitIn = currentRange.refRow.MetaData.GetCustomMetaData("DoSuppressKnitIn") != null
                            };
                            // Runs before the fields set below; it only reads the span, which is
                            // already set.
                            CheckFullWidth(kiInfo);
                            kiInfo.posKickBack = SpanEnd(kiInfo.span);
                            kiInfo.sortKey = rowIndex * ROWFACTOR + width;
                            kiInfo.isPlating = isPlating;
                            kiInfo.isAutarkic = isAutarkic;
                            kiInfo.doAllPlatingColors = knitInAllColors;

                            if (kiInfo.ycDefinitionColor.GetTableColorType() == TableColorTypes.PlatingYcColor)
                            {
                                if (knitInInsertInfosLeft.Find(e => (e.sortKey == kiInfo.sortKey && e.ycDefinitionColor.Key == kiInfo.ycDefinitionColor.Key && e.span.Start == kiInfo.span.Start)) is null)
                                    knitInInsertInfosLeft.Add(kiInfo);
                            }
                            else
                            {
                                knitInInsertInfosLeft.Add(kiInfo);
                            }

                        }
                    }
                }
                else if (refDirection == CarriageDirection.RightToLeft || refDirection == CarriageDirection.RightToLeftLeftTensioner)
                {
                    // Reference row runs right to left: the gap is measured from the previous
                    // start to the current range's end.
                    width = SpanEnd(currentRange.ycSpan) - left + 1;
                    var dir = currentRange.directionToMove;
                    bool isWidthPositive = width - 1 > minLength;
                    // A negative width means the previous start lies right of the current end, so
                    // the span is flipped. Example: end 30, left 40 gives -9, then start 30 and
                    // width 10, knitted right to left.
                    if (width < 0)
                    {
                        left = SpanEnd(currentRange.ycSpan);
                        width = -width + 1;
                        dir = CarriageDirection.RightToLeft;
                        // After flipping, the threshold drops the "- 1" used for the unflipped
                        // width.
                        isWidthPositive = width > minLength;
                    }
                    if (isWidthPositive)
                    {
                        // Unlike the kick-back paths, sortKey and the flags are set in the
                        // initializer and posKickBack is left unset.
                        var kiInfo = new KnitInsertInfo
                        {
                            isKnitIn = true,
                            span = { Start = left, Count = width },
                            refRow = currentRange.refRow,
                            tableItemYc = currentRange.tableItemYc,
                            designColor = currentRange.designColor,
                            ycDefinitionColor = currentRange.ycDefinitionColor,
                            direction = dir,
                            side = AttribSide.RightSide,
                            doKickBack = false,
                            sortKey = rowIndex * ROWFACTOR + width,
                            isPlating = isPlating,
                            isAutarkic = isAutarkic,
                            doAllPlatingColors = knitInAllColors,
                            isFullWidth = false,
                            fabricPieceNumber = shapeEdges[currentShapeSpanIndex].Item2,
                            doSuppressKnitIn = currentRange.refRow.MetaData.GetCustomMetaData("DoSuppressKnitIn") != null
                        };
                        CheckFullWidth(kiInfo);

                        if (kiInfo.ycDefinitionColor.GetTableColorType() == TableColorTypes.PlatingYcColor)
                        {
                            if (knitInInsertInfosLeft.Find(e => (e.sortKey == kiInfo.sortKey && e.ycDefinitionColor.Key == kiInfo.ycDefinitionColor.Key && e.span.Start == kiInfo.span.Start)) is null)
                                knitInInsertInfosLeft.Add(kiInfo);
                        }
                        else
                        {
                            knitInInsertInfosLeft.Add(kiInfo);
                        }
                    }
                }
            }
            else
            {
                // Moving right to left, the gap lies on the right side of the range, measured
                // against the previous movement's end, and items go to knitInInsertInfosRight.
                right = SpanEnd(shapeEdges[currentShapeSpanIndex].Item1);
                int prevpos = SpanEnd(prevMovement.ycSpan);
                if (refDirection == CarriageDirection.LeftToRight || refDirection == CarriageDirection.LeftToRightLeftTensioner)
                {
                    // Reference row runs left to right: width is taken from the current start up
                    // to the previous end, both included.
                    width = prevpos - currentRange.ycSpan.Start + 1;
                    int pos = currentRange.ycSpan.Start;
                    var dir = currentRange.directionToMove;
                    bool isWidthPositive = width - 1 > minLength;
                    // Negative width means the previous end lies left of the current start; the
                    // gap then runs from just after the previous span to the current start and is
                    // knitted left to right. Example: previous end 10, current start 20 gives -9,
                    // then width 10.
                    if (width < 0)
                    {
                        width = currentRange.ycSpan.Start - SpanEnd(prevMovement.ycSpan);
                        pos = prevMovement.ycSpan.Start + prevMovement.ycSpan.Count;
                        dir = CarriageDirection.LeftToRight;
                        isWidthPositive = width > minLength;
                    }
                    if (isWidthPositive)
                    {
                        var kiInfo = new KnitInsertInfo
                        {
                            isKnitIn = true,
                            span = { Start = pos, Count = width },
                            refRow = currentRange.refRow,
                            tableItemYc = currentRange.tableItemYc,
                            designColor = currentRange.designColor,
                            ycDefinitionColor = currentRange.ycDefinitionColor,
                            direction = dir,
                            side = AttribSide.LeftSide,
                            doKickBack = false,
                            sortKey = rowIndex * ROWFACTOR + width,
                            isPlating = isPlating,
                            isAutarkic = isAutarkic,
                            doAllPlatingColors = knitInAllColors,
                            isFullWidth = false,
                            fabricPieceNumber = shapeEdges[currentShapeSpanIndex].Item2,
                            doSuppressKnitIn = currentRange.refRow.MetaData.GetCustomMetaData("DoSuppressKnitIn") != null
                        };
                        CheckFullWidth(kiInfo);

                        if (kiInfo.ycDefinitionColor.GetTableColorType() == TableColorTypes.PlatingYcColor)
                        {
                            // Right-side duplicates are matched on the span's end edge (Start +
                            // Count) instead of its start, together with sortKey and color key.
                            if (knitInInsertInfosRight.Find(e => (e.sortKey == kiInfo.sortKey && e.ycDefinitionColor.Key == kiInfo.ycDefinitionColor.Key && e.span.Start + e.span.Count == kiInfo.span.Start + kiInfo.span.Count)) is null)
                                knitInInsertInfosRight.Add(kiInfo);
                        }
                        else
                        {
                            knitInInsertInfosRight.Add(kiInfo);
                        }
                    }
                }
                else if (refDirection == CarriageDirection.RightToLeft || refDirection == CarriageDirection.RightToLeftLeftTensioner)
                {
                    // Reference row runs right to left: the previous end is compared with the
                    // current range's end.
                    var ycSpanEnd = SpanEnd(currentRange.ycSpan);
                    // Previous end at or beyond the current end: the gap runs from the current end
                    // out to the previous end.
                    if (prevpos >= ycSpanEnd)
                    {
                        int index = SpanIndexFromPosition(shapeSpans, prevpos, false);
                        isAddTableItem = index != currentShapeSpanIndex;
                        // Nothing is added when the previous end lies in no shape span, or when it
                        // stays in the current span and the range already ends at the right shape
                        // edge.
                        if (index < 0 || (!isAddTableItem && right == ycSpanEnd)) return;

                        // Clamps the gap end to the end of the span found, so the item never
                        // reaches past that shape span.
                        prevpos = Math.Min(prevpos, SpanEnd(shapeSpans[index]));
                        // Example: current end 40, previous end 55 gives width 16, kept if 15 >
                        // minLength.
                        width = prevpos - ycSpanEnd + 1;
                        if (width - 1 > minLength)
                        {
                            // Right-side kick-back item; as on the left, CheckFullWidth is not
                            // called here.
                            var kiInfo = new KnitInsertInfo
                            {
                                isKnitIn = true,
                                span = { Start = ycSpanEnd, Count = width },
                                refRow = currentRange.refRow,
                                tableItemYc = currentRange.tableItemYc,
                                designColor = currentRange.designColor,
                                ycDefinitionColor = currentRange.ycDefinitionColor,
                                direction = currentRange.directionToMove,
                                side = AttribSide.RightSide,
                                doKickBack = true,
                                isFullWidth = false,
                                fabricPieceNumber = shapeEdges[currentShapeSpanIndex].Item2,
                                doSuppressKnitIn = currentRange.refRow.MetaData.GetCustomMetaData("DoSuppressKnitIn") != null
                            };
                            // For a right-side item the kick-back position is the span start,
                            // which is the current range's end.
                            kiInfo.posKickBack = kiInfo.span.Start;
                            kiInfo.sortKey = rowIndex * ROWFACTOR + width;
                            kiInfo.isPlating = isPlating;
                            kiInfo.isAutarkic = isAutarkic;
                            kiInfo.doAllPlatingColors = knitInAllColors;

                            if (kiInfo.ycDefinitionColor.GetTableColorType() == TableColorTypes.PlatingYcColor)
                            {
                                if (knitInInsertInfosRight.Find(e => (e.sortKey == kiInfo.sortKey && e.ycDefinitionColor.Key == kiInfo.ycDefinitionColor.Key && e.span.Start + e.span.Count == kiInfo.span.Start + kiInfo.span.Count)) is null)
                                    knitInInsertInfosRight.Add(kiInfo);
                            }
                            else
                            {
                                knitInInsertInfosRight.Add(kiInfo);
                            }

                        }
                    }
                    else
                    {
                        // Previous end lies left of the current end: the gap runs from the
                        // previous end to the current end and is knitted left to right.
                        width = SpanEnd(currentRange.ycSpan) - SpanEnd(prevMovement.ycSpan) + 1;
                        if (width - 1 > minLength)
                        {
                            var kiInfo = new KnitInsertInfo
                            {
                                isKnitIn = true,
                                span = { Start = SpanEnd(prevMovement.ycSpan), Count = width },
                                refRow = currentRange.refRow,
                                tableItemYc = currentRange.tableItemYc,
                                designColor = currentRange.designColor,
                                ycDefinitionColor = currentRange.ycDefinitionColor,
                                direction = CarriageDirection.LeftToRight,
                                side = AttribSide.RightSide,
                                doKickBack = false,
                                isFullWidth = false,
                                fabricPieceNumber = shapeEdges[currentShapeSpanIndex].Item2,
                                doSuppressKnitIn = currentRange.refRow.MetaData.GetCustomMetaData("DoSuppressKnitIn") != null
                            };
                            CheckFullWidth(kiInfo);

                            kiInfo.posKickBack = kiInfo.span.Start;
                            kiInfo.sortKey = rowIndex * ROWFACTOR + width;
                            kiInfo.isPlating = isPlating;
                            kiInfo.isAutarkic = isAutarkic;
                            kiInfo.doAllPlatingColors = knitInAllColors;

                            if (kiInfo.ycDefinitionColor.GetTableColorType() == TableColorTypes.PlatingYcColor)
                            {
                                if (knitInInsertInfosRight.Find(e => (e.sortKey == kiInfo.sortKey && e.ycDefinitionColor.Key == kiInfo.ycDefinitionColor.Key && e.span.Start + e.span.Count == kiInfo.span.Start + kiInfo.span.Count)) is null)
                                    knitInInsertInfosRight.Add(kiInfo);
                            }
                            else
                            {
                                knitInInsertInfosRight.Add(kiInfo);
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Flags the item as full width when its span covers completePieceShapeSpan at both ends;
        /// it never clears a flag that is already set.
        /// </summary>
        void CheckFullWidth(KnitInsertInfo kiInfo)
        {
            if (SpanEnd(kiInfo.span) >= SpanEnd(completePieceShapeSpan) && kiInfo.span.Start <= completePieceShapeSpan.Start) kiInfo.isFullWidth = true;
        }

        /// <summary>
        /// Same test against a span given by the caller, so it needs no instance state; the span is
        /// passed by ref but only read.
        /// </summary>
        static void CheckFullWidth(KnitInsertInfo kiInfo, ref PhxSpan<int> fullWidthSpan)
        {
            if (SpanEnd(kiInfo.span) >= SpanEnd(fullWidthSpan) && kiInfo.span.Start <= fullWidthSpan.Start) kiInfo.isFullWidth = true;
        }
        #endregion
    }
}
