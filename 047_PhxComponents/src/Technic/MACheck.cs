/*
 * Validates a module arrangement's grid of rows and needle columns against fixed layout rules and
 * records the outcome on the arrangement itself. Check is the public entry point: it clears the
 * per-kind message table, then runs CheckModuleArrangement. That method checks the three fixed top
 * rows, then the editable rows below them, and finally merges per-needle hits into row ranges.
 * Each kind of violation is stored under one MACheckMessageKind: the first hit creates the
 * message, and later hits append selection queries and pin positions to it. Check then stamps
 * MetaData.ValidOfVersion with MACheckVersion or -1 and publishes the collected messages to
 * StateData.EvidenceMessages.
 */
using System.Collections.Generic;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;
using System.Diagnostics;

namespace Phx.Components.Technic;

/// <summary>
/// Holds per-call state in macErrorMessages and allowedSymbolsInRepeatRow. Both are reset or
/// assigned at the start of each Check, so results from one call do not leak into the next.
/// </summary>
internal class MACheck: IMACheck
{
    /// <summary>
    /// The top three rows (index 0, 1, 2) form the fixed area: the attribute row, the repeat row
    /// and the search row, in that order. Editable rows start at index 3, so an arrangement needs
    /// at least four rows; a row count of 3 fails with MAC_NoTechnicRow.
    /// </summary>
    private const int NotEditableRowCount = 3;
    /// <summary>
    /// Column index 0 is the function column, so at least one needle column must exist before any
    /// per-needle check can index the buffers.
    /// </summary>
    private const int InitialColumnCount = 1;

    /// <summary>
    /// Null until the first Check call assigns it. The area checks dereference it with the
    /// null-forgiving operator, so they must only run through Check.
    /// </summary>
    private SymbolId[]? allowedSymbolsInRepeatRow;

    /// <summary>
    /// Must be set before Check. Check reads its StateData rows and columns and writes
    /// MetaData.ValidOfVersion and StateData.EvidenceMessages back onto it.
    /// </summary>
    public IModuleArrangementData? ModuleArrangement { get; set; }

    /// <summary>
    /// Returns true when ValidOfVersion ends above zero. If showMismatchMessages is false, validity
    /// is still computed from the messages, but an empty message array is published.
    /// </summary>
    public bool Check(bool showMismatchMessages = true)
    {
        // Clearing first makes each call report only its own findings, because all check methods
        // add to this shared dictionary.
        macErrorMessages.Clear();

        if (ModuleArrangement == null)
        {
            // Without data the arrangement's metadata is left untouched and the call reports
            // failure.
            Trace.TraceError("No data set to check");
            return false;
        }

        // Assigned before CheckModuleArrangement, because the repeat-row checks dereference this
        // field and would throw if it were still null.
        allowedSymbolsInRepeatRow = possibleSymbolsInRepeatRow;

        if (!CheckModuleArrangement())
        {
            // Gathers the Data part of every stored message; null dictionary values are skipped.
            var EvidenceMessages = new List<IEvidenceMessageData>();
            foreach (var messageKind in macErrorMessages)
            {
                if (messageKind.Value is not null)
                    EvidenceMessages.Add(messageKind.Value.Data);
            }

            // Only messages flagged IsError make the arrangement invalid (-1). If every message is
            // a non-error, the version is still stamped even though a rule failed.
            ModuleArrangement.MetaData.ValidOfVersion = EvidenceMessages.Any(a => a.IsError) ? -1 : MACheckVersion;

            if (showMismatchMessages)
                ModuleArrangement.StateData.EvidenceMessages = EvidenceMessages.ToArray();
            else
                ModuleArrangement.StateData.EvidenceMessages = new IEvidenceMessageData[0];
        }
        else
        {
            // A clean pass stamps the current check version and clears any evidence messages left
            // from an earlier run.
            ModuleArrangement.MetaData.ValidOfVersion = MACheckVersion;
            ModuleArrangement.StateData.EvidenceMessages = new IEvidenceMessageData[0];
        }

        // ValidOfVersion is either MACheckVersion (2) or -1 here, so the comparison maps those two
        // values to true and false.
        return ModuleArrangement.MetaData.ValidOfVersion > 0;
    }

    /// <summary>
    /// Written into MetaData.ValidOfVersion on success, so a stored arrangement records which rule
    /// set it passed.
    /// </summary>
    public int MACheckVersion => 2;
    /// <summary>
    /// One message per kind. The pattern everywhere is: ContainsKey false means create the message
    /// with the first hit; otherwise append to that message's lists.
    /// </summary>
    private readonly Dictionary<MACheckMessageKind, EvidenceMessage?> macErrorMessages = new Dictionary<MACheckMessageKind, EvidenceMessage?>();
    /// <summary>
    /// Resolved once per instance through the dependency injection factory. It builds the selection
    /// query strings that point the user at rows, cells or cell ranges.
    /// </summary>
    private readonly ISearchQueryBuilder searchSyntaxGenerator = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>();

    /// <summary>
    /// Runs the two size guards and then both area checks. Both checks always run, even if the
    /// first fails, so all violations are gathered in one pass before range merging.
    /// </summary>
    private bool CheckModuleArrangement()
    {
        bool result = true;

        // With three rows or fewer there is no editable row. The message's query spans the first
        // to the last row, and the method returns at once because the area checks would have
        // nothing valid to work on.
        if (ModuleArrangement!.StateData.NrOfRows <= NotEditableRowCount)
        {
            string strRows = searchSyntaxGenerator.SearchRowsById(ModuleArrangement.StateData.FirstRow.RowId, ModuleArrangement.StateData.LastRow.RowId);
            macErrorMessages[MACheckMessageKind.MAC_NoTechnicRow] = new MAC_NoTechnicRowMessage(ModuleArrangement.StateData, strRows, null);
            return false;
        }

        // NrOfNeedles of zero would leave no function column; the method stops here before the
        // loops index column 0.
        if (ModuleArrangement.StateData.NrOfNeedles < InitialColumnCount)
        {
            macErrorMessages[MACheckMessageKind.MAC_InvalidColumnCount] = new MAC_InvalidColumnCountMessage(null);
            return false;
        }

        if (!CheckModuleArrangementNotEditableArea())
            result = false;

        if (!CheckModuleArrangementEditableArea())
            result = false;

        // Runs last so that the per-needle pins added by both area checks can be merged into
        // contiguous column runs per row.
        CheckMessgeRanges();

        return result;
    }

    /// <summary>
    /// Walks rows 0 to 2. Each row must carry visual row number 1 and the row kind that matches its
    /// index. Column 0 may only hold function-column symbols. Every other column is checked for
    /// symbols, needle actions and colours according to the row's kind.
    /// </summary>
    private bool CheckModuleArrangementNotEditableArea()
    {
        bool result = true;

        for (int row = 0; row < NotEditableRowCount; row++)
        {
            var rowData = ModuleArrangement!.StateData.GetRowByIndex(row);

            // Fixed rows must show visual row number 1. A mismatch pins column 0 of the row and
            // selects the whole row, sharing one message with the editable-area check, which
            // expects 2.
            if ((uint)1 != rowData.VisualRowNumber)
            {
                (uint? columnId, uint rowId, ControlDataKind? controlDataKind) pinPosition = (ModuleArrangement.StateData.GetColumnByIndex(0).ColumnId, rowData.RowId, null);
                var selectionQuery = searchSyntaxGenerator.SearchRowById(rowData.RowId);
                if (!macErrorMessages.ContainsKey(MACheckMessageKind.MAC_InvalidVisualRowNumber))
                {
                    var pinPositions = new List<(uint? columnId, uint rowId, ControlDataKind? controlDataKind)> { pinPosition };
                    var selectionQueries = new List<string>() { selectionQuery };
                    macErrorMessages[MACheckMessageKind.MAC_InvalidVisualRowNumber] = new MAC_InvalidVisualRowNumberMessage(ModuleArrangement.StateData, selectionQueries, pinPositions);
                }
                else
                {
                    macErrorMessages[MACheckMessageKind.MAC_InvalidVisualRowNumber]!.PinPositions.Add(pinPosition);
                    macErrorMessages[MACheckMessageKind.MAC_InvalidVisualRowNumber]!.SelectionQueries.Add(selectionQuery);
                }

                result = false;
            }

            // The row index decides the expected kind: 0 must be an attribute row, 1 a repeat row,
            // 2 a search row. Each failure targets the column-0 cell of that row.
            switch (row)
            {
                case 0:
                    if (!rowData.IsAttributeRow())
                    {
                        // GetPositionIdsAtIndex turns the column index 0 and the row index into
                        // ids. The same pair feeds both the point query and the message position.
                        var pos = ModuleArrangement.StateData.GetPositionIdsAtIndex(0, rowData.RowIndex);
                        var selectionQueries = new List<string>() { searchSyntaxGenerator.SearchPointById(pos.X, pos.Y) };

                        macErrorMessages[MACheckMessageKind.MAC_AttributRowNotFound] = new MAC_AttributRowNotFoundMessage(ModuleArrangement.StateData, selectionQueries, pos);
                        result = false;
                    }
                    break;
                case 1:
                    if (!rowData.IsRepeatRow())
                    {
                        var pos = ModuleArrangement.StateData.GetPositionIdsAtIndex(0, rowData.RowIndex);
                        var selectionQueries = new List<string>() { searchSyntaxGenerator.SearchPointById(pos.X, pos.Y) };

                        macErrorMessages[MACheckMessageKind.MAC_RepeatRowNotFound] = new MAC_RepeatRowNotFoundMessage(ModuleArrangement.StateData, selectionQueries, pos);
                        result = false;
                    }
                    break;
                case 2:
                    if (!rowData.IsSearchRow())
                    {
                        var pos = ModuleArrangement.StateData.GetPositionIdsAtIndex(0, rowData.RowIndex);
                        var selectionQueries = new List<string>() { searchSyntaxGenerator.SearchPointById(pos.X, pos.Y) };

                        macErrorMessages[MACheckMessageKind.MAC_SearchRowNotFound] = new MAC_SearchRowNotFoundMessage(ModuleArrangement.StateData, selectionQueries, pos);
                        result = false;
                    }
                    break;
            }

            // The five per-needle buffers are fetched once per row and then indexed by needle
            // index i in the loop below: front and rear actions, front and rear colours, and
            // symbols.
            rowData.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out NeedleActionId[]? actionId);

            rowData.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out NeedleActionId[]? action2Ids);

            rowData.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out Key16[]? yarn1Colors);

            rowData.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).TryGetInternalBuffer(out Key16[]? yarn2Colors);

            rowData.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).TryGetInternalBuffer(out SymbolId[]? symbolIdsCache);

            // Column 0 gets only the function-column symbol test. All needle-specific tests live
            // in the else branch and so apply only from index 1 onward.
            for (int i = 0; i < ModuleArrangement!.StateData.NrOfNeedles; i++)
            {
                if (i == 0)
                {
                    // In the fixed area the function column may only hold the three symbols in
                    // allowedSymbolsInFunctionColumnNotEditableMa.
                    if (!allowedSymbolsInFunctionColumnNotEditableMa.Contains(symbolIdsCache![i]))
                    {
                        (uint? columnId, uint rowId, ControlDataKind? controlDataKind) pinPosition = (ModuleArrangement.StateData.GetColumnByIndex(i).ColumnId, rowData.RowId, null);
                        var selectionQuery = searchSyntaxGenerator.SearchPointById(ModuleArrangement.StateData.GetColumnByIndex(i).ColumnId, rowData.RowId);
                        if (!macErrorMessages.ContainsKey(MACheckMessageKind.MAC_InvalidSymbolInFunctionColumn))
                        {
                            var pinPositions = new List<(uint? columnId, uint rowId, ControlDataKind? controlDataKind)> { pinPosition };
                            var selectionQueries = new List<string>() { selectionQuery };
                            macErrorMessages[MACheckMessageKind.MAC_InvalidSymbolInFunctionColumn] = new MAC_InvalidSymbolInFunctionColumnMessage(ModuleArrangement.StateData, selectionQueries, pinPositions);
                        }
                        else
                        {
                            if (macErrorMessages[MACheckMessageKind.MAC_InvalidSymbolInFunctionColumn]!.PinPositions.All(i => i.Y != pinPosition.Item2 && i.X != pinPosition.Item1))
                            {
                                macErrorMessages[MACheckMessageKind.MAC_InvalidSymbolInFunctionColumn]!.PinPositions.Add(pinPosition);
                                macErrorMessages[MACheckMessageKind.MAC_InvalidSymbolInFunctionColumn]!.SelectionQueries.Add(selectionQuery);
                            }
                        }

                        result = false;
                    }
                }
                else
                {
                    // Symbol value 0 and EmptyNeedle count as empty and are never tested against
                    // any list in this loop.
                    if (rowData.IsAttributeRow())
                    {
                        if ((ushort)symbolIdsCache![i] != 0 && SymbolId.EmptyNeedle != symbolIdsCache[i])
                        {
                            // Ranges are inclusive at both ends. For example, symbol 2566 matches
                            // SymbolRange(2564, 2566) because 2564 <= 2566 and 2566 is not below
                            // 2566. Symbol 2350 matches no attribute range and is reported.
                            if (!allowedSymbolsInAttribRow.Any(a => (a.FromSymbol <= (ushort)symbolIdsCache[i]) && (!(a.ToSymbol < (ushort)symbolIdsCache[i]))))
                            {
                                var selectionQuery = searchSyntaxGenerator.SearchPointById(ModuleArrangement.StateData.GetColumnByIndex(i).ColumnId, rowData.RowId);
                                if (!macErrorMessages.ContainsKey(MACheckMessageKind.MAC_InvalidSymbolInAttributeRow))
                                {
                                    var pos = new Position<uint>(ModuleArrangement.StateData.GetColumnByIndex(i).ColumnId, rowData.RowId);
                                    macErrorMessages[MACheckMessageKind.MAC_InvalidSymbolInAttributeRow] = new MAC_InvalidSymbolInAttributeRowMessage(ModuleArrangement.StateData, selectionQuery, pos);
                                }
                                else
                                {
                                    macErrorMessages[MACheckMessageKind.MAC_InvalidSymbolInAttributeRow]!.SelectionQueries.Add(selectionQuery);
                                }
                                result = false;
                            }
                        }
                    }
                    else
                    {
                        // The inverse rule applies to other fixed rows: a symbol from an attribute
                        // range anywhere but an attribute row is reported under
                        // MAC_InvalidSymbolInRow.
                        if ((ushort)symbolIdsCache![i] != 0 && SymbolId.EmptyNeedle != symbolIdsCache[i])
                        {
                            if (allowedSymbolsInAttribRow.Any(a => (a.FromSymbol <= (ushort)symbolIdsCache[i]) && (!(a.ToSymbol < (ushort)symbolIdsCache[i]))))
                            {
                                (uint? columnId, uint rowId, ControlDataKind? controlDataKind) pinPosition = (ModuleArrangement.StateData.GetColumnByIndex(i).ColumnId, rowData.RowId, null);
                                var selectionQuery = searchSyntaxGenerator.SearchPointById(ModuleArrangement.StateData.GetColumnByIndex(i).ColumnId, rowData.RowId);
                                if (!macErrorMessages.ContainsKey(MACheckMessageKind.MAC_InvalidSymbolInRow))
                                {
                                    var pinPositions = new List<(uint? columnId, uint rowId, ControlDataKind? controlDataKind)> { pinPosition };
                                    var selectionQueries = new List<string>() { selectionQuery };
                                    macErrorMessages[MACheckMessageKind.MAC_InvalidSymbolInRow] = new MAC_InvalidSymbolInRowMessage(ModuleArrangement.StateData, selectionQueries, pinPositions);
                                }
                                else
                                {
                                    macErrorMessages[MACheckMessageKind.MAC_InvalidSymbolInRow]!.PinPositions.Add(pinPosition);
                                    macErrorMessages[MACheckMessageKind.MAC_InvalidSymbolInRow]!.SelectionQueries.Add(selectionQuery);
                                }
                                result = false;
                            }
                        }
                    }

                    // In the repeat row every non-empty symbol must be one of the listed repeat
                    // symbols; others go to MAC_InvalidSymbolInRepeatRow with a single position
                    // and a growing query list.
                    if (rowData.IsRepeatRow())
                    {
                        if (0 != (ushort)symbolIdsCache![i] && SymbolId.EmptyNeedle != symbolIdsCache[i] && !allowedSymbolsInRepeatRow!.Contains(symbolIdsCache[i]))
                        {
                            var selectionQuery = searchSyntaxGenerator.SearchPointById(ModuleArrangement.StateData.GetColumnByIndex(i).ColumnId, rowData.RowId);
                            if (!macErrorMessages.ContainsKey(MACheckMessageKind.MAC_InvalidSymbolInRepeatRow))
                            {
                                var pos = new Position<uint>(ModuleArrangement.StateData.GetColumnByIndex(i).ColumnId, rowData.RowId);
                                macErrorMessages[MACheckMessageKind.MAC_InvalidSymbolInRepeatRow] = new MAC_InvalidSymbolInRepeatRowMessage(ModuleArrangement.StateData, selectionQuery, pos);
                            }
                            else
                            {
                                macErrorMessages[MACheckMessageKind.MAC_InvalidSymbolInRepeatRow]!.SelectionQueries.Add(selectionQuery);
                            }
                            result = false;
                        }
                    }
                    else
                    {
                        // A repeat-only symbol outside the repeat row is an error too, collected
                        // under the shared MAC_InvalidSymbolInRow kind.
                        if (0 != (ushort)symbolIdsCache![i] && SymbolId.EmptyNeedle != symbolIdsCache[i] && allowedSymbolsInRepeatRow!.Contains(symbolIdsCache[i]))
                        {
                            (uint? columnId, uint rowId, ControlDataKind? controlDataKind) pinPosition = (ModuleArrangement.StateData.GetColumnByIndex(i).ColumnId, rowData.RowId, null);
                            var selectionQuery = searchSyntaxGenerator.SearchPointById(ModuleArrangement.StateData.GetColumnByIndex(i).ColumnId, rowData.RowId);
                            if (!macErrorMessages.ContainsKey(MACheckMessageKind.MAC_InvalidSymbolInRow))
                            {
                                var pinPositions = new List<(uint? columnId, uint rowId, ControlDataKind? controlDataKind)> { pinPosition };
                                var selectionQueries = new List<string>() { selectionQuery };
                                macErrorMessages[MACheckMessageKind.MAC_InvalidSymbolInRow] = new MAC_InvalidSymbolInRowMessage(ModuleArrangement.StateData, selectionQueries, pinPositions);
                            }
                            else
                            {
                                macErrorMessages[MACheckMessageKind.MAC_InvalidSymbolInRow]!.PinPositions.Add(pinPosition);
                                macErrorMessages[MACheckMessageKind.MAC_InvalidSymbolInRow]!.SelectionQueries.Add(selectionQuery);
                            }
                            result = false;
                        }
                    }

                    // Search-row symbols must fall in one of the inclusive search ranges. For
                    // example, 0x033C (828) lies between 0x033B (827) and 0x03E8 (1000), matches
                    // no range, and is reported.
                    if (rowData.IsSearchRow())
                    {
                        if ((ushort)symbolIdsCache[i] != 0 && SymbolId.EmptyNeedle != symbolIdsCache[i])
                        {
                            if (!allowedSymbolsInSearchRowMa.Any(a => (a.FromSymbol <= (ushort)symbolIdsCache[i]) && (!(a.ToSymbol < (ushort)symbolIdsCache[i]))))
                            {
                                var selectionQuery = searchSyntaxGenerator.SearchPointById(ModuleArrangement.StateData.GetColumnByIndex(i).ColumnId, rowData.RowId);
                                if (!macErrorMessages.ContainsKey(MACheckMessageKind.MAC_InvalidSymbolInSearchRow))
                                {
                                    var pos = new Position<uint>(ModuleArrangement.StateData.GetColumnByIndex(i).ColumnId, rowData.RowId);
                                    macErrorMessages[MACheckMessageKind.MAC_InvalidSymbolInSearchRow] = new MAC_InvalidSymbolInSearchRowMessage(ModuleArrangement.StateData, selectionQuery, pos);
                                }
                                else
                                {
                                    macErrorMessages[MACheckMessageKind.MAC_InvalidSymbolInSearchRow]!.SelectionQueries.Add(selectionQuery);
                                }
                                result = false;
                            }
                        }
                    }
                    else
                    {
                        if ((ushort)symbolIdsCache![i] != 0 && SymbolId.EmptyNeedle != symbolIdsCache[i])
                        {
                            // Search-row symbols found outside the search row are reported as
                            // InvalidSymbolInRow, unless they are attribute symbols in the attribute row.
                            if (allowedSymbolsInSearchRowMa.Any(a => (a.FromSymbol <= (ushort)symbolIdsCache[i]) && (!(a.ToSymbol < (ushort)symbolIdsCache[i])))
                                && !(rowData.IsAttributeRow() && allowedSymbolsInAttribRow.Any(a => (a.FromSymbol <= (ushort)symbolIdsCache[i]) && (!(a.ToSymbol < (ushort)symbolIdsCache[i])))))
                            {
                                (uint? columnId, uint rowId, ControlDataKind? controlDataKind) pinPosition = (ModuleArrangement.StateData.GetColumnByIndex(i).ColumnId, rowData.RowId, null);
                                var selectionQuery = searchSyntaxGenerator.SearchPointById(ModuleArrangement.StateData.GetColumnByIndex(i).ColumnId, rowData.RowId);
                                if (!macErrorMessages.ContainsKey(MACheckMessageKind.MAC_InvalidSymbolInRow))
                                {
                                    var pinPositions = new List<(uint? columnId, uint rowId, ControlDataKind? controlDataKind)> { pinPosition };
                                    var selectionQueries = new List<string>() { selectionQuery };
                                    macErrorMessages[MACheckMessageKind.MAC_InvalidSymbolInRow] = new MAC_InvalidSymbolInRowMessage(ModuleArrangement.StateData, selectionQueries, pinPositions);
                                }
                                else
                                {
                                    macErrorMessages[MACheckMessageKind.MAC_InvalidSymbolInRow]!.PinPositions.Add(pinPosition);
                                    macErrorMessages[MACheckMessageKind.MAC_InvalidSymbolInRow]!.SelectionQueries.Add(selectionQuery);
                                }
                                result = false;
                            }
                        }
                    }

                    // Outside the search row, both the front and the rear needle action must be
                    // Not or CastOff. One bad side is enough to report the cell once.
                    if (!rowData.IsSearchRow())
                    {
                        if (!allowedNeedleActionsInFunctionRowsMa.Contains(actionId![i]) || !allowedNeedleActionsInFunctionRowsMa.Contains(action2Ids![i]))
                        {
                            (uint? columnId, uint rowId, ControlDataKind? controlDataKind) pinPosition = (ModuleArrangement.StateData.GetColumnByIndex(i).ColumnId, rowData.RowId, null);
                            var selectionQuery = searchSyntaxGenerator.SearchPointById(ModuleArrangement.StateData.GetColumnByIndex(i).ColumnId, rowData.RowId);
                            if (!macErrorMessages.ContainsKey(MACheckMessageKind.MAC_InvalidNeedleActionInRow))
                            {
                                var pinPositions = new List<(uint? columnId, uint rowId, ControlDataKind? controlDataKind)> { pinPosition };
                                var selectionQueries = new List<string>() { selectionQuery };
                                macErrorMessages[MACheckMessageKind.MAC_InvalidNeedleActionInRow] = new MAC_InvalidNeedleActionInRowMessage(ModuleArrangement.StateData, selectionQueries, pinPositions);
                            }
                            else
                            {
                                macErrorMessages[MACheckMessageKind.MAC_InvalidNeedleActionInRow]!.PinPositions.Add(pinPosition);
                                macErrorMessages[MACheckMessageKind.MAC_InvalidNeedleActionInRow]!.SelectionQueries.Add(selectionQuery);
                            }
                            result = false;
                        }
                    }

                    // Outside the search row, both colour indices must equal Key16.Empty; any yarn
                    // colour on either side is reported as MAC_InvalidColorEntry.
                    if (!rowData.IsSearchRow())
                    {
                        if (Key16.Empty.Key != yarn1Colors![i].Key || Key16.Empty.Key != yarn2Colors![i].Key)
                        {
                            (uint? columnId, uint rowId, ControlDataKind? controlDataKind) pinPosition = (ModuleArrangement.StateData.GetColumnByIndex(i).ColumnId, rowData.RowId, null);
                            var selectionQuery = searchSyntaxGenerator.SearchPointById(ModuleArrangement.StateData.GetColumnByIndex(i).ColumnId, rowData.RowId);
                            if (!macErrorMessages.ContainsKey(MACheckMessageKind.MAC_InvalidColorEntry))
                            {
                                var pinPositions = new List<(uint? columnId, uint rowId, ControlDataKind? controlDataKind)> { pinPosition };
                                var selectionQueries = new List<string>() { selectionQuery };
                                macErrorMessages[MACheckMessageKind.MAC_InvalidColorEntry] = new MAC_InvalidColorEntryMessage(ModuleArrangement.StateData, selectionQueries, pinPositions);
                            }
                            else
                            {
                                macErrorMessages[MACheckMessageKind.MAC_InvalidColorEntry]!.PinPositions.Add(pinPosition);
                                macErrorMessages[MACheckMessageKind.MAC_InvalidColorEntry]!.SelectionQueries.Add(selectionQuery);
                            }
                            result = false;
                        }
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Walks rows from index 3 to the end. Each row must carry visual row number 1 less than
    /// nothing else: it must be 2. At most one reference row is allowed. Column 0 may only hold
    /// editable-area function symbols, and needle columns may hold no symbols at all. The method
    /// also checks yarn colour against transfer-type actions and allocation entries, then asks the
    /// precondition service about invalid needle action combinations.
    /// </summary>
    private bool CheckModuleArrangementEditableArea()
    {
        bool result = true;

        // Set by the first reference row met. Every later reference row is reported; for example,
        // reference rows at indexes 5 and 9 report only row 9.
        bool t7e8OperatingSymbolFound = false;
        for (int row = NotEditableRowCount; row < ModuleArrangement!.StateData.NrOfRows; row++)
        {
            var rowData = ModuleArrangement!.StateData.GetRowByIndex(row);

            // Editable rows must show visual row number 2. Hits share MAC_InvalidVisualRowNumber
            // with the fixed-area check, so one message lists rows from both areas.
            if ((uint)2 != rowData.VisualRowNumber)
            {
                (uint? columnId, uint rowId, ControlDataKind? controlDataKind) pinPosition = (ModuleArrangement.StateData.GetColumnByIndex(0).ColumnId, rowData.RowId, null);
                var selectionQuery = searchSyntaxGenerator.SearchRowById(rowData.RowId);
                if (!macErrorMessages.ContainsKey(MACheckMessageKind.MAC_InvalidVisualRowNumber))
                {
                    var pinPositions = new List<(uint? columnId, uint rowId, ControlDataKind? controlDataKind)> { pinPosition };
                    var selectionQueries = new List<string>() { selectionQuery };
                    macErrorMessages[MACheckMessageKind.MAC_InvalidVisualRowNumber] = new MAC_InvalidVisualRowNumberMessage(ModuleArrangement.StateData, selectionQueries, pinPositions);
                }
                else
                {
                    macErrorMessages[MACheckMessageKind.MAC_InvalidVisualRowNumber]!.PinPositions.Add(pinPosition);
                    macErrorMessages[MACheckMessageKind.MAC_InvalidVisualRowNumber]!.SelectionQueries.Add(selectionQuery);
                }

                result = false;
            }

            if (rowData.IsReferenceRow())
            {
                if (t7e8OperatingSymbolFound)
                {
                    var selectionQuery = searchSyntaxGenerator.SearchRowById(rowData.RowId);
                    if (!macErrorMessages.ContainsKey(MACheckMessageKind.MAC_TooManyOperatingSymbolsFound))
                    {
                        var pos = new Position<uint>(ModuleArrangement.StateData.GetColumnByIndex(0).ColumnId, rowData.RowId);
                        macErrorMessages[MACheckMessageKind.MAC_TooManyOperatingSymbolsFound] = new MAC_TooManyOperatingSymbolsFoundMessage(ModuleArrangement.StateData, selectionQuery, pos);
                    }
                    else
                    {
                        macErrorMessages[MACheckMessageKind.MAC_TooManyOperatingSymbolsFound]!.SelectionQueries.Add(selectionQuery);
                    }
                    result = false;
                }
                t7e8OperatingSymbolFound = true;
            }

            rowData.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out NeedleActionId[]? actionId);

            rowData.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out NeedleActionId[]? action2Ids);

            rowData.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out Key16[]? yarn1Colors);

            rowData.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).TryGetInternalBuffer(out Key16[]? yarn2Colors);

            rowData.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).TryGetInternalBuffer(out SymbolId[]? symbolIdsCache);

            // Editable rows also load the front and rear allocation buffers, which the fixed area
            // does not inspect.
            rowData.GetOrDefault<INeedleDataNeedleAllocationFront>(NeedleDataKind.NeedleAllocationFront).TryGetInternalBuffer(out NeedleAllocationId[]? allocationIdsCache);

            rowData.GetOrDefault<INeedleDataNeedleAllocationRear>(NeedleDataKind.NeedleAllocationRear).TryGetInternalBuffer(out NeedleAllocationId[]? allocation2IdsCache);

            for (int i = 0; i < ModuleArrangement.StateData.NrOfNeedles; i++)
            {
                if (i == 0)
                {
                    // A row without a symbol buffer skips the function-column test. Otherwise
                    // column 0 must hold EmptyNeedle, TechnicalArea or EmptyArrow.
                    if (symbolIdsCache != null && !allowedSymbolsInFunctionColumnEditableMa.Contains(symbolIdsCache[i]))
                    {
                        (uint? columnId, uint rowId, ControlDataKind? controlDataKind) pinPosition = (ModuleArrangement.StateData.GetColumnByIndex(i).ColumnId, rowData.RowId, null);
                        var selectionQuery = searchSyntaxGenerator.SearchPointById(ModuleArrangement.StateData.GetColumnByIndex(i).ColumnId, rowData.RowId);
                        if (!macErrorMessages.ContainsKey(MACheckMessageKind.MAC_InvalidSymbolInFunctionColumn))
                        {
                            var pinPositions = new List<(uint? columnId, uint rowId, ControlDataKind? controlDataKind)> { pinPosition };
                            var selectionQueries = new List<string>() { selectionQuery };
                            macErrorMessages[MACheckMessageKind.MAC_InvalidSymbolInFunctionColumn] = new MAC_InvalidSymbolInFunctionColumnMessage(ModuleArrangement.StateData, selectionQueries, pinPositions);
                        }
                        else
                        {
                            if (macErrorMessages[MACheckMessageKind.MAC_InvalidSymbolInFunctionColumn]!.PinPositions.All(i => i.Y != pinPosition.Item2 && i.X != pinPosition.Item1))
                            {
                                macErrorMessages[MACheckMessageKind.MAC_InvalidSymbolInFunctionColumn]!.PinPositions.Add(pinPosition);
                                macErrorMessages[MACheckMessageKind.MAC_InvalidSymbolInFunctionColumn]!.SelectionQueries.Add(selectionQuery);
                            }
                        }
                        result = false;
                    }
                }
                else
                {
                    // In editable rows any non-empty symbol in a needle column is reported; there
                    // is no allowed list here.
                    if (symbolIdsCache != null && SymbolId.EmptyNeedle != symbolIdsCache[i] && (ushort)symbolIdsCache[i] != 0)
                    {
                        (uint? columnId, uint rowId, ControlDataKind? controlDataKind) pinPosition = (ModuleArrangement.StateData.GetColumnByIndex(i).ColumnId, rowData.RowId, null);
                        var selectionQuery = searchSyntaxGenerator.SearchPointById(ModuleArrangement.StateData.GetColumnByIndex(i).ColumnId, rowData.RowId);
                        if (!macErrorMessages.ContainsKey(MACheckMessageKind.MAC_InvalidSymbolInRow))
                        {
                            var pinPositions = new List<(uint? columnId, uint rowId, ControlDataKind? controlDataKind)> { pinPosition };
                            var selectionQueries = new List<string>() { selectionQuery };
                            macErrorMessages[MACheckMessageKind.MAC_InvalidSymbolInRow] = new MAC_InvalidSymbolInRowMessage(ModuleArrangement.StateData, selectionQueries, pinPositions);
                        }
                        else
                        {
                            macErrorMessages[MACheckMessageKind.MAC_InvalidSymbolInRow]!.PinPositions.Add(pinPosition);
                            macErrorMessages[MACheckMessageKind.MAC_InvalidSymbolInRow]!.SelectionQueries.Add(selectionQuery);
                        }
                        result = false;
                    }
                }

                // The && operators bind tighter than ||, so this reads as: front side is transfer
                // or cast-off loop sinking and has a front yarn colour, OR rear side is transfer
                // or cast-off loop sinking and has a rear yarn colour.
                if ((NeedleActionIdExtensionInData.IsTransfer(actionId![i]) || NeedleActionIdExtensionInData.IsCastOffLoopSinking(actionId![i]))
                    && Key16.Empty.Key != yarn1Colors![i].Key
                    || (NeedleActionIdExtensionInData.IsTransfer(action2Ids![i]) || NeedleActionIdExtensionInData.IsCastOffLoopSinking(action2Ids[i])) && Key16.Empty.Key != yarn2Colors![i].Key)
                {
                    (uint? columnId, uint rowId, ControlDataKind? controlDataKind) pinPosition = (ModuleArrangement.StateData.GetColumnByIndex(i).ColumnId, rowData.RowId, null);
                    var selectionQuery = searchSyntaxGenerator.SearchPointById(ModuleArrangement.StateData.GetColumnByIndex(i).ColumnId, rowData.RowId);
                    if (!macErrorMessages.ContainsKey(MACheckMessageKind.MAC_YarnColorOnNeedle))
                    {
                        var pinPositions = new List<(uint? columnId, uint rowId, ControlDataKind? controlDataKind)> { pinPosition };
                        var selectionQueries = new List<string>() { selectionQuery };
                        macErrorMessages[MACheckMessageKind.MAC_YarnColorOnNeedle] = new MAC_YarnColorOnNeedleMessage(ModuleArrangement.StateData, selectionQueries, pinPositions);
                    }
                    else
                    {
                        macErrorMessages[MACheckMessageKind.MAC_YarnColorOnNeedle]!.PinPositions.Add(pinPosition);
                        macErrorMessages[MACheckMessageKind.MAC_YarnColorOnNeedle]!.SelectionQueries.Add(selectionQuery);
                    }
                    result = false;
                }

                // allocation must be zero
                if (allocationIdsCache != null && allocationIdsCache.Any(i => (byte)i != 0))
                {
                    (uint? columnId, uint rowId, ControlDataKind? controlDataKind) pinPosition = (ModuleArrangement.StateData.GetColumnByIndex(i).ColumnId, rowData.RowId, null);
                    var selectionQuery = searchSyntaxGenerator.SearchPointById(ModuleArrangement.StateData.GetColumnByIndex(i).ColumnId, rowData.RowId);
                    if (!macErrorMessages.ContainsKey(MACheckMessageKind.MAC_InvalidSymbolInRow))
                    {
                        var pinPositions = new List<(uint? columnId, uint rowId, ControlDataKind? controlDataKind)> { pinPosition };
                        var selectionQueries = new List<string>() { selectionQuery };
                        macErrorMessages[MACheckMessageKind.MAC_InvalidSymbolInRow] = new MAC_InvalidSymbolInRowMessage(ModuleArrangement.StateData, selectionQueries, pinPositions);
                    }
                    else
                    {
                        macErrorMessages[MACheckMessageKind.MAC_InvalidSymbolInRow]!.PinPositions.Add(pinPosition);
                        macErrorMessages[MACheckMessageKind.MAC_InvalidSymbolInRow]!.SelectionQueries.Add(selectionQuery);
                    }
                    result = false;
                }

                // allocation2  must be zero
                if (allocation2IdsCache != null && allocation2IdsCache.Any(i => (byte)i != 0))
                {
                    (uint? columnId, uint rowId, ControlDataKind? controlDataKind) pinPosition = (ModuleArrangement.StateData.GetColumnByIndex(i).ColumnId, rowData.RowId, null);
                    var selectionQuery = searchSyntaxGenerator.SearchPointById(ModuleArrangement.StateData.GetColumnByIndex(i).ColumnId, rowData.RowId);
                    if (!macErrorMessages.ContainsKey(MACheckMessageKind.MAC_InvalidSymbolInRow))
                    {
                        var pinPositions = new List<(uint? columnId, uint rowId, ControlDataKind? controlDataKind)> { pinPosition };
                        var selectionQueries = new List<string>() { selectionQuery };
                        macErrorMessages[MACheckMessageKind.MAC_InvalidSymbolInRow] = new MAC_InvalidSymbolInRowMessage(ModuleArrangement.StateData, selectionQueries, pinPositions);
                    }
                    else
                    {
                        macErrorMessages[MACheckMessageKind.MAC_InvalidSymbolInRow]!.PinPositions.Add(pinPosition);
                        macErrorMessages[MACheckMessageKind.MAC_InvalidSymbolInRow]!.SelectionQueries.Add(selectionQuery);
                    }
                    result = false;
                }
            }
        }

        // Fetched per call from the injection factory. The message type must be set to ShowAsError
        // before CheckInvalideNeedleActions runs so that its findings come back as errors.
        ICheckPreConditions checkPreConditions = DependencyInjectionFactory.GetInstance<ICheckPreConditions>();
        var messages = new List<EvidenceMessage>();
        checkPreConditions.SetMessageType(PreConditions.DoCheckInvalidNeedleAction, PreConditionMessageType.ShowAsError);
        // A true return means the service found problems and filled messages. Each non-null entry
        // is merged into one MAC_InvalidNeedleActionCombination message.
        if (checkPreConditions.CheckInvalideNeedleActions(ModuleArrangement.StateData, ref messages))
        {
            foreach (var message in messages)
            {
                if (message != null)
                {
                    if (!macErrorMessages.ContainsKey(MACheckMessageKind.MAC_InvalidNeedleActionCombination))
                    {
                        // The first message supplies both queries and pins. For later messages
                        // only the selection queries are appended.
                        macErrorMessages[MACheckMessageKind.MAC_InvalidNeedleActionCombination] = new MAC_InvalidNeedleActionCombinationMessage(ModuleArrangement.StateData, message.SelectionQueries, message.PinPositions);
                    }
                    else
                    {
                        foreach (var selectionQuery in message.SelectionQueries)
                        {
                            macErrorMessages[MACheckMessageKind.MAC_InvalidNeedleActionCombination]!.SelectionQueries.Add(selectionQuery);
                        }
                    }
                }
            }

            // Set whenever the service reports true, even if every returned message was null.
            result = false;
        }

        return result;
    }

    /// <summary>
    /// Rewrites the pins and queries of the four per-needle kinds. For each row it merges
    /// consecutive column indexes into one run, with one pin at the run's first column and one
    /// rectangle query over the run. For example, pins at column indexes 4, 5, 6 and 9 in one row
    /// become runs (4, count 3) and (9, count 1): two pins and two rectangle queries.
    /// </summary>
    private void CheckMessgeRanges()
    {
        // Nothing to merge when no check recorded a message.
        if (!macErrorMessages.Any())
            return;

        if (ModuleArrangement == null)
            return;

        // Only kinds that record one pin per needle are merged. Kinds built with a single
        // Position, and the visual-row and function-column kinds, keep their entries as added.
        foreach (var messageKind in new[] { MACheckMessageKind.MAC_InvalidSymbolInRow, MACheckMessageKind.MAC_InvalidNeedleActionInRow, MACheckMessageKind.MAC_InvalidColorEntry, MACheckMessageKind.MAC_YarnColorOnNeedle })
        {
            if (macErrorMessages.ContainsKey(messageKind)
                && macErrorMessages[messageKind]!.PinPositions.Any())
            {
                // ToList snapshots the pins before the lists are cleared. GroupBy is deferred, so
                // grouping the live list would enumerate it only after Clear and find nothing.
                var pinPositionsGroupedPerRow = macErrorMessages[messageKind]!.PinPositions.ToList().GroupBy(i => i.Y);
                macErrorMessages[messageKind]!.PinPositions.Clear();
                macErrorMessages[messageKind]!.SelectionQueries.Clear();

                foreach (var rowPinPositions in pinPositionsGroupedPerRow)
                {
                    // Empty marks that no run has started yet for this row.
                    PhxSpan<int> range = PhxSpan<int>.Empty;
                    foreach (var rowPinPosition in rowPinPositions)
                    {
                        var currentPinPosition = rowPinPosition;
                        // Pins without a column id cannot be mapped to an index and are skipped.
                        if (currentPinPosition.X != null)
                        {
                            // Column ids are mapped back to indexes so that adjacency can be
                            // tested arithmetically. Pins were added in ascending needle order, so
                            // neighbours within a row arrive in sequence.
                            var currentColumnIndex = ModuleArrangement!.StateData.GetColumnByUid(currentPinPosition.X!.Value).ColumnIndex;
                            if (PhxSpan<int>.Empty == range)
                            {
                                range = new PhxSpan<int>(currentColumnIndex, 1);
                            }
                            else if (range.Start + range.Count == currentColumnIndex)
                            {
                                range.Count++;
                            }
                            else
                            {
                                // A gap closes the current run. Its first and last column ids
                                // become the pin and the rectangle query, and a new run starts at
                                // the current index.
                                var startCoulmnUid = ModuleArrangement!.StateData.GetColumnByIndex(range.Start).ColumnId;
                                var endCoulmnUid = ModuleArrangement!.StateData.GetColumnByIndex(range.Start + range.Count - 1).ColumnId;
                                (uint? columnId, uint rowId, ControlDataKind? controlDataKind) pinPosition = (startCoulmnUid, rowPinPositions.Key, null);
                                var selectionQuery = searchSyntaxGenerator.SearchRectangleById(startCoulmnUid, rowPinPositions.Key,
                                                                        endCoulmnUid, rowPinPositions.Key);
                                macErrorMessages[messageKind]!.PinPositions.Add(pinPosition);
                                macErrorMessages[messageKind]!.SelectionQueries.Add(selectionQuery);
                                range.Start = currentColumnIndex;
                                range.Count = 1;
                            }
                        }
                    }

                    // The loop only flushes a run when a gap follows, so the last run of each row
                    // is written here.
                    if (PhxSpan<int>.Empty != range)
                    {
                        var startCoulmnUid = ModuleArrangement!.StateData.GetColumnByIndex(range.Start).ColumnId;
                        var endCoulmnUid = ModuleArrangement!.StateData.GetColumnByIndex(range.Start + range.Count - 1).ColumnId;
                        (uint? columnId, uint rowId, ControlDataKind? controlDataKind) pinPosition = (startCoulmnUid, rowPinPositions.Key, null);
                        var selectionQuery = searchSyntaxGenerator.SearchRectangleById(startCoulmnUid, rowPinPositions.Key,
                                                                endCoulmnUid, rowPinPositions.Key);
                        macErrorMessages[messageKind]!.PinPositions.Add(pinPosition);
                        macErrorMessages[messageKind]!.SelectionQueries.Add(selectionQuery);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Inclusive range of symbol ids; the checks above accept a symbol when FromSymbol &lt;= symbol
    /// &lt;= ToSymbol.
    /// </summary>
    public class SymbolRange
    {
        public ushort FromSymbol { get; }
        public ushort ToSymbol { get; }
        public SymbolRange(ushort fromSymbol, ushort toSymbol)
        {
            this.FromSymbol = fromSymbol;
            this.ToSymbol = toSymbol;
        }
    }

    /// <summary>
    /// Symbol ranges accepted in the attribute row and rejected elsewhere in the fixed area. Ranges
    /// may overlap or repeat; the Any test makes their order and repetition irrelevant.
    /// </summary>
    private readonly SymbolRange[] allowedSymbolsInAttribRow = new[]
    {
        new SymbolRange(2300, 2343),
        new SymbolRange(2411, 2412),
        new SymbolRange(2418, 2419),
        new SymbolRange(2564, 2566),
        new SymbolRange(2568, 2572),
        new SymbolRange(2576, 2576),
        new SymbolRange(2601, 2699),
        new SymbolRange(2580, 2583),
        new SymbolRange(2471, 2479),
        new SymbolRange(2414, 2415),
        new SymbolRange(2416, 2417),
        new SymbolRange(2573, 2573),
        new SymbolRange(1586, 1586),
        new SymbolRange(1560, 1562),
        new SymbolRange(1550, 1552),
        new SymbolRange(2586, 2589),
        new SymbolRange(2480, 2489),
        new SymbolRange(2593, 2595),
        new SymbolRange(2416, 2417)
    };

    /// <summary>
    /// Assigned to allowedSymbolsInRepeatRow by each Check call. These are the only non-empty
    /// symbols the repeat row accepts, and they are rejected in other fixed rows.
    /// </summary>
    private readonly SymbolId[] possibleSymbolsInRepeatRow = new[]
    {
        SymbolId.SchlauchkanteHinweisEau,
        SymbolId.RundstuhlTranfer,
        SymbolId.RundstuhlGegenrichtungStrickEau,
        SymbolId.RundstuhlTranferGegenrichtung,
        SymbolId.OffeneKanteLinks,
        SymbolId.GestricktesEndeM3T,
        SymbolId.GestricktesEndeEggTranfer,
        SymbolId.GestricktesEndeM2T,
        SymbolId.GestricktesEndeM3TT,
        SymbolId.GestricktesEndeM3TTTGegenrichtung,
        SymbolId.GestricktesEndeM3TTGegenrichtung,
    };

    /// <summary>
    /// Symbol ranges the search row accepts; matching symbols in other fixed rows are reported
    /// unless an attribute row also accepts them.
    /// </summary>
    private readonly SymbolRange[] allowedSymbolsInSearchRowMa = new[]
    {
        new SymbolRange(0x0001, 0x033B),
        new SymbolRange(0x03E8, 0x058C),
        new SymbolRange(0x05FD, 0x068C),
        new SymbolRange(0x0708, 0x08AB),
        new SymbolRange(0x098C, 0x099C),
        new SymbolRange(0x0A13, 0x0A13),
        new SymbolRange(0x0942, 0x095D)

    };

    /// <summary>
    /// Function-column symbols allowed in rows 0 to 2; membership is an exact match, not a range
    /// test.
    /// </summary>
    private readonly SymbolId[] allowedSymbolsInFunctionColumnNotEditableMa = new[]
    {
        SymbolId.Technical_Area_7,
        SymbolId.Maschine,
        SymbolId.Zone
    };

    /// <summary>
    /// Function-column symbols allowed in the editable rows from index 3 onward.
    /// </summary>
    private readonly SymbolId[] allowedSymbolsInFunctionColumnEditableMa = new[]
    {
        SymbolId.EmptyNeedle,
        SymbolId.TechnicalArea,
        SymbolId.EmptyArrow
    };

    /// <summary>
    /// Needle actions allowed on both the front and the rear in fixed rows that are not search
    /// rows; any other action reports MAC_InvalidNeedleActionInRow.
    /// </summary>
    private readonly NeedleActionId[] allowedNeedleActionsInFunctionRowsMa = new[]
    {
        NeedleActionId.Not,
        // other version: NeedleActionId.Clear,
        NeedleActionId.CastOff
    };
}
