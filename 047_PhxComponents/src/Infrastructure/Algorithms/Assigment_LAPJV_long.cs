using System;

namespace Phx.Components.Infrastructure.Algorithms
{
    /// <summary>
    /// Linear assignment problem (Jonker-Volgenant style, shortest augmenting paths with row and
    /// column potentials) over a square matrix of long costs: every row is assigned to exactly one
    /// column so that the sum of the chosen costs is minimal. The yarn area identification
    /// (UiYarnAreaCore.CalculateDistanceToOtherArea) pads its cost matrix to a square.
    /// </summary>
    internal static class Assigment_LAPJV_long
    {
        /// <summary>
        /// Solves the assignment for <paramref name="cost"/> (n x n). Returns the minimal total
        /// cost; <paramref name="rowsol"/>[i] is the column assigned to row i and
        /// <paramref name="colsol"/>[j] the row assigned to column j.
        /// </summary>
        internal static long Solve(long[,] cost, out int[] rowsol, out int[] colsol)
        {
            int n = cost.GetLength(0);
            if (cost.GetLength(1) != n)
                throw new ArgumentException("The cost matrix must be square.", nameof(cost));

            rowsol = new int[n];
            colsol = new int[n];
            if (n == 0)
                return 0;

            const long inf = long.MaxValue / 4;
            // 1-based working arrays; index 0 is the virtual start column of each augmentation.
            long[] u = new long[n + 1];
            long[] v = new long[n + 1];
            int[] rowOfCol = new int[n + 1];
            int[] way = new int[n + 1];

            for (int i = 1; i <= n; i++)
            {
                rowOfCol[0] = i;
                int j0 = 0;
                long[] minv = new long[n + 1];
                bool[] used = new bool[n + 1];
                for (int j = 0; j <= n; j++)
                    minv[j] = inf;

                do
                {
                    used[j0] = true;
                    int i0 = rowOfCol[j0];
                    long delta = inf;
                    int j1 = 0;
                    for (int j = 1; j <= n; j++)
                    {
                        if (used[j])
                            continue;
                        long cur = cost[i0 - 1, j - 1] - u[i0] - v[j];
                        if (cur < minv[j])
                        {
                            minv[j] = cur;
                            way[j] = j0;
                        }
                        if (minv[j] < delta)
                        {
                            delta = minv[j];
                            j1 = j;
                        }
                    }
                    for (int j = 0; j <= n; j++)
                    {
                        if (used[j])
                        {
                            u[rowOfCol[j]] += delta;
                            v[j] -= delta;
                        }
                        else
                        {
                            minv[j] -= delta;
                        }
                    }
                    j0 = j1;
                } while (rowOfCol[j0] != 0);

                // Flip the assignments along the augmenting path back to the start column.
                do
                {
                    int j1 = way[j0];
                    rowOfCol[j0] = rowOfCol[j1];
                    j0 = j1;
                } while (j0 != 0);
            }

            long total = 0;
            for (int j = 1; j <= n; j++)
            {
                int row = rowOfCol[j] - 1;
                colsol[j - 1] = row;
                rowsol[row] = j - 1;
                total += cost[row, j - 1];
            }
            return total;
        }
    }
}
