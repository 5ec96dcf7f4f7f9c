/*
 * Builds move ranges: blocks of rows above a shaping border whose needle window holds a transfer
 * or cast-off loop sinking. PickUpMoveTransferRange gathers the rows between the first and last
 * row above the border, filtered by knitting layer. It then lets
 * IsTransferOrCastOffLoopSinkInRange trim that list in place to the rows that hold such actions.
 * The result is stored as a MoveRange in listMoveRanges. Equals compares ranges by position,
 * width, layer, racking, direction and border row id.
 */
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Technic
{
    public partial class KACreateUtil : IKACreateUtil
    {
        #region internal class MoveRange

        internal partial class MoveRange : IEquatable<MoveRange>
        {
            /// <summary>
            /// Trims the caller's list in place and reports whether anything is left. Leading rows
            /// are dropped until one has a transfer or cast-off loop sinking in the needle window
            /// on the front or rear bed. Trailing rows are then dropped the same way, so the list
            /// keeps only the span from the first to the last matching row.
            /// </summary>
            public bool IsTransferOrCastOffLoopSinkInRange(List<IRowData> iRowDatas, int xBorderNarrowing, int areaWidthNarrowing, ShapeEntryDirection entryDirectionNarrowing)
            {
                var nxStart = xBorderNarrowing;

                if (iRowDatas is null || !iRowDatas.Any()) { return false; }

                var nMaxNeedle = iRowDatas.First().State.NrOfNeedles;

                // For a left entry the border is the window's right edge, e.g. xBorder 10 and
                // width 4 give nxStart 7 and needles 7 to 10.
                if (ShapeEntryDirection.ToLeft == entryDirectionNarrowing) { nxStart = xBorderNarrowing - areaWidthNarrowing + 1; }

                // Clips the window at the needle count, e.g. 100 needles, nxStart 98 and width 4
                // give nWidth 2. A start beyond the last needle gives a width of zero or less, so
                // no needle matches.
                var nWidth = System.Math.Min(areaWidthNarrowing, nMaxNeedle - nxStart);
                var iIndex = 0;
                var bIsTransFerInRange = false;
                // The index stays 0 and each non-matching row is removed, so the loop ends on the
                // first match or when the list is empty.
                while (0 < iRowDatas.Count)
                {
                    var iRow = iRowDatas.ElementAtOrDefault(iIndex);
                    if (iRow != null)
                    {
                        var naForScmJ = (INeedleDataNeedleActionFront)iRow.GetOrDefault(NeedleDataKind.NeedleActionFront);
                        var naBackScmJ = (INeedleDataNeedleActionRear)iRow.GetOrDefault(NeedleDataKind.NeedleActionRear);

                        // The Where index n is the needle position, so only actions inside the
                        // window are tested.
                        if (naForScmJ.Where((_, n) => n >= nxStart && n < nxStart + nWidth).Any(i => i.IsCastOffLoopSinking() || i.IsTransfer()))
                        {
                            bIsTransFerInRange = true;
                        }

                        // The rear bed is only checked when the front bed has no match.
                        if (!bIsTransFerInRange)
                        {
                            if (naBackScmJ.Where((_, n) => n >= nxStart && n < nxStart + nWidth).Any(i => i.IsCastOffLoopSinking() || i.IsTransfer()))
                            {
                                bIsTransFerInRange = true;
                            }
                        }
                    }
                    if (bIsTransFerInRange) { break; }
                    iRowDatas.RemoveAt(iIndex);
                }

                // The first pass stopped on a matching row, so this backward pass stops at that
                // row at the latest, and the list only ends empty if no row matched.
                iIndex = iRowDatas.Count - 1;
                bIsTransFerInRange = false;
                while (0 <= iIndex)
                {
                    var iRow = iRowDatas.ElementAtOrDefault(iIndex);
                    if (iRow != null)
                    {
                        var naForScmJ = (INeedleDataNeedleActionFront)iRow.GetOrDefault(NeedleDataKind.NeedleActionFront);
                        var naBackScmJ = (INeedleDataNeedleActionRear)iRow.GetOrDefault(NeedleDataKind.NeedleActionRear);

                        if (naForScmJ.Where((_, n) => n >= nxStart && n < nxStart + nWidth).Any(i => i.IsCastOffLoopSinking() || i.IsTransfer()))
                        {
                            bIsTransFerInRange = true;
                        }

                        if (!bIsTransFerInRange)
                        {
                            if (naBackScmJ.Where((_, n) => n >= nxStart && n < nxStart + nWidth).Any(i => i.IsCastOffLoopSinking() || i.IsTransfer()))
                            {
                                bIsTransFerInRange = true;
                            }
                        }
                    }
                    if (bIsTransFerInRange)
                    {
                        break;
                    }
                    iRowDatas.RemoveAt(iIndex);
                    iIndex--;
                }

                if (iRowDatas.Any()) { return true; }
                
                return false;
            }


            #region IEquatable<MoveRange>

            /// <summary>
            /// Rows, first row and last row are not compared, only the border row's id. Both border
            /// rows must be set, because .RowId on a null row throws.
            /// </summary>
            public bool Equals(MoveRange? mvRange)
            {
                if (mvRange == null)
                {
                    return false;
                }
                else if (ReferenceEquals(this, mvRange))
                {
                    return true;
                }
                else
                {

                    bool r = (this.xBorder == mvRange.xBorder) && (this.areaWidth == mvRange.areaWidth)
                        && (this.layer == mvRange.layer)
                        && (this.rackingStep == mvRange.rackingStep) && (this.entryDirection == mvRange.entryDirection)
                        && (this.iAboveBorderRow!.RowId == mvRange.iAboveBorderRow!.RowId);
                    return r;
                }
            }

            #endregion

            private void PickUpFrayedTransferRange(IRowData? iBorderRow, KAFormModAttrib.KAFormModSubAttrib kaFMS)
            {
                if (iBorderRow == null) { return; }

                if (false /* other version: ModuleTypes.TRANSFER == kaFMS.FormModKeyKind */)
                {
                    var mvRange = new MoveRange
                    {
                        xBorder = kaFMS.BorderPosition,
                        areaWidth = Math.Abs(kaFMS.RackStep),
                        entryDirection = kaFMS.EntryDirection,
                        rackingStep = kaFMS.RackStep,
                        iRowInsert = kaFMS.IRowInsert,

                        rowDatas = null,
                        iFirstRowAbove = null,
                        iLastRowAbove = null,
                        iAboveBorderRow = iBorderRow,
                    };

                    var mvRangeDouble = listAdaptFrayedBorder!.FirstOrDefault(i => i.Equals(mvRange));

                    if (mvRangeDouble is null)
                    {
                        listAdaptFrayedBorder!.Add(mvRange);
                    }
                }
            }

            /// <summary>
            /// Adds a MoveRange when rows between firstRowAbove and lastRowAbove have transfers or
            /// cast-off loop sinkings in the window taken from kaFMS. Nothing is added if any input
            /// is null or if the border row is the first or last row above.
            /// </summary>
            private void PickUpMoveTransferRange(IStateDataBase srcState, IRowData? firstRowAbove, IRowData? lastRowAbove, IRowData? iBorderRow, KAFormModAttrib.KAFormModSubAttrib kaFMS, KwLayer layer)
            {
                if (firstRowAbove == null || lastRowAbove == null || iBorderRow == null || srcState == null) { return; }
                if (iBorderRow.RowId == firstRowAbove.RowId || iBorderRow.RowId == lastRowAbove.RowId) { return; }

                // A last row with a lower index than the first row gives no range at all.
                if (lastRowAbove.RowIndex >= firstRowAbove.RowIndex)
                {
                    var rowDatas = new List<IRowData>();

                    var iRow = firstRowAbove;
                    while (iRow.RowIndex <= lastRowAbove.RowIndex)
                    {
                        // Rows without a layer entry count as L0L1. Asking for L0L1 takes every
                        // row, while other layers take only rows of exactly that layer.
                        var layerRow = iRow.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).KnittingLayer ?? KwLayer.L0L1;
                        if (KwLayer.L0L1 == layer || layerRow == layer) { rowDatas.Add(iRow); }
                        // Walking stops at the end of the state even if lastRowAbove was not
                        // reached.
                        iRow = srcState.GetNextRow(iRow);
                        if (iRow == null) { break; }
                    }

                    // The window tested here starts at XInsertPos, while the stored range uses
                    // BorderPosition plus its offset.
                    if (IsTransferOrCastOffLoopSinkInRange(rowDatas, kaFMS.XInsertPos, kaFMS.NarrowWideningWidth, kaFMS.EntryDirection))
                    {
                        // rowDatas has already been trimmed by the call above, so the range keeps
                        // only the matching span of rows.
                        var mvRange = new MoveRange
                        {
                            xBorder = kaFMS.BorderPosition + kaFMS.BorderPositionOffset,
                            areaWidth = kaFMS.NarrowWideningWidth,
                            entryDirection = kaFMS.EntryDirection,
                            rackingStep = kaFMS.RackStep + kaFMS.RackStepOffset,
                            iRowInsert = kaFMS.IRowInsert,

                            rowDatas = rowDatas,
                            iFirstRowAbove = firstRowAbove,
                            iLastRowAbove = lastRowAbove,
                            iAboveBorderRow = iBorderRow,
                            layer = kaFMS.Layer,
                            isMovePriorityLow = kaFMS.RackStepOffset != 0
                        };

                        // Ranges from a state that is not a Kw state are appended in the order
                        // they are found.
                        if (!srcState.IsStateKw)
                        {
                            listMoveRanges!.Add(mvRange);
                        }
                        else
                        {
                            if (mvRange.isMovePriorityLow)
                            {
                                listMoveRanges!.Add(mvRange);
                            }
                            else
                            {
                                // In a Kw state a normal-priority range goes in front of the first
                                // low-priority range that has the same direction and layer and the
                                // same border, first and last row objects. Low-priority ranges
                                // (RackStepOffset not zero) therefore come after it, and without
                                // such a match it is appended.
                                int n = -1;
                                if (-1 != (n = listMoveRanges!.FindIndex(i => (mvRange.entryDirection == i.entryDirection) && (mvRange.layer == i.layer) &&
                                                      (mvRange.iAboveBorderRow == i.iAboveBorderRow) && (mvRange.iFirstRowAbove == i.iFirstRowAbove) &&
                                                       (mvRange.iLastRowAbove == i.iLastRowAbove) && i.isMovePriorityLow)))
                                {
                                    listMoveRanges!.Insert(n, mvRange);
                                }
                                else
                                {
                                    listMoveRanges!.Add(mvRange);
                                }
                            }
                        }
                    }
                }
            }

        }

        #endregion
    }
}
