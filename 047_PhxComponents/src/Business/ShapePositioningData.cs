using System;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Business
{
    /// <summary>
    /// One cell of the Kw form piece grid (written: no file held it): up to two shapes placed in it,
    /// each on a layer or folded, and the key of the form piece already in the pattern for the
    /// cell (empty for a new one).
    /// </summary>
    public class ShapePositioningData
    {
        /// <summary>
        /// A shape of the cell with its layer; a folded shape or one without its own layer lies on
        /// both layers (L0L1).
        /// </summary>
        public class ShapeInfoElementaryCell
        {
            public ISingleShapeData SingleShape;

            public KwLayer LayerToPlaceSingleShape = KwLayer.L0L1;

            /// <summary>null: not folded; true: the left side is folded; false: the right side.</summary>
            public bool? FoldForLeftSideSingleShape;
        }

        /// <summary>The two shapes of the cell (index 0 and 1); a cell holds at most two.</summary>
        public readonly ShapeInfoElementaryCell[] AllShapeInfoElementaryCell = { new ShapeInfoElementaryCell(), new ShapeInfoElementaryCell() };

        public Key16 KeyOfAnExistingformPiece;

        public bool ContainsShape() => AllShapeInfoElementaryCell.Any(cell => cell.SingleShape != null);

        /// <summary>
        /// The widest shape of the cell in stitches; a folded shape takes half its width.
        /// </summary>
        public int GetWidthInStitches()
            => AllShapeInfoElementaryCell.Where(cell => cell.SingleShape != null)
                .Select(cell =>
                {
                    int width = cell.SingleShape.XValueToStitches(cell.SingleShape.Width);
                    return cell.FoldForLeftSideSingleShape != null ? (width + 1) / 2 : width;
                })
                .DefaultIfEmpty(0).Max();

        /// <summary>
        /// The highest shape of the cell in stitches.
        /// </summary>
        public int GetHeightInStitches()
            => AllShapeInfoElementaryCell.Where(cell => cell.SingleShape != null)
                .Select(cell => cell.SingleShape.YValueToStitches(cell.SingleShape.Height))
                .DefaultIfEmpty(0).Max();
    }
}
