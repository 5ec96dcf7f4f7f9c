/*
 * Assigns positions to tracks in two stages. FindCoverage or FindCoverage64 first asks a
 * dancing-links solver for disjoint masks that together cover every position, and stores the
 * valid-set object it was given in a field. FindLegalOrderOfTracks then arranges those masks into
 * track slots so that each position's required smaller positions lie on lower slots and pinned
 * positions land on their slot, maximising a weighted score. FindOrderOnTrack orders the positions
 * inside one mask through the stored valid-set object. Both later methods read validSets64, so
 * FindCoverage64 must have run on the same instance first.
 */
using System.Diagnostics;

namespace Phx.Components.Technic
{
    public class FdfTrackAssignmentDLX
    {
        /// <summary>
        /// optional object mainly used to hand together list of sets.
        /// </summary>
        Valid4ElementSets validSets;
        /// <summary>
        /// Set by FindCoverage64 and read later for numPositions, numPositionsPerTrack, numTracks
        /// and FindValidPermuation.
        /// </summary>
        Valid4ElementSets64 validSets64;

        public FdfTrackAssignmentDLX()
        {
            // Builds the shared popcount tables on the first construction; later constructions
            // return at once because the tables already exist.
            NumberOfBitsSet.DoInit();
        }

        /// <summary>
        /// finds a coverage Solution depending exclusively on the coverage masks of legal combinations of 4 tracks
        /// 
        /// GENERAL NOTE: the FdF Database will often have also overlapping combination of tracks, even though each
        /// position has a unique Ycdu.  This occurs in positions where the carriers coincide. Having overlaps will
        /// possibly cause infinite loops in the current DLS algorithm.
        /// </summary>
        /// <param name="validSets">optional, passes full dataset to be used for some optimizations</param>
        /// <param name="coverage">solution: coverage of the 11 track positions </param>
        /// <returns></returns>
        public bool FindCoverage(Valid4ElementSets validSets, out ulong[] coverage)
        {
            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
            sw.Start();

            this.validSets = validSets;

            // The out array is allocated before any check, so a caller gets eight zeroed entries
            // when the method returns false.
            coverage = new ulong[8];

            // Stops before running the solver when the valid sets cannot reach every bit.
            if (!this.validSets.CanAllBitsBeCovered) 
                return false;

            // Rejects the input when the first clique's BitCount exceeds 8, the number of coverage
            // entries filled here.
            if (this.validSets.Cliques != null && this.validSets.Cliques.Length > 0 && this.validSets.Cliques[0].BitCount > 8)
                return false;

            // On success the first eight entries of the solver's Solution are copied, in order,
            // into coverage.
            DancingLinks2 d = new DancingLinks2(this.validSets);

            if(d.Solve())
            {
                for (int i = 0; i < 8; i++)
                    coverage[i] = d.Solution[i];
            }
            else
            {
                return false;
            }
            sw.Stop();
            return true;



        }

        public bool FindCoverage64(Valid4ElementSets64 validSets, out ulong[] coverage)
        {
            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
            sw.Start();

            validSets64 = validSets;

            int numTracks = validSets.numTracks;

            // Unlike FindCoverage, both the coverage length and the clique limit follow numTracks
            // from the valid-set object.
            coverage = new ulong[numTracks];

            if (!validSets64.CanAllBitsBeCovered)
                return false;

            if (validSets64.Cliques != null && validSets64.Cliques.Length > 0 && validSets64.Cliques[0].BitCount > numTracks)
                return false;

            // On success the first numTracks entries of this solver's Solution become the
            // coverage.
            DancingLinks64VariableSetSize d = new DancingLinks64VariableSetSize(validSets64);

            if (d.Solve())
            {
                for (int i = 0; i < numTracks; i++)
                    coverage[i] = d.Solution[i];
            }
            else
            {
                return false;
            }
            sw.Stop();
            return true;
        }

        /// <summary>
        /// takes a list of 8 or 10 overlapping subsets of 11 positions represented as an integer bit mask, and minimal constraints. Tries to find
        /// a list of disjunct subsets (a cover)
        /// </summary>
        /// <param name="maskOfSmalerElementsIn"></param>
        /// <param name="fixedTrackIn"></param>
        /// <param name="trackRangeIn"></param>
        /// <param name="coverage"></param>
        /// <param name="scores"></param>
        /// <param name="legalyOrderedCoverage"></param>
        /// <param name="ignoreFixedTracksHigherThanThisYcaIndex">useful when a track doesnt exist in the Y Ca direction, for example if this is a row with just 10 positions</param>
        /// <param name="toleratedProblems"></param>
        /// <returns></returns>
        internal bool FindLegalOrderOfTracks(ulong[] maskOfSmalerElementsIn, int[] fixedTrackIn, (int,int)[] trackRangeIn, ulong[] coverage, int[] scores, out ulong[] legalyOrderedCoverage, int ignoreFixedTracksHigherThanThisYcaIndex, ProblemKind toleratedProblems)
        {
            // Works on a copy of the pins: positions at or beyond
            // ignoreFixedTracksHigherThanThisYcaIndex get -1, meaning unpinned, and single-value
            // track ranges below may add pins without touching the caller's array.
            int[] fixedTrack = null;
            if (fixedTrackIn != null)
            {
                fixedTrack = new int[fixedTrackIn.Length];
                for (int i = 0; i<fixedTrackIn.Length; i++)
                {
                    fixedTrack[i] = -1;
                    if(i< ignoreFixedTracksHigherThanThisYcaIndex)
                        fixedTrack[i] = fixedTrackIn[i];
                }
            }

            ulong[] maskOfSmalerElements;
            // When Z order is tolerated, the ordering constraints are replaced by an all-zero
            // array, so every position counts as unconstrained and only pins and scores shape the
            // result.
            if ((toleratedProblems & ProblemKind.IgnoreZOrder) != 0)
                maskOfSmalerElements = new ulong[maskOfSmalerElementsIn.Length];
            else
                maskOfSmalerElements = maskOfSmalerElementsIn;

            int numTracks = coverage.Length;

            // Reads validSets64, so FindCoverage64 must have been called on this instance before.
            int numPositions = validSets64.numPositions;
            (int,int )[] trackRange = null;
            if (trackRangeIn != null)
            {
                trackRange = new (int, int)[trackRangeIn.Length];
                for (int i = 0; i < trackRangeIn.Length; i++)
                {
                    // A range narrower than 0..coverage.Length whose ends are equal pins the
                    // position to that track and marks its range as (-1,-1); every other range is
                    // copied unchanged. Such a pin is written into the copied pins, so
                    // fixedTrackIn must be non-null whenever such a range occurs.
                    if (trackRangeIn[i].Item1 > 0 || trackRangeIn[i].Item2 < coverage.Length)
                    {
                        if (trackRangeIn[i].Item1 == trackRangeIn[i].Item2)
                        {
                            fixedTrack[i] = trackRangeIn[i].Item1;
                            trackRange[i] = new (-1, -1);
                        }
                        else
                            trackRange[i] = trackRangeIn[i];
                    }
                    else
                        trackRange[i] = trackRangeIn[i];
                }
            }

            bool noCoverageOnAnyTrack = true;
            legalyOrderedCoverage = null;

            // allSmallerMasks[L] accumulates every position reachable within L layers of the
            // ordering constraints; index 0 holds the positions that need nothing below them.
            ulong[] allSmallerMasks = new ulong[numPositions + 1];
            allSmallerMasks[0] = 0;

            bool[] coordesPlaced = new bool[scores.Length];
            bool[] trackPlaced = new bool[scores.Length];
            bool[] posHasMask = new bool[numPositions];

            for (int position = 0; position < numPositions; position++)
            {
                //masks in [0] are not allowed to have a smaller element
                if (maskOfSmalerElements[position] == 0)
                {
                    allSmallerMasks[0] |= (ulong)(1UL << position);
                    posHasMask[position] = true;
                }
            }
            if (allSmallerMasks[0] == 0)
            {
                return false;
            }
            // The flag is false only when no position has any ordering constraint; it later
            // decides whether the score-only assignment for more than ten tracks runs.
            noCoverageOnAnyTrack = (((long)allSmallerMasks[0] == (1L << numPositions) - 1) ? false : true);

            // Layers the positions like a topological sort: a position joins layer L+1 once all
            // its smaller positions are in layer L's cumulative mask. Testing against layer L
            // keeps positions added in the same pass from unlocking each other. Example with three
            // positions where 1 needs 0 below and 2 needs 1 below: layer 0 = 0b001, layer 1 =
            // 0b011, layer 2 = 0b111, ending with levelPerCoverLayer 2.
            int levelPerCoverLayer = 0;
            bool conflictingConstraints = false;
            while (true)
            {
                bool newPosTreatedInThisLayer = false;
                allSmallerMasks[levelPerCoverLayer + 1] = allSmallerMasks[levelPerCoverLayer];
                for (int position = 0; position < numPositions; position++)
                {
                    if ((posHasMask[position] == false) &&
                        ((maskOfSmalerElements[position] & ~allSmallerMasks[levelPerCoverLayer]) == 0))
                    {
                        allSmallerMasks[levelPerCoverLayer + 1] |= (ulong)(1UL << position);
                        posHasMask[position] = true;
                        newPosTreatedInThisLayer = true;

                        // A position first reachable at depth L+1 needs L+1 tracks below it, so a
                        // pin to a lower track can never be met.
                        if (fixedTrack != null && fixedTrack[position] >= 0 && fixedTrack[position] < (levelPerCoverLayer + 1))
                            conflictingConstraints = true;
                    }
                }
                // Stops when a pass adds nothing, or when the previous layer already covered all
                // positions.
                if (!newPosTreatedInThisLayer || ((long)allSmallerMasks[levelPerCoverLayer] == (1L << numPositions) - 1))
                {
                    break;
                }
                levelPerCoverLayer++;
            }

            // Positions still missing lie on a cycle of ordering constraints, so no order exists.
            if ((long)allSmallerMasks[levelPerCoverLayer] != (1L << numPositions) - 1)
                return false;
            // A chain of depth levelPerCoverLayer needs levelPerCoverLayer+1 tracks; with fewer
            // tracks no legal order exists.
            if (levelPerCoverLayer >= numTracks)
                return false;
            if (conflictingConstraints)
            {
                return false;
            }

            // Counts the pins per track and fails when a pin lies outside the tracks or a track
            // receives more pinned positions than numPositionsPerTrack allows.
            if (fixedTrack != null)
            {
                int[] numPerLayer = new int[numTracks];
                int numTracksViolated = 0;
                for (int position = 0; position < numPositions; position++)
                {
                    if (fixedTrack[position] >= 0)
                    {
                        if (fixedTrack[position] >= numTracks)
                            numTracksViolated++;
                        else
                            numPerLayer[fixedTrack[position]]++;
                    }
                }
                if (numTracksViolated != 0)
                    return false;
                for (int i = 0; i < numTracks; i++)

                {
                    if(numPerLayer[i] > validSets64.numPositionsPerTrack)
                        return false;
                }
            }

            // maskOfSmallerTracks[t] is the union of the smaller-position masks of every position
            // on track t, that is, everything that must sit on lower slots before t can be placed.
            ulong[] maskOfSmallerTracks = new ulong[numTracks];

            for (int track = 0; track < numTracks; track++)
            {
                for (int position = 0; position < numPositions; position++)
                {
                    if (((long)coverage[track] & (1L << position)) != 0)
                        maskOfSmallerTracks[track] |= maskOfSmalerElements[position];
                }
            }

            uint[] combatability = new uint[numTracks];
            int[] numElementsToBePlaced = new int[numTracks];
            List<int>[] tracksDependendByThreshold = new List<int>[numTracks];
            (int, int)[] trackRangeForTrack = new (int, int)[numTracks];

            for (int i = 0; i < numTracks; i++)
            {
                trackRangeForTrack[i] = (0, numTracks - 1);
                tracksDependendByThreshold[i] = new List<int>();
                for (int j = 0; j < numPositions; j++)
                {
                    if (((coverage[i] & ((uint)1 << j)) != 0) && (trackRange != null))
                    {
                        trackRangeForTrack[i].Item1 = Math.Min(trackRangeForTrack[i].Item1, trackRange[j].Item1);
                        trackRangeForTrack[i].Item2 = Math.Max(trackRangeForTrack[i].Item2, trackRange[j].Item2);
                    }

                }
            }

            // combatability[t] gets bit u when track t holds a position that needs one of u's
            // positions below, so u must take a lower slot. numElementsToBePlaced[t] counts such
            // predecessors, and tracksDependendByThreshold[u] lists the tracks waiting on u. The
            // uint mask limits this to 32 tracks.
            for (int track = 0; track < numTracks; track++)
            {
                for (int anotherTrack = 0; anotherTrack < numTracks; anotherTrack++)
                {
                    if ((track != anotherTrack) && ((maskOfSmallerTracks[track] & coverage[anotherTrack]) != 0))
                    {
                        combatability[track] |= (uint)1 << anotherTrack;
                        numElementsToBePlaced[track]++;
                        tracksDependendByThreshold[anotherTrack].Add(track);
                    }
                }
            }

            // supremum[t] is the highest slot track t may still take, apriorTracks[slot] is the
            // track placed in that slot (-1 while open), and trackHasPosition marks the tracks
            // already placed.
            bool[] trackHasPosition = new bool[numTracks];
            int[] supremum = new int[numTracks];
            int[] apriorTracks = new int[numTracks];

            for (int i = 0; i < numTracks; i++)
            {
                trackHasPosition[i] = false;
                apriorTracks[i] = -1;
                supremum[i] = numTracks - 1;
            }

            int[] prefixedTracks = null;
            if (fixedTrack != null)
            {
                prefixedTracks = new int[numTracks];
                for (int i = 0; i < numTracks; i++)
                    prefixedTracks[i] = -1;

                // A track inherits the pin of any position it covers; two positions on one track
                // pinned to different slots make the input unsolvable.
                for (int track = 0; track < numTracks; track++)
                {
                    for (int position = 0; position < numPositions; position++)
                    {
                        if ((((long)coverage[track] & (1L << position)) != 0) && (fixedTrack[position] >= 0))
                        {
                            if (prefixedTracks[track] >= 0 && prefixedTracks[track] != fixedTrack[position])
                                return false;
                            prefixedTracks[track] = fixedTrack[position];
                        }
                    }
                }

                // Pinned tracks are placed first, so the greedy pass and the later reordering
                // leave their slots alone.
                for (int track = 0; track < numTracks; track++)
                {
                    if (prefixedTracks[track] >= 0)
                    {
                        trackHasPosition[track] = true;
                        apriorTracks[prefixedTracks[track]] = track;

                        coordesPlaced[prefixedTracks[track]] = true;
                        trackPlaced[track] = true;

                        for (int otherTrack = 0; otherTrack < numTracks; otherTrack++)
                        {
                            if ((combatability[track] & (1 << otherTrack)) != 0)
                            {
                                // Dependents of a pinned track must sit below its slot; with
                                // several pinned tracks the tightest bound is kept.
                                supremum[otherTrack] = Math.Min(supremum[otherTrack], prefixedTracks[track] - 1);
                            }
                        }
                    }
                }
            }

            // Fills the open slots from the lowest up. Among tracks whose predecessors are all
            // placed it takes the one with the smallest supremum, the earliest deadline, with ties
            // going to the lowest index. If no track is ready, or the chosen track's deadline is
            // already below the slot, the pins and the order cannot be met together.
            for (int coord = 0; coord < numTracks; coord++)
            {
                if (apriorTracks[coord] < 0)
                {
                    int nextTrackAvailable = -1;
                    int lowestSuprenum = numTracks;
                    for (int i = 0; i < numTracks; i++)
                    {
                        if (!trackHasPosition[i] && numElementsToBePlaced[i] == 0 && supremum[i] < lowestSuprenum)
                        {
                            lowestSuprenum = supremum[i];
                            nextTrackAvailable = i;
                        }
                    }
                    if (nextTrackAvailable == -1)
                        return false;
                    if (supremum[nextTrackAvailable] < coord)
                        return false;
                    trackHasPosition[nextTrackAvailable] = true;
                    apriorTracks[coord] = nextTrackAvailable;
                }
                // Placing a track, whether pinned or chosen, releases one predecessor count of
                // each track that waits on it.
                foreach (int track in tracksDependendByThreshold[apriorTracks[coord]])
                {
                    numElementsToBePlaced[track]--;
                }
            }

            // Slot weights grow by a factor of 5 towards the middle and then fall again; doubling
            // them and adding 1 on the lower half makes mirrored slots differ. For 8 tracks the
            // raw weights 1,5,25,125,125,25,5,1 become 3,11,51,251,250,50,10,2.
            long[] weightOfTrack = new long[numTracks];
            long weight = 1;
            for (int i = 0; i < numTracks; i++)
            {
                if (i >= numTracks / 2)
                    weight /= 5;
                weightOfTrack[i] = weight;
                if (i < numTracks / 2)
                    weight *= 5;
            }
            for (int i = 0; i < numTracks; i++)
            {
                weightOfTrack[i] *= 2;
                if (i < numTracks / 2)
                    weightOfTrack[i] += 1;
            }

            // With more than ten tracks no permutations are tried. If no position has an ordering
            // constraint, tracks are sorted by score and the highest-scoring unpinned track goes
            // to the heaviest free slot, replacing the greedy result; otherwise the greedy order
            // stays.
            if (validSets64.numTracks > 10)
            {
                if (!noCoverageOnAnyTrack)
                {
                    int[] sortedTrackIndex = new int[scores.Length];
                    int[] sortedTrackByWeight = new int[scores.Length];
                    for (int i = 0; i < sortedTrackIndex.Length; i++)
                    {
                        sortedTrackIndex[i] = i;
                        sortedTrackByWeight[i] = i;
                    }

                    Array.Sort(sortedTrackIndex, delegate (int x, int y) 
                    { 
                        return scores[y] - scores[x]; 
                    });

                    Array.Sort(sortedTrackByWeight, delegate (int x, int y) 
                    {
                        return (int)(weightOfTrack[y] - weightOfTrack[x]);
                    });

                    int sortedTrackByWeightIndex = 0;
                    for (int i = 0; i < sortedTrackIndex.Length; i++)
                    {
                        if (!trackPlaced[sortedTrackIndex[i]])
                        {
                            // Skips the slots that a pin already holds.
                            for (; coordesPlaced[sortedTrackByWeight[sortedTrackByWeightIndex]]; sortedTrackByWeightIndex++)
                            { }
                            apriorTracks[sortedTrackByWeight[sortedTrackByWeightIndex]] = sortedTrackIndex[i];
                            sortedTrackByWeightIndex++;
                        }
                    }
                }
            }
            else
            {
                // Tries every permutation of the tracks, 10! = 3,628,800 at most, with item[i] as
                // the track for slot i, and keeps the valid one with the highest weighted score.
                Stopwatch sw = new Stopwatch();
                sw.Start();
                int niter = 0;
                long bestScore = 0;
                foreach (var item in CombinatoricalAlgorithms.Permutations(numTracks))
                {
                    ulong takenPositions = 0;
                    bool permutationValid = true;
                    for (int i = 0; i < numTracks; i++)
                    {
                        int track = item[i];
                        if (prefixedTracks != null && prefixedTracks[track] >= 0 && prefixedTracks[track] != i)
                        {
                            permutationValid = false;
                            break;
                        }
                        // Every position this track needs below it must already be covered by the
                        // tracks in lower slots of this permutation.
                        if ((maskOfSmallerTracks[track] & takenPositions) != maskOfSmallerTracks[track])
                        {
                            permutationValid = false;
                            break;
                        }
                        takenPositions |= coverage[track];
                    }
                    if (permutationValid)
                    {
                        long score = 0;
                        for (int i = 0; i < numTracks; i++)
                            score += weightOfTrack[i] * scores[item[i]];
                        // Only a score strictly above the best so far, which starts at 0, replaces
                        // apriorTracks; when no valid permutation scores above 0, the greedy order
                        // is returned.
                        if (score > bestScore)
                        {
                            item.CopyTo(apriorTracks, 0);
                            bestScore = score;
                        }
                    }
                    niter++;
                }
                sw.Stop();
            }

            // Slot i receives the coverage mask of the track assigned to it.
            legalyOrderedCoverage = new ulong[numTracks];
            for (int i = 0; i < numTracks; i++)
            {
                legalyOrderedCoverage[i] = coverage[apriorTracks[i]];
            }
            return true;
        }


        /// <summary>
        /// Turns one track's position mask into an ascending list of positions and asks the stored
        /// valid-set object for their order. The validSets from FindCoverage is preferred, but
        /// validSets64 must be set in every case because its numPositions bounds the scan.
        /// </summary>
        internal void FindOrderOnTrack(ulong trackCoverage, ProblemKind toleratedProblems, out int[] trackAssignment)
        {
            int numPositionsInSubSet = 0;
            ulong i = trackCoverage;
            // Clears the lowest set bit each round, so the round count equals the number of set
            // bits; 0b10110 takes three rounds.
            while(i!=0)
            {
                i=i & (i - 1);
                numPositionsInSubSet++;
            }

            int[] positionIn = new int[numPositionsInSubSet];
            int subsetIndex = 0;
            for (int pos = 0; pos < validSets64.numPositions; pos++)
            {
                if (((long)trackCoverage & (1L << pos)) != 0)
                {
                    positionIn[subsetIndex] = pos;
                    subsetIndex++;
                }
            }
            if (validSets != null)
                trackAssignment = validSets.FindValidPermuation(positionIn, toleratedProblems);
            else
                trackAssignment = validSets64.FindValidPermuation(positionIn, toleratedProblems);

        }

    }
}
