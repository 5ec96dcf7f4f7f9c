/*
 * Stores a family of sets, each a 32-bit member mask, in ascending numeric order and builds lookup
 * structures over it. One index maps three member bits to a mask of the set's remaining members.
 * Another maps a set's three highest bits to a mask of its lowest bit, in both nested and flat
 * form. A greedy pass collects disjoint sets in sorted order. The constructor fills all of these
 * once.
 */
namespace Phx.Components.Technic
{
    public class IndexedSets
    {
        public uint[] LexicographicalySortedSets;
        /// <summary>
        /// Entry [a][b][c] has a bit for each further member of any set containing a, b and c, with
        /// b &lt; c and both different from a; inner arrays exist only for bits that occur.
        /// </summary>
        public uint[][][] SetsIndexedByBitContained;
        /// <summary>
        /// Entry [a][b][c] has bit d set for each set whose bits, from highest down, are a &gt; b
        /// &gt; c &gt; d.
        /// </summary>
        public uint[][][] SetsIndexedByHighesBit;

        /// <summary>
        /// combining SetsIndexedByHighestBit[i][j][k]
        /// into SetsIndexedByHighestBitFlat [i*2^10 + j*2^5 + k]
        /// </summary>
        public uint[] SetsIndexedByHighestBitFlat;

        public uint[] GreedyCoverage;
        public uint[] MaskCoverage;
        public uint[] RandomCoverage;

        public IndexedSets(uint[] sets)
        {
            SetsIndexedByBitContained = new uint[32][][];
            SetsIndexedByHighesBit = new uint[32][][];
            SetsIndexedByHighestBitFlat = new uint[32768];

            // Sorts a copy, so the caller's array keeps its order.
            LexicographicalySortedSets = new uint[sets.Length];
            sets.CopyTo(LexicographicalySortedSets, 0);
            Array.Sort(LexicographicalySortedSets);
            AddSets(LexicographicalySortedSets);
            CalculateGreedyCoverage(LexicographicalySortedSets);
        }

        private void CalculateGreedyCoverage(uint[] sets)
        {
            // Takes each set, in ascending order, that shares no member with those already taken;
            // because the taken sets are disjoint, += acts as a bitwise OR. Example: 0x0F, 0x1E
            // and 0xF0 yield 0x0F and 0xF0, with 0x1E skipped.
            uint[] greedyCoverage = new uint[8];
            uint totalCoverage = 0;
            int numSetsInCoverage = 0;
            for (int i=0;i<sets.Length;i++)
            {
                uint cur = sets[i];
                if((cur & totalCoverage)==0)
                {
                    totalCoverage += cur;
                    greedyCoverage[numSetsInCoverage] = cur;
                    numSetsInCoverage++;
                }
            }
            GreedyCoverage = new uint[numSetsInCoverage];
            for (int i = 0; i < numSetsInCoverage; i++)
                GreedyCoverage[i] = greedyCoverage[i];
        }

        void AddSets(uint[] sets)
        {
            foreach (uint set in sets)
            {
                AddSetToBitContainedIndex(set);
                AddSetToHighesBitIndex(set);
            }
        }

        void AddSetToBitContainedIndex(uint set)
        {
            // For each ordered choice of first and second member, and each third member above the
            // second, ORs in every other member bit; for a four-member set the result is the
            // single remaining member.
            for (int firstBit = 0; firstBit < 32; firstBit++)
            {
                if ((set & (1 << firstBit)) != 0)
                {
                    if (SetsIndexedByBitContained[firstBit] == null)
                        SetsIndexedByBitContained[firstBit] = new uint[32][];
                    for (int secondBit = 0; secondBit < 32; secondBit++)
                    {
                        if (secondBit != firstBit)
                        {
                            if ((set & (1 << secondBit)) != 0)
                            {
                                if (SetsIndexedByBitContained[firstBit][secondBit] == null)
                                    SetsIndexedByBitContained[firstBit][secondBit] = new uint[32];
                                for (int thirdBit = secondBit + 1; thirdBit < 32; thirdBit++)
                                {
                                    if (thirdBit != firstBit)
                                    {
                                        if ((set & (1 << thirdBit)) != 0)
                                        {
                                            for (int fourthBit = 0; fourthBit < 32; fourthBit++)
                                            {
                                                if (fourthBit != firstBit && fourthBit != secondBit && fourthBit != thirdBit)
                                                {
                                                    if ((set & (1 << fourthBit)) != 0)
                                                    {
                                                        SetsIndexedByBitContained[firstBit][secondBit][thirdBit] |= (UInt32)1 << fourthBit;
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
        void AddSetToHighesBitIndex(uint set)
        {
            // Collects the set bits from bit 31 downward, so index[0] is the highest; for four
            // members index[3] is the lowest, and the nested and flat tables agree entry for
            // entry.
            int[] index = new int[4];
            int numIndexSet = 0;
            for (int i = 31; i >= 0; i-- )
            {
                if ((set & (1 << i)) != 0)
                {
                    index[numIndexSet] = i;
                    numIndexSet++;
                }
            }
            if (SetsIndexedByHighesBit[index[0]] == null)
                SetsIndexedByHighesBit[index[0]] = new uint[32][];

            if (SetsIndexedByHighesBit[index[0]][index[1]] == null)
                SetsIndexedByHighesBit[index[0]][index[1]] = new uint[32];
            SetsIndexedByHighesBit[index[0]][index[1]][index[2]] |= (UInt32)1 << index[3];
            SetsIndexedByHighestBitFlat[(((index[0] << 5) + index[1]) << 5) + index[2]] |= (UInt32)1 << index[3];

        }
    }
}
