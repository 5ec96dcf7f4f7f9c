/*
 * Holds one grasper's needle position, its index in the source array, two converted cell positions
 * and a bounding position; only the bounding position can change after construction.
 */
using System.Windows;

namespace Phx.Components.UI.RasterViews.ViewModels.Models
{
    public class GrasperModel
    {
        /// <summary>
        /// The bottom-left position is the third parameter and the mid-cell position the fourth;
        /// the bounding position defaults to Undefined when omitted.
        /// </summary>
        public GrasperModel(
            Point sourceNeedlePosition,
            int index,
            Point convertedRasterPosToBottomLeftCellPos,
            Point convertedRasterPosToMidCellMidCellPos,
            GrasperBoundingPosition grasperBoundingPosition = GrasperBoundingPosition.Undefined)
        {
            this.SourceNeedlePosition =
                sourceNeedlePosition;
            this.IndexInSourceArray = index;
            this.MidCellPosition =
                convertedRasterPosToMidCellMidCellPos;
            this.BottomLeftCellPosition =
                convertedRasterPosToBottomLeftCellPos;
            this.GrasperBoundingPosition =
                grasperBoundingPosition;
        }

        public Point BottomLeftCellPosition { get; }

        public GrasperBoundingPosition GrasperBoundingPosition { get; set; }

        public int IndexInSourceArray { get; }

        public Point MidCellPosition { get; }

        public Point SourceNeedlePosition { get; }
    }
}
