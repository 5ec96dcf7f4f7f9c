/*
 * Works out which of two crossing wales lies on top at each crossing and turns that into layer
 * numbers on the knitted loops. Each wale gets a WaleOverlapDescriptor that holds its grid lines
 * and every relation it takes part in. CreateWaleLines scales all lines into integer segments
 * tagged with wale index and line position. CreateRelationForIntersection takes a crossing of two
 * wales, walks both wales' loops row by row against the racking table to decide which is on top,
 * and records a relation with a range of ±0.6 on each wale; that relation object is shared by both
 * wales' lists. CalculateZOrder turns the relations into a graph of below/above edges and gives
 * each range a ZIndex, and AssignZValues copies those onto the loops' BaseLayer and HeadLayer.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Phx.Infrastructure.Graphics;
using System;

namespace Phx.Components.UI.Views.GA_Processor
{
    /// <summary>
    /// Holds one WaleOverlapDescriptor per wale; SetLinesForWale must have been called for every
    /// wale before any method that reads Lines (line totals, coordinate maxima, segment creation,
    /// relation creation, z assignment), since a null Lines throws there.
    /// </summary>
    public class GA_WaleOverlapps
    {
        
        /// <summary>
        /// A stretch [UMin, UMax] of one wale measured in line positions, where line i covers
        /// positions i to i + 1, plus the graph state CalculateZOrder builds: ZIndex, the count
        /// NumSmaler of ranges still pending below, and LagerRanges, the ranges that must lie
        /// above.
        /// </summary>
        public class OverlapRangeDescriptor
        {
            public int WaleIndex;
            public float UMin;
            public float UMax;
            public int ZIndex;
            /// <summary>
            /// Incremented once per edge from a range below and decremented as each of those is
            /// processed, so it reaches zero only when every range below has its final ZIndex.
            /// </summary>
            public int NumSmaler;
            /// <summary>
            /// Stays null for ranges that are never the lower side of a relation; CalculateZOrder
            /// creates it the first time the range appears as bottom.
            /// </summary>
            public List<OverlapRangeDescriptor> LagerRanges;

            public OverlapRangeDescriptor(int waleIndex, float uMin, float uMax)
            {
                this.WaleIndex = waleIndex;
                this.UMin = uMin;
                this.UMax = uMax;
                // -1 marks a range CalculateZOrder has not reached yet, which is how it adds each
                // bottom range to its open list only once.
                this.ZIndex = -1;
                this.NumSmaler = 0;
            }

            /// <summary>
            /// Formats the wale index, the wale indices of the ranges above and the bounds, e.g. "3
            /// &lt; 5,7:(3.50:5.50)", using the current culture's decimal separator; the list part
            /// is empty while LagerRanges is null.
            /// </summary>
            public override string ToString()
            {
                string x = WaleIndex.ToString() + " < ";
                if (LagerRanges != null)
                {
                    for (int i = 0; i < LagerRanges.Count; i++)
                    {
                        OverlapRangeDescriptor d = LagerRanges[i];
                        x += d.WaleIndex.ToString();
                        if (i < LagerRanges.Count - 1)
                        {
                            x += ",";
                        }
                    }
                }
                return x + ":(" + UMin.ToString("0.00") + ":" + UMax.ToString("0.00") + ")";
            }
        }

        /// <summary>
        /// Pairs the two wale ranges that meet at one intersection and says which lies on top;
        /// AddRelation puts the same instance in both wales' Overlaps lists, so reassigning Range1
        /// or Range2 is seen from both wales.
        /// </summary>
        public class OverlapRelationDescriptor
        {
            public OverlapRangeDescriptor Range1;

            public OverlapRangeDescriptor Range2;

            /// <summary>
            /// Starts as Unkonwn; CreateRelationForIntersection sets only Range1IsTop or
            /// Range2IsTop, while CalculateZOrder also accepts the Base kinds and adds no edge for
            /// Unkonwn or UnkonwnClassified.
            /// </summary>
            public RelationKind Relation;
            public TaggedFloatIntersection2d inter;
            public int intersectionIndex;

            public enum RelationKind
            {
                Unkonwn,
                Range1IsTop,
                Range2IsTop,
                Range1IsBaseOfRange2Right,
                Range2IsBaseOfRange1Right,
                Range1IsBaseOfRange2Left,
                Range2IsBaseOfRange1Left,
                UnkonwnClassified
            }

            public OverlapRelationDescriptor(OverlapRangeDescriptor range1, OverlapRangeDescriptor range2, TaggedFloatIntersection2d intersection, int interIndex)
            {
                this.Range1 = range1;
                this.Range2 = range2;
                this.inter = intersection;
                this.intersectionIndex = interIndex;
                Relation = RelationKind.Unkonwn;
            }

            /// <summary>
            /// Checks Range1 first, so when both ranges belong to the same wale Range1 is returned;
            /// gives null when neither range belongs to the wale.
            /// </summary>
            public OverlapRangeDescriptor RangeOfWale(int waleIndex)
            {
                if (Range1.WaleIndex == waleIndex)
                {
                    return Range1;
                }
                if (Range2.WaleIndex == waleIndex)
                {
                    return Range2;
                }
                return null;
            }

            /// <summary>
            /// Counterpart of RangeOfWale: with both ranges on the same wale it returns Range2, so
            /// the two methods still yield different ranges; null when the wale is not involved.
            /// </summary>
            public OverlapRangeDescriptor RangeNotOfWale(int waleIndex)
            {
                if (Range1.WaleIndex == waleIndex)
                {
                    return Range2;
                }
                if (Range2.WaleIndex == waleIndex)
                {
                    return Range1;
                }
                return null;
            }

            public override string ToString()
            {
                return Range1.ToString() + " - " + Relation.ToString() + " - " + Range2.ToString();
            }
        }

        /// <summary>
        /// Per-wale state: the wale's grid lines in order along the wale, and every relation that
        /// involves this wale.
        /// </summary>
        public class WaleOverlapDescriptor
        {
            public int WaleIndex;

            public List<OverlapRelationDescriptor> Overlaps;

            public List<GA_GridLine> Lines;
            /// <summary>
            /// Added to a range's ZIndex to give the minimum ZIndex of each range above it in
            /// CalculateZOrder; 1 unless changed from outside.
            /// </summary>
            public int ThicknessOfWale;


            public WaleOverlapDescriptor(int waleIndex)
            {
                this.WaleIndex = waleIndex;
                this.ThicknessOfWale = 1;
                Overlaps = new List<GA_WaleOverlapps.OverlapRelationDescriptor>();
            }
            /// <summary>
            /// Sorts ascending by this wale's own range first (see CompareRanges).
            /// </summary>
            public void SortOverlapRanges()
            {
                Overlaps.Sort(CompareRanges);
            }

            /// <summary>
            /// this function can only be used after the overlaps are sorted with SortOverlapRanges
            /// </summary>
            public void RemoveDuplicateOverlapRangesAfterSort()
            {
                // In-place compaction: i is the last kept entry and j scans ahead; an entry is
                // dropped when it refers to the same two range objects as entry i, in the same or
                // swapped order, which is exactly when the flag named different is set. E.g. [A,
                // A2, B] where A2 holds A's two ranges: j=1 is dropped, B is copied into slot 1,
                // and everything from index 2 on is removed, leaving [A, B].
                List<OverlapRelationDescriptor> ranges = Overlaps;
                int i = 0;
                for (int j = 1; j < ranges.Count; j++)
                {
                    bool different = false;
                    // Comparison is by reference, so two relations with equal but separate range
                    // objects are both kept.
                    if (ranges[i].Range1 == ranges[j].Range1)
                    {
                        if (ranges[i].Range2 == ranges[j].Range2)
                        {
                            different = true;
                        }
                    }
                    else if (ranges[i].Range1 == ranges[j].Range2 && ranges[i].Range2 == ranges[j].Range1)
                    {
                        different = true;
                    }
                    if (!different)
                    {
                        i++;
                        if (i != j)
                        {
                            ranges[i] = ranges[j];
                        }
                    }
                }
                // Removes the tail past the last kept entry; with zero or one entry nothing is
                // removed.
                if (i + 1 < ranges.Count)
                {
                    ranges.RemoveRange(i + 1, ranges.Count - i - 1);
                }
            }
            
            public void SetLines(List<GA_GridLine> lines)
            {
                this.Lines = lines;
            }

            /// <summary>
            /// Sort key in order: this wale's range UMin, then its UMax, then the other range's
            /// UMin and UMax, then the other wale's index. Relations added through AddRelation
            /// always involve this wale, so RangeOfWale finds a range for them.
            /// </summary>
            private int CompareRanges(OverlapRelationDescriptor r1, OverlapRelationDescriptor r2)
            {
                OverlapRangeDescriptor myRange1 = r1.RangeOfWale(WaleIndex);
                OverlapRangeDescriptor myRange2 = r2.RangeOfWale(WaleIndex);

                float comp1 = myRange1.UMin;
                float comp2 = myRange2.UMin;

                if (comp1 != comp2)
                {
                    return comp1.CompareTo(comp2);
                }

                comp1 = myRange1.UMax;
                comp2 = myRange2.UMax;
                if (comp1 != comp2)
                {
                    return comp1.CompareTo(comp2);
                }
                OverlapRangeDescriptor otherRange1 = r1.RangeNotOfWale(WaleIndex);
                OverlapRangeDescriptor otherRange2 = r2.RangeNotOfWale(WaleIndex);

                comp1 = otherRange1.UMin;
                comp2 = otherRange2.UMin;

                if (comp1 != comp2)
                {
                    return comp1.CompareTo(comp2);
                }
                comp1 = otherRange1.UMax;
                comp2 = otherRange2.UMax;
                if (comp1 != comp2)
                {
                    return comp1.CompareTo(comp2);
                }
                // Relations sharing the same range objects tie on every key, so sorting places
                // them within one run of equal entries.
                return otherRange1.WaleIndex.CompareTo(otherRange2.WaleIndex);
            }
        }

        /// <summary>
        /// Entry i carries WaleIndex i, so intersection SegIds and range WaleIndex values index
        /// this array directly.
        /// </summary>
        public WaleOverlapDescriptor[] Wales;

        private GA_Overlaps outerOverlaps;

        /// <summary>
        /// Largest P2 X and Y over all lines as last computed by MaxCoordinateValues, which
        /// recomputes them whenever maxCoordsValid is false.
        /// </summary>
        private FloatVector2d maxCoords;

        private bool maxCoordsValid;

        public GA_WaleOverlapps(int numWales, GA_Overlaps outerOverlaps)
        {
            Wales = new WaleOverlapDescriptor[numWales];
            for (int i = 0; i < numWales; i++)
            {
                Wales[i] = new WaleOverlapDescriptor(i);
            }
            this.outerOverlaps = outerOverlaps;
            maxCoordsValid = false;
        }

        /// <summary>
        /// The list is stored by reference, not copied; its order defines the line positions that
        /// intersection parameters and range bounds index.
        /// </summary>
        public void SetLinesForWale(int waleIndex, List<GA_GridLine> lines)
        {
            Wales[waleIndex].SetLines(lines);
        }

        /// <summary>
        /// Used to size the segment list and the progress total in CreateWaleLines.
        /// </summary>
        public int TotalNumberOfWaleLines()
        {
            int numLines = 0;
            foreach (WaleOverlapDescriptor waleDesc in Wales)
            {
                numLines += waleDesc.Lines.Count;
            }
            return numLines;
        }

        /// <summary>
        /// Maxima start at 0, so the result is never negative, and only the P2 end of each line is
        /// looked at.
        /// </summary>
        public FloatVector2d MaxCoordinateValues()
        {
            if (!maxCoordsValid)
            {
                maxCoords.X = 0.0f;
                maxCoords.Y = 0.0f;
                foreach (WaleOverlapDescriptor waleDesc in Wales)
                {
                    foreach (GA_GridLine line in waleDesc.Lines)
                    {
                        maxCoords.X = Math.Max(maxCoords.X, line.P2.Pos.X);
                        maxCoords.Y = Math.Max(maxCoords.Y, line.P2.Pos.Y);
                    }
                }
            }
            return maxCoords;
        }

        /// <summary>
        /// Scales every line so the largest P2 coordinate maps to 32768, then truncates to ints;
        /// e.g. with a maximum X of 200 the factor is 163.84 and X = 50 becomes 8192. Segments come
        /// out wale by wale, in line order within each wale.
        /// </summary>
        public void CreateWaleLines(out List<TaggedIntLineSegment2d<int>> lineSegments, GA_ProgressMonitor monitor)
        {
            FloatVector2d maxCoords = MaxCoordinateValues();
            float scaleX = (32768f / maxCoords.X);
            float scaleY = (32768f / maxCoords.Y);

            int totalNumberLines = TotalNumberOfWaleLines();
            lineSegments = new List<TaggedIntLineSegment2d<int>>(totalNumberLines);
            // monitor may be null; it only receives the total line count as MaxRows.
            if (monitor != null)
            {
                monitor.MaxRows = totalNumberLines;
            }
            int progress = 0;
            foreach (WaleOverlapDescriptor waleDesc in Wales)
            {
                for (int i = 0; i < waleDesc.Lines.Count; i++)
                {
                    GA_GridLine line = waleDesc.Lines[i];
                    GA_KnittingElementLoop loop = line.Loop;
                    float p1X = line.P1.Pos.X * scaleX;
                    float p1Y = line.P1.Pos.Y * scaleY;
                    float p2X = line.P2.Pos.X * scaleX;
                    float p2Y = line.P2.Pos.Y * scaleY;
                    IntVector2d p1 = new IntVector2d((int)p1X, (int)p1Y);
                    IntVector2d p2 = new IntVector2d((int)p2X, (int)p2Y);
                    // The tag is the loop's wale index and the parameter runs from IndexInWale to
                    // IndexInWale + 1; CreateRelationForIntersection reads an intersection's SegId
                    // as a wale index and truncates its T to pick a line, matching these values.
                    TaggedIntLineSegment2d<int> seg = new TaggedIntLineSegment2d<int>(p1, p2, loop.WaleIndex, (float)loop.IndexInWale, (float)loop.IndexInWale + 1);
                    lineSegments.Add(seg);
                    progress++;
                    if (monitor != null)
                    {
                        monitor.MaxRows = totalNumberLines;
                    }
                }
            }
        }

        /// <summary>
        /// The same object goes into both wales' lists, and into one list twice when both ranges
        /// belong to the same wale.
        /// </summary>
        public void AddRelation(OverlapRelationDescriptor desc)
        {
            Wales[desc.Range1.WaleIndex].Overlaps.Add(desc);
            Wales[desc.Range2.WaleIndex].Overlaps.Add(desc);
        }

        /// <summary>
        /// Decides which of the two wales meeting at inter lies on top and records a Range1IsTop or
        /// Range2IsTop relation. It returns without recording anything when either loop lacks an
        /// upper neighbor or ColumneNumbersPerRow, or when the rows to compare run out.
        /// </summary>
        public void CreateRelationForIntersection(GA_Types.RackingDifferenz[][] leftRacking, GA_Types.RackingDifferenz[][] rightRacking, TaggedFloatIntersection2d inter, int intersectionIndex)
        {
            int waleIndex1 = inter.SegId1;
            int waleIndex2 = inter.SegId2;
            // T is truncated to a line index, and an index past the end is clamped to the last
            // line; e.g. T1 = 4.3 picks Lines[4].
            int iT1 = (int)inter.T1;
            int iT2 = (int)inter.T2;
            WaleOverlapDescriptor waleDesc1 = Wales[waleIndex1];
            WaleOverlapDescriptor waleDesc2 = Wales[waleIndex2];
            GA_GridLine line1;

            if (iT1 >= waleDesc1.Lines.Count)
            {
                line1 = waleDesc1.Lines[waleDesc1.Lines.Count - 1];
            }
            else
            {
                line1 = waleDesc1.Lines[iT1];
            }
            GA_GridLine line2;
            if (iT2 >= waleDesc2.Lines.Count)
            {
                line2 = waleDesc2.Lines[waleDesc2.Lines.Count - 1];
            }
            else
            {
                line2 = waleDesc2.Lines[iT2];
            }
            GA_KnittingElementLoop loop1 = line1.Loop;
            GA_KnittingElementLoop loop2 = line2.Loop;
            Stack<GA_KnittingElementLoop> upperLoops1 = new Stack<GA_KnittingElementLoop>();
            Stack<GA_KnittingElementLoop> upperLoops2 = new Stack<GA_KnittingElementLoop>();

            if (loop1.UpperNeighbor == null || loop2.UpperNeighbor == null)
            {
                return;
            }
            int row1 = loop1.KnitRow;
            int row2 = loop2.KnitRow;
            int row1upper = loop1.UpperNeighbor.KnitRow;
            int row2upper = loop2.UpperNeighbor.KnitRow;
            // The compared window runs from the lower of the two loops' rows up to the higher of
            // their upper neighbors' rows; e.g. rows 10 and 12 with upper neighbors at 11 and 14
            // give rows 10 to 14.
            int lowerOfLoops = Math.Min(row1, row2);
            int upperOfLoops = Math.Max(row1upper, row2upper);

            //collect the lower stitches of both stitches down to the lower row
            Stack<GA_KnittingElementLoop> lowerLoops1 = new Stack<GA_KnittingElementLoop>();
            GA_KnittingElementLoop lowerLoop1 = loop1;
            // Follows the first LowerNeighbors entry of type LinkeMasche or RechteMasche and stops
            // when there is none; the last loop pushed can lie below lowerOfLoops because the row
            // is only checked on the next pass.
            while (lowerLoop1 != null && lowerLoop1.KnitRow >= lowerOfLoops)
            {
                GA_KnittingElementLoop next = null;
                foreach (GA_KnittingElementLoopTuckFloat neighbor in lowerLoop1.LowerNeighbors)
                {
                    if (neighbor.Typ == GA_KnittingElement.KnittingElementType.LinkeMasche || neighbor.Typ == GA_KnittingElement.KnittingElementType.RechteMasche)
                    {
                        next = neighbor as GA_KnittingElementLoop;
                        break;
                    }
                }
                lowerLoop1 = next;
                if (lowerLoop1 != null)
                {
                    lowerLoops1.Push(lowerLoop1);
                }
            }
            // Reversing into upperLoops1 puts the lowest loop at the bottom, so once loop1 and its
            // upper chain are pushed on top, popping yields the wale's loops from the highest row
            // downward.
            while (lowerLoops1.Count > 0)
            {
                upperLoops1.Push(lowerLoops1.Pop());
            }

            Stack<GA_KnittingElementLoop> lowerLoops2 = new Stack<GA_KnittingElementLoop>();
            GA_KnittingElementLoop lowerLoop2 = loop2;
            while (lowerLoop2 != null && lowerLoop2.KnitRow >= lowerOfLoops)
            {
                GA_KnittingElementLoop next = null;
                foreach (GA_KnittingElementLoopTuckFloat neighbor in lowerLoop2.LowerNeighbors)
                {
                    if (neighbor.Typ == GA_KnittingElement.KnittingElementType.LinkeMasche || neighbor.Typ == GA_KnittingElement.KnittingElementType.RechteMasche)
                    {
                        next = neighbor as GA_KnittingElementLoop;
                        break;
                    }
                }
                lowerLoop2 = next;
                if (lowerLoop2 != null)
                {
                    lowerLoops2.Push(lowerLoop2);
                }
            }
            while (lowerLoops2.Count > 0)
            {
                upperLoops2.Push(lowerLoops2.Pop());
            }

            //collect the upper neighbors of both stitches up to the upper row
            for (GA_KnittingElementLoop l = loop1; l != null && l.KnitRow <= upperOfLoops; l = l.UpperNeighbor)
            {
                upperLoops1.Push(l);
            }
            for (GA_KnittingElementLoop l = loop2; l != null && l.KnitRow <= upperOfLoops; l = l.UpperNeighbor)
            {
                upperLoops2.Push(l);
            }

            bool resultIsTop = true;


            // l1 and l2 are the highest loops; u and u2 are row upperOfLoops as offsets into their
            // ColumneNumbersPerRow, indexed from each loop's own KnitRow.
            GA_KnittingElementLoop l1 = upperLoops1.Pop();
            GA_KnittingElementLoop l2 = upperLoops2.Pop();

            int u = upperOfLoops - l1.KnitRow;
            int u2 = upperOfLoops - l2.KnitRow;

            if (l1.ColumneNumbersPerRow == null || l2.ColumneNumbersPerRow == null)
            {
                return;
            }

            // Lowers the start row until both loops have an entry for it, switching to the next
            // lower loop when the row drops below the current loop's KnitRow.
            while ((u >= l1.ColumneNumbersPerRow.Length || u2 >= l2.ColumneNumbersPerRow.Length) && upperOfLoops > lowerOfLoops)
            {
                upperOfLoops--;
                u = upperOfLoops - l1.KnitRow;
                u2 = upperOfLoops - l2.KnitRow;
                if (u < 0)
                {
                    l1 = upperLoops1.Pop();
                    u = upperOfLoops - l1.KnitRow;
                }
                if (u2 < 0)
                {
                    l2 = upperLoops2.Pop();
                    u2 = upperOfLoops - l2.KnitRow;
                }
            }
            // No row above lowerOfLoops is left to compare, so no relation is recorded.
            if (upperOfLoops <= lowerOfLoops)
            {
                return;
            }
            // A column number packs a 2-bit index in its low bits and the column in the rest; the
            // column minus that row's leftRacking Amount at that index is the compared position.
            // E.g. 45 gives index 1 and column 11, and with an Amount of 3 the position is 8.
            // leftRacking needs an entry for each row in the window.
            short columnNumber1 = l1.ColumneNumbersPerRow[u];
            int inDirectionIndex = columnNumber1 & 0x003;
            int winForStitch1 = (columnNumber1 >> 2) - leftRacking[upperOfLoops][inDirectionIndex].Amount;

            int columnNumber2 = l2.ColumneNumbersPerRow[u2];
            int inDirectionIndex2 = columnNumber2 & 0x003;
            int winForStitch2 = (columnNumber2 >> 2) - leftRacking[upperOfLoops][inDirectionIndex2].Amount;

            //right is bigger = smaller column number;
            bool rightIsBigger = winForStitch1 < winForStitch2;
            int r = upperOfLoops;
            // The left-right order at the top row is the reference; scanning downward, the first
            // row where it flips decides the result.
            for (r = upperOfLoops; r > lowerOfLoops; r--)
            {
                u = r - l1.KnitRow;
                if (u < 0)
                {
                    // Running out of lower loops ends the method without a relation.
                    if (upperLoops1.Count == 0)
                    {
                        return;
                    }
                    l1 = upperLoops1.Pop();
                    u = r - l1.KnitRow;
                }
                u2 = r - l2.KnitRow;
                if (u2 < 0)
                {
                    if (upperLoops2.Count == 0)
                    {
                        return;
                    }
                    l2 = upperLoops2.Pop();
                    u2 = r - l2.KnitRow;
                }
                short columnNumber1_ = l1.ColumneNumbersPerRow[u];
                inDirectionIndex = columnNumber1_ & 0x003;
                winForStitch1 = (columnNumber1_ >> 2) - leftRacking[r][inDirectionIndex].Amount;

                columnNumber2 = l2.ColumneNumbersPerRow[u2];
                inDirectionIndex2 = columnNumber2 & 0x003;
                winForStitch2 = (columnNumber2 >> 2) - leftRacking[r][inDirectionIndex2].Amount;

                bool thisRowRightIsBigger = winForStitch1 < winForStitch2;
                // At the flip, the stitch with the larger packed index is taken as the lower one:
                // a larger index on wale 1 makes Range2 top, a smaller one keeps Range1 top, and
                // equal indices keep the default. If no row flips, Range1 is also reported as top.
                if (thisRowRightIsBigger != rightIsBigger)
                {
                    if (inDirectionIndex > inDirectionIndex2)
                    {
                        resultIsTop = false;
                        break;
                    }
                    if (inDirectionIndex < inDirectionIndex2)
                    {
                        resultIsTop = true;
                    }
                    break;
                }
            }
            // Each range spans 0.6 on either side of its T, e.g. T1 = 4.3 gives [3.7, 4.9], which
            // RoundToZeroPointFive turns into [3.5, 5.5].
            OverlapRangeDescriptor desc1 = new OverlapRangeDescriptor(inter.SegId1, inter.T1 - 0.6f, inter.T1 + 0.6f);
            OverlapRangeDescriptor desc2 = new OverlapRangeDescriptor(inter.SegId2, inter.T2 - 0.6f, inter.T2 + 0.6f);
            OverlapRelationDescriptor rel = new OverlapRelationDescriptor(desc1, desc2, inter, intersectionIndex);
            if (resultIsTop)
            {
                rel.Relation = OverlapRelationDescriptor.RelationKind.Range1IsTop;
            }
            else
            {
                rel.Relation = OverlapRelationDescriptor.RelationKind.Range2IsTop;
            }
            AddRelation(rel);
        }

    /**
	 * Calculate the z indexes of overlap levels
	 */
    public void CalculateZOrder()
        {
            // Builds a graph with an edge from each bottom range to its top range, then assigns
            // ZIndex values in topological order, so every top range ends at least ThicknessOfWale
            // above each range below it. Ranges on a cycle never reach NumSmaler 0 and are never
            // queued.
            List<OverlapRangeDescriptor> openRanges = new List<OverlapRangeDescriptor>();

            // first collect all the ranges, and calculate for each range the number of ranges that must be above it.
            int totalNumRanges = 0;

            foreach (WaleOverlapDescriptor waleDesc in Wales)
            {
                //Collect an initial list of open ranges to work with
                foreach (OverlapRelationDescriptor rel in waleDesc.Overlaps)
                {
                    OverlapRangeDescriptor bottomRange = null;
                    OverlapRangeDescriptor topRange = null;
                    // Each relation sits in both wales' lists, so it is handled only from Range1's
                    // wale, which adds its edge once.
                    if (waleDesc.WaleIndex == rel.Range1.WaleIndex)
                    {
                        switch (rel.Relation)
                        {
                            // Unkonwn, and UnkonwnClassified, which has no case, add no edge.
                            case OverlapRelationDescriptor.RelationKind.Unkonwn:
                                break;
                            case OverlapRelationDescriptor.RelationKind.Range1IsTop:
                            case OverlapRelationDescriptor.RelationKind.Range2IsBaseOfRange1Right:
                            case OverlapRelationDescriptor.RelationKind.Range1IsBaseOfRange2Left:
                                bottomRange = rel.Range2;
                                topRange = rel.Range1;
                                break;
                            case OverlapRelationDescriptor.RelationKind.Range2IsTop:
                            case OverlapRelationDescriptor.RelationKind.Range1IsBaseOfRange2Right:
                            case OverlapRelationDescriptor.RelationKind.Range2IsBaseOfRange1Left:
                                bottomRange = rel.Range1;
                                topRange = rel.Range2;
                                break;
                        }
                    }

                    if (bottomRange != null)
                    {
                        totalNumRanges++;
                        // A bottom range gets ZIndex 0, a place in openRanges and an edge list
                        // only on its first appearance; ranges that are only ever on top stay out
                        // of openRanges and keep ZIndex -1 until a range below raises them.
                        if (bottomRange.ZIndex < 0)
                        {
                            bottomRange.ZIndex = 0;
                            openRanges.Add(bottomRange);
                            bottomRange.LagerRanges = new List<OverlapRangeDescriptor>();
                        }
                        bottomRange.LagerRanges.Add(topRange);
                        topRange.NumSmaler++;
                    }
                }
            }

            Stack<OverlapRangeDescriptor> noMoreRangesBelow = new Stack<OverlapRangeDescriptor>();
            // Starts from the ranges with nothing below them.
            for (int i = 0; i < openRanges.Count; i++)
            {
                if (openRanges[i].NumSmaler == 0)
                {
                    noMoreRangesBelow.Push(openRanges[i]);
                }
            }
            //We process all range now in the correct order, so no recursiv inspection is needed

            int maxZIndex = 0;
            // Example with thickness 1 and edges A→B, B→C and A→C: A pops first, B becomes 1 and
            // is pushed, C becomes 1 with one edge left; B then raises C to 2 and pushes it.
            while (noMoreRangesBelow.Count != 0)
            {
                OverlapRangeDescriptor noMoreRangesBel = noMoreRangesBelow.Pop();
                //only inspect processed ranges
                if (noMoreRangesBel.LagerRanges != null)
                {
                    // The step uses the thickness of the lower range's wale.
                    int thickness = Wales[noMoreRangesBel.WaleIndex].ThicknessOfWale;
                    foreach (OverlapRangeDescriptor topRange in noMoreRangesBel.LagerRanges)
                    {
                        // Max keeps the highest requirement over all ranges below, so the order in
                        // which ready ranges are popped does not change the final values.
                        topRange.ZIndex = Math.Max(topRange.ZIndex, noMoreRangesBel.ZIndex + thickness);
                        maxZIndex = Math.Max(maxZIndex, topRange.ZIndex);
                        topRange.NumSmaler--;
                        if (topRange.NumSmaler == 0)
                        {
                            noMoreRangesBelow.Push(topRange);
                        }
                    }
                }
            }

            // Counts bottom ranges still waiting on ranges below after propagation, and how many
            // bottom ranges sit at each ZIndex; every ZIndex set above is tracked in maxZIndex, so
            // the layer index stays in range.
            int unclassified = 0;
            int[] countsPerLayer = new int[maxZIndex + 1];

            for (int i = 0; i < openRanges.Count; i++)
            {
                if (openRanges[i].NumSmaler != 0)
                {
                    unclassified++;
                }
                countsPerLayer[openRanges[i].ZIndex]++;

            }
        }

        public int AssignZValues()
        {
            int maxZ = 0;
            foreach (WaleOverlapDescriptor waleDesc in Wales)
            {

                foreach (OverlapRelationDescriptor rel in waleDesc.Overlaps)
                {
                    OverlapRangeDescriptor range = rel.RangeOfWale(waleDesc.WaleIndex);

                    // Floor and Ceiling widen to whole line indices, clamped to the wale's lines;
                    // the exact checks below decide what is written.
                    int uMin = (int)Math.Floor(range.UMin);
                    int uMax = (int)Math.Ceiling(range.UMax);
                    if (uMin < 0)
                    {
                        uMin = 0;
                    }
                    if (uMax >= waleDesc.Lines.Count)
                    {
                        uMax = waleDesc.Lines.Count - 1;
                    }
                    for (int i = uMin; i <= uMax; i++)
                    {
                        GA_GridLine line = waleDesc.Lines[i];
                        GA_KnittingElementLoop loop = line.Loop;
                        if (i >= range.UMin && i <= range.UMax)
                        {
                            // A later relation overwrites an earlier one for the same loop, and a
                            // range CalculateZOrder never reached writes its ZIndex of -1.
                            loop.BaseLayer = range.ZIndex;
                            maxZ = Math.Max(maxZ, loop.BaseLayer);
                        }
                        if (i + 1 >= range.UMin && i + 1 <= range.UMax)
                        {
                            loop.HeadLayer = range.ZIndex;
                            maxZ = Math.Max(maxZ, loop.HeadLayer);
                        }
                    }
                }
            }
            return maxZ;
        }
        #region Round Number to 0.5 Steps

        /// <summary>
        /// Moves UMin down to the largest half step strictly below it and UMax up to the smallest
        /// half step not below it; e.g. [3.7, 4.9] becomes [3.5, 5.5], and UMin 3.5 becomes 2.5
        /// while UMax 3.5 stays. Only the visited wale's own range is changed per relation, and the
        /// other range is handled when its own wale is visited.
        /// </summary>
        public void RoundToZeroPointFive()
        {
            foreach (WaleOverlapDescriptor waleDesc in Wales)
            {
                for (int i = 0; i < waleDesc.Overlaps.Count; i++)
                {
                    OverlapRangeDescriptor range = waleDesc.Overlaps[i].RangeOfWale(waleDesc.WaleIndex);
                    float uMin = range.UMin;
                    float uMax = range.UMax;

                    float floor = (float)Math.Floor(uMin);
                    if (uMin - floor > 0.5f)
                    {
                        uMin = floor + 0.5f;
                    }
                    else
                    {
                        uMin = floor - 0.5f;
                    }
                    float floor2 = (float)Math.Floor(uMax);
                    if (uMax - floor2 > 0.5f)
                    {
                        uMax = floor2 + 1.5f;
                    }
                    else
                    {
                        uMax = floor2 + 0.5f;
                    }

                    range.UMin = uMin;
                    range.UMax = uMax;
                }
            }
        }


        /// <summary>
        /// Within each wale, joins overlapping own ranges of different relations: the earlier
        /// entry's range object is widened to the union and the later relation is pointed at it, so
        /// both then share one object. E.g. [3.5, 5.5] and [5.0, 6.5] become one object [3.5, 6.5].
        /// </summary>
        public void MergeOverlapingRelations()
        {
            foreach (WaleOverlapDescriptor waleDesc in Wales)
            {
                for (int i = 0; i < waleDesc.Overlaps.Count; i++)
                {
                    for (int j = i + 1; j < waleDesc.Overlaps.Count; j++)
                    {
                        float i0;
                        float i1;
                        float j0;
                        float j1;

                        OverlapRangeDescriptor irange = null;
                        OverlapRangeDescriptor jrange = null;
                        // Same lookup as RangeOfWale, Range1 first; Debugger.Break stops in an
                        // attached debugger when a relation does not involve this wale.
                        if (waleDesc.Overlaps[i].Range1.WaleIndex == waleDesc.WaleIndex)
                        {
                            i0 = waleDesc.Overlaps[i].Range1.UMin;
                            i1 = waleDesc.Overlaps[i].Range1.UMax;
                            irange = waleDesc.Overlaps[i].Range1;
                        }
                        else if (waleDesc.Overlaps[i].Range2.WaleIndex == waleDesc.WaleIndex)
                        {
                            i0 = waleDesc.Overlaps[i].Range2.UMin;
                            i1 = waleDesc.Overlaps[i].Range2.UMax;
                            irange = waleDesc.Overlaps[i].Range2;
                        }
                        else
                        {
                            Debugger.Break();
                            i0 = 0;
                            i1 = 0;
                        }
                        if (waleDesc.Overlaps[j].Range1.WaleIndex == waleDesc.WaleIndex)
                        {
                            j0 = waleDesc.Overlaps[j].Range1.UMin;
                            j1 = waleDesc.Overlaps[j].Range1.UMax;
                            jrange = waleDesc.Overlaps[j].Range1;
                        }
                        else if (waleDesc.Overlaps[j].Range2.WaleIndex == waleDesc.WaleIndex)
                        {
                            j0 = waleDesc.Overlaps[j].Range2.UMin;
                            j1 = waleDesc.Overlaps[j].Range2.UMax;
                            jrange = waleDesc.Overlaps[j].Range2;
                        }
                        else
                        {
                            Debugger.Break();
                            j0 = 0;
                            j1 = 0;
                        }
                        //these are different ranges
                        if (irange != jrange)
                        {
                            //interval intersection
                            float max = Math.Min(i1, j1);
                            // The inner scan ends at the first later entry that does not overlap,
                            // so it finds every overlap only when entries are sorted by their own
                            // UMin, as SortRanges leaves them.
                            if (Math.Max(i0, j0) > max) 
                            {
                                break; //no intersection
                            }

                            float min = Math.Min(i0, j0);
                            float max2 = Math.Max(i1, j1);
                            irange.UMin = min;
                            irange.UMax = max2;
                            // The new reference goes into the relation object shared with the
                            // other wale's list, while the other wale's own range is left
                            // unchanged.
                            if (waleDesc.Overlaps[j].Range1 == jrange)
                            {
                                waleDesc.Overlaps[j].Range1 = irange;
                            }
                            else if (waleDesc.Overlaps[j].Range2 == jrange)
                            {
                                waleDesc.Overlaps[j].Range2 = irange;
                            }
                            else
                            {
                                Debugger.Break();
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Sorts every wale's relations by that wale's own range; see CompareRanges.
        /// </summary>
        public void SortRanges()
        {
            foreach (WaleOverlapDescriptor waleDesc in Wales)
            {
                waleDesc.SortOverlapRanges();
            }
        }

        /// <summary>
        /// Sorts first because the per-wale removal only detects duplicates that sit next to each
        /// other.
        /// </summary>
        public void RemoveDuplicateOverlapRanges()
        {
            foreach (WaleOverlapDescriptor waleDesc in Wales)
            {
                waleDesc.SortOverlapRanges();
                waleDesc.RemoveDuplicateOverlapRangesAfterSort();
            }
        }
        #endregion

        /// <summary>
        /// Throws if the wale's Lines were never set.
        /// </summary>
        public int GetLineCountOfWale(int waleIndex)
        {
            return Wales[waleIndex].Lines.Count;
        }
    }
}
