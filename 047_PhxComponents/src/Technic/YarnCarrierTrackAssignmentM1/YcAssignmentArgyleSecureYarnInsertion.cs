/*
 * Decides whether an order's intarsia pattern has a layout of diamond areas plus decorative stitch
 * areas and, if it does, spreads its yarn carrier areas over tracks and positions. The constructor
 * scans every qualifying visual row twice through IterateOverIntarsiaVisualRows. The first scan
 * records span widths per sorted yc area, and the second keeps the row with the most spans.
 * ClassifyArgyleOrDiamond uses both to split the areas into diamonds and stitches and to accept or
 * reject the input. CalculateYcAssignmentForIntarsiaAreas then places both groups one after the
 * other with ProcessGroupOfAreas, sharing the grid, the free counts and the per-system track
 * lists.
 */
using Phx.Components.Technic.YarnAreaCalculator;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Metadata;

using static Phx.Components.Technic.YarnAreaCalculator.YarnAreaRestrictions;
using static Phx.Components.Technic.LinkedYarnSegmentSpan;
namespace Phx.Components.Technic.YarnCarrierTrackAssignmentM1
{
    /// <summary>
    /// Instances are single-use: the constructor does all classification, and each
    /// CalculateYcAssignmentForIntarsiaAreas call replaces the assignment held in the fields.
    /// </summary>
    internal class YcAssignmentArgyleSecureYarnInsertion
    {
        /// <summary>
        /// Spans of the order; its YcAreas, YarnAreas, SortedYcAreas and SpansOfSinglePattern feed
        /// every step below.
        /// </summary>
        private SpansOfOrder S;
        /// <summary>
        /// Result of the constructor's classification. It is false when no row qualified, no
        /// diamond area was found, or the diamond spans were not laid out edge to edge as required.
        /// </summary>
        bool isDataValid = false;
        /// <summary>
        /// Number of systems the round-robin strategy deals areas to, in horizontal order;
        /// tracksPerSystem holds one track list per system.
        /// </summary>
        const int K_nSystemCount = 3;
        /// <summary>
        /// On these machines SetBasePosition limits areas to one half of a track's positions, and
        /// ProcessGroupOfAreas always takes the round-robin path whatever the area count.
        /// </summary>
        bool isAdfMachine = false;
        /// <summary>
        /// Sorted yc area indices in left-to-right order of their spans in the chosen row. Both
        /// lists stay null unless ClassifyArgyleOrDiamond accepts that row.
        /// </summary>
        List<int> ycAreasOfDiamonds = null;
        List<int> ycAreasOfDecorativeStitches = null;


        /// <summary>
        /// Classification runs here once. Callers must check InputDataIsValid before calling
        /// CalculateYcAssignmentForIntarsiaAreas, because that method dereferences the area lists,
        /// which stay null on failure.
        /// </summary>
        public YcAssignmentArgyleSecureYarnInsertion(SpansOfOrder s, bool isAdf)
        {
            S = s;
            isAdfMachine = isAdf;
            isDataValid = ClassifyYcAreas();
        }


        /// <summary>
        /// Set only by the constructor, so the value never changes afterwards.
        /// </summary>
        public bool InputDataIsValid()
        {
            return isDataValid;
        }

        /// <summary>
        /// Track index per sorted yc area from the last CalculateYcAssignmentForIntarsiaAreas call,
        /// or -1 for an area it did not place; null before any call. The field's array itself is
        /// returned.
        /// </summary>
        public int[] YcAssignmentFromM1IntartsiaAlgorithm()
        {
            return ycAssignmentFromM1IntartsiaAlgorithm;
        }

        /// <summary>
        /// Per sorted yc area, the smallest and largest span width (RightColTimes2 minus
        /// LeftColTimes2) over all qualifying rows. The values int.MaxValue and int.MinValue mean
        /// the area never occurred in such a row.
        /// </summary>
        int[] minWidthOfYcAreaInIntarsiaRange = null;
        int[] maxWidthOfYcAreaInIntarsiaRange = null;

        /// <summary>
        /// Per-area kind, derived from the width range in ClassifyArgyleOrDiamond.
        /// </summary>
        YcAreaUsage[] ycAreaUsage = null;

        /// <summary>
        /// Copy of the qualifying row with the most spans; null until some row qualifies.
        /// </summary>
        LinkedYarnSegmentSpan[] spansOFVRWithMaxNumberOfYcAreas = null;

        int[] ycAssignmentFromM1IntartsiaAlgorithm = null;

        /// <summary>
        /// Receives one qualifying row's spans and a mask with bit n set for each sorted yc area n
        /// used in that row. The list is reused afterwards, so an implementation must copy whatever
        /// it keeps.
        /// </summary>
        private delegate void ProcessSpansOfVR(List<LinkedYarnSegmentSpan> spans, ulong ycAreasFoundInVrMask);
        /// <summary>
        /// Called for each overlapping pair of spans with their overlap width; returning false
        /// stops IterateOverlappsOfSpans.
        /// </summary>
        private delegate bool ProcessOverlapp(LinkedYarnSegmentSpan s1, LinkedYarnSegmentSpan s2, int numColsOverlapp);
        /// <summary>
        /// An area stays Unknown when it never appears in a qualifying row.
        /// </summary>
        enum YcAreaUsage
        {
            Unknown = 0,
            CouldBeIntarsiaDecorativeStich,
            CouldBeIntarsiaDiamond,
        }

        /// <summary>
        /// Returns false when no visual row qualifies; otherwise the result comes from
        /// ClassifyArgyleOrDiamond applied to the row with the most spans.
        /// </summary>
        private bool ClassifyYcAreas()
        {
            // compute min width for each Yc Area and max width for each YcArea
            minWidthOfYcAreaInIntarsiaRange = new int[S.YcAreas.Count];
            maxWidthOfYcAreaInIntarsiaRange = new int[S.YcAreas.Count];
            ycAreaUsage = new YcAreaUsage[S.YcAreas.Count];

            Int32 nTemp;
            // The sentinels let the first real width win in Math.Min and Math.Max, and let
            // ClassifyArgyleOrDiamond tell unseen areas apart.
            for (nTemp = 0; nTemp < S.YcAreas.Count; nTemp++)
            {
                minWidthOfYcAreaInIntarsiaRange[nTemp] = int.MaxValue;
                maxWidthOfYcAreaInIntarsiaRange[nTemp] = int.MinValue;
                ycAreaUsage[nTemp] = YcAreaUsage.Unknown;
            }

            // find min and max width for Yc Areas
            IterateOverIntarsiaVisualRows(S, FindMinAndMaxWidthOfYcAreaIntarsiaSpans);

            // find visual row with maximum number of used YarnCarrierAreas
            spansOFVRWithMaxNumberOfYcAreas = null;
            // The width pass must run first, because ClassifyArgyleOrDiamond reads widths gathered
            // over all rows, not just this one. A row replaces the stored one only if it has
            // strictly more spans, so the earliest row wins ties.
            IterateOverIntarsiaVisualRows(S, FindIntarsiaVisualRowWithMostYcAreas);

            // Cleared here so that a failed classification leaves both lists null.
            ycAreasOfDiamonds = null;
            ycAreasOfDecorativeStitches = null;

            if (spansOFVRWithMaxNumberOfYcAreas == null)
            { // no yarn carrier areas detected -> input does not match condition
                return false;
            }

            // try to find a visual row which contains spans which all can be classified as part 
            // as decorative stitches or as part of a diamond 
            return ClassifyArgyleOrDiamond(spansOFVRWithMaxNumberOfYcAreas);
        }

        /// <summary>
        /// Groups consecutive spans with the same VisualRowNumber across all single patterns and
        /// calls processSpansOfVR for each group that qualifies. A group qualifies when it has no
        /// plating or multi-system span, uses no sorted yc area twice, has at least two distinct
        /// areas, and has no two spans overlapping by more than 4 in LeftColTimes2 units. A visual
        /// row number that recurs after another row starts a new group.
        /// </summary>
        private static void IterateOverIntarsiaVisualRows(SpansOfOrder s, ProcessSpansOfVR processSpansOfVR)
        {
            // Counts set bits by summing them in parallel within pairs, nibbles and bytes, then
            // adding up the bytes; for example a mask of 0b1011 gives 3.
            int PopCount(ulong value)
            {
                value -= (value >> 1) & 0x5555_5555_5555_5555;
                value = (value & 0x3333_3333_3333_3333) + ((value >> 2) & 0x3333_3333_3333_3333);
                value = (value + (value >> 4)) & 0x0f0f_0f0f_0f0f_0f0f;
                value *= 0x0101_0101_0101_0101;
                return (int)(value >> 56);
            }
            // Starting at -1 makes the first span always open a new group. The EvaluateVisualRow
            // call this triggers sees an empty list and a zero mask, so it reports nothing.
            int visualRowActuallyInvestigated = -1;
            // True while the current row can still qualify. Any failed rule clears it, and the
            // remaining spans of that row are then skipped.
            bool allSpanswithinVisualRowAreNoYcAreas = false;
            // Bit n is set when sorted yc area n has been seen in the current row.
            ulong ycAreasFoundInVisualRow = 0;

            // Reused for every row and handed to the callback as the same object, which is why
            // callbacks copy it.
            List<LinkedYarnSegmentSpan> currVisualRowSpans = new List<LinkedYarnSegmentSpan>();

            // Hands the collected spans of the current visual row to the callback when the row
            // qualifies (see the summary above).
            void EvaluateVisualRow()
            {
                // A row with fewer than two distinct areas, such as mask 0b100, is not reported.
                if (PopCount(ycAreasFoundInVisualRow) < 2)
                { // no or only one ycArea found
                    allSpanswithinVisualRowAreNoYcAreas = false;
                }

                if (allSpanswithinVisualRowAreNoYcAreas)
                { // check that no two spans overlap by more than 4
                  // sort spans by left position
                    LinkedYarnSegmentSpan[] spansToProcess = currVisualRowSpans.ToArray();
                    // Sorted ascending by left edge; IterateOverlappsOfSpans depends on this
                    // order.
                    Array.Sort(spansToProcess, (LinkedYarnSegmentSpan x, LinkedYarnSegmentSpan y) => { return x.LeftColTimes2 - y.LeftColTimes2; });


                    // Holds the largest overlap seen so far, and the lambda returns false once it
                    // exceeds 4; for example overlaps of 2 and then 6 reject the row.
                    int maxOverLappWidth = 0;
                    allSpanswithinVisualRowAreNoYcAreas = IterateOverlappsOfSpans(spansToProcess, (LinkedYarnSegmentSpan s1, LinkedYarnSegmentSpan s2, int overlappWidth) =>
                    {
                        maxOverLappWidth = Math.Max(maxOverLappWidth, overlappWidth);
                        return maxOverLappWidth <= 4;
                    });
                }
                if (allSpanswithinVisualRowAreNoYcAreas && ycAreasFoundInVisualRow != 0)
                {
                    // The list object itself is passed and is cleared when the next row starts.
                    processSpansOfVR(currVisualRowSpans, ycAreasFoundInVisualRow);
                }
            }
            foreach (var single_pat in s.SpansOfSinglePattern)
            {
                for (int vr = 0; vr < single_pat.Length; vr++)
                {
                    // Visual rows without a linked span row contribute nothing and are not
                    // evaluated.
                    LinkedYarnSegmentSpanRow slin = single_pat.LinkedColorRow(vr);
                    if (slin != null)
                    {
                        for (int span = 0; span < slin.Length; span++)
                        {
                            LinkedYarnSegmentSpan ls = slin[span];
                            if (ls != null)
                            {
                                // Spans of one visual row must arrive one after another to be
                                // grouped together.
                                int visualRow = ls.originalSpan.VisualRowNumber;

                                #region visual row has changed or is first visual row in which a span was found
                                // A row is evaluated when the next row's first span appears; the
                                // very last visual row is evaluated after the loops.
                                if (visualRow != visualRowActuallyInvestigated)
                                {
                                    EvaluateVisualRow();
                                    // for each span do the following ...
                                    visualRowActuallyInvestigated = visualRow;
                                    allSpanswithinVisualRowAreNoYcAreas = true;
                                    ycAreasFoundInVisualRow = 0;
                                    currVisualRowSpans.Clear();
                                }
                                else
                                {
                                    // Once a row has failed, its remaining spans are neither
                                    // collected nor checked.
                                    if (!allSpanswithinVisualRowAreNoYcAreas)
                                    {
                                        continue;
                                    }
                                }
                                #endregion

                                //new Span found

                                if (ls.Color.IsPlating || ls.Color.IsMultiSystem)
                                {
                                    // A single plating or multi-system span rules out the whole
                                    // row.
                                    allSpanswithinVisualRowAreNoYcAreas = false;
                                }
                                else
                                {

                                    // The span is kept even if it has no yarn area; it still takes
                                    // part in the overlap check and counts toward the span total
                                    // used to pick the row.
                                    currVisualRowSpans.Add(ls);

                                    // how many colors are provided
                                    for (int nMaByIt = 0; nMaByIt < ls.dataPerColor.Length; nMaByIt++)
                                    {
                                        PerColorData pcd = ls.dataPerColor[nMaByIt];
                                        // A negative YAIndex means this color entry has no yarn
                                        // area.
                                        int YarnAreaIndex = pcd.YAIndex;
                                        if (YarnAreaIndex >= 0)
                                        {
                                            // Areas are tracked by their sorted index, the same
                                            // index used for every per-area array in this class.
                                            int nSortedYcAreaIndex = GetSortedYcAreaIndexFromYarnAreaIndex(s, YarnAreaIndex);

                                            // test for a detected intarsia area being used twice or more in the current visual line
                                            if (nSortedYcAreaIndex >= 0)
                                            {
                                                // One bit per sorted yc area; finding the bit
                                                // already set means the area appears twice in the
                                                // row.
                                                ulong ycMask = (uint)(1 << nSortedYcAreaIndex);

                                                if ((ycAreasFoundInVisualRow & ycMask) != 0)
                                                {
                                                    allSpanswithinVisualRowAreNoYcAreas = false;
                                                }

                                                ycAreasFoundInVisualRow |= ycMask;
                                            }

                                        } // if a yarn area is found within the processed span
                                    } // for every color provided in the according yarn dispenser
                                }
                            }
                        } // iterate through every span within a linked yarn span row
                    } // iterate over all visual rows in a single pattern
                } // iterate over all single patterns
            }
            // evaluate the last visual row, which no following row triggers
            EvaluateVisualRow();
        }

        /// <summary>
        /// Sweeps the spans in left-edge order while keeping a list of earlier spans that can still
        /// overlap the next one, and calls process for every overlapping pair of an earlier and a
        /// later span. Returns false as soon as process does, and true otherwise. The array must
        /// not be empty, since First() throws on an empty sequence; EvaluateVisualRow only calls
        /// this for rows with at least one span.
        /// </summary>
        private static bool IterateOverlappsOfSpans(LinkedYarnSegmentSpan[] orderedSpans, ProcessOverlapp process)
        {
            List<LinkedYarnSegmentSpan> currSpans = new List<LinkedYarnSegmentSpan>();

            bool allSpansMatchCondition = true;
            currSpans.Add(orderedSpans.First());
            for (int nSoBy = 1; nSoBy < orderedSpans.Length; nSoBy++)
            {
                LinkedYarnSegmentSpan currSpan = orderedSpans[nSoBy];
                for (int nCsIt = 0; nCsIt < currSpans.Count; nCsIt++)
                {
                    LinkedYarnSegmentSpan s1 = currSpans[nCsIt];
                    // The overlap is the intersection of the two intervals. For example [0,10] and
                    // [8,20] give 8..10, a width of 2; intervals that only touch give width 0 and
                    // are not reported.
                    int overlappLeft = Math.Max(currSpan.LeftColTimes2, s1.LeftColTimes2);
                    int overlappRight = Math.Min(currSpan.RightColTimes2, s1.RightColTimes2);
                    if (overlappLeft < overlappRight)
                    {
                        int numColsOverlapp = overlappRight - overlappLeft;
                        allSpansMatchCondition = process(s1, currSpan, numColsOverlapp);

                        if (!allSpansMatchCondition)
                        {
                            break;
                        }
                    }
                }
                if (!allSpansMatchCondition)
                {
                    break;
                }

                // remove all current Spans which are ending before the currSpan starts
                int nTempIt = 0;
                // Compacts currSpans in place, keeping each span whose right edge reaches
                // currSpan's left edge. A dropped span ends before currSpan starts, and later
                // spans start no further left, so it can overlap none of them.
                for (int nCsIt = 0; nCsIt < currSpans.Count; nCsIt++)
                {
                    if (currSpans[nCsIt].RightColTimes2 >= currSpan.LeftColTimes2)
                    {
                        currSpans[nTempIt] = currSpans[nCsIt];
                        nTempIt++;
                    }
                } // remove
                // Trims the tail left over from the compaction, then adds the current span to the
                // active list.
                currSpans.RemoveRange(nTempIt, currSpans.Count - nTempIt);
                currSpans.Add(currSpan);
            } // iterate over ordered spans

            return allSpansMatchCondition;
        }

        /// <summary>
        /// Widths are applied per yarn-area entry, so a span that carries several areas updates
        /// each of them with the same width.
        /// </summary>
        private void FindMinAndMaxWidthOfYcAreaIntarsiaSpans(List<LinkedYarnSegmentSpan> spansOfVR, ulong ycAreasFoundInVrMask)
        {
            // update all min and max values of YCAs
            foreach (var span in spansOfVR)
            {
                // Width in LeftColTimes2 units: left 6 and right 10 give 4, which
                // ClassifyArgyleOrDiamond already counts as a diamond width.
                int spanWidthTimes2 = span.RightColTimes2 - span.LeftColTimes2;

                foreach (PerColorData pcd in span.dataPerColor)
                {
                    int YarnAreaIndex = pcd.YAIndex;

                    if (YarnAreaIndex >= 0)
                    {
                        // The index comes from the same mapping the iterator used to build the row
                        // mask.
                        int nSortedYcAreaIndex = GetSortedYcAreaIndexFromYarnAreaIndex(S, YarnAreaIndex);
                        minWidthOfYcAreaInIntarsiaRange[nSortedYcAreaIndex] = Math.Min(minWidthOfYcAreaInIntarsiaRange[nSortedYcAreaIndex], spanWidthTimes2);
                        maxWidthOfYcAreaInIntarsiaRange[nSortedYcAreaIndex] = Math.Max(maxWidthOfYcAreaInIntarsiaRange[nSortedYcAreaIndex], spanWidthTimes2);
                    }
                }
            }
        }

        /// <summary>
        /// Copies the list because the iterator clears and reuses it. The comparison uses span
        /// counts, not the number of areas in the mask.
        /// </summary>
        private void FindIntarsiaVisualRowWithMostYcAreas(List<LinkedYarnSegmentSpan> spansOfVR, ulong ycAreasFoundInVrMask)
        {
            if (spansOFVRWithMaxNumberOfYcAreas == null || spansOFVRWithMaxNumberOfYcAreas.Length < spansOfVR.Count)
            {
                spansOFVRWithMaxNumberOfYcAreas = spansOfVR.ToArray();
            }
        }

        /// <summary>
        /// Classifies every seen area by its width range, then sorts the chosen row's spans into
        /// diamond spans and stitch spans in left-to-right order. The row is accepted only if at
        /// least one area is a diamond and each diamond span starts right after the previous one,
        /// as checked below. On success both area lists are stored in that order.
        /// </summary>
        private bool ClassifyArgyleOrDiamond(LinkedYarnSegmentSpan[] spansOfVR)
        {
            LinkedYarnSegmentSpan[] sortedSpans = spansOfVR.ToArray();
            Array.Sort(sortedSpans, (LinkedYarnSegmentSpan x, LinkedYarnSegmentSpan y) => { return x.LeftColTimes2 - y.LeftColTimes2; });
            // Holds, for each span, the sorted yc area of its last per-color entry, since later
            // entries overwrite earlier ones. The value is -1 when that entry has no yarn area,
            // and stays 0 when the span has no entries.
            var chosenYcArea = new int[sortedSpans.Length];
            for (int nSpanIt = 0; nSpanIt < sortedSpans.Length; nSpanIt++)
            {
                foreach (PerColorData pcd in sortedSpans[nSpanIt].dataPerColor)
                {
                    int yIndex = pcd.YAIndex;
                    int sortedYcAreaIndex = GetSortedYcAreaIndexFromYarnAreaIndex(S, yIndex);
                    chosenYcArea[nSpanIt] = sortedYcAreaIndex;
                }
            }
            int numOfDiamonds = 0;
            int numOfDecorativeStitches = 0;
            for (int nTemp = 0; nTemp < S.YcAreas.Count; nTemp++)
            {
                // Only areas that occurred in a qualifying row are classified; all others keep
                // Unknown.
                if (minWidthOfYcAreaInIntarsiaRange[nTemp] != int.MaxValue)
                {
                    // A stitch area never had a span wider than 3 or of width 0. For example
                    // widths 2..2 give a stitch, while 2..10 or 0..2 give a diamond.
                    if (minWidthOfYcAreaInIntarsiaRange[nTemp] > 0 && maxWidthOfYcAreaInIntarsiaRange[nTemp] < 4)
                    {
                        ycAreaUsage[nTemp] = YcAreaUsage.CouldBeIntarsiaDecorativeStich;
                        numOfDecorativeStitches += 1;
                    }
                    else
                    {
                        ycAreaUsage[nTemp] = YcAreaUsage.CouldBeIntarsiaDiamond;
                        numOfDiamonds += 1;
                    }
                }
            }
            // The counts cover every area seen in any qualifying row, so the chosen row must have
            // at least as many spans as there are classified areas.
            if (numOfDiamonds == 0
                || sortedSpans.Length - numOfDiamonds - numOfDecorativeStitches < 0)
            {
                return false;
            }
            // The stitch span array exists only when some area is a stitch. Its index array is
            // always created, so the stitch list built from it is never null after success.
            LinkedYarnSegmentSpan[] diamondSpans = new LinkedYarnSegmentSpan[numOfDiamonds];
            LinkedYarnSegmentSpan[] decorativeStitchSpans = null;
            if (numOfDecorativeStitches > 0)
            {
                decorativeStitchSpans = new LinkedYarnSegmentSpan[numOfDecorativeStitches];
            }

            int[] ycAreaIndicesDiamonds = new int[numOfDiamonds];
            int[] ycAreaIndicesStitches = new int[numOfDecorativeStitches];
            int itDiamond = 0;
            {
                int itStitch = 0;

                // The spans are already sorted by left edge, so both index arrays come out in
                // horizontal order, which ProcessGroupOfAreas and SetBasePosition rely on.
                for (int nTemp = 0; nTemp < sortedSpans.Length; nTemp++)
                {
                    // Spans without a yc area are skipped.
                    if (chosenYcArea[nTemp] < 0)
                    {
                        continue;
                    }
                    // Spans whose area is Unknown go into neither array.
                    if (ycAreaUsage[chosenYcArea[nTemp]] == YcAreaUsage.CouldBeIntarsiaDiamond)
                    {
                        ycAreaIndicesDiamonds[itDiamond] = chosenYcArea[nTemp];
                        diamondSpans[itDiamond++] = sortedSpans[nTemp];
                    }
                    else if (ycAreaUsage[chosenYcArea[nTemp]] == YcAreaUsage.CouldBeIntarsiaDecorativeStich)
                    {
                        ycAreaIndicesStitches[itStitch] = chosenYcArea[nTemp];
                        if (decorativeStitchSpans != null)
                        {
                            decorativeStitchSpans[itStitch++] = sortedSpans[nTemp];
                        }
                    }
                }

                // verify that each transition between two diamonds is finished with an empty column 
                int rastIndex = -1;
                bool spansAsExpected = true;
                for (int nTemp = 0; nTemp < diamondSpans.Length; nTemp++)
                {
                    if (rastIndex >= 0)
                    {
                        if (diamondSpans[nTemp].LeftColTimes2 != rastIndex + 1)
                        {
                            spansAsExpected = false;
                            break;
                        }
                    }
                    rastIndex = diamondSpans[nTemp].RightColTimes2;
                }
                if (spansAsExpected)
                {
                    // Assigned only on success, so the two lists are either both set or both null.
                    ycAreasOfDiamonds = ycAreaIndicesDiamonds.ToList();
                    ycAreasOfDecorativeStitches = ycAreaIndicesStitches.ToList();
                }
                return spansAsExpected;
            } // determine sorted yarn area indices for diamonds and decorative stitches
        }



        /// <summary>
        /// Maps a yarn area to its yc area and then to that yc area's sorted index; returns -1 for
        /// a negative yarn area index.
        /// </summary>
        private static int GetSortedYcAreaIndexFromYarnAreaIndex(SpansOfOrder s, int yaIndex)
        {
            if (yaIndex < 0)
            {
                return -1;
            }
            int ycAreaIndex = s.YarnAreas[yaIndex].YcAreaIndex;

            return s.YcAreas[ycAreaIndex].SortedYcArea.YcAreaIndex;
        }


        /// <summary>
        /// Places fixed areas first, then both groups in an order chosen by basicColorIsRear, with
        /// the second group checked against the first through CheckFrontRearRelation. Returns false
        /// when a track is fixed without a position, when no track is completely free at the start,
        /// or when ProcessGroupOfAreas fails. The track for each area is read through
        /// YcAssignmentFromM1IntartsiaAlgorithm.
        /// </summary>
        public bool CalculateYcAssignmentForIntarsiaAreas(YarnCarrierAreaRestrictionMatrix res, Valid4ElementSets64 validSets, int[] fixedTracks, int[] fixedColumnes, int numTracks, int numPositionsPerTrack, bool basicColorIsRear)
        {

            // Grid of yc area indices per track and position, with -1 for a free cell.
            // numFreePositionsPerTrack mirrors the number of free cells per track, and the two are
            // always updated together.
            int[,] ycAreaIndexPerTrackAndPosition = new int[numTracks, numPositionsPerTrack];
            int[] numFreePositionsPerTrack = new int[numTracks];

            for (int track = 0; track < numTracks; track++)
            {
                numFreePositionsPerTrack[track] = numPositionsPerTrack;
                for (int col = 0; col < numPositionsPerTrack; col++)
                {
                    ycAreaIndexPerTrackAndPosition[track, col] = -1;
                }
            }


            for (int area = 0; area < S.SortedYcAreas.Length; area++)
            {
                // Fixed areas take their cells before any free placement, so the checks below
                // treat them as occupants.
                if (fixedTracks[area] >= 0 && fixedColumnes[area] >= 0)
                {
                    ycAreaIndexPerTrackAndPosition[fixedTracks[area], fixedColumnes[area]] = area;
                    numFreePositionsPerTrack[fixedTracks[area]]--;
                }
            }

            for (int area = 0; area < S.SortedYcAreas.Length; area++)
            {
                if (fixedTracks[area] >= 0 && fixedColumnes[area] < 0)
                {
                    // tracks can not be fixed unless also the column is fixed
                    return false;
                }
            }

            // Reset on every call; -1 marks an area without a track.
            ycAssignmentFromM1IntartsiaAlgorithm = new int[S.SortedYcAreas.Length];
            for (int area = 0; area < ycAssignmentFromM1IntartsiaAlgorithm.Length; area++)
            {
                ycAssignmentFromM1IntartsiaAlgorithm[area] = -1;
            }


            // At least one track must be entirely free before placement starts.
            if (FindFirstEmptyTrack(numFreePositionsPerTrack, numTracks, numPositionsPerTrack) < 0)
            {
                return false;
            }

            bool[] sYcAreaMustbeLeftSide = new bool[S.SortedYcAreas.Length];
            bool[] sYcAreaMustbeRightSide = new bool[S.SortedYcAreas.Length];
            // Shared by both groups, so the second group starts on the tracks the first group
            // already opened for each system.
            List<int>[] tracksPerSystem = new List<int>[K_nSystemCount];
            for (int syate = 0; syate < tracksPerSystem.Length; syate++)
            {
                tracksPerSystem[syate] = new List<int>();
            }

            // ycAssignmentFromM1IntartsiaAlgorithm
            if (basicColorIsRear)
            {
                // Stitch areas are placed first here and the diamonds are then checked against
                // them; the else branch reverses this order.
                int[] sortedYcAreaIndices = ycAreasOfDecorativeStitches.ToArray(); // sortedYcAreaIndices are sorted increasing regarding to their horizontal position
                if (isAdfMachine)
                {
                    // Resets and recomputes the side flags for this group alone, so the first
                    // group's flags do not carry over.
                    SetBasePosition(sortedYcAreaIndices, sYcAreaMustbeLeftSide, sYcAreaMustbeRightSide);
                }
                if (!ProcessGroupOfAreas(sortedYcAreaIndices, numFreePositionsPerTrack, isAdfMachine, numTracks, numPositionsPerTrack, tracksPerSystem, fixedTracks, ycAreaIndexPerTrackAndPosition, sYcAreaMustbeLeftSide, sYcAreaMustbeRightSide, ycAssignmentFromM1IntartsiaAlgorithm, validSets, res, null))
                {
                    return false;
                }

                int[] sortedYcAreaIndices2 = ycAreasOfDiamonds.ToArray(); // sortedYcAreaIndices are sorted increasing regarding to their horizontal position
                if (isAdfMachine)
                {
                    SetBasePosition(sortedYcAreaIndices2, sYcAreaMustbeLeftSide, sYcAreaMustbeRightSide);
                }
                // The stitch list becomes the group the diamonds are checked against in
                // CheckFrontRearRelation.
                return ProcessGroupOfAreas(sortedYcAreaIndices2, numFreePositionsPerTrack, isAdfMachine, numTracks, numPositionsPerTrack, tracksPerSystem, fixedTracks, ycAreaIndexPerTrackAndPosition, sYcAreaMustbeLeftSide, sYcAreaMustbeRightSide, ycAssignmentFromM1IntartsiaAlgorithm, validSets, res, sortedYcAreaIndices);
            }
            else
            {
                int[] sortedYcAreaIndices2 = ycAreasOfDiamonds.ToArray(); // sortedYcAreaIndices are sorted increasing regarding to their horizontal position
                if (isAdfMachine)
                {
                    SetBasePosition(sortedYcAreaIndices2, sYcAreaMustbeLeftSide, sYcAreaMustbeRightSide);
                }
                if (!ProcessGroupOfAreas(sortedYcAreaIndices2, numFreePositionsPerTrack, isAdfMachine, numTracks, numPositionsPerTrack, tracksPerSystem, fixedTracks, ycAreaIndexPerTrackAndPosition, sYcAreaMustbeLeftSide, sYcAreaMustbeRightSide, ycAssignmentFromM1IntartsiaAlgorithm, validSets, res, null))
                {
                    return false;
                }

                int[] sortedYcAreaIndices = ycAreasOfDecorativeStitches.ToArray(); // sortedYcAreaIndices are sorted increasing regarding to their horizontal position
                if (isAdfMachine)
                {
                    SetBasePosition(sortedYcAreaIndices, sYcAreaMustbeLeftSide, sYcAreaMustbeRightSide);
                }
                // Here the diamonds are the group the stitches are checked against.
                return ProcessGroupOfAreas(sortedYcAreaIndices, numFreePositionsPerTrack, isAdfMachine, numTracks, numPositionsPerTrack, tracksPerSystem, fixedTracks, ycAreaIndexPerTrackAndPosition, sYcAreaMustbeLeftSide, sYcAreaMustbeRightSide, ycAssignmentFromM1IntartsiaAlgorithm, validSets, res, sortedYcAreaIndices2);
            }
        }

        /// <summary>
        /// Places one group of areas, given in horizontal order, into the shared grid. With up to
        /// 24 areas, or on ADF machines, it deals areas round-robin to three systems, and each
        /// system opens tracks as needed. Larger groups of up to 28 follow a fixed track table, and
        /// more are rejected. An area that finds no place keeps -1 while the method can still
        /// return true; false comes only from a missing start track or too many areas.
        /// </summary>
        static bool ProcessGroupOfAreas(int[] sortedYcAreaIndices, int[] numFreePositionsPerTrack, bool isAdf, int numTracks, int numPositionsPerTrack, List<int>[] tracksPerSystem, int[] fixedTracks, int[,] ycAreaIndexPerTrackAndPosition, bool[] sYcAreaMustbeLeftSide, bool[] sYcAreaMustbeRightSide, int[] ycAssignmentFromM1IntartsiaAlgorithm, Valid4ElementSets64 validSets, YarnCarrierAreaRestrictionMatrix res, int[] ycAreaWhichHaveBeAtFrontTracksAgainstCurrentYcs)
        {   // sortedYcAreaIndices are sorted increasing regarding to their horizontal position

            if (sortedYcAreaIndices.Length <= 24 | isAdf)
            {

                for (int systemIt = 0; systemIt < K_nSystemCount; systemIt++)
                {
                    // On ADF machines the first two systems may start on a partly used track. The
                    // third system, and every system on other machines, starts on the first
                    // completely free track and falls back to any track with room.
                    int firstNotCompletedTrack = 0;

                    int firstEmptyTrack = 0;
                    if (isAdf && systemIt < 2)
                    {
                        firstEmptyTrack = FindFirstNotCompletedTrack(numFreePositionsPerTrack, numTracks, firstNotCompletedTrack);
                    }
                    else
                    {
                        firstEmptyTrack = FindFirstEmptyTrack(numFreePositionsPerTrack, numTracks, numPositionsPerTrack, firstEmptyTrack);
                    }
                    if (firstEmptyTrack < 0)
                    {
                        firstEmptyTrack = FindFirstNotCompletedTrack(numFreePositionsPerTrack, numTracks, firstEmptyTrack);
                        if (firstEmptyTrack < 0)
                        {
                            return false;
                        }

                    }
                    // The start track is added even if another system or the earlier group already
                    // listed it.
                    tracksPerSystem[systemIt].Add(firstEmptyTrack);

                    // System k takes areas k, k+3, k+6 and so on. For example, seven areas give
                    // system 0 the areas 0, 3 and 6, system 1 the areas 1 and 4, and system 2 the
                    // areas 2 and 5.
                    for (int areaIt = systemIt; areaIt < sortedYcAreaIndices.Length; areaIt += K_nSystemCount)
                    {
                        int ycAreaIndex = sortedYcAreaIndices[areaIt];
                        bool fitTrackFound = false;
                        // Fixed areas already sit in the grid and are skipped.
                        if (fixedTracks[ycAreaIndex] < 0)
                        {
                            do
                            {
                                foreach (int t in tracksPerSystem[systemIt])
                                {

                                    if (numFreePositionsPerTrack[t] != 0)
                                    {
                                        // An empty track needs no distance or validSets check: the
                                        // area goes to the first position, or to the last one when
                                        // it must be on the right side.
                                        if (numFreePositionsPerTrack[t] == numPositionsPerTrack)
                                        {
                                            if (sYcAreaMustbeRightSide[ycAreaIndex])
                                            {
                                                ycAreaIndexPerTrackAndPosition[t, ycAreaIndexPerTrackAndPosition.GetLength(1) - 1] = ycAreaIndex;
                                            }
                                            else
                                            {
                                                ycAreaIndexPerTrackAndPosition[t, 0] = ycAreaIndex;
                                            }
                                            // The slot is already written before this check, and is
                                            // cleared again when the area is rejected.
                                            if (!CheckFrontRearRelation(t, ycAreaIndex, ycAreaIndexPerTrackAndPosition, res, ycAreaWhichHaveBeAtFrontTracksAgainstCurrentYcs, numTracks))
                                            {
                                                // Both ends are cleared because either may have been
                                                // written; the track was empty, so nothing else is
                                                // lost.
                                                ycAreaIndexPerTrackAndPosition[t, 0] = -1;
                                                ycAreaIndexPerTrackAndPosition[t, ycAreaIndexPerTrackAndPosition.GetLength(1) - 1] = -1;
                                                continue;
                                            }
                                            // Assigning the area uses up one position of the
                                            // track.
                                            ycAssignmentFromM1IntartsiaAlgorithm[ycAreaIndex] = t;
                                            numFreePositionsPerTrack[t] -= 1;
                                            fitTrackFound = true;
                                            break;
                                        }
                                        // check whether a YCA is allready assigned
                                        if (numFreePositionsPerTrack[t] > 0 && CheckDistance(t, ycAreaIndex, ycAreaIndexPerTrackAndPosition, res))
                                        {
                                            // check whether all YCA are conflict free
                                            if (!CheckFrontRearRelation(t, ycAreaIndex, ycAreaIndexPerTrackAndPosition, res, ycAreaWhichHaveBeAtFrontTracksAgainstCurrentYcs, numTracks))
                                            {
                                                continue;
                                            }
                                            // Works on a copy of the track's row so that a
                                            // rejected placement leaves the grid unchanged.
                                            int[] tempStorage = new int[ycAreaIndexPerTrackAndPosition.GetLength(1)];
                                            for (int nTemp = 0; nTemp < tempStorage.Length; nTemp++)
                                            {
                                                tempStorage[nTemp] = ycAreaIndexPerTrackAndPosition[t, nTemp];
                                            }
                                            bool positionFound = false;
                                            // Takes the first free slot the side flags allow. With
                                            // 4 positions, a right-side area may use only slots 2
                                            // and 3, a left-side area only 0 and 1, and a middle
                                            // area any slot.
                                            for (int i = 0; i < tempStorage.Length; i++)
                                            {
                                                if (tempStorage[i] < 0)
                                                {
                                                    if (sYcAreaMustbeRightSide[ycAreaIndex] && i < tempStorage.Length / 2)
                                                    {
                                                        continue;
                                                    }
                                                    if (sYcAreaMustbeLeftSide[ycAreaIndex] && i >= tempStorage.Length / 2)
                                                    {
                                                        continue;
                                                    }
                                                    positionFound = true;
                                                    tempStorage[i] = ycAreaIndex;
                                                    break;
                                                }
                                            }

                                            // validSets must find a valid permutation of the
                                            // track's contents including the new area.
                                            if (positionFound && CheckSolution(tempStorage, validSets))
                                            {
                                                // permutation found update result
                                                for (int nTemp = 0; nTemp < tempStorage.Length; nTemp++)
                                                {
                                                    ycAreaIndexPerTrackAndPosition[t, nTemp] = tempStorage[nTemp];
                                                }
                                                ycAssignmentFromM1IntartsiaAlgorithm[ycAreaIndex] = t;
                                                numFreePositionsPerTrack[t] -= 1;
                                                fitTrackFound = true;

                                                break;
                                            }
                                        }
                                    }
                                }

                                if (!fitTrackFound)
                                {
                                    // No listed track fits, so the search opens the first
                                    // completely free track above this system's highest track, or
                                    // else the first track with room above it.
                                    int maxTrack = 0;
                                    foreach (int t in tracksPerSystem[systemIt])
                                    {
                                        maxTrack = Math.Max(maxTrack, t);
                                    }

                                    int newTrack = FindFirstEmptyTrack(numFreePositionsPerTrack, numTracks, numPositionsPerTrack, maxTrack + 1);
                                    if (newTrack < 0)
                                    {
                                        newTrack = FindFirstNotCompletedTrack(numFreePositionsPerTrack, numTracks, maxTrack + 1);
                                    }
                                    if (newTrack < 0)
                                    {
                                        // No tracks remain: this area stays unassigned and the
                                        // next area is tried.
                                        break;
                                    }
                                    else if (tracksPerSystem[systemIt].Contains(newTrack))
                                    {
                                        // A track that is already listed would only be retried
                                        // without change, so the search ends and the area stays
                                        // unassigned.
                                        break;
                                    }
                                    else
                                    {
                                        tracksPerSystem[systemIt].Add(newTrack);
                                    }
                                }
                            } while (!fitTrackFound);
                        }
                    }
                }


            }
            else
            {
                // Fixed track per area, taken in horizontal order. Its entries go up to 7, so
                // numTracks must be at least 8 on this path.
                int[] systemOrder = new int[] { 5, 6, 1, 2, 4, 3, 5, 7, 6, 1, 4, 2, 3, 7, 5, 1, 4, 2, 3, 7, 6, 1, 5, 4, 3, 7, 2, 6 };
                if (sortedYcAreaIndices.Length > 28)
                {
                    return false;
                }
                for (int nTemp = 0; nTemp < sortedYcAreaIndices.Length; nTemp++)
                {
                    int t = systemOrder[nTemp];
                    int ycAreaIndex = sortedYcAreaIndices[nTemp];
                    // An empty track takes the area at position 0 without side or validSets
                    // checks; if CheckFrontRearRelation refuses, the area is left unassigned.
                    if (numFreePositionsPerTrack[t] == numPositionsPerTrack)
                    {
                        if (CheckFrontRearRelation(t, ycAreaIndex, ycAreaIndexPerTrackAndPosition, res, ycAreaWhichHaveBeAtFrontTracksAgainstCurrentYcs, numTracks))
                        {
                            ycAreaIndexPerTrackAndPosition[t, 0] = ycAreaIndex;
                            ycAssignmentFromM1IntartsiaAlgorithm[ycAreaIndex] = t;
                            numFreePositionsPerTrack[t] -= 1;
                        }
                    }
                    else if (numFreePositionsPerTrack[t] > 0 && CheckDistance(t, ycAreaIndex, ycAreaIndexPerTrackAndPosition, res) && CheckFrontRearRelation(t, ycAreaIndex, ycAreaIndexPerTrackAndPosition, res, ycAreaWhichHaveBeAtFrontTracksAgainstCurrentYcs, numTracks))
                    {
                        // Uses the same copy, slot and validSets steps as the round-robin path.
                        int[] tempStorage = new int[ycAreaIndexPerTrackAndPosition.GetLength(1)];
                        for (int nTemp2 = 0; nTemp2 < tempStorage.Length; nTemp2++)
                        {
                            tempStorage[nTemp2] = ycAreaIndexPerTrackAndPosition[t, nTemp2];
                        }
                        bool positionFound = false;
                        for (int i = 0; i < tempStorage.Length; i++)
                        {
                            if (tempStorage[i] < 0)
                            {
                                if (sYcAreaMustbeRightSide[ycAreaIndex] && i < tempStorage.Length / 2)
                                {
                                    continue;
                                }
                                if (sYcAreaMustbeLeftSide[ycAreaIndex] && i >= tempStorage.Length / 2)
                                {
                                    continue;
                                }
                                positionFound = true;
                                tempStorage[i] = ycAreaIndex;
                                break;
                            }
                        }
                        if (!positionFound)
                        {
                            // Unlike the round-robin path, a missing slot or an invalid
                            // permutation ends placement of the whole group. The remaining areas
                            // stay unassigned while the method still returns true.
                            break;
                        }

                        if (!CheckSolution(tempStorage, validSets))
                        {
                            break;
                        }// update result
                        for (int nTemp2 = 0; nTemp2 < tempStorage.Length; nTemp2++)
                        {
                            ycAreaIndexPerTrackAndPosition[t, nTemp2] = tempStorage[nTemp2];
                        }
                        ycAssignmentFromM1IntartsiaAlgorithm[ycAreaIndex] = t;
                        numFreePositionsPerTrack[t] -= 1;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the first track at or after startTrackToSearch whose positions are all free, or
        /// -1 if there is none; a start of 0 or below searches from track 0.
        /// </summary>
        static int FindFirstEmptyTrack(int[] numFreePositionsPerTrack, int numTracks, int numPositionsPerTrack, int startTrackToSearch = -1)
        {
            int t = 0;
            if (startTrackToSearch > 0)
            {
                t = startTrackToSearch;
            }

            for (; t < numTracks; t++)
            {
                if (numFreePositionsPerTrack[t] == numPositionsPerTrack)
                {
                    return t;
                }
            }
            return -1;
        }

        /// <summary>
        /// Works like FindFirstEmptyTrack but accepts any track with at least one free position.
        /// </summary>
        static int FindFirstNotCompletedTrack(int[] numFreePositionsPerTrack, int numTracks, int startTrackToSearch = -1)
        {
            int t = 0;
            if (startTrackToSearch > 0)
            {
                t = startTrackToSearch;
            }

            for (; t < numTracks; t++)
            {
                if (numFreePositionsPerTrack[t] >0)
                {
                    return t;
                }
            }
            return -1;
        }

        /// <summary>
        /// True when validSets finds a valid permutation of the slot contents for all problem
        /// kinds; free slots are passed as -1.
        /// </summary>
        static bool CheckSolution(int[] pAssignment, Valid4ElementSets64 validSets)
        {
            return (validSets.FindValidPermuation(pAssignment, ProblemKind.AllProblems) != null);
        }

        /// <summary>
        /// Checks the candidate against every area already on the track through the restriction
        /// matrix. A Conflict bit, or a NumLeadingZeros value below 5 in their distance counts,
        /// rejects the track; an empty track passes.
        /// </summary>
        static bool CheckDistance(int nTrack, int nFdfFieldId, int[,] ycAreaIndexPerTrackAndPosition, YarnCarrierAreaRestrictionMatrix res)
        {
            for (int i = 0; i < ycAreaIndexPerTrackAndPosition.GetLength(1); i++)
            {
                int ycAreaIndex = ycAreaIndexPerTrackAndPosition[nTrack, i];
                if (ycAreaIndex >= 0)
                {
                    var ycr = res.AreaInfos[nFdfFieldId].binaryRestrictions[ycAreaIndex];
                    YarnAreaRestrictions.BinaryRes br = ycr.restriction;
                    YarnCarrierAreaRestrictionMatrix.DistanceCounts bDistCounts = ycr.DistCounts;


                    if ((br & YarnAreaRestrictions.BinaryRes.Conflict) != 0)
                    {
                        return false;
                    }
                    else if ((bDistCounts.NumLeadingZeros < 5))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// For each area of the earlier group whose minNeedleDistance to the candidate is 0, that
        /// area must not sit on a track numbered above nTrack. For example, a candidate on track 3
        /// against such an area on track 5 gives false. Earlier areas on the same or lower tracks,
        /// or not yet placed, do not matter, and a null group always passes.
        /// </summary>
        static bool CheckFrontRearRelation(int nTrack, int nFdfFieldId, int[,] ycAreaIndexPerTrackAndPosition, YarnCarrierAreaRestrictionMatrix res, int[] ycAreaWhichHaveBeAtFrontTracksAgainstCurrentYcs, int numTracks)
        {
            if (ycAreaWhichHaveBeAtFrontTracksAgainstCurrentYcs == null)
            {
                return true;
            }

            for (int i = 0; i < ycAreaWhichHaveBeAtFrontTracksAgainstCurrentYcs.Length; i++)
            {
                int ycAreaIndex = ycAreaWhichHaveBeAtFrontTracksAgainstCurrentYcs[i];

                bool exactlyBelowCondictionMatches = res.AreaInfos[nFdfFieldId].binaryRestrictions[ycAreaIndex].DistCounts.minNeedleDistance == 0;
                if (exactlyBelowCondictionMatches)
                {
                    for (int t = nTrack + 1; t < numTracks; t++)
                    {
                        for (int p = 0; p < ycAreaIndexPerTrackAndPosition.GetLength(1); p++)
                        {
                            if (ycAreaIndexPerTrackAndPosition[t, p] == ycAreaIndex)
                            {
                                return false;
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// for adf machines, the diamonds in the middle of the intatsia patch must be well positioned.
        /// </summary>
        /// <param name="sortedYcAreaIndices"></param>
        /// <param name="sYcAreaMustbeLeftSide"></param>
        /// <param name="sYcAreaMustbeRightSide"></param>
        static void SetBasePosition(int[] sortedYcAreaIndices, bool[] sYcAreaMustbeLeftSide, bool[] sYcAreaMustbeRightSide)
        {
            // initially no area is set to a specific side

            for (int nTemp = 0; nTemp < sYcAreaMustbeLeftSide.Length; nTemp++)
            {
                sYcAreaMustbeLeftSide[nTemp] = false;
            }
            for (int nTemp = 0; nTemp < sYcAreaMustbeRightSide.Length; nTemp++)
            {
                sYcAreaMustbeRightSide[nTemp] = false;
            }

            // The middle index stays unrestricted. For example, five areas give left for indices 0
            // and 1, no side for 2, and right for 3 and 4; four areas give left for 0 and 1, no
            // side for 2, and right for 3.
            int median = sortedYcAreaIndices.Length / 2;
            for (int nTemp = 0; nTemp < sortedYcAreaIndices.Length; nTemp++)
            {
                int ycAreaIndex = sortedYcAreaIndices[nTemp];
                if (nTemp < median)
                {
                    sYcAreaMustbeLeftSide[ycAreaIndex] = true;
                }
                else if (nTemp > median)
                {
                    sYcAreaMustbeRightSide[ycAreaIndex] = true;
                }
            }
        }
    }

}
