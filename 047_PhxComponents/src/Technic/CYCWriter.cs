using System;
using System.Collections.Generic;
using System.Linq;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic
{
    /// <summary>
    /// Moves needle spans of a pattern into their rearranged rows, then fixes form piece marks,
    /// stitch length keys, empty rows and visual row numbers.
    /// </summary>
    internal static class CYCWriter
    {
        /// <summary>
        /// Every needle data kind, so a moved span takes all of its needle data along and leaves
        /// none behind when cleared.
        /// </summary>
        internal static NeedleDataKind[] AllNeedleData = (NeedleDataKind[])Enum.GetValues(typeof(NeedleDataKind));

        internal static bool RearrangePattern(IStateDataBase stateData, CYCPatternStorage patStorage, CycSpanRows rows)
        {
            // Empty rows are marked first; the marks are read again after the loop to decide which
            // rows are removed.
            rows.MarkAllEmptyRows();

            CycSpanRows rearrangedRows = rows.CreateRearrangedRows();

            // [Changes - ID: TFS2343]
            // For each row the lowest needle that uses a form piece index (VSEG/IYSEG) is collected. The index is then
            // written to the form piece separation data at that needle.
            int[] formPieceIndicesMinNeedles = new int[8];
            int formPieceIndicesShift = 0;

            int rearrangedRowIndex = 0;
            foreach (CycSpanRow newRow in rearrangedRows.SpanRows)
            {
                // The n-th rearranged row is written into the state row with the same index.
                IRowData rowDataWriteable = stateData.GetRowByIndex(rearrangedRowIndex);

                List<IControlDataYcRw> controlDataYCListReadOnly = new();

                // [Changes - ID: TFS2343]
                // Initialize min needle referenced with the corresponding VSEG to max value. A max value in the end indicates
                // that no needle refers to the corresponding VSEG.
                for (int i = 0; i < formPieceIndicesMinNeedles.Length; i++)
                {
                    // Reset for every row, so minima never carry over from the previous row.
                    formPieceIndicesMinNeedles[i] = int.MaxValue;
                }

                foreach (CycSpan cycSpan in newRow)
                {
                    // *******************************************************************************************************
                    // [Changes - ID: TFS2343]
                    // Get the minimum referenced needle for each effective used VSEG and IYSEG
                    foreach ((PhxSpan<int> span, byte fpsegIndex, byte __) in patStorage.RowInfos[cycSpan.OriginalRow].ShapePartNumbers)
                    {
                        // The lowest start over all spans of the row wins; fpsegIndex has to be
                        // below 8 to fit the array.
                        formPieceIndicesMinNeedles[fpsegIndex] = Math.Min(formPieceIndicesMinNeedles[fpsegIndex], span.Start);
                    }

                    // *******************************************************************************************************
                    if (cycSpan.Flags.HasFlag(CycSpanFlags.MoveHasBeenExecuted) || cycSpan.OriginalRow == rearrangedRowIndex)
                    {
                        continue;
                    }

                    int srcLeftCol       = cycSpan.LeftCol;
                    int rightCol         = cycSpan.RightCol;

                    IRowData rowDataReadOnly = stateData.GetRowByIndex(cycSpan.OriginalRow);

                    // Copy before clearing, otherwise the cleared source would be copied. Source
                    // and destination columns are the same, so the span keeps its needle position.
                    rowDataReadOnly.CopyNeedles(srcLeftCol, srcLeftCol, rightCol - srcLeftCol + 1, AllNeedleData, ConsiderRacking.SourceAndDestinationPosition, rowDataWriteable);
                    // Count is inclusive: LeftCol 4 and RightCol 9 give 6 needles.
                    rowDataReadOnly.ClearNeedles(srcLeftCol, rightCol - srcLeftCol + 1, true, AllNeedleData);

                    // *******************************************************************************************************
                    // Move the yarn carrier entries of the span to the new row as well
                    foreach (int fdfIndex in cycSpan.FdfIndex)
                    {
                        Phx.Components.Data.Key16 yc         = (Key16)fdfIndex;
                        IControlDataYcsRw         ycs        = rowDataReadOnly.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
                        IControlDataYcRw          ycIndexObj = ycs.GetYC(yc).GetWriteable();

                        // Removed from the source row so the carrier entry never sits in two rows.
                        ycs.Remove(ycIndexObj);

                        controlDataYCListReadOnly.Add(ycIndexObj);

                        // *******************************************************************************************************
                    }
                }

                IControlDataYcsRw controlDataYcsRw = rowDataWriteable.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();

                // Carrier entries are added in ascending position order, e.g. positions 40, 12, 25
                // are added as 12, 25, 40.
                controlDataYCListReadOnly.Sort((IControlDataYcRw a, IControlDataYcRw b) => a.AbsoluteYcPosNic32 - b.AbsoluteYcPosNic32);

                foreach (IControlDataYcRw controlDataYc in controlDataYCListReadOnly)
                {
                    controlDataYcsRw.Add(controlDataYc);
                }

                // *******************************************************************************************************
                // [Changes - ID: TFS2343]
                // If a form piece index other than the first is used, the index bits are cleared and each used index is
                // set at its lowest needle.
                INeedleDataFormPieceSeparationRw IYSEGRowsWriteable = rowDataWriteable.GetOrDefault<INeedleDataFormPieceSeparation>(NeedleDataKind.FormPieceSeparation).GetWriteable();

                // If only index 0 is used, the form piece bits of the row are left as they are.
                if (formPieceIndicesMinNeedles.Skip(1).Any(x => x != int.MaxValue))
                {
                    // Clear bits
                    for (int i = 0; i < IYSEGRowsWriteable.Length; i++)
                    {
                        // 0xF8 keeps the upper five bits and clears the low three, which hold the
                        // index 0 to 7.
                        IYSEGRowsWriteable[i] = (FormPieceSeparationFlags)((byte)IYSEGRowsWriteable[i] & 0xF8);
                    }

                    // Nothing is set if only the index 1 is used, otherwise each used index is ored in at its lowest needle.
                    if (formPieceIndicesMinNeedles.Count(x => x != int.MaxValue) != 1 || formPieceIndicesMinNeedles[1] == int.MaxValue)
                    {
                        for (int i = 1; i < formPieceIndicesMinNeedles.Length; i++)
                        {
                            if (formPieceIndicesMinNeedles[i] == int.MaxValue)
                            {
                                continue;
                            }

                            // With a shift of 0 the index goes straight into the low bits, e.g.
                            // index 3 with lowest needle 12 sets 011 at needle 12.
                            IYSEGRowsWriteable[formPieceIndicesMinNeedles[i]] |= (FormPieceSeparationFlags)(i << formPieceIndicesShift);
                        }
                    }
                    rowDataWriteable.Set(NeedleDataKind.FormPieceSeparation, IYSEGRowsWriteable);
                }

                // *******************************************************************************************************
                // In the below calculations make sure the order is by the left side because it is complicated to handle
                // the change phase (next right span goes with something left of the current?) so we just sort it.
                List<CycSpan> sortedCycSpan = newRow.ToList();
                // Spans are ordered by left column so the previous and next span are the left and
                // right neighbours.
                sortedCycSpan.Sort((CycSpan a, CycSpan b) => a.LeftCol - b.LeftCol);

                INeedleDataStitchLengthIndexFrontRw writeableStLenFront   = null;
                INeedleDataStitchLengthIndexRearRw  writeableStLenRear    = null;
                // Starts with the row's own keys; it is compared with the key of each span's
                // original row.
                Key16        curStLenFrontKey      = rows.SpanRows[rearrangedRowIndex].rowAttributes.stichLenghtFrontKey;
                Key16        curStLenRearKey       = rows.SpanRows[rearrangedRowIndex].rowAttributes.stichLenghtRearKey;

                for (int rowIndex = 0; rowIndex < sortedCycSpan.Count; ++rowIndex)
                {
                    CycSpan cs = sortedCycSpan[rowIndex];

                    Key16 stLenFrontKey = rows.SpanRows[cs.OriginalRow].rowAttributes.stichLenghtFrontKey;
                    Key16 stLenRearKey  = rows.SpanRows[cs.OriginalRow].rowAttributes.stichLenghtRearKey;

                    // Determine the start span. Something left of the current may have moved right so we need to check that.

                    int startCol                 = 0;
                    if (rowIndex > 0)
                    {
                        // Half the gap to the left neighbour belongs to this span: previous
                        // RightCol 10 and LeftCol 20 give startCol 16.
                        startCol = (sortedCycSpan[rowIndex - 1].RightCol + cs.LeftCol) / 2 + 1;
                    }

                    // Determine the end span. Something right of the current may have moved left so we need to check that.

                    int endCol                   = stateData.NrOfNeedles - 1;
                    if (rowIndex < sortedCycSpan.Count - 1)
                    {
                        // Half the gap to the right neighbour, inclusive: RightCol 30 and next
                        // LeftCol 40 give endCol 35, and the next span starts at 36, so ranges
                        // never overlap.
                        endCol = (cs.RightCol + sortedCycSpan[rowIndex + 1].LeftCol) / 2;
                    }

                    // Write the stitch Length assignment if needed.

                    if (curStLenFrontKey.Key != stLenFrontKey.Key)
                    {
                        // A row with no front key takes the span's key as its row key instead of
                        // per needle entries.
                        if (curStLenFrontKey.Key == Key16.Empty.Key)
                        {
                            curStLenFrontKey.Key = stLenFrontKey.Key;

                            IControlDataStitchLengthFrontRw frontStLenFrontRw = rowDataWriteable.GetOrDefault<IControlDataStitchLengthFront>(ControlDataKind.StitchLengthFront).GetWriteable();

                            frontStLenFrontRw.SetKey(curStLenFrontKey);

                            rowDataWriteable.Set(ControlDataKind.StitchLengthFront, frontStLenFrontRw);
                        }
                        else
                        {
                            // The needle data is fetched once per row and only when a differing
                            // key needs it.
                            if (writeableStLenFront == null)
                            {
                                writeableStLenFront = rowDataWriteable.GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront)
                                                                      .GetWriteable();
                            }

                            for (int col = startCol; col < endCol + 1; ++col)
                            {
                                // Only empty needles are filled, so keys already set on a needle
                                // are kept.
                                if (writeableStLenFront[col].Key == Key16.Empty.Key) writeableStLenFront[col] = stLenFrontKey;
                            }
                        }
                    }

                    if (curStLenRearKey.Key != stLenRearKey.Key)
                    {
                        // Same rule as the front side: an empty row key takes the span's key.
                        if (curStLenRearKey.Key == Key16.Empty.Key)
                        {
                            curStLenRearKey.Key = stLenRearKey.Key;

                            IControlDataStitchLengthRearRw rearStLenRw = rowDataWriteable.GetOrDefault<IControlDataStitchLengthRear>(ControlDataKind.StitchLengthRear).GetWriteable();

                            rearStLenRw.SetKey(curStLenRearKey);

                            rowDataWriteable.Set(ControlDataKind.StitchLengthRear, rearStLenRw);
                        }
                        else
                        {
                            if (writeableStLenRear == null)
                            {
                                writeableStLenRear = rowDataWriteable
                                                    .GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear).GetWriteable();
                            }

                            for (int col = startCol; col < endCol + 1; ++col)
                            {
                                // Only empty needles are filled, keeping existing rear keys.
                                if (writeableStLenRear[col].Key == Key16.Empty.Key) writeableStLenRear[col] = stLenRearKey;
                            }
                        }
                    }
                }

                // Written back only when per needle keys were touched in this row.
                if (writeableStLenFront != null)
                {
                    rowDataWriteable.Set(NeedleDataKind.StitchLengthIndexFront, writeableStLenFront);
                }

                if (writeableStLenRear != null)
                {
                    rowDataWriteable.Set(NeedleDataKind.StitchLengthIndexRear, writeableStLenRear);
                }

                ++rearrangedRowIndex;
            }

            List<IRowData> emptyRows = new();
            // Rows are collected from last to first, so the list holds them in descending index
            // order.
            for (int i = rows.SpanRows.Length - 1; i >= 0; --i)
            {
                if (rows.SpanRows[i].IsEmtpyAfterRearrange)
                {
                    IRowData tmpRow = stateData.GetRowByIndex(i);
                    emptyRows.Add(tmpRow);
                }
            }

            stateData.RemoveRows(emptyRows);

            // Create the visual row indices again starting with 1 for the first row.
            if (stateData.NrOfRows > 0)
            {
                // Rows that shared an old visual number keep sharing a new one; each change of the
                // old number moves the new one up by 1, e.g. old numbers 5, 5, 8, 9 become 1, 1,
                // 2, 3.
                int visualRowIndex = 1;

                // The old number of the first row is kept for comparison before later rows are
                // overwritten.
                int rowNumber = stateData.GetRowByIndex(0).VisualRowNumber;
                stateData.GetRowByIndex(0).VisualRowNumber = visualRowIndex;

                for (int i = 1; i < stateData.NrOfRows; ++i)
                {
                    IRowData row = stateData.GetRowByIndex(i);

                    bool rowNumbersChanged = row.VisualRowNumber != rowNumber;

                    rowNumber = row.VisualRowNumber;

                    if (rowNumbersChanged)
                    {
                        visualRowIndex++;
                    }

                    row.VisualRowNumber = visualRowIndex;
                }
            }

            return true;
        }
    }
}
