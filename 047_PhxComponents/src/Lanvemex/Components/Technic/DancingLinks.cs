namespace Phx.Components.Technic;


/// <summary>
/// This solver uses a modified version of Knuth's dancing links to quickly
/// find solutions to the exact cover problem for the input of the searcher object.
/// 
/// More specialized to solving the valid 4-element set problem, or else the number of databits
/// is very small, eg 32. You'd have to change this code to make it work with 64 bits.
/// </summary>
public class DancingLinks
{
    /// <summary>
    /// Use a dancing set structure to track the 4 bits and next/previous DancingSet.
    /// The root node of the DancingSet is 0, and has bits not set, previously set and nextly set.
    /// </summary>
    internal class DancingSet
    {
        /// <summary>
        /// Indexed by bit number, so each set sits on one circular chain per bit it marks; the
        /// root's own chains link back to itself while empty.
        /// </summary>
        public DancingSet[] prev;
        public DancingSet[] next;
        public uint Mask;
        public int[] Bits = null!;

        private DancingLinks dlx;

        public DancingSet(uint mask, DancingLinks dlx)
        {
            this.dlx = dlx;
            var root = dlx.root;
            Mask = mask;
            prev = new DancingSet[32];
            next = new DancingSet[32];
            // A zero mask marks the root: every chain starts as a self-loop, and Bits stays unset
            // because the root is never removed.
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
                // Holds exactly four bit numbers; a mask with more than four set bits overflows
                // this array, and one with fewer leaves zeros that would be read as bit 0.
                Bits = new int[4];
                for (int i = 0; i < 32; ++i)
                {
                    if ((mask & (1 << i)) != 0)
                    {
                        Bits[setBitsSoFar] = i;
                        // bitCount[i] counts the sets still linked on chain i, and the search
                        // relies on it matching the chain length.
                        dlx.bitCount[i]++;
                        setBitsSoFar++;
                    }
                }
                #endregion
                #region put this DancingSet after the root node on the column chain for each bit.
                // Inserts right after the root, so each chain ends up in the reverse order of
                // construction.
                for (int i = 0; i < 4; ++i)
                {
                    var rootNext = root.next[Bits[i]];
                    next[Bits[i]] = rootNext;
                    rootNext.prev[Bits[i]] = this;
                    root.next[Bits[i]] = this;
                    prev[Bits[i]] = root;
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
            // The chain for notThisColumne is left intact so the caller can keep walking it
            // through this set's next pointer; the count for that bit still drops.
            for (int i = 0; i < 4; ++i)
            {
                if (Bits[i] != notThisColumne)
                {
                    // Only neighbours are relinked; this set's own prev and next stay as they
                    // were, which is what lets UndoRemove put it back.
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
            // Must run in the exact reverse of the Remove calls, otherwise the saved prev and next
            // pointers no longer point at live neighbours.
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
    internal int[] setIndexToTry = null!;
    internal uint[] totalSetIndexes = null!;
    private Valid4ElementSets validSets;
    public uint[] Solution = new uint[8];

    public DancingLinks(Valid4ElementSets validSets)
    {
        // Presumably prepares the bit-count helper before any search uses it.
        NumberOfBitsSet.DoInit();
        this.validSets = validSets;
        bitCount = new uint[32];
        setIndexCounter = 0;
        cliques = validSets.Cliques;
        // The root has to exist before any other set, because each constructor links itself next
        // to dlx.root.
        root = new DancingSet(0, this);
        var allDancingSets = this.validSets.ValidSets;
        for (int i = 0; i < allDancingSets.Length; ++i)
        {
            // empty body: as a side effect this new object is put on already existing dancing chains.
                new DancingSet((uint)allDancingSets[i].SetMask, this);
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
        // Solve restores every count on the way back, so the asserts below compare against this
        // snapshot.
        bitCount.CopyTo(startBitCount, 0);
        searchTreeNodeCount = new long[8];
        trimmedDueToBitCliques = new long[8];
        trimmedDueToBitCount = new long[8];
        setIndexToTry = new int[8];
        totalSetIndexes = new uint[8];
        totalSearchTreeNodeCount = 0;
        // Depth 0, nothing covered, and the clique scan begins at the first clique.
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

    // get from problem shared with checkByteLimit
    Valid4ElementSets.MaximalClique[] cliques = null!;

    // we should never have more than 8 sets in the cover, [only sharing code with checkByteLimit algorithm]
    private bool Solve(int numSetsInCover, uint coveredMask, int indexOfNextCliqueToCover)
    {
        // Eight disjoint four-bit sets make 32 bits, so reaching depth 8 means every position is
        // covered.
        if (numSetsInCover == 8)
        {
            return true;
        }

        // DO TRIMMING the search space:

        // we have just less mutually disjoint sets that can be in the cover unless we can use value 0s.
        // too many bits have already been covered [logical next is number of unbitCount bits is not a multiple of
        // 4 which would mean you have to use the value 0 for bits; the dancing links cannot remove DancingSets that
        // have 0 value bits since those are 32 per dance partner]
        int bitsStillInFreeSpace = 0;
        for (int i = 0; i < 32; i++)
        {
            if (bitCount[i] != 0)
            {
                bitsStillInFreeSpace++;
            }
        }
        // Counts chains that still hold sets, not the uncovered bits themselves; a count not
        // divisible by four, or zero before depth 8, cannot be filled by four-bit sets.
        if ((bitsStillInFreeSpace % 4) != 0 || bitsStillInFreeSpace == 0)
        {
            trimmedDueToBitCount[numSetsInCover]++;
            return false;
        }

        // need an uncovered bit in every possible clique
        // we only want maximal cliques, but not cliques that would go beyond the max 32 bits [lots of trimming]
        int setsLeftToChoose = 8 - numSetsInCover;
        for (int i = indexOfNextCliqueToCover; i < cliques.Length; i++)
        {
            // The loop stops at the first clique with no more bits than sets left, so the cliques
            // are expected to be sorted by BitCount, largest first.
            if (cliques[i].BitCount <= setsLeftToChoose)
            {
                break;
            }

            // if no bit of this clique is covered yet
            if ((cliques[i].Mask & ~coveredMask) == cliques[i].Mask)
            {
                trimmedDueToBitCliques[numSetsInCover]++;
                return false;
            }
        }

        searchTreeNodeCount[numSetsInCover]++;
        totalSearchTreeNodeCount++;

        // We have to use each of these unchosen columns, cover the row and column
        // with an unchosen set.  By selecting the minimum column, not only
        // can we find a solution if it exists, we can tell early if no solution exists.
        // (see: https://cs.stanford.edu/~knuth/papers/dancing-color.pdf
        // or: https://arxiv.org/abs/cs/0011047)
        uint nonZeroValueBits = 0;
        // find the first clique that still has uncovered bits
        for (int i = indexOfNextCliqueToCover; i < cliques.Length; i++)
        {
            nonZeroValueBits = cliques[i].Mask & ~coveredMask;
            if (nonZeroValueBits != 0)
            {
                break;
            }
            // Cliques already fully covered are skipped in deeper calls; the index is passed down
            // but never moved back.
            indexOfNextCliqueToCover = i + 1;
        }

        int[]? bitNumberToTry = null;

        if (nonZeroValueBits != 0)
        {
            int bitNumberWithMinimumDancingSets = -1;
            uint minimumSets = uint.MaxValue;

            // Find the dancing set list with the minimum number of elements to try first since we want to cover
            // the whole space, and this is the only set that hits that missing bit.
            for (int i = 0; i < 32; ++i)
            {
                // Knuth's heuristic: branch on the uncovered clique bit whose chain is shortest,
                // to keep the fan-out low.
                if ((nonZeroValueBits & (1 << i)) != 0)
                {
                    if (bitCount[i] < minimumSets)
                    {
                        minimumSets = bitCount[i];
                        bitNumberWithMinimumDancingSets = i;
                    }
                }
            }
            // We have either at least 1 cliques to cover or a last twiddler set to use in the cover.
            bitNumberToTry = new int[1];
            bitNumberToTry[0] = bitNumberWithMinimumDancingSets;
        }
        else
        {
            // Given the clique must always contain a value 0 bit we make sure the set we choose 
            // have the necessary 0 value bits, to make sure we have at least values for
            // every bit in the solution. A pure dance path cannot select a DancingSet that has 0 values.
            // It it were not for this condition we could have solutions with missing bits (not covering free-space)

            // put the bit indices into an array, then sort it so that the indices with the lowest bitCount come first.
            // this should lead to faster termination when no solutions are possible, and may reduce the chance of generating
            // a statically unsolvable set of dancing sets.
            int[] bitNumbersSortedByTheirBitCount = new int[32];
            for (int i = 0; i < 32; ++i)
            {
                bitNumbersSortedByTheirBitCount[i] = i;
            }
            // Subtracting uint counts wraps when b is larger; the cast to int turns that into a
            // negative number as long as the counts stay below 2^31.
            System.Array.Sort(bitNumbersSortedByTheirBitCount, (a, b) => (int)(bitCount[a] - bitCount[b]));

            // try the set indexes in that sorted order.
            bitNumberToTry = new int[32 - numSetsInCover * 4];
            for (int i = 0; i < 32 - numSetsInCover * 4; ++i)
            {
                bitNumberToTry[i] = bitNumbersSortedByTheirBitCount[numSetsInCover * 4 + i];
            }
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
            // traverse your entries, take a set that gives a bigger partial valid set than last one.
            if (root.next[setIndex] != root)
            {
                var dancingSet = root.next[setIndex];
                while (dancingSet != root)
                {
                    setIndexToTry[numSetsInCover]++;

                    // remove any other dancingSet that intersect this set.
                    for (int i = 0; i < 4; ++i)
                    {
                        // Walks every chain of the chosen set, including its own, and unlinks
                        // every set on it, the chosen set as well; for example a set on bits
                        // 1,5,9,13 empties all four chains.
                        var ds = root.next[dancingSet.Bits[i]];
                        while (ds != root)
                        {
                            // ds keeps its own next pointer, so the walk goes on from the removed
                            // node.
                            ds.Remove(dancingSet.Bits[i]);
                            ds = ds.next[dancingSet.Bits[i]];
                        }
                    }

                    // trial of this solution gives us a cover of the whole countSpace, we are done!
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
                        // Filled in only as the recursion unwinds after a success, so each level
                        // writes its own entry.
                        Solution[numSetsInCover] = dancingSet.Mask;
                        return true;
                    }
                    dancingSet = dancingSet.next[setIndex];
                }
            }
        }
        return false;
    }
}
