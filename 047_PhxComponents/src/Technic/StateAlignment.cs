/*
 * Closes up marked runs of needles inside each shape piece of a state's rows by moving the needles
 * between them toward one edge of the piece, and can undo that. GetAlignmentRangesOfRow finds the
 * runs for each row and piece. These come from alignment colors or from needle and column
 * selection, and the same pass records each piece's needle span. CheckAlignmentRanges then rejects
 * pieces whose runs are in the wrong order, and CreateMovingRanges turns the runs into gap moves.
 * ApplyAlignment caches the runs' content before carrying out those moves, and
 * FillOutwardRangesWithOutsideForm marks the freed edge needles as outside form. The work happens
 * on a fresh copy (GetNewAlignedState) or in place (the other entry points). The instance keeps
 * runs, moves and cache between calls, so RealignState only reverts an alignment made earlier on
 * the same instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;


namespace Phx.Components.Technic;

internal partial class StateAlignment : IStateAlignment
{
    /// <summary>
    /// One run of consecutive needles in one row and shape piece. AlignToLeft true means the
    /// needles between the piece's left-bound runs and its right end are moved left over the run;
    /// false means those between the piece's left end and its right-bound runs are moved right over
    /// it.
    /// </summary>
    private class AlignmentRange
    {
        public AlignmentRange(int fromPos, int count, bool alignToLeft, byte shapePartNumber, IRowData row)
        {
            FromPos       = fromPos;
            AlignToLeft   = alignToLeft;
            Count         = count;
            ShapePartNumber = shapePartNumber;
            Row           = row;
        }


        public bool AlignToLeft { get; }
        public int Count { get; }
        /// <summary>
        /// First needle of the run; together with Count the run covers FromPos .. FromPos + Count -
        /// 1.
        /// </summary>
        public int FromPos { get; }
        /// <summary>
        /// Source row of the run; its RowIndex is the key ApplyAlignment uses to look up the
        /// piece's needle range.
        /// </summary>
        public IRowData Row { get; }
        public byte ShapePartNumber { get; }
    }


    /// <summary>
    /// One MoveNeedles step: Count needles starting at FromPos go to ToPos. ApplyAlignment replays
    /// these in list order, and a revert replays them backwards with FromPos and ToPos swapped.
    /// </summary>
    private class MovingRange
    {
        public MovingRange(int fromPos, int toPos, int count)
        {
            FromPos = fromPos;
            ToPos   = toPos;
            Count   = count;
        }


        public int Count { get; }
        public int FromPos { get; }
        public int ToPos { get; }
    }


    /// <summary>
    /// Messages from the last range check; cleared at each check and then published onto
    /// alignedState.
    /// </summary>
    private readonly List<EvidenceMessage>                  messages      = new List<EvidenceMessage>();
    /// <summary>
    /// Row position → unattached row that holds the original needles of that row's runs at their
    /// original positions, so a revert can write them back.
    /// </summary>
    private readonly Dictionary<int, IRowData>              restoreCache  = new Dictionary<int, IRowData>();
    private readonly ISearchQueryBuilder                    searchSyntaxGenerator = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>();
    /// <summary>
    /// State whose rows are moved, filled and reverted: the copy from
    /// CreateAlignedPatternElementState, or sourceState itself for in-place alignment.
    /// </summary>
    private          IStateDataBase                         alignedState;
    /// <summary>
    /// Row position in sourceState.Rows → that row's runs in column order. Rows without runs have
    /// no key, so every later loop only touches rows that have runs.
    /// </summary>
    private          Dictionary<int, List<AlignmentRange>?> alignments;
    /// <summary>
    /// Snapshot of the columns' selection flags taken before alignment. SelectionToLeft/Right treat
    /// a needle in a selected column as selected, and a revert writes these flags back.
    /// </summary>
    private          bool[]                                 columnSelection;
    /// <summary>
    /// (row position, piece number) → ordered gap moves from CreateMovingRanges; their order
    /// matters both when applying and when reverting.
    /// </summary>
    private          Dictionary<(int, byte), List<MovingRange>?> movingRanges;
    /// <summary>
    /// State the runs are read from and whose columns get deselected and later reselected.
    /// </summary>
    private          IStateDataBase                         sourceState;
    /// <summary>
    /// (RowIndex, piece number) → inclusive first and last needle of the piece, taken from its
    /// lowest span start to its highest span end, so gaps between the piece's spans are included.
    /// </summary>
    private          Dictionary<(int, byte), (int, int)>    needleRangeOfShapePart;

    /// <summary>
    /// Colors whose needles form the runs for ColorsToLeft and ColorsToRight; when null or empty,
    /// no runs are found for those types.
    /// </summary>
    public IEnumerable<Key16>? AlignmentColors { get; private set; }


    /// <summary>
    /// Kind of run detection to use; set to None when the range check fails and after a revert.
    /// </summary>
    public StateAlignmentType StateAlignmentType { get; private set; }


    /// <summary>
    /// Copies designState into a new pattern element and aligns the copy, so designState's rows
    /// stay unchanged and only its column selection is cleared on success. Returns null for null
    /// input. The copy is returned even when the check fails; it then carries the failure messages
    /// and the type becomes None.
    /// </summary>
    public IPatternElementStateData? GetNewAlignedState(IDesignStateData designState,
                                                        StateAlignmentType stateAlignmentType = StateAlignmentType.ShapeSymbols,
                                                        IEnumerable<Key16>? alignmentColors = null)
    {
        if (designState == null)
        {
            messages.Add(new ALI_InvalidInitializationMessage(null));
            return null;
        }

        sourceState      = designState;
        // Taken before DoAlignment, because a successful alignment clears the column selection.
        columnSelection  = sourceState.Columns.Select(a => a.IsColumnSelected).ToArray();
        StateAlignmentType = stateAlignmentType;
        AlignmentColors  = alignmentColors;
        // The copy must exist before DoAlignment, since the moves and PublishMessages all write to
        // alignedState.
        CreateAlignedPatternElementState();
        DoAlignment();

        return alignedState as IPatternElementStateData;
    }


    /// <summary>
    /// Aligns designState in place. alignedState and sourceState are the same object, so runs are
    /// read from and moved within the same rows, which is why the run content is cached before any
    /// move.
    /// </summary>
    public void AlignState(IDesignStateData designState,
                           StateAlignmentType stateAlignmentType = StateAlignmentType.ShapeSymbols,
                           IEnumerable<Key16>? alignmentColors = null)
    {
        if (designState == null)
        {
            messages.Add(new ALI_InvalidInitializationMessage(null));
            return;
        }

        sourceState      = designState;
        columnSelection  = sourceState.Columns.Select(a => a.IsColumnSelected).ToArray();
        StateAlignmentType = stateAlignmentType;
        AlignmentColors  = alignmentColors;
        alignedState     = sourceState;
        DoAlignment();
    }


    /// <summary>
    /// Undoes the last alignment of this instance using its kept moves, runs and cache. The rows
    /// reverted are those of alignedState; state becomes sourceState, whose columns get their saved
    /// selection back.
    /// </summary>
    public void RealignState(IDesignStateData state)
    {
        sourceState     = state;
        // An existing snapshot is kept, so the selection saved before alignment is restored rather
        // than the all-cleared one left by it.
        columnSelection ??= sourceState.Columns.Select(a => a.IsColumnSelected).ToArray();
        ApplyAlignment(true);
        StateAlignmentType = StateAlignmentType.None;
        AlignmentColors  = new Key16[] { };
    }


    /// <summary>
    /// Carries out (doReversion false) or undoes (true) the gap moves of every row and piece,
    /// together with caching or restoring the runs and clearing or restoring the column selection.
    /// </summary>
    private void ApplyAlignment(bool doReversion)
    {
        NeedleDataKind[] setNeedleDataKinds = (NeedleDataKind[])Enum.GetValues(typeof(NeedleDataKind));

        if (!doReversion)
        {
            // Must run before any move, because the moves overwrite the runs' needles.
            CacheRowDataOfAlignmentRanges();

            foreach ((int RowIndex, byte) rowPiece in movingRanges.Keys)
            {
                int      rowIndex = rowPiece.RowIndex;
                IRowData rowData  = alignedState.GetRowByIndex(rowIndex);

                foreach (MovingRange? movingRange in movingRanges[rowPiece])
                {
                    // Moves run in stored order: for right-bound runs the rightmost gap first, for
                    // left-bound runs the leftmost gap first.
                    rowData.MoveNeedles(movingRange.FromPos, movingRange.ToPos, movingRange.Count);
                }

                foreach (AlignmentRange? alignmentRange in alignments[rowIndex])
                {
                    (int needleRangeFrom, int needleRangeTo) = needleRangeOfShapePart[(alignmentRange.Row.RowIndex, alignmentRange.ShapePartNumber)];

                    // A run flush against the edge its gaps move away from has nothing moved over
                    // it. For example, in piece 0..9 a left-bound run 8..9 gives a final move
                    // count of 10 - 10 = 0, so its needles would stay; they are cleared here for
                    // every data kind instead.
                    if ((alignmentRange.AlignToLeft && alignmentRange.FromPos + alignmentRange.Count == needleRangeTo + 1) ||
                        (!alignmentRange.AlignToLeft && alignmentRange.FromPos              == needleRangeFrom))
                    {
                        rowData.ClearNeedles(alignmentRange.FromPos, alignmentRange.Count, false, setNeedleDataKinds);
                    }
                }
            }

            // Alignment consumes the column selection, so all columns of sourceState are
            // deselected; columnSelection still holds the old flags for a revert.
            IColumnData[] columns = sourceState.Columns.ToArray();

            for (int col = 0; col < columnSelection.Length; col++)
            {
                columns[col].IsColumnSelected = false;
            }
        }
        else
        {
            foreach ((int RowIndex, byte) rowPiece in movingRanges.Keys)
            {
                int      rowIndex = rowPiece.RowIndex;
                IRowData rowData  = alignedState.GetRowByIndex(rowIndex);

                // movingRange.FromPos und movingRange.ToPos sind vertauscht, da back move
                List<MovingRange> moveRanges = movingRanges[rowPiece];
                // Undone in reverse order so each move sees the layout it produced; List.Reverse
                // works in place, so the stored list stays reversed afterwards.
                moveRanges.Reverse();

                foreach (MovingRange? movingRange in moveRanges)
                {
                    rowData.MoveNeedles(movingRange.ToPos, movingRange.FromPos, movingRange.Count);
                }
            }

            // Written back after the backward moves, so the runs' original content replaces
            // whatever those moves left at the runs' positions.
            CacheRowDataOfAlignmentRanges(true);

            IColumnData[] columns = sourceState.Columns.ToArray();

            for (int col = 0; col < columnSelection.Length; col++)
            {
                columns[col].IsColumnSelected = columnSelection[col];
            }
        }
    }


    /// <summary>
    /// Saves (doRestore false) or writes back (true) the needles of every run, position for
    /// position, between each aligned row and its restoreCache entry, for all needle data kinds
    /// with ConsiderRacking.None.
    /// </summary>
    private void CacheRowDataOfAlignmentRanges(bool doRestore = false)
    {
        NeedleDataKind[] setNeedleDataKinds = (NeedleDataKind[])Enum.GetValues(typeof(NeedleDataKind));

        if (!doRestore)
        {
            // Only the runs of the current alignment are kept.
            restoreCache.Clear();

            foreach (int rowIndex in alignments.Keys)
            {
                IRowData rowDataSource = alignedState.GetRowByIndex(rowIndex);
                // One scratch row per aligned row holds all of that row's runs at their own
                // positions.
                IRowData rowDataTemp   = alignedState.CreateUnattachedRow(false);

                foreach (AlignmentRange alignmentRange in alignments[rowIndex])
                {
                    rowDataSource.CopyNeedles(alignmentRange.FromPos, alignmentRange.FromPos, alignmentRange.Count, setNeedleDataKinds, ConsiderRacking.None, rowDataTemp);
                }

                restoreCache[rowIndex] = rowDataTemp;
            }
        }
        else
        {
            foreach (int rowIndex in alignments.Keys)
            {
                // The dictionary indexer throws for a missing row, so a restore needs an earlier
                // save over the same alignments.
                IRowData rowDataTemp   = restoreCache[rowIndex];
                IRowData rowDataSource = alignedState.GetRowByIndex(rowIndex);

                foreach (AlignmentRange alignmentRange in alignments[rowIndex])
                {
                    rowDataTemp.CopyNeedles(alignmentRange.FromPos, alignmentRange.FromPos, alignmentRange.Count, setNeedleDataKinds, ConsiderRacking.None, rowDataSource);
                }
            }
        }
    }


    /// <summary>
    /// Checks runs piece by piece: every right-bound run must end before the first left-bound run
    /// starts. Returns false when no row has runs or any piece breaks the rule, with one message
    /// per failing piece. The messages, or an empty list, are always published onto alignedState.
    /// </summary>
    private bool CheckAlignmentRanges()
    {
        messages.Clear();

        // Starts false when no row has runs, so DoAlignment then moves nothing.
        bool result = alignments.Any();

        foreach (int rowIndex in alignments.Keys)
        {
            foreach (IGrouping<byte, AlignmentRange> shapePieceGroup in alignments[rowIndex].GroupBy(a => a.ShapePartNumber))
            {
                AlignmentRange[] rangesToLeft = shapePieceGroup.Where(a => a.AlignToLeft).ToArray();

                // Without left-bound runs NrOfNeedles + 1 lies past every needle, and without
                // right-bound runs -2 lies before every needle, so a piece with runs on only one
                // side always passes.
                int fromPosRangesToLeft = rangesToLeft.Any() ? rangesToLeft.Min(a => a.FromPos) : sourceState.NrOfNeedles + 1;

                AlignmentRange[] rangesToRight = shapePieceGroup.Where(a => !a.AlignToLeft).ToArray();

                int fromPosRangesToRight = rangesToRight.Any() ? rangesToRight.Max(a => a.FromPos + a.Count - 1) : -2;

                // Example: right-bound runs ending at 6 and left-bound runs starting at 5 give 6
                // >= 5, so the piece fails.
                if (fromPosRangesToRight >= fromPosRangesToLeft)
                {
                    messages.Add(new ALI_InvalidOrderOfAlignmentRangesMessage(rowIndex.ToString(), sourceState, searchSyntaxGenerator.SearchRowByIndex(rowIndex), null));
                    result = false;
                }
            }
        }

        PublishMessages();
        return result;
    }


    /// <summary>
    /// Builds the copy for GetNewAlignedState: a new pattern element in the same project with the
    /// source's needle and row counts. Each source row is copied into the row with the same
    /// RowIndex.
    /// </summary>
    private void CreateAlignedPatternElementState()
    {
        IPatternElementData peNew = sourceState.PatternProject.PatternElementCollection.CreatePatternElement();
        peNew.CreatePatternElement(sourceState.NrOfNeedles, sourceState.NrOfRows);

        foreach (IRowData rowData in sourceState.Rows)
        {
            IRowData rNew = peNew.StateData.GetRowByIndex(rowData.RowIndex);
            rowData.CopyTo(rNew, true);
        }

        alignedState = peNew.StateData;
    }


    /// <summary>
    /// Rebuilds alignments and needleRangeOfShapePart from sourceState's rows for the current
    /// StateAlignmentType. With no sourceState, both keep their previous content.
    /// </summary>
    private void CreateAlignmentRanges()
    {
        if (sourceState == null)
        {
            return;
        }

        // Fresh dictionaries each time, so runs of an earlier call don't mix in.
        alignments             = new Dictionary<int, List<AlignmentRange>?>();
        needleRangeOfShapePart = new Dictionary<(int, byte), (int, int)>();

        IRowData[] rows = sourceState.Rows.ToArray();

        for (int row = 0; row < rows.Length; row++)
        {
            List<AlignmentRange> alignmentRangesOfRow = GetAlignmentRangesOfRow(rows[row]);

            if (alignmentRangesOfRow.Any())
            {
                // Keyed by position in Rows, while needleRangeOfShapePart uses RowIndex. Later
                // lookups combine both keys, so each row's position must equal its RowIndex.
                alignments[row] = alignmentRangesOfRow;
            }
        }
    }


    /// <summary>
    /// Turns each piece's runs into ordered gap moves; runs must be in column order, as
    /// GetAlignmentRangesOfRow adds them. Right-bound runs are walked from the rightmost: the gap
    /// before each run moves right by the width of that run plus all runs to its right, ending with
    /// the gap from the piece start. Left-bound runs are walked from the leftmost: the gap after
    /// each run moves left by the width of that run plus all runs before it, ending with the gap up
    /// to the piece end.
    /// </summary>
    private Dictionary<(int, byte), List<MovingRange>?> CreateMovingRanges()
    {
        Dictionary<(int, byte), List<MovingRange>?> movingRangesOfRow = new Dictionary<(int, byte), List<MovingRange>?>();

        foreach (int rowIndex in alignments.Keys)
        {
            foreach (IGrouping<byte, AlignmentRange> shapePieceGroup in alignments[rowIndex].GroupBy(a => a.ShapePartNumber))
            {
                byte shapePartNumber = shapePieceGroup.Key;
                (int needleRangeFrom, int needleRangeTo) = needleRangeOfShapePart[(rowIndex, shapePartNumber)];

                AlignmentRange[] rangesToLeft  = shapePieceGroup.Where(a => a.AlignToLeft).ToArray();
                AlignmentRange[] rangesToRight = shapePieceGroup.Where(a => !a.AlignToLeft).ToArray();

                List<MovingRange> movingRanges = new List<MovingRange>();

                int totalCount = 0;

                // Example: piece 0..9 with right-bound runs 3..4 and 7..7. First gap 5..6 moves to
                // 6..7 over run 7 (shift 1), then gap 0..2 moves to 3..5 (shift 1 + 2 = 3), which
                // frees needles 0..2.
                for (int r = rangesToRight.Length - 1; r >= 0; r--)
                {
                    AlignmentRange alignmentRange = rangesToRight[r];

                    if (r > 0)
                    {
                        AlignmentRange alignmentRangePrevious = rangesToRight[r - 1];

                        int markerRangeEndRange = alignmentRangePrevious.FromPos + alignmentRangePrevious.Count;
                        int moveCount = alignmentRange.FromPos - markerRangeEndRange;
                        totalCount += alignmentRange.Count;

                        movingRanges.Add(new MovingRange(markerRangeEndRange, markerRangeEndRange + totalCount, moveCount));
                    }
                    else
                    {
                        int startRange = needleRangeFrom;
                        int moveCount = alignmentRange.FromPos - startRange;
                        totalCount += alignmentRange.Count;

                        movingRanges.Add(new MovingRange(startRange, startRange + totalCount, moveCount));
                    }
                }

                totalCount = 0;

                // Example: piece 0..9 with left-bound runs 2..3 and 6..6. Gap 4..5 moves to 2..3
                // (shift 2), then gap 7..9 moves to 4..6 (count 10 - 7 = 3, shift 3), which frees
                // needles 7..9.
                for (int r = 0; r < rangesToLeft.Length; r++)
                {
                    AlignmentRange alignmentRange = rangesToLeft[r];

                    if (r < rangesToLeft.Length - 1)
                    {
                        AlignmentRange alignmentRangeNext = rangesToLeft[r + 1];

                        int markerRangeEndRange = alignmentRange.FromPos + alignmentRange.Count;
                        int moveCount = alignmentRangeNext.FromPos - markerRangeEndRange;
                        totalCount += alignmentRange.Count;

                        movingRanges.Add(new MovingRange(markerRangeEndRange, markerRangeEndRange - totalCount, moveCount));
                    }
                    else
                    {
                        int startPosOfRangesToLeft = alignmentRange.FromPos + alignmentRange.Count;
                        int moveCount = needleRangeTo + 1 - startPosOfRangesToLeft;
                        totalCount += alignmentRange.Count;

                        movingRanges.Add(new MovingRange(startPosOfRangesToLeft, startPosOfRangesToLeft - totalCount, moveCount));
                    }
                }

                movingRangesOfRow[(rowIndex, shapePieceGroup.Key)] = movingRanges;
            }
        }

        return movingRangesOfRow;
    }


    /// <summary>
    /// Finds the runs, checks them, then moves, in that order; when the check fails nothing moves
    /// and the type becomes None.
    /// </summary>
    private void DoAlignment()
    {
        CreateAlignmentRanges();

        if (CheckAlignmentRanges())
        {
            MoveAlignments();
        }
        else
        {
            StateAlignmentType = StateAlignmentType.None;
        }
    }


    /// <summary>
    /// Writes outside-form data into the needles the moves leave free in each piece. Each needle
    /// data kind is filled only if it is listed in setNeedleDataKinds.
    /// </summary>
    /// <summary>
    /// Moves the gaps between the ranges of each piece so that the ranges end up side by side at
    /// the piece edge they are bound to (CreateMovingRanges, ApplyAlignment), then writes
    /// outside-form data into the needles the moves leave free, for every needle data kind.
    /// </summary>
    private void MoveAlignments()
    {
        // Built first, because ApplyAlignment reads both movingRanges and alignments.
        movingRanges = CreateMovingRanges();
        ApplyAlignment(false);
        // Runs after the moves, so the freed edge needles are overwritten last.
        FillOutwardRangesWithOutsideForm((NeedleDataKind[])Enum.GetValues(typeof(NeedleDataKind)));
    }


    /// <summary>
    /// For each piece, the total width of the left-bound runs is marked at the piece's right end
    /// and that of the right-bound runs at its left end; e.g. piece 0..9 with left-bound runs of
    /// widths 2 and 1 gets needles 7..9. Only kinds listed in setNeedleDataKinds are written. A
    /// side without runs gets a fill of count 0.
    /// </summary>
    private void FillOutwardRangesWithOutsideForm(NeedleDataKind[] setNeedleDataKinds)
    {
        foreach (int rowIndex in alignments.Keys)
        {
            IRowData rowData = alignedState.GetRowByIndex(rowIndex);

            foreach (IGrouping<byte, AlignmentRange> shapePieceGroup in alignments[rowIndex].GroupBy(a => a.ShapePartNumber))
            {
                (int needleRangeFrom, int needleRangeTo) = needleRangeOfShapePart[(rowIndex, shapePieceGroup.Key)];

                IEnumerable<AlignmentRange> rangesToLeft  = shapePieceGroup.Where(a => a.AlignToLeft);
                IEnumerable<AlignmentRange> rangesToRight = shapePieceGroup.Where(a => !a.AlignToLeft);

                int sumOfRangesToLeft  = rangesToLeft.Sum(a => a.Count);
                int sumOfRangesToRight = rangesToRight.Sum(a => a.Count);

                int startPosOfRangesRight = needleRangeTo + 1 - sumOfRangesToLeft;
                int startPosOfRangesLeft  = needleRangeFrom;

                if (setNeedleDataKinds.Contains(NeedleDataKind.NeedleActionFront))
                {
                    // Each kind is read, changed on a writeable copy and set back onto the row;
                    // front and rear actions become OutsideForm.
                    INeedleDataNeedleActionFrontRw rowCache1 =
                        rowData.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                    rowCache1.Fill(startPosOfRangesRight, sumOfRangesToLeft,  NeedleActionId.OutsideForm);
                    rowCache1.Fill(startPosOfRangesLeft,  sumOfRangesToRight, NeedleActionId.OutsideForm);
                    rowData.Set(NeedleDataKind.NeedleActionFront, rowCache1);
                }

                if (setNeedleDataKinds.Contains(NeedleDataKind.NeedleActionRear))
                {
                    INeedleDataNeedleActionRearRw rowCache1 =
                        rowData.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
                    rowCache1.Fill(startPosOfRangesRight, sumOfRangesToLeft,  NeedleActionId.OutsideForm);
                    rowCache1.Fill(startPosOfRangesLeft,  sumOfRangesToRight, NeedleActionId.OutsideForm);
                    rowData.Set(NeedleDataKind.NeedleActionRear, rowCache1);
                }

                if (setNeedleDataKinds.Contains(NeedleDataKind.SymbolId))
                {
                    INeedleDataSymbolIdRw rowCache1 =
                        rowData.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
                    rowCache1.Fill(startPosOfRangesRight, sumOfRangesToLeft,  SymbolId.Number_1340);
                    rowCache1.Fill(startPosOfRangesLeft,  sumOfRangesToRight, SymbolId.Number_1340);
                    rowData.Set(NeedleDataKind.SymbolId, rowCache1);
                }

                if (setNeedleDataKinds.Contains(NeedleDataKind.ProtectionFlag))
                {
                    INeedleDataProtectionFlagRw rowCache1 =
                        rowData.GetOrDefault<INeedleDataProtectionFlag>(NeedleDataKind.ProtectionFlag).GetWriteable();
                    // Protection flag 1 on the freed needles; source needle and source row below
                    // take the state's default values.
                    rowCache1.Fill(startPosOfRangesRight, sumOfRangesToLeft,  1);
                    rowCache1.Fill(startPosOfRangesLeft,  sumOfRangesToRight, 1);
                    rowData.Set(NeedleDataKind.ProtectionFlag, rowCache1);
                }

                if (setNeedleDataKinds.Contains(NeedleDataKind.SourceNeedle))
                {
                    INeedleDataSourceNeedleRw rowCache1 =
                        rowData.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle).GetWriteable();
                    rowCache1.Fill(startPosOfRangesRight, sumOfRangesToLeft,  rowData.State.DefaultNeedleData.DefaultSourceNeedleValue);
                    rowCache1.Fill(startPosOfRangesLeft,  sumOfRangesToRight, rowData.State.DefaultNeedleData.DefaultSourceNeedleValue);
                    rowData.Set(NeedleDataKind.SourceNeedle, rowCache1);
                }

                if (setNeedleDataKinds.Contains(NeedleDataKind.SourceRow))
                {
                    INeedleDataSourceRowRw rowCache1 =
                        rowData.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).GetWriteable();
                    rowCache1.Fill(startPosOfRangesRight, sumOfRangesToLeft,  rowData.State.DefaultNeedleData.DefaultSourceRowValue);
                    rowCache1.Fill(startPosOfRangesLeft,  sumOfRangesToRight, rowData.State.DefaultNeedleData.DefaultSourceRowValue);
                    rowData.Set(NeedleDataKind.SourceRow, rowCache1);
                }
            }
        }
    }


    /// <summary>
    /// Finds the runs of one row, piece by piece, for the current StateAlignmentType, and records
    /// every piece's needle range. Within a piece, runs come out in column order. For the color and
    /// selection types the run's AlignToLeft follows only from the type.
    /// </summary>
    private List<AlignmentRange> GetAlignmentRangesOfRow(IRowData rowData)
    {
        List<AlignmentRange> ranges = new List<AlignmentRange>();

        int startPos         = 0;
        int count            = 0;

        // Spans are grouped by piece number (Item2); each piece runs from its lowest start to its
        // highest inclusive end.
        foreach ((int from, int to, byte shapePieceNumber) in rowData.GetInsideShapeSpansWithPieceNumbers().GroupBy(a => a.Item2).Select(a =>
                     (a.Min(p1 => p1.Item1.Start),
                      a.Max(p2 => p2.Item1.Start + p2.Item1.Count - 1), a.Key)).ToArray())
        {
            // Recorded for every piece before the type switch, whether or not the piece yields
            // runs.
            needleRangeOfShapePart[(rowData.RowIndex, shapePieceNumber)] = (from, to);

            switch (StateAlignmentType)
            {
                case StateAlignmentType.ShapeSymbols :
                {
                    INeedleDataFormFlags flagsToFind = rowData.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags);
                    FormFlags            preValue    = default;

                    for (int col = from; col <= to; col++)
                    {
                        FormFlags formFlags = flagsToFind[col];

                        if (false /* (formFlags & FormFlags.FrontGreaterBack) != 0: other version */)
                        {
                            if (false /* (preValue & FormFlags.FrontGreaterBack) != 0: other version */)
                            {
                                count++;
                            }
                            else
                            {
                                if (false /* (preValue & FormFlags.FrontSmallerBack) != 0: other version */)
                                {
                                    ranges.Add(new AlignmentRange(startPos, count, false, shapePieceNumber, rowData));
                                }

                                startPos = col;
                                count    = 1;
                            }

                            preValue = formFlags;
                        }
                        else if (false /* (formFlags & FormFlags.FrontSmallerBack) != 0: other version */)
                        {
                            if (false /* (preValue & FormFlags.FrontSmallerBack) != 0: other version */)
                            {
                                count++;
                            }
                            else
                            {
                                if (false /* (preValue & FormFlags.FrontGreaterBack) != 0: other version */)
                                {
                                    ranges.Add(new AlignmentRange(startPos, count, true, shapePieceNumber, rowData));
                                }

                                startPos = col;
                                count    = 1;
                            }

                            preValue = formFlags;
                        }
                        else
                        {
                            if (false /* (preValue & FormFlags.FrontSmallerBack) != 0: other version */)
                            {
                                ranges.Add(new AlignmentRange(startPos, count, false, shapePieceNumber, rowData));
                            }
                            else if (false /* (preValue & FormFlags.FrontGreaterBack) != 0: other version */)
                            {
                                ranges.Add(new AlignmentRange(startPos, count, true, shapePieceNumber, rowData));
                            }

                            preValue = formFlags;
                        }
                    }

                    if (false /* (preValue & FormFlags.FrontSmallerBack) != 0: other version */)
                    {
                        ranges.Add(new AlignmentRange(startPos, count, false, shapePieceNumber, rowData));
                    }

                    if (false /* (preValue & FormFlags.FrontGreaterBack) != 0: other version */)
                    {
                        ranges.Add(new AlignmentRange(startPos, count, true, shapePieceNumber, rowData));
                    }
                }

                break;

                case StateAlignmentType.ColorsToLeft :
                {
                    // A continue here goes on to the next piece of the row, not just out of the
                    // switch.
                    if (AlignmentColors?.Any() != true)
                    {
                        continue;
                    }

                    INeedleDataColorIndex needleDataColorIndexFront = rowData.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.ColorIndexFront);
                    INeedleDataColorIndex needleDataColorIndexBack  = rowData.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.ColorIndexRear);

                    // Runs are only sought when the row has an alignment color on both the front
                    // and the rear, plus some other color on either side; otherwise the piece is
                    // skipped.
                    bool existsAlignmentColorsInRow = needleDataColorIndexFront.Occurrences.Intersect(AlignmentColors).Any() &&
                                                      needleDataColorIndexBack.Occurrences.Intersect(AlignmentColors).Any();

                    bool existsNonAlignmentColorsInRow = needleDataColorIndexFront.Occurrences.Except(AlignmentColors).Any() ||
                                                         needleDataColorIndexBack.Occurrences.Except(AlignmentColors).Any();

                    if (!existsAlignmentColorsInRow || !existsNonAlignmentColorsInRow)
                    {
                        continue;
                    }

                    Key16 preColorKeyFront = Key16.Empty;
                    Key16 preColorKeyBack = Key16.Empty;

                    for (int col = from; col <= to; col++)
                    {
                        Key16 colorKeyFront = needleDataColorIndexFront[col];
                        Key16 colorKeyBack  = needleDataColorIndexBack[col];

                        // A needle belongs to a run when its front or rear color is an alignment
                        // color. Example: piece 0..5, front colors B A A B A B, rear all B,
                        // alignment color A gives runs 1..2 and 4..4.
                        if (AlignmentColors.Contains(colorKeyFront) || AlignmentColors.Contains(colorKeyBack))
                        {
                            if (AlignmentColors.Contains(preColorKeyFront) || AlignmentColors.Contains(preColorKeyBack))
                            {
                                count++;
                            }
                            else
                            {
                                startPos = col;
                                count    = 1;
                            }

                            preColorKeyFront = colorKeyFront;
                            preColorKeyBack  = colorKeyBack;
                        }
                        else
                        {
                            // A run closes at the first needle outside it; a run reaching the
                            // piece end is added after the loop.
                            if (AlignmentColors.Contains(preColorKeyFront) || AlignmentColors.Contains(preColorKeyBack))
                            {
                                ranges.Add(new AlignmentRange(startPos, count, true, shapePieceNumber, rowData));
                            }

                            preColorKeyFront = colorKeyFront;
                            preColorKeyBack  = colorKeyBack;
                        }
                    }

                    if (AlignmentColors.Contains(preColorKeyFront) || AlignmentColors.Contains(preColorKeyBack))
                    {
                        ranges.Add(new AlignmentRange(startPos, count, true, shapePieceNumber, rowData));
                    }
                }

                break;

                // Same detection as ColorsToLeft, with the runs marked right-bound.
                case StateAlignmentType.ColorsToRight :
                {
                    if (AlignmentColors?.Any() != true)
                    {
                        continue;
                    }

                    INeedleDataColorIndex needleDataColorIndexFront =
                        rowData.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.ColorIndexFront);
                    INeedleDataColorIndex needleDataColorIndexBack =
                        rowData.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.ColorIndexRear);

                    bool existsAlignmentColorsInRow = needleDataColorIndexFront.Occurrences.Intersect(AlignmentColors).Any() &&
                                                      needleDataColorIndexBack.Occurrences.Intersect(AlignmentColors).Any();

                    bool existsNonAlignmentColorsInRow = needleDataColorIndexFront.Occurrences.Except(AlignmentColors).Any() ||
                                                         needleDataColorIndexBack.Occurrences.Except(AlignmentColors).Any();

                    if (!existsAlignmentColorsInRow || !existsNonAlignmentColorsInRow)
                    {
                        continue;
                    }

                    Key16 preColorKeyFront = Key16.Empty;
                    Key16 preColorKeyBack = Key16.Empty;

                    for (int col = from; col <= to; col++)
                    {
                        Key16 colorKeyFront = needleDataColorIndexFront[col];
                        Key16 colorKeyBack  = needleDataColorIndexBack[col];

                        if (AlignmentColors.Contains(colorKeyFront) || AlignmentColors.Contains(colorKeyBack))
                        {
                            if (AlignmentColors.Contains(preColorKeyFront) || AlignmentColors.Contains(preColorKeyBack))
                            {
                                count++;
                            }
                            else
                            {
                                startPos = col;
                                count    = 1;
                            }
                        }
                        else
                        {
                            if (AlignmentColors.Contains(preColorKeyFront) || AlignmentColors.Contains(preColorKeyBack))
                            {
                                ranges.Add(new AlignmentRange(startPos, count, false, shapePieceNumber, rowData));
                            }
                        }

                        preColorKeyFront = colorKeyFront;
                        preColorKeyBack  = colorKeyBack;
                    }

                    if (AlignmentColors.Contains(preColorKeyFront) || AlignmentColors.Contains(preColorKeyBack))
                    {
                        ranges.Add(new AlignmentRange(startPos, count, false, shapePieceNumber, rowData));
                    }
                }

                break;

                case StateAlignmentType.SelectionToLeft :
                {
                    INeedleDataSelection needleDataSelection = rowData.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection);
                    bool                containsNeedleSelection = needleDataSelection.Contains(SelectionKind.Selection);
                    bool                containsWedgeSelection  = false /* needleDataSelection.Contains(SelectionKind.IsUsedForSelectedWedge): other version */;
                    bool                isColumnSelected        = columnSelection.Contains(true);
                    bool                isRowSelected           = rowData.IsRowSelected;

                    // Runs are only sought when the row has needle selection, at least one column
                    // is selected and the row itself is not selected.
                    if (containsNeedleSelection && (containsWedgeSelection | isColumnSelected) && !isRowSelected)
                    {
                        bool preNeedleSelection = false;

                        for (int col = from; col <= to; col++)
                        {
                            // A needle counts as selected when its own Selection flag is set or
                            // its column was selected in the snapshot. For example, needles 2..3
                            // flagged and column 4 selected give, in piece 0..9, the single run
                            // 2..4.
                            bool needleSelection = ((needleDataSelection[col] & SelectionKind.Selection) == SelectionKind.Selection) || columnSelection[col];

                            if (needleSelection)
                            {
                                if (preNeedleSelection)
                                {
                                    count++;
                                }
                                else
                                {
                                    startPos = col;
                                    count    = 1;
                                }
                            }
                            else
                            {
                                if (preNeedleSelection)
                                {
                                    ranges.Add(new AlignmentRange(startPos, count, true, shapePieceNumber, rowData));
                                }
                            }

                            preNeedleSelection = needleSelection;
                        }

                        if (preNeedleSelection)
                        {
                            ranges.Add(new AlignmentRange(startPos, count, true, shapePieceNumber, rowData));
                        }
                    }
                }

                break;

                // Same as SelectionToLeft, with the runs marked right-bound.
                case StateAlignmentType.SelectionToRight :
                {
                    INeedleDataSelection needleDataSelection = rowData.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection);
                    bool                containsNeedleSelection = needleDataSelection.Contains(SelectionKind.Selection);
                    bool                containsWedgeSelection  = false /* needleDataSelection.Contains(SelectionKind.IsUsedForSelectedWedge): other version */;
                    bool                isColumnSelected        = columnSelection.Contains(true);
                    bool                isRowSelected           = rowData.IsRowSelected;

                    if (containsNeedleSelection && (containsWedgeSelection | isColumnSelected) && !isRowSelected)
                    {
                        bool preNeedleSelection = false;

                        for (int col = from; col <= to; col++)
                        {
                            bool needleSelection = ((needleDataSelection[col] & SelectionKind.Selection) == SelectionKind.Selection) || columnSelection[col];

                            if (needleSelection)
                            {
                                if (preNeedleSelection)
                                {
                                    count++;
                                }
                                else
                                {
                                    startPos = col;
                                    count    = 1;
                                }
                            }
                            else
                            {
                                if (preNeedleSelection)
                                {
                                    ranges.Add(new AlignmentRange(startPos, count, false, shapePieceNumber, rowData));
                                }
                            }

                            preNeedleSelection = needleSelection;
                        }

                        if (preNeedleSelection)
                        {
                            ranges.Add(new AlignmentRange(startPos, count, false, shapePieceNumber, rowData));
                        }
                    }
                }
                break;
            }
        }

        return ranges;
    }


    /// <summary>
    /// Replaces alignedState's evidence messages with the data of the collected messages.
    /// </summary>
    private void PublishMessages()
    {
        alignedState.EvidenceMessages = messages.Select(a => a.Data!).ToArray();
    }


    /// <summary>
    /// Aligns an expanded state in place to shape symbols, treating every column as selected; on
    /// success ApplyAlignment then deselects all its columns.
    /// </summary>
    public void AlignExpandedStateToShapeSymbols(IExpandedStateData state)
    {
        sourceState      = state;
        alignedState     = sourceState;
        columnSelection  = sourceState.Columns.Select(_ => true).ToArray();
        StateAlignmentType = StateAlignmentType.ShapeSymbols;
        DoAlignment();
    }


    /// <summary>
    /// Same as AlignExpandedStateToShapeSymbols for a merged state; a null state leaves everything
    /// untouched.
    /// </summary>
    public void AlignMergedStateToShapeSymbols(IStateDataBase? mergedState)
    {
        if (mergedState == null)
        {
            return;
        }

        sourceState      = mergedState;
        alignedState     = mergedState;
        columnSelection  = sourceState.Columns.Select(_ => true).ToArray();
        StateAlignmentType = StateAlignmentType.ShapeSymbols;
        DoAlignment();
    }
}
