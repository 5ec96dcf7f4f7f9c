using System;

namespace Phx.Components.Infrastructure.Algorithms.Combinatorics
{
    public class NChoosK
    {
        #region Public functions

        /// <summary>
        /// This function calculates all possible combinations
        /// ATTENTION: the inverse order is not calculated (n1,n2 != n2,n1)
        /// </summary>
        /// <param name="n"></param>
        /// <param name="k"></param>
        /// <returns></returns>
        public static int[][] AllPossibleCombinations(int n, int k)
        {
            // Non-positive n or k, or k > n, returns null instead of an empty array.
            if (n <= 0 || k <= 0)
                return null;
            if (k > n)
                return null;

            // Computes n choose k step by step as C(n, i + 1) = C(n, i) * (n - i) / (i + 1), e.g. n = 5, k = 2 gives 10 rows.
            int possibleCombinations = 1;
            for (int i = 0; i < k; i++)
                possibleCombinations = (int)((long)possibleCombinations * (n - i) / (i + 1));

            int[][] result = new int[possibleCombinations][];
            int index = 0;
            int[] workResult = new int[k];
            Rec(n, k, k, 0, ref workResult, ref index, result);

            return result;
        }
        /// <summary>
        /// k0 is the number of positions still open; n0 is the smallest allowed value, so every row
        /// is strictly ascending and no set appears twice.
        /// </summary>
        private static void Rec(int n, int k, int k0, int n0, ref int[] workresult, ref int resultindex, int[][] results)
        {
            if (k0 == 1)
            {
                for (int i = n0; i < n; i++)
                {
                    workresult[k - k0] = i;
                    // workresult is reused at every step, so each finished row must be copied out.
                    results[resultindex] = new int[workresult.Length];
                    Array.Copy(workresult, results[resultindex], workresult.Length);
                    resultindex++;
                }
            }
            else
            {
                for (int i = n0; i < n; i++)
                {
                    workresult[k - k0] = i;
                    Rec(n, k, k0 - 1, i + 1, ref workresult, ref resultindex, results);
                }
            }
        }

        #endregion
    }
}
