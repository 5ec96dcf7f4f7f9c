/*
 * Rebuilds the rows held in stateData into the layout described by expandedRows, inserting new
 * rows for each run of InterDesignExpandRow entries and moving each span's needle columns from the
 * row it came from into the row it now belongs to. Both entry points work in two passes. A
 * top-down pass records where each original row id landed and inserts new rows seeded with the
 * previous row's form-marked flags and transfer actions; a bottom-up pass then copies spans, sets
 * a one-based row number and, when every counted span agrees, a carriage direction. ExpandPattern
 * does this through direct IRowData calls, while ExpandPatternFast loads each row once into
 * DestinationRowData and SourceRowData buffers, edits them in memory and writes the destination
 * back. Init, InsertAllRows and CalculateSpansToClear must run in that order, because each reads
 * arrays the previous one filled.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Technic
{
    /// <summary>
    /// Executes all copy operations for expanding patterns with span objects (for shaping).
    /// </summary>
    class CopyExecutor
    {
        /// <summary>
        /// Row store that is edited in place. After the insertion pass, every index used with
        /// GetRowByIndex is treated as equal to a position in expandedRows, so the store must hold
        /// exactly one row per expanded entry once rows have been inserted.
        /// </summary>
        private IStateDataBase stateData;

        /// <summary>
        /// Target layout with one entry per final row. An entry whose RowId is InterDesignExpandRow
        /// stands for a row that has to be inserted, and any other RowId names the original row
        /// placed at that position. Enumerating an entry yields the LinkedYarnSegmentSpan objects
        /// that end up in that row.
        /// </summary>
        private LinkedYarnSegmentSpanRow[] expandedRows;
        /// <summary>
        /// Indexed by the position where an original row ends up. Each list holds the column ranges
        /// of spans taken from that row, and ExpandPatternFast empties them in the row's buffer
        /// before it copies incoming spans on top.
        /// </summary>
        private List<PhxSpan<int>>[] spansToClear;

        /// <summary>
        /// For each inserted row, the position of the row just above its run, which InsertAllRows
        /// used as the template; -1 for positions that were not inserted. Only InsertAllRows writes
        /// it.
        /// </summary>
        private int[] rowsToCopyFormDataFrom;
        /// <summary>
        /// Maps an original row id to its position in expandedRows, or -1 when no expanded entry
        /// carries that id. Both RowId values and span RowNumber values index this array, so
        /// original ids must lie in 0..numRows-1; anything larger throws IndexOutOfRangeException.
        /// </summary>
        private int[] expandedRowIndex;
        /// <summary>
        /// Number of entries in expandedRows, set by ExpandPattern or Init before any loop reads
        /// it.
        /// </summary>
        private int numRows;

        /// <summary>
        /// C'tor.
        /// </summary>
        /// <param name="stateData"></param>
        /// <param name="expandedRows"></param>
        internal CopyExecutor(IStateDataBase stateData, LinkedYarnSegmentSpanRow[] expandedRows)
        {
            // Both references are only stored here; nothing is read or changed until one of the
            // expand methods runs.
            this.stateData = stateData;
            this.expandedRows = expandedRows;
        }

        /// <summary>
        /// Executes all copy operations.
        /// </summary>
        internal void ExpandPattern()
        {
            // Every control data kind, carriage direction included, is handed to CopyRowData in
            // this variant, unlike the fast path, which drops carriage direction from its list.
            List<ControlDataKind> allControlDataKinds = ((ControlDataKind[])Enum.GetValues(typeof(ControlDataKind))).ToList();
            NeedleDataKind[] allNeedleDataKinds = (NeedleDataKind[])Enum.GetValues(typeof(NeedleDataKind));
            ControlDataKind[] controlDataKindsToCopy = allControlDataKinds.ToArray();
            // Empty, so CopyRowData is asked for no needle data: the span's columns are moved
            // separately by CopyNeedles, and only the row-level data comes through CopyRowData.
            NeedleDataKind[] needleDataKindsToCopy = new NeedleDataKind[0];

            // This variant sets up only expandedRowIndex itself; spansToClear and
            // rowsToCopyFormDataFrom belong to the fast path and are not touched here.
            numRows = expandedRows.Length;
            expandedRowIndex = new int[numRows];
            for (int i = 0; i < expandedRowIndex.Length; i++)
            {
                expandedRowIndex[i] = -1;
            }

            // First pass, top to bottom. It records where each original row lands and inserts one
            // block of store rows per run of InterDesignExpandRow entries, so that afterwards
            // store indices and expanded positions coincide for the second pass.
            for (int i = 0; i < numRows; i++)
            {
                int numNewRows = 0;

                // An entry with any id other than the special one is an original row, and its id
                // becomes an index into expandedRowIndex. Special entries are never recorded, so
                // their positions keep the -1 from the fill above.
                if (expandedRows[i].RowId != SpecialRowIDs.InterDesignExpandRow)
                {
                    // I am an original row.
                    expandedRowIndex[expandedRows[i].RowId] = i;
                }

                // Counts the run of special entries that starts at i. When entry i is an original
                // row the first test already fails and the count stays 0, so rows are inserted
                // only at the first entry of a run. Example: entries [orig, special, special,
                // orig] give 0 at i = 0 and 2 at i = 1.
                while (((i + numNewRows) < numRows) && (expandedRows[i + numNewRows].RowId == SpecialRowIDs.InterDesignExpandRow))
                {
                    numNewRows++;
                }

                if (numNewRows != 0)
                {
                    // insert the additional rows
                    stateData.InsertRows(i - 1, numNewRows, true, false, false);
                    // The row just above the run is the template. The new rows are then read at
                    // positions i through i+numNewRows-1, so this code relies on InsertRows
                    // placing the whole block directly after index i-1 and leaving the template at
                    // i-1.
                    IRowData referenceRow = stateData.GetRowByIndex(i - 1);
                    // Writable form flags of the template. Entries without the FormFlagForForm bit
                    // are zeroed, so the new rows keep only form-marked flags. Only the new rows
                    // receive this array through Set; the template row itself is not Set here.
                    INeedleDataFormFlagsRw refFlags = referenceRow.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).GetWriteable();

                    for (int j = 0; j < refFlags.Length; j++)
                    {
                        if ((refFlags[j] & FormFlags.FormFlagForForm) == 0) refFlags[j] = 0;
                    }

                    // Front needle actions of the template. Transfer entries are kept and every
                    // other action becomes NoTuck, so the new rows repeat only the template's
                    // transfers. Example: actions [Transfer, knit, Transfer] become [Transfer,
                    // NoTuck, Transfer].
                    INeedleDataNeedleActionFront refTransFront = referenceRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
                    INeedleDataNeedleActionFrontRw transFront = refTransFront.GetWriteable();

                    // The loop bound comes from the read-only view while the writable array is
                    // indexed, so both are taken to have the same length.
                    for (int j = 0; j < refTransFront.Length; j++)
                    {
                        if (transFront[j] != NeedleActionId.Transfer) transFront[j] = NeedleActionId.NoTuck;
                    }

                    // The rear bed gets the same treatment as the front: transfers stay, every
                    // other action becomes NoTuck.
                    INeedleDataNeedleActionRear refTransRear = referenceRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
                    INeedleDataNeedleActionRearRw transRear = refTransRear.GetWriteable();

                    for (int j = 0; j < refTransRear.Length; j++)
                    {
                        if (transRear[j] != NeedleActionId.Transfer) transRear[j] = NeedleActionId.NoTuck;
                    }

                    // The same three filtered arrays are handed to every row of the run, so all
                    // rows in one block start out identical.
                    for (int j = 0; j < numNewRows; j++)
                    {
                        IRowData newRow = stateData.GetRowByIndex(i + j);

                        newRow.Set(NeedleDataKind.NeedleActionFront, transFront);
                        newRow.Set(NeedleDataKind.NeedleActionRear, transRear);
                        newRow.Set(NeedleDataKind.FormFlags, refFlags);
                    }

                    // After this step the loop resumes at the first entry after the run. In the
                    // example above i goes from 1 to 2 here, then to 3, the next original row.
                    i += numNewRows - 1; // -1 because it will be incremented in the for loop at the bottom.
                }
            }

            // Second pass, bottom to top. Each expanded row is filled from the spans assigned to
            // it. Going from last to first means that, for any span whose source row lies above
            // its destination, the source is read and cleared before that source row is itself
            // processed as a destination, so its original content is not overwritten first.
            for (int expRowIdx = numRows - 1; expRowIdx >= 0; expRowIdx--)
            {
                LinkedYarnSegmentSpanRow expandedRow = expandedRows[expRowIdx];
                // The store row at the same position. This works only because the first pass made
                // store indices match expanded positions.
                IRowData destinationRow = stateData.GetRowByIndex(expRowIdx);

                // These count the carriage directions of spans that have a source row. Spans
                // skipped below do not vote, and spans with any other combined direction are not
                // counted either.
                int carriageDirToLeftCounter = 0;
                int carriageDirToRightCounter = 0;
                foreach (LinkedYarnSegmentSpan yarnSegmentSpan in expandedRow)
                {
                    int leftColExtd, rightColExtd, leftColFormExtd, rightColFormExtd;
                    // Yields the extended and form-extended column ranges of the span. Only the
                    // extended pair is used here, and it is treated as an inclusive range.
                    yarnSegmentSpan.CalculateRanges(10000, 10000,
                                                    out leftColExtd, out rightColExtd,
                                                    out leftColFormExtd, out rightColFormExtd);

                    int left = leftColExtd;
                    int right = rightColExtd;

                    // RowNumber is the span's original row id, and its mapped position picks the
                    // source row. A result of -1 means that id has no place in the new layout, and
                    // the span is then skipped entirely, neither copied nor counted.
                    int sourceRowIdx = expandedRowIndex[yarnSegmentSpan.RowNumber];
                    if (sourceRowIdx >= 0)
                    {
                        IRowData sourceRow = stateData.GetRowByIndex(sourceRowIdx);

                        // IRowData is an interface, so != compares references. A span already in
                        // its destination row is left as it is: nothing is copied or cleared, but
                        // it still counts towards the carriage direction.
                        if (sourceRow != destinationRow)
                        {
                            // Copies every needle data kind over columns left..right into the same
                            // columns of the destination. The count is inclusive, e.g. left 5 and
                            // right 9 give 9-5+1 = 5 columns.
                            sourceRow.CopyNeedles(left, left, right - left + 1, allNeedleDataKinds,
                                                  ConsiderRacking.OnlyDestinationPosition, destinationRow);

                            destinationRow.CopyRowData(sourceRow, controlDataKindsToCopy, needleDataKindsToCopy, true, false, false); // do not copy higher order data from previous design since span data (and column connections) will be overwritten later
                            // The destination takes the source's visual row number. When several
                            // spans from different sources land in one row, the last span
                            // processed decides.
                            destinationRow.VisualRowNumber = sourceRow.VisualRowNumber;

                            // Emptying the source range afterwards makes this a move, so the
                            // source row keeps nothing of a span that now lives elsewhere. This is
                            // why the bottom-up order matters: clearing must happen before the
                            // source row gets its own incoming spans.
                            sourceRow.ClearNeedles(left, right - left + 1, false, allNeedleDataKinds);
                        }

                        // One vote per counted span, split by its combined direction.
                        if (yarnSegmentSpan.CombinedCarriageDirection == CarriageDirectionForExpand.toTheLeft)
                        {
                            carriageDirToLeftCounter++;
                        }
                        else if (yarnSegmentSpan.CombinedCarriageDirection == CarriageDirectionForExpand.toTheRight)
                        {
                            carriageDirToRightCounter++;
                        }
                    }
                }

                // Row numbers are one-based positions in the new layout: position 0 becomes row 1,
                // and position 7 becomes row 8.
                destinationRow.RowNumber = expRowIdx + 1;

                // Starts from the row's current carriage direction and overwrites it only when
                // every counted span points the same way. Example: two votes to the left and none
                // to the right give LeftToRight; one vote each way, or no votes at all, leave the
                // current value. The mapping from span direction to instruction is the one written
                // here.
                IControlDataCarriageDirectionRw carriageDir = destinationRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).GetWriteable();
                if (carriageDirToLeftCounter > 0 && carriageDirToRightCounter == 0)
                {
                    carriageDir.SetCarriageDirectionInstruction(CarriageDirection.LeftToRight);
                }
                else if (carriageDirToRightCounter > 0 && carriageDirToLeftCounter == 0)
                {
                    carriageDir.SetCarriageDirectionInstruction(CarriageDirection.RightToLeft);
                }
                // The direction is written back in every case, even when neither counter decided
                // and the value is unchanged.
                destinationRow.Set(ControlDataKind.CarriageDirection, carriageDir);
            } // for all newly created rows
        } // ExpandPattern


        /// <summary>
        /// Executes all copy operations.
        /// </summary>
        internal void ExpandPatternFast()
        {
            // Carriage direction is left out of the kinds copied from sources. The loop below sets
            // it explicitly from the counters and falls back to the value stored in the
            // destination row.
            List<ControlDataKind> controlDataKindList = ((ControlDataKind[])Enum.GetValues(typeof(ControlDataKind))).ToList();
            controlDataKindList.Remove(ControlDataKind.CarriageDirection);

            ControlDataKind[] controlDataKindsToCopy = controlDataKindList.ToArray();

            // The order matters. Init allocates and resets the arrays, InsertAllRows fills
            // expandedRowIndex and inserts the rows, and CalculateSpansToClear reads
            // expandedRowIndex to decide which row each clear range belongs to.
            Init();
            InsertAllRows();
            CalculateSpansToClear();

            // One buffer object of each type is reused for all rows. Each ReadRow reloads every
            // slot, so nothing carries over from the previous row.
            DestinationRowData destinationRowData = new DestinationRowData();
            SourceRowData sourceRowData = new SourceRowData();

            // Bottom to top, as in ExpandPattern. Each destination is loaded, edited in memory and
            // written back at the end with WriteRow, while sources are read from the store. A
            // source above its destination is therefore still unedited when it is read.
            for (int expRowIdx = numRows - 1; expRowIdx >= 0; expRowIdx--)
            {
                LinkedYarnSegmentSpanRow expandedRow = expandedRows[expRowIdx];
                
                IRowData destinationRow = stateData.GetRowByIndex(expRowIdx);
                // A mask of -1 has every bit set, so every needle data kind is loaded as a
                // writable buffer.
                destinationRowData.ReadRow(destinationRow, -1);

                // Clears, in the buffer only, the ranges of spans taken from this row. This
                // happens before incoming spans are copied, so copied cells are not erased again.
                // Start and Count give the inclusive range Start..Start+Count-1, e.g. Start 3 and
                // Count 4 clear columns 3 to 6.
                foreach(PhxSpan<int> clearSpan in spansToClear[expRowIdx])
                {
                    destinationRowData.ClearNeedleData(clearSpan.Start, 
                                                       clearSpan.Start + clearSpan.Count - 1); // inclusive
                }
                
                // The votes are counted exactly as in ExpandPattern: only spans with a source row
                // count.
                int carriageDirToLeftCounter = 0;
                int carriageDirToRightCounter = 0;

                foreach (LinkedYarnSegmentSpan yarnSegmentSpan in expandedRow)
                {
                    int leftColExtd, rightColExtd, leftColFormExtd, rightColFormExtd;

                    // The same extended range as in ExpandPattern, used as an inclusive column
                    // range.
                    yarnSegmentSpan.CalculateRanges(10000, 10000,
                                                    out leftColExtd, out rightColExtd,
                                                    out leftColFormExtd, out rightColFormExtd);

                    int left = leftColExtd;
                    int right = rightColExtd;

                    // -1 means the span's original row has no position in the layout, and the span
                    // is skipped.
                    int sourceRowIdx = expandedRowIndex[yarnSegmentSpan.RowNumber];

                    if (sourceRowIdx >= 0)
                    {
                        IRowData sourceRow = stateData.GetRowByIndex(sourceRowIdx);

                        // Reference comparison again: a span that stays in its own row is not
                        // copied.
                        if (sourceRow != destinationRow)
                        {
                            // The whole source row is reread for every span, with every needle
                            // kind, because sourceRowData holds one row at a time and consecutive
                            // spans may come from different rows.
                            sourceRowData.ReadRow(sourceRow, -1);

                            // Inclusive column copy into the destination buffer. Nothing reaches
                            // the store until WriteRow at the end of this iteration.
                            destinationRowData.CopyNeedleData(sourceRowData, left, right);

                            // Only kinds that are non-default in the source overwrite the
                            // destination slot. With several sources, the last span processed wins
                            // for each kind.
                            destinationRowData.CopyControlData(sourceRowData, controlDataKindsToCopy);
                        }

                        if (yarnSegmentSpan.CombinedCarriageDirection == CarriageDirectionForExpand.toTheLeft)
                        {
                            carriageDirToLeftCounter++;
                        }
                        else if (yarnSegmentSpan.CombinedCarriageDirection == CarriageDirectionForExpand.toTheRight)
                        {
                            carriageDirToRightCounter++;
                        }
                    }
                }

                // Set on the buffer, because WriteRow copies RowNumber from the buffer back to the
                // row.
                destinationRowData.RowNumber = expRowIdx + 1;

                // Read from the stored destination row, not from the buffer. When votes are mixed
                // or absent, the row keeps the carriage direction it had before this pass, because
                // nothing from a source was copied into that slot.
                IControlDataCarriageDirectionRw carriageDir = destinationRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).GetWriteable();
                if (carriageDirToLeftCounter > 0 && carriageDirToRightCounter == 0)
                {
                    carriageDir.SetCarriageDirectionInstruction(CarriageDirection.LeftToRight);
                }
                else if (carriageDirToRightCounter > 0 && carriageDirToLeftCounter == 0)
                {
                    carriageDir.SetCarriageDirectionInstruction(CarriageDirection.RightToLeft);
                }
                // Fills the buffer slot, which is then not null, so WriteRow writes it whether or
                // not the counters changed it.
                destinationRowData.SetControlData(ControlDataKind.CarriageDirection, carriageDir);
                // Pushes all buffered control and needle data, plus RowNumber and VisualRowNumber,
                // into the store in one step for this row.
                destinationRowData.WriteRow(destinationRow);
            } // for all newly created rows
        } // ExpandPatternFast

        /// <summary>
        /// Inits all needed data.
        /// </summary>
        private void Init()
        {
            // Sizes every per-position array to the layout length. It must run before
            // InsertAllRows, which writes into expandedRowIndex and rowsToCopyFormDataFrom.
            numRows = expandedRows.Length;

            // Each position gets its own empty list, so CalculateSpansToClear can add to any of
            // them and the copy loop can enumerate every one, even those with no ranges.
            spansToClear = new List<PhxSpan<int>>[numRows];
            for (int i = 0; i < spansToClear.Length; i++)
            {
                spansToClear[i] = new List<PhxSpan<int>>();
            }

            // -1 marks positions that were not inserted and so have no template row.
            rowsToCopyFormDataFrom = new int[numRows];
            for (int i = 0; i < rowsToCopyFormDataFrom.Length; i++)
            {
                rowsToCopyFormDataFrom[i] = -1;
            }

            // -1 marks ids that no expanded entry carries; the copy loop uses this to skip spans.
            expandedRowIndex = new int[numRows];
            for (int i = 0; i < expandedRowIndex.Length; i++)
            {
                expandedRowIndex[i] = -1;
            }
        }

        /// <summary>
        /// Inserts all new rows for copy operation.
        /// </summary>
        private void InsertAllRows()
        {
            // The same top-down pass as the first half of ExpandPattern. In addition, it records
            // each new row's template position and sets a filtered array on the new rows only when
            // that array still holds something besides the reset value.
            for (int expRowIdx = 0; expRowIdx < numRows; expRowIdx++)
            {
                LinkedYarnSegmentSpanRow expandedRow = expandedRows[expRowIdx];
                int numNewRows = 0; // number of new rows in a row
                // Original rows record their position under their own id, as in ExpandPattern.
                if (expandedRow.RowId != SpecialRowIDs.InterDesignExpandRow)
                {
                    // I am an original row
                    expandedRowIndex[expandedRow.RowId] = expRowIdx;
                }

                // Counts the special run starting here. It is non-zero only at the first entry of
                // a run, since an original entry fails the second test at once.
                while (((expRowIdx + numNewRows) < numRows) && 
                       (expandedRows[expRowIdx + numNewRows].RowId == SpecialRowIDs.InterDesignExpandRow))
                {
                    numNewRows++;
                }

                if (numNewRows != 0)
                {
                    // insert the additional rows
                    stateData.InsertRows(expRowIdx - 1, numNewRows, true, false, false);

                    // Every row of the run points back to position expRowIdx-1, the row just above
                    // the run. Example: a run at positions 4..6 records 3 for each of 4, 5 and 6.
                    for (int j = 0; j < numNewRows; j++)
                    {
                        rowsToCopyFormDataFrom[expRowIdx + j] = expRowIdx - 1;
                    }

                    // The template row sits directly above the inserted block, at the same index
                    // it had before insertion.
                    IRowData referenceRow = stateData.GetRowByIndex(expRowIdx - 1);
                    INeedleDataFormFlagsRw refFlags = referenceRow.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).GetWriteable();
                    // Becomes true when at least one entry keeps the form bit. When every entry is
                    // zeroed, or the array is empty, the new rows' form flags are left as
                    // InsertRows created them.
                    bool formFlagsHaveChanged = false;

                    for (int j = 0; j < refFlags.Length; j++)
                    {
                        if ((refFlags[j] & FormFlags.FormFlagForForm) == 0)
                        {
                            refFlags[j] = 0;
                        }
                        else
                        {
                            formFlagsHaveChanged = true;
                        }
                    }

                    INeedleDataNeedleActionFront refTransFront = referenceRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
                    INeedleDataNeedleActionFrontRw transFront = refTransFront.GetWriteable();
                    // Becomes true once any front entry is Transfer. With no transfers at all, the
                    // new rows' front actions are not Set.
                    bool transFrontHasChanged = false;

                    for (int j = 0; j < refTransFront.Length; j++)
                    {
                        if (transFront[j] != NeedleActionId.Transfer)
                        {
                            transFront[j] = NeedleActionId.NoTuck;
                        }
                        else
                        {
                            transFrontHasChanged = true;
                        }
                    }

                    INeedleDataNeedleActionRear refTransRear = referenceRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
                    INeedleDataNeedleActionRearRw transRear = refTransRear.GetWriteable();
                    // The same rule applies to the rear bed: the flag is true only if at least one
                    // rear Transfer survives.
                    bool transRearHasChanged = false;

                    for (int j = 0; j < refTransRear.Length; j++)
                    {
                        if (transRear[j] != NeedleActionId.Transfer)
                        {
                            transRear[j] = NeedleActionId.NoTuck;
                        }
                        else
                        {
                            transRearHasChanged = true;
                        }
                    }

                    // Each new row receives only the arrays whose flag is true, so a block copies
                    // nothing from a template that has no form flags and no transfers.
                    for (int j = 0; j < numNewRows; j++)
                    {
                        IRowData newRow = stateData.GetRowByIndex(expRowIdx + j);

                        if (transFrontHasChanged) newRow.Set(NeedleDataKind.NeedleActionFront, transFront);
                        if (transRearHasChanged) newRow.Set(NeedleDataKind.NeedleActionRear, transRear);
                        if (formFlagsHaveChanged) newRow.Set(NeedleDataKind.FormFlags, refFlags);
                    }

                    // Continues at the first entry after the run, exactly as in ExpandPattern.
                    expRowIdx += numNewRows - 1; // -1 because it will be incremented in the for loop at the bottom.
                }
            }
        }

        /// <summary>
        /// Calculates all spans that need to be cleared.
        /// </summary>
        private void CalculateSpansToClear()
        {
            // Collects clear ranges from the span's own column bounds, LeftColTimes2 and
            // RightColTimes2, rather than from the extended range that CalculateRanges returns for
            // copying.
            for (int expRowIdx = 0; expRowIdx < expandedRows.Length; expRowIdx++)
            {
                LinkedYarnSegmentSpanRow expandedRow = expandedRows[expRowIdx];

                foreach(LinkedYarnSegmentSpan span in expandedRow)
                {
                    // Integer division halves the doubled columns and drops the remainder.
                    // Example: LeftColTimes2 7 gives column 3 and RightColTimes2 12 gives 6, so
                    // the span covers 6-3+1 = 4 columns, 3 to 6.
                    int leftCol = span.LeftColTimes2 / 2;
                    int rightCol = span.RightColTimes2 / 2;

                    PhxSpan<int> clearSpan = new PhxSpan<int>(leftCol, rightCol - leftCol + 1);

                    // The range is filed under the position of the span's original row, which is
                    // the row it is taken from. Spans whose original row has no position are
                    // dropped, just as the copy loop skips them.
                    int destRow = expandedRowIndex[span.RowNumber];
                    if (destRow >= 0)
                    {
                        spansToClear[destRow].Add(clearSpan);
                    }
                }
            }
        }

        /// <summary>
        /// Data class for destination rows (including new rows).
        /// This class is used to reduce the number of tread safe
        /// data accesses.
        /// </summary>
        private class DestinationRowData
        {
            /// <summary>
            /// Writable buffers, one per needle data kind, which ReadRow fills for the kinds in its
            /// mask. A field whose bit is off keeps whatever an earlier read left in it, but
            /// WriteRow, CopyNeedleData and ClearNeedleData skip it by the same mask. Front and
            /// rear action buffers share one type, loaded through the side-specific interfaces.
            /// </summary>
            internal INeedleDataNeedleAllocationFrontRw bufINeedleDataNeedleAllocationFront;
            internal INeedleDataNeedleAllocationRearRw bufINeedleDataNeedleAllocationRear;
            internal INeedleDataNeedleActionRw bufINeedleDataNeedleActionFront;
            internal INeedleDataNeedleActionRw bufINeedleDataNeedleActionRear;
            internal INeedleDataColorIndexRw bufINeedleDataColorIndexFront;
            internal INeedleDataColorIndexRw bufINeedleDataColorIndexRear;
            internal INeedleDataKeKeyRw bufINeedleDataKeKey;
            internal INeedleDataStitchLengthIndexRw bufINeedleDataStitchLengthIndexFront;
            internal INeedleDataStitchLengthIndexRw bufINeedleDataStitchLengthIndexRear;
            internal INeedleDataStitchLengthSecondRw bufINeedleDataStitchLengthSecondFront;
            internal INeedleDataStitchLengthSecondRw bufINeedleDataStitchLengthSecondRear;
            internal INeedleDataKeOffsetXRw bufINeedleDataKeOffsetX;
            internal INeedleDataKeOffsetYRw bufINeedleDataKeOffsetY;
            internal INeedleDataFormModuleKeyRw bufINeedleDataFormModuleKey;
            internal INeedleDataFormModuleKeyL1Rw bufINeedleDataFormModuleKeyL1;
            internal INeedleDataFormFlagsRw bufINeedleDataFormFlags;
            internal INeedleDataFormFlagsL1Rw bufINeedleDataFormFlagsL1;
            internal INeedleDataShapeLineKeyLeftRw bufINeedleDataShapeLineKeyLeft;
            internal INeedleDataShapeLineKeyRightRw bufINeedleDataShapeLineKeyRight;
            internal INeedleDataShapeLineKeyTopRw bufINeedleDataShapeLineKeyTop;
            internal INeedleDataShapeLineKeyBottomRw bufINeedleDataShapeLineKeyBottom;
            internal INeedleDataYarnAreaRw bufINeedleDataYarnArea;
            internal INeedleDataDesignVisualRowRw bufINeedleDataDesignVisualRow;
            internal INeedleDataTransparencyRw bufINeedleDataTransparency;
            internal INeedleDataTransferBlockingRw bufINeedleDataTransferBlocking;
            internal INeedleDataTechnicInsertionRw bufINeedleDataTechnicInsertion;
            internal INeedleDataSymbolIdRw bufINeedleDataSymbolId;
            internal INeedleDataSourceRowRw bufINeedleDataSourceRow;
            internal INeedleDataSourceNeedleRw bufINeedleDataSourceNeedle;
            internal INeedleDataSelectionRw bufINeedleDataSelection;
            internal INeedleDataNeedleAllocationAuxFrontRw bufINeedleDataNeedleAllocationAuxFront;
            internal INeedleDataNeedleAllocationAuxRearRw bufINeedleDataNeedleAllocationAuxRear;
            internal INeedleDataExpandFlagRw bufINeedleDataExpandFlag;
            internal INeedleDataRangeMarksRw bufINeedleDataRangeMarks;
            internal INeedleDataJacquardKeyRw bufINeedleDataJacquardKey;

            /// <summary>
            /// The mask saved by the last ReadRow. Each NeedleDataKind value is tested as a bit, so
            /// -1 selects every kind and 0 selects none.
            /// </summary>
            internal long needleDataMask;

            /// <summary>
            /// Writable control data per kind. ReadRow and WriteRow index it by enum order, while
            /// CopyControlData and SetControlData index it by casting the kind to int, which only
            /// agree while ControlDataKind values run 0..n-1. A null slot means the row held
            /// default data, and nothing is written back for it.
            /// </summary>
            internal IControlDataBaseRw[] controlData;
            /// <summary>
            /// Shared by all instances and filled once by the static Init.
            /// </summary>
            static ControlDataKind[] allControlDataKinds;

            /// <summary>
            /// C'tor.
            /// </summary>
            internal DestinationRowData()
            {
                // Init must run before the array is sized, since the slot count comes from the
                // cached kinds.
                Init();
                controlData = new IControlDataBaseRw[allControlDataKinds.Length];
            }

            /// <summary>
            /// Reads the destination row.
            /// </summary>
            /// <param name="destRow"></param>
            internal void ReadRow(IRowData destRow, long needleDataMask)
            {
                // Saved so that the later calls, including WriteRow, act on exactly the kinds
                // loaded here.
                this.needleDataMask = needleDataMask;

                // Every slot is refilled from this row on each read, either with a writable value
                // or with null, so control data from a previous row never leaks into this one.
                for (int i = 0; i < allControlDataKinds.Length; i++)
                {
                    ControlDataKind kind = allControlDataKinds[i];
                    // Default control data is not buffered, so its slot is cleared by this
                    // read.
                    if (!destRow.IsDefault(kind)) // only allocate buffer if the data isn't default.
                    {
                        controlData[i] = destRow.GetOrDefault(kind).GetWriteable();
                    }
                    else
                    {
                        controlData[i] = null;
                    }
                }

                // RowId is held for reading only; WriteRow writes back RowNumber and
                // VisualRowNumber but not RowId.
                RowNumber = destRow.RowNumber;
                RowId = destRow.RowId;
                VisualRowNumber = destRow.VisualRowNumber;

                // Each block below loads the writable buffer of one kind when its bit is set. The
                // pattern repeats for every needle data kind, in the same order as the fields.
                if ((needleDataMask & (long)NeedleDataKind.NeedleAllocationFront) != 0)
                {
                    bufINeedleDataNeedleAllocationFront =
                        destRow.GetOrDefault<INeedleDataNeedleAllocationFront>(NeedleDataKind.NeedleAllocationFront).GetWriteable();
                }
                if ((needleDataMask & (long)NeedleDataKind.NeedleAllocationRear) != 0)
                {
                    bufINeedleDataNeedleAllocationRear =
                        destRow.GetOrDefault<INeedleDataNeedleAllocationRear>(NeedleDataKind.NeedleAllocationRear).GetWriteable();
                }
                if ((needleDataMask & (long)NeedleDataKind.NeedleActionFront) != 0)
                {
                    bufINeedleDataNeedleActionFront =
                        destRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                }
                if ((needleDataMask & (long)NeedleDataKind.NeedleActionRear) != 0)
                {
                    bufINeedleDataNeedleActionRear = 
                        destRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
                }
                if ((needleDataMask & (long)NeedleDataKind.ColorIndexFront) != 0)
                {
                    bufINeedleDataColorIndexFront =
                        destRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
                }
                if ((needleDataMask & (long)NeedleDataKind.ColorIndexRear) != 0)
                {
                    bufINeedleDataColorIndexRear =
                        destRow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
                }
                if ((needleDataMask & (long)NeedleDataKind.KeKey) != 0)
                {
                    bufINeedleDataKeKey =
                        destRow.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();
                }
                if ((needleDataMask & (long)NeedleDataKind.StitchLengthIndexFront) != 0)
                {
                    bufINeedleDataStitchLengthIndexFront =
                        destRow.GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront).GetWriteable();
                }
                if ((needleDataMask & (long)NeedleDataKind.StitchLengthIndexRear) != 0)
                {
                    bufINeedleDataStitchLengthIndexRear =
                        destRow.GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear).GetWriteable();
                }
                if ((needleDataMask & (long)NeedleDataKind.StitchLengthSecondFront) != 0)
                {
                    bufINeedleDataStitchLengthSecondFront =
                        destRow.GetOrDefault<INeedleDataStitchLengthSecondFront>(NeedleDataKind.StitchLengthSecondFront).GetWriteable();
                }
                if ((needleDataMask & (long)NeedleDataKind.StitchLengthSecondRear) != 0)
                {
                    bufINeedleDataStitchLengthSecondRear =
                       destRow.GetOrDefault<INeedleDataStitchLengthSecondRear>(NeedleDataKind.StitchLengthSecondRear).GetWriteable();
                }
                if ((needleDataMask & (long)NeedleDataKind.KeOffsetX) != 0)
                {
                    bufINeedleDataKeOffsetX =
                        destRow.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).GetWriteable();
                }
                if ((needleDataMask & (long)NeedleDataKind.KeOffsetY) != 0)
                {
                    bufINeedleDataKeOffsetY =
                        destRow.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).GetWriteable();
                }
                if ((needleDataMask & (long)NeedleDataKind.FormModuleKey) != 0)
                {
                    bufINeedleDataFormModuleKey =
                        destRow.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).GetWriteable();
                }
                if ((needleDataMask & (long)NeedleDataKind.FormModuleKeyL1) != 0)
                {
                    bufINeedleDataFormModuleKeyL1 =
                        destRow.GetOrDefault<INeedleDataFormModuleKeyL1>(NeedleDataKind.FormModuleKeyL1).GetWriteable();
                }
                // These are the form flags that InsertAllRows may have seeded into a new row; span
                // copies then overwrite them column by column.
                if ((needleDataMask & (long)NeedleDataKind.FormFlags) != 0)
                {
                    bufINeedleDataFormFlags =
                        destRow.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).GetWriteable();
                }
                if ((needleDataMask & (long)NeedleDataKind.FormFlagsL1) != 0)
                {
                    bufINeedleDataFormFlagsL1 = 
                        destRow.GetOrDefault<INeedleDataFormFlagsL1>(NeedleDataKind.FormFlagsL1).GetWriteable();
                }
                if ((needleDataMask & (long)NeedleDataKind.ShapeLineKeyLeft) != 0)
                {
                    bufINeedleDataShapeLineKeyLeft = 
                        destRow.GetOrDefault<INeedleDataShapeLineKeyLeft>(NeedleDataKind.ShapeLineKeyLeft).GetWriteable();
                }
                if ((needleDataMask & (long)NeedleDataKind.ShapeLineKeyRight) != 0)
                {
                    bufINeedleDataShapeLineKeyRight =
                        destRow.GetOrDefault<INeedleDataShapeLineKeyRight>(NeedleDataKind.ShapeLineKeyRight).GetWriteable();
                }
                if ((needleDataMask & (long)NeedleDataKind.ShapeLineKeyTop) != 0)
                {
                    bufINeedleDataShapeLineKeyTop =
                        destRow.GetOrDefault<INeedleDataShapeLineKeyTop>(NeedleDataKind.ShapeLineKeyTop).GetWriteable();
                }
                if ((needleDataMask & (long)NeedleDataKind.ShapeLineKeyBottom) != 0)
                {
                    bufINeedleDataShapeLineKeyBottom =
                        destRow.GetOrDefault<INeedleDataShapeLineKeyBottom>(NeedleDataKind.ShapeLineKeyBottom).GetWriteable();
                }
                if ((needleDataMask & (long)NeedleDataKind.YarnArea) != 0)
                {
                    bufINeedleDataYarnArea =
                        destRow.GetOrDefault<INeedleDataYarnArea>(NeedleDataKind.YarnArea).GetWriteable();
                }
                if ((needleDataMask & (long)NeedleDataKind.DesignVisualRow) != 0)
                {
                    bufINeedleDataDesignVisualRow = 
                        destRow.GetOrDefault<INeedleDataDesignVisualRow>(NeedleDataKind.DesignVisualRow).GetWriteable();
                }
                if ((needleDataMask & (long)NeedleDataKind.Transparency) != 0)
                {
                    bufINeedleDataTransparency =
                        destRow.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).GetWriteable();
                }
                if ((needleDataMask & (long)NeedleDataKind.TransferBlocking) != 0)
                {
                    bufINeedleDataTransferBlocking = 
                        destRow.GetOrDefault<INeedleDataTransferBlocking>(NeedleDataKind.TransferBlocking).GetWriteable();
                }
                if ((needleDataMask & (long)NeedleDataKind.TechnicInsertion) != 0)
                {
                    bufINeedleDataTechnicInsertion =
                        destRow.GetOrDefault<INeedleDataTechnicInsertion>(NeedleDataKind.TechnicInsertion).GetWriteable();
                }
                if ((needleDataMask & (long)NeedleDataKind.SymbolId) != 0)
                {
                    bufINeedleDataSymbolId =
                        destRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
                }
                if ((needleDataMask & (long)NeedleDataKind.SourceRow) != 0)
                {
                    bufINeedleDataSourceRow =
                        destRow.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).GetWriteable();
                }
                if ((needleDataMask & (long)NeedleDataKind.SourceNeedle) != 0)
                {
                    bufINeedleDataSourceNeedle =
                        destRow.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle).GetWriteable();
                }
                if ((needleDataMask & (long)NeedleDataKind.Selection) != 0)
                {
                    bufINeedleDataSelection =
                        destRow.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection).GetWriteable();
                }
                if ((needleDataMask & (long)NeedleDataKind.NeedleAllocationAuxFront) != 0)
                {
                    bufINeedleDataNeedleAllocationAuxFront =
                        destRow.GetOrDefault<INeedleDataNeedleAllocationAuxFront>(NeedleDataKind.NeedleAllocationAuxFront).GetWriteable();
                }
                if ((needleDataMask & (long)NeedleDataKind.NeedleAllocationAuxRear) != 0)
                {
                    bufINeedleDataNeedleAllocationAuxRear =
                        destRow.GetOrDefault<INeedleDataNeedleAllocationAuxRear>(NeedleDataKind.NeedleAllocationAuxRear).GetWriteable();
                }
                if ((needleDataMask & (long)NeedleDataKind.ExpandFlags) != 0)
                {
                    bufINeedleDataExpandFlag =
                        destRow.GetOrDefault<INeedleDataExpandFlag>(NeedleDataKind.ExpandFlags).GetWriteable();
                }
                if ((needleDataMask & (long)NeedleDataKind.NeedleRangeMarks) != 0)
                {
                    bufINeedleDataRangeMarks =
                        destRow.GetOrDefault<INeedleDataRangeMarks>(NeedleDataKind.NeedleRangeMarks).GetWriteable();
                }
                if ((needleDataMask & (long)NeedleDataKind.JacquardKey) != 0)
                {
                    bufINeedleDataJacquardKey =
                        destRow.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).GetWriteable();
                }
            }

            /// <summary>
            /// Writes this data back to the state data.
            /// </summary>
            internal void WriteRow(IRowData destRow)
            {
                // Control data is written only for slots that hold a value. Kinds that were
                // default at read time stay untouched unless CopyControlData or SetControlData
                // filled them.
                for (int i = 0; i < allControlDataKinds.Length; i++)
                {
                    ControlDataKind kind = allControlDataKinds[i];
                    if (controlData[i] != null)
                    {
                        destRow.Set(kind, controlData[i]);
                    }
                }
                // The row numbers go back before the needle data. Only the kinds in the mask saved
                // by ReadRow are Set, each from its own buffer.
                destRow.RowNumber = RowNumber;
                destRow.VisualRowNumber = VisualRowNumber;
                if ((needleDataMask & (long)NeedleDataKind.NeedleAllocationFront) != 0)
                {
                    destRow.Set(NeedleDataKind.NeedleAllocationFront, bufINeedleDataNeedleAllocationFront);
                }
                if ((needleDataMask & (long)NeedleDataKind.NeedleAllocationRear) != 0)
                {
                    destRow.Set(NeedleDataKind.NeedleAllocationRear, bufINeedleDataNeedleAllocationRear);
                }
                if ((needleDataMask & (long)NeedleDataKind.NeedleActionFront) != 0)
                {
                    destRow.Set(NeedleDataKind.NeedleActionFront, bufINeedleDataNeedleActionFront);
                }
                if ((needleDataMask & (long)NeedleDataKind.NeedleActionRear) != 0)
                {
                    destRow.Set(NeedleDataKind.NeedleActionRear, bufINeedleDataNeedleActionRear);
                }
                if ((needleDataMask & (long)NeedleDataKind.ColorIndexFront) != 0)
                {
                    destRow.Set(NeedleDataKind.ColorIndexFront, bufINeedleDataColorIndexFront);
                }
                if ((needleDataMask & (long)NeedleDataKind.ColorIndexRear) != 0)
                {
                    destRow.Set(NeedleDataKind.ColorIndexRear, bufINeedleDataColorIndexRear);
                }
                if ((needleDataMask & (long)NeedleDataKind.KeKey) != 0)
                {
                    destRow.Set(NeedleDataKind.KeKey, bufINeedleDataKeKey);
                }
                if ((needleDataMask & (long)NeedleDataKind.StitchLengthIndexFront) != 0)
                {
                    destRow.Set(NeedleDataKind.StitchLengthIndexFront, bufINeedleDataStitchLengthIndexFront);
                }
                if ((needleDataMask & (long)NeedleDataKind.StitchLengthIndexRear) != 0)
                {
                    destRow.Set(NeedleDataKind.StitchLengthIndexRear, bufINeedleDataStitchLengthIndexRear);
                }
                if ((needleDataMask & (long)NeedleDataKind.StitchLengthSecondFront) != 0)
                {
                    destRow.Set(NeedleDataKind.StitchLengthSecondFront, bufINeedleDataStitchLengthSecondFront);
                }
                if ((needleDataMask & (long)NeedleDataKind.StitchLengthSecondRear) != 0)
                {
                    destRow.Set(NeedleDataKind.StitchLengthSecondRear, bufINeedleDataStitchLengthSecondRear);
                }
                if ((needleDataMask & (long)NeedleDataKind.KeOffsetX) != 0)
                {
                    destRow.Set(NeedleDataKind.KeOffsetX, bufINeedleDataKeOffsetX);
                }
                if ((needleDataMask & (long)NeedleDataKind.KeOffsetY) != 0)
                {
                    destRow.Set(NeedleDataKind.KeOffsetY, bufINeedleDataKeOffsetY);
                }
                if ((needleDataMask & (long)NeedleDataKind.FormModuleKey) != 0)
                {
                    destRow.Set(NeedleDataKind.FormModuleKey, bufINeedleDataFormModuleKey);
                }
                if ((needleDataMask & (long)NeedleDataKind.FormModuleKeyL1) != 0)
                {
                    destRow.Set(NeedleDataKind.FormModuleKeyL1, bufINeedleDataFormModuleKeyL1);
                }
                if ((needleDataMask & (long)NeedleDataKind.FormFlags) != 0)
                {
                    destRow.Set(NeedleDataKind.FormFlags, bufINeedleDataFormFlags);
                }
                if ((needleDataMask & (long)NeedleDataKind.FormFlagsL1) != 0)
                {
                    destRow.Set(NeedleDataKind.FormFlagsL1, bufINeedleDataFormFlagsL1);
                }
                if ((needleDataMask & (long)NeedleDataKind.ShapeLineKeyLeft) != 0)
                {
                    destRow.Set(NeedleDataKind.ShapeLineKeyLeft, bufINeedleDataShapeLineKeyLeft);
                }
                if ((needleDataMask & (long)NeedleDataKind.ShapeLineKeyRight) != 0)
                {
                    destRow.Set(NeedleDataKind.ShapeLineKeyRight, bufINeedleDataShapeLineKeyRight);
                }
                if ((needleDataMask & (long)NeedleDataKind.ShapeLineKeyTop) != 0)
                {
                    destRow.Set(NeedleDataKind.ShapeLineKeyTop, bufINeedleDataShapeLineKeyTop);
                }
                if ((needleDataMask & (long)NeedleDataKind.ShapeLineKeyBottom) != 0)
                {
                    destRow.Set(NeedleDataKind.ShapeLineKeyBottom, bufINeedleDataShapeLineKeyBottom);
                }
                if ((needleDataMask & (long)NeedleDataKind.YarnArea) != 0)
                {
                    destRow.Set(NeedleDataKind.YarnArea, bufINeedleDataYarnArea);
                }
                if ((needleDataMask & (long)NeedleDataKind.DesignVisualRow) != 0)
                {
                    destRow.Set(NeedleDataKind.DesignVisualRow, bufINeedleDataDesignVisualRow);
                }
                if ((needleDataMask & (long)NeedleDataKind.Transparency) != 0)
                {
                    destRow.Set(NeedleDataKind.Transparency, bufINeedleDataTransparency);
                }
                if ((needleDataMask & (long)NeedleDataKind.TransferBlocking) != 0)
                {
                    destRow.Set(NeedleDataKind.TransferBlocking, bufINeedleDataTransferBlocking);
                }
                if ((needleDataMask & (long)NeedleDataKind.TechnicInsertion) != 0)
                {
                    destRow.Set(NeedleDataKind.TechnicInsertion, bufINeedleDataTechnicInsertion);
                }
                if ((needleDataMask & (long)NeedleDataKind.SymbolId) != 0)
                {
                    destRow.Set(NeedleDataKind.SymbolId, bufINeedleDataSymbolId);
                }
                if ((needleDataMask & (long)NeedleDataKind.SourceRow) != 0)
                {
                    destRow.Set(NeedleDataKind.SourceRow, bufINeedleDataSourceRow);
                }
                if ((needleDataMask & (long)NeedleDataKind.SourceNeedle) != 0)
                {
                    destRow.Set(NeedleDataKind.SourceNeedle, bufINeedleDataSourceNeedle);
                }
                if ((needleDataMask & (long)NeedleDataKind.Selection) != 0)
                {
                    destRow.Set(NeedleDataKind.Selection, bufINeedleDataSelection);
                }
                if ((needleDataMask & (long)NeedleDataKind.NeedleAllocationAuxFront) != 0)
                {
                    destRow.Set(NeedleDataKind.NeedleAllocationAuxFront, bufINeedleDataNeedleAllocationAuxFront);
                }
                if ((needleDataMask & (long)NeedleDataKind.NeedleAllocationAuxRear) != 0)
                {
                    destRow.Set(NeedleDataKind.NeedleAllocationAuxRear, bufINeedleDataNeedleAllocationAuxRear);
                }
                if ((needleDataMask & (long)NeedleDataKind.ExpandFlags) != 0)
                {
                    destRow.Set(NeedleDataKind.ExpandFlags, bufINeedleDataExpandFlag);
                }
                if ((needleDataMask & (long)NeedleDataKind.NeedleRangeMarks) != 0)
                {
                    destRow.Set(NeedleDataKind.NeedleRangeMarks, bufINeedleDataRangeMarks);
                }
                if ((needleDataMask & (long)NeedleDataKind.JacquardKey) != 0)
                {
                    destRow.Set(NeedleDataKind.JacquardKey, bufINeedleDataJacquardKey);
                }
            }

            /// <summary>
            /// Copies needle data from a given row.
            /// </summary>
            /// <param name="sourceRow"></param>
            internal void CopyNeedleData(SourceRowData sourceRow, int leftCol, int rightCol)
            {
                // Copies columns leftCol..rightCol inclusive for every kind in this buffer's mask,
                // reading the source's buffer of the same kind. The source must therefore have
                // been read with at least the same bits. Example: leftCol 2 and rightCol 4 copy
                // indices 2, 3 and 4; a rightCol below leftCol copies nothing.
                if ((needleDataMask & (long)NeedleDataKind.NeedleAllocationFront) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataNeedleAllocationFront[i] = sourceRow.bufINeedleDataNeedleAllocationFront[i];
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.NeedleAllocationRear) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataNeedleAllocationRear[i] = sourceRow.bufINeedleDataNeedleAllocationRear[i];
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.NeedleActionFront) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataNeedleActionFront[i] = sourceRow.bufINeedleDataNeedleActionFront[i];
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.NeedleActionRear) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataNeedleActionRear[i] = sourceRow.bufINeedleDataNeedleActionRear[i];
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.ColorIndexFront) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataColorIndexFront[i] = sourceRow.bufINeedleDataColorIndexFront[i];
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.ColorIndexRear) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataColorIndexRear[i] = sourceRow.bufINeedleDataColorIndexRear[i];
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.KeKey) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataKeKey[i] = sourceRow.bufINeedleDataKeKey[i];
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.StitchLengthIndexFront) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataStitchLengthIndexFront[i] = sourceRow.bufINeedleDataStitchLengthIndexFront[i];
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.StitchLengthIndexRear) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataStitchLengthIndexRear[i] = sourceRow.bufINeedleDataStitchLengthIndexRear[i];
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.StitchLengthSecondFront) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataStitchLengthSecondFront[i] = sourceRow.bufINeedleDataStitchLengthSecondFront[i];
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.StitchLengthSecondRear) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataStitchLengthSecondRear[i] = sourceRow.bufINeedleDataStitchLengthSecondRear[i];
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.KeOffsetX) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataKeOffsetX[i] = sourceRow.bufINeedleDataKeOffsetX[i];
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.KeOffsetY) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataKeOffsetY[i] = sourceRow.bufINeedleDataKeOffsetY[i];
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.FormModuleKey) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataFormModuleKey[i] = sourceRow.bufINeedleDataFormModuleKey[i];
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.FormModuleKeyL1) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataFormModuleKeyL1[i] = sourceRow.bufINeedleDataFormModuleKeyL1[i];
                    }
                }
                // Form flags in the span's columns replace the filtered flags that inserted rows
                // started with; columns outside the span keep them.
                if ((needleDataMask & (long)NeedleDataKind.FormFlags) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataFormFlags[i] = sourceRow.bufINeedleDataFormFlags[i];
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.FormFlagsL1) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataFormFlagsL1[i] = sourceRow.bufINeedleDataFormFlagsL1[i];
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.ShapeLineKeyLeft) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataShapeLineKeyLeft[i] = sourceRow.bufINeedleDataShapeLineKeyLeft[i];
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.ShapeLineKeyRight) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataShapeLineKeyRight[i] = sourceRow.bufINeedleDataShapeLineKeyRight[i];
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.ShapeLineKeyTop) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataShapeLineKeyTop[i] = sourceRow.bufINeedleDataShapeLineKeyTop[i];
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.ShapeLineKeyBottom) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataShapeLineKeyBottom[i] = sourceRow.bufINeedleDataShapeLineKeyBottom[i];
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.YarnArea) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataYarnArea[i] = sourceRow.bufINeedleDataYarnArea[i];
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.DesignVisualRow) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataDesignVisualRow[i] = sourceRow.bufINeedleDataDesignVisualRow[i];
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.Transparency) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataTransparency[i] = sourceRow.bufINeedleDataTransparency[i];
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.TransferBlocking) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataTransferBlocking[i] = sourceRow.bufINeedleDataTransferBlocking[i];
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.TechnicInsertion) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataTechnicInsertion[i] = sourceRow.bufINeedleDataTechnicInsertion[i];
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.SymbolId) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataSymbolId[i] = sourceRow.bufINeedleDataSymbolId[i];
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.SourceRow) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataSourceRow[i] = sourceRow.bufINeedleDataSourceRow[i];
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.SourceNeedle) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataSourceNeedle[i] = sourceRow.bufINeedleDataSourceNeedle[i];
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.Selection) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataSelection[i] = sourceRow.bufINeedleDataSelection[i];
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.NeedleAllocationAuxFront) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataNeedleAllocationAuxFront[i] = sourceRow.bufINeedleDataNeedleAllocationAuxFront[i];
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.NeedleAllocationAuxRear) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataNeedleAllocationAuxRear[i] = sourceRow.bufINeedleDataNeedleAllocationAuxRear[i];
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.ExpandFlags) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataExpandFlag[i] = sourceRow.bufINeedleDataExpandFlag[i];
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.NeedleRangeMarks) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataRangeMarks[i] = sourceRow.bufINeedleDataRangeMarks[i];
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.JacquardKey) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataJacquardKey[i] = sourceRow.bufINeedleDataJacquardKey[i];
                    }
                }
            }

            /// <summary>
            /// Copies all control data from the source row for all specified control data kinds.
            /// </summary>
            /// <param name="sourceRow"></param>
            internal void CopyControlData(SourceRowData sourceRow, ControlDataKind[] kindsToCopy)
            {
                // Looks up each kind by its int value in both arrays. A null source slot, meaning
                // default there, leaves the destination slot as it was, so the destination keeps
                // its own value for that kind.
                for (int i = 0; i < kindsToCopy.Length; i++)
                {
                    int idx = (int)kindsToCopy[i];
                    if (sourceRow.controlData[idx] != null)
                    {
                        // The destination stores the writable form of the source's data, and
                        // WriteRow later passes it to Set.
                        controlData[idx] = sourceRow.controlData[idx].GetWriteable();
                    }
                }
            }

            /// <summary>
            /// Sets the given control data.
            /// </summary>
            internal void SetControlData(ControlDataKind cdKind, IControlDataBaseRw data)
            {
                // No null check: passing null would make WriteRow skip this kind and leave the
                // stored row's value in place.
                int cdIdx = (int)cdKind;
                controlData[cdIdx] = data;
            }

            /// <summary>
            /// Gets/sets the row number.
            /// </summary>
            internal int RowNumber { get; set; }

            /// <summary>
            /// Gets/sets the row id.
            /// </summary>
            internal uint RowId { get; set; }
            /// <summary>
            /// Gets/sets the visual row number.
            /// </summary>
            internal int VisualRowNumber { get; set; }

            /// <summary>
            /// Copies the given needle data into the buffer of its kind.
            /// </summary>
            internal void SetNeedleData(NeedleDataKind ndKind, INeedleDataBase data)
            {
                // Replaces one kind's buffer from index 0 with the given data. It ignores the
                // mask, so the buffer must have been loaded by an earlier ReadRow that included
                // that kind, and a kind with no case here is ignored.
                switch (ndKind)
                {
                    case NeedleDataKind.NeedleAllocationFront:
                        bufINeedleDataNeedleAllocationFront.CopyFrom(0, data);
                        break;
                    case NeedleDataKind.NeedleAllocationRear:
                        bufINeedleDataNeedleAllocationRear.CopyFrom(0, data);
                        break;
                    case NeedleDataKind.NeedleActionFront:
                        bufINeedleDataNeedleActionFront.CopyFrom(0, data);
                        break;
                    case NeedleDataKind.NeedleActionRear:
                        bufINeedleDataNeedleActionRear.CopyFrom(0, data);
                        break;
                    case NeedleDataKind.ColorIndexFront:
                        bufINeedleDataColorIndexFront.CopyFrom(0, data);
                        break;
                    case NeedleDataKind.ColorIndexRear:
                        bufINeedleDataColorIndexRear.CopyFrom(0, data);
                        break;
                    case NeedleDataKind.KeKey:
                        bufINeedleDataKeKey.CopyFrom(0, data);
                        break;
                    case NeedleDataKind.StitchLengthIndexFront:
                        bufINeedleDataStitchLengthIndexFront.CopyFrom(0, data);
                        break;
                    case NeedleDataKind.StitchLengthIndexRear:
                        bufINeedleDataStitchLengthIndexRear.CopyFrom(0, data);
                        break;
                    case NeedleDataKind.StitchLengthSecondFront:
                        bufINeedleDataStitchLengthSecondFront.CopyFrom(0, data);
                        break;
                    case NeedleDataKind.StitchLengthSecondRear:
                        bufINeedleDataStitchLengthSecondRear.CopyFrom(0, data);
                        break;
                    case NeedleDataKind.KeOffsetX:
                        bufINeedleDataKeOffsetX.CopyFrom(0, data);
                        break;
                    case NeedleDataKind.KeOffsetY:
                        bufINeedleDataKeOffsetY.CopyFrom(0, data);
                        break;
                    case NeedleDataKind.FormModuleKey:
                        bufINeedleDataFormModuleKey.CopyFrom(0, data);
                        break;
                    case NeedleDataKind.FormModuleKeyL1:
                        bufINeedleDataFormModuleKeyL1.CopyFrom(0, data);
                        break;
                    case NeedleDataKind.FormFlags:
                        bufINeedleDataFormFlags.CopyFrom(0, data);
                        break;
                    case NeedleDataKind.FormFlagsL1:
                        bufINeedleDataFormFlagsL1.CopyFrom(0, data);
                        break;
                    case NeedleDataKind.ShapeLineKeyLeft:
                        bufINeedleDataShapeLineKeyLeft.CopyFrom(0, data);
                        break;
                    case NeedleDataKind.ShapeLineKeyRight:
                        bufINeedleDataShapeLineKeyRight.CopyFrom(0, data);
                        break;
                    case NeedleDataKind.ShapeLineKeyTop:
                        bufINeedleDataShapeLineKeyTop.CopyFrom(0, data);
                        break;
                    case NeedleDataKind.ShapeLineKeyBottom:
                        bufINeedleDataShapeLineKeyBottom.CopyFrom(0, data);
                        break;
                    case NeedleDataKind.YarnArea:
                        bufINeedleDataYarnArea.CopyFrom(0, data);
                        break;
                    case NeedleDataKind.DesignVisualRow:
                        bufINeedleDataDesignVisualRow.CopyFrom(0, data);
                        break;
                    case NeedleDataKind.Transparency:
                        bufINeedleDataTransparency.CopyFrom(0, data);
                        break;
                    case NeedleDataKind.TransferBlocking:
                        bufINeedleDataTransferBlocking.CopyFrom(0, data);
                        break;
                    case NeedleDataKind.TechnicInsertion:
                        bufINeedleDataTechnicInsertion.CopyFrom(0, data);
                        break;
                    case NeedleDataKind.SymbolId:
                        bufINeedleDataSymbolId.CopyFrom(0, data);
                        break;
                    case NeedleDataKind.SourceRow:
                        bufINeedleDataSourceRow.CopyFrom(0, data);
                        break;
                    case NeedleDataKind.SourceNeedle:
                        bufINeedleDataSourceNeedle.CopyFrom(0, data);
                        break;
                    case NeedleDataKind.Selection:
                        bufINeedleDataSelection.CopyFrom(0, data);
                        break;
                    case NeedleDataKind.NeedleAllocationAuxFront:
                        bufINeedleDataNeedleAllocationAuxFront.CopyFrom(0, data);
                        break;
                    case NeedleDataKind.NeedleAllocationAuxRear:
                        bufINeedleDataNeedleAllocationAuxRear.CopyFrom(0, data);
                        break;
                    case NeedleDataKind.ExpandFlags:
                        bufINeedleDataExpandFlag.CopyFrom(0, data);
                        break;
                    case NeedleDataKind.NeedleRangeMarks:
                        bufINeedleDataRangeMarks.CopyFrom(0, data);
                        break;
                    case NeedleDataKind.JacquardKey:
                        bufINeedleDataJacquardKey.CopyFrom(0, data);
                        break;
                }
            }

            /// <summary>
            /// Clears needle data.
            /// </summary>
            internal void ClearNeedleData(int leftCol, int rightCol)
            {
                // Empties columns leftCol..rightCol inclusive for every kind in the mask. Most
                // kinds use SetEmptyAt; color, stitch length index and key kinds are assigned
                // their Empty constant directly. A rightCol below leftCol clears nothing.
                if ((needleDataMask & (long)NeedleDataKind.NeedleAllocationFront) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataNeedleAllocationFront.SetEmptyAt(i);
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.NeedleAllocationRear) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataNeedleAllocationRear.SetEmptyAt(i);
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.NeedleActionFront) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataNeedleActionFront.SetEmptyAt(i);
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.NeedleActionRear) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataNeedleActionRear.SetEmptyAt(i);
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.ColorIndexFront) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        // Color index entries are reset by assigning Key16.Empty rather than
                        // through SetEmptyAt.
                        bufINeedleDataColorIndexFront[i] = Key16.Empty;
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.ColorIndexRear) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataColorIndexRear[i] = Key16.Empty;
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.KeKey) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        // The key kinds, KeKey and both form module keys, are reset with
                        // KeKey16.Empty.
                        bufINeedleDataKeKey[i] = KeKey16.Empty;
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.StitchLengthIndexFront) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataStitchLengthIndexFront[i] = Key16.Empty;
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.StitchLengthIndexRear) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataStitchLengthIndexRear[i] = Key16.Empty;
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.StitchLengthSecondFront) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataStitchLengthSecondFront.SetEmptyAt(i);
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.StitchLengthSecondRear) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataStitchLengthSecondRear.SetEmptyAt(i);
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.KeOffsetX) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataKeOffsetX.SetEmptyAt(i);
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.KeOffsetY) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataKeOffsetY.SetEmptyAt(i);
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.FormModuleKey) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataFormModuleKey[i] = KeKey16.Empty;
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.FormModuleKeyL1) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataFormModuleKeyL1[i] = KeKey16.Empty;
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.FormFlags) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        // Clearing the form flags here wipes any seeded flags in the range before
                        // span data is copied back in.
                        bufINeedleDataFormFlags.SetEmptyAt(i);
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.FormFlagsL1) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataFormFlagsL1.SetEmptyAt(i);
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.ShapeLineKeyLeft) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataShapeLineKeyLeft.SetEmptyAt(i);
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.ShapeLineKeyRight) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataShapeLineKeyRight.SetEmptyAt(i);
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.ShapeLineKeyTop) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataShapeLineKeyTop.SetEmptyAt(i);
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.ShapeLineKeyBottom) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataShapeLineKeyBottom.SetEmptyAt(i);
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.YarnArea) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataYarnArea.SetEmptyAt(i);
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.DesignVisualRow) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataDesignVisualRow.SetEmptyAt(i);
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.Transparency) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataTransparency.SetEmptyAt(i);
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.TransferBlocking) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataTransferBlocking.SetEmptyAt(i);
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.TechnicInsertion) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataTechnicInsertion.SetEmptyAt(i);
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.SymbolId) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataSymbolId.SetEmptyAt(i);
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.SourceRow) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataSourceRow.SetEmptyAt(i);
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.SourceNeedle) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataSourceNeedle.SetEmptyAt(i);
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.Selection) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataSelection.SetEmptyAt(i);
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.NeedleAllocationAuxFront) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataNeedleAllocationAuxFront.SetEmptyAt(i);
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.NeedleAllocationAuxRear) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataNeedleAllocationAuxRear.SetEmptyAt(i);
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.ExpandFlags) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataExpandFlag.SetEmptyAt(i);
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.NeedleRangeMarks) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataRangeMarks.SetEmptyAt(i);
                    }
                }
                if ((needleDataMask & (long)NeedleDataKind.JacquardKey) != 0)
                {
                    for (int i = leftCol; i <= rightCol; i++)
                    {
                        bufINeedleDataJacquardKey.SetEmptyAt(i);
                    }
                }
            }

            /// <summary>
            /// Retrieves all control data kinds.
            /// </summary>
            private static void Init()
            {
                // Runs once per type; later instances reuse the cached array. Enum.GetValues
                // returns the kinds sorted by value, which is the order ReadRow and WriteRow walk.
                if (allControlDataKinds != null) return;
                allControlDataKinds = ((ControlDataKind[])Enum.GetValues(typeof(ControlDataKind))).ToArray();
            }
        } // class DestinationRowData

        /// <summary>
        /// Data class for source rows (including new rows).
        /// This class is used to reduce the number of tread safe
        /// data accesses.
        /// </summary>
        private class SourceRowData
        {
            /// <summary>
            /// Read-only views loaded from the source row. Nothing here is written back;
            /// DestinationRowData copies from them into its own writable buffers.
            /// </summary>
            internal INeedleDataNeedleAllocationFront bufINeedleDataNeedleAllocationFront;
            internal INeedleDataNeedleAllocationRear bufINeedleDataNeedleAllocationRear;
            internal INeedleDataNeedleAction bufINeedleDataNeedleActionFront;
            internal INeedleDataNeedleAction bufINeedleDataNeedleActionRear;
            internal INeedleDataColorIndex bufINeedleDataColorIndexFront;
            internal INeedleDataColorIndex bufINeedleDataColorIndexRear;
            internal INeedleDataKeKey bufINeedleDataKeKey;
            internal INeedleDataStitchLengthIndex bufINeedleDataStitchLengthIndexFront;
            internal INeedleDataStitchLengthIndex bufINeedleDataStitchLengthIndexRear;
            internal INeedleDataStitchLengthSecond bufINeedleDataStitchLengthSecondFront;
            internal INeedleDataStitchLengthSecond bufINeedleDataStitchLengthSecondRear;
            internal INeedleDataKeOffsetX bufINeedleDataKeOffsetX;
            internal INeedleDataKeOffsetY bufINeedleDataKeOffsetY;
            internal INeedleDataFormModuleKey bufINeedleDataFormModuleKey;
            internal INeedleDataFormModuleKeyL1 bufINeedleDataFormModuleKeyL1;
            internal INeedleDataFormFlags bufINeedleDataFormFlags;
            internal INeedleDataFormFlagsL1 bufINeedleDataFormFlagsL1;
            internal INeedleDataShapeLineKeyLeft bufINeedleDataShapeLineKeyLeft;
            internal INeedleDataShapeLineKeyRight bufINeedleDataShapeLineKeyRight;
            internal INeedleDataShapeLineKeyTop bufINeedleDataShapeLineKeyTop;
            internal INeedleDataShapeLineKeyBottom bufINeedleDataShapeLineKeyBottom;
            internal INeedleDataYarnArea bufINeedleDataYarnArea;
            internal INeedleDataDesignVisualRow bufINeedleDataDesignVisualRow;
            internal INeedleDataTransparency bufINeedleDataTransparency;
            internal INeedleDataTransferBlocking bufINeedleDataTransferBlocking;
            internal INeedleDataTechnicInsertion bufINeedleDataTechnicInsertion;
            internal INeedleDataSymbolId bufINeedleDataSymbolId;
            internal INeedleDataSourceRow bufINeedleDataSourceRow;
            internal INeedleDataSourceNeedle bufINeedleDataSourceNeedle;
            internal INeedleDataSelection bufINeedleDataSelection;
            internal INeedleDataNeedleAllocationAuxFront bufINeedleDataNeedleAllocationAuxFront;
            internal INeedleDataNeedleAllocationAuxRear bufINeedleDataNeedleAllocationAuxRear;
            internal INeedleDataExpandFlag bufINeedleDataExpandFlag;
            internal INeedleDataRangeMarks bufINeedleDataRangeMarks;
            internal INeedleDataJacquardKey bufINeedleDataJacquardKey;

            /// <summary>
            /// Non-default control data of the source per kind, null where the row holds default.
            /// It is indexed like DestinationRowData.controlData, by enum order and by int value.
            /// </summary>
            internal IControlDataBase[] controlData;
            /// <summary>
            /// Shared cache of the kinds, separate from the one in DestinationRowData but filled
            /// the same way.
            /// </summary>
            static ControlDataKind[] allControlDataKinds;

            /// <summary>
            /// C'tor.
            /// </summary>
            internal SourceRowData()
            {
                // The kinds must be cached before the slot array is sized.
                Init();
                controlData = new IControlDataBase[allControlDataKinds.Length];
            }

            /// <summary>
            /// Reads the source row.
            /// </summary>
            /// <param name="sourceRow"></param>
            internal void ReadRow(IRowData sourceRow, long needleDataMask)
            {
                // A kind that is default in this row has its slot cleared, so no value is left
                // from a previous read.
                for (int i = 0; i < allControlDataKinds.Length; i++)
                {
                    ControlDataKind kind = allControlDataKinds[i];
                    if (!sourceRow.IsDefault(kind)) // only allocate buffer if the data isn't default.
                    {
                        controlData[i] = sourceRow.GetOrDefault(kind);
                    }
                    else
                    {
                        controlData[i] = null;
                    }
                }

                // Unlike the destination, this type does not store the mask. Callers must pass the
                // same mask the destination used, or a wider one, because CopyNeedleData reads
                // these fields according to the destination's mask; ExpandPatternFast passes -1 to
                // both.
                if ((needleDataMask & (long)NeedleDataKind.NeedleAllocationFront) != 0)
                {
                    bufINeedleDataNeedleAllocationFront =
                        sourceRow.GetOrDefault<INeedleDataNeedleAllocationFront>(NeedleDataKind.NeedleAllocationFront);
                }
                if ((needleDataMask & (long)NeedleDataKind.NeedleAllocationRear) != 0)
                {
                    bufINeedleDataNeedleAllocationRear =
                        sourceRow.GetOrDefault<INeedleDataNeedleAllocationRear>(NeedleDataKind.NeedleAllocationRear);
                }
                if ((needleDataMask & (long)NeedleDataKind.NeedleActionFront) != 0)
                {
                    bufINeedleDataNeedleActionFront = 
                        sourceRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
                }
                if ((needleDataMask & (long)NeedleDataKind.NeedleActionRear) != 0)
                {
                    bufINeedleDataNeedleActionRear =
                        sourceRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
                }
                if ((needleDataMask & (long)NeedleDataKind.ColorIndexFront) != 0)
                {
                    bufINeedleDataColorIndexFront =
                        sourceRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront);
                }
                if ((needleDataMask & (long)NeedleDataKind.ColorIndexRear) != 0)
                {
                    bufINeedleDataColorIndexRear =
                        sourceRow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear);
                }
                if ((needleDataMask & (long)NeedleDataKind.KeKey) != 0)
                {
                    bufINeedleDataKeKey =
                        sourceRow.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey);
                }
                if ((needleDataMask & (long)NeedleDataKind.StitchLengthIndexFront) != 0)
                {
                    bufINeedleDataStitchLengthIndexFront =
                        sourceRow.GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront);
                }
                if ((needleDataMask & (long)NeedleDataKind.StitchLengthIndexRear) != 0)
                {
                    bufINeedleDataStitchLengthIndexRear =
                        sourceRow.GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear);
                }
                if ((needleDataMask & (long)NeedleDataKind.StitchLengthSecondFront) != 0)
                {
                    bufINeedleDataStitchLengthSecondFront =
                        sourceRow.GetOrDefault<INeedleDataStitchLengthSecondFront>(NeedleDataKind.StitchLengthSecondFront);
                }
                if ((needleDataMask & (long)NeedleDataKind.StitchLengthSecondRear) != 0)
                {
                    bufINeedleDataStitchLengthSecondRear =
                       sourceRow.GetOrDefault<INeedleDataStitchLengthSecondRear>(NeedleDataKind.StitchLengthSecondRear);
                }
                if ((needleDataMask & (long)NeedleDataKind.KeOffsetX) != 0)
                {
                    bufINeedleDataKeOffsetX =
                        sourceRow.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX);
                }
                if ((needleDataMask & (long)NeedleDataKind.KeOffsetY) != 0)
                {
                    bufINeedleDataKeOffsetY =
                        sourceRow.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY);
                }
                if ((needleDataMask & (long)NeedleDataKind.FormModuleKey) != 0)
                {
                    bufINeedleDataFormModuleKey =
                        sourceRow.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey);
                }
                if ((needleDataMask & (long)NeedleDataKind.FormModuleKeyL1) != 0)
                {
                    bufINeedleDataFormModuleKeyL1 =
                        sourceRow.GetOrDefault<INeedleDataFormModuleKeyL1>(NeedleDataKind.FormModuleKeyL1);
                }
                if ((needleDataMask & (long)NeedleDataKind.FormFlags) != 0)
                {
                    bufINeedleDataFormFlags =
                        sourceRow.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags);
                }
                if ((needleDataMask & (long)NeedleDataKind.FormFlagsL1) != 0)
                {
                    bufINeedleDataFormFlagsL1 =
                        sourceRow.GetOrDefault<INeedleDataFormFlagsL1>(NeedleDataKind.FormFlagsL1);
                }
                if ((needleDataMask & (long)NeedleDataKind.ShapeLineKeyLeft) != 0)
                {
                    bufINeedleDataShapeLineKeyLeft =
                        sourceRow.GetOrDefault<INeedleDataShapeLineKeyLeft>(NeedleDataKind.ShapeLineKeyLeft);
                }
                if ((needleDataMask & (long)NeedleDataKind.ShapeLineKeyRight) != 0)
                {
                    bufINeedleDataShapeLineKeyRight =
                        sourceRow.GetOrDefault<INeedleDataShapeLineKeyRight>(NeedleDataKind.ShapeLineKeyRight);
                }
                if ((needleDataMask & (long)NeedleDataKind.ShapeLineKeyTop) != 0)
                {
                    bufINeedleDataShapeLineKeyTop =
                        sourceRow.GetOrDefault<INeedleDataShapeLineKeyTop>(NeedleDataKind.ShapeLineKeyTop);
                }
                if ((needleDataMask & (long)NeedleDataKind.ShapeLineKeyBottom) != 0)
                {
                    bufINeedleDataShapeLineKeyBottom =
                        sourceRow.GetOrDefault<INeedleDataShapeLineKeyBottom>(NeedleDataKind.ShapeLineKeyBottom);
                }
                if ((needleDataMask & (long)NeedleDataKind.YarnArea) != 0)
                {
                    bufINeedleDataYarnArea =
                        sourceRow.GetOrDefault<INeedleDataYarnArea>(NeedleDataKind.YarnArea);
                }
                if ((needleDataMask & (long)NeedleDataKind.DesignVisualRow) != 0)
                {
                    bufINeedleDataDesignVisualRow = 
                        sourceRow.GetOrDefault<INeedleDataDesignVisualRow>(NeedleDataKind.DesignVisualRow);
                }
                if ((needleDataMask & (long)NeedleDataKind.Transparency) != 0)
                {
                    bufINeedleDataTransparency =
                        sourceRow.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency);
                }
                if ((needleDataMask & (long)NeedleDataKind.TransferBlocking) != 0)
                {
                    bufINeedleDataTransferBlocking = 
                        sourceRow.GetOrDefault<INeedleDataTransferBlocking>(NeedleDataKind.TransferBlocking);
                }
                if ((needleDataMask & (long)NeedleDataKind.TechnicInsertion) != 0)
                {
                    bufINeedleDataTechnicInsertion =
                        sourceRow.GetOrDefault<INeedleDataTechnicInsertion>(NeedleDataKind.TechnicInsertion);
                }
                if ((needleDataMask & (long)NeedleDataKind.SymbolId) != 0)
                {
                    bufINeedleDataSymbolId =
                        sourceRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);
                }
                if ((needleDataMask & (long)NeedleDataKind.SourceRow) != 0)
                {
                    bufINeedleDataSourceRow =
                        sourceRow.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow);
                }
                if ((needleDataMask & (long)NeedleDataKind.SourceNeedle) != 0)
                {
                    bufINeedleDataSourceNeedle =
                        sourceRow.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle);
                }
                if ((needleDataMask & (long)NeedleDataKind.Selection) != 0)
                {
                    bufINeedleDataSelection =
                        sourceRow.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection);
                }
                if ((needleDataMask & (long)NeedleDataKind.NeedleAllocationAuxFront) != 0)
                {
                    bufINeedleDataNeedleAllocationAuxFront =
                        sourceRow.GetOrDefault<INeedleDataNeedleAllocationAuxFront>(NeedleDataKind.NeedleAllocationAuxFront);
                }
                if ((needleDataMask & (long)NeedleDataKind.NeedleAllocationAuxRear) != 0)
                {
                    bufINeedleDataNeedleAllocationAuxRear =
                        sourceRow.GetOrDefault<INeedleDataNeedleAllocationAuxRear>(NeedleDataKind.NeedleAllocationAuxRear);
                }
                if ((needleDataMask & (long)NeedleDataKind.ExpandFlags) != 0)
                {
                    bufINeedleDataExpandFlag =
                        sourceRow.GetOrDefault<INeedleDataExpandFlag>(NeedleDataKind.ExpandFlags);
                }
                if ((needleDataMask & (long)NeedleDataKind.NeedleRangeMarks) != 0)
                {
                    bufINeedleDataRangeMarks =
                        sourceRow.GetOrDefault<INeedleDataRangeMarks>(NeedleDataKind.NeedleRangeMarks);
                }
                if ((needleDataMask & (long)NeedleDataKind.JacquardKey) != 0)
                {
                    bufINeedleDataJacquardKey =
                        sourceRow.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey);
                }
            }

            /// <summary>
            /// Retrieves all control data kinds.
            /// </summary>
            private static void Init()
            {
                // Same lazy, one-time fill as in DestinationRowData.
                if (allControlDataKinds != null) return;
                allControlDataKinds = ((ControlDataKind[])Enum.GetValues(typeof(ControlDataKind))).ToArray();
            }
        } // class SourceRowData
    }
}
