/*
 * Places a shape element of a line shape by anchoring it to grading points, and fills helper
 * values on individual shape lines. UpdateAnchorForLineShape is the entry point: it clears anchor
 * keys that fail validation, lets SetDefaultAnchor refill any empty pair from the origin mark
 * points, then calls UpdateAnchorShapeLineData. That method turns the keys into stitch positions
 * and offsets, then into a cm position scaled by the fabric piece's stitch density. The anchor
 * view model and the origin mark point are the shared state that these steps read and write.
 * SetCompletionLineValues and MonitoringShapePoints each work on one shape line on their own.
 */
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business.Base;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.Business.LineShape;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;

namespace Phx.Components.Business.SingleShapeBusiness
{
    internal partial class SingleShapeBusinessForLineShape : SingleShapeBusinessBase, ISingleShapeBusinessForLineShape
    {
        /// <summary>
        /// Refills the horizontal and vertical anchors separately. Each axis is reset only when its
        /// base-element key or its own key is empty, so an axis whose keys are both set keeps its
        /// anchor and offset.
        /// </summary>
        private void SetDefaultAnchor(IShapeElementDataViewModel shapeElementDataViewModel)
        {
            if (shapeElementDataViewModel.ShapeElementAnchorViewModel.HorizontalGradingPointKeyOfBaseElement.Key ==
                    Key16.Empty.Key
                || shapeElementDataViewModel.ShapeElementAnchorViewModel.HorizontalGradingPointKey.Key ==
                Key16.Empty.Key)
            {
                // The base element's anchor is seeded from a fabric-piece grading point only when
                // the base element has no origin mark point.
                if (shapeElementDataViewModel.SingleShapeDataViewModel.BaseShapeElementDataViewModel.OriginShapeMarkPointViewModel == null)
                {
                    ITableItemGradingPointViewModel? startOriginPoint = shapeElementDataViewModel.SingleShapeDataViewModel
                        .FabricPieceViewModel.GetGradingPoints()
                        .FirstOrDefault(gp => false /* gp.OriginKind == OriginKind.ShapeGlobal (other version) */);
                    if(startOriginPoint != null)
                    {
                        shapeElementDataViewModel.SingleShapeDataViewModel.BaseShapeElementDataViewModel
                            .ShapeElementAnchorViewModel.ShapeElementAnchor.HorizontalGradingPointKeyOfBaseElement =
                            startOriginPoint.Key;
                    }
                }
                // Both keys of the horizontal axis now point at the origin mark points, the base
                // element's for one and this element's own for the other.
                shapeElementDataViewModel.ShapeElementAnchorViewModel.HorizontalGradingPointKeyOfBaseElement =
                    shapeElementDataViewModel.SingleShapeDataViewModel.BaseShapeElementDataViewModel
                        .OriginShapeMarkPointViewModel!.GradingPointKey;
                shapeElementDataViewModel.ShapeElementAnchorViewModel.HorizontalGradingPointKey =
                    shapeElementDataViewModel.OriginShapeMarkPointViewModel!.GradingPointKey;
                // The offset is seeded with the element's current absolute X, so the next position
                // calculation starts from where the element already is rather than from zero.
                shapeElementDataViewModel.ShapeElementAnchorViewModel.HorizontalOffsetInStitches =
                    shapeElementDataViewModel.ShapeElementAnchorViewModel.PositionElementAbsoluteStitchesX;
            }

            // The vertical axis follows the same steps as the horizontal one and uses
            // PositionElementAbsoluteStitchesY as its offset.
            if (shapeElementDataViewModel.ShapeElementAnchorViewModel.VerticalGradingPointKeyOfBaseElement.Key ==
                    Key16.Empty.Key
                ||
                shapeElementDataViewModel.ShapeElementAnchorViewModel.VerticalGradingPointKey.Key ==
                Key16.Empty.Key)
            {
                if (shapeElementDataViewModel.SingleShapeDataViewModel.BaseShapeElementDataViewModel.OriginShapeMarkPointViewModel == null)
                {
                    ITableItemGradingPointViewModel? startOriginPoint = shapeElementDataViewModel.SingleShapeDataViewModel
                        .FabricPieceViewModel.GetGradingPoints()
                        .FirstOrDefault(gp => false /* gp.OriginKind == OriginKind.ShapeGlobal (other version) */);
                    if (startOriginPoint != null)
                    {
                        shapeElementDataViewModel.SingleShapeDataViewModel.BaseShapeElementDataViewModel
                            .ShapeElementAnchorViewModel.ShapeElementAnchor.VerticalGradingPointKeyOfBaseElement =
                            startOriginPoint.Key;
                    }
                }

                shapeElementDataViewModel.ShapeElementAnchorViewModel.VerticalGradingPointKeyOfBaseElement =
                    shapeElementDataViewModel.SingleShapeDataViewModel.BaseShapeElementDataViewModel
                        .OriginShapeMarkPointViewModel!.GradingPointKey;
                shapeElementDataViewModel.ShapeElementAnchorViewModel.VerticalGradingPointKey =
                    shapeElementDataViewModel.OriginShapeMarkPointViewModel!.GradingPointKey;
                shapeElementDataViewModel.ShapeElementAnchorViewModel.VerticalOffsetInStitches =
                    shapeElementDataViewModel.ShapeElementAnchorViewModel.PositionElementAbsoluteStitchesY;
            }
        }

        /// <summary>
        /// The order matters here. Invalid keys are emptied first, so the empty-key check further
        /// down also catches anchors that have just been cleared. Only after that are default
        /// anchors filled in and the position recalculated.
        /// </summary>
        private void UpdateAnchorForLineShape(IShapeElementDataViewModel shapeElementDataViewModel)
        {
            // Keys on the base element side are checked with IsValidAnchorForBaseElement, and the
            // element's own keys with IsValidAnchorForAdditionalShapeElement.
            if (!IsValidAnchorForBaseElement(shapeElementDataViewModel,
                    shapeElementDataViewModel.ShapeElementAnchorViewModel.HorizontalGradingPointKeyOfBaseElement))
            {
                shapeElementDataViewModel.ShapeElementAnchorViewModel.HorizontalGradingPointKeyOfBaseElement =
                    Key16.Empty;
            }

            if (!IsValidAnchorForBaseElement(shapeElementDataViewModel,
                    shapeElementDataViewModel.ShapeElementAnchorViewModel.VerticalGradingPointKeyOfBaseElement))
            {
                shapeElementDataViewModel.ShapeElementAnchorViewModel.VerticalGradingPointKeyOfBaseElement =
                    Key16.Empty;
            }

            if (!IsValidAnchorForAdditionalShapeElement(shapeElementDataViewModel,
                    shapeElementDataViewModel.ShapeElementAnchorViewModel.HorizontalGradingPointKey))
            {
                shapeElementDataViewModel.ShapeElementAnchorViewModel.HorizontalGradingPointKey = Key16.Empty;
            }

            if (!IsValidAnchorForAdditionalShapeElement(shapeElementDataViewModel,
                    shapeElementDataViewModel.ShapeElementAnchorViewModel.VerticalGradingPointKey))
            {
                shapeElementDataViewModel.ShapeElementAnchorViewModel.VerticalGradingPointKeyOfBaseElement =
                    Key16.Empty;
            }


            // If any one of the four keys is empty, SetDefaultAnchor runs. It touches only the
            // axes that have an empty key.
            if (shapeElementDataViewModel.ShapeElementAnchorViewModel.HorizontalGradingPointKeyOfBaseElement.Key ==
                Key16.Empty.Key
                || shapeElementDataViewModel.ShapeElementAnchorViewModel.VerticalGradingPointKeyOfBaseElement.Key ==
                Key16.Empty.Key
                || shapeElementDataViewModel.ShapeElementAnchorViewModel.HorizontalGradingPointKey.Key ==
                Key16.Empty.Key
                || shapeElementDataViewModel.ShapeElementAnchorViewModel.VerticalGradingPointKey.Key ==
                Key16.Empty.Key)
            {
                // This must run before UpdateAnchorShapeLineData, which looks up lines by these
                // keys.
                SetDefaultAnchor(shapeElementDataViewModel);
            }

            UpdateAnchorShapeLineData(shapeElementDataViewModel);
        }

        /// <summary>
        /// Works out the element's absolute stitch position per axis as base-element anchor
        /// position plus offset minus the anchor's position inside this element. It then derives
        /// the cm position from that result and copies it to the origin mark point.
        /// </summary>
        private void UpdateAnchorShapeLineData(IShapeElementDataViewModel shapeElementDataViewModel)
        {
            int posXOfBaseElement = 0;
            if (true /* shapeElementDataViewModel.ShapeElementAnchorViewModel
                    .HorizontalGradingPointViewModelOfBaseElement.OriginKind != OriginKind.ShapeGlobal (other version) */)
            {
                // First throws InvalidOperationException when no line in the base element's
                // ShapeLinesRef carries the horizontal base key. The key must therefore name a
                // line of the base element when this method is called.
                posXOfBaseElement = shapeElementDataViewModel.SingleShapeDataViewModel.BaseShapeElementDataViewModel
                    .ShapeLinesRef
                    .First(sl =>
                        sl.GradingPointKey.Key == shapeElementDataViewModel.ShapeElementAnchorViewModel
                            .HorizontalGradingPointKeyOfBaseElement.Key).AbsolutePositionInStitches.X;
            }

            int posYOfBaseElement = 0;
            if (true /* shapeElementDataViewModel.ShapeElementAnchorViewModel
                    .VerticalGradingPointViewModelOfBaseElement.OriginKind != OriginKind.ShapeGlobal (other version) */)
            {
                // The same precondition holds on the vertical axis: the vertical base key must
                // match a line in the base element's ShapeLinesRef.
                posYOfBaseElement = shapeElementDataViewModel.SingleShapeDataViewModel.BaseShapeElementDataViewModel
                    .ShapeLinesRef
                    .First(sl =>
                        sl.GradingPointKey.Key == shapeElementDataViewModel.ShapeElementAnchorViewModel
                            .VerticalGradingPointKeyOfBaseElement.Key).AbsolutePositionInStitches.Y;
            }

            int posXAdditionalShapeElement = 0;
            if (true /* shapeElementDataViewModel.ShapeElementAnchorViewModel
                    .HorizontalGradingPointViewModel.OriginKind != OriginKind.ShapeLocal (other version) */)
            {
                // FirstOrDefault is used here, so a key that matches none of this element's lines
                // leaves the offset inside the element at 0 and does not throw.
                var shapeLineAdditionalElementHorizontalAnchorPosX = shapeElementDataViewModel.ShapeLinesRef
                    .FirstOrDefault(sl =>
                        sl.GradingPointKey.Key == shapeElementDataViewModel.ShapeElementAnchorViewModel
                            .HorizontalGradingPointKey.Key);
                // A completion line as horizontal anchor also leaves the value at 0; only ordinary
                // lines are walked.
                if (shapeLineAdditionalElementHorizontalAnchorPosX != null
                    && shapeLineAdditionalElementHorizontalAnchorPosX.IsCompletionLine == false)
                {
                    // Walks the main lines on the same line location in SortIndex order and
                    // accumulates their X sizes up to and including the anchor line. The helper
                    // takes the element's increasing flag and the line location, so the direction
                    // of travel is taken into account. If the anchor's key is not found, the sizes
                    // of all matching lines are accumulated.
                    foreach (var itm in shapeElementDataViewModel.TableItemShapeLineCollection
                                .Where(itm => itm.IsMainLine &&
                                              itm.LineLocationForMainLine ==
                                              shapeLineAdditionalElementHorizontalAnchorPosX
                                                  .LineLocationForMainLine)
                                .OrderBy(itm => itm.SortIndex))
                    {
                        posXAdditionalShapeElement = HelpingMethods
                            .AddRelativValueInKnitCoordinateSystemToAbsoluteCoordinateInMathematicalSystemX(
                                posXAdditionalShapeElement,
                                itm.LineSizeXInStitches,
                                shapeElementDataViewModel.IsIncreasing,
                                shapeLineAdditionalElementHorizontalAnchorPosX.LineLocationForMainLine);
                        // The break comes after the accumulation, so the anchor line's own size is
                        // part of the result.
                        if (itm.Key.Key == shapeLineAdditionalElementHorizontalAnchorPosX.Key.Key)
                        {
                            break;
                        }
                    }
                }
            }

            int posYAdditionalShapeElement = 0;
            if (true /* shapeElementDataViewModel.ShapeElementAnchorViewModel
                    .VerticalGradingPointViewModel.OriginKind != OriginKind.ShapeLocal (other version) */)
            {
                // Unlike the horizontal case, this branch does not exclude completion lines.
                ITableItemRefShapeLine? shapeLineAdditionalElementVerticalAnchorPosY =
                    shapeElementDataViewModel.ShapeLinesRef
                        .FirstOrDefault(sl =>
                            sl.GradingPointKey.Key == shapeElementDataViewModel.ShapeElementAnchorViewModel
                                .VerticalGradingPointKey.Key);
                if (shapeLineAdditionalElementVerticalAnchorPosY != null)
                {
                    foreach (var itm in shapeElementDataViewModel.TableItemShapeLineCollection
                                .Where(itm => itm.IsMainLine &&
                                              itm.LineLocationForMainLine ==
                                              shapeLineAdditionalElementVerticalAnchorPosY.LineLocationForMainLine)
                                .OrderBy(itm => itm.SortIndex))
                    {
                        // Vertical accumulation passes only the line height to the helper, so
                        // neither the increasing flag nor the line location affects it.
                        posYAdditionalShapeElement = HelpingMethods
                            .AddRelativValueInKnitCoordinateSystemToAbsoluteCoordinateInMathematicalSystemY(
                                posYAdditionalShapeElement,
                                itm.LineSizeYInStitches);
                        if (itm.Key.Key == shapeLineAdditionalElementVerticalAnchorPosY.Key.Key)
                        {
                            break;
                        }
                    }
                }
            }


            // For example, a base anchor at X 40, an offset of 10 and an in-element anchor at X 15
            // give an absolute X of 40 + 10 − 15 = 35.
            shapeElementDataViewModel.ShapeElementAnchorViewModel.PositionElementAbsoluteStitchesX =
                posXOfBaseElement +
                shapeElementDataViewModel.ShapeElementAnchorViewModel
                    .HorizontalOffsetInStitches -
                posXAdditionalShapeElement;
            shapeElementDataViewModel.ShapeElementAnchorViewModel.PositionElementAbsoluteStitchesY =
                posYOfBaseElement +
                shapeElementDataViewModel.ShapeElementAnchorViewModel
                    .VerticalOffsetInStitches -
                posYAdditionalShapeElement;

            var stitchDensity = shapeElementDataViewModel.SingleShapeDataViewModel.FabricPieceViewModel
                .StitchDensityPatternViewModel;
            var sdt = SingleShapeDataViewModel.StitchDensityTo;
            // Each axis is scaled by StitchDensityTo and divided by the fabric piece's stitch
            // density, needles for X and rows for Y.
            shapeElementDataViewModel.ShapeElementAnchorViewModel.PositionElement =
                new(sdt * shapeElementDataViewModel.ShapeElementAnchorViewModel.PositionElementAbsoluteStitchesX /
                    stitchDensity.Needles,
                    sdt * shapeElementDataViewModel.ShapeElementAnchorViewModel.PositionElementAbsoluteStitchesY /
                    stitchDensity.Rows);
            // The stitch position is written back to the origin mark point, which SetDefaultAnchor
            // reads as this element's anchor key source.
            shapeElementDataViewModel.OriginShapeMarkPointViewModel.AbsolutePositionInStitches =
                shapeElementDataViewModel.ShapeElementAnchorViewModel.PositionElementAbsoluteStitches;
        }

        /// <summary>
        /// Turns the line into a purely horizontal step. It has width deltaX, zero height, a
        /// stepping factor of 1 and a single step equal to the whole width. It ends at (targetX,
        /// endPositionY) and is fixed there for all sizes.
        /// </summary>
        private void SetCompletionLineValues(ITableItemShapeLineViewModel completionLine, int deltaX, int targetX,
            int endPositionY)
        {
            completionLine.LineSizeXInStitches = deltaX;
            completionLine.LineSizeYInStitches = 0;
            completionLine.LineSteppingXInStitches = deltaX;
            completionLine.LineSteppingYInStitches = 0;
            completionLine.LineSizeYInCm = 0;
            completionLine.AbsolutePositionInStitches = new Position<int>(targetX, endPositionY);
            completionLine.SteppingFactor = 1;
            // The input type is read from this class's SingleShapeDataViewModel, not from the
            // line. The hand-knitting fields are written only for hand-knitting shapes and are
            // left unchanged otherwise.
            if (SingleShapeDataViewModel.ShapeInputType == ShapeInputType.HandKnitting)
            {
                completionLine.LineHandKnittingXInStitches = deltaX;
                completionLine.LineHandKnittingYInCourses = 0;
                completionLine.SteppingFactorHandKnitting = 1;
            }

            completionLine.IsAbsolutePositionXFixedAllSizes = true;
            completionLine.IsAbsolutePositionYFixedAllSizes = true;
        }

        /// <summary>
        /// Acts only on preset-stepping main lines that have a stitch remainder left over on either
        /// axis. If both remainders are 0, IsMonitoringDistanceExceed and the deviation keep
        /// whatever values they already had.
        /// </summary>
        private void MonitoringShapePoints(ITableItemShapeLineViewModel mainLine, IList<GradingCalculationKnittingRanges> knittingRanges)
        {
            if (mainLine.ShapeCurveTypeForMainLine == ShapeCurveType.PresetStepping)
            {
                if (mainLine.LineSteppingRemainingXInStitches != 0 || mainLine.LineSteppingRemainingYInStitches != 0)
                {
                    mainLine.IsMonitoringDistanceExceed = true;
                    // The deviation is stored in stitches exactly as the remainder, X and Y.
                    mainLine.DeviationPositionInStitches = new(mainLine.LineSteppingRemainingXInStitches,
                        mainLine.LineSteppingRemainingYInStitches);

                    // The target point is the line's absolute position plus the remainder. Y is
                    // added directly, while X goes through the helper that takes the element's
                    // increasing flag and the line location.
                    int y = mainLine.AbsolutePositionInStitches.Y + mainLine.LineSteppingRemainingYInStitches;
                    int x = HelpingMethods
                        .AddRelativValueInKnitCoordinateSystemToAbsoluteCoordinateInMathematicalSystemX(
                            mainLine.AbsolutePositionInStitches.X,
                            mainLine.LineSteppingRemainingXInStitches,
                            mainLine.ShapeElementDataViewModel.IsIncreasing,
                            mainLine.LineLocationForMainLine);
                    // Converted like the line's own cm position, so both points share one scale.
                    mainLine.TargetPositionInCm = new(GetAbsoluteCmPositionXForStitchPosition(y, x, knittingRanges),
                        GetAbsoluteCmPositionYForStitchPosition(y, knittingRanges));
                }
            }
        }
    }
}
