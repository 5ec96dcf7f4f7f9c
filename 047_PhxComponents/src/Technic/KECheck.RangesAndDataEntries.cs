/*
 * Validates a knitting pattern's rows, ranges and control columns, and records every violation in
 * the shared kecErrorMessages dictionary keyed by message kind. The first violation of a kind
 * creates that kind's message with one pin position and one selection query. Later violations of
 * the same kind append to the existing message, so one kind collects all its locations. Each check
 * returns true when it recorded nothing and false once it reported at least one violation, and
 * keeps scanning after a failure so that every location is collected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Phx.Components.Infrastructure;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Business;
using Phx.Components.Technic.Messages;
using PinPositions = System.ValueTuple<uint?, uint, Phx.Components.Data.PatternData.State.ControlDataKind?>;

namespace Phx.Components.Technic
{
    public partial class KECheck : IKECheck
    {
        #region methods

        //checks that a search range contains at most one repeat range.
        private bool CheckRepeatAndSearchRanges(KeTile actKeTile, uint rowIdRepeatRow)
        {
            // With no search ranges or no repeat ranges there is nothing to compare, so the check
            // passes without reporting.
            if (actKeTile.SearchRowRanges == null || actKeTile.RepeatRowRanges == null)
            {
                return true; 
            }

            // Stays true unless at least one repeat range is reported; a failing search range does
            // not stop the remaining search ranges from being examined.
            bool success = true;
            //check for each Search Range all Repeat Ranges
            foreach (var searchRange in actKeTile.SearchRowRanges)
            {
                //Get all repeat Ranges in the search range.
                List<RepeatRowRange> repeatRowRanges = actKeTile.RepeatRowRanges.Where(a =>
                {
                    // Only repeat ranges whose symbol is one of these four ids are counted; ranges
                    // with any other symbol never take part in this check.
                    if (a.Symbol == (SymbolId)0x09C5 || a.Symbol == (SymbolId)0x09DB || a.Symbol == (SymbolId)0x09C4 || a.Symbol == (SymbolId)0x09C6)
                    {
                        // Containment is tested on column spans: the repeat range must start at or
                        // after the search range start.
                        if (a.Span.Start >= searchRange.Span.Start)
                        {
                            // Spans are end-exclusive, so a repeat range with Start 10 and Count 4
                            // ends at 14 and fits a search range with Start 8 and Count 8, which
                            // ends at 16.
                            if ((a.Span.Start + a.Span.Count) <= (searchRange.Span.Start + searchRange.Span.Count))
                            {
                                return true;
                            }
                        }
                    }
                    return false;
                }).ToList();

                // A single contained repeat range is allowed; only two or more cause reports.
                if (repeatRowRanges.Count > 1)
                {
                    // True when the contained ranges carry at least two distinct symbols. For
                    // example, symbols A, A, B form two groups and are reported as different
                    // repeat ranges, while A, A form one group and are reported as too many repeat
                    // ranges.
                    bool moreThan2Ranges = repeatRowRanges.GroupBy(a => a.Symbol).Count() > 1;
                    //if there is more than one repeat range in the search range, each of them is reported.
                    foreach (RepeatRowRange repeatRow in repeatRowRanges)
                    {
                        // Span indices are converted to column ids because pin positions and
                        // search queries work with ids rather than indices.
                        uint columnIdLeft = Module.StateData.GetColumnByIndex(repeatRow.Span.Start).ColumnId;
                        // Subtracting one gives the last column inside the span: Start 10 and
                        // Count 4 yields index 13.
                        uint columnIdRight = Module.StateData.GetColumnByIndex((repeatRow.Span.Start + repeatRow.Span.Count) -1).ColumnId;
             
                        if (moreThan2Ranges)
                        {
                            //repeat ranges with different symbols
                            PinPositions pp = new PinPositions(columnIdLeft, rowIdRepeatRow, null);
                            // The selection covers the repeat range's columns on the single row
                            // given by rowIdRepeatRow, and the pin sits at its left column.
                            string searchQ = searchSyntaxGenerator.SearchRectangleById(columnIdLeft, rowIdRepeatRow, columnIdRight, rowIdRepeatRow);

                            if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_DifferentRepeatRanges))
                            {
                                IEnumerable<PinPositions> pinpos = new List<PinPositions>() { pp };
                                List<string> queries = new List<string>() { searchQ };
                                kecErrorMessages[KECheckMessageKind.KEC_DifferentRepeatRanges] = new KEC_DifferentRepeatRangesMessage(Module.StateData, queries, pinpos);
                            }
                            else
                            {
                                kecErrorMessages[KECheckMessageKind.KEC_DifferentRepeatRanges].PinPositions.Add(pp);
                                kecErrorMessages[KECheckMessageKind.KEC_DifferentRepeatRanges].SelectionQueries.Add(searchQ);
                            }
                        }
                        else
                        {
                            PinPositions pp = new PinPositions(columnIdLeft, rowIdRepeatRow, null);
                            string searchQ = searchSyntaxGenerator.SearchRectangleById(columnIdLeft, rowIdRepeatRow, columnIdRight, rowIdRepeatRow);

                            if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_TooManyRepeatRanges))
                            {
                                IEnumerable<PinPositions> pinpos = new List<PinPositions>() { pp };
                                List<string> queries = new List<string>() { searchQ };
                                kecErrorMessages[KECheckMessageKind.KEC_TooManyRepeatRanges] = new KEC_TooManyRepeatRangesMessage(Module.StateData, queries, pinpos);
                            }
                            else
                            {
                                kecErrorMessages[KECheckMessageKind.KEC_TooManyRepeatRanges].PinPositions.Add(pp);
                                kecErrorMessages[KECheckMessageKind.KEC_TooManyRepeatRanges].SelectionQueries.Add(searchQ);
                            }
                        }
                        // Every contained range of a failing search range is reported, not only
                        // the surplus ones.
                        success = false;
                    }
                }
             
            }

            return success;
        }

        //check if on a row there is a knitting and a transfer or cast off action
        private bool CheckIfTransferAndKnittingOnSameRowValid()
        {
            // Runs the per-row test over every row across the full needle width, from index 0 to
            // NrOfNeedles - 1, and reports at most one position per row.
            bool returnValue = true;
            for (int rowIndex = 0; rowIndex < Module.StateData.NrOfRows; rowIndex++)
            {
                // errorPos is the needle index where the row first holds both kinds of action; it
                // is used only when the test fails.
                if (!CheckIfTransferAndKnittingOnSameRow(rowIndex,0, Module.StateData.NrOfNeedles - 1, out int errorPos))
                {
                    uint rowId = Module.StateData.GetRowByIndex(rowIndex).RowId;
                    // The pin marks the offending needle, while the selection query below selects
                    // the whole row.
                    uint columnId = Module.StateData.GetColumnByIndex(errorPos).ColumnId;
                    PinPositions pp = new PinPositions(columnId, rowId, null);
                    string searchQ = searchSyntaxGenerator.SearchRowById(rowId);
                    if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_KnittingAndTransferNeedleActionInSameRow))
                    {
                        IEnumerable<PinPositions> pinpos = new List<PinPositions>() { pp };
                        List<string> queries = new List<string>() { searchQ };
                        kecErrorMessages[KECheckMessageKind.KEC_KnittingAndTransferNeedleActionInSameRow] = new KEC_KnittingAndTransferNeedleActionInSameRowMessage(Module.StateData, queries, pinpos);
                    }
                    else
                    {
                        kecErrorMessages[KECheckMessageKind.KEC_KnittingAndTransferNeedleActionInSameRow].PinPositions.Add(pp);
                        kecErrorMessages[KECheckMessageKind.KEC_KnittingAndTransferNeedleActionInSameRow].SelectionQueries.Add(searchQ);
                    }
                    returnValue = false;
                }
            }

            return returnValue;
        }


        /// <summary>
        /// Scans the inclusive needle range fromPos..toPos of one row; fromPos and toPos must lie
        /// within the row's needle action buffers, because the arrays are indexed directly.
        /// </summary>
        private bool CheckIfTransferAndKnittingOnSameRow(int rowIndex, int fromPos, int toPos, out int errorPos)
        {
            bool returnValue = true;
            // Remains -1 when the row passes.
            errorPos = -1;
            IRowData rowData = Module.StateData.GetRowByIndex(rowIndex);

            
            // Front and rear actions are read from the row's internal buffers, indexed by needle
            // position.
            rowData.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out NeedleActionId[] naFrontCache);
            rowData.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out NeedleActionId[] naRearCache);

            // The flags accumulate across positions, so they need not coincide on one needle:
            // knitting at position 3 and a transfer at position 7 fail the row with errorPos 7.
            bool isKnitting = false;
            bool isTransfer = false;
            
            for (int pos = fromPos; pos <= toPos; pos++)
            {
                // Knitting is checked first. A needle that knits on one bed and transfers on the
                // other sets only the knitting flag, because the else branch is skipped.
                if (naFrontCache[pos].IsKnitting() || naRearCache[pos].IsKnitting())
                {
                    isKnitting = true;
                }
                else if (naFrontCache[pos].IsTransfer() || naRearCache[pos].IsTransfer() || naFrontCache[pos].IsCastOff() || naRearCache[pos].IsCastOff())
                {
                    isTransfer = true;
                }
                // The scan stops at the first position where both flags are set, which makes
                // errorPos the earliest position completing the pair.
                if (isKnitting & isTransfer)
                {
                    errorPos = pos;
                    returnValue = false;
                    // Later needles are not examined once the row has failed.
                    break;
                }
            }

            return returnValue;
        }

        //this function checks the needle action and color entries of a row for invalid data.
        private bool CheckValidDataEntries(uint rowId, SymbolId[] symbolIdCache, NeedleActionId[] naFrontCache, NeedleActionId[] naRearCache, Key16[] ciFrontCache, Key16[] ciRearCache)
        {
            // The three caches must be at least as long as symbolIdCache, since all of them are
            // indexed by the same position i.
            bool returnsValue = true;
            for (int i = 0; i < symbolIdCache.Length; i++)
            {
                // A non-zero symbol id marks a position defined by a symbol; such a position must
                // carry no needle action on either bed.
                if (symbolIdCache[i] != 0)
                {
                    // Any non-zero front or rear needle action next to a symbol is reported as an
                    // invalid data entry at that single point.
                    if (naFrontCache[i] != 0 || naRearCache[i] != 0 )
                    {
                        uint columnId = Module.StateData.GetColumnByIndex(i).ColumnId;
                        // The query selects just the one column and row cell.
                        string searchQ = searchSyntaxGenerator.SearchPointById(columnId, rowId);
                        PinPositions pp = new PinPositions(columnId, rowId, null);
                        if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_InvalidDataEntries))
                        {
                            IEnumerable<PinPositions> pinpos = new List<PinPositions>() { pp };
                            List<string> queries = new List<string>() { searchQ };
                            kecErrorMessages[KECheckMessageKind.KEC_InvalidDataEntries] = new KEC_InvalidDataEntriesMessage(Module.StateData, queries, pinpos);
                        }
                        else
                        {
                            kecErrorMessages[KECheckMessageKind.KEC_InvalidDataEntries].SelectionQueries.Add(searchQ);
                        }
                        returnsValue = false;
                    }

                }

                if (false /* naFrontCache[i] == NeedleActionId.Manu: other version */ && ciFrontCache[i].Key != 0)
                {
                    if (ciFrontCache[i].GetTableColorType() != TableColorTypes.DefinitionColor)
                    {
                        uint columnId = Module.StateData.GetColumnByIndex(i).ColumnId;
                        string searchQ = searchSyntaxGenerator.SearchPointById(columnId, rowId);
                        PinPositions pp = new PinPositions(columnId, rowId, null);
                        if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_InvalidColorEntry))
                        {
                            IEnumerable<PinPositions> pinpos = new List<PinPositions>() { pp };
                            List<string> queries = new List<string>() { searchQ };
                            kecErrorMessages[KECheckMessageKind.KEC_InvalidColorEntry] = new KEC_InvalidColorEntryMessage(Module.StateData, queries, pinpos);
                        }
                        else
                        {
                            kecErrorMessages[KECheckMessageKind.KEC_InvalidColorEntry].SelectionQueries.Add(searchQ);
                        }
                        returnsValue = false;
                    }
                }
                if (false /* naRearCache[i] == NeedleActionId.Manu: other version */ && ciRearCache[i].Key != 0)
                {
                    if (ciRearCache[i].GetTableColorType() != TableColorTypes.DefinitionColor)
                    {
                        uint columnId = Module.StateData.GetColumnByIndex(i).ColumnId;
                        string searchQ = searchSyntaxGenerator.SearchPointById(columnId, rowId);
                        PinPositions pp = new PinPositions(columnId, rowId, null);
                        if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_InvalidColorEntry))
                        {
                            IEnumerable<PinPositions> pinpos = new List<PinPositions>() { pp };
                            List<string> queries = new List<string>() { searchQ };
                            kecErrorMessages[KECheckMessageKind.KEC_InvalidColorEntry] = new KEC_InvalidColorEntryMessage(Module.StateData, queries, pinpos);
                        }
                        else
                        {
                            kecErrorMessages[KECheckMessageKind.KEC_InvalidColorEntry].SelectionQueries.Add(searchQ);
                        }
                        returnsValue = false;
                    }
                }
            }

            return returnsValue;
        }

        //this function checks if there is a row with knittingsystem 102, with data. In an S0 the only thing which can be defined in a row is the tagging.
        private bool CheckS0Rows(int fromRowIndex, int toRowIndex, int fromPos, int toPos)
        {
            // Stays true unless a row in the range is reported.
            bool returnsValue = true;
            // Both row bounds are inclusive.
            for (int rowIndex = fromRowIndex; rowIndex <= toRowIndex; rowIndex++)
            {
                IRowData row = Module.StateData.GetRowByIndex(rowIndex);
                if (false /* row.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem).KnittingSystemInstruction == IControlDataEnums.KnittingSystem.Transfer: other version */)
                {
                    row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out NeedleActionId[] naFrontCache);
                    row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out NeedleActionId[] naRearCache);
                    row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out Key16[] ciCache);

                    for (int pos = fromPos; pos <= toPos; pos++)
                    {
                        if (!naFrontCache[pos].IsEmptyOrNANot() && !naFrontCache[pos].IsDontCare() || !naRearCache[pos].IsEmptyOrNANot() && !naRearCache[pos].IsDontCare() || ciCache[pos].Key != 0)
                        {
                            uint columnId = Module.StateData.GetColumnByIndex(pos).ColumnId;
                            PinPositions pp = new PinPositions(null, row.RowId, ControlDataKind.KnittingSystem);
                            string searchQ = searchSyntaxGenerator.SearchPointById(columnId, row.RowId);
                            if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_S0RowContainsData))
                            {
                                IEnumerable<PinPositions> pinpos = new List<PinPositions>() { pp };
                                List<string> queries = new List<string>() { searchQ };
                                kecErrorMessages[KECheckMessageKind.KEC_S0RowContainsData] = new KEC_S0RowContainsDataMessage(Module.StateData, queries, pinpos);
                            }
                            else
                            {
                                if (kecErrorMessages[KECheckMessageKind.KEC_S0RowContainsData].PinPositions.All((a => a.Item2 != row.RowId)))
                                {
                                    kecErrorMessages[KECheckMessageKind.KEC_S0RowContainsData].PinPositions.Add(pp);
                                }
                                kecErrorMessages[KECheckMessageKind.KEC_S0RowContainsData].SelectionQueries.Add(searchQ);
                            }
                            returnsValue = false;
                        }
                    }
                }
            }

            return returnsValue;
        }

        //this function checks if there is data in the control columns, which were supposed to be cleared during converting.
        private bool CheckControlDataForValidEntries(IRowData fromRow, IRowData toRow)
        {
            // Stays true unless some control entry is reported.
            bool returnsValue = true;
            IRowData actRow = fromRow;
            _ = Module.StateData.GetColumnByIndex(0).ColumnId;

            // The set of control data kinds is fetched once and reused for every row.
            List<ControlDataKind> cltemp = Module.StateData.GetAllKindsOfControlData.ToList();
            // other version: cltemp.Remove(ControlDataKind.Unknown);
            var controlData = cltemp.ToArray();
            // Walks forward from fromRow through GetNextRow and stops before toRow, so toRow
            // itself is never examined. If toRow is not reached, the walk continues until
            // GetNextRow returns null, and a null fromRow skips the loop entirely.
            for (;actRow != null && actRow != toRow; actRow = ((IStateDataBase)Module.StateData).GetNextRow(actRow))
            {
                foreach (ControlDataKind controlDataKind in controlData)
                {
                    // An entry whose IsAuto flag is set counts as invalid control data; every kind
                    // in the row is tested, so one row can yield several reports.
                    if (actRow.GetOrDefault<IControlDataBase>(controlDataKind).IsAuto)
                    {
                        // The column part is null and the control data kind is given instead, so
                        // the pin points at that row's control column rather than at a needle.
                        PinPositions pp = new PinPositions(null, actRow.RowId, controlDataKind);
                        // The whole row is selected, and a row with several flagged kinds adds the
                        // same row query more than once.
                        string searchQ = searchSyntaxGenerator.SearchRowById(actRow.RowId);
                        if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_InvalidDataInControlColumn))
                        {
                            IEnumerable<PinPositions> pinpos = new List<PinPositions>() { pp };
                            List<string> queries = new List<string>() { searchQ };
                            kecErrorMessages[KECheckMessageKind.KEC_InvalidDataInControlColumn] = new KEC_InvalidDataInControlColumnMessage(Module.StateData, queries, pinpos);
                        }
                        else
                        {
                            kecErrorMessages[KECheckMessageKind.KEC_InvalidDataInControlColumn].PinPositions.Add(pp);
                            kecErrorMessages[KECheckMessageKind.KEC_InvalidDataInControlColumn].SelectionQueries.Add(searchQ);
                        }
                        // Scanning continues after a failure so all flagged rows and kinds are
                        // collected.
                        returnsValue = false;
                    }
                }
            }

            // True only when no row in the walked range had a flagged control entry.
            return returnsValue;
        }
        #endregion methods
    }
}
