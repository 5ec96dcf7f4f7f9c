/*
 * Validates a knitting pattern's rows, grouped by visual row number, and collects the problems it
 * finds. Row-level findings go into the shared kecErrorMessages dictionary: the first occurrence
 * of a kind creates its message, and later ones add a pin position and a selection query to it.
 * Per-needle findings go through AdjustSelectionSpanOfMessage, with a span carried through the
 * needle loop. Each check keeps scanning after a failure and returns false if anything was found,
 * so one run reports every problem. SetConnectionMetaData sets Module.MetaData.HasConnections,
 * which the design-row and repetition checks read, so it has to run before them.
 */
using System.Collections.Generic;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;
using System.Diagnostics.CodeAnalysis;

namespace Phx.Components.Technic
{
    public partial class KECheck : IKECheck
    {
        /// <summary>
        /// For every visual row this requires exactly one design row. The design row must hold at
        /// least one real symbol. The first technical row after it must knit under every design
        /// symbol. The first knit row after it must have the same rear racking. No technical row
        /// may carry design symbols.
        /// </summary>
        private bool CheckDesignRowsInVisualRow()
        {
            var retVal = true;
            // Row-level messages are pinned to the column at index 0, so this assumes the state
            // data has at least one column.
            var firstColumnId = Module.StateData.GetColumnByIndex(0).ColumnId;

            // Each group holds at least one row, which is why visualRow.First() below cannot fail;
            // ToList fixes the groups before iteration.
            foreach (var visualRow in Module.StateData.Rows.GroupBy(a => a.VisualRowNumber).ToList())
            {
                var designRowsCount = 0;
                var technicalRowsCount = 0;
                var knitRowCount = 0;
                // designRow and designRowValues hold the last design row met so far in this group.
                // Technical rows are compared with it only when the design row comes earlier in
                // the enumeration order.
                IRowData designRow = null;
                SymbolId[]? designRowValues = null;

                foreach (var rowData in visualRow)
                {
                    if (rowData.IsDesignRow)
                    {
                        designRow = rowData;
                        designRowsCount++;
                        // The bool returned by TryGetInternalBuffer is not checked; the buffer it
                        // hands out is used directly.
                        rowData.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).TryGetInternalBuffer(out designRowValues);
                        // A cell counts as empty when its symbol is 0 or Transparent. All returns
                        // true on a zero-length buffer, so such a row is flagged as well.
                        if (designRowValues.All(a => (ushort)a == 0 || a == SymbolId.Transparent))
                        {
                            var pinPos = (firstColumnId, rowData.RowId, null as ControlDataKind?);
                            var selectionQuery = searchSyntaxGenerator.SearchRowById(rowData.RowId);

                            // The first empty design row creates the message; later ones only add
                            // their pin and query to it. The other row-level messages below follow
                            // the same pattern.
                            if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_DesignRowWithoutValidSymbols))
                            {
                                var pinPositions = new List<(uint? columnId, uint rowId, ControlDataKind? controlDataKind)>() { pinPos };
                                var selectionQueries = new List<string>() { selectionQuery };
                                kecErrorMessages[KECheckMessageKind.KEC_DesignRowWithoutValidSymbols] = new KEC_DesignRowWithoutValidSymbolsMessage(Module.StateData, selectionQueries, pinPositions);
                            }
                            else
                            {
                                kecErrorMessages[KECheckMessageKind.KEC_DesignRowWithoutValidSymbols].PinPositions.Add(pinPos);
                                kecErrorMessages[KECheckMessageKind.KEC_DesignRowWithoutValidSymbols].SelectionQueries.Add(selectionQuery);
                            }

                            retVal = false;
                        }
                    }
                    else if (rowData.IsTechnicalRow)
                    {
                        technicalRowsCount++;

                        if (rowData.IsKnitRow)
                        {
                            knitRowCount++;
                        }

                        rowData.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).TryGetInternalBuffer(out SymbolId[]? technicalRowValues);
                        // Only the first technical row of the group is compared cell by cell with
                        // the design row, and only after a design row has been seen.
                        if (technicalRowsCount == 1 && designRowValues != null)
                        {
                            //Get front needle actions
                            rowData.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out NeedleActionId[]? actionFrontValues);

                            //Get rear needle actions
                            rowData.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out NeedleActionId[]? actionRearValues);

                            // The span is local to this row. It is passed by ref so that a run of
                            // adjacent faulty needles can be carried from one iteration to the
                            // next.
                            var designSelectionSpan = PhxSpan<int>.Empty;
                            for (var i = 0; i < designRowValues.Length; i++)
                            {
                                var separateError = false;
                                // A cell is flagged when the design row has a real symbol but
                                // nothing is knit below it. That is the case when the technical
                                // symbol is 0 or a transparent connection and both needle actions
                                // are OutsideForm or 0. Example: design symbol set, technical
                                // symbol 0, front action 0 and rear action OutsideForm gives an
                                // error.
                                if ((ushort)designRowValues[i] != 0 && designRowValues[i] != SymbolId.Transparent)
                                {
                                    if ((ushort)technicalRowValues[i] == 0 || technicalRowValues[i] == SymbolId.TransparentConnection || technicalRowValues[i] == SymbolId.TransparentConnectionDummy)
                                    {
                                        if (actionFrontValues[i] == NeedleActionId.OutsideForm || (byte)actionFrontValues[i] == 0)
                                        {
                                            if (actionRearValues[i] == NeedleActionId.OutsideForm || (byte)actionRearValues[i] == 0)
                                            {
                                                separateError = true;
                                                retVal = false;
                                            }
                                        }
                                    }
                                }
                                // The helper is called on an error cell and also on every cell
                                // while the span is non-empty. This way it sees the first clean
                                // cell after a run, as well as the last index passed in.
                                if (separateError || designSelectionSpan != PhxSpan<int>.Empty)
                                {
                                    AdjustSelectionSpanOfMessage(ref designSelectionSpan, designRowValues.Length - 1, i, rowData.RowId, separateError, new KEC_DesignRowOnlyTransparentValidMessage(Module.StateData, Array.Empty<string>(), null));
                                }
                            }
                        }

                        // Racking is compared only for the first knit row of the group, and only
                        // when a design row was seen before it.
                        if (rowData.IsKnitRow && knitRowCount == 1 && designRow != null)
                        { //Check if racking of design and technic row is equal
                            var designRackingValue = designRow.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue);
                            var technicRackingValue = rowData.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue);
                            
                            // A design row with no rear racking value skips the comparison. The
                            // technical row's value may be null, though.
                            if (designRackingValue.Value != null)
                            {
                                // Both values are compared as int?, so a technical row without a
                                // value against a design value of 2 counts as different.
                                if ((int?)designRackingValue.Value != (int?)technicRackingValue.Value)
                                {
                                    // The pin has no column; it points at the racking control
                                    // field of the technical row.
                                    var pinPos = (columnId: default(uint?), rowId: rowData.RowId, controlDataKind: new ControlDataKind?(ControlDataKind.RackingRearValue));
                                    // The selection covers both the design row and the technical
                                    // row that disagree.
                                    var selectionQuery = searchSyntaxGenerator.SearchRowsById(designRow.RowId, rowData.RowId);

                                    if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_DifferentRacking))
                                    {
                                        var pinPositions = new List<(uint? columnId, uint rowId, ControlDataKind? controlDataKind)>() { pinPos };
                                        var selectionQueries = new List<string>() { selectionQuery };
                                        kecErrorMessages[KECheckMessageKind.KEC_DifferentRacking] = new KEC_DifferentRackingMessage(Module.StateData, selectionQueries, pinPositions);
                                    }
                                    else
                                    {
                                        kecErrorMessages[KECheckMessageKind.KEC_DifferentRacking].PinPositions.Add(pinPos);
                                        kecErrorMessages[KECheckMessageKind.KEC_DifferentRacking].SelectionQueries.Add(selectionQuery);
                                    }
                                    retVal = false;
                                }
                            }
                        }

                        // Every technical row, not only the first, is scanned for symbols that do
                        // not belong in a technical row.
                        var selecetionSpan = PhxSpan<int>.Empty;
                        for (var i = 0; i < technicalRowValues.Length; i++)
                        {
                            var separateError = false;
                            // Symbol 0 and Dummy are always allowed. The three connection symbols
                            // are allowed only when the pattern has connections, so a
                            // VerticalConnection with HasConnections false is flagged. Any other
                            // non-zero symbol is always flagged.
                            if ((ushort)technicalRowValues[i] != 0 && technicalRowValues[i] != SymbolId.Dummy)
                            {
                                if ((technicalRowValues[i] != SymbolId.TransparentConnection && technicalRowValues[i] != SymbolId.TransparentConnectionDummy && technicalRowValues[i] != SymbolId.VerticalConnection) || !Module.MetaData.HasConnections)
                                {
                                    separateError = true;
                                    retVal = false;
                                }
                            }
                            if (separateError || selecetionSpan != PhxSpan<int>.Empty)
                            {
                                AdjustSelectionSpanOfMessage(ref selecetionSpan, technicalRowValues.Length - 1, i, rowData.RowId, separateError, new KEC_DesignSymbolInTechnicRowMessage(Module.StateData, Array.Empty<string>(), null));
                            }
                        }
                    }
                }

                // A visual row with no design row is pinned at its first row.
                if (designRowsCount == 0)
                {
                    var rowId = visualRow.First().RowId;
                    var selectionQuery = searchSyntaxGenerator.SearchRowById(rowId);

                    var pinPos = (firstColumnId, rowId, null as ControlDataKind?);
                    if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_NoDesignRowInVisualRow))
                    {
                        var pinPositions = new List<(uint? columnId, uint rowId, ControlDataKind? controlDataKind)>() { pinPos };
                        var selectionQueries = new List<string>() { selectionQuery };
                        kecErrorMessages[KECheckMessageKind.KEC_NoDesignRowInVisualRow] = new KEC_NoDesignRowInVisualRowMessage(Module.StateData, selectionQueries, pinPositions);
                    }
                    else
                    {
                        kecErrorMessages[KECheckMessageKind.KEC_NoDesignRowInVisualRow].PinPositions.Add(pinPos);
                        kecErrorMessages[KECheckMessageKind.KEC_NoDesignRowInVisualRow].SelectionQueries.Add(selectionQuery);
                    }

                    retVal = false;
                }
                // With several design rows the group is also reported at its first row, and not at
                // each extra design row.
                if (designRowsCount > 1)
                {
                    var rowId = visualRow.First().RowId;
                    var selectionQuery = searchSyntaxGenerator.SearchRowById(rowId);

                    var pinPos = (firstColumnId, rowId, null as ControlDataKind?);
                    if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_MultiDesignRowInVisualRow))
                    {
                        var pinPositions = new List<(uint? columnId, uint rowId, ControlDataKind? controlDataKind)>() { pinPos };
                        var selectionQueries = new List<string>() { selectionQuery };
                        kecErrorMessages[KECheckMessageKind.KEC_MultiDesignRowInVisualRow] = new KEC_MultiDesignRowInVisualRowMessage(Module.StateData, selectionQueries, pinPositions);
                    }
                    else
                    {
                        kecErrorMessages[KECheckMessageKind.KEC_MultiDesignRowInVisualRow].PinPositions.Add(pinPos);
                        kecErrorMessages[KECheckMessageKind.KEC_MultiDesignRowInVisualRow].SelectionQueries.Add(selectionQuery);
                    }
                    retVal = false;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Every visual row needs at least one technic row; search, repeat and attribute rows also
        /// count for this presence check. When doCheckDefinitionColorWithUseOfConnectionSymbol is
        /// set, plain technical rows are also checked so that definition colours and connection
        /// symbols occur only together.
        /// </summary>
        private bool CheckTechnicRowsInVisualRow()
        {
            var retVal = true;
            uint firstColumnId = Module.StateData.GetColumnByIndex(0).ColumnId;

            foreach (var visualRows in Module.StateData.Rows.GroupBy(a => a.VisualRowNumber).ToList())
            {
                int technicalRowsCount = 0;

                foreach (var rowData in visualRows)
                {
                    // The order matters: the presence count includes all four row kinds, but the
                    // colour check below excludes the search, repeat and attribute rows again.
                    if (rowData.IsTechnicalRow || rowData.IsSearchRow() || rowData.IsRepeatRow() || rowData.IsAttributeRow())
                    {
                        technicalRowsCount++;

                        if (doCheckDefinitionColorWithUseOfConnectionSymbol && !rowData.IsSearchRow() && !rowData.IsRepeatRow() && !rowData.IsAttributeRow())
                        {
                            rowData.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out Key16[]? colorValues);
                            rowData.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).TryGetInternalBuffer(out SymbolId[]? symbolValues);
                            // There are two independent spans, one per message kind, so runs of
                            // the two faults are tracked and reported separately in the same loop.
                            var selecetionSpan = PhxSpan<int>.Empty;
                            var selecetionSpan2 = PhxSpan<int>.Empty;
                            // The loop runs over the symbol buffer's length and indexes the colour
                            // buffer with the same index, so both buffers must be at least that
                            // long.
                            for (var i = 0; i < symbolValues.Length; i++)
                            {
                                var separateError = false;
                                // Colour key 0 means no colour and skips both tests. A definition
                                // colour must sit on one of the three connection symbols.
                                if (colorValues[i].Key != 0 && colorValues[i].GetTableColorType() == TableColorTypes.DefinitionColor)
                                {
                                    if ((symbolValues[i] != SymbolId.TransparentConnection && symbolValues[i] != SymbolId.TransparentConnectionDummy && symbolValues[i] != SymbolId.VerticalConnection))
                                    {
                                        separateError = true;
                                        retVal = false;
                                    }
                                }
                                if (separateError || selecetionSpan != PhxSpan<int>.Empty)
                                {
                                    AdjustSelectionSpanOfMessage(ref selecetionSpan, symbolValues.Length - 1, i, rowData.RowId, separateError, new KEC_DefinitionColorWithoutConnectionSymbolFoundMessage(Module.StateData, Array.Empty<string>(), null));
                                }

                                var separateError2 = false;
                                // The reverse rule: a connection symbol under any other non-zero
                                // colour is flagged.
                                if (colorValues[i].Key != 0 && colorValues[i].GetTableColorType() != TableColorTypes.DefinitionColor)
                                {
                                    if (symbolValues[i] == SymbolId.TransparentConnection || symbolValues[i] == SymbolId.TransparentConnectionDummy || symbolValues[i] == SymbolId.VerticalConnection)
                                    {
                                        separateError2 = true;
                                        retVal = false;
                                    }
                                }
                                if (separateError2 || selecetionSpan2 != PhxSpan<int>.Empty)
                                {
                                    AdjustSelectionSpanOfMessage(ref selecetionSpan2, symbolValues.Length - 1, i, rowData.RowId, separateError2, new KEC_ConnectionSymbolWithoutDefinitionColorFoundMessage(Module.StateData, Array.Empty<string>(), null));
                                }
                            }
                        }
                    }
                }

                // No technic row of any counted kind in the group gives one message entry, pinned
                // at the group's first row.
                if (technicalRowsCount == 0)
                {
                    var rowData = visualRows.First();

                    var pinPos = (firstColumnId, rowData.RowId, null as ControlDataKind?);
                    var selectionQuery = searchSyntaxGenerator.SearchRowById(rowData.RowId);

                    if (!kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_NoTechnicRowInVisualRow))
                    {
                        var pinPositions = new List<(uint? columnId, uint rowId, ControlDataKind? controlDataKind)>() { pinPos };
                        var selectionQueries = new List<string>() { selectionQuery };
                        kecErrorMessages[KECheckMessageKind.KEC_NoTechnicRowInVisualRow] = new KEC_NoTechnicRowInVisualRowMessage(Module.StateData, selectionQueries, pinPositions);
                    }
                    else
                    {
                        kecErrorMessages[KECheckMessageKind.KEC_NoTechnicRowInVisualRow].PinPositions.Add(pinPos);
                        kecErrorMessages[KECheckMessageKind.KEC_NoTechnicRowInVisualRow].SelectionQueries.Add(selectionQuery);
                    }
                    retVal = false;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Checks the repetition range marks in rowsToCheck. It also sets
        /// Module.MetaData.IsRepetition as a side effect, so callers reading that flag depend on
        /// this having run.
        /// </summary>
        private bool CheckRepetitionElement(IReadOnlyList<IRowData> rowsToCheck)
        {
            var retvalue = true;

            // Gathers every range-mark value used in rows that carry range-mark data. The value 0
            // is removed below, so IsRepetition becomes true only when some non-zero mark occurs.
            var occuringNeedleRangeMarks = rowsToCheck.Where(a => a.UsedNeedleData.Contains(NeedleDataKind.NeedleRangeMarks)).Select(a => a.GetOrDefault<INeedleDataRangeMarks>(NeedleDataKind.NeedleRangeMarks)).SelectMany(a => a.Occurrences).ToHashSet();
            occuringNeedleRangeMarks.Remove(0);
            // The flag is set before validation; it is set back to false below only when the
            // non-connection path finds invalid repetitions.
            Module.MetaData.IsRepetition = occuringNeedleRangeMarks.Any();
            if (Module.MetaData.IsRepetition)
            {
                // With connections the marks are validated here. Without connections the work is
                // handed to IPatternElementRepetition.
                if (Module.MetaData.HasConnections)
                {
                    // These are sentinel values. They are only used once rangeMarksCoordinates is
                    // non-empty, which the Any check below guarantees.
                    var minRepetitionElementXcoordinate = int.MaxValue;
                    var maxRepetitionElementXcoordinate = int.MinValue;

                    // Holds the last design row in rowsToCheck; only that row is checked for
                    // symbols under the marks.
                    IRowData repeatDesignRow = null;

                    // The coordinates store the needle index and the row's RowIndex, not its
                    // RowId.
                    var rangeMarksCoordinates = new List<Position<int>>(); // x,y
                    foreach (var rowData in rowsToCheck)
                    {
                        rowData.GetOrDefault<INeedleDataRangeMarks>(NeedleDataKind.NeedleRangeMarks).TryGetInternalBuffer(out NeedleRangeMark[]? needleRangeMarks);

                        if (rowData.IsDesignRow)
                        {
                            repeatDesignRow = rowData;
                        }

                        var selecetionSpan = PhxSpan<int>.Empty;
                        // The loop runs over NrOfNeedles and indexes the mark buffer directly, so
                        // the buffer must be at least that long.
                        for (int i = 0; i < Module.StateData.NrOfNeedles; i++)
                        {
                            var separateError = false;
                            // Only the repeat marks are valid here (another version's RepeatElement:
                            // RepeatRange1/RepeatRange2, which PatternElementRepetition reads as the
                            // repetition's marks). Any other non-zero mark is reported.
                            if (needleRangeMarks[i] is NeedleRangeMark.RepeatRange1 or NeedleRangeMark.RepeatRange2)
                            {
                                //   determine repetition element
                                minRepetitionElementXcoordinate = Math.Min(minRepetitionElementXcoordinate, i);
                                // min and max span all rows, so the repetition element's width is
                                // the widest extent of repeat marks anywhere.
                                maxRepetitionElementXcoordinate = Math.Max(maxRepetitionElementXcoordinate, i);
                                rangeMarksCoordinates.Add(new Position<int>(i, rowData.RowIndex));
                            }
                            else
                            {
                                // Any other non-zero mark, inside or outside the element, is
                                // reported as invalid.
                                if ((byte)needleRangeMarks[i] != 0)
                                {
                                    separateError = true;
                                    retvalue = false;
                                }
                            }
                            if (separateError || selecetionSpan != PhxSpan<int>.Empty)
                            {
                                AdjustSelectionSpanOfMessage(ref selecetionSpan, Module.StateData.NrOfNeedles - 1, i, rowData.RowId, separateError, new KEC_InvalidNeedleRangeMarksFoundMessage(Module.StateData, Array.Empty<string>(), null));
                            }
                        }
                    }

                    // Pattern element has to be rectangle
                    if (rangeMarksCoordinates.Any())
                    {
                        // Every row in rowsToCheck must carry a repeat mark on every needle from
                        // min to max. Example: with marks on needles 3 to 5 in row 0 and 3 to 4 in
                        // row 1, needle 5 of row 1 is flagged. A row with no marks at all is
                        // flagged across the whole range.
                        foreach (var rowData in rowsToCheck)
                        {
                            var selecetionSpan = PhxSpan<int>.Empty;
                            for (var i = minRepetitionElementXcoordinate; i <= maxRepetitionElementXcoordinate; i++)
                            {
                                var separateError = false;
                                // Contains on the list is a linear search, so this costs rows
                                // times width times the number of marks.
                                if (!rangeMarksCoordinates.Contains(new Position<int>(i, rowData.RowIndex)))
                                {
                                    separateError = true;
                                    retvalue = false;
                                }
                                if (separateError || selecetionSpan != PhxSpan<int>.Empty)
                                {
                                    // The last index passed is max, because this loop ends there
                                    // and not at the last needle.
                                    AdjustSelectionSpanOfMessage(ref selecetionSpan, maxRepetitionElementXcoordinate, i, rowData.RowId, separateError, new KEC_InvalidNeedleRangeMarkOrientationMessage(Module.StateData, Array.Empty<string>(), null));
                                }
                            }
                        }

                        //// Repetition element has to be in design row
                        if (repeatDesignRow != null)
                        {
                            // The TryGetInternalBuffer result is not checked here either; symbol 0
                            // below means no symbol.
                            repeatDesignRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).TryGetInternalBuffer(out SymbolId[] symbolIdValues);
                            var selecetionSpan = PhxSpan<int>.Empty;
                            for (var i = minRepetitionElementXcoordinate; i <= maxRepetitionElementXcoordinate; i++)
                            {
                                var separateError = false;
                                // A needle that lies inside the element and is marked in the
                                // design row must have a symbol there.
                                if (rangeMarksCoordinates.Contains(new Position<int>(i, repeatDesignRow.RowIndex)) && (ushort)symbolIdValues[i] == 0)
                                {
                                    separateError = true;
                                    retvalue = false;
                                }
                                if (separateError || selecetionSpan != PhxSpan<int>.Empty)
                                {
                                    AdjustSelectionSpanOfMessage(ref selecetionSpan, maxRepetitionElementXcoordinate, i, repeatDesignRow.RowId, separateError, new KEC_MissingSymbolInDesignRowWithRangeMarkMessage(Module.StateData, Array.Empty<string>(), null));
                                }
                            }
                        }
                    }
                }
                else
                {
                    // without connections is only checked if pattern fits in machine width...
                    // there is no need to check more things because midcriss has to be checked seperately in grid display.
                    var patternElementRepetition = DependencyInjectionFactory.GetInstance<IPatternElementRepetition>();
                    var isVisualisationModus = false /* Module.PatternProject.ProjectKind == PatternProjectKind.Library || Module.PatternProject.ProjectKind == PatternProjectKind.Sample: other version */;
                    // Init receives the whole module, and HasValidRepetitions is read only after
                    // it.
                    patternElementRepetition.Init(Module, isVisualisationModus);

                    // On failure, IsRepetition is cleared and the component's own messages are
                    // copied into additionalMessages, not into kecErrorMessages.
                    if (!patternElementRepetition.HasValidRepetitions)
                    {
                        Module.MetaData.IsRepetition = false;
                        additionalMessages.AddRange(patternElementRepetition.Messages);
                        retvalue = false;
                    }
                }
            }

            return retvalue;
        }

        /// <summary>
        /// Set module metaData property HasConnections
        /// </summary>
        private void SetConnectionMetaData()
        {
            // Stops at the first row that uses any of the three connection symbols and sets
            // HasConnections to true.
            foreach (var rowData in Module.StateData.Rows)
            {
                // Occurrences lists the symbol values present in the row, so the test runs over
                // the distinct values found rather than over each needle.
                var occurrences = rowData.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).Occurrences.ToList();

                bool Predicate(SymbolId entry) => entry == SymbolId.TransparentConnection || entry == SymbolId.TransparentConnectionDummy || entry == SymbolId.VerticalConnection;

                if (occurrences.Any(Predicate))
                {
                    Module.MetaData.HasConnections = true;
                    return;
                }
            }

            // This is reached only when no row contains a connection symbol, including when there
            // are no rows at all.
            Module.MetaData.HasConnections = false;
        }

        /// <summary>
        /// Version of KECheck
        /// </summary>
        public int KECheckVersion => 44;
    }
}
