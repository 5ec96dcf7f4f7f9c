using System;
using System.Collections.Generic;
using System.Diagnostics;
using Phx.Infrastructure.Datastructures;
using Phx.Infrastructure.Graphics;
using Phx.Infrastructure.Numbers;

namespace Phx.Components.Infrastructure.Algorithms.IntLines
{
    public static class CalculateTaggedIntersectionsBigRatFast
    {
        /// <summary>
        /// Returns the number of crossings found and fills intersections with them. Zero-length
        /// segments are skipped, and a segment whose Start sorts after its End is handled as a
        /// reversed copy, so every segment in the sweep runs from its smaller to its larger point.
        /// </summary>
        public static long CalculateAllIntersections(List<TaggedBigRatLineSegment2d<int>> lineSegments, out List<TaggedBigRatIntersection2d> intersections, ProgressCallback cb)
        {
            TaggedBigRatLineSegmentComparer taggedBigRatLineSegmentComparer = new TaggedBigRatLineSegmentComparer();
            intersections = new List<TaggedBigRatIntersection2d>();
            if (lineSegments.Count != 0)
            {
                RatXSequenceType ratXSequenceType = new RatXSequenceType(null);
                YSequenceType yStructure = new YSequenceType(taggedBigRatLineSegmentComparer);
                IntersectionDictionaryType intersectionDictionaryType = new IntersectionDictionaryType();
                // Numbering counter handed by ref to every segment created here: reversed copies
                // and leftover pieces of overlapping segments.
                int new_item_number = 0;
                BigRational min_x = int.MaxValue;
                BigRational max_x = int.MinValue;
                BigRational min_y = int.MaxValue;
                BigRational max_y = int.MinValue;
                // points holds at most two points per segment, which gives the 2 * segmentCount size. startLists
                // is parallel to it and holds the segments that start at each point.
                int segmentCount = lineSegments.Count;
                BigRatVector2d[] points = new BigRatVector2d[2 * segmentCount];
                List<TaggedBigRatLineSegment2d<int>>[] startLists = new List<TaggedBigRatLineSegment2d<int>>[2 * segmentCount];
                int pointCount = 0;
                // Last end point stored. When a segment starts where the previous one ended, its
                // start is not stored again, so connected polylines take fewer slots.
                BigRatVector2d lastEnd = new BigRatVector2d(int.MinValue, int.MinValue);
                int validSegmentCount = 0;
                for (int i = 0; i < segmentCount; i++)
                {
                    // Progress is reported once every 65536 segments, at i = 0, 65536, 131072 and
                    // so on.
                    if ((i & 0xFFFF) == 0 && cb != null)
                    {
                        cb(segmentCount, i);
                    }
                    TaggedBigRatLineSegment2d<int> segment = lineSegments[i];
                    if (segment.Start != segment.End)
                    {
                        // validSegmentCount counts only non-degenerate segments. It is used for ID_Number and
                        // as the multiplier in Pair.
                        validSegmentCount++;
                        BigRatVector2d start = segment.Start;
                        BigRatVector2d end = segment.End;
                        if (lastEnd != start)
                        {
                            points[pointCount] = start;
                            pointCount++;
                        }
                        points[pointCount] = end;
                        pointCount++;
                        lastEnd = end;
                        // The segment is stored at its smaller point. When Start is greater, the
                        // reversed copy starts at end, which is the slot just written (pointCount - 1).
                        if (start.CompareTo(end) > 0)
                        {
                            TaggedBigRatLineSegment2d<int> reversedSegment = new TaggedBigRatLineSegment2d<int>(end, start, ref new_item_number, segment.Tag, segment.EndTag, segment.StartTag);
                            reversedSegment.ID_Number = validSegmentCount - 1;
                            min_x = BigRational.Min(min_x, end.X);
                            max_x = BigRational.Max(max_x, start.X);
                            if (startLists[pointCount - 1] == null)
                            {
                                startLists[pointCount - 1] = new List<TaggedBigRatLineSegment2d<int>>();
                            }
                            startLists[pointCount - 1].Add(reversedSegment);
                        }
                        else
                        {
                            // Start and end were written last, so start is at pointCount - 2. If start
                            // was skipped, that slot holds the previous end, which equals start,
                            // so the point is the same.
                            segment.ID_Number = validSegmentCount - 1;
                            min_x = BigRational.Min(min_x, start.X);
                            max_x = BigRational.Max(max_x, end.X);
                            if (startLists[pointCount - 2] == null)
                            {
                                startLists[pointCount - 2] = new List<TaggedBigRatLineSegment2d<int>>();
                            }
                            startLists[pointCount - 2].Add(segment);
                        }
                        min_y = BigRational.Min(min_y, start.Y);
                        max_y = BigRational.Max(max_y, start.Y);
                        min_y = BigRational.Min(min_y, end.Y);
                        max_y = BigRational.Max(max_y, end.Y);
                    }
                }
                if (pointCount == 0)
                {
                    return 0L;
                }
                // Sorts the points and moves each start list along with its point.
                Array.Sort(points, startLists, 0, pointCount);
                // Merges equal points into one slot and joins their start lists, so each event
                // point occurs once. After this, points is strictly increasing, which the later
                // binary searches need.
                int mergedCount = 1;
                for (int j = 1; j < pointCount; j++)
                {
                    if (points[mergedCount - 1] != points[j])
                    {
                        points[mergedCount] = points[j];
                        startLists[mergedCount] = startLists[j];
                        mergedCount++;
                    }
                    else if (startLists[mergedCount - 1] == null)
                    {
                        startLists[mergedCount - 1] = startLists[j];
                    }
                    else if (startLists[j] != null)
                    {
                        startLists[mergedCount - 1].AddRange(startLists[j]);
                    }
                }
                pointCount = mergedCount;
                if (min_x > max_x || min_y > max_y)
                {
                    return 0L;
                }
                // Smallest power of two strictly greater than every absolute coordinate. For
                // coordinates within [-300, 200] it is 512. The two sentinel segments at y = -coordinateBound
                // and y = +coordinateBound therefore lie outside all data.
                int coordinateBound = 1;
                while (BigRational.Abs(min_x) >= coordinateBound || BigRational.Abs(min_y) >= coordinateBound || BigRational.Abs(max_x) >= coordinateBound || BigRational.Abs(max_y) >= coordinateBound)
                {
                    coordinateBound *= 2;
                }
                SortedSequenceSkipList<TaggedBigRatLineSegment2d<int>, SortedSequenceSkipList<BigRatVector2d, object>.ElementID>.ElementID[] startSet = new SortedSequenceSkipList<TaggedBigRatLineSegment2d<int>, SortedSequenceSkipList<BigRatVector2d, object>.ElementID>.ElementID[pointCount];
                if (cb != null)
                {
                    cb((int)(float)(max_x - min_x), 0);
                }
                // Sentinels with tag -1 bound the y-structure from below and above, so Succ and
                // Pred near the real segments always find an item.
                TaggedBigRatLineSegment2d<int> lowerSentinel = new TaggedBigRatLineSegment2d<int>(new BigRatVector2d(-coordinateBound, -coordinateBound), new BigRatVector2d(coordinateBound, -coordinateBound), -1, 0f, 0f);
                TaggedBigRatLineSegment2d<int> upperSentinel = new TaggedBigRatLineSegment2d<int>(new BigRatVector2d(-coordinateBound, coordinateBound), new BigRatVector2d(coordinateBound, coordinateBound), -1, 0f, 0f);
                // The comparer only orders a segment that starts at P_sweep, so P_sweep is set to
                // the lower sentinel's start before the sentinels are inserted.
                taggedBigRatLineSegmentComparer.P_sweep = lowerSentinel.Start;
                yStructure.Insert(upperSentinel, null);
                yStructure.Insert(lowerSentinel, null);
                int eventsSinceProgress = 0;
                int pointIndex = 0;
                // Each pass handles one event: the next stored point or the smallest pending
                // intersection, whichever is smaller.
                while (pointIndex < pointCount || !ratXSequenceType.IsEmpty())
                {
                    List<TaggedBigRatLineSegment2d<int>> startingSegments = null;
                    SortedSequenceSkipList<BigRatVector2d, object>.ElementID intersectionEvent = ratXSequenceType.Min();
                    bool isIntersectionEvent = false;
                    if (pointIndex < pointCount)
                    {
                        BigRatVector2d nextPoint = points[pointIndex];
                        if (intersectionEvent != null)
                        {
                            BigRatVector2d key = ratXSequenceType.Key(intersectionEvent);
                            // Stored points come first only when strictly smaller. When they are
                            // equal, the event counts as an intersection event (isIntersectionEvent) and also
                            // takes the point's start list. pointIndex then advances only at the end of
                            // the pass.
                            if (nextPoint < key)
                            {
                                taggedBigRatLineSegmentComparer.P_sweep = nextPoint;
                                startingSegments = startLists[pointIndex];
                                isIntersectionEvent = false;
                            }
                            else
                            {
                                taggedBigRatLineSegmentComparer.P_sweep = key;
                                isIntersectionEvent = true;
                                if (nextPoint == key)
                                {
                                    startingSegments = startLists[pointIndex];
                                }
                            }
                        }
                        else
                        {
                            taggedBigRatLineSegmentComparer.P_sweep = nextPoint;
                            startingSegments = startLists[pointIndex];
                            isIntersectionEvent = false;
                        }
                    }
                    else
                    {
                        taggedBigRatLineSegmentComparer.P_sweep = ratXSequenceType.Key(intersectionEvent);
                        isIntersectionEvent = true;
                    }
                    // Progress is reported once every 10000 events.
                    eventsSinceProgress++;
                    if (eventsSinceProgress == 10000)
                    {
                        eventsSinceProgress = 0;
                        if (cb != null)
                        {
                            cb((int)(float)(max_x - min_x), (int)(float)((BigRational)taggedBigRatLineSegmentComparer.P_sweep.X.ToInt32(null) - min_x));
                        }
                    }
                    SortedSequenceSkipList<TaggedBigRatLineSegment2d<int>, SortedSequenceSkipList<BigRatVector2d, object>.ElementID>.ElementID yItem;
                    if (isIntersectionEvent)
                    {
                        // For an intersection event, the x-structure item holds the y-item of the
                        // lower segment of the crossing pair. For a stored point, startSet holds
                        // the y-item of a segment ending there, if one was recorded.
                        yItem = (SortedSequenceSkipList<TaggedBigRatLineSegment2d<int>, SortedSequenceSkipList<BigRatVector2d, object>.ElementID>.ElementID)ratXSequenceType.Value(intersectionEvent);
                    }
                    else
                    {
                        yItem = startSet[pointIndex];
                    }
                    if (yItem == null)
                    {
                        // Otherwise the y-structure is searched for a segment through the sweep
                        // point. Null means no segment passes through it, so only insertions
                        // follow.
                        yItem = yStructure.LookupPoint(taggedBigRatLineSegmentComparer.P_sweep);
                    }
                    SortedSequenceSkipList<TaggedBigRatLineSegment2d<int>, SortedSequenceSkipList<BigRatVector2d, object>.ElementID>.ElementID aboveBundle = null;
                    SortedSequenceSkipList<TaggedBigRatLineSegment2d<int>, SortedSequenceSkipList<BigRatVector2d, object>.ElementID>.ElementID belowBundle = null;
                    SortedSequenceSkipList<TaggedBigRatLineSegment2d<int>, SortedSequenceSkipList<BigRatVector2d, object>.ElementID>.ElementID lowestInBundle = null;
                    if (yItem != null)
                    {
                        // Each y-item's value is the x-structure event for its crossing with the
                        // successor. This moves up to the topmost segment of the bundle through
                        // this event.
                        if (isIntersectionEvent)
                        {
                            while (yStructure.Value(yItem) == intersectionEvent)
                            {
                                yItem = yStructure.Succ(yItem);
                            }
                        }
                        // aboveBundle is the first segment above the bundle. Its lower neighbour's
                        // pending event is saved in the dictionary under the pair's key, because
                        // the two may stop being adjacent. Reusing that event later avoids
                        // inserting the same point again.
                        aboveBundle = yStructure.Succ(yItem);
                        SortedSequenceSkipList<BigRatVector2d, object>.ElementID pendingEvent = yStructure.Value(yItem);
                        if (pendingEvent != null)
                        {
                            TaggedBigRatLineSegment2d<int> lowerSegment = yStructure.Key(yItem);
                            TaggedBigRatLineSegment2d<int> y_item = yStructure.Key(aboveBundle);
                            long pairKey = Pair(lowerSegment, y_item, validSegmentCount);
                            if (intersectionDictionaryType.ContainsKey(pairKey))
                            {
                                intersectionDictionaryType.Remove(pairKey);
                            }
                            intersectionDictionaryType.Add(pairKey, pendingEvent);
                        }
                        bool callback_condition;
                        // Walks down through the bundle. Segments ending here are deleted.
                        // Segments passing through lose their pending event, because their
                        // neighbours change.
                        do
                        {
                            TaggedBigRatLineSegment2d<int> bundleSegment = yStructure.Key(yItem);
                            if (taggedBigRatLineSegmentComparer.Identical(taggedBigRatLineSegmentComparer.P_sweep, bundleSegment.End))
                            {
                                SortedSequenceSkipList<TaggedBigRatLineSegment2d<int>, SortedSequenceSkipList<BigRatVector2d, object>.ElementID>.ElementID predecessor = yStructure.Pred(yItem);
                                yStructure.DelItem(yItem);
                                yItem = predecessor;
                            }
                            else
                            {
                                yStructure.ChangeValue(yItem, null);
                                yItem = yStructure.Pred(yItem);
                            }
                            if (isIntersectionEvent)
                            {
                                callback_condition = ((SortedSequenceSkipList<BigRatVector2d, object>.ElementID)yStructure.Value(yItem) == intersectionEvent);
                            }
                            else
                            {
                                callback_condition = false;
                            }
                        }
                        while (callback_condition);
                        // belowBundle is the first segment below the bundle, and lowestInBundle is the
                        // lowest remaining bundle segment.
                        belowBundle = yItem;
                        lowestInBundle = yStructure.Succ(belowBundle);
                        // Past the common point, the segments that remain in the bundle lie in the
                        // opposite vertical order, so that range is reversed in place.
                        if (lowestInBundle != aboveBundle)
                        {
                            SortedSequenceSkipList<TaggedBigRatLineSegment2d<int>, SortedSequenceSkipList<BigRatVector2d, object>.ElementID>.ElementID highestInBundle = yStructure.Pred(aboveBundle);
                            yStructure.ReverseItems(lowestInBundle, highestInBundle);
                        }
                    }
                    if (startingSegments != null)
                    {
                        // Inserts the segments starting here. The fast path checks whether the
                        // segment fits between belowBundle and its successor. If it does not, a
                        // full Locate is done.
                        foreach (TaggedBigRatLineSegment2d<int> newSegment in startingSegments)
                        {
                            TaggedBigRatLineSegment2d<int> y_item = null;
                            yItem = null;
                            if (belowBundle != null)
                            {
                                SortedSequenceSkipList<TaggedBigRatLineSegment2d<int>, SortedSequenceSkipList<BigRatVector2d, object>.ElementID>.ElementID successor = yStructure.Succ(belowBundle);
                                TaggedBigRatLineSegment2d<int> successorSegment = yStructure.Key(successor);
                                if (taggedBigRatLineSegmentComparer.Compare(newSegment, successorSegment) <= 0)
                                {
                                    TaggedBigRatLineSegment2d<int> belowSegment = yStructure.Key(belowBundle);
                                    if (taggedBigRatLineSegmentComparer.Compare(newSegment, belowSegment) == 1)
                                    {
                                        yItem = successor;
                                        y_item = successorSegment;
                                    }
                                }
                            }
                            if (yItem == null)
                            {
                                yItem = yStructure.Locate(newSegment);
                                y_item = yStructure.Key(yItem);
                            }
                            // A compare result of 0 means the segment is collinear with y_item and
                            // starts at the same point, so it is not inserted.
                            if (taggedBigRatLineSegmentComparer.Compare(newSegment, y_item) != 0)
                            {
                                yItem = yStructure.InsertAt(yItem, newSegment, null);
                                // End points are always in points from index pointIndex on. The new
                                // y-item is recorded at its end index so the end event can find it
                                // without a search.
                                int endIndex = Array.BinarySearch(points, pointIndex, pointCount - pointIndex, newSegment.End);
                                startSet[endIndex] = yItem;
                                // If no segment passed through the event, the neighbours of the
                                // new segment define the range that is checked for crossings
                                // below.
                                if (aboveBundle == null)
                                {
                                    aboveBundle = yStructure.Succ(yItem);
                                    belowBundle = yStructure.Pred(yItem);
                                    lowestInBundle = aboveBundle;
                                }
                            }
                            else
                            {
                                BigRatVector2d existingEnd = y_item.End;
                                BigRatVector2d newEnd = newSegment.End;
                                // For a collinear overlap, only the part reaching beyond the
                                // shorter segment is kept. It becomes a new segment that starts at
                                // the shorter one's end, with zero end tags, and is queued in that
                                // point's start list.
                                if (existingEnd.CompareTo(newEnd) < 0)
                                {
                                    int existingEndIndex = Array.BinarySearch(points, pointIndex, pointCount - pointIndex, existingEnd);
                                    TaggedBigRatLineSegment2d<int> remainder = new TaggedBigRatLineSegment2d<int>(existingEnd, newEnd, ref new_item_number, newSegment.Tag, 0f, 0f);
                                    if (startLists[existingEndIndex] == null)
                                    {
                                        startLists[existingEndIndex] = new List<TaggedBigRatLineSegment2d<int>>();
                                    }
                                    startLists[existingEndIndex].Add(remainder);
                                }
                            }
                        }
                    }
                    // Only two new adjacencies can arise: belowBundle with the lowest segment of
                    // the range, and the highest segment of the range with aboveBundle. Both are
                    // tested for a crossing.
                    if (belowBundle != null)
                    {
                        // A pending event of belowBundle belongs to its old successor, so it is
                        // saved in the dictionary under that pair and cleared.
                        SortedSequenceSkipList<BigRatVector2d, object>.ElementID staleEvent = yStructure.Value(belowBundle);
                        if (staleEvent != null)
                        {
                            TaggedBigRatLineSegment2d<int> lowerSegment = yStructure.Key(belowBundle);
                            TaggedBigRatLineSegment2d<int> upperSegment = yStructure.Key(lowestInBundle);
                            long pairKey = Pair(lowerSegment, upperSegment, validSegmentCount);
                            if (intersectionDictionaryType.ContainsKey(pairKey))
                            {
                                intersectionDictionaryType.Remove(pairKey);
                            }
                            intersectionDictionaryType.Add(pairKey, staleEvent);
                            yStructure.ChangeValue(belowBundle, null);
                        }
                        Compute_intersection(ratXSequenceType, yStructure, intersectionDictionaryType, belowBundle, taggedBigRatLineSegmentComparer, validSegmentCount, ref intersections);
                        yItem = yStructure.Pred(aboveBundle);
                        if (yItem != belowBundle)
                        {
                            Compute_intersection(ratXSequenceType, yStructure, intersectionDictionaryType, yItem, taggedBigRatLineSegmentComparer, validSegmentCount, ref intersections);
                        }
                    }
                    if (isIntersectionEvent)
                    {
                        // Advances past the stored point only when it was handled together with
                        // this intersection event.
                        if (points[pointIndex] == ratXSequenceType.Key(intersectionEvent))
                        {
                            pointIndex++;
                        }
                        ratXSequenceType.DelItem(intersectionEvent);
                    }
                    else
                    {
                        pointIndex++;
                    }
                }
                return intersections.Count;
            }
            return 0L;
        }

        /// <summary>
        /// Unique key for an ordered pair of ids below numIntLineSegments. For example, with 1000
        /// segments, ids 3 and 7 give 3 * 1000 + 7 = 3007. BigMul keeps the product in 64 bits.
        /// </summary>
        private static long Pair(TaggedBigRatLineSegment2d<int> p, TaggedBigRatLineSegment2d<int> q, int numIntLineSegments)
        {
            return Math.BigMul(p.ID_Number, numIntLineSegments) + q.ID_Number;
        }

        private static void CheckYSequence(YSequenceType y_structure, BigRatVector2d p_sweep)
        {
            BigRational negativeInfinity = new BigRational(int.MinValue);
            BigRational x = p_sweep.X;
            foreach (var e1 in y_structure.All())
            {
                TaggedBigRatLineSegment2d<int> segment = y_structure.Key(e1);
                BigRational key_y = segment.Y1 + segment.Dy/segment.Dx*(x - segment.X1);
            }
        }

        /// <summary>
        /// Checks sit0 and its successor for a crossing to the right of the sweep. If a crossing
        /// exists, an x-structure event is attached to sit0.
        /// </summary>
        private static void Compute_intersection(RatXSequenceType x_structureRat, YSequenceType y_structure, IntersectionDictionaryType inter_dic, SortedSequenceSkipList<TaggedBigRatLineSegment2d<int>, SortedSequenceSkipList<BigRatVector2d, object>.ElementID>.ElementID sit0, TaggedBigRatLineSegmentComparer comp, int numIntLineSegments, ref List<TaggedBigRatIntersection2d> intersections)
        {
            SortedSequenceSkipList<TaggedBigRatLineSegment2d<int>, SortedSequenceSkipList<BigRatVector2d, object>.ElementID>.ElementID successor = y_structure.Succ(sit0);
            TaggedBigRatLineSegment2d<int> lower = y_structure.Key(sit0);
            TaggedBigRatLineSegment2d<int> upper = y_structure.Key(successor);
            // The crossing exists only if the upper segment's end is on or below the line of the
            // lower one, and the lower segment's end is on or above the line of the upper one.
            if (comp.Orientation(lower, upper.End) <= 0 && comp.Orientation(upper, lower.End) >= 0)
            {
                // A pair that was adjacent before keeps its saved event, so the point is not
                // reported or inserted twice.
                if (inter_dic.ContainsKey(Pair(lower, upper, numIntLineSegments)))
                {
                    SortedSequenceSkipList<BigRatVector2d, object>.ElementID savedEvent = inter_dic[Pair(lower, upper, numIntLineSegments)];
                    y_structure.ChangeValue(sit0, savedEvent);
                    inter_dic.Remove(Pair(lower, upper, numIntLineSegments));
                }
                else
                {
                    lower.Intersection_of_lines(upper, out BigRatVector2d inter_point, out var t_value, out var s_value);
                    // Only crossings between different tags are reported. A point that is an end
                    // point of both segments is a shared end point and is left out.
                    if (lower.Tag != upper.Tag)
                    {
                        bool isReported = true;
                        if (inter_point == lower.End)
                        {
                            if (inter_point == upper.End || inter_point == upper.Start)
                            {
                                isReported = false;
                            }
                        }
                        else if (inter_point == lower.Start && (inter_point == upper.End || inter_point == upper.Start))
                        {
                            isReported = false;
                        }
                        if (isReported)
                        {
                            intersections.Add(new TaggedBigRatIntersection2d(inter_point, lower.Tag, upper.Tag, t_value, s_value));
                        }
                    }
                    if (inter_point.X < (comp.P_sweep.X))
                    {
                        System.Diagnostics.Debugger.Break();
                    }
                    y_structure.ChangeValue(sit0, x_structureRat.Insert(inter_point, sit0));
                }
            }
        }

        /// <summary>
        /// Orders line segments along the sweep line.
        /// 
        /// Idea of this comparer: 2 Lines intersecting P_sweep are definitely ordered, and their ordering is determined by the comparision of slopes.
        /// Therefore, use an extended comparer allowing pSweep to be between start and end-point of each line. If it is such a case then consider the slope
        /// to determine the order and NOT orientation (as done for the cases where P_sweep is intersected or below it).
        /// </summary>
        private class TaggedBigRatLineSegmentComparer : IComparer<TaggedBigRatLineSegment2d<int>>
        {
            public BigRatVector2d P_sweep;

            /// <summary>
            /// Checks whether two points have the same x- and y-values
            /// </summary>
            public bool Identical(BigRatVector2d p1, BigRatVector2d p2)
            {
                return p1.X == p2.X && p1.Y == p2.Y;
            }


            /// <summary>
            /// Returns the orientation of point p2 regarding to the line segment s. Will return zero if
            /// p2 lies on the line through s
            /// </summary> 
            public int Orientation(TaggedBigRatLineSegment2d<int> s, BigRatVector2d p2)
            {
                // Returns the sign of the cross product of the direction of s with the vector from
                // p2 to s's start. Collinear points give 0.
                BigRational vX = s.X1 - p2.X;
                BigRational vY = s.Y1 - p2.Y;

                BigRational o = s.Dy * vX;
                BigRational o2 = s.Dx * vY;

                if (o < o2)
                {
                    return -1;
                }

                if (o > o2)
                {
                    return 1;
                }

                return 0;
            }

            public int Cmp_slopes(TaggedBigRatLineSegment2d<int> s1, TaggedBigRatLineSegment2d<int> s2)
            {
                //slope(s1) = dy1 / dx1
                //slope(s2) = dy2 / dx2

                //if (slope(s1) < slope(s2)) then return -1
                //if (slope(s1) = slope(s2)) then return 0
                //if (slope(s1) > slope(s2)) then return 1

                //equivalent to
                //if (dy1 * dx2 < dy2 * dx1) then return -1
                //if (dy1 * dx2 = dy2 * dx1) then return 0
                //if (dy1 * dx2 > dy2 * dx1) then return 1
                try
                {
                    // Compares the slopes without dividing, by cross multiplication. This stays
                    // exact for vertical segments where Dx is 0.
                    BigRational q1 = s1.Dy * s2.Dx;
                    BigRational q2 = s2.Dy * s1.Dx;

                    if (q1 < q2)
                        return -1;

                    if (q1 > q2)
                        return 1;
                }
                catch (OverflowException e)
                {
                    System.Console.WriteLine("Method Cmp_slopes(): CHECKED and CAUGHT:  " + e);
                }

                return 0;
            }

            public int Compare(TaggedBigRatLineSegment2d<int> s1, TaggedBigRatLineSegment2d<int> s2)
            {
                // Order is defined only when one segment starts at P_sweep. That segment is placed
                // by which side of the other it starts on, and by slope when it lies on the
                // other's line. In all other cases the result is 0.
                if (Identical(P_sweep, s1.Start))
                {
                    int o1 = Orientation(s2, s1.Start);
                    if (o1 == 0)
                        return Cmp_slopes(s1, s2);
                    return o1;

                }

                if (Identical(P_sweep, s2.Start))
                {
                    int o2 = Orientation(s1, s2.Start);
                    if (o2 == 0)
                        return Cmp_slopes(s1, s2);
                    return -o2;
                }

                return 0;
            }

            



            //--compares the point with the s2 line if the point is the sweep point
            public int ComparePoint(BigRatVector2d p1, TaggedBigRatLineSegment2d<int> s2)
            {
                // Nonzero only when p1 is the sweep point. The sign tells on which side of s2 it
                // lies.
                if (Identical(P_sweep, p1))
                {
                    return Orientation(s2, P_sweep);
                }
                return 0;
            }
        }

        private class YSequenceType : SortedSequenceSkipList<TaggedBigRatLineSegment2d<int>, SortedSequenceSkipList<BigRatVector2d, Object>.ElementID>
        {
            public YSequenceType(IComparer<TaggedBigRatLineSegment2d<int>> comp)
                : base(comp)
            {
            }

            /// <summary>
            /// Returns the first line segment who has exactly the same _point in it. Otherwise returns null.
            /// </summary>
            public ElementID LookupPoint(BigRatVector2d key)
            {
                int l;
                var elementId = SearchPoint(key, out l);
                if (l >= 0)
                {
                    return elementId;
                }

                return null;
            }

            /// <summary>
            /// Returns the first line segment segment whose start or end _point equals the sweepline
            /// </summary>
            private ElementID SearchPoint(BigRatVector2d key, out int l)
            {
                ElementID p = header;
                ElementID q = null;
                int eq = 1;
                int k;
                // Skip-list descent that uses ComparePoint in place of the comparer. It moves
                // forward while the point lies on the positive side and stops at the first level
                // where the point lies on a segment (eq == 0). l is -1 if no level matched.
                for (k = level; k >= 0; k--)
                {
                    q = p.Forward[k];
                    while (k == q.Level)
                    {
                        if (comp == null)
                        {
                            Debugger.Break();
                            eq = 0;
                        }
                        else
                        {
                            TaggedBigRatLineSegmentComparer lineSegmentComparer = comp as TaggedBigRatLineSegmentComparer;
                            if (lineSegmentComparer != null)
                            {
                                eq = lineSegmentComparer.ComparePoint(key, q.Key);
                            }
                        }
                        if (eq <= 0) break;
                        p = q;
                        q = p.Forward[k];
                    }
                    if (eq == 0) break;
                }
                l = k;
                return q;
            }
        }


        /// <summary>
        /// Dynamic set in which the intersection points are inserted as events, ordered by their coordinates.
        /// 
        /// The sweep line passes through this x-structure according to rising x values
        /// while maintaining the y-structure (containing the line segments that intersect the sweepline) according to rising y-values.
        /// </summary>
        private class RatXSequenceType : SortedSequenceSkipList<BigRatVector2d, Object>
        {
            public RatXSequenceType(IComparer<BigRatVector2d> comp)
                : base(comp)
            {
            }
        }
        /// <summary>
        /// Keeps the x-structure events of segment pairs that are no longer adjacent, keyed by
        /// Pair, so that they can be reused when the pair becomes adjacent again.
        /// </summary>
        private class IntersectionDictionaryType : Dictionary<long, SortedSequenceSkipList<BigRatVector2d, Object>.ElementID>
        {

        }

        public delegate void ProgressCallback(int MaxnumSteps, int currentStep);
    }
}
