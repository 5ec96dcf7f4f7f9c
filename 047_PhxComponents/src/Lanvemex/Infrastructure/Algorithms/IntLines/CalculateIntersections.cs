/*
 * Collects the crossing points among integer line segments with a plane sweep over exact rational
 * points. Event points (segment ends and found crossings) sit in a sorted x structure. Segments
 * cut by the sweep line sit in a y structure, ordered by the comparer at the current sweep point,
 * and segment starts come from a priority queue. Each y item's value is the x item of its crossing
 * with the segment just above it, or null. Crossings of pairs that stop being neighbours are
 * parked in a dictionary, so they are reused instead of being reported again; the count of
 * reported crossings is returned.
 */
using Phx.Infrastructure.Graphics;
using Phx.Infrastructure.Datastructures;
using Phx.Infrastructure.Numbers;
using RatVectorSit = Phx.Infrastructure.Datastructures.SortedSequenceSkipList<Phx.Infrastructure.Graphics.RatVector2d, object>.ElementID;
using IntLineSegmentSit = Phx.Infrastructure.Datastructures.SortedSequenceSkipList<Phx.Infrastructure.Graphics.IntLineSegment2d, Phx.Infrastructure.Datastructures.SortedSequenceSkipList<Phx.Infrastructure.Graphics.RatVector2d, object>.ElementID>.ElementID;

namespace Phx.Infrastructure.Algorithms.IntLines;

public static class CalculateIntersections
{
    public static long CalculateAllIntersections(List<IntLineSegment2d> lineSegments, out List<RatIntersection2d> intersections)
    {
        var comp = new IntLineSegmentComparer();

        intersections = new List<RatIntersection2d>();

        var x_structure = new XSequenceType(null);
        var y_structure = new YSequenceType(comp);
        var inter_dic   = new IntersectionDictionaryType();

        var eventQueue = new PriorityQueueFHeap<IntVector2d, IntLineSegment2d>();

        int maxXYBounds = 1;
        
        int ctr = 0;     

        foreach (var s in lineSegments)
        {
            // Doubles the bound until it exceeds every coordinate's magnitude; for coordinates up
            // to 5 it goes 1, 2, 4, 8.
            while(Rational.Abs(s.X1) >= maxXYBounds || Rational.Abs(s.Y1) >= maxXYBounds || Rational.Abs(s.X2) >= maxXYBounds || Rational.Abs(s.Y2) >= maxXYBounds)
                maxXYBounds *= 2;
        }

        foreach (var s in lineSegments)
        {
            var sitStart = x_structure.Insert((RatVector2d)s.Start(), null);
            var sitEnd   = x_structure.Insert((RatVector2d)s.End(),   null);

            // A segment is queued only when its two inserts returned different items. It is
            // rebuilt with its endpoints ordered by CompareTo and a fresh ID from ctr.
            if (sitStart != sitEnd)
            {
                var start = s.Start();
                var end   = s.End();

                var seg = start.CompareTo(end) > 0 ? new IntLineSegment2d(end, start, ref ctr) : new IntLineSegment2d(start, end, ref ctr);

                eventQueue.Insert(seg.Start(), seg);
            }
        }

        // Two horizontal sentinels at the bottom and top of the bounding square lie below and
        // above the real segments, so Succ and Pred around a real segment find an item.
        var l1 = new IntLineSegment2d(new IntVector2d(-maxXYBounds, -maxXYBounds), new IntVector2d(maxXYBounds, -maxXYBounds), ref ctr);
        var l2 = new IntLineSegment2d(new IntVector2d(-maxXYBounds,  maxXYBounds), new IntVector2d(maxXYBounds,  maxXYBounds), ref ctr);

        // The comparer needs a sweep point equal to an inserted segment's start, so it is set to
        // the sentinels' left end before they are inserted.
        comp.P_sweep = (RatVector2d)l1.Start();

        y_structure.Insert(l2, null);
        y_structure.Insert(l1, null);

        var endPoint = new IntVector2d(maxXYBounds, maxXYBounds);
        // A zero-length segment at the top corner is the last event. It keeps FindMin defined
        // after all real starts are consumed.
        var dummySeg = new IntLineSegment2d(endPoint, endPoint, ref ctr);

        eventQueue.Insert(endPoint, dummySeg);

        var nextEvent = eventQueue.Value(eventQueue.FindMin());

        // Larger than any ID, also those of the segments queued during the sweep, so the Pair
        // keys stay distinct.
        int numIntLineSegments = int.MaxValue;

        while (!x_structure.IsEmpty())
        {
            var sit = x_structure.Min();

            comp.P_sweep = x_structure.Key(sit);

            // An x item's value is the y item of a segment that ends or crosses here. Points
            // inserted with a null value carry none, so a segment through the point is looked up
            // instead.
            var data = (IntLineSegmentSit)x_structure.Value(sit);

            data ??= y_structure.LookupPoint(comp.P_sweep);

            IntLineSegmentSit? sit1Ref = null;
            IntLineSegmentSit? sit2Ref = null;
            IntLineSegmentSit? sit3Ref = null;

            if (data != null)
            {
                // Items whose value is this event cross their upper neighbour here. Moving up past
                // them lands on the topmost segment through the point, and sit1Ref becomes the
                // segment above the bundle.
                while (y_structure.Value(data) == sit)
                {
                    data = y_structure.Succ(data);
                }
                sit1Ref = y_structure.Succ(data);
                var intervalHead    = y_structure.Value(data);

                // The topmost segment's pending crossing with the segment above is parked under
                // their pair, since the reversal below ends their adjacency.
                if (intervalHead != null)
                {
                    var leftSeg = y_structure.Key(data);
                    var rightSeg  = y_structure.Key(sit1Ref);

                    var p = Pair(leftSeg, rightSeg, numIntLineSegments);

                    if (inter_dic.ContainsKey(p))
                        inter_dic.Remove(p);

                    inter_dic.Add(p, intervalHead);
                }

                IntLineSegment2d segSeg;
                // Walks down the bundle, deleting segments that end here and clearing the others'
                // values, and stops on the first segment below it.
                do
                {
                    segSeg = y_structure.Key(data);

                    if(comp.Identical(comp.P_sweep, segSeg.End()))
                    {
                        var dataRef = y_structure.Pred(data);
                        y_structure.DelItem(data);
                        data = dataRef;
                    }
                    else
                    {
                        y_structure.ChangeValue(data, null);
                        data = y_structure.Pred(data);
                    }
                } while (y_structure.Value(data) == sit);

                sit3Ref = data;

                sit2Ref = y_structure.Succ(sit3Ref);

                // Segments that continue through the point swap order after it, so the remaining
                // bundle from sit2Ref to the item below sit1Ref is reversed.
                if (sit2Ref != sit1Ref)
                {
                    var sit1Ref1 = y_structure.Pred(sit1Ref);

                    y_structure.ReverseItems(sit2Ref, sit1Ref1);
                }
            }

            while (comp.Identical(comp.P_sweep, nextEvent.Start()))
            {
                data = y_structure.Locate(nextEvent);

                var seg = y_structure.Key(data);
                if (comp.Compare(nextEvent, seg) != 0)
                {
                    data = y_structure.InsertAt(data, nextEvent, null);
                    
                    // Its end point becomes an x event whose value is the new y item, so the end
                    // event finds the segment directly.
                    x_structure.Insert((RatVector2d)nextEvent.End(), data);

                    // With no bundle at this point, the neighbours of the first inserted segment
                    // bound the region to test for new crossings.
                    if (sit1Ref == null)
                    {
                        sit1Ref = y_structure.Succ(data);
                        sit3Ref = y_structure.Pred(data);
                        sit2Ref = sit1Ref;
                    }
                }
                else
                {
                    // Compare returned 0, so the new segment overlaps a present one from the same
                    // start. Only the part beyond the present end is queued, as a new segment
                    // starting at that end.
                    var h1 = seg.End();
                    var h2 = nextEvent.End();
                    if (h1.CompareTo(h2) < 0)
                        eventQueue.Insert(h1, new IntLineSegment2d(h1, h2, ref ctr));
                }

                eventQueue.DelMin();
                nextEvent = eventQueue.Value(eventQueue.FindMin());
            }

            // sit3Ref is the segment below the changed region. Its pending crossing is parked
            // under its pair with sit2Ref and cleared before the new neighbours are tested.
            if (sit3Ref != null)
            {
                var intervalHead = y_structure.Value(sit3Ref);

                if (intervalHead != null)
                {
                    var leftSeg = y_structure.Key(sit3Ref);
                    var rightSeg  = y_structure.Key(sit2Ref);

                    var p = Pair(leftSeg, rightSeg, numIntLineSegments);

                    if (inter_dic.ContainsKey(p))
                        inter_dic.Remove(p);
                    inter_dic.Add(p, intervalHead);

                    y_structure.ChangeValue(sit3Ref, null);
                }

                // Tests the new lower and upper adjacent pairs. The upper one is skipped when the
                // item below sit1Ref is sit3Ref, meaning no segment remains between them.
                Compute_intersection(x_structure, y_structure, inter_dic, sit3Ref, comp, numIntLineSegments, ref intersections);
                
                data = y_structure.Pred(sit1Ref);
                if (data != sit3Ref)
                    Compute_intersection(x_structure, y_structure, inter_dic, data, comp, numIntLineSegments, ref intersections);
            }

            // Removing the event advances the sweep; the loop ends when no event point is left.
            x_structure.DelItem(sit);
        }
        
        return intersections.Count;
    }

    /// <summary>
    /// Encodes an ordered pair of IDs in a long: IDs 3 and 5 give 3 * 2147483647 + 5, and BigMul
    /// keeps the product from overflowing int.
    /// </summary>
    private static long Pair(IntLineSegment2d p, IntLineSegment2d q, int numIntLineSegments)
    {
        return Math.BigMul(p.ID_Number(), numIntLineSegments) + q.ID_Number();
    }

    /// <summary>
    /// Debug check: evaluates each segment's height at the sweep x in y order and calls
    /// Debugger.Break when one is lower than the one before.
    /// </summary>
    private static void CheckYSequence(YSequenceType y_structure, RatVector2d p_sweep)
    {
        Rational last = new Rational(Int32.MinValue);
        Rational sweep = p_sweep.X;

        foreach (var sit in y_structure.All())
        {
            var l1 = y_structure.Key(sit);
            Rational ll1 = l1.Y1 + (Rational)((l1.Dy / l1.Dx)) * (sweep - l1.X1);

            if (ll1 < last)
            {
                System.Diagnostics.Debugger.Break();
            }

            last = ll1;
        }
    }

    private static void Compute_intersection(XSequenceType x_structure, YSequenceType y_structure, IntersectionDictionaryType inter_dic, IntLineSegmentSit sit0, IntLineSegmentComparer comp, int numIntLineSegments, ref List<RatIntersection2d> intersections)
    {
        var sit1 = y_structure.Succ(sit0);

        var seg0 = y_structure.Key(sit0);
        var seg1 = y_structure.Key(sit1);

        // The pair is handled only when seg1's end is not on the positive side of seg0's line and
        // seg0's end is not on the negative side of seg1's line, with sides signed as Orientation
        // signs them.
        if (comp.Orientation(seg0, seg1.End()) <= 0 && comp.Orientation(seg1, seg0.End()) >= 0)
        {
            RatVectorSit? intersPoint;

            // A parked crossing of this pair is reattached instead of being computed and reported
            // a second time.
            if (inter_dic.ContainsKey(Pair(seg0, seg1, numIntLineSegments)))
            {
                intersPoint = inter_dic[Pair(seg0, seg1, numIntLineSegments)];

                y_structure.ChangeValue(sit0, intersPoint);
                inter_dic.Remove(Pair(seg0, seg1, numIntLineSegments));
            }
            else
            {
                seg0.Intersection_of_lines(seg1, out var p);

                // Only newly found crossings enter the result, with the IDs of both segments; the
                // x item's value is sit0, the lower segment.
                intersections.Add(new RatIntersection2d(p, seg0.ID_Number(), seg1.ID_Number()));

                if (p.X < comp.P_sweep.X) System.Diagnostics.Debugger.Break();

                intersPoint = x_structure.Insert(p, sit0);

                y_structure.ChangeValue(sit0, intersPoint);
            }
        }
    }

    private class IntLineSegmentComparer : IComparer<IntLineSegment2d>
    {
        public RatVector2d P_sweep;

        public bool Identical(RatVector2d p1, RatVector2d p2)
        {
            return p1.X == p2.X && p1.Y == p2.Y;
        }

        /// <summary>
        /// A rational point equals an integer one only when both coordinates have denominator 1 and
        /// the numerators match.
        /// </summary>
        public bool Identical(RatVector2d p1, IntVector2d p2)
        {
            bool xRat = p1.X.Denominator() == 1;
            bool yRat = p1.Y.Denominator() == 1;

            if (!xRat || !yRat)
                return false;

            return p1.X.Numerator() == p2.X && p1.Y.Numerator() == p2.Y;
        }

        public int Orientation(IntLineSegment2d s, IntVector2d p2)
        {
            var det1 = (long)s.Dy * (s.X1 - p2.X);
            var det2 = (long)s.Dx * (s.Y1 - p2.Y);

            if (det1 < det2)
                return -1;
            if (det1 > det2)
                return 1;

            return 0;
        }

        public int Orientation(IntLineSegment2d s, RatVector2d p2)
        {
            Rational dx = s.X1 - p2.X;
            Rational dy = s.Y1 - p2.Y;

            Rational det1 = s.Dy*dx;
            Rational det2 = s.Dx*dy;

            if (det1 < det2)
                return -1;
            if (det1 > det2)
                return 1;

            return 0;
        }

        public int Cmp_slopes(IntLineSegment2d s1, IntLineSegment2d s2)
        {
            // The products are widened to long so that they cannot overflow.
            var det1 = (long)s1.Dy * s2.Dx;
            var det2 = (long)s2.Dy * s1.Dx;

            if (det1 < det2)
                return -1;
            if (det1 > det2)
                return 1;

            return 0;
        }

        /// <summary>
        /// Orders two segments at the sweep point, one of which must start there. The other
        /// segment's side of that start decides, slopes break ties, and the sign is flipped when s2
        /// is the one starting. When neither starts there, it calls Debugger.Break and returns 0.
        /// </summary>
        public int Compare(IntLineSegment2d s1, IntLineSegment2d s2)
        {
            if (Identical(P_sweep, s1.Start()))
            {
                int j1 = Orientation(s2, s1.Start());
                if (j1 == 0)
                    return Cmp_slopes(s1, s2);
                return j1;
            }
            if (Identical(P_sweep, s2.Start()))
            {
                int j1 = Orientation(s1, s2.Start());
                if(j1 == 0)
                    return Cmp_slopes(s1, s2);
                return -j1;
            }

            System.Diagnostics.Debugger.Break();
            return 0;
        }

        public int ComparePoint(RatVector2d p1, IntLineSegment2d s2)
        {
            if (Identical(P_sweep, p1))
            {
                return Orientation(s2, P_sweep);
            }

            System.Diagnostics.Debugger.Break();
            return 0;
        }
    }

    private class YSequenceType : SortedSequenceSkipList<IntLineSegment2d, RatVectorSit>
    {
        public YSequenceType(IComparer<IntLineSegment2d> comp) : base(comp)
        {
        }

        /// <summary>
        /// Returns a segment passing through the point, or null when the search ran through every
        /// level without a match.
        /// </summary>
        public IntLineSegmentSit LookupPoint(RatVector2d key)
        {
            int j;
            var sit = SearchPoint(key, out j);
            if (j >= 0)
                return sit;
            return null;
        }

        /// <summary>
        /// Skip-list descent that advances while the next segment's Orientation at the sweep point
        /// is positive, and stops at the first segment through the point; l is -1 when none was
        /// found.
        /// </summary>
        private IntLineSegmentSit SearchPoint(RatVector2d key, out int l)
        {
            var s = header;
            IntLineSegmentSit q=null;
            int d = 1;

            int i;
            for (i = level; i >= 0; i--)
            {
                q = s.Forward[i];
                while (i == q.Level)
                {
                    if (comp == null)
                    {
                        System.Diagnostics.Debugger.Break();
                        d = 0;
                    }
                    else
                    {
                        if (comp is IntLineSegmentComparer CMP)
                            d = CMP.ComparePoint(key, q.Key);
                    }
                    if ((d <= 0))
                        break;
                    s = q;
                    q = s.Forward[i];
                }
                if (d == 0)
                    break;
            }
            l = i;
            return q;
        }
    }
    
    private class XSequenceType : SortedSequenceSkipList<RatVector2d, object>
    {
        public XSequenceType(IComparer<RatVector2d> comp) : base(comp)
        {
        }
    }

    private class IntersectionDictionaryType : Dictionary<long, RatVectorSit>
    {
    }
}
