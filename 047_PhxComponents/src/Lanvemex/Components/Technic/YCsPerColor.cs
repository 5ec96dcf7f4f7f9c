/*
 * Enumerates ways of pairing yarn-carrier colors with magazin colors within each design color,
 * then combines those choices across all design colors. Entries go into a per-design-color magazin
 * list or yc list, and Add picks the list by magazinActive. Each DesignColorData gets index tuples
 * from NChoosKOrderMatters. AllCombinations walks every design color's choices depth-first,
 * writing into one shared array indexed by magazin index and copying it at each leaf. Each result
 * row maps a magazin index to its paired yc index or -1; totals above 1024 return null.
 */
using Phx.Components.Infrastructure.Algorithms.Combinatorics;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Technic
{
    /// <summary>
    /// Class used to calculated all the possible permutation of the YC colors that can be substituted with each possible magazin colors of a single design color.
    /// In a set of permutations we do not take in to account the order of the YC elements only the actual elements 
    /// </summary>
    internal class YcsPerColor
    {
        /// <summary>
        /// The index field is used as a slot number: for a magazin it is a position in the
        /// combination array, and for a yc it is the value written there.
        /// </summary>
        internal struct ColorIndexPair
        {
            internal int ycOrMagazinColor;
            internal int index;
            internal ColorIndexPair(int ycOrMagazinColor, int index)
            {
                this.ycOrMagazinColor = ycOrMagazinColor;
                this.index = index;
            }

            public override string ToString()
            {
                return "(" + ycOrMagazinColor.ToString() + ", " + index.ToString() + ")";
            }
        }

        internal class DesignColorData
        {
            internal List<ColorIndexPair> magazin = new List<ColorIndexPair>();
            internal List<ColorIndexPair> yc = new List<ColorIndexPair>();

            /// <summary>
            /// Filled by CalculateAllCombinations, which must run before GetCombination reads it.
            /// </summary>
            int[][] combinations;

            public override string ToString()
            {
                string str = "";
                str += "magazin => (";

                string s = "";
                foreach (var item in this.magazin)
                {
                    str += s + item.ToString();
                    s = ", ";
                }
                str += "), yc => (";

                s = "";
                foreach (var item in this.yc)
                {
                    str += s + item.ToString();
                    s = ", ";
                }
                str += ")";

                return str;
            }

            internal int CalculateAllCombinations()
            {
                int magazinCount = this.magazin.Count;
                int ycCount = this.yc.Count;

                // Each tuple gives positions in the larger list, one for each element of the
                // smaller list, as GetCombination reads it.
                int maxCountOfColors = System.Math.Max(magazinCount, ycCount);
                int minCountOfColors = System.Math.Min(magazinCount, ycCount);
                combinations = NChoosKOrderMatters.AllPossibleCombinations(maxCountOfColors, minCountOfColors);

                // A null result counts as one choice, so it keeps the product in AllCombinations
                // from becoming zero.
                return combinations == null ? 1 : combinations.Length;
            }

            internal void GetCombination(int index, ref int[] combination)
            {
                int magazinCount = this.magazin.Count;
                int ycCount = this.yc.Count;

                // With no magazins, this design color writes nothing and its slots stay as they
                // were.
                if (magazinCount == 0)
                    return;

                // With no yc colors, every magazin of this design color is set to -1.
                if (ycCount == 0)
                {
                    for (int i = 0; i < magazinCount; i++)
                    {
                        combination[magazin[i].index] = -1;
                    }
                    return;
                }

                int[] singleCombination = combinations[index];

                if (magazinCount >= ycCount)
                {
                    // The array is shared between leaves, so surplus magazins are first reset to
                    // -1 to clear earlier choices. For magazin slots 130, 131, 132, yc indices 70,
                    // 71 and tuple [2, 0], the result is 132=70, 130=71, 131=-1.
                    if (magazinCount > ycCount)
                    {
                        for (int i = 0; i < magazinCount; i++)
                        {
                            combination[magazin[i].index] = -1;
                        }
                    }

                    for (int i = 0; i < singleCombination.Length; i++)
                    {
                        combination[magazin[singleCombination[i]].index] = yc[i].index;
                    }
                }
                else
                {
                    // With more yc colors than magazins, every magazin slot is overwritten, so no
                    // reset is needed.
                    for (int i = 0; i < singleCombination.Length; i++)
                    {
                        combination[magazin[i].index] = yc[singleCombination[i]].index;
                    }
                }
            }
        }

        private SortedDictionary<int, DesignColorData> ycsPerColor;
        /// <summary>
        /// Set by the caller to steer Add between the magazin and yc lists.
        /// </summary>
        internal bool magazinActive;
        /// <summary>
        /// Stays -1 until the first AddMagazin, which gives a zero-length combination array when no
        /// magazin is added.
        /// </summary>
        int highestMagazinColorIndex = -1;

        public override string ToString()
        {
            string str = "";

            foreach (var item in ycsPerColor)
            {
                var key = item.Key;
                str += key.ToString() + "=> (";
                str += item.Value.ToString();
                str += ")  \n";
            }
            return str;
        }

        internal YcsPerColor()
        {
            ycsPerColor = new SortedDictionary<int, DesignColorData>();
        }

        internal void AddMagazin(int designColor, int ycOrMagazinColor, int index)
        {
            if (!ycsPerColor.ContainsKey(designColor))
                ycsPerColor.Add(designColor, new DesignColorData());

            ColorIndexPair pair = new ColorIndexPair(ycOrMagazinColor, index);

            ycsPerColor[designColor].magazin.Add(pair);
            // The highest magazin slot sets the length of every result row.
            highestMagazinColorIndex = System.Math.Max(highestMagazinColorIndex, index);
        }

        internal void AddYc(int designColor, int ycOrMagazinColor, int index)
        {
            if (!ycsPerColor.ContainsKey(designColor))
                ycsPerColor.Add(designColor, new DesignColorData());

            ColorIndexPair pair = new ColorIndexPair(ycOrMagazinColor, index);          
            ycsPerColor[designColor].yc.Add(pair);
        }

        internal void Add(int designColor, int ycOrMagazinColor, int index)
        {
            if (magazinActive)
                AddMagazin(designColor, ycOrMagazinColor, index);
            else
                AddYc(designColor, ycOrMagazinColor, index);
        }

        internal int[][] AllCombinations()
        {
            DesignColorData[] designColors = ycsPerColor.Select(c => c.Value).ToArray();
            int count = designColors.Length;
            int[] allCombinationWidths = new int[count];

            // Multiplies the per-color counts in long and caps the product at 1025, so it cannot
            // overflow; widths 10, 20 and 6 give 200, then 1200 capped to 1025, so the method
            // returns null.
            int allCombinationPerDesignColorIndex = 1;
            for (int i = 0; i < count; i++)
            {
                allCombinationWidths[i] = designColors[i].CalculateAllCombinations();
                allCombinationPerDesignColorIndex = (int)System.Math.Min((long)allCombinationPerDesignColorIndex * allCombinationWidths[i], 1025L);
            }

            // Dont calculate more than 1024 since we are going to have to many colors that need solving
            if (allCombinationPerDesignColorIndex > 1024)
            {
                return null;
            }

            // Holds the current choice per design color, where -1 means no choice has been made
            // yet at that level.
            int[] colorDivisionIndex = new int[count];
            for (int i = 0; i < count; i++)
                colorDivisionIndex[i] = -1;

            int colorDivisionLevel = 0;
            // Slots not belonging to any added magazin stay 0 in every row.
            int [] combination = new int[highestMagazinColorIndex + 1];
            int[][] allCombinationPerDesignColor = new int[allCombinationPerDesignColorIndex][];

            int k = 0;

            // Works like an odometer. Each level advances its choice. An exhausted level resets to
            // -1 and steps back; otherwise the choice is applied and the walk records a leaf or
            // goes one level deeper. Widths [2, 3] give six rows in the order (0,0), (0,1), (0,2),
            // (1,0), (1,1), (1,2).
            while (colorDivisionLevel >= 0)
            {
                colorDivisionIndex[colorDivisionLevel]++;
                if (colorDivisionIndex[colorDivisionLevel] == allCombinationWidths[colorDivisionLevel])
                {
                    colorDivisionIndex[colorDivisionLevel] = -1;
                    colorDivisionLevel--;
                }
                else
                {
                    // Each design color writes only its own magazin slots, so the slots set by
                    // shallower levels survive while deeper levels change.
                    designColors[colorDivisionLevel].GetCombination(colorDivisionIndex[colorDivisionLevel], ref combination);
                    if (colorDivisionLevel == count - 1)
                    {
                        // Copies the array because the shared one is overwritten by later leaves;
                        // k ends equal to the product.
                        allCombinationPerDesignColor[k] = new int[highestMagazinColorIndex + 1];
                        System.Array.Copy(combination, allCombinationPerDesignColor[k], highestMagazinColorIndex+1);
                        k++;
                    }
                    else
                    {
                        colorDivisionLevel++;
                    }
                }
            }

            return allCombinationPerDesignColor;
        }
    }
}
