/*
 * Declares what line-shape editing asks of the business layer for one shape: element names, raster
 * information, base lines, grading points, mirroring over the origin, knitting ranges, scaling,
 * input type changes, and combining or removing lines. It extends
 * IShapingBusinessForLineShapeBase, so implementers also supply that contract. Most members take
 * the ISingleShapeDataViewModel they act on, while the mirror, copy and line-only members work
 * from a line, mark or point view model alone.
 */
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;

namespace Phx.Components.Business.LineShape;

using System.Collections.Generic;

using Phx.Components.Business.Base;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;

public interface ISingleShapeBusinessForLineShape : IShapingBusinessForLineShapeBase
{
    /// <summary>
    /// Takes the plain ISingleShapeData rather than its view model, and the element type picks
    /// which element is named.
    /// </summary>
    string GetShapeElementName(Phx.Components.Data.PatternData.Shape.ISingleShapeData singleShape, Phx.Components.Data.PatternData.Shape.ShapeElementType shapeElementType);

    void SetIgnore(bool ignoreUpdates);

    /// <summary>
    /// Works out the raster information (stitch raster) of the given single shape, which its
    /// thumbnail and the line shape view draw.
    /// </summary>
    void CalculateRasterInformation(ISingleShapeDataViewModel singleShapeDataViewModel);

    void CreateBaseShapeLinesForLineShape(ISingleShapeDataViewModel singleShapeDataViewModel, bool withVerticalLines);
    /// <summary>
    /// Offsets are whole stitches, and insertMirrored and markContentKind are passed in with them;
    /// the created grading point comes back as its view model.
    /// </summary>
    ITableItemGradingPointViewModel CreateGradingPointForShapeMarkForLineShape(ISingleShapeDataViewModel singleShapeDataViewModel, int offsetStitchesX, int offsetStitchesY, bool insertMirrored, MarkContentKind markContentKind);
    /// <summary>
    /// Deltas are counted in stitches, the same unit as the offsets of
    /// CreateGradingPointForShapeMarkForLineShape.
    /// </summary>
    void MoveGradingPointsForLineShape(ISingleShapeDataViewModel singleShapeDataViewModel, IEnumerable<ITableItemGradingPointViewModel> gradingPoints, int deltaInStitchesX, int deltaInStitchesY);

    ITableItemShapeLineViewModel GetMirroredOverOriginShapeLineLis(ITableItemShapeLineViewModel masterShapeLine);
    ITableItemShapeMarkViewModel GetMirroredOverOriginShapeMarkVm(ITableItemShapeMarkViewModel shapeMark);
    void UpdateSingeShapeForLineShape(ISingleShapeDataViewModel singleShapeDataViewModel);
    void UpdateSingleShapeKnittingRanges(ISingleShapeDataViewModel singleShapeDataViewModel);
    void CopyLineDependendShapeMarksToMirroredShapeLine(ITableItemShapeLineViewModel sourceShapeLine);

    /// <summary>
    /// The target shape view model is passed next to the target point, separate from the source
    /// point.
    /// </summary>
    void CopyPointPropertiesTo(ITableItemGradingPointViewModel sourcePoint, ITableItemGradingPointViewModel targetPoint, ISingleShapeDataViewModel targetSingleShapeDataViewModel);

    /// <summary>
    /// Three overloads pick the target size: a stitch density item, a width and height as doubles,
    /// or a width and height in stitches as ints. C# overload resolution sends ScaleSingleShape(s,
    /// 40, 60) to the int overload and ScaleSingleShape(s, 40.0, 60.0) to the double one.
    /// </summary>
    void ScaleSingleShape(ISingleShapeDataViewModel singleShape, ITableItemStitchDensityViewModel targetStitchDensity);
    void ScaleSingleShape(ISingleShapeDataViewModel singleShape, double targetWidth, double targetHeight);
    void ScaleSingleShape(ISingleShapeDataViewModel singleShape, int targetWidthInStitches, int targetHeightInStitches);
    void ChangeShapeInputType(ISingleShapeDataViewModel singleShape, ShapeInputType targetInputType);

    void CreateGradingPointForShapeLineLis(ITableItemShapeLineViewModel destShapeLine, int offsetToEndPointLinearX, int offsetToEndPointLinearY);
    void RemoveShapeLinesRelativeLis(List<ITableItemShapeLineViewModel> shapeLinesToRemoveRelative);
    void CombineShapeLines(IEnumerable<ITableItemShapeLineViewModel> shapeLinesToCombine);
}
