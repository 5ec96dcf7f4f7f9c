/*
 * Recalculates one graded shape. It first decides whether uneven width is allowed, based on how
 * the grading points are mirrored. Unless calculation is switched off, it resets line and marker
 * positions, runs the point calculation and two relative-line passes around the start-geometry
 * processing, then updates marks, doubling, knitting ranges and control dimensioning. It always
 * computes fair isle data, and unless rasterizing is switched off it also computes raster data and
 * a thumbnail. All helpers read the shape from the SingleShapeDataViewModel property, so that
 * property must be set before any of them runs.
 */
using Phx.Components.Business.Extensions;
using Phx.Components.Business.Grading;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using Phx.Infrastructure.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Point = System.Windows.Point;

namespace Phx.Components.Business;

internal partial class SingleShapeBusinessForGrading : SingleShapeBusinessBase, ISingleShapeBusinessForGrading
{
    /// <summary>
    /// How the parameters are used: callcAllShapeLines goes only to the second relative pass,
    /// ignorePreviousGradients goes to PointCalculation, and setInitialPositionFromShapeLine
    /// switches the reset into initialisation mode. modifiedGpTableItem is used as a position
    /// override only when it resolves to a shape line.
    /// </summary>
    internal void UpdateSingleShapeForGrading 
        ( 
        ISingleShapeDataViewModel singleShapeDataViewModel, 
        bool callcAllShapeLines = true,  //e.g. for directly after input of grading steps, don't call all shape lines, because of change in reference line positions
        bool ignorePreviousGradients = false,
        bool setInitialPositionFromShapeLine = false,
        ITableItemGradingPointViewModel modifiedGpTableItem = null
        )
    {
        // A shape with no table shape lines is left as it is, and the SingleShapeDataViewModel
        // property keeps whatever shape it held before.
        if (!singleShapeDataViewModel.SingleShape.TableShapeLine.Any())
        {
            return;
        }
        // Set first because every helper below reads the shape from this property instead of
        // taking it as a parameter.
        SingleShapeDataViewModel = singleShapeDataViewModel;

        // Picks the left-half line with a grading point that has the lowest SortIndex, not the
        // highest. It is null when there is none.
        var lastShapeLine = 
            SingleShapeDataViewModel.BaseShapeElementDataViewModel.TableItemShapeLineCollection
            .Where(a => a.TableItemGradingPointViewModel != null && a.LineLocationForMainLine == LineLocation.LeftHalf)
            .OrderBy(a => a.SortIndex).FirstOrDefault();  

        var lastShapeLine2 =
            SingleShapeDataViewModel.BaseShapeElementDataViewModel.TableItemShapeLineCollection
            .Where(a => a.TableItemGradingPointViewModel != null && a.LineLocationForMainLine == LineLocation.RightHalf)
            .OrderBy(a => a.SortIndex).FirstOrDefault();        

     
        // The result is true only when all start-geometry grading points are mirrored and both
        // first half lines exist and are mirrored. All() returns true for an empty sequence, so
        // with no start-geometry lines the two half lines alone decide the result.
        var fpGradingSymmetryMirroringOnVerticalAxis =
            SingleShapeDataViewModel.BaseShapeElementDataViewModel.TableItemShapeLineCollection
            .Where(a => a.TableItemGradingPointViewModel != null && a.IsStartGeometry)
            .Select(a => a.TableItemGradingPointViewModel)
            .All(a => a.IsMirroredOnVerticalOriginAxis) && lastShapeLine != null && lastShapeLine.TableItemGradingPointViewModel.IsMirroredOnVerticalOriginAxis && lastShapeLine2 != null && lastShapeLine2.TableItemGradingPointViewModel.IsMirroredOnVerticalOriginAxis;

        // The flag is written only when it changes. Turning it off also clears
        // IsUnevenNumberedWidth, so a piece never keeps uneven numbering without uneven width.
        if (fpGradingSymmetryMirroringOnVerticalAxis != SingleShapeDataViewModel.FabricPieceViewModel.IsUnevenWidthAvailable)
        {
            SingleShapeDataViewModel.FabricPieceViewModel.IsUnevenWidthAvailable = fpGradingSymmetryMirroringOnVerticalAxis;
            if (!fpGradingSymmetryMirroringOnVerticalAxis && SingleShapeDataViewModel.FabricPieceViewModel.IsUnevenNumberedWidth)
            {
                SingleShapeDataViewModel.FabricPieceViewModel.IsUnevenNumberedWidth = false;
            }
        }
        
        if (!Shaping.IgnoreUpdate.HasFlag(Ignore.Calculation))
        {
            ITableItemRefPositionInfoBaseViewModel gridLineCalculatorInfoSelectedGpOverride = null;
            // Resolves the edited grading point to its line or marker calculator info. Only a
            // shape line result is used below.
            if (modifiedGpTableItem != null)
            {
                gridLineCalculatorInfoSelectedGpOverride =
                            Shaping.GradingPointBusinessInternal.GetGradingLineCalculatorInfo(modifiedGpTableItem, SingleShapeDataViewModel);
            }

            bool ignoreCalculateHandKnitting = SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.IsHandKnittingMethod;
            // For hand knitting, the relative calculation normally skips the hand-knitting step.
            // When initial positions come from the shape lines, the step is switched back on.
            if (setInitialPositionFromShapeLine && ignoreCalculateHandKnitting)
            {
                ignoreCalculateHandKnitting = false;
            }

            ITableItemShapeLineViewModel shapeLineOverwritePosition = null;
            // A marker override is ignored here, so shapeLineOverwritePosition stays null unless
            // the edited point belongs to a shape line.
            if (gridLineCalculatorInfoSelectedGpOverride != null &&
                gridLineCalculatorInfoSelectedGpOverride.IsShapeLine)
            {
                shapeLineOverwritePosition = (ITableItemShapeLineViewModel)gridLineCalculatorInfoSelectedGpOverride;
            }
            
            // Pre-reset pass: clears the origin position, resets the main lines and clears
            // IsStartGeometry before PointCalculation reads them.
            PrepareShapeLinesForUpdateForSingleShape(setInitialPositionFromShapeLine, true);
            PointCalculation(ignorePreviousGradients, shapeLineOverwritePosition);
            var mainShapeLineStartList =
                SingleShapeDataViewModel.TableShapeLineViewModel.Items
                    .Where(sl => sl.IsMainLine && sl.IsStartForMainLine)
                    .ToList(); 
            ProcessIsStartGeometry (mainShapeLineStartList, true);
            var initialDummyIsStartGeometryList = new List<GradingCalculationKnittingRanges>(); // used to update relative values
            // First pass with an empty range list. It is used only to update relative values, so
            // it never sees real knitting ranges or the override.
            CalculateRelativShapeLinesAndUpdateCurves (initialDummyIsStartGeometryList, true, null, true, ignoreCalculateHandKnitting);
            // Ranges are gathered between the two passes so that the second pass works with the
            // IsStartGeometry state left by the first.
            var knittingRanges = GetKnittingRanges(true, true, false); // used to update 'IsStartGeometry' values for hand knitting ranges
            if (setInitialPositionFromShapeLine)
            {
                 // Free markers whose grading point has OriginKind.None take their target as their
                 // absolute position. They are seeded only when initial positions come from the
                 // shape lines.
                 var shapeMarkList =
                     SingleShapeDataViewModel.FreeTableItemShapeMarkCollection
                     .Where(sm => sm.TableItemGradingPointViewModel != null && sm.TableItemGradingPointViewModel.OriginKind == OriginKind.None)
                     .ToList(); // used to update relative relative values of independant shape markers for fair isle setMarker and moveFirstAfterColorChange
                 foreach (var shapeMark in shapeMarkList)
                 {
                     shapeMark.AbsolutePositionInCm = shapeMark.TargetPositionInCm;  // initial absolute values, values will be overwrriten in CalculateRelativShapeLinesAndUpdateCurves
                 }
            }
            // Start geometry is processed again because the dummy pass above can change which
            // lines are start geometry.
            ProcessIsStartGeometry(mainShapeLineStartList, true);
            // The real pass, which receives the knitting ranges, the edited shape-line override
            // and callcAllShapeLines.
            CalculateRelativShapeLinesAndUpdateCurves (knittingRanges, false, shapeLineOverwritePosition,  callcAllShapeLines, ignoreCalculateHandKnitting);    

            // Order matters: marks, doubling data and knitting ranges use the final line
            // positions, and the post-reset pass at the end runs after all of them.
            UpdateGradingPointMarks();
          
            CalculateDoublingStartData();
            UpdateSingleShapeKnittingRanges();
            PrepareShapeLinesForUpdateForSingleShape(false, false);

            bool updateSingleStartGeometryToo = false;
            if (setInitialPositionFromShapeLine && SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.IsHandKnittingMethod)
            {
                // due to change of IsStartGeometry values by
                 // initial dummy CalculateRelativShapeLinesAndUpdateCurves the second update for shapeLineOverwritePosition is required
                ConvertSingleShapeFromAndToHandKnitting(SingleShapeDataViewModel, true); //in case of Hand Knitting we might need to change the first start geometry, as if was inserted by admin level
                if (false /* SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.
                    FirstWideningAfterStartSteppingLogic == FirstWideningAfterStartSteppingLogic.AsDefinedOrNew (other version) */)
                {
                    updateSingleStartGeometryToo = true;
                }
            }
            // The recursive call passes setInitialPositionFromShapeLine as false. The flag can
            // only become true when that parameter is true, so the recursion is at most one level
            // deep.
            if (updateSingleStartGeometryToo)
            {
                // recalculate to get diff wideing positions 
                UpdateSingleShapeForGrading(singleShapeDataViewModel, true, false, false, null); 
            }
            // Control dimensioning runs last inside the calculation branch, once every line and
            // marker position is final.
            Shaping.ControlDimensioningBusinessInternal.CalculateAllControlDimensioningForSingleShape(SingleShapeDataViewModel);
        }

        // Runs even when calculation is switched off, so fair isle data is refreshed in both
        // cases.
        CalculateFairIsleData();
        if (!Shaping.IgnoreUpdate.HasFlag(Ignore.Rasterize))
        {
            var sw = new System.Diagnostics.Stopwatch();
            sw.Start();
            // Raster information is computed before the thumbnail is made, and the 64x64 image is
            // stored as bytes in the shape's metadata.
            Shaping.SingleShapeBusinessBaseInternal.CalculateRasterInformation();
            // Thumbnail + Data
            var imgIconSource = SingleShapeDataViewModel.SingleShape.CreateThumbnail(new Dimension<int>(64, 64));
            SingleShapeDataViewModel.SingleShape.MetaData.ThumbnailData = imgIconSource.ToByteArray();
            sw.Stop();
        }
    }

    /// <summary>
    /// Entry point for another shape. It rebinds the shared property first because
    /// UpdateSingleShapeKnittingRanges works on that property.
    /// </summary>
    internal void UpdateSingleShapeKnittingRangesInternal(ISingleShapeDataViewModel singleShapeDataViewModel)
    {
        SingleShapeDataViewModel = singleShapeDataViewModel;
        UpdateSingleShapeKnittingRanges();
    }

     /// <summary>
     /// Runs once with performInitBeforeUpdate true to reset lines, markers and the origin before
     /// calculation, and once with false afterwards for the post-reset.
     /// </summary>
     /// <summary>
     /// Resets the line positions of the given single shape before its update (the reset pass of
     /// the form below).
     /// </summary>
     internal override void PrepareShapeLinesForUpdateForSingleShape(ISingleShapeDataViewModel singleShapeDataViewModel, bool setInitialPositionFromShapeLine)
     {
         // Runs the base reset, then the private pass in pre-reset mode. That pass uses the
         // SingleShapeDataViewModel property, not the parameter, so the property must already
         // refer to this shape.
         base.PrepareShapeLinesForUpdateForSingleShape(singleShapeDataViewModel, setInitialPositionFromShapeLine);
         PrepareShapeLinesForUpdateForSingleShape(setInitialPositionFromShapeLine, true);
     }

     /// <summary>
     /// Runs in one of three modes. With setInitialPositionFromShapeLine it initialises positions
     /// from the shape lines and markers. Otherwise, performInitBeforeUpdate true gives a pre-reset
     /// and false gives a post-reset. The origin and its dependencies are handled only when
     /// performInitBeforeUpdate is true.
     /// </summary>
     private void PrepareShapeLinesForUpdateForSingleShape(bool setInitialPositionFromShapeLine , bool performInitBeforeUpdate)
    {
        if (performInitBeforeUpdate)
        {
             // Setting both target and absolute origin to (0,0) gives every later position
             // calculation a common zero point.
             SingleShapeDataViewModel.BaseShapeElementDataViewModel.OriginShapeMarkPointViewModel.TargetPositionInCm = new Point(0, 0);
            SingleShapeDataViewModel.BaseShapeElementDataViewModel.OriginShapeMarkPointViewModel.AbsolutePositionInCm = new Point(0, 0);
        }
        var rotationAngle = SingleShapeDataViewModel.FabricPieceViewModel.RotationAngle;
        foreach (var shapeElementDataViewModel in SingleShapeDataViewModel.ShapeElementCollection)
        {
            // Only the left and right halves carry main lines that are positioned here. Every
            // other LineLocation value is skipped.
            foreach (LineLocation lineLocation in Enum.GetValues(typeof(LineLocation)))
            {
                if (lineLocation != LineLocation.LeftHalf && lineLocation != LineLocation.RightHalf)
                {
                    continue;
                }
                double elementStartPosX = 0;
                double elementStartPosY = 0;

                if (true /* shapeElementDataViewModel.ShapeElementType != ShapeElementType.Origin (other version) */)
                {
                    // Each half starts accumulating from the element anchor, so both halves of one
                    // element share the same starting point.
                    elementStartPosX = shapeElementDataViewModel.ShapeElementAnchorViewModel.PositionElementX;
                    elementStartPosY = shapeElementDataViewModel.ShapeElementAnchorViewModel.PositionElementY;
                }

                // Ascending SortIndex means each line's position builds on the lines before it.
                var mainShapeLineList = shapeElementDataViewModel.TableItemShapeLineCollection
                    .Where(itm => itm.IsMainLine && itm.LineLocationForMainLine == lineLocation)
                    .OrderBy(itm => itm.SortIndex);
                //to calculate the elemnt X positions, we go from low to high, starting with SortIndex = 1 lowest
                //this is also important for the evaluation of curveRelativeUnknownX

                foreach (var shapeLine in mainShapeLineList)
                {
                    if (setInitialPositionFromShapeLine)
                    {
                        // Initialisation mode: base and line positions are reset, then bind-off
                        // sub lines are turned into curve parameters of their main line.
                        shapeLine.DataItem.InitBasePosition();
                        shapeLine.DataItem.InitLinePosition();
                        foreach (var sub in shapeLine.SubTableItemShapeLineCollection)
                        {
                            if (sub.LineSteppingXInStitches == 0 &&
                                sub.LineSteppingYInStitches == 0 && 
                                Math.Abs(sub.LineSizeXInCm) > 0  && 
                                sub.IsInsertedByBindOffForSubLine)
                            {
                                var stitchDensityPatternViewModel = SingleShapeDataViewModel.FabricPieceViewModel.StitchDensityPatternViewModel;
                                var stitchDensityTo =
                                SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel
                                    .StitchDensityTo;
                                // Converts the width to stitches. For example, 5 cm with
                                // StitchDensityTo 10 and 20 Needles gives 5 / 10 × 20 = 10
                                // stitches.
                                var stitchesFromCol = Math.Abs(sub.LineSizeXInCm) / stitchDensityTo * stitchDensityPatternViewModel.Needles;

                                // Rounding is away from zero, and the minimum of 2 applies after
                                // it. For example, 0.4 cm gives 0.8, which rounds to 1 and is then
                                // raised to 2.
                                var stitches =
                                    (int)Math.Abs(Math.Round(stitchesFromCol, MidpointRounding.AwayFromZero));
                                stitches = Math.Max(2, stitches);  // force a minimum of 2 stitches, if it is different, because curve calculation relies on positive 'BindOffWidthInStitches' values
                                if (shapeLine.CurveParameterForMainLineViewModel.IsFixedBindOffWidthInStitches)
                                {
                                    shapeLine.CurveParameterForMainLineViewModel.BindOffWidthInStitches = stitches;
                                }
                                else
                                {
                                    if (Math.Abs(shapeLine.LineSizeXInCm) > 0)
                                        shapeLine.CurveParameterForMainLineViewModel.PercentualBindOffWidth = Math.Abs(sub.LineSizeXInCm / shapeLine.LineSizeXInCm * 100);
                                }
                                sub.LineSizeXInCm = 0;  
                            }
                        }
                    }
                    else
                    {
                        // The pre-reset also clears IsStartGeometry so ProcessIsStartGeometry can
                        // set it again. The post-reset only calls PostResetForUpdateCalculation.
                        if (performInitBeforeUpdate)
                        {
                            shapeLine.DataItem.PreResetForUpdateCalculation();
                            shapeLine.DataItem.InitLinePosition();
                            shapeLine.IsStartGeometry = false;
                        }
                        else
                        {
                            shapeLine.DataItem.PostResetForUpdateCalculation();
                        }
                    }

                    // Running sum: after this line, elementStartPos holds the end of the current
                    // line. The X direction depends on IsIncreasing and on which half the line is
                    // in.
                    elementStartPosX = HelpingMethods.AddRelativValueInKnitCoordinateSystemToAbsoluteCoordinateInMathematicalSystemX(elementStartPosX, shapeLine.LineSizeXInCm, shapeElementDataViewModel.IsIncreasing, shapeLine.LineLocationForMainLine);
                    elementStartPosY = HelpingMethods.AddRelativValueInKnitCoordinateSystemToAbsoluteCoordinateInMathematicalSystemY(elementStartPosY, shapeLine.LineSizeYInCm);
                    if (setInitialPositionFromShapeLine) // that happens in between during IsStartGeometry calculation
                    {
                        // Targets are written only in initialisation mode. In the reset modes the
                        // accumulated positions are computed but not stored.
                        shapeLine.DataItem.SetInitialTargetX(elementStartPosX);
                        shapeLine.DataItem.SetInitialTargetY(elementStartPosY);
                    }
                }
            }
        }

        // Free markers go through the same three modes as the lines. In initialisation mode their
        // offset at the shape line becomes the initial target.
        foreach (var shapeMark in SingleShapeDataViewModel.FreeTableItemShapeMarkCollection)
        {
            if (setInitialPositionFromShapeLine)
            {
                shapeMark.DataItem.InitBasePosition();
                shapeMark.DataItem.SetInitialTargetX(shapeMark.OffsetInUnitAtShapeLine.X);
                shapeMark.DataItem.SetInitialTargetY(shapeMark.OffsetInUnitAtShapeLine.Y);
            }
            else if (performInitBeforeUpdate)
            {
                shapeMark.DataItem.PreResetForUpdateCalculation();
                // In the pre-reset, markers whose grading point lies on the symmetry axis are
                // pinned to the vertical axis for the piece's rotation angle.
                if (shapeMark.TableItemGradingPointViewModel != null && 
                    shapeMark.TableItemGradingPointViewModel.IsOnSymmetryAxis)
                {
                    shapeMark.DataItem.SetOnVerticalAxis(rotationAngle, true, false);
                }
            }
            else
            {
                shapeMark.DataItem.PostResetForUpdateCalculation();
            }
        }

        var originShapeMarkPointViewModel = SingleShapeDataViewModel.BaseShapeElementDataViewModel.OriginShapeMarkPointViewModel;
        if (performInitBeforeUpdate && originShapeMarkPointViewModel != null)
        {
            var sm = originShapeMarkPointViewModel;
            // The origin is pinned to both axes. Position dependencies of its grading point then
            // pass that pinning on to the dependent lines or markers.
            sm.DataItem.SetOnVerticalAxis(rotationAngle, true, true);
            sm.DataItem.SetOnHorizontalAxis(rotationAngle, true, true);

            var smGp = SingleShapeDataViewModel.FabricPieceViewModel.GetGradingPoints()
                .FirstOrDefault(gp => gp.Key.Key == originShapeMarkPointViewModel.GradingPointKey.Key);
            if (smGp != null)
            {
                foreach (var smDependency in smGp.GradingPointDependenciesCollection)
                {
                    if (smDependency.Kind == GradingPointDependendyKind.Position)
                    {
                        var gpModified = smDependency.KindPositionGradingPointViewModel;
                        
                        // OnBothAxis sets both flags, so a single dependency can pin a point to
                        // the horizontal axis, the vertical axis, or both.
                        var onHondAxis = smDependency.Orientation == GradingPointDependencyOrientation.OnBothAxis ||
                            smDependency.Orientation == GradingPointDependencyOrientation.OnHorizontalAxis;

                        var onVertAxis = smDependency.Orientation == GradingPointDependencyOrientation.OnBothAxis ||
                                         smDependency.Orientation == GradingPointDependencyOrientation.OnVerticalAxis;

                        var gridLine =
                            Shaping.GradingPointBusinessInternal.GetGradingLineCalculatorInfo(gpModified, SingleShapeDataViewModel);

                        if (onHondAxis)
                        {
                            gridLine.DataItem.SetOnHorizontalAxis(rotationAngle, true, true);
                        }
                        if (onVertAxis)
                        {
                            gridLine.DataItem.SetOnVerticalAxis(rotationAngle, true, true);
                        }

                        // The calculator info is cast by IsShapeLine. Anything that is not a shape
                        // line is treated as a marker before its mirrored coordinates are set.
                        if (gridLine.IsShapeLine)
                        {
                            var shapeLine = (ITableItemShapeLineViewModel)gridLine;
                            SetMirrowedXY(shapeLine);
                        }
                        else
                        {
                            var shapeMarkCalc = (ITableItemShapeMarkViewModel)gridLine;
                            SetMirrowedXY(shapeMarkCalc);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Thin wrapper so knitting ranges are always calculated for the shape held in
    /// SingleShapeDataViewModel.
    /// </summary>
    private void UpdateSingleShapeKnittingRanges()
    {
        CalculateKnittingRanges(); 
    }

    /// <summary>
    /// Holds a shape line together with its end position while intersections are searched. The
    /// segment stays null until one is assigned.
    /// </summary>
    internal class ShapeLineForIntersectionCalculation
    {
        internal Position<double> EndPosition { get; set; }
        internal bool IntersectionFound { get; set; }
        internal TaggedIntLineSegment2d<int> LineSegment { get; set; }
        internal ITableItemShapeLineViewModel TableItemShapeLine { get; set; }
        internal ShapeLineForIntersectionCalculation(
            ITableItemShapeLineViewModel tableItemshapeLine,
            Position<double> endPosition)
        {
            TableItemShapeLine = tableItemshapeLine;
            EndPosition = endPosition;
            LineSegment = null;
            // Starts with no intersection found, so callers can tell which lines are still
            // unresolved.
            IntersectionFound = false;
        }

        public override string ToString()
        {
            // Shows the segment when there is one, otherwise falls back to the type name.
            if (LineSegment != null)
            {
                return LineSegment.ToString();
            }
            return base.ToString();
        }
    }
}
