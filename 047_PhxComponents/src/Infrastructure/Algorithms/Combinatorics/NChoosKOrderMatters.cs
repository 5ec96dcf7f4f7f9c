/*
 * Builds every ordered selection of k distinct values from 0..n-1, one array per row.
 * AllPossibleCombinations sizes the result and seeds the pool; Rec fills workResult from its last
 * slot backward, taking each value out of the pool while recursing and putting it back afterwards.
 */
using System;

namespace Phx.Components.Infrastructure.Algorithms.Combinatorics
{
    /// <summary>
    /// The order of the resulting combination matters!!
    /// example: { 0, 1} is different from {1,0} etc.
    /// </summary>
    public static class NChoosKOrderMatters
    {
        public static int[][] AllPossibleCombinations(int n, int k)
        {
            if (n <= 0 || k <= 0)
                return null;

            int[] set = new int[n];
            int[] workResult = new int[k];

            for (int i = 0; i < n; i++)
                set[i] = i;

            // Row count is n!/(n-k)!, e.g. n = 3, k = 2 gives 3 * 2 = 6; if k exceeds n, one
            // factor is zero and the result is empty.
            int possibleCombinations = 1;
            for (int i = 0; i < k; i++)
                possibleCombinations *= (n - i);

            int[][] results = new int[possibleCombinations][];
            int resultIndex = 0;

            Rec(ref results, ref resultIndex, ref set, ref workResult, n, k);

            return results;
        }

        private static void Rec(ref int[][] results, ref int resultIndex, ref int[] remaining, ref int[] workResult, int n, int k)
        {
            for (int i = 0; i < n; i++)
            {
                int value = remaining[i];
                // Each depth fills slot k - 1, so n = 3, k = 2 yields {1,0}, {2,0}, {0,1} first.
                workResult[k - 1] = value;

                if (k > 1)
                {
                    for (int j = i; j < n - 1; j++)
                        remaining[j] = remaining[j + 1];

                    Rec(ref results, ref resultIndex, ref remaining, ref workResult, n - 1, k - 1);

                    // Undoing the shift restores the pool's order for the next i.
                    for (int j = n - 2; j >= i; j--)
                        remaining[j + 1] = remaining[j];

                    remaining[i] = value;
                }
                else
                {
                    results[resultIndex] = new int[workResult.Length];
                    Array.Copy(workResult, results[resultIndex], workResult.Length);
                    resultIndex++;
                }
            }
        }
    }
}
