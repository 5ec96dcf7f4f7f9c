using System;
using System.Linq;

namespace Phx.Components.Infrastructure.Algorithms.Combinatorics
{
    /// <summary>
    /// This class contains methods for mask to list conversions and vice-versa
    /// </summary>
    public static class MaskListConversions
    {
        /// <summary>
        /// returns set of elements in the bit mask
        /// the bits are indexed from the least significant bit, starting from 0.  
        /// </summary>
        /// <param name="mask"></param>
        /// <returns></returns>
        public static int[] MaskToList(UInt64 mask)
        {
            // The result array is sized by the number of set bits, so each set bit fills exactly
            // one slot.
            int[] array = new int[MaskListConversions.PopCount(mask)];
            int i = 0;
            UInt64 bitmask = 1;

            for (int bit = 0; bit < sizeof(UInt64) * 8 ; ++bit)
            {
                // The loop stops early once no bits are left, which is why the mask is cleared as
                // bits are found. Bit indices come out in ascending order, e.g. 0b1010 gives {1,
                // 3}.
                if (mask == 0)
                {
                    break;
                }
                if ((mask & bitmask) != 0)
                {
                    array[i++] = bit;
                }
                bitmask <<= 1;
            }

            return array;
        }

        /// <summary>
        /// converts list of bits into mask
        /// </summary>
        /// <param name="bits"></param>
        /// <returns></returns>
        public static UInt64 ListToMask(int[] bits)
        {
            UInt64 mask = 0;
            foreach (int bit in bits)
            {
                // A shift is taken modulo 64 for ulong, so bit 64 would set bit 0. Duplicate
                // entries set the same bit once. Example: {1, 3} gives 10.
                mask |= 1UL << bit;
            }

            return mask;
        }

        /// <summary>
        /// Return population count (ie set bits) in an integer, treated as 64 bits. 
        /// http://en.wikipedia.org/wiki/Hamming_weight
        /// http://stackoverflow.com/questions/21319687/uint64-population-count-implementation/21320965#21320965
        /// http://aggregate.ee.engr.uky.edu/MAGLAB/%20%20%20rce-group/internal/popcount-x64-v1.cpp
        /// </summary>
        /// <param name="mask"></param>
        /// <returns></returns>
        public static int PopCount(UInt64 mask)
        {
            UInt64 m1 = 0x5555555555555555;
            UInt64 m2 = 0x3333333333333333;
            UInt64 m4 = 0x0f0f0f0f0f0f0f0f;
            UInt64 h01 = 0x0101010101010101;

            mask -= (mask >> 1) & m1;                //put count of each 2 bits into those 2 bits
            mask = (mask & m2) + ((mask >> 2) & m2); //put count of each 4 bits into those 4 bits 
            mask = (mask + (mask >> 4)) & m4;        //put count of each 8 bits into those 8 bits 
            // Multiplying by h01 sums all byte counts into the top byte; the result is 0 to 64.
            return (int)((mask * h01) >> 56);        //returns left 8 bits of x + (x<<8) + (x<<16) + (x<<24) + ... 
        }

    }
}
