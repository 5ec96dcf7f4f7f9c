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
                // array gets at most two points per segment, which gives the 2 * num size. array2
                // is parallel to it and holds the segments that start at each point.
                int num = lineSegments.Count;
                BigRatVector2d[] array = new BigRatVector2d[2 * num];
                List<TaggedBigRatLineSegment2d<int>>[] array2 = new List<TaggedBigRatLineSegment2d<int>>[2 * num];
                int num2 = 0;
                // Last end point stored. When a segment starts where the previous one ended, its
                // start is not stored again, so connected polylines take fewer slots.
                BigRatVector2d bigRatVector2d = new BigRatVector2d(int.MinValue, int.MinValue);
                int num3 = 0;
                for (int i = 0; i < num; i++)
                {
                    // Progress is reported once every 65536 segments, at i = 0, 65536, 131072 and
                    // so on.
                    if ((i & 0xFFFF) == 0 && cb != null)
                    {
                        cb(num, i);
                    }
                    TaggedBigRatLineSegment2d<int> taggedBigRatLineSegment2d = lineSegments[i];
                    if (taggedBigRatLineSegment2d.Start != taggedBigRatLineSegment2d.End)
                    {
                        // num3 counts only non-degenerate segments. It is used for ID_Number and
                        // as the multiplier in Pair.
                        num3++;
                        BigRatVector2d start = taggedBigRatLineSegment2d.Start;
                        BigRatVector2d end = taggedBigRatLineSegment2d.End;
                        if (bigRatVector2d != start)
                        {
                            array[num2] = start;
                            num2++;
                        }
                        array[num2] = end;
                        num2++;
                        bigRatVector2d = end;
                        // The segment is stored at its smaller point. When Start is greater, the
                        // reversed copy starts at end, which is the slot just written (num2 - 1).
                        if (start.CompareTo(end) > 0)
                        {
                            TaggedBigRatLineSegment2d<int> item = new TaggedBigRatLineSegment2d<int>(end, start, ref new_item_number, taggedBigRatLineSegment2d.Tag, taggedBigRatLineSegment2d.EndTag, taggedBigRatLineSegment2d.StartTag);
                            item.ID_Number = num3 - 1;
                            min_x = BigRational.Min(min_x, end.X);
                            max_x = BigRational.Max(max_x, start.X);
                            if (array2[num2 - 1] == null)
                            {
                                array2[num2 - 1] = new List<TaggedBigRatLineSegment2d<int>>();
                            }
                            array2[num2 - 1].Add(item);
                        }
                        else
                        {
                            // Start and end were written last, so start is at num2 - 2. If start
                            // was skipped, that slot holds the previous end, which equals start,
                            // so the point is the same.
                            taggedBigRatLineSegment2d.ID_Number = num3 - 1;
                            min_x = BigRational.Min(min_x, start.X);
                            max_x = BigRational.Max(max_x, end.X);
                            if (array2[num2 - 2] == null)
                            {
                                array2[num2 - 2] = new List<TaggedBigRatLineSegment2d<int>>();
                            }
                            array2[num2 - 2].Add(taggedBigRatLineSegment2d);
                        }
                        min_y = BigRational.Min(min_y, start.Y);
                        max_y = BigRational.Max(max_y, start.Y);
                        min_y = BigRational.Min(min_y, end.Y);
                        max_y = BigRational.Max(max_y, end.Y);
                    }
                }
                if (num2 == 0)
                {
                    return 0L;
                }
                // Sorts the points and moves each start list along with its point.
                Array.Sort(array, array2, 0, num2);
                // Merges equal points into one slot and joins their start lists, so each event
                // point occurs once. After this, array is strictly increasing, which the later
                // binary searches need.
                int num4 = 1;
                for (int j = 1; j < num2; j++)
                {
                    if (array[num4 - 1] != array[j])
                    {
                        array[num4] = array[j];
                        array2[num4] = array2[j];
                        num4++;
                    }
                    else if (array2[num4 - 1] == null)
                    {
                        array2[num4 - 1] = array2[j];
                    }
                    else if (array2[j] != null)
                    {
                        array2[num4 - 1].AddRange(array2[j]);
                    }
                }
                num2 = num4;
                if (min_x > max_x || min_y > max_y)
                {
                    return 0L;
                }
                // Smallest power of two strictly greater than every absolute coordinate. For
                // coordinates within [-300, 200] it is 512. The two sentinel segments at y = -num5
                // and y = +num5 therefore lie outside all data.
                int num5 = 1;
                while (BigRational.Abs(min_x) >= num5 || BigRational.Abs(min_y) >= num5 || BigRational.Abs(max_x) >= num5 || BigRational.Abs(max_y) >= num5)
                {
                    num5 *= 2;
                }
                SortedSequenceSkipList<TaggedBigRatLineSegment2d<int>, SortedSequenceSkipList<BigRatVector2d, object>.ElementID>.ElementID[] startSet = new SortedSequenceSkipList<TaggedBigRatLineSegment2d<int>, SortedSequenceSkipList<BigRatVector2d, object>.ElementID>.ElementID[num2];
                if (cb != null)
                {
                    cb((int)(float)(max_x - min_x), 0);
                }
                // Sentinels with tag -1 bound the y-structure from below and above, so Succ and
                // Pred near the real segments always find an item.
                TaggedBigRatLineSegment2d<int> item2 = new TaggedBigRatLineSegment2d<int>(new BigRatVector2d(-num5, -num5), new BigRatVector2d(num5, -num5), -1, 0f, 0f);
                TaggedBigRatLineSegment2d<int> item3 = new TaggedBigRatLineSegment2d<int>(new BigRatVector2d(-num5, num5), new BigRatVector2d(num5, num5), -1, 0f, 0f);
                // The comparer only orders a segment that starts at P_sweep, so P_sweep is set to
                // the lower sentinel's start before the sentinels are inserted.
                taggedBigRatLineSegmentComparer.P_sweep = item2.Start;
                yStructure.Insert(item3, null);
                yStructure.Insert(item2, null);
                int num6 = 0;
                int num7 = 0;
                // Each pass handles one event: the next stored point or the smallest pending
                // intersection, whichever is smaller.
                while (num7 < num2 || !ratXSequenceType.IsEmpty())
                {
                    List<TaggedBigRatLineSegment2d<int>> list = null;
                    SortedSequenceSkipList<BigRatVector2d, object>.ElementID elementID = ratXSequenceType.Min();
                    bool flag = false;
                    if (num7 < num2)
                    {
                        BigRatVector2d bigRatVector2d2 = array[num7];
                        if (elementID != null)
                        {
                            BigRatVector2d key = ratXSequenceType.Key(elementID);
                            // Stored points come first only when strictly smaller. When they are
                            // equal, the event counts as an intersection event (flag) and also
                            // takes the point's start list. num7 then advances only at the end of
                            // the pass.
                            if (bigRatVector2d2 < key)
                            {
                                taggedBigRatLineSegmentComparer.P_sweep = bigRatVector2d2;
                                list = array2[num7];
                                flag = false;
                            }
                            else
                            {
                                taggedBigRatLineSegmentComparer.P_sweep = key;
                                flag = true;
                                if (bigRatVector2d2 == key)
                                {
                                    list = array2[num7];
                                }
                            }
                        }
                        else
                        {
                            taggedBigRatLineSegmentComparer.P_sweep = bigRatVector2d2;
                            list = array2[num7];
                            flag = false;
                        }
                    }
                    else
                    {
                        taggedBigRatLineSegmentComparer.P_sweep = ratXSequenceType.Key(elementID);
                        flag = true;
                    }
                    // Progress is reported once every 10000 events.
                    num6++;
                    if (num6 == 10000)
                    {
                        num6 = 0;
                        if (cb != null)
                        {
                            cb((int)(float)(max_x - min_x), (int)(float)((BigRational)taggedBigRatLineSegmentComparer.P_sweep.X.ToInt32(null) - min_x));
                        }
                    }
                    SortedSequenceSkipList<TaggedBigRatLineSegment2d<int>, SortedSequenceSkipList<BigRatVector2d, object>.ElementID>.ElementID elementID2;
                    if (flag)
                    {
                        // For an intersection event, the x-structure item holds the y-item of the
                        // lower segment of the crossing pair. For a stored point, startSet holds
                        // the y-item of a segment ending there, if one was recorded.
                        elementID2 = (SortedSequenceSkipList<TaggedBigRatLineSegment2d<int>, SortedSequenceSkipList<BigRatVector2d, object>.ElementID>.ElementID)ratXSequenceType.Value(elementID);
                    }
                    else
                    {
                        elementID2 = startSet[num7];
                    }
                    if (elementID2 == null)
                    {
                        // Otherwise the y-structure is searched for a segment through the sweep
                        // point. Null means no segment passes through it, so only insertions
                        // follow.
                        elementID2 = yStructure.LookupPoint(taggedBigRatLineSegmentComparer.P_sweep);
                    }
                    SortedSequenceSkipList<TaggedBigRatLineSegment2d<int>, SortedSequenceSkipList<BigRatVector2d, object>.ElementID>.ElementID elementID3 = null;
                    SortedSequenceSkipList<TaggedBigRatLineSegment2d<int>, SortedSequenceSkipList<BigRatVector2d, object>.ElementID>.ElementID elementID4 = null;
                    SortedSequenceSkipList<TaggedBigRatLineSegment2d<int>, SortedSequenceSkipList<BigRatVector2d, object>.ElementID>.ElementID elementID5 = null;
                    if (elementID2 != null)
                    {
                        // Each y-item's value is the x-structure event for its crossing with the
                        // successor. This moves up to the topmost segment of the bundle through
                        // this event.
                        if (flag)
                        {
                            while ((SortedSequenceSkipList<BigRatVector2d, object>.ElementID)yStructure.Value(elementID2) == elementID)
                            {
                                elementID2 = yStructure.Succ(elementID2);
                            }
                        }
                        // elementID3 is the first segment above the bundle. Its lower neighbour's
                        // pending event is saved in the dictionary under the pair's key, because
                        // the two may stop being adjacent. Reusing that event later avoids
                        // inserting the same point again.
                        elementID3 = yStructure.Succ(elementID2);
                        SortedSequenceSkipList<BigRatVector2d, object>.ElementID elementID6 = yStructure.Value(elementID2);
                        if (elementID6 != null)
                        {
                            TaggedBigRatLineSegment2d<int> key2 = yStructure.Key(elementID2);
                            TaggedBigRatLineSegment2d<int> y_item = yStructure.Key(elementID3);
                            long key3 = Pair(key2, y_item, num3);
                            if (intersectionDictionaryType.ContainsKey(key3))
                            {
                                intersectionDictionaryType.Remove(key3);
                            }
                            intersectionDictionaryType.Add(key3, elementID6);
                        }
                        bool callback_condition;
                        // Walks down through the bundle. Segments ending here are deleted.
                        // Segments passing through lose their pending event, because their
                        // neighbours change.
                        do
                        {
                            TaggedBigRatLineSegment2d<int> key4 = yStructure.Key(elementID2);
                            if (taggedBigRatLineSegmentComparer.Identical(taggedBigRatLineSegmentComparer.P_sweep, key4.End))
                            {
                                SortedSequenceSkipList<TaggedBigRatLineSegment2d<int>, SortedSequenceSkipList<BigRatVector2d, object>.ElementID>.ElementID elementID7 = yStructure.Pred(elementID2);
                                yStructure.DelItem(elementID2);
                                elementID2 = elementID7;
                            }
                            else
                            {
                                yStructure.ChangeValue(elementID2, null);
                                elementID2 = yStructure.Pred(elementID2);
                            }
                            if (flag)
                            {
                                callback_condition = ((SortedSequenceSkipList<BigRatVector2d, object>.ElementID)yStructure.Value(elementID2) == elementID);
                            }
                            else
                            {
                                callback_condition = false;
                            }
                        }
                        while (callback_condition);
                        // elementID4 is the first segment below the bundle, and elementID5 is the
                        // lowest remaining bundle segment.
                        elementID4 = elementID2;
                        elementID5 = yStructure.Succ(elementID4);
                        // Past the common point, the segments that remain in the bundle lie in the
                        // opposite vertical order, so that range is reversed in place.
                        if (elementID5 != elementID3)
                        {
                            SortedSequenceSkipList<TaggedBigRatLineSegment2d<int>, SortedSequenceSkipList<BigRatVector2d, object>.ElementID>.ElementID t2 = yStructure.Pred(elementID3);
                            yStructure.ReverseItems(elementID5, t2);
                        }
                    }
                    if (list != null)
                    {
                        // Inserts the segments starting here. The fast path checks whether the
                        // segment fits between elementID4 and its successor. If it does not, a
                        // full Locate is done.
                        foreach (TaggedBigRatLineSegment2d<int> item4 in list)
                        {
                            TaggedBigRatLineSegment2d<int> y_item = null;
                            elementID2 = null;
                            if (elementID4 != null)
                            {
                                SortedSequenceSkipList<TaggedBigRatLineSegment2d<int>, SortedSequenceSkipList<BigRatVector2d, object>.ElementID>.ElementID elementID8 = yStructure.Succ(elementID4);
                                TaggedBigRatLineSegment2d<int> taggedBigRatLineSegment2d2 = yStructure.Key(elementID8);
                                if (taggedBigRatLineSegmentComparer.Compare(item4, taggedBigRatLineSegment2d2) <= 0)
                                {
                                    TaggedBigRatLineSegment2d<int> taggedBigRatLineSegment2d3 = yStructure.Key(elementID4);
                                    if (taggedBigRatLineSegmentComparer.Compare(item4, taggedBigRatLineSegment2d3) == 1)
                                    {
                                        elementID2 = elementID8;
                                        y_item = taggedBigRatLineSegment2d2;
                                    }
                                }
                            }
                            if (elementID2 == null)
                            {
                                elementID2 = yStructure.Locate(item4);
                                y_item = yStructure.Key(elementID2);
                            }
                            // A compare result of 0 means the segment is collinear with y_item and
                            // starts at the same point, so it is not inserted.
                            if (taggedBigRatLineSegmentComparer.Compare(item4, y_item) != 0)
                            {
                                elementID2 = yStructure.InsertAt(elementID2, item4, null);
                                // End points are always in array from index num7 on. The new
                                // y-item is recorded at its end index so the end event can find it
                                // without a search.
                                int num8 = Array.BinarySearch(array, num7, num2 - num7, item4.End);
                                startSet[num8] = elementID2;
                                // If no segment passed through the event, the neighbours of the
                                // new segment define the range that is checked for crossings
                                // below.
                                if (elementID3 == null)
                                {
                                    elementID3 = yStructure.Succ(elementID2);
                                    elementID4 = yStructure.Pred(elementID2);
                                    elementID5 = elementID3;
                                }
                            }
                            else
                            {
                                BigRatVector2d end = y_item.End;
                                BigRatVector2d end2 = item4.End;
                                // For a collinear overlap, only the part reaching beyond the
                                // shorter segment is kept. It becomes a new segment that starts at
                                // the shorter one's end, with zero end tags, and is queued in that
                                // point's start list.
                                if (end.CompareTo(end2) < 0)
                                {
                                    int num9 = Array.BinarySearch(array, num7, num2 - num7, end);
                                    TaggedBigRatLineSegment2d<int> taggedBigRatLineSegment2d4 = new TaggedBigRatLineSegment2d<int>(end, end2, ref new_item_number, item4.Tag, 0f, 0f);
                                    if (array2[num9] == null)
                                    {
                                        array2[num9] = new List<TaggedBigRatLineSegment2d<int>>();
                                    }
                                    array2[num9].Add(taggedBigRatLineSegment2d4);
                                }
                            }
                        }
                    }
                    // Only two new adjacencies can arise: elementID4 with the lowest segment of
                    // the range, and the highest segment of the range with elementID3. Both are
                    // tested for a crossing.
                    if (elementID4 != null)
                    {
                        // A pending event of elementID4 belongs to its old successor, so it is
                        // saved in the dictionary under that pair and cleared.
                        SortedSequenceSkipList<BigRatVector2d, object>.ElementID elementID9 = yStructure.Value(elementID4);
                        if (elementID9 != null)
                        {
                            TaggedBigRatLineSegment2d<int> key5 = yStructure.Key(elementID4);
                            TaggedBigRatLineSegment2d<int> y_item2 = yStructure.Key(elementID5);
                            long key6 = Pair(key5, y_item2, num3);
                            if (intersectionDictionaryType.ContainsKey(key6))
                            {
                                intersectionDictionaryType.Remove(key6);
                            }
                            intersectionDictionaryType.Add(key6, elementID9);
                            yStructure.ChangeValue(elementID4, null);
                        }
                        Compute_intersection(ratXSequenceType, yStructure, intersectionDictionaryType, elementID4, taggedBigRatLineSegmentComparer, num3, ref intersections);
                        elementID2 = yStructure.Pred(elementID3);
                        if (elementID2 != elementID4)
                        {
                            Compute_intersection(ratXSequenceType, yStructure, intersectionDictionaryType, elementID2, taggedBigRatLineSegmentComparer, num3, ref intersections);
                        }
                    }
                    if (flag)
                    {
                        // Advances past the stored point only when it was handled together with
                        // this intersection event.
                        if (array[num7] == ratXSequenceType.Key(elementID))
                        {
                            num7++;
                        }
                        ratXSequenceType.DelItem(elementID);
                    }
                    else
                    {
                        num7++;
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
                TaggedBigRatLineSegment2d<int> taggedBigRatLineSegment2d = y_structure.Key(e1);
                BigRational key_y = taggedBigRatLineSegment2d.Y1 + taggedBigRatLineSegment2d.Dy/taggedBigRatLineSegment2d.Dx*(x - taggedBigRatLineSegment2d.X1);
            }
        }

        /// <summary>
        /// Checks sit0 and its successor for a crossing to the right of the sweep. If a crossing
        /// exists, an x-structure event is attached to sit0.
        /// </summary>
        private static void Compute_intersection(RatXSequenceType x_structureRat, YSequenceType y_structure, IntersectionDictionaryType inter_dic, SortedSequenceSkipList<TaggedBigRatLineSegment2d<int>, SortedSequenceSkipList<BigRatVector2d, object>.ElementID>.ElementID sit0, TaggedBigRatLineSegmentComparer comp, int numIntLineSegments, ref List<TaggedBigRatIntersection2d> intersections)
        {
            SortedSequenceSkipList<TaggedBigRatLineSegment2d<int>, SortedSequenceSkipList<BigRatVector2d, object>.ElementID>.ElementID elementID = y_structure.Succ(sit0);
            TaggedBigRatLineSegment2d<int> taggedBigRatLineSegment2d = y_structure.Key(sit0);
            TaggedBigRatLineSegment2d<int> taggedBigRatLineSegment2d2 = y_structure.Key(elementID);
            // The crossing exists only if the upper segment's end is on or below the line of the
            // lower one, and the lower segment's end is on or above the line of the upper one.
            if (comp.Orientation(taggedBigRatLineSegment2d, taggedBigRatLineSegment2d2.End) <= 0 && comp.Orientation(taggedBigRatLineSegment2d2, taggedBigRatLineSegment2d.End) >= 0)
            {
                // A pair that was adjacent before keeps its saved event, so the point is not
                // reported or inserted twice.
                if (inter_dic.ContainsKey(Pair(taggedBigRatLineSegment2d, taggedBigRatLineSegment2d2, numIntLineSegments)))
                {
                    SortedSequenceSkipList<BigRatVector2d, object>.ElementID value = inter_dic[Pair(taggedBigRatLineSegment2d, taggedBigRatLineSegment2d2, numIntLineSegments)];
                    y_structure.ChangeValue(sit0, value);
                    inter_dic.Remove(Pair(taggedBigRatLineSegment2d, taggedBigRatLineSegment2d2, numIntLineSegments));
                }
                else
                {
                    taggedBigRatLineSegment2d.Intersection_of_lines(taggedBigRatLineSegment2d2, out BigRatVector2d inter_point, out var t_value, out var s_value);
                    // Only crossings between different tags are reported. A point that is an end
                    // point of both segments is a shared end point and is left out.
                    if (taggedBigRatLineSegment2d.Tag != taggedBigRatLineSegment2d2.Tag)
                    {
                        bool flag = true;
                        if (inter_point == taggedBigRatLineSegment2d.End)
                        {
                            if (inter_point == taggedBigRatLineSegment2d2.End || inter_point == taggedBigRatLineSegment2d2.Start)
                            {
                                flag = false;
                            }
                        }
                        else if (inter_point == taggedBigRatLineSegment2d.Start && (inter_point == taggedBigRatLineSegment2d2.End || inter_point == taggedBigRatLineSegment2d2.Start))
                        {
                            flag = false;
                        }
                        if (flag)
                        {
                            intersections.Add(new TaggedBigRatIntersection2d(inter_point, taggedBigRatLineSegment2d.Tag, taggedBigRatLineSegment2d2.Tag, t_value, s_value));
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
