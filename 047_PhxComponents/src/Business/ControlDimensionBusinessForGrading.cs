/*
 * Recomputes the stitch length of grading control dimensions for each shape size. Three entry
 * points pick the scope: all items across all sizes, items starting on one shape's fabric piece
 * for that shape's size, or one item across its own size entries. Each of them passes every item
 * and size pair to the private per-size calculation. That calculation finds the size-specific
 * entry by shape size id, reads both grading points' absolute stitch positions for that size and
 * stores their distance along one axis.
 */
using System.Linq;
using Phx.Components.Business.Base;
using Phx.Components.Business.Grading;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.ControlDimensioning;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;

namespace Phx.Components.Business;

internal class ControlDimensionBusinessForGrading : ControlDimensionBusinessBase, IControlDimensionBusinessForGrading
{
    /// <summary>
    /// Downcasts the base shaping with as, so this is null when the base holds a different shaping
    /// type.
    /// </summary>
    public ShapingGrading Shaping => base.Shaping as ShapingGrading;

    internal ControlDimensionBusinessForGrading(ShapingGrading shaping) : base(shaping)
    {
    }

    public void CalculateAllControlDimensioning(IShapeCollectionViewModel shapeCollectionViewModel)
    {
        foreach (var itemVm in shapeCollectionViewModel.GradingDataViewModel.TableControlDimensioningViewModel.Items)
        {
            foreach (var shapeSizeVm in shapeCollectionViewModel.ShapeSizeCollection)
            {
                CalculateControlDimensioning(itemVm, shapeSizeVm);
            }
        }
    }

    internal void CalculateAllControlDimensioningForSingleShape(ISingleShapeDataViewModel singleShapeDataViewModel)
    {
        // Only the start grading point's fabric piece is compared, so an item is recalculated when
        // it starts on this piece, wherever its end point lies.
        foreach (ITableItemControlDimensioningViewModel itemVm in singleShapeDataViewModel.ShapeCollectionViewModel
                     .GradingDataViewModel.TableControlDimensioningViewModel.Items.Where(itm =>
                         itm.StartGradingPointViewModel.FabricPieceViewModel ==
                         singleShapeDataViewModel.FabricPieceViewModel))
        {
            CalculateControlDimensioning(itemVm, singleShapeDataViewModel.ShapeSizeDataViewModel);
        }
    }

    internal void CalculateControlDimensioningForAllSizes(
        ITableItemControlDimensioningViewModel tableItemControlDimensioningViewModel)
    {
        foreach (var shapeSpecificCdVm in tableItemControlDimensioningViewModel.SizeSpecificControlDimensioningCollection)
        {
            CalculateControlDimensioning(tableItemControlDimensioningViewModel,
                shapeSpecificCdVm.ShapeSizeDataViewModel);
        }
    }

    private void CalculateControlDimensioning(ITableItemControlDimensioningViewModel tableItemControlDimensioningViewModel,
        IShapeSizeDataViewModel shapeSizeDataViewModel)
    {
        var start = tableItemControlDimensioningViewModel.StartGradingPointViewModel;
        var end = tableItemControlDimensioningViewModel.EndGradingPointViewModel;
        var ccdVm = tableItemControlDimensioningViewModel.SizeSpecificControlDimensioningCollection.FirstOrDefault(
            ccd => ccd.ShapeSizeId.Equals(shapeSizeDataViewModel.Id));
        // When the item has no entry for this size id, the method returns without changing
        // anything.
        if (ccdVm != null)
        {
            var velocityShapeSizeDataViewModel = ccdVm.ShapeSizeDataViewModel;
            // Positions are resolved through the entry's own shape size view model, which is
            // matched to the argument only by id.
            var stitchStartPoint = start.GetRefPositionInfoBaseVm(velocityShapeSizeDataViewModel).DataItem.AbsolutePositionInStitches;
            var stitchEndPoint = end.GetRefPositionInfoBaseVm(velocityShapeSizeDataViewModel).DataItem.AbsolutePositionInStitches;

            int stitchLength;
            // Horizontal items measure the X distance and others the Y distance. Abs makes the
            // result independent of point order: start X 10 and end X 4 give 6 stitches.
            if (tableItemControlDimensioningViewModel.IsHorizontal)
            {
                stitchLength = System.Math.Abs(stitchEndPoint.X - stitchStartPoint.X);
            }
            else
            {
                stitchLength = System.Math.Abs(stitchEndPoint.Y - stitchStartPoint.Y);
            }

            ccdVm.SizeSpecificControlDimensioningData.LengthInStitches = stitchLength;
        }
    }
}
