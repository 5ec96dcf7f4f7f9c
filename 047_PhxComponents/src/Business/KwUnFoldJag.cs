/*
 * Shifts needle data in the rows of a knitting pattern state sideways so that marked narrowing
 * needles get gap columns ("jags") to move into, handling each knitting layer separately.
 * UnFoldJag first runs FairIsleDataAnalysis, which compares each row's inside-shape spans with the
 * next row of the same layer. For qualifying needles it records FairIsleMarkingInfo entries in a
 * dictionary keyed by row index, and it also reports how many extra columns are needed. If columns
 * are needed, InsertColumns widens the state on both sides. The analysis then runs again, because
 * every recorded needle position and span is stale after the insert. DoCopyAreasToGenerateJags
 * then walks the rows of each layer, turning markings into erased-column lists that carry over to
 * later rows, and CopySpanContentToJags rewrites each affected span through an unattached
 * temporary row written back with undo. The marking objects are shared and mutated as content
 * moves, so the order of these calls matters.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Business
{
    /// <summary>
    /// Stateless apart from its inputs: all helpers except RemoveShapeEdgeNeedleData are static,
    /// and all working data (markings, start spans, erased columns) is created per UnFoldJag call
    /// and passed down explicitly.
    /// </summary>
    internal class KwUnFoldJag : IKwUnFoldJag
    {
        /// <summary>
        /// One record per needle that FairIsleDataAnalysis decides should narrow. The same
        /// instances sit in the per-row lists and are mutated by AdjustFairIsleData, so later steps
        /// always see positions after earlier shifts.
        /// </summary>
        internal class FairIsleMarkingInfo
        {
            /// <summary>
            /// Needle column of the marked needle. AdjustFairIsleData moves it by the copy offset
            /// when its span content is shifted, so it tracks the needle's current column, not its
            /// column at analysis time.
            /// </summary>
            public int NeedlePos;
            /// <summary>
            /// True when the narrowing look decoded from the needle's form flags is Underlying. In
            /// DoCopyAreasToGenerateJags this picks which side of NeedlePos the erased columns
            /// start from.
            /// </summary>
            public bool NarrowingLookUnderLying;
            /// <summary>
            /// Number of columns this marking erases; raised from 0 to 1 during analysis, so it is
            /// always at least 1, and doubled in DoCopyAreasToGenerateJags for 1x1 patterns.
            /// </summary>
            public int OverlappingWidth;
            /// <summary>
            /// True markings add to erased_ColsLeft, which makes CopySpanContentToJags move the
            /// start of the span further left. False markings add to erased_ColsRight, which moves
            /// the end of the span further right.
            /// </summary>
            public bool IsNarrowingDirectionToRight;
            /// <summary>
            /// Inclusive left bound of the inside-shape span the needle was found in, as measured
            /// during analysis.
            /// </summary>
            public int LeftOriginalNeedlePosCurrentSpan;
            /// <summary>
            /// Inclusive right bound (Start + Count - 1) of that same span at analysis time.
            /// </summary>
            public int RightOriginalNeedlePosCurrentSpan;
        }

        /// <summary>
        /// Entry point; the result is always true. onlyInsideSelection limits markings to selected
        /// rows, columns or needles. onlyRasterFormData restricts copying to form-related buffers.
        /// stateIsPendingForm switches which buffers are copied and cleared, and adds a final reset
        /// of shape-line keys. A non-null singleShape makes the column demand come from its shape
        /// lines.
        /// </summary>
        public bool UnFoldJag(IPatternProjectData pattern,
            IStateDataBase state,
            bool onlyInsideSelection,
            bool onlyRasterFormData,
            bool is1x1,
            bool stateIsPendingForm,
            Phx.Components.Data.PatternData.Shape.ISingleShapeData singleShape)
        {
            // Row index to the markings found in that row; rows without markings have no key,
            // which callers check with ContainsKey before indexing.
            IDictionary<int, List<FairIsleMarkingInfo>> fairIsleMarkingsOfRows = new Dictionary<int, List<FairIsleMarkingInfo>>();
            // One span per distinct region of the shape. A span is stored only if it overlaps none
            // already stored. DoCopyAreasToGenerateJags maps each row span back to its region
            // through this list to decide which erased columns belong to it.
            IList<PhxSpan<int>> startSpans = new List<PhxSpan<int>>();

            // isKw drives layer filtering in DoCopyAreasToGenerateJags, even rounding in
            // InsertColumns and the layer-specific needle positions and actions.
            bool isKw = pattern.ProjectKind == PatternProjectKind.PatternKw || false /* other version: pattern.ProjectKind == PatternProjectKind.KwTubular */;

            // int.MinValue means no marked row has been seen for that layer; the analysis sets the
            // first index once and overwrites the last index on each hit, and a layer still at
            // MinValue is skipped below.
            int firstRowIndexWithFairIsleL0 = int.MinValue;
            int lastRowIndexWithFairIsleL0 = int.MinValue;
            int firstRowIndexWithFairIsleL1 = int.MinValue;
            int lastRowIndexWithFairIsleL1 = int.MinValue;

            // Item1 is the number of columns to add on the left, Item2 on the right; both are
            // non-negative because the analysis returns absolute values.
            Tuple<int, int> neededColumns = FairIsleDataAnalysis(pattern,
                state,
                onlyInsideSelection,
                startSpans,
                fairIsleMarkingsOfRows,
                ref firstRowIndexWithFairIsleL0,
                ref lastRowIndexWithFairIsleL0,
                ref firstRowIndexWithFairIsleL1,
                ref lastRowIndexWithFairIsleL1,
                singleShape);

            // Inserting only when a side needs columns avoids rewriting every row's action, colour
            // and transparency buffers for nothing.
            if (neededColumns.Item1 != 0 || neededColumns.Item2 != 0)
            {
                InsertColumns(state, neededColumns.Item1, neededColumns.Item2, is1x1, isKw);
            }
            // Columns inserted on the left shift every needle index, so the markings, start spans
            // and row ranges from the first pass no longer match the data. The analysis appends to
            // its collections and sets first indices only when still MinValue, so all of them must
            // be reset before the second run. Its column result is discarded, so columns are
            // inserted at most once.
            if (neededColumns.Item1 != 0 || neededColumns.Item2 != 0)
            {
                fairIsleMarkingsOfRows.Clear();
                startSpans.Clear();
                firstRowIndexWithFairIsleL0 = int.MinValue;
                lastRowIndexWithFairIsleL0 = int.MinValue;
                firstRowIndexWithFairIsleL1 = int.MinValue;
                lastRowIndexWithFairIsleL1 = int.MinValue;
                FairIsleDataAnalysis(pattern, state, onlyInsideSelection, startSpans, fairIsleMarkingsOfRows,
                    ref firstRowIndexWithFairIsleL0, ref lastRowIndexWithFairIsleL0, ref firstRowIndexWithFairIsleL1, ref lastRowIndexWithFairIsleL1, singleShape);
            }

            // L0 is processed before L1. Both passes share the markings dictionary, but in a Kw
            // project each pass only touches rows of its own layer.
            if (firstRowIndexWithFairIsleL0 != int.MinValue)
                DoCopyAreasToGenerateJags(state, firstRowIndexWithFairIsleL0, lastRowIndexWithFairIsleL0, fairIsleMarkingsOfRows, KwLayer.L0, is1x1, onlyRasterFormData, stateIsPendingForm, isKw, startSpans);
            // For a project that is not Kw, this pass can only run if some row's layer control
            // reads L1, since rows default to L0.
            if (firstRowIndexWithFairIsleL1 != int.MinValue)
                DoCopyAreasToGenerateJags(state, firstRowIndexWithFairIsleL1, lastRowIndexWithFairIsleL1, fairIsleMarkingsOfRows, KwLayer.L1, is1x1, onlyRasterFormData, stateIsPendingForm, isKw, startSpans);


            // A pending form state also loses all four shape-line key buffers in every row, after
            // the jags are built.
            if (stateIsPendingForm)
            {
                RemoveShapeEdgeNeedleData(state);
            }
            return true;
        }

        /// <summary>
        /// Fills startSpans, the markings dictionary and the per-layer first and last marked rows,
        /// and returns how many columns must be added on the left and right. The two outputs that
        /// are not ref are filled in place, so callers must pass empty collections.
        /// </summary>
        private static Tuple<int, int> FairIsleDataAnalysis(IPatternProjectData pattern,
            IStateDataBase state,
            bool onlyInsideSelection,
            IList<PhxSpan<int>> startSpans,
            IDictionary<int, List<FairIsleMarkingInfo>> fairIsleMarkingsOfRows,
            ref int firstRowIndexWithFairIsleL0,
            ref int lastRowIndexWithFairIsleL0,
            ref int firstRowIndexWithFairIsleL1,
            ref int lastRowIndexWithFairIsleL1,
            Phx.Components.Data.PatternData.Shape.ISingleShapeData singleShape)
        {

            // Read once; the loop below and the next-row search use this count.
            int numberOfRows = state.NrOfRows;

            int leftMostPosShape = int.MaxValue;
            int rightMostPosShape = int.MinValue;
            // The last row is never examined: a row is compared with a following row of its layer,
            // and the last row has none.
            for (int rowIndex = 0; rowIndex < numberOfRows - 1; rowIndex++)
            {
                IRowData row = state.GetRowByIndex(rowIndex);

                // The selection buffer is fetched only when needed; otherwise it stays null, and
                // the short-circuit in the per-needle test below keeps it from being indexed.
                INeedleDataSelection needleDataSelection = null;
                if (onlyInsideSelection)
                {
                    needleDataSelection = row.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection);
                }

                // A row whose layer control is null or holds anything but L1 counts as L0; the
                // same rule is repeated wherever a row's layer is read in this class.
                KwLayer layerOfRow = KwLayer.L0;
                IControlDataKwLayer kwRowControl = row.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer);
                if (kwRowControl.KnittingLayer != null)
                {
                    if (kwRowControl.KnittingLayer == KwLayer.L1)
                    {
                        layerOfRow = KwLayer.L1;
                    }
                }

                // Rows of the other layer in between are skipped. If no later row of the same
                // layer exists, the row gets no markings and adds nothing to the row range or
                // shape extents.
                IRowData nextRow = GetNextRowOfSameLayer(state, rowIndex, layerOfRow, numberOfRows);
                if (nextRow != null)
                {

                    // Scans the distinct form module keys present in the row; empty keys are
                    // ignored, and fairIsleExisting turns true only when a non-empty key passes
                    // the inner test.
                    var listForm = row.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).Occurrences.ToList();
                    bool fairIsleExisting = false;
                    foreach (KeKey16 formKey in listForm)
                    {
                        if (formKey.Key != KeKey16.Empty.Key)
                        {
                            if (false /* other version: pattern.ModuleCollection.GetModuleType(formKey) == ModuleTypes.FairIsle */)
                            {
                                fairIsleExisting = true;
                            }
                        }
                    }

                    // Spans of needles inside the shape for this row, read before the marking
                    // branch; they drive both the shape extents and the per-span comparison with
                    // the next row.
                    IReadOnlyList<PhxSpan<int>> spansOfRow = row.GetInsideShapeSpans();

                    if (fairIsleExisting)
                    {

                        // For each layer, the first marked row is recorded once and the last is
                        // overwritten on every hit, so after the loop they bound the marked rows
                        // of that layer.
                        if (layerOfRow == KwLayer.L0)
                        {
                            if (firstRowIndexWithFairIsleL0 == int.MinValue)
                                firstRowIndexWithFairIsleL0 = rowIndex;
                            lastRowIndexWithFairIsleL0 = rowIndex;
                        }
                        else
                        {
                            if (firstRowIndexWithFairIsleL1 == int.MinValue)
                                firstRowIndexWithFairIsleL1 = rowIndex;
                            lastRowIndexWithFairIsleL1 = rowIndex;
                        }

                        // Raw per-needle buffers indexed by column; the boolean results of
                        // TryGetInternalBuffer are not checked.
                        row.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).TryGetInternalBuffer(out KeKey16[] moduleInstanceKeysForNeedles);
                        row.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).TryGetInternalBuffer(out FormFlags[] shapeFlags);

                        // The shape extents come only from the first marked row that has spans:
                        // the guard stays closed once leftMostPosShape is set. Example: spans
                        // [3..10] and [15..20] give leftMost 3 and rightMost 20.
                        if (leftMostPosShape == int.MaxValue)
                        {
                            foreach (PhxSpan<int> span in spansOfRow)
                            {
                                if (span.Start < leftMostPosShape)
                                {
                                    leftMostPosShape = span.Start;
                                }
                                // Start + Count - 1 is the inclusive right end: a span starting at
                                // 15 with count 6 ends at 20.
                                if (span.Start + span.Count - 1 > rightMostPosShape)
                                {
                                    rightMostPosShape = span.Start + span.Count - 1;
                                }
                            }
                        }

                        // Read once per row so that each span of this row can be compared with the
                        // next row's spans.
                        IReadOnlyList<PhxSpan<int>> nextRowSpans = nextRow.GetInsideShapeSpans();
                        foreach (PhxSpan<int> spanInsideShape in spansOfRow)
                        {
                            int currentRowLeft = spanInsideShape.Start;
                            int currentRowRight = spanInsideShape.Start + spanInsideShape.Count - 1;

                            // Registers a region the first time it appears. With [3..10] stored, a
                            // later [5..12] overlaps and is not added, while [15..20] is. Later
                            // lookups return the first stored span that overlaps.
                            if (startSpans.Count == 0)
                            {
                                startSpans.Add(spanInsideShape);
                            }
                            else if (GetOverlappingSpan(spanInsideShape, startSpans) == PhxSpan<int>.Empty)
                            {
                                // A span that overlaps no stored region starts a new one; the list
                                // never shrinks during a pass.
                                startSpans.Add(spanInsideShape);
                            }


                            // Markings are only gathered when the next row's form flags between
                            // the current span's bounds do not already pass the docking test.
                            if (!IsDockingExistingInNextRowInsideSpan(nextRow, currentRowLeft, currentRowRight))
                            {
                                foreach (var spanNextRow in nextRowSpans)
                                {
                                    // Only next-row spans that share at least one needle with the
                                    // current span are compared; a current span can match several
                                    // next-row spans and be examined once per match.
                                    if (IsOverlappingOfSpans(spanNextRow, spanInsideShape))
                                    {

                                        int nextRowLeft = spanNextRow.Start;
                                        int nextRowRight = spanNextRow.Start + spanNextRow.Count - 1;

                                        // Positive stepping means the next row reaches further out
                                        // on that side, negative means it is narrower. Example:
                                        // current [5..14], next [3..12] give left 5-3=2 and right
                                        // 12-14=-2.
                                        int borderSteppingLeft = currentRowLeft - nextRowLeft;
                                        int borderSteppingRight = nextRowRight - currentRowRight;

                                        // Both border tests are computed once per span pair from
                                        // the initial stepping values. The loop below changes the
                                        // stepping values but does not recompute these booleans.
                                        bool fairIsleNarrowingAtBorderL0 = IsFairIsleNarrowingAtBorderFromSpan(currentRowLeft, currentRowRight, moduleInstanceKeysForNeedles, shapeFlags, true, pattern, borderSteppingLeft, borderSteppingRight);
                                        bool fairIsleNarrowingAtBorderR0 = IsFairIsleNarrowingAtBorderFromSpan(currentRowLeft, currentRowRight, moduleInstanceKeysForNeedles, shapeFlags, false, pattern, borderSteppingLeft, borderSteppingRight);

                                        // Needles are visited from left to right, so the stepping
                                        // counters below are consumed in that order.
                                        for (int xPos = currentRowLeft; xPos <= currentRowRight; xPos++)
                                        {
                                            // A needle qualifies when no selection is required, or
                                            // its row is selected, or the needle itself is
                                            // selected, or its column is selected.
                                            if (!onlyInsideSelection || row.IsRowSelected || needleDataSelection[xPos] == SelectionKind.Selection || row.State.Columns[xPos].IsColumnSelected)
                                            {
                                                if (moduleInstanceKeysForNeedles[xPos].Key != Key16.Empty.Key)
                                                {
                                                    if (false /* other version: pattern.ModuleCollection.GetModuleType(moduleInstanceKeysForNeedles[xPos]) == ModuleTypes.FairIsle */)
                                                    {
                                                        // Direction, overlap width and look are all decoded
                                                        // from the same per-needle form flags value.
                                                        ShapeSteppingDirection steppingDirection = FormFlagsEncoder.GetNarrowingSteppingDirection(shapeFlags[xPos]);
                                                        ShapeOverlapWidthNarrowing overlapWidth = FormFlagsEncoder.GetNarrowingOverlapWidth(shapeFlags[xPos]);
                                                        ShapeNarrowingLook lookOfNarrowing = FormFlagsEncoder.GetNarrowingLook(shapeFlags[xPos]);

                                                        // A new record is built for every candidate needle,
                                                        // but it is stored only if one of the direction
                                                        // cases below accepts it.
                                                        FairIsleMarkingInfo info = new FairIsleMarkingInfo();
                                                        info.NeedlePos = xPos;
                                                        info.NarrowingLookUnderLying = lookOfNarrowing == ShapeNarrowingLook.Underlying;
                                                        info.OverlappingWidth = (int)overlapWidth;
                                                        info.LeftOriginalNeedlePosCurrentSpan = currentRowLeft;
                                                        info.RightOriginalNeedlePosCurrentSpan = currentRowRight;

                                                        // A width of 0 would erase nothing later, so every
                                                        // marking is given at least one column.
                                                        if (info.OverlappingWidth == 0)
                                                        {
                                                            info.OverlappingWidth = 1;
                                                        }

                                                        // Set by the direction cases when the marking should
                                                        // be stored.
                                                        bool nestedFormFound = false;
                                                        switch (steppingDirection)
                                                        {
                                                            // Automatic chooses to-right while the left border
                                                            // steps inward and the left test holds, and adds the
                                                            // width to borderSteppingLeft each time. Example
                                                            // with left -2 and width 1: needles 1 and 2 take
                                                            // this branch (-1, then 0); from needle 3 the left
                                                            // condition fails and the right-side test is used.
                                                            case ShapeSteppingDirection.Automatic:
                                                                if (borderSteppingLeft < 0 && fairIsleNarrowingAtBorderL0)
                                                                {
                                                                    info.IsNarrowingDirectionToRight = true;
                                                                    borderSteppingLeft += info.OverlappingWidth;
                                                                    nestedFormFound = true;
                                                                }
                                                                else if (fairIsleNarrowingAtBorderR0)
                                                                {
                                                                    // To-left markings are kept only while the right
                                                                    // stepping, after adding the width, is still at most
                                                                    // 0. Example with right -3 and width 1: the values
                                                                    // -2, -1 and 0 keep three markings, and the fourth
                                                                    // (1) is dropped.
                                                                    info.IsNarrowingDirectionToRight = false;
                                                                    borderSteppingRight += info.OverlappingWidth;
                                                                    if (borderSteppingRight <= 0)
                                                                    {
                                                                        nestedFormFound = true;
                                                                    }
                                                                }
                                                                // Any other stepping direction leaves
                                                                // nestedFormFound false, so the needle is not
                                                                // recorded.
                                                                break;
                                                            // An explicit to-right direction is always recorded,
                                                            // with no check against the border stepping.
                                                            case ShapeSteppingDirection.ToRight:
                                                                info.IsNarrowingDirectionToRight = true;
                                                                borderSteppingLeft += info.OverlappingWidth;
                                                                nestedFormFound = true;
                                                                break;
                                                            // An explicit to-left direction is always recorded
                                                            // too, mirroring the to-right case.
                                                            case ShapeSteppingDirection.ToLeft:
                                                                info.IsNarrowingDirectionToRight = false;
                                                                borderSteppingRight += info.OverlappingWidth;
                                                                nestedFormFound = true;
                                                                break;
                                                        }

                                                        // The row's list is created on its first accepted
                                                        // marking; several spans and next-row matches can
                                                        // append to the same row list.
                                                        if (nestedFormFound)
                                                        {
                                                            if (!fairIsleMarkingsOfRows.ContainsKey(rowIndex))
                                                            {
                                                                List<FairIsleMarkingInfo> infos = new List<FairIsleMarkingInfo>();
                                                                fairIsleMarkingsOfRows.Add(rowIndex, infos);
                                                            }
                                                            fairIsleMarkingsOfRows[rowIndex].Add(info);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            {
                // Column demand; the first source that applies returns its result.
                int columnsToLeft = 0;
                int columnsToRight = 0;

                // With a single shape given, demand comes only from its shape lines, and the
                // row-based estimate below is skipped.
                if (singleShape != null)
                {
                    foreach (ITableItemRefShapeLine line in singleShape.BaseShapeElement.ShapeLinesRef)
                    {
                        // Sub-items, lines at Y 0 and lines without a positive width add nothing.
                        // Every other main line adds its width to the left total if it lies in the
                        // left half, and otherwise to the right total.
                        if (!line.IsSubItem && line.AbsolutePositionInStitches.Y != 0 && line.LineSizeXInStitches > 0)
                        {
                            if (line.LineLocationForMainLine == LineLocation.LeftHalf)
                            {
                                columnsToLeft += line.LineSizeXInStitches;
                            }
                            else
                            {
                                columnsToRight += line.LineSizeXInStitches;
                            }
                        }
                    }
                    // Both totals only grow by positive widths here; Math.Abs keeps the contract
                    // that both values are non-negative.
                    return new Tuple<int, int>(Math.Abs(columnsToLeft), Math.Abs(columnsToRight));
                }
                

                // Without a shape, only the L0 layer is used: the estimate looks at the row right
                // after the last marked L0 row.
                if (lastRowIndexWithFairIsleL0 != int.MinValue)
                {
                    // Guards the lookup of the following row; if the last marked L0 row is the
                    // final row, both counts stay 0.
                    if (lastRowIndexWithFairIsleL0 < state.NrOfRows - 1)
                    {
                        // The row taken is the next row index, whatever its layer.
                        var spansNextRow = state.GetRowByIndex(lastRowIndexWithFairIsleL0 + 1).GetInsideShapeSpans();
                        foreach (var span in spansNextRow)
                        {
                            // Each count only grows: it is raised to the gap between the shape
                            // extent and a span edge of that row whenever that gap is larger.
                            // Example: leftMost 3 and span start 8 raise the left count to 5.
                            if (span.Start > leftMostPosShape + columnsToLeft)
                            {
                                columnsToLeft = span.Start - leftMostPosShape;
                            }
                            // Mirror for the right side: with rightMost 20 and a span ending at
                            // 14, the right count becomes 6.
                            if (span.Start + span.Count - 1 < rightMostPosShape - columnsToRight)
                            {
                                columnsToRight = rightMostPosShape - (span.Start + span.Count - 1);
                            }
                        }
                    }
                }
                // The counts are returned as computed; UnFoldJag inserts nothing when both are 0.
                return new Tuple<int, int>(Math.Abs(columnsToLeft), Math.Abs(columnsToRight));
            }
        }

        /// <summary>
        /// Rewrites the rows of one layer, starting at the first marked row and running to the last
        /// row of the state. Erased columns gathered from one row's markings carry over to every
        /// later row of the layer whose span region contains them, so a jag created in one row
        /// keeps shifting the content of the rows after it.
        /// </summary>
        private static void DoCopyAreasToGenerateJags(IStateDataBase state,
            int firstRowIndexWithFairIsle,
            int lastRowIndexWithFairIsle,
            IDictionary<int, List<FairIsleMarkingInfo>> fairIsleMarkingsOfRows,
            KwLayer kwLayerToProcess,
            bool is1x1,
            bool onlyRasterFormData,
            bool stateIsPendingForm,
            bool isKw,
            IList<PhxSpan<int>> startSpans)
        {
            // Carried across all rows of this call: erased_ColsLeft receives columns from to-right
            // markings, erased_ColsRight from to-left markings. A column is never added twice to
            // the same list.
            List<int> erased_ColsLeft = new List<int>();
            List<int> erased_ColsRight = new List<int>();

            // NrOfNeedles bounds the forward erase scans below.
            int numberOfRows = state.NrOfRows;
            int numberOfNeedles = state.NrOfNeedles;


            // Rows below the first marked row are never touched.
            for (int rowIndex = firstRowIndexWithFairIsle; rowIndex < numberOfRows; rowIndex++)
            {
                IRowData row = state.GetRowByIndex(rowIndex);

                // Only Kw projects filter rows by layer; otherwise every row from the start index
                // is processed in each pass that runs.
                if (isKw)
                {
                    KwLayer layerOfRow = KwLayer.L0;
                    IControlDataKwLayer kwRowControl = row.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer);
                    if (kwRowControl.KnittingLayer != null)
                    {
                        if (kwRowControl.KnittingLayer == KwLayer.L1)
                        {
                            layerOfRow = KwLayer.L1;
                        }
                    }

                    if (layerOfRow != kwLayerToProcess)
                    {
                        continue;
                    }
                }

                // Spans are taken fresh for each row, because each row's inside-shape layout can
                // differ.
                IReadOnlyList<PhxSpan<int>> spans = row.GetInsideShapeSpans();
                foreach (PhxSpan<int> span in spans)
                {
                    // A span is handled when it contains an erased column or one of this row's
                    // markings; a row without markings passes null, so only the erased columns
                    // count.
                    if (IsFairIsleInSpan(span, erased_ColsLeft, erased_ColsRight, fairIsleMarkingsOfRows.ContainsKey(rowIndex) ? fairIsleMarkingsOfRows[rowIndex] : null))
                    {
                        // Maps the span to its registered region. If no region overlaps, Empty is
                        // returned and no erased column can fall inside it.
                        PhxSpan<int> orgSpan = GetOverlappingSpan(span, startSpans);

                        // Only erased columns within the region's inclusive range apply to this
                        // span, so columns erased for one region never shift content in another.
                        List<int> localErased_ColsLeft = new List<int>();
                        List<int> localErased_ColsRight = new List<int>();
                        if (erased_ColsLeft.Any())
                        {
                            foreach (var left in erased_ColsLeft)
                            {
                                // Inclusive range test: a region [10..19] accepts columns 10
                                // through 19.
                                if (left >= orgSpan.Start && left <= orgSpan.Start + orgSpan.Count - 1)
                                {
                                    localErased_ColsLeft.Add(left);
                                }
                            }
                        }
                        if (erased_ColsRight.Any())
                        {
                            foreach (var right in erased_ColsRight)
                            {
                                if (right >= orgSpan.Start && right <= orgSpan.Start + orgSpan.Count - 1)
                                {
                                    localErased_ColsRight.Add(right);
                                }
                            }
                        }

                        // A span is rewritten only if its region has erased columns. On the first
                        // marked row the lists are still empty, because this row's own markings
                        // are converted to erased columns only after its spans are handled.
                        // Shifting therefore starts at the next processed row.
                        if (localErased_ColsLeft.Any() || localErased_ColsRight.Any())
                        {
                            // The row's layer is read again because it is needed for needle
                            // actions even when the filter above was skipped (not Kw), in which
                            // case it stays L0.
                            KwLayer layerOfRow = KwLayer.L0;
                            if (isKw)
                            {
                                IControlDataKwLayer kwRowControl = row.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer);
                                if (kwRowControl.KnittingLayer != null)
                                {
                                    if (kwRowControl.KnittingLayer == KwLayer.L1)
                                    {
                                        layerOfRow = KwLayer.L1;
                                    }
                                }
                            }

                            // Each call writes the row back on its own, so a row with several
                            // affected spans is rewritten once per span.
                            CopySpanContentToJags(state, row, localErased_ColsLeft, localErased_ColsRight, span, fairIsleMarkingsOfRows, onlyRasterFormData, stateIsPendingForm, is1x1, isKw, layerOfRow);
                        }
                    }
                }

                // After the spans, this row's markings become erased columns that later rows will
                // shift around. Their NeedlePos values may already have been moved by
                // AdjustFairIsleData during the copies above.
                if (fairIsleMarkingsOfRows.ContainsKey(rowIndex))
                {
                    // To-right markings are handled from the highest column down and fill
                    // erased_ColsLeft.
                    foreach (var info in fairIsleMarkingsOfRows[rowIndex].Where(a => a.IsNarrowingDirectionToRight).OrderByDescending(a => a.NeedlePos))
                    {
                        // In 1x1 the width counts pairs of needles: a width of 1 erases 2 columns.
                        int overlappingWidth = info.OverlappingWidth;
                        if (is1x1)
                        {
                            overlappingWidth = overlappingWidth * 2;
                        }

                        // Counts down as free columns are claimed; columns already in the list are
                        // skipped without using up the count.
                        int countToErase = overlappingWidth;
                        int needlePosition = info.NeedlePos;
                        // Non-underlying look erases to the right of the needle. The start offset
                        // is +1 normally; in 1x1 it is +1 on Kw L0 and +2 on Kw L1 or outside Kw.
                        // Example without 1x1: needle 10, width 2 claims 11 and 12, or 11 and 13
                        // if 12 is already taken.
                        if (!info.NarrowingLookUnderLying)
                        {
                            if (is1x1)
                            {
                                if (isKw)
                                {
                                    if (kwLayerToProcess == KwLayer.L0)
                                    {
                                        needlePosition += 1;
                                    }
                                    else
                                    {
                                        needlePosition += 2;
                                    }
                                }
                                else
                                {
                                    needlePosition += 2;
                                }

                            }
                            else
                            {
                                needlePosition++;
                            }
                            // The forward scan stops at the last needle; whatever is still
                            // unclaimed is taken going left.
                            for (int xErase = needlePosition; xErase < numberOfNeedles && countToErase > 0; xErase++)
                            {
                                if (!erased_ColsLeft.Contains(xErase))
                                {
                                    erased_ColsLeft.Add(xErase);
                                    countToErase--;
                                }
                            }
                            // The leftover columns are claimed going left, starting just before
                            // the start position and skipping columns already erased.
                            if (countToErase > 0)
                            {
                                int xErase = needlePosition - 1;
                                while (countToErase > 0)
                                {
                                    if (!erased_ColsLeft.Contains(xErase))
                                    {
                                        erased_ColsLeft.Add(xErase);
                                        countToErase--;
                                    }
                                    xErase--;
                                }
                            }
                        }
                        else
                        {
                            // Underlying look erases from the needle itself toward the left. In
                            // 1x1 the start moves up by 1, except on Kw L0; whatever does not fit
                            // before column 0 is taken to the right.
                            if (is1x1)
                            {
                                if (isKw)
                                {
                                    if (kwLayerToProcess == KwLayer.L0)
                                    {
                                    }
                                    else
                                    {
                                        needlePosition += 1;
                                    }
                                }
                                else
                                {
                                    needlePosition += 1;
                                }
                            }
                            // Scans down to column 0 at most, claiming free columns only.
                            for (int xErase = needlePosition; xErase >= 0 && countToErase > 0; xErase--)
                            {
                                if (!erased_ColsLeft.Contains(xErase))
                                {
                                    erased_ColsLeft.Add(xErase);
                                    countToErase--;
                                }
                            }
                            // The remainder is claimed going right from just after the start
                            // position.
                            if (countToErase > 0)
                            {
                                int xErase = needlePosition + 1;
                                while (countToErase > 0)
                                {
                                    if (!erased_ColsLeft.Contains(xErase))
                                    {
                                        erased_ColsLeft.Add(xErase);
                                        countToErase--;
                                    }
                                    xErase++;
                                }
                            }
                        }
                    }

                    // To-left markings are handled in ascending column order and fill
                    // erased_ColsRight, mirroring the pass above.
                    foreach (var info in fairIsleMarkingsOfRows[rowIndex].Where(a => !a.IsNarrowingDirectionToRight).OrderBy(a => a.NeedlePos))
                    {
                        int overlappingWidth = info.OverlappingWidth;
                        if (is1x1)
                        {
                            overlappingWidth = overlappingWidth * 2;
                        }
                        int countToErase = overlappingWidth;
                        int needlePosition = info.NeedlePos;
                        // Non-underlying look erases to the left of the needle. The start offset
                        // is -1 normally; in 1x1 it is -3 on Kw L0, -2 on Kw L1 and -1 outside Kw.
                        // Example without 1x1: needle 20, width 1 claims 19.
                        if (!info.NarrowingLookUnderLying)
                        {
                            if (is1x1)
                            {
                                if (isKw)
                                {
                                    if (kwLayerToProcess == KwLayer.L0)
                                    {
                                        needlePosition -= 3;
                                    }
                                    else
                                    {
                                        needlePosition -= 2;
                                    }
                                }
                                else
                                {
                                    needlePosition -= 1;
                                }
                            }
                            else
                            {
                                needlePosition--;
                            }
                            // Scans toward column 0; the remainder of the count is taken going
                            // right.
                            for (int xErase = needlePosition; xErase >= 0 && countToErase > 0; xErase--)
                            {
                                if (!erased_ColsRight.Contains(xErase))
                                {
                                    erased_ColsRight.Add(xErase);
                                    countToErase--;
                                }
                            }
                            // The remainder is claimed going right from just after the start
                            // position, skipping columns already erased.
                            if (countToErase > 0)
                            {
                                int xErase = needlePosition + 1;
                                while (countToErase > 0)
                                {
                                    if (!erased_ColsRight.Contains(xErase))
                                    {
                                        erased_ColsRight.Add(xErase);
                                        countToErase--;
                                    }
                                    xErase++;
                                }
                            }
                        }
                        else
                        {
                            // Underlying look erases from the needle rightwards. Only Kw L0 in 1x1
                            // moves the start one column left; whatever does not fit before the
                            // last needle is taken to the left.
                            if (is1x1)
                            {
                                if (isKw)
                                {
                                    if (kwLayerToProcess == KwLayer.L0)
                                    {
                                        needlePosition -= 1;
                                    }
                                }
                            }
                            // Bounded by the needle count; the remainder is taken going left.
                            for (int xErase = needlePosition; xErase < numberOfNeedles && countToErase > 0; xErase++)
                            {
                                if (!erased_ColsRight.Contains(xErase))
                                {
                                    erased_ColsRight.Add(xErase);
                                    countToErase--;
                                }
                            }
                            // The remainder is claimed going left from just before the start
                            // position.
                            if (countToErase > 0)
                            {
                                int xErase = needlePosition - 1;
                                while (countToErase > 0)
                                {
                                    if (!erased_ColsRight.Contains(xErase))
                                    {
                                        erased_ColsRight.Add(xErase);
                                        countToErase--;
                                    }
                                    xErase--;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns false at once unless the border on the tested side steps inward (negative
        /// stepping). Otherwise it scans the span starting from that side: left to right when
        /// testing to-right narrowing, right to left for to-left. Only needles with a non-empty key
        /// and an Automatic or matching direction are checked. The first needle that meets one of
        /// the inner tests decides the result; if none does, the result is false.
        /// </summary>
        private static bool IsFairIsleNarrowingAtBorderFromSpan(int xStart, int xEnd, KeKey16[] formModuleKeysOfRow, FormFlags[] shapeFlags, bool narrowingToRight, IPatternProjectData pattern, int borderSteppingLeft, int borderSteppingRight)
        {
            // True tests the left border for to-right narrowing; false tests the right border for
            // to-left narrowing.
            if (narrowingToRight)
            {
                if (borderSteppingLeft >= 0)
                    return false;

                // Scanned from the left edge inward, so the needle nearest the left border decides
                // first.
                for (int x = xStart; x <= xEnd; x++)
                {
                    if (formModuleKeysOfRow[x].Key != Key16.Empty.Key)
                    {
                        ShapeSteppingDirection steppingDirection = FormFlagsEncoder.GetNarrowingSteppingDirection(shapeFlags[x]);
                        // Needles set to the opposite fixed direction are passed over and do not
                        // end the scan.
                        if (steppingDirection == ShapeSteppingDirection.Automatic || steppingDirection == ShapeSteppingDirection.ToRight)
                        {
                            if (false /* other version: pattern.ModuleCollection.GetModuleType(formModuleKeysOfRow[x]) == ModuleTypes.FairIsle */)
                            {
                                return true;
                            }

                            if (false /* other version: (pattern.ModuleCollection.GetModuleType(formModuleKeysOfRow[x]) == ModuleTypes.Pmt) ||
                                (pattern.ModuleCollection.GetModuleType(formModuleKeysOfRow[x]) == ModuleTypes.Stitch) ||
                                (pattern.ModuleCollection.GetModuleType(formModuleKeysOfRow[x]) == ModuleTypes.Link) ||
                                (pattern.ModuleCollection.GetModuleType(formModuleKeysOfRow[x]) == ModuleTypes.Cable) */)
                            {
                                return false;
                            }
                        }

                    }
                }
            }
            else
            {
                // Mirror of the left case: a right border that does not step inward cannot narrow
                // to the left.
                if (borderSteppingRight >= 0)
                    return false;

                // Scanned from the right edge inward, so the needle nearest the right border
                // decides first.
                for (int x = xEnd; x >= xStart; x--)
                {
                    if (formModuleKeysOfRow[x].Key != Key16.Empty.Key)
                    {
                        ShapeSteppingDirection steppingDirection = FormFlagsEncoder.GetNarrowingSteppingDirection(shapeFlags[x]);
                        if (steppingDirection == ShapeSteppingDirection.Automatic || steppingDirection == ShapeSteppingDirection.ToLeft)
                        {
                            if (false /* other version: pattern.ModuleCollection.GetModuleType(formModuleKeysOfRow[x]) == ModuleTypes.FairIsle */)
                            {
                                return true;
                            }

                            if (false /* other version: (pattern.ModuleCollection.GetModuleType(formModuleKeysOfRow[x]) == ModuleTypes.Pmt) ||
                                (pattern.ModuleCollection.GetModuleType(formModuleKeysOfRow[x]) == ModuleTypes.Stitch) ||
                                (pattern.ModuleCollection.GetModuleType(formModuleKeysOfRow[x]) == ModuleTypes.Link) ||
                                (pattern.ModuleCollection.GetModuleType(formModuleKeysOfRow[x]) == ModuleTypes.Cable) */)
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            // Reached when no needle in the span decided the result.
            return false;
        }

        /// <summary>
        /// Rebuilds one span of a row with gaps at the erased columns. Content left of the span
        /// start is pushed left, and content at the span end is pushed right. The gap columns are
        /// then cleared or reset to defaults, and the result is written back with undo. Reading
        /// from rowOrg while writing to a separate temporary row means that overlapping source and
        /// destination ranges never read already-overwritten data.
        /// </summary>
        private static void CopySpanContentToJags(IStateDataBase state,
            IRowData rowOrg,
            List<int> erased_ColsLeft,
            List<int> erased_ColsRight,
            PhxSpan<int> originalSpanCurrentRow,
            IDictionary<int, List<FairIsleMarkingInfo>> fairIsleMarkingsOfRows,
            bool onlyRasterFormData,
            bool stateIsPendingForm,
            bool is1x1,
            bool isKw,
            KwLayer kwLayerOfRow)
        {
            // The counts are taken before sorting; sorting does not change them, and they set the
            // total shift on each side.
            int countLeft = erased_ColsLeft.Count;
            int countRight = erased_ColsRight.Count;

            // Same order as in DoCopyAreasToGenerateJags; a null sequence means the row has no
            // markings in that direction, and no marking is moved on that side.
            IOrderedEnumerable<FairIsleMarkingInfo> markingsToRight = null;
            IOrderedEnumerable<FairIsleMarkingInfo> markingsToLeft = null;
            if (fairIsleMarkingsOfRows.ContainsKey(rowOrg.RowIndex))
            {
                if (fairIsleMarkingsOfRows[rowOrg.RowIndex].FirstOrDefault(a => a.IsNarrowingDirectionToRight) != null)
                {
                    markingsToRight = fairIsleMarkingsOfRows[rowOrg.RowIndex].Where(a => a.IsNarrowingDirectionToRight).OrderByDescending(a => a.NeedlePos);
                }
            }
            if (fairIsleMarkingsOfRows.ContainsKey(rowOrg.RowIndex))
            {
                if (fairIsleMarkingsOfRows[rowOrg.RowIndex].FirstOrDefault(a => !a.IsNarrowingDirectionToRight) != null)
                {
                    markingsToLeft = fairIsleMarkingsOfRows[rowOrg.RowIndex].Where(a => !a.IsNarrowingDirectionToRight).OrderBy(a => a.NeedlePos);
                }
            }

            // The temporary row starts as a full copy of the original, so needles outside the
            // copied segments keep their data.
            IRowData tempRow = state.CreateUnattachedRow(false);
            rowOrg.CopyTo(tempRow, true);

            // The lists were built in marking order; the gap arithmetic below needs ascending
            // columns.
            erased_ColsLeft.Sort();
            erased_ColsRight.Sort();

            // Left side: segments are copied from the span start, each ending just before the next
            // erased column. Example: span start 10, erased {12,15}. Segment 0 copies 10..13 to
            // 8..11; segment 1 copies 14..15 to 13..14. Columns 12 and 15 become gaps and content
            // from 16 on stays in place.
            if (erased_ColsLeft.Any())
            {
                int sourcePos = originalSpanCurrentRow.Start;
                for (int index = 0; index < countLeft; index++)
                {
                    // Each segment ends just before its erased column.
                    int destEnd = erased_ColsLeft[index] - 1;
                    int destStart;
                    if (index == 0)
                    {
                        // The first segment starts countLeft columns left of the span start, which
                        // is the whole leftward shift.
                        destStart = sourcePos - countLeft;
                    }
                    else
                    {
                        // Later segments start right after the previous gap.
                        destStart = erased_ColsLeft[index - 1] + 1;
                    }
                    int copyWidth = destEnd - destStart + 1;

                    int lastPos = sourcePos + copyWidth - 1;
                    // The width is cut so that neither the source range nor the destination range
                    // runs past the last needle; a width of 0 or less copies nothing.
                    if (lastPos >= state.NrOfNeedles)
                    {
                        copyWidth -= lastPos - (state.NrOfNeedles - 1);
                    }
                    lastPos = destStart + copyWidth - 1;
                    if (lastPos >= state.NrOfNeedles)
                    {
                        copyWidth -= lastPos - (state.NrOfNeedles - 1);
                    }

                    if (onlyRasterFormData)
                    {
                        CopyRasterFormNeedleData(sourcePos, destStart, copyWidth, rowOrg, tempRow, stateIsPendingForm);
                    }
                    else
                    {
                        state.CopyNeedles(sourcePos, destStart, copyWidth, true, rowOrg, tempRow, false);
                    }

                    // Markings in the copied source range move with the content, so later erasing
                    // in this row uses their new columns.
                    if (markingsToRight != null)
                    {
                        AdjustFairIsleData(sourcePos, destStart, copyWidth, markingsToRight);
                    }
                    // The source advances by the copied width, so each segment continues where the
                    // previous one ended.
                    sourcePos += copyWidth;
                }
            }

            // Right side, mirrored from the span end backwards. Example: span end 20, erased
            // {15,18}. The last segment copies 17..20 to 19..22, the next copies 15..16 to 16..17,
            // and columns 15 and 18 become gaps.
            if (erased_ColsRight.Any())
            {
                int sourceEnd = originalSpanCurrentRow.Start + originalSpanCurrentRow.Count - 1;
                for (int index = countRight - 1; index >= 0; index--)
                {
                    // Each segment starts right after its erased column.
                    int destStart = erased_ColsRight[index] + 1;
                    int destEnd;
                    if (index == countRight - 1)
                    {
                        // The outermost segment ends countRight columns past the span end, which
                        // is the whole rightward shift.
                        destEnd = sourceEnd + countRight;
                    }
                    else
                    {
                        destEnd = erased_ColsRight[index + 1] - 1;
                    }
                    int copyWidth = destEnd - destStart + 1;
                    // The source is the block of the same width ending at the current source end.
                    int sourceStart = sourceEnd - copyWidth + 1;

                    int lastPos = sourceStart + copyWidth - 1;
                    if (lastPos >= state.NrOfNeedles)
                    {
                        copyWidth -= lastPos - (state.NrOfNeedles - 1);
                    }
                    lastPos = destStart + copyWidth - 1;
                    if (lastPos >= state.NrOfNeedles)
                    {
                        copyWidth -= lastPos - (state.NrOfNeedles - 1);
                    }

                    if (onlyRasterFormData)
                    {
                        CopyRasterFormNeedleData(sourceStart, destStart, copyWidth, rowOrg, tempRow, stateIsPendingForm);
                    }
                    else
                    {
                        state.CopyNeedles(sourceStart, destStart, copyWidth, true, rowOrg, tempRow, false);
                    }

                    if (markingsToLeft != null)
                    {
                        AdjustFairIsleData(sourceStart, destStart, copyWidth, markingsToLeft);
                    }
                    // The source end moves left past the block just copied.
                    sourceEnd -= copyWidth;
                }
            }

            // Form flags and form module keys are cleared in every mode. Transparency, border
            // colour and mark keys are fetched only when the state is not pending. The content
            // buffers are fetched only for a full copy or a pending state, and each fetched buffer
            // is set back below.
            INeedleDataFormFlagsRw formFlags = tempRow.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).GetWriteable();
            INeedleDataFormModuleKeyRw formModuleKey = tempRow.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).GetWriteable();

            INeedleDataTransparencyRw transparency = null;
            INeedleDataFormBorderColorKeyRw formBorderColorKey = null;
            INeedleDataFormMarkKeyRw formMarkKey = null;
            // In a pending state these three buffers stay null and are neither cleared nor written
            // back.
            if (!stateIsPendingForm)
            {
                transparency = tempRow.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).GetWriteable();
                formBorderColorKey = tempRow.GetOrDefault<INeedleDataFormBorderColorKey>(NeedleDataKind.FormBorderColorKey).GetWriteable();
                formMarkKey = tempRow.GetOrDefault<INeedleDataFormMarkKey>(NeedleDataKind.FormMarkKey).GetWriteable();
            }

            INeedleDataColorIndexFrontRw colorIndexFront = null;
            INeedleDataColorIndexRearRw colorIndexRear = null;
            INeedleDataNeedleActionFrontRw needleActionFront = null;
            INeedleDataNeedleActionRearRw needleActionRear = null;
            INeedleDataSymbolIdRw symbolId = null;
            INeedleDataKeKeyRw keKey = null;
            INeedleDataKeOffsetXRw keOffsetX = null;
            INeedleDataKeOffsetYRw keOffsetY = null;
            INeedleDataJacquardKeyRw jacquardKey = null;
            // For a raster-only copy of a state that is not pending, the content buffers stay null
            // and keep the values copied from the original row.
            if (!onlyRasterFormData || stateIsPendingForm)
            {
                colorIndexFront = tempRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
                colorIndexRear = tempRow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
                needleActionFront = tempRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                needleActionRear = tempRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
                symbolId = tempRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
                keKey = tempRow.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();
                keOffsetX = tempRow.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).GetWriteable();
                keOffsetY = tempRow.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).GetWriteable();
                jacquardKey = tempRow.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).GetWriteable();
            }

            // Both sides are cleared the same way; a column can be in both lists and is then
            // simply cleared twice.
            List<int> erased_Cols = new List<int>();
            erased_Cols.AddRange(erased_ColsLeft);
            erased_Cols.AddRange(erased_ColsRight);

            // Each erased column loses its form data, so it no longer counts as part of a form.
            foreach (int x in erased_Cols)
            {
                formFlags[x] = FormFlags.None;
                formModuleKey[x] = KeKey16.Empty;

                // In a pending state the gap's stitch content is blanked. Otherwise only
                // transparency, border colour and mark key are reset.
                if (stateIsPendingForm)
                {
                    needleActionFront[x] = NeedleActionId.Undefined;
                    needleActionRear[x] = NeedleActionId.Undefined;
                    colorIndexFront[x] = Key16.Empty;
                    colorIndexRear[x] = Key16.Empty;
                    symbolId[x] = default(SymbolId);
                    keKey[x] = KeKey16.Empty;
                    keOffsetX[x] = 0;
                    keOffsetY[x] = 0;
                    jacquardKey[x] = JKey16.Empty;
                }
                else
                {
                    transparency[x] = default(NeedleTransparency);
                    formBorderColorKey[x] = Key16.Empty;
                    formMarkKey[x] = Key16.Empty;
                }

                // A full copy of a state that is not pending fills the gap with default colours
                // and the actions GetNeedleAction gives for that column and layer, and clears
                // symbol and key data.
                if (!onlyRasterFormData && !stateIsPendingForm)
                {
                    colorIndexFront[x] = state.DefaultNeedleData.DefaultColorIndexFrontValue;
                    colorIndexRear[x] = state.DefaultNeedleData.DefaultColorIndexRearValue;
                    // The action depends on the column's parity in 1x1, so gaps at odd and even
                    // columns can get different actions.
                    var actionInfo = GetNeedleAction(state, x, isKw, is1x1, kwLayerOfRow);
                    needleActionFront[x] = actionInfo.Item1;
                    needleActionRear[x] = actionInfo.Item2;
                    symbolId[x] = default(SymbolId);
                    keKey[x] = KeKey16.Empty;
                    keOffsetX[x] = 0;
                    keOffsetY[x] = 0;
                    jacquardKey[x] = JKey16.Empty;
                }
            }

            foreach (int x in erased_ColsLeft)
            {
                // other version: formFlags[x] = formFlags[x] | FormFlags.NarrowingToLeft;
                if (transparency != null)
                {
                    transparency[x] = default(NeedleTransparency);
                }
            }
            foreach (int x in erased_ColsRight)
            {
                // other version: formFlags[x] = formFlags[x] | FormFlags.NarrowingToRight;
                if (transparency != null)
                {
                    transparency[x] = default(NeedleTransparency);
                }
            }

            // Only buffers that were fetched are set back, matching the null checks below.
            tempRow.Set(NeedleDataKind.FormFlags, formFlags);
            tempRow.Set(NeedleDataKind.FormModuleKey, formModuleKey);
            if (transparency != null)
                tempRow.Set(NeedleDataKind.Transparency, transparency);
            if (formBorderColorKey != null)
                tempRow.Set(NeedleDataKind.FormBorderColorKey, formBorderColorKey);
            if (formMarkKey != null)
                tempRow.Set(NeedleDataKind.FormMarkKey, formMarkKey);
            if (colorIndexFront != null)
                tempRow.Set(NeedleDataKind.ColorIndexFront, colorIndexFront);
            if (colorIndexRear != null)
                tempRow.Set(NeedleDataKind.ColorIndexRear, colorIndexRear);
            if (needleActionFront != null)
                tempRow.Set(NeedleDataKind.NeedleActionFront, needleActionFront);
            if (needleActionRear != null)
                tempRow.Set(NeedleDataKind.NeedleActionRear, needleActionRear);
            if (symbolId != null)
                tempRow.Set(NeedleDataKind.SymbolId, symbolId);
            if (keKey != null)
                tempRow.Set(NeedleDataKind.KeKey, keKey);
            if (keOffsetX != null)
                tempRow.Set(NeedleDataKind.KeOffsetX, keOffsetX);
            if (keOffsetY != null)
                tempRow.Set(NeedleDataKind.KeOffsetY, keOffsetY);
            if (jacquardKey != null)
                tempRow.Set(NeedleDataKind.JacquardKey, jacquardKey);

            // A single undoable write replaces the original row with the rebuilt one.
            tempRow.CopyToWithUndo(rowOrg);
        }

        /// <summary>
        /// Moves every marking whose column lies in the copied source range by the copy offset.
        /// Example: source 10, target 8, width 4 moves markings at 10..13 by -2. Markings outside
        /// the range are left alone.
        /// </summary>
        private static void AdjustFairIsleData(int orgPos, int targetPos, int copyWidth, IOrderedEnumerable<FairIsleMarkingInfo> fairIsleMarkingsOfRow)
        {
            // Negative when content moves left, positive when it moves right.
            int offset = targetPos - orgPos;
            foreach (var marking in fairIsleMarkingsOfRow)
            {
                // Inclusive source range; a marking moved into another segment's range could be
                // moved again by a later call.
                if (marking.NeedlePos >= orgPos && marking.NeedlePos <= orgPos + copyWidth - 1)
                {
                    marking.NeedlePos += offset;
                }
            }
        }


        /// <summary>
        /// True when any erased column, on either side, or any marking of the row falls inside the
        /// span's inclusive range. A null marking list counts as no markings.
        /// </summary>
        private static bool IsFairIsleInSpan(PhxSpan<int> spanCurrentRow, List<int> erased_ColsLeft, List<int> erased_ColsRight, List<FairIsleMarkingInfo> fairIsleMarkingsOfRow)
        {
            // Inclusive right end used by both tests.
            int rightPos = spanCurrentRow.Start + spanCurrentRow.Count - 1;
            List<int> erased_Cols = new List<int>();
            erased_Cols.AddRange(erased_ColsLeft);
            erased_Cols.AddRange(erased_ColsRight);

            // Erased columns are checked first; the markings are consulted only if none falls
            // inside the span.
            if (erased_Cols.Any())
            {
                foreach (var doCol in erased_Cols)
                {
                    if (doCol >= spanCurrentRow.Start && doCol <= rightPos)
                    {
                        return true;
                    }
                }
            }
            // Null when the row has no entry in the markings dictionary.
            if (fairIsleMarkingsOfRow != null)
            {
                foreach (var marking in fairIsleMarkingsOfRow)
                {
                    if (marking.NeedlePos >= spanCurrentRow.Start && marking.NeedlePos <= rightPos)
                    {
                        return true;
                    }
                }
            }
            // Neither an erased column nor a marking lies in the span.
            return false;
        }

        /// <summary>
        /// Linear scan forward from the row after currentRowIndex. It returns the first row whose
        /// layer, defaulting to L0, equals kwLayer, or null when none exists before rowCount.
        /// </summary>
        private static IRowData GetNextRowOfSameLayer(IStateDataBase state, int currentRowIndex, KwLayer kwLayer, int rowCount)
        {
            // Starting one past the current row means a row is never its own successor.
            for (int i = currentRowIndex + 1; i < rowCount; i++)
            {
                IRowData nextRow = state.GetRowByIndex(i);
                KwLayer layerOfRow = KwLayer.L0;

                IControlDataKwLayer kwRowControl = nextRow.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer);
                if (kwRowControl.KnittingLayer != null)
                {
                    if (kwRowControl.KnittingLayer == KwLayer.L1)
                    {
                        layerOfRow = KwLayer.L1;
                    }
                }
                // Rows of the other layer are skipped, so interleaved layers are compared only
                // with their own kind.
                if (kwLayer == layerOfRow)
                {
                    return nextRow;
                }
            }
            // Reached when no later row has the requested layer.
            return null;
        }

        /// <summary>
        /// Copies countNeedle needles from sourceRow into destRow, copying only form-related
        /// buffers. Form flags and form module keys are always copied. A pending state also copies
        /// colours, actions, symbols, keys and offsets; otherwise transparency, border colour and
        /// mark keys are copied. Positions outside either row are skipped one by one rather than
        /// failing.
        /// </summary>
        private static void CopyRasterFormNeedleData(int srcNeedle,
            int destNeedle,
            int countNeedle,
            IRowData sourceRow,
            IRowData destRow,
            bool stateIsPendingForm)
        {
            // Writeable copies of the destination buffers; they take effect only through the Set
            // calls at the end.
            INeedleDataFormFlagsRw destRowFormFlags = destRow.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).GetWriteable();
            INeedleDataFormModuleKeyRw destRowFormModuleKey = destRow.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).GetWriteable();

            INeedleDataColorIndexFrontRw destRowColorIndexFront = null;
            INeedleDataColorIndexRearRw destRowColorIndexRear = null;
            INeedleDataNeedleActionFrontRw destRowNeedleActionFront = null;
            INeedleDataNeedleActionRearRw destRowNeedleActionRear = null;
            INeedleDataSymbolIdRw destRowSymbolId = null;
            INeedleDataKeKeyRw destRowKeKey = null;
            INeedleDataKeOffsetXRw destRowKeOffsetX = null;
            INeedleDataKeOffsetYRw destRowKeOffsetY = null;
            INeedleDataJacquardKeyRw destRowJacquardKey = null;
            INeedleDataFormBorderColorKeyRw destRowFormBorderColorKey = null;
            INeedleDataFormMarkKeyRw destRowFormMarkKey = null;
            INeedleDataTransparencyRw destRowTransparency = null;
            // The pending flag selects one of two disjoint buffer groups, and the same split is
            // used when reading and writing back.
            if (stateIsPendingForm)
            {
                destRowColorIndexFront = destRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
                destRowColorIndexRear = destRow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
                destRowNeedleActionFront = destRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                destRowNeedleActionRear = destRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
                destRowSymbolId = destRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
                destRowKeKey = destRow.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();
                destRowKeOffsetX = destRow.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).GetWriteable();
                destRowKeOffsetY = destRow.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).GetWriteable();
                destRowJacquardKey = destRow.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).GetWriteable();
            }
            else
            {
                destRowTransparency = destRow.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).GetWriteable();
                destRowFormBorderColorKey = destRow.GetOrDefault<INeedleDataFormBorderColorKey>(NeedleDataKind.FormBorderColorKey).GetWriteable();
                destRowFormMarkKey = destRow.GetOrDefault<INeedleDataFormMarkKey>(NeedleDataKind.FormMarkKey).GetWriteable();
            }

            // Source buffers are read directly by column; only the group chosen by
            // stateIsPendingForm is fetched.
            sourceRow.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).TryGetInternalBuffer(out FormFlags[] sourceFormFlags);
            sourceRow.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).TryGetInternalBuffer(out KeKey16[] sourceFormModuleKeys);

            Key16[] sourceColorIndexFront = null;
            Key16[] sourceColorIndexRear = null;
            NeedleActionId[] sourceNeedleActionFront = null;
            NeedleActionId[] sourceNeedleActionRear = null;
            SymbolId[] sourceSymbolId = null;
            KeKey16[] sourceKeKey = null;
            UInt16[] sourceKeOffsetX = null;
            UInt16[] sourceKeOffsetY = null;
            JKey16[] sourceJacquardKey = null;
            NeedleTransparency[] sourceTransparency = null;
            Key16[] sourceFormBorderColorKey = null;
            Key16[] sourceFormMarkKey = null;

            if (stateIsPendingForm)
            {
                sourceRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out sourceColorIndexFront);
                sourceRow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).TryGetInternalBuffer(out sourceColorIndexRear);
                sourceRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out sourceNeedleActionFront);
                sourceRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out sourceNeedleActionRear);
                sourceRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).TryGetInternalBuffer(out sourceSymbolId);
                sourceRow.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).TryGetInternalBuffer(out sourceKeKey);
                sourceRow.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).TryGetInternalBuffer(out sourceKeOffsetX);
                sourceRow.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).TryGetInternalBuffer(out sourceKeOffsetY);
                sourceRow.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).TryGetInternalBuffer(out sourceJacquardKey);
            }
            else
            {
                sourceRow.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).TryGetInternalBuffer(out sourceTransparency);
                sourceRow.GetOrDefault<INeedleDataFormBorderColorKey>(NeedleDataKind.FormBorderColorKey).TryGetInternalBuffer(out sourceFormBorderColorKey);
                sourceRow.GetOrDefault<INeedleDataFormMarkKey>(NeedleDataKind.FormMarkKey).TryGetInternalBuffer(out sourceFormMarkKey);
            }

            // The form-flags lengths bound every buffer in the copy loop.
            int srcLength = sourceFormFlags.Length;
            int destLength = destRowFormFlags.Length;

            int localSourceNeedle = srcNeedle;
            int localDestNeedle = destNeedle;

            // Source and destination advance together, so a skipped position still uses up one
            // step of the count.
            while (localSourceNeedle < srcNeedle + countNeedle)
            {
                // A negative or out-of-range source or destination skips that needle, so ranges
                // that start before column 0 lose only their outside part.
                if (localSourceNeedle >= 0 && localDestNeedle >= 0 && localSourceNeedle < srcLength && localDestNeedle < destLength)
                {
                    destRowFormFlags[localDestNeedle] = sourceFormFlags[localSourceNeedle];
                    destRowFormModuleKey[localDestNeedle] = sourceFormModuleKeys[localSourceNeedle];

                    if (stateIsPendingForm)
                    {
                        destRowColorIndexFront[localDestNeedle] = sourceColorIndexFront[localSourceNeedle];
                        destRowColorIndexRear[localDestNeedle] = sourceColorIndexRear[localSourceNeedle];
                        destRowNeedleActionFront[localDestNeedle] = sourceNeedleActionFront[localSourceNeedle];
                        destRowNeedleActionRear[localDestNeedle] = sourceNeedleActionRear[localSourceNeedle];
                        destRowSymbolId[localDestNeedle] = sourceSymbolId[localSourceNeedle];
                        destRowKeKey[localDestNeedle] = sourceKeKey[localSourceNeedle];
                        destRowKeOffsetX[localDestNeedle] = sourceKeOffsetX[localSourceNeedle];
                        destRowKeOffsetY[localDestNeedle] = sourceKeOffsetY[localSourceNeedle];
                        destRowJacquardKey[localDestNeedle] = sourceJacquardKey[localSourceNeedle];
                    }
                    else
                    {
                        destRowTransparency[localDestNeedle] = sourceTransparency[localSourceNeedle];
                        destRowFormBorderColorKey[localDestNeedle] = sourceFormBorderColorKey[localSourceNeedle];
                        destRowFormMarkKey[localDestNeedle] = sourceFormMarkKey[localSourceNeedle];
                    }

                }
                localSourceNeedle++;
                localDestNeedle++;
            }

            // Writing the buffers back applies the copy to destRow; only the group that was
            // fetched is set.
            destRow.Set(NeedleDataKind.FormFlags, destRowFormFlags);
            destRow.Set(NeedleDataKind.FormModuleKey, destRowFormModuleKey);

            if (stateIsPendingForm)
            {
                destRow.Set(NeedleDataKind.ColorIndexFront, destRowColorIndexFront);
                destRow.Set(NeedleDataKind.ColorIndexRear, destRowColorIndexRear);
                destRow.Set(NeedleDataKind.NeedleActionFront, destRowNeedleActionFront);
                destRow.Set(NeedleDataKind.NeedleActionRear, destRowNeedleActionRear);
                destRow.Set(NeedleDataKind.SymbolId, destRowSymbolId);
                destRow.Set(NeedleDataKind.KeKey, destRowKeKey);
                destRow.Set(NeedleDataKind.KeOffsetX, destRowKeOffsetX);
                destRow.Set(NeedleDataKind.KeOffsetY, destRowKeOffsetY);
                destRow.Set(NeedleDataKind.JacquardKey, destRowJacquardKey);
            }
            else
            {
                destRow.Set(NeedleDataKind.Transparency, destRowTransparency);
                destRow.Set(NeedleDataKind.FormBorderColorKey, destRowFormBorderColorKey);
                destRow.Set(NeedleDataKind.FormMarkKey, destRowFormMarkKey);
            }
        }

        /// <summary>
        /// Clears the left, right, top and bottom shape-line keys at every needle of every row in
        /// the state; used only after jags are built for a pending form.
        /// </summary>
        private void RemoveShapeEdgeNeedleData(IStateDataBase state)
        {
            foreach (var row in state.Rows)
            {
                INeedleDataShapeLineKeyLeftRw destRowShapeLineLeft = row.GetOrDefault<INeedleDataShapeLineKeyLeft>(NeedleDataKind.ShapeLineKeyLeft).GetWriteable();
                INeedleDataShapeLineKeyRightRw destRowShapeLineRight = row.GetOrDefault<INeedleDataShapeLineKeyRight>(NeedleDataKind.ShapeLineKeyRight).GetWriteable();
                INeedleDataShapeLineKeyTopRw destRowShapeLineTop = row.GetOrDefault<INeedleDataShapeLineKeyTop>(NeedleDataKind.ShapeLineKeyTop).GetWriteable();
                INeedleDataShapeLineKeyBottomRw destRowShapeLineBottom = row.GetOrDefault<INeedleDataShapeLineKeyBottom>(NeedleDataKind.ShapeLineKeyBottom).GetWriteable();

                // The left buffer's length is used for all four buffers.
                for (int x = 0; x < destRowShapeLineLeft.Length; x++)
                {
                    destRowShapeLineLeft[x] = Key16.Empty;
                    destRowShapeLineRight[x] = Key16.Empty;
                    destRowShapeLineTop[x] = Key16.Empty;
                    destRowShapeLineBottom[x] = Key16.Empty;
                }

                // The cleared buffers take effect only once they are set back on the row.
                row.Set(NeedleDataKind.ShapeLineKeyLeft, destRowShapeLineLeft);
                row.Set(NeedleDataKind.ShapeLineKeyRight, destRowShapeLineRight);
                row.Set(NeedleDataKind.ShapeLineKeyTop, destRowShapeLineTop);
                row.Set(NeedleDataKind.ShapeLineKeyBottom, destRowShapeLineBottom);

            }
        }

        /// <summary>
        /// Scans the given row's form flags from leftPos to rightPos. It returns true at the first
        /// needle that passes the test, and false otherwise.
        /// </summary>
        private static bool IsDockingExistingInNextRowInsideSpan(IRowData row, int leftPos, int rightPos)
        {
            // Indexed with the caller's span bounds, which come from the current row.
            row.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).TryGetInternalBuffer(out FormFlags[] nextRowFormFlags);
            for (int xPos = leftPos; xPos <= rightPos; xPos++)
            {
                if (false /* other version: ((nextRowFormFlags[xPos] & FormFlags.NarrowingToLeft) != 0) || ((nextRowFormFlags[xPos]) & FormFlags.NarrowingToRight) != 0 */)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Inclusive overlap test: [3..10] and [10..12] overlap at 10, while [3..10] and [11..12]
        /// do not.
        /// </summary>
        private static bool IsOverlappingOfSpans(PhxSpan<int> firstSpan, PhxSpan<int> secondSpan)
        {
            // The later start and the earlier end bound the shared range; the spans overlap only
            // if start is not past end.
            long start = Math.Max(firstSpan.Start, secondSpan.Start);
            long end = Math.Min(firstSpan.Start + firstSpan.Count - 1, secondSpan.Start + secondSpan.Count - 1);

            if (start > end)
            {
                return false; // no overlap
            }

            return true;
        }

        /// <summary>
        /// Returns the first span in list order that overlaps sourceSpan, or Empty when none does;
        /// callers compare the result with Empty.
        /// </summary>
        private static PhxSpan<int> GetOverlappingSpan(PhxSpan<int> sourceSpan, IList<PhxSpan<int>> searchSpans)
        {
            foreach (var searchSpan in searchSpans)
            {
                if (IsOverlappingOfSpans(sourceSpan, searchSpan))
                {
                    return searchSpan;
                }
            }
            // Empty signals that no stored region overlaps the span.
            return PhxSpan<int>.Empty;
        }

        /// <summary>
        /// Adds needle columns at the left edge and after the last needle, then fills the new
        /// columns in every row. They get InsideForm transparency, default colours and the actions
        /// from GetNeedleAction.
        /// </summary>
        private static void InsertColumns(IStateDataBase state, int addionalColumnsLeft, int addionalColumnsRight, bool is1x1, bool isKw)
        {
            // Kw patterns round odd counts up to even, for example 3 becomes 4, so the left insert
            // shifts columns by an even amount.
            if (isKw)
            {
                if (addionalColumnsLeft % 2 != 0)
                {
                    addionalColumnsLeft++;
                }
                if (addionalColumnsRight % 2 != 0)
                {
                    addionalColumnsRight++;
                }
            }

            // Left columns go in at needle 0, which moves every existing column right by the
            // count.
            int needlePos = 0;
            if (addionalColumnsLeft != 0)
            {
                // Skipped when no left columns are needed.
                state.InsertNeedles(needlePos, addionalColumnsLeft, false, false, false);
            }
            if (addionalColumnsRight != 0)
            {
                // NrOfNeedles is read after the left insert, so this position already includes the
                // new left columns.
                needlePos = state.NrOfNeedles - 1;
                state.InsertNeedles(needlePos, addionalColumnsRight, true, false, false);
            }

            // Every row is initialised, whatever its layer; the layer only affects the chosen
            // needle actions.
            foreach (var row in state.Rows)
            {
                KwLayer layerOfRow = KwLayer.L0;
                if (isKw)
                {
                    IControlDataKwLayer kwRowControl = row.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer);
                    if (kwRowControl.KnittingLayer != null)
                    {
                        if (kwRowControl.KnittingLayer == KwLayer.L1)
                        {
                            layerOfRow = KwLayer.L1;
                        }
                    }
                }

                INeedleDataColorIndexFrontRw colorIndexFront = row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
                INeedleDataColorIndexRearRw colorIndexRear = row.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
                INeedleDataNeedleActionFrontRw needleActionFront = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                INeedleDataNeedleActionRearRw needleActionRear = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
                INeedleDataTransparencyRw transparency = row.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).GetWriteable();
                // The new left columns occupy indices 0 to count-1.
                if (addionalColumnsLeft != 0)
                {
                    for (int x = 0; x < addionalColumnsLeft; x++)
                    {
                        var colorInfo = GetNeedleAction(state, x, isKw, is1x1, layerOfRow);
                        needleActionFront[x] = colorInfo.Item1;
                        needleActionRear[x] = colorInfo.Item2;
                        transparency[x] = NeedleTransparency.InsideForm;
                        colorIndexFront[x] = state.DefaultNeedleData.DefaultColorIndexFrontValue;
                        colorIndexRear[x] = state.DefaultNeedleData.DefaultColorIndexRearValue;
                    }
                }
                if (addionalColumnsRight != 0)
                {
                    // The new right columns are the last count columns, counted back from the
                    // final needle.
                    for (int x = state.NrOfNeedles - 1; x > state.NrOfNeedles - 1 - addionalColumnsRight; x--)
                    {
                        var colorInfo = GetNeedleAction(state, x, isKw, is1x1, layerOfRow);
                        needleActionFront[x] = colorInfo.Item1;
                        needleActionRear[x] = colorInfo.Item2;
                        transparency[x] = NeedleTransparency.InsideForm;
                        colorIndexFront[x] = state.DefaultNeedleData.DefaultColorIndexFrontValue;
                        colorIndexRear[x] = state.DefaultNeedleData.DefaultColorIndexRearValue;
                    }
                }

                // The updated buffers are set back on the row so the initial values take effect.
                row.Set(NeedleDataKind.Transparency, transparency);
                row.Set(NeedleDataKind.ColorIndexFront, colorIndexFront);
                row.Set(NeedleDataKind.ColorIndexRear, colorIndexRear);
                row.Set(NeedleDataKind.NeedleActionFront, needleActionFront);
                row.Set(NeedleDataKind.NeedleActionRear, needleActionRear);
            }
        }

        /// <summary>
        /// Returns the front and rear needle action for a gap or inserted column. Outside Kw it
        /// returns the state's default actions for any column when not 1x1, and for even columns in
        /// 1x1. Every other combination, including all Kw cases, ends at the Undefined pair.
        /// Example: not Kw, 1x1, column 4 gives the defaults; column 5 gives Undefined.
        /// </summary>
        private static Tuple<NeedleActionId, NeedleActionId> GetNeedleAction(IStateDataBase state, int column, bool isKw, bool is1x1, KwLayer kwLayerOfRow)
        {
            // In Kw the branches by layer and column parity return nothing, so control always
            // reaches the Undefined pair at the end.
            if (isKw)
            {
                if (is1x1)
                {
                    if (kwLayerOfRow == KwLayer.L0)
                    {
                        if (column % 2 != 0)
                        {
                            // other version: return new Tuple<NeedleActionId, NeedleActionId>(NeedleActionId.Right, NeedleActionId.Left);
                        }
                        else
                        {
                            // other version: return new Tuple<NeedleActionId, NeedleActionId>(NeedleActionId.Float, NeedleActionId.Left);
                        }
                    }
                    else
                    {
                        if (column % 2 != 0)
                        {
                            // other version: return new Tuple<NeedleActionId, NeedleActionId>(NeedleActionId.Left, NeedleActionId.Xfer);
                        }
                        else
                        {
                            // other version: return new Tuple<NeedleActionId, NeedleActionId>(NeedleActionId.Left, NeedleActionId.Right);
                        }
                    }

                }
            }
            else
            {
                // Column parity matters only in 1x1; odd columns fall through to Undefined.
                if (is1x1)
                {
                    if (column % 2 != 0)
                    {
                        // other version: return new Tuple<NeedleActionId, NeedleActionId>(NeedleActionId.Left, NeedleActionId.Left);
                    }
                    else
                    {
                        return new Tuple<NeedleActionId, NeedleActionId>(state.DefaultNeedleData.DefaultNeedleActionFrontValue, state.DefaultNeedleData.DefaultNeedleActionRearValue);
                    }
                }
                else
                {
                    return new Tuple<NeedleActionId, NeedleActionId>(state.DefaultNeedleData.DefaultNeedleActionFrontValue, state.DefaultNeedleData.DefaultNeedleActionRearValue);
                }
            }
            // Result for every combination that did not return the defaults above.
            return new Tuple<NeedleActionId, NeedleActionId>(NeedleActionId.Undefined, NeedleActionId.Undefined);
        }
    }
}
