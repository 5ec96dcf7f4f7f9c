/*
 * Builds a square table of placement rules between yarn carrier areas. Cell (i, j) holds the
 * merged pairwise rule of area i towards area j together with distance statistics for that ordered
 * pair, and every area also keeps one merged single-area rule. BuildRestrictionMatrix walks each
 * single pattern row by row and tracks, per area, whether the carrier is inside or outside the
 * needle bed. It turns knit-in, knit-out, overlap, gap and side-border events into rules through
 * AddRestriction, which mirrors each pairwise rule into the opposite cell, and it checks them
 * against preset carrier positions with CheckRestriction. Later static passes add part, plating,
 * magazin, unused-area and alone-on-track rules, and GetScoreOfCombination rates a mapping between
 * two such tables.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Phx.Components.Technic.YarnAreaCalculator
{
    /// <summary>
    /// matrix( i, j ) contains the restrictions between yarn area i ond yarn area j.
    /// </summary>
    public class YarnCarrierAreaRestrictionMatrix
    {
        /// <summary>
        /// Number of areas given to the constructor. The table has this many rows and this many
        /// columns, and every AreaInfo row holds this many cells.
        /// </summary>
        public int GetSize()
        {
            return size;
        }

        internal string Dump()
        {
            // The header names the table size twice. For example, three areas give "Matrix 3x3".
            string result = "Matrix " + this.GetSize().ToString() + "x" + this.GetSize().ToString();
            if (AreaInfos.Length > 150)
                return result;


            foreach (YarnAreaRestrictions.BinaryRes res in Enum.GetValues(typeof(YarnAreaRestrictions.BinaryRes)))
            {
                string restrictionString = YarnAreaRestrictions.ToString(res);
            }

            for (int areaIndex = 0; areaIndex < AreaInfos.Length; ++areaIndex)
            {
                AreaInfo aInfo = AreaInfos[areaIndex];
                RestrictionNode[] binRes = aInfo.binaryRestrictions;
                string name = ColorFactory.GetNameForColorIndex(aInfo.color, null);
                string line = "\n" + String.Format("a{0:d3} {1:s} |", areaIndex, name);
                for (int i = 0; i < binRes.Length; ++i)
                {
                    RestrictionNode restrictionNode = binRes[i];
                    line += i.ToString() + ":" + YarnAreaRestrictions.ToString(restrictionNode.restriction) + "|";
                }
                line += aInfo.unaryRestriction.ToString() + "|";
            }

            return result;
        }

        /// <summary>
        /// Histogram of the inch gaps seen between one ordered pair of areas, with one counter per
        /// bucket of DistanceClasses. It also keeps the total count, the sum of the distances and
        /// the smallest needle distance seen. The number of empty buckets before the first filled
        /// one is computed lazily and cached until the next change.
        /// </summary>
        internal class DistanceCounts
        {
            /// <summary>
            /// Dump
            /// </summary>
            public override string ToString()
            {

                // Produces "(minNeedleDistance, total, leading empty buckets): c0, c1, ...". For
                // example, three gaps of 2.5 inch with a smallest needle gap of 4 print "(4, 3,
                // 2): 0, 0, 3, 0, 0, 0, 0, 0, 0". Reading NumLeadingZeros here may refresh the
                // cache as a side effect.
                string s = "(" + minNeedleDistance.ToString() + ", " + totalNumberOfDistances.ToString() + ", " + NumLeadingZeros + "): ";
                for (int i = 0; i < numberOfDistancesInClass.Length; i++)
                {
                    int p = numberOfDistancesInClass[i];
                    if (i == 0)
                        s += p.ToString();
                    else
                        s = s + ", " + p.ToString();
                }
                return s;
            }

            /// <summary>
            /// Bucket boundaries in inches. Bucket k covers [DistanceClasses[k],
            /// DistanceClasses[k+1]), so the ten boundaries make nine buckets, and the last one is
            /// [8.3, float.MaxValue). The values must stay sorted ascending for the binary search
            /// in AddDistance, and adding a boundary also adds a bucket.
            /// </summary>
            internal static readonly float[] DistanceClasses =
                { 0.0f, 1.0f, 2.0f, 3.0f, 4.0f, 5.0f, 6.0f,
                6.5f, 8.3f, float.MaxValue
            };

            /// <summary>
            /// One counter per bucket. Its length is DistanceClasses.Length - 1, which is nine, and
            /// AddCounts relies on both histograms having this same length.
            /// </summary>
            internal int[] numberOfDistancesInClass;
            /// <summary>
            /// False whenever the buckets changed after numZeroDistanceCounts was last computed.
            /// NumLeadingZeros uses it as its cache flag.
            /// </summary>
            internal bool dataValid;

            /// <summary>
            /// Zero distances at the beginning
            /// </summary>
            internal int numZeroDistanceCounts;
            /// <summary>
            /// Number of distances recorded, whether through AddDistance or merged in from another
            /// histogram by AddCounts.
            /// </summary>
            internal int totalNumberOfDistances;
            internal float sumOfDistances;

            /// <summary>
            /// Allocates the buckets and then resets everything through Clear. A new instance
            /// therefore starts with empty buckets and with minNeedleDistance at Int32.MaxValue.
            /// </summary>
            internal DistanceCounts()
            {
                numberOfDistancesInClass = new int[DistanceClasses.Length - 1];
                Clear();
            }

            /// <summary>
            /// Clears counts and sums and sets minNeedleDistance to Int32.MaxValue, so the first
            /// real needle distance becomes the minimum. numZeroDistanceCounts keeps its old value,
            /// but dataValid = false forces it to be recomputed on the next read.
            /// </summary>
            internal void Clear()
            {
                for (int i = 0; i < numberOfDistancesInClass.Length; i++)
                    numberOfDistancesInClass[i] = 0;
                sumOfDistances = 0;

                totalNumberOfDistances = 0;
                minNeedleDistance = Int32.MaxValue;
                dataValid = false;
            }

            /// <summary>
            /// Smallest needle gap recorded. Int32.MaxValue means none has been recorded yet.
            /// UpdateMinDistance and AddCounts can only lower it, and only Clear raises it again.
            /// </summary>
            internal int minNeedleDistance;

            /// <summary>
            /// Finds the bucket whose lower bound is the greatest boundary not above the distance.
            /// The search leaves a at the first boundary not below the distance, and an exact hit
            /// stops it there. Trace for 2.5: m=4 (4.0) sets b=3; m=1 sets a=2; m=2 sets a=3; m=3
            /// (3.0) sets b=2. The loop ends with a=3, and since 2.5 &lt; 3.0 it steps back to
            /// bucket 2. A distance of exactly 2.0 hits at m=2 and stays in bucket 2. The distance
            /// must lie in [0, float.MaxValue).
            /// </summary>
            internal void AddDistance(float distance)
            {
                int a = 0;
                int b = DistanceClasses.Length - 1;

                while (a <= b)
                {
                    int m = (a + b) / 2;
                    if (distance == DistanceClasses[m])
                    {
                        a = m;
                        b = m - 1;
                    }
                    else if (distance > DistanceClasses[m])
                    {
                        a = m + 1;
                    }
                    else
                    {
                        b = m - 1;
                    }
                }
                // When the boundary found lies above the distance, the distance belongs to the
                // bucket before it. For example, 10.0 ends with a=9 (float.MaxValue) and is
                // counted in bucket 8.
                if (distance < DistanceClasses[a])
                {
                    a--;
                }
                numberOfDistancesInClass[a]++;
                totalNumberOfDistances++;
                sumOfDistances += distance;
                // The cached leading-zero count no longer matches the buckets.
                dataValid = false;
            }

            /// <summary>
            /// Merges another histogram into this one bucket by bucket. A null argument is ignored.
            /// Both histograms are built on the shared DistanceClasses, so their bucket arrays have
            /// equal length. The merged minimum is the smaller of the two minimum needle gaps.
            /// </summary>
            internal void AddCounts(DistanceCounts other)
            {
                if (other == null)
                    return;

                for (int i = 0; i < numberOfDistancesInClass.Length; i++)
                    numberOfDistancesInClass[i] += other.numberOfDistancesInClass[i];
                totalNumberOfDistances += other.totalNumberOfDistances;
                sumOfDistances += other.sumOfDistances;
                minNeedleDistance = Math.Min(minNeedleDistance, other.minNeedleDistance);
                dataValid = false;
            }

            /// <summary>
            /// Number of empty buckets before the first filled one. It is recomputed only when
            /// dataValid is false. With buckets {0, 0, 3, ...} it is 2; with every bucket empty it
            /// equals the bucket count, nine.
            /// </summary>
            internal int NumLeadingZeros
            {
                get { if (!dataValid) UpdateScoreAndZeros(); return numZeroDistanceCounts; }
            }

            /// <summary>
            /// Starts from the bucket count, so an empty histogram reports every bucket as a
            /// leading zero. It then stops at the first non-zero bucket and marks the cache as
            /// valid.
            /// </summary>
            private void UpdateScoreAndZeros()
            {
                numZeroDistanceCounts = numberOfDistancesInClass.Length;

                for (int i = 0; i < numberOfDistancesInClass.Length; i++)
                {
                    if (numberOfDistancesInClass[i] != 0)
                    {
                        numZeroDistanceCounts = i;
                        break;
                    }
                }
                dataValid = true;
            }
        }

        /// <summary>
        /// One cell of the table: the merged pairwise rule of the row area towards the column area,
        /// plus the gap histogram for that ordered pair. A new cell has rule value 0, which the
        /// code treats as Empty.
        /// </summary>
        internal class RestrictionNode
        {
            /// <summary>
            /// Accumulated through MergeBinaryRestrictions by AddRestriction. The mirrored cell
            /// holds the reversed form of the same rules.
            /// </summary>
            internal YarnAreaRestrictions.BinaryRes restriction;
            /// <summary>
            /// Filled only through UpdateMinDistance, one ordered pair at a time.
            /// </summary>
            internal DistanceCounts DistCounts;

            internal RestrictionNode()
            {
                DistCounts = new DistanceCounts();
            }
        }

        /// <summary>
        /// Creates one AreaInfo per entry, each with its own row of size fresh cells. n areas
        /// therefore give n times n cells, diagonal included. Entry i becomes the color stored for
        /// area i, which GetYarnColorOfIndex returns. An empty array gives an empty table.
        /// </summary>
        public YarnCarrierAreaRestrictionMatrix(int[] colorIndexOfYcAreaIndex)
        {
            size = colorIndexOfYcAreaIndex.Length;
            AreaInfos = new AreaInfo[size];
            for (int i = 0; i < size; ++i)
            {
                AreaInfos[i] = new AreaInfo(colorIndexOfYcAreaIndex[i], size);
            }
        }

        /// <summary>
        /// Shared lookup filled once by InitKnitOutRestrictionTable. The first index is the state
        /// of the other area's carrier, the second is the knit-out action of the area being
        /// checked, and the result is the pairwise rule to add. It stays null until the first
        /// BuildRestrictionMatrix call.
        /// </summary>
        static YarnAreaRestrictions.BinaryRes[][] restrictionsPerStateAndAction;

        /// <summary>
        /// Records one observed gap for the ordered pair (area1, area2) only, so callers must add
        /// the mirrored pair themselves. The inch value goes into the histogram, and the needle
        /// count lowers minNeedleDistance when it is smaller. For example, gaps of 7 and then 3
        /// needles leave the minimum at 3, and a later 5 keeps it at 3.
        /// </summary>
        public void UpdateMinDistance(int area1, int area2, float distanceInInch, int distanceInNeedles)
        {
            RestrictionNode currentNode = AreaInfos[area1].binaryRestrictions[area2];

            Debug.Assert(distanceInInch > 0);
            currentNode.DistCounts.AddDistance(distanceInInch);
            if (distanceInNeedles < currentNode.DistCounts.minNeedleDistance)
            {
                currentNode.DistCounts.minNeedleDistance = Math.Min(distanceInNeedles, currentNode.DistCounts.minNeedleDistance);
            }
        }

        /// <summary>
        /// Reads cell (area1, area2) directly, with no index checks beyond the arrays' own. It
        /// returns 0 (Empty) where nothing was added.
        /// </summary>
        internal YarnAreaRestrictions.BinaryRes GetRestriction(int area1, int area2)
        {
            return AreaInfos[area1].binaryRestrictions[area2].restriction;
        }

        /// <summary>
        /// Adds an restriction of the combination
        /// </summary>
        /// <param name="area1"></param>
        /// <param name="area2"></param>
        /// <param name="restriction"></param>
        /// <param name="ignoreMask"></param>
        /// <param name="isReverse"></param>
        internal void AddRestriction(int area1, int area2, YarnAreaRestrictions.BinaryRes restriction, ulong ignoreMask, bool isReverse = false)
        {
            // Pairwise overload. A negative index marks an area that could not be resolved and is
            // skipped silently. The same happens for an Empty rule and for any area whose bit is
            // set in ignoreMask. Nothing is written in these cases, so callers need not filter
            // them.
            if (area1 < 0)
                return; /* a_j could not be determined */

            if (area2 < 0)
                return; /* a_i could not be determined */

            // An Empty rule would leave the cell unchanged and would still trigger the mirrored
            // write, so it returns early.
            if (restriction == (YarnAreaRestrictions.BinaryRes)0 /* Empty */)
                return; /* There is nothing to add */

            // Bit k of ignoreMask excludes area k. A ulong shift uses only the low six bits of its
            // count, so the mask can tell apart only areas 0 to 63.
            if ((ignoreMask & (1ul << area1)) != 0)
                return;

            if ((ignoreMask & (1ul << area2)) != 0)
                return;

            // Merging instead of overwriting lets several row events pile up on one cell. How two
            // rules combine is decided by MergeBinaryRestrictions.
            RestrictionNode currentNode = AreaInfos[area1].binaryRestrictions[area2];

            currentNode.restriction = YarnAreaRestrictions.MergeBinaryRestrictions(currentNode.restriction, restriction);
            // The mirrored call writes the reversed rule into cell (area2, area1) and passes
            // isReverse, so it does not mirror again and cannot recurse. Without it, the two
            // directions of the table would drift apart. For example, adding AleftB to (2, 5) also
            // adds ReverseRestrictions(AleftB) to (5, 2).
            if (!isReverse)
            {
                this.AddRestriction(area2, area1, YarnAreaRestrictions.ReverseRestrictions(restriction), ignoreMask, isReverse: true);
            }
        }

        /// <summary>
        /// Merges a single-area rule into area1's unaryRestriction. A negative index is skipped.
        /// Unlike the pairwise overload, this one has no ignore mask and no mirroring, so masked
        /// areas can still receive single-area rules.
        /// </summary>
        internal void AddRestriction(int area1, YarnAreaRestrictions.UnaryRes restriction)
        {
            if (area1 < 0)
                return; /* a_j could not be determined */

            AreaInfos[area1].unaryRestriction = YarnAreaRestrictions.MergeUnaryRestrictions(AreaInfos[area1].unaryRestriction, restriction);
        }



        /// <summary>
        /// One row of the table. AreaInfo is a struct stored in the AreaInfos array, so it is
        /// updated in place through AreaInfos[i].field. Copying it into a local variable and
        /// changing that copy would not change the table, although the binaryRestrictions array is
        /// shared by both copies.
        /// </summary>
        internal struct AreaInfo
        {
            /// <summary>
            /// The color handed to the constructor for this area. BuildRestrictionMatrix passes the
            /// key value of the carrier or magazin color.
            /// </summary>
            internal int color;
            /// <summary>
            /// Sum of the widths of this area's spans during BuildRestrictionMatrix, each adding
            /// RightColTimes2 - LeftColTimes2 + 1.
            /// AddRestrictionsForUnusedTechnicColorsWithNoPreset treats a positive value as an area
            /// in use.
            /// </summary>
            internal int numStiches;

            /// <summary>
            /// Starts as 0 (Empty) and collects the side preferences and the alone-on-track rule
            /// through the single-area AddRestriction.
            /// </summary>
            internal YarnAreaRestrictions.UnaryRes unaryRestriction;
            /// <summary>
            /// Row of this area in the table, with size cells indexed by the other area, its own
            /// diagonal cell included.
            /// </summary>
            internal RestrictionNode[] binaryRestrictions;

            internal AreaInfo(int color, int size)
            {
                this.color = color;
                numStiches = 0;

                this.unaryRestriction = (YarnAreaRestrictions.UnaryRes)0 /* Empty */;
                this.binaryRestrictions = new RestrictionNode[size];
                for (int i = 0; i < size; ++i)
                    binaryRestrictions[i] = new RestrictionNode();
            }
        }

        /// <summary>
        /// Indexed by yarn carrier area index, the same index used for the rows and columns of the
        /// table and for every per-area array in BuildRestrictionMatrix.
        /// </summary>
        internal AreaInfo[] AreaInfos;

        /// <summary>
        /// Per area, the opposite-side flag that BuildRestrictionMatrix used to choose each
        /// carrier's starting state. Only that method sets it, so it is null for tables built
        /// directly through the constructor.
        /// </summary>
        internal bool[] IsKnitInOpositeSide;

        /// <summary>
        /// Where a carrier goes when it leaves the bed in the current row; None means it stays.
        /// NumYarnCarrierKnitOutActions is the count, five, and sizes the second dimension of
        /// restrictionsPerStateAndAction, so a new action needs a column in every row of the table.
        /// </summary>
        internal enum YarnCarrierKnitOutAction
        {
            None = 0,
            ToOutsideSame,
            ToOutsideOther,
            ToOutsideLeft,
            ToOutsideRight,
            NumYarnCarrierKnitOutActions
        }

        /// <summary>
        /// Carrier position tracked per area while rows are walked. Many tests treat the four
        /// Outside values together as "outside the bed". NumYarnCarrierStates, six, sizes the first
        /// dimension of the knit-out table.
        /// </summary>
        internal enum YarnCarrierState
        { // needle Bed points towards the operator
            OutsideSame, /* the yarn carrier is currently placed outside the needle bed on the same side as after the end of knitting of last row of the pattern. */
            OutsideOther, /* the yarn carrier is placed outside the needle bed on the other side as after the end of knitting of last row of the pattern. */
            OutsideLeft, /* the yarn carrier is placed outside the needle bed on the left side as after the end of knitting of last row of the pattern (simulation coordinates). */
            OutsideRight, /* the yarn carrier is placed outside the needle bed on the right side as after the end of knitting of last row of the pattern. */
            InsideSame, /* the yarn carrier is placed on the same side as the one the last row was knitted. */
            InsideOther, /* the yarn carrier is placed inside the needle bed on the other side as last knitted row. */
            NumYarnCarrierStates
        }

        /// <summary>
        /// Set once in the constructor from the color array length, and equal to AreaInfos.Length.
        /// </summary>
        int size; /* The matrix contains restrictions between the yarn areas. */

        /// <summary>
        /// Fills the Restriction Table. This is constant.
        /// </summary>
        internal static void InitKnitOutRestrictionTable()
        {
            // Filled on the first call and reused afterwards, so every later call returns here.
            // Each row is a state of the other carrier and each column is an exit action of this
            // carrier. The None column is Empty in every row, so a carrier that does not leave the
            // bed adds nothing from this table. In the four outside rows every exit gives the same
            // rule.
            if (restrictionsPerStateAndAction != null)
                return;

            restrictionsPerStateAndAction = new YarnAreaRestrictions.BinaryRes[(int)YarnCarrierState.NumYarnCarrierStates][];

            // Other carrier outside on the same side: every exit of this carrier gives R3.
            restrictionsPerStateAndAction[(int)YarnCarrierState.OutsideSame] = new YarnAreaRestrictions.BinaryRes[(int)YarnCarrierKnitOutAction.NumYarnCarrierKnitOutActions];
            restrictionsPerStateAndAction[(int)YarnCarrierState.OutsideSame][(int)YarnCarrierKnitOutAction.None] = (YarnAreaRestrictions.BinaryRes)0 /* Empty */;
            restrictionsPerStateAndAction[(int)YarnCarrierState.OutsideSame][(int)YarnCarrierKnitOutAction.ToOutsideOther]
                = YarnAreaRestrictions.BinaryRes.R3_AInnerOrOtherSideThanB;
            restrictionsPerStateAndAction[(int)YarnCarrierState.OutsideSame][(int)YarnCarrierKnitOutAction.ToOutsideLeft]
                = YarnAreaRestrictions.BinaryRes.R3_AInnerOrOtherSideThanB;
            restrictionsPerStateAndAction[(int)YarnCarrierState.OutsideSame][(int)YarnCarrierKnitOutAction.ToOutsideRight]
                = YarnAreaRestrictions.BinaryRes.R3_AInnerOrOtherSideThanB;
            restrictionsPerStateAndAction[(int)YarnCarrierState.OutsideSame][(int)YarnCarrierKnitOutAction.ToOutsideSame]
                = YarnAreaRestrictions.BinaryRes.R3_AInnerOrOtherSideThanB;

            // Other carrier outside on the other side: every exit gives R4.
            restrictionsPerStateAndAction[(int)YarnCarrierState.OutsideOther] = new YarnAreaRestrictions.BinaryRes[(int)YarnCarrierKnitOutAction.NumYarnCarrierKnitOutActions];
            restrictionsPerStateAndAction[(int)YarnCarrierState.OutsideOther][(int)YarnCarrierKnitOutAction.None] = (YarnAreaRestrictions.BinaryRes)0 /* Empty */;
            restrictionsPerStateAndAction[(int)YarnCarrierState.OutsideOther][(int)YarnCarrierKnitOutAction.ToOutsideOther]
                = YarnAreaRestrictions.BinaryRes.R4_ASameSideAndOuterB;
            restrictionsPerStateAndAction[(int)YarnCarrierState.OutsideOther][(int)YarnCarrierKnitOutAction.ToOutsideLeft]
                = YarnAreaRestrictions.BinaryRes.R4_ASameSideAndOuterB;
            restrictionsPerStateAndAction[(int)YarnCarrierState.OutsideOther][(int)YarnCarrierKnitOutAction.ToOutsideRight]
                = YarnAreaRestrictions.BinaryRes.R4_ASameSideAndOuterB;
            restrictionsPerStateAndAction[(int)YarnCarrierState.OutsideOther][(int)YarnCarrierKnitOutAction.ToOutsideSame]
                = YarnAreaRestrictions.BinaryRes.R4_ASameSideAndOuterB;

            // Other carrier parked on the left: every exit gives ArightB.
            restrictionsPerStateAndAction[(int)YarnCarrierState.OutsideLeft] = new YarnAreaRestrictions.BinaryRes[(int)YarnCarrierKnitOutAction.NumYarnCarrierKnitOutActions];
            restrictionsPerStateAndAction[(int)YarnCarrierState.OutsideLeft][(int)YarnCarrierKnitOutAction.None] = (YarnAreaRestrictions.BinaryRes)0 /* Empty */;
            restrictionsPerStateAndAction[(int)YarnCarrierState.OutsideLeft][(int)YarnCarrierKnitOutAction.ToOutsideOther]
                = YarnAreaRestrictions.BinaryRes.ArightB;
            restrictionsPerStateAndAction[(int)YarnCarrierState.OutsideLeft][(int)YarnCarrierKnitOutAction.ToOutsideLeft]
                = YarnAreaRestrictions.BinaryRes.ArightB;
            restrictionsPerStateAndAction[(int)YarnCarrierState.OutsideLeft][(int)YarnCarrierKnitOutAction.ToOutsideRight]
                = YarnAreaRestrictions.BinaryRes.ArightB;
            restrictionsPerStateAndAction[(int)YarnCarrierState.OutsideLeft][(int)YarnCarrierKnitOutAction.ToOutsideSame]
                = YarnAreaRestrictions.BinaryRes.ArightB;

            // Other carrier parked on the right: every exit gives AleftB.
            restrictionsPerStateAndAction[(int)YarnCarrierState.OutsideRight] = new YarnAreaRestrictions.BinaryRes[(int)YarnCarrierKnitOutAction.NumYarnCarrierKnitOutActions];
            restrictionsPerStateAndAction[(int)YarnCarrierState.OutsideRight][(int)YarnCarrierKnitOutAction.None] = (YarnAreaRestrictions.BinaryRes)0 /* Empty */;
            restrictionsPerStateAndAction[(int)YarnCarrierState.OutsideRight][(int)YarnCarrierKnitOutAction.ToOutsideOther]
                = YarnAreaRestrictions.BinaryRes.AleftB;
            restrictionsPerStateAndAction[(int)YarnCarrierState.OutsideRight][(int)YarnCarrierKnitOutAction.ToOutsideLeft]
                = YarnAreaRestrictions.BinaryRes.AleftB;
            restrictionsPerStateAndAction[(int)YarnCarrierState.OutsideRight][(int)YarnCarrierKnitOutAction.ToOutsideRight]
                = YarnAreaRestrictions.BinaryRes.AleftB;
            restrictionsPerStateAndAction[(int)YarnCarrierState.OutsideRight][(int)YarnCarrierKnitOutAction.ToOutsideSame]
                = YarnAreaRestrictions.BinaryRes.AleftB;

            // The two inside rows depend on the exit. Other side gives R2, left gives AleftB,
            // right gives ArightB and same side gives R1. For example, this carrier exiting to the
            // left while the other sits InsideSame looks up table[InsideSame][ToOutsideLeft] and
            // gets AleftB.
            restrictionsPerStateAndAction[(int)YarnCarrierState.InsideSame] = new YarnAreaRestrictions.BinaryRes[(int)YarnCarrierKnitOutAction.NumYarnCarrierKnitOutActions];
            restrictionsPerStateAndAction[(int)YarnCarrierState.InsideSame][(int)YarnCarrierKnitOutAction.None] = (YarnAreaRestrictions.BinaryRes)0 /* Empty */;
            restrictionsPerStateAndAction[(int)YarnCarrierState.InsideSame][(int)YarnCarrierKnitOutAction.ToOutsideOther]
                = YarnAreaRestrictions.BinaryRes.R2_ASameSideAndInnerB;
            restrictionsPerStateAndAction[(int)YarnCarrierState.InsideSame][(int)YarnCarrierKnitOutAction.ToOutsideLeft]
                = YarnAreaRestrictions.BinaryRes.AleftB;
            restrictionsPerStateAndAction[(int)YarnCarrierState.InsideSame][(int)YarnCarrierKnitOutAction.ToOutsideRight]
                = YarnAreaRestrictions.BinaryRes.ArightB;
            restrictionsPerStateAndAction[(int)YarnCarrierState.InsideSame][(int)YarnCarrierKnitOutAction.ToOutsideSame]
                = YarnAreaRestrictions.BinaryRes.R1_AOuterOrOtherSideThanB;

            // Same pattern as the InsideSame row.
            restrictionsPerStateAndAction[(int)YarnCarrierState.InsideOther] = new YarnAreaRestrictions.BinaryRes[(int)YarnCarrierKnitOutAction.NumYarnCarrierKnitOutActions];
            restrictionsPerStateAndAction[(int)YarnCarrierState.InsideOther][(int)YarnCarrierKnitOutAction.None] = (YarnAreaRestrictions.BinaryRes)0 /* Empty */;
            restrictionsPerStateAndAction[(int)YarnCarrierState.InsideOther][(int)YarnCarrierKnitOutAction.ToOutsideOther]
                = YarnAreaRestrictions.BinaryRes.R2_ASameSideAndInnerB;
            restrictionsPerStateAndAction[(int)YarnCarrierState.InsideOther][(int)YarnCarrierKnitOutAction.ToOutsideLeft]
                = YarnAreaRestrictions.BinaryRes.AleftB;
            restrictionsPerStateAndAction[(int)YarnCarrierState.InsideOther][(int)YarnCarrierKnitOutAction.ToOutsideRight]
                = YarnAreaRestrictions.BinaryRes.ArightB;
            restrictionsPerStateAndAction[(int)YarnCarrierState.InsideOther][(int)YarnCarrierKnitOutAction.ToOutsideSame]
                = YarnAreaRestrictions.BinaryRes.R1_AOuterOrOtherSideThanB;
        }

        /// <summary>
        /// Main builder. It returns a table sized to S.SortedYcAreas and fills messages with
        /// collision evidence. For each single pattern it resets every carrier to outside. Then,
        /// per row, it marks which areas act, derives pairwise rules for each acting area against
        /// every other area, advances each area's state, and adds side preferences and overlap or
        /// gap rules against each area's latest bridge span. The order matters: the pairwise step
        /// reads the states from before the row, while the overlap step reads them after the
        /// update.
        /// </summary>
        internal static YarnCarrierAreaRestrictionMatrix BuildRestrictionMatrix(
            SpansOfOrder S,
            IOrderData order,
            float needlesPerInch,
            int centerOfPattern,
            bool leftRightSideRestrictionsAllowed,
            int[] firstColorAfterStart,
            IStateDataBase recolorSlimState,
            bool[] isLeftSide,
            ulong ycAreaIgnoreMask, ulong ycAreaIgnorePreviousAssignmentMask,
            int[] YcColorPerYcArea,
            ulong[] masksOfEquivalentYcAreas,
            out List<EvidenceMessage> messages)
        {
            // Makes sure the shared knit-out table exists before the first lookup in the pairwise
            // step.
            YarnCarrierAreaRestrictionMatrix.InitKnitOutRestrictionTable();

            SpansOfSinglePattern[] spansOfSinglePatternA = S.SpansOfSinglePattern;
            // One row-index array per ordered single pattern. Below it is indexed with the
            // single-pattern position and the span row to get the row number placed in messages,
            // and it is also passed to FindPartnumbersInSinglePattern.
            int[][] validPartnumbers = order.OrderedSinglePatterns.Select(d => d.RowIndexsInRecolorSlimState).ToArray();

            // All() is true for an empty sequence, so an empty isLeftSide makes both flags true,
            // and the branches below test isRotatedCylinder first. Mixed values make both flags
            // false. Non-carrier colors then get no knit-in mark from the border test, and their
            // state update falls to the plain border rule.
            bool isRotatedCylinder = isLeftSide.All(b => b);
            bool isFlatBad = isLeftSide.All(b => !b);

            messages = new List<EvidenceMessage>();
            // Keys of (area A, area B, message type), so each collision kind is reported at most
            // once per ordered pair across all patterns and rows. The part-order message near the
            // end bypasses this set.
            var messagesSignatures = new HashSet<(int X, int Y, Type messageType)>();
            const YarnSegmentSpan.SpanFlags leftRightOrMagazinRestriction = 0;

            // The table size. Every per-area array below is indexed by YcAreaIndex, so those
            // indexes must lie in [0, yarnAreaCount).
            int yarnAreaCount = S.SortedYcAreas.Length;
            bool knitInOpositeSideIsForced = false;

            // If any single pattern asks for automatic opposite-side knitting, the opposite-side
            // flag of every area is taken from the current carrier or magazin, never from the
            // previous recolor.
            foreach (SpansOfSinglePattern singlePattern in S.SpansOfSinglePattern)
            {
                if (singlePattern.UseAutomaticKnitInOpositeSide())
                {
                    knitInOpositeSideIsForced = true;
                }
            }

            int[] yarnAreaColors = new int[yarnAreaCount];
            ColorEntry[] colorEntryForYarnAreaColor = new ColorEntry[yarnAreaCount];
            bool[] yarnAreaIsKnitInOpositeSide = new bool[yarnAreaCount];

            // Local factory used only to resolve each area's carrier or magazin key into a
            // ColorEntry.
            ColorFactory tempColorFactory = new ColorFactory(order, false);

            foreach (YcArea currentArea in S.SortedYcAreas)
            {
                // The key of the carrier or magazin color also becomes the stored color of this
                // area's table row.
                int ycOrMagazinColor = currentArea.ycOrMagazinKey.Key;

                yarnAreaColors[currentArea.YcAreaIndex] = ycOrMagazinColor;
                colorEntryForYarnAreaColor[currentArea.YcAreaIndex] = tempColorFactory.GetColor(ycOrMagazinColor);
                // The previous recolor's opposite-side flag is kept only if three things hold: the
                // area's bit is clear in ycAreaIgnorePreviousAssignmentMask, its previous recolor
                // key is not 0, and no pattern forces automatic opposite-side knitting. Otherwise
                // the flag comes from the current carrier or magazin. For example, area 3 with bit
                // 3 clear and a previous key takes LastYcWasKnitInOpositeSide.
                if (
                    ((ycAreaIgnorePreviousAssignmentMask & (1ul << Convert.ToInt32(currentArea.YcAreaIndex))) == 0)
                    && currentArea.YcColorFromLastRecolor.Key != 0
                    && !knitInOpositeSideIsForced)
                {
                    yarnAreaIsKnitInOpositeSide[currentArea.YcAreaIndex] = currentArea.LastYcWasKnitInOpositeSide;
                }
                else
                {
                    yarnAreaIsKnitInOpositeSide[currentArea.YcAreaIndex] = currentArea.YcOrMagazinIsKnitInOpositeSide;
                }

            }

            // The constructor receives the colors in YcAreaIndex order, so table row k matches
            // area index k in all per-area arrays.
            YarnCarrierAreaRestrictionMatrix restrictionMatrix = new YarnCarrierAreaRestrictionMatrix(yarnAreaColors)
            { IsKnitInOpositeSide = yarnAreaIsKnitInOpositeSide };

            // Current carrier state per area. It is reset at the start of each single pattern and
            // carried from row to row within it.
            YarnCarrierState[] states = new YarnCarrierState[yarnAreaCount];

            // Last span of each area in the current row only. It is cleared at the start of every
            // row and marks where collisions are reported.
            YarnSegmentSpan[] lastSpans = new YarnSegmentSpan[yarnAreaCount];

            // True when the area has any colored span in the current row.
            bool[] initAndOrKnitLine = new bool[yarnAreaCount];
            // True when the area's carrier works inside the bed in this row. It also moves the
            // area's state to InsideOther.
            bool[] knitsLine = new bool[yarnAreaCount];
            // True only when the area's work in this row is a full-part span. It selects the
            // full-part message for knit-in collisions.
            bool[] isFullWidthLine = new bool[yarnAreaCount];

            // Planned exit of each area's carrier in the current row; None means it stays where it
            // is.
            YarnCarrierKnitOutAction[] knitOut = new YarnCarrierKnitOutAction[yarnAreaCount];

            // True after a full-part span until a knit-out flag clears it. It selects the
            // full-part-row message over the knit-out message.
            bool[] hasRowBeforeAction = new bool[yarnAreaCount];

            // Visual row at which a deferred knit-out falls due, or -1 when none is pending.
            int[] yaRowTakenIntoAccount = new int[yarnAreaCount];
            // Last visual row in which the area worked, and the last one in which it exited. A
            // later span row of the same visual row then treats the two areas as acting together.
            int[] visualRowIfColliding = new int[yarnAreaCount];
            int[] visualRowIfKnitOutColliding = new int[yarnAreaCount];

            // Most recent span of each area across rows within one single pattern, kept until a
            // newer span of that area replaces it. It drives deferred knit-outs and the overlap
            // and gap rules.
            YarnSegmentSpan[] spansBridge = new YarnSegmentSpan[yarnAreaCount];

            // Every single pattern is processed on its own, with states reset. Rules and messages
            // collect across patterns in the same table and list.
            for (int yarnPattern = 0; yarnPattern < spansOfSinglePatternA.Length; ++yarnPattern)
            {
                int[] visualRowIndexOfColorStart = null;

                int[] visualRowIndexOfColorEnd = null;

                // The first pass finds the highest visual row number in this pattern so the lookup
                // arrays can be sized. The value stays -1 when no span has a visual row.
                int high = -1;

                for (int row = 0; row < spansOfSinglePatternA[yarnPattern].Length; ++row)
                {
                    foreach (YarnSegmentSpan span in spansOfSinglePatternA[yarnPattern].ColorRow(row))
                    {
                        high = Math.Max(span.VisualRowNumber, high);
                    }
                }

                if (high >= 0)
                {
                    // For each visual row, the first and last span row that carries it, or -1
                    // where that visual row never appears. For example, rows 0 and 1 on visual row
                    // 0 and row 2 on visual row 1 give start {0, 2} and end {1, 2}.
                    visualRowIndexOfColorStart = new int[high + 1];
                    visualRowIndexOfColorEnd = new int[high + 1];

                    for (int i = 0; i < visualRowIndexOfColorStart.Length; i++)
                    {
                        visualRowIndexOfColorStart[i] = -1;
                        visualRowIndexOfColorEnd[i] = -1;
                    }

                    // Spans with a negative visual row are left out. Because the rows are scanned
                    // in order, the first hit sets the start and each later hit moves the end.
                    for (int row = 0; row < spansOfSinglePatternA[yarnPattern].Length; ++row)
                    {
                        foreach (YarnSegmentSpan span in spansOfSinglePatternA[yarnPattern].ColorRow(row))
                        {
                            if (span.VisualRowNumber >= 0)
                            {
                                if (visualRowIndexOfColorStart[span.VisualRowNumber] == -1)
                                {
                                    visualRowIndexOfColorStart[span.VisualRowNumber] = row;
                                }

                                visualRowIndexOfColorEnd[span.VisualRowNumber] = row;
                            }
                        }
                    }
                }

                // Produces a part number for each area index and the number of parts in this
                // pattern. It may also append messages.
                SpansOfSinglePattern.FindPartnumbersInSinglePattern(S, yarnPattern, validPartnumbers, out int[] partnumber, out int numPartnumbers, messages);


                // Each single pattern starts with every carrier outside, on the other side when
                // its opposite-side flag is set and on the same side otherwise. No bridge span and
                // no pending visual rows carry over from the previous pattern.
                for (int j = 0; j < initAndOrKnitLine.Length; ++j)
                {
                    spansBridge[j] = null;

                    if (yarnAreaIsKnitInOpositeSide[j])
                        states[j] = YarnCarrierState.OutsideOther;
                    else
                        states[j] = YarnCarrierState.OutsideSame;

                    visualRowIfColliding[j] = -1;
                    visualRowIfKnitOutColliding[j] = -1;
                    yaRowTakenIntoAccount[j] = -1;
                }

                // Row walk for this pattern. The states written at the end of one row are the
                // starting states of the next.
                for (int row = 0; row < spansOfSinglePatternA[yarnPattern].Length; ++row)
                {
                    // Per-row flags start clear for every area, so only this row's spans decide
                    // who acts.
                    for (int j = 0; j < initAndOrKnitLine.Length; ++j)
                    {
                        initAndOrKnitLine[j] = false;
                        knitsLine[j] = false;
                        knitOut[j] = YarnCarrierKnitOutAction.None;
                        hasRowBeforeAction[j] = false;
                        isFullWidthLine[j] = false;
                        lastSpans[j] = null;
                    }

                    // colorRow holds the yarn spans; formRow supplies the border columns used in
                    // the edge tests.
                    YarnSegmentSpanRow colorRow = spansOfSinglePatternA[yarnPattern].ColorRow(row);
                    FormSpanRow formRow = spansOfSinglePatternA[yarnPattern].FormRow(row);

                    int minLeftTimes2;
                    int maxRightTimes2;

                    // Borders in half-column units come from the first and last form span, or from
                    // the whole width when the row has no form spans. For example, 100 columns
                    // give 0 to 201.
                    if (formRow.Length == 0)
                    {
                        minLeftTimes2 = 0;
                        maxRightTimes2 = spansOfSinglePatternA[yarnPattern].NumCols * 2 + 1;
                    }
                    else
                    {
                        minLeftTimes2 = formRow[0].LeftColTimes2;
                        maxRightTimes2 = formRow[formRow.Length - 1].RightColTimes2;
                    }

                    // Stays -1 when no colored span of the row has a visual row.
                    int visualRowOfCurrentRow = -1; /* invalid */

                    foreach (YarnSegmentSpan span in colorRow)
                    {
                        if (span.Color != null)
                        {
                            if (span.VisualRowNumber >= 0)
                            {
                                visualRowOfCurrentRow = span.VisualRowNumber;
                                break; /* All spans have the same visual row number in one colorRow */
                            }
                        }
                    }

                    // The first pass over the row records, for each area, its spans, stitch width,
                    // bridge span, work flags and planned exit.
                    foreach (YarnSegmentSpan span in colorRow)
                    {
                        if (span.Color != null)
                        {
                            foreach (LinkedYarnSegmentSpan.PerColorData pcd in span.dataPerColor)
                            {
                                // Each per-color entry is mapped through its yarn area to the
                                // sorted carrier area. A negative YAIndex leaves it unresolved,
                                // and the entry is skipped.
                                YcArea currentYcArea = null;
                                if (pcd.YAIndex >= 0)
                                    currentYcArea = S.YcAreas[S.YarnAreas[pcd.YAIndex].YcAreaIndex].SortedYcArea; /* should not be null */

                                if (currentYcArea != null)
                                {
                                    int ycAreaIndex = currentYcArea.YcAreaIndex;

                                    // A later span of the same area in this row replaces an
                                    // earlier one, so collision marks use the rightmost one in row
                                    // order.
                                    lastSpans[ycAreaIndex] = span;

                                    // Half-column width plus one. For example, LeftColTimes2 4 and
                                    // RightColTimes2 9 add 6.
                                    restrictionMatrix.AreaInfos[ycAreaIndex].numStiches += span.RightColTimes2 - span.LeftColTimes2 + 1;

                                    if ((span.Flags & leftRightOrMagazinRestriction) == 0)
                                    {
                                        spansBridge[ycAreaIndex] = span;
                                    }

                                    initAndOrKnitLine[ycAreaIndex] = true;

                                    // A full-part span counts as work, opens a full-part row and,
                                    // through one of the branches below, always plans an exit for
                                    // this carrier.
                                    if ((span.Flags & YarnSegmentSpan.SpanFlags.IsFullPartSpan) != 0)
                                    {
                                        knitsLine[ycAreaIndex] = true;

                                        hasRowBeforeAction[ycAreaIndex] = true;

                                        isFullWidthLine[ycAreaIndex] = true;

                                        bool isOutside = false;
                                        bool isOutsideOpposite = false;

                                        // Only carriers have a track position. A negative
                                        // PositionOnTrack counts as same-side and a positive one
                                        // as other-side; zero, or a non-carrier color, counts as
                                        // neither.
                                        if (pcd.ExpandedColor.Color.IsYarnCarrier)
                                        {
                                            isOutside = pcd.ExpandedColor.Color.PositionOnTrack < 0;
                                            isOutsideOpposite = pcd.ExpandedColor.Color.PositionOnTrack > 0;
                                        }

                                        // Moving left exits to the same side for a negative
                                        // position, to the other side for a positive one, and
                                        // plainly left otherwise. For example, position -2 moving
                                        // left gives ToOutsideSame.
                                        if (span.CombinedCarriageDirection == CarriageDirectionForExpand.toTheLeft)
                                        {
                                            if (isOutside)
                                            {
                                                knitOut[ycAreaIndex] = YarnCarrierKnitOutAction.ToOutsideSame;
                                            }
                                            else if (isOutsideOpposite)
                                            {
                                                knitOut[ycAreaIndex] = YarnCarrierKnitOutAction.ToOutsideOther;
                                            }
                                            else
                                            {
                                                knitOut[ycAreaIndex] = YarnCarrierKnitOutAction.ToOutsideLeft;
                                            }
                                        }
                                        else if (span.CombinedCarriageDirection == CarriageDirectionForExpand.toTheRight)
                                        {
                                            // Moving right mirrors the left case with same and
                                            // other swapped. For example, position -2 moving right
                                            // gives ToOutsideOther, and position 0 gives
                                            // ToOutsideRight.
                                            if (isOutside)
                                            {
                                                knitOut[ycAreaIndex] = YarnCarrierKnitOutAction.ToOutsideOther;
                                            }
                                            else if (isOutsideOpposite)
                                            {
                                                knitOut[ycAreaIndex] = YarnCarrierKnitOutAction.ToOutsideSame;
                                            }
                                            else
                                            {
                                                knitOut[ycAreaIndex] = YarnCarrierKnitOutAction.ToOutsideRight;
                                            }
                                        }
                                        else
                                        {
                                            // Without a combined direction, the carrier leaves
                                            // towards the side opposite its current state.
                                            // Same-side states go to the other side and the
                                            // reverse, left goes to right and right goes to left.
                                            switch (states[ycAreaIndex])
                                            {
                                                case YarnCarrierState.OutsideSame:
                                                case YarnCarrierState.InsideSame:
                                                    {
                                                        knitOut[ycAreaIndex] = YarnCarrierKnitOutAction.ToOutsideOther;
                                                        break;
                                                    }
                                                case YarnCarrierState.OutsideOther:
                                                case YarnCarrierState.InsideOther:
                                                    {
                                                        knitOut[ycAreaIndex] = YarnCarrierKnitOutAction.ToOutsideSame;
                                                        break;
                                                    }
                                                case YarnCarrierState.OutsideLeft:
                                                    {
                                                        knitOut[ycAreaIndex] = YarnCarrierKnitOutAction.ToOutsideRight;
                                                        break;
                                                    }
                                                case YarnCarrierState.OutsideRight:
                                                    {
                                                        knitOut[ycAreaIndex] = YarnCarrierKnitOutAction.ToOutsideLeft;
                                                        break;
                                                    }
                                                default:
                                                    break;
                                            }
                                        }

                                        // A knit-out flag clears hasRowBeforeAction, so a
                                        // collision is reported as a knit-out collision. Forced
                                        // left or right then overrides the exit chosen above;
                                        // without either, the earlier choice stays.
                                        if ((pcd.PerColorFlags & ExpandedColorFlags.KnitingOut) != 0)
                                        {
                                            hasRowBeforeAction[ycAreaIndex] = false; /* then force the knit out */
                                            if ((pcd.PerColorFlags & ExpandedColorFlags.KnitOutForcedLeft) != 0)
                                            {
                                                knitOut[ycAreaIndex] = YarnCarrierKnitOutAction.ToOutsideLeft;
                                            }
                                            else if ((pcd.PerColorFlags & ExpandedColorFlags.KnitOutForcedRight) != 0)
                                            {
                                                knitOut[ycAreaIndex] = YarnCarrierKnitOutAction.ToOutsideRight;
                                            }
                                        }
                                    }
                                    else
                                    { /* something or nothing */
                                        // Non-full spans: a knit-in marks work inside the bed
                                        // without making this a full-part row, even if an earlier
                                        // full-part span of the area set that flag.
                                        if ((pcd.PerColorFlags & ExpandedColorFlags.KnitingIn) != 0)
                                        {
                                            knitsLine[ycAreaIndex] = true; /* knits something here */
                                            isFullWidthLine[ycAreaIndex] = false;
                                        }
                                        else if (initAndOrKnitLine[ycAreaIndex] && states[ycAreaIndex] == YarnCarrierState.OutsideSame)
                                        {
                                            ColorEntry colorEntry = colorEntryForYarnAreaColor[ycAreaIndex];
                                            if (colorEntry.IsYarnCarrier)
                                            {
                                                // Example: with maxRightTimes2 201, a span ending at
                                                // 150 marks work, and one ending at 201 does not.
                                                if (colorEntry.PositionOnTrack > 0) /* right sided */
                                                {
                                                    if (span.RightColTimes2 != maxRightTimes2)
                                                    {
                                                        knitsLine[ycAreaIndex] = true; /* do not increment hasRowBeforeAction here. The KnitIn is the second after bringing to inside, states has to be inside */
                                                    }
                                                }
                                                else/* left sided */
                                                {
                                                    if (span.LeftColTimes2 != minLeftTimes2)
                                                    {
                                                        knitsLine[ycAreaIndex] = true;
                                                    }

                                                }
                                            }
                                            else if (isRotatedCylinder)
                                            { // rotated
                                                if (span.LeftColTimes2 != minLeftTimes2)
                                                    knitsLine[ycAreaIndex] = true;
                                            }
                                            else if (isFlatBad)
                                            {
                                                if (span.RightColTimes2 != maxRightTimes2)
                                                    knitsLine[ycAreaIndex] = true;
                                            }
                                        }
                                        // Check for knit out
                                        if ((pcd.PerColorFlags & ExpandedColorFlags.KnitingOut) != 0)
                                        {
                                            // A knit-out on a non-full span is also reported as a
                                            // knit-out collision, never as a full-part one.
                                            hasRowBeforeAction[ycAreaIndex] = false;

                                            // The color parameter entry is taken from the left
                                            // design color, and from the right one only when the
                                            // left has none. With neither, the immediate exit
                                            // below applies.
                                            Data.PatternData.Tables.ITableItemRefColorParameter colorEntryLeft = ColorFactory.GetCPEntry(span.DesignColorLeft, S.ColorFactory.order.PatternProject.TableColorParameter);
                                            Data.PatternData.Tables.ITableItemRefColorParameter colorEntryRight = ColorFactory.GetCPEntry(span.DesignColorRight, S.ColorFactory.order.PatternProject.TableColorParameter);

                                            Data.PatternData.Tables.ITableItemRefColorParameter colorEntry = null;
                                            if (colorEntryLeft != null)
                                            {
                                                colorEntry = colorEntryLeft;
                                            }
                                            else if (colorEntryRight != null)
                                            {
                                                colorEntry = colorEntryRight;
                                            }

                                            // Set when a later visual row takes over the exit,
                                            // which leaves knitOut at None for this row.
                                            bool isExplicitAlreadyOk = false;
                                            // Check if the color has a specific knit out row in color properties.
                                            if (colorEntry != null)
                                            {
                                                // With a positive knit-out row offset, the exit
                                                // moves to the span's visual row plus that offset.
                                                // The target is then pushed forward to the first
                                                // visual row that actually starts in this pattern.
                                                // For example, visual row 5 with offset 2 targets 7,
                                                // or 8 when 7 never appears.
                                                if (colorEntry.KnitOut.GetVisualRowOffset() > 0 && span.VisualRowNumber >= 0)
                                                {
                                                    int iVisualRow = colorEntry.KnitOut.GetVisualRowOffset() + span.VisualRowNumber;
                                                    while (iVisualRow < visualRowIndexOfColorStart.Length && visualRowIndexOfColorStart[iVisualRow] < 0)
                                                    { ++iVisualRow; }

                                                    // The target must fall inside this pattern and start
                                                    // at a row above 0. Otherwise the exit happens in
                                                    // the current row.
                                                    if (iVisualRow >= 0 && iVisualRow < visualRowIndexOfColorStart.Length && visualRowIndexOfColorStart[iVisualRow] > 0)
                                                    {
                                                        /* Knit Out is before iVisualRow */
                                                        yaRowTakenIntoAccount[ycAreaIndex] = iVisualRow;
                                                        isExplicitAlreadyOk = true;
                                                    }
                                                }
                                            }

                                            // Immediate exit order: forced left, then forced
                                            // right, then the other side for areas flagged
                                            // opposite-side, else the same side.
                                            if (!isExplicitAlreadyOk)
                                            {
                                                if ((pcd.PerColorFlags & ExpandedColorFlags.KnitOutForcedLeft) != 0)
                                                {
                                                    knitOut[ycAreaIndex] = YarnCarrierKnitOutAction.ToOutsideLeft;
                                                }
                                                else if ((pcd.PerColorFlags & ExpandedColorFlags.KnitOutForcedRight) != 0)
                                                {
                                                    knitOut[ycAreaIndex] = YarnCarrierKnitOutAction.ToOutsideRight;
                                                }
                                                else if (yarnAreaIsKnitInOpositeSide[ycAreaIndex])
                                                {
                                                    knitOut[ycAreaIndex] = YarnCarrierKnitOutAction.ToOutsideOther;
                                                }
                                                else
                                                {
                                                    knitOut[ycAreaIndex] = YarnCarrierKnitOutAction.ToOutsideSame;
                                                } /* We can't expect that there is a knit in row for config.Carriage.Left (and Right) */
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    } /* next span of row */

                    // Deferred knit-outs fall due on the first row of their target visual row. The
                    // exit is taken from the flags of the area's bridge span in the same order as
                    // the immediate case, and the pending row is cleared so it fires once. Visual
                    // row 0 is never a target here.
                    for (int j = 0; j < initAndOrKnitLine.Length; j++)
                    {
                        if (visualRowOfCurrentRow > 0 && visualRowOfCurrentRow == yaRowTakenIntoAccount[j])
                        {
                            // The bridge span is the last span of area j at or before this row.
                            // The assert checks that it exists and does not lie ahead.
                            YarnSegmentSpan lastSpan = spansBridge[j];

                            Debug.Assert(lastSpan != null && lastSpan.RowNumber <= row);

                            // Finds the bridge span's entry that belongs to area j. Its flags
                            // decide the forced side.
                            LinkedYarnSegmentSpan.PerColorData perColorData = null;
                            foreach (LinkedYarnSegmentSpan.PerColorData pcd in lastSpan.dataPerColor)
                            {
                                YcArea currentYcArea = S.YcAreas[S.YarnAreas[pcd.YAIndex].YcAreaIndex].SortedYcArea;
                                if (currentYcArea != null && currentYcArea.YcAreaIndex == j)
                                {
                                    perColorData = pcd;
                                    break;
                                }
                            }

                            // The collision for this exit is reported as a knit-out, not as a
                            // full-part row.
                            hasRowBeforeAction[j] = false;/* then explicit force the knit out */

                            if ((perColorData.PerColorFlags & ExpandedColorFlags.KnitOutForcedLeft) != 0)
                            {
                                knitOut[j] = YarnCarrierKnitOutAction.ToOutsideLeft;
                            }
                            else if ((perColorData.PerColorFlags & ExpandedColorFlags.KnitOutForcedRight) != 0)
                            {
                                knitOut[j] = YarnCarrierKnitOutAction.ToOutsideRight;
                            }
                            else if (yarnAreaIsKnitInOpositeSide[j])
                            {
                                knitOut[j] = YarnCarrierKnitOutAction.ToOutsideOther;
                            }
                            else
                            {
                                knitOut[j] = YarnCarrierKnitOutAction.ToOutsideSame;
                            } /* We can't expect that there is a knit in row for config.Carriage.Left (and Right) */

                            yaRowTakenIntoAccount[j] = -1;
                        }
                    }

                    // Pairwise step. For every area A with spans in this row, against every other
                    // area B, the code decides whether the two carriers act together. If they do
                    // not, it adds rules that keep them apart and reports conflicts with preset
                    // positions.
                    for (int thisYarnAreaCounter = 0; thisYarnAreaCounter < initAndOrKnitLine.Length; ++thisYarnAreaCounter)
                    {
                        if (initAndOrKnitLine[thisYarnAreaCounter])
                        {
                            for (int outerLoopYarnAreaCounter = 0; outerLoopYarnAreaCounter < initAndOrKnitLine.Length; ++outerLoopYarnAreaCounter)
                            {
                                if (thisYarnAreaCounter != outerLoopYarnAreaCounter)
                                {
                                    // Resolved per area before the walk, so both names and
                                    // positions refer to the area's carrier or magazin color.
                                    ColorEntry colorEntry1 = colorEntryForYarnAreaColor[thisYarnAreaCounter];
                                    ColorEntry colorEntry2 = colorEntryForYarnAreaColor[outerLoopYarnAreaCounter];
                                    string colorName1 = colorEntry1.Name;
                                    string colorName2 = colorEntry2.Name;

                                    // Two areas with the very same carrier entry get no rule
                                    // between them.
                                    if (colorEntry1.IsYarnCarrier && colorEntry2.IsYarnCarrier && colorEntry1 == colorEntry2)
                                        continue; /* Allow yarn carrier receving */


                                    // Start value: the area acts if it works in this row or plans
                                    // an exit.
                                    bool kA0 = knitsLine[thisYarnAreaCounter] || knitOut[thisYarnAreaCounter] != YarnCarrierKnitOutAction.None;
                                    bool kB0 = knitsLine[outerLoopYarnAreaCounter] || knitOut[outerLoopYarnAreaCounter] != YarnCarrierKnitOutAction.None;

                                    // The same two parts kept apart: hasRow for work,
                                    // hasRowKnitOut for an exit.
                                    bool hasRowA = knitsLine[thisYarnAreaCounter];
                                    bool hasRowAKnitOut = knitOut[thisYarnAreaCounter] != YarnCarrierKnitOutAction.None;
                                    bool hasRowB = knitsLine[outerLoopYarnAreaCounter];
                                    bool hasRowBKnitOut = knitOut[outerLoopYarnAreaCounter] != YarnCarrierKnitOutAction.None;

                                    // Stores the visual row of the latest work and the latest exit
                                    // for both areas. A later span row of the same visual row can
                                    // then treat them as simultaneous.
                                    if (hasRowA)
                                        visualRowIfColliding[thisYarnAreaCounter] = (int)visualRowOfCurrentRow;
                                    if (hasRowB)
                                        visualRowIfColliding[outerLoopYarnAreaCounter] = (int)visualRowOfCurrentRow;
                                    if (hasRowAKnitOut)
                                        visualRowIfKnitOutColliding[thisYarnAreaCounter] = (int)visualRowOfCurrentRow;
                                    if (hasRowBKnitOut)
                                        visualRowIfKnitOutColliding[outerLoopYarnAreaCounter] = (int)visualRowOfCurrentRow;

                                    // A carrier of A that is still outside at row start counts as
                                    // acting, even without work or an exit.
                                    if (states[thisYarnAreaCounter] == YarnCarrierState.OutsideLeft ||
                                            states[thisYarnAreaCounter] == YarnCarrierState.OutsideRight ||
                                            states[thisYarnAreaCounter] == YarnCarrierState.OutsideOther ||
                                            states[thisYarnAreaCounter] == YarnCarrierState.OutsideSame)
                                    {
                                        kA0 = true;
                                        hasRowA = true;
                                    }

                                    // If B also has spans, it counts as acting when it is outside.
                                    // If B has none but A acts, B may still act in another span
                                    // row of the same visual row.
                                    if (initAndOrKnitLine[outerLoopYarnAreaCounter])
                                    {
                                        if (states[outerLoopYarnAreaCounter] == YarnCarrierState.OutsideLeft ||
                                                states[outerLoopYarnAreaCounter] == YarnCarrierState.OutsideRight ||
                                                states[outerLoopYarnAreaCounter] == YarnCarrierState.OutsideOther ||
                                                states[outerLoopYarnAreaCounter] == YarnCarrierState.OutsideSame)
                                        {
                                            kB0 = true;
                                        }
                                    }
                                    else if (kA0 && !kB0)
                                    {
                                        // This only applies when the current visual row covers
                                        // more than one span row, for example start 3 and end 5.
                                        if (visualRowIndexOfColorStart[visualRowOfCurrentRow] >= 0
                                            && visualRowIndexOfColorEnd[visualRowOfCurrentRow] >= 0
                                            && visualRowIndexOfColorStart[visualRowOfCurrentRow] != visualRowIndexOfColorEnd[visualRowOfCurrentRow])
                                        { /* Between two rows of color, this belongs to the same visual row but is not the same row */
                                            if (hasRowA)
                                            {
                                                // For A's work, B acts if it already worked in this
                                                // visual row. Otherwise the rows of this visual row
                                                // are scanned for B's first non-full span, and B
                                                // acts only if its carrier is outside.
                                                if (visualRowIfColliding[outerLoopYarnAreaCounter] == visualRowOfCurrentRow)
                                                {
                                                    kB0 = true;
                                                }
                                                else
                                                {
                                                    // Set once B's first span in the visual row is
                                                    // found, which ends both the entry loop and the row
                                                    // loop.
                                                    bool suchAnRowWasNotFound = false;

                                                    for (int i = visualRowIndexOfColorStart[visualRowOfCurrentRow];
                                                        i <= visualRowIndexOfColorEnd[visualRowOfCurrentRow] && !suchAnRowWasNotFound; ++i)
                                                    {
                                                        foreach (YarnSegmentSpan span in spansOfSinglePatternA[yarnPattern].ColorRow(i))
                                                        {
                                                            if ((span.Flags & YarnSegmentSpan.SpanFlags.IsFullPartSpan) == 0 && span.Color != null)
                                                            {
                                                                foreach (LinkedYarnSegmentSpan.PerColorData pcd in span.dataPerColor)
                                                                {
                                                                    YcArea currentYcArea = null;
                                                                    if (pcd.YAIndex >= 0)
                                                                        currentYcArea = S.YcAreas[S.YarnAreas[(int)(pcd.YAIndex)].YcAreaIndex].SortedYcArea;

                                                                    if ((currentYcArea != null) && (outerLoopYarnAreaCounter == currentYcArea.YcAreaIndex))
                                                                    {
                                                                        if (states[outerLoopYarnAreaCounter] == YarnCarrierState.OutsideLeft ||
                                                                            states[outerLoopYarnAreaCounter] == YarnCarrierState.OutsideRight ||
                                                                            states[outerLoopYarnAreaCounter] == YarnCarrierState.OutsideOther ||
                                                                            states[outerLoopYarnAreaCounter] == YarnCarrierState.OutsideSame)
                                                                        {
                                                                            kB0 = true;
                                                                        }

                                                                        suchAnRowWasNotFound = true;
                                                                        break;
                                                                    }
                                                                }

                                                                if (suchAnRowWasNotFound)
                                                                    break;
                                                            }
                                                        }
                                                    }
                                                }
                                            }

                                            // For A's exit, B acts if it already exited in this
                                            // visual row. The scan after that marks B as acting
                                            // when its first non-full span finds its carrier
                                            // inside, the reverse of the work test above.
                                            if (hasRowAKnitOut)
                                            {
                                                if (visualRowIfKnitOutColliding[outerLoopYarnAreaCounter] == visualRowOfCurrentRow)
                                                {
                                                    kB0 = true;
                                                }

                                                // Separate flag for this scan, with the same meaning
                                                // and stop rule as in the work scan.
                                                bool suchAnRowWasNotFound = false;

                                                for (int i = visualRowIndexOfColorStart[visualRowOfCurrentRow];
                                                    i <= visualRowIndexOfColorEnd[visualRowOfCurrentRow] && !suchAnRowWasNotFound; ++i)
                                                {
                                                    foreach (YarnSegmentSpan span in spansOfSinglePatternA[yarnPattern].ColorRow(i))
                                                    {
                                                        if ((span.Flags & YarnSegmentSpan.SpanFlags.IsFullPartSpan) == 0 && span.Color != null)
                                                        {
                                                            foreach (LinkedYarnSegmentSpan.PerColorData pcd in span.dataPerColor)
                                                            {
                                                                YcArea currentYcArea = null;
                                                                if (pcd.YAIndex >= 0)
                                                                    currentYcArea = S.YcAreas[S.YarnAreas[(int)(pcd.YAIndex)].YcAreaIndex].SortedYcArea;

                                                                if ((currentYcArea != null) && (outerLoopYarnAreaCounter == currentYcArea.YcAreaIndex))
                                                                {
                                                                    if (states[outerLoopYarnAreaCounter] != YarnCarrierState.OutsideLeft &&
                                                                        states[outerLoopYarnAreaCounter] != YarnCarrierState.OutsideRight &&
                                                                        states[outerLoopYarnAreaCounter] != YarnCarrierState.OutsideOther &&
                                                                        states[outerLoopYarnAreaCounter] != YarnCarrierState.OutsideSame)
                                                                    {
                                                                        kB0 = true;
                                                                    }

                                                                    suchAnRowWasNotFound = true;
                                                                    break;
                                                                }
                                                            }

                                                            if (suchAnRowWasNotFound)
                                                                break;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // Rules are needed only when the two carriers do not both act.
                                    if (!(kA0 && kB0))
                                    {
                                        // The rule comes from the shared table, indexed by B's
                                        // state and A's exit. For example, A exiting ToOutsideLeft
                                        // while B is InsideSame gives AleftB for (A, B). When A
                                        // has no exit the None column yields Empty, and nothing is
                                        // added.
                                        YarnAreaRestrictions.BinaryRes restriction = restrictionsPerStateAndAction[(int)states[outerLoopYarnAreaCounter]][(int)knitOut[thisYarnAreaCounter]];
                                        // Areas in different parts, both with part numbers above
                                        // 0, do not constrain each other here.
                                        if (partnumber[thisYarnAreaCounter] > 0 && partnumber[outerLoopYarnAreaCounter] > 0 && partnumber[thisYarnAreaCounter] != partnumber[outerLoopYarnAreaCounter])
                                        {
                                            restriction = (YarnAreaRestrictions.BinaryRes)0 /* Empty */;
                                        }

                                        if (restriction != (YarnAreaRestrictions.BinaryRes)0 /* Empty */)
                                        {
                                            restrictionMatrix.AddRestriction(thisYarnAreaCounter, outerLoopYarnAreaCounter, restriction, ycAreaIgnoreMask);

                                            // The rule goes into the table either way. The check
                                            // only decides whether preset carrier positions
                                            // already contradict it.
                                            if (!CheckRestriction(colorEntryForYarnAreaColor[thisYarnAreaCounter], colorEntryForYarnAreaColor[outerLoopYarnAreaCounter], restriction))
                                            {

                                                // The mark covers A's last span in this row,
                                                // converted from half columns to columns by integer
                                                // halving. For example, 9..20 becomes columns 4..10.
                                                YarnSegmentSpan collisionSpan = lastSpans[thisYarnAreaCounter];

                                                // hasRowBeforeAction selects the full-part-row
                                                // message, otherwise the knit-out message. The
                                                // full-part message takes the names in B, A order.
                                                if (hasRowBeforeAction[thisYarnAreaCounter])
                                                {
                                                    if (!messagesSignatures.Contains((thisYarnAreaCounter, outerLoopYarnAreaCounter, typeof(YCA_YarnCarrierCollisionFullPartRowMessage))))
                                                    {
                                                        // Turns the span row into the row number used in
                                                        // messages.
                                                        int yarnRow = validPartnumbers[yarnPattern][row];
                                                        BackReferenceRectangle markedArea =
                                                            BackReferenceRectangle.ConstructWithStartAndEndPoint(
                                                                (uint)(collisionSpan.LeftColTimes2 / 2),
                                                                (uint)yarnRow,
                                                                (uint)(collisionSpan.RightColTimes2 / 2),
                                                                (uint)yarnRow);

                                                        var msg = new YCA_YarnCarrierCollisionFullPartRowMessage(colorName2, colorName1, null);
                                                        msg.Data.BackReferencePins.PinOffsets.Add(((int)markedArea.PinPosition.X, (int)markedArea.PinPosition.Y, null));
                                                        msg.Data.BackReferenceRectangles.Rectangles.Add(markedArea);
                                                        messagesSignatures.Add((thisYarnAreaCounter, outerLoopYarnAreaCounter, typeof(YCA_YarnCarrierCollisionFullPartRowMessage)));
                                                        messages.Add(msg);
                                                    }

                                                }
                                                else
                                                {
                                                    if (!messagesSignatures.Contains((thisYarnAreaCounter, outerLoopYarnAreaCounter, typeof(YCA_YarnCarrierCollisionDuringKnitOutMessage))))
                                                    {
                                                        int yarnRow = validPartnumbers[yarnPattern][row];
                                                        BackReferenceRectangle markedArea =
                                                            BackReferenceRectangle.ConstructWithStartAndEndPoint(
                                                                (uint)(collisionSpan.LeftColTimes2 / 2),
                                                                (uint)yarnRow,
                                                                (uint)(collisionSpan.RightColTimes2 / 2),
                                                                (uint)yarnRow);

                                                        var msg = new YCA_YarnCarrierCollisionDuringKnitOutMessage(colorName1, colorName2, null);
                                                        msg.Data.BackReferencePins.PinOffsets.Add(((int)markedArea.PinPosition.X, (int)markedArea.PinPosition.Y, null));
                                                        msg.Data.BackReferenceRectangles.Rectangles.Add(markedArea);
                                                        messagesSignatures.Add((thisYarnAreaCounter, outerLoopYarnAreaCounter, typeof(YCA_YarnCarrierCollisionDuringKnitOutMessage)));
                                                        messages.Add(msg);
                                                    }
                                                }
                                            }
                                        }

                                        // Knit-in rules when A works inside the bed in this row,
                                        // all requiring equal part numbers. B inside with A
                                        // OutsideSame gives R1, and B inside with A OutsideOther
                                        // gives R2. B OutsideOther gives R4 whatever A's state,
                                        // and both OutsideSame gives R3. Any other combination
                                        // adds nothing.
                                        if (knitsLine[thisYarnAreaCounter])
                                        {
                                            // Stays Empty when none of the cases match.
                                            YarnAreaRestrictions.BinaryRes knitInRestriction = (YarnAreaRestrictions.BinaryRes)0 /* Empty */;

                                            if (states[outerLoopYarnAreaCounter] == YarnCarrierState.InsideSame ||
                                                states[outerLoopYarnAreaCounter] == YarnCarrierState.InsideOther)
                                            {

                                                if (states[thisYarnAreaCounter] == YarnCarrierState.OutsideSame)
                                                {
                                                    if (partnumber[thisYarnAreaCounter] == partnumber[outerLoopYarnAreaCounter])
                                                    {
                                                        knitInRestriction = YarnAreaRestrictions.BinaryRes.R1_AOuterOrOtherSideThanB;
                                                    }
                                                }
                                                else if (states[thisYarnAreaCounter] == YarnCarrierState.OutsideOther)
                                                {
                                                    if (partnumber[thisYarnAreaCounter] == partnumber[outerLoopYarnAreaCounter])
                                                    {
                                                        knitInRestriction = YarnAreaRestrictions.BinaryRes.R2_ASameSideAndInnerB;
                                                    }
                                                }
                                            }
                                            else if (states[outerLoopYarnAreaCounter] == YarnCarrierState.OutsideOther)
                                            {
                                                if (partnumber[thisYarnAreaCounter] == partnumber[outerLoopYarnAreaCounter])
                                                {
                                                    knitInRestriction = YarnAreaRestrictions.BinaryRes.R4_ASameSideAndOuterB;
                                                }
                                            }
                                            else if (states[outerLoopYarnAreaCounter] == YarnCarrierState.OutsideSame
                                                    && partnumber[thisYarnAreaCounter] == partnumber[outerLoopYarnAreaCounter]
                                                    && states[thisYarnAreaCounter] == YarnCarrierState.OutsideSame)
                                            {
                                                knitInRestriction = YarnAreaRestrictions.BinaryRes.R3_AInnerOrOtherSideThanB;
                                            }

                                            // Same add-then-check pattern as the exit rule, with
                                            // separate message kinds.
                                            if (knitInRestriction != (YarnAreaRestrictions.BinaryRes)0 /* Empty */)
                                            {
                                                restrictionMatrix.AddRestriction(thisYarnAreaCounter, outerLoopYarnAreaCounter, knitInRestriction, ycAreaIgnoreMask);

                                                if (!CheckRestriction(colorEntryForYarnAreaColor[thisYarnAreaCounter], colorEntryForYarnAreaColor[outerLoopYarnAreaCounter], knitInRestriction))
                                                {
                                                    // A's last span in this row gives both the rectangle
                                                    // and a pin at its left end.
                                                    YarnSegmentSpan collisionSpan = lastSpans[thisYarnAreaCounter];

                                                    // Full-part work reports a full-part-row collision,
                                                    // otherwise a knit-in collision. Each kind has its
                                                    // own de-duplication key.
                                                    if (isFullWidthLine[thisYarnAreaCounter])
                                                    {
                                                        if (!messagesSignatures.Contains((thisYarnAreaCounter, outerLoopYarnAreaCounter, typeof(YCA_YarnCarrierCollisionFullPartRowMessage))))
                                                        {
                                                            int yarnRow = validPartnumbers[yarnPattern][row];
                                                            Position<int> pinPosition = new Position<int>(
                                                                collisionSpan.LeftColTimes2 / 2,
                                                                yarnRow);
                                                            EvidenceMessage msg = new YCA_YarnCarrierCollisionFullPartRowMessage(colorName2, colorName1, null);
                                                            msg.Data.BackReferencePins.PinOffsets.Add((pinPosition.X, pinPosition.Y, null));
                                                            msg.Data.BackReferenceRectangles.Rectangles.Add(
                                                                 BackReferenceRectangle.ConstructWithStartAndEndPoint(
                                                                    (uint)(collisionSpan.LeftColTimes2 / 2),
                                                                    (uint)yarnRow,
                                                                    (uint)(collisionSpan.RightColTimes2 / 2),
                                                                    (uint)yarnRow));
                                                            messagesSignatures.Add((thisYarnAreaCounter, outerLoopYarnAreaCounter, typeof(YCA_YarnCarrierCollisionFullPartRowMessage)));
                                                            messages.Add(msg);
                                                        }

                                                    }
                                                    else
                                                    {
                                                        if (!messagesSignatures.Contains((thisYarnAreaCounter, outerLoopYarnAreaCounter, typeof(YCA_YarnCarrierCollisionDuringKnitInMessage))))
                                                        {
                                                            int yarnRow = validPartnumbers[yarnPattern][row];
                                                            Position<int> pinPosition = new Position<int>(
                                                                collisionSpan.LeftColTimes2 / 2,
                                                                yarnRow);
                                                            EvidenceMessage msg =
                                                                new YCA_YarnCarrierCollisionDuringKnitInMessage(colorName1, colorName2, null);
                                                            msg.Data.BackReferencePins.PinOffsets.Add((pinPosition.X, pinPosition.Y, null));
                                                            msg.Data.BackReferenceRectangles.Rectangles.Add(
                                                                 BackReferenceRectangle.ConstructWithStartAndEndPoint(
                                                                    (uint)(collisionSpan.LeftColTimes2 / 2),
                                                                    (uint)yarnRow,
                                                                    (uint)(collisionSpan.RightColTimes2 / 2),
                                                                    (uint)yarnRow));
                                                            messagesSignatures.Add((thisYarnAreaCounter, outerLoopYarnAreaCounter, typeof(YCA_YarnCarrierCollisionDuringKnitInMessage)));
                                                            messages.Add(msg);
                                                        }

                                                    }

                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // State update, after the pairwise rules have read the old states. Work inside
                    // the bed sets InsideOther, and a planned exit overrides that with the
                    // matching outside state.
                    for (int j = 0; j < initAndOrKnitLine.Length; j++)
                    {
                        bool isExplicitlySet = false;

                        // Work alone leaves the carrier inside, on the other side.
                        if (knitsLine[j])
                        {
                            states[j] = YarnCarrierState.InsideOther;
                            isExplicitlySet = true;
                        }

                        // An exit wins over work in the same row, because it is applied second.
                        switch (knitOut[j])
                        {
                            case YarnCarrierKnitOutAction.ToOutsideSame:
                                {
                                    states[j] = YarnCarrierState.OutsideSame;
                                    isExplicitlySet = true;
                                    break;
                                }
                            case YarnCarrierKnitOutAction.ToOutsideOther:
                                {
                                    states[j] = YarnCarrierState.OutsideOther;
                                    isExplicitlySet = true;
                                    break;
                                }
                            case YarnCarrierKnitOutAction.ToOutsideLeft:
                                {
                                    states[j] = YarnCarrierState.OutsideLeft;
                                    isExplicitlySet = true;
                                    break;
                                }
                            case YarnCarrierKnitOutAction.ToOutsideRight:
                                {
                                    states[j] = YarnCarrierState.OutsideRight;
                                    isExplicitlySet = true;
                                    break;
                                }
                            default:
                                break;
                        }

                        // An area with spans but no work and no exit flips side. InsideOther and
                        // OutsideOther become InsideSame, InsideSame and OutsideSame become
                        // InsideOther, and OutsideLeft and OutsideRight stay as they are.
                        if (!isExplicitlySet && initAndOrKnitLine[j])
                        {
                            switch (states[j])
                            {
                                case YarnCarrierState.InsideOther:
                                    {
                                        states[j] = YarnCarrierState.InsideSame;
                                        break;
                                    }
                                case YarnCarrierState.OutsideOther:
                                    {
                                        states[j] = YarnCarrierState.InsideSame;
                                        break;
                                    }
                                case YarnCarrierState.InsideSame:
                                    {
                                        states[j] = YarnCarrierState.InsideOther;
                                        break;
                                    }
                                case YarnCarrierState.OutsideSame:
                                    {
                                        states[j] = YarnCarrierState.InsideOther;
                                        break;
                                    }
                            }

                            // A carrier that ends up InsideSame moves outside when its last span
                            // reaches a border. For carriers with a positive position, the right
                            // border gives OutsideSame and the left gives OutsideOther; for other
                            // carriers it is the reverse. For example, a left-sided carrier ending
                            // at maxRightTimes2 becomes OutsideOther.
                            if (lastSpans[j] != null && states[j] == YarnCarrierState.InsideSame)
                            {
                                YarnSegmentSpan span = lastSpans[j];
                                ColorEntry colorEntry = colorEntryForYarnAreaColor[j];

                                // Only the first matching border is used, so a span touching both
                                // borders takes the right-border result.
                                if (colorEntry.IsYarnCarrier)
                                {
                                    if (colorEntry.PositionOnTrack > 0) /* right sided */
                                    {
                                        if (span.RightColTimes2 == maxRightTimes2)
                                        {
                                            states[j] = YarnCarrierState.OutsideSame;
                                        }
                                        else if (span.LeftColTimes2 == minLeftTimes2)
                                        {
                                            states[j] = YarnCarrierState.OutsideOther;
                                        }
                                    }
                                    else /* left sided */
                                    {
                                        if (span.RightColTimes2 == maxRightTimes2)
                                        {
                                            states[j] = YarnCarrierState.OutsideOther;
                                        }
                                        else if (span.LeftColTimes2 == minLeftTimes2)
                                        {
                                            states[j] = YarnCarrierState.OutsideSame;
                                        }
                                    }
                                }
                                else
                                {

                                    // Non-carrier colors follow isRotatedCylinder (right gives
                                    // OutsideOther) or isFlatBad (right gives OutsideSame). With
                                    // mixed sides, either border gives OutsideSame.
                                    if (isRotatedCylinder)
                                    {
                                        if (span.RightColTimes2 == maxRightTimes2)
                                        {
                                            states[j] = YarnCarrierState.OutsideOther;
                                        }
                                        else if (span.LeftColTimes2 == minLeftTimes2)
                                        {
                                            states[j] = YarnCarrierState.OutsideSame;
                                        }
                                    }
                                    else if (isFlatBad)
                                    {
                                        if (span.RightColTimes2 == maxRightTimes2)
                                        {
                                            states[j] = YarnCarrierState.OutsideSame;
                                        }
                                        else if (span.LeftColTimes2 == minLeftTimes2)
                                        {
                                            states[j] = YarnCarrierState.OutsideOther;
                                        }
                                    }
                                    else if (span.RightColTimes2 == maxRightTimes2 || span.LeftColTimes2 == minLeftTimes2)
                                    {
                                        states[j] = YarnCarrierState.OutsideSame;
                                    }

                                }
                            }
                        }
                    }

                    // Single-area side preferences. The level suffix of each UnaryRes value sets
                    // its strength, and empty rows add none.
                    if (colorRow.Length > 0)
                    {
                        // For a full-width row only the first span is read.
                        if (colorRow.IsFullWidthRow)
                        { /* It is assumed that there is only one span per row in this case. */
                            YarnSegmentSpan span = colorRow[0];

                            // A first span without color skips the rest of this row, including the
                            // magazin and bridge steps below.
                            if (span.Color == null)
                                continue;
                            foreach (LinkedYarnSegmentSpan.PerColorData pcd in span.dataPerColor)
                            {

                                // Unresolved entries get a null area and add nothing.
                                YcArea currentYcArea = (pcd.YAIndex >= 0) ? S.YcAreas[S.YarnAreas[(int)(pcd.YAIndex)].YcAreaIndex].SortedYcArea /* should not be null */
                                    : null;
                                if (currentYcArea != null)
                                {
                                    int ycAreaIndex = currentYcArea.YcAreaIndex;

                                    // Only a knit-in adds level-3 preferences here, and only when
                                    // side rules are allowed.
                                    if ((pcd.PerColorFlags & ExpandedColorFlags.KnitingIn) != 0)
                                    {
                                        /* the full width yarn has been knitted in: Now we can define the restrictions */

                                        if (leftRightSideRestrictionsAllowed)
                                        {
                                            // Carrier colors get no level-3 preference from a
                                            // full-width knit-in.
                                            if (!pcd.ExpandedColor.Color.IsYarnCarrier)
                                            {
                                                bool wasAlreadyAssigned = false;
                                                if (numPartnumbers > 1)
                                                {
                                                    // Part half split: with 4 parts, parts 1 and 2
                                                    // prefer left and parts 3 and 4 prefer right. With
                                                    // an odd count the middle part gets neither, and
                                                    // then the direction rule applies.
                                                    if (partnumber[ycAreaIndex] - 1 < numPartnumbers / 2)
                                                    {
                                                        restrictionMatrix.AddRestriction(ycAreaIndex, YarnAreaRestrictions.UnaryRes.ALeftBorderPreferedLevel3);
                                                        wasAlreadyAssigned = true;
                                                    }
                                                    // Example with 3 parts: part 1 gives 0 < 1 and
                                                    // prefers left; part 2 matches neither test; part 3
                                                    // gives 2 >= 2 and prefers right.
                                                    if (partnumber[ycAreaIndex] - 1 >= numPartnumbers - numPartnumbers / 2)
                                                    {
                                                        restrictionMatrix.AddRestriction(ycAreaIndex, YarnAreaRestrictions.UnaryRes.ARightBorderPreferedLevel3);
                                                        wasAlreadyAssigned = true;
                                                    }
                                                }

                                                if (!wasAlreadyAssigned)
                                                {
                                                    // Direction rule when the part split gave nothing.
                                                    // Moving right prefers left for normal areas and
                                                    // right for opposite-side areas, and moving left is
                                                    // the mirror. With no direction, nothing is added.
                                                    CarriageDirectionForExpand direction = span.CombinedCarriageDirection;
                                                    if (direction == CarriageDirectionForExpand.toTheRight)
                                                    {
                                                        if (((YcArea)currentYcArea).YcOrMagazinIsKnitInOpositeSide)
                                                        {
                                                            restrictionMatrix.AddRestriction(ycAreaIndex, YarnAreaRestrictions.UnaryRes.ARightBorderPreferedLevel3);
                                                        }
                                                        else
                                                        {
                                                            restrictionMatrix.AddRestriction(ycAreaIndex, YarnAreaRestrictions.UnaryRes.ALeftBorderPreferedLevel3);
                                                        }
                                                    }
                                                    else if (direction == CarriageDirectionForExpand.toTheLeft)
                                                    {
                                                        if (((YcArea)currentYcArea).YcOrMagazinIsKnitInOpositeSide)
                                                        {
                                                            restrictionMatrix.AddRestriction(ycAreaIndex, YarnAreaRestrictions.UnaryRes.ALeftBorderPreferedLevel3);
                                                        }
                                                        else
                                                        {
                                                            restrictionMatrix.AddRestriction(ycAreaIndex, YarnAreaRestrictions.UnaryRes.ARightBorderPreferedLevel3);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        { /* Must stay on the right place at the tracks! */
                            // Partial rows give level-2 preferences. The part split comes first.
                            // Otherwise a span touching the left border prefers left and one
                            // touching the right border prefers right, both only for non-carrier
                            // colors that knit in or out in this row.
                            for (int i = 0; i < colorRow.Length; ++i)
                            {
                                YarnSegmentSpan span = colorRow[i];

                                if (span.Color != null &&
                                        (span.Flags & leftRightOrMagazinRestriction) == 0)
                                {

                                    foreach (LinkedYarnSegmentSpan.PerColorData pcd in span.dataPerColor)
                                    {
                                        bool wasAlreadyAssigned = false;
                                        YcArea currentYcArea = null;
                                        if (pcd.YAIndex >= 0)
                                            currentYcArea = S.YcAreas[S.YarnAreas[pcd.YAIndex].YcAreaIndex].SortedYcArea; /* should not be null */
                                        if (currentYcArea != null)
                                        {
                                            int ycAreaIndex = currentYcArea.YcAreaIndex;
                                            // Same part split as in the full-width case, at level
                                            // 2. With one part it never applies.
                                            if (numPartnumbers > 1)
                                            {
                                                if (partnumber[ycAreaIndex] - 1 < numPartnumbers / 2)
                                                {
                                                    restrictionMatrix.AddRestriction(ycAreaIndex, YarnAreaRestrictions.UnaryRes.ALeftBorderPreferedLevel2);
                                                    wasAlreadyAssigned = true;
                                                }
                                                if (partnumber[ycAreaIndex] - 1 >= numPartnumbers - numPartnumbers / 2)
                                                {
                                                    restrictionMatrix.AddRestriction(ycAreaIndex, YarnAreaRestrictions.UnaryRes.ARightBorderPreferedLevel2);
                                                    wasAlreadyAssigned = true;
                                                }
                                            }

                                            if (!wasAlreadyAssigned)
                                            {
                                                if (span.LeftColTimes2 <= minLeftTimes2)
                                                {
                                                    if (leftRightSideRestrictionsAllowed)
                                                    {
                                                        // The left case also needs firstColorAfterStart. The
                                                        // color must differ from that pattern's first color,
                                                        // so without the array this step adds no left
                                                        // preference.
                                                        if (firstColorAfterStart != null && pcd.ExpandedColor.Color.ColorIndexWithoutSubcolor != firstColorAfterStart[yarnPattern]
                                                            && !pcd.ExpandedColor.Color.IsYarnCarrier)
                                                        {
                                                            if ((pcd.PerColorFlags & ExpandedColorFlags.KnitingIn) != 0
                                                                || (pcd.PerColorFlags & ExpandedColorFlags.KnitingOut) != 0)
                                                            {
                                                                restrictionMatrix.AddRestriction(ycAreaIndex, YarnAreaRestrictions.UnaryRes.ALeftBorderPreferedLevel2);
                                                            }
                                                        }
                                                    }
                                                }
                                                // A span touching both borders can receive both
                                                // preferences.
                                                if (colorRow[i].RightColTimes2 >= maxRightTimes2)
                                                {
                                                    if (leftRightSideRestrictionsAllowed)
                                                    {
                                                        if (!pcd.ExpandedColor.Color.IsYarnCarrier)
                                                        {
                                                            if ((pcd.PerColorFlags & ExpandedColorFlags.KnitingIn) != 0
                                                                || (pcd.PerColorFlags & ExpandedColorFlags.KnitingOut) != 0)
                                                            {
                                                                restrictionMatrix.AddRestriction(ycAreaIndex, YarnAreaRestrictions.UnaryRes.ARightBorderPreferedLevel2);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // Spans with a separation column on their right prefer the left
                            // border, and spans with one on their left prefer the right border.
                            // Both need non-carrier, non-technic colors and allowed side rules.
                            for (int i = 0; i < colorRow.Length; i++)
                            {
                                if ((colorRow[i].Flags & leftRightOrMagazinRestriction) == 0 && colorRow[i].Color != null)
                                {
                                    if (colorRow[i].NextSeperationColRightTimes2 >= 0)
                                    {
                                        foreach (LinkedYarnSegmentSpan.PerColorData pcd in colorRow[i].dataPerColor)
                                        {
                                            // Unresolved areas map to -1 and are skipped.
                                            int ycAreaIndex = S.YcAreas[S.YarnAreas[(int)(pcd.YAIndex)].YcAreaIndex].SortedYcArea?.YcAreaIndex ?? -1;

                                            if (ycAreaIndex >= 0)
                                            {
                                                bool wasAlreadyAssigned = false;

                                                if (numPartnumbers > 1)
                                                {
                                                    if (partnumber[ycAreaIndex] - 1 < numPartnumbers / 2)
                                                    {
                                                        restrictionMatrix.AddRestriction(ycAreaIndex, YarnAreaRestrictions.UnaryRes.ALeftBorderPreferedLevel2);
                                                        wasAlreadyAssigned = true;
                                                    }
                                                    if (partnumber[ycAreaIndex] - 1 >= numPartnumbers - numPartnumbers / 2)
                                                    {
                                                        restrictionMatrix.AddRestriction(ycAreaIndex, YarnAreaRestrictions.UnaryRes.ARightBorderPreferedLevel2);
                                                        wasAlreadyAssigned = true;
                                                    }
                                                }

                                                if (!wasAlreadyAssigned)
                                                {
                                                    // Applies only when the part split above gave
                                                    // nothing.
                                                    if (!pcd.ExpandedColor.Color.IsYarnCarrier && !pcd.ExpandedColor.Color.IsTechnic)
                                                    {
                                                        if (leftRightSideRestrictionsAllowed)
                                                        {
                                                            int exceptYcAreaLeft = S.YcAreas[S.YarnAreas[(int)(pcd.YAIndex)].YcAreaIndex].SortedYcArea?.YcAreaIndex ?? -1;
                                                            bool exceptYcAreaLeftAllowed = true;
                                                            var exceptYcAreaLeftYcValue = S.YcAreas[S.YarnAreas[(int)(pcd.YAIndex)].YcAreaIndex].SortedYcArea?.YcColorFromLastRecolor ?? Key16.Empty;
                                                            // When YcColorPerYcArea is given, an area whose
                                                            // previous recolor key has carrier or technic type
                                                            // gets no level-1 preference here.
                                                            if (YcColorPerYcArea != null)
                                                            {
                                                                if (exceptYcAreaLeftYcValue.GetTableColorType() == TableColorTypes.YarnCarrierColor || exceptYcAreaLeftYcValue.GetTableColorType() == TableColorTypes.TechnicColor)
                                                                {
                                                                    exceptYcAreaLeftAllowed = false; /* the yarn carrier has to be first aligned, so this color can never be on left side */
                                                                }
                                                            }

                                                            if (exceptYcAreaLeftAllowed && exceptYcAreaLeft >= 0)
                                                            {
                                                                // Level-1 left only for a single-part pattern or an
                                                                // area in part 1.
                                                                if ((numPartnumbers == 1 || (partnumber[exceptYcAreaLeft] == 1)))
                                                                {
                                                                    restrictionMatrix.AddRestriction(exceptYcAreaLeft, YarnAreaRestrictions.UnaryRes.ALeftBorderPreferedLevel1);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // The right-side case has no part-split step; it goes straight
                                    // to the level-1 test.
                                    if (colorRow[i].NextSeperationColLeftTimes2 >= 0)
                                    {
                                        foreach (LinkedYarnSegmentSpan.PerColorData pcd in colorRow[i].dataPerColor)
                                        {
                                            if (!pcd.ExpandedColor.Color.IsYarnCarrier && !pcd.ExpandedColor.Color.IsTechnic)
                                            {
                                                if (leftRightSideRestrictionsAllowed)
                                                {
                                                    int exceptYcAreaRightIfExists = S.YcAreas[S.YarnAreas[(int)(pcd.YAIndex)].YcAreaIndex].SortedYcArea?.YcAreaIndex ?? -1;

                                                    bool exceptYcAreaRightAllowed = true;
                                                    var exceptYcAreaLeftYcValue = S.YcAreas[S.YarnAreas[(int)(pcd.YAIndex)].YcAreaIndex].SortedYcArea?.YcColorFromLastRecolor ?? Key16.Empty;
                                                    if (YcColorPerYcArea != null)
                                                    {
                                                        if (exceptYcAreaLeftYcValue.GetTableColorType() == TableColorTypes.YarnCarrierColor || exceptYcAreaLeftYcValue.GetTableColorType() == TableColorTypes.TechnicColor)
                                                        {
                                                            exceptYcAreaRightAllowed = false; /* the yarn carrier has to be first aligned, so this color can never be on left side */
                                                        }
                                                    }

                                                    // The extra bound keeps the part lookup inside
                                                    // partnumber.
                                                    if (exceptYcAreaRightAllowed && exceptYcAreaRightIfExists >= 0 && exceptYcAreaRightIfExists < partnumber.Length)
                                                    {
                                                        // Level-1 right only for a single-part pattern or an
                                                        // area in the last part. For example, with 3 parts
                                                        // that is part 3.
                                                        if (
                                                                (numPartnumbers == 1 || (partnumber[exceptYcAreaRightIfExists] == numPartnumbers))
                                                                )
                                                        {
                                                            restrictionMatrix.AddRestriction(exceptYcAreaRightIfExists, YarnAreaRestrictions.UnaryRes.ARightBorderPreferedLevel1);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Magazin colors with a left or right base position prefer that border at
                        // level 1 in every row where they appear.
                        for (int i = 0; i < colorRow.Length; ++i)
                        {
                            YarnSegmentSpan span = colorRow[i];

                            if (span.Color != null)
                            {

                                foreach (LinkedYarnSegmentSpan.PerColorData pcd in span.dataPerColor)
                                {
                                    ColorEntry colorEntry = pcd.ExpandedColor.Color;

                                    if (colorEntry.IsMagazin)
                                    {
                                        BasePosition basePos = colorEntry.BasePosition;

                                        if (basePos == BasePosition.Left)
                                        {
                                            if (leftRightSideRestrictionsAllowed)
                                            {
                                                if (!pcd.ExpandedColor.Color.IsYarnCarrier)
                                                {
                                                    // An unresolved area gives -1, which AddRestriction
                                                    // skips.
                                                    int ycAreaIndex = S.YcAreas[S.YarnAreas[(int)(pcd.YAIndex)].YcAreaIndex].SortedYcArea?.YcAreaIndex ?? -1;

                                                    restrictionMatrix.AddRestriction(ycAreaIndex, YarnAreaRestrictions.UnaryRes.ALeftBorderPreferedLevel1);
                                                }
                                            }
                                        }
                                        else if (basePos == BasePosition.Right)
                                        {
                                            if (leftRightSideRestrictionsAllowed)
                                            {
                                                if (!pcd.ExpandedColor.Color.IsYarnCarrier)
                                                {
                                                    int ycAreaIndex = S.YcAreas[S.YarnAreas[(int)(pcd.YAIndex)].YcAreaIndex].SortedYcArea?.YcAreaIndex ?? -1;

                                                    restrictionMatrix.AddRestriction(ycAreaIndex, YarnAreaRestrictions.UnaryRes.ARightBorderPreferedLevel1);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Bridge step. Each colored span of the row is compared with every area's
                        // bridge span, using the states just updated for this row.
                        foreach (YarnSegmentSpan span in colorRow)
                        {
                            if ((span.Flags & leftRightOrMagazinRestriction) == 0 && span.Color != null)
                            {
                                for (int lastSpanIndex = 0; lastSpanIndex < spansBridge.Length; ++lastSpanIndex)
                                {
                                    YarnSegmentSpan lastSpan = spansBridge[lastSpanIndex];
                                    if (lastSpan != null)
                                    {
                                        // A bridge span from an earlier row is ignored once its
                                        // area is outside the bed. Bridge spans from this row
                                        // always take part.
                                        if (lastSpan.RowNumber != row
                                                && (states[lastSpanIndex] == YarnCarrierState.OutsideLeft ||
                                                    states[lastSpanIndex] == YarnCarrierState.OutsideRight ||
                                                    states[lastSpanIndex] == YarnCarrierState.OutsideSame ||
                                                    states[lastSpanIndex] == YarnCarrierState.OutsideOther))
                                            continue;

                                        if ((lastSpan.Flags & leftRightOrMagazinRestriction) == 0)
                                        {
                                            foreach (LinkedYarnSegmentSpan.PerColorData pcd in span.dataPerColor)
                                            {
                                                int yarnAreaOfThisRow = -1;
                                                if (pcd.YAIndex >= 0)
                                                {
                                                    yarnAreaOfThisRow = S.YcAreas[S.YarnAreas[(int)(pcd.YAIndex)].YcAreaIndex].SortedYcArea?.YcAreaIndex ?? -1;
                                                }

                                                foreach (LinkedYarnSegmentSpan.PerColorData pcdOfLastSpan in lastSpan.dataPerColor)
                                                {
                                                    int yarnAreaOfLastSpan = -1;
                                                    if (pcdOfLastSpan.YAIndex >= 0)
                                                    {
                                                        yarnAreaOfLastSpan = S.YcAreas[S.YarnAreas[(int)(pcdOfLastSpan.YAIndex)].YcAreaIndex].SortedYcArea?.YcAreaIndex ?? -1;
                                                    }

                                                    // The pair needs two different resolved areas. A
                                                    // span compared with its own bridge entry is
                                                    // skipped.
                                                    if (yarnAreaOfThisRow != yarnAreaOfLastSpan && yarnAreaOfThisRow >= 0 && yarnAreaOfLastSpan >= 0)
                                                    {

                                                        ColorEntry colorEntry1 = colorEntryForYarnAreaColor[yarnAreaOfThisRow];
                                                        ColorEntry colorEntry2 = colorEntryForYarnAreaColor[yarnAreaOfLastSpan];
                                                        string colorName1 = colorEntry1.Name;
                                                        string colorName2 = colorEntry2.Name;

                                                        // Entries sharing the very same carrier need no
                                                        // rule.
                                                        if (colorEntry1.IsYarnCarrier && colorEntry2.IsYarnCarrier && colorEntry1 == colorEntry2)
                                                            continue; /* Allow yarn carrier receving */

                                                        // Overlap in half columns is the larger left and the
                                                        // smaller right. For example, spans 10..20 and
                                                        // 16..30 give 16..20, an overlap; 10..20 and 26..30
                                                        // give 26 > 20, a gap.
                                                        int leftH;
                                                        int rightH;

                                                        if (span.LeftColTimes2 < lastSpan.LeftColTimes2)
                                                        {
                                                            leftH = lastSpan.LeftColTimes2;
                                                        }
                                                        else
                                                        {
                                                            leftH = span.LeftColTimes2;
                                                        }

                                                        if (span.RightColTimes2 < lastSpan.RightColTimes2)
                                                        {
                                                            rightH = span.RightColTimes2;
                                                        }
                                                        else
                                                        {
                                                            rightH = lastSpan.RightColTimes2;
                                                        }

                                                        if (rightH >= leftH)
                                                        {
                                                            // On overlap, the bridge area's state picks the
                                                            // rule. InsideSame gives R5 for (this, bridge),
                                                            // InsideOther gives R4, and other states add
                                                            // nothing.
                                                            if (states[yarnAreaOfLastSpan] == YarnCarrierState.InsideSame)
                                                            {
                                                                YarnAreaRestrictions.BinaryRes restriction = YarnAreaRestrictions.BinaryRes.R5_AotherSideThanB;
                                                                restrictionMatrix.AddRestriction(yarnAreaOfThisRow, yarnAreaOfLastSpan, restriction, ycAreaIgnoreMask);

                                                                if (!CheckRestriction(colorEntryForYarnAreaColor[yarnAreaOfThisRow], colorEntryForYarnAreaColor[yarnAreaOfLastSpan], restriction))
                                                                {
                                                                    if (!messagesSignatures.Contains((yarnAreaOfThisRow, yarnAreaOfLastSpan, typeof(YCA_YarnCarrierCollisionMessage))))
                                                                    {

                                                                        int yarnRow = validPartnumbers[yarnPattern][row];
                                                                        BackReferenceRectangle markedArea =
                                                                           BackReferenceRectangle.ConstructWithStartAndEndPoint(
                                                                               (uint)(span.LeftColTimes2 / 2),
                                                                               (uint)yarnRow,
                                                                               (uint)(span.RightColTimes2 / 2),
                                                                               (uint)yarnRow);
                                                                        var msg = new YCA_YarnCarrierCollisionMessage(colorName1, colorName2, null);
                                                                        msg.Data.BackReferencePins.PinOffsets.Add(((int)markedArea.PinPosition.X, (int)markedArea.PinPosition.Y, null));
                                                                        msg.Data.BackReferenceRectangles.Rectangles.Add(markedArea);
                                                                        messagesSignatures.Add((yarnAreaOfThisRow, yarnAreaOfLastSpan, typeof(YCA_YarnCarrierCollisionMessage)));
                                                                        messages.Add(msg);
                                                                    }
                                                                }
                                                            }
                                                            else if (states[yarnAreaOfLastSpan] == YarnCarrierState.InsideOther)
                                                            {
                                                                // Same add, check and report steps as the R5 case.
                                                                YarnAreaRestrictions.BinaryRes restriction = YarnAreaRestrictions.BinaryRes.R4_ASameSideAndOuterB;
                                                                restrictionMatrix.AddRestriction(yarnAreaOfThisRow, yarnAreaOfLastSpan, restriction, ycAreaIgnoreMask);

                                                                if (!CheckRestriction(colorEntryForYarnAreaColor[yarnAreaOfThisRow], colorEntryForYarnAreaColor[yarnAreaOfLastSpan], restriction))
                                                                {
                                                                    if (!messagesSignatures.Contains((yarnAreaOfThisRow, yarnAreaOfLastSpan, typeof(YCA_YarnCarrierCollisionMessage))))
                                                                    {
                                                                        int yarnRow = validPartnumbers[yarnPattern][row];
                                                                        BackReferenceRectangle markedArea =
                                                                            BackReferenceRectangle.ConstructWithStartAndEndPoint(
                                                                                (uint)(span.LeftColTimes2 / 2),
                                                                                (uint)yarnRow,
                                                                                (uint)(span.RightColTimes2 / 2),
                                                                                (uint)yarnRow);
                                                                        var msg = new YCA_YarnCarrierCollisionMessage(colorName1, colorName2, null);
                                                                        msg.Data.BackReferencePins.PinOffsets.Add(((int)markedArea.PinPosition.X, (int)markedArea.PinPosition.Y, null));
                                                                        msg.Data.BackReferenceRectangles.Rectangles.Add(markedArea);
                                                                        messagesSignatures.Add((yarnAreaOfThisRow, yarnAreaOfLastSpan, typeof(YCA_YarnCarrierCollisionMessage)));
                                                                        messages.Add(msg);
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // With no overlap, the area of the left span gets
                                                            // AleftB towards the area of the right span, with
                                                            // the left area written first.
                                                            if (lastSpan.LeftColTimes2 > span.RightColTimes2)
                                                            {
                                                                YarnAreaRestrictions.BinaryRes restriction = YarnAreaRestrictions.BinaryRes.AleftB;
                                                                restrictionMatrix.AddRestriction(yarnAreaOfThisRow, yarnAreaOfLastSpan, restriction, ycAreaIgnoreMask);

                                                                if (!CheckRestriction(colorEntryForYarnAreaColor[yarnAreaOfThisRow], colorEntryForYarnAreaColor[yarnAreaOfLastSpan], restriction))
                                                                {
                                                                    if (!messagesSignatures.Contains((yarnAreaOfThisRow, yarnAreaOfLastSpan, typeof(YCA_YarnCarrierCollisionMessage))))
                                                                    {
                                                                        int yarnRow = validPartnumbers[yarnPattern][row];
                                                                        BackReferenceRectangle markedArea =
                                                                            BackReferenceRectangle.ConstructWithStartAndEndPoint(
                                                                                (uint)(span.LeftColTimes2 / 2),
                                                                                (uint)yarnRow,
                                                                                (uint)(span.RightColTimes2 / 2),
                                                                                (uint)yarnRow);

                                                                        var msg = new YCA_YarnCarrierCollisionMessage(colorName1, colorName2, null);
                                                                        msg.Data.BackReferencePins.PinOffsets.Add(((int)markedArea.PinPosition.X, (int)markedArea.PinPosition.Y, null));
                                                                        msg.Data.BackReferenceRectangles.Rectangles.Add(markedArea);
                                                                        messagesSignatures.Add((yarnAreaOfThisRow, yarnAreaOfLastSpan, typeof(YCA_YarnCarrierCollisionMessage)));
                                                                        messages.Add(msg);
                                                                    }
                                                                }
                                                            }
                                                            else if (span.LeftColTimes2 > lastSpan.RightColTimes2)
                                                            {
                                                                // Here the bridge span lies left, so it comes first.
                                                                YarnAreaRestrictions.BinaryRes restriction = YarnAreaRestrictions.BinaryRes.AleftB;
                                                                restrictionMatrix.AddRestriction(yarnAreaOfLastSpan, yarnAreaOfThisRow, restriction, ycAreaIgnoreMask);

                                                                if (!CheckRestriction(colorEntryForYarnAreaColor[yarnAreaOfLastSpan], colorEntryForYarnAreaColor[yarnAreaOfThisRow], restriction))
                                                                {
                                                                    if (!messagesSignatures.Contains((yarnAreaOfLastSpan, yarnAreaOfThisRow, typeof(YCA_YarnCarrierCollisionMessage))))
                                                                    {
                                                                        int yarnRow = validPartnumbers[yarnPattern][row];
                                                                        BackReferenceRectangle markedArea =
                                                                            BackReferenceRectangle.ConstructWithStartAndEndPoint(
                                                                                (uint)(span.LeftColTimes2 / 2),
                                                                                (uint)yarnRow,
                                                                                (uint)(span.RightColTimes2 / 2),
                                                                                (uint)yarnRow);

                                                                        var msg = new YCA_YarnCarrierCollisionMessage(colorName1, colorName2, null);
                                                                        msg.Data.BackReferencePins.PinOffsets.Add(((int)markedArea.PinPosition.X, (int)markedArea.PinPosition.Y, null));
                                                                        msg.Data.BackReferenceRectangles.Rectangles.Add(markedArea);
                                                                        messagesSignatures.Add((yarnAreaOfLastSpan, yarnAreaOfThisRow, typeof(YCA_YarnCarrierCollisionMessage)));
                                                                        messages.Add(msg);

                                                                    }
                                                                }
                                                            }

                                                            /* Update distances for not touching spans */
                                                            if ((pcd.ExpandedColor.Color.IsYarnCarrier && pcdOfLastSpan.ExpandedColor.Color.IsYarnCarrier) == false)
                                                            {
                                                                // Gaps are recorded unless both colors are carriers.
                                                                // leftH and rightH are recomputed with the same max
                                                                // and min as above.
                                                                if (span.LeftColTimes2 < lastSpan.LeftColTimes2)
                                                                {
                                                                    leftH = lastSpan.LeftColTimes2;
                                                                }
                                                                else
                                                                {
                                                                    leftH = span.LeftColTimes2;
                                                                }

                                                                if (span.RightColTimes2 < lastSpan.RightColTimes2)
                                                                {
                                                                    rightH = span.RightColTimes2;
                                                                }
                                                                else
                                                                {
                                                                    rightH = lastSpan.RightColTimes2;
                                                                }
                                                                if (leftH >= rightH)
                                                                {
                                                                    // Gap in half columns minus one, halved with integer
                                                                    // division before dividing by needlesPerInch. For
                                                                    // example, leftH 20 and rightH 10 give 9, then 9 / 2
                                                                    // = 4, and with needlesPerInch 8 that is 0.5.
                                                                    int distanceInNeedles = (leftH - rightH - 1);
                                                                    float distanceInInch = distanceInNeedles / 2 / needlesPerInch;

                                                                    if (distanceInInch >= 0f)
                                                                    {

                                                                        if (span.RowNumber != lastSpan.RowNumber && (pcdOfLastSpan.PerColorFlags & ExpandedColorFlags.ShouldBeKnittingOut) != 0)
                                                                        {
                                                                            /* do not update distances if last span has been knit out (important for triangle-between -> minimal needle distabce*/
                                                                        }
                                                                        else
                                                                        {
                                                                            // Pairs listed as equivalent in
                                                                            // masksOfEquivalentYcAreas, by their two-bit mask,
                                                                            // get no gap. For example, areas 1 and 3 form mask
                                                                            // 0b1010.
                                                                            ulong areaMask = (1ul << yarnAreaOfThisRow) | (1ul << yarnAreaOfLastSpan);
                                                                            bool areaMaskInMergeInfo = false;
                                                                            if (masksOfEquivalentYcAreas != null)
                                                                            {
                                                                                areaMaskInMergeInfo = masksOfEquivalentYcAreas.Contains(areaMask);
                                                                            }

                                                                            if (!areaMaskInMergeInfo)
                                                                            {
                                                                                // UpdateMinDistance writes one ordered cell, so both
                                                                                // directions are recorded.
                                                                                restrictionMatrix.UpdateMinDistance(yarnAreaOfThisRow, yarnAreaOfLastSpan, distanceInInch, distanceInNeedles);
                                                                                restrictionMatrix.UpdateMinDistance(yarnAreaOfLastSpan, yarnAreaOfThisRow, distanceInInch, distanceInNeedles);
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }

                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                }

                /*YarnAreaIndex*/
                for (int i = 0; i < partnumber.Length; ++i)
                {
                    // After each pattern, areas with a lower part number must lie left of areas
                    // with a higher one. partnumber is indexed by area index here, and negative
                    // part numbers take no part.
                    for (int j = 0; j < partnumber.Length; ++j)
                    {
                        if (partnumber[i] >= 0 && partnumber[j] >= 0 && partnumber[i] < partnumber[(int)j])
                        {
                            YarnAreaRestrictions.BinaryRes restriction = YarnAreaRestrictions.BinaryRes.AleftB;

                            // Added for every pattern, so the same pair can be merged in more than
                            // once.
                            restrictionMatrix.AddRestriction(i, j, restriction, ycAreaIgnoreMask);

                            // This message is not de-duplicated, so a conflicting pair reports
                            // once per pattern that orders it.
                            if (!CheckRestriction(colorEntryForYarnAreaColor[i], colorEntryForYarnAreaColor[(int)j], restriction))
                            {
                                EvidenceMessage msg =
                                    new YCA_LeftRightOrderOfYarnCarriersNotValidForPartArrangementMessage(colorEntryForYarnAreaColor[i].Name, colorEntryForYarnAreaColor[j].Name, null);
                                messages.Add(msg);
                            }
                        }
                    }
                }
            }

            // Final passes over the whole order. Each adds to the same table, and none reads the
            // per-row state arrays.
            AddLeftRightPreferencesLevel3(S, centerOfPattern, yarnAreaCount, restrictionMatrix, leftRightSideRestrictionsAllowed, firstColorAfterStart);

            // Works from the plating colors in the spans, not from anything computed above.
            AddConflictsForPlatingColorElements(S, restrictionMatrix, ycAreaIgnoreMask);

            // Reads numStiches filled during the row walk, so it must run after it.
            AddRestrictionsForUnusedTechnicColorsWithNoPreset(S, yarnAreaCount, restrictionMatrix, ycAreaIgnoreMask);

            // Returns at once when side rules are not allowed.
            AddLeftRightPreferencesForMagazinColors(S, yarnAreaCount, restrictionMatrix, leftRightSideRestrictionsAllowed);

            // Adds only single-area rules, which are not affected by ycAreaIgnoreMask.
            AddMustBeAloneOnTrackForQYcs(S, yarnAreaCount, restrictionMatrix);

            return restrictionMatrix;
        }

        /// <summary>
        /// Tests a rule against preset carrier positions. Anything that is not a pair of carriers
        /// on one track passes, including nulls. The sign of PositionOnTrack is the side, with zero
        /// counting as non-negative, and absolute values are compared for the rest. For example, R1
        /// with -3 and -1 passes (same side, 3 &gt; 1), and R2 with 3 and -1 fails (different
        /// sides).
        /// </summary>
        internal static bool CheckRestriction(ColorEntry colorEntry1, ColorEntry colorEntry2, YarnAreaRestrictions.BinaryRes res)
        {
            if (colorEntry1 == null || colorEntry2 == null || colorEntry1.IsYarnCarrier == false || colorEntry2.IsYarnCarrier == false)
                return true;


            // Carriers on different tracks never block each other here.
            if (colorEntry1.Track != colorEntry2.Track)
            {
                /* ignore, tracks and the side aren't checked here, since tracks are entirely disjoint */
                return true;
            }

            // Each case returns true when the preset positions satisfy the rule and otherwise
            // falls through to false.
            switch (res)
            {
                case YarnAreaRestrictions.BinaryRes.AleftB:
                    if (colorEntry1.PositionOnTrack < colorEntry2.PositionOnTrack)
                        return true;
                    break;
                case YarnAreaRestrictions.BinaryRes.ArightB:
                    if (colorEntry1.PositionOnTrack > colorEntry2.PositionOnTrack)
                        return true;
                    break;
                // R1 passes on different sides, or on the same side when A's absolute position is
                // larger. For example, 4 and 2 pass, 2 and 4 fail.
                case YarnAreaRestrictions.BinaryRes.R1_AOuterOrOtherSideThanB:
                    if ((colorEntry1.PositionOnTrack < 0) != (colorEntry2.PositionOnTrack < 0))
                        return true;
                    if (Math.Abs(colorEntry1.PositionOnTrack) > Math.Abs(colorEntry2.PositionOnTrack))
                        return true;
                    break;
                // R2 needs the same side and a smaller absolute position for A. For example, -1
                // and -3 pass.
                case YarnAreaRestrictions.BinaryRes.R2_ASameSideAndInnerB:
                    if ((colorEntry1.PositionOnTrack < 0) != (colorEntry2.PositionOnTrack < 0))
                        return false;
                    if (Math.Abs(colorEntry1.PositionOnTrack) < Math.Abs(colorEntry2.PositionOnTrack))
                        return true;
                    break;
                // R3 passes on different sides, or on the same side with a smaller absolute
                // position for A.
                case YarnAreaRestrictions.BinaryRes.R3_AInnerOrOtherSideThanB:
                    if ((colorEntry1.PositionOnTrack < 0) != (colorEntry2.PositionOnTrack < 0))
                        return true;
                    if (Math.Abs(colorEntry1.PositionOnTrack) < Math.Abs(colorEntry2.PositionOnTrack))
                        return true;
                    break;
                // R4 needs the same side and a larger absolute position for A.
                case YarnAreaRestrictions.BinaryRes.R4_ASameSideAndOuterB:
                    if ((colorEntry1.PositionOnTrack < 0) != (colorEntry2.PositionOnTrack < 0))
                        return false;
                    if (Math.Abs(colorEntry1.PositionOnTrack) > Math.Abs(colorEntry2.PositionOnTrack))
                        return true;
                    break;
                // R5 passes only on different sides. For example, -2 and 0 pass, because zero
                // counts as non-negative.
                case YarnAreaRestrictions.BinaryRes.R5_AotherSideThanB:
                    if ((colorEntry1.PositionOnTrack < 0) != (colorEntry2.PositionOnTrack < 0))
                        return true;
                    break;
                // Conflict never passes.
                case YarnAreaRestrictions.BinaryRes.Conflict:
                    return false;
            }
            // Rules not listed here, Empty among them, fall through to false.
            return false;
        }

        /// <summary>
        /// combination[i] is the carrier-table area assigned to area i of the magazin table, or
        /// negative when unassigned. Unary scores are summed for the assigned areas. Then every
        /// assigned pair (i, j), diagonal included, adds its binary score only when that score is
        /// not negative. For example, score 10 with a pair score of -5 stays 10, and with +3 it
        /// becomes 13. combination must not be longer than the magazin table.
        /// </summary>
        internal static int GetScoreOfCombination(int[] combination, YarnCarrierAreaRestrictionMatrix ycRestrictionMatrix, YarnCarrierAreaRestrictionMatrix magazinRestrictionMatrix)
        {
            int score = 0;

            // Rules are copied out per area once, so the loops below index plain arrays.
            YarnAreaRestrictions.UnaryRes[] magazinUnaryRestrictions = magazinRestrictionMatrix.AreaInfos.Select(a => a.unaryRestriction).ToArray();
            YarnAreaRestrictions.UnaryRes[] ycUnaryRestrictions = ycRestrictionMatrix.AreaInfos.Select(a => a.unaryRestriction).ToArray();
            RestrictionNode[][] magazinBinaryRestrictions = magazinRestrictionMatrix.AreaInfos.Select(a => a.binaryRestrictions).ToArray();
            RestrictionNode[][] ycBinaryRestrictions = ycRestrictionMatrix.AreaInfos.Select(a => a.binaryRestrictions).ToArray();

            for (int i = 0; i < combination.Length; ++i)
            {
                // Index into the carrier table for magazin area i.
                int indexOfYcSH105 = combination[i];
                if (indexOfYcSH105 >= 0)
                {
                    YarnAreaRestrictions.UnaryRes magazinSH20Restriction = magazinUnaryRestrictions[i];
                    YarnAreaRestrictions.UnaryRes ycSH105Restriction = ycUnaryRestrictions[indexOfYcSH105];

                    score += YarnAreaRestrictions.UnaryScore(
                        ycSH105Restriction,
                        magazinSH20Restriction
                        );
                }
            }


            for (int i = 0; i < combination.Length; ++i)
            {
                if (combination[i] >= 0)
                {
                    for (int j = 0; j < combination.Length; ++j)
                    {
                        if (combination[j] >= 0)
                        {
                            // The magazin cell uses the magazin indexes; the carrier cell uses the
                            // mapped indexes.
                            YarnAreaRestrictions.BinaryRes restrictionMagazin = magazinBinaryRestrictions[i][j].restriction;
                            YarnAreaRestrictions.BinaryRes restrictionYcSH105 = ycBinaryRestrictions[combination[i]][combination[j]].restriction;

                            // Math.Max(score, score + x) adds x only when x is not negative.
                            score = Math.Max(score, score + YarnAreaRestrictions.BinaryScore(restrictionYcSH105, restrictionMagazin));
                        }
                    }
                }
            }

            return score;
        }

        /// <summary>
        /// The color stored for this area at construction, the carrier or magazin key value when
        /// built by BuildRestrictionMatrix.
        /// </summary>
        internal int GetYarnColorOfIndex(int index)
        {
            return AreaInfos[index].color;
        }

        /// <summary>
        /// There are two yarn carriers of the same color: It is like a plating color in front or in a back loop. 
        /// With regarding to the Actionlist (= Phx.Components.Technic.YarnManagement.ISpansOfOrder), the yarn carriersa are named differently but in fact it is the same color.
        /// That is why there may not be any gaps between, since the gaps would not automatically catched again (just one span in the span list).
        /// </summary>
        /// <param name="spansOfOrder"></param>
        /// <param name="restrictionMatrix"></param>
        /// <param name="ycAreaIgnoreMask"></param>
        private static void AddConflictsForPlatingColorElements(SpansOfOrder spansOfOrder, YarnCarrierAreaRestrictionMatrix restrictionMatrix, ulong ycAreaIgnoreMask)
        {
            // For each colored span, collects the areas of all entries that have a plating color
            // and marks every pair among them as Conflict. AddRestriction mirrors each one. For
            // example, three such entries give pairs (1, 0), (2, 0) and (2, 1). Unresolved areas,
            // -1, are skipped.
            foreach (SpansOfSinglePattern spansOfSinglePattern in spansOfOrder.SpansOfSinglePattern)
            {
                foreach (YarnSegmentSpanRow row in spansOfSinglePattern.ColorRows)
                {
                    foreach (YarnSegmentSpan span in row)
                    {
                        if (span.Color == null)
                            continue;

                        // Areas come out in entry order. Spans with fewer than two plating entries
                        // add nothing.
                        int[] ycAreas = span.dataPerColor.Where(d => d.ExpandedColor.PlatingColor != null)
                            .Select(d => spansOfOrder.YcAreas[spansOfOrder.YarnAreas[d.YAIndex].YcAreaIndex].SortedYcArea?.YcAreaIndex ?? -1)
                            .ToArray();

                        for (int index1 = 1; index1 < ycAreas.Length; ++index1)
                        {
                            for (int index2 = 0; index2 < index1; ++index2)
                            {
                                if (ycAreas[index1] >= 0 && ycAreas[index2] >= 0)
                                    restrictionMatrix.AddRestriction(ycAreas[index1], ycAreas[index2], YarnAreaRestrictions.BinaryRes.Conflict, ycAreaIgnoreMask);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Computes a stitch-weighted center per area and flags areas that use the first color
        /// after start of their pattern. When side rules are allowed, those flagged non-carrier
        /// areas get a level-3 right preference.
        /// </summary>
        private static void AddLeftRightPreferencesLevel3(SpansOfOrder spansOfOrder, int centerOfPattern, int matrixSize, YarnCarrierAreaRestrictionMatrix restrictionMatrix, bool leftRightSideRestrictionsAllowed, int[] firstColorAfterStart)
        {

            SpansOfSinglePattern[] originalSpansOfSinglePatternA = spansOfOrder.SpansOfSinglePattern;
            long[] areaCenterSum = new long[matrixSize];
            int[] numberOfStichesPerArea = new int[matrixSize];
            int[] checkArea = new int[matrixSize];
            bool[] isInitialyZeroParamet = new bool[matrixSize];
            double[] centerOfYarnArea = new double[matrixSize];
            ColorEntry[] colorEntryForYarnAreaColor = new ColorEntry[matrixSize];

            for (int originalSpansOfSinglePatternIndex = 0; originalSpansOfSinglePatternIndex < originalSpansOfSinglePatternA.Length; ++originalSpansOfSinglePatternIndex)
            {
                foreach (LinkedYarnSegmentSpanRow row in originalSpansOfSinglePatternA[originalSpansOfSinglePatternIndex].LinkedColorRows)
                {
                    foreach (LinkedYarnSegmentSpan span in row)
                    {
                        if (span.Color != null)
                        {
                            foreach (LinkedYarnSegmentSpan.PerColorData pcd in (span).dataPerColor)
                            {
                                int yarnAreaIndex = -1;
                                if (pcd.YAIndex >= 0)
                                    yarnAreaIndex = spansOfOrder.YcAreas[spansOfOrder.YarnAreas[(int)(pcd.YAIndex)].YcAreaIndex].SortedYcArea?.YcAreaIndex ?? -1;

                                if (yarnAreaIndex >= 0)
                                {
                                    // Flags are set only when firstColorAfterStart is given. Each
                                    // pattern compares against its own entry.
                                    if (firstColorAfterStart != null && pcd.ExpandedColor.Color.ColorIndexWithoutSubcolor == firstColorAfterStart[originalSpansOfSinglePatternIndex])
                                    {
                                        isInitialyZeroParamet[yarnAreaIndex] = true; /* avoid knit in at left side */
                                    }

                                    // Per span, the width is w = |R - L| + 1 half columns and the
                                    // weighted center is (|L + R| + 1) * w / 2 with integer
                                    // division. For example, L 10 and R 20 give w 11 and (31 * 11)
                                    // / 2 = 170.
                                    int stichWidth = Math.Abs(span.RightColTimes2 - span.LeftColTimes2) + 1;
                                    long sumCenter = (Math.Abs(span.LeftColTimes2 + span.RightColTimes2) + 1)
                                        * stichWidth / 2;

                                    numberOfStichesPerArea[yarnAreaIndex] += stichWidth;
                                    areaCenterSum[yarnAreaIndex] += sumCenter;
                                    colorEntryForYarnAreaColor[yarnAreaIndex] = pcd.ExpandedColor.Color;
                                    checkArea[yarnAreaIndex]++;
                                }
                            }
                        }
                    }
                }
            }

            // The center is the weighted sum divided by the width; areas without stitches keep 0.
            // The single span above gives 170 / 11, about 15.45.
            for (int i = 0; i < centerOfYarnArea.Length; ++i)
            {
                if (numberOfStichesPerArea[i] > 0)
                    centerOfYarnArea[i] = (double)areaCenterSum[i] / (double)(numberOfStichesPerArea[i]);
            }

            int[] indexAreaSortedByCenter = new int[matrixSize];
            for (int i = 0; i < matrixSize; ++i)
                indexAreaSortedByCenter[i] = i;
            Array.Sort(indexAreaSortedByCenter, (a, b) => (centerOfYarnArea[a] - centerOfYarnArea[b]) < 0 ? -1 : 1);

            int firstPreferingLeftSide = Math.Min(matrixSize / 2, 6);

            YarnAreaRestrictions.UnaryRes restrictType = YarnAreaRestrictions.UnaryRes.ARightBorderPreferedLevel1
                                                    | YarnAreaRestrictions.UnaryRes.ARightBorderPreferedLevel2;
            YarnAreaRestrictions.UnaryRes restrictType2 = YarnAreaRestrictions.UnaryRes.ALeftBorderPreferedLevel1
                                                    | YarnAreaRestrictions.UnaryRes.ALeftBorderPreferedLevel2;

            for (int i = 0; i < firstPreferingLeftSide; ++i)
            {
                double centerOfWholePattern = centerOfPattern * 2;
                double fuzzyBorder = .1d;
                if (centerOfYarnArea[indexAreaSortedByCenter[i]] < (centerOfWholePattern * (1.0 - fuzzyBorder)) - 1.0
                                && (restrictionMatrix.AreaInfos[indexAreaSortedByCenter[i]].unaryRestriction & restrictType) == (YarnAreaRestrictions.UnaryRes)0 /* Empty */
                        )
                {
                    if (leftRightSideRestrictionsAllowed)
                    {
                        if (!isInitialyZeroParamet[indexAreaSortedByCenter[i]])
                        {
                            var colorEntry = colorEntryForYarnAreaColor[indexAreaSortedByCenter[i]];
                            if (numberOfStichesPerArea[indexAreaSortedByCenter[i]] > 0)
                            {
                                if (colorEntry == null || !colorEntry.IsYarnCarrier)
                                {
                                    // restrictionMatrix.AddRestriction(indexAreaSortedByCenter[i], YarnAreaRestrictions.UnaryRes.ALeftBorderPreferedLevel4); (other version: UnaryRes holds preference levels 0-3 only, its 16 bits used up)
                                }
                            }
                        }
                    }
                }

                int yarnAreaIndex = indexAreaSortedByCenter[matrixSize - 1 - i];
                if (centerOfYarnArea[yarnAreaIndex] > (centerOfWholePattern * (1.0 + fuzzyBorder)) + 1.0
                        && (restrictionMatrix.AreaInfos[yarnAreaIndex].unaryRestriction & restrictType2) == (YarnAreaRestrictions.UnaryRes)0 /* Empty */
                        )
                {
                    if (leftRightSideRestrictionsAllowed)
                    {
                        var colorEntry = colorEntryForYarnAreaColor[yarnAreaIndex];
                        if (numberOfStichesPerArea[yarnAreaIndex] > 0)
                        {
                            if (colorEntry == null || !colorEntry.IsYarnCarrier)
                            {
                                // restrictionMatrix.AddRestriction(yarnAreaIndex, YarnAreaRestrictions.UnaryRes.ARightBorderPreferedLevel4); (other version: UnaryRes holds preference levels 0-3 only, its 16 bits used up)
                            }
                        }
                    }
                }
            }

            // Flagged areas that are not carriers prefer the right border at level 3. A null
            // colorEntry counts as not a carrier.
            for (int i = 0; i < isInitialyZeroParamet.Length; ++i)
            {
                if (isInitialyZeroParamet[i])
                {
                    ColorEntry colorEntry = colorEntryForYarnAreaColor[i];
                    if (colorEntry == null || !colorEntry.IsYarnCarrier)
                    {
                        if (leftRightSideRestrictionsAllowed)
                        {
                            restrictionMatrix.AddRestriction(i, YarnAreaRestrictions.UnaryRes.ARightBorderPreferedLevel3);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Yarn colors given from the magazin are locked to be at specific places
        /// </summary>
        /// <param name="s"></param>
        /// <param name="matrixSize"></param>
        /// <param name="restrictionMatrix"></param>
        /// <param name="leftRightSideRestrictionsAllowed"></param>
        private static void AddLeftRightPreferencesForMagazinColors(SpansOfOrder s, int matrixSize, YarnCarrierAreaRestrictionMatrix restrictionMatrix, bool leftRightSideRestrictionsAllowed)
        {
            // Does nothing unless side rules are allowed. For each area whose key is a magazin
            // color present in the carrier table, that entry's base position gives a level-1 left
            // or right preference.
            if (!leftRightSideRestrictionsAllowed)
                return;

            // matrixSize must not exceed SortedYcAreas.Length, because each index is read without
            // a bound check.
            for (int i = 0; i < matrixSize; ++i)
            {
                // The key must have magazin type and exist in the carrier table before it is
                // looked up.
                if (s.SortedYcAreas[i].ycOrMagazinKey.GetTableColorType() == TableColorTypes.MagazinColor
                    && ((ITableRefBase)(s.ColorFactory.ycTable)).ContainsKey(s.SortedYcAreas[i].ycOrMagazinKey))
                {
                    ITableItemRefYc ycColor = s.ColorFactory.ycTable[s.SortedYcAreas[i].ycOrMagazinKey];
                    if (ycColor.BasePosition == BasePosition.Left)
                    {
                        restrictionMatrix.AddRestriction(i, YarnAreaRestrictions.UnaryRes.ALeftBorderPreferedLevel1);
                    }
                    else if (ycColor.BasePosition == BasePosition.Right)
                    {
                        restrictionMatrix.AddRestriction(i, YarnAreaRestrictions.UnaryRes.ARightBorderPreferedLevel1);
                    }
                }
            }
        }


        /// <summary>
        /// Areas that stay unexempted get R3 against every other area, mirrored both ways by
        /// AddRestriction. An area is exempt when it has stitches, when its assigned carrier index
        /// is positive and (index - 65) % 4 is neither 1 nor 2, or when its usage is
        /// FromYcTableIsForceUseForMachine.
        /// </summary>
        private static void AddRestrictionsForUnusedTechnicColorsWithNoPreset(SpansOfOrder s, int matrixSize, YarnCarrierAreaRestrictionMatrix restrictionMatrix, ulong ycAreaIgnoreMask)
        {
            // Starts all false. Any of the three tests below can set an entry, and none clears it.
            bool[] noRestriction = new bool[matrixSize];
            for (int i = 0; i < matrixSize; ++i)
            {
                noRestriction[i] |= (restrictionMatrix.AreaInfos[i].numStiches > 0);
            }

            for (int i = 0; i < matrixSize; ++i)
            {
                if (i < (s.SortedYcAreas?.Length ?? 0) && s.SortedYcAreas != null && s.SortedYcAreas[i].AssignedYarnCarrierIndex > 0)
                {
                    // For example, 66 gives 1 and 67 gives 2, so neither is exempt by this test;
                    // 65 gives 0 and 68 gives 3, so both are exempt. C# keeps the sign of the
                    // remainder, so 2 gives -3 and is exempt.
                    int modulo = (s.SortedYcAreas[i].AssignedYarnCarrierIndex - 65) % 4;
                    if (modulo != 1 && modulo != 2)
                    {
                        noRestriction[i] = true;
                    }
                }
            }

            for (int i = 0; i < matrixSize; ++i)
            {
                if (i < (s.SortedYcAreas?.Length ?? 0) && s.SortedYcAreas != null && s.SortedYcAreas[i].Usage == YcAreaUsage.FromYcTableIsForceUseForMachine)
                {
                    noRestriction[i] = true;
                }
            }

            // Each unexempted area i adds R3 to (i, j) for all j, and the mirror also writes (j,
            // i). Two unexempted areas therefore collect rules in both directions twice.
            for (int i = 0; i < matrixSize; ++i)
            {
                if (!noRestriction[i])
                {
                    for (int j = 0; j < matrixSize; ++j)
                    {
                        if (i != j)
                        {
                            YarnAreaRestrictions.BinaryRes restriction = YarnAreaRestrictions.BinaryRes.R3_AInnerOrOtherSideThanB;
                            restrictionMatrix.AddRestriction(i, j, restriction, ycAreaIgnoreMask);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Areas whose weftYarnFalgs hit MaskIsSchussfaden, and whose design color key is neither
        /// technic nor carrier type, get AMustBeAloneOnTrack. Indexes beyond SortedYcAreas are
        /// skipped.
        /// </summary>
        private static void AddMustBeAloneOnTrackForQYcs(SpansOfOrder s, int matrixSize, YarnCarrierAreaRestrictionMatrix restrictionMatrix)
        {
            for (int i = 0; i < matrixSize; ++i)
            {
                if (i < (s.SortedYcAreas?.Length ?? 0))
                {
                    YcArea currentArea = s.SortedYcAreas[i];
                    if ((currentArea.weftYarnFalgs & ExpandedColorFlags.MaskIsSchussfaden) != 0)
                    {
                        // The type comes from the design color key, not from the carrier or
                        // magazin key used elsewhere in this class.
                        TableColorTypes type = currentArea.DesignColorKey.GetTableColorType();
                        if (type != TableColorTypes.TechnicColor && type != TableColorTypes.YarnCarrierColor)
                        {
                            YarnAreaRestrictions.UnaryRes restriction = YarnAreaRestrictions.UnaryRes.AMustBeAloneOnTrack;
                            restrictionMatrix.AddRestriction(i, restriction);
                        }
                    }
                }

            }
        }
    }
}
