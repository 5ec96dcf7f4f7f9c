/*
 * Turns outlines into vectorized shape elements with grading points for a fabric piece, either
 * from given left and right edge positions, from DXF end points, or by tracing a single-colored
 * region of a background image. The image path samples the colors under the detect area, traces
 * the region's left and right edges, thins the edge points with Douglas-Peucker reduction at a
 * tolerance raised until the point count fits, and merges both edges into one outline whose
 * stepping heights record the row parity of dropped points. Every path first adds one grading
 * point per outline entry to the grading point table, then has the single-shape business build the
 * element for each single shape of the fabric piece and update it for grading.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;
using Phx.Components.Business.Base;
using Phx.Components.Business.Grading;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.BackgroundImageRef;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;

namespace Phx.Components.Business;

internal partial class FabricPieceBusinessForGrading : FabricPieceBusinessBase, IFabricPieceBusinessForGrading
{
    #region Properties Public

    #endregion

    #region Methods Public

    /// <remarks>
    /// graded stitch patterns and DXF import shape elements make use of this method.
    /// Do not change this method without synchronizing these derived shape elements!
    /// </remarks>
    internal void CreateVectorizedBaseShapeElement(
        ITableItemFabricPieceViewModel fabricPieceViewModel,
        List<Tuple<Position<double>, SteppingHeight>> leftPointPositions,
        List<Tuple<Position<double>, SteppingHeight>> rightPointPositions,
        bool mirrorPoints)
    {
        // The base element is created before any grading points exist, and its position is a
        // freshly constructed Position rather than one taken from the point lists.
        this.CreateBaseShapeElementForGrading(fabricPieceViewModel, false, new Position<double>(), false);
        // No element type is passed, so the Base default applies and every left and right entry,
        // including entry 0, gets its own grading point.
        var leftGradingPoints =
            this.CreateGradingPointsForVectorizedShapeElement(fabricPieceViewModel, leftPointPositions);
        var rightGradingPoints =
            this.CreateGradingPointsForVectorizedShapeElement(fabricPieceViewModel, rightPointPositions);
        // Pairs are collected here from the returned tuples, but the mirror relation is only
        // applied after the single shapes have been built.
        var mirroredPairs = new List<KeyValuePair<Key16, Key16>>();

        if (mirrorPoints)
        {
            for (var i = 0; i < leftGradingPoints.Count; i++)
            {
                var mirroredPosition = new Position<double>(-1 * leftGradingPoints[i].Item2.X,
                    leftGradingPoints[i].Item2.Y);
                for (var j = 0; j < rightGradingPoints.Count; j++)
                {
                    // Pairing uses exact double equality on the negated X and on Y, so only points
                    // placed precisely mirror-symmetric about X = 0 pair up. For example, left
                    // (-3, 10) pairs with right (3, 10) but not with (3.0001, 10). Only the first
                    // matching right point is taken for each left point.
                    if (rightGradingPoints[j].Item2.X.Equals(mirroredPosition.X) &&
                        rightGradingPoints[j].Item2.Y.Equals(mirroredPosition.Y))
                    {
                        mirroredPairs.Add(new KeyValuePair<Key16, Key16>(leftGradingPoints[i].Item1.Key,
                            rightGradingPoints[j].Item1.Key));
                        break;
                    }
                }
            }
        }

        var index = 0;
        // Each single shape receives the same two grading point lists, so the grading points
        // created above are shared by all of them.
        foreach (var singleShapeViewModel in fabricPieceViewModel.GetSingleShapeViewModels())
        {
            this.Shaping.SingleShapeBusinessBaseInternal.CreateVectorizedBaseShapeElement(singleShapeViewModel, index,
                leftGradingPoints, rightGradingPoints);
        }

        if (mirrorPoints)
        {
            foreach (var mirroredPair in mirroredPairs)
            {
                // Grading points are looked up again in the fabric piece by key, and a pair whose
                // left or right point cannot be found is skipped silently. The right point is
                // passed first to MirrorTo.
                var leftGradingPoint = fabricPieceViewModel.GetGradingPoints()
                    .FirstOrDefault(gp => gp.Key.Key == mirroredPair.Key.Key);
                var rightGradingPoint = fabricPieceViewModel.GetGradingPoints()
                    .FirstOrDefault(gp => gp.Key.Key == mirroredPair.Value.Key);
                if (leftGradingPoint != null && rightGradingPoint != null)
                {
                    this.Shaping.GradingPointBusiness.MirrorTo(rightGradingPoint, leftGradingPoint);
                }
            }
        }

        // With an empty left list the vertical reference key is left unchanged; otherwise the
        // first left grading point becomes the vertical reference.
        if (leftGradingPoints.Any())
        {
            fabricPieceViewModel.VerticalReferenceGradingPointKey = leftGradingPoints.First().Item1.Key;
        }

        // The grading update runs only after mirroring and the reference key are in place.
        foreach (var singleShapeViewModel in fabricPieceViewModel.GetSingleShapeViewModels())
        {
            this.Shaping.SingleShapeBusinessBaseInternal.UpdateSingleShapeForGrading(singleShapeViewModel, true, false,
                false, null);
        }
    }

    /// <remarks>
    /// This method is called from the import dxf business.
    /// </remarks>
    public void CreateDxfImportShapeElement(ITableItemFabricPieceViewModel fabricPieceViewModel,
        List<Position<double>> endPointList)
    {
        // The last end point doubles as the element position and is placed at entry 0; with an
        // empty list LastOrDefault yields the default Position. Because the type is CarriageMove,
        // entry 0 gets no grading point, while the copied end points, including that last one
        // again, each get one.
        var midBottomPoint = endPointList.LastOrDefault();
        var pointPositions = new List<Tuple<Position<double>, SteppingHeight>>
        {
            new(midBottomPoint, SteppingHeight.OnEvenNumberedRows)
        };
        foreach (var endPoint in endPointList)
        {
            // Each end point is copied into a new Position and marked for even-numbered rows.
            pointPositions.Add(new Tuple<Position<double>, SteppingHeight>(new Position<double>(endPoint.X, endPoint.Y),
                SteppingHeight.OnEvenNumberedRows));
        }

        // Prevent catastrophe with automatic grading edge stretching out of control
        // (called from SingleShapeBusinessForInternal.UpdateSingleShapeForGrading)
        var backupIgnoreUpdate = this.Shaping.IgnoreUpdate;
        // The grading updates that CreateVectorizedShapeElement runs itself happen while
        // IgnoreUpdate is CalculationAndRasterize. The loop below repeats them after the previous
        // setting is restored.
        this.Shaping.IgnoreUpdate = Ignore.CalculationAndRasterize;

        this.CreateVectorizedShapeElement(fabricPieceViewModel, midBottomPoint, ShapeElementType.CarriageMove,
            pointPositions, Key16.Empty);

        this.Shaping.IgnoreUpdate = backupIgnoreUpdate;

        foreach (var singleShapeViewModel in fabricPieceViewModel.GetSingleShapeViewModels())
        {
            this.Shaping.SingleShapeBusinessBaseInternal.UpdateSingleShapeForGrading(singleShapeViewModel, true, false,
                false, null);
        }
    }

    /// <remarks>
    /// graded stitch patterns and yarn fields make use of this method.
    /// </remarks>
    internal void CreateVectorizedShapeElement(
        ITableItemFabricPieceViewModel fabricPieceViewModel,
        Position<double> elementPosition,
        ShapeElementType shapeElementType,
        List<Tuple<Position<double>, SteppingHeight>> pointPositions,
        Key16 fillColorKey)
    {
        // Entry 0 of pointPositions is the element position and is skipped unless the type is
        // Base, so gradingPoints then holds one entry fewer than pointPositions.
        var gradingPoints =
            this.CreateGradingPointsForVectorizedShapeElement(fabricPieceViewModel, pointPositions, shapeElementType);

        // The z-index is computed once, so the new element gets the same front position in every
        // single shape.
        var zIndexNewElement = this.Shaping.RearrangeBusiness.GetNewFrontZIndexForShapeElement(fabricPieceViewModel,
            shapeElementType);

        // The key is passed by ref and carries across single shapes, so each call can read and
        // update the key left by the previous one. It starts as Key16.Empty for the first shape.
        var keyLastShapeElement = Key16.Empty;
        foreach (var singleShapeViewModel in fabricPieceViewModel.GetSingleShapeViewModels())
        {
            this.Shaping.SingleShapeBusinessBaseInternal.CreateVectorizedShapeElement(singleShapeViewModel,
                shapeElementType, zIndexNewElement, gradingPoints, elementPosition, fillColorKey,
                ref keyLastShapeElement);
            // Each single shape is updated for grading right after its element is created, inside
            // the same loop.
            this.Shaping.SingleShapeBusinessBaseInternal.UpdateSingleShapeForGrading(singleShapeViewModel, true, false,
                false, null);
        }
    }

    internal void CreateVectorizedShapeElementInternal(ITableItemBackgroundImageViewModel backGroundImage,
        ITableItemFabricPieceViewModel fabricPiece, Rect detectArea)
    {
        // The sizes below treat one image pixel as one stitch. Pixel counts are multiplied by
        // StitchDensityTo and divided by needles or rows to get lengths, and the inverse turns
        // lengths back into stitches.
        var stitchesPerCm = fabricPiece.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel
            .StitchDensityTo;
        var patternNeedles = fabricPiece.StitchDensityPatternViewModel.Needles;
        var patternRows = fabricPiece.StitchDensityPatternViewModel.Rows;

        var image = fabricPiece.ShapeCollectionViewModel.ShapeCollection.ImagePool.GetImage(backGroundImage.ImageKey) as BitmapSource;
        // The image may be absent or may not be a BitmapSource; in either case nothing is created.
        if (image is null)
        {
            return;
        }

        // Pixels are read from this Pbgra32 copy, and DetectArea traces it.
        var writeableImage = BitmapFactory.ConvertToPbgra32Format(image);

        var pGbGSize = new Position<double>(image.PixelWidth * stitchesPerCm / patternNeedles,
            image.PixelHeight * stitchesPerCm / patternRows);

        // This moves the detect area's center into image coordinates: X is shifted by half the
        // image width and by the mid-bottom offset, and Y is flipped to count up from the image
        // bottom. Example: with an image 10 units tall, detect center Y 3 and offset Y 0,
        // pCentered.Y is 7.
        var pCentered = new Position<double>((detectArea.Left + detectArea.Right) / 2 + pGbGSize.X / 2 -
                                             backGroundImage.MidBottomOffsetToSingleShapeOriginPoint.X,
            pGbGSize.Y - (detectArea.Bottom + detectArea.Top) / 2 +
            backGroundImage.MidBottomOffsetToSingleShapeOriginPoint.Y);


        // The casts truncate toward zero, so a fractional stitch position is cut rather than
        // rounded.
        var pCenteredInStitches = new Position<int>((int)(patternNeedles * pCentered.X / stitchesPerCm),
            (int)(patternRows * pCentered.Y / stitchesPerCm));

        // A detect area with positive width samples a 5 by 5 pixel window around the center;
        // otherwise only the center pixel is sampled. Both are clamped to the image, and if the
        // center lies outside it, From exceeds To and no pixel is read. Example: center X 1 in a
        // 100-pixel-wide image gives columns 0 to 3.
        var calculateArea = detectArea.Width > 0;
        var area = calculateArea
            ? new Range<int>(Math.Max(0, pCenteredInStitches.X - 2),
                Math.Min(pCenteredInStitches.X + 2, writeableImage.PixelWidth - 1))
            : new Range<int>(Math.Max(0, pCenteredInStitches.X), Math.Min(pCenteredInStitches.X, writeableImage.PixelWidth - 1));
        var height = calculateArea
            ? new Range<int>(Math.Max(0, pCenteredInStitches.Y - 2),
                Math.Min(pCenteredInStitches.Y + 2, writeableImage.PixelHeight - 1))
            : new Range<int>(Math.Max(0, pCenteredInStitches.Y), Math.Min(pCenteredInStitches.Y, writeableImage.PixelHeight - 1));

        // The set keeps each distinct sampled color once, and its size later decides between fill
        // color, patch or plain carriage move.
        var colors = new HashSet<System.Windows.Media.Color>();
        for (var y = height.From; y <= height.To; y++)
        {
            for (var x = area.From; x <= area.To; x++)
            {
                colors.Add(writeableImage.GetPixel(x, y));
            }
        }

        // The search grid is two pixels wider and taller than the image, and the same width and
        // radius are passed to both edge tracers.
        var searchWidth = writeableImage.PixelWidth + 2;
        var searchHeight = writeableImage.PixelHeight + 2;
        byte colorSearchRadius = 1;
        var colorInfo = DetectArea(searchWidth, searchHeight, writeableImage, colors.ToList(),
            new Position<int>(area.From, height.From), colorSearchRadius);
        // The left pass also yields both start points, and the right pass starts from them, so the
        // left call must come first.
        var singleStepVectorsLeft = GetLeftSingleStepVectorsInStitches(colorInfo, searchWidth,
            colorSearchRadius,
            out var startPointLeft, out var startPointRight, true);
        var singleStepVectorsRight =
            GetRightSingleStepVectorsInStitches(colorInfo, searchWidth, colorSearchRadius, startPointLeft,
                startPointRight);

        // Integer division drops the half pixel of an odd width; for example, width 101 gives 50.
        var xOffset = writeableImage.PixelWidth / 2;
        var xOffsetImageBottomMidCenteredInStitches =
            backGroundImage.MidBottomOffsetToSingleShapeOriginPoint.X * patternNeedles / stitchesPerCm;
        var yOffsetImageBottomMidCenteredInStitches =
            backGroundImage.MidBottomOffsetToSingleShapeOriginPoint.Y * patternRows / stitchesPerCm;
        // The left start point is moved so that X counts from the image's middle and Y counts up
        // from the image bottom. Both edge point lists start from this point plus the mid-bottom
        // offset converted to stitches.
        Position<double> shapeElementPosition = new(
            startPointLeft.X - xOffset,
            writeableImage.PixelHeight - startPointLeft.Y
        );

        var endPointLeftInitial = GetInitialEndPointList(singleStepVectorsLeft,
            new Point(shapeElementPosition.X + xOffsetImageBottomMidCenteredInStitches,
                shapeElementPosition.Y + yOffsetImageBottomMidCenteredInStitches));
        var endPointRightInitial = GetInitialEndPointList(singleStepVectorsRight,
            new Point(shapeElementPosition.X + xOffsetImageBottomMidCenteredInStitches,
                shapeElementPosition.Y + yOffsetImageBottomMidCenteredInStitches));

        // Prevents "list out of range" error for large imported images covering nearly 2000 x 1500 stitches
        var numberOfLinesCarriageMove = fabricPiece.GetSingleShapeViewModel(fabricPiece.ShapeCollectionViewModel
            .GradingDataViewModel.SelectedShapeSizeDataViewModel).TableShapeLineViewModel.Items.Count(sl => sl.IsMainLine);
        var tolerance = 1.9;
        var toleranceAdjustment = 0.3;
        // Lists of four points or fewer are kept unchanged; longer ones are thinned with
        // Douglas-Peucker at tolerance 1.9.
        var endPointLeftReduced = endPointLeftInitial.Count > 4
            ? DouglasPeuckerReduction(endPointLeftInitial, tolerance)
            : endPointLeftInitial;
        var endPointRightReduced = endPointRightInitial.Count > 4
            ? DouglasPeuckerReduction(endPointRightInitial, tolerance)
            : endPointRightInitial;

        // recalculate the edges that have fewer points than expected
        for (var retryCount = 1; retryCount < 100; retryCount++)
        {
            // The loop stops once both edges together have fewer than 120 points and, with the
            // main lines added, fewer than 653. Otherwise the tolerance rises by 0.3 and both
            // edges are reduced again from the initial lists, not from the previous result. After
            // k raises the tolerance is therefore 1.9 + 0.3k, reaching 31.6 on the last retry.
            if (endPointLeftReduced.Count + endPointRightReduced.Count < 120 &&
                endPointLeftReduced.Count + endPointRightReduced.Count + numberOfLinesCarriageMove < 653)
            {
                break;
            }

            tolerance += toleranceAdjustment;
            endPointLeftReduced = DouglasPeuckerReduction(endPointLeftInitial, tolerance);
            endPointRightReduced = DouglasPeuckerReduction(endPointRightInitial, tolerance);
        }

        // If even the final tolerance leaves more than 654 points including main lines, no element
        // is created.
        if (endPointLeftReduced.Count + endPointRightReduced.Count + numberOfLinesCarriageMove > 654)
        {
            return;
        }

        // convert endpoints to positions in stitches
        var absolutePoints = new List<Tuple<Position<double>, SteppingHeight>>()
        { new(new Position<double>(endPointLeftReduced[0].X, endPointLeftReduced[0].Y), SteppingHeight.Arbitrary) };
        // absolutePoints starts with the first reduced left point marked Arbitrary; it becomes
        // entry 0, the element position, which gets no grading point. ReduceEndPoints then appends
        // the left edge in order and the right edge in reverse.
        ReduceEndPoints(endPointLeftReduced, endPointLeftInitial, absolutePoints, endPointRightReduced,
            endPointRightInitial);

        var fillColorKey = Key16.Empty;
        var shapeElementType = ShapeElementType.CarriageMove;
        // Only a single sampled color selects a special case: gray 192,192,192 makes the element a
        // patch, and any other color is matched for the fill. Several colors, or no match, leave a
        // carriage move with an empty fill key. FromRgb sets alpha to 255, so the sampled gray
        // must be fully opaque to match.
        if (colors.Count == 1)
        {
            var gray = System.Windows.Media.Color.FromRgb(192, 192, 192);
            if (colors.First().Equals(gray))
            {
                shapeElementType = ShapeElementType.Patch;
            }
            else
            {
                // Only the first table color that equals the sample and whose key is of yarn or
                // plating type is used.
                var colorViewModel = fabricPiece.ShapeCollectionViewModel.PatternProjectDataViewModel
                    .TableColorViewModel.Items.FirstOrDefault(col => col.ItemColor.Color == colors.First() 
                    && (col.Key.GetTableColorType() == TableColorTypes.YarnColor || col.Key.GetTableColorType() == TableColorTypes.PlatingColor));
                if (colorViewModel != null)
                {
                    fillColorKey = colorViewModel.Key;
                }
            }
        }

        // Unlike shapeElementPosition, this subtracts one from the left start point on both axes
        // before converting pixels to lengths with the same density ratios.
        var adjustedShapePosition = new Position<double>(
            (startPointLeft.X - 1) * stitchesPerCm / patternNeedles,
            (writeableImage.PixelHeight - startPointLeft.Y - 1) * stitchesPerCm / patternRows
        );
        // The position is then shifted so that X is measured from the image's middle with the
        // mid-bottom offset added, while the offset's Y is subtracted.
        var adjustVectorInMeter = new Position<double>(adjustedShapePosition.X - pGbGSize.X / 2 +
                                                       backGroundImage.MidBottomOffsetToSingleShapeOriginPoint.X,
            adjustedShapePosition.Y - backGroundImage.MidBottomOffsetToSingleShapeOriginPoint.Y);

        CreateVectorizedShapeElement(fabricPiece, adjustVectorInMeter, shapeElementType, absolutePoints,
            fillColorKey);
    }

    #endregion

    #region Methods Private

    /// <summary>
    /// Merges the reduced left and right edges into absolutePoints as one outline. The initial left
    /// points are walked forward and the right ones backward, and each initial point equal to the
    /// next expected reduced point is appended. Dropped points between two kept points set the kept
    /// point's stepping height by the parity of the rows they occupy: a stretch on only even or
    /// only odd rows keeps that parity, and a mixed stretch becomes Arbitrary. Each reduced list
    /// must hold at least two points.
    /// </summary>
    private static void ReduceEndPoints(List<Point> reducedPointsLeft,
        List<Point> leftEndPoints,
        List<Tuple<Position<double>, SteppingHeight>> absolutePoints, List<Point> reducedPointsRight,
        List<Point> rightEndPoints)
    {
        var yStepType = YStepsInLine.Undefined;

        // Reduced point 0 is already in absolutePoints, so matching starts at reduced index 1.
        var index = 1;

        // peekPoint is the row reference for dropped points. It starts at the first reduced point
        // and afterwards holds the next reduced point to reach.
        var peekPoint = reducedPointsLeft[0];

        for (var i = 1; i < leftEndPoints.Count; i++)
        {
            var currentPoint = leftEndPoints[i];

            // check if the current point is the last point in the list
            if (i + 1 == leftEndPoints.Count)
            {
                // When the walk reaches the last initial point and the point before it was kept,
                // the walk stops without adding the last point.
                var nextToCurrentPoint = leftEndPoints[i - 1];
                if (reducedPointsLeft.Any(pt => pt.Equals(nextToCurrentPoint)))
                {
                    // check if the point N+1  or N-1 is already part of the reduced points, so it shall not be added again
                    // in this case the current point shall not be a additional point of isX or isY
                    break;
                }
            }

            // Point equality compares X and Y exactly, so a reduced point is only reached if it
            // appears unchanged among the initial points.
            if (currentPoint == reducedPointsLeft[index])
            {
                // Check if the values are present and add in this case not again to the new list.
                // This might be the case because in the flow before as an excursion the same values might
                // be added to the list.
                var steppingHeight = yStepType switch
                {
                    YStepsInLine.OnEvenNumberedRows => SteppingHeight.OnEvenNumberedRows,
                    YStepsInLine.OnOddNumberedRows => SteppingHeight.OnOddNumberedRows,
                    _ => SteppingHeight.Arbitrary
                };
                yStepType = YStepsInLine.Undefined;
                // Only the newest entry is compared, so a point is never appended twice in a row,
                // though a repeat of an earlier entry can still be added.
                if (!absolutePoints.Last().Item1.X.Equals(currentPoint.X) ||
                    !absolutePoints.Last().Item1.Y.Equals(currentPoint.Y))
                {
                    absolutePoints.Add(new Tuple<Position<double>, SteppingHeight>(
                        new Position<double>(currentPoint.X, currentPoint.Y),
                        steppingHeight));
                }

                index += 1;
                // The walk stops once the last reduced left point is reached, even if initial
                // points remain.
                if (index == reducedPointsLeft.Count)
                {
                    break;
                }

                peekPoint = reducedPointsLeft[index];
            }
            else // lines in stitches are not orthogonal, we must not place grading points
            {
                // Once both parities have been seen, the state stays mixed until the next kept
                // point. Dropped points on the same row as peekPoint are ignored.
                if (yStepType == YStepsInLine.OnEvenAndOddNumberedRows) // we cannot place continuous stepping any longer,
                {
                }
                else if (!currentPoint.Y.Equals(peekPoint.Y)) // it is one of our y-edge lines, we might place a grading point
                {
                    // The cast truncates, and a negative odd row gives remainder -1, so it still
                    // counts as odd. Example: dropped points on rows 4 and 6 give
                    // OnEvenNumberedRows, while rows 4 and 5 give OnEvenAndOddNumberedRows, which
                    // maps to Arbitrary.
                    if ((int)currentPoint.Y % 2 == 0) // current point on an even row
                    {
                        if (yStepType == YStepsInLine.OnOddNumberedRows)
                        {
                            yStepType = YStepsInLine.OnEvenAndOddNumberedRows;
                        }
                        else if (yStepType == YStepsInLine.Undefined)
                        {
                            yStepType = YStepsInLine.OnEvenNumberedRows;
                        }
                    }
                    else // current point on an odd row
                    {
                        if (yStepType == YStepsInLine.OnEvenNumberedRows)
                        {
                            yStepType = YStepsInLine.OnEvenAndOddNumberedRows;
                        }
                        else if (yStepType == YStepsInLine.Undefined)
                        {
                            yStepType = YStepsInLine.OnOddNumberedRows;
                        }
                    }
                }
            }
        }

        // NOTE: REPETITION for right hand side ...
        yStepType = YStepsInLine.Undefined;
        // The right walk starts at the last reduced right point, or at the one before it when the
        // last two share a Y; in that case the last reduced point is treated as dropped and never
        // appended.
        index = (reducedPointsRight[reducedPointsRight.Count - 1].Y
                .Equals(reducedPointsRight[reducedPointsRight.Count - 2].Y))
            ? reducedPointsRight.Count - 2
            : reducedPointsRight.Count - 1;


        // peekPoint starts at the first reduced right point rather than at the starting index, and
        // then moves to each next reduced point to reach.
        peekPoint = reducedPointsRight[0];

        // Initial right points are walked from the end, so the right edge follows the left edge in
        // reverse order.
        for (var i = rightEndPoints.Count - 1; i >= 0; i--)
        {
            var currentPoint = rightEndPoints[i];

            if (currentPoint == reducedPointsRight[index])
            {
                // Check if the values are present and add in this case not again to the new list.
                // This might be the case because in the flow before as an excursion the same values might
                // be added to the list.
                var steppingHeight = yStepType switch
                {
                    YStepsInLine.OnEvenNumberedRows => SteppingHeight.OnEvenNumberedRows,
                    YStepsInLine.OnOddNumberedRows => SteppingHeight.OnOddNumberedRows,
                    _ => SteppingHeight.Arbitrary
                };
                // The stepping height is taken before the state resets, as on the left side, and a
                // repeat of the last appended point is skipped.
                if (!absolutePoints.Last().Item1.X.Equals(currentPoint.X) ||
                    !absolutePoints.Last().Item1.Y.Equals(currentPoint.Y))
                {
                    absolutePoints.Add(new Tuple<Position<double>, SteppingHeight>(
                        new Position<double>(currentPoint.X, currentPoint.Y),
                        steppingHeight));
                }

                yStepType = YStepsInLine.Undefined;
                index -= 1;
                // The walk stops once reduced point 0 has been reached.
                if (index < 0)
                {
                    break;
                }

                peekPoint = reducedPointsRight[index];
            }
            else // lines in stitches are not orthogonal, we must not place grading points
            {
                if (yStepType == YStepsInLine.OnEvenAndOddNumberedRows) // we cannot place continuous stepping any longer, 
                {
                }
                else if (!currentPoint.Y.Equals(peekPoint.Y)) // it is one of our y-edge lines, we might place a grading point
                {
                    if ((int)currentPoint.Y % 2 == 0) // current point on an even row
                    {
                        if (yStepType == YStepsInLine.OnOddNumberedRows)
                        {
                            yStepType = YStepsInLine.OnEvenAndOddNumberedRows;
                        }
                        else if (yStepType == YStepsInLine.Undefined)
                        {
                            yStepType = YStepsInLine.OnEvenNumberedRows;
                        }
                    }
                    else // current point on an odd row
                    {
                        if (yStepType == YStepsInLine.OnEvenNumberedRows)
                        {
                            yStepType = YStepsInLine.OnEvenAndOddNumberedRows;
                        }
                        else if (yStepType == YStepsInLine.Undefined)
                        {
                            yStepType = YStepsInLine.OnOddNumberedRows;
                        }
                    }
                }
            }
        }
    }

    #endregion

    #region Methods GradingPoints

    /// <summary>
    /// Creates one grading point table item per list entry, skipping entry 0 for non-Base types.
    /// Each item gets the next free main key and the fabric piece's key, and is added to the table
    /// at once. The result keeps the list order and pairs each item with its entry's position and
    /// stepping height.
    /// </summary>
    private List<Tuple<ITableItemRefGradingPoint, Position<double>, SteppingHeight>> CreateGradingPointsForVectorizedShapeElement
        (ITableItemFabricPieceViewModel fabricPieceViewModel, List<Tuple<Position<double>, SteppingHeight>> endPointList,
        ShapeElementType shapeElementType = ShapeElementType.Base)
    {
        var gradingPoints = new List<Tuple<ITableItemRefGradingPoint, Position<double>, SteppingHeight>>();

        for (var i = 0; i < endPointList.Count; i++)
        {
            // For any element type other than Base, entry 0 is the element position and gets no
            // grading point. The base element call uses Base, so every entry gets one there.
            if (i == 0 && shapeElementType != ShapeElementType.Base) // Error (other version): the base element's marker
            {
                continue;
            }

            // CreateMissingShapeElements
            var gradingPoint = (ITableItemRefGradingPoint)fabricPieceViewModel.ShapeCollectionViewModel
                .GradingDataViewModel.TableGradingPointViewModel.DataTable.CreateItem();
            gradingPoint.Key = fabricPieceViewModel.ShapeCollectionViewModel.GradingDataViewModel
                .TableGradingPointViewModel.DataTable.GetNextFreeMainKey();
            gradingPoint.FabricPieceKey = fabricPieceViewModel.Key;
            fabricPieceViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableGradingPointViewModel
                .DataTable.Add(gradingPoint);
            gradingPoints.Add(new Tuple<ITableItemRefGradingPoint, Position<double>, SteppingHeight>
                (gradingPoint, endPointList[i].Item1, endPointList[i].Item2));
        }

        return gradingPoints;
    }

    #endregion
}
