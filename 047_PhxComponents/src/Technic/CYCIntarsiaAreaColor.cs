using System;

namespace Phx.Components.Technic
{
    /// <summary>
    /// this colors are yc independent but channel depencent //
    /// </summary>
    internal class CYCIntarsiaAreaColor
    {
        public int colorIndex;
        public int minColInArea;
        public int maxColInArea;

        /// <summary>
        /// Mask of Yc indices that have to be processed previously when knitting to the left
        /// </summary>
        public UInt64 maskOfColorsThatHaveToBeProcessedBeforeThisColorWhenKnittingLeft;


        /// <summary>
        /// Mask of Yc indices that have to be processed previously when knitting to the right
        /// </summary>
        public UInt64 maskOfColorsThatHaveToBeProcessedBeforeThisColorWhenKnittingRight;
        public CYCIntarsiaAreaColor(
            int colorIndex,
            int minColInArea,
            int maxColInArea)
        {
            this.colorIndex = colorIndex;
            this.minColInArea = minColInArea;
            this.maxColInArea = maxColInArea;
        }
        public override string ToString()
        {
            return "ColorIndex:" + colorIndex.ToString() +
             " Yc:" + (65 + colorIndex).ToString() + " " +
             IndexToYcString(colorIndex) + //zum testen...
             " left >>: " + MaskOfIndicesToYcsString(maskOfColorsThatHaveToBeProcessedBeforeThisColorWhenKnittingLeft) +
             " right >>: " + MaskOfIndicesToYcsString(maskOfColorsThatHaveToBeProcessedBeforeThisColorWhenKnittingRight);

        }

        public string ToYcString()
        {
            return IndexToYcString(this.colorIndex);
        }

        public static string MaskOfIndicesToYcsString(UInt64 mask)
        {
            string str = string.Empty;
            for (int i = 0; i < 32; i++)
            {
                // 1u is a 32-bit value and C# masks the shift count to 5 bits, so only bits 0..31
                // of the 64-bit mask are ever tested.
                if ((mask & (1u << i)) != 0)
                {
                    if (str != string.Empty)
                        str += ", ";
                    str += IndexToYcString(i);
                }
            }
            return str;
        }
        private static string IndexToYcString(int ycColorMinus65)
        {
            string[] carriageDesignators = new string[4] { "LL", "L", "R", "RR" };
            // Four carriers share each number. Index 0 gives "1LL", 5 gives "2L" and 7 gives
            // "2RR". A negative index would make the array index negative and throw.
            int arrNr = ycColorMinus65 / 4 + 1;
            int yarerNrInArr = ycColorMinus65 % 4;
            string arrdesignation = arrNr.ToString() + carriageDesignators[yarerNrInArr];
            return arrdesignation;
        }
    }
}
