/*
 * Recomputes line-shape control dimensions in both stitches and centimetres, and keeps their size
 * links current. Recalculation runs either for one table item, over every size-specific entry it
 * holds, or for all items whose start grading point lies on a given fabric piece. After a size
 * move, entries tied to the source size are re-pointed to the target size id. This applies to
 * items whose start point, resolved in the target size, belongs to the moved shape.
 */
using System;
using System.Linq;
using System.Windows;
using Phx.Components.Business.Base;
using Phx.Components.Business.LineShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.ControlDimensioning;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;

namespace Phx.Components.Business;

internal class ControlDimensionBusinessForLineShape : ControlDimensionBusinessBase, IControlDimensionBusinessForLineShape
{
    /// <summary>
    /// As in the grading variant, this is null when the base shaping is not a line-shape shaping.
    /// </summary>
    public ShapingLineShape Shaping => base.Shaping as ShapingLineShape;

    internal ControlDimensionBusinessForLineShape(ShapingLineShape shaping) : base(shaping)
    {
    }

    internal void CalculateAllControlDimensioningInFabricPiece(ITableItemFabricPieceViewModel fabricPieceViewModel)
    {
        foreach (ITableItemControlDimensioningViewModel itemVm in fabricPieceViewModel.ShapeCollectionViewModel
                     .GradingDataViewModel.TableControlDimensioningViewModel.Items.Where(itm =>
                         itm.StartGradingPointViewModel.FabricPieceViewModel == fabricPieceViewModel))
        {
            CalculateControlDimensioning(itemVm);
        }
    }

    internal void CalculateControlDimensioning(ITableItemControlDimensioningViewModel tableItemControlDimensioningViewModel)
    {
        var start = tableItemControlDimensioningViewModel.StartGradingPointViewModel;
        var end = tableItemControlDimensioningViewModel.EndGradingPointViewModel;
        
        foreach (var shapeSpecificCdVm in tableItemControlDimensioningViewModel.SizeSpecificControlDimensioningCollection)
        {
            var shapeSizeDataViewModel = shapeSpecificCdVm.ShapeSizeDataViewModel;
            // Both grading points are resolved for each entry's own shape size. Centimetre
            // positions come from the reference info and stitch positions from its data item.
            var centimetersStartPoint = start.GetRefPositionInfoBaseVm(shapeSizeDataViewModel).AbsolutePositionInCm;
            var centimetersEndPoint = end.GetRefPositionInfoBaseVm(shapeSizeDataViewModel).AbsolutePositionInCm;
            var stitchStartPoint = start.GetRefPositionInfoBaseVm(shapeSizeDataViewModel).DataItem.AbsolutePositionInStitches;
            var stitchEndPoint = end.GetRefPositionInfoBaseVm(shapeSizeDataViewModel).DataItem.AbsolutePositionInStitches;
            
            int stitchLength;
            double centimetersLength;
            // One axis is measured in both units, with Abs so that point order does not matter. A
            // vertical item with start Y 3.5 cm and end Y 1.0 cm stores 2.5 cm.
            if (tableItemControlDimensioningViewModel.IsHorizontal)
            {
                stitchLength = Math.Abs(stitchEndPoint.X - stitchStartPoint.X);
                centimetersLength = Math.Abs(centimetersEndPoint.X - centimetersStartPoint.X);
            }
            else
            {
                stitchLength = Math.Abs(stitchEndPoint.Y - stitchStartPoint.Y);
                centimetersLength = Math.Abs(centimetersEndPoint.Y - centimetersStartPoint.Y);
            }

            shapeSpecificCdVm.SizeSpecificControlDimensioningData.LengthInStitches = stitchLength;
            shapeSpecificCdVm.SizeSpecificControlDimensioningData.LengthInCm = centimetersLength;
        }
    }

    public void UpdateAfterSizeMove(ISingleShapeDataViewModel singleShapeDataViewModel,
        IShapeSizeDataViewModel sourceShapeSize, IShapeSizeDataViewModel targetShapeSize)
    {
        foreach (var itemVm in sourceShapeSize.ShapeCollectionViewModel.GradingDataViewModel.TableControlDimensioningViewModel.Items)
        {
            // The start point is resolved in the target size to decide whether the item belongs to
            // the moved shape.
            if (itemVm.StartGradingPointViewModel.GetRefPositionInfoBaseVm(targetShapeSize).SingleShapeDataViewModel ==
                singleShapeDataViewModel)
            {
                // ToList fixes the matching entries before any ShapeSizeId is reassigned, so the
                // filter is evaluated once over the original links.
                foreach (var velocityCdVm in itemVm.SizeSpecificControlDimensioningCollection.Where(itm => itm.ShapeSizeDataViewModel == sourceShapeSize).ToList())
                {
                    velocityCdVm.ShapeSizeId = targetShapeSize.Id;
                }
            }
        }
    }
}
