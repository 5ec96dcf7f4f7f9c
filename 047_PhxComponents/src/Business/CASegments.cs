/*
 * Splits the repeat row of a colour arrangement state into typed needle segments, classifies its
 * needle columns, and works out how many design rows are needed before the start. Init must run
 * first: it stores the element and its state, builds the segment list from the repeat row's
 * symbols, caches column spans and per-needle flag arrays, and then sets NumberDesignRowsForStart
 * from the design rows. The remove, duplicate, insert, copy and move operations change the needles
 * of every state row through the state object and then rebuild the segment list with InitSegments.
 * The cached column information and the design-row count are recomputed only by Init.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Business
{
    /// <summary>
    /// Segment handling for one colour arrangement. Every public method reads caState, so Init must
    /// be called before any of them.
    /// </summary>
    internal class CASegments : ICASegments
    {
        /// <summary>
        /// Filled only by EvaluateSegmentsByRepeatRowData. Every rebuild replaces its contents with
        /// new CASegment objects, so segment references obtained before an edit may no longer be
        /// found in it.
        /// </summary>
        private readonly List<CASegment> segments = new List<CASegment>();

        /// <summary>
        /// Both fields are set in Init and read by nearly every method, so before Init they are
        /// null.
        /// </summary>
        private IColorArrangementData colorArrangeElement;
        private IColorArrangementStateData caState;
        /// <summary>
        /// The needle data kinds that CopySegment copies from the source needles to the newly
        /// inserted ones in each row. Any other kind at the new needles keeps whatever
        /// InsertNeedles gave it.
        /// </summary>
        private readonly NeedleDataKind[] copyKinds = new[]
        {
            NeedleDataKind.SymbolId,
            NeedleDataKind.NeedleActionFront,
            NeedleDataKind.NeedleActionRear,
            NeedleDataKind.ColorIndexFront,
            NeedleDataKind.ColorIndexRear,
            // NeedleDataKind.NeedleCyclicState, (other version)
            // NeedleDataKind.NeedleShiftCam, (other version)
            // NeedleDataKind.NeedleUserLabel (other version)
        };

        /// <summary>
        /// Result of GetColumnIndexes, stored by UpdateColumnInfos. The Get*ColumnIndexes methods
        /// return these arrays themselves, so callers share them and see no change after later
        /// edits.
        /// </summary>
        private (int[] shapeColumnIndexes, int[] referenceColumnIndexes, int[] repeatColumnIndexes,
            PhxSpan<int>[] colorColumnIndexes, PhxSpan<int>[] patternBorderIndexes) cachedColumnInfo;

        /// <summary>
        /// Per-needle flags expanded from cachedColumnInfo, each of length NrOfNeedles as it was at
        /// the last Init.
        /// </summary>
        private bool[] colorColumnInfo;
        private bool[] patternBorderInfo;
        private bool[] referenceColumnInfo;
        private bool[] shapeColumnInfo;
        private bool[] repeatColumnInfo;

        /// <summary>
        /// The order is required: InitSegments reads caState, and EvaluateDesignRowCnt reads
        /// Segments, so the state must be set first and the segments built before the count is
        /// taken.
        /// </summary>
        public void Init(IColorArrangementData ca)
        {
            colorArrangeElement = ca;
            caState = ca.StateData;
            InitSegments();
            UpdateColumnInfos();
            EvaluateDesignRowCnt();
        }

        /// <summary>
        /// Clearing first ensures that a state without a repeat row, or whose repeat row does not
        /// start with CA_StateFromDesign, ends up with an empty list.
        /// </summary>
        private void InitSegments()
        {
            segments.Clear();

            // Find repeat row
            var repeatDataSource = caState.Rows.FirstOrDefault(a => a.IsRepeatRow());
            // Only the first repeat row is used. Without one there are no segments.
            if (repeatDataSource == null)
            {
                return;
            }
            //Parse repeat data for segments

            var symbolRw = repeatDataSource
                .GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);
            symbolRw.TryGetInternalBuffer(out var symbols);

            // The repeat row's symbol buffer is used directly as the source of segment boundaries.
            EvaluateSegmentsByRepeatRowData(symbols);
        }

        /// <summary>
        /// Computes NumberDesignRowsForStart as the largest per-colour-segment row count found in
        /// the design rows. The value is reset to 0 first, so each early return leaves it at 0.
        /// </summary>
        private void EvaluateDesignRowCnt()
        {
            colorArrangeElement.NumberDesignRowsForStart = 0;
            // Design rows are every state row that is not a repeat, search or alternative excess
            // width row.
            var relevantCaStateRows = caState.Rows.Where(a =>
                !a.IsRepeatRow() &&
                !a.IsSearchRow() &&
                !a.IsAlternativeExcessWidthRow()).ToList();

            if (!relevantCaStateRows.Any())
            {
                return;
            }

            // Relies on Segments being current, which Init ensures by calling InitSegments first.
            var repeatSegment = Segments.FirstOrDefault(a => a.CaSegmentKind == CaSegmentKind.RepeatSegment);
            var colorSegments = Segments.Where(a => a.CaSegmentKind == CaSegmentKind.ColorSegment).ToList();

            if (repeatSegment == null && !colorSegments.Any())
            {
                return;
            }

            // Copies the symbol ids and front colour indexes of each design row into arrays of
            // NrOfNeedles, so the scans below index plain arrays.
            var cntDesignRows = relevantCaStateRows.Count;
            var nrOfNeedles = caState.NrOfNeedles;
            var symbolsPerRow = new SymbolId[cntDesignRows][];
            var colorIndexesPerRow = new Key16[cntDesignRows][];
            var iRow = 0;
            foreach (var row in relevantCaStateRows)
            {
                symbolsPerRow[iRow] = new SymbolId[nrOfNeedles];
                var needleDataSymbolId = row
                    .GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
                // Each direct buffer is opened, copied for its own full length, and closed again
                // with CloseDirectData(true).
                Array.Copy(needleDataSymbolId.OpenDirectData(), 0, symbolsPerRow[iRow], 0,
                    needleDataSymbolId.OpenDirectData().Length);
                needleDataSymbolId.CloseDirectData(true);

                colorIndexesPerRow[iRow] = new Key16[nrOfNeedles];
                var needleDataColorIndexFront = row
                    .GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront)
                    .GetWriteable();
                Array.Copy(needleDataColorIndexFront.OpenDirectData(), 0, colorIndexesPerRow[iRow], 0,
                    needleDataColorIndexFront.OpenDirectData().Length);
                needleDataColorIndexFront.CloseDirectData(true);

                iRow++;
            }

            // probably invalid segment
            if (repeatSegment != null)
            {
                // If any design row has ReferenceSame at the repeat segment's start needle
                // together with a non-zero front colour key, evaluation stops and the count stays
                // 0.
                for (iRow = 0; iRow < cntDesignRows; iRow++)
                {
                    if (symbolsPerRow[iRow][repeatSegment.StartPosition] == SymbolId.ReferenceSame &&
                        colorIndexesPerRow[iRow][repeatSegment.StartPosition].Key != 0)
                    {
                        return;
                    }
                }
            }

            // Three running values per colour segment, indexed by that segment's position in
            // colorSegments: direct row counts, buffer-row totals and pattern-border totals.
            var maxRequiredDesignRowCnt = 0;
            var maxDesignRowsPerSegmentOfWorkerKnitting = new int[colorSegments.Count];
            var maxDesignRowsPerSegmentOfWorkerKnittingForEcoMode = new int[colorSegments.Count];
            var maxDesignRowsPerSegmentOfWorkerKnittingForEcoModeAlternative = new int[colorSegments.Count];

            for (iRow = 0; iRow < cntDesignRows; iRow++)
            {
                // segment is incremented for every colour segment, including skipped CA_1_EMPTY
                // ones, so it stays aligned with the three arrays.
                var segment = 0;
                foreach (var caSegment in colorSegments)
                {
                    // Reads the design row's symbol in the column of the colour segment's first
                    // needle, which is its CA_SetColorNumber needle.
                    var symbolInPos = symbolsPerRow[iRow][caSegment.StartPosition];

                    // ignore CA_1_EMPTY in these rows
                    if (symbolInPos == SymbolId.CA_1_EMPTY)
                    {
                        segment++;
                        continue;
                    }

                    // designRowsPerSymbol uses 0 for no match. The other three use -1 because 0 is
                    // a valid offset for them.
                    var designRowsPerSymbol = 0;
                    var ecoModeDesignRows = -1;
                    var ecoModeDesignRowsBufferRows = -1;
                    var ecoModeDesignRowsPatternBoarder = -1;

                    // Each of the ranges 3000–3999, 5000–5999, 6000–6999, 7000–7999, 9000–9999 and
                    // 10000–10999 yields the symbol value minus the range base, e.g. 3004 gives 4.
                    // A value equal to the base gives 0 and therefore counts as no direct value.
                    if ((ushort)symbolInPos >= 3000 && (ushort)symbolInPos <= 3999)
                    {
                        designRowsPerSymbol = (ushort)symbolInPos - 3000;
                    }
                    else if ((ushort)symbolInPos >= 5000 && (ushort)symbolInPos <= 5999)
                    {
                        designRowsPerSymbol = (ushort)symbolInPos - 5000;
                    }
                    else if ((ushort)symbolInPos >= 6000 && (ushort)symbolInPos <= 6999)
                    {
                        designRowsPerSymbol = (ushort)symbolInPos - 6000;
                    }
                    else if ((ushort)symbolInPos >= 7000 && (ushort)symbolInPos <= 7999)
                    {
                        designRowsPerSymbol = (ushort)symbolInPos - 7000;
                    }
                    else if ((ushort)symbolInPos >= 9000 && (ushort)symbolInPos <= 9999)
                    {
                        designRowsPerSymbol = (ushort)symbolInPos - 9000;
                    }
                    else if ((ushort)symbolInPos >= 10000 && (ushort)symbolInPos <= 10999)
                    {
                        designRowsPerSymbol = (ushort)symbolInPos - 10000;
                    }
                    else if ((ushort)symbolInPos >= 8000 && (ushort)symbolInPos <= 8002) // last is reserved for other 
                    {
                        // The 8000–8002 range, and below it the 8030–8032 range, give an offset of
                        // 0 to 2 into ecoModeDesignRows.
                        var searchEcoMode = (ushort)symbolInPos - 8000;
                        ecoModeDesignRows = searchEcoMode;
                    }
                    else if ((ushort)symbolInPos >= 8010 && (ushort)symbolInPos <= 8013) // last is reserved for other 
                    {
                        // Offset 0 to 3 from 8010. ColorSelectSearchMovementBufferRow is forced to
                        // 2 whatever its numeric value. The 8040 branch below does the same with
                        // its Alternative symbol.
                        var searchEcoMode = symbolInPos == SymbolId.ColorSelectSearchMovementBufferRow
                            ? 2
                            : (ushort)symbolInPos - 8010;
                        ecoModeDesignRowsBufferRows = searchEcoMode;
                    }
                    else if ((ushort)symbolInPos >= 8020 && (ushort)symbolInPos <= 8023) // last is reserved for other 
                    {
                        // The same offset rule for pattern-border values from 8020, with
                        // ColorSelectSearchMovementPatternBoarder forced to 2. The 8050 branch
                        // below follows the same pattern.
                        var searchPb = symbolInPos == SymbolId.ColorSelectSearchMovementPatternBoarder
                            ? 2
                            : (ushort)symbolInPos - 8020;
                        ecoModeDesignRowsPatternBoarder = searchPb;
                    }
                    else if ((ushort)symbolInPos >= 8030 && (ushort)symbolInPos <= 8032) // last is reserved for other 
                    {
                        var searchEcoMode = (ushort)symbolInPos - 8030;
                        ecoModeDesignRows = searchEcoMode;
                    }
                    else if ((ushort)symbolInPos >= 8040 && (ushort)symbolInPos <= 8043) // last is reserved for other 
                    {
                        var searchEcoMode = symbolInPos == SymbolId.ColorSelectSearchMovementBufferRowAlternative
                            ? 2
                            : (ushort)symbolInPos - 8040;
                        ecoModeDesignRowsBufferRows = searchEcoMode;
                    }
                    else if ((ushort)symbolInPos >= 8050 && (ushort)symbolInPos <= 8053) // last is reserved for other 
                    {
                        var searchPb = symbolInPos == SymbolId.ColorSelectSearchMovementPatternBoarderAlternative
                            ? 2
                            : (ushort)symbolInPos - 8050;
                        ecoModeDesignRowsPatternBoarder = searchPb;
                    }

                    // The branches above are exclusive, so at most one value is set per symbol. A
                    // direct count is combined by maximum, while the other three are summed over
                    // rows.
                    if (designRowsPerSymbol > 0)
                    {
                        maxDesignRowsPerSegmentOfWorkerKnitting[segment] =
                            Math.Max(maxDesignRowsPerSegmentOfWorkerKnitting[segment], designRowsPerSymbol);
                    }
                    else if (ecoModeDesignRows >= 0)
                    {
                        // If the repeat segment's start symbol in this row lies in 2701–2799, it
                        // scales the offset by value minus 2700, e.g. 2703 gives 3. Otherwise the
                        // factor is 1.
                        var colorPerPositionMultiplier = 1;
                        if (repeatSegment != null &&
                            (ushort)symbolsPerRow[iRow][repeatSegment.StartPosition] >= 2701 &&
                            (ushort)symbolsPerRow[iRow][repeatSegment.StartPosition] <= 2799)
                        {
                            colorPerPositionMultiplier =
                                (ushort)((ushort)symbolsPerRow[iRow][repeatSegment.StartPosition] - 2700);
                        }

                        // This adds to the running value rather than taking a maximum, with a
                        // floor of 1. For example, two rows with 8002 and factor 3 give 0+6=6 and
                        // then 6+6=12. An 8000 symbol alone still gives 1. A direct count from an
                        // earlier row is part of the base the sum builds on.
                        maxDesignRowsPerSegmentOfWorkerKnitting[segment] =
                            Math.Max(
                                maxDesignRowsPerSegmentOfWorkerKnitting[segment] + ecoModeDesignRows *
                                colorPerPositionMultiplier, 1);
                    }
                    else if (ecoModeDesignRowsBufferRows >= 0)
                    {
                        var colorPerPositionMultiplier = 1;
                        if (repeatSegment != null &&
                            (ushort)symbolsPerRow[iRow][repeatSegment.StartPosition] >= 2701 &&
                            (ushort)symbolsPerRow[iRow][repeatSegment.StartPosition] <= 2799)
                        {
                            colorPerPositionMultiplier =
                                (ushort)((ushort)symbolsPerRow[iRow][repeatSegment.StartPosition] - 2700);
                        }

                        // Buffer-row totals add up the same way but have a floor of 2, so any
                        // matching symbol yields at least 2.
                        maxDesignRowsPerSegmentOfWorkerKnittingForEcoMode[segment] =
                            Math.Max(
                                maxDesignRowsPerSegmentOfWorkerKnittingForEcoMode[segment] +
                                ecoModeDesignRowsBufferRows *
                                colorPerPositionMultiplier, 2);
                    }
                    else if (ecoModeDesignRowsPatternBoarder >= 0)
                    {
                        var colorPerPositionMultiplier = 1;
                        if (repeatSegment != null &&
                            (ushort)symbolsPerRow[iRow][repeatSegment.StartPosition] >= 2701 &&
                            (ushort)symbolsPerRow[iRow][repeatSegment.StartPosition] <= 2799)
                        {
                            colorPerPositionMultiplier =
                                (ushort)((ushort)symbolsPerRow[iRow][repeatSegment.StartPosition] - 2700);
                        }

                        // Pattern-border totals also have a floor of 2 and are kept apart from the
                        // buffer-row totals until they are combined below.
                        maxDesignRowsPerSegmentOfWorkerKnittingForEcoModeAlternative[segment] =
                            Math.Max(
                                maxDesignRowsPerSegmentOfWorkerKnittingForEcoModeAlternative[segment] +
                                ecoModeDesignRowsPatternBoarder *
                                colorPerPositionMultiplier, 2);
                    }

                    segment++;
                }
            }

            // Only when the state is IsStateKw are the larger buffer-row and pattern-border totals
            // folded into each segment's row count. Otherwise those totals are ignored. The result
            // is the maximum over all colour segments.
            for (var i = 0; i < colorSegments.Count; i++)
            {
                if (colorArrangeElement.StateData.IsStateKw)
                {
                    var recurringDatarows =
                        Math.Max(maxDesignRowsPerSegmentOfWorkerKnittingForEcoMode[i],
                            maxDesignRowsPerSegmentOfWorkerKnittingForEcoModeAlternative[i]);
                    maxDesignRowsPerSegmentOfWorkerKnitting[i] =
                        Math.Max(maxDesignRowsPerSegmentOfWorkerKnitting[i], recurringDatarows);
                }

                maxRequiredDesignRowCnt = Math.Max(maxRequiredDesignRowCnt,
                    maxDesignRowsPerSegmentOfWorkerKnitting[i]);
            }


            // Only a positive maximum is written. Otherwise the reset to 0 from the top of the
            // method stands.
            if (maxRequiredDesignRowCnt > 0 && colorArrangeElement != null)
            {
                colorArrangeElement.NumberDesignRowsForStart = (ushort)maxRequiredDesignRowCnt;
            }
        }

        /// <summary>
        /// A single pass that turns symbol changes into segment boundaries. A symbol may choose a
        /// new kind and set write. When write is set, the open segment ends just before this
        /// needle, and a new segment of that kind starts at this needle with Count 1, so each
        /// segment begins at the marker that opened it. Needles that set no write extend the open
        /// segment.
        /// </summary>
        public void EvaluateSegmentsByRepeatRowData(SymbolId[] symbolIds)
        {
            // Only do this for color arrangement
            if (symbolIds[0] != SymbolId.CA_StateFromDesign)
            {
                return;
            }

            segments.Clear();

            var i = 0;

            // Placeholder segment that the leading CA_StateFromDesign closes at needle 0. It is
            // dropped if its count is not positive. Because it also takes a Number, the numbers of
            // listed segments need not start at 0.
            var currentSegment = new CASegment
            {CaSegmentKind = CaSegmentKind.Undefined, Number = i++};
            var write = false;
            var lastSymbOnRow = SymbolId.None;
            var kind = CaSegmentKind.Undefined;
            var colorSegmentStartPosition = -1;
            for (var needleIndex = 0; needleIndex < symbolIds.Length; needleIndex++)
            {
                switch (symbolIds[needleIndex])
                {
                    // Each of the four separator symbols opens a one-needle-start border segment
                    // and clears colorSegmentStartPosition, so empty or letter symbols after it
                    // open an invalid segment.
                    case SymbolId.CA_1_PatternSeparatorKw:
                        kind = CaSegmentKind.KnitAreaBorderSegment;
                        colorSegmentStartPosition = -1;
                        write = true;
                        break;
                    case SymbolId.CA_1_PatternSeparatorKwFixed:
                        kind = CaSegmentKind.KnitAreaBorderSegment;
                        colorSegmentStartPosition = -1;
                        write = true;
                        break;
                    case SymbolId.CA_1_PatternSeparatorKnl:
                        kind = CaSegmentKind.KnitAreaBorderSegment;
                        colorSegmentStartPosition = -1;
                        write = true;
                        break;
                    case SymbolId.CA_1_PatternSeparatorKnlFixed:
                        kind = CaSegmentKind.KnitAreaBorderSegment;
                        colorSegmentStartPosition = -1;
                        write = true;
                        break;
                    // Remembers where the colour segment starts. The CA_1_EMPTY and letter symbols
                    // that follow then stay inside it without a boundary.
                    case SymbolId.CA_SetColorNumber:
                        kind = CaSegmentKind.ColorSegment;
                        colorSegmentStartPosition = needleIndex;
                        write = true;
                        break;
                    case SymbolId.CA_1_EMPTY:
                        // Outside a colour segment, the first empty symbol opens an invalid
                        // segment. Further ones extend it because kind is already InvalidSegment.
                        if (kind != CaSegmentKind.InvalidSegment && colorSegmentStartPosition == -1)
                        {
                            kind = CaSegmentKind.InvalidSegment;
                            write = true;
                        }

                        break;
                    case SymbolId.CA_1_A:
                    case SymbolId.CA_1_B:
                    case SymbolId.CA_1_C:
                    case SymbolId.CA_1_L:
                    case SymbolId.CA_1_M1:
                    case SymbolId.CA_1_R:
                    case SymbolId.CA_1_Y:
                    case SymbolId.CA_1_YY:
                    case SymbolId.CA_1_Z:
                    case SymbolId.CA_1_ZZ:
                    case SymbolId.CA_1_K:
                    case SymbolId.ColorSelectSearch:
                    case SymbolId.ColorSelectSearchA:
                        // Letter and search symbols follow the same rule as CA_1_EMPTY: allowed
                        // inside a colour segment, and invalid outside one.
                        if (kind != CaSegmentKind.InvalidSegment && colorSegmentStartPosition == -1)
                        {
                            kind = CaSegmentKind.InvalidSegment;
                            write = true;
                        }

                        break;
                    case SymbolId.ModeCharacterAreaColor:
                    case SymbolId.ModeCharacterAreaJac:
                        // Opens a new pattern border segment only when the symbol differs from the
                        // previous needle's. A run of one mode symbol is therefore one segment,
                        // while a switch from Color to Jac starts another.
                        if (lastSymbOnRow != symbolIds[needleIndex])
                        {
                            kind = CaSegmentKind.PatternBorderSegment;
                            colorSegmentStartPosition = -1;
                            write = true;
                        }

                        break;
                    case SymbolId.CA_1_Repeat:
                        kind = CaSegmentKind.RepeatSegment;
                        write = true;
                        break;
                    case SymbolId.CA_StateFromDesign:
                        kind = CaSegmentKind.Undefined;
                        write = true;
                        break;
                    default:
                        // Any other symbol opens an invalid segment unless one is already open,
                        // and this applies inside colour segments too.
                        if (kind != CaSegmentKind.InvalidSegment)
                        {
                            kind = CaSegmentKind.InvalidSegment;
                            write = true;
                        }

                        break;
                }

                if (write)
                {
                    write = false;
                    // Count is the distance from the open segment's start to this needle, e.g.
                    // start 3 and needle 7 give 4.
                    currentSegment.Count = needleIndex - currentSegment.StartPosition;
                    // A colour segment holding only its CA_SetColorNumber needle has no colour
                    // columns, e.g. when a separator follows directly, so it is marked invalid.
                    if (currentSegment.CaSegmentKind == CaSegmentKind.ColorSegment && currentSegment.Count == 1)
                    {
                        currentSegment.CaSegmentKind = CaSegmentKind.InvalidSegment;
                    }

                    // Only the placeholder can have a count below 1 here, since every later
                    // segment starts at an earlier needle.
                    if (currentSegment.Count > 0) segments.Add(currentSegment);
                    currentSegment = new CASegment
                    {
                        CaSegmentKind = kind,
                        StartPosition = needleIndex,
                        Count = 1,
                        Number = i++
                    };
                }

                // Kept for the mode-symbol case, which compares each needle with its left
                // neighbour.
                lastSymbOnRow = symbolIds[needleIndex];
            }

            // The last open segment runs to the end of the array and is always added, with the
            // same single-needle colour rule applied.
            currentSegment.Count = symbolIds.Length - currentSegment.StartPosition;
            if (currentSegment.CaSegmentKind == CaSegmentKind.ColorSegment && currentSegment.Count == 1)
            {
                currentSegment.CaSegmentKind = CaSegmentKind.InvalidSegment;
            }

            segments.Add(currentSegment);
        }

        public IReadOnlyList<ICASegment> Segments => segments;

        /// <summary>
        /// If no segment covers the position, null is passed on, and RemoveSegment reports Failed
        /// because null is not in the list.
        /// </summary>
        public CASegmentsRemoveStatus RemoveSegmentAtNeedlePosition(int needlePosition)
        {
            var segmentToRemove = GetSegmentAtNeedlePosition(needlePosition);
            return RemoveSegment(segmentToRemove);
        }

        /// <summary>
        /// The segment must be contained in the current list, which is rebuilt after every edit.
        /// Its needle range is removed from all state rows, and then the segments are rebuilt. The
        /// column caches are not rebuilt.
        /// </summary>
        public CASegmentsRemoveStatus RemoveSegment(ICASegment segment)
        {
            if (!segments.Contains(segment as CASegment))
            {
                return CASegmentsRemoveStatus.Failed;
            }

            caState.RemoveNeedles(segment.StartPosition, segment.Count);
            InitSegments();
            return CASegmentsRemoveStatus.Success;
        }

        public CASegmentsRemoveStatus RemoveSegment(int segmentIndex)
        {
            // Looks up the segment by its Number, not by its list position. That is why a missing
            // number reports InvalidIndex.
            var segmentToRemove = Segments.FirstOrDefault(a => a.Number == segmentIndex);
            if (segmentToRemove == null)
            {
                return CASegmentsRemoveStatus.InvalidIndex;
            }

            caState.RemoveNeedles(segmentToRemove.StartPosition, segmentToRemove.Count);
            InitSegments();
            return CASegmentsRemoveStatus.Success;
        }

        public CASegmentsCopyStatus DuplicateSegmentAtNeedlePosition(int needlePosition, bool insertAfter)
        {
            // The target is the source's EndPosition to insert after it, or StartPosition - 1 to
            // insert before it. CopySegment accepts only a segment's EndPosition, NrOfNeedles, or
            // a negative value, and turns a negative value into an insert before needle 0.
            var segmentToCopy = GetSegmentAtNeedlePosition(needlePosition);
            if (segmentToCopy == null)
            {
                return CASegmentsCopyStatus.Failed;
            }

            var targetNeedlePosition = insertAfter ? segmentToCopy.EndPosition : segmentToCopy.StartPosition - 1;
            return CopySegment(segmentToCopy, targetNeedlePosition);
        }

        public CASegmentsInsertStatus InsertEmptySegmentAtNeedlePosition(int needlePosition, bool insertAfter,
            CaSegmentKind segmentKind = CaSegmentKind.ColorSegment, int cntColorColumns = 1)
        {
            // A colour segment needs its CA_SetColorNumber needle plus its colour columns, so the
            // default of 1 column inserts 2 needles. Every other kind inserts 1 needle.
            var cntNeedlesToInsert = segmentKind == CaSegmentKind.ColorSegment ? cntColorColumns + 1 : 1;
            var segmentToCopy = GetSegmentAtNeedlePosition(needlePosition);
            if (segmentToCopy == null)
            {
                return CASegmentsInsertStatus.Failed;
            }

            var targetNeedlePosition = insertAfter ? segmentToCopy.EndPosition : segmentToCopy.StartPosition;

            // A negative target is clamped to needle 0 and forces an insert before it.
            if (targetNeedlePosition < 0)
            {
                targetNeedlePosition = 0;
                insertAfter = false;
            }

            // Since && binds tighter than ||, this tests that no segment starts at the target when
            // inserting before, or that no segment ends there when inserting after. In that case
            // only NrOfNeedles is accepted, and it is moved to the last needle.
            if (segments.All(a => !insertAfter && a.StartPosition != targetNeedlePosition ||
                                  insertAfter && a.EndPosition != targetNeedlePosition))
            {
                if (targetNeedlePosition != caState.NrOfNeedles)
                {
                    return CASegmentsInsertStatus.InvalidTargetPosition;
                }

                targetNeedlePosition = targetNeedlePosition - 1;
            }

            caState.InsertNeedles(targetNeedlePosition, cntNeedlesToInsert, insertAfter, false);
            // targetPos is the first inserted needle. For example, inserting after needle 9 with 2
            // needles gives new needles 10 and 11.
            var targetPos = insertAfter ? targetNeedlePosition + 1 : targetNeedlePosition;

            // The repeat row is looked up after the insert so that its buffer already has the new
            // width.
            var rowData = caState.Rows.FirstOrDefault(a => a.IsRepeatRow());

            // This Should Not Happen
            if (rowData == null)
            {
                return CASegmentsInsertStatus.Failed;
            }

            var repeatData = rowData.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId)
                .GetWriteable();
            var repeatSymbols = repeatData.OpenDirectData();
            switch (segmentKind)
            {
                case CaSegmentKind.ColorSegment:
                case CaSegmentKind.Undefined:
                case CaSegmentKind.KnitAreaBorderSegment:
                case CaSegmentKind.PatternBorderSegment:
                case CaSegmentKind.RepeatSegment:
                case CaSegmentKind.InvalidSegment:
                    if (segmentKind == CaSegmentKind.ColorSegment)
                    {
                        // For a colour segment, the first new needle of the repeat row becomes the
                        // colour segment marker. For other kinds, the symbol stays as
                        // InsertNeedles left it.
                        repeatSymbols[targetPos] = SymbolId.CA_SetColorNumber;
                    }

                    repeatData.CloseDirectData(true);
                    rowData.Set(NeedleDataKind.SymbolId, repeatData);

                    // Every row clears both needle actions at each new needle. The repeat row gets
                    // its marker followed by CA_1_EMPTY. Search and alternative excess width rows
                    // get AlternativeExcessWidth followed by CA_1_EMPTY. Design rows get
                    // CA_1_EMPTY followed by AlternativeExcessWidth.
                    foreach (var row in caState.Rows)
                    {
                        var actionsFront = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront)
                            .GetWriteable();
                        var actionsRear = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear)
                            .GetWriteable();

                        var symbolsRow = row.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId)
                            .GetWriteable();
                        if (row.IsRepeatRow())
                        {
                            actionsFront[targetPos] = default(NeedleActionId);
                            actionsRear[targetPos] = default(NeedleActionId);
                            if (segmentKind == CaSegmentKind.ColorSegment)
                            {
                                symbolsRow[targetPos] = SymbolId.CA_SetColorNumber;
                            }

                            for (var i = targetPos + 1; i < targetPos + cntNeedlesToInsert; i++)
                            {
                                actionsFront[i] = default(NeedleActionId);
                                actionsRear[i] = default(NeedleActionId);
                                symbolsRow[i] = SymbolId.CA_1_EMPTY;
                            }
                        }
                        else if (row.IsSearchRow() || row.IsAlternativeExcessWidthRow())
                        {
                            actionsFront[targetPos] = default(NeedleActionId);
                            actionsRear[targetPos] = default(NeedleActionId);
                            symbolsRow[targetPos] = SymbolId.AlternativeExcessWidth;

                            for (var i = targetPos + 1; i < targetPos + cntNeedlesToInsert; i++)
                            {
                                actionsFront[i] = default(NeedleActionId);
                                actionsRear[i] = default(NeedleActionId);
                                symbolsRow[i] = SymbolId.CA_1_EMPTY;
                            }
                        }
                        else
                        {
                            actionsFront[targetPos] = default(NeedleActionId);
                            actionsRear[targetPos] = default(NeedleActionId);
                            symbolsRow[targetPos] = SymbolId.CA_1_EMPTY;

                            for (var i = targetPos + 1; i < targetPos + cntNeedlesToInsert; i++)
                            {
                                actionsFront[i] = default(NeedleActionId);
                                actionsRear[i] = default(NeedleActionId);
                                symbolsRow[i] = SymbolId.AlternativeExcessWidth;
                            }
                        }

                        // Only buffers reporting IsModified are written back with Set.
                        if (actionsFront.IsModified)
                        {
                            row.Set(NeedleDataKind.NeedleActionFront, actionsFront);
                        }

                        if (actionsRear.IsModified)
                        {
                            row.Set(NeedleDataKind.NeedleActionRear, actionsRear);
                        }

                        if (symbolsRow.IsModified)
                        {
                            row.Set(NeedleDataKind.SymbolId, symbolsRow);
                        }
                    }

                    break;
                default:
                    return CASegmentsInsertStatus.Failed;
            }

            // Rebuilds the segments so the new needles form their own segment at the next
            // evaluation.
            InitSegments();
            return CASegmentsInsertStatus.Success;
        }

        public CASegmentsCopyStatus CopySegment(ICASegment segment, int targetNeedlePosition)
        {
            var insertAfter = true;
            // Only a segment's EndPosition is accepted as a target, inserting after it.
            // NrOfNeedles becomes the last needle with an insert after, a negative value becomes
            // an insert before needle 0, and anything else is rejected.
            if (segments.All(a => a.EndPosition != targetNeedlePosition))
            {
                if (targetNeedlePosition == caState.NrOfNeedles)
                {
                    targetNeedlePosition = targetNeedlePosition - 1;
                }
                else if (targetNeedlePosition < 0)
                {
                    targetNeedlePosition = 0;
                    insertAfter = false;
                }
                else
                {
                    return CASegmentsCopyStatus.InvalidTargetPosition;
                }
            }

            caState.InsertNeedles(targetNeedlePosition, segment.Count, insertAfter, false);

            // Inserting at or before the source shifts the source right by its Count. For example,
            // a source at 10–14 with target 4 gives new needles 5–9 and a source now at 15, so the
            // offset is 5. A target at or after the source's start leaves the offset at 0.
            var sourceOffset = insertAfter && targetNeedlePosition >= segment.StartPosition ? 0 : segment.Count;
            var targetPos = insertAfter ? targetNeedlePosition + 1 : targetNeedlePosition;

            for (var iRow = 0; iRow < caState.NrOfRows; iRow++)
            {
                var rowData = caState.GetRowByIndex(iRow);
                // Each row copies only the copyKinds data from the shifted source needles into the
                // new needles of that same row.
                rowData.CopyNeedles(segment.StartPosition + sourceOffset, targetPos, segment.Count, copyKinds,
                    ConsiderRacking.None, rowData);
            }

            InitSegments();
            return CASegmentsCopyStatus.Success;
        }

        public CASegmentsMoveStatus MoveSegment(ICASegment segment, int targetNeedlePosition)
        {
            if (!segments.Contains(segment as CASegment))
            {
                return CASegmentsMoveStatus.Failed;
            }

            // A target equal to the segment's own start is treated as a move that is already done.
            if (segment.StartPosition == targetNeedlePosition) return CASegmentsMoveStatus.Success;

            var copyStatus = CopySegment(segment, targetNeedlePosition);

            switch (copyStatus)
            {
                case CASegmentsCopyStatus.InvalidTargetPosition:
                    return CASegmentsMoveStatus.InvalidTargetPosition;
                case CASegmentsCopyStatus.InvalidIndex:
                    return CASegmentsMoveStatus.InvalidIndex;
                case CASegmentsCopyStatus.Failed:
                    return CASegmentsMoveStatus.Failed;
                case CASegmentsCopyStatus.Success:
                    // The move is a copy followed by removal of the original. segment still holds
                    // its positions from before the copy, so the original is looked up shifted by
                    // Count when the copy was inserted in front of it. For example, moving 10–14
                    // to 4 copies into 5–9 and removes at 15.
                    var sourceOffset = targetNeedlePosition > segment.StartPosition ? 0 : segment.Count;
                    RemoveSegmentAtNeedlePosition(segment.StartPosition + sourceOffset);
                    InitSegments();
                    break;
                default:
                    return CASegmentsMoveStatus.Failed;
            }

            return CASegmentsMoveStatus.Success;
        }

        public CASegmentsMoveStatus MoveSegment(int segmentIndex, int targetNeedlePosition)
        {
            // Like RemoveSegment(int), this looks the segment up by its Number.
            var segmentToMove = Segments.FirstOrDefault(a => a.Number == segmentIndex);
            if (segmentToMove == null)
            {
                return CASegmentsMoveStatus.InvalidIndex;
            }

            return MoveSegment(segmentToMove, targetNeedlePosition);
        }

        public PhxSpan<int>[] GetColorColumnIndexes()
        {
            // All Get* methods return the arrays cached at the last Init. They are not recomputed
            // after segment edits.
            return cachedColumnInfo.colorColumnIndexes;
        }

        public int[] GetReferenceColumnIndexes()
        {
            return cachedColumnInfo.referenceColumnIndexes;
        }

        public int[] GetShapeColumnIndexes()
        {
            return cachedColumnInfo.shapeColumnIndexes;
        }

        public int[] GetRepeatColumnIndexes()
        {
            return cachedColumnInfo.repeatColumnIndexes;
        }

        public bool[] GetCompleteColorColumnInfos()
        {
            return colorColumnInfo;
        }

        public bool[] GetCompletePatternBorderColumnInfos()
        {
            return patternBorderInfo;
        }

        public bool[] GetCompleteReferenceColumnInfos()
        {
            return referenceColumnInfo;
        }

        public bool[] GetCompleteShapeColumnInfos()
        {
            return shapeColumnInfo;
        }

        public bool[] GetCompleteRepeatColumnInfos()
        {
            return repeatColumnInfo;
        }

        /// <summary>
        /// Scans the repeat row symbols into needle lists (repeat markers, separators, colour
        /// markers) and into spans of inner areas. This method keeps the last repeat row it finds,
        /// whereas InitSegments takes the first.
        /// </summary>
        private static (int[] shapeColumnIndexes, int[] referenceColumnIndexes, int[] repeatColumnIndexes,
            PhxSpan<int>[] colorColumnIndexes,
            PhxSpan<int>[] patternBorderIndexes) GetColumnIndexes(IColorArrangementStateData caStateData)
        {
            var shapeColumnIndexesList = new List<int>();
            var refernceColumnIndexesOBsoleteList = new List<int>();
            var repeatColumnIndexesList = new List<int>();
            var colorColumnIndexesList = new List<PhxSpan<int>>();
            var patternBorderIndexesList = new List<PhxSpan<int>>();
            if (caStateData != null)
            {
                IRowData repeatDataSource = null;

                for (var iRow = 0; iRow < caStateData.NrOfRows; iRow++)
                {
                    var rowData = caStateData.GetRowByIndex(iRow);
                    if (rowData.IsRepeatRow())
                    {
                        repeatDataSource = rowData;
                    }
                }

                if (repeatDataSource != null)
                {
                    var symbolRw = repeatDataSource
                        .GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);
                    symbolRw.TryGetInternalBuffer(out var symbols);

                    // innerArea is false at i = 0, so symbols[i - 1] is only read from i = 1
                    // onward.
                    var innerArea = false;
                    var start = 0;

                    for (var i = 0; i < symbols.Length; i++)
                    {
                        // repeat needle
                        if (symbols[i] == SymbolId.CA_1_Repeat)
                        {
                            repeatColumnIndexesList.Add(i);
                        }

                        if (symbols[i] == SymbolId.CA_1_PatternSeparatorKw ||
                            symbols[i] == SymbolId.CA_1_PatternSeparatorKnl ||
                            symbols[i] == SymbolId.CA_1_PatternSeparatorKwFixed ||
                            symbols[i] == SymbolId.CA_1_PatternSeparatorKnlFixed)
                        {
                            shapeColumnIndexesList.Add(i);
                        }

                        if (symbols[i] == SymbolId.CA_SetColorNumber)
                        {
                            refernceColumnIndexesOBsoleteList.Add(i);
                        }

                        // A marker symbol closes any open inner area. The closed span goes to the
                        // pattern border list if the needle before the marker is a mode symbol,
                        // and to the colour list otherwise. For example, StateFromDesign,
                        // SetColorNumber, A, B, Separator yields the colour span starting at 2
                        // with count 2, which does not include the marker itself.
                        if (symbols[i] == SymbolId.CA_1_Repeat ||
                            symbols[i] == SymbolId.CA_1_PatternSeparatorKw ||
                            symbols[i] == SymbolId.CA_1_PatternSeparatorKnl ||
                            symbols[i] == SymbolId.CA_1_PatternSeparatorKwFixed ||
                            symbols[i] == SymbolId.CA_1_PatternSeparatorKnlFixed ||
                            symbols[i] == SymbolId.CA_SetColorNumber ||
                            symbols[i] == SymbolId.CA_StateFromDesign)
                        {
                            if (innerArea)
                            {
                                innerArea = false;
                                var column = new PhxSpan<int>(start, i - start);
                                if (symbols[i - 1] == SymbolId.ModeCharacterAreaColor ||
                                    symbols[i - 1] == SymbolId.ModeCharacterAreaJac)
                                    patternBorderIndexesList.Add(column);
                                else
                                    colorColumnIndexesList.Add(column);
                            }
                        }
                        else if (symbols[i] == SymbolId.ModeCharacterAreaColor ||
                                 symbols[i] == SymbolId.ModeCharacterAreaJac)
                        {
                            // A switch between the two mode symbols closes the current span and
                            // starts a new one at this needle. The first mode symbol outside an
                            // area opens one.
                            if (innerArea && symbols[i] != symbols[i - 1])
                            {
                                var column = new PhxSpan<int>(start, i - start);
                                if (symbols[i - 1] == SymbolId.ModeCharacterAreaColor ||
                                    symbols[i - 1] == SymbolId.ModeCharacterAreaJac)
                                    patternBorderIndexesList.Add(column);
                                else
                                    colorColumnIndexesList.Add(column);

                                start = i;
                            }
                            else if (!innerArea)
                            {
                                innerArea = true;
                                start = i;
                            }
                        }
                        else if (!innerArea)
                        {
                            innerArea = true;
                            start = i;
                        }
                        else if (symbols[i - 1] == SymbolId.ModeCharacterAreaColor ||
                                 symbols[i - 1] == SymbolId.ModeCharacterAreaJac)
                        {
                            var column = new PhxSpan<int>(start, i - start);
                            patternBorderIndexesList.Add(column);
                            start = i;
                        }
                    }
                }
            }

            // An inner area still open at the end of the row is not emitted as a span.
            return (
                shapeColumnIndexesList.ToArray(),
                refernceColumnIndexesOBsoleteList.ToArray(),
                repeatColumnIndexesList.ToArray(),
                colorColumnIndexesList.ToArray(),
                patternBorderIndexesList.ToArray()
            );
        }

        /// <summary>
        /// Expands the cached spans and index lists into per-needle flags sized to NrOfNeedles, so
        /// a caller can test any single needle directly.
        /// </summary>
        private void UpdateColumnInfos()
        {
            cachedColumnInfo = GetColumnIndexes(caState);
            var colorColumnIndexes = cachedColumnInfo.colorColumnIndexes;
            var patternBorderIndexes = cachedColumnInfo.patternBorderIndexes;
            var shapeColumnIndexes = cachedColumnInfo.shapeColumnIndexes;
            var refernceColumnOBsoleteIndexes = cachedColumnInfo.referenceColumnIndexes;
            var repeatColumnIndexes = cachedColumnInfo.repeatColumnIndexes;

            colorColumnInfo = new bool[caState.NrOfNeedles];
            patternBorderInfo = new bool[caState.NrOfNeedles];
            referenceColumnInfo = new bool[caState.NrOfNeedles];
            shapeColumnInfo = new bool[caState.NrOfNeedles];
            repeatColumnInfo = new bool[caState.NrOfNeedles];

            for (var i = 0; i < colorColumnInfo.Length; i++)
            {
                colorColumnInfo[i] = false;
                patternBorderInfo[i] = false;
                referenceColumnInfo[i] = false;
                shapeColumnInfo[i] = false;
                repeatColumnInfo[i] = false;
            }

            foreach (var column in colorColumnIndexes)
            {
                // Every needle covered by a span is flagged, from Start to Start + Count - 1.
                for (var iColumn = column.Start; iColumn < column.Start + column.Count; iColumn++)
                {
                    colorColumnInfo[iColumn] = true;
                }
            }

            foreach (var column in patternBorderIndexes)
            {
                for (var iColumn = column.Start; iColumn < column.Start + column.Count; iColumn++)
                {
                    patternBorderInfo[iColumn] = true;
                }
            }

            foreach (var columnIndex in shapeColumnIndexes)
            {
                shapeColumnInfo[columnIndex] = true;
            }

            foreach (var columnIndex in refernceColumnOBsoleteIndexes)
            {
                referenceColumnInfo[columnIndex] = true;
            }

            foreach (var columnIndex in repeatColumnIndexes)
            {
                repeatColumnInfo[columnIndex] = true;
            }
        }

        /// <summary>
        /// Returns the first segment in list order whose range contains the position, with both
        /// StartPosition and EndPosition inclusive. It returns null when none does, including when
        /// the list is empty.
        /// </summary>
        private ICASegment GetSegmentAtNeedlePosition(int needlePosition)
        {
            foreach (var segment in Segments)
            {
                /* Segment found */
                if (needlePosition >= segment.StartPosition && needlePosition <= segment.EndPosition)
                {
                    return segment;
                }
            }

            return null;
        }
    }
}
