namespace Phx.Components.Technic;

/// <summary>
/// This solver uses a modified version of Knuth's dancing links to quickly
/// find solutions to the exact cover problem for the input of the searcher object.
/// 
/// More specialized to solving the valid 4-element set problem, or else the number of databits
/// is very small, eg 32. You'd have to change this code to make it work with 64 bits.
/// </summary>
public class DancingLinks2
{
    /// <summary>
    /// Use a dancing set structure to track the 4 bits and next/previous DancingSet.
    /// The root node of the DancingSet is 0, and has bits not set, previously set and nextly set.
    /// </summary>
    internal class DancingSet
    {
        public DancingSet[] prev;
        public DancingSet[] next;
        public uint Mask;
        public int[] Bits = null!;

        private DancingLinks2 dlx;

        public DancingSet(uint mask, DancingLinks2 dlx)
        {
            this.dlx = dlx;
            var root = dlx.root;
            Mask = mask;
            // The chain arrays have 32 entries, one per position.
            prev = new DancingSet[32];
            next = new DancingSet[32];
            if (mask == 0)
            {
                for (int i = 0; i < 32; ++i)
                {
                    next[i] = this;
                    prev[i] = this;
                }
            }
            else
            {
                #region find set bits in mask

                int setBitsSoFar = 0;
                // Exactly four bits per set, as in the removal loops.
                Bits = new int[4];
                for (int i = 0; i < 32; ++i)
                {
                    if ((mask & (1 << i)) != 0)
                    {
                        Bits[setBitsSoFar] = i;
                        dlx.bitCount[i]++;
                        setBitsSoFar++;
                    }
                }

                #endregion

                #region put this DancingSet before the root node on the column chain for each bit.

                // Inserts right before the root, so each chain keeps the order of construction.
                for (int i = 0; i < 4; ++i)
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
            // Leaves chain notThisColumne intact so the outer walk can go on; the count still
            // drops.
            for (int i = 0; i < 4; ++i)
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
            // Works only when called in the exact reverse of the matching Remove calls.
            for (int i = 0; i < 4; ++i)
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

    internal DancingSet root;
    internal uint[] bitCount;
    internal int setIndexCounter;
    internal long[] searchTreeNodeCount = null!;
    internal long totalSearchTreeNodeCount;
    internal long[] trimmedDueToBitCount = null!;
    internal long[] trimmedDueToBitCliques = null!;
    internal long[] trimmedDueToValidBits = null!;
    internal int[] setIndexToTry = null!;
    internal uint[] totalSetIndexes = null!;
    internal uint[][] bitsInCliqueBySizeAndNumSetsCovered = null!;
    private Valid4ElementSets.MaximalClique[] cliques;
    private Valid4ElementSets validSets;
    private int maxNumValidBits;
    private uint maskOfValidBits;
    private int numValidBits;
    public uint[] Solution = new uint[8];

    public DancingLinks2(Valid4ElementSets validSets)
    {
        NumberOfBitsSet.DoInit();
        this.validSets = validSets;
        bitCount = new uint[32];
        setIndexCounter = 0;
        cliques = validSets.Cliques;
        // The root must exist first, since each set links itself next to it.
        root = new DancingSet(0, this);
        var allDancingSets = this.validSets.ValidSets;
        for (int i = 0; i < allDancingSets.Length; ++i)
        {
            // empty body: as a side effect this new object is put on already existing dancing chains.
            new DancingSet((uint) allDancingSets[i].SetMask, this);
        }
    }

    /// <summary>
    /// Use dancing links to quickly find solutions of 8 mutually disjoint sets
    /// (for partial solutions more can be done due to the newly bitCount coverage, that we have
    /// less bits to cover now. That's a search space trimming that can be done by using the 
    /// maximal cliques and how many bits they contain and how many sets have to to cover them)
    /// </summary>
    /// <returns></returns>
    public bool Solve()
    {
        // Save this for sanity check at end of the search, that counts are back to what they were before search.
        uint[] startBitCount = new uint[32];
        bitCount.CopyTo(startBitCount, 0);
        searchTreeNodeCount = new long[8];
        trimmedDueToBitCliques = new long[8];
        trimmedDueToBitCount = new long[8];
        trimmedDueToValidBits = new long[8];
        setIndexToTry = new int[8];
        totalSetIndexes = new uint[8];
        // Per-depth scratch buckets, indexed by how many uncovered bits a clique has (0 to 8),
        // reused so the recursion does not allocate them again.
        bitsInCliqueBySizeAndNumSetsCovered = new uint[8][];
        maxNumValidBits = validSets.MaxNumValidBits;
        maskOfValidBits = validSets.MaskOfValidBits;
        numValidBits = validSets.NumValidBits;
        for (int i = 0; i < 8; ++i)
        {
            bitsInCliqueBySizeAndNumSetsCovered[i] = new uint[9];
        }

        totalSearchTreeNodeCount = 0;
        var result = Solve(0, 0, 0);

        uint allCoveredMask = 0;
        if (result)
        {
            for (int i = 0; i < 8; ++i)
            {
                allCoveredMask |= Solution[i];
            }
        }

        for (int i = 0; i < 32; ++i)
        {
            uint newCount = bitCount[i];
            System.Diagnostics.Debug.Assert(newCount == startBitCount[i]);
        }

        return result;
    }


    // we should never have more than 8 sets in the cover, [only sharing code with checkByteLimit algorithm]
    private bool Solve(int numSetsInCover, uint coveredMask, int indexOfNextCliqueToCover)
    {
        // Depth 8 with four bits per set means all 32 positions are covered.
        if (numSetsInCover == 8)
        {
            return true;
        }

        // DO TRIMMING the search space:

        // set the pits still free to allocate, if not 8*4 then we are doing something wrong already.
        int bitsStillInFreeSpace = 0;
        for (int i = 0; i < 32; i++)
        {
            if (bitCount[i] != 0)
            {
                bitsStillInFreeSpace++;
            }
        }

        // we have just less mutually disjoint sets that can be in the cover unless we can use value 0s.
        // too many bits have already been covered [logical next is number of unbitCount bits is not a multiple of
        // 4 which would mean you have to use the value 0 for bits; the dancing links cannot remove DancingSets that
        // have 0 value bits since those are 32 per dance partner]
        int setsLeftToChoose = 8 - numSetsInCover;

        // Tighter than a multiple-of-four test: the positions with live chains must equal exactly
        // four times the sets still to pick.
        if (bitsStillInFreeSpace != setsLeftToChoose * 4)
        {
            trimmedDueToBitCount[numSetsInCover]++;
            return false;
        }

        int numberOfValidBitsCoveredSoFar = NumberOfBitsSet.OnesCount(coveredMask & maskOfValidBits);
        // Upper bound test: even if every remaining set brings maxNumValidBits valid bits, the
        // total must still reach numValidBits. For example 3 sets left, 2 each, 5 covered gives
        // 11; with 12 needed the branch is cut.
        if (setsLeftToChoose * maxNumValidBits + numberOfValidBitsCoveredSoFar < numValidBits)
        {
            trimmedDueToValidBits[numSetsInCover]++;
            return false;
        }

        // need an uncovered bit in every possible clique
        // we only want maximal cliques, but not cliques that would go beyond the max 32 bits [lots of trimming]
        // OR what we really need to know is how many uncovered bits in good cliques remain compared to sets left to choose.

        // get the number of good cliques by the number of bits left pad for that many sets still to choose 
        // (zero means no bits to cover (always true form numBits == 1) and invalid clique
        var numOfBitsInCliquesBySize = bitsInCliqueBySizeAndNumSetsCovered[numSetsInCover];
        for (int i = 0; i < numOfBitsInCliquesBySize.Length; ++i)
        {
            // This level's bucket is reset before reuse; deeper levels use their own row, so this
            // row stays as it is while the recursion below runs.
            numOfBitsInCliquesBySize[i] = 0;
        }

        uint nonZeroValueBits = ~coveredMask;
        for (int i = 0; i < cliques.Length; i++)
        {
            // Get the bits of the clique that are not yet covered by the dancing sets.
            uint bitsInCliqueOrderedBySize = cliques[i].Mask & ~coveredMask;
            // When the loop ends, nonZeroValueBits holds the uncovered bits that lie in no clique.
            nonZeroValueBits &= ~bitsInCliqueOrderedBySize;
            var bitsInClique = NumberOfBitsSet.OnesCount(bitsInCliqueOrderedBySize); // ie how complete is the cover?

            // Each bucket collects the union of uncovered clique bits by how many are left;
            // OnesCount can reach 32, beyond the nine buckets, if a clique is that large.
            numOfBitsInCliquesBySize[bitsInClique] |= bitsInCliqueOrderedBySize;
        }

        // putting in ~coveredMask the free space left in the layout adds these to the unsorted list, intersection will always be zero then
        numOfBitsInCliquesBySize[1] |= nonZeroValueBits;

        uint lastDanceCliqueToCoverMask = 0;
        // Scans the buckets from largest down; the largest non-empty one decides both the cut and
        // the branching column.
        for (int i = 8; i > 0; i--)
        {
            if (numOfBitsInCliquesBySize[i] != 0)
            {
                // We had already too many uncovered bits in big cliques compared to how many sets left to pick
                if (i > setsLeftToChoose)
                {
                    trimmedDueToBitCliques[numSetsInCover]++;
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

        if (lastDanceCliqueToCoverMask != 0)
        {
            int bitNumberWithMinimumDancingSets = -1;
            uint minimumSets = uint.MaxValue;

            // Find the dancing set list with the bits we need to cover
            for (int i = 0; i < 32; ++i)
            {
                if ((lastDanceCliqueToCoverMask & (1 << i)) != 0)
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
                    for (int i = 0; i < 4; ++i)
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
                    // indexOfNextCliqueToCover is passed along unchanged; this solver always scans
                    // every clique.
                    bool found = Solve(numSetsInCover + 1, coveredMask | dancingSet.Mask, indexOfNextCliqueToCover);

                    // undo remove in reverse order.
                    for (int i = 3; i >= 0; --i)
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
