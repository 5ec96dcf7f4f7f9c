/*
 * Validates a pattern module's state data for knitting-element checks and records each problem in
 * kecErrorMessages, keyed by message kind, so each kind yields one message that can gather several
 * selection queries and pin positions. The fixed tables hold the symbols, symbol ranges, range
 * marks and needle actions accepted in each kind of row and column; the range-mark and
 * needle-action tables are empty. Each check method scans Module.StateData and returns false when
 * it finds a problem. Row scans mark offending column indices one at a time,
 * AdjustSelectionSpanOfMessage joins consecutive marked indices into a run, and AddMessage turns
 * each finished run into a rectangle selection query on the message of that kind.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;

namespace Phx.Components.Technic
{
    public partial class KECheck : IKECheck
    {
        /// <summary>
        /// Holds one message per kind. CheckSearchAttribsOutOfTiles, CheckMcJacElement and
        /// AddMessage test for an existing entry and extend or keep it, while CheckColumnsLayer
        /// assigns its three kinds outright and replaces any entry already stored under them.
        /// </summary>
        private readonly Dictionary<KECheckMessageKind, EvidenceMessage> kecErrorMessages = new Dictionary<KECheckMessageKind, EvidenceMessage>();
        private readonly List<EvidenceMessage> additionalMessages = new List<EvidenceMessage>();
        /// <summary>
        /// Resolved from DependencyInjectionFactory when the instance is created; every selection
        /// query attached to a message here is built by it, as a point, a column set or a
        /// rectangle.
        /// </summary>
        private readonly ISearchQueryBuilder searchSyntaxGenerator = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>();

        // Ranges of symbols allowed in an attrib row
        private readonly SymbolRange[] allowedSymbolsInAttribRow = new SymbolRange[]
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
            new SymbolRange(2586, 2589),
            new SymbolRange(2480, 2489),
            new SymbolRange(2592, 2592),
            new SymbolRange(2593, 2595),
        };

        // Dictionary of symbols allowed in search row with repeat messageCount [symbolId, repeatCount]
        private readonly Dictionary<SymbolId, int> allowedSymbolsInSearchRow = new Dictionary<SymbolId, int>
        {
            {SymbolId.U_Wrap_UpBlank,                   int.MaxValue},

            {SymbolId.M_Mesh_UpBlank,                  int.MaxValue},

            {SymbolId.KRC_KnitLoweringCDark_UpBlank,    int.MaxValue},

            // Cast off symbols
            {SymbolId.CO_CastOffPipUpOutStuffDiscardBlank,         int.MaxValue},
            {SymbolId.CO_CastOffPipUpDiscardBlank,                 int.MaxValue},
            {SymbolId.CO_CastOffPipUpOutStuffBlank,                int.MaxValue}, 
            {SymbolId.CO_CastOffPipUpStayBlank,                    int.MaxValue}, 
            {SymbolId.CO_CastOffPipUpOutStuffStayBlank,            int.MaxValue}, 
            {SymbolId.CO_CastOffPipUpDownBlank,                    int.MaxValue}, 
            {SymbolId.CO_CastOffPipDownOutStuffDiscardBlank,       int.MaxValue}, 
            {SymbolId.CO_CastOffPipDownDiscardBlank,               int.MaxValue}, 
            {SymbolId.CO_CastOffPipDownOutStuffBlank,              int.MaxValue}, 
            {SymbolId.CO_CastOffPipDownStayBlank,                  int.MaxValue}, 
            {SymbolId.CO_CastOffPipDownOutStuffStayBlank,          int.MaxValue}, 
            {SymbolId.CO_CastOffPipDownUpBlank,                    int.MaxValue},
            {SymbolId.CO_CastOffPipDownOutStuffUpBlank,            int.MaxValue}, 

            {SymbolId.O_TransferToRHAddressToHomeBlank,            int.MaxValue},
            {SymbolId.O_TransferFromRHAddressToHomeBlank,          int.MaxValue},

            // 2370 - 2397
            {SymbolId.O_MultiFeederLHFr00,        int.MaxValue},
            {SymbolId.O_MultiFeederLHFr01,        int.MaxValue},
            {SymbolId.O_MultiFeederLHFr02,        int.MaxValue},
            {SymbolId.O_MultiFeederLHFr03,        int.MaxValue},
            {SymbolId.O_MultiFeederLHFr04,        int.MaxValue},
            {SymbolId.O_MultiFeederLHFr05,        int.MaxValue},
            {SymbolId.O_MultiFeederLHFr06,        int.MaxValue},
            {SymbolId.O_MultiFeederLHFr07,        int.MaxValue},
            {SymbolId.O_MultiFeederLHFr08,        int.MaxValue},
            {SymbolId.O_MultiFeederLHFr09,        int.MaxValue},
            {SymbolId.O_MultiFeederLHFr10,        int.MaxValue},
            {SymbolId.O_MultiFeederLHFr11,        int.MaxValue},
            {SymbolId.O_MultiFeederLHFr12,        int.MaxValue},
            {SymbolId.O_MultiFeederLHFr13,        int.MaxValue},
            {SymbolId.O_MultiFeederLHFr14,        int.MaxValue},
            {SymbolId.O_MultiFeederLHFr15,        int.MaxValue},
            {SymbolId.O_MultiFeederLHFr16,        int.MaxValue},
            {SymbolId.O_MultiFeederLHFr17,        int.MaxValue},
            {SymbolId.O_MultiFeederLHFr18,        int.MaxValue},
            {SymbolId.O_MultiFeederLHFr19,        int.MaxValue},
            {SymbolId.O_MultiFeederLHFr20,        int.MaxValue},
            {SymbolId.O_MultiFeederLHFr21,        int.MaxValue},
            {SymbolId.O_MultiFeederLHFr22,        int.MaxValue},
            {SymbolId.O_MultiFeederLHFr23,        int.MaxValue},
            {SymbolId.O_MultiFeederLHFr24,        int.MaxValue},
            {SymbolId.O_MultiFeederLHFr25,        int.MaxValue},
            {SymbolId.O_MultiFeederLHFr26,        int.MaxValue},
            {SymbolId.O_MultiFeederLHFr27,        int.MaxValue},

        };

        // Symbols allowed in repeat row
        private readonly SymbolId[] possibleSymbolsInRepeatRow = new[]
        {
            SymbolId.KRC_RepeatStart,
            SymbolId.KRC_SwitchRepeatStart,
            SymbolId.KRC_RepeatStart_ToDo,
            SymbolId.KRC_RepeatEnd,
            SymbolId.KRC_RepeatStartEnd,
            SymbolId.KRC_RepeatStart_Collapsed,
            SymbolId.KRC_RepeatStart_Unfolded,
            SymbolId.KRC_RepeatStart_UnfoldedToDo,
            SymbolId.KRC_RepeatStart_CollapsedToDo,
            SymbolId.KRC_RepeatEnd_CollapsedToDo,
            SymbolId.KRC_RepeatEnd_UnfoldedToDo
        };
        
        // Symbols allowed in the function columns
        private readonly SymbolId[] allowedSymbolsInFunctionColumn = new[]
        {
            SymbolId.KRC_FC_IgnoreSlotCurve,
            SymbolId.KRC_NeedleAllocation_HasAllocationUpdate,
            SymbolId.KRC_NeedleAllocation_HasNeedleRange,
            SymbolId.KRC_NeedleActionNA_Lock_New,
            SymbolId.KRC_FC_SingleNeedleLocation1S,
            SymbolId.KRC_FC_SingleNeedleLocation2S,
            SymbolId.KRC_FC_SingleNeedleLocation3S,
            SymbolId.KRC_FC_NPartialRowS,
            SymbolId.KRC_FC_AShapingS,
            SymbolId.KRC_FC_MShapingS,

        };

        // Two ranges of symbols allowed in the repeat column
        private readonly SymbolRange[] allowedSymbolsInRepeatColumn = new[]
        {
            new SymbolRange(2701, 2799),
            new SymbolRange(1542, 1542)
        };
        
        // Allowed symbols in the NeedleAllocation search row:
        private readonly SymbolId[] allowedSymbolsInNeedleAllocationSearchRow = {
            SymbolId.KRC_InitNeedleAllocation_Lock_DepNoKnit_UpBlank,
            SymbolId.KRC_InitNeedleAllocation_Lock_DepKnit_UpBlank,
            SymbolId.KRC_InitNeedleAllocation_UpBlank,
            SymbolId.KRC_UpdateNeedleAllocation_Lock_DownBlank,
            SymbolId.KRC_UpdateNeedleAllocation_Lock_KnitSideDownBlank,
            SymbolId.KRC_UpdateNeedleAllocation_NoKnitDownBlank,
            SymbolId.KRC_UpdateNeedleAllocation_NoKnitKnitSideDownBlank,
            SymbolId.KRC_UpdateNeedleAllocation_UnlockNeedlesDown,
            SymbolId.KRC_UpdateNeedleAllocation_DownBlank,
        };

        // Allowed range marks in the NeedleAllocation search row:
        private readonly NeedleRangeMark[] allowedRangeMarksInNeedleAllocationSearchRow = {
            // other version: NeedleRangeMark.KRC_NeedleRange_ToDo,
            // other version: NeedleRangeMark.KRC_NeedleRange_Done
        };

        // Allowed needle actions in function rows:
        private readonly NeedleActionId[] allowedNeedleActionsInFunctionRows = {
            // other version: NeedleActionId.KRC_NeedleAction_Lock_Dep_NoKnit,
            // other version: NeedleActionId.KRC_NeedleAction_Lock_Dep_Knit,
            // other version: NeedleActionId.KRC_NeedleAction_Lock_New
        };

        // Allowed needle actions in function columns:
        private readonly NeedleActionId[] allowedNeedleActionsInFunctionColumns = {
            // other version: NeedleActionId.KRC_NeedleAction_Lock_Dep_NoKnit,
            // other version: NeedleActionId.KRC_NeedleAction_Lock_Dep_Knit
        };

        /// <summary>
        /// Mutable holder for a needle span, its range mark and a Used flag; its public fields
        /// start at zero, the enum default and false until set.
        /// </summary>
        private class NeedleRange
        {
            public int FromNeedle;
            public int ToNeedle;
            public int MinNeedleWithNa;
            public int MaxNeedleWithNa;

            public NeedleRangeMark RangeMark;
            public bool Used;
        }
        
        /// <summary>
        /// Immutable pair of symbol bounds used by the range tables above. Those tables pass int
        /// literals, which convert to ushort because they are constants within its range, and
        /// entries such as (2576, 2576) name one symbol with equal bounds.
        /// </summary>
        public class SymbolRange
        {
            public ushort FromSymbol { get; }
            public ushort ToSymbol { get; }
            /// <summary>
            /// Stores both bounds as given, with no check that fromSymbol is not greater than
            /// toSymbol.
            /// </summary>
            public SymbolRange(ushort fromSymbol, ushort toSymbol)
            {
                this.FromSymbol = fromSymbol;
                this.ToSymbol = toSymbol;
            }
        }

        // Searches for all symbols that are tiles of a KE, but are not within the bounds of a valid KE instance (logic see old KE-Check)
        // if one is found, a fitting entry gets added to the evidenceMessageList.
        // Returns true if no such symbol is found.
        private bool CheckSearchAttribsOutOfTiles()
        {
            // Set to false on the first symbol found outside a tile and never reset, so a finding
            // in any region makes the method return false.
            bool noErrorFound = true;

            foreach(var region in this.Module.StateData.Regions)
            {
                // Gets the KE tiles for the row index range from the region's first to its last
                // row; each row below picks from this list the tiles that have an entry in it.
                List<KeTile> tilesThatAreNotInRegion = Module.GetTilesOfKe(region.FirstRow.RowIndex, region.LastRow.RowIndex).ToList();
                foreach(var row in region.Rows)
                {
                    var stuffInSearchRow = tilesThatAreNotInRegion.Where(a => a.RowList.Any(rowData => rowData.RowIndex == row.RowIndex)).ToList();
                    if (stuffInSearchRow.Any())
                    {
                        List<PhxSpan<int/*indices*/>> illegalColumnSpans = new List<PhxSpan<int>>();
                        foreach (var tile in stuffInSearchRow)
                        {
                            // First cannot throw here, because stuffInSearchRow keeps only tiles
                            // with an entry for this row index. Only tiles whose symbol in this
                            // row is KRC_FC_IgnoreSlotCurve define a span to check; other tiles
                            // add nothing.
                            if (tile.RowList.First(a => a.RowIndex == row.RowIndex).SymbolId == SymbolId.KRC_FC_IgnoreSlotCurve)
                            {
                                var span = PhxSpan<int>.Empty;
                                // This KE-tile continues till what we consider the end of the repeatTile:
                                // from characteristic column+1 to next tile in this row that is not the same KE-tile or KE-tile with higher column index, or till last column of pattern
                                if (tile.RepeatColumnIndex >= 0)
                                {
                                    // The span runs from the column after the repeat column up to,
                                    // but not including, maxColum. Example: RepeatColumnIndex 4,
                                    // NrOfNeedles 20 and a later tile at function column 12 give
                                    // start 5 and count 7, columns 5 to 11.
                                    int minColum = (tile.RepeatColumnIndex + 1);
                                    int maxColum = Module.StateData.NrOfNeedles;
                                    // When the repeat column is the last column, maxColum stays at
                                    // NrOfNeedles, so the span starts at NrOfNeedles with count
                                    // zero and the loop below checks nothing for it.
                                    if (tile.RepeatColumnIndex < Module.StateData.NrOfNeedles - 1)
                                    {
                                        // Takes the first other tile in list order whose function
                                        // column is greater than this tile's, which is not
                                        // necessarily the nearest one; with none, the span reaches
                                        // the last column.
                                        maxColum = stuffInSearchRow.FirstOrDefault(a => a != tile && a.FunctionColumnIndex > tile.FunctionColumnIndex)?.FunctionColumnIndex ?? Module.StateData.NrOfNeedles;
                                    }
                                    span = new PhxSpan<int>(minColum, maxColum - minColum);
                                    // A tile with a negative RepeatColumnIndex never reaches this
                                    // line, so it adds no span.
                                    illegalColumnSpans.Add(span);
                                }
                            }
                        }

                        if (illegalColumnSpans.Any())
                        {
                            SymbolId[] stateBufferInRow;
                            // The returned flag is not tested; the buffer is indexed directly by
                            // column index below, so it must cover every index of each span.
                            row.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).TryGetInternalBuffer(out stateBufferInRow);
                            // Declared outside the span loop, so an open run carries from one
                            // illegal span into the next.
                            PhxSpan<int/*indices into state data*/> adjustColumnSpanToSelect = PhxSpan<int>.Empty;
                            // Do not create a message for each symbol, but build up spans of symbols over which we may iterate to create a single message
                            foreach (var illegalColumnIndices in illegalColumnSpans)
                            {
                                for (int index = illegalColumnIndices.Start; index < (illegalColumnIndices.Start + illegalColumnIndices.Count); index++)
                                {
                                    bool isActPosToSelect = false;
                                    // Any defined symbol inside an illegal span counts as data
                                    // outside a KE tile; _Undefined cells are skipped and close an
                                    // open run.
                                    if (stateBufferInRow[index] != SymbolId._Undefined)
                                    {
                                        var act_columnId = Module.StateData.GetColumnByIndex(index).ColumnId;
                                        var selQuery = this.searchSyntaxGenerator.SearchPointById(act_columnId, row.RowId);
                                        // The first finding creates the message with this cell's
                                        // point query and position; later findings only append
                                        // their point query to it.
                                        if (!this.kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_DataOutsideOfKeTilesFound))
                                        {
                                            var errorPosition = new Position<uint>(act_columnId, row.RowId);
                                            this.kecErrorMessages[KECheckMessageKind.KEC_DataOutsideOfKeTilesFound] = new KEC_DataOutsideOfKeTilesFoundMessage(Module.StateData, selQuery, errorPosition);
                                        }
                                        else
                                        {
                                            this.kecErrorMessages[KECheckMessageKind.KEC_DataOutsideOfKeTilesFound].SelectionQueries.Add(selQuery);
                                        }
                                        isActPosToSelect = true;
                                        noErrorFound = false;
                                    }
                                    // Unmarked cells with no open run need no call. The message
                                    // passed is new, with an empty query and no position, but
                                    // since this kind is already stored by then, AddMessage
                                    // appends the rectangle to the stored message and does not
                                    // keep this one.
                                    if (isActPosToSelect || adjustColumnSpanToSelect != PhxSpan<int>.Empty)
                                    {
                                        // The span's last index is passed as maxIndex, so a run
                                        // that reaches the end of the span is flushed there.
                                        AdjustSelectionSpanOfMessage(ref adjustColumnSpanToSelect, 
                                            (illegalColumnIndices.Start + illegalColumnIndices.Count) - 1, 
                                            index, row.RowId, isActPosToSelect, 
                                            new KEC_DataOutsideOfKeTilesFoundMessage(Module.StateData, String.Empty, null));
                                    }
                                }
                            }

                        }
                    }
                }
            }

            return noErrorFound;
        }

        // Checks all columns and gets back the ones without a KW layer assing and columns with the wrong layer.
        // Returns true if no wrong layers are found.
        private bool CheckColumnsLayer()
        {
            bool noErrorFound = true;
            List<int> columnsNoLayer = new List<int>();
            List<int> columnsTotalLayer = new List<int>();
            List<int> columnsWrongLayer = new List<int>();

            // Rows.Last() throws on an empty row list, before any column is checked. The last
            // row's id anchors the pin of every layer message.
            uint lastRow = this.Module.StateData.Rows.Last().RowId;

            foreach (var column in this.Module.StateData.Columns)
            {
                var act_columnKwLayer = column.GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.KwLayer);
                // The else-if chain puts each column into at most one of the three lists.
                if (!act_columnKwLayer.KnittingLayer.HasValue)
                {
                    columnsNoLayer.Add(column.ColumnIndex);
                    noErrorFound = false;
                }
                else if (act_columnKwLayer.KnittingLayer == KwLayer.L0L1)
                {
                    columnsTotalLayer.Add(column.ColumnIndex);
                    noErrorFound = false;
                }
                else if ((act_columnKwLayer.KnittingLayer == KwLayer.L0 && column.ColumnIndex % 2 == 0) || (act_columnKwLayer.KnittingLayer == KwLayer.L1 && column.ColumnIndex % 2 == 1))
                {
                    // Accepted layouts are L0 on odd column indices and L1 on even ones: column
                    // index 3 with L0 passes, while index 4 with L0 lands here. Any other layer
                    // value passes unflagged.
                    columnsWrongLayer.Add(column.ColumnIndex);
                    noErrorFound = false;
                }
            }

            // Each non-empty list gives one message whose query selects all its columns at once,
            // pinned at the first listed column in the last row.
            if (columnsNoLayer.Count > 0)
            {
                int[] colInd = columnsNoLayer.ToArray();
                var selQuery = this.searchSyntaxGenerator.SearchColumnsByIndex(colInd);
                var columnId = Module.StateData.GetColumnByIndex(columnsNoLayer.First()).ColumnId;
                var errorPosition = new Position<uint>(columnId, lastRow);
                // Direct assignment replaces any message of this kind from an earlier run of this
                // method.
                this.kecErrorMessages[KECheckMessageKind.KEC_NoColumnLayerDefined] = new KEC_NoColumnLayerDefinedMessage(Module.StateData, selQuery, errorPosition);
            }

            if (columnsTotalLayer.Count > 0)
            {
                int[] colInd = columnsTotalLayer.ToArray();
                var selQuery = this.searchSyntaxGenerator.SearchColumnsByIndex(colInd);
                var columnId = Module.StateData.GetColumnByIndex(columnsTotalLayer.First()).ColumnId;
                var errorPosition = new Position<uint>(columnId, lastRow);
                this.kecErrorMessages[KECheckMessageKind.KEC_InvalidColumnLayer] = new KEC_InvalidColumnLayerMessage(Module.StateData, selQuery, errorPosition);
            }
            
            if (columnsWrongLayer.Count > 0)
            {
                int[] colInd = columnsWrongLayer.ToArray();
                var selQuery = this.searchSyntaxGenerator.SearchColumnsByIndex(colInd);
                var columnId = Module.StateData.GetColumnByIndex(columnsWrongLayer.First()).ColumnId;
                var errorPosition = new Position<uint>(columnId, lastRow);
                this.kecErrorMessages[KECheckMessageKind.KEC_WrongColumnLayerInColumn] = new KEC_WrongColumnLayerInColumnMessage(Module.StateData, selQuery, errorPosition);
            }

            return noErrorFound;
        }

        private bool CheckMcJacElement()
        {
            bool noErrorFound = true;
            // The module must have exactly one design row and exactly one technical row; any other
            // count, zero included, is an error at position (0, 0).
            if ((Module.StateData.NrOfDesignRows != 1) || (Module.StateData.NrOfTechnicalRows != 1))
            {
                var errorPosition = new Position<uint>(0, 0);
                // An existing message of this kind is kept as it is, but the method still returns
                // false.
                if (!this.kecErrorMessages.ContainsKey(KECheckMessageKind.KEC_InvalidSizeOfModule))
                {
                    this.kecErrorMessages[KECheckMessageKind.KEC_InvalidSizeOfModule] = new KEC_InvalidSizeOfModuleMessage(errorPosition);
                }
                noErrorFound = false;
            }
            return noErrorFound;
        }

        // Add the message to the error message dict, or add another selection query if the message already exists with another select-range.
        private void AddMessage(PhxSpan<int/*of column indices*/> spanToSelectInState, uint actId, EvidenceMessage message, bool isVerticalSpan = false)
        {
            // With isVerticalSpan the span holds row indices and actId is a column id; otherwise
            // the span holds column indices and actId is a row id. Example: a horizontal span with
            // Start 6 and Count 2 in row R selects the rectangle from column index 6 to column
            // index 7 in row R.
            uint startColId = isVerticalSpan ? actId : Module.StateData.GetColumnByIndex(spanToSelectInState.Start).ColumnId;
            uint endColId = isVerticalSpan ? actId : Module.StateData.GetColumnByIndex(spanToSelectInState.Start + spanToSelectInState.Count - 1).ColumnId;
            uint startRowId = isVerticalSpan ? Module.StateData.GetRowByIndex(spanToSelectInState.Start).RowId : actId;
            uint endRowId = isVerticalSpan ? Module.StateData.GetRowByIndex(spanToSelectInState.Start + spanToSelectInState.Count - 1).RowId : actId;
            var selQuery = this.searchSyntaxGenerator.SearchRectangleById(startColId, startRowId, endColId, endRowId);
            // MessageCode is cast to KECheckMessageKind to find the stored message, so a message
            // passed here must carry the code of its own kind.
            if (!kecErrorMessages.ContainsKey((KECheckMessageKind)message.MessageCode))
            {
                // A new message gets its pin at the run's start corner, column id first and row id
                // second.
                message.PinPositions.Add((startColId, startRowId, null));

                // The empty selection query can be removed, as there is another selection query provided.
                message.SelectionQueries.Remove(String.Empty);

                message.SelectionQueries.Add(selQuery);
                this.kecErrorMessages[(KECheckMessageKind)message.MessageCode] = message;
            }
            else
            {
                // HACK!! If the pin positions only provide half of the range of the selection queries since there are multiple messages of 
                //        the same kind, the pin positions from the selection queries will be added to the message.
                if (isVerticalSpan && this.kecErrorMessages[(KECheckMessageKind)message.MessageCode].PinPositions.All(a => a.Item1 != actId) ||
                    !isVerticalSpan && this.kecErrorMessages[(KECheckMessageKind)message.MessageCode].PinPositions.All(a => a.Item2 != actId))
                {
                    // A further pin goes in only if no stored pin shares actId, compared against
                    // the column id for vertical spans and the row id for horizontal ones, so a
                    // second run in the same row adds no pin.
                    this.kecErrorMessages[(KECheckMessageKind)message.MessageCode].PinPositions.Add((startColId, startRowId, null));
                }
                // The rectangle query is always appended, so two runs in the same row give two
                // queries on one message.
                this.kecErrorMessages[(KECheckMessageKind)message.MessageCode].SelectionQueries.Add(selQuery);
            }
        }

        /// <summary>
        /// Grows a run of consecutive marked indices and flushes it through AddMessage. A marked
        /// index starts the run when it is Empty and extends it only when it equals Start + Count;
        /// a marked index at maxIndex flushes the run but leaves it open. An unmarked index flushes
        /// a nonempty run and resets it to Empty.
        /// </summary>
        private void AdjustSelectionSpanOfMessage(ref PhxSpan<int> spanToSelectInState, int maxIndex, int actIndex, uint actId, bool isPosToSelect, EvidenceMessage message, bool isVerticalSpan = false)
        {
            if (isPosToSelect)
            {
                if (spanToSelectInState == PhxSpan<int>.Empty)
                {
                    spanToSelectInState.Start = actIndex;
                }

                // With Empty holding a zero count, marked indices 6 and 7 followed by an unmarked
                // 8 give Start 6, then Count 1, then Count 2, and index 8 flushes columns 6 to 7.
                // A marked index that does not continue the run changes nothing.
                if (spanToSelectInState.Start + spanToSelectInState.Count == actIndex)
                {
                    spanToSelectInState.Count++;
                    if (maxIndex == actIndex)
                    {
                        this.AddMessage(spanToSelectInState, actId, message, isVerticalSpan);
                    }
                }
            }
            else
            {
                if (spanToSelectInState != PhxSpan<int>.Empty)
                {
                    this.AddMessage(spanToSelectInState, actId, message, isVerticalSpan);
                }
                spanToSelectInState = PhxSpan<int>.Empty;
            }
        }
    }
}
