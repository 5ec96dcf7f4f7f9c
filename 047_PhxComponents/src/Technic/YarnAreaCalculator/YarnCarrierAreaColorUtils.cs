/*
 * Picks colors from a candidate list in order, skipping those already flagged as used, and hands
 * off to a fallback instance once the list runs out.
 */
using System.Linq;

namespace Phx.Components.Technic.YarnAreaCalculator
{
    internal class YarnCarrierAreaColorUtils
    {
        internal int NumColorsUsed;
        internal int CurrentIndex;
        internal int[] ColorList;
        internal bool[] ColorIsUsed;
        internal YarnCarrierAreaColorUtils FallBack;

        /// <summary>
        /// Each entry of colorList must be a valid index into colorIsUsed; the flags are copied, so
        /// later changes to the caller's array are not seen here.
        /// </summary>
        internal YarnCarrierAreaColorUtils(int[] colorList, bool[] colorIsUsed, YarnCarrierAreaColorUtils fallBack = null)
        {
            this.NumColorsUsed = 0;
            this.ColorList = colorList.ToArray();
            ColorIsUsed = new bool[ColorList.Length];
            for (int i = 0; i < ColorList.Length; i++)
            {
                ColorIsUsed[i] = colorIsUsed[ColorList[i]];
                if (ColorIsUsed[i])
                {
                    NumColorsUsed++;
                }
            }
            this.CurrentIndex = -1;
            this.FallBack = fallBack;
        }

        /// <summary>
        /// For list {4,7,9} with 7 used, calls return 4, then 9, then the fallback's color, or 9
        /// again when there is no fallback.
        /// </summary>
        internal int ReserveColor()
        {
            CurrentIndex++;
            while (CurrentIndex < ColorIsUsed.Length && ColorIsUsed[CurrentIndex])
            {
                CurrentIndex++;
            }
            NumColorsUsed++;
            if (CurrentIndex < ColorIsUsed.Length)
            {
                return ColorList[CurrentIndex];
            }
            else if (FallBack != null)
            {
                return FallBack.ReserveColor();
            }
            return ColorList[ColorList.Length - 1];
        }
    }
}
