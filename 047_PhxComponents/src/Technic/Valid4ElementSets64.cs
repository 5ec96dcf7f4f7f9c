/*
 * Enumerates every group of position indices that could share one track (groups of 1, 2 or 4, one
 * per track slot). For each group it tests every slot ordering against unary and binary area
 * restrictions, z-order relations, fixed tracks and fixed columns, and keeps the groups that have
 * at least one non-fatal ordering. CreateFromRestrictions must run first: it stores the inputs,
 * checks that a z-layering exists, builds together and apart bitmasks, fills v4, then computes
 * stack heights and calls FindSetsWithValidDistance. That filter drops groups below the minimum
 * distance class or without an ordering inside the tolerated problems, runs a clique search over
 * the survivors, scores and sorts them, and derives a copy restricted to valid bits.
 * SetMinDistance reruns only the filtering stage, and the properties expose the results. Every
 * group is a ulong with one bit per position index, so only indices 0 to 63 can be represented.
 */
using Phx.Components;
using Phx.Components.Technic;
using Phx.Components.Technic.YarnAreaCalculator;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using static Phx.Components.Technic.YarnAreaCalculator.YarnAreaRestrictions;

namespace Phx.Components.Technic
{
    /// <summary>
    /// Positions are numbered 0..numPositions-1. Indices below numValidYarnCarriers are valid
    /// carriers, and the next numPseudoYarnCarriers indices count as carriers for occupancy. All
    /// state is filled by CreateFromRestrictions and later replaced by SetMinDistance.
    /// </summary>
    public class Valid4ElementSets64
    {
       
        /// <summary>
        /// Describes one accepted ordering of a group. It holds the ordering's row in the
        /// permutation table matching the track size, the slot score, the ProblemKind flags it
        /// raised, and a byte of occupied slots.
        /// </summary>
        internal struct ValidPermutationDescription
        {
            /// <summary>
            /// Used as a row index into permutations1, permutations2 or permutations4, depending on
            /// numPositionsPerTrack; FindValidPermuation and the enumeration loops look it up in
            /// the same table.
            /// </summary>
            internal  int permutationIndex; //index in permutations4
            internal  int score;
            internal  ProblemKind problems;
            /// <summary>
            /// Bit j is set when slot j of this ordering holds a carrier. FindAllValidPermuations
            /// sets it from the index range, and the enumeration loops OR further bits in from
            /// their isYarnCarrier flags.
            /// </summary>
            internal byte occupiedPositions;
            public override string ToString()
            {
                string text = "(I:" + permutationIndex + ", S:" + score + ", P:" + problems + ", M:" + occupiedPositions.ToString("X2");
                return base.ToString();
            }
        }
        /// <summary>
        /// One candidate track group together with the data used to filter and rank it.
        /// </summary>
        internal struct ValidSetDescription
        {
            /// <summary>
            /// Holds one bit per member position. In v4DistanceOKOnlyRealFdfs this mask has every
            /// bit at or above NumValidBits cleared.
            /// </summary>
            internal ulong SetMask;
            /// <summary>
            /// Used as the tie-breaker in every sort, after ScoreFromValidBits; a higher value
            /// sorts first.
            /// </summary>
            internal int  Score => ScoreFromZOrder + ScoreFromCliques;
            
            /// <summary>
            /// Sum of the pairwise distance counts of the members that lie inside the restriction
            /// matrix. Its NumLeadingZeros is compared with minLeadingZeros; single-element groups
            /// get a fresh, empty instance.
            /// </summary>
            internal Phx.Components.Technic.YarnAreaCalculator.YarnCarrierAreaRestrictionMatrix.DistanceCounts DistanceCounts;
            /// <summary>
            /// Sorted by score, descending. Groups stored in v4 never have null here, because
            /// groups without an ordering are not stored.
            /// </summary>
            internal ValidPermutationDescription[] ValidPermuations;
            /// <summary>
            /// Union of the transitive below-masks of all members, filled by FindZInformation.
            /// </summary>
            internal ulong MaskOfSmalerBits;
            internal int SumOfStackHeightAbove;
            internal int MaxStackHeightAbove;
            /// <summary>
            /// Max stack height times 10 plus the sum of stack heights; for example, max 2 and sum
            /// 3 give 23.
            /// </summary>
            internal int ScoreFromZOrder;
            internal int ScoreFromCliques;
            /// <summary>
            /// Number of members whose index is below numValidYarnCarriers + numPseudoYarnCarriers;
            /// used as the primary sort key.
            /// </summary>
            internal int ScoreFromValidBits;
            /// <summary>
            /// OR of the flags of all kept orderings plus the group-level soft flags (locked
            /// tracks, equivalence, alone-on-track).
            /// </summary>
            internal ProblemKind combinedProblemMask;
            public override string ToString()
            {
                return SetMask.ToString("X10")+" "+DistanceCounts?.ToString()+ " "+combinedProblemMask.ToString();
            }
        }
        
        /// <summary>
        /// A maximal clique found by BronKerbosh, with its member mask and the number of members.
        /// </summary>
        internal struct MaximalClique
        {
            public ulong Mask;
            public int BitCount;
            public override string ToString()
            {
                return Mask.ToString("X10")+" "+BitCount.ToString();
            }
        }
        /// <summary>
        /// Per-slot weights that ScoreOfSet adds when a valid carrier sits in that slot; only the
        /// first numPositionsPerTrack entries are read.
        /// </summary>
        readonly int[] scoreFactorOfPosition = new int[] { 1, 2, 10, 1 };
        /// <summary>
        /// Single ordering for one-slot tracks.
        /// </summary>
        readonly uint[][] permutations1 = new uint[1][]
        {
            new uint[1] { 0 }
        };
        /// <summary>
        /// Both orderings for two-slot tracks. Entry [i] names the group member that goes into slot
        /// i.
        /// </summary>
        readonly uint[][] permutations2 = new uint[2][]
        {
            new uint[2] { 0, 1 },
            new uint[2] { 1, 0 }
        };
        /// <summary>
        /// All 24 orderings of four slots; row k gives, for each slot, the index of the group
        /// member placed there. Rows must stay in place, because stored permutationIndex values
        /// refer back to them by position.
        /// </summary>
        readonly uint[][] permutations4 = new uint[24][]
       {
            new uint[] { 0,1,2,3 },
            new uint[] { 0,1,3,2 },
            new uint[] { 0,2,1,3 },
            new uint[] { 0,2,3,1 },
            new uint[] { 0,3,1,2 },
            new uint[] { 0,3,2,1 },
            new uint[] { 1,0,2,3 },
            new uint[] { 1,0,3,2 },
            new uint[] { 1,2,0,3 },
            new uint[] { 1,2,3,0 },
            new uint[] { 1,3,0,2 },
            new uint[] { 1,3,2,0 },
            new uint[] { 2,0,1,3 },
            new uint[] { 2,0,3,1 },
            new uint[] { 2,1,0,3 },
            new uint[] { 2,1,3,0 },
            new uint[] { 2,3,0,1 },
            new uint[] { 2,3,1,0 },
            new uint[] { 3,1,2,0 },
            new uint[] { 3,1,0,2 },
            new uint[] { 3,2,1,0 },
            new uint[] { 3,2,0,1 },
            new uint[] { 3,0,1,2 },
            new uint[] { 3,0,2,1 }
        };

        internal readonly int numPositions;
        internal readonly int numTracks;
        internal readonly int numPositionsPerTrack;
        /// <summary>
        /// Filled by CalculateCliques, sorted by size descending, with single-member cliques
        /// removed.
        /// </summary>
        private List<MaximalClique> cliques=null;

        /// <summary>
        /// Groups that pass the hard together/apart tests and have at least one non-fatal ordering,
        /// in ascending lexicographic order of their member indices.
        /// </summary>
        private ValidSetDescription[] v4;

        /// <summary>
        /// Subset of v4 that meets the distance threshold and the tolerated problems, sorted by
        /// valid-bit count and then Score.
        /// </summary>
        private ValidSetDescription[] v4DistanceOK;
        /// <summary>
        /// Copy of v4DistanceOK with the masks cut to the valid bits, and with empty masks and
        /// masks equal to the previously kept mask removed.
        /// </summary>
        private ValidSetDescription[] v4DistanceOKOnlyRealFdfs;

        /// <summary>
        /// False when some position appears in no group of v4DistanceOK; in that case the clique
        /// search is skipped.
        /// </summary>
        private bool allBitsCanBeCovered;

        private readonly int numValidYarnCarriers;
        private readonly int numPseudoYarnCarriers;
        /// <summary>
        /// Bit mask with one bit for each position; set to all ones when numPositions reaches 64.
        /// </summary>
        private readonly ulong maskOfAllBits;

        /// <summary>
        /// Copy of the restriction matrix, indexed by two position indices. Indices beyond its size
        /// have no restriction and are bound-checked before lookup.
        /// </summary>
        private RestrictionDescriptor[,] binaryRestrictions=null;
        private YarnAreaRestrictions.UnaryRes[] unaryRestrictions=null;
        private YarnAreaRestrictions.UnaryRes[] additionalUnaryRestrictions = null;
        private int[] fixedTracks=null;
        private int[] fixedColumnes=null;
        private  ulong maskOfValidYarnCarriers;
        /// <summary>
        /// Bit j in entry i means position j lies below position i in z-order; an entry of 0 puts a
        /// position in the lowest layer.
        /// </summary>
        private ulong[] maskOfSmalerElements =null;
        private ulong[] transitiveClosureOfMaskOfSmalerElements=null;
        private bool[] isSmalerThanSomething = null;
        private bool[] isLargerThanSomething = null;
        /// <summary>
        /// For each index, the positions that must share its track, including its own bit. A group
        /// is rejected unless it contains the whole mask.
        /// </summary>
        private ulong[] mustBeTogether = null;
        /// <summary>
        /// Same as mustBeTogether, but built for every index; a violation only adds
        /// IgnoreLockedTracks instead of rejecting the group.
        /// </summary>
        private ulong[] mustBeTogetherDueToLockedTracks = null;
        /// <summary>
        /// Positions that must not share a track with the index. Any overlap with a group rejects
        /// the group.
        /// </summary>
        private ulong[] canNotBeTogether = null;
        private ulong[] canNotBeTogetherDueToLockedTracks = null;
        /// <summary>
        /// For each valid carrier, the equivalence mask that contains it. When several masks
        /// contain the index, the last one in the input wins.
        /// </summary>
        private ulong[] masksOfEquivalentYcAreasByYcAreaIndex = null;
        /// <summary>
        /// Minimum NumLeadingZeros a group's DistanceCounts must have to stay in v4DistanceOK; set
        /// by SetMinDistance.
        /// </summary>
        private int minLeadingZeros=0;
        /// <summary>
        /// Indexed by slot within a track (0..numPositionsPerTrack-1); tells whether that slot lies
        /// on the left side.
        /// </summary>
        private readonly bool[] isLeftSide;
        private readonly int columeShift;
        /// <summary>
        /// Entry k is the union of all v4DistanceOK masks that contain k, so it includes k itself
        /// once k appears anywhere. It serves as the adjacency used by BronKerbosh.
        /// </summary>
        private ulong[] compatibleFdfs = null;
        /// <summary>
        /// For each position, the list of indices that never share a group with it.
        /// </summary>
        private int[][] nonCompatibleFdfs = null;
        /// <summary>
        /// OR of the restriction problem masks of all groups stored in v4.
        /// </summary>
        private ProblemKind overallProblemMask;
        
        /// <summary>
        /// Only stores dimensions. numPositions is tracks times slots; for example, 8 tracks of 4
        /// slots give 32 positions and maskOfAllBits 0xFFFFFFFF. The 64 case is handled separately
        /// because C# masks ulong shift counts to six bits, so 1 &lt;&lt; 64 would yield 1 and the
        /// mask would become 0.
        /// </summary>
        internal Valid4ElementSets64(int  numValidYarnCarriers,int numPseudoYarnCarriers, int numTracks,int numPositionsPerTrack,bool[] isLeftSide,int columeShift)
        {
            int numPositions = numTracks * numPositionsPerTrack;
            minLeadingZeros = 0;
            this.numValidYarnCarriers = numValidYarnCarriers;
            this.numPseudoYarnCarriers = numPseudoYarnCarriers;
            this.numPositions = numPositions;
            
            this.numTracks = numTracks;
            this.numPositionsPerTrack = numPositionsPerTrack;
            this.isLeftSide = isLeftSide;
            this.columeShift = columeShift;
            if (numPositions >= 64)
                maskOfAllBits = ulong.MaxValue;
            else
                maskOfAllBits = (((ulong)1) << numPositions) - 1;
        }

        /// <summary>
        /// Builds everything in a fixed order: z-order check, restriction copy, pair masks, group
        /// enumeration for the track size, z information, then distance filtering. The arrays
        /// passed in are kept by reference. fixedTracks and fixedColumnes need an entry per
        /// position, with -1 meaning not fixed. A failed z-order check or an unsupported track size
        /// returns early and leaves the group arrays unset.
        /// </summary>
        internal  FDFTrackAssignmentCalculation.TrackAssignmentStatusMessageID  CreateFromRestrictions(YarnCarrierAreaRestrictionMatrix restrictions, YarnAreaRestrictions.UnaryRes[] additionalUnaryRestrictions, int[] fixedTracks,int[] fixedColumnes,ulong[] maskOfSmalerElements,bool[] isSmalerThanSomething,bool[] isLargerThanSomething, 
                (int,int)[] trackRange, ulong maskOfValidYarnCarriers,ulong[] masksOfEquivalentYcAreas,ProblemKind toleratedProblems)
        {
            FDFTrackAssignmentCalculation.TrackAssignmentStatusMessageID zOrderResult; 
            this.maskOfSmalerElements = maskOfSmalerElements;
            this.isSmalerThanSomething = isSmalerThanSomething;
            this.isLargerThanSomething = isLargerThanSomething;
            this.fixedTracks = fixedTracks;
            this.fixedColumnes= fixedColumnes;
            this.maskOfValidYarnCarriers = maskOfValidYarnCarriers;
            this.minLeadingZeros = 0;
            // Runs before anything else because it needs only maskOfSmalerElements and
            // fixedTracks; any result other than TrackAssignmentZCheckOk is returned unchanged.
            zOrderResult = CheckZOrder();
            if (zOrderResult != FDFTrackAssignmentCalculation.TrackAssignmentStatusMessageID.TrackAssignmentZCheckOk)
            { return (zOrderResult); }
            

            
            // The matrix may be smaller than numPositions. Higher indices then take part in no
            // restriction, and SetIsValid2/SetIsValid4 route them to the occupancy checks instead.
            binaryRestrictions = new RestrictionDescriptor[restrictions.GetSize(), restrictions.GetSize()];
            unaryRestrictions = new YarnAreaRestrictions.UnaryRes[restrictions.GetSize()];
            this.additionalUnaryRestrictions = additionalUnaryRestrictions;
            for (int i = 0; i< this.binaryRestrictions.GetLength(0);i++)
            {
                this.unaryRestrictions[i] = restrictions.AreaInfos[i].unaryRestriction;
                YarnCarrierAreaRestrictionMatrix.RestrictionNode[] oneRow = restrictions.AreaInfos[i].binaryRestrictions;
                for (int k=0;k<binaryRestrictions.GetLength(1);k++)
                {
                    YarnCarrierAreaRestrictionMatrix.RestrictionNode node = oneRow[k];
                    this.binaryRestrictions[i, k].Restriction = node.restriction;
                    this.binaryRestrictions[i, k].distanceCounts = node.DistCounts;
                }
            }
            int[] fixedTracksArray = this.fixedTracks.ToArray();
            this.mustBeTogether = new ulong[numPositions];
            this.canNotBeTogether = new ulong[numPositions];
            this.mustBeTogetherDueToLockedTracks = new ulong[numPositions];
            this.canNotBeTogetherDueToLockedTracks = new ulong[numPositions];
            this.masksOfEquivalentYcAreasByYcAreaIndex = new ulong[numPositions];
            // The loop variable is a position index, not a track number.
            for (int trk=0;trk<numPositions;trk++)
            {
                // Setting the own bit lets a group that holds only this index satisfy the
                // contains-whole-mask test.
                this.mustBeTogether[trk] |= (((ulong)1) << trk);
                this.mustBeTogetherDueToLockedTracks[trk] |= (((ulong)1) << trk);
                // Equivalence is recorded only for valid carriers; other indices keep a zero mask,
                // which every group satisfies.
                if (masksOfEquivalentYcAreas != null && trk < numValidYarnCarriers)
                {
                    foreach (ulong mask in masksOfEquivalentYcAreas)
                    {
                        if ((mask & (((ulong)1) << trk))!=0)
                        {
                            this.masksOfEquivalentYcAreasByYcAreaIndex[trk] = mask;
                        }
                    }
                }
                // Indices fixed to the same track must be together, and indices fixed to different
                // tracks must be apart. Only valid carriers get the hard masks; every index gets
                // the locked-track masks. Example with fixedTracks {2,2,-1,5} and two valid
                // carriers: index 0 must be with {0,1} and cannot be with {3}, while index 3 only
                // gets locked-track masks.
                if (fixedTracksArray[trk] >=0)
                {
                    for (int other=0;other<numPositions;other++)
                    {
                        if (fixedTracksArray[trk] == fixedTracksArray[other])
                        {
                            if (trk < numValidYarnCarriers)
                            {
                                this.mustBeTogether[trk] |= (((ulong)1) << other);
                            }
                            this.mustBeTogetherDueToLockedTracks[trk] |= (((ulong)1) << other);
                        }
                        else
                        {
                            if (fixedTracksArray[other]>=0&&(trk!=other))
                            {
                                if (trk < numValidYarnCarriers)
                                {
                                    this.canNotBeTogether[trk] |= (((ulong)1) << other);
                                }
                                this.canNotBeTogetherDueToLockedTracks[trk] |= (((ulong)1) << other);
                            }
                        }
                    }
                }
                // Two indices whose allowed track ranges do not overlap can never share a track.
                // For example, (0,3) and (5,7) give min upper 3 < max lower 5, so they are marked
                // apart. This rule applies to all indices, not only valid carriers.
                if (trackRange != null)
                {
                    for (int other=0;other<numPositions;other++)
                    {
                        if (trk!=other)
                        {
                            int upperRangeBoundry = System.Math.Min(trackRange[trk].Item2, trackRange[other].Item2);
                            int rangeBottom = System.Math.Max(trackRange[trk].Item1, trackRange[other].Item1);
                            if (upperRangeBoundry< rangeBottom)
                            {
                                this.canNotBeTogether[trk] |= (((ulong)1) << other);
                            }
                        }
                    }
                }
            }

            
            // Only tracks of 1, 2 or 4 slots are supported; any other size reports that no track
            // coverage is possible.
            if (numPositionsPerTrack == 4)
            {
                FindAllValid4ElementSets();
            }
            else if (numPositionsPerTrack == 2)
            {
                FindAllValid2ElementSets();
            }
            else if (numPositionsPerTrack == 1)
            {
                FindAllValid1ElementSets();
            }
            else
            {
                return (FDFTrackAssignmentCalculation.TrackAssignmentStatusMessageID.TrackAssignmentNotPossibleNoCoverageOfTracksPossible);
            }

            // Must follow enumeration because it writes z data into the v4 entries;
            // FindSetsWithValidDistance then reads those entries.
            FindZInformation();
            FindSetsWithValidDistance(toleratedProblems);
            return (zOrderResult);
        }
        /// <summary>
        /// Looks up the group whose valid-bit part equals the given indices (negative entries are
        /// ignored) and returns the first ordering, which has the highest score, whose problems are
        /// all tolerated. The slot array maps slot i to set[permutation[i]]. When the permutation
        /// points past the caller's array, 63 is written instead. Example: set {5,2} with ordering
        /// {1,0} returns {2,5}.
        /// </summary>
        internal int[] FindValidPermuation(int[] set, ProblemKind toleratedProblems)
        {
            ulong setMask = 0;
            for (int i = 0; i < set.Length; i++)
            {
                if (set[i] >= 0)
                {
                    setMask |= (((ulong)1) << set[i]);
                }
            }
            // Searches v4, not the distance-filtered list. When nothing matches, FirstOrDefault
            // returns a default struct whose ValidPermuations is null, which leads to the null
            // return.
            var v4Desc = v4.FirstOrDefault(
                a => ((a.SetMask & MaskOfValidBits) == setMask));
            if (v4Desc.ValidPermuations == null)
                return null;
            foreach(var vp in v4Desc.ValidPermuations)
            {
                if ((vp.problems & ~toleratedProblems)==0)
                {
                    uint[] permutationToUse;
                    if (numPositionsPerTrack == 2)
                        permutationToUse = permutations2[vp.permutationIndex];
                    else
                        permutationToUse = permutations4[vp.permutationIndex];
                    int[] res = new int[numPositionsPerTrack];
                    
                    for (int i = 0; i < numPositionsPerTrack; i++)
                    {
                        if (permutationToUse[i] < set.Length)
                            res[i] = set[(int)permutationToUse[i]];
                        else
                            res[i] = 63;
                    }
                    return res;

                }
            }
            return null;
        }
        /// <summary>
        /// Tries every ordering of the group: it copies members into slot order, runs the
        /// size-specific validity test, then the fixed-column test, and keeps orderings without
        /// fatal flags. The kept orderings are scored and sorted by score descending. The output is
        /// null when none survives, and combinedProblemMask ORs the flags of the kept ones.
        /// </summary>
        internal void FindAllValidPermuations(int[] set, out ValidPermutationDescription[] validPermutations, out ProblemKind combinedProblemMask)
        {
            var problemScores = ProblemKindExtensions.ProblemScores;
            int[] inputSet = new int[numPositionsPerTrack];
            List<ValidPermutationDescription> result = new List<ValidPermutationDescription>();
            // Counts members with a fixed column so the validity tests can lift the carrier-count
            // limits when every carrier on the track has a fixed column.
            int numberOfFixedColumnes = 0;
            for (int i = 0; i < numPositionsPerTrack; i++)
            {
                if (fixedColumnes[set[i]] != -1)
                    numberOfFixedColumnes++;
            }
            combinedProblemMask = (ProblemKind)0 /* NoProblem */;
            uint[][] permutationsToUse;


            if (numPositionsPerTrack == 1)
                permutationsToUse = permutations1;
            else if (numPositionsPerTrack == 2)
                permutationsToUse = permutations2;
            else
                permutationsToUse = permutations4;

            ProblemKind problemMask;
            for (int permIndex = 0; permIndex < permutationsToUse.Length; permIndex++)
            {
                uint[] currentPermutation = permutationsToUse[permIndex];
                for (int i = 0; i < numPositionsPerTrack; i++)
                {
                    // The permutation row says which group member lands in slot i.
                    inputSet[i] = set[(int)currentPermutation[i]];
                }
                if (this.numPositionsPerTrack == 4)
                {
                    problemMask = SetIsValid4(inputSet,numberOfFixedColumnes);
                }
                else if (this.numPositionsPerTrack == 2)
                {
                    problemMask = SetIsValid2(inputSet,numberOfFixedColumnes);
                }
                else
                {
                    problemMask = SetIsValid1(inputSet,numberOfFixedColumnes);
                }
                if ((problemMask & ProblemKind.FatalProblems) == 0)
                {
                    //all level0 tests are ok
                    //continue with level1 tests
                    if (fixedColumnes != null)
                    {
                        for (int i = 0; i < numPositionsPerTrack; i++)
                        {
                            // A member fixed to column c must sit in slot c. A mismatch costs
                            // valid carriers FixedColumneAssignmentNotOK and other indices
                            // IgnoreLockedTracks; for example, fixedColumnes[x] = 2 with x in slot
                            // 1 raises one of them.
                            if ((fixedColumnes[inputSet[i]] != -1) && fixedColumnes[inputSet[i]] != i)
                            {
                                if (inputSet[i] < numValidYarnCarriers)
                                {
                                    problemMask |= ProblemKind.FixedColumneAssignmentNotOK;
                                }
                                else
                                {
                                    problemMask |= ProblemKind.IgnoreLockedTracks;
                                }
                            }
                        }
                    }
                }
                // Tested again because the flags added by the column step are checked against
                // FatalProblems before the ordering is accepted.
                if ((problemMask & ProblemKind.FatalProblems) == 0)
                {
                    combinedProblemMask |= problemMask;
                    ValidPermutationDescription oneVpd;
                    oneVpd.occupiedPositions = 0;
                    oneVpd.permutationIndex = permIndex;
                    oneVpd.problems = problemMask;
                    oneVpd.score = ScoreOfSet(inputSet);
                    for (int i = 0; i < numPositionsPerTrack; i++)
                    {
                        // A slot counts as occupied when it holds a valid or pseudo carrier.
                        if (inputSet[i] < (numValidYarnCarriers + numPseudoYarnCarriers))
                        {
                            oneVpd.occupiedPositions |= (byte)(1 << i);
                        }
                    }
                    result.Add(oneVpd);
                }
            }
            if (result.Count == 0)
                validPermutations = null;
            else
            {
                // Higher scores first, so callers that take the first tolerated ordering get the
                // best-scoring one.
                result.Sort((a, b) => b.score - a.score);
                validPermutations = result.ToArray();
            }
        }
        /// <summary>
        /// Highest usable index into the distance class table, that is, its length minus one.
        /// </summary>
        internal int MaxDistanceClass()
        {
            return YarnCarrierAreaRestrictionMatrix.DistanceCounts.DistanceClasses.Length - 1;
        }
        /// <summary>
        /// Only the filtering stage is rebuilt: v4 and the z data from CreateFromRestrictions are
        /// reused, and cliques, scores and both filtered arrays are replaced.
        /// </summary>
        internal void SetMinDistance(int distanceClassIndex, ProblemKind toleratedProblems)
        {
            minLeadingZeros = distanceClassIndex;
            FindSetsWithValidDistance(toleratedProblems);
        }

        /// <summary>
        /// Adds the slot weight for each slot holding a valid carrier. For example, with four slots
        /// and valid carriers in slots 0 and 2, the score is 1 + 10 = 11; pseudo carriers add
        /// nothing.
        /// </summary>
        private int ScoreOfSet(int[] set)
        {
            int score = 0;
            for (int i = 0; i < numPositionsPerTrack; i++)
            {
                if (set[i] < numValidYarnCarriers)
                    score += scoreFactorOfPosition[i];
            }
            return score;
        }
        /// <summary>
        /// A single slot has no ordering or pair constraints, so no problem is reported.
        /// </summary>
        private ProblemKind SetIsValid1(int[] set,int numFixedColumnes)
        {
            ProblemKind problem = (ProblemKind)0 /* NoProblem */;

            return problem;
        }
        /// <summary>
        /// Validity test for a two-slot ordering; the flags accumulate, and the pair loop stops
        /// once a fatal flag is present.
        /// </summary>
        private ProblemKind SetIsValid2(int[] set, int numFixedColumnes)
        {
            ProblemKind problem = (ProblemKind)0 /* NoProblem */;
            int yarnCarriersOnSet = 0;

            for (int i = 0; i < numPositionsPerTrack; i++)
            {
                if (set[i] < (numValidYarnCarriers + numPseudoYarnCarriers))
                {
                    yarnCarriersOnSet++;
                }
            }

            // More than one carrier on a track is flagged unless the number of members with a
            // fixed column equals the carrier count. For example, two carriers with only one fixed
            // raises the flag.
            if ((yarnCarriersOnSet > 1) && (numFixedColumnes != yarnCarriersOnSet))
            {
                problem |= ProblemKind.MoreThan1YarnCarrierOnTrack;
            }

            for (int i=0;i< numPositionsPerTrack;i++)
            {
                // Unary checks apply only to indices inside the restriction matrix.
                if (set[i]<unaryRestrictions.Length)
                {
                    UnaryRes oneRestriction = unaryRestrictions[set[i]];
                    UnaryRes oneAdditionalRestriction = additionalUnaryRestrictions[set[i]];
                    
                    // Hard border rules are checked only when the restriction has no Conflict bit,
                    // and the additional restrictions can also demand a border. The slot's side
                    // comes from isLeftSide.
                    if ((oneRestriction & UnaryRes.Conflict) == 0)
                    {

                        if (   (((oneRestriction & UnaryRes.AleftBorder)!=0)||
                                ((oneAdditionalRestriction & UnaryRes.AleftBorder) != 0)))
                        {
                            if (!isLeftSide[i])
                            {
                                problem |= ProblemKind.Conflict;
                            }
                        }
                        if ((((oneRestriction & UnaryRes.ArightBorder) != 0) ||
                             ((oneAdditionalRestriction & UnaryRes.ArightBorder) != 0)))
                        {
                            if (isLeftSide[i])
                            {
                                problem |= ProblemKind.Conflict;
                            }
                        }
                       
                    }
                    // Each preference level is evaluated only when its own PreferenceConflict bit
                    // is clear, and only for members without a fixed column. The additional
                    // restrictions are not consulted for preferences.
                    if ((oneRestriction & UnaryRes.PreferenceConflictLevel0) == 0)
                    {
                        if ((oneRestriction & UnaryRes.ALeftBorderPreferedLevel0) != 0)
                        {
                            if (!isLeftSide[i] && fixedColumnes[set[i]] == -1)
                            {
                                problem |= ProblemKind.IgnoredPreferedTrackSideLevel0;
                            }
                        }
                        if ((oneRestriction & UnaryRes.ARightBorderPreferedLevel0) != 0)
                        {
                            if (isLeftSide[i] && fixedColumnes[set[i]] == -1)
                            {
                                problem |= ProblemKind.IgnoredPreferedTrackSideLevel0;
                            }
                        }

                    }
                    if ((oneRestriction & UnaryRes.PreferenceConflictLevel1) == 0)
                    {
                        if ((oneRestriction & UnaryRes.ALeftBorderPreferedLevel1) != 0)
                        {
                            if (!isLeftSide[i] && fixedColumnes[set[i]] == -1)
                            {
                                problem |= ProblemKind.IgnoredPreferedTrackSideLevel1;
                            }
                        }
                        if ((oneRestriction & UnaryRes.ARightBorderPreferedLevel1) != 0)
                        {
                            if (isLeftSide[i] && fixedColumnes[set[i]] == -1)
                            {
                                problem |= ProblemKind.IgnoredPreferedTrackSideLevel1;
                            }
                        }
                    }
                    if ((oneRestriction & UnaryRes.PreferenceConflictLevel2) == 0)
                    {
                        if ((oneRestriction & UnaryRes.ALeftBorderPreferedLevel2) != 0)
                        {
                            if (!isLeftSide[i] && fixedColumnes[set[i]] == -1)
                            {
                                problem |= ProblemKind.IgnoredPreferedTrackSideLevel2;
                            }
                        }
                        if ((oneRestriction & UnaryRes.ARightBorderPreferedLevel2) != 0)
                        {
                            if (isLeftSide[i] && fixedColumnes[set[i]] == -1)
                            {
                                problem |= ProblemKind.IgnoredPreferedTrackSideLevel2;
                            }
                        }
                    }
                    if ((oneRestriction & UnaryRes.PreferenceConflictLevel3) == 0)
                    {
                        if ((oneRestriction & UnaryRes.ALeftBorderPreferedLevel3) != 0)
                        {
                            if (!isLeftSide[i] && fixedColumnes[set[i]] == -1)
                            {
                                problem |= ProblemKind.IgnoredPreferedTrackSideLevel3;
                            }
                        }
                        if ((oneRestriction & UnaryRes.ARightBorderPreferedLevel3) != 0)
                        {
                            if (isLeftSide[i] && fixedColumnes[set[i]] == -1)
                            {
                                problem |= ProblemKind.IgnoredPreferedTrackSideLevel3;
                            }
                        }
                    }
                }
            }
            // Restrictions are read as set[i] relative to set[j], with the smaller slot index
            // taken as the left one. Each noleft/noright pair raises a conflict only when neither
            // the left-side nor the right-side arrangement holds.
            for (int i = 0; i < numPositionsPerTrack - 1; i++)
            {
                for (int j = i + 1; j < numPositionsPerTrack; j++)
                {
                    if (set[i] < binaryRestrictions.GetLength(0) && set[j] < binaryRestrictions.GetLength(0))
                    {
                        BinaryRes oneRestriction = binaryRestrictions[set[i], set[j]].Restriction;

                        if ((oneRestriction & BinaryRes.AleftB) != 0)
                        {
                            if (i >= j)
                            {
                                problem |= ProblemKind.Conflict;
                            }
                        }
                        if ((oneRestriction & BinaryRes.ArightB) != 0)
                        {
                            if (i < j)
                            {
                                problem |= ProblemKind.Conflict;
                            }
                        }
                        // Accepted only when both slots are left with i greater than j, or both
                        // are right with j greater than i.
                        if ((oneRestriction & BinaryRes.R2_ASameSideAndInnerB) != 0)
                        {
                            if (!isLeftSide[i] || !isLeftSide[j] || i <= j)//noleft
                            {
                                if (isLeftSide[i] || isLeftSide[j] || j <= i)//noright
                                {
                                    problem |= ProblemKind.Conflict;
                                }
                            }
                        }
                        // Requires the same side. It then accepts both-left with i < j, or
                        // both-right with i > j.
                        if ((oneRestriction & BinaryRes.R4_ASameSideAndOuterB) != 0)
                        {
                            if (isLeftSide[i] != isLeftSide[j])
                            {
                                problem |= ProblemKind.Conflict;
                            }
                            else
                            {
                                if (!isLeftSide[i] || (i >= j))//noleft
                                {
                                    if (isLeftSide[i] || (i <= j))
                                    {
                                        problem |= ProblemKind.Conflict;
                                    }
                                }
                            }
                        }
                        // Slots on different sides always pass. On the same side, it accepts left
                        // with i < j or right with i > j.
                        if ((oneRestriction & BinaryRes.R1_AOuterOrOtherSideThanB) != 0)
                        {
                            if (isLeftSide[i] == isLeftSide[j])
                            {
                                if (!isLeftSide[i] || (i >= j))//noleft
                                {
                                    if (isLeftSide[i] || (i <= j))//noright
                                    {

                                        problem |= ProblemKind.Conflict;
                                    }
                                }
                            }
                        }
                        // Slots on different sides always pass. On the same side, it accepts left
                        // with i > j or right with i < j.
                        if ((oneRestriction & BinaryRes.R3_AInnerOrOtherSideThanB) != 0)
                        {
                            if (isLeftSide[i] == isLeftSide[j])
                            {
                                if (!isLeftSide[i] || (i <= j))//noleft
                                {
                                    if (isLeftSide[i] || (i >= j))//noright
                                    {

                                        problem |= ProblemKind.Conflict;
                                    }
                                }
                            }
                        }
                        // The two members must be on different sides.
                        if ((oneRestriction & BinaryRes.R5_AotherSideThanB) != 0)
                        {
                            if (isLeftSide[i] == isLeftSide[j])
                            {
                                problem |= ProblemKind.Conflict;
                            }
                        }
                        if ((oneRestriction & BinaryRes.Conflict) != 0)
                        {
                            problem |= ProblemKind.Conflict;
                        }
                        // If either member lies directly below the other in z-order, sharing the
                        // track costs IgnoreZOrder.
                        if (((maskOfSmalerElements[set[i]] & (((ulong)1) << set[j])) != 0)||
                            ((maskOfSmalerElements[set[j]] & (((ulong)1) << set[i])) != 0))
                        {
                            problem |= ProblemKind.IgnoreZOrder;
                        }
                        if (((maskOfSmalerElements[set[i]] & (((ulong)1) << set[j])) != 0)||
                            ((maskOfSmalerElements[set[j]] & (((ulong)1) << set[i])) != 0))
                        {
                            problem |= ProblemKind.IgnoreZOrder;
                        }
                        // Two members without fixed tracks, one below something and the other
                        // above something, are flagged as a z-order compromise.
                        if (isSmalerThanSomething[set[i]] && isLargerThanSomething[set[j]] &&
                            fixedTracks[set[i]] == -1 && fixedTracks[set[j]] == -1)
                        {
                            problem |= ProblemKind.IgnoreZOrder;
                        }
                        if (isSmalerThanSomething[set[j]] && isLargerThanSomething[set[i]] &&
                            fixedTracks[set[i]] == -1 && fixedTracks[set[j]] == -1)
                        {
                            problem |= ProblemKind.IgnoreZOrder;
                        }
                        // A member that lies above nothing fixed, paired with a partner fixed to
                        // track 0 or 1 in the lower half, raises IgnoreZOrderBlockLow. For
                        // example, with 8 tracks, a partner fixed to track 1 is flagged and a
                        // partner fixed to track 3 is not.
                        if (isSmalerThanSomething[set[i]] && fixedTracks[set[j]] != -1)
                        {
                            if (fixedTracks[set[j]] >= (numTracks / 2))
                            {
                                if (fixedTracks[set[i]] == -1 && fixedTracks[set[j]] == -1)
                                {
                                    problem |= ProblemKind.IgnoreZOrder;
                                }
                            }
                            else
                            {
                                if (fixedTracks[set[j]] <= 1)
                                {
                                    problem |= ProblemKind.IgnoreZOrderBlockLow;
                                }
                            }
                        }
                        if (isSmalerThanSomething[set[j]] && fixedTracks[set[i]] != -1)
                        {
                            if (fixedTracks[set[i]] >= (numTracks / 2))
                            {
                                if (fixedTracks[set[i]] == -1 && fixedTracks[set[j]] == -1)
                                {
                                    problem |= ProblemKind.IgnoreZOrder;
                                }
                            }
                            else
                            {
                                if (fixedTracks[set[i]] <= 1)
                                {
                                    problem |= ProblemKind.IgnoreZOrderBlockLow;
                                }
                            }
                        }
                        // With a partner fixed in the lower half, an unfixed member that lies
                        // above something raises IgnoreZOrder. With a partner fixed to the last
                        // track, the flag is IgnoreZOrderBlockHigh. For example, with 8 tracks,
                        // track 2 gives the first flag and track 7 the second.
                        if (isLargerThanSomething[set[i]] && fixedTracks[set[j]] != -1)
                        {
                            if (fixedTracks[set[j]] < (numTracks / 2))
                            {
                                if (fixedTracks[set[i]] == -1)
                                {
                                    problem |= ProblemKind.IgnoreZOrder;
                                }
                            }
                            else
                            {
                                if (fixedTracks[set[j]] >= numTracks - 1)
                                {
                                    problem |= ProblemKind.IgnoreZOrderBlockHigh;
                                }
                            }
                        }
                        if (isLargerThanSomething[set[j]] && fixedTracks[set[i]] != -1)
                        {
                            if (fixedTracks[set[i]] < (numTracks / 2))
                            {
                                if (fixedTracks[set[j]] == -1)
                                {
                                    problem |= ProblemKind.IgnoreZOrder;
                                }
                            }
                            else
                            {
                                if (fixedTracks[set[i]] >= numTracks - 1)
                                {
                                    problem |= ProblemKind.IgnoreZOrderBlockHigh;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Reached when a member lies outside the restriction matrix. An index that
                        // is not a valid carrier, paired with an unfixed valid carrier, is flagged
                        // when both slots are on the right side (first branch) or both on the left
                        // side (second branch).
                        if (set[i]>=numValidYarnCarriers)
                        {
                            if(set[j] < numValidYarnCarriers)
                            {
                                if ((!isLeftSide[i] || !isLeftSide[j])
                                &&
                                (!isLeftSide[i] && !isLeftSide[j] && fixedColumnes[set[j]] == -1))
                                {
                                    problem |= ProblemKind.TrackOccupancyWrong;
                                }
                            }
                        }
                        else
                        {
                            if (set[j]>=numValidYarnCarriers)
                            {
                                if(isLeftSide[i]&& isLeftSide[j])
                                {
                                    if (fixedColumnes[set[i]] == -1)
                                    {
                                        problem |= ProblemKind.TrackOccupancyWrong;
                                    }
                                }
                            }
                        }

                    }

                }
                // Once a fatal flag is set, the ordering is rejected anyway, so the remaining
                // pairs are skipped.
                if ((problem&ProblemKind.FatalProblems)!=0)
                {
                    break;
                }
            }
            return problem;
        }
        /// <summary>
        /// Validity test for a four-slot ordering. It works like SetIsValid2, but it visits every
        /// ordered slot pair, so each restriction is read in both directions, and it adds
        /// carrier-count limits that depend on how many carriers exist.
        /// </summary>
        ProblemKind SetIsValid4(int[] set,int numFixedColumnes)
        {
            ProblemKind problem = (ProblemKind)0 /* NoProblem */;

            int yarnCarriersOnSet = 0;

            for (int i = 0; i < numPositionsPerTrack; i++)
            {
                if (set[i] < (numValidYarnCarriers + numPseudoYarnCarriers))
                {
                    yarnCarriersOnSet++;
                }
            }

            if ((yarnCarriersOnSet > 1)&&(numFixedColumnes!=yarnCarriersOnSet))
            {
                problem |= ProblemKind.MoreThan1YarnCarrierOnTrack;
            }
            // With at most 16 carriers, a third carrier on a track is flagged; with at most 24, a
            // fourth. For example, with 20 carriers, three unfixed carriers raise only
            // MoreThan1YarnCarrierOnTrack.
            if (((numValidYarnCarriers + numPseudoYarnCarriers) <= 16) &&
                (yarnCarriersOnSet > 2) && (numFixedColumnes != yarnCarriersOnSet))
            {
                problem |= ProblemKind.MoreThan2YarnCarriersOnTrack;
            }
            if (((numValidYarnCarriers+numPseudoYarnCarriers)<=24)&&
                (yarnCarriersOnSet>3)&& (numFixedColumnes != yarnCarriersOnSet))
            {
                problem |= ProblemKind.MoreThan3YarnCarriersOnTrack;
            }

            for (int i = 0; i < numPositionsPerTrack; i++)
            {
                if (set[i] < unaryRestrictions.Length)
                {
                    YarnAreaRestrictions.UnaryRes oneRestriction = unaryRestrictions[set[i]];
                    YarnAreaRestrictions.UnaryRes oneAdditionalRestriction = additionalUnaryRestrictions[set[i]];
                    if ((oneRestriction & YarnAreaRestrictions.UnaryRes.Conflict) == 0)
                    {

                        if (   (((oneRestriction & YarnAreaRestrictions.UnaryRes.AleftBorder) != 0)||
                                ((oneAdditionalRestriction & YarnAreaRestrictions.UnaryRes.AleftBorder) != 0)))
                        {
                            if (!isLeftSide[i])
                            {
                                problem |= ProblemKind.Conflict;
                            }
                        }
                        if ((((oneRestriction & YarnAreaRestrictions.UnaryRes.ArightBorder) != 0)||
                             ((oneAdditionalRestriction & YarnAreaRestrictions.UnaryRes.ArightBorder)!=0)))
                        {
                            if (isLeftSide[i])
                            {
                                problem |= ProblemKind.Conflict;
                            }
                        }
                        if ((oneRestriction & UnaryRes.PreferenceConflictLevel0) == 0)
                        {
                            if ((oneRestriction & YarnAreaRestrictions.UnaryRes.ALeftBorderPreferedLevel0) != 0)
                            {
                                if (!isLeftSide[i] && fixedColumnes[set[i]] == -1)
                                {
                                    problem |= ProblemKind.IgnoredPreferedTrackSideLevel0;
                                }
                            }
                            if ((oneRestriction & YarnAreaRestrictions.UnaryRes.ARightBorderPreferedLevel0) != 0)
                            {
                                if (isLeftSide[i] && fixedColumnes[set[i]] == -1)
                                {
                                    problem |= ProblemKind.IgnoredPreferedTrackSideLevel0;
                                }
                            }
                        }
                        if ((oneRestriction & UnaryRes.PreferenceConflictLevel1) == 0)
                        {
                            if ((oneRestriction & YarnAreaRestrictions.UnaryRes.ALeftBorderPreferedLevel1) != 0)
                            {
                                if (!isLeftSide[i] && fixedColumnes[set[i]] == -1)
                                {
                                    problem |= ProblemKind.IgnoredPreferedTrackSideLevel1;
                                }
                            }
                            if ((oneRestriction & YarnAreaRestrictions.UnaryRes.ARightBorderPreferedLevel1) != 0)
                            {
                                if (isLeftSide[i] && fixedColumnes[set[i]] == -1)
                                {
                                    problem |= ProblemKind.IgnoredPreferedTrackSideLevel1;
                                }
                            }
                        }
                        if ((oneRestriction & UnaryRes.PreferenceConflictLevel2) == 0)
                        {
                            if ((oneRestriction & YarnAreaRestrictions.UnaryRes.ALeftBorderPreferedLevel2) != 0)
                            {
                                if (!isLeftSide[i] && fixedColumnes[set[i]] == -1)
                                {
                                    problem |= ProblemKind.IgnoredPreferedTrackSideLevel2;
                                }
                            }
                            if ((oneRestriction & YarnAreaRestrictions.UnaryRes.ARightBorderPreferedLevel2) != 0)
                            {
                                if (isLeftSide[i] && fixedColumnes[set[i]] == -1)
                                {
                                    problem |= ProblemKind.IgnoredPreferedTrackSideLevel2;
                                }
                            }
                        }
                        if ((oneRestriction & UnaryRes.PreferenceConflictLevel3) == 0)
                        {
                            if ((oneRestriction & YarnAreaRestrictions.UnaryRes.ALeftBorderPreferedLevel3) != 0)
                            {
                                if (!isLeftSide[i] && fixedColumnes[set[i]] == -1)
                                {
                                    problem |= ProblemKind.IgnoredPreferedTrackSideLevel3;
                                }
                            }
                            if ((oneRestriction & YarnAreaRestrictions.UnaryRes.ARightBorderPreferedLevel3) != 0)
                            {
                                if (isLeftSide[i] && fixedColumnes[set[i]] == -1)
                                {
                                    problem |= ProblemKind.IgnoredPreferedTrackSideLevel3;
                                }
                            }
                        }
                    }
                    
                }
            }
            // Uses all ordered pairs (i, j) with i different from j, so asymmetric restrictions
            // stored for either direction are both seen.
            for (int i = 0; i < numPositionsPerTrack; i++)
            {
                for (int j = 0; j < numPositionsPerTrack; j++)
                {
                    if (i == j)
                        continue;
                    if (set[i] < binaryRestrictions.GetLength(0) && set[j] < binaryRestrictions.GetLength(0))
                    {
                        YarnAreaRestrictions.BinaryRes oneRestriction = binaryRestrictions[set[i], set[j]].Restriction;

                        // AleftB requires set[i] in a lower slot than set[j]; ArightB requires the
                        // opposite.
                        if ((oneRestriction & YarnAreaRestrictions.BinaryRes.AleftB) != 0)
                        {
                            if (i >= j)
                            {
                                problem |= ProblemKind.Conflict;
                            }
                        }
                        if ((oneRestriction & YarnAreaRestrictions.BinaryRes.ArightB) != 0)
                        {
                            if (i < j)
                            {
                                problem |= ProblemKind.Conflict;
                            }
                        }
                        // Slot pairs (0,1) and (3,2) are exempt; for any other pair, the members
                        // must sit on different sides.
                        if ((oneRestriction & YarnAreaRestrictions.BinaryRes.R1_AOuterOrOtherSideThanB) != 0)
                        {
                            if ((i==0 && j==1)||
                                (i==3&&j==2))
                            {

                            }
                            else
                            {
                                if (isLeftSide[i] == isLeftSide[j])
                                {
                                    problem |= ProblemKind.Conflict;
                                }
                            }
                            
                        }
                        if ((oneRestriction & YarnAreaRestrictions.BinaryRes.R2_ASameSideAndInnerB) != 0)
                        {
                            if (!isLeftSide[i] || !isLeftSide[j] || i <= j)//noleft
                            {
                                if (isLeftSide[i] || isLeftSide[j] || j <= i)//noright
                                {
                                    problem |= ProblemKind.Conflict;
                                }
                            }
                        }
                        if ((oneRestriction & YarnAreaRestrictions.BinaryRes.R3_AInnerOrOtherSideThanB) != 0)
                        {
                            if (isLeftSide[i] == isLeftSide[j])
                            {
                                if (!isLeftSide[i] || (i <= j))//noleft
                                {
                                    if (isLeftSide[i] || (i >= j))//noright
                                    {

                                        problem |= ProblemKind.Conflict;
                                    }
                                }
                            }
                        }
                        if ((oneRestriction & YarnAreaRestrictions.BinaryRes.R4_ASameSideAndOuterB) != 0)
                        {
                            if (isLeftSide[i] != isLeftSide[j])
                            {
                                problem |= ProblemKind.Conflict;
                            }
                            else
                            {
                                if (!isLeftSide[i] || (i >= j))//noleft
                                {
                                    if (isLeftSide[i] || (i <= j))//noright
                                    {
                                        problem |= ProblemKind.Conflict;
                                    }
                                }
                            }

                        }

                        if ((oneRestriction & YarnAreaRestrictions.BinaryRes.R5_AotherSideThanB) != 0)
                        {
                            if (isLeftSide[i] == isLeftSide[j])
                            {
                                problem |= ProblemKind.Conflict;
                            }
                        }
                        if ((oneRestriction & YarnAreaRestrictions.BinaryRes.Conflict) != 0)
                        {
                            problem |= ProblemKind.Conflict;
                        }
                        if (((maskOfSmalerElements[set[i]] & (((ulong)1) << set[j])) != 0) ||
                   ((maskOfSmalerElements[set[j]] & (((ulong)1) << set[i])) != 0))
                        {
                            problem |= ProblemKind.IgnoreZOrder;
                        }
                        // Unlike the two-slot test, this check applies even when the members have
                        // fixed tracks.
                        if (isSmalerThanSomething[set[i]] && isLargerThanSomething[set[j]])
                        {
                            problem |= ProblemKind.IgnoreZOrder;
                        }
                        if (isSmalerThanSomething[set[j]] && isLargerThanSomething[set[i]])
                        {
                            problem |= ProblemKind.IgnoreZOrder;
                        }
                        // With a partner fixed in the upper half, a member below something is
                        // flagged unless both share that fixed track; with a partner fixed to
                        // track 0 or 1, IgnoreZOrderBlockLow is raised. For example, with 8
                        // tracks, an unfixed member next to a partner fixed to 6 raises
                        // IgnoreZOrder.
                        if (isSmalerThanSomething[set[i]] && fixedTracks[set[j]] != -1)
                        {
                            if (fixedTracks[set[j]] >= (numTracks / 2))
                            {
                                if (fixedTracks[set[i]] != fixedTracks[set[j]])
                                {
                                    problem |= ProblemKind.IgnoreZOrder;
                                }
                            }
                            else
                            {
                                if (fixedTracks[set[j]] <= 1)
                                {
                                    problem |= ProblemKind.IgnoreZOrderBlockLow;
                                }
                            }
                        }
                        if (isSmalerThanSomething[set[j]] && fixedTracks[set[i]] != -1)
                        {
                            if (fixedTracks[set[i]] >= (numTracks / 2))
                            {
                                if (fixedTracks[set[i]] != fixedTracks[set[j]])
                                {
                                    problem |= ProblemKind.IgnoreZOrder;
                                }
                            }
                            else
                            {
                                if (fixedTracks[set[i]] <= 1)
                                {
                                    problem |= ProblemKind.IgnoreZOrderBlockLow;
                                }
                            }
                        }
                        // Mirror of the rule above for members above something: a partner fixed to
                        // a different track in the lower half raises IgnoreZOrder, and a partner
                        // fixed to the last track raises IgnoreZOrderBlockHigh.
                        if (isLargerThanSomething[set[i]] && fixedTracks[set[j]] != -1)
                        {
                            if (fixedTracks[set[j]] < (numTracks / 2))
                            {
                                if (fixedTracks[set[i]] != fixedTracks[set[j]])
                                {
                                    problem |= ProblemKind.IgnoreZOrder;
                                }
                            }
                            else
                            {
                                if (fixedTracks[set[j]] >= numTracks - 1)
                                {
                                    problem |= ProblemKind.IgnoreZOrderBlockHigh;
                                }
                            }
                        }
                        if (isLargerThanSomething[set[j]] && fixedTracks[set[i]] != -1)
                        {
                            if (fixedTracks[set[i]] < (numTracks / 2))
                            {
                                if (fixedTracks[set[j]] != fixedTracks[set[i]])
                                {
                                    problem |= ProblemKind.IgnoreZOrder;
                                }
                            }
                            else
                            {
                                if (fixedTracks[set[i]] >= numTracks - 1)
                                {
                                    problem |= ProblemKind.IgnoreZOrderBlockHigh;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Outside the matrix, occupancy is flagged when an unfixed valid carrier
                        // sits in slot 0 and a non-valid index in slot 1 on the left side, or a
                        // carrier in slot 3 and a non-valid index in slot 2 on the right side.
                        // Both pair directions are visited, so each arrangement is caught by one
                        // branch or its mirror.
                        if (set[i] >= numValidYarnCarriers)
                        {
                            if (set[j] < numValidYarnCarriers)
                            {
                                if (isLeftSide[i] && isLeftSide[j] && i == 1 && j == 0)
                                //pos 1 ahs to be the outer one
                                {
                                    if (fixedColumnes[set[j]] == -1)
                                    {
                                        problem |= ProblemKind.TrackOccupancyWrong;
                                    }
                                }
                                else
                                {
                                    if (!isLeftSide[i] && !isLeftSide[j] && i == 2 && j == 3)//pos 2 and 3has to be the outer
                                    {
                                        if (fixedColumnes[set[j]] == -1)
                                        {
                                            problem |= ProblemKind.TrackOccupancyWrong;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (set[j] >= numValidYarnCarriers)
                            {
                                if (isLeftSide[i] && isLeftSide[j] && j == 1 && i == 0)//pos 1 ahs to be the outer one
                                {
                                    if (fixedColumnes[set[i]] == -1)
                                    {
                                        problem |= ProblemKind.TrackOccupancyWrong;
                                    }
                                }
                                else
                                {
                                    if (!isLeftSide[i] && !isLeftSide[j] && j == 2 && i == 3)//pos 2 and 3has to be the outer
                                    {
                                        if (fixedColumnes[set[i]] == -1)
                                        {
                                            problem |= ProblemKind.TrackOccupancyWrong;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                if ((problem&ProblemKind.FatalProblems)!=0)
                {
                    break;
                }
            }
            return problem;
        }
        /// <summary>
        /// Keeps groups from v4 whose distance class meets minLeadingZeros and that have an
        /// ordering inside toleratedProblems. It then runs the clique search, adds clique and
        /// valid-bit scores, records MaxNumValidBits, sorts by valid-bit count and then Score, and
        /// derives the valid-bit copy.
        /// </summary>
        void FindSetsWithValidDistance(ProblemKind toleratedProblems)
        {
            // The first pass only counts groups that meet the distance threshold, giving an upper
            // bound for the array; the second pass applies the tolerance test too, and the array
            // is trimmed afterwards.
            int resultIndex = 0;
            //find all sets that have valid distance counts
            for (int i = 0; i < v4.Length; i++)
            {
                if (v4[i].DistanceCounts.NumLeadingZeros >= minLeadingZeros)
                {
                    resultIndex++;
                }
            }
            v4DistanceOK = new ValidSetDescription[resultIndex];
            resultIndex = 0;
            for (int i = 0; i < v4.Length; i++)
            {
                if (v4[i].DistanceCounts.NumLeadingZeros >= minLeadingZeros)
                {
                    bool foundValidVariation = false;
                    ValidPermutationDescription[] vpd = v4[i].ValidPermuations;
                    // ValidPermuations is never null for v4 entries, because only groups with
                    // orderings are stored there.
                    for (int k = 0; k < vpd.Length; k++)
                    {
                        if ((vpd[k].problems&~toleratedProblems)==0)
                        {
                            foundValidVariation = true;
                        }
                    }
                    if (foundValidVariation)
                    {
                        v4DistanceOK[resultIndex] = v4[i];
                        resultIndex++;
                    }
                }
            }
            Array.Resize(ref v4DistanceOK, resultIndex);
            CalculateCliques();
            // For each position, the sum of the sizes of every clique containing it. For example,
            // a position in cliques of size 4 and 3 gets 7. When the clique search was skipped,
            // all values stay 0.
            int[] qualFactorFromCliques = new int[numPositions];
            foreach(var d in cliques)
            {
                for (int i=0;i<numPositions;i++)
                {
                    if ((d.Mask & (((ulong)1)<<i))!=0)
                    {
                        qualFactorFromCliques[i] += d.BitCount;
                    }
                }
            }
            MaxNumValidBits = 0;
            for (int i=0;i<v4DistanceOK.Length;i++)
            {
                ulong mask = v4DistanceOK[i].SetMask;
                v4DistanceOK[i].ScoreFromCliques = 0;
                v4DistanceOK[i].ScoreFromValidBits = 0;
                for (int j=0;j<numPositions;j++)
                {
                    if ((mask&(((ulong)1)<<j))!=0)
                    {
                        // A group's clique score is the sum of its members' clique factors; for
                        // example, factors 7, 0, 3 and 2 give 12.
                        v4DistanceOK[i].ScoreFromCliques += qualFactorFromCliques[j];
                        if (j< numValidYarnCarriers+numPseudoYarnCarriers)
                        {
                            v4DistanceOK[i].ScoreFromValidBits++;
                        }
                    }
                }
                MaxNumValidBits = System.Math.Max(MaxNumValidBits, v4DistanceOK[i].ScoreFromValidBits);
                v4DistanceOK[i].ScoreFromZOrder = v4DistanceOK[i].MaxStackHeightAbove * 10 + v4DistanceOK[i].SumOfStackHeightAbove;
            }
            // More valid carriers first; among equal counts, a higher Score first.
            Array.Sort(v4DistanceOK, (a, b) => (a.ScoreFromValidBits==b.ScoreFromValidBits)?
            (b.Score - a.Score ) : (b.ScoreFromValidBits-a.ScoreFromValidBits));

            ReduceSetsToOnlyValidBits();
        }
        /// <summary>
        /// Sorts the filtered groups the same way, cuts each mask to the valid bits, and skips a
        /// mask that is empty or equal to the mask kept just before it. Equal masks are dropped
        /// only when they are adjacent. Example with 4 valid bits: 0x13 and a following 0x23 both
        /// cut to 0x3, so the second is skipped, while 0x30 cuts to 0 and is dropped.
        /// </summary>
        void ReduceSetsToOnlyValidBits()
        {
            List<ValidSetDescription> valid4OK = new List<ValidSetDescription>(v4DistanceOK);
            valid4OK.Sort((a, b) => (a.ScoreFromValidBits == b.ScoreFromValidBits) ?
             (b.Score - a.Score) : (b.ScoreFromValidBits - a.ScoreFromValidBits));

            List<ValidSetDescription> desc = new List<ValidSetDescription>();
            int numValidBits = numValidYarnCarriers + numPseudoYarnCarriers;
            ulong maskOfValidBits = ((ulong)1 << numValidBits) - 1;
            ulong lastmask = 0;
            for (int i=0;i<v4DistanceOK.Length;i++)
            {
                ValidSetDescription d = valid4OK[i];
                d.SetMask = d.SetMask & maskOfValidBits;
                if ((d.SetMask != 0)&&(d.SetMask!=lastmask))
                {
                    desc.Add(d);
                    lastmask = d.SetMask;
                }
            }
            desc.Sort((a, b) => (a.ScoreFromValidBits == b.ScoreFromValidBits) ?
         (b.Score - a.Score) : (b.ScoreFromValidBits - a.ScoreFromValidBits));
            v4DistanceOKOnlyRealFdfs = desc.ToArray();
        }
        /// <summary>
        /// Builds the co-occurrence mask of each position from the filtered groups and the list of
        /// positions each one never meets. If every position occurs somewhere, it searches cliques
        /// among the valid bits and keeps those with more than one member.
        /// </summary>
        void CalculateCliques()
        {
            cliques = new List<MaximalClique>();
            compatibleFdfs = new ulong[numPositions];
            foreach (ValidSetDescription otherSet in v4DistanceOK)
            {
                ulong setMask = otherSet.SetMask;
                for (int k = 0; k <numPositions; k++)
                {
                    if ((setMask & (((ulong)1) << k)) != 0)
                    {
                        // Each member of a group gets all members of that group, itself included.
                        compatibleFdfs[k] |= setMask;
                    }
                }
            }
            allBitsCanBeCovered = true;
            for (int i=0;i<numPositions;i++)
            {
                if (compatibleFdfs[i]==0)
                {
                    allBitsCanBeCovered = false;
                }
            }
            nonCompatibleFdfs = new int[numPositions][];
            int[] buf = new int[numPositions];
            for (int i=0;i<numPositions;i++)
            {
                int j = 0;
                for (int k=0;k<numPositions;k++)
                {
                    if ((compatibleFdfs[i] & (((ulong)1) << k)) == 0)
                    {
                        buf[j] = k;
                        j++;
                    }
                }
                nonCompatibleFdfs[i] = new int[j];
                for (int k=0;k<j;k++)
                {
                    nonCompatibleFdfs[i][k] = buf[k];
                }

            }
            if (!allBitsCanBeCovered)
                return;
            int numValidBits = numValidYarnCarriers + numPseudoYarnCarriers;
            ulong maskOfValidBits = ((ulong)(((ulong)1) << numValidBits) - 1);

            // Starts with an empty clique, every valid bit as a candidate, and nothing excluded.
            BronKerbosh(0, maskOfValidBits, 0);
            cliques.Sort((a, b) => b.BitCount - a.BitCount);
            int i1;
            // After the descending sort, single-member cliques sit at the end and are removed from
            // the back.
            for (i1=cliques.Count-1;i1>=0;i1--)
            {
                if (cliques[i1].BitCount != 1)
                {
                    break;
                }
                cliques.RemoveAt(i1);
            }
        }
        /// <summary>
        /// Bron–Kerbosch search with a pivot, on the graph that links two positions when they never
        /// share a group, since neighbours are taken as p &amp; ~compatibleFdfs. Each maximal set
        /// of positions that pairwise never share a group is recorded. Example: 0 and 1 never
        /// together and 2 with both gives {0,1} and {2}; the latter is later removed.
        /// </summary>
        void BronKerbosh(ulong r, ulong p, ulong x)
        {
            if ((p == 0) && (x == 0))
            {
                MaximalClique mc;
                mc.BitCount = NumberOfBitsSet.OnesCount(r);
                mc.Mask = r;
                cliques.Add(mc);
            }
            else
            {
                // The pivot is the candidate or excluded position with the most candidate
                // neighbours. Only candidates that are not its neighbours, that is, those inside
                // compatibleFdfs[pivot], are branched on, which avoids repeating cliques.
                ulong b = p | x;
                int bestIndex = -1;
                int bestNumCliques = -1;
                for (int i=0;i< numPositions;i++)
                {
                    if ((b & (((ulong)1) << i)) != 0)
                    {
                        int numCliques = NumberOfBitsSet.OnesCount(p & ~compatibleFdfs[i]);
                        if (numCliques > bestNumCliques)
                        {
                            bestNumCliques = numCliques;
                            bestIndex = i;
                        }
                    }
                }
                for (int i=0;i<numPositions;i++)
                {
                    ulong i_mask = (((ulong)1) << i);
                    if (((p & i_mask) != 0) && ((compatibleFdfs[bestIndex] & i_mask) != 0))
                    {

                        // Moving the vertex from p to x after its branch keeps later branches from
                        // reporting the same clique again.
                        p = p & (~i_mask);
                        ulong newR = r | i_mask;
                        ulong newP = p & (~compatibleFdfs[i]);
                        ulong newX = x & (~compatibleFdfs[i]);
                        BronKerbosh(newR, newP, newX);

                        x |= i_mask;
                    }
                }

            }
        }

        /// <summary>
        /// Assigns positions to cumulative z-layers: layer 0 holds those with nothing below them,
        /// and each next layer adds positions whose below-set lies inside the previous layers. It
        /// reports cycles, a need for more layers than tracks, fixed tracks lower than the layer a
        /// position reaches, fixed tracks outside the track range, and too many positions fixed to
        /// one track.
        /// </summary>
        private FDFTrackAssignmentCalculation.TrackAssignmentStatusMessageID CheckZOrder()
        {
            ulong[] layerMasks = new ulong[numPositions];
            layerMasks[0] = 0;
            bool[] isAssigned = new bool[numPositions];
            for (int i = 0; i < numPositions; i++)
            {
                if (maskOfSmalerElements[i] == 0)
                {
                    layerMasks[0] |= (((ulong)1) << i);
                    isAssigned[i] = true;
                }
            }
            if (layerMasks[0] == 0)
            {
                return FDFTrackAssignmentCalculation.TrackAssignmentStatusMessageID.TrackAssignmentNoZOrderPossibleOnlyCirclesExist;
            }
            // When no position has anything below it and nothing is fixed, there is nothing left
            // to check.
            if (layerMasks[0] == maskOfAllBits && fixedTracks == null)
            {
                return FDFTrackAssignmentCalculation.TrackAssignmentStatusMessageID.TrackAssignmentZCheckOk;
            }
            int layer = 0;
            bool conflictsWithFixedTracks = false;
            while (true)
            {
                bool foundNewElement = false;
                layerMasks[layer + 1] = layerMasks[layer];
                for (int i = 0; i < numPositions; i++)
                {
                    // Example: with below-masks {0, bit0, bit1} for positions 0 to 2, and no
                    // below-set for the others, position 1 joins at step 1 and position 2 at step
                    // 2. A chain of three therefore needs at least three tracks.
                    if (!isAssigned[i] && (maskOfSmalerElements[i] & ~layerMasks[layer]) == 0)
                    {
                        layerMasks[layer + 1] |= (((ulong)1) << i);
                        isAssigned[i] = true;
                        foundNewElement = true;
                        // A position reaching layer L+1 must not be fixed to a track below L+1;
                        // for example, position 2 above fixed to track 1 is a conflict.
                        if (fixedTracks != null && fixedTracks[i] >= 0 && fixedTracks[i] < layer + 1)
                        {
                            conflictsWithFixedTracks = true;
                        }
                    }
                }
                if (!foundNewElement || layerMasks[layer] == maskOfAllBits)
                {
                    break;
                }
                layer++;
            }
            // Positions never assigned mean their below-relations form a cycle.
            if (layerMasks[layer] != maskOfAllBits)
            {
                return FDFTrackAssignmentCalculation.TrackAssignmentStatusMessageID.TrackAssignmentNoZOrderPossibleAtLeastOneCircleExists;
            }
            if (layer >= numTracks)
            {
                return FDFTrackAssignmentCalculation.TrackAssignmentStatusMessageID.TrackAssignmentNoZOrderPossibleToManyZLayersRequired;
            }
            if (conflictsWithFixedTracks)
            {
                return FDFTrackAssignmentCalculation.TrackAssignmentStatusMessageID.TrackAssignmentNoZOrderPossibleZOrderConflictsWithFixedTracks;
            }
            if (fixedTracks != null)
            {
                int[] carriersPerTrack = new int[numTracks];
                int numFixedToNonExistentTrack = 0;
                for (int i = 0; i < numPositions; i++)
                {
                    if (fixedTracks[i] >= 0)
                    {
                        if (fixedTracks[i] >= numTracks)
                        {
                            numFixedToNonExistentTrack++;
                        }
                        else
                        {
                            carriersPerTrack[fixedTracks[i]]++;
                        }
                    }
                }
                if (numFixedToNonExistentTrack != 0)
                {
                    return FDFTrackAssignmentCalculation.TrackAssignmentStatusMessageID.TrackAssignmentNoZOrderPossibleYarnCarrierFixedToNonExistentTrack;
                }
                for (int trk = 0; trk < numTracks; trk++)
                {
                    if (carriersPerTrack[trk] > numPositionsPerTrack)
                    {
                        return FDFTrackAssignmentCalculation.TrackAssignmentStatusMessageID.TrackAssignmentNoZOrderPossibleToManyYarnCarriersFixedOnSameTrack;
                    }
                }
            }
            return FDFTrackAssignmentCalculation.TrackAssignmentStatusMessageID.TrackAssignmentZCheckOk;
        }

        /// <summary>
        /// Computes each position's transitive below-set and a stack height: the largest number of
        /// expansion steps after which some position reaches it. Each group then gets the union of
        /// its members' below-sets and the sum and maximum of their heights. Example: 2 above 1
        /// above 0 gives heights 2, 1 and 0 for positions 0, 1 and 2.
        /// </summary>
        void FindZInformation()
        {
            transitiveClosureOfMaskOfSmalerElements = new UInt64[numPositions];
            int[] stackHeightAbove = new int[numPositions];
            for (int i = 0; i < numPositions; i++)
            {
                transitiveClosureOfMaskOfSmalerElements[i] = maskOfSmalerElements[i];
                ulong bottomMask = transitiveClosureOfMaskOfSmalerElements[i];
                ulong evaluatedMask = bottomMask;
                int distance = 1;
                // Each round expands from the positions found in the previous round only; distance
                // counts the rounds, and the loop ends when no new position appears.
                while (evaluatedMask != 0)
                {
                    for (int j=0;j<numPositions;j++)
                    {
                        if ((evaluatedMask & (((ulong)1) << j))!=0)
                        {
                            stackHeightAbove[j] = System.Math.Max(stackHeightAbove[j], distance);
                            transitiveClosureOfMaskOfSmalerElements[i] |= maskOfSmalerElements[j];
                        }
                    }
                    evaluatedMask = transitiveClosureOfMaskOfSmalerElements[i] & ~bottomMask;
                    bottomMask = transitiveClosureOfMaskOfSmalerElements[i];
                    distance++;
                }
            }

            for (int setId = 0; setId < v4.Length; setId++)
            {
                v4[setId].MaskOfSmalerBits = 0;
                v4[setId].SumOfStackHeightAbove = 0;
                v4[setId].MaxStackHeightAbove = 0;
                for (int setElementId = 0; setElementId < numPositions; setElementId++)
                {
                    if ((v4[setId].SetMask & (((ulong)1) << setElementId)) != 0)
                    {
                        v4[setId].MaskOfSmalerBits |= transitiveClosureOfMaskOfSmalerElements[setElementId];
                        v4[setId].SumOfStackHeightAbove += stackHeightAbove[setElementId];
                        v4[setId].MaxStackHeightAbove = System.Math.Max(v4[setId].MaxStackHeightAbove, stackHeightAbove[setElementId]);
                    }
                }
            }
        }
        /// <summary>
        /// Every position forms its own group. No together/apart masks or distance counts apply, so
        /// a group survives exactly when its single ordering is returned.
        /// </summary>
        void FindAllValid1ElementSets()
        {
            int resultIndex = 0;

            PascalsTriangle pascalsTriangle = new PascalsTriangle(this.numPositions);

            int numCombinations = (int)pascalsTriangle.Choose_K_OutOf_N(numPositions, 1);

            ValidSetDescription[] tmp = new ValidSetDescription[numCombinations];

            int[] set = new int[numPositionsPerTrack];
            bool[] isYarnCarrier = new bool[numPositionsPerTrack];
            
            this.overallProblemMask = (ProblemKind)0 /* NoProblem */;
            for (set[0] = 0; set[0] < numPositions; set[0]++)
            {
                //new combination found

                isYarnCarrier[0] = set[0] < numValidYarnCarriers;

                ulong currentSetMask = ((ulong)0x1) << set[0];

                YarnAreaCalculator.YarnCarrierAreaRestrictionMatrix.DistanceCounts distanceCounts = new YarnAreaCalculator.YarnCarrierAreaRestrictionMatrix.DistanceCounts();
                ValidPermutationDescription[] permutations;
                ProblemKind restrictionsProblem;
                FindAllValidPermuations(set, out permutations, out restrictionsProblem);

                if (permutations != null)
                {
                    uint[][] permutationsToUse;

                    if (this.numPositionsPerTrack == 1)
                        permutationsToUse = permutations1;
                    else if (this.numPositionsPerTrack == 2)
                        permutationsToUse = permutations2;
                    else
                        permutationsToUse = permutations4;

                    for (int i = 0; i < permutations.Length; i++)
                    {
                        uint[] currentPermutation = permutationsToUse[permutations[i].permutationIndex];
                        for (int j = 0; j < numPositionsPerTrack; j++)
                        {
                            if (isYarnCarrier[currentPermutation[j]])
                            {
                                permutations[i].occupiedPositions |= (byte)(1 << j);
                            }
                        }
                    }
                    tmp[resultIndex].SetMask = currentSetMask;
                    tmp[resultIndex].DistanceCounts = distanceCounts;
                    tmp[resultIndex].ValidPermuations = permutations;
                    tmp[resultIndex].combinedProblemMask = restrictionsProblem;
                    resultIndex++;
                    this.overallProblemMask |= restrictionsProblem;
                }
            }
            v4 = new ValidSetDescription[resultIndex];
            for (int i = 0; i < resultIndex; i++)
            {
                v4[i] = tmp[i];
            }
        }
        /// <summary>
        /// Enumerates every pair a &lt; b. A pair is rejected when a member's mustBeTogether mask
        /// is not fully inside it or a canNotBeTogether mask overlaps it. Soft conditions become
        /// flags on the group and on every ordering, and distance counts are summed over the pair.
        /// </summary>
        void FindAllValid2ElementSets()
        {
            int resultIndex = 0;

            PascalsTriangle pascalsTriangle = new PascalsTriangle(this.numPositions);

            int numCombinations = (int)pascalsTriangle.Choose_K_OutOf_N(numPositions, 2);

            ValidSetDescription[] tmp = new ValidSetDescription[numCombinations];

            int[] set = new int[numPositionsPerTrack];
            bool[] isYarnCarrier = new bool[numPositionsPerTrack];
            this.overallProblemMask = (ProblemKind)0 /* NoProblem */;
            for (set[0] = 0; set[0] < numPositions - 1; set[0]++)
            {
                isYarnCarrier[0] = set[0] < numValidYarnCarriers;

                for (set[1] = set[0] + 1; set[1] < numPositions; set[1]++)
                {
                    //new combination found

                    isYarnCarrier[1] = set[1] < numValidYarnCarriers;

                    ulong currentSetMask = ((ulong)0x1) << set[0];
                    currentSetMask |= ((ulong)0x1) << set[1];



                    bool ok = true;
                    bool needToJustifyAgainstEquivalent = false;
                    bool needToSetInappropriateBitsAccordingToProblemMask = false;
                    bool qAndTLocked = false;
                    int numValidPositions = 0;
                    for (int i = 0; i < numPositionsPerTrack; i++)
                    {
                        // A member tied to a position outside this pair cannot be satisfied here,
                        // so the pair is rejected.
                        if ((this.mustBeTogether[set[i]] & currentSetMask) != this.mustBeTogether[set[i]])
                        {
                            ok = false;
                        }
                        // If the pair holds only part of a member's equivalence mask, it is kept,
                        // with IgnoreMultipartMustBeOnSameTrack.
                        if ((this.masksOfEquivalentYcAreasByYcAreaIndex[set[i]] & currentSetMask) != this.masksOfEquivalentYcAreasByYcAreaIndex[set[i]])
                        {
                            needToJustifyAgainstEquivalent = true;
                        }
                        if ((this.masksOfEquivalentYcAreasByYcAreaIndex[set[i]] & currentSetMask) != 0)
                        {
                            needToSetInappropriateBitsAccordingToProblemMask = true;
                        }
                        // qAndTLocked ends up true only if a valid carrier marked
                        // AMustBeAloneOnTrack shares the group with at least one more valid
                        // carrier.
                        if (set[i] < numValidYarnCarriers)
                        {
                            numValidPositions++;
                            if ((this.unaryRestrictions[set[i]] & YarnAreaRestrictions.UnaryRes.AMustBeAloneOnTrack) != 0)
                            {
                                qAndTLocked = true;
                            }
                        }
                    }
                    // Locked-track ties or splits that the group breaks only cost
                    // IgnoreLockedTracks instead of rejecting it.
                    bool lockedTracks = false;
                    for (int i = 0; i < numPositionsPerTrack; i++)
                    {
                        if ((mustBeTogetherDueToLockedTracks[set[i]] & currentSetMask) != mustBeTogetherDueToLockedTracks[set[i]])
                        {
                            lockedTracks = true;
                        }
                    }
                    qAndTLocked = qAndTLocked && (numValidPositions > 1);

                    for (int i = 0; i < numPositionsPerTrack; i++)
                    {
                        if ((this.canNotBeTogether[set[i]] & currentSetMask) != 0)
                            ok = false;

                    }
                    for (int i = 0; i < numPositionsPerTrack; i++)
                    {
                        if ((this.canNotBeTogetherDueToLockedTracks[set[i]] & currentSetMask) != 0)
                            lockedTracks = true;
                    }
                    ValidPermutationDescription[] permutations = null;
                    ProblemKind restrictionsProblem = (ProblemKind)0 /* NoProblem */;
                    // Rejected groups skip the permutation search, so permutations stays null and
                    // nothing is stored.
                    if (ok)
                    {
                        FindAllValidPermuations(set, out permutations, out restrictionsProblem);
                        if (lockedTracks)
                        {
                            restrictionsProblem |= ProblemKind.IgnoreLockedTracks;
                        }
                        if (needToJustifyAgainstEquivalent)
                        {
                            restrictionsProblem |= ProblemKind.IgnoreMultipartMustBeOnSameTrack;
                        }
                        if (needToSetInappropriateBitsAccordingToProblemMask)
                        {
                            // restrictionsProblem &= ~(ProblemKind.YarnCarrierAreasHaveEqualStartOrEnd); (other version: ProblemKind holds no such flag)
                        }
                        if (qAndTLocked)
                        {
                            restrictionsProblem |= ProblemKind.IgnoreQMustBeAloneOnTrack;
                        }
                    }
                    if (permutations != null)
                    {
                        uint[][] permutationsToUse;

                        if (this.numPositionsPerTrack == 2)
                            permutationsToUse = permutations2;
                        else
                            permutationsToUse = permutations4;

                        // The group-level soft flags are copied onto each ordering so that the
                        // tolerance tests, which look at orderings, see them.
                        for (int i = 0; i < permutations.Length; i++)
                        {
                            uint[] currentPermutation = permutationsToUse[permutations[i].permutationIndex];
                            for (int j = 0; j < numPositionsPerTrack; j++)
                            {
                                if (isYarnCarrier[currentPermutation[j]])
                                {
                                    permutations[i].occupiedPositions |= (byte)(1 << j);
                                }
                            }
                            if (lockedTracks)
                            {
                                permutations[i].problems |= ProblemKind.IgnoreLockedTracks;
                            }
                            if (needToJustifyAgainstEquivalent)
                            {
                                permutations[i].problems |= ProblemKind.IgnoreMultipartMustBeOnSameTrack;
                            }
                            if (needToSetInappropriateBitsAccordingToProblemMask)
                            {
                                // permutations[i].problems &= ~(ProblemKind.YarnCarrierAreasHaveEqualStartOrEnd); (other version: ProblemKind holds no such flag)
                            }
                            if (qAndTLocked)
                            {
                                permutations[i].problems |= ProblemKind.IgnoreQMustBeAloneOnTrack;
                            }

                        }
                        // Sums the distance counts for member pairs that lie inside the
                        // restriction matrix.
                        YarnAreaCalculator.YarnCarrierAreaRestrictionMatrix.DistanceCounts distanceCounts = new YarnAreaCalculator.YarnCarrierAreaRestrictionMatrix.DistanceCounts();
                        for (int i = 0; i < this.numPositionsPerTrack - 1; i++)
                        {
                            for (int j = i + 1; j < this.numPositionsPerTrack; j++)
                            {
                                int iSet = set[i]; //translate to global numbering
                                int jSet = set[j];
                                if ((iSet < this.binaryRestrictions.GetLength(0)) && (jSet < this.binaryRestrictions.GetLength(0)))
                                {
                                    distanceCounts.AddCounts(this.binaryRestrictions[iSet, jSet].distanceCounts);
                                }
                            }
                        }
                        tmp[resultIndex].SetMask = currentSetMask;
                        tmp[resultIndex].DistanceCounts = distanceCounts;
                        tmp[resultIndex].ValidPermuations = permutations;
                        tmp[resultIndex].combinedProblemMask = restrictionsProblem;
                        resultIndex++;
                        this.overallProblemMask |= restrictionsProblem;
                    }
                }
            }
            // Copies the filled prefix of the C(n,2)-sized buffer into v4.
            v4 = new ValidSetDescription[resultIndex];
            for (int i = 0; i < resultIndex; i++)
            {
                v4[i] = tmp[i];
            }
        }
        /// <summary>
        /// Same procedure as the pair version, over every ascending 4-tuple of positions; for
        /// example, 32 positions give C(32,4) = 35960 candidates. Here isYarnCarrier counts pseudo
        /// carriers as carriers.
        /// </summary>
        void FindAllValid4ElementSets()
        {
            int resultIndex = 0;

            PascalsTriangle pascalsTriangle = new PascalsTriangle(this.numPositions);

            int numCombinations = (int)pascalsTriangle.Choose_K_OutOf_N(numPositions, 4);

            ValidSetDescription[] tmp = new ValidSetDescription[numCombinations];

            int[] set = new int[4];

            bool[] isYarnCarrier = new bool[4];
            this.overallProblemMask = (ProblemKind)0 /* NoProblem */;
            for (set[0] = 0; set[0] < numPositions - 3; set[0]++)
            {
                isYarnCarrier[0] = set[0] < (numValidYarnCarriers + numPseudoYarnCarriers);

                for (set[1] = set[0] + 1; set[1] < numPositions - 2; set[1]++)
                {
                    isYarnCarrier[1] = set[1] < (numValidYarnCarriers + numPseudoYarnCarriers);

                    for (set[2] = set[1] + 1; set[2] < numPositions - 1; set[2]++)
                    {
                        isYarnCarrier[2] = set[2] < (numValidYarnCarriers + numPseudoYarnCarriers);

                        for (set[3] = set[2] + 1; set[3] < numPositions; set[3]++)
                        {
                            //new combination found

                            isYarnCarrier[3] = set[3] < (numValidYarnCarriers + numPseudoYarnCarriers);

                            // The four nested loops keep indices strictly increasing, so each
                            // group is visited once and its mask has exactly four bits.
                            ulong currentSetMask = ((ulong)0x1) << set[0];
                            currentSetMask |= ((ulong)0x1) << set[1];
                            currentSetMask |= ((ulong)0x1) << set[2];
                            currentSetMask |= ((ulong)0x1) << set[3];


                            bool ok = true;
                            bool needToJustifyAgainstEquivalent = false;
                            bool needToSetInappropriateBitsAccordingToProblemMask = false;
                            bool qAndTLocked = false;
                            int numValidPositions = 0;
                            for (int i = 0; i < 4; i++)
                            {
                                if ((this.mustBeTogether[set[i]] & currentSetMask) != this.mustBeTogether[set[i]])
                                {
                                    ok = false;
                                }
                                if ((this.masksOfEquivalentYcAreasByYcAreaIndex[set[i]] & currentSetMask) != this.masksOfEquivalentYcAreasByYcAreaIndex[set[i]])
                                {
                                    needToJustifyAgainstEquivalent = true;
                                }
                                if ((this.masksOfEquivalentYcAreasByYcAreaIndex[set[i]] & currentSetMask) != 0)
                                {
                                    needToSetInappropriateBitsAccordingToProblemMask = true;
                                }
                                if (set[i] < numValidYarnCarriers)
                                {
                                    numValidPositions++;
                                    if ((this.unaryRestrictions[set[i]] & YarnAreaRestrictions.UnaryRes.AMustBeAloneOnTrack) != 0)
                                    {
                                        qAndTLocked = true;
                                    }
                                }
                            }
                            bool lockedTracks = false;
                            for (int i = 0; i < 4; i++)
                            {
                                if ((mustBeTogetherDueToLockedTracks[set[i]] & currentSetMask) != mustBeTogetherDueToLockedTracks[set[i]])
                                {
                                    lockedTracks = true;
                                }
                            }
                            qAndTLocked = qAndTLocked && (numValidPositions > 1);

                            for (int i = 0; i < 4; i++)
                            {
                                if ((this.canNotBeTogether[set[i]] & currentSetMask) != 0)
                                    ok = false;

                            }
                            for (int i = 0; i < 4; i++)
                            {
                                if ((this.canNotBeTogetherDueToLockedTracks[set[i]] & currentSetMask) != 0)
                                    lockedTracks = true;
                            }
                            ValidPermutationDescription[] permutations = null;
                            ProblemKind restrictionsProblem = (ProblemKind)0 /* NoProblem */;
                            if (ok)
                            {
                                FindAllValidPermuations(set, out permutations, out restrictionsProblem);
                                if (lockedTracks)
                                {
                                    restrictionsProblem |= ProblemKind.IgnoreLockedTracks;
                                }
                                if (needToJustifyAgainstEquivalent)
                                {
                                    restrictionsProblem |= ProblemKind.IgnoreMultipartMustBeOnSameTrack;
                                }
                                if (needToSetInappropriateBitsAccordingToProblemMask)
                                {
                                    // restrictionsProblem &= ~(ProblemKind.YarnCarrierAreasHaveEqualStartOrEnd); (other version: ProblemKind holds no such flag)
                                }
                                if (qAndTLocked)
                                {
                                    restrictionsProblem |= ProblemKind.IgnoreQMustBeAloneOnTrack;
                                }
                            }
                            if (permutations != null)
                            {
                                for (int i = 0; i < permutations.Length; i++)
                                {
                                    uint[] currentPermutation = permutations4[permutations[i].permutationIndex];
                                    for (int j = 0; j < 4; j++)
                                    {
                                        if (isYarnCarrier[currentPermutation[j]])
                                        {
                                            permutations[i].occupiedPositions |= (byte)(1 << j);
                                        }
                                    }
                                    if (lockedTracks)
                                    {
                                        permutations[i].problems |= ProblemKind.IgnoreLockedTracks;
                                    }
                                    if (needToJustifyAgainstEquivalent)
                                    {
                                        permutations[i].problems |= ProblemKind.IgnoreMultipartMustBeOnSameTrack;
                                    }
                                    if (needToSetInappropriateBitsAccordingToProblemMask)
                                    {
                                        // permutations[i].problems &= ~(ProblemKind.YarnCarrierAreasHaveEqualStartOrEnd); (other version: ProblemKind holds no such flag)
                                    }
                                    if (qAndTLocked)
                                    {
                                        permutations[i].problems |= ProblemKind.IgnoreQMustBeAloneOnTrack;
                                    }
                                }
                                // Distance counts are summed over all six member pairs that lie
                                // inside the restriction matrix.
                                YarnAreaCalculator.YarnCarrierAreaRestrictionMatrix.DistanceCounts distanceCounts = new YarnAreaCalculator.YarnCarrierAreaRestrictionMatrix.DistanceCounts();
                                for (int i = 0; i < 4; i++)
                                {
                                    for (int j = i + 1; j < 4; j++)
                                    {
                                        int iSet = set[i]; //translate to global numbering
                                        int jSet = set[j];
                                        if ((iSet < this.binaryRestrictions.GetLength(0)) && (jSet < this.binaryRestrictions.GetLength(0)))
                                        {
                                            distanceCounts.AddCounts(this.binaryRestrictions[iSet, jSet].distanceCounts);
                                        }
                                    }
                                }
                                tmp[resultIndex].SetMask = currentSetMask;
                                tmp[resultIndex].DistanceCounts = distanceCounts;
                                tmp[resultIndex].ValidPermuations = permutations;
                                tmp[resultIndex].combinedProblemMask = restrictionsProblem;
                                resultIndex++;
                                this.overallProblemMask |= restrictionsProblem;
                            }
                        }
                    }
                }
            }
            v4 = new ValidSetDescription[resultIndex];
            for (int i = 0; i < resultIndex; i++)
            {
                v4[i] = tmp[i];
            }
        }
        /// <summary>
        /// Writes each group of v4 with its distance counts to the debug output.
        /// </summary>
        internal void Dump()
        {
            foreach (ValidSetDescription vs in v4)
            {
                System.Diagnostics.Debug.WriteLine(vs.SetMask.ToString("X16") + " " + vs.DistanceCounts.ToString());
            }
        }
        /// <summary>
        /// Same output for the distance-filtered groups.
        /// </summary>
        internal void DumpValid()
        {

            foreach (ValidSetDescription vs in v4DistanceOK)
            {
                System.Diagnostics.Debug.WriteLine(vs.SetMask.ToString("X16") + " " + vs.DistanceCounts.ToString());
            }
        }
        /// <summary>
        /// Full masks, sorted by valid-bit count and then Score; rebuilt by SetMinDistance.
        /// </summary>
        internal ValidSetDescription[] ValidSets
        {
            get {  return v4DistanceOK; }
        }
        internal ValidSetDescription[] ValidSetsOnlyRealFdfs
        {
            get { return v4DistanceOKOnlyRealFdfs; }
        }
        /// <summary>
        /// Returns a copy so callers cannot change the internal list.
        /// </summary>
        internal MaximalClique[] Cliques
        {
            get
            {
                MaximalClique[] ret = new MaximalClique[cliques.Count];
                cliques.CopyTo(ret);
                return ret;
            }
        }
        internal bool CanAllBitsBeCovered
        {
            get
            { return allBitsCanBeCovered; }
        }
        internal ProblemKind OverallProblemMask
        {
            get { return overallProblemMask; }
        }
        /// <summary>
        /// Highest valid-bit count among the filtered groups, set by FindSetsWithValidDistance.
        /// </summary>
        internal int MaxNumValidBits
        {
            get;set;
        }
        /// <summary>
        /// For example, 3 valid and 2 pseudo carriers give 0x1F.
        /// </summary>
        internal ulong MaskOfValidBits
        {
            get { return (((ulong)1) << NumValidBits) - 1UL; }
        }
        internal int NumValidBits
        {
            get { return numValidYarnCarriers + numPseudoYarnCarriers; }
        }
        /// <summary>
        /// Positions that appear in no distance-filtered group; valid only after CalculateCliques
        /// has filled compatibleFdfs.
        /// </summary>
        internal ulong MaskOfKnownUncoverableIndices
        {
            get {
                ulong ret = 0;
                for (int i=0;i<numPositions;i++)
                {
                    if (compatibleFdfs[i]==0)
                    {
                        ret |= (((ulong)1) << i);
                    }
                }
                return ret;
                }
        }
        /// <summary>
        /// One matrix cell: the binary restriction of the row area relative to the column area and
        /// their distance counts.
        /// </summary>
        struct RestrictionDescriptor
        {
            public YarnAreaRestrictions.BinaryRes Restriction;
            public YarnCarrierAreaRestrictionMatrix.DistanceCounts distanceCounts;
        }
    }
}
