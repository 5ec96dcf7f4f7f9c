using System;
using System.Collections.Generic;
using System.Text;


namespace Phx.Components.Infrastructure.Algorithms.Differencer
{
    /// <summary>
    /// Diff algorithm
    /// </summary>
    public class LongestCommonSubsequence<T> where T : IEquatable<T>
    {
        /// <summary>
        /// The comparer decides which pairs count as matching; Equals later splits those matches
        /// into Keep and ChangeTo.
        /// </summary>
        private IList<T> x, y;              //!< Sequenzen, die unter-sucht werden
        private int[,] c;                   //!< Matrix, enthaelt LCS-Werte
        private int m, n;                   //!< Laenge der Sequenzen
        private Func<T,T,bool> comparer;    //!< method for compare Values;

        #region Constructors

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="x">old sequence</param>
        /// <param name="y">new sequence</param>
        /// <param name="comparer">method for compare values</param>
        public LongestCommonSubsequence(IList<T> x, IList<T> y, Func<T,T,bool> comparer)
        {
            this.x = x;
            this.y = y;
            this.m = x.Count;
            this.n = y.Count;
            // One extra row and column hold the empty-prefix base case, so c[i, j] is the LCS
            // length of x[0..i) and y[0..j).
            this.c = new int[m + 1, n + 1];
            this.comparer = comparer;
            // Die Berechnung startet durch Aufruf von LCS
            LCS();
        }

        #endregion

        /// <summary>
        /// berechnet die Matrix c und gibt den LCS-Wert zurueck
        /// </summary>
        private int LCS()
        {
            int i, j;
            // Row 0 and column 0 stay zero: a prefix of length zero shares nothing with anything.
            for (i = 0; i <= m; c[i, 0] = 0, i++) ;   // Matrix initialisieren
            for (j = 0; j <= n; c[0, j] = 0, j++) ;

            for (i = 1; i <= m; i++)
            {
                for (j = 1; j <= n; j++)
                {
                    // Indices are shifted by one because row and column 0 belong to the empty
                    // prefixes.
                    if (comparer.Invoke(x[i-1], y[j-1]))
                    {
                        c[i, j] = c[i - 1, j - 1] + 1;
                    }
                    else
                    {
                        // On a tie the left cell c[i, j - 1] wins; findDiff uses the same >= rule,
                        // so the trace follows the matrix it was built from.
                        c[i, j] = Math.Max (c[i, j - 1], c[i - 1, j]);
                    }
                }
            }
            // Example: "ABC" against "AC" gives c[3, 2] = 2.
            return c[m, n];
        }

        /// <summary>
        /// returns the list of difference traces
        /// </summary>
        public override string ToString()
        {
            // Each entry goes on its own line ending in "\n", including the last one.
            List < ModificationDescription <T>> result = GetModifications();
            StringBuilder sb = new StringBuilder();
            foreach (ModificationDescription <T> mod in result)
            {
                sb.Append(mod.ToString());
                sb.Append("\n");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Liste mit den Spuren zurueck
        /// </summary>
        public List < ModificationDescription <T>> GetModifications()
        {
            List < ModificationDescription <T>> result = new List < ModificationDescription <T> >();
            // The walk starts at the bottom-right cell; the recursion appends on the way back up,
            // so entries come out in forward sequence order.
            findDiff(m, n, ref result);
            return result;
        }

        /// <summary>
        /// Rekursiver Algorithmus zur Ermittlung der Differenzen. Rekursiver Ansatz wurde gewaehlt, da es hier einfacher ist, das Ergebnis in umgekehrter Reihenfolge abzuarbeiten:
        /// !!Note!! This Algorithm is slow because it has to go deep down first and than back up.
        /// </summary>
        private void findDiff(int i, int j, ref List < ModificationDescription <T>> result)
        {
            // A pair accepted by the comparer is consumed diagonally before any insert or remove
            // is considered at this cell.
            if (i > 0 && j > 0 && (comparer.Invoke(x[i - 1], y[j - 1])))
            {
                findDiff(i - 1, j - 1, ref result);
                // The comparer may accept values that are not Equal; those pairs are reported as
                // ChangeTo with the new value.
                if (x[i - 1].Equals(y[j - 1]))
                {
                    result.Add(new ModificationDescription <T> (ModificationDescription <T>.KindOfModification.Keep, x[i - 1]));
                }
                else
                {
                    result.Add(new ModificationDescription <T> (ModificationDescription <T>.KindOfModification.ChangeTo, y[j - 1]));
                }
            }
            else if (j > 0 && (i == 0 || c[i, j - 1] >= c[i - 1, j]))
            {
                findDiff(i, j - 1, ref result);
                result.Add(new ModificationDescription <T> (ModificationDescription <T>.KindOfModification.Insert, y[j - 1]));
            }
            else if (i > 0 && (j == 0 || c[i, j - 1] < c[i - 1, j]))
            {
                findDiff(i - 1, j, ref result);
                result.Add(new ModificationDescription <T> (ModificationDescription <T>.KindOfModification.Remove, x[i - 1]));
            }
        }

        /// <summary>
        /// rekursiver Algorithmus zur Ermittlung der Differenzen
        /// </summary>
        /// <param name="i">Index der ersten Sequenz</param>
        /// <param name="j">Index der zweiten Sequenz</param>
        private void printDiff(int i, int j)
        {
            // Walks the same path as findDiff but records nothing.
            if (i > 0 && j > 0 && (comparer.Invoke(x[i - 1], y[j - 1])))
            {
                printDiff(i - 1, j - 1);
            }
            else if (j > 0 && (i == 0 || c[i, j - 1] >= c[i - 1, j]))
            {
                printDiff(i, j - 1);
            }
            else if( i > 0 && (j == 0 || c[i, j - 1] < c[i - 1, j]))
            {
                printDiff(i -1, j);
            }
        }
    }
}
