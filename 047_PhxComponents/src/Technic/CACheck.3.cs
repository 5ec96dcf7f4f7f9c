using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;
using System;
using System.Collections.Generic;
using System.Linq;
using static Phx.Components.Data.PatternData.State.IControlDataEnums;

namespace Phx.Components.Technic
{
    internal partial class CACheck : ICACheck
    {
        /// <summary>
        /// Runs every color arrangement rule in one pass and returns the combined verdict. isValid
        /// starts true and is only ever set to false, so one failed rule anywhere makes the result
        /// false while the remaining rules still run and add their own messages. Each check tests
        /// ContainsKey before creating a message, so a message kind already present in
        /// cacErrorMessages is extended rather than replaced. Row and column positions are kept as
        /// buffer indexes throughout and are turned into ColumnId and RowId values only when a
        /// search point or position is built.
        /// </summary>
        private bool CheckColorArrangement()
        {
            bool isValid = true;
            // Hands the current arrangement to the ICASegments service before any check runs. The
            // null-conditional call skips Init when the factory returns no instance, and nothing
            // here reads a result from it.
            DependencyInjectionFactory.GetInstance<ICASegments>()?.Init(ColorArrangement);

            // Both lists are filled only by the repeat row scan below, in ascending column order.
            // shapeColumnIndexes gets each column whose repeat-row symbol is one of the four
            // ExtensionYAxis symbols, and referenceColumnIndexes gets each ExtensionRefColumn
            // column. Later code relies on that order: First() and Last() are the outermost shape
            // columns, and the reference lookup of a span takes the first entry at or after the
            // span start minus one.
            List<int> shapeColumnIndexes = [];
            List<int> referenceColumnIndexes = [];
            // Runs of columns between separator symbols in the repeat row. A run whose last column
            // holds PatternBorderStart or PatternBorderEnd goes to patternBorderSpans, and any
            // other run goes to colorColumnSpans. Each PhxSpan holds Start as a column index and
            // Count as a number of columns, so a span covers Start to Start + Count − 1.
            List<PhxSpan<int>> patternBorderSpans = [];
            List<PhxSpan<int>> colorColumnSpans = [];

            // Set to the last column index only when the repeat row ends in ExtensionCyclesEnd.
            // While it stays −1, no column index in the row loop equals it, so the repeat column
            // checks there are skipped entirely.
            int repeatColumnIndex = -1;

            // A value of −1 means the row was not found. searchRowIndex also splits the rows
            // later: indexes 0 to searchRowIndex are header rows, and every row after it is
            // checked as an executive row.
            int alternativeExcessWidthRowIndex = -1;
            int repeatRowIndex = -1;
            int searchRowIndex = -1;

            IRowData? alternativeExcessWidthRow = null;
            IRowData? repeatRow = null;
            IRowData? searchRow = null;

            // Column index 0 is the function column. Its ColumnId is used for the error pinned
            // when the first row is neither header kind, and for every symbol error in column 0 of
            // an executive row.
            uint functionColumnId = ColorArrangement.StateData.GetColumnByIndex(0).ColumnId;
            uint firstRowId = ColorArrangement.StateData.FirstRow.RowId;
            // Only row index 0 may be the alternative excess width row. When it is present, the
            // repeat row and search row each move down by one index.
            IRowData candidateRow = ColorArrangement.StateData.FirstRow;
            if (candidateRow.IsAlternativeExcessWidthRow())
            {
                alternativeExcessWidthRowIndex = 0;
                alternativeExcessWidthRow = candidateRow;
            }

            // With no alternative row the index is −1 + 1 = 0, so row 0 is tested again, this time
            // as the repeat row. With an alternative row the index is 0 + 1 = 1. The repeat row is
            // therefore at index 0 or 1 and nowhere else.
            candidateRow = ColorArrangement.StateData.GetRowByIndex(alternativeExcessWidthRowIndex + 1);
            if (candidateRow.IsRepeatRow())
            {
                repeatRowIndex = alternativeExcessWidthRowIndex + 1;
                repeatRow = candidateRow;
            }

            // Without a repeat row no column layout can be built. The message depends on how far
            // the header got. An alternative row followed by something else is reported as a
            // missing repeat row. A first row that is neither kind is reported as a bad symbol in
            // the function column cell of that first row.
            if (repeatRow is null)
            {
                if (alternativeExcessWidthRow is not null)
                {
                    cacErrorMessages[CACheckMessageKind.CAC_RepeatRowNotFound] = new CAC_RepeatRowNotFoundMessage(null);
                }
                else
                {
                    string searchPoint = this.searchSyntaxGenerator.SearchPointById(functionColumnId, firstRowId);
                    cacErrorMessages[CACheckMessageKind.CAC_InvalidSymbolsInFunctionColumn] = new CAC_InvalidSymbolsInFunctionColumnMessage(ColorArrangement.StateData, searchPoint, new Position<uint>(functionColumnId, firstRowId));
                }
                isValid = false;
            }
            else
            {
                // The search row must follow the repeat row directly. The null test covers an
                // arrangement whose repeat row is its last row.
                candidateRow = ColorArrangement.StateData.GetRowByIndex(repeatRowIndex + 1);
                if (candidateRow is not null && candidateRow.IsSearchRow())
                {
                    searchRowIndex = repeatRowIndex + 1;
                    searchRow = candidateRow;
                }
                else
                {
                    cacErrorMessages[CACheckMessageKind.CAC_SearchRowNotFound] = new CAC_SearchRowNotFoundMessage(null);
                    isValid = false;
                }
            }

            // Fewer than three needle columns is rejected before any column loop runs. The
            // mixed-color message for the search row below pins column index 2, which has to
            // exist.
            if (ColorArrangement.StateData.NrOfNeedles < 3)
            {
                cacErrorMessages[CACheckMessageKind.CAC_InvalidColumnCount] = new CAC_InvalidColumnCountMessage(null);
                isValid = false;
            }

            // Everything below dereferences repeatRow and searchRow without null tests, so a
            // missing header row or too few columns must end the method here. The messages already
            // stored explain why it stopped.
            if (!isValid)
            {
                return false;
            }

            // spansWithoutReference keeps the Start of each color span that has no reference
            // column directly to its left, so the row loop can skip the reference lookup for that
            // span. missingReferencePositions collects (reference column index, row index) pairs.
            // Many color columns share one reference column, and the set keeps each pair once so
            // it is reported once, after the row loop.
            HashSet<int> spansWithoutReference = [];
            HashSet<Position<int>> missingReferencePositions = [];

            // Stays null when there is no alternative row. Every conditional-number check below
            // tests it for null and is skipped in that case.
            SymbolId[]? symbolIdAlternativeRowCache = null;
            if (alternativeExcessWidthRow != null)
            {
                // Each buffer holds one entry per column, indexed the same way as the column loops
                // below.
                alternativeExcessWidthRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).TryGetInternalBuffer(out symbolIdAlternativeRowCache);
                alternativeExcessWidthRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out NeedleActionId[]? needleActionFrontAltExcessWidthRow);
                alternativeExcessWidthRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out NeedleActionId[]? needleActionRearAltExcessWidthRow);
                // Every column of the alternative row must hold a symbol inside one of the ranges
                // in allowedSymbolsInAlternativeExcessWidthRowCa, including the function and
                // repeat columns. Unlike the repeat and search rows, an empty symbol gets no
                // exemption here unless a range contains it.
                for (int i = 0; i < symbolIdAlternativeRowCache.Length; i++)
                {
                    // Any over the ranges: a symbol passes as soon as one range contains it.
                    if (!allowedSymbolsInAlternativeExcessWidthRowCa.Any(range => range.Contains(symbolIdAlternativeRowCache[i])))
                    {
                        uint columnId = ColorArrangement.StateData.GetColumnByIndex(i).ColumnId;
                        string searchPoint = this.searchSyntaxGenerator.SearchPointById(columnId, alternativeExcessWidthRow.RowId);

                        // This accumulation pattern is used throughout. The first offending cell
                        // of a message kind creates the message with its own search point and
                        // position. Every later cell of that kind only appends its search point to
                        // SelectionQueries. One message therefore lists all offending cells, while
                        // its position stays on the first one found in scan order.
                        if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_InvalidSymbolsInAlternativeExcessWidthRow))
                        {
                            Position<uint> position = new(columnId, alternativeExcessWidthRow.RowId);
                            cacErrorMessages[CACheckMessageKind.CAC_InvalidSymbolsInAlternativeExcessWidthRow] = new CAC_InvalidSymbolsInAlternativeExcessWidthRowMessage(ColorArrangement.StateData, searchPoint, position);
                        }
                        else
                        {
                            cacErrorMessages[CACheckMessageKind.CAC_InvalidSymbolsInAlternativeExcessWidthRow].SelectionQueries.Add(searchPoint);
                        }

                        isValid = false;
                    }
                    if (false /* !allowedNeedleActionsInFunctionRowsCa.Contains(needleActionFrontAltExcessWidthRow[i]) || !allowedNeedleActionsInFunctionRowsCa.Contains(needleActionRearAltExcessWidthRow[i]): other version (the list holds only another version's function-row actions) */)
                    {
                        uint columnId = ColorArrangement.StateData.GetColumnByIndex(i).ColumnId;
                        string searchPoint = this.searchSyntaxGenerator.SearchPointById(columnId, alternativeExcessWidthRow.RowId);

                        if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_InvalidNeedleActionInRow))
                        {
                            Position<uint> position = new(columnId, alternativeExcessWidthRow.RowId);
                            cacErrorMessages[CACheckMessageKind.CAC_InvalidNeedleActionInRow] = new CAC_InvalidNeedleActionInRowMessage(ColorArrangement.StateData, searchPoint, position);
                        }
                        else
                        {
                            cacErrorMessages[CACheckMessageKind.CAC_InvalidNeedleActionInRow].SelectionQueries.Add(searchPoint);
                        }

                        isValid = false;
                    }
                }
            }
            // Repeat row buffers. The symbols define the whole column layout, and colorIndexFront
            // is read only to require that the repeat row itself carries no color.
            repeatRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out Key16[]? colorIndexFrontRepeatRow);
            repeatRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).TryGetInternalBuffer(out SymbolId[]? symbolIdRepeatRow);
            repeatRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out NeedleActionId[] needleActionFrontRepeatRow);
            repeatRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out NeedleActionId[] needleActionRearRepeatRow);

            // State of the run scan: isRepeatRangeStarted tells whether a run is open, and
            // repeatRangeStarted holds that run's first column.
            bool isRepeatRangeStarted = false;
            int repeatRangeStarted = 0;
            // Splits the repeat row into spans. Separator symbols (ExtensionCyclesStart,
            // ExtensionCyclesEnd, ExtensionRefColumn and the four YAxis symbols) close any open
            // run and belong to no span. A switch between border and non-border symbols, or
            // between PatternBorderStart and PatternBorderEnd, also closes the run and opens a new
            // one. Example: YAxisLeft, RefColumn, A, A, PatternBorderStart, PatternBorderStart,
            // YAxisRight, CyclesEnd gives shape columns 0 and 6, reference column 1, color span
            // (2, 2), border span (4, 2) and repeat column 7.
            for (int column = 0; column < symbolIdRepeatRow.Length; column++)
            {
                // Empty symbols (value 0) are allowed anywhere in the repeat row. Every other
                // symbol must be in allowedSymbolsInRepeatRowCa, which is matched by exact value
                // rather than by ranges.
                if ((ushort)symbolIdRepeatRow[column] != 0 && !allowedSymbolsInRepeatRowCa.Contains(symbolIdRepeatRow[column]))
                {
                    uint columnId = ColorArrangement.StateData.GetColumnByIndex(column).ColumnId;
                    string searchPoint = this.searchSyntaxGenerator.SearchPointById(columnId, repeatRow.RowId);

                    if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_InvalidSymbolsInRepeatRow))
                    {
                        Position<uint> position = new(columnId, repeatRow.RowId);
                        cacErrorMessages[CACheckMessageKind.CAC_InvalidSymbolsInRepeatRow] = new CAC_InvalidSymbolsInRepeatRowMessage(ColorArrangement.StateData, searchPoint, position);
                    }
                    else
                    {
                        cacErrorMessages[CACheckMessageKind.CAC_InvalidSymbolsInRepeatRow].SelectionQueries.Add(searchPoint);
                    }

                    isValid = false;
                }

                if (false /* !allowedNeedleActionsInFunctionRowsCa.Contains(needleActionFrontRepeatRow[column]) || !allowedNeedleActionsInFunctionRowsCa.Contains(needleActionRearRepeatRow[column]): other version (the list holds only another version's function-row actions) */)
                {
                    uint columnId = ColorArrangement.StateData.GetColumnByIndex(column).ColumnId;
                    string searchPoint = this.searchSyntaxGenerator.SearchPointById(columnId, repeatRow.RowId);

                    if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_InvalidNeedleActionInRow))
                    {
                        Position<uint> position = new(columnId, repeatRow.RowId);
                        cacErrorMessages[CACheckMessageKind.CAC_InvalidNeedleActionInRow] = new CAC_InvalidNeedleActionInRowMessage(ColorArrangement.StateData, searchPoint, position);
                    }
                    else
                    {
                        cacErrorMessages[CACheckMessageKind.CAC_InvalidNeedleActionInRow].SelectionQueries.Add(searchPoint);
                    }

                    isValid = false;
                }

                // The repeat row holds function symbols only, so any non-zero front color key in
                // it is reported.
                if (colorIndexFrontRepeatRow[column].Key != 0)
                {
                    uint columnId = ColorArrangement.StateData.GetColumnByIndex(column).ColumnId;
                    string searchPoint = this.searchSyntaxGenerator.SearchPointById(columnId, repeatRow.RowId);

                    if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_InvalidColorEntry))
                    {
                        Position<uint> position = new(columnId, repeatRow.RowId);
                        cacErrorMessages[CACheckMessageKind.CAC_InvalidColorEntry] = new CAC_InvalidColorEntryMessage(ColorArrangement.StateData, searchPoint, position);
                    }
                    else
                    {
                        cacErrorMessages[CACheckMessageKind.CAC_InvalidColorEntry].SelectionQueries.Add(searchPoint);
                    }

                    isValid = false;
                }

                // Shape and reference columns are recorded here. They are also separators in the
                // span logic below, so they never lie inside a color or border span.
                if (symbolIdRepeatRow[column] == SymbolId.ExtensionYAxisLeft || symbolIdRepeatRow[column] == SymbolId.ExtensionYAxisRight || symbolIdRepeatRow[column] == SymbolId.ExtensionYAxisLeftDouble || symbolIdRepeatRow[column] == SymbolId.ExtensionYAxisRightDouble)
                {
                    shapeColumnIndexes.Add(column);
                }

                if (symbolIdRepeatRow[column] == SymbolId.ExtensionRefColumn)
                {
                    referenceColumnIndexes.Add(column);
                }

                // Closing a run at a separator: the run ends at column − 1, and its kind is taken
                // from that last column. Reading column − 1 cannot go below zero, because a run is
                // only open after it was started at an earlier column.
                if (
                    symbolIdRepeatRow[column] == SymbolId.ExtensionCyclesEnd
                    || symbolIdRepeatRow[column] == SymbolId.ExtensionYAxisLeft
                    || symbolIdRepeatRow[column] == SymbolId.ExtensionYAxisRight
                    || symbolIdRepeatRow[column] == SymbolId.ExtensionYAxisLeftDouble
                    || symbolIdRepeatRow[column] == SymbolId.ExtensionYAxisRightDouble
                    || symbolIdRepeatRow[column] == SymbolId.ExtensionRefColumn
                    || symbolIdRepeatRow[column] == SymbolId.ExtensionCyclesStart)
                {
                    // Only an open run is closed. Two separators next to each other, such as a
                    // reference column right after a shape column, create no empty span.
                    if (isRepeatRangeStarted)
                    {
                        isRepeatRangeStarted = false;
                        PhxSpan<int> repeatRange = new()
                        {
                            Start = repeatRangeStarted,
                            Count = column - repeatRangeStarted,
                        };

                        if (symbolIdRepeatRow[column - 1] == SymbolId.PatternBorderStart || symbolIdRepeatRow[column - 1] == SymbolId.PatternBorderEnd)
                        {
                            patternBorderSpans.Add(repeatRange);
                        }
                        else
                        {
                            colorColumnSpans.Add(repeatRange);
                        }
                    }
                }
                else if (symbolIdRepeatRow[column] == SymbolId.PatternBorderStart || symbolIdRepeatRow[column] == SymbolId.PatternBorderEnd)
                {
                    // A border symbol that differs from its left neighbour ends the open run
                    // there. That covers a color run followed by a border column, and a
                    // PatternBorderStart run followed by PatternBorderEnd. Consecutive equal
                    // border symbols keep extending the same border run, so every column of a
                    // border span holds the same symbol.
                    if (isRepeatRangeStarted && symbolIdRepeatRow[column] != symbolIdRepeatRow[column - 1])
                    {
                        PhxSpan<int> fillRepeatRange = new()
                        {
                            Start = repeatRangeStarted,
                            Count = column - repeatRangeStarted
                        };

                        if (symbolIdRepeatRow[column - 1] == SymbolId.PatternBorderStart || symbolIdRepeatRow[column - 1] == SymbolId.PatternBorderEnd)
                        {
                            patternBorderSpans.Add(fillRepeatRange);
                        }
                        else
                        {
                            colorColumnSpans.Add(fillRepeatRange);
                        }

                        // The new run starts at this border column; its kind is decided when it
                        // closes.
                        repeatRangeStarted = column;
                    }
                    else if (!isRepeatRangeStarted)
                    {
                        isRepeatRangeStarted = true;
                        repeatRangeStarted = column;
                    }
                }
                else if (!isRepeatRangeStarted)
                {
                    // Any other symbol, including an empty one, opens a run when none is open. If
                    // a run is open, the symbol either continues a color run or, in the branch
                    // below, ends a border run.
                    isRepeatRangeStarted = true;
                    repeatRangeStarted = column;
                }
                else if (symbolIdRepeatRow[column - 1] is SymbolId.PatternBorderStart or SymbolId.PatternBorderEnd)
                {
                    // A non-border symbol right after a border run closes that border run and
                    // starts a color run at this column, without any separator between them.
                    PhxSpan<int> repeatRange = new()
                    {
                        Start = repeatRangeStarted,
                        Count = column - repeatRangeStarted,
                    };
                    patternBorderSpans.Add(repeatRange);
                    repeatRangeStarted = column;
                }
            }

            // The last column must hold ExtensionCyclesEnd and becomes the repeat column. Because
            // ExtensionCyclesEnd is a separator, it also closes any run still open. A run left
            // open after the loop would not be added to either list.
            if (symbolIdRepeatRow[symbolIdRepeatRow.Length - 1] == SymbolId.ExtensionCyclesEnd)
            {
                repeatColumnIndex = symbolIdRepeatRow.Length - 1;
            }
            else
            {
                // Otherwise the last column is reported and repeatColumnIndex stays −1, so no
                // column is treated as the repeat column in the executive rows.
                uint columnId = ColorArrangement.StateData.GetColumnByIndex(symbolIdRepeatRow.Length - 1).ColumnId;
                string searchPoint = this.searchSyntaxGenerator.SearchPointById(columnId, repeatRow.RowId);
                (uint? column, uint row, ControlDataKind? controlKind) pinPos = (columnId, repeatRow.RowId, null);
                // This message kind takes lists of search points and pin tuples. A pin with a
                // column ID marks a cell. Pins elsewhere use a null column and a ControlDataKind
                // to mark a control entry of the row instead.
                if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_InvalidSymbolInLastColumn))
                {
                    cacErrorMessages[CACheckMessageKind.CAC_InvalidSymbolInLastColumn] = new CAC_InvalidSymbolInLastColumnMessage(ColorArrangement.StateData, new List<string>() { searchPoint }, new List<(uint? column, uint row, ControlDataKind? controlKind)>() { pinPos });
                }
                else
                {
                    cacErrorMessages[CACheckMessageKind.CAC_InvalidSymbolInLastColumn].PinPositions.Add(pinPos);
                    cacErrorMessages[CACheckMessageKind.CAC_InvalidSymbolInLastColumn].SelectionQueries.Add(searchPoint);
                }

                isValid = false;
            }

            // Shape columns bound the fabric. At least one is required, the first must be exactly
            // ExtensionYAxisLeft, and when there are two or more the last must be exactly
            // ExtensionYAxisRight. The Double variants can therefore only appear between the
            // outermost pair.
            if (shapeColumnIndexes.Count == 0)
            {
                cacErrorMessages[CACheckMessageKind.CAC_ShapeColumnsMissing] = new CAC_ShapeColumnsMissingMessage(null);
                isValid = false;
            }
            else
            {
                if (symbolIdRepeatRow[shapeColumnIndexes.First()] != SymbolId.ExtensionYAxisLeft)
                {
                    uint columnId = ColorArrangement.StateData.GetColumnByIndex(shapeColumnIndexes.First()).ColumnId;
                    string searchPoint = this.searchSyntaxGenerator.SearchPointById(columnId, repeatRow.RowId);

                    if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_FabricPieceSymbolsMissing))
                    {
                        Position<uint> position = new(columnId, repeatRow.RowId);
                        cacErrorMessages[CACheckMessageKind.CAC_FabricPieceSymbolsMissing] = new CAC_FabricPieceSymbolsMissingMessage(ColorArrangement.StateData, searchPoint, position);
                    }
                    else
                    {
                        cacErrorMessages[CACheckMessageKind.CAC_FabricPieceSymbolsMissing].SelectionQueries.Add(searchPoint);
                    }

                    isValid = false;
                }

                // With a single shape column only the left check applies; the odd-count check
                // below reports that case.
                if (shapeColumnIndexes.Count > 1)
                {
                    if (symbolIdRepeatRow[shapeColumnIndexes.Last()] != SymbolId.ExtensionYAxisRight)
                    {
                        uint columnId = ColorArrangement.StateData.GetColumnByIndex(shapeColumnIndexes.Last()).ColumnId;
                        string searchPoint = this.searchSyntaxGenerator.SearchPointById(columnId, repeatRow.RowId);

                        if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_FabricPieceSymbolsMissing))
                        {
                            Position<uint> position = new(columnId, repeatRow.RowId);
                            cacErrorMessages[CACheckMessageKind.CAC_FabricPieceSymbolsMissing] = new CAC_FabricPieceSymbolsMissingMessage(ColorArrangement.StateData, searchPoint, position);
                        }
                        else
                        {
                            cacErrorMessages[CACheckMessageKind.CAC_FabricPieceSymbolsMissing].SelectionQueries.Add(searchPoint);
                        }

                        isValid = false;
                    }
                }
            }

            // Walks the shape columns in order and checks each against its left neighbour. After
            // ExtensionYAxisLeft or ExtensionYAxisLeftDouble must come ExtensionYAxisRight or
            // ExtensionYAxisRightDouble. After ExtensionYAxisRight only ExtensionYAxisLeft may
            // follow, and after ExtensionYAxisRightDouble only ExtensionYAxisLeftDouble.
            // lastSymbol starts at 0, so the first shape column passes here. Example: Left, Right,
            // Left, RightDouble passes; Left, Left reports the second column; Left, RightDouble,
            // Left reports the third.
            SymbolId lastSymbol = 0;
            foreach (var index in shapeColumnIndexes)
            {
                if (lastSymbol == SymbolId.ExtensionYAxisLeft && symbolIdRepeatRow[index] != SymbolId.ExtensionYAxisRight && symbolIdRepeatRow[index] != SymbolId.ExtensionYAxisRightDouble
                    || lastSymbol == SymbolId.ExtensionYAxisLeftDouble && symbolIdRepeatRow[index] != SymbolId.ExtensionYAxisRight && symbolIdRepeatRow[index] != SymbolId.ExtensionYAxisRightDouble
                    || lastSymbol == SymbolId.ExtensionYAxisRight && symbolIdRepeatRow[index] != SymbolId.ExtensionYAxisLeft
                    || lastSymbol == SymbolId.ExtensionYAxisRightDouble && symbolIdRepeatRow[index] != SymbolId.ExtensionYAxisLeftDouble)
                {

                    uint columnId = ColorArrangement.StateData.GetColumnByIndex(index).ColumnId;
                    string searchPoint = this.searchSyntaxGenerator.SearchPointById(columnId, repeatRow.RowId);
                    (uint? column, uint row, ControlDataKind? controlKind) pinPos = (columnId, repeatRow.RowId, null);
                    if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_InvalidShapeColorPairs))
                    {
                        cacErrorMessages[CACheckMessageKind.CAC_InvalidShapeColorPairs] = new CAC_InvalidShapeColorPairsMessage(ColorArrangement.StateData, new List<string>() { searchPoint }, new List<(uint? column, uint row, ControlDataKind? controlKind)>() { pinPos });
                    }
                    else
                    {
                        cacErrorMessages[CACheckMessageKind.CAC_InvalidShapeColorPairs].PinPositions.Add(pinPos);
                        cacErrorMessages[CACheckMessageKind.CAC_InvalidShapeColorPairs].SelectionQueries.Add(searchPoint);
                    }

                    isValid = false;
                }

                // Updated after the check, so the next shape column is compared with this one
                // whether or not this one was reported.
                lastSymbol = symbolIdRepeatRow[index];
            }

            // An odd number of shape columns cannot form left/right pairs. This assignment does
            // not test ContainsKey, so it replaces any pair message built in the loop above with
            // one that names only the last shape column.
            if (shapeColumnIndexes.Count % 2 != 0)
            {
                uint columnId = ColorArrangement.StateData.GetColumnByIndex(shapeColumnIndexes.Last()).ColumnId;
                string searchPoint = this.searchSyntaxGenerator.SearchPointById(columnId, repeatRow.RowId);
                (uint? column, uint row, ControlDataKind? controlKind) pinPos = (columnId, repeatRow.RowId, null);
                cacErrorMessages[CACheckMessageKind.CAC_InvalidShapeColorPairs] = new CAC_InvalidShapeColorPairsMessage(ColorArrangement.StateData, new List<string>() { searchPoint }, new List<(uint? column, uint row, ControlDataKind? controlKind)>() { pinPos });

                isValid = false;
            }

            // Search row buffers. colorFronts is used well beyond the search row checks: the span
            // checks and the executive-row color checks read it as the search color of each
            // column.
            searchRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).TryGetInternalBuffer(out SymbolId[] symbolIdSearchRowCache);
            searchRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out Key16[] colorFronts);
            searchRow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).TryGetInternalBuffer(out Key16[] colorRears);
            searchRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out NeedleActionId[] needleActionFrontSearchRow);
            searchRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out NeedleActionId[] needleActionRearSearchRow);
            searchRow.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).TryGetInternalBuffer(out KeKey16[] keKeySearchRow);

            // Distinct non-empty front colors of the search row, split by table color type.
            // placeHolderColorUsed is also kept for the executive rows, where a placeholder color
            // is accepted only if the search row uses it.
            List<Key16> colorsInSearchRow = colorFronts.ToHashSet().Where(k => k.Key != Key16.Empty.Key).ToList();
            List<Key16> placeHolderColorUsed = colorsInSearchRow.Where(k => k.GetTableColorType() == TableColorTypes.PlaceHolderColor).ToList();
            List<Key16> searchColorsUsed = colorsInSearchRow.Where(k => k.GetTableColorType() != TableColorTypes.PlaceHolderColor).ToList();

            // A search row uses either placeholder colors or search colors, never both. The
            // message selects the whole search row and pins column index 2, which exists because
            // at least three columns were required above.
            if (placeHolderColorUsed.Any() && searchColorsUsed.Any())
            {
                uint columnId = ColorArrangement.StateData.GetColumnByIndex(2).ColumnId;
                string searchPoint = this.searchSyntaxGenerator.SearchRowById(searchRow.RowId);
                if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_InvalidMixOfColorsInSearchRow))
                {
                    Position<uint> position = new(columnId, searchRow.RowId);
                    cacErrorMessages[CACheckMessageKind.CAC_InvalidMixOfColorsInSearchRow] = new CAC_InvalidMixOfColorsInSearchRowMessage(ColorArrangement.StateData, searchPoint, position);
                }
                else
                {
                    cacErrorMessages[CACheckMessageKind.CAC_InvalidMixOfColorsInSearchRow].SelectionQueries.Add(searchPoint);
                }

                isValid = false;
            }

            // Column 0 (the function column) and the last column (the repeat column) are excluded.
            // Every inner column is checked against the repeat row layout above it.
            for (int column = 1; column < symbolIdSearchRowCache.Length - 1; column++) // [1 .. Length - 2]
            {
                // A non-empty symbol must fall in one of the allowedSymbolsInSearchRowCa ranges,
                // but only when the cell's KeKey is zero. A cell carrying a KeKey is exempt from
                // this symbol check.
                if ((ushort)symbolIdSearchRowCache[column] != 0 && keKeySearchRow[column].Key == 0 && !allowedSymbolsInSearchRowCa.Any(range => range.Contains(symbolIdSearchRowCache[column])))
                {
                    uint columnId = ColorArrangement.StateData.GetColumnByIndex(column).ColumnId;
                    string searchPoint = this.searchSyntaxGenerator.SearchPointById(columnId, searchRow.RowId);

                    if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_InvalidSymbolsInSearchRow))
                    {
                        Position<uint> position = new(columnId, searchRow.RowId);
                        cacErrorMessages[CACheckMessageKind.CAC_InvalidSymbolsInSearchRow] = new CAC_InvalidSymbolsInSearchRowMessage(ColorArrangement.StateData, searchPoint, position);
                    }
                    else
                    {
                        cacErrorMessages[CACheckMessageKind.CAC_InvalidSymbolsInSearchRow].SelectionQueries.Add(searchPoint);
                    }

                    isValid = false;
                }

                // Symbol values 4200 to 4231 are tied to the KW state. In a KW state they are
                // limited to search cells under an ExtensionYAxisLeft repeat symbol, and required
                // there. Outside a KW state they are reported wherever they appear.
                if (ColorArrangement.StateData.IsStateKw)
                {
                    if (symbolIdRepeatRow[column] != SymbolId.ExtensionYAxisLeft && (ushort)symbolIdSearchRowCache[column] >= 4200 && (ushort)symbolIdSearchRowCache[column] <= 4231)
                    {
                        uint columnId = ColorArrangement.StateData.GetColumnByIndex(column).ColumnId;
                        string searchPoint = this.searchSyntaxGenerator.SearchPointById(columnId, searchRow.RowId);

                        if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_InvalidSymbolEntry))
                        {
                            Position<uint> position = new(columnId, searchRow.RowId);
                            cacErrorMessages[CACheckMessageKind.CAC_InvalidSymbolEntry] = new CAC_InvalidSymbolEntryMessage(ColorArrangement.StateData, searchPoint, position);
                        }
                        else
                        {
                            cacErrorMessages[CACheckMessageKind.CAC_InvalidSymbolEntry].SelectionQueries.Add(searchPoint);
                        }

                        isValid = false;
                    }
                    else if (symbolIdRepeatRow[column] == SymbolId.ExtensionYAxisLeft && ((ushort)symbolIdSearchRowCache[column] < 4200 || (ushort)symbolIdSearchRowCache[column] > 4231))
                    {
                        // Under an ExtensionYAxisLeft column in a KW state, any value outside 4200
                        // to 4231 is reported. That includes an empty symbol, since 0 is below
                        // 4200.
                        uint columnId = ColorArrangement.StateData.GetColumnByIndex(column).ColumnId;
                        string searchPoint = this.searchSyntaxGenerator.SearchPointById(columnId, searchRow.RowId);

                        if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_MissingKwFormPieceNumber))
                        {
                            Position<uint> position = new(columnId, searchRow.RowId);
                            cacErrorMessages[CACheckMessageKind.CAC_MissingKwFormPieceNumber] = new CAC_MissingKwFormPieceNumberMessage(ColorArrangement.StateData, searchPoint, position);
                        }
                        else
                        {
                            cacErrorMessages[CACheckMessageKind.CAC_MissingKwFormPieceNumber].SelectionQueries.Add(searchPoint);
                        }

                        isValid = false;
                    }
                }
                else
                {
                    if ((ushort)symbolIdSearchRowCache[column] >= 4200 && (ushort)symbolIdSearchRowCache[column] <= 4231)
                    {
                        uint columnId = ColorArrangement.StateData.GetColumnByIndex(column).ColumnId;
                        string searchPoint = this.searchSyntaxGenerator.SearchPointById(columnId, searchRow.RowId);

                        if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_SymbolOnlyForKwState))
                        {
                            Position<uint> position = new(columnId, searchRow.RowId);
                            cacErrorMessages[CACheckMessageKind.CAC_SymbolOnlyForKwState] = new CAC_SymbolOnlyForKwStateMessage(ColorArrangement.StateData, searchPoint, position);
                        }
                        else
                        {
                            cacErrorMessages[CACheckMessageKind.CAC_SymbolOnlyForKwState].SelectionQueries.Add(searchPoint);
                        }

                        isValid = false;
                    }
                }

                // Float on either bed side makes the cell an outside-form position, which must
                // carry no front color. Any other action is accepted only when
                // NeedleActionIdExtensionInData.IsEmptyOrNANot returns true for both sides.
                if (needleActionFrontSearchRow[column] == NeedleActionId.Float || needleActionRearSearchRow[column] == NeedleActionId.Float)
                {
                    if (colorFronts[column].Key != 0)
                    {
                        uint columnId = ColorArrangement.StateData.GetColumnByIndex(column).ColumnId;
                        string searchPoint = this.searchSyntaxGenerator.SearchPointById(columnId, searchRow.RowId);

                        if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_OutsideFormWithColor))
                        {
                            Position<uint> position = new(columnId, searchRow.RowId);
                            cacErrorMessages[CACheckMessageKind.CAC_OutsideFormWithColor] = new CAC_OutsideFormWithColorMessage(ColorArrangement.StateData, searchPoint, position);
                        }
                        else
                        {
                            cacErrorMessages[CACheckMessageKind.CAC_OutsideFormWithColor].SelectionQueries.Add(searchPoint);
                        }

                        isValid = false;
                    }
                }
                else if (!NeedleActionIdExtensionInData.IsEmptyOrNANot(needleActionFrontSearchRow[column]) || !NeedleActionIdExtensionInData.IsEmptyOrNANot(needleActionRearSearchRow[column]))
                {
                    uint columnId = ColorArrangement.StateData.GetColumnByIndex(column).ColumnId;
                    string searchPoint = this.searchSyntaxGenerator.SearchPointById(columnId, searchRow.RowId);

                    if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_InvalidNeedleActionInRow))
                    {
                        Position<uint> position = new(columnId, searchRow.RowId);
                        cacErrorMessages[CACheckMessageKind.CAC_InvalidNeedleActionInRow] = new CAC_InvalidNeedleActionInRowMessage(ColorArrangement.StateData, searchPoint, position);
                    }
                    else
                    {
                        cacErrorMessages[CACheckMessageKind.CAC_InvalidNeedleActionInRow].SelectionQueries.Add(searchPoint);
                    }

                    isValid = false;
                }

                // Columns inside a pattern border span may have no front color in the search row
                // and may not hold SelectMysp. The two rules are reported independently, so one
                // cell can raise both.
                if (symbolIdRepeatRow[column] == SymbolId.PatternBorderStart || symbolIdRepeatRow[column] == SymbolId.PatternBorderEnd)
                {
                    if (colorFronts[column].Key != 0)
                    {
                        uint columnId = ColorArrangement.StateData.GetColumnByIndex(column).ColumnId;
                        string searchPoint = this.searchSyntaxGenerator.SearchPointById(columnId, searchRow.RowId);

                        if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_PatternBorderSymbolWithColor))
                        {
                            Position<uint> position = new(columnId, searchRow.RowId);
                            cacErrorMessages[CACheckMessageKind.CAC_PatternBorderSymbolWithColor] = new CAC_PatternBorderSymbolWithColorMessage(ColorArrangement.StateData, searchPoint, position);
                        }
                        else
                        {
                            cacErrorMessages[CACheckMessageKind.CAC_PatternBorderSymbolWithColor].SelectionQueries.Add(searchPoint);
                        }

                        isValid = false;
                    }
                    if (symbolIdSearchRowCache[column] == SymbolId.SelectMysp)
                    {
                        uint columnId = ColorArrangement.StateData.GetColumnByIndex(column).ColumnId;
                        string searchPoint = this.searchSyntaxGenerator.SearchPointById(columnId, searchRow.RowId);

                        if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_PatternBorderColumnInvalidSymbol))
                        {
                            Position<uint> position = new(columnId, searchRow.RowId);
                            cacErrorMessages[CACheckMessageKind.CAC_PatternBorderColumnInvalidSymbol] = new CAC_PatternBorderColumnInvalidSymbolMessage(ColorArrangement.StateData, searchPoint, position);
                        }
                        else
                        {
                            cacErrorMessages[CACheckMessageKind.CAC_PatternBorderColumnInvalidSymbol].SelectionQueries.Add(searchPoint);
                        }
                        isValid = false;
                    }
                }

                // Reference and shape columns may carry no front color in the search row either.
                if (referenceColumnIndexes.Contains(column) || shapeColumnIndexes.Contains(column))
                {
                    if (colorFronts[column].Key != 0)
                    {
                        uint columnId = ColorArrangement.StateData.GetColumnByIndex(column).ColumnId;
                        string searchPoint = this.searchSyntaxGenerator.SearchPointById(columnId, searchRow.RowId);

                        if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_ReferenceColumnWithColor))
                        {
                            Position<uint> position = new(columnId, searchRow.RowId);
                            cacErrorMessages[CACheckMessageKind.CAC_ReferenceColumnWithColor] = new CAC_ReferenceColumnWithColorMessage(ColorArrangement.StateData, searchPoint, position);
                        }
                        else
                        {
                            cacErrorMessages[CACheckMessageKind.CAC_ReferenceColumnWithColor].SelectionQueries.Add(searchPoint);
                        }

                        isValid = false;
                    }
                }

                // Front and rear color keys must match in every inner column. The span checks
                // below read only colorFronts.
                if (colorFronts[column].Key != colorRears[column].Key)
                {
                    uint columnId = ColorArrangement.StateData.GetColumnByIndex(column).ColumnId;
                    string searchPoint = this.searchSyntaxGenerator.SearchPointById(columnId, searchRow.RowId);

                    if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_DifferentColorsFrontRear))
                    {
                        Position<uint> position = new(columnId, searchRow.RowId);
                        cacErrorMessages[CACheckMessageKind.CAC_DifferentColorsFrontRear] = new CAC_DifferentColorsFrontRearMessage(ColorArrangement.StateData, searchPoint, position);
                    }
                    else
                    {
                        cacErrorMessages[CACheckMessageKind.CAC_DifferentColorsFrontRear].SelectionQueries.Add(searchPoint);
                    }

                    isValid = false;
                }
            }
            // Search colors recorded from the color spans processed so far. Each span's search
            // colors are compared with this set, so a color recorded from an earlier span may not
            // reappear in a later one.
            HashSet<Key16> usedColorsInRepeatRepeat = new();

            // Each color span is checked on its own. The checks cover the sequence of repeat
            // symbols and search colors across its columns, its reference column, its colors
            // against earlier spans, and, with an alternative row, its conditional numbers.
            foreach (var span in colorColumnSpans)
            {
                if (shapeColumnIndexes.Any(index => span.Contains(index)))
                {
                    usedColorsInRepeatRepeat.Clear();
                }

                // State for the column walk. blockedColorElement and usedColorKey hold the repeat
                // symbol and search color of the previous column, starting with the span's first
                // column. The four flags record which kinds of repeat symbol have appeared so far:
                // ExtensionCondition sets hasRepeatStartSymbol, ExtensionRefSelect sets
                // multiRepeatDetected, an excess width symbol sets excessWidthDetected, and a
                // multi repeat symbol clears allowMultiFunctions.
                SymbolId blockedColorElement = symbolIdRepeatRow[span.Start];
                Key16 usedColorKey = colorFronts[span.Start];
                HashSet<Key16> usedColorsInRange = new() { usedColorKey };
                bool allowMultiFunctions = true;
                bool excessWidthDetected = false;
                bool multiRepeatDetected = false;
                bool hasRepeatStartSymbol = false;

                if (blockedColorElement == SymbolId.ExtensionCondition)
                {
                    hasRepeatStartSymbol = true;
                }
                else if (blockedColorElement == SymbolId.ExtensionRefSelect)
                {
                    multiRepeatDetected = true;
                }
                else if (IsAnyExcessWidthSymbol(blockedColorElement))
                {
                    excessWidthDetected = true;
                }
                else if (IsAnyMultiRepeatSymbol(blockedColorElement))
                {
                    allowMultiFunctions = false;
                }

                // Each color span needs a reference column directly to its left, at Start − 1. The
                // message selects the whole span on the repeat row. The span Start is remembered
                // so the row loop does not look for a reference column for this span.
                if (!referenceColumnIndexes.Contains(span.Start - 1))
                {
                    spansWithoutReference.Add(span.Start);
                    uint startColumnId = ColorArrangement.StateData.GetColumnByIndex(span.Start).ColumnId;
                    uint endColumnId = ColorArrangement.StateData.GetColumnByIndex(span.Start + span.Count - 1).ColumnId;
                    string searchPoint = this.searchSyntaxGenerator.SearchRectangleById(startColumnId, repeatRow.RowId, endColumnId, repeatRow.RowId);

                    if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_MissingReferenceColumn))
                    {
                        Position<uint> position = new(startColumnId, repeatRow.RowId);
                        cacErrorMessages[CACheckMessageKind.CAC_MissingReferenceColumn] = new CAC_MissingReferenceColumnMessage(ColorArrangement.StateData, searchPoint, position);
                    }
                    else
                    {
                        cacErrorMessages[CACheckMessageKind.CAC_MissingReferenceColumn].SelectionQueries.Add(searchPoint);
                    }

                    isValid = false;
                }

                // Walks the span from its second column, comparing each column with the previous
                // one.
                for (int column = span.Start + 1; column < span.Start + span.Count; column++)
                {
                    // While multi functions are still allowed, meeting one of the four MultiRepeat
                    // symbols ends that phase and clears the other three flags, so the order rules
                    // restart for the part after it. After an ExtensionCondition, an excess width
                    // symbol or ExtensionRefSelect also ends the phase, but keeps the flags.
                    if (allowMultiFunctions)
                    {
                        if (symbolIdRepeatRow[column] == SymbolId.MultiRepeatStartLeft
                            || symbolIdRepeatRow[column] == SymbolId.MultiRepeatEndLeft
                            || symbolIdRepeatRow[column] == SymbolId.MultiRepeatStartRight
                            || symbolIdRepeatRow[column] == SymbolId.MultiRepeatEndRight)
                        {
                            allowMultiFunctions = false;
                            excessWidthDetected = false;
                            multiRepeatDetected = false;
                            hasRepeatStartSymbol = false;
                        }
                        else if (hasRepeatStartSymbol)
                        {
                            if (IsAnyExcessWidthSymbol(symbolIdRepeatRow[column]) || symbolIdRepeatRow[column] == SymbolId.ExtensionRefSelect)
                            {
                                allowMultiFunctions = false;
                            }
                        }
                    }

                    // Search same color
                    if (colorFronts[column].Key == usedColorKey.Key)
                    {
                        // Same search color as the previous column. A different repeat symbol with
                        // the same repeat function is an error. A symbol of another function
                        // empties the chain of nested colors. An identical symbol simply continues
                        // the chain.
                        if (symbolIdRepeatRow[column] != blockedColorElement)
                        {
                            // IsSameRepeatFunction groups repeat symbols. Two different symbols of
                            // one group in adjacent columns with the same search color are
                            // reported on the repeat row.
                            if (IsSameRepeatFunction(symbolIdRepeatRow[column], blockedColorElement))
                            {
                                uint columnId = ColorArrangement.StateData.GetColumnByIndex(column).ColumnId;
                                string searchPoint = this.searchSyntaxGenerator.SearchPointById(columnId, repeatRow.RowId);

                                if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_DifferentRepeatSymbolsWithSameSearchColor))
                                {
                                    Position<uint> position = new(columnId, repeatRow.RowId);
                                    cacErrorMessages[CACheckMessageKind.CAC_DifferentRepeatSymbolsWithSameSearchColor] =
                                        new CAC_DifferentRepeatSymbolsWithSameSearchColorMessage(ColorArrangement.StateData, searchPoint, position);
                                }
                                else
                                {
                                    cacErrorMessages[CACheckMessageKind.CAC_DifferentRepeatSymbolsWithSameSearchColor].SelectionQueries.Add(searchPoint);
                                }

                                isValid = false;
                            }
                            else
                            {
                                usedColorsInRange.Clear();
                            }
                        }
                    }
                    else if (IsSameRepeatFunction(symbolIdRepeatRow[column], blockedColorElement))
                    {
                        // Different color, same repeat function: a color that already appeared in
                        // the current chain coming back after another color is reported on the
                        // search row. Example with one repeat function across three columns:
                        // colors A, B, A reports the third column, while A, A, B passes.
                        if (usedColorsInRange.Contains(colorFronts[column]))
                        {
                            uint columnId = ColorArrangement.StateData.GetColumnByIndex(column).ColumnId;
                            string searchPoint = this.searchSyntaxGenerator.SearchPointById(columnId, searchRow.RowId);

                            if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_NestedSearchColorWithSameRepeatSymbols))
                            {
                                Position<uint> position = new(columnId, searchRow.RowId);
                                cacErrorMessages[CACheckMessageKind.CAC_NestedSearchColorWithSameRepeatSymbols] = new CAC_NestedSearchColorWithSameRepeatSymbolsMessage(ColorArrangement.StateData, searchPoint, position);
                            }
                            else
                            {
                                cacErrorMessages[CACheckMessageKind.CAC_NestedSearchColorWithSameRepeatSymbols].SelectionQueries.Add(searchPoint);
                            }

                            isValid = false;
                        }
                    }
                    else // exclude same colors and nested same symbols
                    {
                        // A different color together with a different repeat function ends the
                        // chain, so colors seen before it can be used again.
                        usedColorsInRange.Clear();
                    }

                    // Order rules apply only where the repeat symbol changes. While multi
                    // functions are allowed, an excess width symbol may not follow
                    // ExtensionRefSelect or ExtensionCondition, and ExtensionRefSelect may not
                    // follow ExtensionCondition. The single & evaluates both operands but gives
                    // the same result as &&.
                    if (symbolIdRepeatRow[column] != blockedColorElement)
                    {
                        if (allowMultiFunctions)
                        {
                            if (IsAnyExcessWidthSymbol(symbolIdRepeatRow[column]) && (multiRepeatDetected || hasRepeatStartSymbol))
                            {
                                uint columnId = ColorArrangement.StateData.GetColumnByIndex(column).ColumnId;
                                string searchPoint = this.searchSyntaxGenerator.SearchPointById(columnId, repeatRow.RowId);

                                if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_InvalidOrderOfRepeatSymbols))
                                {
                                    Position<uint> position = new(columnId, repeatRow.RowId);
                                    cacErrorMessages[CACheckMessageKind.CAC_InvalidOrderOfRepeatSymbols] = new CAC_InvalidOrderOfRepeatSymbolsMessage(ColorArrangement.StateData, searchPoint, position);
                                }
                                else
                                {
                                    cacErrorMessages[CACheckMessageKind.CAC_InvalidOrderOfRepeatSymbols].SelectionQueries.Add(searchPoint);

                                }

                                isValid = false;
                            }
                            else if (symbolIdRepeatRow[column] == SymbolId.ExtensionRefSelect & hasRepeatStartSymbol)
                            {
                                uint columnId = ColorArrangement.StateData.GetColumnByIndex(column).ColumnId;
                                string searchPoint = this.searchSyntaxGenerator.SearchPointById(columnId, repeatRow.RowId);

                                if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_InvalidOrderOfRepeatSymbols))
                                {
                                    Position<uint> position = new(columnId, repeatRow.RowId);
                                    cacErrorMessages[CACheckMessageKind.CAC_InvalidOrderOfRepeatSymbols] = new CAC_InvalidOrderOfRepeatSymbolsMessage(ColorArrangement.StateData, searchPoint, position);
                                }
                                else
                                {
                                    cacErrorMessages[CACheckMessageKind.CAC_InvalidOrderOfRepeatSymbols].SelectionQueries.Add(searchPoint);
                                }

                                isValid = false;
                            }
                        }
                        else
                        {
                            // Once multi functions are no longer allowed, three rules apply. A
                            // multi repeat symbol may not follow ExtensionCondition,
                            // ExtensionRefSelect or an excess width symbol. ExtensionCondition may
                            // not follow ExtensionRefSelect or an excess width symbol.
                            // ExtensionRefSelect may not follow an excess width symbol.
                            if (IsAnyMultiRepeatSymbol(symbolIdRepeatRow[column]) && (hasRepeatStartSymbol || multiRepeatDetected || excessWidthDetected))
                            {
                                uint columnId = ColorArrangement.StateData.GetColumnByIndex(column).ColumnId;
                                string searchPoint = this.searchSyntaxGenerator.SearchPointById(columnId, repeatRow.RowId);

                                if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_InvalidOrderOfRepeatSymbols))
                                {
                                    Position<uint> position = new(columnId, repeatRow.RowId);
                                    cacErrorMessages[CACheckMessageKind.CAC_InvalidOrderOfRepeatSymbols] = new CAC_InvalidOrderOfRepeatSymbolsMessage(ColorArrangement.StateData, searchPoint, position);
                                }
                                else
                                {
                                    cacErrorMessages[CACheckMessageKind.CAC_InvalidOrderOfRepeatSymbols].SelectionQueries.Add(searchPoint);
                                }

                                isValid = false;
                            }
                            else if (symbolIdRepeatRow[column] == SymbolId.ExtensionCondition && (multiRepeatDetected || excessWidthDetected))
                            {
                                uint columnId = ColorArrangement.StateData.GetColumnByIndex(column).ColumnId;
                                string searchPoint = this.searchSyntaxGenerator.SearchPointById(columnId, repeatRow.RowId);

                                if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_InvalidOrderOfRepeatSymbols))
                                {
                                    Position<uint> position = new(columnId, repeatRow.RowId);
                                    cacErrorMessages[CACheckMessageKind.CAC_InvalidOrderOfRepeatSymbols] = new CAC_InvalidOrderOfRepeatSymbolsMessage(ColorArrangement.StateData, searchPoint, position);
                                }
                                else
                                {
                                    cacErrorMessages[CACheckMessageKind.CAC_InvalidOrderOfRepeatSymbols].SelectionQueries.Add(searchPoint);
                                }

                                isValid = false;
                            }
                            else if (symbolIdRepeatRow[column] == SymbolId.ExtensionRefSelect & excessWidthDetected)
                            {
                                uint columnId = ColorArrangement.StateData.GetColumnByIndex(column).ColumnId;
                                string searchPoint = this.searchSyntaxGenerator.SearchPointById(columnId, repeatRow.RowId);

                                if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_InvalidOrderOfRepeatSymbols))
                                {
                                    Position<uint> position = new(columnId, repeatRow.RowId);
                                    cacErrorMessages[CACheckMessageKind.CAC_InvalidOrderOfRepeatSymbols] = new CAC_InvalidOrderOfRepeatSymbolsMessage(ColorArrangement.StateData, searchPoint, position);
                                }
                                else
                                {
                                    cacErrorMessages[CACheckMessageKind.CAC_InvalidOrderOfRepeatSymbols].SelectionQueries.Add(searchPoint);
                                }

                                isValid = false;
                            }
                        }
                    }

                    // prepare for next loop round
                    blockedColorElement = symbolIdRepeatRow[column];
                    // The flags are only raised here; they are lowered only by the MultiRepeat
                    // reset above. They therefore describe every symbol seen since the span start
                    // or since that reset.
                    usedColorKey = colorFronts[column];

                    // Same symbol-to-flag mapping as at the span start, applied to the column just
                    // compared.
                    if (blockedColorElement == SymbolId.ExtensionCondition)
                    {
                        hasRepeatStartSymbol = true;
                    }
                    else if (blockedColorElement == SymbolId.ExtensionRefSelect)
                    {
                        multiRepeatDetected = true;
                    }
                    else if (IsAnyExcessWidthSymbol(blockedColorElement))
                    {
                        excessWidthDetected = true;
                    }
                    else if (IsAnyMultiRepeatSymbol(blockedColorElement))
                    {
                        allowMultiFunctions = false;
                    }

                    // The color joins the chain only after the comparison, so a column is never
                    // matched against its own color. The chain is emptied by the Clear calls above
                    // whenever the function or color pattern breaks.
                    usedColorsInRange.Add(usedColorKey);
                }

                // Search Color Check
                HashSet<Key16> usedSearchColorsInSegment = colorFronts.Skip(span.Start).Take(span.Count).Where(k => k.GetTableColorType() != TableColorTypes.PlaceHolderColor).ToHashSet();
                // The span's non-placeholder search colors may not include a color recorded from
                // an earlier span. If none does, usedColorKey is recorded. After the walk it is
                // the search color of the span's last column, so for a span with colors A, B only
                // B is added.
                if (usedColorsInRepeatRepeat.Any(color => usedSearchColorsInSegment.Contains(color)))
                {
                    uint columnId = ColorArrangement.StateData.GetColumnByIndex(span.Start).ColumnId;
                    uint endColumnId = ColorArrangement.StateData.GetColumnByIndex(span.Start + span.Count - 1).ColumnId;
                    string searchPoint = this.searchSyntaxGenerator.SearchRectangleById(columnId, searchRow.RowId, endColumnId, searchRow.RowId);

                    if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_InvalidMultipleColorInSearchRow))
                    {
                        Position<uint> position = new(columnId, searchRow.RowId);
                        cacErrorMessages[CACheckMessageKind.CAC_InvalidMultipleColorInSearchRow] = new CAC_InvalidMultipleColorInSearchRowMessage(ColorArrangement.StateData, searchPoint, position);
                    }
                    else
                    {
                        cacErrorMessages[CACheckMessageKind.CAC_InvalidMultipleColorInSearchRow].SelectionQueries.Add(searchPoint);
                    }

                    isValid = false;
                }
                else
                {
                    usedColorsInRepeatRepeat.Add(usedColorKey);
                }

                // A placeholder color must be the only non-empty color of its span. With two or
                // more distinct colors, any placeholder among them is reported for the whole span
                // on the search row.
                HashSet<Key16> usedColorsInSegment = colorFronts.Skip(span.Start).Take(span.Count).Where(k => k.Key != Key16.Empty.Key).ToHashSet();
                if (usedColorsInSegment.Count > 1)
                {
                    if (usedColorsInSegment.Any(color => placeHolderColorUsed.Contains(color)))
                    {
                        uint columnId = ColorArrangement.StateData.GetColumnByIndex(span.Start).ColumnId;
                        uint endColumnId = ColorArrangement.StateData.GetColumnByIndex(span.Start + span.Count - 1).ColumnId;
                        string searchPoint = this.searchSyntaxGenerator.SearchRectangleById(columnId, searchRow.RowId, endColumnId, searchRow.RowId);

                        if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_InvalidUseOfPlaceholderColorsInSearchRow))
                        {
                            Position<uint> position = new(columnId, searchRow.RowId);
                            cacErrorMessages[CACheckMessageKind.CAC_InvalidUseOfPlaceholderColorsInSearchRow] = new CAC_InvalidUseOfPlaceholderColorsInSearchRowMessage(ColorArrangement.StateData, searchPoint, position);
                        }
                        else
                        {
                            cacErrorMessages[CACheckMessageKind.CAC_InvalidUseOfPlaceholderColorsInSearchRow].SelectionQueries.Add(searchPoint);
                        }

                        isValid = false;
                    }
                }

                // Conditional numbers are checked only while no error has been recorded anywhere
                // so far, since isValid is shared by the whole method. They also need an
                // alternative row to supply the numbers.
                if (isValid && symbolIdAlternativeRowCache is not null)
                {
                    // For each search color, how many ExtensionCondition columns carry each
                    // conditional number. colorSegmentsCondition counts those before the first
                    // multi repeat symbol of the span, and colorSegmentsConditionCopy counts those
                    // after it.
                    Dictionary<Key16, Dictionary<ushort, int>> colorSegmentsCondition = new();
                    Dictionary<Key16, Dictionary<ushort, int>> colorSegmentsConditionCopy = new();
                    // For each search color, the set of conditional numbers found on multi repeat
                    // columns.
                    Dictionary<Key16, HashSet<ushort>> colorCombinations = new();
                    // conditionSegment and conditionCopySegment start at the first
                    // ExtensionCondition column of their phase and grow by one for each further
                    // one. They are used to find the columns to select in a message.
                    var conditionSegment = PhxSpan<int>.Empty;
                    var conditionCopySegment = PhxSpan<int>.Empty;

                    // allowMultiFunctions is reused here for the number phase: it is true until
                    // the first multi repeat column of the span.
                    allowMultiFunctions = true;
                    // current and color describe the previous column. Span columns never hold
                    // ExtensionRefColumn, so the first column of the span always starts a new run.
                    SymbolId current = SymbolId.ExtensionRefColumn;
                    Key16 color = Key16.Empty;

                    // numberSegment holds the conditional numbers of the current run of equal
                    // symbol and color, in column order. lastNumber starts at ushort.MaxValue,
                    // which no real number equals.
                    ushort lastNumber = ushort.MaxValue;
                    List<ushort> numberSegment = new();
                    for (int column = span.Start; column < span.Start + span.Count; column++)
                    {
                        // A column's conditional number comes from the alternative row. Symbol
                        // values 2701 to 2799 give value − 2700, so 2703 gives 3. Any other value
                        // gives 0.
                        ushort number = 0;
                        if ((ushort)symbolIdAlternativeRowCache[column] >= 2701 && (ushort)symbolIdAlternativeRowCache[column] <= 2799)
                        {
                            number = (ushort)((ushort)symbolIdAlternativeRowCache[column] - 2700);
                        }

                        // Within a run of equal repeat symbol and color, a conditional number may
                        // not come back after a different one. Example numbers 1, 1, 2, 1: at the
                        // fourth column, 1 differs from 2 and is already in the run, so it is
                        // reported. Numbers 1, 1, 2, 2 pass.
                        if (symbolIdRepeatRow[column] == current && colorFronts[column].Key == color.Key)
                        {
                            if (number != lastNumber && numberSegment.Contains(number))
                            {
                                uint columnId = ColorArrangement.StateData.GetColumnByIndex(column).ColumnId;
                                string searchPoint = this.searchSyntaxGenerator.SearchPointById(columnId, alternativeExcessWidthRow.RowId);

                                if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_NestedConditionalNumbers))
                                {
                                    Position<uint> position = new(columnId, alternativeExcessWidthRow.RowId);
                                    cacErrorMessages[CACheckMessageKind.CAC_NestedConditionalNumbers] = new CAC_NestedConditionalNumbersMessage(ColorArrangement.StateData, searchPoint, position);
                                }
                                else
                                {
                                    cacErrorMessages[CACheckMessageKind.CAC_NestedConditionalNumbers].PinPositions.Add((columnId, alternativeExcessWidthRow.RowId, null));
                                    cacErrorMessages[CACheckMessageKind.CAC_NestedConditionalNumbers].SelectionQueries.Add(searchPoint);
                                }

                                isValid = false;
                            }
                        }
                        else
                        {
                            // A change of symbol or color starts a new run; the current number is
                            // added below in either case.
                            numberSegment = new();
                        }
                        numberSegment.Add(number);
                        lastNumber = number;

                        current = symbolIdRepeatRow[column];
                        color = colorFronts[column];

                        // A multi repeat column ends the phase in which ExtensionCondition columns
                        // count for colorSegmentsCondition, and records its conditional number
                        // under its color.
                        if (symbolIdRepeatRow[column] == SymbolId.MultiRepeatStartLeft || symbolIdRepeatRow[column] == SymbolId.MultiRepeatEndLeft ||
                            symbolIdRepeatRow[column] == SymbolId.MultiRepeatStartRight || symbolIdRepeatRow[column] == SymbolId.MultiRepeatEndRight)
                        {
                            allowMultiFunctions = false;

                            if (!colorCombinations.ContainsKey(colorFronts[column]))
                            {
                                colorCombinations.Add(colorFronts[column], new());
                            }
                            colorCombinations[colorFronts[column]].Add(number);
                        }
                        else if (symbolIdRepeatRow[column] == SymbolId.ExtensionCondition)
                        {
                            // An ExtensionCondition column counts its number per color in the
                            // dictionary of the current phase. TryAdd starts the count at 1, and
                            // the increment handles repeated numbers.
                            if (allowMultiFunctions)
                            {
                                if (!colorSegmentsCondition.ContainsKey(colorFronts[column]))
                                {
                                    colorSegmentsCondition.Add(colorFronts[column], new Dictionary<ushort, int>());

                                }
                                if (!colorSegmentsCondition[colorFronts[column]].TryAdd(number, 1))
                                {
                                    colorSegmentsCondition[colorFronts[column]][number]++;
                                }
                                // Comparing with PhxSpan<int>.Empty detects the first
                                // ExtensionCondition column of this phase.
                                if (conditionSegment == PhxSpan<int>.Empty)
                                {
                                    conditionSegment = new(column, 1);
                                }
                                else
                                {
                                    conditionSegment.Count++;
                                }
                            }
                            else
                            {
                                if (!colorSegmentsConditionCopy.ContainsKey(colorFronts[column]))
                                {
                                    colorSegmentsConditionCopy.Add(colorFronts[column], new Dictionary<ushort, int>());

                                }
                                if (!colorSegmentsConditionCopy[colorFronts[column]].TryAdd(number, 1))
                                {
                                    colorSegmentsConditionCopy[colorFronts[column]][number]++;
                                }
                                if (conditionCopySegment == PhxSpan<int>.Empty)
                                {
                                    conditionCopySegment = new(column, 1);
                                }
                                else
                                {
                                    conditionCopySegment.Count++;
                                }
                            }
                        }
                    }

                    // For each color used on multi repeat columns, compares its numbers with the
                    // ExtensionCondition columns of the same color in each phase. Every number on
                    // the multi repeat columns must also occur among those condition columns, and
                    // all numbers there must occur equally often.
                    foreach (var color2num in colorCombinations)
                    {
                        var segmentId = color2num.Key;
                        // The number rules apply only when at least one ExtensionCondition column
                        // of this color exists in the phase. A color found only on multi repeat
                        // columns is not checked.
                        if (conditionSegment.Count >= 1 && colorSegmentsCondition.TryGetValue(segmentId, out var numbersSegmentCondition))
                        {
                            foreach (var number in color2num.Value)
                            {
                                // The first number missing from the condition columns is reported
                                // once, and the break stops checking further numbers for this
                                // color.
                                if (!numbersSegmentCondition.ContainsKey(number))
                                {
                                    // The selection is built from the condition segment's columns
                                    // that have this color: the first such column becomes Start
                                    // and their count becomes Count. Example: segment columns 4 to
                                    // 7 with colors A, B, A, A and color A give (4, 3), which
                                    // selects columns 4 to 6.
                                    PhxSpan<int> searchRange = PhxSpan<int>.Empty;

                                    for (int index = conditionSegment.Start; index < conditionSegment.Start + conditionSegment.Count; index++)
                                    {
                                        if (colorFronts[index].Key == segmentId.Key)
                                        {
                                            if (searchRange == PhxSpan<int>.Empty)
                                            {
                                                searchRange = new(index, 1);
                                            }
                                            else
                                            {
                                                searchRange.Count++;
                                            }
                                        }
                                    }

                                    uint columnId = ColorArrangement.StateData.GetColumnByIndex(searchRange.Start).ColumnId;
                                    uint endColumnId = ColorArrangement.StateData.GetColumnByIndex(searchRange.Start + searchRange.Count - 1).ColumnId;
                                    string searchPoint = this.searchSyntaxGenerator.SearchRectangleById(columnId, alternativeExcessWidthRow.RowId, endColumnId, alternativeExcessWidthRow.RowId);

                                    if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_InvalidUseOfConditionalNumbersInSimpleRepetitionColumns))
                                    {
                                        Position<uint> position = new(columnId, alternativeExcessWidthRow.RowId);
                                        cacErrorMessages[CACheckMessageKind.CAC_InvalidUseOfConditionalNumbersInSimpleRepetitionColumns] = new CAC_InvalidUseOfConditionalNumbersInSimpleRepetitionColumnsMessage(ColorArrangement.StateData, searchPoint, position);
                                    }
                                    else
                                    {
                                        cacErrorMessages[CACheckMessageKind.CAC_InvalidUseOfConditionalNumbersInSimpleRepetitionColumns].PinPositions.Add((columnId, alternativeExcessWidthRow.RowId, null));
                                        cacErrorMessages[CACheckMessageKind.CAC_InvalidUseOfConditionalNumbersInSimpleRepetitionColumns].SelectionQueries.Add(searchPoint);
                                    }

                                    isValid = false;
                                    break;
                                }
                            }

                            // Equal frequency rule: the set of counts must hold a single value.
                            // Example for one color: numbers 1, 1, 2 give counts {1: 2, 2: 1},
                            // which is two distinct counts, so it is reported. Numbers 1, 2, 2, 1
                            // give {1: 2, 2: 2} and pass.
                            if (numbersSegmentCondition.Select(kvp => kvp.Value).ToHashSet().Count > 1)
                            {
                                PhxSpan<int> searchRange = PhxSpan<int>.Empty;

                                for (int index = conditionSegment.Start; index < conditionSegment.Start + conditionSegment.Count; index++)
                                {
                                    if (colorFronts[index].Key == segmentId.Key)
                                    {
                                        if (searchRange == PhxSpan<int>.Empty)
                                        {
                                            searchRange = new(index, 1);
                                        }
                                        else
                                        {
                                            searchRange.Count++;
                                        }
                                    }
                                }
                                uint columnId = ColorArrangement.StateData.GetColumnByIndex(searchRange.Start).ColumnId;
                                uint endColumnId = ColorArrangement.StateData.GetColumnByIndex(searchRange.Start + searchRange.Count - 1).ColumnId;

                                string searchPoint = this.searchSyntaxGenerator.SearchRectangleById(columnId, alternativeExcessWidthRow.RowId, endColumnId, alternativeExcessWidthRow.RowId);

                                if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_AmountOfConditionalNumbersInSimpleRepetitionColumns))
                                {
                                    Position<uint> position = new(columnId, alternativeExcessWidthRow.RowId);
                                    cacErrorMessages[CACheckMessageKind.CAC_AmountOfConditionalNumbersInSimpleRepetitionColumns] = new CAC_AmountOfConditionalNumbersInSimpleRepetitionColumnsMessage(ColorArrangement.StateData, searchPoint, position);
                                }
                                else
                                {
                                    cacErrorMessages[CACheckMessageKind.CAC_AmountOfConditionalNumbersInSimpleRepetitionColumns].PinPositions.Add((columnId, alternativeExcessWidthRow.RowId, null));
                                    cacErrorMessages[CACheckMessageKind.CAC_AmountOfConditionalNumbersInSimpleRepetitionColumns].SelectionQueries.Add(searchPoint);
                                }

                                isValid = false;
                            }
                        }
                        // The same two rules for the ExtensionCondition columns that follow a
                        // multi repeat symbol.
                        if (conditionCopySegment.Count >= 1 && colorSegmentsConditionCopy.TryGetValue(segmentId, out var numbersSegmentConditionCopy))
                        {
                            foreach (var number in color2num.Value)
                            {
                                if (!numbersSegmentConditionCopy.ContainsKey(number))
                                {
                                    PhxSpan<int> searchRange = PhxSpan<int>.Empty;

                                    for (int index = conditionCopySegment.Start; index < conditionCopySegment.Start + conditionCopySegment.Count; index++)
                                    {
                                        if (colorFronts[index].Key == segmentId.Key)
                                        {
                                            if (searchRange == PhxSpan<int>.Empty)
                                            {
                                                searchRange = new(index, 1);
                                            }
                                            else
                                            {
                                                searchRange.Count++;
                                            }
                                        }
                                    }

                                    uint columnId = ColorArrangement.StateData.GetColumnByIndex(searchRange.Start).ColumnId;
                                    uint endColumnId = ColorArrangement.StateData.GetColumnByIndex(searchRange.Start + searchRange.Count - 1).ColumnId;
                                    string searchPoint = this.searchSyntaxGenerator.SearchRectangleById(columnId, alternativeExcessWidthRow.RowId, endColumnId, alternativeExcessWidthRow.RowId);

                                    if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_InvalidUseOfConditionalNumbersInSimpleRepetitionColumns))
                                    {
                                        Position<uint> position = new(columnId, alternativeExcessWidthRow.RowId);
                                        cacErrorMessages[CACheckMessageKind.CAC_InvalidUseOfConditionalNumbersInSimpleRepetitionColumns] = new CAC_InvalidUseOfConditionalNumbersInSimpleRepetitionColumnsMessage(ColorArrangement.StateData, searchPoint, position);
                                    }
                                    else
                                    {
                                        cacErrorMessages[CACheckMessageKind.CAC_InvalidUseOfConditionalNumbersInSimpleRepetitionColumns].PinPositions.Add((columnId, alternativeExcessWidthRow.RowId, null));
                                        cacErrorMessages[CACheckMessageKind.CAC_InvalidUseOfConditionalNumbersInSimpleRepetitionColumns].SelectionQueries.Add(searchPoint);
                                    }

                                    isValid = false;
                                    break;
                                }
                            }

                            // Example as above: copy-phase numbers 3, 3, 4, 4 pass, while 3, 4, 4
                            // is reported.
                            if (numbersSegmentConditionCopy.Select(kvp => kvp.Value).ToHashSet().Count > 1)
                            {
                                PhxSpan<int> searchRange = PhxSpan<int>.Empty;

                                for (int index = conditionCopySegment.Start; index < conditionCopySegment.Start + conditionCopySegment.Count; index++)
                                {
                                    if (colorFronts[index].Key == segmentId.Key)
                                    {
                                        if (searchRange == PhxSpan<int>.Empty)
                                        {
                                            searchRange = new(index, 1);
                                        }
                                        else
                                        {
                                            searchRange.Count++;
                                        }
                                    }
                                }
                                uint columnId = ColorArrangement.StateData.GetColumnByIndex(searchRange.Start).ColumnId;
                                uint endColumnId = ColorArrangement.StateData.GetColumnByIndex(searchRange.Start + searchRange.Count - 1).ColumnId;

                                string searchPoint = this.searchSyntaxGenerator.SearchRectangleById(columnId, alternativeExcessWidthRow.RowId, endColumnId, alternativeExcessWidthRow.RowId);

                                if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_AmountOfConditionalNumbersInSimpleRepetitionColumns))
                                {
                                    Position<uint> position = new(columnId, alternativeExcessWidthRow.RowId);
                                    cacErrorMessages[CACheckMessageKind.CAC_AmountOfConditionalNumbersInSimpleRepetitionColumns] = new CAC_AmountOfConditionalNumbersInSimpleRepetitionColumnsMessage(ColorArrangement.StateData, searchPoint, position);
                                }
                                else
                                {
                                    cacErrorMessages[CACheckMessageKind.CAC_AmountOfConditionalNumbersInSimpleRepetitionColumns].PinPositions.Add((columnId, alternativeExcessWidthRow.RowId, null));
                                    cacErrorMessages[CACheckMessageKind.CAC_AmountOfConditionalNumbersInSimpleRepetitionColumns].SelectionQueries.Add(searchPoint);
                                }

                                isValid = false;
                            }
                        }

                    }
                }
            }


            // Pattern border spans are checked per area between shape columns. The two sets hold
            // the start columns of the PatternBorderStart and PatternBorderEnd spans in the
            // current area.
            HashSet<int> boundaryStartSegments = new();
            HashSet<int> boundaryEndSegments = new();
            // Inner columns only. At the bottom, the loop index is moved to the end of each border
            // span, so each span is handled once, at its Start column.
            for (int column = 1; column < symbolIdRepeatRow.Length - 1; column++)
            {
                // Shape columns never lie inside a border span. Here they only mark the start of a
                // new area, so counts from the previous area do not carry over.
                if (shapeColumnIndexes.Contains(column))
                {
                    boundaryStartSegments.Clear();
                    boundaryEndSegments.Clear();
                    continue;
                }

                // Only columns inside a border span go on; the FirstOrDefault fallback is tested
                // against PhxSpan<int>.Empty.
                PhxSpan<int> currentRange = patternBorderSpans.FirstOrDefault(r => r.Contains(column));

                if (currentRange == PhxSpan<int>.Empty)
                {
                    continue;
                }

                // A border span may not sit directly right of a reference column; only color spans
                // take a reference column.
                if (referenceColumnIndexes.Contains(currentRange.Start - 1))
                {
                    uint columnId = ColorArrangement.StateData.GetColumnByIndex(currentRange.Start).ColumnId;
                    uint endColumnId = ColorArrangement.StateData.GetColumnByIndex(currentRange.Start + currentRange.Count - 1).ColumnId;
                    string searchPoint = this.searchSyntaxGenerator.SearchRectangleById(columnId, repeatRow.RowId, endColumnId, repeatRow.RowId);

                    if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_InvalidReferenceColumn))
                    {
                        Position<uint> position = new(columnId, repeatRow.RowId);
                        cacErrorMessages[CACheckMessageKind.CAC_InvalidReferenceColumn] = new CAC_InvalidReferenceColumnMessage(ColorArrangement.StateData, searchPoint, position);
                    }
                    else
                    {
                        cacErrorMessages[CACheckMessageKind.CAC_InvalidReferenceColumn].SelectionQueries.Add(searchPoint);
                    }

                    isValid = false;
                }

                // Every column of a border span holds the same border symbol, so the first one
                // decides whether it is a Start span or an End span.
                bool? segmentStartMarked = null;

                if (symbolIdRepeatRow[currentRange.Start] == SymbolId.PatternBorderStart)
                {
                    segmentStartMarked = true;
                    // The column recorded is the span's Start, because the jump at the bottom
                    // makes the loop reach each span first at its Start.
                    boundaryStartSegments.Add(column);
                }
                else if (symbolIdRepeatRow[currentRange.Start] == SymbolId.PatternBorderEnd)
                {
                    segmentStartMarked = false;
                    boundaryEndSegments.Add(column);
                }

                // The first PatternBorderStart span of an area, when an alternative row is
                // present, must use each of its conditional numbers equally often. Numbers are
                // read as above, with 0 for any symbol outside 2701 to 2799. Example: numbers 0,
                // 0, 5 give counts {0: 2, 5: 1} and are reported.
                if (segmentStartMarked == true && boundaryStartSegments.Count == 1 && symbolIdAlternativeRowCache is not null)
                {
                    Dictionary<ushort, int> numberSegmentCounting = new();
                    for (int pos = currentRange.Start; pos < currentRange.Start + currentRange.Count; pos++)
                    {
                        ushort number = 0;
                        if ((ushort)symbolIdAlternativeRowCache[pos] >= 2701 && (ushort)symbolIdAlternativeRowCache[pos] <= 2799)
                        {
                            number = (ushort)((ushort)symbolIdAlternativeRowCache[pos] - 2700);
                        }

                        if (!numberSegmentCounting.TryAdd(number, 1))
                        {
                            numberSegmentCounting[number]++;
                        }
                    }

                    if (numberSegmentCounting.Select(kvp => kvp.Value).ToHashSet().Count > 1)
                    {
                        PhxSpan<int> searchRange = currentRange;
                        uint columnId = ColorArrangement.StateData.GetColumnByIndex(searchRange.Start).ColumnId;
                        uint endColumnId = ColorArrangement.StateData.GetColumnByIndex(searchRange.Start + searchRange.Count - 1).ColumnId;
                        string searchPoint = this.searchSyntaxGenerator.SearchRectangleById(columnId, alternativeExcessWidthRow.RowId, endColumnId, alternativeExcessWidthRow.RowId);

                        if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_AmountOfConditionalNumbersInPatternBorderColumns))
                        {
                            Position<uint> position = new(columnId, alternativeExcessWidthRow.RowId);
                            cacErrorMessages[CACheckMessageKind.CAC_AmountOfConditionalNumbersInPatternBorderColumns] = new CAC_AmountOfConditionalNumbersInPatternBorderColumnsMessage(ColorArrangement.StateData, searchPoint, position);
                        }
                        else
                        {
                            cacErrorMessages[CACheckMessageKind.CAC_AmountOfConditionalNumbersInPatternBorderColumns].PinPositions.Add((columnId, alternativeExcessWidthRow.RowId, null));
                            cacErrorMessages[CACheckMessageKind.CAC_AmountOfConditionalNumbersInPatternBorderColumns].SelectionQueries.Add(searchPoint);
                        }

                        isValid = false;
                    }
                }
                else if (boundaryStartSegments.Count > 1)
                {
                    foreach (var startColumn in boundaryStartSegments)
                    {
                        var sourceSegment = patternBorderSpans.FirstOrDefault(r => r.Contains(startColumn));
                        uint columnId = ColorArrangement.StateData.GetColumnByIndex(sourceSegment.Start).ColumnId;
                        uint endColumnId = ColorArrangement.StateData.GetColumnByIndex(sourceSegment.Start + sourceSegment.Count - 1).ColumnId;
                        string searchPoint = this.searchSyntaxGenerator.SearchRectangleById(columnId, repeatRow.RowId, endColumnId, repeatRow.RowId);

                        if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_InvalidUseOfPatternBorderSymbols))
                        {
                            Position<uint> position = new(columnId, repeatRow.RowId);
                            cacErrorMessages[CACheckMessageKind.CAC_InvalidUseOfPatternBorderSymbols] = new CAC_InvalidUseOfPatternBorderSymbolsMessage(ColorArrangement.StateData, searchPoint, position);
                        }
                        else
                        {
                            cacErrorMessages[CACheckMessageKind.CAC_InvalidUseOfPatternBorderSymbols].SelectionQueries.Add(searchPoint);
                        }

                        isValid = false;
                    }
                }

                // The same rules for PatternBorderEnd spans, tracked separately, so one Start span
                // and one End span may share an area.
                if (segmentStartMarked == false && boundaryEndSegments.Count == 1 && symbolIdAlternativeRowCache is not null)
                {
                    Dictionary<ushort, int> numberSegmentCounting = new();
                    for (int pos = currentRange.Start; pos < currentRange.Start + currentRange.Count; pos++)
                    {
                        ushort number = 0;
                        if ((ushort)symbolIdAlternativeRowCache[pos] >= 2701 && (ushort)symbolIdAlternativeRowCache[pos] <= 2799)
                        {
                            number = (ushort)((ushort)symbolIdAlternativeRowCache[pos] - 2700);
                        }

                        if (!numberSegmentCounting.TryAdd(number, 1))
                        {
                            numberSegmentCounting[number]++;
                        }
                    }

                    if (numberSegmentCounting.Select(kvp => kvp.Value).ToHashSet().Count > 1)
                    {
                        PhxSpan<int> searchRange = currentRange;
                        uint columnId = ColorArrangement.StateData.GetColumnByIndex(searchRange.Start).ColumnId;
                        uint endColumnId = ColorArrangement.StateData.GetColumnByIndex(searchRange.Start + searchRange.Count - 1).ColumnId;
                        string searchPoint = this.searchSyntaxGenerator.SearchRectangleById(columnId, alternativeExcessWidthRow.RowId, endColumnId, alternativeExcessWidthRow.RowId);

                        if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_AmountOfConditionalNumbersInPatternBorderColumns))
                        {
                            Position<uint> position = new(columnId, alternativeExcessWidthRow.RowId);
                            cacErrorMessages[CACheckMessageKind.CAC_AmountOfConditionalNumbersInPatternBorderColumns] = new CAC_AmountOfConditionalNumbersInPatternBorderColumnsMessage(ColorArrangement.StateData, searchPoint, position);
                        }
                        else
                        {
                            cacErrorMessages[CACheckMessageKind.CAC_AmountOfConditionalNumbersInPatternBorderColumns].PinPositions.Add((columnId, alternativeExcessWidthRow.RowId, null));
                            cacErrorMessages[CACheckMessageKind.CAC_AmountOfConditionalNumbersInPatternBorderColumns].SelectionQueries.Add(searchPoint);
                        }

                        isValid = false;
                    }
                }
                else if (boundaryEndSegments.Count > 1)
                {
                    foreach (var startColumn in boundaryEndSegments)
                    {
                        var sourceSegment = patternBorderSpans.FirstOrDefault(r => r.Contains(startColumn));
                        uint columnId = ColorArrangement.StateData.GetColumnByIndex(sourceSegment.Start).ColumnId;
                        uint endColumnId = ColorArrangement.StateData.GetColumnByIndex(sourceSegment.Start + sourceSegment.Count - 1).ColumnId;
                        string searchPoint = this.searchSyntaxGenerator.SearchRectangleById(columnId, repeatRow.RowId, endColumnId, repeatRow.RowId);

                        if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_InvalidUseOfPatternBorderSymbols))
                        {
                            Position<uint> position = new(columnId, repeatRow.RowId);
                            cacErrorMessages[CACheckMessageKind.CAC_InvalidUseOfPatternBorderSymbols] = new CAC_InvalidUseOfPatternBorderSymbolsMessage(ColorArrangement.StateData, searchPoint, position);
                        }
                        else
                        {
                            cacErrorMessages[CACheckMessageKind.CAC_InvalidUseOfPatternBorderSymbols].SelectionQueries.Add(searchPoint);
                        }

                        isValid = false;
                    }
                }

                // Jumps to the span's last column; the loop increment then moves past the span.
                column = currentRange.Start + currentRange.Count - 1;
            }

            // Jacquard keys may appear only in the search row. Every other row, header and
            // executive rows alike, is reported when its JacquardKey occurrences hold any key
            // other than Key16.Empty. The pin goes to the first column with a non-empty key, and
            // the search selects those keys in that row.
            foreach (var jacquardRow in ColorArrangement.StateData.Rows)
            {
                // Rows are compared by reference, so only the search row object itself is exempt.
                if (jacquardRow == searchRow) continue;

                var jacquardKeyData = jacquardRow.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey);
                // Distinct keys of the row. Removing Key16.Empty leaves only real jacquard keys,
                // so a row with no keys passes.
                HashSet<Key16> jacquardKeys = jacquardKeyData.Occurrences.Select(jk => (Key16)jk.Key).ToHashSet();
                jacquardKeys.Remove(Key16.Empty);

                if (jacquardKeys.Count > 0)
                {
                    uint columnId = ColorArrangement.StateData.GetColumnByIndex(jacquardKeyData.IndexOf(jk => jk.Key != Key16.Empty.Key)).ColumnId;
                    string searchPoint = this.searchSyntaxGenerator.SearchJacquardsById(jacquardKeys, jacquardRow.RowId, jacquardRow.RowId);

                    if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_JacquardsNotAllowedOutsideSearchRow))
                    {
                        Position<uint> position = new(columnId, jacquardRow.RowId);
                        cacErrorMessages[CACheckMessageKind.CAC_JacquardsNotAllowedOutsideSearchRow] = new CAC_JacquardsNotAllowedOutsideSearchRowMessage(ColorArrangement.StateData, searchPoint, position);
                    }
                    else
                    {
                        cacErrorMessages[CACheckMessageKind.CAC_JacquardsNotAllowedOutsideSearchRow].SelectionQueries.Add(searchPoint);
                    }

                    isValid = false;
                }
            }

            // Run tracking for the repeat column across executive rows: the color and symbol of
            // the previous row's repeat-column entry. An empty entry resets both, so a later row
            // with the same color and symbol starts a new run.
            Key16 lastColorRepeatRepeat = Key16.Empty;
            ushort emptyColorKey = Key16.Empty.Key;
            SymbolId lastSymbolRepeatRepeat = 0;

            // Row runs of the repeat column, stored as spans of row indexes. Start is the first
            // row index and Count is the number of consecutive rows with equal color and symbol.
            // Runs with ExtensionConditionCopy go to colorKKKeyRows, and all others go to
            // colorKeKeyRows.
            List<PhxSpan<int>> colorKeKeyRows = [];
            List<PhxSpan<int>> colorKKKeyRows = [];
            // csForbiddenColumns[c] lists the row indexes where reference column c holds a symbol
            // other than ExtensionCondition. It is filled and read within the same row, which
            // works because a reference column lies to the left of its color span.
            List<List<int>> csForbiddenColumns = [];
            // The row run currently being extended; it is written back into the last slot of its
            // list each time it grows.
            var actCSEntry = default(PhxSpan<int>);
            // Executive rows carrying the InlayRow and EnclosingRow lock instructions, in row
            // order, for the pairing check at the end.
            List<IRowData> startInlayWorkAreaMarks = [];
            List<IRowData> endInlayWorkAreaMarks = [];

            // One entry per column, so csForbiddenColumns can be indexed by any reference column
            // index.
            for (int i = 0; i < symbolIdRepeatRow.Length; i++)
            {
                csForbiddenColumns.Add([]);
            }


            // Needle range marks per row index. Header rows get empty lists so the later Any over
            // all entries never meets a null. Executive rows get their non-empty ranges inside the
            // row loop.
            List<RowRange<NeedleRangeMark>>[] needleRangeMarkRows = new List<RowRange<NeedleRangeMark>>[ColorArrangement.StateData.Rows.Count];
            for (int r = 0; r <= searchRowIndex; r++)
            {
                needleRangeMarkRows[r] = new();
            }

            // Executive rows: every row after the search row is checked cell by cell against the
            // column kinds found in the repeat row. Row-level rules follow after each row's
            // columns.
            for (int r = searchRowIndex + 1; r < ColorArrangement.StateData.Rows.Count; r++)
            {
                var lrow = ColorArrangement.StateData.GetRowByIndex(r);
                lrow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).TryGetInternalBuffer(out SymbolId[] symbolIdCache);
                lrow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out Key16[] colorFrontCache);
                lrow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).TryGetInternalBuffer(out Key16[] colorRearCache);
                lrow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out NeedleActionId[] actionFrontCache);
                lrow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out NeedleActionId[] actionRearCache);
                var rowRangeMarks = lrow.GetOrDefault<INeedleDataRangeMarks>(NeedleDataKind.NeedleRangeMarks);
                var rackingRear = lrow.GetOrDefault<IControlDataRackingRearType>(ControlDataKind.RackingRearType);
                // A missing racking value counts as 0, and missing knitting-in-racking data counts
                // as not IsVjaV. Both feed the same-color racking rule, and the racking value also
                // sets the offset for the racked action check.
                sbyte rackingRearValue = lrow.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value ?? 0;
                bool isVjaV = lrow.GetOrDefault<IControlDataKnittingInRacking>(ControlDataKind.KnittingInRacking)?.IsVjaV ?? false;


                // Range Mark rows
                needleRangeMarkRows[lrow.RowIndex] = rowRangeMarks.GetRanges().Where((rng) => rng.Span.Count != 0).ToList();

                // The function column of an executive row may be empty or hold RowMeasuringOnly.
                // Any other symbol is reported with a pin on that cell.
                if ((ushort)symbolIdCache[0] != 0 && symbolIdCache[0] != SymbolId.RowMeasuringOnly)
                {
                    string searchPoint = this.searchSyntaxGenerator.SearchPointById(functionColumnId, lrow.RowId);
                    (uint? column, uint row, ControlDataKind? controlKind) pinPos = (functionColumnId, lrow.RowId, null);

                    if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_InvalidSymbolsInFunctionColumn))
                    {
                        cacErrorMessages[CACheckMessageKind.CAC_InvalidSymbolsInFunctionColumn] = new CAC_InvalidSymbolsInFunctionColumnMessage(ColorArrangement.StateData, new List<string>() { searchPoint }, new List<(uint? column, uint row, ControlDataKind? controlKind)>() { pinPos });
                    }
                    else
                    {
                        cacErrorMessages[CACheckMessageKind.CAC_InvalidSymbolsInFunctionColumn].PinPositions.Add(pinPos);
                        cacErrorMessages[CACheckMessageKind.CAC_InvalidSymbolsInFunctionColumn].SelectionQueries.Add(searchPoint);
                    }

                    isValid = false;
                }

                if (false /* !allowedNeedleActionsInFunctionRowsCa.Contains(actionFrontCache[0]) || !allowedNeedleActionsInFunctionRowsCa.Contains(actionRearCache[0]): other version (the list holds only another version's function-row actions) */)
                {
                    string searchPoint = this.searchSyntaxGenerator.SearchPointById(functionColumnId, lrow.RowId);
                    (uint? column, uint row, ControlDataKind? controlKind) pinPos = (functionColumnId, lrow.RowId, null);

                    if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_InvalidNeedleActionInFunctionColumn))
                    {
                        cacErrorMessages[CACheckMessageKind.CAC_InvalidNeedleActionInFunctionColumn] = new CAC_InvalidNeedleActionInFunctionColumnMessage(ColorArrangement.StateData, new List<string>() { searchPoint }, new List<(uint? column, uint row, ControlDataKind? controlKind)>() { pinPos });
                    }
                    else
                    {
                        cacErrorMessages[CACheckMessageKind.CAC_InvalidNeedleActionInFunctionColumn].PinPositions.Add(pinPos);
                        cacErrorMessages[CACheckMessageKind.CAC_InvalidNeedleActionInFunctionColumn].SelectionQueries.Add(searchPoint);
                    }

                    isValid = false;
                }

                // InlayRow rows open an inlay work area and EnclosingRow rows close it. Pairing
                // is checked only by first and last occurrence after all rows.
                switch (lrow.GetOrDefault<IControlDataLockRearrangeRow>(ControlDataKind.LockRearrangeRow).LockInstruction)
                {
                    case LockInstructionKind.InlayRow:
                        startInlayWorkAreaMarks.Add(lrow);
                        break;
                    case LockInstructionKind.EnclosingRow:
                        endInlayWorkAreaMarks.Add(lrow);
                        break;
                }

                // Per-column flags for this row, evaluated after the column loop. isKnit marks
                // columns with a color or a knitting action. inlaysTransferActions marks columns
                // with an inlay system symbol or a transfer action.
                bool[] isKnit = new bool[actionFrontCache.Length];
                bool[] inlaysTransferActions = new bool[actionFrontCache.Length];
                // Used in KW state only: search colors already used per layer side in the current
                // shape area of this row. They are cleared at left shape columns and filled by
                // color columns.
                HashSet<Key16> frontSearchColors = [];
                HashSet<Key16> rearSearchColors = [];

                // Layer sides named by the last reference column met in this row, read by the
                // color columns to its right.
                LayerInfo layerActOuterInfo = LayerInfo.Undefined;

                for (int i = 0; i < symbolIdCache.Length; i++)
                {
                    // Inlay system symbols count as transfer-like for the knit/transfer rule
                    // below, in any column.
                    if (symbolIdCache[i] is
                        SymbolId.InlaySystem1 or SymbolId.InlaySystem2 or SymbolId.InlaySystem5 or SymbolId.InlaySystem7)
                    {
                        inlaysTransferActions[i] = true;
                    }

                    #region Check Shape Cols
                    // Shape columns accept only symbols from allowedSymbolsInShapeColumnCa. An
                    // allowed symbol can still clash with the search row. Under SelectFreefilmesh,
                    // InlaySystem1 and SelectFreefilmeshLockFfmRow are reported. Under
                    // SelectYarnfilmesh, InlaySystem1 and SelectYarnfilmeshLockYfmRow are
                    // reported.
                    if (shapeColumnIndexes.Contains(i))
                    {
                        if ((ushort)symbolIdCache[i] != 0)
                        {
                            if (!allowedSymbolsInShapeColumnCa.Contains(symbolIdCache[i]))
                            {
                                uint columnId = ColorArrangement.StateData.GetColumnByIndex(i).ColumnId;
                                string searchPoint = this.searchSyntaxGenerator.SearchPointById(columnId, lrow.RowId);
                                (uint? column, uint row, ControlDataKind? controlKind) pinPos = (columnId, lrow.RowId, null);

                                if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_InvalidSymbolsInShapeColumns))
                                {
                                    cacErrorMessages[CACheckMessageKind.CAC_InvalidSymbolsInShapeColumns] = new CAC_InvalidSymbolsInShapeColumnsMessage(ColorArrangement.StateData, new List<string>() { searchPoint }, new List<(uint? column, uint row, ControlDataKind? controlKind)>() { pinPos });
                                }
                                else
                                {
                                    cacErrorMessages[CACheckMessageKind.CAC_InvalidSymbolsInShapeColumns].PinPositions.Add(pinPos);
                                    cacErrorMessages[CACheckMessageKind.CAC_InvalidSymbolsInShapeColumns].SelectionQueries.Add(searchPoint);
                                }

                                isValid = false;
                            }
                            else if (symbolIdSearchRowCache[i] == SymbolId.SelectFreefilmesh && (symbolIdCache[i] == SymbolId.InlaySystem1 || symbolIdCache[i] == SymbolId.SelectFreefilmeshLockFfmRow)
                                || symbolIdSearchRowCache[i] == SymbolId.SelectYarnfilmesh && (symbolIdCache[i] == SymbolId.InlaySystem1 || symbolIdCache[i] == SymbolId.SelectYarnfilmeshLockYfmRow))
                            {
                                uint columnId = ColorArrangement.StateData.GetColumnByIndex(i).ColumnId;
                                string searchPoint = this.searchSyntaxGenerator.SearchPointById(columnId, lrow.RowId);
                                (uint? column, uint row, ControlDataKind? controlKind) pinPos = (columnId, lrow.RowId, null);

                                if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_InvalidSymbolCombination))
                                {
                                    cacErrorMessages[CACheckMessageKind.CAC_InvalidSymbolCombination] = new CAC_InvalidSymbolCombinationMessage(ColorArrangement.StateData, new List<string>() { searchPoint }, new List<(uint? column, uint row, ControlDataKind? controlKind)>() { pinPos });
                                }
                                else
                                {
                                    cacErrorMessages[CACheckMessageKind.CAC_InvalidSymbolCombination].PinPositions.Add(pinPos);
                                    cacErrorMessages[CACheckMessageKind.CAC_InvalidSymbolCombination].SelectionQueries.Add(searchPoint);
                                }

                                isValid = false;
                            }
                        }

                        if (false /* !allowedNeedleActionsInFunctionRowsCa.Contains(actionFrontCache[i]) || !allowedNeedleActionsInFunctionRowsCa.Contains(actionRearCache[i]): other version (the list holds only another version's function-row actions) */)
                        {
                            uint columnId = ColorArrangement.StateData.GetColumnByIndex(i).ColumnId;
                            string searchPoint = this.searchSyntaxGenerator.SearchPointById(columnId, lrow.RowId);
                            (uint? column, uint row, ControlDataKind? controlKind) pinPos = (columnId, lrow.RowId, null);

                            if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_InvalidNeedleActionInFunctionColumn))
                            {
                                cacErrorMessages[CACheckMessageKind.CAC_InvalidNeedleActionInFunctionColumn] = new CAC_InvalidNeedleActionInFunctionColumnMessage(ColorArrangement.StateData, new List<string>() { searchPoint }, new List<(uint? column, uint row, ControlDataKind? controlKind)>() { pinPos });
                            }
                            else
                            {
                                cacErrorMessages[CACheckMessageKind.CAC_InvalidNeedleActionInFunctionColumn].PinPositions.Add(pinPos);
                                cacErrorMessages[CACheckMessageKind.CAC_InvalidNeedleActionInFunctionColumn].SelectionQueries.Add(searchPoint);
                            }

                            isValid = false;
                        }

                        // In a KW state, a left shape column starts a new area. ExtensionYAxisLeft
                        // clears both color sets. ExtensionYAxisLeftDouble clears only the front
                        // set under SelectFreefilmesh, only the rear set under SelectYarnfilmesh,
                        // and both otherwise.
                        if (ColorArrangement.StateData.IsStateKw)
                        {
                            if (symbolIdRepeatRow[i] == SymbolId.ExtensionYAxisLeft)
                            {
                                frontSearchColors.Clear();
                                rearSearchColors.Clear();
                            }
                            else if (symbolIdRepeatRow[i] == SymbolId.ExtensionYAxisLeftDouble)
                            {
                                if (symbolIdSearchRowCache[i] == SymbolId.SelectFreefilmesh)
                                {
                                    frontSearchColors.Clear();
                                }
                                else if (symbolIdSearchRowCache[i] == SymbolId.SelectYarnfilmesh)
                                {
                                    rearSearchColors.Clear();
                                }
                                else
                                {
                                    frontSearchColors.Clear();
                                    rearSearchColors.Clear();
                                }
                            }
                        }
                    }
                    #endregion

                    #region Check Reference Cols
                    // Reference columns. The layer info is reset first, so layer sides never carry
                    // over from an earlier reference column. The three branches are exclusive: a
                    // cell with a bad symbol is not also checked for its actions, and only a cell
                    // passing both checks can mark the row.
                    if (referenceColumnIndexes.Contains(i))
                    {
                        layerActOuterInfo = LayerInfo.Undefined;
                        // A non-empty symbol must fall in one of the
                        // allowedSymbolsInReferenceColumnCa ranges.
                        if ((ushort)symbolIdCache[i] != 0 && !allowedSymbolsInReferenceColumnCa.Any(range => range.Contains(symbolIdCache[i])))
                        {
                            uint columnId = ColorArrangement.StateData.GetColumnByIndex(i).ColumnId;
                            string searchPoint = this.searchSyntaxGenerator.SearchPointById(columnId, lrow.RowId);
                            (uint? column, uint row, ControlDataKind? controlKind) pinPos = (columnId, lrow.RowId, null);

                            if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_InvalidSymbolsInReferenceColumns))
                            {
                                cacErrorMessages[CACheckMessageKind.CAC_InvalidSymbolsInReferenceColumns] = new CAC_InvalidSymbolsInReferenceColumnsMessage(ColorArrangement.StateData, new List<string>() { searchPoint }, new List<(uint? column, uint row, ControlDataKind? controlKind)>() { pinPos });
                            }
                            else
                            {
                                cacErrorMessages[CACheckMessageKind.CAC_InvalidSymbolsInReferenceColumns].PinPositions.Add(pinPos);
                                cacErrorMessages[CACheckMessageKind.CAC_InvalidSymbolsInReferenceColumns].SelectionQueries.Add(searchPoint);
                            }

                            isValid = false;
                        }
                        else if (!NeedleActionIdExtensionInData.IsEmptyOrNANot(actionFrontCache[i]) || !NeedleActionIdExtensionInData.IsEmptyOrNANot(actionRearCache[i]))
                        {
                            // An allowed reference symbol combined with a needle action that
                            // IsEmptyOrNANot does not accept, on either side, is reported as an
                            // invalid entry.
                            uint columnId = ColorArrangement.StateData.GetColumnByIndex(i).ColumnId;
                            string searchPoint = this.searchSyntaxGenerator.SearchPointById(columnId, lrow.RowId);
                            (uint? column, uint row, ControlDataKind? controlKind) pinPos = (columnId, lrow.RowId, null);

                            if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_InvalidEntryInReferenceColumns))
                            {
                                cacErrorMessages[CACheckMessageKind.CAC_InvalidEntryInReferenceColumns] = new CAC_InvalidEntryInReferenceColumnsMessage(ColorArrangement.StateData, new List<string>() { searchPoint }, new List<(uint? column, uint row, ControlDataKind? controlKind)>() { pinPos });
                            }
                            else
                            {
                                cacErrorMessages[CACheckMessageKind.CAC_InvalidEntryInReferenceColumns].PinPositions.Add(pinPos);
                                cacErrorMessages[CACheckMessageKind.CAC_InvalidEntryInReferenceColumns].SelectionQueries.Add(searchPoint);
                            }

                            isValid = false;
                        }
                        else if (symbolIdCache[i] != SymbolId.ExtensionCondition)
                        {
                            // A reference cell that passed both checks and does not hold
                            // ExtensionCondition marks this row as forbidden for RowMeasuringOnly
                            // in its color span. In a KW state, its symbol value also names the
                            // layer sides for the KW area rule.
                            csForbiddenColumns[i].Add(lrow.RowIndex);

                            if (ColorArrangement.StateData.IsStateKw)
                            {
                                // Value ranges map to layer sides. 3000–3999, 7000–7999, 8000–8002
                                // and 8030–8032 give both sides. 5000–5999, 9000–9999, 8010–8013
                                // and 8040–8043 give the front. 6000–6999, 10000–10999, 8020–8023
                                // and 8050–8053 give the rear. Example: 5100 sets Front only, so
                                // the color columns to its right add search colors only to
                                // frontSearchColors. Any other value leaves the reset value.
                                ushort symbolValue = (ushort)symbolIdCache[i];
                                if (symbolValue >= 3000 && symbolValue <= 3999 ||
                                    (symbolValue >= 8000 && symbolValue <= 8002) ||
                                    (symbolValue >= 7000 && symbolValue <= 7999) ||
                                    (symbolValue >= 8030 && symbolValue <= 8032))
                                {
                                    layerActOuterInfo = LayerInfo.Front | LayerInfo.Rear;
                                }
                                else if (symbolValue >= 5000 && symbolValue <= 5999 ||
                                    (symbolValue >= 8010 && symbolValue <= 8013) ||
                                    (symbolValue >= 9000 && symbolValue <= 9999) ||
                                    (symbolValue >= 8040 && symbolValue <= 8043))
                                {
                                    layerActOuterInfo = LayerInfo.Front;
                                }
                                else if (symbolValue >= 6000 && symbolValue <= 6999 ||
                                    (symbolValue >= 8020 && symbolValue <= 8023) ||
                                    (symbolValue >= 10000 && symbolValue <= 10999) ||
                                    (symbolValue >= 8050 && symbolValue <= 8053))
                                {
                                    layerActOuterInfo = LayerInfo.Rear;
                                }
                            }
                        }

                        if (false /* !allowedNeedleActionsInFunctionRowsCa.Contains(actionFrontCache[i]) || !allowedNeedleActionsInFunctionRowsCa.Contains(actionRearCache[i]): other version (the list holds only another version's function-row actions) */)
                        {
                            uint columnId = ColorArrangement.StateData.GetColumnByIndex(i).ColumnId;
                            string searchPoint = this.searchSyntaxGenerator.SearchPointById(columnId, lrow.RowId);
                            (uint? column, uint row, ControlDataKind? controlKind) pinPos = (columnId, lrow.RowId, null);

                            if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_InvalidNeedleActionInFunctionColumn))
                            {
                                cacErrorMessages[CACheckMessageKind.CAC_InvalidNeedleActionInFunctionColumn] = new CAC_InvalidNeedleActionInFunctionColumnMessage(ColorArrangement.StateData, new List<string>() { searchPoint }, new List<(uint? column, uint row, ControlDataKind? controlKind)>() { pinPos });
                            }
                            else
                            {
                                cacErrorMessages[CACheckMessageKind.CAC_InvalidNeedleActionInFunctionColumn].PinPositions.Add(pinPos);
                                cacErrorMessages[CACheckMessageKind.CAC_InvalidNeedleActionInFunctionColumn].SelectionQueries.Add(searchPoint);
                            }

                            isValid = false;
                        }
                    }
                    #endregion

                    #region Checks Color Cols

                    // The span that bounds the racked action check for this column: the color span
                    // or, further down, the border span containing it. It stays Empty for function
                    // columns.
                    var color2check = PhxSpan<int>.Empty;
                    PhxSpan<int> currentColorColumnSpan = colorColumnSpans.FirstOrDefault(span => span.Contains(i));

                    if (currentColorColumnSpan != PhxSpan<int>.Empty)
                    {
                        color2check = currentColorColumnSpan;

                        // Color columns accept an empty symbol or one listed in
                        // allowedSymbolsInColorColumnCa.
                        if ((ushort)symbolIdCache[i] != 0 && !allowedSymbolsInColorColumnCa.Contains(symbolIdCache[i]))
                        {
                            uint columnId = ColorArrangement.StateData.GetColumnByIndex(i).ColumnId;
                            string searchPoint = this.searchSyntaxGenerator.SearchPointById(columnId, lrow.RowId);

                            if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_InvalidSymbolsInColorColumns))
                            {
                                Position<uint> position = new(columnId, lrow.RowId);
                                cacErrorMessages[CACheckMessageKind.CAC_InvalidSymbolsInColorColumns] = new CAC_InvalidSymbolsInColorColumnsMessage(ColorArrangement.StateData, searchPoint, position);
                            }
                            else
                            {
                                cacErrorMessages[CACheckMessageKind.CAC_InvalidSymbolsInColorColumns].SelectionQueries.Add(searchPoint);
                            }

                            isValid = false;
                        }

                        int referenceColumn = -1;

                        // Spans without a reference column keep referenceColumn at −1 and skip the
                        // reference rules. For the others, the reference column sits at Start − 1.
                        // Because referenceColumnIndexes is ascending, the First lookup returns
                        // exactly that column.
                        if (!spansWithoutReference.Contains(currentColorColumnSpan.Start))
                        {
                            referenceColumn = referenceColumnIndexes.First(c => c >= currentColorColumnSpan.Start - 1);
                        }

                        // Bounds test on the index found, so symbolIdCache and csForbiddenColumns
                        // can be indexed with it.
                        if (referenceColumn >= 0 && referenceColumn < symbolIdCache.Length)
                        {
                            // A color cell counts as in use when it holds a symbol other than
                            // RowMeasuringOnly, or no symbol but a color or a defined action. Such
                            // a cell records its reference cell when that cell holds
                            // ExtensionCondition. The recorded pairs are reported after the row
                            // loop as a missing reference symbol.
                            if (symbolIdCache[i] != SymbolId.RowMeasuringOnly && (ushort)symbolIdCache[i] != 0
                                || (ushort)symbolIdCache[i] == 0 && (colorFrontCache[i].Key != 0 || colorRearCache[i].Key != 0 || actionFrontCache[i] != NeedleActionId.Undefined || actionRearCache[i] != NeedleActionId.Undefined))
                            {
                                if (symbolIdCache[referenceColumn] == SymbolId.ExtensionCondition)
                                    missingReferencePositions.Add(new(referenceColumn, lrow.RowIndex));
                            }

                            // RowMeasuringOnly in a color column is reported when the span's
                            // reference column marked this row as forbidden. That reference cell
                            // was checked earlier in the same column loop, because its index is
                            // lower.
                            if (symbolIdCache[i] == SymbolId.RowMeasuringOnly && csForbiddenColumns[referenceColumn].Contains(lrow.RowIndex))
                            {
                                uint columnId = ColorArrangement.StateData.GetColumnByIndex(i).ColumnId;
                                string searchPoint = this.searchSyntaxGenerator.SearchPointById(columnId, lrow.RowId);

                                if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_EmptyPositionsInColorColumns))
                                {
                                    Position<uint> position = new(columnId, lrow.RowId);
                                    cacErrorMessages[CACheckMessageKind.CAC_EmptyPositionsInColorColumns] = new CAC_EmptyPositionsInColorColumnsMessage(ColorArrangement.StateData, searchPoint, position);
                                }
                                else
                                {
                                    cacErrorMessages[CACheckMessageKind.CAC_EmptyPositionsInColorColumns].SelectionQueries.Add(searchPoint);
                                }

                                isValid = false;
                            }
                        }
                        // check for missing color
                        if (colorFrontCache[i].Key == 0 && NeedleActionIdExtensionInData.IsKnitting(actionFrontCache[i]))
                        {
                            // A side that knits needs a color on that side. Front and rear are
                            // checked separately but share one message kind.
                            uint columnId = ColorArrangement.StateData.GetColumnByIndex(i).ColumnId;
                            string searchPoint = this.searchSyntaxGenerator.SearchPointById(columnId, lrow.RowId);

                            if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_MissingColorInColorColumn))
                            {
                                Position<uint> position = new(columnId, lrow.RowId);
                                cacErrorMessages[CACheckMessageKind.CAC_MissingColorInColorColumn] = new CAC_MissingColorInColorColumnMessage(ColorArrangement.StateData, searchPoint, position);
                            }
                            else
                            {
                                cacErrorMessages[CACheckMessageKind.CAC_MissingColorInColorColumn].SelectionQueries.Add(searchPoint);
                            }

                            isValid = false;
                        }

                        // Rear-side counterpart of the front check above.
                        if (colorRearCache[i].Key == 0 && NeedleActionIdExtensionInData.IsKnitting(actionRearCache[i]))
                        {
                            uint columnId = ColorArrangement.StateData.GetColumnByIndex(i).ColumnId;
                            string searchPoint = this.searchSyntaxGenerator.SearchPointById(columnId, lrow.RowId);

                            if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_MissingColorInColorColumn))
                            {
                                Position<uint> position = new(columnId, lrow.RowId);
                                cacErrorMessages[CACheckMessageKind.CAC_MissingColorInColorColumn] = new CAC_MissingColorInColorColumnMessage(ColorArrangement.StateData, searchPoint, position);
                            }
                            else
                            {
                                cacErrorMessages[CACheckMessageKind.CAC_MissingColorInColorColumn].SelectionQueries.Add(searchPoint);
                            }

                            isValid = false;
                        }

                        // Yarn Carrier Constraints
                        if (colorFrontCache[i].Key != 0 || colorRearCache[i].Key != 0)
                        {
                            // Any color marks the column as knitting for the knit/transfer rule
                            // after the column loop.
                            isKnit[i] = true;

                            // The same color on both beds while the rear bed is racked is
                            // reported, unless the row knits in racking as IsVjaV. The pin points
                            // at the row's KnittingInRacking control entry. The All test keeps one
                            // pin per row, while every offending cell still adds a search point.
                            if ((colorFrontCache[i].Key == colorRearCache[i].Key) && rackingRearValue != 0 && !isVjaV)
                            {
                                uint columnId = ColorArrangement.StateData.GetColumnByIndex(i).ColumnId;
                                (uint? column, uint row, ControlDataKind? controlKind) pinPos
                                    = new(null, lrow.RowId, ControlDataKind.KnittingInRacking);
                                string searchPoint = this.searchSyntaxGenerator.SearchPointById(columnId, lrow.RowId);

                                if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_KnittingWithRackingValue))
                                {
                                    cacErrorMessages[CACheckMessageKind.CAC_KnittingWithRackingValue]
                                        = new CAC_KnittingWithRackingValueMessage(ColorArrangement.StateData, new List<string>() { searchPoint },
                                            [pinPos]);
                                }
                                else
                                {
                                    if (cacErrorMessages[CACheckMessageKind.CAC_KnittingWithRackingValue].PinPositions.All(pin => pin.Y != lrow.RowId))
                                    {
                                        cacErrorMessages[CACheckMessageKind.CAC_KnittingWithRackingValue].PinPositions.Add(pinPos);
                                    }
                                    cacErrorMessages[CACheckMessageKind.CAC_KnittingWithRackingValue].SelectionQueries.Add(searchPoint);
                                }

                                isValid = false;
                            }

                            // A colored side whose action is Not is accepted only when the other
                            // side knits, as tested by IsKnitAction.
                            if ((colorFrontCache[i].Key != 0 && actionFrontCache[i] == NeedleActionId.Not && !IsKnitAction(actionRearCache[i])) ||
                                (colorRearCache[i].Key != 0 && actionRearCache[i] == NeedleActionId.Not && !IsKnitAction(actionFrontCache[i])))
                            {
                                uint columnId = ColorArrangement.StateData.GetColumnByIndex(i).ColumnId;
                                string searchPoint = this.searchSyntaxGenerator.SearchPointById(columnId, lrow.RowId);

                                if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_InvalidNeedleActionCombination))
                                {
                                    Position<uint> position = new(columnId, lrow.RowId);
                                    cacErrorMessages[CACheckMessageKind.CAC_InvalidNeedleActionCombination] = new CAC_InvalidNeedleActionCombinationMessage(ColorArrangement.StateData, searchPoint, position);
                                }
                                else
                                {
                                    cacErrorMessages[CACheckMessageKind.CAC_InvalidNeedleActionCombination].SelectionQueries.Add(searchPoint);
                                }

                                isValid = false;
                            }
                        }

                        // Knitting on either side marks the column as knitting. Otherwise a
                        // transfer on either side marks it transfer-like, so this branch marks a
                        // transfer only in a column with no knitting action.
                        if (NeedleActionIdExtensionInData.IsKnitting(actionFrontCache[i]) || NeedleActionIdExtensionInData.IsKnitting(actionRearCache[i]))
                        {
                            isKnit[i] = true;
                        }
                        else if (NeedleActionIdExtensionInData.IsTransfer(actionFrontCache[i]) || NeedleActionIdExtensionInData.IsTransfer(actionRearCache[i]))
                        {
                            inlaysTransferActions[i] = true;
                        }

                        // KW area rule. In the first column of a span, the span's non-placeholder
                        // search colors may not already be used on a layer side that the reference
                        // column names. Example with Front: one span uses search color A; a later
                        // span in the same row and area, behind a Front reference column, that
                        // also uses A is reported from its reference column to its end.
                        if (ColorArrangement.StateData.IsStateKw && layerActOuterInfo != 0)
                        {
                            // Evaluated once per span and row, at the span's first column, because
                            // layerActOuterInfo comes from the reference column just left of the
                            // span.
                            if (i == currentColorColumnSpan.Start)
                            {
                                var usedSearchColorsInSegment = colorFronts.Skip(currentColorColumnSpan.Start).Take(currentColorColumnSpan.Count).Where(k => k.GetTableColorType() != TableColorTypes.PlaceHolderColor).ToHashSet();
                                if ((layerActOuterInfo & LayerInfo.Front) != 0 && frontSearchColors.Any(sc => usedSearchColorsInSegment.Contains(sc)) ||
                                    (layerActOuterInfo & LayerInfo.Rear) != 0 && rearSearchColors.Any(sc => usedSearchColorsInSegment.Contains(sc)))
                                {
                                    uint columnId = ColorArrangement.StateData.GetColumnByIndex(currentColorColumnSpan.Start - 1).ColumnId;
                                    uint endColumnId = ColorArrangement.StateData.GetColumnByIndex(currentColorColumnSpan.Start + currentColorColumnSpan.Count - 1).ColumnId;
                                    string searchPoint = this.searchSyntaxGenerator.SearchRectangleById(columnId, lrow.RowId, endColumnId, lrow.RowId);

                                    if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_InvalidMultipleColorPerKnitAreaKW))
                                    {
                                        Position<uint> position = new(columnId, lrow.RowId);
                                        cacErrorMessages[CACheckMessageKind.CAC_InvalidMultipleColorPerKnitAreaKW] = new CAC_InvalidMultipleColorPerKnitAreaKWMessage(ColorArrangement.StateData, searchPoint, position);
                                    }
                                    else
                                    {
                                        cacErrorMessages[CACheckMessageKind.CAC_InvalidMultipleColorPerKnitAreaKW].SelectionQueries.Add(searchPoint);
                                    }

                                    isValid = false;
                                }
                            }

                            // Each column adds the search-row color of its own column to the sets
                            // of the named sides, so later spans in this area and row are compared
                            // against it.
                            if ((layerActOuterInfo & LayerInfo.Front) != 0)
                            {
                                frontSearchColors.Add(colorFronts[i]);
                            }
                            if ((layerActOuterInfo & LayerInfo.Rear) != 0)
                            {
                                rearSearchColors.Add(colorFronts[i]);
                            }
                        }
                    }

                    // In any column of an executive row, a placeholder color is accepted only if
                    // the search row uses the same placeholder.
                    if (colorFrontCache[i].GetTableColorType() == TableColorTypes.PlaceHolderColor && placeHolderColorUsed.All(k => k.Key != colorFrontCache[i].Key))
                    {
                        uint columnId = ColorArrangement.StateData.GetColumnByIndex(i).ColumnId;
                        string searchPoint = this.searchSyntaxGenerator.SearchPointById(columnId, lrow.RowId);

                        if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_InvalidUseOfPlaceholderColorsInExecutiveRows))
                        {
                            Position<uint> position = new(columnId, lrow.RowId);
                            cacErrorMessages[CACheckMessageKind.CAC_InvalidUseOfPlaceholderColorsInExecutiveRows] = new CAC_InvalidUseOfPlaceholderColorsInExecutiveRowsMessage(ColorArrangement.StateData, searchPoint, position);
                        }
                        else
                        {
                            cacErrorMessages[CACheckMessageKind.CAC_InvalidUseOfPlaceholderColorsInExecutiveRows].SelectionQueries.Add(searchPoint);
                        }

                        isValid = false;
                    }
                    #endregion

                    #region Check Pattern Border Cols

                    // Border span columns use the border span as bounds for the racked check, and
                    // may not use any of the listed special table color types.
                    PhxSpan<int> patternBorderSpan = patternBorderSpans.FirstOrDefault(span => span.Contains(i));
                    if (patternBorderSpan != PhxSpan<int>.Empty)
                    {
                        color2check = patternBorderSpan;
                        if (colorFrontCache[i].GetTableColorType() == TableColorTypes.PlatingYcColor
                            || colorFrontCache[i].GetTableColorType() == TableColorTypes.MultiSystemYcColor
                            || colorFrontCache[i].GetTableColorType() == TableColorTypes.SpecialColor
                            || colorFrontCache[i].GetTableColorType() == TableColorTypes.JacquardColor
                            || colorFrontCache[i].GetTableColorType() == TableColorTypes.DefinitionColor
                            || colorFrontCache[i].GetTableColorType() == TableColorTypes.PlaceHolderColor)
                        {
                            uint columnId = ColorArrangement.StateData.GetColumnByIndex(i).ColumnId;
                            string searchPoint = this.searchSyntaxGenerator.SearchPointById(columnId, lrow.RowId);

                            if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_InvalidColorInPatternBorderColumn))
                            {
                                Position<uint> position = new(columnId, lrow.RowId);
                                cacErrorMessages[CACheckMessageKind.CAC_InvalidColorInPatternBorderColumn] = new CAC_InvalidColorInPatternBorderColumnMessage(ColorArrangement.StateData, searchPoint, position);
                            }
                            else
                            {
                                cacErrorMessages[CACheckMessageKind.CAC_InvalidColorInPatternBorderColumn].SelectionQueries.Add(searchPoint);
                            }

                            isValid = false;
                        }
                    }

                    #endregion

                    #region Check racked needle actions

                    // Racked action check: the rear needle facing column i sits at i −
                    // rackingRearValue and must lie in the same span. Example: with racking 2 and
                    // span 8 to 12, i = 10 compares the front action at 10 with the rear action at
                    // 8. At i = 9 the rear index 7 is outside the span, and the check is skipped.
                    if (color2check != PhxSpan<int>.Empty && i - rackingRearValue >= color2check.Start && i - rackingRearValue < color2check.Start + color2check.Count)
                    {
                        NeedleActionId actionFront = actionFrontCache[i];
                        NeedleActionId rackedActionRear = actionRearCache[i - rackingRearValue];
                        bool isInvalidCombination = false;

                        // Knit or tuck on one side facing a transfer on the other side is invalid
                        // in either direction.
                        if (IsTuckAction(actionFront) || IsKnitAction(actionFront))
                        {
                            if (IsTransferAction(rackedActionRear))
                            {
                                isInvalidCombination = true;
                            }
                        }

                        if (IsTuckAction(rackedActionRear) || IsKnitAction(rackedActionRear))
                        {
                            if (IsTransferAction(actionFront))
                            {
                                isInvalidCombination = true;
                            }
                        }

                        NeedleActionId actionRear = actionRearCache[i];
                        // Independent of racking, the front and rear actions of column i itself
                        // must be both defined or both Undefined. The XOR is true when exactly one
                        // of them is Undefined.
                        if (actionFront == NeedleActionId.Undefined ^ actionRear == NeedleActionId.Undefined)
                        {
                            isInvalidCombination = true;
                        }

                        if (isInvalidCombination)
                        {
                            uint columnId = ColorArrangement.StateData.GetColumnByIndex(i).ColumnId;
                            string searchPoint = this.searchSyntaxGenerator.SearchPointById(columnId, lrow.RowId);

                            if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_InvalidNeedleActionCombination))
                            {
                                Position<uint> position = new(columnId, lrow.RowId);
                                cacErrorMessages[CACheckMessageKind.CAC_InvalidNeedleActionCombination] = new CAC_InvalidNeedleActionCombinationMessage(ColorArrangement.StateData, searchPoint, position);
                            }
                            else
                            {
                                cacErrorMessages[CACheckMessageKind.CAC_InvalidNeedleActionCombination].SelectionQueries.Add(searchPoint);
                            }

                            isValid = false;
                        }
                    }

                    #endregion

                    #region Check for Repeat column
                    // Repeat column rules. Non-empty symbols must fall in an
                    // allowedSymbolsInRepeatColumnCa range. An empty or ExtensionCondition entry
                    // must have no color, and ends the current row run. Any other entry needs a
                    // color, and consecutive rows with the same color must keep the same symbol.
                    if (i == repeatColumnIndex)
                    {
                        if ((ushort)symbolIdCache[i] != 0 && !(allowedSymbolsInRepeatColumnCa.Any(range => range.Contains(symbolIdCache[i]))))
                        {
                            uint columnId = ColorArrangement.StateData.GetColumnByIndex(i).ColumnId;
                            string searchPoint = this.searchSyntaxGenerator.SearchPointById(columnId, lrow.RowId);
                            (uint? column, uint row, ControlDataKind? controlKind) pinPos = (columnId, lrow.RowId, null);

                            if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_InvalidSymbolsInRepeatColumn))
                            {
                                cacErrorMessages[CACheckMessageKind.CAC_InvalidSymbolsInRepeatColumn] = new CAC_InvalidSymbolsInRepeatColumnMessage(ColorArrangement.StateData, new List<string>() { searchPoint }, new List<(uint? column, uint row, ControlDataKind? controlKind)>() { pinPos });
                            }
                            else
                            {
                                cacErrorMessages[CACheckMessageKind.CAC_InvalidSymbolsInRepeatColumn].PinPositions.Add(pinPos);
                                cacErrorMessages[CACheckMessageKind.CAC_InvalidSymbolsInRepeatColumn].SelectionQueries.Add(searchPoint);
                            }

                            isValid = false;
                        }
                        else if ((ushort)symbolIdCache[i] == 0 || symbolIdCache[i] == SymbolId.ExtensionCondition)
                        {
                            if (colorFrontCache[i].Key == Key16.Empty.Key)
                            {
                                lastColorRepeatRepeat = Key16.Empty;
                                lastSymbolRepeatRepeat = 0;
                            }
                            else
                            {
                                uint columnId = ColorArrangement.StateData.GetColumnByIndex(i).ColumnId;
                                string searchPoint = this.searchSyntaxGenerator.SearchPointById(columnId, lrow.RowId);
                                (uint? column, uint row, ControlDataKind? controlKind) pinPos = (columnId, lrow.RowId, null);

                                if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_MissingSymbolInRepeatColumn))
                                {
                                    cacErrorMessages[CACheckMessageKind.CAC_MissingSymbolInRepeatColumn] = new CAC_MissingSymbolInRepeatColumnMessage(ColorArrangement.StateData, new List<string>() { searchPoint }, new List<(uint? column, uint row, ControlDataKind? controlKind)>() { pinPos });
                                }
                                else
                                {
                                    cacErrorMessages[CACheckMessageKind.CAC_MissingSymbolInRepeatColumn].PinPositions.Add(pinPos);
                                    cacErrorMessages[CACheckMessageKind.CAC_MissingSymbolInRepeatColumn].SelectionQueries.Add(searchPoint);
                                }

                                isValid = false;
                            }
                        }
                        else
                        {
                            // Any other allowed symbol needs a color, since the run tracking keys
                            // on color and symbol together.
                            if (colorFrontCache[i].Key == Key16.Empty.Key)
                            {
                                uint columnId = ColorArrangement.StateData.GetColumnByIndex(i).ColumnId;
                                string searchPoint = this.searchSyntaxGenerator.SearchPointById(columnId, lrow.RowId);
                                (uint? column, uint row, ControlDataKind? controlKind) pinPos = (columnId, lrow.RowId, null);

                                if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_MissingColorInRepeatColumn))
                                {
                                    cacErrorMessages[CACheckMessageKind.CAC_MissingColorInRepeatColumn] = new CAC_MissingColorInRepeatColumnMessage(ColorArrangement.StateData, new List<string>() { searchPoint }, new List<(uint? column, uint row, ControlDataKind? controlKind)>() { pinPos });
                                }
                                else
                                {
                                    cacErrorMessages[CACheckMessageKind.CAC_MissingColorInRepeatColumn].PinPositions.Add(pinPos);
                                    cacErrorMessages[CACheckMessageKind.CAC_MissingColorInRepeatColumn].SelectionQueries.Add(searchPoint);
                                }

                                isValid = false;
                            }
                            else if (colorFrontCache[i].Key == lastColorRepeatRepeat.Key && symbolIdCache[i] != lastSymbolRepeatRepeat)
                            {
                                // Same color as the previous row but a different symbol is
                                // reported; the run state still moves on to this row below.
                                uint columnId = ColorArrangement.StateData.GetColumnByIndex(i).ColumnId;
                                string searchPoint = this.searchSyntaxGenerator.SearchPointById(columnId, lrow.RowId);
                                (uint? column, uint row, ControlDataKind? controlKind) pinPos = (columnId, lrow.RowId, null);

                                if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_DifferentRepetitionSymbolsInRepeatColumn))
                                {
                                    cacErrorMessages[CACheckMessageKind.CAC_DifferentRepetitionSymbolsInRepeatColumn] = new CAC_DifferentRepetitionSymbolsInRepeatColumnMessage(ColorArrangement.StateData, new List<string>() { searchPoint }, new List<(uint? column, uint row, ControlDataKind? controlKind)>() { pinPos });
                                }
                                else
                                {
                                    cacErrorMessages[CACheckMessageKind.CAC_DifferentRepetitionSymbolsInRepeatColumn].PinPositions.Add(pinPos);
                                    cacErrorMessages[CACheckMessageKind.CAC_DifferentRepetitionSymbolsInRepeatColumn].SelectionQueries.Add(searchPoint);
                                }

                                isValid = false;
                            }
                            else if (colorFrontCache[i].Key != lastColorRepeatRepeat.Key || symbolIdCache[i] != lastSymbolRepeatRepeat)
                            {
                                // A new color or symbol opens a row run of length 1 at this row
                                // index. Example: rows 5 and 6 with color A and symbol S, then row
                                // 7 with color B, give runs (5, 2) and (7, 1).
                                actCSEntry = new(lrow.RowIndex, 1);
                                if (symbolIdCache[i] == SymbolId.ExtensionConditionCopy)
                                {
                                    colorKKKeyRows.Add(actCSEntry);
                                }
                                else
                                {
                                    colorKeKeyRows.Add(actCSEntry);
                                }
                            }
                            else
                            {
                                // Same color and symbol as the previous row extends the open run,
                                // which is then stored back over the last entry of the list it was
                                // added to.
                                actCSEntry.Count++;
                                if (symbolIdCache[i] == SymbolId.ExtensionConditionCopy)
                                {
                                    int index = colorKKKeyRows.Count - 1;
                                    colorKKKeyRows[index] = actCSEntry;
                                }
                                else
                                {
                                    int index = colorKeKeyRows.Count - 1;
                                    colorKeKeyRows[index] = actCSEntry;
                                }
                            }

                            // The previous-row state moves to this row for every allowed
                            // non-empty, non-ExtensionCondition symbol, including entries reported
                            // above.
                            lastColorRepeatRepeat = colorFrontCache[i];
                            lastSymbolRepeatRepeat = symbolIdCache[i];
                        }

                        // Any color in the repeat column must be a DefinitionColor, in addition to
                        // the symbol rules above.
                        if (colorFrontCache[i].Key != emptyColorKey && colorFrontCache[i].GetTableColorType() != TableColorTypes.DefinitionColor)
                        {
                            uint columnId = ColorArrangement.StateData.GetColumnByIndex(i).ColumnId;
                            string searchPoint = this.searchSyntaxGenerator.SearchPointById(columnId, lrow.RowId);
                            (uint? column, uint row, ControlDataKind? controlKind) pinPos = (columnId, lrow.RowId, null);

                            if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_WrongColorInRepeatColumn))
                            {
                                cacErrorMessages[CACheckMessageKind.CAC_WrongColorInRepeatColumn] = new CAC_WrongColorInRepeatColumnMessage(ColorArrangement.StateData, new List<string>() { searchPoint }, new List<(uint? column, uint row, ControlDataKind? controlKind)>() { pinPos });
                            }
                            else
                            {
                                cacErrorMessages[CACheckMessageKind.CAC_WrongColorInRepeatColumn].PinPositions.Add(pinPos);
                                cacErrorMessages[CACheckMessageKind.CAC_WrongColorInRepeatColumn].SelectionQueries.Add(searchPoint);
                            }

                            isValid = false;
                        }
                        if (false /* !allowedNeedleActionsInFunctionRowsCa.Contains(actionFrontCache[i]) || !allowedNeedleActionsInFunctionRowsCa.Contains(actionRearCache[i]): other version (the list holds only another version's function-row actions) */)
                        {
                            uint columnId = ColorArrangement.StateData.GetColumnByIndex(i).ColumnId;
                            string searchPoint = this.searchSyntaxGenerator.SearchPointById(columnId, lrow.RowId);
                            (uint? column, uint row, ControlDataKind? controlKind) pinPos = (columnId, lrow.RowId, null);

                            if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_InvalidNeedleActionInRepeatColumn))
                            {
                                cacErrorMessages[CACheckMessageKind.CAC_InvalidNeedleActionInRepeatColumn] = new CAC_InvalidNeedleActionInRepeatColumnMessage(ColorArrangement.StateData, new List<string>() { searchPoint }, new List<(uint? column, uint row, ControlDataKind? controlKind)>() { pinPos });
                            }
                            else
                            {
                                cacErrorMessages[CACheckMessageKind.CAC_InvalidNeedleActionInRepeatColumn].PinPositions.Add(pinPos);
                                cacErrorMessages[CACheckMessageKind.CAC_InvalidNeedleActionInRepeatColumn].SelectionQueries.Add(searchPoint);
                            }

                            isValid = false;
                        }
                    }
                    #endregion

                    #region Range-Mark checks

                    if (shapeColumnIndexes.Contains(i) || referenceColumnIndexes.Contains(i) || i == repeatColumnIndex)
                    {
                        // Check whether RangeMarks are allowed
                        if (needleRangeMarkRows[lrow.RowIndex].Any(rng => rng.Span.Contains(i)))
                        {
                            // Shape, reference and repeat columns may not be covered by a needle
                            // range mark of this row.
                            uint columnId = ColorArrangement.StateData.GetColumnByIndex(i).ColumnId;
                            string searchPoint = this.searchSyntaxGenerator.SearchPointById(columnId, lrow.RowId);

                            if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_InvalidRangeMarkInColumns))
                            {
                                Position<uint> position = new(columnId, lrow.RowId);
                                cacErrorMessages[CACheckMessageKind.CAC_InvalidRangeMarkInColumns] = new CAC_InvalidRangeMarkInColumnsMessage(ColorArrangement.StateData, searchPoint, position);
                            }
                            else
                            {
                                cacErrorMessages[CACheckMessageKind.CAC_InvalidRangeMarkInColumns].SelectionQueries.Add(searchPoint);
                            }

                            isValid = false;
                        }
                    }
                    #endregion

                    #region Color check
                    // Column 0, shape columns and reference columns may carry no color in
                    // executive rows.
                    if (i == 0 || shapeColumnIndexes.Contains(i) || referenceColumnIndexes.Contains(i))
                    {
                        if (colorFrontCache[i].Key != 0 || colorRearCache[i].Key != 0)
                        {
                            uint columnId = ColorArrangement.StateData.GetColumnByIndex(i).ColumnId;
                            string searchPoint = this.searchSyntaxGenerator.SearchPointById(columnId, lrow.RowId);
                            (uint? column, uint row, ControlDataKind? controlKind) pinPos = (columnId, lrow.RowId, null);

                            if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_InvalidColorInFunctionColumn))
                            {
                                cacErrorMessages[CACheckMessageKind.CAC_InvalidColorInFunctionColumn] = new CAC_InvalidColorInFunctionColumnMessage(ColorArrangement.StateData, new List<string>() { searchPoint }, new List<(uint? column, uint row, ControlDataKind? controlKind)>() { pinPos });
                            }
                            else
                            {
                                cacErrorMessages[CACheckMessageKind.CAC_InvalidColorInFunctionColumn].PinPositions.Add(pinPos);
                                cacErrorMessages[CACheckMessageKind.CAC_InvalidColorInFunctionColumn].SelectionQueries.Add(searchPoint);
                            }

                            isValid = false;
                        }
                    }
                    #endregion
                } // each symbol of the row

                // check for knitting/transfer needle actions
                if (inlaysTransferActions.Any(iT => iT == true))
                {
                    // Knitting and transfer-like actions may not share a row. Columns holding both
                    // are each reported, and their flags are cleared. If knit and transfer flags
                    // then remain in different columns, the whole row is reported as well. isValid
                    // is cleared whenever both kinds occur, even if every conflict sat in a single
                    // column.
                    if (isKnit.Any(iK => iK == true))
                    {
                        for (int c = 0; c < symbolIdCache.Length; c++)
                        {
                            if (inlaysTransferActions[c] && isKnit[c])
                            {
                                uint columnId = ColorArrangement.StateData.GetColumnByIndex(c).ColumnId;
                                string searchPoint = this.searchSyntaxGenerator.SearchPointById(columnId, lrow.RowId);

                                if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_InvalidNeedleActionCombination))
                                {
                                    Position<uint> position = new(columnId, lrow.RowId);
                                    cacErrorMessages[CACheckMessageKind.CAC_InvalidNeedleActionCombination] = new CAC_InvalidNeedleActionCombinationMessage(ColorArrangement.StateData, searchPoint, position);
                                }
                                else
                                {
                                    cacErrorMessages[CACheckMessageKind.CAC_InvalidNeedleActionCombination].SelectionQueries.Add(searchPoint);
                                }

                                // Clearing both flags keeps this column from counting again in the
                                // row-level test that follows.
                                inlaysTransferActions[c] = false;
                                isKnit[c] = false;
                            }
                        }

                        if (inlaysTransferActions.Any(iT => iT == true))
                        {
                            if (isKnit.Any(iK => iK == true))
                            {
                                // The row-level message selects the whole row and is positioned on
                                // the function column.
                                string searchPoint = this.searchSyntaxGenerator.SearchRowById(lrow.RowId);

                                if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_KnittingAndTransferInSameRow))
                                {
                                    Position<uint> position = new(functionColumnId, lrow.RowId);
                                    cacErrorMessages[CACheckMessageKind.CAC_KnittingAndTransferInSameRow] = new CAC_KnittingAndTransferInSameRowMessage(ColorArrangement.StateData, searchPoint, position);
                                }
                                else
                                {
                                    cacErrorMessages[CACheckMessageKind.CAC_KnittingAndTransferInSameRow].SelectionQueries.Add(searchPoint);
                                }
                            }
                        }

                        isValid = false;
                    }

                    if (false /* rackingRear?.RackingType == RackingTypeKind.RundAufKopf || rackingRear.RackingType == RackingTypeKind.Standard: other version */)
                    {
                        (uint? column, uint row, ControlDataKind? controlKind) pinPos = new(null, lrow.RowId, ControlDataKind.RackingRearType);
                        string searchPoint = this.searchSyntaxGenerator.SearchRowById(lrow.RowId);

                        if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_InvalidRackingTypeForTransfer))
                        {
                            cacErrorMessages[CACheckMessageKind.CAC_InvalidRackingTypeForTransfer]
                                = new CAC_InvalidRackingTypeForTransferMessage(ColorArrangement.StateData, new List<string>() { searchPoint }, new List<(uint? column, uint row, ControlDataKind? controlKind)>() { pinPos });
                        }
                        else
                        {
                            cacErrorMessages[CACheckMessageKind.CAC_InvalidRackingTypeForTransfer].SelectionQueries.Add(searchPoint);
                            cacErrorMessages[CACheckMessageKind.CAC_InvalidRackingTypeForTransfer].PinPositions.Add(pinPos);
                        }

                        isValid = false;
                    }
                }

                // An S0 row may only be inactive or run left to right, and may carry no knit or
                // transfer data.
                if (lrow.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem).KnittingSystemInstruction == KnittingSystem.S0)
                {
                    // S0 rows are checked through this row's CarriageDirection control entry. The
                    // pin uses no column, and this message carries no search points.
                    var carriageDirection = lrow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
                    if (true /* carriageDirection.CarriageDirectionInstruction != CarriageDirection.InactiveCD: other version */ && carriageDirection.CarriageDirectionInstruction != CarriageDirection.LeftToRight)
                    {
                        (uint? column, uint row, ControlDataKind? controlKind) pinPos = new(null, lrow.RowId, ControlDataKind.CarriageDirection);
                        if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_NoCarriageDirInS0Row))
                        {
                            cacErrorMessages[CACheckMessageKind.CAC_NoCarriageDirInS0Row] = new CAC_NoCarriageDirInS0RowMessage(ColorArrangement.StateData, new List<string>() { }, new List<(uint? column, uint row, ControlDataKind? controlKind)>() { pinPos });
                        }
                        else
                        {
                            cacErrorMessages[CACheckMessageKind.CAC_NoCarriageDirInS0Row].PinPositions.Add(pinPos);
                        }

                        isValid = false;
                    }

                    // An S0 row may have no column flagged as knitting or transfer-like by the
                    // column loop.
                    if (isKnit.Any(iK => iK == true) || inlaysTransferActions.Any(iT => iT == true))
                    {
                        (uint? column, uint row, ControlDataKind? controlKind) pinPos = new(null, lrow.RowId, ControlDataKind.KnittingSystem);
                        string searchPoint = this.searchSyntaxGenerator.SearchRowById(lrow.RowId);

                        if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_S0RowContainsData))
                        {
                            cacErrorMessages[CACheckMessageKind.CAC_S0RowContainsData]
                                = new CAC_S0RowContainsDataMessage(ColorArrangement.StateData, new List<string>() { searchPoint }, new List<(uint? column, uint row, ControlDataKind? controlKind)>() { pinPos });
                        }
                        else
                        {
                            cacErrorMessages[CACheckMessageKind.CAC_S0RowContainsData].PinPositions.Add(pinPos);
                            cacErrorMessages[CACheckMessageKind.CAC_S0RowContainsData].SelectionQueries.Add(searchPoint);
                        }

                        isValid = false;
                    }
                }
            } // each row

            // Reference cells collected in the row loop are reported once each; the stored column
            // and row indexes are converted to IDs here.
            foreach (var pos in missingReferencePositions)
            {
                uint column = ColorArrangement.StateData.GetColumnByIndex(pos.X).ColumnId;
                uint row = ColorArrangement.StateData.GetRowByIndex(pos.Y).RowId;

                string searchPoint = this.searchSyntaxGenerator.SearchPointById(column, row);

                if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_MissingSymbolInReferenceColumn))
                {
                    Position<uint> position = new(column, row);
                    cacErrorMessages[CACheckMessageKind.CAC_MissingSymbolInReferenceColumn] = new CAC_MissingSymbolInReferenceColumnMessage(ColorArrangement.StateData, searchPoint, position);
                }
                else
                {
                    cacErrorMessages[CACheckMessageKind.CAC_MissingSymbolInReferenceColumn].SelectionQueries.Add(searchPoint);
                }

                isValid = false;
            }

            // Needle range marks of the executive rows, from searchRowIndex + 1 to the last row,
            // are checked by CheckNeedleRangeMarkAreas against the color spans. It runs only when
            // some row has marks, and a false result clears isValid.
            if (needleRangeMarkRows.Any(rngs => rngs.Count > 0) && !this.CheckNeedleRangeMarkAreas(searchRowIndex + 1, ColorArrangement.StateData.Rows.Count - 1, needleRangeMarkRows, colorColumnSpans.ToArray()))
            {
                isValid = false;
            }

            // A reference column must be followed by a pattern column. If the next column is
            // another reference column or a shape column, the reference column is reported over
            // its full height, from first row to last row.
            foreach (var pos in referenceColumnIndexes)
            {
                if (referenceColumnIndexes.Contains(pos + 1) || shapeColumnIndexes.Contains(pos + 1))
                {
                    uint column = ColorArrangement.StateData.GetColumnByIndex(pos).ColumnId;

                    string searchPoint = this.searchSyntaxGenerator.SearchRectangleById(column, ColorArrangement.StateData.FirstRow.RowId, column, ColorArrangement.StateData.LastRow.RowId);

                    if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_ReferenceColumnWithoutPatternColumn))
                    {
                        Position<uint> position = new(column, ColorArrangement.StateData.FirstRow.RowId);
                        cacErrorMessages[CACheckMessageKind.CAC_ReferenceColumnWithoutPatternColumn] = new CAC_ReferenceColumnWithoutPatternColumnMessage(ColorArrangement.StateData, searchPoint, position);
                    }
                    else
                    {
                        cacErrorMessages[CACheckMessageKind.CAC_ReferenceColumnWithoutPatternColumn].SelectionQueries.Add(searchPoint);
                    }

                    isValid = false;
                }
            }
            if (startInlayWorkAreaMarks.Any() || endInlayWorkAreaMarks.Any())
            {
                // With no InlayRow at all, the first EnclosingRow is pinned as missing its
                // InlayRow. With no EnclosingRow, the last InlayRow is pinned.
                if (startInlayWorkAreaMarks.Count == 0)
                {
                    uint row = endInlayWorkAreaMarks.First().RowId;
                    (uint? column, uint row, ControlDataKind? controlKind) pinPos = new(null, row, ControlDataKind.LockRearrangeRow);
                    if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_InlayRowMissing))
                    {
                        cacErrorMessages[CACheckMessageKind.CAC_InlayRowMissing] = new CAC_InlayRowMissingMessage(ColorArrangement.StateData, new List<string>() { }, new List<(uint? column, uint row, ControlDataKind? controlKind)>() { pinPos });
                    }
                    else
                    {
                        cacErrorMessages[CACheckMessageKind.CAC_InlayRowMissing].PinPositions.Add(pinPos);
                    }

                    isValid = false;
                }
                else if (endInlayWorkAreaMarks.Count == 0)
                {
                    uint row = startInlayWorkAreaMarks.Last().RowId;
                    (uint? column, uint row, ControlDataKind? controlKind) pinPos = new(null, row, ControlDataKind.LockRearrangeRow);

                    if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_EnclosingRowMissing))
                    {
                        cacErrorMessages[CACheckMessageKind.CAC_EnclosingRowMissing] = new CAC_EnclosingRowMissingMessage(ColorArrangement.StateData, new List<string>() { }, new List<(uint? column, uint row, ControlDataKind? controlKind)>() { pinPos });
                    }
                    else
                    {
                        cacErrorMessages[CACheckMessageKind.CAC_EnclosingRowMissing].PinPositions.Add(pinPos);
                    }

                    isValid = false;
                }
                else
                {
                    // With both present, an EnclosingRow before the first InlayRow, or an InlayRow
                    // after the last EnclosingRow, is reported. Example: InlayRow at rows 10 and
                    // 30 with EnclosingRow at 20 passes the first test (10 < 20) and fails the
                    // second (30 > 20), pinning row 30. InlayRow at 10 and 12 with EnclosingRow at
                    // 20 and 25 passes both.
                    if (startInlayWorkAreaMarks.First().RowIndex > endInlayWorkAreaMarks.First().RowIndex)
                    {
                        uint row = endInlayWorkAreaMarks.First().RowId;
                        (uint? column, uint row, ControlDataKind? controlKind) pinPos = new(null, row, ControlDataKind.LockRearrangeRow);
                        if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_InlayRowMissing))
                        {
                            cacErrorMessages[CACheckMessageKind.CAC_InlayRowMissing] = new CAC_InlayRowMissingMessage(ColorArrangement.StateData, new List<string>() { }, new List<(uint? column, uint row, ControlDataKind? controlKind)>() { pinPos });
                        }
                        else
                        {
                            cacErrorMessages[CACheckMessageKind.CAC_InlayRowMissing].PinPositions.Add(pinPos);
                        }

                        isValid = false;
                    }
                    if (startInlayWorkAreaMarks.Last().RowIndex > endInlayWorkAreaMarks.Last().RowIndex)
                    {
                        uint row = startInlayWorkAreaMarks.Last().RowId;
                        (uint? column, uint row, ControlDataKind? controlKind) pinPos = new(null, row, ControlDataKind.LockRearrangeRow);
                        if (!cacErrorMessages.ContainsKey(CACheckMessageKind.CAC_EnclosingRowMissing))
                        {
                            cacErrorMessages[CACheckMessageKind.CAC_EnclosingRowMissing] = new CAC_EnclosingRowMissingMessage(ColorArrangement.StateData, new List<string>() { }, new List<(uint? column, uint row, ControlDataKind? controlKind)>() { pinPos });
                        }
                        else
                        {
                            cacErrorMessages[CACheckMessageKind.CAC_EnclosingRowMissing].PinPositions.Add(pinPos);
                        }

                        isValid = false;
                    }
                }
            }

            // True only when no check in this method failed. The messages explaining a false
            // result are in cacErrorMessages.
            return isValid;
        }
    }
}
