using System;
using System.Collections.Generic;
using Phx.Infrastructure.Datastructures;
using Phx.Infrastructure.Graphics;
using Phx.Infrastructure.Numbers;

namespace Phx.Components.Infrastructure.Algorithms.IntLines {
    /// <summary>
    /// Class for computing the intersections of a set of tagged integer line segments. 
    /// Uses a form of plane sweep.
    /// </summary>
    public static class CalculateTaggedIntersectionsFast {
        /// <summary>
        /// Computes all intersections
        /// </summary>
        /// <param name="lineSegments">Input list of int line segments</param>
        /// <param name="intersections">Resulting list of intersections</param>
        /// <param name="cb">Progress callback function during sweep</param>
        /// <returns>Number of intersections</returns>
        public static long CalculateAllIntersections(List<TaggedIntLineSegment2d<int>> lineSegments, 
            out List<TaggedRatIntersection2d> intersections, ProgressCallback cb = null) {
            var cmp = new TaggedIntLineSegmentComparer();
            intersections = new List<TaggedRatIntersection2d>();
            if (lineSegments.Count == 0)
                return 0;
            // The x-structure orders events by the point's own comparison, so no comparer is
            // passed; each event stores the y-structure element whose successor it intersects.
            var x_structureRat = new RatXSequenceType(null);
            var y_structure = new YSequenceType(cmp);
            var inter_dic = new IntersectionDictionaryType();
            var id_counter = 0;
            //initialize all the bounding values
            var bb_min_x = int.MaxValue;
            var bb_max_x = int.MinValue;
            var bb_min_y = int.MaxValue;
            var bb_max_y = int.MinValue;
            var n = lineSegments.Count;
            // Each segment contributes at most two endpoints, so 2*n slots always suffice;
            // lSegsAtPoints is kept parallel to twoNArray and sorted with it.
            var twoNArray = new IntVector2d[2*n];
            var lSegsAtPoints = new List<TaggedIntLineSegment2d<int>>[2*n];
            var numElements = 0;
            var lastAdded = new IntVector2d(int.MinValue, int.MinValue);
            // This is a bit tricky: we create redundant inverse ordered version of each segment,
            // so as to be able to find segments starting at a given sweep-line intersection point.
			var validSegmentCount = 0;
			for (var i = 0; i < n; ++i) {
                if ((i & 0xFFFF) == 0) cb?.Invoke(n, i);
                var lineSeg = lineSegments[i];
                // this skips identical line segments!
                if (lineSeg.Start == lineSeg.End) continue;
                // its an actual linesegment
                ++validSegmentCount;
                var start = lineSeg.Start;
                var end = lineSeg.End;
                // A segment starting where the previous one ended shares that point, so it is
                // stored once; later duplicates are merged after sorting anyway.
                if (lastAdded != start) {
                    twoNArray[numElements] = start;
                    numElements++;
                }
                twoNArray[numElements] = end;
                numElements++;
                lastAdded = end;
                // Segments are normalised so Start is the smaller point; a reversed segment swaps
                // its start and end tags so each tag stays with its geometric point.
                if (start.CompareTo(end) > 0) {
					// this starts at the end-point!
                    var normalizedSegment = new TaggedIntLineSegment2d<int>(end, start, ref id_counter, lineSeg.Tag, lineSeg.EndTag, lineSeg.StartTag) {ID_Number = validSegmentCount - 1};
                    bb_min_x = Math.Min(bb_min_x, end.X);
                    bb_max_x = Math.Max(bb_max_x, start.X);
                    // The segment is registered at its smaller endpoint, which is the last slot
                    // written here because the end was stored last.
                    var l = lSegsAtPoints[numElements - 1] ?? (lSegsAtPoints[numElements - 1] = new List<TaggedIntLineSegment2d<int>>());
                    l.Add(normalizedSegment);
                }
                else {
                    var normalizedSegment = lineSeg;
                    // ID_Number is the index among non-degenerate inputs, so Pair keys range over
                    // validSegmentCount*validSegmentCount values.
                    normalizedSegment.ID_Number = validSegmentCount - 1; //make sure we track the input-id of each line segment
                    bb_min_x = Math.Min(bb_min_x, start.X);
                    bb_max_x = Math.Max(bb_max_x, end.X);
                    // Here the smaller point is the start, stored one slot before the end.
                    var l = lSegsAtPoints[numElements - 2] ?? (lSegsAtPoints[numElements - 2] = new List<TaggedIntLineSegment2d<int>>());
                    l.Add(normalizedSegment);
                }
                bb_min_y = Math.Min(bb_min_y, start.Y);
                bb_max_y = Math.Max(bb_max_y, start.Y);
                bb_min_y = Math.Min(bb_min_y, end.Y);
                bb_max_y = Math.Max(bb_max_y, end.Y);
            }
            if (numElements == 0) return 0;

            #region DUPLICATES
            // Sorting keys and lists together keeps each list attached to its point; equal points
            // become adjacent for merging.
            Array.Sort(twoNArray, lSegsAtPoints, 0, numElements);
			int newNum = 1;
			//eliminate duplicates
			for (int i = 1; i < numElements; ++i) {
                // add list if items at same position merge lists!
                if (twoNArray[newNum - 1] != twoNArray[i]) {
                    twoNArray[newNum] = twoNArray[i];
                    lSegsAtPoints[newNum] = lSegsAtPoints[i];
                    newNum++;
				} else {
					// Merging keeps every segment that starts at a repeated point; a null list
					// only means no segment starts there.
					if (lSegsAtPoints[newNum - 1] == null) {
						lSegsAtPoints[newNum - 1] = lSegsAtPoints[i];
					} else if (lSegsAtPoints[i] != null) {
						lSegsAtPoints[newNum - 1].AddRange(lSegsAtPoints[i]);
					}
				}
            }
            numElements = newNum;
            #endregion

            #region CHECK BOUNDING BOX
            //check if we have anything to sweep? this check is now redundant!
            if (bb_min_x > bb_max_x || bb_min_y > bb_max_y) { //degenerate case, only identical lines
                return 0;
            }
            //make sure we can always represent start and end of sweep region 
            //(to make sure that these points end up on sweep line dictionary when sweeping)
            var bbIncrement = 1;
            try {
                // bbIncrement becomes the smallest power of two strictly greater than every
                // coordinate's magnitude, e.g. coordinates within ±5 give 8, so the sentinel
                // segments lie outside all input.
                while ((Math.Abs(bb_min_x) >= bbIncrement) || (Math.Abs(bb_min_y) >= bbIncrement) ||
                       (Math.Abs(bb_max_x) >= bbIncrement) || (Math.Abs(bb_max_y) >= bbIncrement))
                    bbIncrement *= 2;
            }
            catch {
                //catches a specific case which we apparently do not understand
            }
            #endregion
            // Holds, per event point, the y-structure element of a segment ending there, so that
            // event can skip a lookup.
            var index_sweep_array = new YSequenceType.ElementID[numElements];
            //perform plane sweep, using x-structure sortingContainer
            cb?.Invoke(bb_max_x - bb_min_x, 0);
            //insert segments outside of bounding box as supersegments
            var supersegLow = new TaggedIntLineSegment2d<int>
                (new IntVector2d(-bbIncrement, -bbIncrement),
                    new IntVector2d(bbIncrement, -bbIncrement), -1, 0, 0);
			var supersegHigh = new TaggedIntLineSegment2d<int>
				(new IntVector2d(-bbIncrement, bbIncrement),
					new IntVector2d(bbIncrement, bbIncrement), -1, 0, 0);
            // The sentinels are inserted with the sweep at the lower left corner so the comparer
            // can order them; they bound the y-structure so Succ and Pred never run off the ends.
            cmp.P_sweep = supersegLow.Start;
            y_structure.Insert(supersegHigh, null); //insert high first
            y_structure.Insert(supersegLow, null);

            var global_step_count = 0;
            var currentPoint = 0;

            // Events come from two queues: sorted integer endpoints and rational intersection
            // points; the smaller is taken each round.
            while ((currentPoint < numElements) || (!x_structureRat.IsEmpty())) {
				//extract next point to consider from either line segment endpoints
				//or intersection points on the x-sweepline
				//aka "event_queue"
				List<TaggedIntLineSegment2d<int>> lSegsAtCurrentPoint = null;
				var itemRatPoint = x_structureRat.Min();
                var structureTips = false;
                if (currentPoint < numElements) {
					var currentIntPoint = twoNArray[currentPoint];
                    if (itemRatPoint != null) {
                        var currentRatPoint = x_structureRat.Key(itemRatPoint);
                        // When both queues hold the same point, it is handled as an intersection
                        // event that also inserts the segments starting there, and currentPoint
                        // advances only then.
                        if (currentIntPoint < currentRatPoint) {
                            //normal intsec so far
                            cmp.P_sweep = currentIntPoint;
                            lSegsAtCurrentPoint = lSegsAtPoints[currentPoint];
                            structureTips = false;
                        }
                        else {
                            //intsec event
                            cmp.P_sweep = currentRatPoint;
                            structureTips = true;
                            if (currentIntPoint == currentRatPoint) {
                                //also insert seg-event
                                lSegsAtCurrentPoint = lSegsAtPoints[currentPoint];
                            }
                        }
                    }
                    else {
                        //normal intsec so far
                        cmp.P_sweep = currentIntPoint;
                        lSegsAtCurrentPoint = lSegsAtPoints[currentPoint];
                        structureTips = false;
                    }
                }
                else {
                    //processing remaining intsec events
                    cmp.P_sweep = x_structureRat.Key(itemRatPoint);
                    structureTips = true;
                }

                global_step_count++;
				// Progress is reported every 10000 events as the sweep's x distance from the
				// bounding box's left edge.
				if (global_step_count == 10000) {
                    global_step_count = 0;
                    cb?.Invoke(bb_max_x - bb_min_x, cmp.P_sweep.X.ToInt32(null) - bb_min_x);
                }

                YSequenceType.ElementID sit0;
                if (structureTips)
                    sit0 = (YSequenceType.ElementID)x_structureRat.Value(itemRatPoint);
                else
                    sit0 = index_sweep_array[currentPoint];
                if (sit0 == null) //if there was no entry, look it up
                    sit0 = y_structure.LookupPoint(cmp.P_sweep);
				
				// NOTE: Optimization idea if p is in x-struct: accessing "most_recent_inter_event_list" could be sufficient! 
				YSequenceType.ElementID pos;
                YSequenceType.ElementID left;
                YSequenceType.ElementID right;
                if (sit0 != null) {
                    // At an intersection event every segment through the point shares that value;
                    // walking up reaches the topmost one, whose successor is the first segment
                    // above the point.
                    if (structureTips) //get sit0 to the last sit in this list, leftpoints have been processed in the last iteration of the previous case!
						while (y_structure.Value(sit0) == itemRatPoint) //only test itemRatPoint, saves processing
                            sit0 = y_structure.Succ(sit0);
                    right = y_structure.Succ(sit0);
					var itemForSit0 = y_structure.Value(sit0);
					if (itemForSit0 != null) {
						//add intersection to hash of all intersected segments in this event on the intersection of right and left neighbour
						var leftKey = y_structure.Key(sit0);
						var rightKey = y_structure.Key(right);
						// The crossing already scheduled between the top segment and its upper
						// neighbour is remembered so it can be restored if the pair becomes
						// adjacent again.
						var hashKey = Pair(leftKey, rightKey, validSegmentCount);
						if (inter_dic.ContainsKey(hashKey)) inter_dic.Remove(hashKey);
						inter_dic.Add(hashKey, itemForSit0);
					}
					// Walks down through all segments passing the event point, deleting those that
					// end there and clearing the event pointer of the others.
					for (; ; ) {
						var passingSegment = y_structure.Key(sit0);
						if (cmp.Identical(cmp.P_sweep, passingSegment.End)) {
							//only remove if this is endpoint
							var oldsit0 = y_structure.Pred(sit0);
							y_structure.DelItem(sit0);
							sit0 = oldsit0;
						}
						else {
							y_structure.ChangeValue(sit0, null);
							sit0 = y_structure.Pred(sit0);
						}
						if (!structureTips || y_structure.Value(sit0) != itemRatPoint)
							break;
                    }
                    pos = sit0;
                    left = y_structure.Succ(pos);

                    // The segments continuing through the point reverse their order, since the
                    // sweep has passed their common crossing.
                    if (left != right) //if left is same as right, no reorder necessary
                        y_structure.ReverseItems(left, y_structure.Pred(right));
                }
                else {
                    pos = null;
                    left = null;
                    right = null;
                }

                if (lSegsAtCurrentPoint != null) {
                    foreach (var startingSegment in lSegsAtCurrentPoint) { //insert segments
                        YSequenceType.ElementID nearest = null;
                        TaggedIntLineSegment2d<int> nearest_key = null;
                        if (pos != null) {
                            var succ = y_structure.Succ(pos);
                            var succ_key = y_structure.Key(succ);
                            // Fast path: if the new segment fits between pos and its successor, no
                            // skip-list search is needed.
                            if (cmp.Compare(startingSegment, succ_key) <= 0) {
                                var pos_key = y_structure.Key(pos);
                                if (cmp.Compare(startingSegment, pos_key) == 1) {
                                    nearest = succ;
                                    nearest_key = succ_key;
                                }
                            }
                        }

                        if (nearest == null) {
                            nearest = y_structure.Locate(startingSegment); //we need to locate the element anyways
                            nearest_key = y_structure.Key(nearest);
                        }

                        // Comparer result 0 means an already inserted segment starts at the same
                        // point with the same slope, so the two overlap.
                        if (cmp.Compare(startingSegment, nearest_key) != 0) { //if there is no segment with same endpoint yet inserted
                            nearest = y_structure.InsertAt(nearest, startingSegment, null);
							//create fast y-lookup for end-points on the structure tips
                            var index = Array.BinarySearch(twoNArray, currentPoint, numElements - currentPoint, startingSegment.End);
                            index_sweep_array[index] = nearest;
                            // With no segments through the point, pos and right come from the
                            // first insertion; left equals right so no reversal is needed.
                            if (right == null) {
                                right = y_structure.Succ(nearest);
                                pos = y_structure.Pred(nearest); //first element <= sweeploc
                                left = right; //so no reorder later
                            }
                        }
                        else {
                            //segment overlaps an already inserted one: the longer part is re-inserted
                            //as a new segment starting at the end of the shorter one
                            var nearestEnd = nearest_key.End;
                            var itemEnd = startingSegment.End;
                            // Only the part past the shorter segment's end is queued again, at
                            // that end point, so overlapping stretches are not swept twice.
                            if (nearestEnd.CompareTo(itemEnd) < 0) {
                                var splitIndex = Array.BinarySearch(twoNArray, currentPoint, numElements - currentPoint, nearestEnd);
                                var restSegment = new TaggedIntLineSegment2d<int>(nearestEnd, itemEnd, ref id_counter, startingSegment.Tag, 0, 0);
                                var restList = lSegsAtPoints[splitIndex] ?? (lSegsAtPoints[splitIndex] = new List<TaggedIntLineSegment2d<int>>());
                                restList.Add(restSegment);
                            }
                        }
                    }
                }
                if (pos != null) {
                    //P event? will be done before all insertions
                    //(as we do insert first, checking this wont work, thats why we check it before)
                    var itemForPos = y_structure.Value(pos);
                    // A pending crossing on pos is saved under its pair key and cleared before
                    // neighbours change, so it can be reused.
                    if (itemForPos != null) {
						var leftKey = y_structure.Key(pos);
						var rightKey = y_structure.Key(left);
						var hashKey = Pair(leftKey, rightKey, validSegmentCount);
						if (inter_dic.ContainsKey(hashKey)) inter_dic.Remove(hashKey);
						inter_dic.Add(hashKey, itemForPos);
						y_structure.ChangeValue(pos, null);
                    }
                    // Nachbarn von pos checken.
                    Compute_intersection(x_structureRat, y_structure, inter_dic, pos, cmp, validSegmentCount, ref intersections);
                    var lastBeforeRight = y_structure.Pred(right);
                    if (lastBeforeRight != pos)
                        Compute_intersection(x_structureRat, y_structure, inter_dic, lastBeforeRight, cmp, validSegmentCount, ref intersections);
                }
                if (structureTips) {
                    // Integer events not matched by this intersection point stay queued.
                    if (twoNArray[currentPoint] == x_structureRat.Key(itemRatPoint)) {//only then increment, there is intersection event and pointstruct event
                        currentPoint++;
                    }
                    x_structureRat.DelItem(itemRatPoint);
                }
                else
                    currentPoint++;
            } //stop when both structures are empty

            return intersections.Count;
        }

        private static long Pair(TaggedIntLineSegment2d<int> p, TaggedIntLineSegment2d<int> q, int numIntLineSegments) {
            // Packs an ordered pair of IDs into one key; e.g. with 10 segments, IDs 3 and 7 give
            // 37. BigMul keeps the product in long range.
            return Math.BigMul(p.ID_Number, numIntLineSegments) + q.ID_Number;
        }

        static void Compute_intersection(RatXSequenceType x_structureRat, YSequenceType y_structure, IntersectionDictionaryType inter_dic,
            YSequenceType.ElementID sit0, TaggedIntLineSegmentComparer comp, int numIntLineSegments, 
            ref List<TaggedRatIntersection2d> intersections) {
            var sit1 = y_structure.Succ(sit0);
            var s0 = y_structure.Key(sit0);
            var s1 = y_structure.Key(sit1);
            // Only a crossing at or ahead of the sweep is scheduled: each segment's end must lie
            // on the proper side of the other.
            if (comp.Orientation(s0, s1.End) <= 0 && comp.Orientation(s1, s0.End) >= 0) { 
                RatXSequenceType.ElementID sit3;
                // A crossing scheduled earlier for this pair is reused rather than recomputed, so
                // it is recorded only once.
                if (inter_dic.ContainsKey(Pair(s0, s1, numIntLineSegments))) {
                    sit3 = inter_dic[Pair(s0, s1, numIntLineSegments)];
                    y_structure.ChangeValue(sit0, sit3);
                    inter_dic.Remove(Pair(s0, s1, numIntLineSegments));
                }
                else {
                    RatVector2d res;
                    float I;
                    float J;
                    s0.Intersection_of_lines(s1, out res, out I, out J);
					// Crossings at shared endpoints of both segments are not reported as
					// intersections.
					if (s0.Tag != s1.Tag) {   //ignore self intersections
                        var record = true;
                        if (res == s0.End) {
                            if (res == s1.End) record = false;
                            else if (res == s1.Start) record = false;
                        } else if (res == s0.Start) {
                            if (res == s1.End) record = false;
                            else if (res == s1.Start) record = false;
                        }
                        if (record)
                            intersections.Add(new TaggedRatIntersection2d(res, s0.Tag, s1.Tag, I, J));
                    }
                    if (res.X < comp.P_sweep.X) {
                        System.Diagnostics.Debugger.Break();
                    }

                    y_structure.ChangeValue(sit0, x_structureRat.Insert(res, sit0));
                }
            }
        }

        #region COMPARER TYPE
        class TaggedIntLineSegmentComparer : IComparer<TaggedIntLineSegment2d<int>> {
            public RatVector2d P_sweep;

            public bool Identical(RatVector2d p1, RatVector2d p2) {
                return (p1.X == p2.X) && (p1.Y == p2.Y);
            }

            public bool Identical(RatVector2d p1, IntVector2d p2) {
                // An integer point can equal a rational one only if both coordinates have
                // denominator 1.
                if (p1.X.Denominator() != 1L) return false;
                if (p1.Y.Denominator() != 1L) return false;
                return p1.X.Numerator() == p2.X && p1.Y.Numerator() == p2.Y;
            }

            public int Orientation(TaggedIntLineSegment2d<int> s, IntVector2d p2) {
                // Cross-product sign of p2 against the segment, in long to avoid int overflow.
                long lhs = (long)(s.Dy) * (s.X1 - p2.X);
                long rhs = (long)(s.Dx) * (s.Y1 - p2.Y);
                if (lhs < rhs) return -1;
                if (lhs > rhs) return 1;
                else return 0;
            }
            
            /// <summary>
            /// Same test in exact rationals for intersection points.
            /// </summary>
            public int Orientation(TaggedIntLineSegment2d<int> s, RatVector2d p2) {
                var lhs = ((Rational)s.X1 - p2.X);
                var rhs = ((Rational)s.Y1 - p2.Y);
                var lhs2 = (Rational) s.Dy * lhs;
                var rhs2 = (Rational) s.Dx * rhs;
                if (lhs2 < rhs2) return -1;
                if (lhs2 > rhs2) return 1;
                else return 0;
            }

            /// <summary>
            /// Slope ties are resolved by cross products, taken in long so that they cannot
            /// overflow.
            /// </summary>
            public int Cmp_slopes(TaggedIntLineSegment2d<int> s1, TaggedIntLineSegment2d<int> s2) {
                try {
                    checked {
                        var lhs = (long)(s1.Dy) * s2.Dx;
                        var rhs = (long)(s2.Dy) * s1.Dx;
                        if (lhs < rhs) return -1;
                        if (lhs > rhs) return 1;
                        else return 0;
                    }
                }
                catch (OverflowException oe) {
                    Console.WriteLine("Method Cmp_slopes(): CHECKED and CAUGHT:  " + oe);
                }
                return 0;
            }

            /// <summary>
            /// Segments are compared only where one starts at the sweep point; otherwise they count
            /// as equal.
            /// </summary>
            public int Compare(TaggedIntLineSegment2d<int> s1, TaggedIntLineSegment2d<int> s2) {
                if (Identical(P_sweep, s1.Start)) {
                    var retVal = Orientation(s2, s1.Start);
                    if (retVal == 0) return Cmp_slopes(s1, s2);
                    return retVal;
                }
                if (Identical(P_sweep, s2.Start)) {
                    var retVal = Orientation(s1, s2.Start);
                    if (retVal == 0) return Cmp_slopes(s1, s2);
                    return -retVal;
                }
                return 0;
            }
            public int ComparePoint(RatVector2d p1, TaggedIntLineSegment2d<int> s2) {
                if (Identical(P_sweep, p1))
                    return Orientation(s2, P_sweep);
                return 0;
            }
        }
        #endregion

        #region SEQUENCE TYPES
        class YSequenceType : SortedSequenceSkipList<TaggedIntLineSegment2d<int>, SortedSequenceSkipList<RatVector2d, object>.ElementID> {
            public YSequenceType(IComparer<TaggedIntLineSegment2d<int>> comp) : base(comp) { }

            public new ElementID LookupPoint(RatVector2d key) {
                ElementID retVal = SearchPoint(key, out int l);
                if (l >= 0)
                    return retVal;
                else
                    return null;
            }
            /// <summary>
            /// Descends the skip list to the first segment not below key, using ComparePoint; a
            /// non-negative level means the point lies on a segment.
            /// </summary>
            private new ElementID SearchPoint(RatVector2d key, out int l) {
                ElementID x = header;    //  start at header node
                ElementID y = null;
                int comp_val = 1;
                for (l = this.level; l >= 0; l--) { // go down the level skipslist
                    y = x.Forward[l];
                    while (l == y.Level) {
                        if (this.comp == null) {
                            System.Diagnostics.Debugger.Break();
                            comp_val = 0;
                        } else {
							if (this.comp is TaggedIntLineSegmentComparer comp) comp_val = comp.ComparePoint(key, y.Key);
                        }
                        if (comp_val > 0) {
                            x = y;
                            y = x.Forward[l];
                        }
                        else break;
                    }
                    if (comp_val == 0) break;
                }
                return y;
            }
        }
        class RatXSequenceType : SortedSequenceSkipList<RatVector2d, object> {
            public RatXSequenceType(IComparer<RatVector2d> comp) : base(comp) { }
        }
        class IntersectionDictionaryType : Dictionary<long, SortedSequenceSkipList<RatVector2d, object>.ElementID> { }
        #endregion

        #region DELEGATES
        public delegate void ProgressCallback(int MaxnumSteps, int currentStep);
        #endregion
    }
}
