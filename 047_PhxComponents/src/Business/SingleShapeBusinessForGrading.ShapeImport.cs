using System;
using System.Linq;
using System.Windows;
using Phx.Components.Business.Grading;
using Phx.Components.Business.Localizing;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;

namespace Phx.Components.Business;

/// <summary>
/// business class for single shape data
/// </summary>
internal partial class SingleShapeBusinessForGrading : SingleShapeBusinessBase, ISingleShapeBusinessForGrading
{
    /// <summary>
    /// Imports the single shape.
    /// </summary>
    /// <param name="sourceSingleShape">The source single shape.</param>
    /// <param name="targetShapeData">The target shape data.</param>
    /// <returns></returns>
    internal Key16 ImportSingleShape(ISingleShapeData sourceSingleShape, IShapeCollection targetShapeData)
    {
        //assign a new id if the grada already contains a shape with this id
        if (targetShapeData.GetSingleShapesOfAllGroups().Any(a => a.Id.Equals(sourceSingleShape.Id)))
        {
            // The source object itself is changed, so the caller sees the new id afterwards.
            sourceSingleShape.ChangeIdentity();
        }

        ILocalizer localizer = DependencyInjectionFactory.GetInstance<ILocalizer>();
        // The localized shape is the one returned and cloned below; the source shape is not used
        // after this.
        ISingleShapeData localizedSingleShape = localizer.LocalizeShapeForGks(sourceSingleShape: sourceSingleShape, targetShapeCollection: targetShapeData);

        //apply the changes for all other shape sizes
        IShapeSizeData? selectedSize = targetShapeData.GetShapeSize(id: targetShapeData.Grading.SelectedShapeSizeId);
        //go through all other sizes
        foreach (IShapeSizeData otherShapeSize in targetShapeData.ShapeSizes.Where(sz => sz.Id != selectedSize?.Id))
        {
            // Each other size gets its own clone with a fresh identity and key, so no two sizes
            // share a shape id or key.
            ISingleShapeData otherSingleShape = localizedSingleShape.PhxClone();
            otherSingleShape.ChangeIdentity();
            // The key is taken after the previous clone was added, so each call sees the keys
            // already used.
            otherSingleShape.Key = targetShapeData.GetUniqueSingleShapeKey();

            otherShapeSize.AddSingleShape(otherSingleShape);
        }

        // If no size is selected, selectedSize is null and the loop copies into every size.
        return localizedSingleShape.FabricPieceKey;
    }

    /// <summary>
    /// Retrieves the offset xy value/factors for transforming the grading point mark to the master size mark
    /// </summary>
    /// <param name="sourceSingleShapeDataViewModel"></param>
    /// <param name="otherSizeSingleShapeDataViewModel"></param>
    /// <returns>factorsXy -> Item1: x, Item2: y</returns>
    private Tuple<double, double> GetOffsetFactorsForGradingPointMark(ISingleShapeDataViewModel sourceSingleShapeDataViewModel,
        ISingleShapeDataViewModel otherSizeSingleShapeDataViewModel)
    {
        //determien max x and min x and diff
        double maxX = sourceSingleShapeDataViewModel.TableShapeLineViewModel.Items.Max(sl => sl.TargetPositionInCm.X);
        // Items must not be empty, otherwise Max and Min throw.
        double minX = sourceSingleShapeDataViewModel.TableShapeLineViewModel.Items.Min(sl => sl.TargetPositionInCm.X);
        double maxY = sourceSingleShapeDataViewModel.TableShapeLineViewModel.Items.Max(sl => sl.TargetPositionInCm.Y);

        double diffMaxMinX_sourceSingleShape = maxX - minX;

        //determine max x and min x on the other size 
        double maxX_otherSingleShape = otherSizeSingleShapeDataViewModel.TableShapeLineViewModel.Items.Max(sl => sl.TargetPositionInCm.X);
        double minX_otherSingleShape = otherSizeSingleShapeDataViewModel.TableShapeLineViewModel.Items.Min(sl => sl.TargetPositionInCm.X);
        double maxY_otherSingleShape = otherSizeSingleShapeDataViewModel.TableShapeLineViewModel.Items.Max(sl => sl.TargetPositionInCm.Y);

        double diffMaxMin_otherSingleShape = maxX_otherSingleShape - minX_otherSingleShape;

        // X factor is the ratio of horizontal spans, e.g. span 20 cm in the source and 22 cm in
        // the other size gives 1.1; a source span of zero yields infinity or NaN.
        double xFactor = diffMaxMin_otherSingleShape / diffMaxMinX_sourceSingleShape;
        // Y factor compares the top edges only, not the spans, so it assumes both shapes share the
        // same bottom reference; maxY of zero gives infinity or NaN.
        double yFactor = maxY_otherSingleShape / maxY;

        return new Tuple<double, double>(xFactor, yFactor);
    }

    private bool IsShapeLineMirrored(ITableItemShapeLineViewModel masterShapeLine)
    {
        return GetMirroredOverOriginShapeLine(masterShapeLine) != null;
    }
}
