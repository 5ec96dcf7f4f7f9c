using System;

namespace Phx.Components.Technic
{
    /// <summary>
    /// During computing the CycRowList, the yarn carriers do not exists.
    /// In a second step, the colors are resolved together with the YCs that are responsible for the colors.
    /// The resulting CYCIntarsiaArea are stored as rowAttributs in the rowlist and yc are combined together or not...
    /// </summary>
    internal class CYCIntarsiaArea
    {
        public enum IntarsiaAreaKind
        {
            generalIntarsia,
            diamond,
            argylle
        }
        /// <summary>
        /// The mask is printed as hexadecimal in ToString together with the row range, for example
        /// "5:3..10".
        /// </summary>
        public int startVisualRow; //also first row row (row on which it starts....)
        public int endVisualRow;
        public UInt64 ycColorMask;
        public CYCIntarsiaAreaColor[] colors;

        /// <summary>
        /// For each channel, z.b. 0 if the ordered list of colors that are used when knitting...
        /// With this list we can find the neighbours of a color in the area of plated rows.....
        /// </summary>
        public int[][] leftToRightOrderedColors;


        public IntarsiaAreaKind kind;

        /// <summary>
        /// The YcIndex -65 of color in, there is no 2 colors on the same channel in an intarsia sequence...
        /// </summary>
        public int[] indexOfColor;
        int[,] minDistbetweenColors;
        int[,] maxDistbetweenColors;

        public CYCIntarsiaArea(
            int startVisualRow,
            int endVisualRow,
            UInt64 ycColorMask,
            CYCIntarsiaAreaColor[] colors,
            int[] indexOfColor,
            int[][] leftToRightOrderedColors,
            int[,] minDistbetweenColors,
            int[,] maxDistbetweenColors)
        {
            this.startVisualRow = startVisualRow;
            this.endVisualRow = endVisualRow;
            this.ycColorMask = ycColorMask;
            this.colors = colors;
            this.indexOfColor = indexOfColor;
            this.leftToRightOrderedColors = leftToRightOrderedColors;
            this.kind = IntarsiaAreaKind.generalIntarsia;
            this.minDistbetweenColors = minDistbetweenColors;
            this.maxDistbetweenColors = maxDistbetweenColors;
        }

        public int GetMinDistBetweenYarnCarriers(int ycIndexMinus65_1, int ycIndexMinus65_2)
        {
            int y1;
            int y2;
            // Indices are ordered so the larger one comes first, so only the lower triangle of the
            // distance table is read and the argument order does not matter.
            if (ycIndexMinus65_1 > ycIndexMinus65_2)
            {
                y1 = ycIndexMinus65_1;
                y2 = ycIndexMinus65_2;
            }
            else
            {
                y1 = ycIndexMinus65_2;
                y2 = ycIndexMinus65_1;
            }

            var retVal = minDistbetweenColors[y1, y2];
            var maxRetVal = maxDistbetweenColors[y1, y2];

            return retVal;
        }

        public override string ToString()
        {
            return
                ycColorMask.ToString("X") + ":" +
                startVisualRow.ToString() + ".." + endVisualRow.ToString();
        }
    }
}
