/*
 * Finds the points where line segments with different tags cross, using a plane sweep with exact
 * rational arithmetic. CalculateAllIntersections first makes each segment start at its smaller
 * point and queues the starts in a priority queue. It puts every endpoint into x_structure, an
 * ordered set of event points, while y_structure holds the segments cut by the sweep line, ordered
 * by TaggedIntLineSegmentComparer relative to the current event point P_sweep. At each event,
 * segments through the point are removed or reversed, segments starting there are inserted, and
 * Compute_intersection tests the newly adjacent pairs, adding each crossing as a new event.
 * inter_dic keeps a crossing's event item while its pair is separated, so it is reused rather than
 * inserted again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Phx.Infrastructure.Numbers;
using Phx.Infrastructure.Graphics;
using Phx.Infrastructure.Datastructures;

namespace Phx.Components.Infrastructure.Algorithms.IntLines
{
	/// <summary>
    /// Calculates exact rational intersections amongst tagged line segments.
	/// </summary>
	public static class CalculateTaggedIntersections
	{
        /// <summary>
        ///        Calculate all intersections amongst line segments of equal or more different tags ...
        /// </summary>
        /// <param name="lineSegments">List of tagged lined segments</param>
        /// <param name="intersections">All intersections found</param>
        /// <param name="cb">A callback allowing the monitoring of the whole operation</param>
        /// <returns>The number of found intersections</returns>
        public static long CalculateAllIntersections(List<TaggedIntLineSegment2d<int>> lineSegments, out List<TaggedRatIntersection2d> intersections, ProgressCallback cb)
        {
            // One comparer instance is shared by y_structure and the sweep; its P_sweep field must
            // hold the current event point before any y_structure operation, because every
            // comparison depends on it.
            TaggedIntLineSegmentComparer comp = new TaggedIntLineSegmentComparer();
            intersections = new List<TaggedRatIntersection2d>();

            // Event points; each item's value is null or a y_structure item: the segment an
            // endpoint belongs to, or the lower segment of a pair crossing at that point.
            XSequenceType x_structure = new XSequenceType(null);
            // Segments currently cut by the sweep line, bottom to top; each item's value is null
            // or the x_structure item of its crossing with the next segment above.
            YSequenceType y_structure = new YSequenceType(comp);
            // Keyed by Pair of two segment IDs; holds the x_structure item of a crossing computed
            // while the segments were adjacent, for reuse once they are adjacent again.
            IntersectionDictionaryType inter_dic = new IntersectionDictionaryType();

            // Segments waiting to start, keyed by their start point; the front is the next segment
            // to insert into y_structure.
            PriorityQueueFHeap<IntVector2d, TaggedIntLineSegment2d<int>> m_starts =
                new PriorityQueueFHeap<IntVector2d, TaggedIntLineSegment2d<int>>();

            //
            // Enlarge the x- and y-coordinates so that we never insert those into the sweep structure itself.
            // This makes is much easier to rely on exact comparisons ...
            //
            int big = 1;

            //
            // The ID_Counter will be used to uniquely identify the lines as part of the first step of our procedure
            //
            int ID_Counter = 0;

            //
            // These variables simply help to calculate MaxnumSteps
            //
            int x_min = int.MaxValue, x_max = int.MinValue;

            int MaxnumSteps = lineSegments.Count;
            for (int i=0; i < MaxnumSteps; i++)
            {
                // Reports progress for the first segment and then every 65536 segments, e.g. at i
                // = 0, 65536, 131072.
                if (((i & 0xffff) == 0) && (cb != null))
                    cb(MaxnumSteps, i);

                TaggedIntLineSegment2d<int> l = lineSegments[i];

                // Doubles big until it exceeds the absolute value of every coordinate seen so far;
                // with coordinates up to 5, big goes 1, 2, 4, 8. The sentinels later use ±big, so
                // no input point ever reaches them.
                while (
                    (Rational.Abs((Rational)l.X1) >= big) ||
                    (Rational.Abs((Rational)l.Y1) >= big) ||
                    (Rational.Abs((Rational)l.X2) >= big) ||
                    (Rational.Abs((Rational)l.Y2) >= big))
                {
                    big *= 2;
                }

                // Both endpoints become event points even if the segment is not queued below.
                SortedSequenceSkipList<RatVector2d, object>.ElementID it1 = x_structure.Insert(l.Start, null);
                SortedSequenceSkipList<RatVector2d, object>.ElementID it2 = x_structure.Insert(l.End, null);

                // When start and end yield the same x_structure item the segment is a single point
                // and is not queued for the sweep.
                if (it1 != it2)
                {
                    IntVector2d p = l.Start;
                    IntVector2d q = l.End;
                    
                    TaggedIntLineSegment2d<int> ls;
                    // Stores the segment with its smaller point first, swapping the endpoint tags
                    // along with the points, so the sweep meets a segment's Start before its End.
                    // x_min and x_max track the x range for progress reporting.
                    if (p.CompareTo(q) > 0)
                    {
                        ls = new TaggedIntLineSegment2d<int>(q, p, ref ID_Counter, l.Tag, l.EndTag, l.StartTag);
                        x_min = Math.Min(x_min, q.X);
                        x_max = Math.Max(x_max, p.X);
                    }
                    else
                    {
                        ls = new TaggedIntLineSegment2d<int>(p, q, ref ID_Counter, l.Tag, l.StartTag, l.EndTag);                        
                        x_min = Math.Min(x_min, p.X);
                        x_max = Math.Max(x_max, q.X);
                    }

                    // Queued under its normalised start, so segments leave m_starts in sweep
                    // order.
                    m_starts.Insert(ls.Start, ls);
                    
                }
            }

            // Switches progress reporting to the sweep phase, whose total is the width of the x
            // range.
            if (cb != null) cb(x_max-x_min, 0);

            //                 
            // Insert horizontal sentinels (with heigth y=-big and y=big) into y_structure
            // These are needed to make sure that the actual linesegments of the problem
            // are never on top or bottom of the sweepline ...
            //        
            TaggedIntLineSegment2d<int> starsent = new TaggedIntLineSegment2d<int>(
                new IntVector2d(-big, -big),
                new IntVector2d(big, -big), -1, 0, 0);

            TaggedIntLineSegment2d<int> endsent = new TaggedIntLineSegment2d<int>(
                new IntVector2d(-big, big),
                new IntVector2d(big, big), -1, 0, 0);

            // The comparer needs P_sweep to be the start of one of the two compared segments, so
            // it is set to the lower sentinel's start before the sentinels are inserted.
            comp.P_sweep = starsent.Start;
            y_structure.Insert(endsent, null);
            y_structure.Insert(starsent, null);

            //                 
            // Add another segment lying at the end (x=big)
            // This is a vertical sentinel
            //        
            IntVector2d theEnd = new IntVector2d(big, big);
            // m_starts never becomes empty during the sweep: every event point is an endpoint or
            // crossing with coordinates below big, so this entry's start never matches P_sweep and
            // the start loop never removes it.
            TaggedIntLineSegment2d<int> seg = new TaggedIntLineSegment2d<int>(theEnd, theEnd, ref ID_Counter, -1, 0, 0);
            m_starts.Insert(theEnd, seg);

            // The next segment to start; refreshed each time the front of m_starts is removed.
            TaggedIntLineSegment2d<int> s_event = m_starts.Value(m_starts.FindMin());


            // NID_min exceeds every ID, also those of the segments queued during the sweep, so it
            // keeps the Pair keys of all pairs distinct.
            int NID_min = int.MaxValue;
            int counter = 0;

            // Each pass handles the smallest remaining event point and deletes it at the end; new
            // crossing points may be added while the loop runs.
            while (!x_structure.IsEmpty())
            {
                // Find Pos and Element containing the point but do not delete the point ...

                SortedSequenceSkipList<RatVector2d, object>.ElementID x_it = x_structure.Min();
                // All comparisons in this pass are made relative to this point.
                comp.P_sweep = x_structure.Key(x_it);

                // Every 10000 events reports how far the sweep has advanced from x_min.
                if (++counter == 10000)
                {
                    counter = 0;
                    if (cb != null)
                        cb(x_max-x_min, (comp.P_sweep.X.ToInt32(null) - x_min));
                }

                // Get current piece of line ...
                SortedSequenceSkipList<TaggedIntLineSegment2d<int>, SortedSequenceSkipList<RatVector2d, object>.ElementID>.ElementID y_it =
                    (SortedSequenceSkipList<TaggedIntLineSegment2d<int>, SortedSequenceSkipList<RatVector2d, object>.ElementID>.ElementID)x_structure.Value(x_it);
                
                // LookupPoint returns a segment whose orientation to P_sweep is zero, or null when
                // no segment passes through the point.
                if (y_it == null)
                {
                    // We might be in a case where there has been an issue with the intersection calculation, resulting in
                    // an intersection not being assoiated with the later on affeected lines. Let's try to fix that ...
                    y_it = y_structure.LookupPoint(comp.P_sweep);
                }


                // pred and succ will bound the bundle of segments through P_sweep, and rstart
                // becomes the lowest segment above pred; all three stay null when no segment
                // passes through the point.
                SortedSequenceSkipList<TaggedIntLineSegment2d<int>, SortedSequenceSkipList<RatVector2d, object>.ElementID>.ElementID pred = null;
                SortedSequenceSkipList<TaggedIntLineSegment2d<int>, SortedSequenceSkipList<RatVector2d, object>.ElementID>.ElementID succ = null;
                SortedSequenceSkipList<TaggedIntLineSegment2d<int>, SortedSequenceSkipList<RatVector2d, object>.ElementID>.ElementID rstart = null;

                if (y_it != null)
                {
                    // Within a bundle through P_sweep every member but the topmost points to this
                    // event, so walking up until the value differs stops on the topmost one; succ
                    // is the segment just above the bundle.
                    while (y_structure.Value(y_it) == x_it)
                       y_it = y_structure.Succ(y_it);

                    succ = y_structure.Succ(y_it);
                    SortedSequenceSkipList<RatVector2d, object>.ElementID yv = y_structure.Value(y_it);

                    // The topmost segment's crossing with succ lies at another event; it is saved
                    // under their pair because reversing the bundle separates them, and is
                    // restored if they become adjacent again.
                    if (yv != null)
                    {
                        TaggedIntLineSegment2d<int> predKey = y_structure.Key(y_it);
                        TaggedIntLineSegment2d<int> succKey = y_structure.Key(succ);

                        long pair = Pair(predKey, succKey, NID_min);
                        if (inter_dic.ContainsKey(pair))
                            inter_dic.Remove(pair);

                        inter_dic.Add(pair, yv);
                    }

                    TaggedIntLineSegment2d<int> k;

                    // delete all line segments having the current point as an endpoint ...
                    // for all other: swap them ...

                    do
                    {
                        // Walks down the bundle: segments ending at P_sweep are deleted, the rest
                        // stay with a cleared value since their crossings with new neighbours are
                        // computed later. The walk stops at the first segment below the bundle,
                        // which becomes pred.
                        k = y_structure.Key(y_it);
                        if (comp.Identical(comp.P_sweep, k.End))
                        {
                            // The predecessor is taken before the item is deleted, so the walk can
                            // continue from it.
                            SortedSequenceSkipList<TaggedIntLineSegment2d<int>, SortedSequenceSkipList<RatVector2d, object>.ElementID>.ElementID it1 = y_structure.Pred(y_it);
                            y_structure.DelItem(y_it);
                            y_it = it1;
                        }
                        else
                        {
                            y_structure.ChangeValue(y_it, null);
                            y_it = y_structure.Pred(y_it);
                        }
                    }
                    while (y_structure.Value(y_it) == x_it);

                    pred = y_it;

                    // rstart is now the lowest surviving bundle segment, or succ when every
                    // segment through the point ended here.
                    rstart = y_structure.Succ(pred);

                    // Segments continuing past a common crossing swap order there, so the
                    // surviving bundle is reversed in place: with A below B below C crossing at
                    // P_sweep, the order becomes C, B, A.
                    if (rstart != succ)
                    {
                        SortedSequenceSkipList<TaggedIntLineSegment2d<int>, SortedSequenceSkipList<RatVector2d, object>.ElementID>.ElementID rend = y_structure.Pred(succ);
                        y_structure.ReverseItems(rstart, rend);
                    }
                }

                //  now generate new line segments ...
                while (comp.Identical(comp.P_sweep, s_event.Start))
                {
                    // Locate gives the position where s_event belongs relative to P_sweep, or an
                    // existing segment that compares equal to it.
                    y_it = y_structure.Locate(s_event);

                    //  uppate current point in sweep structure ...
                    TaggedIntLineSegment2d<int> k = y_structure.Key(y_it);

                    // Equal means k passes through P_sweep on the same line with the same slope,
                    // so the two overlap and s_event is not inserted. If k ends first, the rest of
                    // s_event, from k.End to its own end, is queued as a new segment with
                    // s_event's tag and zero end tags; otherwise s_event lies within k and is
                    // dropped.
                    if (comp.Compare(s_event, k) == 0) // warp around node ...
                    {
                        IntVector2d a = k.End;
                        IntVector2d b = s_event.End;
                        if (a.CompareTo(b) < 0)
                        {
                            m_starts.Insert(a,new TaggedIntLineSegment2d<int>(a,b, ref ID_Counter, s_event.Tag,0,0));
                        }
                    }
                    else
                    {
                        // Inserts next to the located item and registers the segment's end as an
                        // event that points back to its y_structure item.
                        y_it = y_structure.InsertAt(y_it, s_event, null);
                        x_structure.Insert(s_event.End, y_it);

                        // When no bundle passed through P_sweep, pred and succ are taken around
                        // the first inserted segment, and rstart = succ records that pred and succ
                        // were adjacent before the insertion.
                        if (succ == null)
                        {
                            succ = y_structure.Succ(y_it);
                            pred = y_structure.Pred(y_it);
                            rstart = succ;
                        }
                    }

                    m_starts.DelMin();
                    s_event = m_starts.Value(m_starts.FindMin());
                }

                // pred was adjacent to rstart before this event and now has a new upper neighbour,
                // so its stored crossing with rstart is parked in inter_dic and its value cleared
                // before the new neighbour is tested.
                if (pred != null)
                {
                    // update intersection_dic: enter pair leaving pred and its successor ...
                    SortedSequenceSkipList<RatVector2d, object>.ElementID yv = y_structure.Value(pred);
                    if (yv != null)
                    {
                        TaggedIntLineSegment2d<int> predKey = y_structure.Key(pred);
                        TaggedIntLineSegment2d<int> succKey = y_structure.Key(rstart);

                        long pair = Pair(predKey, succKey, NID_min);
                        if (inter_dic.ContainsKey(pair))
                            inter_dic.Remove(pair);

                        inter_dic.Add(pair, yv);
                        y_structure.ChangeValue(pred, null);
                    }

                    // Tests pred against its new upper neighbour, then the topmost segment above
                    // pred against succ; when nothing lies between pred and succ both are the same
                    // pair and it is tested once.
                    Compute_intersection(x_structure, y_structure, inter_dic, pred, comp, NID_min, ref intersections);

                    y_it = y_structure.Pred(succ);

                    if (y_it != pred)
                        Compute_intersection(x_structure, y_structure, inter_dic, y_it, comp, NID_min, ref intersections);

                }

                // The event is removed only now, after every segment referring to it has been
                // updated.
                x_structure.DelItem(x_it);
            }

			return intersections.Count;
		}	

        // Subroutines

        static private long Pair(TaggedIntLineSegment2d<int> p, TaggedIntLineSegment2d<int> q, int numIntLineSegments)
        {
            // Combines two IDs into one long key: with NID_min = int.MaxValue, IDs 3 and 7 give 3
            // × 2147483647 + 7 = 6442450948. Order matters, so (p, q) and (q, p) are different
            // keys.
            return Math.BigMul(p.ID_Number, numIntLineSegments) + q.ID_Number;
        }

        /// <summary>
        /// Orders segments by where they cross the sweep line near P_sweep, using exact integer and
        /// rational tests.
        /// </summary>
        private class TaggedIntLineSegmentComparer : IComparer<TaggedIntLineSegment2d<int>>  
        {
            public RatVector2d P_sweep;

            public bool Identical(RatVector2d p1, RatVector2d p2)
            {
                return (p1.X == p2.X) && (p1.Y == p2.Y);
            }

            /// <summary>
            /// Exact test of a rational point against an integer point; a coordinate whose
            /// denominator is not 1 never matches.
            /// </summary>
            public bool Identical(RatVector2d p1, IntVector2d p2)
            {
                if (p1.X.Denominator() != 1)
                    return false;

                if (p1.Y.Denominator() != 1)
                    return false;

                return (p1.X.Numerator() == p2.X) && (p1.Y.Numerator() == p2.Y);
            }

            /// <summary>
            /// Compares Dy·(X1 − p2.X) with Dy's partner Dx·(Y1 − p2.Y) in long arithmetic; equal
            /// means p2 lies on the segment's line, and the sign gives the side. For segment
            /// (0,0)–(2,2) and p2 = (0,1): a = 0, b = −2, so +1.
            /// </summary>
            public int Orientation(TaggedIntLineSegment2d<int> s, IntVector2d p2)
            {
                long a = ((long)s.Dy) * (s.X1 - p2.X);
                long b = ((long)s.Dx) * (s.Y1 - p2.Y);

                if (a < b)
                    return -1;

                if (a > b)
                    return +1;

                return 0;
            }

            /// <summary>
            /// Same test for a rational point, exact in Rational arithmetic.
            /// </summary>
            public int Orientation(TaggedIntLineSegment2d<int> s, RatVector2d p2)
            {
                Rational a = s.X1 - p2.X;
                Rational b = s.Y1 - p2.Y;
                Rational c = ((Rational)s.Dy) * a;
                Rational d = ((Rational)s.Dx) * b;

                if (c < d)
                    return -1;
                if (c > d)
                    return +1;
                return 0;
            }

            /// <summary>
            /// Compares slopes Dy1/Dx1 and Dy2/Dx2 by cross-multiplying instead of dividing;
            /// checked makes an overflow throw. Slopes 1/2 and 2/3 give 1·3 = 3 against 2·2 = 4, so
            /// −1.
            /// </summary>
            public int Cmp_slopes(TaggedIntLineSegment2d<int> s1, TaggedIntLineSegment2d<int> s2)
            {
                long a = checked(((long)s1.Dy) * s2.Dx);
                long b = checked(((long)s2.Dy) * s1.Dx);
                if (a < b)
                    return -1;
                if (a > b)
                    return +1;
                return 0;
            }

            /// <summary>
            /// Defined only when one segment starts at P_sweep: the other segment is tested against
            /// that start, and segments through the same point are ordered by slope. The sign flips
            /// in the second branch because the roles are swapped. Otherwise it calls
            /// Debugger.Break and returns 0.
            /// </summary>
            public int Compare(TaggedIntLineSegment2d<int> s1, TaggedIntLineSegment2d<int> s2)
            {
                if (Identical(P_sweep, s1.Start))
                {
                    int orient = Orientation(s2, s1.Start);
                    return (orient == 0) ? Cmp_slopes(s1, s2) : orient;
                }

                if (Identical(P_sweep, s2.Start))
                {
                    int orient = Orientation(s1, s2.Start);
                    return (orient == 0) ? Cmp_slopes(s1, s2) : -orient;
                }

                Debugger.Break();
                return 0;
            }

            /// <summary>
            /// Gives the side of s2 on which P_sweep lies; meaningful only when p1 is P_sweep,
            /// which is how LookupPoint calls it.
            /// </summary>
            public int ComparePoint(RatVector2d p1, TaggedIntLineSegment2d<int> s2)
            {
                if (Identical(P_sweep, p1))
                {                    
                     return Orientation(s2, P_sweep);                                        
                }

                Debugger.Break();
                return 0;
            }
        };

        /// <summary>
        /// First argument is the total and second the current position: the segment count and index
        /// while loading, then the x-range width and the sweep's offset from x_min.
        /// </summary>
        public delegate void ProgressCallback(int MaxnumSteps, int currentStep);

        /// <summary>
        /// y_structure's type, adding a search by point instead of by segment.
        /// </summary>
        private class YSequenceType :
            SortedSequenceSkipList<TaggedIntLineSegment2d<int>, SortedSequenceSkipList<RatVector2d, object>.ElementID>
        {
            public YSequenceType(IComparer<TaggedIntLineSegment2d<int>> comp) : base(comp) { }

            /// <summary>
            /// Returns a segment passing through key, or null. The search loop ends with l &gt;= 0
            /// only through its r == 0 exit, so a non-negative l means a matching segment was
            /// found.
            /// </summary>
            public new ElementID LookupPoint(RatVector2d key)
            {
                int l;
                ElementID res = SearchPoint(key, out l);
                if (l >= 0)
                    return res;
                else
                    return null;
            }

            /// <summary>
            /// Descends the skip list from the top level, advancing while the point lies beyond the
            /// current item and stopping at the first item it is not beyond; a zero result ends the
            /// whole search. r starts at 1 and keeps its last value when the comparer is not a
            /// TaggedIntLineSegmentComparer.
            /// </summary>
            private ElementID SearchPoint(RatVector2d key, out int l)
            {

                ElementID update = header;
                ElementID item = null;
                int r = 1;

                for (l = level; l >= 0; l--)
                {
                    item = update.Forward[l];
                    while (l == item.Level)
                    {
                        if (comp == null)
                        {
                            Debugger.Break();
                            r = 0;
                        }
                        else
                        {
                            TaggedIntLineSegmentComparer ic = comp as TaggedIntLineSegmentComparer;
                            if (ic != null)
                            {
                                r = ic.ComparePoint(key, item.Key);
                            }
                        }

                        if (r <= 0)
                            break;

                        update = item;
                        item = update.Forward[l];
                    }

                    if (r == 0)
                        break;
                }

                return item;
            }
        }

        private class XSequenceType :
            SortedSequenceSkipList<RatVector2d, object>
        {
            public XSequenceType(IComparer<RatVector2d> comp) : base(comp) { }
        }

        /// <summary>
        /// Maps Pair keys to x_structure items of crossing events.
        /// </summary>
        private class IntersectionDictionaryType :
            Dictionary<long, SortedSequenceSkipList<RatVector2d, object>.ElementID>
        {
        }

        /// <summary>
        /// Evaluates each segment's y at the sweep's x in y_structure order and breaks into the
        /// debugger when a value is lower than the one before.
        /// </summary>
        static private void CheckYSequence(YSequenceType y_structure, RatVector2d p_sweep)
        {
            // Check ordering in y_structure ...

            Rational last_y = new Rational(int.MinValue);
            Rational x = p_sweep.X;

            foreach (var it in y_structure.All())
            {
                TaggedIntLineSegment2d<int> s = y_structure.Key(it);
                Rational y2 = s.Y1 + s.Dy / s.Dx * (x - s.X1);
                if (y2 < last_y)
                    Debugger.Break();
                last_y = y2;
            }
        }

        /// <summary>
        /// If sit0 and its successor in y_structure have a common intersection point then
        /// calculate its coordinates amd enter position in x_structure. Change in x_structure
        /// the continuation from new intersection pos to sit0 and vice versa.
        /// </summary>
        /// <param name="sit0">Position in y_structure</param>
        static private void Compute_intersection
           (XSequenceType x_structure, YSequenceType y_structure, IntersectionDictionaryType inter_dic, 
            SortedSequenceSkipList<TaggedIntLineSegment2d<int>,
                SortedSequenceSkipList<RatVector2d, object>.ElementID>.ElementID sit0, 
            TaggedIntLineSegmentComparer comp, int numIntLineSegments, 
            ref List<TaggedRatIntersection2d> intersections)
        {
            SortedSequenceSkipList<TaggedIntLineSegment2d<int>, SortedSequenceSkipList<RatVector2d, object>.ElementID>.ElementID
                sit1 = y_structure.Succ(sit0);

            TaggedIntLineSegment2d<int> s1 = y_structure.Key(sit0);
            TaggedIntLineSegment2d<int> s2 = y_structure.Key(sit1);

            // Both orientation tests must hold for the pair to be handled as crossing; otherwise
            // sit0's value is left as it is and no event is added.
            if ((comp.Orientation(s1, s2.End) <= 0) && (comp.Orientation(s2, s1.End) >= 0))
            {                
                // A crossing stored while the pair was separated is reused: sit0 points to that
                // event again and the entry is dropped, so the same point is not inserted twice.
                if (inter_dic.ContainsKey(Pair(s1, s2, numIntLineSegments)))
                {
                    SortedSequenceSkipList<RatVector2d, object>.ElementID key =
                        inter_dic[Pair(s1, s2, numIntLineSegments)];

                    y_structure.ChangeValue(sit0, key);
                    inter_dic.Remove(Pair(s1, s2, numIntLineSegments));
                    return;		// both have been identical to begin with ...
                }

                RatVector2d i;
                float w1, w2;
                // Computes the exact crossing of the two supporting lines and the float weights w1
                // and w2 that are passed on with a reported intersection.
                s1.Intersection_of_lines(s2, out i, out w1, out w2);

				// Prepare next position: note that if the segments have the same tag than
				// the intersection need not be recorded as there are not really
				// intersecting (may at the most touch each other ...)
				
                if (s1.Tag != s2.Tag)
                {
                    // A point that is an endpoint of both segments is a touch at shared ends and
                    // is not reported; a point that is an endpoint of one or neither is reported.
                    bool s = true;

                    if (i == s1.End)
                    {
                        if (i == s2.End)
                            s = false;							            
                        else if (i == s2.Start)
                            s = false;							            
                    }
                    else if (i == s1.Start)
                    {
                        if (i == s2.End)
                            s = false;							            
                        else if (i == s2.Start)
                            s = false;							            
                    }

                    if (s)
                    {
						intersections.Add(new TaggedRatIntersection2d(i, s1.Tag, s2.Tag, w1, w2));
					}
                }
                
                // Breaks into the debugger if the crossing lies behind the sweep line.
                if (i.X < comp.P_sweep.X)
                    Debugger.Break();
                
                // The crossing becomes an event whose value is sit0, and sit0's value becomes that
                // event; this also happens for equal tags, because the sweep still has to reorder
                // the pair there.
                y_structure.ChangeValue(sit0, x_structure.Insert(i, sit0));
            }
        }
    }
}
