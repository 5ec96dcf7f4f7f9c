/*
 * Turns the knitting elements held by a GA_Converter into tagged 2D polygons, one per wale, plus
 * segments for float lines; it then finds where they overlap, decides which part lies on top, and
 * writes the resulting layer numbers back onto the elements. The wale steps run in order.
 * FindStartAndEndOfWales fills startsOfWales, AssignWaleIndexes numbers the loops, and
 * FindWaleLines creates waleOverlaps. CreateWaleLines and the CalculateLineIntersections methods
 * then feed CreateRelationsForIntersections. CreatePolygons scales outlines to an integer grid,
 * groups overlaps into components, builds an OverlapGraphStorage, and rounds, merges, classifies
 * and layers its relations. Polygon indices follow the order of startsOfWales throughout.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using Phx.Infrastructure.Graphics;
using Phx.Infrastructure.Algorithms;
using FloatSegment = Phx.Infrastructure.Graphics.TaggedFloatLineSegment2d<long>;
using IntSegment = Phx.Infrastructure.Graphics.RatLineSegment2d;
using Phx.Infrastructure.Algorithms.FloatLines;
using Phx.Components.Infrastructure.Algorithms.IntLines;

namespace Phx.Components.UI.Views.GA_Processor
{
    /// <summary>
    /// Holds the state shared by the steps below: the wale starts, the lookups from polygon and
    /// line index to elements, the segment lists and the overlap graph. Several public methods
    /// expect earlier ones to have filled these fields, as the step summaries and the polygon
    /// pipeline show.
    /// </summary>
    public class GA_Overlaps
    {
        #region public Nested Types
        /// <summary>
        /// A float segment whose two end parameters are fixed to 0 and 1, so callers give only the
        /// end points and a long tag. The code here tags wale outlines with a positive polygon
        /// index, float lines with a negated line index, and overlaps with a packed pair of
        /// indices.
        /// </summary>
        public class TaggedSegment : Phx.Infrastructure.Graphics.TaggedFloatLineSegment2d<long>
        {
            /// <summary>
            /// Passes the caller's id_counter by reference on to the base constructor; the other
            /// constructor leaves it out.
            /// </summary>
            public TaggedSegment(Phx.Infrastructure.Graphics.FloatVector2d p, Phx.Infrastructure.Graphics.FloatVector2d q, long t, ref int id_counter)
                : base(p, q, t, 0f, 1f, ref id_counter)
            { }
            public TaggedSegment(Phx.Infrastructure.Graphics.FloatVector2d p, Phx.Infrastructure.Graphics.FloatVector2d q, long t)
                : base(p, q, t, 0f, 1f)
            { }
        }
        /// <summary>
        /// Plain list type used for PolygonSegments, LineSegments and OverlapSegments.
        /// </summary>
        public class TaggedSegments : List<TaggedSegment>
        {
            public TaggedSegments()
                : base()
            { }
        }
        /// <summary>
        /// One side of an overlap: an interval from UMin to UMax along a polygon. Polygon is
        /// positive for a wale polygon and negative for float line number -Polygon. SetRelations
        /// compares wale intervals with IndexInWale values. ZIndex, NumSmaler and LagerRanges are
        /// only used while CalculateZOrder layers the ranges.
        /// </summary>
        public class OverlapRangeDescriptor
        {
            public int Polygon;
            public float UMin;
            public float UMax;

            /// <summary>
            /// Layer of this range after CalculateZOrder: 0 for a range with nothing below it,
            /// otherwise one more than the highest ZIndex among the ranges directly below it.
            /// </summary>
            public int ZIndex;
            /// <summary>
            /// Number of ranges directly below this one that have not been processed yet.
            /// CalculateZOrder raises it once per edge and lowers it as each lower range is popped;
            /// a range is ready once it reaches 0.
            /// </summary>
            public int NumSmaler;
            /// <summary>
            /// Ranges directly above this one. The constructor leaves it null, and CalculateZOrder
            /// creates it the first time the range takes part in a decided relation.
            /// </summary>
            public List<OverlapRangeDescriptor> LagerRanges;

            /// <summary>
            /// Starts a range at layer 0 with no pending lower ranges; the bounds are stored as
            /// given, without checking that uMin is at most uMax.
            /// </summary>
            public OverlapRangeDescriptor(int polygon, float uMin, float uMax)
            {
                Polygon = polygon;
                UMin = uMin;
                UMax = uMax;
                ZIndex = 0;
                NumSmaler = 0;
            }
            /// <summary>
            /// Short debug text; for example, polygon 3 with bounds 1.5 and 2.25 prints as
            /// 3:(1.50:2.25).
            /// </summary>
            public override string ToString()
            {
                return Polygon.ToString() +  ":(" + UMin.ToString("0.00") + ":" + UMax.ToString("0.00") + ")";
            }
        }
        /// <summary>
        /// Describes the relation of two parts of the polygons.
        /// </summary>
        public class OverlapRelationDescriptor
        {
            /// <summary>
            /// How the two ranges stack, as CalculateZOrder reads it. Range1IsTop and Range2IsTop
            /// put the named range above the other. The BaseOf...Right kinds put the base range
            /// below the other, and the BaseOf...Left kinds put the base range above. Unkonwn and
            /// UnkonwnClassified add no layer edge. AssignZValuesForFloats and
            /// FindUndecidedOverlaps test only for Unkonwn, so they count UnkonwnClassified with
            /// the decided kinds.
            /// </summary>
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

            /// <summary>
            /// The two sides. MergeRelations may replace either with one merged range object that
            /// several relations then share, so changing that object's fields shows in all of them.
            /// </summary>
            public OverlapRangeDescriptor Range1;
            public OverlapRangeDescriptor Range2;

            public RelationKind Relation;

            /// <summary>
            /// Connected-component groups this relation was built from; the key packs the first
            /// polygon index into the upper 32 bits and the second into the lower 32 bits.
            /// </summary>
            public List<KeyValuePair<long, List<Phx.Infrastructure.Algorithms.FloatLines.CalculateConnectedComponents<long>.ConnectetComponent>>> ComponentEntries; 

            /// <summary>
            /// Starts with relation Unkonwn and a list holding just the given component entry.
            /// </summary>
            public OverlapRelationDescriptor(OverlapRangeDescriptor range1,
                                             OverlapRangeDescriptor range2,
                                             KeyValuePair<long,List<Phx.Infrastructure.Algorithms.FloatLines.CalculateConnectedComponents<long>.ConnectetComponent>> componentEntry)
            {
                Range1 = range1;
                Range2 = range2;
                Relation = RelationKind.Unkonwn;
                ComponentEntries = new List<KeyValuePair<long,List<CalculateConnectedComponents<long>.ConnectetComponent>>>();
                ComponentEntries.Add(componentEntry);
            }

            /// <summary>
            /// Returns the side that belongs to polygonIndex, checking Range1 first, or null when
            /// neither side does. CompareRanges, AssignZValues and others dereference the result,
            /// so a relation must contain the polygon it is looked up for.
            /// </summary>
            public OverlapRangeDescriptor RangeOfPolygon(int polygonIndex)
            {
                if (Range1.Polygon == polygonIndex)
                {
                    return Range1;
                }
                else if (Range2.Polygon == polygonIndex)
                {
                    return Range2;
                }
                return null;
            }
            public override string ToString()
            {
                return Range1.ToString() + " - " + Relation.ToString() + " - " + Range2.ToString();
            }
        }
        /// <summary>
        /// The relations touching one wale polygon or float line. AddRelation puts the same
        /// relation object into the lists of both its sides.
        /// </summary>
        public class PolygonOverlapDescriptor
        {
            public int Polygon;
            public List<OverlapRelationDescriptor> Overlaps;
            public PolygonOverlapDescriptor(int polygon)
            {
                Polygon = polygon;
                Overlaps = new List<OverlapRelationDescriptor>();
            }

            /// <summary>
            /// Orders the relations by where this polygon's range starts; AssignZValues and
            /// AssignZValuesForFloats rely on this order when they walk the list forward.
            /// </summary>
            public void SortOverlapRanges()
            {
                Overlaps.Sort(CompareRanges);
            }

            /// <summary>
            /// Compares the UMin of each relation's range for this descriptor's Polygon. A line
            /// descriptor's Polygon holds the negated line index, which matches the index stored in
            /// its ranges. List.Sort is not stable, so ties on UMin may come out in either order.
            /// </summary>
            private int CompareRanges(OverlapRelationDescriptor r1, OverlapRelationDescriptor r2)
            {
                float r1Zeros = r1.RangeOfPolygon(Polygon).UMin;
                float r2Zeros = r2.RangeOfPolygon(Polygon).UMin;
                return r1Zeros.CompareTo(r2Zeros);
            }
        }
        /// <summary>
        /// Adjacency store for the overlap graph, with one PolygonOverlapDescriptor per wale
        /// polygon and one per float line. It also holds the passes that round, merge, classify,
        /// layer and sort the relations.
        /// </summary>
        public class OverlapGraphStorage
        {
            /// <summary>
            /// Indexed by polygon index; entry 0 is created, but the polygon builders number
            /// polygons from 1.
            /// </summary>
            public PolygonOverlapDescriptor[] Edges;
            /// <summary>
            /// Indexed by the positive line index, while each descriptor stores the negated index.
            /// For example, entry 3 has Polygon -3, which is what RangeOfPolygon and CompareRanges
            /// look for.
            /// </summary>
            public PolygonOverlapDescriptor[] LineEdges;
            private GA_Overlaps outerOverlaps;
            /// <summary>
            /// outerOverlaps gives the classification passes access to waleForPolygonIndex and
            /// keForLineIndex. numLines must exceed the largest line index any relation uses.
            /// </summary>
            public OverlapGraphStorage(int numPolygons, int numLines, GA_Overlaps outerOverlaps)
            {
                Edges = new PolygonOverlapDescriptor[numPolygons];
                for (int i = 0; i < numPolygons; i++)
                {
                    Edges[i] = new PolygonOverlapDescriptor(i);
                }
                LineEdges = new PolygonOverlapDescriptor[numLines];
                for (int i = 0; i < numLines; i++)
                {
                    LineEdges[i] = new PolygonOverlapDescriptor(-i);
                }
                this.outerOverlaps = outerOverlaps;
            }
            /// <summary>
            /// Puts the relation into the list of each side: a Polygon above 0 goes to Edges, any
            /// other value to LineEdges at its negation. Both lists hold the same object, so a
            /// later change of Relation or of a range is seen from both sides.
            /// </summary>
            public void AddRelation(OverlapRelationDescriptor desc)
            {
                if (desc.Range1.Polygon > 0)
                {
                    Edges[desc.Range1.Polygon].Overlaps.Add(desc);
                }
                else
                {
                    LineEdges[-desc.Range1.Polygon].Overlaps.Add(desc);
                }
                if (desc.Range2.Polygon > 0)
                {
                    Edges[desc.Range2.Polygon].Overlaps.Add(desc);
                }
                else
                {
                    LineEdges[-desc.Range2.Polygon].Overlaps.Add(desc);
                }
            }
            /// <summary>
            /// Decides relations still Unkonwn between two wale polygons whose first elements lie
            /// in the same column or in columns one apart. The side whose element has the larger
            /// Bed goes below; for example, Bed 1 against Bed 0 gives Range2IsTop, and equal beds
            /// leave the relation Unkonwn. Each relation is met once per wale list it sits in, and
            /// the Unkonwn check makes the second visit do nothing.
            /// </summary>
            public void AddRelationsForDifferingNeedlebeds()
            {
                foreach (PolygonOverlapDescriptor polygonDesc in this.Edges)
                {
                    foreach (OverlapRelationDescriptor relationDesc in polygonDesc.Overlaps)
                    {
                        if (relationDesc.Relation == OverlapRelationDescriptor.RelationKind.Unkonwn)
                        {
                            // Negative indices are float lines, which have no entry in
                            // waleForPolygonIndex.
                            if (relationDesc.Range1.Polygon >= 0 &&
                                relationDesc.Range2.Polygon >= 0)
                            {
                                int polygonL1 = relationDesc.Range1.Polygon;
                                int polygonL2 = relationDesc.Range2.Polygon;

                                GA_KnittingElementLoopTuckFloat kell1 = this.outerOverlaps.waleForPolygonIndex[polygonL1];
                                GA_KnittingElementLoopTuckFloat kell2 = this.outerOverlaps.waleForPolygonIndex[polygonL2];
                                int kell1Col = kell1.KnitCol;
                                int kell2Col = kell2.KnitCol;
                                if (kell1Col == kell2Col || Math.Abs(kell1Col - kell2Col) <= 1)
                                {
                                    int kell1Bed = kell1.Bed;
                                    int kell2Bed = kell2.Bed;
                                    if (kell1Bed > kell2Bed)
                                    {
                                        relationDesc.Relation = OverlapRelationDescriptor.RelationKind.Range2IsTop;
                                    }
                                    else if (kell2Bed > kell1Bed)
                                    {
                                        relationDesc.Relation = OverlapRelationDescriptor.RelationKind.Range1IsTop;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            /// <summary>
            /// Builds a directed graph whose nodes are ranges, with an edge from the lower to the
            /// upper range of each decided relation. Every range reached in layer order gets a
            /// ZIndex equal to its longest chain of lower ranges. Undecided relations are sorted
            /// into categories, and some are marked UnkonwnClassified.
            /// </summary>
            public void CalculateZOrder()
            {
                // Ranges in at least one decided relation that have not yet been layered.
                // List.Contains compares by reference here, so a merged range shared by several
                // relations is listed once.
                List<OverlapRangeDescriptor> unknownRanges = new List<OverlapRangeDescriptor>();

                int numRelations = 0;
                int numWaleLineRelations = 0;
                int numWaleMoreLinesRelations = 0;
                int numLineLineRelations = 0;
                int numWaleWaleRelations = 0;
                int numKE_KE_Relations = 0;
                int numKE_Line_Relations = 0;
                int numKE_KE_Base_Relations = 0;
                int numKE_KE_SameCollumn_Relations = 0;
                int numKE_KE_OtherNeedleBed_Relations = 0;

                // Runs first so that relations decided by needle bed also become edges below.
                AddRelationsForDifferingNeedlebeds();
                // Only the Edges lists are walked, so relations between two float lines never
                // reach this loop. A wale-wale relation is met twice and adds its edge twice; this
                // stays consistent because the layering pass removes one count per list entry.
                foreach (PolygonOverlapDescriptor polygonDesc in this.Edges)
                {
                    foreach (OverlapRelationDescriptor relationDesc in polygonDesc.Overlaps)
                    {
                        OverlapRangeDescriptor lowerRange = null;
                        OverlapRangeDescriptor upperRange = null;
                        switch (relationDesc.Relation)
                        {
                            case OverlapRelationDescriptor.RelationKind.Range1IsTop:
                                {
                                    lowerRange = relationDesc.Range2;
                                    upperRange = relationDesc.Range1;
                                }
                                break;
                            case OverlapRelationDescriptor.RelationKind.Range2IsTop:
                                {
                                    lowerRange = relationDesc.Range1;
                                    upperRange = relationDesc.Range2;
                                }
                                break;
                            // Both kinds make Range1 the lower range. In the Right kind Range1 is
                            // the base; in the Left kind the base is Range2, which sits above.
                            case OverlapRelationDescriptor.RelationKind.Range1IsBaseOfRange2Right:
                            case OverlapRelationDescriptor.RelationKind.Range2IsBaseOfRange1Left:
                                {
                                    lowerRange = relationDesc.Range1;
                                    upperRange = relationDesc.Range2;
                                }
                                break;
                            // Mirror of the case above, with Range2 as the lower range.
                            case OverlapRelationDescriptor.RelationKind.Range2IsBaseOfRange1Right:
                            case OverlapRelationDescriptor.RelationKind.Range1IsBaseOfRange2Left:
                                {
                                    lowerRange = relationDesc.Range2;
                                    upperRange = relationDesc.Range1;
                                }
                                break;
                            case OverlapRelationDescriptor.RelationKind.Unkonwn:

                                break;
                        }
                        // Records the edge from lower to upper: the upper range joins the lower's
                        // LagerRanges and its NumSmaler rises. A range's list is created the first
                        // time the range is seen in this call, so lists from an earlier call are
                        // replaced.
                        if (lowerRange != null)
                        {
                            numRelations += 1;
                            if (!unknownRanges.Contains(lowerRange))
                            {
                                unknownRanges.Add(lowerRange);
                                lowerRange.LagerRanges = new List<OverlapRangeDescriptor>();
                            }
                            if (!unknownRanges.Contains(upperRange))
                            {
                                unknownRanges.Add(upperRange);
                                upperRange.LagerRanges = new List<OverlapRangeDescriptor>();
                            }
                            lowerRange.LagerRanges.Add(upperRange);
                            upperRange.NumSmaler++;
                        }
                        else
                        {
                            // Undecided relation, sorted by what its sides are. Some wale-wale
                            // pairs are marked UnkonwnClassified: those in the same column and
                            // bed, and those in columns one apart. So are wale-line pairs whose
                            // line element belongs to the wale's polygon or whose left neighbour
                            // does. The counters only tally the categories.
                            numLineLineRelations++;
                            if (relationDesc.Range1.Polygon >= 0)
                            {
                                if (relationDesc.Range2.Polygon >= 0)
                                {
                                    int polygonL1 = relationDesc.Range1.Polygon;
                                    int polygonL2 = relationDesc.Range2.Polygon;

                                    GA_KnittingElementLoopTuckFloat kell1 = this.outerOverlaps.waleForPolygonIndex[polygonL1];
                                    GA_KnittingElementLoopTuckFloat kell2 = this.outerOverlaps.waleForPolygonIndex[polygonL2];
                                    int kell1Col = kell1.KnitCol;
                                    int kell2Col = kell2.KnitCol;
                                    // Same column: a pair on the same bed is marked, and other
                                    // pairs in one column keep their kind.
                                    if (kell1Col == kell2Col)
                                    {
                                        short kell1Bed = kell1.Bed;
                                        short kell2Bed = kell2.Bed;
                                        if (kell1Bed == kell2Bed)
                                        {
                                            numKE_KE_SameCollumn_Relations++;
                                            relationDesc.Relation = OverlapRelationDescriptor.RelationKind.UnkonwnClassified;
                                        }
                                        else
                                        {
                                            numKE_KE_OtherNeedleBed_Relations++;

                                        }
                                    }
                                    else if (Math.Abs(kell1Col - kell2Col) <= 1)
                                    {
                                        // Columns one apart count as base relations and are
                                        // marked; wider gaps stay Unkonwn.
                                        numKE_KE_Base_Relations++;
                                        relationDesc.Relation = OverlapRelationDescriptor.RelationKind.UnkonwnClassified;
                                    }
                                    else
                                    {
                                        numWaleWaleRelations++;
                                    }
                                }
                                else
                                {
                                    // Range1 is a wale and Range2 a float line; keForLineIndex
                                    // maps the line index back to the element whose left float
                                    // line it is.
                                    int polygonKE = relationDesc.Range1.Polygon;
                                    int lineIndex = -relationDesc.Range2.Polygon;
                                    GA_KnittingElementLoopTuckFloat kell = this.outerOverlaps.waleForPolygonIndex[polygonKE];
                                    GA_KnittingElementLoopTuckFloat linele = this.outerOverlaps.keForLineIndex[lineIndex];

                                    if (linele.PolygonIndex == polygonKE)
                                    {
                                        numKE_Line_Relations++;
                                        relationDesc.Relation = OverlapRelationDescriptor.RelationKind.UnkonwnClassified;
                                    }
                                    else if (linele.LeftNeighbor != null && linele.LeftNeighbor.PolygonIndex == polygonKE)
                                    {
                                        numKE_Line_Relations++;
                                        relationDesc.Relation = OverlapRelationDescriptor.RelationKind.UnkonwnClassified;
                                    }
                                    else
                                    {
                                        numWaleLineRelations++;
                                    }
                                }
                            }
                            else
                            {
                                // Range1 is a float line. The same tests run with the sides
                                // swapped, plus one more case: a line whose element and left
                                // neighbour lie in the same KnitRow.
                                if (relationDesc.Range2.Polygon >= 0)
                                {
                                    int polygonKE = relationDesc.Range2.Polygon;
                                    int lineIndex = -relationDesc.Range1.Polygon;
                                    GA_KnittingElementLoopTuckFloat kell = this.outerOverlaps.waleForPolygonIndex[polygonKE];
                                    GA_KnittingElementLoopTuckFloat linele = this.outerOverlaps.keForLineIndex[lineIndex];
                                    if (linele != null && linele.PolygonIndex == polygonKE)
                                    {
                                        numKE_Line_Relations++;
                                        relationDesc.Relation = OverlapRelationDescriptor.RelationKind.UnkonwnClassified;
                                    }
                                    else if (linele != null && linele.LeftNeighbor != null && linele.LeftNeighbor.PolygonIndex == polygonKE)
                                    {
                                        numKE_Line_Relations++;
                                        relationDesc.Relation = OverlapRelationDescriptor.RelationKind.UnkonwnClassified;
                                    }
                                    else if (linele != null && linele.LeftNeighbor != null && linele.KnitRow == linele.LeftNeighbor.KnitRow)
                                    {
                                        numKE_KE_Relations++;
                                        relationDesc.Relation = OverlapRelationDescriptor.RelationKind.UnkonwnClassified;
                                    }
                                    else
                                    {
                                        numWaleLineRelations++;
                                    }
                                }
                                else
                                {
                                    numLineLineRelations++;
                                }
                            }
                            relationDesc.Range1.ToString();
                            relationDesc.Range2.ToString();

                        }
                    }
                }

                // Layers the graph in rounds. Each round pushes every pending range with no
                // unprocessed lower range, then pops them, raising each upper range's ZIndex to at
                // least one more than the popped range and lowering its NumSmaler. Example with A
                // below B, B below C and A below C: round one takes A at 0 and sets B and C to 1.
                // Round two takes B and sets C to 2.
                while (unknownRanges.Count != 0)
                {
                    bool hasFound = false;
                    Stack<OverlapRangeDescriptor> stack = new Stack<OverlapRangeDescriptor>();
                    foreach (OverlapRangeDescriptor rangeDesc in unknownRanges)
                    {
                        if (rangeDesc.NumSmaler == 0)
                        {
                            stack.Push(rangeDesc);
                            hasFound = true;
                        }
                    }
                    // No pending range has a zero count, which happens when the remaining edges
                    // form a cycle. The method then stops, and ranges still listed keep the ZIndex
                    // they had reached.
                    if (!hasFound)
                    {
                        return;
                    }
                    while (stack.Count > 0)
                    {
                        OverlapRangeDescriptor rangeDesc = stack.Pop();
                        foreach (OverlapRangeDescriptor lagerRangeDesc in rangeDesc.LagerRanges)
                        {
                            // ZIndex is only raised here, starting from the constructor's 0, so it
                            // ends as the length of the longest chain below the range.
                            lagerRangeDesc.ZIndex = Math.Max(lagerRangeDesc.ZIndex, rangeDesc.ZIndex + 1);
                            lagerRangeDesc.NumSmaler = lagerRangeDesc.NumSmaler - 1;
                        }
                        unknownRanges.Remove(rangeDesc);
                    }
                }
            }
            /// <summary>
            /// Widens every wale range to half-unit bounds. UMin becomes the largest n + 0.5
            /// strictly below it, and UMax the smallest n + 0.5 at or above it; a fraction of
            /// exactly .5 does not count as above .5. For example, [2.3, 2.7] becomes [1.5, 3.5]
            /// and [2.5, 2.5] becomes [1.5, 2.5]. Only Edges is walked, so float line ranges keep
            /// their bounds. A range shared by several relations would be widened once per
            /// relation, so this runs before merging.
            /// </summary>
            public void RoundToZeroPointFive()
            {
                foreach (PolygonOverlapDescriptor polygonDesc in this.Edges)
                {
                    for (int i = 0; i < polygonDesc.Overlaps.Count; i++)
                    {
                        OverlapRangeDescriptor rangeDesc = polygonDesc.Overlaps[i].RangeOfPolygon(polygonDesc.Polygon);
                        float umin = rangeDesc.UMin;
                        float umax = rangeDesc.UMax;

                        float uminf = (float)Math.Floor(umin);
                        if (umin - uminf > 0.5f)
                        {
                            umin = uminf + 0.5f;
                        }
                        else
                        {
                            umin = uminf - 0.5f;
                        }
                        float umaxf = (float)Math.Floor(umax);
                        if (umax - umaxf > 0.5f)
                        {
                            umax = umaxf + 1.5f;
                        }
                        else
                        {
                            umax = umaxf + 0.5f;
                        }
                        rangeDesc.UMin = umin;
                        rangeDesc.UMax = umax;
                    }
                }
            }
            /// <summary>
            /// For each wale, compares its ranges pairwise; where two intersect or touch, both are
            /// replaced by one range spanning their union. Example: [1.5, 3.5] and [3.5, 5.5] touch
            /// and become [1.5, 5.5]. Bounds are re-read for every comparison, so a range grown by
            /// an earlier merge is compared with its grown bounds.
            /// </summary>
            public void MergeOverlapingRelations()
            {
                foreach (PolygonOverlapDescriptor polygonDesc in this.Edges)
                {
                    for (int i = 0; i < polygonDesc.Overlaps.Count; i++)
                    {
                        for (int j = i + 1; j < polygonDesc.Overlaps.Count; j++)
                        {
                            // Picks this wale's side of relation i; a relation holding neither
                            // side calls Debugger.Break and is treated as [0, 0].
                            float imin;
                            float imax;
                            if (polygonDesc.Overlaps[i].Range1.Polygon == polygonDesc.Polygon)
                            {
                                imin = polygonDesc.Overlaps[i].Range1.UMin;
                                imax = polygonDesc.Overlaps[i].Range1.UMax;
                            }
                            else if (polygonDesc.Overlaps[i].Range2.Polygon == polygonDesc.Polygon)
                            {
                                imin = polygonDesc.Overlaps[i].Range2.UMin;
                                imax = polygonDesc.Overlaps[i].Range2.UMax;
                            }
                            else
                            {
                                Debugger.Break();
                                imin = imax = 0;
                            }

                            float jmin;
                            float jmax;
                            if (polygonDesc.Overlaps[j].Range1.Polygon == polygonDesc.Polygon)
                            {
                                jmin = polygonDesc.Overlaps[j].Range1.UMin;
                                jmax = polygonDesc.Overlaps[j].Range1.UMax;
                            }
                            else if (polygonDesc.Overlaps[j].Range2.Polygon == polygonDesc.Polygon)
                            {
                                jmin = polygonDesc.Overlaps[j].Range2.UMin;
                                jmax = polygonDesc.Overlaps[j].Range2.UMax;
                            }
                            else
                            {
                                Debugger.Break();
                                jmin = jmax = 0;
                            }

                            // imax2 is the end and jmax2 the start of the common part of the two
                            // intervals; the intervals share a point when the start is at most the
                            // end.
                            float imax2 = Math.Min(imax, jmax);
                            float jmax2 = Math.Max(imin, jmin);
                            if (jmax2 <= imax2)
                            {
                                float newUMin = Math.Min(imin, jmin);
                                float newUMax = Math.Max(imax, jmax);
                                MergeRelations(polygonDesc.Polygon, i, j, newUMin, newUMax);
                            }
                        }
                    }
                }
            }
            /// <summary>
            /// Sorts every wale list and line list by UMin so the forward walks in AssignZValues
            /// and AssignZValuesForFloats see the ranges in order.
            /// </summary>
            public void SortRanges()
            {
                foreach (PolygonOverlapDescriptor polygonDesc in this.Edges)
                {
                    polygonDesc.SortOverlapRanges();
                }
                foreach (PolygonOverlapDescriptor polygonDesc in this.LineEdges)
                {
                    polygonDesc.SortOverlapRanges();
                }
            }
            /// <summary>
            /// Creates one new range for the polygon and points every relation in its list that
            /// holds either old range object at it. Matching is by reference, so relations already
            /// sharing a range from an earlier merge move together. Because relation objects are
            /// shared, the other polygon's list sees the change too.
            /// </summary>
            private void MergeRelations(int polygon, int i, int j, float newUMin, float newUMax)
            {
                PolygonOverlapDescriptor overlap = this.Edges[polygon];
                OverlapRangeDescriptor rangeDesc1 = null;
                OverlapRangeDescriptor rangeDesc2 = null;

                OverlapRangeDescriptor newRange = new OverlapRangeDescriptor(polygon, newUMin, newUMax);

                if (overlap.Overlaps[i].Range1.Polygon == overlap.Polygon)
                {
                    rangeDesc1 = overlap.Overlaps[i].Range1;
                }
                else if (overlap.Overlaps[i].Range2.Polygon == overlap.Polygon)
                {
                    rangeDesc1 = overlap.Overlaps[i].Range2;
                }
                if (overlap.Overlaps[j].Range1.Polygon == overlap.Polygon)
                {
                    rangeDesc2 = overlap.Overlaps[j].Range1;
                }
                else if (overlap.Overlaps[j].Range2.Polygon == overlap.Polygon)
                {
                    rangeDesc2 = overlap.Overlaps[j].Range2;
                }

                foreach (OverlapRelationDescriptor relation in overlap.Overlaps)
                {
                    if (object.ReferenceEquals(relation.Range1, rangeDesc1) ||
                        object.ReferenceEquals(relation.Range1, rangeDesc2))
                    {
                        relation.Range1 = newRange;
                    }
                    if (object.ReferenceEquals(relation.Range2, rangeDesc1) ||
                        object.ReferenceEquals(relation.Range2, rangeDesc2))
                    {
                        relation.Range2 = newRange;
                    }
                }
            }
        }
        #endregion

        #region public members
        /// <summary>
        /// Overlap regions as float segments, each tagged with the two overlapping polygon indices
        /// packed into one long; CalculateConnectedComponents reads them.
        /// </summary>
        public TaggedSegments OverlapSegments;
        /// <summary>
        /// Outline segments of the wale polygons, tagged with the positive polygon index.
        /// </summary>
        public TaggedSegments PolygonSegments;
        /// <summary>
        /// Float line segments tagged with the negated line index; entry k - 1 holds line k, which
        /// CreateOverlapRelations relies on.
        /// </summary>
        public TaggedSegments LineSegments;
        /// <summary>
        /// Centre points of each wale polygon, indexed by polygon index; entry 0 stays null.
        /// </summary>
        public List<FloatVector2d>[] CenterOfWale = null;
        public OverlapGraphStorage OverlapGraph;
        /// <summary>
        /// Connected components of OverlapSegments, grouped by the packed pair of polygon indices.
        /// </summary>
        public Dictionary<long, List<CalculateConnectedComponents<long>.ConnectetComponent>> OverlapComponents;
        /// <summary>
        /// Extent of the integer grid: polygons are scaled onto it before the overlap computation,
        /// and intersection positions are scaled back from it.
        /// </summary>
        private const int MaxValue = 32768;
        #endregion

        #region private members
        /// <summary>
        /// Elements that start a wale, in the row order of FindStartAndEndOfWales. This order fixes
        /// the polygon numbering: CreateFloatPolygons and AssignZValues both count polygon indices
        /// along it, so they must walk the same list. Entries are only ever appended.
        /// </summary>
        private LinkedList<GA_KnittingElementLoopTuckFloat> startsOfWales;
        #endregion

        #region public fields
        /// <summary>
        /// First element of each polygon, indexed by polygon index; in the incremental build it is
        /// the first element at or after fromRow.
        /// </summary>
        public GA_KnittingElementLoopTuckFloat[] waleForPolygonIndex = null;
        /// <summary>
        /// The element whose left float line has the given line index.
        /// </summary>
        public GA_KnittingElementLoopTuckFloat[] keForLineIndex = null;
        /// <summary>
        /// Integer line segments written by CreateWaleLines and read by CalculateLineIntersections.
        /// </summary>
        public List<Phx.Infrastructure.Graphics.TaggedIntLineSegment2d<int>> intLineSegments;
        /// <summary>
        /// Intersections in float coordinates, set by the CalculateLineIntersections methods and
        /// read by CreateRelationsForIntersections and GetIntersectionCoordinates.
        /// </summary>
        public List<Phx.Infrastructure.Graphics.TaggedFloatIntersection2d> intersections;

        /// <summary>
        /// Created by FindWaleLines; the later wale steps and the intersection methods need it.
        /// </summary>
        public GA_WaleOverlapps waleOverlaps;
        #endregion

        #region private fields
        /// <summary>
        /// Bounding box of PolygonSegments, written by CreateScaledIntPolygons and read by
        /// CreateUnscaledOverlaps to map grid coordinates back. CreateOverlapRelations declares
        /// locals with the same names that hide these fields.
        /// </summary>
        private float xMin;
        private float yMin;
        private float xMax;
        private float yMax;
        private GA_Converter conv ;

        /// <summary>
        /// Wale count from AssignWaleIndexes; FindWaleLines sizes its arrays by it.
        /// </summary>
        private int numWales;
        #endregion

        public GA_Overlaps(GA_Converter conv)
        {
            startsOfWales = new LinkedList<GA_KnittingElementLoopTuckFloat>();
            this.conv = conv;
        }
        /// <summary>
        /// First step: Search the dependency graph for the start/end of wales.
        /// </summary>
        public void FindStartAndEndOfWales(GA_ProgressMonitor monitor)
        {
            // Walks each row between its first and last element, both excluded, and sets or clears
            // the start and end flags on every element, so a repeated run overwrites earlier
            // flags. Each start is also appended to startsOfWales. Every element between the
            // bounds is used as a GA_KnittingElementLoopTuckFloat without a null check.
            for (int i = 0; i < conv.NumRows; i++)
            {
                if (monitor != null)
                {
                    monitor.ProcessingRow = i;
                }
                GA_KnittingElement startOfRow = conv.FirstInRow[i];
                GA_KnittingElement endOfRow = conv.LastInRow[i];
                // A row whose first element links straight to its last holds nothing between the
                // two and is skipped; the other row walks in this class use the same test.
                if (startOfRow.NextInRow != endOfRow)
                {
                    GA_KnittingElement ke = startOfRow.NextInRow;
                    for (; ke != endOfRow; ke = ke.NextInRow)
                    {
                        GA_KnittingElementLoopTuckFloat kelt = ke as GA_KnittingElementLoopTuckFloat;
                        if (this.IsStartOfWale(kelt))
                        {
                            startsOfWales.AddLast(kelt);
                            kelt.Flags |= GA_KnittingElement.KEFalgs.KE_Flag_IsStartOfWale;
                        }
                        else
                        {
                            kelt.Flags &= ~GA_KnittingElement.KEFalgs.KE_Flag_IsStartOfWale;
                        }

                        if (IsEndOfWale(kelt))
                        {
                            kelt.Flags |= GA_KnittingElement.KEFalgs.KE_Flag_IsEndOfWale;
                        }
                        else
                        {
                            kelt.Flags &= ~GA_KnittingElement.KEFalgs.KE_Flag_IsEndOfWale;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Numbers the wales in row order and passes each loop's wale index and position on to its
        /// UpperNeighbor. A start loop gets a new index and position 0, which overrides anything
        /// pushed into it from below. Example: a start loop in row 0 becomes wale 0 at 0, its upper
        /// neighbour wale 0 at 1, and that one's upper neighbour wale 0 at 2. Each upper neighbour
        /// must be visited later in this walk than the loop below it. Only loops take part.
        /// </summary>
        public int AssignWaleIndexes(GA_ProgressMonitor monitor)
        {
            numWales = 0;
            for (int i = 0; i < conv.NumRows; i++)
            {
                if (monitor != null)
                {
                    monitor.ProcessingRow = i;
                }
                GA_KnittingElement startOfRow = conv.FirstInRow[i];
                GA_KnittingElement endOfRow = conv.LastInRow[i];
                if (startOfRow.NextInRow != endOfRow)
                {
                    GA_KnittingElement ke = startOfRow.NextInRow;
                    for (; ke != endOfRow; ke = ke.NextInRow)
                    {
                        GA_KnittingElementLoop kel = ke as GA_KnittingElementLoop;
                        if (kel != null)
                        {
                            if ((kel.Flags & GA_KnittingElement.KEFalgs.KE_Flag_IsStartOfWale) != 0)
                            {
                                kel.WaleIndex = numWales;
                                numWales++;

                                kel.IndexInWale = 0;
                            }
                            // Runs after the start check, so a start loop passes on its new index
                            // rather than the one it inherited.
                            if (kel.UpperNeighbor != null)
                            {
                                kel.UpperNeighbor.WaleIndex = kel.WaleIndex;
                                kel.UpperNeighbor.IndexInWale = kel.IndexInWale+1;
                            }
                        }
                    }
                }
            }

            return numWales;
        }
        /// <summary>
        /// The second Step: Find the lines of a polygon describing a knitted wale.
        /// These polygon lines are collected in the wale relation descriptors
        /// </summary>
        public void FindWaleLines(GA_ProgressMonitor monitor)
        {
            // Gathers each loop's grid line into the list of its wale and hands the lists to
            // waleOverlaps. It needs WaleIndex values from AssignWaleIndexes, all within 0 to
            // numWales - 1.
            this.waleOverlaps = new GA_WaleOverlapps(numWales, this);

            List<GA_GridLine>[] linesOfwale = new List<GA_GridLine>[numWales];
            int[] wale_thickness = new int[numWales];
            for (int i = 0; i < numWales; i++)
            {
                linesOfwale[i] = new List<GA_GridLine>();
                wale_thickness[i] = 1; //set initial thickness to 1
            }

            for (int i = 0; i < conv.NumRows; i++)
            {
                if (monitor != null)
                {
                    monitor.ProcessingRow = i;
                }
                GA_KnittingElement startOfRow = conv.FirstInRow[i];
                GA_KnittingElement endOfRow = conv.LastInRow[i];
                if (startOfRow.NextInRow != endOfRow)
                {
                    GA_KnittingElement ke = startOfRow.NextInRow;
                    for (; ke != endOfRow; ke = ke.NextInRow)
                    {
                        GA_KnittingElementLoop kel = ke as GA_KnittingElementLoop;
                        if (kel != null)
                        {
                            // Rows are walked upward, so each wale's list runs from its start
                            // upward.
                            linesOfwale[kel.WaleIndex].Add(kel.Line);

                            // calculate the thickness of the wale
                            if (kel.UpperNeighbor != null && kel.UpperNeighbor.LowerNeighbors != null)
                            {
                                // Thickness is one more than the number of tucks among the lower
                                // neighbours of this loop's upper neighbour, kept as the maximum
                                // over the wale. Example: lower neighbours loop, tuck, tuck give 2
                                // tucks, so the wale is at least 3 thick.
                                int new_wale_thickness = 0;
                                int num_tucks = 0;
                                foreach (GA_KnittingElementLoopTuckFloat neighborKell in kel.UpperNeighbor.LowerNeighbors)
                                {
                                    if (neighborKell is GA_KnittingElementLoop)
                                    {
                                        new_wale_thickness += 1;
                                    }
                                    else if (neighborKell is GA_KnittingElementTuck)
                                    {
                                        num_tucks += 1;
                                    }
                                }

                                wale_thickness[kel.WaleIndex] = Math.Max(wale_thickness[kel.WaleIndex], num_tucks + 1);
                            }
                        }
                    }
                }
            }
            for (int i = 0; i < numWales; i++)
            {
                this.waleOverlaps.SetLinesForWale(i, linesOfwale[i]);

                // assign the wale thickness
                this.waleOverlaps.Wales[i].ThicknessOfWale = wale_thickness[i];
            }
        }

        /// <summary>
        /// The third step: Create the relation descriptors connecting the kel lines.
        /// </summary>
        public void CreateWaleRelationsForMultipleLoopsOnALine(GA_ProgressMonitor monitor)
        {
            // For each loop, gives every loop below it a range near the top of that lower wale,
            // from the value GetLineCountOfWale returns minus 1.5 up to that value; with 5 this is
            // [3.5, 5]. Of two lower loops met in turn, the later is recorded as on top. When a
            // lower loop belongs to another wale, this loop's wale gets a base range [0, 0.5], and
            // the relation kind depends on whether Typ is RechteMasche. Needs waleOverlaps from
            // FindWaleLines.
            for (int i = 0; i < conv.NumRows; i++)
            {
                if (monitor != null)
                {
                    monitor.ProcessingRow = i;
                }
                GA_KnittingElement startOfRow = conv.FirstInRow[i];
                GA_KnittingElement endOfRow = conv.LastInRow[i];
                if (startOfRow.NextInRow != endOfRow)
                {
                    GA_KnittingElement ke = startOfRow.NextInRow;
                    for (; ke != endOfRow; ke = ke.NextInRow)
                    {
                        GA_KnittingElementLoop kel = ke as GA_KnittingElementLoop;
                        if (kel != null)
                        {
                            int waleIndex = kel.WaleIndex;
                            GA_WaleOverlapps.OverlapRangeDescriptor baseOverlapDesc = null;

                            int formerWaleIndex = -1;
                            GA_WaleOverlapps.OverlapRangeDescriptor fromerOverlapDesc = null;
                            foreach (GA_KnittingElementLoopTuckFloat ele in kel.LowerNeighbors)
                            {
                                GA_KnittingElementLoop lowerKell = ele as GA_KnittingElementLoop;
                                if (lowerKell != null)
                                {
                                    int lowerWaleIndex = lowerKell.WaleIndex;
                                    int upperLineIndex = this.waleOverlaps.GetLineCountOfWale(lowerWaleIndex);
                                    GA_WaleOverlapps.OverlapRangeDescriptor lowerOverlapDesc
                                        = new GA_WaleOverlapps.OverlapRangeDescriptor(lowerWaleIndex,
                                                                                      upperLineIndex - 1.5f,
                                                                                      upperLineIndex);
                                    // formerWaleIndex is set after the first lower loop, so each
                                    // row relation links a lower loop with the one met just before
                                    // it.
                                    if (formerWaleIndex >= 0)
                                    {
                                        // There is another kell in the row, that has its base on the same row.
                                        GA_WaleOverlapps.OverlapRelationDescriptor rowDesc
                                            = new GA_WaleOverlapps.OverlapRelationDescriptor(fromerOverlapDesc,
                                                                                             lowerOverlapDesc,
                                                                                             null,
                                                                                             -1);
                                        rowDesc.Relation = GA_WaleOverlapps.OverlapRelationDescriptor.RelationKind.Range2IsTop;
                                        waleOverlaps.AddRelation(rowDesc);
                                    }
                                    if (waleIndex != lowerWaleIndex)
                                    {
                                        // There is another wale in the upper row with its base on this row.
                                        if (baseOverlapDesc == null)
                                        {
                                            // Created once per loop and then reused, so all base
                                            // relations of this loop share one range object.
                                            baseOverlapDesc = new GA_WaleOverlapps.OverlapRangeDescriptor(waleIndex, 0.0f, (float)0.5);
                                        }
                                        GA_WaleOverlapps.OverlapRelationDescriptor rowDesc
                                            = new GA_WaleOverlapps.OverlapRelationDescriptor(baseOverlapDesc,
                                                                                             lowerOverlapDesc,
                                                                                             null,
                                                                                             -1);
                                        if (kel.Typ == GA_KnittingElement.KnittingElementType.RechteMasche)
                                        {
                                            rowDesc.Relation = GA_WaleOverlapps.OverlapRelationDescriptor.RelationKind.Range2IsBaseOfRange1Right;
                                        }
                                        else
                                        {
                                            rowDesc.Relation = GA_WaleOverlapps.OverlapRelationDescriptor.RelationKind.Range2IsBaseOfRange1Left;
                                        }
                                        waleOverlaps.AddRelation(rowDesc);
                                    }
                                    fromerOverlapDesc = lowerOverlapDesc;
                                    formerWaleIndex = lowerWaleIndex;
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The fourth step: Find the relations lying in the intersections of the lines.
        /// </summary>
        /// <param name="leftRacking"></param>
        /// <param name="rightRacking"></param>
        public void CreateRelationsForIntersections(GA_Types.RackingDifferenz[][] leftRacking, GA_Types.RackingDifferenz[][] rightRacking, GA_ProgressMonitor monitor)
        {
            // Hands each intersection, with its position in the list, to waleOverlaps together
            // with the racking tables. One of the CalculateLineIntersections methods must have set
            // intersections first. The monitor gets the intersection count as MaxRows.
            if (monitor != null)
            {
                monitor.MaxRows = this.intersections.Count;
                monitor.ProcessingRow = 0;
            }
            for (int i = 0; i < this.intersections.Count; i++)
            {
                this.waleOverlaps.CreateRelationForIntersection(leftRacking, rightRacking, this.intersections[i], i);
                if (monitor != null)
                {
                    monitor.ProcessingRow = i;
                }
            }
        }
        /// <summary>
        /// Copies the positions of all intersections in list order.
        /// </summary>
        public List<FloatVector2d> GetIntersectionCoordinates()
        {
            List<FloatVector2d> rc = new List<FloatVector2d>(this.intersections.Count);
            for (int i = 0; i < this.intersections.Count; i++)
            {
                rc.Add(this.intersections[i].Pos);
            }
            return rc;
        }
        public void CalculateWaleZOrder()
        {
            this.waleOverlaps.CalculateZOrder();
        }
        public void SortWaleRenges()
        {
            this.waleOverlaps.SortRanges();
        }
        public void RemoveDuplicateWaleRenges()
        {
            this.waleOverlaps.RemoveDuplicateOverlapRanges();
        }
        public void MergeOverlapingWaleRelations()
        {
            this.waleOverlaps.MergeOverlapingRelations();
        }
        /// <summary>
        /// Computes the intersections of intLineSegments on the grid and converts each position to
        /// float by dividing by MaxValue / max, with max taken from
        /// waleOverlaps.MaxCoordinateValues. Example: a maximum X of 200 gives a factor of 32768 /
        /// 200 = 163.84, so grid x 16384 becomes 100. Segment ids and both parameters are kept.
        /// When a monitor is given, the callback forwards the step counts to it.
        /// </summary>
        public void CalculateLineIntersections(GA_ProgressMonitor monitor)
        {
            Phx.Components.Infrastructure.Algorithms.IntLines.CalculateTaggedIntersections.ProgressCallback progressCallback = null;
            if (monitor != null)
            {
                progressCallback = delegate(int maxStep, int currentStep)
                {
                    monitor.MaxRows = maxStep;
                    monitor.ProcessingRow = currentStep;
                };
            }
            List<TaggedRatIntersection2d> rationalIntersections;
            CalculateTaggedIntersections.CalculateAllIntersections(this.intLineSegments,
                                                                   out rationalIntersections, progressCallback);
            this.intersections = new List<TaggedFloatIntersection2d>(rationalIntersections.Count);
            FloatVector2d maxValues = this.waleOverlaps.MaxCoordinateValues();
            float xConvert = MaxValue / maxValues.X;
            float yConvert = MaxValue / maxValues.Y;
            for (int i = 0; i < rationalIntersections.Count; i++)
            {
                // Dividing by the factor is the same as multiplying by max / MaxValue.
                float x = (float)((float)rationalIntersections[i].Pos.X / xConvert);
                float y = (float)((float)rationalIntersections[i].Pos.Y / yConvert);
                FloatVector2d pos = new FloatVector2d(x, y);
                this.intersections.Add(new TaggedFloatIntersection2d(pos,
                                                                     rationalIntersections[i].SegId1,
                                                                     rationalIntersections[i].SegId2,
                                                                     rationalIntersections[i].T1,
                                                                     rationalIntersections[i].T2));
            }
        }

        /// <summary>
        /// Calculates the intersections of the lines with the fast algorithm.
        /// </summary>
        public void CalculateLineIntersectionsFast(GA_ProgressMonitor monitor)
        {
            // Same conversion as CalculateLineIntersections; only the intersection routine
            // differs, and both replace the intersections list.
            Phx.Components.Infrastructure.Algorithms.IntLines.CalculateTaggedIntersectionsFast.ProgressCallback progressCallback = null;
            if (monitor != null)
            {
                progressCallback = delegate(int maxStep, int currentStep)
                {
                    monitor.MaxRows = maxStep;
                    monitor.ProcessingRow = currentStep;
                };
            }
            List<TaggedRatIntersection2d> rationalIntersections;
            CalculateTaggedIntersectionsFast.CalculateAllIntersections(this.intLineSegments,
                                                                   out rationalIntersections, progressCallback);
            this.intersections = new List<TaggedFloatIntersection2d>(rationalIntersections.Count);
            FloatVector2d maxValues = this.waleOverlaps.MaxCoordinateValues();
            float xConvert = MaxValue / maxValues.X;
            float yConvert = MaxValue / maxValues.Y;
            for (int i = 0; i < rationalIntersections.Count; i++)
            {
                float x = (float)((float)rationalIntersections[i].Pos.X / xConvert);
                float y = (float)((float)rationalIntersections[i].Pos.Y / yConvert);
                FloatVector2d pos = new FloatVector2d(x, y);
                this.intersections.Add(new TaggedFloatIntersection2d(pos,
                                                                     rationalIntersections[i].SegId1,
                                                                     rationalIntersections[i].SegId2,
                                                                     rationalIntersections[i].T1,
                                                                     rationalIntersections[i].T2));
            }
        }
        /// <summary>
        /// The fifth step: Create the polygons (or more precisely - the polygon lines) from the GA_GridLines
        /// and derive the z order of their overlaps.
        /// </summary>
        public void CreatePolygons(float w)
        {
            // Runs the polygon pipeline, where each step reads what the step before wrote. Both
            // arrays get one slot per wale start plus one, because polygon indices start at 1.
            PolygonSegments = new TaggedSegments();
            LineSegments = new TaggedSegments();
            CenterOfWale = new List<FloatVector2d>[startsOfWales.Count + 1];
            waleForPolygonIndex = new GA_KnittingElementLoopTuckFloat[startsOfWales.Count+1];

            // Outlines go to PolygonSegments; the returned value is one past the last polygon
            // index.
            int lastPolygonIndex = CreateFloatPolygons(w * 1.6f);
            // Resets float line indices and fills keForLineIndex.
            int lastLineIndex = CreateFloatLines(w);

            IntPolygons.PolygonSegmentList intSegments;
            // Also sets the bounding box fields that CreateUnscaledOverlaps needs.
            CreateScaledIntPolygons(this.PolygonSegments, this.LineSegments, out intSegments);

            IntPolygons boPolygonAlgo = new IntPolygons();
            Stopwatch sw = new Stopwatch();
            sw.Start();
            IntPolygons.PolygonOverlapSegmentList overlaps;
            // Finds the overlap regions of the grid polygons.
            boPolygonAlgo.CalculateOverlapps(intSegments, out overlaps);
            sw.Stop();

            sw.Reset();
            sw.Start();
            // Maps the overlaps back to float coordinates, then groups them into connected
            // components per polygon pair.
            CreateUnscaledOverlaps(overlaps);
            CalculateConnectedComponents<long>.Run(this.OverlapSegments, out this.OverlapComponents);

            sw.Stop();

            sw.Reset();
            sw.Start();
            // One relation per connected component, each with a range on both polygons.
            OverlapGraph = new OverlapGraphStorage(lastPolygonIndex+1, lastLineIndex, this);
            CreateOverlapRelations(this.OverlapComponents);
            sw.Stop();

            sw.Reset();
            sw.Start();
            // Rounding widens ranges first, so ranges lying close together on one wale intersect
            // and are then merged.
            this.OverlapGraph.RoundToZeroPointFive();
            this.OverlapGraph.MergeOverlapingRelations();
            sw.Stop();

            // Decides relation kinds from grid line intersections and from loops joining several
            // wales, by looking up the rounded and merged relations.
            this.SetRelations();
            sw.Stop();
            sw.Reset();
            sw.Start();
            // Layers the decided relations into ZIndex values.
            this.OverlapGraph.CalculateZOrder();
            sw.Stop();
            sw.Reset();
            sw.Start();
            // The sort by UMin is needed by the forward walks in the two assignment steps.
            this.OverlapGraph.SortRanges();
            sw.Stop();
            sw.Reset();
            sw.Start();
            // Writes BaseLayer and HeadLayer onto the elements and builds ZInfoTable for the float
            // lines.
            this.AssignZValues();
            AssignZValuesForFloats();
            sw.Stop();

            // Counts decided and undecided relations.
            FindUndecidedOverlaps();

        }
        public void CreatePolygonsIncremental(float w, int fromRow, int toRow)
        {
            // Same pipeline as CreatePolygons, limited to wales that reach fromRow and to elements
            // up to row toRow + 1. Float lines get segments and indices only when both ends lie
            // within fromRow to toRow.
            PolygonSegments = new TaggedSegments();
            LineSegments = new TaggedSegments();
            CenterOfWale = new List<FloatVector2d>[startsOfWales.Count + 1];
            waleForPolygonIndex = new GA_KnittingElementLoopTuckFloat[startsOfWales.Count + 1];

            int lastPolygonIndex = CreateFloatPolygonsIncremental(w * 1.6f, fromRow, toRow);
            int lastLineIndex = CreateFloatLinesIncremental(w, fromRow, toRow);

            IntPolygons.PolygonSegmentList intSegments;
            CreateScaledIntPolygons(this.PolygonSegments, this.LineSegments, out intSegments);

            IntPolygons boPolygonAlgo = new IntPolygons();
            Stopwatch sw = new Stopwatch();
            sw.Start();
            IntPolygons.PolygonOverlapSegmentList overlaps;
            boPolygonAlgo.CalculateOverlapps(intSegments, out overlaps);
            sw.Stop();

            sw.Reset();
            sw.Start();
            CreateUnscaledOverlaps(overlaps);
            CalculateConnectedComponents<long>.Run(this.OverlapSegments, out this.OverlapComponents);

            sw.Stop();

            sw.Reset();
            sw.Start();
            OverlapGraph = new OverlapGraphStorage(lastPolygonIndex + 1, lastLineIndex, this);
            CreateOverlapRelations(this.OverlapComponents);
            sw.Stop();

            sw.Reset();
            sw.Start();
            this.OverlapGraph.RoundToZeroPointFive();
            this.OverlapGraph.MergeOverlapingRelations();
            sw.Stop();

            this.SetRelations();
            sw.Stop();
            sw.Reset();
            sw.Start();
            this.OverlapGraph.CalculateZOrder();
            sw.Stop();
            sw.Reset();
            sw.Start();
            this.OverlapGraph.SortRanges();
            sw.Stop();
            sw.Reset();
            sw.Start();
            // Uses the same wale skipping rule as CreateFloatPolygonsIncremental, so the polygon
            // indices line up.
            this.AssignZValuesIncremental(fromRow, toRow);
            AssignZValuesForFloats();
            sw.Stop();

            FindUndecidedOverlaps();

        }

        public int AssignWaleZValues()
        {
            return this.waleOverlaps.AssignZValues();
        }

        /// <summary>
        /// Walks each wale in startsOfWales order, counting polygon indices from 1 as
        /// CreateFloatPolygons does, and moves a pointer through the wale's sorted ranges. For a
        /// loop, the range covering tValueInWale gives BaseLayer; tValueInWale then grows by 1, and
        /// the range covering the new value gives HeadLayer. Other elements only get HeadLayer.
        /// Example with [-0.5, 1.5] at ZIndex 2 and [2.5, 3.5] at ZIndex 1: loop 0 gets base 2 and
        /// head 2, loop 1 base 2 and no head, loop 2 no base and head 1.
        /// </summary>
        private void AssignZValues()
        {
            int polygonIndex = 1;
            foreach (GA_KnittingElementLoopTuckFloat kell in startsOfWales)
            {
                GA_KnittingElementLoopTuckFloat l = kell;
                float tValueInWale = 0;

                // Requires this polygon's list to be sorted by UMin, as SortRanges leaves it.
                List<OverlapRelationDescriptor> overlaps = this.OverlapGraph.Edges[polygonIndex].Overlaps;

                OverlapRelationDescriptor overlap = null;
                OverlapRangeDescriptor moreDesc = null;
                int count = 0;
                if (count < overlaps.Count)
                {
                    overlap = overlaps[count];
                }
                // Skips ranges that end before the start of the wale.
                while (overlap != null && (moreDesc = overlap.RangeOfPolygon(polygonIndex)).UMax < tValueInWale)
                {
                    count++;
                    if (count == overlaps.Count)
                    {
                        overlap = null;
                        moreDesc = null;
                        break;
                    }
                    overlap = overlaps[count];
                }
                while (true)
                {
                    GA_KnittingElementLoop kel = l as GA_KnittingElementLoop;
                    if (kel != null)
                    {
                        if (moreDesc != null && moreDesc.UMin <= tValueInWale && moreDesc.UMax >= tValueInWale)
                        {
                            // In an unchecked context the byte cast keeps only the low 8 bits of
                            // ZIndex.
                            kel.BaseLayer = (byte)moreDesc.ZIndex;
                        }
                        tValueInWale += 1;

                        // Advances past ranges that end before the new position; once the list
                        // runs out, overlap and moreDesc become null and no more layers are set
                        // for this wale.
                        while (count < overlaps.Count)
                        {
                            if (overlap == null)
                            {
                                break;
                            }
                            moreDesc = overlap.RangeOfPolygon(polygonIndex);
                            if (moreDesc.UMax >= tValueInWale)
                            {
                                break;
                            }
                            count++;
                            if (count == overlaps.Count)
                            {
                                overlap = null;
                                moreDesc = null;
                                break;
                            }
                            overlap = overlaps[count];
                            moreDesc = overlap.RangeOfPolygon(polygonIndex);
                        }
                    }
                    if (moreDesc != null && moreDesc.UMin <= tValueInWale && moreDesc.UMax >= tValueInWale)
                    {
                        l.HeadLayer = moreDesc.ZIndex;
                    }

                    // The last element of the wale ends the walk, and the next wale takes the next
                    // polygon index.
                    if (!IsEndOfWale(l))
                    {
                        l = l.UpperNeighbor;
                    }
                    else
                    {
                        polygonIndex += 1;
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Incremental form of AssignZValues. A wale with no element in row fromRow or later is
        /// skipped without using a polygon index, matching CreateFloatPolygonsIncremental.
        /// Otherwise the walk starts at the first element at or after fromRow, with tValueInWale
        /// reset to 0, and goes on to the end of the wale.
        /// </summary>
        private void AssignZValuesIncremental(int fromRow, int toRow)
        {
            int polygonIndex = 1;
            foreach (GA_KnittingElementLoopTuckFloat kell in startsOfWales)
            {
                GA_KnittingElementLoopTuckFloat l = kell;
                bool calc = false;

                while (true)
                {
                    // Looks for the first element at or after fromRow; a wale that ends before it
                    // leaves calc false.
                    if (l.KnitRow >= fromRow)
                    {
                        calc = true;
                        break;
                    }
                    if (this.IsEndOfWale(l))
                    {
                        break;
                    }
                    l = l.UpperNeighbor;
                }

                if (calc)
                {
                    float tValueInWale = 0;

                    // From here on, the pointer walk is the same as in AssignZValues.
                    List<OverlapRelationDescriptor> overlaps = this.OverlapGraph.Edges[polygonIndex].Overlaps;

                    OverlapRelationDescriptor overlap = null;
                    OverlapRangeDescriptor moreDesc = null;
                    int count = 0;
                    if (count < overlaps.Count)
                    {
                        overlap = overlaps[count];
                    }
                    while (overlap != null && (moreDesc = overlap.RangeOfPolygon(polygonIndex)).UMax < tValueInWale)
                    {
                        count++;
                        if (count == overlaps.Count)
                        {
                            overlap = null;
                            moreDesc = null;
                            break;
                        }
                        overlap = overlaps[count];
                    }
                    while (true)
                    {
                        GA_KnittingElementLoop kel = l as GA_KnittingElementLoop;
                        if (kel != null)
                        {
                            if (moreDesc != null && moreDesc.UMin <= tValueInWale && moreDesc.UMax >= tValueInWale)
                            {
                                kel.BaseLayer = (byte)moreDesc.ZIndex;
                            }
                            tValueInWale += 1;

                            while (count < overlaps.Count)
                            {
                                if (overlap == null)
                                {
                                    break;
                                }
                                moreDesc = overlap.RangeOfPolygon(polygonIndex);
                                if (moreDesc.UMax >= tValueInWale)
                                {
                                    break;
                                }
                                count++;
                                if (count == overlaps.Count)
                                {
                                    overlap = null;
                                    moreDesc = null;
                                    break;
                                }
                                overlap = overlaps[count];
                                moreDesc = overlap.RangeOfPolygon(polygonIndex);
                            }
                        }
                        if (moreDesc != null && moreDesc.UMin <= tValueInWale && moreDesc.UMax >= tValueInWale)
                        {
                            l.HeadLayer = moreDesc.ZIndex;
                        }

                        if (!this.IsEndOfWale(l))
                        {
                            l = l.UpperNeighbor;
                        }
                        else
                        {
                            polygonIndex += 1;
                            break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// For each element whose left float line has a nonzero index, builds the line's ZInfoTable
        /// from its relations that are not Unkonwn, in sorted order. Each entry gets its range's
        /// ZIndex and a UValue halfway between the previous range's UMax and this range's UMin; the
        /// first entry uses its UMin. A closing entry gets the last UMax and a default ZIndex.
        /// Example: [0.1, 0.3] at 1 and [0.5, 0.7] at 3 give (0.1, 1), (0.4, 3), (0.7, default).
        /// </summary>
        private void AssignZValuesForFloats()
        {
            foreach (GA_KnittingElementLoopTuckFloat kell in conv.AllKEs())
            {
                if (kell != null && kell.LeftNeighbor != null)
                {
                    bool calc = true;
                    if (kell.LeftFloatLine == null)
                    {
                        calc = false;
                    }
                    else if (kell.LeftFloatLine.LineIndex == 0)
                    {
                        calc = false;
                    }

                    if (calc)
                    {
                        // LineEdges is indexed by the positive line index, while the line's ranges
                        // carry the negated index.
                        PolygonOverlapDescriptor desc = this.OverlapGraph.LineEdges[kell.LeftFloatLine.LineIndex];
                        int count = desc.Overlaps.Count;
                        int validOverwraps = 0;
                        for (int i = 0; i < count; i++)
                        {
                            if (desc.Overlaps[i].Relation != OverlapRelationDescriptor.RelationKind.Unkonwn)
                            {
                                validOverwraps++;
                            }
                        }
                        if (validOverwraps > 0)
                        {
                            // One entry per decided relation plus the closing entry.
                            kell.LeftFloatLine.ZInfoTable = new GA_GridLine.ZInfo[validOverwraps + 1];
                            int ziTableIndex = 0;
                            OverlapRelationDescriptor oldOverlapDesc = null;
                            for (int i = 0; i < desc.Overlaps.Count; i++)
                            {
                                OverlapRelationDescriptor overlapDesc = desc.Overlaps[i];
                                if (overlapDesc.Relation != OverlapRelationDescriptor.RelationKind.Unkonwn)
                                {
                                    OverlapRangeDescriptor range1 = overlapDesc.RangeOfPolygon(-kell.LeftFloatLine.LineIndex);

                                    float uValue;
                                    if (oldOverlapDesc != null)
                                    {
                                        OverlapRangeDescriptor range2 = oldOverlapDesc.RangeOfPolygon(-kell.LeftFloatLine.LineIndex);
                                        uValue = (range1.UMin + range2.UMax) / 2.0f;
                                    }
                                    else
                                    {
                                        uValue = range1.UMin;
                                    }
                                    oldOverlapDesc = overlapDesc;
                                    kell.LeftFloatLine.ZInfoTable[ziTableIndex].UValue = uValue;
                                    kell.LeftFloatLine.ZInfoTable[ziTableIndex].ZIndex = range1.ZIndex;
                                    ziTableIndex += 1;
                                }
                            }
                            // oldOverlapDesc is set here, because validOverwraps above 0 means at
                            // least one entry was written.
                            kell.LeftFloatLine.ZInfoTable[validOverwraps].UValue = oldOverlapDesc.RangeOfPolygon(-kell.LeftFloatLine.LineIndex).UMax;
                        }

                    }
                }
            }
        }
        /// <summary>
        /// Turns each connected component of each polygon pair into one relation. For every vertex
        /// of the component, it finds the nearest point on each side: on the wale's centre polyline
        /// for a positive index, or on the float line segment for a negative one. The smallest and
        /// largest returned positions per side become the two ranges.
        /// </summary>
        private void CreateOverlapRelations(Dictionary<long, List<CalculateConnectedComponents<long>.ConnectetComponent>> overlapComponents)
        {
            int index1;
            int index2;

            float xMin;
            float xMax;

            float yMin;
            float yMax;

            float xMinOwn = 0f;
            float xMinOther = 0f;
            FloatVector2d nearestPoint = new FloatVector2d();

            foreach (KeyValuePair<long, List<CalculateConnectedComponents<long>.ConnectetComponent>> kv in overlapComponents)
            {
                long t = kv.Key;
                // The arithmetic shift restores a negative upper index, and the int cast of the
                // lower half restores a negative lower one. For example, the key packed from 3 and
                // -2 is 0x00000003FFFFFFFE, giving 3 and -2.
                index1 = (int)(t >> 32);
                index2 = (int)(t & 0xffffffff);

                foreach (CalculateConnectedComponents<long>.ConnectetComponent cc in kv.Value)
                {

                    // A component with no vertices leaves the ranges at float.MaxValue to
                    // float.MinValue.
                    xMin = float.MaxValue;
                    yMin = float.MaxValue;
                    xMax = float.MinValue;
                    yMax = float.MinValue;

                    foreach (FloatVector2d v in cc.Vectors)
                    {
                        if (index1 > 0)
                        {
                            Phx.Infrastructure.Algorithms.FloatLines.Basic.FindNearestPointOnPolyline(this.CenterOfWale[index1],
                                                                                                      v,
                                                                                                      out nearestPoint,
                                                                                                      out xMinOwn);
                        }
                        else
                        {
                            int ind = (-index1);
                            // Line k is stored at LineSegments[k - 1].
                            TaggedSegment seg = this.LineSegments[ind - 1];
                            Phx.Infrastructure.Algorithms.FloatLines.Basic.FindNearestPointOnPolyline(new List<FloatVector2d>(2) { seg.Start, seg.End },
                                                                                                      v,
                                                                                                      out nearestPoint,
                                                                                                      out xMinOwn);
                        }
                        if (index2 > 0)
                        {
                            Phx.Infrastructure.Algorithms.FloatLines.Basic.FindNearestPointOnPolyline(this.CenterOfWale[index2],
                                                                                                      v,
                                                                                                      out nearestPoint,
                                                                                                      out xMinOther);
                        }
                        else
                        {
                            int ind = (-index2);
                            TaggedSegment seg = this.LineSegments[ind - 1];
                            Phx.Infrastructure.Algorithms.FloatLines.Basic.FindNearestPointOnPolyline(new List<FloatVector2d>(2) { seg.Start, seg.End },
                                                                                                      v,
                                                                                                      out nearestPoint,
                                                                                                      out xMinOther);
                        }
                        // xMin and xMax collect positions on the index1 side, yMin and yMax on the
                        // index2 side.
                        xMin = Math.Min(xMin, xMinOwn);
                        xMax = Math.Max(xMax, xMinOwn);

                        yMin = Math.Min(yMin, xMinOther);
                        yMax = Math.Max(yMax, xMinOther);
                    }
                    OverlapRangeDescriptor ownRange = new OverlapRangeDescriptor(index1, xMin, xMax);
                    OverlapRangeDescriptor otherRange = new OverlapRangeDescriptor(index2, yMin, yMax);
                    OverlapRelationDescriptor desc = new OverlapRelationDescriptor(ownRange, otherRange, kv);
                    this.OverlapGraph.AddRelation(desc);
                }
            }
        }
        /// <summary>
        /// Creates the outline segments of every wale polygon, tagged with the polygon index,
        /// and collects the center points of the wales.
        /// </summary>
        private int CreateFloatPolygons(float w)
        {
            // Offset subtracted from both base points, moving the first edge 0.1 lower in y.
            FloatVector2d tangente = new FloatVector2d(0, 0.1f);

            // Polygon indices begin with 1
            int polygonIndex = 1;
            // For each wale start, builds a closed outline. It starts with a base edge between the
            // first element's base points, or its head points when it is not a loop. Each element
            // up the wale adds one left and one right side segment, and a top edge closes the last
            // head points. The centres of the base edge and of each loop head go to CenterOfWale,
            // and IndexInWale is renumbered from 0 over loops only. Each element gets this polygon
            // index. Returns one past the last index used.
            foreach (GA_KnittingElementLoopTuckFloat kell in this.startsOfWales)
            {
                List<FloatVector2d> centerList = new List<FloatVector2d>();
                waleForPolygonIndex[polygonIndex] = kell;
                int indexInWale = 0;
                GA_KnittingElementLoopTuckFloat curKell = kell;

                FloatVector2d lastLeft;
                FloatVector2d lastRight;
                GA_KnittingElementLoop loop = curKell as GA_KnittingElementLoop;
                if (loop != null)
                {
                    loop.GetBaseControlPoints(out lastLeft, out lastRight);
                }
                else
                {
                    curKell.GetHeadControlPoints(out lastLeft, out lastRight);
                }

                lastLeft -= tangente;
                lastRight -= tangente;
                TaggedSegment edgeSeg = new TaggedSegment(lastLeft, lastRight, (long)polygonIndex);
                this.PolygonSegments.Add(edgeSeg);
                // The centre of the shifted base edge is the first centre point.
                centerList.Add((lastLeft + lastRight) / 2);

                while (true)
                {
                    FloatVector2d currentLeft;
                    FloatVector2d currentRight;
                    curKell.GetHeadControlPoints(out currentLeft, out currentRight);

                    edgeSeg = new TaggedSegment(lastLeft, currentLeft, (long)polygonIndex);
                    this.PolygonSegments.Add(edgeSeg);
                    edgeSeg = new TaggedSegment(lastRight, currentRight, (long)polygonIndex);
                    this.PolygonSegments.Add(edgeSeg);

                    lastLeft = currentLeft;
                    lastRight = currentRight;
                    GA_KnittingElementLoop kel = curKell as GA_KnittingElementLoop;
                    if (kel != null)
                    {
                        centerList.Add((lastLeft + lastRight) / 2);
                        kel.IndexInWale = indexInWale;
                        indexInWale += 1;
                    }

                    curKell.PolygonIndex = polygonIndex;
                    if (IsEndOfWale(curKell))
                    {
                        break;
                    }
                    // Tucks below any loop but the wale's start that still have PolygonIndex -1
                    // take this polygon's index. The end check comes first, so tucks below the
                    // wale's last element are left as they are.
                    if (curKell != kell && kel != null)
                    {
                        foreach (GA_KnittingElementLoopTuckFloat ele in kel.LowerNeighbors)
                        {
                            GA_KnittingElementTuck tuck = ele as GA_KnittingElementTuck;
                            if (tuck != null && tuck.PolygonIndex == -1)
                            {
                                tuck.PolygonIndex = polygonIndex;
                            }
                        }
                    }
                    curKell = curKell.UpperNeighbor;
                }
                // Closing edge across the last head points.
                edgeSeg = new TaggedSegment(lastLeft, lastRight, (long)polygonIndex);
                this.PolygonSegments.Add(edgeSeg);
                CenterOfWale[polygonIndex] = centerList;

                polygonIndex++;
            }
            return polygonIndex;
        }
        /// <summary>
        /// Incremental form of CreateFloatPolygons: a wale with no element in row fromRow or later
        /// gets no polygon and no index. The outline starts at the first element at or after
        /// fromRow. It stops after the element that ends the wale or lies in row toRow + 1 or
        /// later, so one row beyond toRow is included.
        /// </summary>
        private int CreateFloatPolygonsIncremental(float w, int fromRow, int toRow)
        {
            FloatVector2d tangente = new FloatVector2d(0, 0.1f);

            // Polygon indices begin with 1
            int polygonIndex = 1;
            foreach (GA_KnittingElementLoopTuckFloat kell in this.startsOfWales)
            {
                GA_KnittingElementLoopTuckFloat l = kell;
                bool calc = false;

                while (true)
                {
                    if (l.KnitRow >= fromRow)
                    {
                        calc = true;
                        break;
                    }
                    if (this.IsEndOfWale(l))
                    {
                        break;
                    }
                    l = l.UpperNeighbor;
                }

                if (calc)
                {
                    List<FloatVector2d> centerList = new List<FloatVector2d>();
                    waleForPolygonIndex[polygonIndex] = l;
                    int indexInWale = 0;
                    GA_KnittingElementLoopTuckFloat curKell = l;

                    FloatVector2d lastLeft;
                    FloatVector2d lastRight;
                    GA_KnittingElementLoop loop = curKell as GA_KnittingElementLoop;
                    if (loop != null)
                    {
                        loop.GetBaseControlPoints(out lastLeft, out lastRight);
                    }
                    else
                    {
                        curKell.GetHeadControlPoints(out lastLeft, out lastRight);
                    }

                    lastLeft -= tangente;
                    lastRight -= tangente;
                    TaggedSegment edgeSeg = new TaggedSegment(lastLeft, lastRight, (long)polygonIndex);
                    this.PolygonSegments.Add(edgeSeg);
                    centerList.Add((lastLeft + lastRight) / 2);

                    while (true)
                    {
                        FloatVector2d currentLeft;
                        FloatVector2d currentRight;
                        curKell.GetHeadControlPoints(out currentLeft, out currentRight);

                        edgeSeg = new TaggedSegment(lastLeft, currentLeft, (long)polygonIndex);
                        this.PolygonSegments.Add(edgeSeg);
                        edgeSeg = new TaggedSegment(lastRight, currentRight, (long)polygonIndex);
                        this.PolygonSegments.Add(edgeSeg);

                        lastLeft = currentLeft;
                        lastRight = currentRight;
                        GA_KnittingElementLoop kel = curKell as GA_KnittingElementLoop;
                        if (kel != null)
                        {
                            centerList.Add((lastLeft + lastRight) / 2);
                            kel.IndexInWale = indexInWale;
                            indexInWale += 1;
                        }

                        curKell.PolygonIndex = polygonIndex;
                        if (IsEndOfWale(curKell) || curKell.KnitRow >= toRow + 1)
                        {
                            break;
                        }
                        // kell is the wale's own start, not l, so the first element of this
                        // outline can also pass its index to tucks when it is not the start.
                        if (curKell != kell && kel != null)
                        {
                            foreach (GA_KnittingElementLoopTuckFloat ele in kel.LowerNeighbors)
                            {
                                GA_KnittingElementTuck tuck = ele as GA_KnittingElementTuck;
                                if (tuck != null && tuck.PolygonIndex == -1)
                                {
                                    tuck.PolygonIndex = polygonIndex;
                                }
                            }
                        }
                        curKell = curKell.UpperNeighbor;
                    }
                    edgeSeg = new TaggedSegment(lastLeft, lastRight, (long)polygonIndex);
                    this.PolygonSegments.Add(edgeSeg);
                    CenterOfWale[polygonIndex] = centerList;

                    polygonIndex++;
                }
            }
            return polygonIndex;
        }
        /// <summary>
        /// Resets the line index of the floats and fills the lookup from line index to knitting element.
        /// </summary>
        private int CreateFloatLines(float w)
        {
            // For every element with a left neighbour, clears the float line index to 0 unless two
            // things hold: the left neighbour's right neighbour is another element, and the
            // neighbour's float end point has a Y no greater than this one's. Afterwards,
            // keForLineIndex maps every remaining nonzero index to its element.
            int lineIndex = 1;
            foreach (GA_KnittingElementLoopTuckFloat kell in conv.AllKEs())
            {
                if (kell != null && kell.LeftNeighbor != null)
                {
                    bool hasMoreNeighbors = true;
                    FloatVector2d upper = kell.GetFloatEndpoint();
                    FloatVector2d lower = kell.LeftNeighbor.GetFloatEndpoint();
                    if (kell.LeftNeighbor.RightNeighbor != kell)
                    {
                        // Mutual neighbours always keep hasMoreNeighbors true.
                        if (lower.Y <= upper.Y)
                        {
                            hasMoreNeighbors = false;
                        }
                    }

                    if (hasMoreNeighbors)
                    {
                        if (kell.LeftFloatLine != null && kell.LeftFloatLine.LineIndex != 0)
                        {
                            kell.LeftFloatLine.LineIndex = 0;
                        }
                    }

                }
            }
            this.keForLineIndex = new GA_KnittingElementLoopTuckFloat[lineIndex + 1];
            foreach (GA_KnittingElementLoopTuckFloat kell in conv.AllKEs())
            {
                if (kell != null && kell.LeftFloatLine != null)
                {
                    if (kell.LeftFloatLine.LineIndex != 0)
                    {
                        this.keForLineIndex[kell.LeftFloatLine.LineIndex] = kell;
                    }
                }
            }
            return lineIndex;
        }
        /// <summary>
        /// A float line gets a new index and a segment in LineSegments only when all of these hold:
        /// its element and the left neighbour lie in rows fromRow to toRow, the line exists and has
        /// intersections, and the Y test of CreateFloatLines does not hold. Lines for which the Y
        /// test holds keep their old index; all others are set to 0. Indices are handed out from 1
        /// in AllKEs order, and the return value is one past the last.
        /// </summary>
        private int CreateFloatLinesIncremental(float w, int fromRow, int toRow)
        {
            int lineIndex = 1;
            foreach (GA_KnittingElementLoopTuckFloat kell in conv.AllKEs())
            {
                if (kell != null && kell.LeftNeighbor != null)
                {
                    bool hasMoreNeighbors = true;
                    bool setZero = true;
                    if (kell.KnitRow < fromRow || kell.KnitRow > toRow)
                    {
                        hasMoreNeighbors = false;
                    }
                    if (kell.LeftNeighbor.KnitRow < fromRow || kell.LeftNeighbor.KnitRow > toRow)
                    {
                        hasMoreNeighbors = false;
                    }
                    FloatVector2d upper = kell.GetFloatEndpoint();
                    FloatVector2d lower = kell.LeftNeighbor.GetFloatEndpoint();
                    if (kell.LeftNeighbor.RightNeighbor != kell)
                    {
                        if (lower.Y <= upper.Y)
                        {
                            hasMoreNeighbors = false;
                            setZero = false;
                        }
                    }
                    if (kell.LeftFloatLine == null)
                    {
                        hasMoreNeighbors = false;
                    }
                    else if (kell.LeftFloatLine.Intersections.Count == 0)
                    {
                        hasMoreNeighbors = false;
                    }
                    if (hasMoreNeighbors)
                    {
                        FloatVector2d l1;
                        FloatVector2d l2;
                        kell.GetFloatEndpoints(out l1, out l2);

                        FloatVector2d e1;
                        FloatVector2d e2;
                        kell.LeftNeighbor.GetFloatEndpoints(out e1, out e2);
                        FloatVector2d e3;
                        // The segment runs from this element's first float end point to the
                        // neighbour's second one when the two are mutual neighbours, otherwise to
                        // the neighbour's first.
                        if (kell.LeftNeighbor.RightNeighbor == kell)
                        {
                            e3 = e2;
                        }
                        else
                        {
                            e3 = e1;
                        }
                        // The negated tag keeps line segments apart from the positive polygon
                        // tags.
                        TaggedSegment seg = new TaggedSegment(l1, e3, (long)-lineIndex);
                        this.LineSegments.Add(seg);
                        kell.LeftFloatLine.LineIndex = lineIndex;
                        lineIndex += 1;
                    }
                    else if (setZero)
                    {
                        if (kell.LeftFloatLine != null && kell.LeftFloatLine.LineIndex != 0)
                        {
                            kell.LeftFloatLine.LineIndex = 0;
                        }
                    }

                }
            }
            this.keForLineIndex = new GA_KnittingElementLoopTuckFloat[lineIndex + 1];
            foreach (GA_KnittingElementLoopTuckFloat kell in conv.AllKEs())
            {
                if (kell != null && kell.LeftFloatLine != null)
                {
                    if (kell.LeftFloatLine.LineIndex != 0)
                    {
                        this.keForLineIndex[kell.LeftFloatLine.LineIndex] = kell;
                    }
                }
            }
            return lineIndex;
        }
        /// <summary>
        /// Maps overlap segments from the grid back to float coordinates. The grid swaps the axes,
        /// so grid Y gives x and grid X gives y. Example: with xMin 10 and xMax 74 the factor is 64
        /// / 32768, and grid Y 16384 maps back to x = 42. The tag puts Polygon1 in the upper 32
        /// bits and Polygon2 in the lower 32 bits; the cast through uint keeps a negative Polygon2
        /// from filling the upper half.
        /// </summary>
        private void CreateUnscaledOverlaps(IntPolygons.PolygonOverlapSegmentList overlaps)
        {
            float xFactor = (xMax - xMin) / GA_Overlaps.MaxValue;
            float yFactor = (yMax - yMin) / GA_Overlaps.MaxValue;
            this.OverlapSegments = new TaggedSegments();
            foreach (IntPolygons.PolygonOverlapSegment overlap in overlaps)
            {
                FloatVector2d start = new FloatVector2d((float)(float)overlap.Y1 * xFactor + xMin, (float)(float)overlap.X1 * yFactor + yMin);
                FloatVector2d end = new FloatVector2d((float)(float)overlap.Y2 * xFactor + xMin, (float)(float)overlap.X2 * yFactor + yMin);
                TaggedSegment tagged = new TaggedSegment(start, end, ((long)overlap.Polygon1 << 32) | (uint)overlap.Polygon2);
                this.OverlapSegments.Add(tagged);
            }
        }
        /// <summary>
        /// Scales all segments onto a grid from 0 to MaxValue with the axes swapped, taking grid X
        /// from y and grid Y from x. The bounding box comes from PolygonSegments only, so line
        /// segments reaching beyond it land outside that range. Example: x from 10 to 74 gives
        /// xFactor 32768 / 64 = 512, so x = 42 becomes grid Y 16384. The int cast drops any
        /// fraction toward zero.
        /// </summary>
        private void CreateScaledIntPolygons(TaggedSegments polygonSegments, TaggedSegments lineSegments, out IntPolygons.PolygonSegmentList intSegments)
        {
            xMin = float.MaxValue;
            yMin = float.MaxValue;
            xMax = float.MinValue;
            yMax = float.MinValue;

            foreach (TaggedSegment tSeg in polygonSegments)
            {
                xMin = Math.Min(xMin, tSeg.X1);
                yMin = Math.Min(yMin, tSeg.Y1);
                xMax = Math.Max(xMax, tSeg.X1);
                yMax = Math.Max(yMax, tSeg.Y1);

                xMin = Math.Min(xMin, tSeg.X2);
                yMin = Math.Min(yMin, tSeg.Y2);
                xMax = Math.Max(xMax, tSeg.X2);
                yMax = Math.Max(yMax, tSeg.Y2);
            }
            float xFactor = MaxValue / (xMax - xMin);
            float yFactor = MaxValue / (yMax - yMin);

            int maxId = 0;
            intSegments = new IntPolygons.PolygonSegmentList();
            foreach (TaggedSegment tSeg in polygonSegments)
            {
                IntVector2d p = new IntVector2d((int)((tSeg.Y1 - yMin) * yFactor), (int)((tSeg.X1 - xMin) * xFactor));
                IntVector2d q = new IntVector2d((int)((tSeg.Y2 - yMin) * yFactor), (int)((tSeg.X2 - xMin) * xFactor));
                // The lower 32 bits of the tag are passed on as an int: a tag of -3 becomes
                // 0xFFFFFFFD through uint and -3 again as int, so line tags stay negative. maxId
                // is one counter shared by the segments of both loops.
                IntPolygons.PolygonSegment seg = new IntPolygons.PolygonSegment(p, q, ref maxId, (int)((uint)tSeg.Tag), 0f, 0f);
                intSegments.Add(seg);
            }

            foreach (TaggedSegment tSeg in lineSegments)
            {
                IntVector2d p = new IntVector2d((int)((tSeg.Y1 - yMin) * yFactor), (int)((tSeg.X1 - xMin) * xFactor));
                IntVector2d q = new IntVector2d((int)((tSeg.Y2 - yMin) * yFactor), (int)((tSeg.X2 - xMin) * xFactor));
                IntPolygons.PolygonSegment seg = new IntPolygons.PolygonSegment(p, q, ref maxId, (int)((uint)tSeg.Tag), 0f, 0f);
                intSegments.Add(seg);
            }
        }
        /// <summary>
        /// Fills intLineSegments from waleOverlaps, which FindWaleLines must have created.
        /// </summary>
        public void CreateWaleLines(GA_ProgressMonitor monitor)
        {
            this.waleOverlaps.CreateWaleLines(out this.intLineSegments, monitor);
        }
        /// <summary>
        /// True, if the element is a loop and the number of loops among its predecessors is not exactly one.
        /// </summary>
        private bool IsStartOfWale(GA_KnittingElementLoopTuckFloat ke)
        {
            // Examples: lower neighbours loop and tuck give a count of 1, so the element is not a
            // start; no lower neighbours, or two loops, make it a start. A null or non-loop
            // element is never a start.
            bool rc = false;
            GA_KnittingElementLoop current = ke as GA_KnittingElementLoop;
            if (current != null)
            {
                int count = 0;
                foreach (GA_KnittingElementLoopTuckFloat kell in current.LowerNeighbors)
                {
                    if (kell is GA_KnittingElementLoop)
                    {
                        count++;
                    }
                }

                if (count != 1)
                {
                    rc = true;
                }
            }
            return rc;
        }
        /// <summary>
        /// True, if there is no successor or the successor has more than one loop as predecessor.
        /// </summary>
        private bool IsEndOfWale(GA_KnittingElementLoopTuckFloat ke)
        {
            // The upper neighbour is read as a loop without a null check, so when present it must
            // be a GA_KnittingElementLoop. Example: an upper neighbour with two loops among its
            // lower neighbours ends the wale below it, while one loop plus tucks does not.
            bool rc = false;
            if (ke.UpperNeighbor == null)
            {
                rc = true;
            }
            else
            {
                GA_KnittingElementLoop kel = ke.UpperNeighbor as GA_KnittingElementLoop;
                int count = 0;
                foreach (GA_KnittingElementLoopTuckFloat kell in kel.LowerNeighbors)
                {
                    if (kell is GA_KnittingElementLoop)
                    {
                        count++;
                    }
                }
                if (count > 1)
                {
                    rc = true;
                }
            }
            return rc;
        }
        /// <summary>
        /// For every loop, turns each intersection on its grid line into an order between the
        /// loop's polygon and the other line's polygon or float line. It then sets head-base and
        /// side-by-side orders for loops that start a wale over several lower neighbours. It only
        /// sets Relation on existing relations from CreateOverlapRelations and never creates new
        /// ones.
        /// </summary>
        private void SetRelations()
        {
            foreach (GA_KnittingElementLoopTuckFloat kell in conv.AllKEs())
            {
                if (kell != null)
                {
                    GA_KnittingElementLoop kel = kell as GA_KnittingElementLoop;
                    if (kel != null)
                    {
                        int poly1 = kel.PolygonIndex;
                        GA_GridLine ownLine = kel.Line;
                        foreach (GA_Intersection interd in ownLine.Intersections)
                        {
                            GA_GridLine otherLine = null;
                            bool otherIsTop = false;
                            float otherCoord = 0f;
                            float ownCoord = 0f;
                            // Whichever side ownLine is found on, the other side's line and values
                            // are taken; the top flag is negated for the second side so that it
                            // always refers to otherLine.
                            if (interd.L1 == ownLine)
                            {
                                otherLine = interd.L2;
                                otherIsTop = interd.L2IsTop;
                                otherCoord = interd.U2;
                                ownCoord = interd.U1;
                            }
                            else if (interd.L2 == ownLine)
                            {
                                otherLine = interd.L1;
                                otherIsTop = !interd.L2IsTop;
                                otherCoord = interd.U1;
                                ownCoord = interd.U2;
                            }
                            else
                            {
                                Debugger.Break();
                            }

                            // The other side is the loop's polygon index or, for a float line, its
                            // negated line index.
                            int poly2 = 0;
                            if (otherLine.Loop != null)
                            {
                                poly2 = otherLine.Loop.PolygonIndex;
                            }
                            else
                            {
                                poly2 = -otherLine.LineIndex;
                            }

                            // A pair of wales is handled only from the side with the larger index,
                            // and pairs of a wale with a float line always pass. Example: poly1 5
                            // with poly2 3 passes, poly1 3 with poly2 5 does not.
                            if (poly2 < poly1 || ((poly2 < 0 && poly1 > 0) || (poly2 > 0 && poly1 < 0)))
                            {
                                // Both branches end with otherLine's polygon on top when
                                // otherIsTop holds, and with this loop's polygon on top otherwise.
                                // A loop contributes its IndexInWale as the position; a float line
                                // contributes the value read from the intersection.
                                if (otherIsTop)
                                {
                                    float indexInWaleOther = -1;
                                    float indexInWaleOwn = -1;
                                    if (otherLine.Loop != null)
                                    {
                                        indexInWaleOther = otherLine.Loop.IndexInWale;
                                    }
                                    else
                                    {
                                        indexInWaleOther = otherCoord;
                                    }

                                    if (kel != null)
                                    {
                                        indexInWaleOwn = kel.IndexInWale;
                                    }
                                    else
                                    {
                                        indexInWaleOwn = ownCoord;
                                    }
                                    CreateIntersectionRelation(poly2, indexInWaleOther, poly1, indexInWaleOwn);
                                }
                                else
                                {
                                    float indexInWaleOwn = -1;
                                    float indexInWaleOther = -1;
                                    if (otherLine.Loop != null)
                                    {
                                        indexInWaleOwn = otherLine.Loop.IndexInWale;
                                    }
                                    else
                                    {
                                        indexInWaleOwn = otherCoord;
                                    }

                                    if (kel != null)
                                    {
                                        indexInWaleOther = kel.IndexInWale;
                                    }
                                    else
                                    {
                                        indexInWaleOther = ownCoord;
                                    }
                                    CreateIntersectionRelation(poly1, indexInWaleOther, poly2, indexInWaleOwn);
                                }
                            }
                        }
                        // A loop that starts a wale over several lower neighbours. Each lower
                        // polygon gets a head-base relation with it, and of each pair of lower
                        // neighbours, the later one in the list is set on top of the earlier.
                        // Neighbours with a polygon index of 0 or less are left out.
                        if (kel.LowerNeighbors.Count() > 1 && this.IsStartOfWale(kell))
                        {
                            for (int i = 0; i < kel.LowerNeighbors.Count(); i++)
                            {
                                int poly2 = kel.LowerNeighbors[i].PolygonIndex;
                                int indexInWale2 = -1;
                                GA_KnittingElementLoop kell2 = kel.LowerNeighbors[i] as GA_KnittingElementLoop;
                                if (kell2 != null)
                                {
                                    indexInWale2 = kell2.IndexInWale;
                                }
                                if (poly1 > 0 && poly2 > 0)
                                {
                                    CreateRelationHeadBase(poly1, kel.Typ == GA_KnittingElement.KnittingElementType.RechteMasche,
                                                           poly2);
                                }
                                for (int j = i + 1; j < kel.LowerNeighbors.Count(); j++)
                                {
                                    int poly3 = kel.LowerNeighbors[j].PolygonIndex;
                                    int indexInWale3 = -1;
                                    GA_KnittingElementLoop kel3 = kel.LowerNeighbors[j] as GA_KnittingElementLoop;
                                    if (kel3 != null)
                                    {
                                        indexInWale3 = kel3.IndexInWale;
                                    }
                                    if (poly2 > 0 && poly3 > 0)
                                    {
                                        CreateRelationTwoInFrontOfOne(poly2, indexInWale2, poly3, indexInWale3);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Searches polygon1's list for the first relation that has polygon2 on its other side and
        /// whose ranges both cover the given positions; it marks polygon2's side as on top and
        /// stops. A wale range covers a position to within 1 (UMin at most p + 1 and UMax at least
        /// p - 1), while a float line range must contain it. Example: position 3 against [3.5, 5.5]
        /// matches, since 3.5 &lt;= 4 and 5.5 &gt;= 2. Relations that do not match are left as they
        /// are.
        /// </summary>
        private void CreateRelationTwoInFrontOfOne(int polygon1, float indexInWale1, int polygon2, float indexInWale2)
        {
            List<OverlapRelationDescriptor> polygonSegments;
            if (polygon1 > 0)
            {
                polygonSegments = this.OverlapGraph.Edges[polygon1].Overlaps;
            }
            else
            {
                polygonSegments = this.OverlapGraph.LineEdges[-polygon1].Overlaps;
            }
            foreach (OverlapRelationDescriptor seg in polygonSegments)
            {
                if (seg.Range1.Polygon == polygon2)
                {
                    bool r2inRange;
                    bool r1inRange;
                    if (polygon1 > 0)
                    {
                        r2inRange = seg.Range2.UMin <= (indexInWale1 + 1) && seg.Range2.UMax >= (indexInWale1 - 1);
                    }
                    else
                    {
                        r2inRange = seg.Range2.UMin <= (indexInWale1) && seg.Range2.UMax >= (indexInWale1);
                    }
                    if (polygon2 > 0)
                    {
                        r1inRange = seg.Range1.UMin <= (indexInWale2 + 1) && seg.Range1.UMax >= (indexInWale2 - 1);
                    }
                    else
                    {
                        r1inRange = seg.Range1.UMin <= (indexInWale2) && seg.Range1.UMax >= (indexInWale2);
                    }

                    if (r1inRange && r2inRange)
                    {
                        seg.Relation = OverlapRelationDescriptor.RelationKind.Range1IsTop;
                        return;
                    }

                    continue;
                }
                if (seg.Range2.Polygon == polygon2)
                {
                    bool r1inRange;
                    bool r2inRange;

                    if (polygon1 > 0)
                    {
                        r1inRange = seg.Range1.UMin <= (indexInWale1 + 1) && seg.Range1.UMax >= (indexInWale1 - 1);
                    }
                    else
                    {
                        r1inRange = seg.Range1.UMin <= (indexInWale1) && seg.Range1.UMax >= (indexInWale1);
                    }
                    if (polygon2 > 0)
                    {
                        r2inRange = seg.Range2.UMin <= (indexInWale2 + 1) && seg.Range2.UMax >= (indexInWale2 - 1);
                    }
                    else
                    {
                        r2inRange = seg.Range2.UMin <= (indexInWale2) && seg.Range2.UMax >= (indexInWale2);
                    }

                    if (r2inRange && r1inRange)
                    {
                        seg.Relation = OverlapRelationDescriptor.RelationKind.Range2IsTop;
                        return;
                    }
                    continue;
                }


            }
        }
        /// <summary>
        /// Marks every relation in upperPolygon's list that has polygon1 on one side, without any
        /// range test, with polygon1 as the base. By the mapping in CalculateZOrder, the Right
        /// kinds put polygon1 below and the Left kinds put it above.
        /// </summary>
        private void CreateRelationHeadBase(int upperPolygon, bool isRightLoop, int polygon1)
        {
            List<OverlapRelationDescriptor> polygonSegments = this.OverlapGraph.Edges[upperPolygon].Overlaps;
            foreach (OverlapRelationDescriptor seg in polygonSegments)
            {
                if (seg.Range1.Polygon == polygon1)
                {
                    if (isRightLoop)
                    {
                        seg.Relation = OverlapRelationDescriptor.RelationKind.Range1IsBaseOfRange2Right;
                    }
                    else
                    {
                        seg.Relation = OverlapRelationDescriptor.RelationKind.Range1IsBaseOfRange2Left;
                    }
                    continue;
                }
                if (seg.Range2.Polygon == polygon1)
                {
                    if (isRightLoop)
                    {
                        seg.Relation = OverlapRelationDescriptor.RelationKind.Range2IsBaseOfRange1Right;
                    }
                    else
                    {
                        seg.Relation = OverlapRelationDescriptor.RelationKind.Range2IsBaseOfRange1Left;
                    }
                    continue;
                }

            }
        }
        private void CreateIntersectionRelation(int frontPolygon, float frontIndexInWale,
                                                int rearPolygon, float rearIndexInWale)
        {
            // Swaps the argument order so that frontPolygon is the side marked on top.
            CreateRelationTwoInFrontOfOne(rearPolygon, rearIndexInWale, frontPolygon, frontIndexInWale);
        }
        private void FindUndecidedOverlaps()
        {
            // Counts relations in the Edges lists that are still Unkonwn against all others; a
            // wale-wale relation is counted once for each list it is in.
            int decided = 0;
            int noDecidet = 0;
            foreach (PolygonOverlapDescriptor pod in this.OverlapGraph.Edges)
            {
                foreach (OverlapRelationDescriptor ord in pod.Overlaps)
                {
                    if (ord.Relation == OverlapRelationDescriptor.RelationKind.Unkonwn)
                    {
                        noDecidet++;
                    }
                    else
                    {
                        decided++;
                    }
                }
            }
        }
    }
}
