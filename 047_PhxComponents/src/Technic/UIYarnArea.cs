/*
 * Builds, for one yarn area, a centroid and a yarn carrier index from its spans, and a
 * distance-and-angle signature that lets two areas be compared. SetSpans stores the spans and
 * computes the length-weighted centroid (cgX, cgY). CalculateRelationToAllOtherAreas reads that
 * centroid, so SetSpans must run first. GetYarnCarrierIndexFromDesignColorOfOriginalSpan sets
 * ycIndex from the first nonzero design key, resolving multisystem and plating keys through member
 * colors. CalculateDistanceToOtherArea compares two signatures color by color, using an optimal
 * assignment, and sums the costs.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using System;
using System.Collections.Generic;
using System.Reflection.Emit;
using System.Runtime.Loader;

namespace Phx.Components.Technic
{
    class UIYarnArea : UiYarnAreaCore
    {
        /// <summary>
        /// Stays null from the constructor until SetSpans stores the area's spans.
        /// </summary>
        internal LinkedYarnSegmentSpan.PerColorData[] spanColors;



        public override string ToString()
        {
            return "Color:" + DesignColor.ToString() + " YC:" + ycIndex.ToString();
        }



        /// <summary>
        /// ycIndex starts at -1 and keeps that value until
        /// GetYarnCarrierIndexFromDesignColorOfOriginalSpan resolves it.
        /// </summary>
        internal UIYarnArea(int color, int yarnAreaIndex)
        {
            DesignColor = color;
            YarnAreaIndex = yarnAreaIndex;
            
            spanColors = null;

            ycIndex = -1;
        }
        internal void SetSpans(LinkedYarnSegmentSpan.PerColorData[] spanColors)
        {
            this.spanColors = spanColors;

            // Calculate center of gravity
            cgX = 0;
            // The centroid is an average weighted by the number of cells in each span, so long
            // spans pull it more than short ones.
            cgY = 0;
            int totalLength = 0;
            for (int i = 0; i < this.spanColors.Length; i++)
            {
                LinkedYarnSegmentSpan.PerColorData spanPerColor = this.spanColors[i];
                // Columns are stored doubled, and integer division halves them; e.g. LeftColTimes2
                // 4 and RightColTimes2 9 give 9/2 - 4/2 + 1 = 3 cells.
                int spanCellCount = spanPerColor.LinkedParentSpan.RightColTimes2 / 2 - spanPerColor.LinkedParentSpan.LeftColTimes2 / 2 + 1;
                totalLength += spanCellCount;
                // The span's midpoint column, times its cell count, is computed in int arithmetic
                // before it is added to the double; e.g. 3 * (4 + 9) / 4 = 39 / 4 = 9, not 9.75.
                cgX += spanCellCount * (spanPerColor.LinkedParentSpan.LeftColTimes2 + spanPerColor.LinkedParentSpan.RightColTimes2) / 4;
                cgY += spanCellCount * spanPerColor.LinkedParentSpan.RowNumber;
            }
            // With a single 3-cell span at row 5 and the sum 9 above, this gives cgX 3 and cgY 5.
            cgX /= totalLength;
            cgY /= totalLength;
        }



        /// <summary>
        /// Takes the key from the first span whose ycKeyFromYcState is nonzero; if every span has
        /// 0, the key stays 0 and goes through the switch as such.
        /// </summary>
        internal void GetYarnCarrierIndexFromDesignColorOfOriginalSpan(SpansOfOrder spansOfOrderYcState, Dictionary<Key16, Key16> YcForTechnicColor)
        {
            ushort designColor = 0;
            foreach (LinkedYarnSegmentSpan.PerColorData spanColor in spanColors)
            {
                designColor = spanColor.LinkedParentSpan.designNotChangedSinceTheLastRecolor.ycKeyFromYcState;
                if (designColor != 0) break;
            }

            TableColorTypes colorType = ((Key16)designColor).GetTableColorType();
            switch (colorType)
            {
                // For these types, and for TechnicColor below, the key itself becomes ycIndex.
                case TableColorTypes.None:
                case TableColorTypes.YarnColor:
                case TableColorTypes.YarnCarrierColor:
                case TableColorTypes.MagazinColor:
                case TableColorTypes.PlatingColor:
                case TableColorTypes.MultiSystemColor:
                case TableColorTypes.SpecialColor:
                case TableColorTypes.JacquardColor:
                case TableColorTypes.DefinitionColor:
                case TableColorTypes.PlaceHolderColor:
                    ycIndex = designColor;
                    break;

                case TableColorTypes.TechnicColor:
                    ycIndex = designColor;
                    break;

                case TableColorTypes.MultiSystemYcColor:
                    // Only the first span's expanded color picks the member; its multisystem index
                    // selects the member color, and its plating index then selects a submember.
                    int ingoingColormultisystem = spanColors[0].ExpandedColor.MultisystemIndex;
                    ColorEntry mscolorentry = spansOfOrderYcState.ColorFactoryOfDesignColors.GetExistingColor(designColor);
                    // A multisystem index outside the member array gives ycIndex -1.
                    if (ingoingColormultisystem >= 0 && ingoingColormultisystem < mscolorentry.MemberColors.Length)
                    {
                        ColorEntry mscolorentryMemberCv = mscolorentry.MemberColors[ingoingColormultisystem];
                        int ingoingColorplating = spanColors[0].ExpandedColor.PlatingIndex;
                        if (ingoingColorplating >= mscolorentryMemberCv.MemberColors.Length)
                        {
                            ycIndex = -1;
                        }
                        else if (ingoingColorplating >= 0)
                        {
                            // An index past the end of MemberColors gives ycIndex -1 above.
                            ycIndex = mscolorentryMemberCv.MemberColors[ingoingColorplating].ColorIndexWithoutSubcolor;
                        }
                        else
                        {
                            // A negative plating index means no plating, so the multisystem
                            // member's own index is used.
                            ycIndex = mscolorentryMemberCv.ColorIndexWithoutSubcolor;
                        }
                    }
                    else
                    {
                        ycIndex = -1;
                    }
                    break;

                case TableColorTypes.PlatingYcColor:
                    // Here the plating index selects the member directly; negative or too large
                    // gives -1.
                    int ingoingColorplatingP = spanColors[0].ExpandedColor.PlatingIndex;
                    ColorEntry PlcolorentryP = spansOfOrderYcState.ColorFactoryOfDesignColors.GetExistingColor(designColor);
                    if (ingoingColorplatingP >= 0 && ingoingColorplatingP < PlcolorentryP.MemberColors.Length)
                    {
                        ColorEntry PlcolorentryMemberCvP = PlcolorentryP.MemberColors[ingoingColorplatingP];
                        ycIndex = PlcolorentryMemberCvP.ColorIndexWithoutSubcolor;
                    }
                    else
                    {
                        ycIndex = -1;
                    }
                    break;
            }
        }
    }




    /// <summary>
    /// Holds an area's centroid and its geometric relation to the other areas of the same design
    /// color.
    /// </summary>
    class UiYarnAreaCore
    {
        internal int YarnAreaIndex;
        internal int DesignColor;
        internal double cgX;
        internal double cgY;
        internal int ycIndex;
        /// <summary>
        /// Keyed by design color; each array is parallel to the area array that was passed in for
        /// that color.
        /// </summary>
        internal Dictionary<int, DistAndAngle[]> distsAndAnglesByColor;
        internal struct DistAndAngle
        {
            internal double dist;
            internal double angle;
        }
        /// <summary>
        /// Only entries whose color equals DesignColor are stored; a second entry with the same
        /// color makes Dictionary.Add throw. An area that appears in its own array gets dist 0 and
        /// angle Atan2(0, 0) = 0.
        /// </summary>
        internal void CalculateRelationToAllOtherAreas((int, UiYarnAreaCore[])[] positionsByColor)
        {
            distsAndAnglesByColor = new Dictionary<int, DistAndAngle[]>();

            // The source centroid is truncated to int, but the target centroids keep their
            // fractions.
            int fromX = (int)cgX;
            int fromY = (int)cgY;

            for (int m = 0; m < positionsByColor.Length; m++)
            {
                int color = positionsByColor[m].Item1;
                if (DesignColor == color)
                {
                    UiYarnAreaCore[] areasDescriptors = positionsByColor[m].Item2;

                    DistAndAngle[] distsAndAnglesFromThisToOther = new DistAndAngle[areasDescriptors.Length];
                    for (int i = 0; i < distsAndAnglesFromThisToOther.Length; i++)
                    {
                        double toX = areasDescriptors[i].cgX;
                        double toY = areasDescriptors[i].cgY;
                        double relDx = fromX - toX;
                        double relDy = fromY - toY;

                        distsAndAnglesFromThisToOther[i].dist = Math.Sqrt(relDx * relDx + relDy * relDy);
                        // Atan2 gives the direction from the other area to this one, in the range
                        // -π to π.
                        distsAndAnglesFromThisToOther[i].angle = Math.Atan2(relDy, relDx);
                    }

                    distsAndAnglesByColor.Add(color, distsAndAnglesFromThisToOther);
                }
            }
        }
        /// <summary>
        /// Returns long.MaxValue if either signature is null; colors present in only one signature
        /// add nothing.
        /// </summary>
        internal static long CalculateDistanceToOtherArea(Dictionary<int, DistAndAngle[]> da1_in, Dictionary<int, DistAndAngle[]> da2_in)
        {
            if (da1_in == null || da2_in == null) return long.MaxValue;

            long sumDist = 0;

            foreach (KeyValuePair<int, DistAndAngle[]> a1p in da1_in)
            {
                int com_col = a1p.Key;
                DistAndAngle[] com_col_da1 = a1p.Value;
                if (da2_in.ContainsKey(com_col))
                {
                    DistAndAngle[] com_col_da2 = da2_in[com_col];

                    int menge = Math.Max(com_col_da1.Length, com_col_da2.Length);
                    // The matrix is square; when the arrays differ in length, the extra rows or
                    // columns stay 0, so unmatched areas cost nothing.
                    long[,] cost = new long[menge, menge];

                    for (int i = 0; i < com_col_da1.Length; i++)
                    {
                        for (int j = 0; j < com_col_da2.Length; j++)
                        {
                            cost[i, j] = UiYarnAreaCore.Distance(com_col_da1[i], com_col_da2[j]);
                        }
                    }
                    int[] joka, jovk;
                    // Only the total cost of the optimal one-to-one matching is used; the
                    // assignment arrays are discarded.
                    long red_sumDist = Phx.Components.Infrastructure.Algorithms.Assigment_LAPJV_long.Solve(cost, out joka, out jovk);
                    sumDist += red_sumDist;
                }
            }

            return sumDist;
        }
        /// <summary>
        /// Each part is scaled to 0..100, so the result lies in 0..200; e.g. dists 10 and 5 give
        /// 0.5 → 50, and angles π-0.1 and -π+0.1 give 0.2/π → 6.37, so the result truncates to 56.
        /// </summary>
        private static long Distance(DistAndAngle da1, DistAndAngle da2)
        {
            double distdiff = 0;
            double maxdist = Math.Max(da1.dist, da2.dist);
            if (da1.dist > da2.dist) distdiff = da1.dist - da2.dist; else if (da2.dist > da1.dist) distdiff = da2.dist - da1.dist;
            if (maxdist > 0)
            {
                distdiff = (distdiff) / maxdist;
            }
            double angdiff = 0;
            if (da1.angle > da2.angle) angdiff = da1.angle - da2.angle; else if (da2.angle > da1.angle) angdiff = da2.angle - da1.angle;
            // Wraps the angle gap to at most π, so directions just either side of ±π count as
            // close.
            if (angdiff > Math.PI)
            {
                angdiff = Math.PI * 2 - angdiff;
            }
            angdiff = angdiff / Math.PI;
            return (long)(distdiff * 100 + angdiff * 100);
        }
    }
}
