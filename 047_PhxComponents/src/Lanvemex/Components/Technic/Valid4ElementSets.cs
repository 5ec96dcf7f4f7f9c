/*
 * Enumerates every 4-element subset of 32 element indices and keeps the subsets that have at least
 * one acceptable ordering into positions 0..3. Indices below the restriction matrix size are real
 * yarn carriers, and the rest act as empty fillers. In the side checks, positions 0 and 1 count as
 * the left side and positions 2 and 3 as the right side. CreateFromRestrictions must run first: it
 * checks that the "smaller than" relation forms a layered Z order, derives together/apart masks
 * from fixed tracks, and then calls FindAllValidSets, FindZInformation and
 * FindSetsWithValidDistance in that order, each reading what the previous one stored in v4.
 * SetMinDistance only re-runs the last, filtering and ranking step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Technic.YarnAreaCalculator;

namespace Phx.Components.Technic
{
    public class Valid4ElementSets
    {
        /// <summary>
        /// Per-pair restriction flags and distance counts copied from the restriction matrix,
        /// stored in binaryRestrictions[a, b].
        /// </summary>
        private struct RestrictionDescriptor
        {
            public YarnAreaRestrictions.BinaryRes Restriction;
            public YarnCarrierAreaRestrictionMatrix.DistanceCounts distanceCounts;
        }

        /// <summary>
        /// One accepted 4-element set: its member bit mask, the summed distance counts of its real
        /// pairs, its acceptable orderings with the best score first, and the values used to rank
        /// it in FindSetsWithValidDistance.
        /// </summary>
        internal struct ValidSetDescription
        {
            internal uint SetMask;
            internal YarnCarrierAreaRestrictionMatrix.DistanceCounts DistanceCounts;
            internal ValidPermutationDescription[] ValidPermuations;

            /// <summary>
            /// Union of the transitive "smaller" closures of all four members, filled in by
            /// FindZInformation.
            /// </summary>
            internal uint MaskOfSmalerBits;
            /// <summary>
            /// Used only as the tie-breaker after ScoreFromValidBits; ScoreFromValidBits is not
            /// part of this sum.
            /// </summary>
            internal int Score { get { return ScoreFromZOrder + ScoreFromCliques; } }
            internal int SumOfStackHeightAbove;
            internal int MaxStackHeightAbove;
            internal int ScoreFromZOrder;
            internal int ScoreFromCliques;
            /// <summary>
            /// Number of members whose index is below numValidYarnCarriers.
            /// </summary>
            internal int ScoreFromValidBits;
            /// <summary>
            /// ProblemKind bits present in every accepted ordering of the set;
            /// FindSetsWithValidDistance drops the set unless all of these bits are tolerated.
            /// </summary>
            internal ProblemKind bestProblemMask;

            public override string ToString()
            {
                return SetMask.ToString("X8") + " " + DistanceCounts.ToString();
            }
        }

        /// <summary>
        /// One accepted ordering: permutationIndex points into permuations, score comes from
        /// ScoreOfSet, and problems holds the non-fatal flags from SetIsValid and the fixed-column
        /// check.
        /// </summary>
        internal struct ValidPermutationDescription
        {
            internal int permutationIndex;
            internal int score;
            internal ProblemKind problems;
            /// <summary>
            /// Bit j is set when position j holds a real element; for example, real members at
            /// positions 1 and 2 give 0x06.
            /// </summary>
            internal byte occupiedPositions;

            public override string ToString()
            {
                string s = "(I:" + permutationIndex.ToString()+", S:" + score.ToString() + ", P:" + problems.ToString() + ", M:" + occupiedPositions.ToString("X2");
                return s;
            }
        }

        /// <summary>
        /// A maximal group of elements, found by BronKerbosh, in which no two elements occur
        /// together in any filtered set; BitCount is the group size.
        /// </summary>
        internal struct MaximalClique
        {
            public uint Mask;
            public int BitCount;

            public override string ToString()
            {
                return Mask.ToString("X8")+" "+BitCount.ToString();
            }
        }


        /// <summary>
        /// Sets minLeadingZeros to the first distance class index whose bound is at least
        /// minDistance, or to the last index when minDistance exceeds every class. For example, a
        /// minDistance above class 1 but not above class 2 gives 2. Needs v4 from
        /// CreateFromRestrictions, because only the filtering and ranking are re-run.
        /// </summary>
        internal void SetMinDistance(float minDistance, ProblemKind toleratedProblems)
        {
            minDistanceAllowed = minDistance;
            minLeadingZeros = YarnCarrierAreaRestrictionMatrix.DistanceCounts.DistanceClasses.Length - 1;
            for (int i = 0; i < YarnCarrierAreaRestrictionMatrix.DistanceCounts.DistanceClasses.Length; i++)
            {
                if (minDistanceAllowed <= YarnCarrierAreaRestrictionMatrix.DistanceCounts.DistanceClasses[i])
                {
                    minLeadingZeros = i;
                    break;
                }
            }

            FindSetsWithValidDistance(toleratedProblems);
        }

        /// <summary>
        /// numValidYarnCarriers decides which indices count toward ScoreFromValidBits and
        /// MaskOfValidBits; no set data exists until CreateFromRestrictions runs.
        /// </summary>
        internal Valid4ElementSets(int numValidYarnCarriers)
        {
            minDistanceAllowed = 0;
            minLeadingZeros = 0;
            this.numValidYarnCarriers = numValidYarnCarriers;

        }

        /// <summary>
        /// Returns the first non-OK status from CheckZOrder without building any sets. Otherwise it
        /// builds v4 and v4DistanceOK and returns TrackAssignmentZCheckOk. minLeadingZeros is reset
        /// to 0 here, so every accepted set passes the distance test until SetMinDistance raises
        /// it.
        /// </summary>
        internal FDFTrackAssignmentCalculation.TrackAssignmentStatusMessageID CreateFromRestrictions(YarnCarrierAreaRestrictionMatrix restrictions, int[] fixedTracks, int[] fixedColumnes, ulong[] maskOfSmalerElements, bool[] isSmalerThanSomething, bool[] isLargerThanSomething, long maskOfValidYarnCarriers, ProblemKind toleratedProblems)
        {
            FDFTrackAssignmentCalculation.TrackAssignmentStatusMessageID t;
            if (maskOfSmalerElements == null)
            {
                // With no order data, all 32 smaller masks are empty, so CheckZOrder places every
                // element in the first layer.
                this.maskOfSmalerElements = new uint[32];
            }
            else
            {
                this.maskOfSmalerElements = new uint[maskOfSmalerElements.Length];
                for (int j = 0; j < this.maskOfSmalerElements.Length; j++)
                {
                    // The cast keeps only the low 32 bits, since all masks in this class cover 32
                    // elements.
                    this.maskOfSmalerElements[j] = (uint)maskOfSmalerElements[j];
                }
            }
            this.isSmalerThanSomething = isSmalerThanSomething;
            this.isLargerThanSomething = isLargerThanSomething;
            this.fixedTracks = fixedTracks;
            this.fixedColumnes = fixedColumnes;
            this.maskOfValidYarnCarriers = maskOfValidYarnCarriers;
            minDistanceAllowed = 0;
            minLeadingZeros = 0;

            maxNumFdfs = 0;
            // Counts the set bits of maskOfValidYarnCarriers across all 64 positions.
            for (int i = 0; i < 64; i++)
            {
                if ((maskOfValidYarnCarriers & (1L << i)) != 0)
                    maxNumFdfs++;
            }

            // Runs before the restriction copy because it needs only the smaller masks and fixed
            // tracks stored above.
            t = CheckZOrder();

            if (t != FDFTrackAssignmentCalculation.TrackAssignmentStatusMessageID.TrackAssignmentZCheckOk)
                return t;

            // The matrix size n decides which indices are real; indices n..31 are treated as empty
            // fillers in every later check.
            binaryRestrictions = new RestrictionDescriptor[restrictions.GetSize(), restrictions.GetSize()];
            unaryRestrictions = new YarnAreaRestrictions.UnaryRes[restrictions.GetSize()];

            for (int i = 0; i < binaryRestrictions.GetLength(0); i++)
            {
                unaryRestrictions[i] = restrictions.AreaInfos[i].unaryRestriction;
                YarnCarrierAreaRestrictionMatrix.RestrictionNode[] nodes = restrictions.AreaInfos[i].binaryRestrictions;
                for (int j = 0; j < binaryRestrictions.GetLength(1); j++)
                {
                    YarnCarrierAreaRestrictionMatrix.RestrictionNode node = nodes[j];
                    binaryRestrictions[i, j].Restriction = node.restriction;
                    binaryRestrictions[i, j].distanceCounts = node.DistCounts;
                }
            }
            mustBeTogether = new uint[32]; //bit i must be set in all eligable element sets where tickly also bit j is set.
            canNotBeTogether = new uint[32]; //bit i can set in no eligable element sets where tickly also bit j is set
            // For an element fixed to track t, every element fixed to the same t must be in any
            // set holding it, and no element fixed to another track may be. For example, with 3
            // and 7 fixed to track 2 and 5 fixed to track 4, bit 3 requires bit 7 and excludes bit
            // 5.
            for (int i = 0; i < 32; i++)
            {
                // Each element requires itself, so the subset test in FindAllValidSets always
                // holds for unfixed elements.
                mustBeTogether[i] |= 1U << i;
                if (this.fixedTracks != null && this.fixedTracks[i] >= 0)
                { // if fixed track
                    for (int j = 0; j < 32; j++)
                    {
                        if (this.fixedTracks[i] == this.fixedTracks[j])
                        {
                            mustBeTogether[i] |= 1U << j;
                        }
                        else if (fixedTracks[j] >= 0 && i != j)
                        {
                            canNotBeTogether[i] |= 1U << j;
                        }

                    }
                }
            }

            // The order matters: FindZInformation fills fields of the v4 entries that
            // FindAllValidSets creates, and FindSetsWithValidDistance copies those filled entries.
            FindAllValidSets();
            FindZInformation();
            FindSetsWithValidDistance(toleratedProblems);
            return t;

        }

        /// <summary>
        /// set must contain 4 different valid bit numbers (checking is assumed to have been done). Function does not depend on distances.
        /// </summary>
        /// <param name="set"></param>
        /// <returns></returns>
        internal int[] FindValidPermuation(int[] set, ProblemKind toleratedProblems)
        {
            // Builds the member mask so the set is found in v4 regardless of how set is ordered;
            // First throws InvalidOperationException when no accepted set has this mask.
            uint setMask = 0;
            for (int i = 0; i < 4; i++)
            {
                setMask |= (uint)(1 << set[i]);
            }
            ValidSetDescription description = v4.First(vsd => vsd.SetMask == setMask);
            // ValidPermuations is sorted by descending score, so the first tolerated ordering is
            // the best-scoring one; null is returned when none is tolerated.
            foreach (ValidPermutationDescription p in description.ValidPermuations)
            {
                if ((p.problems & ~toleratedProblems) == 0)
                {
                    //return permuation of set
                    uint[] permuation = permuations[p.permutationIndex];
                    int[] sortedSet = new int[4];
                    for (int i = 0; i < 4; i++)
                    {
                        // Position i receives the element at index permuation[i] of set; for
                        // example, {0,2,1,3} applied to {4,9,12,20} yields {4,12,9,20}.
                        sortedSet[i] = set[permuation[i]];
                    }
                    return sortedSet;
                }
            }
            return null;
        }


        /// <summary>
        /// Tries all 24 orderings of the four elements, keeps those without fatal problems, and
        /// reports the problem bits common to every kept ordering. When nothing is kept,
        /// validPermutations is null and bestProblemMask stays AllProblems.
        /// </summary>
        internal void FindAllValidPermuations(int[] set, out ValidPermutationDescription[] validPermutations, out ProblemKind bestProblemMask)
        {
            int[] permutatedSet = new int[4];
            List<ValidPermutationDescription> validPermutList = new List<ValidPermutationDescription>();
            ProblemKind bpm = ProblemKind.AllProblems;


            // Counts the members, real or filler, that have a fixed column; SetIsValid compares
            // this count with the number of real members.
            int numFixedCollumns = 0;
            for (int i = 0; i < 4; i++)
            {
                if (fixedColumnes[set[i]] != -1)
                {
                    numFixedCollumns++;
                }
            }
            for (int i = 0; i < permuations.Length; i++)
            {
                uint[] perm = permuations[i];

                // copy set to permutated set accourring to idx:
                //      0 2 1 3
                // A =  a b c d
                // A'=  a c b d
                for (int j = 0; j < 4; j++)
                {
                    permutatedSet[j] = set[(int)perm[j]];
                }
                ProblemKind problems = SetIsValid(permutatedSet, numFixedCollumns);
                // The fixed-column check runs only on orderings that passed SetIsValid. Whether
                // FixedColumneAssignmentNotOK rejects an ordering depends on whether it is part of
                // FatalProblems, which is tested again below.
                if ((problems & ProblemKind.FatalProblems)==0)
                {
                    if (fixedColumnes != null)
                    {
                        for(int j=0;j<4;j++)
                        {
                            // A member fixed to column c must sit at position c; for example, an
                            // element fixed to column 2 but placed at position 1 marks the
                            // ordering.
                            if(fixedColumnes[permutatedSet[j]] != -1 && fixedColumnes[permutatedSet[j]] != j) // if fixed tracks: valid sets are only subsets of standart order
                            {
                                problems |= ProblemKind.FixedColumneAssignmentNotOK;
                            }
                        }

                    }
                }


                if ((problems & ProblemKind.FatalProblems) == 0)
                {
                    // Starting from AllProblems, the AND keeps only the bits present in every
                    // accepted ordering.
                    bpm &= problems;
                    ValidPermutationDescription validPermutationDescription;
                    validPermutationDescription.occupiedPositions = 0;
                    validPermutationDescription.permutationIndex = i;
                    validPermutationDescription.problems = problems;
                    validPermutationDescription.score = ScoreOfSet(permutatedSet);
                    for(int j=0;j<4;j++)
                    {
                        if(permutatedSet[j] < binaryRestrictions.GetLength(0))
                        {
                            validPermutationDescription.occupiedPositions |= (byte)(1 << j);
                        }
                    }
                    validPermutList.Add(validPermutationDescription);
                }
            }
            if (validPermutList.Count == 0)
            {
                ValidPermutationDescription[] vpm = null;
                validPermutations = vpm;
            }
            else
            {
                // Highest score first, so FindValidPermuation can take the first tolerated entry.
                validPermutList.Sort((ValidPermutationDescription a, ValidPermutationDescription b) => { return b.score - a.score; });
                validPermutations = validPermutList.ToArray();
            }
            bestProblemMask = bpm;
        }

        /// <summary>
        /// Layers the elements by the smaller relation: layer 0 holds the elements with nothing
        /// smaller, and each round adds every element whose smaller elements all lie in the
        /// previous cumulative layer. Separate statuses report: no starting element, a cycle, more
        /// than 7 added layers, a fixed track below an element's layer, a track above 7, or more
        /// than four carriers on one track.
        /// </summary>
        private FDFTrackAssignmentCalculation.TrackAssignmentStatusMessageID CheckZOrder()
        {
            // areAbove[k] is cumulative: each entry holds the previous one plus the newly placed
            // elements.
            uint[] areAbove = new uint[32];
            areAbove[0] = 0;

            bool[] isPlacedAbove = new bool[32];

            for (int i = 0; i < 32; i++)
            {
                if (maskOfSmalerElements[i] == 0)
                {
                    areAbove[0] |= (1U << i);
                    isPlacedAbove[i] = true;
                }

            }
            // Every element has something smaller, so the relation has no minimum and must contain
            // a cycle.
            if (areAbove[0] == 0)
            {
                return FDFTrackAssignmentCalculation.TrackAssignmentStatusMessageID.TrackAssignmentNoZOrderPossibleOnlyCirclesExist;
            }


            // No element is ordered and nothing is fixed, so no layering or track check is needed.
            if (areAbove[0] == 0xFFFFFFFF && fixedTracks==null)
            {
                return FDFTrackAssignmentCalculation.TrackAssignmentStatusMessageID.TrackAssignmentZCheckOk;
            }

            int nextLayerToCheck = 0;
            bool problemFixedTracksViolatesZOrder = false;
            while (true)
            {
                bool addedElementInLastRound = false;

                areAbove[nextLayerToCheck + 1] = areAbove[nextLayerToCheck];

                for (int j = 0; j < 32; j++)
                {
                    // For example, if 5 has smaller element 2 and 2 has none, 2 is in layer 0 and
                    // 5 joins in the first round.
                    if (!isPlacedAbove[j] && ((maskOfSmalerElements[j] & ~areAbove[nextLayerToCheck]) == 0))
                    {
                        areAbove[nextLayerToCheck + 1] |= (1U << j);
                        isPlacedAbove[j] = true;
                        addedElementInLastRound = true;
                        // An element first placed in layer k+1 while fixed to a track below k+1
                        // contradicts its Z order.
                        if (fixedTracks!=null && fixedTracks[j] >= 0 && fixedTracks[j] < nextLayerToCheck + 1)
                        {
                            problemFixedTracksViolatesZOrder = true;
                        }
                    }
                }
                // No progress means the remaining elements depend on each other in a cycle, such
                // as 4 smaller than 6 and 6 smaller than 4.
                if (!addedElementInLastRound)
                {
                    break;
                }

                if (areAbove[nextLayerToCheck] == 0xFFFFFFFF)
                {
                    break;
                }
                nextLayerToCheck++;

            }
            if (areAbove[nextLayerToCheck] != 0xFFFFFFFF)
            {
                return FDFTrackAssignmentCalculation.TrackAssignmentStatusMessageID.TrackAssignmentNoZOrderPossibleAtLeastOneCircleExists;
            }
            // Counts the layers added after layer 0. For example, if one round covers all 32
            // elements, the next round adds nothing and the loop ends with nextLayerToCheck 1.
            int numberOfTrackLayersRequired = nextLayerToCheck;
            if (numberOfTrackLayersRequired > 7)
            {
                return FDFTrackAssignmentCalculation.TrackAssignmentStatusMessageID.TrackAssignmentNoZOrderPossibleToManyZLayersRequired;
            }
            if (problemFixedTracksViolatesZOrder)
            {
                return FDFTrackAssignmentCalculation.TrackAssignmentStatusMessageID.TrackAssignmentNoZOrderPossibleZOrderConflictsWithFixedTracks;
            }
            if(fixedTracks!=null)
            {
                // Tracks 0..7 are counted. Elements on one track must all share one 4-element set
                // through mustBeTogether, so more than four cannot fit.
                int[] numYarnCarriersFixedAtTrack = new int[8];
                int numYarnCarriersFixedAboveTrackLayers=0;
                for (int i = 0; i < 32; i++)
                {
                    if(fixedTracks[i]>=0)
                    {
                        if(fixedTracks[i]>7)
                        {
                            numYarnCarriersFixedAboveTrackLayers++;
                        }
                        else
                        {
                            numYarnCarriersFixedAtTrack[fixedTracks[i]]++;
                        }
                    }
                }
                if(numYarnCarriersFixedAboveTrackLayers!=0)
                {
                    return FDFTrackAssignmentCalculation.TrackAssignmentStatusMessageID.TrackAssignmentNoZOrderPossibleYarnCarrierFixedToNonExistentTrack;
                }
                for (int i = 0; i < 8; i++)
                {
                    if(numYarnCarriersFixedAtTrack[i]>4)
                    {
                        return FDFTrackAssignmentCalculation.TrackAssignmentStatusMessageID.TrackAssignmentNoZOrderPossibleToManyYarnCarriersFixedOnSameTrack;
                    }
                }
            }

            return FDFTrackAssignmentCalculation.TrackAssignmentStatusMessageID.TrackAssignmentZCheckOk;
        }

        /// <summary>
        /// For each element, expands its smaller mask level by level into a transitive closure.
        /// stackHeightsAbove[j] keeps the highest level at which j is first reached from any start
        /// element. For example, if 1 has smaller {2} and 2 has smaller {3}, then from 1 element 3
        /// appears at level 2.
        /// </summary>
        private void FindZInformation()
        {
            transitiveClosureOfMaskOfSmalerElements = new uint[32];

            int[] stackHeightsAbove = new int[32];

            for (int i = 0; i < 32; i++)
            {
                transitiveClosureOfMaskOfSmalerElements[i] = maskOfSmalerElements[i];

                uint changed = transitiveClosureOfMaskOfSmalerElements[i];
                uint checkingBits = changed;
                int tlen = 1;
                // checkingBits holds only the bits added in the previous pass, so the loop ends
                // even on cycles: the closure can only grow within 32 bits.
                while (checkingBits != 0)
                {
                    for (int j = 0; j < 32; j++)
                    {
                        if ((checkingBits & (1 << j)) != 0)
                        {
                            stackHeightsAbove[j] = Math.Max(stackHeightsAbove[j], tlen);
                            transitiveClosureOfMaskOfSmalerElements[i] |= maskOfSmalerElements[j];
                        }
                    }

                    checkingBits = transitiveClosureOfMaskOfSmalerElements[i] & ~changed;
                    changed = transitiveClosureOfMaskOfSmalerElements[i];

                    tlen++;
                }

            }

            // For each set, stores the closure union and the sum and maximum of its members'
            // heights, which ScoreFromZOrder uses later.
            for (int i = 0; i < v4.Length; i++)
            {
                v4[i].MaskOfSmalerBits = 0;
                v4[i].SumOfStackHeightAbove = 0;
                v4[i].MaxStackHeightAbove = 0;
                for (int j = 0; j < 32; j++)
                {
                    if ((v4[i].SetMask & (1 << j)) != 0)
                    {
                        v4[i].MaskOfSmalerBits |= transitiveClosureOfMaskOfSmalerElements[j];
                        v4[i].SumOfStackHeightAbove += stackHeightsAbove[j];
                        v4[i].MaxStackHeightAbove = Math.Max(v4[i].MaxStackHeightAbove, stackHeightsAbove[j]);
                    }

                }

            }
        }

        private void FindAllValidSets()
        {
            int ix = 0;
            // 35960 is the number of 4-element subsets of 32 indices, the most entries possible.
            ValidSetDescription[] vsdes = new ValidSetDescription[35960];
            int[] set = new int[4];
            bool[] isReal = new bool[4];
            overallProblemMask = 0;
            // Members are generated in ascending order, so each subset is visited exactly once.
            for (set[0] = 0; set[0] < 29; set[0]++)
            {
                isReal[0] = set[0] < binaryRestrictions.GetLength(0);
                for (set[1] = set[0] + 1; set[1] < 30; set[1]++)
                {
                    isReal[1] = set[1] < binaryRestrictions.GetLength(0);
                    for (set[2] = set[1] + 1; set[2] < 31; set[2]++)
                    {
                        isReal[2] = set[2] < binaryRestrictions.GetLength(0);
                        for (set[3] = set[2] + 1; set[3] < 32; set[3]++)
                        {
                            isReal[3] = set[3] < binaryRestrictions.GetLength(0);
                            uint setMask = (uint)((1 << set[0]) | (1 << set[1]) | (1 << set[2]) | (1 << set[3]));
                            // Rejects sets that split a fixed-track group or mix fixed tracks
                            // before any ordering is tried.
                            bool tmgTest = true;
                            for (int i = 0; i < 4; i++)
                            {
                                if ((mustBeTogether[set[i]] & setMask) != mustBeTogether[set[i]])
                                {
                                    tmgTest = false;
                                }
                            }
                            for (int i = 0; i < 4; i++)
                            {
                                if ((canNotBeTogether[set[i]] & setMask) != 0)
                                {
                                    tmgTest = false;

                                }
                            }

                            ValidPermutationDescription[] validPermuatations = null;
                            ProblemKind bestProblemMask=ProblemKind.AllProblems;
                            if (tmgTest)
                            {
                                FindAllValidPermuations(set, out validPermuatations, out bestProblemMask);
                            }
                            if (validPermuatations != null)
                            {
                                // Marks the positions holding real elements;
                                // isReal[permutation[j]] tests the same element
                                // FindAllValidPermuations placed at position j.
                                for (int i = 0; i < validPermuatations.Length; i++)
                                {
                                    uint[] permutation = permuations[validPermuatations[i].permutationIndex];
                                    for(int j=0;j<4;j++)
                                    {
                                        if (isReal[permutation[j]])
                                        {
                                            validPermuatations[i].occupiedPositions |= (byte)(1 << j);
                                        }
                                    }
                                }
                                // Sums distance counts only over pairs where both members are
                                // real; for example, three real members add three pair counts, and
                                // a single real member adds none.
                                YarnCarrierAreaRestrictionMatrix.DistanceCounts dc= new YarnCarrierAreaRestrictionMatrix.DistanceCounts();
                                for (int i = 0; i < 4; i++)
                                {
                                    for (int j = i + 1; j < 4; j++)
                                    {
                                        int iYarnCarrier = set[i];
                                        int jYarnCarrier = set[j];
                                        if (iYarnCarrier < binaryRestrictions.GetLength(0) && jYarnCarrier < binaryRestrictions.GetLength(0))
                                        {
                                            dc.AddCounts(binaryRestrictions[iYarnCarrier, jYarnCarrier].distanceCounts);
                                        }
                                    }
                                }


                                vsdes[ix].SetMask = setMask;
                                vsdes[ix].DistanceCounts = dc;
                                vsdes[ix].ValidPermuations = validPermuatations;
                                vsdes[ix].bestProblemMask = bestProblemMask;
                                ix++;

                                // Collects every problem bit that some accepted set cannot avoid
                                // in all of its orderings.
                                overallProblemMask |= bestProblemMask;
                            }
                        }
                    }
                }
            }

            // Trims the scratch array to the number of accepted sets.
            v4 = new ValidSetDescription[ix];
            for (int i = 0; i < ix; i++)
            {
                v4[i] = vsdes[i];
            }

        }

        /// <summary>
        /// Sums the position weights {1, 2, 10, 1} over positions holding real elements. For
        /// example, real elements at positions 1 and 2 score 12 and four real ones score 14, so
        /// orderings filling position 2 rank first.
        /// </summary>
        private int ScoreOfSet(int[] set)
        {
            int score = 0;
            for (int i = 0; i < 4; i++)
            {
                if (set[i] < binaryRestrictions.GetLength(0)) //positions according to the number of valid bits are more importend
                {
                    score += (scoreFactorOfPosition[i]);
                }
            }
            return score;
        }

        //score local decision making. Some nec. Conditions are used instead of really knowing.
        //values such as the stack height above or highest stack help to detect deadlocks
        private ProblemKind SetIsValid(int[] set, int numFixedColumnes)
        {
            // Collects ProblemKind bits for one ordering; the outer loop stops early once a fatal
            // bit is found.
            ProblemKind mask = 0;
            int numValid = 0;
            for (int i = 0; i < 4; i++)
            {
                if (set[i] < binaryRestrictions.GetLength(0))
                {
                    numValid++;
                }
            }
            // Only the low four bits of maskOfValidYarnCarriers are tested, one per position. A
            // real element without a fixed column at a position whose bit is clear sets
            // TrackOccupancyWrong.
            for (int i = 0; i < 4; i++)
            {
                if((maskOfValidYarnCarriers & (1 << i))==0 && set[i]<binaryRestrictions.GetLength(0) && fixedColumnes[set[i]]== -1)
                {
                    mask |= ProblemKind.TrackOccupancyWrong;
                    break;
                }
            }
            // The overall real count n is compared with 8, 16 and 24. For example, with n = 12, a
            // set with three real members gets MoreThan2YarnCarriersOnTrack unless the number of
            // members with fixed columns equals three.
            if (binaryRestrictions.GetLength(0) <= 8 && numValid > 1)
            {
                if (numFixedColumnes != numValid)
                {
                    mask |= ProblemKind.MoreThan1YarnCarrierOnTrack;
                }
            }
            if (binaryRestrictions.GetLength(0) <= 16 && numValid > 2)
            {
                if (numFixedColumnes != numValid)
                {
                    mask |= ProblemKind.MoreThan2YarnCarriersOnTrack;
                }
            }
            if (binaryRestrictions.GetLength(0) <= 24 && numValid > 3)
            {
                if (numFixedColumnes != numValid)
                {
                    mask |= ProblemKind.MoreThan3YarnCarriersOnTrack;
                }
            }

            // All four positions are checked for side rules. A side preference is ignored when
            // its own conflict flag is set.
            for (int i = 0; i < 4; i++)
            {
                if (set[i] < unaryRestrictions.Length)
                {
                    YarnAreaRestrictions.UnaryRes res = unaryRestrictions[set[i]];
                    // An element carrying the Conflict flag skips all side checks.
                    if ((res & YarnAreaRestrictions.UnaryRes.Conflict) == 0)
                    {
                        if ((res & YarnAreaRestrictions.UnaryRes.AleftBorder) != 0 && i > 1)
                        {
                            mask |= ProblemKind.Conflict;
                        }
                        if ((res & YarnAreaRestrictions.UnaryRes.ArightBorder) != 0 && i < 2)
                        {
                            mask |= ProblemKind.Conflict;
                        }
                        // Each preference level is checked only when its own
                        // PreferenceConflictLevel flag is clear.
                        if ((res & YarnAreaRestrictions.UnaryRes.PreferenceConflictLevel0) == 0)
                        {
                            if ((res & YarnAreaRestrictions.UnaryRes.ALeftBorderPreferedLevel0) != 0 && i > 1)
                            {
                                mask |= ProblemKind.IgnoredPreferedTrackSideLevel0;
                            }
                            if ((res & YarnAreaRestrictions.UnaryRes.ARightBorderPreferedLevel0) != 0 && i < 2)
                            {
                                mask |= ProblemKind.IgnoredPreferedTrackSideLevel0;
                            }
                        }
                        if ((res & YarnAreaRestrictions.UnaryRes.PreferenceConflictLevel1) == 0)
                        {
                            if ((res & YarnAreaRestrictions.UnaryRes.ALeftBorderPreferedLevel1) != 0 && i > 1)
                            {
                                mask |= ProblemKind.IgnoredPreferedTrackSideLevel1;
                            }
                            if ((res & YarnAreaRestrictions.UnaryRes.ARightBorderPreferedLevel1) != 0 && i < 2)
                            {
                                mask |= ProblemKind.IgnoredPreferedTrackSideLevel1;
                            }
                        }
                        if ((res & YarnAreaRestrictions.UnaryRes.PreferenceConflictLevel2) == 0)
                        {
                            if ((res & YarnAreaRestrictions.UnaryRes.ALeftBorderPreferedLevel2) != 0 && i > 1)
                            {
                                mask |= ProblemKind.IgnoredPreferedTrackSideLevel2;
                            }
                            if ((res & YarnAreaRestrictions.UnaryRes.ARightBorderPreferedLevel2) != 0 && i < 2)
                            {
                                mask |= ProblemKind.IgnoredPreferedTrackSideLevel2;
                            }
                        }
                        if ((res & YarnAreaRestrictions.UnaryRes.PreferenceConflictLevel3) == 0)
                        {
                            if ((res & YarnAreaRestrictions.UnaryRes.ALeftBorderPreferedLevel3) != 0 && i > 1)
                            {
                                mask |= ProblemKind.IgnoredPreferedTrackSideLevel3;
                            }
                            if ((res & YarnAreaRestrictions.UnaryRes.ARightBorderPreferedLevel3) != 0 && i < 2)
                            {
                                mask |= ProblemKind.IgnoredPreferedTrackSideLevel3;
                            }
                        }
                    }
                }
            }
            for (int i = 0; i < 3; i++)
            {
                for (int j = i + 1; j < 4; j++)
                {
                    if (set[i] < binaryRestrictions.GetLength(0) && set[j] < binaryRestrictions.GetLength(0))
                    {
                        YarnAreaRestrictions.BinaryRes res = binaryRestrictions[set[i], set[j]].Restriction;

                        if ((res & YarnAreaRestrictions.BinaryRes.AleftB) != 0 && i >= j)
                        {
                            mask |= ProblemKind.Conflict;
                        }
                        if ((res & YarnAreaRestrictions.BinaryRes.ArightB) != 0 && i < j)
                        {
                            mask |= ProblemKind.Conflict;
                        }
                        // R5 requires the pair to be on opposite sides; since i < j, this holds
                        // only for i in {0,1} and j in {2,3}.
                        if ((res & YarnAreaRestrictions.BinaryRes.R5_AotherSideThanB) != 0)
                        {
                            if (!(i <= 1 && j >= 2 || i >= 2 && j <= 1))
                            {
                                mask |= ProblemKind.Conflict;
                            }
                        }
                        // With i < j, R2 marks a pair at positions 0 and 1 and accepts a pair at 2
                        // and 3; other position pairs are unaffected.
                        if ((res & YarnAreaRestrictions.BinaryRes.R2_ASameSideAndInnerB) != 0)
                        {
                            if (j == 0 && i == 1) //OK indices are correct, hmpf
                            {

                            }
                            else if (j == 3 && i == 2)
                            {

                            }
                            else if (j == 1 && i == 0)
                            {
                                mask |= ProblemKind.Conflict;
                            }
                            else if (j == 2 && i == 3)
                            {
                                mask |= ProblemKind.Conflict;
                            }
                        }
                        // With i < j, R4 accepts a pair at positions 0 and 1 and marks a pair at 2
                        // and 3.
                        if ((res & YarnAreaRestrictions.BinaryRes.R4_ASameSideAndOuterB) != 0)
                        {
                            if (i == 0 && j == 1) //OK indices are correct, hmpf
                            {

                            }
                            else if (i == 3 && j == 2)
                            {

                            }
                            else if (i == 1 && j == 0)
                            {
                                mask |= ProblemKind.Conflict;
                            }
                            else if (i == 2 && j == 3)
                            {
                                mask |= ProblemKind.Conflict;
                            }
                        }
                        if ((res & YarnAreaRestrictions.BinaryRes.Conflict) != 0)
                        {
                            mask |= ProblemKind.Conflict;
                        }

                        // Two members of one set may not be directly ordered against each other in
                        // Z.
                        if ((maskOfSmalerElements[set[i]] & (1 << set[j])) != 0 || (maskOfSmalerElements[set[j]] & (1 << set[i])) != 0)
                        {
                            mask |= ProblemKind.Conflict; //is violation of Z order axiom
                        }
                        //if z min element details known
                        if (isSmalerThanSomething[set[i]] && isLargerThanSomething[set[j]])
                        {
                            mask |= ProblemKind.Conflict;
                        }
                        if (isSmalerThanSomething[set[j]] && isLargerThanSomething[set[i]])
                        {
                            mask |= ProblemKind.Conflict;
                        }
                    }
                    else if (set[i] >= binaryRestrictions.GetLength(0))
                    { //two cases
                        // With i < j, only a filler at position 2 next to a real element at 3 is
                        // marked, so a real element at 3 needs a real one at 2.
                        if (set[j] < binaryRestrictions.GetLength(0))
                        {
                            if (i == 1 && j == 0)
                            {
                                if (fixedColumnes[set[j]] == -1)
                                {
                                    mask |= ProblemKind.TrackOccupancyWrong;
                                }
                            }
                            else if (i == 2 && j == 3)
                            {
                                mask |= ProblemKind.TrackOccupancyWrong;
                            }

                        }
                    }
                    else if (set[j] >= binaryRestrictions.GetLength(0))
                    {//second is bad but first valid
                        // A real element at position 0 with a filler at 1 is marked, so the outer
                        // positions hold real elements only when the inner neighbour does too.
                        if (j == 1 && i == 0)
                        {
                            mask |= ProblemKind.TrackOccupancyWrong;
                        }
                        else if (j == 2 && i == 3)
                        {
                            mask |= ProblemKind.TrackOccupancyWrong;
                        }
                    }
                }
                if ((mask & ProblemKind.FatalProblems) != 0) break; //no need to look fort use other problems
            }

            return mask;
        }

        private void FindSetsWithValidDistance(ProblemKind toleratedProblems)
        {
            // Two passes, count then fill, keeping sets whose distance counts have at least
            // minLeadingZeros leading zeros and whose shared problem bits are all tolerated.
            int ix = 0;
            for (int i = 0; i < v4.Length; i++)
            {
                if (v4[i].DistanceCounts.NumLeadingZeros >= minLeadingZeros && (v4[i].bestProblemMask & ~toleratedProblems)==0)
                {
                    ix++;
                }
            }
            v4DistanceOK = new ValidSetDescription[ix];
            ix = 0;
            for (int i = 0; i < v4.Length; i++)
            {
                if (v4[i].DistanceCounts.NumLeadingZeros >= minLeadingZeros && (v4[i].bestProblemMask & ~toleratedProblems)==0)
                {
                    v4DistanceOK[ix] = v4[i];
                    ix++;
                }
            }

            // Compatibility is built from v4DistanceOK, so the cliques must be computed after the
            // filter.
            CalculateCliques();
            int[] scoreFromCliques = new int[32];
            // scoreFromCliques[i] sums the sizes of all groups containing i; every entry stays
            // zero when CalculateCliques stops early and leaves cliques empty.
            foreach (MaximalClique clique in cliques)
            {
                for (int i = 0; i < 32; i++)
                {
                    if ((clique.Mask & (1 << i)) != 0)
                    {
                        scoreFromCliques[i] += clique.BitCount;
                    }
                }
            }
            MaxNumValidBits = 0;
            for (int i = 0; i < v4DistanceOK.Length; i++)
            {
                uint set = v4DistanceOK[i].SetMask;
                v4DistanceOK[i].ScoreFromCliques = 0;
                v4DistanceOK[i].ScoreFromValidBits = 0;
                for (int j = 0; j < 32; j++)
                {
                    if ((set & (1 << j)) != 0)
                    {
                        v4DistanceOK[i].ScoreFromCliques += scoreFromCliques[j];
                        if (j < numValidYarnCarriers)
                        {
                            v4DistanceOK[i].ScoreFromValidBits++;
                        }
                    }
                }
                MaxNumValidBits = Math.Max(MaxNumValidBits, v4DistanceOK[i].ScoreFromValidBits);
                // The maximum dominates; for example, heights 3, 1, 0 and 0 give 3*10 + 4 = 34.
                v4DistanceOK[i].ScoreFromZOrder = v4DistanceOK[i].MaxStackHeightAbove * 10 + v4DistanceOK[i].SumOfStackHeightAbove;
            }



            // Sets with more valid members come first, and ties go to the higher Score. Array.Sort
            // is unstable, so the order of fully equal entries is not fixed.
            Array.Sort(v4DistanceOK, (ValidSetDescription a, ValidSetDescription b) => a.ScoreFromValidBits == b.ScoreFromValidBits ? b.Score - a.Score : b.ScoreFromValidBits - a.ScoreFromValidBits);



        }



        private void CalculateCliques()
        {
            cliques = new List<MaximalClique>();

            // compatibleFdfs[j] ORs the masks of every filtered set containing j, so it holds j
            // itself and every element that ever shares a set with j.
            compatibleFdfs = new uint[32];

            foreach (ValidSetDescription d in v4DistanceOK)
            {
                uint set = d.SetMask;
                for (int j = 0; j < 32; j++)
                {
                    uint b = 1U << j;
                    if ((set & b) != 0)
                    {
                        compatibleFdfs[j] |= set;
                    }
                }
            }
            allBitsCanBeCovered = true;
            for (int i = 0; i < 32; i++)
            {
                // An element that appears in no filtered set cannot be covered.
                if (compatibleFdfs[i] == 0)
                {
                    allBitsCanBeCovered = false;
                }
            }
            // nonCompatibleFdfs[i] lists, in ascending order, the indices whose bit is clear in
            // compatibleFdfs[i]; it is filled even when allBitsCanBeCovered is false.
            nonCompatibleFdfs = new int[32][];
            int[] tmpIndexes = new int[32];

            for (int i = 0; i < 32; i++)
            {
                int num = 0;
                for (int j = 0; j < 32; j++)
                {
                    if (((int)compatibleFdfs[i] & (1 << j)) == 0)
                    {
                        tmpIndexes[num] = j;
                        num++;
                    }
                }
                nonCompatibleFdfs[i] = new int[num];
                for (int j = 0; j < num; j++)
                {
                    nonCompatibleFdfs[i][j] = tmpIndexes[j];
                }
            }

            if (!allBitsCanBeCovered)
            {
                return;
            }

            // Starts with all 32 elements as candidates and nothing chosen or excluded.
            BronKerbosh(0, 0xFFFFFFFF, 0);
            cliques.Sort((MaximalClique a, MaximalClique b) => b.BitCount - a.BitCount);
            // Removes single-element groups, walking from the end so RemoveAt does not shift
            // entries not yet visited.
            for (int i = cliques.Count - 1; i >= 0; i--)
            {
                if (cliques[i].BitCount == 1)
                {
                    cliques.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Bron–Kerbosch with pivoting over a graph where two elements are adjacent when they never
        /// share a filtered set (bits of ~compatibleFdfs). r is the current group, p the candidates
        /// and x the excluded elements. Each recorded r is a maximal group of pairwise separated
        /// elements, so a group of five needs five different sets.
        /// </summary>
        private void BronKerbosh(uint r, uint p, uint x)
        {
            // No candidate and no excluded element remain, so r cannot be extended and is
            // recorded.
            if (p == 0 && x == 0)
            {
                NumberOfBitsSet.OnesCount(r);
                MaximalClique clique;
                clique.BitCount = NumberOfBitsSet.OnesCount(r);
                clique.Mask = r;
                cliques.Add(clique);
                return;
            }
            //BronKerbosh
            uint pUx = p | x;

            // The pivot u has the most separated candidates. Branching only on candidates that do
            // share a set with u avoids branches that would rediscover the same groups; pUx is
            // non-empty here, so u is set.
            int max = -1;
            int u = -1;
            for (int i = 0; i < 32; i++)
            {
                if ((pUx & (1 << i)) != 0)
                {
                    int c = NumberOfBitsSet.OnesCount(p & ~compatibleFdfs[i]);
                    if (c > max)
                    {
                        max = c;
                        u = i;
                    }
                }
            }

            for (int v = 0; v < 32; v++)
            {
                uint tstBit = 1U << v;

                if ((p & tstBit) != 0 && (compatibleFdfs[u] & tstBit) != 0)
                {


                    // Moving v from p to x after its branch keeps later branches from reporting
                    // groups that contain v again.
                    p &= ~tstBit;
                    uint nr = r | tstBit;
                    // Keeps only the candidates and excluded elements that never share a set with
                    // v.
                    uint np = p & ~compatibleFdfs[v];
                    uint nx = x & ~compatibleFdfs[v];

                    BronKerbosh(nr, np, nx);
                    x |= tstBit;
                }
            }
        }


        private YarnAreaRestrictions.UnaryRes[] unaryRestrictions;
        private RestrictionDescriptor[,] binaryRestrictions;

        /// <summary>
        /// Per-position weights used by ScoreOfSet.
        /// </summary>
        private readonly int[] scoreFactorOfPosition = new int[] { 1, 2, 10, 1 };
        private uint[] maskOfSmalerElements;
        private uint[] transitiveClosureOfMaskOfSmalerElements;
        private bool[] isSmalerThanSomething;
        private bool[] isLargerThanSomething;

        private uint[] mustBeTogether;
        private uint[] canNotBeTogether;

        private List<MaximalClique> cliques;

        private float minDistanceAllowed;
        private int minLeadingZeros;

        /// <summary>
        /// v4 holds every set with an acceptable ordering, while v4DistanceOK holds the filtered
        /// and sorted subset exposed by ValidSets.
        /// </summary>
        private ValidSetDescription[] v4;
        private ValidSetDescription[] v4DistanceOK;
        private bool allBitsCanBeCovered;
        private uint[] compatibleFdfs;

        private int[][] nonCompatibleFdfs;

        private ProblemKind overallProblemMask;
        private int numValidYarnCarriers;

        private int[] fixedTracks;
        private int[] fixedColumnes;

        private long maskOfValidYarnCarriers;
        private int maxNumFdfs;


        /// <summary>
        /// All 24 orderings of four positions; entry j of a row is the index in the set that goes
        /// to position j.
        /// </summary>
        private readonly uint[][] permuations = new uint[][] {
            new uint[]{ 0, 1, 2, 3},
            new uint[]{ 0, 1, 3, 2},
            new uint[]{ 0, 2, 1, 3},
            new uint[]{ 0, 2, 3, 1},
            new uint[]{ 0, 3, 1, 2},
            new uint[]{ 0, 3, 2, 1},
            new uint[]{ 1, 0, 2, 3},
            new uint[]{ 1, 0, 3, 2},
            new uint[]{ 1, 2, 0, 3},
            new uint[]{ 1, 2, 3, 0},
            new uint[]{ 1, 3, 0, 2},
            new uint[]{ 1, 3, 2, 0},
            new uint[]{ 2, 0, 1, 3},
            new uint[]{ 2, 0, 3, 1},
            new uint[]{ 2, 1, 0, 3},
            new uint[]{ 2, 1, 3, 0},
            new uint[]{ 2, 3, 0, 1},
            new uint[]{ 2, 3, 1, 0},
            new uint[]{ 3, 1, 2, 0},
            new uint[]{ 3, 1, 0, 2},
            new uint[]{ 3, 2, 1, 0},
            new uint[]{ 3, 2, 0, 1},
            new uint[]{ 3, 0, 1, 2},
            new uint[]{ 3, 0, 2, 1}
        };


        internal ValidSetDescription[] ValidSets { get { return v4DistanceOK; } }
        /// <summary>
        /// Returns a copy, so callers cannot change the internal list.
        /// </summary>
        internal MaximalClique[] Cliques { get { MaximalClique[] res = new MaximalClique[cliques.Count]; cliques.CopyTo(res); return res; } }

        internal bool CanAllBitsBeCovered { get { return allBitsCanBeCovered; } }
        internal int MaxNumValidBits { get; set; }
        internal uint MaskOfValidBits
        {
            get
            {
                // For example, 5 valid carriers give 0x1F.
                return (1U << numValidYarnCarriers) - 1;
            }
        }
        internal ProblemKind OverallProblemMask
        {
            get
            {
                return overallProblemMask;
            }
        }
        internal int NumValidBits { get { return numValidYarnCarriers; } }
    }
}
