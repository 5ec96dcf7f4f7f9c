/*
 * Converts between an index and a k-of-n bit mask in the combinatorial number system, where a mask
 * with members c1<c2<…<ck has rank C(c1,1)+C(c2,2)+…+C(ck,k). IndexOfCombination precomputes
 * binomial coefficients for the index-to-mask walk and rank tables for each 16-bit half of a mask.
 * PascalsTriangle supplies the coefficients from one shared table, and NumberOfBitsSet gives
 * table-based popcounts once DoInit has run.
 */
using System;
namespace Phx.Components.Technic
{
    public class IndexOfCombination
    {
        public UInt32[] LowWordTable = new UInt32[65536];
        public UInt32[] HighWordTable = new UInt32[65536];
        public UInt32[] CombinationOfIndexTable;
        public UInt32[] CombinedTable = new UInt32[131072];
        private int numChosen;
        private int numElements;
        private PascalsTriangle pt;

        public IndexOfCombination(int numElements, int numChosen)
        {
            this.numChosen = numChosen;
            this.numElements = numElements;
            this.pt = new PascalsTriangle(numElements);
            // Entry numElements*i + j holds C(j, i+1), the coefficient tested when element j is
            // considered as the (i+1)-th member.
            this.CombinationOfIndexTable = new uint[numChosen * numElements];
            for (int i = 0; i < numChosen; i++)
            {
                for (int j = 0; j < numElements; j++)
                {
                    this.CombinationOfIndexTable[numElements * i + j] = (uint)Choose_K_OutOf_N(j, i + 1);
                }
            }
            // HighWordTable ranks a word's bits as the top members of a 32-bit mask, with bit i
            // counting as element i+16 and the highest bit as member numChosen. LowWordTable ranks
            // them as the lowest members, so a mask with numChosen bits has rank
            // LowWordTable[low]+HighWordTable[high]. Words with more bits than numChosen get 0.
            for (uint w = 0; w < 65536; w++)
            {
                int numSet = 0;
                this.HighWordTable[w] = 0;
                this.LowWordTable[w] = 0;
                for (int i = 15; i >= 0; i--)
                {
                    if ((w & (1 << i)) != 0)
                    {
                        this.HighWordTable[w] += (UInt32)Choose_K_OutOf_N(i + 16, numChosen - numSet);
                        numSet++;
                    }
                }
                if (numSet > numChosen)
                {
                    this.HighWordTable[w] = 0;
                }
                else
                {
                    for (int i = 15; i >= 0; i--)
                    {
                        if ((w & (1 << i)) != 0)
                        {
                            this.LowWordTable[w] += (UInt32)Choose_K_OutOf_N(i, numSet);
                            numSet--;
                        }
                    }
                }
            }
            // The low table comes first and the high table sits at offset 65536, so one array
            // serves both lookups.
            for (int i = 0; i < 65536; i++)
            {
                this.CombinedTable[i] = LowWordTable[i];
                this.CombinedTable[i + 65536] = HighWordTable[i];
            }
        }

        public UInt64 MaxIndex()
        {
            return Choose_K_OutOf_N(numElements, numChosen);
        }
        /// <summary>
        /// Settles edge cases before using the triangle: n ≤ 0 gives 0 even when k is 0, n == k
        /// gives 1, k &gt; n or k ≤ 0 gives 0, and k == 1 gives n.
        /// </summary>
        public UInt64 Choose_K_OutOf_N(int n, int k)
        {
            if(n<=0)
                return 0;
            if(n==k)
                return 1;
            if(n<k)
                return 0;
            if (k==1)
                return (uint)n;
            if(k<=0)
                return 0;
            return pt.Choose_K_OutOf_N(n, k);
        }

        /// <summary>
        /// Walks the elements from highest to lowest and takes element n as the (k+1)-th member
        /// when C(n,k+1) still fits in the remaining index; the index is cut to 32 bits. Example
        /// with 4 elements choose 2 and index 3: C(3,2)=3 takes element 3 and leaves 0, C(2,1)=2
        /// and C(1,1)=1 do not fit, and C(0,1)=0 takes element 0, giving 0b1001.
        /// </summary>
        public UInt32 CombinationFromIndex(Int64 index)
        {
            int n = numElements;
            Int64 k = numChosen - 1;
            UInt32 comb = 0;
            UInt32 tempindex = (UInt32)index;
            while(k>=0)
            {
                --n;
                if (CombinationOfIndexTable[numElements * k + n] <= tempindex)
                {
                    tempindex -= CombinationOfIndexTable[numElements * k + n];
                    comb |= (uint)(1 << n);
                    k--;
                }
                
            }
            return comb;
        }
    }

    public static class NumberOfBitsSet
    {
        private static int[] onesCountOfByte = null;
        private static int[] onesCountOfWord = null;

        /// <summary>
        /// Both overloads need DoInit to have filled the 16-bit table first.
        /// </summary>
        public static int OnesCount(uint s)
        {
            return onesCountOfWord[(int)(s >> 16)] + onesCountOfWord[(int)s & 0xFFFF];
        }

        public static int OnesCount(ulong s)
        {
            return onesCountOfWord[s >> 48 & (uint)0xFFFF] +
                    onesCountOfWord[s >> 32 & 0xFFFF] +
                    onesCountOfWord[s >> 16 & 0xFFFF] +
                    onesCountOfWord[s & 0xFFFF];
        }

        /// <summary>
        /// Counts each byte bit by bit, then builds each 16-bit count as the sum of its two bytes;
        /// a second call returns at once.
        /// </summary>
        public static void DoInit()
        {
            if (onesCountOfByte != null)
                return;
            onesCountOfByte = new int[1 << 8];
            onesCountOfWord = new int[1 << 16];

            for (int i = 0; i < (1 << 8); i++)
            {
                int ones = 0;
                int j = i;
                for (int bit = 0; bit < 8; bit++)
                {
                    if ((j & 1) != 0)
                        ones++;
                    j >>= 1;
                }
                onesCountOfByte[i] = ones;
            }
            for (int i = 0; i < (1 << 16); i++)
            {
                onesCountOfWord[i] = onesCountOfByte[i & 0xFF] + onesCountOfByte[i >> 8];
            }
        }
    }

    public class PascalsTriangle
    {
        /// <summary>
        /// Shared by all instances and filled only by the first constructor; rows 0 to 64 are
        /// packed, with row n starting at n(n+1)/2.
        /// </summary>
        static UInt64[] triangle;

        public PascalsTriangle(int maxN)
        {
            if (triangle != null)
                return;

            int maxIndex = 65; //we default to 64 flags
            triangle = new UInt64[(maxIndex * (maxIndex + 1)) / 2];
            {
                // Each entry is the sum of the two entries above it; the largest, C(64,32), still
                // fits in 64 bits.
                for (int n = 0; n < maxIndex; n++)
                {
                    for (int k = 0; k <= n; k++)
                    {
                        if ((k == 0) || (k == n))
                            this[n, k] = (UInt64)1;
                        else
                            this[n, k] = this[(n - 1), (k - 1)] + this[(n - 1), k];
                    }
                }
            }
        }

        public UInt64 Choose_K_OutOf_N(int n, int k)
        {
            return this[n, k];
        }

        private UInt64 this[int n, int k]
        {
            get
            {
                // A k outside 0..n reads as 0, matching the binomial definition, so the recurrence
                // needs no bounds checks; the setter ignores such writes.
                if ((k < 0) || (k > n))
                {
                    return 0;
                }
                // Example: n = 3, k = 1 maps to 6 + 1 = 7.
                int index = (n * (n + 1)) / 2 + k;
                return triangle[index];
            }

            set
            {
                if ((k < 0) || (k > n))
                {
                    return;
                }
                int index = (n * (n + 1)) / 2 + k;
                triangle[index] = value;
            }
        }
    }
}
