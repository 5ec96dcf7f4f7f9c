/*
 * Records the bounding corners of a form piece, its per-row ranges, key and pattern element, and
 * derives the other two corners and the bounding width and height from the stored pair.
 */
using System.Collections.Generic;
using Phx.Components.Data.PatternData.KnittingElements;

namespace Phx.Components.Data.PatternData
{
    public class FormPiecePositionInfo
    {
        public Position<int> LeftBottomPos;
        public Position<int> RightTopPos;
        public Dictionary<int, Range<int>> RowRanges;
        public FormPiecePositionInfo()
        {
            // Data counts as error-free until something sets the flag to false.
            this.IsFormPieceDataWithoutError = true;
        }

        public bool IsFormPieceDataWithoutError { get; set; }
        public Key16 FormPieceKey { get; set; }
        /// <summary>
        /// For left-bottom (2,1) and right-top (8,5) this gives left-top (2,5) and right-bottom
        /// (8,1).
        /// </summary>
        public Position<int> LeftTopPos { get => new Position<int>(LeftBottomPos.X, RightTopPos.Y); }
        public Position<int> RightBottomPos { get => new Position<int>(RightTopPos.X, LeftBottomPos.Y); }

        public IPatternElementData PatternElementData { get; set; } 
        /// <summary>
        /// For the same corners the height is 5 - 1 = 4 and the width 8 - 2 = 6; either is negative
        /// if RightTopPos lies left of or below LeftBottomPos.
        /// </summary>
        public int GetHeightSurroundingRect()
        {
            return (RightTopPos.Y - LeftBottomPos.Y);
        }
        public int GetWidthSurroundingRect()
        {
            return (RightTopPos.X - LeftBottomPos.X);
        }

    }
}
