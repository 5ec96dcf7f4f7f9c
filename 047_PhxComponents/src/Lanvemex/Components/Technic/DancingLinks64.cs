namespace Phx.Components.Technic;

/// <summary>
/// This solver uses a modified version of Knuth's dancing links to quickly
/// find solutions to the exact cover problem for the input of the searcher object.
///
/// This version handles up to 64 bits in 8 databytes, with the number of bits to cover,
/// the number of sets to choose and the number of bits per set taken from the input.
/// </summary>
public class DancingLinks64
{
    /// <summary>
    /// Use a dancing set structure to track the bits and next/previous DancingSet.
    /// The root node of the DancingSet is 0, and has bits not set, previously set and nextly set.
    /// </summary>
    internal class DancingSet
    {
        public DancingSet[] prev;
        public DancingSet[] next;
        public ulong Mask;
        public int[] Bits = null!;

        private DancingLinks64 dlx;

        public DancingSet(ulong mask, DancingLinks64 dlx)
        {
            this.dlx = dlx;
            var root = dlx.root;
            Mask = mask;
            // Chains and counts are sized by numPositions, which must be at most 64 for the ulong
            // masks and shifts.
            prev = new DancingSet[dlx.numberOfBitsToCover];
            next = new DancingSet[dlx.numberOfBitsToCover];
            if (mask == 0)
            {
                for (int i = 0; i < dlx.numberOfBitsToCover; ++i)
                {
                    next[i] = this;
                    prev[i] = this;
                }
            }
            else
            {
                #region find set bits in mask

                int setBitsSoFar = 0;
                // Expects exactly numPositionsPerTrack set bits in every mask; more would overflow
                // Bits, fewer leave zeros read as bit 0.
                Bits = new int[dlx.numberOfBitsPerSet];
                for (int i = 0; i < dlx.numberOfBitsToCover; ++i)
                {
                    // The cast to ulong is needed; an int 1 shifted by 32 or more would wrap and
                    // test the wrong bit.
                    if ((mask & ((ulong) 1 << i)) != 0)
                    {
                        Bits[setBitsSoFar] = i;
                        dlx.bitCount[i]++;
                        setBitsSoFar++;
                    }
                }

                #endregion

                #region put this DancingSet before the root node on the column chain for each bit.

                for (int i = 0; i < dlx.numberOfBitsPerSet; ++i)
                {
                    var rootPrev = root.prev[Bits[i]];
                    prev[Bits[i]] = rootPrev;
                    rootPrev.next[Bits[i]] = this;
                    root.prev[Bits[i]] = this;
                    next[Bits[i]] = root;
                }

                #endregion
            }
        }

        /// <summary>
        /// This uses the dancing links to remove any DancingSet that contains any one of the bits from the chains
        /// </summary>
        /// <param name="notThisColumne">except this one</param>
        public void Remove(int notThisColumne)
        {
            // Chain notThisColumne is kept intact for the caller's walk, and the count for that
            // bit still drops.
            for (int i = 0; i < dlx.numberOfBitsPerSet; ++i)
            {
                if (Bits[i] != notThisColumne)
                {
                    next[Bits[i]].prev[Bits[i]] = prev[Bits[i]];
                    prev[Bits[i]].next[Bits[i]] = next[Bits[i]];
                }

                dlx.bitCount[Bits[i]]--;
            }
        }

        /// <summary>
        /// Undo the removal done with Remove.
        /// </summary>
        /// <param name="notThisColumne"></param>
        public void UndoRemove(int notThisColumne)
        {
            // Correct only when called in the exact reverse of the matching Remove calls.
            for (int i = 0; i < dlx.numberOfBitsPerSet; ++i)
            {
                if (Bits[i] != notThisColumne)
                {
                    next[Bits[i]].prev[Bits[i]] = this;
                    prev[Bits[i]].next[Bits[i]] = this;
                }

                dlx.bitCount[Bits[i]]++;
            }
        }
    }

    public ulong[] Solution;
    internal DancingSet root;
    internal uint[] bitCount;
    internal int setIndexCounter;
    internal long[] searchTreeNodeCount = null!;
    internal long totalSearchTreeNodeCount;
    internal long[] trimmedDueToBitCount = null!;
    internal long[] trimmedDueToBitCliques = null!;
    internal long[] trimmedDueToCliqueCount = null!;
    internal long[] trimmedDueToValidBits = null!;
    internal int[] setIndexToTry = null!;
    internal uint[] totalSetIndexes = null!;
    internal ulong[][] bitsInCliqueBySizeAndNumSetsCovered = null!;
    internal int[] numCliquesBySize = null!;
    private Valid4ElementSets64.MaximalClique[] cliques;
    private Valid4ElementSets64 validSets;
    private int maxNumValidBits;
    private ulong maskOfValidBits;
    private int numValidBits;
    private int numberOfBitsToCover;
    private int numberOfSetsToChoose;
    private int numberOfBitsPerSet;

    public DancingLinks64(Valid4ElementSets64 validSets)
    {
        // These three values must be set before the root is built, because DancingSet reads them
        // to size its arrays.
        numberOfBitsToCover = validSets.numPositions;
        numberOfSetsToChoose = validSets.numTracks;
        numberOfBitsPerSet = validSets.numPositionsPerTrack;

        NumberOfBitsSet.DoInit();
        this.validSets = validSets;
        bitCount = new uint[numberOfBitsToCover];
        Solution = new ulong[numberOfSetsToChoose];
        setIndexCounter = 0;
        cliques = validSets.Cliques;
        root = new DancingSet(0, this);
        var allDancingSets = this.validSets.ValidSets;
        for (int i = 0; i < allDancingSets.Length; ++i)
        {
            // empty body: as a side effect this new object is put on already existing dancing chains.
            new DancingSet(allDancingSets[i].SetMask, this);
        }
    }

    /// <summary>
    /// Use dancing links to quickly find solutions of mutually disjoint sets
    /// (for partial solutions more can be done due to the newly bitCount coverage, that we have
    /// less bits to cover now. That's a search space trimming that can be done by using the 
    /// maximal cliques and how many bits they contain and how many sets have to to cover them)
    /// </summary>
    /// <returns></returns>
    public bool Solve()
    {
        // Save this for sanity check at end of the search, that counts are back to what they were before search.
        uint[] startBitCount = new uint[numberOfBitsToCover];
        bitCount.CopyTo(startBitCount, 0);
        searchTreeNodeCount = new long[numberOfSetsToChoose];
        trimmedDueToBitCliques = new long[numberOfSetsToChoose];
        trimmedDueToBitCount = new long[numberOfSetsToChoose];
        trimmedDueToCliqueCount = new long[numberOfSetsToChoose];
        trimmedDueToValidBits = new long[numberOfSetsToChoose];
        setIndexToTry = new int[numberOfSetsToChoose];
        totalSetIndexes = new uint[numberOfSetsToChoose];
        bitsInCliqueBySizeAndNumSetsCovered = new ulong[numberOfSetsToChoose][];
        // Sized numTracks + 1 to match the per-depth buckets, indexed by how many uncovered bits a
        // clique has.
        numCliquesBySize = new int[numberOfSetsToChoose + 1];
        maxNumValidBits = validSets.MaxNumValidBits;
        maskOfValidBits = validSets.MaskOfValidBits;
        numValidBits = validSets.NumValidBits;
        for (int i = 0; i < numberOfSetsToChoose; ++i)
        {
            // Bucket index runs from 0 to numTracks; a clique with more uncovered bits than
            // numTracks would index past the end.
            bitsInCliqueBySizeAndNumSetsCovered[i] = new ulong[numberOfSetsToChoose+1];
        }

        totalSearchTreeNodeCount = 0;
        var result = Solve(0, 0, 0);

        ulong allCoveredMask = 0;
        if (result)
        {
            for (int i = 0; i < numberOfSetsToChoose; ++i)
            {
                allCoveredMask |= Solution[i];
            }
        }

        for (int i = 0; i < numberOfBitsToCover; ++i)
        {
            uint newCount = bitCount[i];
            System.Diagnostics.Debug.Assert(newCount == startBitCount[i]);
        }

        return result;
    }


    // we should never have more than numberOfSetsToChoose sets in the cover
    private bool Solve(int numSetsInCover, ulong coveredMask, int indexOfNextCliqueToCover)
    {
        if (numSetsInCover == numberOfSetsToChoose)
        {
            return true;
        }

        // DO TRIMMING the search space:

        // set the pits still free to allocate, if not sets left times bits per set then we are doing something wrong already.
        int bitsStillInFreeSpace = 0;

        for (int i = 0; i < numberOfBitsToCover; i++)
        {
            if (bitCount[i] != 0)
            {
                bitsStillInFreeSpace++;
            }
        }

        // we have just less mutually disjoint sets that can be in the cover unless we can use value 0s.
        // too many bits have already been covered [logical next is number of uncovered bits is not a multiple of
        // the bits per set which would mean you have to use the value 0 for bits; the dancing links cannot remove
        // DancingSets that have 0 value bits]
        int setsLeftToChoose = numberOfSetsToChoose - numSetsInCover;
        // The positions with live chains must equal exactly setsLeft times bitsPerSet, for example
        // 3 left at 4 bits each needs 12.
        if (bitsStillInFreeSpace != setsLeftToChoose * numberOfBitsPerSet)
        {
            trimmedDueToBitCount[numSetsInCover]++;
            return false;
        }

        int numberOfValidBitsCoveredSoFar = NumberOfBitsSet.OnesCount(coveredMask & maskOfValidBits);
        // Cut when even the best case for valid bits left falls short of numValidBits.
        if (setsLeftToChoose * maxNumValidBits + numberOfValidBitsCoveredSoFar < numValidBits)
        {
            trimmedDueToValidBits[numSetsInCover]++;
            return false;
        }

        // need an uncovered bit in every possible clique
        // OR what we really need to know is how many uncovered bits in good cliques remain compared to sets left to choose.

        // get the number of good cliques by the number of bits left pad for that many sets still to choose 
        // (zero means no bits to cover (always true form numBits == 1) and invalid clique
        var numOfBitsInCliquesBySize = bitsInCliqueBySizeAndNumSetsCovered[numSetsInCover];
        for (int i = 0; i < numOfBitsInCliquesBySize.Length; ++i)
        {
            numOfBitsInCliquesBySize[i] = 0;
            numCliquesBySize[i] = 0;
        }

        ulong nonZeroValueBits = ~coveredMask;
        for (int i = 0; i < cliques.Length; i++)
        {
            // Get the bits of the clique that are not yet covered by the dancing sets.
            ulong bitsInCliqueOrderedBySize = cliques[i].Mask & ~coveredMask;
            nonZeroValueBits &= ~bitsInCliqueOrderedBySize;
            var bitsInClique = NumberOfBitsSet.OnesCount(bitsInCliqueOrderedBySize);
            // Counts a clique only when it adds bits not yet in its bucket, so duplicate or nested
            // cliques of one size count once.
            if ((~numOfBitsInCliquesBySize[bitsInClique] & bitsInCliqueOrderedBySize) != 0)
            {
                numCliquesBySize[bitsInClique]++;
            }

            numOfBitsInCliquesBySize[bitsInClique] |= bitsInCliqueOrderedBySize;
        }

        // putting in ~coveredMask the free space left in the layout adds these to the unsorted list, intersection will always be zero then
        numOfBitsInCliquesBySize[1] |= nonZeroValueBits;
        // All stray single bits are counted as one clique, so the count test below does not trip
        // on them alone.
        numCliquesBySize[1] = 1;

        ulong lastDanceCliqueToCoverMask = 0;
        // Starts at numTracks, the highest bucket index.
        for (int i = numberOfSetsToChoose; i > 0; i--)
        {
            if (numOfBitsInCliquesBySize[i] != 0)
            {
                // We had already too many uncovered bits in big cliques compared to how many sets left to pick
                if (i > setsLeftToChoose)
                {
                    trimmedDueToBitCliques[numSetsInCover]++;
                    return false;
                }
                // we have 2 or more uncovered cliques of this size left but only as many sets left to pick as that size. fail!
                if (i == setsLeftToChoose && numCliquesBySize[i] > 1)
                {
                    trimmedDueToCliqueCount[numSetsInCover]++;
                    return false;
                }

                lastDanceCliqueToCoverMask = numOfBitsInCliquesBySize[i];
                break;
            }
        }

        searchTreeNodeCount[numSetsInCover]++;
        totalSearchTreeNodeCount++;

        // We have to use each of these columns that are not yet chosen, cover the row and column
        // with an unchosen set.  By selecting the minimum count column, not only
        // can we find a solution if it exists, we can tell early if no solution exists.
        // (see: https://cs.stanford.edu/~knuth/papers/dancing-color.pdf
        // or: https://arxiv.org/abs/cs/0011047)

        int[]? bitNumberToTry = null;

        // If every bucket is empty, bitNumberToTry stays null.
        if (lastDanceCliqueToCoverMask != 0)
        {
            int bitNumberWithMinimumDancingSets = -1;
            uint minimumSets = uint.MaxValue;

            // Find the dancing set list with the bits we need to cover
            for (int i = 0; i < numberOfBitsToCover; ++i)
            {
                if ((lastDanceCliqueToCoverMask & ((ulong) 1 << i)) != 0)
                {
                    if (bitCount[i] < minimumSets)
                    {
                        minimumSets = bitCount[i];
                        bitNumberWithMinimumDancingSets = i;
                    }
                }
            }

            // We have either at least 1 cliques to cover or a last twiddler set to use in the cover.
            bitNumberToTry = new int[] { bitNumberWithMinimumDancingSets };
        }

        // now choose from that dancing set list the bitNumberWithMinimumDancingSets
        foreach (var setIndex in bitNumberToTry)
        {
            // No solution down this path as we are at minimum count at 0, return false
            if (bitCount[setIndex] == 0)
            {
                return false;
            }

            setIndexToTry[numSetsInCover] = 0;
            totalSetIndexes[numSetsInCover] = bitCount[setIndex];

            // traverse your entries, take a set that covers bits of coverNext cliques
            if (root.next[setIndex] != root)
            {
                var dancingSet = root.next[setIndex];
                while (dancingSet != root)
                {
                    setIndexToTry[numSetsInCover]++;

                    // remove any other dancingSet that intersect this set.
                    for (int i = 0; i < numberOfBitsPerSet; ++i)
                    {
                        var ds = root.next[dancingSet.Bits[i]];
                        while (ds != root)
                        {
                            ds.Remove(dancingSet.Bits[i]);
                            ds = ds.next[dancingSet.Bits[i]];
                        }
                    }

                    // trial of this solution gives us a cover of the whole countSpace, we are done!
                    Solution[numSetsInCover] = dancingSet.Mask;
                    bool found = Solve(numSetsInCover + 1, coveredMask | dancingSet.Mask, indexOfNextCliqueToCover);

                    // undo remove in reverse order.
                    for (int i = numberOfBitsPerSet - 1; i >= 0; --i)
                    {
                        var ds = root.prev[dancingSet.Bits[i]];
                        while (ds != root)
                        {
                            ds.UndoRemove(dancingSet.Bits[i]);
                            ds = ds.prev[dancingSet.Bits[i]];
                        }
                    }

                    if (found)
                    {
                        return true;
                    }

                    dancingSet = dancingSet.next[setIndex];
                }
            }
        }

        return false;
    }
}
