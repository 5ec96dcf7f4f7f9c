/*
 * Searches for at most numTracks rows from ValidSetsOnlyRealFdfs whose bit masks are pairwise
 * disjoint and together equal MaskOfValidBits. It uses dancing links: each DancingSet row is
 * threaded into one circular list per bit, and every list is headed by a shared root. The public
 * Solve resets the statistics and starts a recursive depth-first search. At each depth the search
 * picks one uncovered bit, tries every remaining row that contains it, and unlinks every row
 * overlapping the chosen one before recursing. bitCount and countZeroMask are shared state that
 * Remove and UndoRemove keep in step, and pruning uses clique masks, a bit-count bound and an
 * optional per-depth memo of failed covered masks.
 */
namespace Phx.Components.Technic
{
    public class DancingLinks64VariableSetSize
    {
        readonly Valid4ElementSets64 validSets;

        /// <summary>
        /// Copied from validSets on each Solve and used in the bound that compares covered bits
        /// against what the remaining sets could add.
        /// </summary>
        int maxNumValidBits;
        ulong maskOfValidBits;
        int numValidBits;

        /// <summary>
        /// maximal cliques sorted by decreasing size
        /// Entries with the same size constitutes the same set.
        /// </summary>
        Valid4ElementSets64.MaximalClique[] cliques;

        public ulong[] Solution;
        public int[] SetIndexÍnSolution;
        internal Valid4ElementSets64.ValidSetDescription[] SetÍnSolution;

        internal DancingSet root;
        readonly int numberOfBitsToCover;
        readonly int numberOfSetsToChoose;
        /// <summary>
        /// Number of rows still linked in each bit's column, indexed by bit position.
        /// </summary>
        internal uint[] bitCount;
        /// <summary>
        /// Bits whose column count has dropped to zero during the search; UndoRemove clears a bit
        /// again when its count returns to 1.
        /// </summary>
        internal ulong countZeroMask;
        /// <summary>
        /// Memo for depth 0; it stays null at 28 or more bits, which turns memoisation off
        /// everywhere.
        /// </summary>
        System.Collections.BitArray alreadyChecked;
        System.Collections.BitArray[] alreadyCheckedAtDepth;

        // internal data in output from statistics
        internal long[] searchTreeNodeCount;
        internal long totalSearchTreeNodeCount;
        internal long[] trimmedDueToBitCount;
        internal long[] trimmedDueToBitCliques;
        internal long[] trimmedDueToCliqueCount;
        internal long[] trimmedDueToValidBits;
        internal int[] setIndexToTry;
        internal uint[] totalSetIndexes;
        internal ulong[][] bitsInCliqueBySizeAndNumSetsCovered;
        internal int[] numCliquesBySize;

        /// <summary>
        /// Row order in each column follows ValidSetsOnlyRealFdfs, because each new DancingSet is
        /// appended just before the root. bitCount is filled by those constructors, so it must be
        /// allocated before them.
        /// </summary>
        public DancingLinks64VariableSetSize(Valid4ElementSets64 validSets)
        {
            numberOfBitsToCover = validSets.NumValidBits;
            numberOfSetsToChoose = validSets.numTracks;

            NumberOfBitsSet.DoInit();

            this.validSets = validSets;
            bitCount = new uint[numberOfBitsToCover];
            Solution = new ulong[numberOfSetsToChoose];
            SetIndexÍnSolution = new int[numberOfSetsToChoose];
            SetÍnSolution = new Valid4ElementSets64.ValidSetDescription[numberOfSetsToChoose];
                
            cliques = validSets.Cliques;

            // The root must be stored before the other rows are built, since their constructors
            // read dlx.root. With a zero mask, the root only links to itself in every column.
            root = new DancingSet(0, -1, this);
            for(int i = 0; i < validSets.ValidSetsOnlyRealFdfs.Length; i++)
            {
                new DancingSet(validSets.ValidSetsOnlyRealFdfs[i].SetMask, i, this);
            }

            // avoid too large arrays
            if (numberOfBitsToCover < 28)
            {
                // One bit per possible covered mask for each depth reached, so memory is
                // 2^numberOfBitsToCover bits per depth; at 27 bits that is 16 MiB each. For larger
                // problems the memo is skipped and states may be revisited.
                alreadyChecked = new System.Collections.BitArray(1 << numberOfBitsToCover);
                alreadyCheckedAtDepth = new System.Collections.BitArray[numberOfSetsToChoose];
            }
        }

        public bool Solve()
        {
            // The statistic arrays are reallocated on each call, but the memo bit arrays are not
            // cleared, so marks from an earlier call remain.
            searchTreeNodeCount = new long[numberOfSetsToChoose];
            trimmedDueToBitCliques = new long[numberOfSetsToChoose];
            trimmedDueToBitCount = new long[numberOfSetsToChoose];
            trimmedDueToCliqueCount = new long[numberOfSetsToChoose];
            trimmedDueToValidBits = new long[numberOfSetsToChoose];
            setIndexToTry = new int[numberOfSetsToChoose];
            totalSetIndexes = new uint[numberOfSetsToChoose];
            bitsInCliqueBySizeAndNumSetsCovered = new ulong[numberOfSetsToChoose][];
            numCliquesBySize = new int[numberOfSetsToChoose + 1];

            maxNumValidBits = validSets.MaxNumValidBits;
            maskOfValidBits = validSets.MaskOfValidBits;
            numValidBits = validSets.NumValidBits;

            for (var i = 0; i < numberOfSetsToChoose; i++)
            {
                bitsInCliqueBySizeAndNumSetsCovered[i] = new ulong[numberOfSetsToChoose + 1];
            }

            totalSearchTreeNodeCount = 0;
            var found = Solve(0, 0, 0);

            return found;
        }

        /// <summary>
        /// numSetsInCover is both the depth and the slot written in Solution. Every removal made at
        /// this level is undone before returning, whether the result is true or false, so links and
        /// bitCount are unchanged afterwards.
        /// </summary>
        private bool Solve(int numSetsInCover, ulong coveredMask, int indexOfNextCliqueToCover)
        {
            if (coveredMask == maskOfValidBits)
            {
                return true;
            }

            // A still-uncovered bit whose column has no rows left can never be covered, so this
            // branch fails at once.
            if (~coveredMask != 0 && (~coveredMask & countZeroMask) != 0)
            {
                return false;
            }

            var numRemainingSetsToChoose = numberOfSetsToChoose - numSetsInCover;

            if (numRemainingSetsToChoose == 0)
            {
                return false;
            }

            // The memo is keyed by coveredMask within a separate array for each depth. The cast to
            // int is valid because the array exists only for fewer than 28 bits.
            if (alreadyChecked != null && MemoFor(numSetsInCover)[(int)coveredMask])
            {
                return false;
            }

            // Despite its name, missing counts the covered valid bits. Example: numValidBits 20,
            // 10 covered, 2 sets left, maxNumValidBits 4 gives 2*4+10 = 18 < 20, so the branch is
            // pruned.
            var missing = NumberOfBitsSet.OnesCount(coveredMask & maskOfValidBits);
            if ((numRemainingSetsToChoose * maxNumValidBits) + missing < numValidBits)
            {
                trimmedDueToValidBits[numSetsInCover]++;
                return false;
            }

            // find uncovered bits in the largest clique (if there is an uncovered fdf left)
            var cliquesByNumSetsAndNumSetsCoverd = bitsInCliqueBySizeAndNumSetsCovered[numSetsInCover];
            // The per-depth buckets are cleared before reuse. Bucket k collects the uncovered
            // valid bits of every clique that has exactly k of them uncovered.
            for (var i = 0; i < cliquesByNumSetsAndNumSetsCoverd.Length; i++)
            {
                cliquesByNumSetsAndNumSetsCoverd[i] = 0;
                numCliquesBySize[i] = 0;
            }

            var leftOver = ~coveredMask; // will contain leftOver FDFs
            for (var i = 0; i < cliques.Length; i++)
            {
                // Example: a clique with bits {0,1,2,5} and bit 1 already covered leaves {0,2,5},
                // which is OR'd into bucket 3.
                var cliqueToCover = cliques[i].Mask & ~coveredMask;
                leftOver &= ~cliqueToCover;
                cliqueToCover &= maskOfValidBits;

                var onesInCliqueToCover = NumberOfBitsSet.OnesCount(cliqueToCover);

                // A clique is counted only when it adds a bit not already in its bucket.
                if (((~cliquesByNumSetsAndNumSetsCoverd[onesInCliqueToCover]) & cliqueToCover) != 0)
                {
                    numCliquesBySize[onesInCliqueToCover]++;
                }
                cliquesByNumSetsAndNumSetsCoverd[onesInCliqueToCover] |= cliqueToCover;
            }
            // Bits outside every clique's uncovered part go to bucket 1, and that bucket's count
            // is set to 1 whatever the loop found.
            cliquesByNumSetsAndNumSetsCoverd[1] |= leftOver;
            numCliquesBySize[1] = 1;

            ulong minToCover = 0;
            // Scans from the largest bucket down; fully covered cliques sit in bucket 0 and are
            // never chosen. If the largest non-empty bucket is larger than the number of sets
            // left, the branch fails, e.g. 4 uncovered bits of one clique with only 3 sets left.
            for (var currSizeOfCliquesToCover = numberOfSetsToChoose; currSizeOfCliquesToCover > 0; currSizeOfCliquesToCover--)
            {
                if (cliquesByNumSetsAndNumSetsCoverd[currSizeOfCliquesToCover] != 0)
                {
                    if (currSizeOfCliquesToCover > numRemainingSetsToChoose)
                    {
                        trimmedDueToBitCliques[numSetsInCover] += 1;
                        return false;
                    }

                    minToCover = cliquesByNumSetsAndNumSetsCoverd[currSizeOfCliquesToCover];
                    break;
                }
            }

            searchTreeNodeCount[numSetsInCover]++;
            totalSearchTreeNodeCount++;
            int[] consideredBits = null;
            if (minToCover != 0L)
            {
                // Find FDF that covers leftover FDFs efficiently, and pick one
                // Search for the least occourring FDF. All FDFs that covers this FDF will be searched
                int minBitIndex = -1;
                // Among the bits of the chosen bucket, the search branches on the one with the
                // fewest remaining rows, which keeps the fan-out small; ties keep the lowest bit
                // index.
                uint minCount = uint.MaxValue;
                for (var i = 0; i < numberOfBitsToCover; i++)
                {
                    if ((minToCover & (1ul << i)) != 0L)
                    {
                        if (bitCount[i] < minCount)
                        {
                            minCount = bitCount[i];
                            minBitIndex = i;
                        }
                    }
                }

                consideredBits = new int[] { minBitIndex };
            }

            foreach (var x in consideredBits)
            {
                if (bitCount[x] == 0)
                {
                    // unsolvable. There is an FDF that is not covered.
                    return false;
                }

                setIndexToTry[numSetsInCover] = 0;
                totalSetIndexes[numSetsInCover] = bitCount[x];
                // Walks column x from the root; every row reached here contains bit x.
                var currentColumn = root.next[x];
                if (currentColumn != root)
                {
                    while (currentColumn != root)
                    {
                        setIndexToTry[numSetsInCover]++;
                        var dancingSetsBits = currentColumn.Bits;
                        // Every row sharing any bit with the chosen row, the chosen row included,
                        // is unlinked from its other columns. Remove skips the column being
                        // walked, so right.next stays valid and the walk can continue.
                        for (var i = 0; i < dancingSetsBits.Length; i++)
                        {
                            var right = root.next[dancingSetsBits[i]];

                            // remove instances of x(indirectly)
                            // visit each set that also has this bit
                            while (right != root)
                            {
                                right.Remove(dancingSetsBits[i]);
                                right = right.next[dancingSetsBits[i]];
                            }
                        }

                        // Slots for this depth are overwritten on each try, so entries beyond the
                        // final depth may keep values from earlier branches.
                        Solution[numSetsInCover] = currentColumn.Mask;
                        SetIndexÍnSolution[numSetsInCover] = currentColumn.index;
                        SetÍnSolution[numSetsInCover] = validSets.ValidSetsOnlyRealFdfs[currentColumn.index];

                        var solved = Solve(numSetsInCover + 1, coveredMask | currentColumn.Mask, indexOfNextCliqueToCover);

                        // Relinking runs in reverse bit order and walks each column backwards via
                        // prev. This mirrors the removal, so each row's saved prev and next still
                        // point at the right neighbours.
                        for (var i = dancingSetsBits.Length - 1; i >= 0; i--)
                        {
                            var left = root.prev[dancingSetsBits[i]];
                            while (left != root)
                            {
                                left.UndoRemove(dancingSetsBits[i]);
                                left = left.prev[dancingSetsBits[i]];
                            }
                        }

                        if (solved)
                        {
                            return true;
                        }
                        // currentColumn is linked into column x again after the undo, so its
                        // next[x] leads to the following candidate.
                        currentColumn = currentColumn.next[x];
                    }
                }
            }

            // Only failed branches reach here, so the memo records that this covered mask cannot
            // be completed at this depth.
            if (alreadyChecked != null)
            {
                MemoFor(numSetsInCover)[(int)coveredMask] = true;
            }
            return false;
        }

        /// <summary>
        /// Depth 0 uses alreadyChecked, and deeper levels get a bit array of the same size
        /// allocated on first use. Keeping depths separate matters because a mask that fails with
        /// few sets left may still succeed with more.
        /// </summary>
        private System.Collections.BitArray MemoFor(int depth)
        {
            if (depth == 0)
            {
                return alreadyChecked;
            }
            if (alreadyCheckedAtDepth[depth] == null)
            {
                alreadyCheckedAtDepth[depth] = new System.Collections.BitArray(alreadyChecked.Length);
            }
            return alreadyCheckedAtDepth[depth];
        }

        /// <summary>
        /// One row of the link structure: prev and next hold its neighbours in each bit's column,
        /// indexed by bit, and Bits lists its set bit positions in ascending order.
        /// </summary>
        internal class DancingSet
        {
            public DancingSet[] prev;
            public DancingSet[] next;
            public ulong Mask;
            public int[] Bits;
            public int index;

            private DancingLinks64VariableSetSize dlx;

            public DancingSet(ulong mask, int index, DancingLinks64VariableSetSize dlx)
            {
                this.dlx = dlx;
                var root = dlx.root;
                Mask = mask;
                prev = new DancingSet[this.dlx.numberOfBitsToCover];
                next = new DancingSet[this.dlx.numberOfBitsToCover];

                // A zero mask marks the root: it links to itself in every column and leaves Bits
                // null and index 0.
                if (mask == 0L)
                {
                    for (var i = 0; i < this.dlx.numberOfBitsToCover; i++)
                    {
                        next[i] = this;
                        prev[i] = this;
                    }
                    return;
                }

                this.index = index;

                int nSetBits = 0;
                var value = mask;
                // Clears the lowest set bit on each pass to count the set bits; for example,
                // 0b1011 takes 3 passes.
                while (value != 0)
                {
                    value &= value - 1;
                    nSetBits++;
                }

                int count = 0;
                Bits = new int[nSetBits];
                // Records each bit position and counts the row in that bit's bitCount entry.
                for (int i = 0; i < this.dlx.numberOfBitsToCover; i++)
                {
                    if ((mask & (1ul << i)) != 0)
                    {
                        Bits[count] = i;
                        dlx.bitCount[i]++;
                        count++;
                    }
                }

                // Inserts the row at the tail of each of its columns, between the former last row
                // and the root.
                for (var i = 0; i < Bits.Length; i++)
                {
                    var left = root.prev[Bits[i]];
                    prev[Bits[i]] = left;
                    left.next[Bits[i]] = this;
                    root.prev[Bits[i]] = this;
                    next[Bits[i]] = root;

                }
            }

            /// <summary>
            /// Unlinks this row from every column except notThisColumne and decrements each bit's
            /// count, marking in countZeroMask any bit left with no rows.
            /// </summary>
            public void Remove(int notThisColumne)
            {
                for (var i = 0; i < Bits.Length; i++)
                {
                    if (Bits[i] != notThisColumne)
                    {
                        next[Bits[i]].prev[Bits[i]] = prev[Bits[i]];
                        prev[Bits[i]].next[Bits[i]] = next[Bits[i]];
                    }
                    dlx.bitCount[Bits[i]]--;
                    if (dlx.bitCount[Bits[i]] == 0)
                    {
                        dlx.countZeroMask |= 1ul << Bits[i];
                    }
                }
            }

            /// <summary>
            /// Reverses Remove: the row's own prev and next were left untouched, so they restore it
            /// in place, and a count that returns to 1 clears that bit from countZeroMask.
            /// </summary>
            public void UndoRemove(int notThisColumne)
            {
                for (var i = 0; i < Bits.Length; i++)
                {
                    if (Bits[i] != notThisColumne)
                    {
                        next[Bits[i]].prev[Bits[i]] = this;
                        prev[Bits[i]].next[Bits[i]] = this;
                    }
                    dlx.bitCount[Bits[i]]++;
                    if (dlx.bitCount[Bits[i]] == 1)
                    {
                        dlx.countZeroMask &= ~(1ul << Bits[i]);
                    }
                }
            }
        }

    }
}
