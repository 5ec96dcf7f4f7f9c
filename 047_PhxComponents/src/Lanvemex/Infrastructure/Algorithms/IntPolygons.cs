/*
 * Runs a plane sweep in integer and rational arithmetic over polygon edges, each tagged with its
 * polygon's index. It reports the stretches of edges that lie inside another polygon as
 * PolygonOverlapSegment pieces. CalculateOverlapps keeps an X-structure of event points, a
 * Y-structure of the segments cut by the sweep line ordered by IntLineSegmentComparer, a priority
 * queue of segments not yet started, and a dictionary of intersection events saved while two
 * segments are not neighbours. At each event it regroups the segments through the point and merges
 * collinear overlapping edges into one multi-tag segment. It then passes the ending, passing and
 * starting segments to ProcessSegments, which opens and closes per-segment records of containing
 * polygons and emits a piece whenever a record closes. The comparer's P_sweep must hold the
 * current event point before any Y-structure operation or overlap update.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System;
using Phx.Infrastructure.Datastructures;
using Phx.Infrastructure.Graphics;
using Phx.Infrastructure.Numbers;

namespace Phx.Infrastructure.Algorithms
{
    /// <summary>
    /// The comparer with its sweep point, and the pair-key multiplier, are instance state reused
    /// and overwritten by every CalculateOverlapps run on the same instance.
    /// </summary>
    public class IntPolygons
    {
        #region Line segment types

        /// <summary>
        /// Input edge: integer endpoints, the polygon index as the int tag, and float tags for its
        /// start and end. Tag 0 is reserved for the sweep's own border and stopper segments.
        /// </summary>
        public class PolygonSegment : TaggedIntLineSegment2d<int>
        {
            public PolygonSegment(IntVector2d p, IntVector2d q, ref int id_counter, int t, float startTag, float endTag)
                : base(p, q, ref id_counter, t, startTag, endTag)
            {
            }
        }

        public class PolygonSegmentList : List<PolygonSegment>
        {
        }

        /// <summary>
        /// Output piece: a rational segment along which an edge of one polygon lies inside the
        /// other polygon of the pair.
        /// </summary>
        public class PolygonOverlapSegment : RatLineSegment2d
        {
            public int Polygon1, Polygon2;
            public float StartTag, EndTag;
            public PolygonOverlapSegment(RatVector2d start, RatVector2d end, int polygon1, int polygon2, float startTag, float endTag)
                : base(start, end)
            {
                // Indices are stored in ascending order, so a piece reported from either polygon's
                // side carries the same pair; e.g. (7, 3) gives Polygon1 = 3 and Polygon2 = 7.
                Polygon1 = Math.Min(polygon1, polygon2);
                Polygon2 = Math.Max(polygon1, polygon2);
                StartTag = startTag;
                EndTag = endTag;
            }
            /// <summary>
            /// The two indices are appended after the base segment text with no separator before
            /// the first one.
            /// </summary>
            public override string ToString()
            {
                return base.ToString() + Polygon1.ToString() + "," + Polygon2.ToString();
            }
        }

        public class PolygonOverlapSegmentList : List<PolygonOverlapSegment>
        {
        }

        /// <summary>
        /// Open record kept on a segment: the polygon the segment is currently inside, and the
        /// sweep point where that began. It becomes an output piece when the segment ends or
        /// crosses that polygon's boundary again.
        /// </summary>
        class OverlappingSegment
        {
            public int OtherPolygonIndex;
            public RatVector2d StartPoint;

            public OverlappingSegment(int otherPolygonIndex, RatVector2d startPoint)
            {
                this.OtherPolygonIndex = otherPolygonIndex;
                this.StartPoint = startPoint;
            }
        }
        class OverlappingSegmentList : List<OverlappingSegment>
        {
            /// <summary>
            /// Linear search for the first record naming polygonIndex, giving -1 when none exists;
            /// callers use the index both to read the record's start point and to remove it.
            /// </summary>
            public int FindPolygon(int polygonIndex)
            {
                for (int i = 0; i < Count; ++i)
                {
                    if (this[i].OtherPolygonIndex == polygonIndex)
                        return i;
                }
                return -1;
            }
        }

        /// <summary>
        /// Sweep-time edge. It starts with one tag in the base field t and Tags null; once
        /// collinear edges are merged into it, Tags lists every polygon that shares it and the base
        /// tag is no longer meaningful.
        /// </summary>
        class PolygonSegmentWithOverlapps : TaggedIntLineSegment2d<int>
        {
            public List<int> Tags;
            /// <summary>
            /// One list of open records per tag, keyed by polygon index. Both ProcessIntersection
            /// forms and ProcessSegments index it with tags from AllTags, so every tag the segment
            /// carries needs an entry.
            /// </summary>
            public Dictionary<int, OverlappingSegmentList> Overlapps;

            public PolygonSegmentWithOverlapps(IntVector2d p, IntVector2d q, ref int id_counter, int t, float startTag, float endTag)
                : base(p, q, ref id_counter, t, startTag, endTag)
            {
                if (id_counter == 2058061)
                    Debugger.Break();
                // The single tag gets its empty list up front, so lookups by that tag never miss.
                Overlapps = new Dictionary<int, OverlappingSegmentList>();
                Overlapps.Add(t, new OverlappingSegmentList());
                Tags = null;
            }

            /// <summary>
            /// Multi-tag form: the base tag is set to -2 and only Tags is meaningful. Duplicate
            /// tags share one Overlapps list, and the caller's list is copied so later AddTag calls
            /// on this segment do not change it.
            /// </summary>
            public PolygonSegmentWithOverlapps(IntVector2d p, IntVector2d q, ref int id_counter, List<int> tags, float startTag, float endTag)
                : base(p, q, ref id_counter, -2, startTag, endTag)
            {
                if (id_counter == 2058061)
                    Debugger.Break();
                Overlapps = new Dictionary<int, OverlappingSegmentList>();
                foreach (int i in tags)
                    if (!Overlapps.ContainsKey(i))
                        Overlapps.Add(i, new OverlappingSegmentList());
                Tags = new List<int>(tags);
            }

            /// <summary>
            /// Single-tag accessor; using it on a merged segment (Tags set) breaks into the
            /// debugger, so code that may meet merged segments goes through AllTags instead.
            /// </summary>
            public override int Tag
            {
                get
                {
                    if (Tags != null)
                        Debugger.Break();
                    return t;
                }
                set
                {
                    if (Tags != null)
                        Debugger.Break();
                    t = value;
                }
            }

            /// <summary>
            /// Turns a single-tag segment into a merged one on first use, keeping the old tag as
            /// Tags[0]. Example: tag 3, then AddTag(5) gives Tags [3, 5] with a list for each. A
            /// repeated tag is appended to Tags again but keeps its single Overlapps list.
            /// </summary>
            public void AddTag(int tag)
            {
                if (Tags == null)
                {
                    Tags = new List<int>();
                    Tags.Add(t);
                }
                Tags.Add(tag);
                if (!Overlapps.ContainsKey(tag))
                    Overlapps.Add(tag, new OverlappingSegmentList());
            }

            /// <summary>
            /// Yields the one tag or every merged tag, so callers treat both forms alike.
            /// </summary>
            public IEnumerable<int> AllTags()
            {
                if (Tags == null)
                    yield return t;
                else
                    foreach (int tag in Tags)
                        yield return tag;
            }
        }

        #endregion

        #region Comparer for line segments

        /// <summary>
        /// Orders segments along the sweep line relative to the current sweep point, using only
        /// integer and rational arithmetic so no rounding can change the order.
        /// </summary>
        class IntLineSegmentComparer : IComparer<TaggedIntLineSegment2d<int>>
        {
            #region Comparing integer numbers

            public bool Identical(RatVector2d p1, RatVector2d p2)
            {
                return p1.X == p2.X && p1.Y == p2.Y;
            }

            /// <summary>
            /// A rational point matches an integer point only when both coordinates have
            /// denominator 1 and the numerators match; e.g. (7/2, 3) never matches.
            /// </summary>
            public bool Identical(RatVector2d p1, IntVector2d p2)
            {
                if (p1.X.Denominator() != 1)
                    return false;
                if (p1.Y.Denominator() != 1)
                    return false;
                return p1.X.Numerator() == p2.X && p1.Y.Numerator() == p2.Y;
            }

            /// <summary>
            /// Current sweep point, set by CalculateOverlapps before each event. Compare needs it
            /// on an endpoint of one compared segment; ComparePoint needs it to be the searched
            /// point.
            /// </summary>
            public RatVector2d P_sweep;
            /// <summary>
            /// Returns the sign of Dy·(X1 − px) − Dx·(Y1 − py), which is 0 exactly when p lies on
            /// the line through (X1, Y1) with direction (Dx, Dy). Example: Dx = 2, Dy = 0, X1 = Y1
            /// = 0, p = (1, 1): r = 0, l = −2, result 1.
            /// </summary>
            public int Orientation(TaggedIntLineSegment2d<int> s, IntVector2d p2)
            {
                long r = (long)s.Dy * (long)(s.X1 - p2.X);
                long l = (long)s.Dx * (long)(s.Y1 - p2.Y);
                if (r < l) { return -1; }
                if (r > l) { return 1; }
                return 0;
            }

            /// <summary>
            /// Same sign test for a rational point, needed when the sweep point is a computed
            /// intersection.
            /// </summary>
            public int Orientation(TaggedIntLineSegment2d<int> s, RatVector2d p2)
            {
                Rational x = (Rational)s.X1 - p2.X;
                Rational y = (Rational)s.Y1 - p2.Y;
                Rational r = (Rational)s.Dy * x;
                Rational l = (Rational)s.Dx * y;
                if (r < l) { return -1; }
                if (r > l) { return 1; }
                return 0;
            }

            /// <summary>
            /// Compares slopes by cross-multiplying, without division; e.g. slopes 1/2 and 2/3 give
            /// l = 1·3 = 3 and r = 2·2 = 4, so −1. Checked arithmetic throws on overflow instead of
            /// returning a wrong order.
            /// </summary>
            public int Cmp_slopes(TaggedIntLineSegment2d<int> s1, TaggedIntLineSegment2d<int> s2)
            {
                long l = checked((long)s1.Dy * (long)s2.Dx);
                long r = checked((long)s2.Dy * (long)s1.Dx);
                if (l < r) { return -1; }
                if (l > r) { return 1; }
                return 0;
            }

            #endregion

            /// <summary>
            /// Places the segment touching P_sweep by the other segment's orientation at that
            /// point, negating the result when s2 is the touching one so it always reads as s1
            /// against s2. If the point lies on the other segment, slopes break the tie, with the
            /// slope order negated at end points. If P_sweep touches neither segment it breaks into
            /// the debugger and returns 0.
            /// </summary>
            public int Compare(TaggedIntLineSegment2d<int> s1, TaggedIntLineSegment2d<int> s2)
            {
                if (Identical(P_sweep, s1.Start))
                {
                    int r;
                    r = Orientation(s2, s1.Start);
                    if (r != 0)
                        return r;
                    r = Cmp_slopes(s1, s2);
                    return r;
                }
                if (Identical(P_sweep, s2.Start))
                {
                    int r;
                    r = Orientation(s1, s2.Start);
                    if (r != 0)
                        return -r;
                    r = Cmp_slopes(s1, s2);
                    return r;
                }
                if (Identical(P_sweep, s1.End))
                {
                    int r;
                    r = Orientation(s2, s1.End);
                    if (r != 0)
                        return -r;
                    r = -Cmp_slopes(s1, s2);
                    return r;
                }
                if (Identical(P_sweep, s2.End))
                {
                    int r;
                    r = Orientation(s1, s2.End);
                    if (r != 0)
                        return r;
                    r = -Cmp_slopes(s1, s2);
                    return r;
                }
                Debugger.Break();
                return 0;
            }

            /// <summary>
            /// Defined only for the search key P_sweep: gives the point's side of s2, or 0 when s2
            /// passes through it.
            /// </summary>
            public int ComparePoint(RatVector2d p1, TaggedIntLineSegment2d<int> s2)
            {
                if (Identical(P_sweep, p1))
                    return Orientation(s2, P_sweep);
                Debugger.Break();
                return 0;
            }
        }


        /// <summary>
        /// Y-structure: segments cut by the sweep line, in order. Each item's value is the
        /// X-structure item of its scheduled intersection with its successor, or null.
        /// </summary>
        class YSequenceType : SortedSequenceSkipList<PolygonSegmentWithOverlapps, SortedSequenceSkipList<RatVector2d, object>.ElementID>
        {
            public YSequenceType(IComparer<TaggedIntLineSegment2d<int>> comp)
                : base(comp)
            {
            }

            /// <summary>
            /// Returns a segment passing through key, or null when the search finds none.
            /// </summary>
            public SortedSequenceSkipList<PolygonSegmentWithOverlapps, SortedSequenceSkipList<RatVector2d, object>.ElementID>.ElementID LookupPoint(RatVector2d key)
            {
                int l;
                var r = SearchPoint(key, out l);
                if (l >= 0)
                    return r;
                return null;
            }

            /// <summary>
            /// Descends the skip list from the top level, moving forward while key lies beyond the
            /// next segment, and stops as soon as a segment through key is met. l is the level
            /// where that happened, or −1 when every level was exhausted without a match.
            /// </summary>
            SortedSequenceSkipList<PolygonSegmentWithOverlapps, SortedSequenceSkipList<RatVector2d, object>.ElementID>.ElementID SearchPoint(RatVector2d key, out int l)
            {
                var q = header;
                var res = null as SortedSequenceSkipList<PolygonSegmentWithOverlapps, SortedSequenceSkipList<RatVector2d, object>.ElementID>.ElementID;
                int c;
                int comparison_res = 1;
                for (c = level; c >= 0; c--)
                {
                    res = q.Forward[c];
                    while (c == res.Level)
                    {
                        if (comp == null)
                        {
                            Debugger.Break();
                            comparison_res = 0;
                        }
                        else
                        {
                            IntLineSegmentComparer the_comp = comp as IntLineSegmentComparer;
                            if (the_comp != null)
                                comparison_res = the_comp.ComparePoint(key, res.Key);
                        }
                        if (comparison_res <= 0)
                            break;
                        q = res;
                        res = q.Forward[c];
                    }
                    if (comparison_res == 0)
                        break;
                }
                l = c;
                return res;
            }
        }


        /// <summary>
        /// X-structure: event points, built with no comparer. An item's value is a Y-structure
        /// item, either a segment ending there or the first of two neighbours meeting there, or
        /// null for plain input endpoints.
        /// </summary>
        class XSequenceType : SortedSequenceSkipList<RatVector2d, object>
        {
            public XSequenceType(IComparer<RatVector2d> comp)
                : base(comp)
            {
            }
        }


        /// <summary>
        /// Maps a Pair key of two segments to the intersection event they had while adjacent. When
        /// they become neighbours again, the event is reused rather than inserted a second time.
        /// </summary>
        class IntersectionDictionaryType : Dictionary<long, SortedSequenceSkipList<RatVector2d, object>.ElementID>
        {
        }

        #endregion

        /// <summary>
        /// Shared comparer. Its P_sweep is read by Y-structure operations, ProcessSegments and both
        /// ProcessIntersection forms.
        /// </summary>
        IntLineSegmentComparer comp = new IntLineSegmentComparer();

        /// <summary>
        /// Multiplier used by Pair; it is set at the start of each sweep.
        /// </summary>
        int numIntLineSegments;

        /// <summary>
        /// Fills outputOverlapps with the edge pieces lying inside other polygons. It returns how
        /// many new intersection events were inserted; events reused from inter_dic are not
        /// counted.
        /// </summary>
        public long CalculateOverlapps(IntPolygons.PolygonSegmentList lineSegments,
            out IntPolygons.PolygonOverlapSegmentList outputOverlapps)
        {
            int Max_event = 0;
            int the_id = 0;
            int number_of_intersection_points = 0;
            long size = 0;
            bool[] inside_polygon;

            var endingSegments = new List<PolygonSegmentWithOverlapps>();
            var passingSegments = new List<PolygonSegmentWithOverlapps>();
            var startingSegments = new List<PolygonSegmentWithOverlapps>();

            outputOverlapps = new PolygonOverlapSegmentList();

            XSequenceType x_structure = new XSequenceType(null);
            YSequenceType y_structure = new YSequenceType(comp);
            IntersectionDictionaryType inter_dic = new IntersectionDictionaryType();

            // Priority queue of segments waiting to enter the Y-structure, keyed by start point.
            // It also receives the leftover pieces produced when collinear segments are merged.
            PriorityQueueFHeap<IntVector2d, PolygonSegmentWithOverlapps> f_structure =
                new PriorityQueueFHeap<IntVector2d, PolygonSegmentWithOverlapps>();

            // Doubles until it exceeds the absolute value of every input coordinate; e.g. a
            // largest coordinate of 5 goes 1, 2, 4, 8 and stops at 8. The border segments sit on
            // ±size_of_box, so every input point lies strictly inside them.
            int size_of_box = 1;

            foreach (PolygonSegment s in lineSegments)
            {
                while (Rational.Abs(s.X1) >= size_of_box
                    || Rational.Abs(s.Y1) >= size_of_box
                    || Rational.Abs(s.X2) >= size_of_box
                    || Rational.Abs(s.Y2) >= size_of_box)
                {
                    size_of_box *= 2;
                }

                if (s.Tag > Max_event)
                    Max_event = s.Tag;
                // Every endpoint becomes an event point; a segment whose two inserts yield the
                // same item is not queued.
                var end_points_id1 = x_structure.Insert((RatVector2d)s.Start, null);
                var end_points_id2 = x_structure.Insert((RatVector2d)s.End, null);
                if (end_points_id1 != end_points_id2)
                {
                    var p1 = s.Start;
                    var p2 = s.End;
                    // Tag 0 marks the sweep's own segments, so an input edge with tag 0 is not
                    // queued.
                    if (s.Tag != 0)
                    {
                        PolygonSegmentWithOverlapps s1;
                        // The direction is normalised so Start is the smaller endpoint under
                        // CompareTo, and the float start and end tags are swapped with it.
                        if (p1.CompareTo(p2) > 0)
                            s1 = new PolygonSegmentWithOverlapps(p2, p1, ref the_id, s.Tag, s.EndTag, s.StartTag);
                        else
                            s1 = new PolygonSegmentWithOverlapps(p1, p2, ref the_id, s.Tag, s.StartTag, s.EndTag);
                        f_structure.Insert(s1.Start, s1);
                    }
                    else
                    {
                        Debugger.Break();
                    }
                }
            }

            // Indexed directly by positive polygon index, so its size is the largest tag plus one.
            inside_polygon = new bool[Max_event + 1];

            endingSegments = new List<PolygonSegmentWithOverlapps>();
            passingSegments = new List<PolygonSegmentWithOverlapps>();
            startingSegments = new List<PolygonSegmentWithOverlapps>();

            // Horizontal borders with tag 0 below and above all input. Every event point lies
            // strictly between them, so Succ and Pred around any bundle of segments always find a
            // neighbour.
            var outer_seg1 = new PolygonSegmentWithOverlapps(new IntVector2d(-size_of_box, -size_of_box),
                new IntVector2d(size_of_box, -size_of_box), ref the_id, 0, -1, -1);
            var outer_seg2 = new PolygonSegmentWithOverlapps(new IntVector2d(-size_of_box, size_of_box),
                new IntVector2d(size_of_box, size_of_box), ref the_id, 0, -1, -1);
            // Compare needs P_sweep on an endpoint of a compared segment, so it is set to the
            // lower border's start while the borders are inserted.
            comp.P_sweep = (RatVector2d)outer_seg1.Start;
            y_structure.Insert(outer_seg2, null);
            y_structure.Insert(outer_seg1, null);

            // Zero-length stopper at the top-right corner keeps the queue non-empty, so FindMin
            // always has a value. No event point reaches this corner, so the loop never consumes
            // the stopper.
            var last_point_of_pq = new IntVector2d(size_of_box, size_of_box);
            var last_seg = new PolygonSegmentWithOverlapps(last_point_of_pq, last_point_of_pq, ref the_id, 0, -1, -1);
            f_structure.Insert(last_point_of_pq, last_seg);
            var s0 = f_structure.Value(f_structure.FindMin());

            // Larger than any ID the sweep can create, used as the multiplier in Pair.
            numIntLineSegments = int.MaxValue;

            // One iteration per event point. It removes and reorders the segments through the
            // point, inserts the ones starting there, schedules intersections with the new
            // neighbours, and then updates the overlap records.
            while (!x_structure.IsEmpty())
            {
                size++;
                var res0 = x_structure.Min();
                comp.P_sweep = x_structure.Key(res0);

                // The stored Y-item finds the segments through P_sweep without a search. Plain
                // endpoints have none and fall back to LookupPoint, which gives null when no
                // segment passes through the point.
                var hint = (SortedSequenceSkipList<PolygonSegmentWithOverlapps, SortedSequenceSkipList<RatVector2d, object>.ElementID>.ElementID)x_structure.Value(res0);

                if (comp.P_sweep.X == 77 && comp.P_sweep.Y == 187)
                    Debugger.Break();
                if (hint == null)
                {
                    hint = y_structure.LookupPoint(comp.P_sweep);
                }

                SortedSequenceSkipList<PolygonSegmentWithOverlapps, SortedSequenceSkipList<RatVector2d, object>.ElementID>.ElementID endingSegment = null;
                SortedSequenceSkipList<PolygonSegmentWithOverlapps, SortedSequenceSkipList<RatVector2d, object>.ElementID>.ElementID startingSegment = null;
                SortedSequenceSkipList<PolygonSegmentWithOverlapps, SortedSequenceSkipList<RatVector2d, object>.ElementID>.ElementID passingSegmentsEnd = null;
                if (hint != null)
                {

                    // Walks up to the topmost segment through P_sweep. An item whose value is this
                    // event meets its successor here; otherwise the successor is tested directly.
                    // passingSegmentsEnd ends as the first segment above the bundle.
                    passingSegmentsEnd = y_structure.Succ(hint);
                    while (y_structure.Value(hint) == res0 ||
                        comp.Orientation(y_structure.Key(passingSegmentsEnd), comp.P_sweep) == 0)
                    {
                        hint = passingSegmentsEnd;
                        passingSegmentsEnd = y_structure.Succ(hint);
                    }

                    // If the top of the bundle has an event scheduled with the segment above, that
                    // event is saved under their pair, replacing any older entry, because
                    // reordering will separate them.
                    SortedSequenceSkipList<RatVector2d, object>.ElementID entering_segments_end = y_structure.Value(hint);
                    if (entering_segments_end != null)
                    {
                        PolygonSegmentWithOverlapps seg1 = y_structure.Key(hint);
                        PolygonSegmentWithOverlapps seg2 = y_structure.Key(passingSegmentsEnd);
                        long p = Pair(seg1, seg2);
                        if (inter_dic.ContainsKey(p))
                            inter_dic.Remove(p);
                        inter_dic.Add(p, entering_segments_end);
                    }
                    // Walks down the bundle. Segments that end here are deleted, and the tag-0
                    // borders are not reported as ending; continuing segments lose their stored
                    // event because their neighbours change.
                    PolygonSegmentWithOverlapps currentSegment;
                    do
                    {
                        currentSegment = y_structure.Key(hint);
                        if (comp.Identical(comp.P_sweep, currentSegment.End))
                        {
                            var temp = y_structure.Pred(hint);

                            // The Tags check comes first, so the Tag getter is never read on a
                            // merged segment.
                            if (currentSegment.Tags != null || currentSegment.Tag != 0)
                                endingSegments.Add(currentSegment);
                            y_structure.DelItem(hint);
                            hint = temp;
                        }
                        else
                        {
                            y_structure.ChangeValue(hint, null);
                            hint = y_structure.Pred(hint);
                        }
                    }
                    while (y_structure.Value(hint) == res0 || comp.Orientation(y_structure.Key(hint), comp.P_sweep) == 0);

                    // startingSegment is now the first segment below the bundle. endingSegment is
                    // the lowest continuing segment, or passingSegmentsEnd when the whole bundle
                    // ended.
                    startingSegment = hint;
                    endingSegment = y_structure.Succ(startingSegment);
                    // Segments continuing through a common point swap their order, so the
                    // continuing run is recorded as passing and reversed in place.
                    if (endingSegment != passingSegmentsEnd)
                    {
                        var back_end_pred = y_structure.Pred(passingSegmentsEnd);
                        foreach (var r in y_structure.Range(endingSegment, back_end_pred))
                        {
                            passingSegments.Add(y_structure.Key(r));
                        }
                        if (endingSegment != back_end_pred)
                        {
                            y_structure.ReverseItems(endingSegment, back_end_pred);
                        }
                    }
                }
                // The queue is ordered by start point, so all segments starting at P_sweep are
                // taken from its minimum in turn.
                while (comp.Identical(comp.P_sweep, s0.Start))
                {
                    hint = y_structure.Locate(s0);
                    var h = y_structure.Key(hint);
                    if (s0.ID_Number == 2058061)
                        Debugger.Break();
                    if (h.ID_Number == 2058061)
                        Debugger.Break();
                    // Compare is 0 only when h passes through P_sweep with the same slope, meaning
                    // s0 overlaps h collinearly. Otherwise s0 becomes a new item, and its end
                    // becomes an event pointing at that item.
                    if (comp.Compare(s0, h) != 0)
                    {
                        startingSegments.Add(s0);
                        hint = y_structure.InsertAt(hint, s0, null);
                        x_structure.Insert(s0.End, hint);
                        // When no segment passed through P_sweep, the neighbours are taken around
                        // the first inserted segment.
                        if (endingSegment == null)
                        {
                            endingSegment = y_structure.Succ(hint);
                            startingSegment = y_structure.Pred(hint);
                            passingSegmentsEnd = endingSegment;
                        }

                    }
                    else
                    {
                        var e = h.End;
                        // h ends first: h keeps the shared part, and the part of s0 beyond h's end
                        // is queued as a new segment starting there, with s0's tags.
                        if (e.CompareTo(s0.End) < 0)
                        {
                            var q = h.End;
                            var q2 = s0.End;
                            if (q != q2)
                                if (s0.Tags == null)
                                    f_structure.Insert(q, new PolygonSegmentWithOverlapps(q, q2, ref the_id, s0.Tag, -1, -1));
                                else
                                    f_structure.Insert(q, new PolygonSegmentWithOverlapps(q, q2, ref the_id, s0.Tags, -1, -1));
                            // If h began earlier, its part before P_sweep is split off as h2, with
                            // copies of h's open records, and reported as ending, so
                            // ProcessSegments closes those records here; h then leaves the passing
                            // list. If h began here too, it leaves startingSegments so it is
                            // listed once.
                            if (h.Start != s0.Start)
                            {
                                PolygonSegmentWithOverlapps h2;
                                if (h.Tags == null)
                                    h2 = new PolygonSegmentWithOverlapps(h.Start, s0.Start, ref the_id, h.Tag, -1, -1);
                                else
                                    h2 = new PolygonSegmentWithOverlapps(h.Start, s0.Start, ref the_id, h.Tags, -1, -1);
                                foreach (KeyValuePair<int, OverlappingSegmentList> pair in h.Overlapps)
                                    foreach (OverlappingSegment segment in pair.Value)
                                        h2.Overlapps[pair.Key].Add(new OverlappingSegment(segment.OtherPolygonIndex, segment.StartPoint));
                                endingSegments.Add(h2);
                                if (!passingSegments.Remove(h))
                                {
                                    Debugger.Break();
                                }
                            }
                            else
                            {
                                if (!startingSegments.Remove(h))
                                    Debugger.Break();
                            }
                            // h now carries the tags of both edges. Its records are emptied, to be
                            // rebuilt by ProcessSegments for a starting segment, and its start
                            // moves to P_sweep.
                            if (s0.Tags != null)
                            {
                                foreach (int tag in s0.Tags)
                                    h.AddTag(tag);
                            }
                            else
                            {
                                h.AddTag(s0.Tag);
                            }
                            foreach (KeyValuePair<int, OverlappingSegmentList> pair in h.Overlapps)
                                pair.Value.Clear();
                            h.Start = s0.Start;
                            startingSegments.Add(h);
                        }
                        else
                        {
                            // s0 ends no later than h: h is cut back to s0's end, its end event is
                            // moved, and the rest up to h's old end is queued with h's tags.
                            var s_end = s0.End;
                            var h_end = h.End;
                            if (s_end != h_end)
                            {
                                // The old end event is deleted only when it still points at this
                                // item, since another segment may use the same event point.
                                var h_end_id = x_structure.Lookup(h.End);
                                if (x_structure.Value(h_end_id) == hint)
                                    x_structure.DelItem(h_end_id);
                                h.End = s0.End;
                                x_structure.Insert(h.End, hint);
                                if (h.Tags == null)
                                    f_structure.Insert(s_end, new PolygonSegmentWithOverlapps(s_end, h_end, ref the_id, h.Tag, -1, -1));
                                else
                                    f_structure.Insert(s_end, new PolygonSegmentWithOverlapps(s_end, h_end, ref the_id, h.Tags, -1, -1));
                            }
                            // Same split of h's earlier part as in the branch above.
                            if (h.Start != s0.Start)
                            {
                                PolygonSegmentWithOverlapps h2;
                                if (h.Tags == null)
                                    h2 = new PolygonSegmentWithOverlapps(h.Start, s0.Start, ref the_id, h.Tag, -1, -1);
                                else
                                    h2 = new PolygonSegmentWithOverlapps(h.Start, s0.Start, ref the_id, h.Tags, -1, -1);
                                foreach (KeyValuePair<int, OverlappingSegmentList> pair in h.Overlapps)
                                    foreach (OverlappingSegment segment in pair.Value)
                                        h2.Overlapps[pair.Key].Add(new OverlappingSegment(segment.OtherPolygonIndex, segment.StartPoint));
                                endingSegments.Add(h2);
                                if (!passingSegments.Remove(h))
                                {
                                    Debugger.Break();
                                }
                            }
                            else
                            {
                                if (!startingSegments.Remove(h))
                                    Debugger.Break();
                            }
                            if (s0.Tags != null)
                            {
                                foreach (int tag in s0.Tags)
                                    h.AddTag(tag);
                            }
                            else
                            {
                                h.AddTag(s0.Tag);
                            }
                            foreach (KeyValuePair<int, OverlappingSegmentList> pair in h.Overlapps)
                                pair.Value.Clear();
                            h.Start = s0.Start;

                            startingSegments.Add(h);
                        }
                    }
                    // Drops the handled entry; the stopper ensures FindMin still has one.
                    f_structure.DelMin();
                    s0 = f_structure.Value(f_structure.FindMin());
                }
                // With the new neighbours in place, any event pending between the lower neighbour
                // and its former successor is saved. Then the lower neighbour is tested with its
                // new successor, and the top of the bundle with the segment above; the second test
                // is skipped when the bundle is empty.
                if (startingSegment != null)
                {
                    var w1 = y_structure.Value(startingSegment);
                    if (w1 != null)
                    {
                        var key1 = y_structure.Key(startingSegment);
                        var key2 = y_structure.Key(endingSegment);
                        long p = Pair(key1, key2);
                        if (inter_dic.ContainsKey(p))
                            inter_dic.Remove(p);
                        inter_dic.Add(p, w1);
                        y_structure.ChangeValue(startingSegment, null);
                    }
                    number_of_intersection_points += Compute_intersection(x_structure, y_structure, inter_dic, startingSegment);
                    hint = y_structure.Pred(passingSegmentsEnd);
                    if (hint != startingSegment)
                        number_of_intersection_points += Compute_intersection(x_structure, y_structure, inter_dic, hint);
                }
                x_structure.DelItem(res0);

                // ProcessSegments reads P_sweep and the three lists, which are cleared afterwards
                // for the next event.
                ProcessSegments(endingSegments, passingSegments, startingSegments, ref outputOverlapps, ref inside_polygon, y_structure);
                endingSegments.Clear();
                passingSegments.Clear();
                startingSegments.Clear();
            }
            return number_of_intersection_points;
        }

        /// <summary>
        /// Updates overlap records at P_sweep from the segments that end, pass through or start
        /// there. Records on ending segments are closed first; the rest depends on which lists are
        /// empty.
        /// </summary>
        void ProcessSegments(
            List<PolygonSegmentWithOverlapps> endingSegments,
            List<PolygonSegmentWithOverlapps> passingSegments,
            List<PolygonSegmentWithOverlapps> startingSegments,
            ref PolygonOverlapSegmentList outputOverlapps,
            ref bool[] insidePolygon,
            YSequenceType y_structure
        )
        {
            // Each open record on an ending segment becomes an output piece up to P_sweep and
            // restarts at P_sweep. For a split-off piece this closes the records of the old part
            // of a merged segment.
            foreach (var seg in endingSegments)
            {
                foreach (var tag in seg.AllTags())
                {
                    foreach (var overlap in seg.Overlapps[tag])
                    {
                        var newOverlap = new PolygonOverlapSegment(overlap.StartPoint, comp.P_sweep, tag, overlap.OtherPolygonIndex, 0, 0);
                        outputOverlapps.Add(newOverlap);
                        overlap.StartPoint = comp.P_sweep;
                    }
                }
            }

            // Only endings: nothing continues past this point, so no records change.
            if (startingSegments.Count == 0 && passingSegments.Count == 0)
            {
                return;
            }

            // Pure crossing: every pair of passing segments crosses here, and each pair updates
            // its records through ProcessIntersection.
            if (startingSegments.Count == 0 && endingSegments.Count == 0)
            {
                for (int i = 0; i < passingSegments.Count - 1; ++i)
                {
                    PolygonSegmentWithOverlapps si = passingSegments[i];
                    for (int j = i + 1; j < passingSegments.Count; ++j)
                    {
                        PolygonSegmentWithOverlapps sj = passingSegments[j];
                        ProcessIntersection(si, sj, outputOverlapps);
                    }
                }
                return;
            }
            // Polygons whose even-odd flag is set at the current position of the walks below.
            var insideSet = new List<int>();
            // Only starting segments: no crossing occurs, so only the new segments need records.
            if (passingSegments.Count == 0 && endingSegments.Count == 0 && startingSegments.Count > 0)
            {
                // Walks the whole Y-structure in order. Each positive tag flips its polygon's
                // flag, and a segment starting here gets one open record per polygon in insideSet
                // other than its own tag. Tag-0 borders are skipped.
                foreach (var key in y_structure.All())
                {
                    foreach (var tag in y_structure.Key(key).AllTags())
                    {
                        if (tag == 0)
                            continue;
                        if (tag > 0)
                        {
                            insidePolygon[tag] = !insidePolygon[tag];
                            if (insidePolygon[tag])
                                insideSet.Add(tag);
                            else
                                insideSet.Remove(tag);
                        }
                        var seg = y_structure.Key(key);
                        if (comp.Identical(comp.P_sweep, seg.Start))
                        {
                            foreach (int s in insideSet)
                            {
                                if (s == tag)
                                    continue;
                                if (s < 0)
                                    Debugger.Break();
                                seg.Overlapps[tag].Add(new OverlappingSegment(s, comp.P_sweep));
                            }
                        }
                    }
                }
                return;
            }
            // One segment ends where one starts, with nothing passing. When both carry one equal
            // tag, or their Tags lists compare Equal, and neither has a negative tag, the new
            // segment takes over the old one's records, which the first loop already restarted at
            // P_sweep.
            if (passingSegments.Count == 0 && startingSegments.Count == 1 && endingSegments.Count == 1)
            {
                bool differ = true;
                foreach (int i in startingSegments[0].AllTags())
                    if (i < 0)
                        differ = false;
                foreach (int i in endingSegments[0].AllTags())
                    if (i < 0)
                        differ = false;
                if (startingSegments[0].Tags == null && endingSegments[0].Tags == null)
                    differ = differ && (startingSegments[0].Tag == endingSegments[0].Tag);
                else
                {
                    if (startingSegments[0].Tags != null)
                    {
                        if (endingSegments[0].Tags != null)
                        {
                            if (!startingSegments[0].Tags.Equals(endingSegments[0].Tags))
                                differ = false;
                        }
                        else
                            differ = false;
                    }
                    else
                        differ = false;
                }
                if (differ)
                {
                    // The records are moved, not copied; the ending segment's map is set to null
                    // because that segment has left the Y-structure.
                    startingSegments[0].Overlapps = endingSegments[0].Overlapps;
                    endingSegments[0].Overlapps = null;
                    return;
                }
            }
            // General case: crossings among passing segments first, then passing against ending,
            // then the walk for starting segments, then passing against starting.
            for (int i = 0; i < passingSegments.Count - 1; ++i)
            {
                PolygonSegmentWithOverlapps si = passingSegments[i];
                for (int j = i + 1; j < passingSegments.Count; ++j)
                {
                    PolygonSegmentWithOverlapps sj = passingSegments[j];
                    ProcessIntersection(si, sj, outputOverlapps);
                }
            }
            foreach (var pass in passingSegments)
            {
                foreach (var end in endingSegments)
                {
                    ProcessEndingSegment(pass, end, ref outputOverlapps);
                }
            }

            // Same even-odd walk as in the starting-only branch.
            foreach (var key in y_structure.All())
            {
                foreach (var tag in y_structure.Key(key).AllTags())
                {
                    if (tag == 0)
                        continue;
                    if (tag > 0)
                    {
                        insidePolygon[tag] = !insidePolygon[tag];
                        if (insidePolygon[tag])
                            insideSet.Add(tag);
                        else
                            insideSet.Remove(tag);
                    }
                    var seg = y_structure.Key(key);
                    if (comp.Identical(comp.P_sweep, seg.Start))
                    {
                        foreach (int s in insideSet)
                        {
                            if (s == tag)
                                continue;
                            if (s < 0)
                                Debugger.Break();
                            seg.Overlapps[tag].Add(new OverlappingSegment(s, comp.P_sweep));
                        }
                    }
                }
            }

            foreach (var pass in passingSegments)
            {
                foreach (var start in startingSegments)
                {
                    ProcessStartingSegment(pass, start, ref outputOverlapps);
                }
            }
        }
        /// <summary>
        /// Selects which (passing tag, ending tag) pairs are updated. If endingSeg's start has
        /// negative orientation against passSeg, only pairs with passTag &lt; endTag are; otherwise
        /// only pairs with passTag &gt; endTag. Example: tags 2 and 5 are updated only in the
        /// negative case. Equal tags are never updated.
        /// </summary>
        private void ProcessEndingSegment(PolygonSegmentWithOverlapps passSeg, PolygonSegmentWithOverlapps endingSeg, ref PolygonOverlapSegmentList outputOverlapps)
        {
            if (comp.Orientation(passSeg, endingSeg.Start) < 0)
            {
                foreach (var passTag in passSeg.AllTags())
                {
                    foreach (var endTag in endingSeg.AllTags())
                    {
                        if (passTag < endTag)
                            ProcessIntersection(passSeg, endingSeg, passTag, endTag, outputOverlapps);
                    }
                }
            }
            else
            {
                foreach (var passTag in passSeg.AllTags())
                {
                    foreach (var endTag in endingSeg.AllTags())
                    {
                        if (passTag > endTag)
                            ProcessIntersection(passSeg, endingSeg, passTag, endTag, outputOverlapps);
                    }
                }
            }
        }

        /// <summary>
        /// Same selection as ProcessEndingSegment, but decided by the starting segment's end point.
        /// </summary>
        private void ProcessStartingSegment(PolygonSegmentWithOverlapps passSeg, PolygonSegmentWithOverlapps startSeg, ref PolygonOverlapSegmentList outputOverlapps)
        {
            if (comp.Orientation(passSeg, startSeg.End) < 0)
            {
                foreach (var passTag in passSeg.AllTags())
                {
                    foreach (var startTag in startSeg.AllTags())
                    {
                        if (passTag < startTag)
                            ProcessIntersection(passSeg, startSeg, passTag, startTag, outputOverlapps);
                    }
                }
            }
            else
            {
                foreach (var passTag in passSeg.AllTags())
                {
                    foreach (var startTag in startSeg.AllTags())
                    {
                        if (passTag > startTag)
                            ProcessIntersection(passSeg, startSeg, passTag, startTag, outputOverlapps);
                    }
                }
            }
        }

        /// <summary>
        /// Packs an ordered pair of segment IDs into one long key; IDs 3 and 5 give 3 × 2147483647
        /// + 5. (p, q) and (q, p) are different keys, and non-negative IDs below int.MaxValue never
        /// collide.
        /// </summary>
        long Pair(TaggedIntLineSegment2d<int> p, TaggedIntLineSegment2d<int> q)
        {
            return Math.BigMul(p.ID_Number, numIntLineSegments) + q.ID_Number;
        }

        /// <summary>
        /// Consistency check: computes each segment's y at the sweep x and breaks into the debugger
        /// if the sequence decreases anywhere.
        /// </summary>
        void CheckYSequence(YSequenceType y_structure, RatVector2d p_sweep)
        {
            Rational prev_y = new Rational(int.MinValue);
            Rational x = p_sweep.X;
            int c = 0;
            foreach (var handle in y_structure.All())
            {
                var q = y_structure.Key(handle);
                Rational y;
                // A vertical segment uses the sweep y, clamped to its end y values, and breaks if
                // clamping is needed or its x differs. Others use Y1 + Dy/Dx·(x − X1) in
                // rationals; e.g. start (0, 0), Dx = 4, Dy = 2 at x = 3 gives 3/2.
                if (q.Dx == 0)
                {
                    if (p_sweep.X != q.X1)
                        Debugger.Break();
                    if (p_sweep.Y < q.Y1)
                    {
                        y = q.Y1;
                        Debugger.Break();
                    }
                    else if (p_sweep.Y > q.Y2)
                    {
                        y = q.Y2;
                        Debugger.Break();
                    }
                    else
                        y = p_sweep.Y;
                }
                else
                    y = q.Y1 + (Rational)q.Dy / q.Dx * (x - q.X1);
                if (y < prev_y)
                {
                    Debugger.Break();
                }
                prev_y = y;
                c++;
            }
        }

        /// <summary>
        /// Two segments crossing at P_sweep. For each pair of distinct tags, crossing a positive
        /// polygon's boundary flips whether the other segment is inside it. A matching open record
        /// is closed into a piece ending here; with none, a record opens here. Non-positive tags
        /// are never recorded as containing polygons.
        /// </summary>
        void ProcessIntersection(PolygonSegmentWithOverlapps s1, PolygonSegmentWithOverlapps s2, PolygonOverlapSegmentList outputOverlapps)
        {
            foreach (var tag1 in s1.AllTags())
            {
                foreach (var tag2 in s2.AllTags())
                {
                    if (tag1 == tag2)
                        continue;
                    int ovlapIndex1 = s1.Overlapps[tag1].FindPolygon(tag2);
                    int ovlapIndex2 = s2.Overlapps[tag2].FindPolygon(tag1);
                    if (tag2 > 0)
                    {
                        if (ovlapIndex1 >= 0)
                        {
                            outputOverlapps.Add(new PolygonOverlapSegment(s1.Overlapps[tag1][ovlapIndex1].StartPoint, comp.P_sweep, tag1, tag2, 0, 0));
                            s1.Overlapps[tag1].RemoveAt(ovlapIndex1);
                        }
                        else
                        {
                            s1.Overlapps[tag1].Add(new OverlappingSegment(tag2, comp.P_sweep));
                        }
                    }
                    if (tag1 > 0)
                    {
                        if (ovlapIndex2 >= 0)
                        {
                            outputOverlapps.Add(new PolygonOverlapSegment(s2.Overlapps[tag2][ovlapIndex2].StartPoint, comp.P_sweep, tag2, tag1, 0, 0));
                            s2.Overlapps[tag2].RemoveAt(ovlapIndex2);
                        }
                        else
                        {
                            s2.Overlapps[tag2].Add(new OverlappingSegment(tag1, comp.P_sweep));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Single-pair form of the update. Unlike the form above, a record that opened at this same
        /// point is removed without output, so no zero-length piece is emitted.
        /// </summary>
        void ProcessIntersection(PolygonSegmentWithOverlapps s1, PolygonSegmentWithOverlapps s2, int poly1, int poly2, PolygonOverlapSegmentList outputOverlapps)
        {
            if (poly1 == poly2)
                return;
            int ovlapIndex1 = s1.Overlapps[poly1].FindPolygon(poly2);
            int ovlapIndex2 = s2.Overlapps[poly2].FindPolygon(poly1);
            if (poly2 > 0)
            {
                if (ovlapIndex1 >= 0)
                {
                    if (s1.Overlapps[poly1][ovlapIndex1].StartPoint != comp.P_sweep)
                    {
                        outputOverlapps.Add(new PolygonOverlapSegment(s1.Overlapps[poly1][ovlapIndex1].StartPoint, comp.P_sweep, poly1, poly2, 0, 0));
                    }
                    s1.Overlapps[poly1].RemoveAt(ovlapIndex1);
                }
                else
                {
                    s1.Overlapps[poly1].Add(new OverlappingSegment(poly2, comp.P_sweep));
                }
            }
            if (poly1 > 0)
            {
                if (ovlapIndex2 >= 0)
                {
                    if (s2.Overlapps[poly2][ovlapIndex2].StartPoint != comp.P_sweep)
                    {
                        outputOverlapps.Add(new PolygonOverlapSegment(s2.Overlapps[poly2][ovlapIndex2].StartPoint, comp.P_sweep, poly2, poly1, 0, 0));
                    }
                    s2.Overlapps[poly2].RemoveAt(ovlapIndex2);
                }
                else
                {
                    s2.Overlapps[poly2].Add(new OverlappingSegment(poly1, comp.P_sweep));
                }
            }
        }

        /// <summary>
        /// Tests sit0 against its successor with the two end-point orientations. If an event is
        /// due, an event saved for this pair in inter_dic is reused and removed from it. Otherwise
        /// the lines' intersection is inserted as a new event pointing at sit0 and counted, so the
        /// result is 0 or 1.
        /// </summary>
        int Compute_intersection(XSequenceType x_structure, YSequenceType y_structure, IntersectionDictionaryType inter_dic,
            SortedSequenceSkipList<PolygonSegmentWithOverlapps, SortedSequenceSkipList<RatVector2d, object>.ElementID>.ElementID sit0)
        {
            int number_of_points = 0;
            var sit1 = y_structure.Succ(sit0);
            var seg0 = y_structure.Key(sit0);
            var seg1 = y_structure.Key(sit1);
            if (comp.Orientation(seg0, seg1.End) <= 0 && comp.Orientation(seg1, seg0.End) >= 0)
            {
                if (inter_dic.ContainsKey(Pair(seg0, seg1)))
                {
                    var event0 = inter_dic[Pair(seg0, seg1)];
                    y_structure.ChangeValue(sit0, event0);
                    inter_dic.Remove(Pair(seg0, seg1));
                }
                else
                {
                    RatVector2d ponto;
                    float d1, d2;
                    seg0.Intersection_of_lines(seg1, out ponto, out d1, out d2);
                    if (ponto.X < comp.P_sweep.X)
                        Debugger.Break();
                    number_of_points++;
                    // The new X-item is stored on sit0, so the event later finds its bundle
                    // without a lookup.
                    y_structure.ChangeValue(sit0, x_structure.Insert(ponto, sit0));
                }
            }
            return number_of_points;
        }
    }
}
