/*
 * Turns enlarged per-pixel arrays of fabric piece numbers and shape flags into direction step
 * lists. Each outline is walked one pixel at a time, clockwise for the left side and
 * anti-clockwise for the right, from an anchor pixel to an end pixel.
 * CreateFabricPieceSteppingList processes each start index in turn. It peels off a rectangular
 * Start area with GetStartRectangle, which zeroes that area in _fabricPieceArray, then traces both
 * sides from a mid anchor and converts them with GetStepsWithFormData. It also attaches
 * per-shape-element steps from GetShapeElements. The trace methods and GetShapeElements share
 * _shapeElementDependentSeparationHashSet, so separation pixels already consumed by a trace are
 * not emitted again as standalone Hole lines. GetRasterElementGeometryPointList is a separate path
 * that outlines one element and compresses its steps into corner points.
 */
using System;
using System.Collections.Generic; 
using System.Windows; 
using Phx.Components; 
using Phx.Components.Data.PatternData; 
using Phx.Components.Data.PatternData.State; 
using Phx.Components.Data.PatternData.Shape; 
using Phx.Components.Data;
using System.Linq; 
using Phx.Components.Business.Base; 
using Phx.Components.ViewModelFactory;

namespace Phx.Components.Business
{
    internal partial class CreateShapeFromPattern : ICreateShapeFromPattern
    {
        // The "no layer" of another version (KwLayer.NotExisting): a fabric piece stepping outside
        // the Kw layers (the per-file "no layer" mark).
        private const KwLayer NoLayer = (KwLayer)0xFE;

        /// <summary>
        /// Marks pixels outside the element in the outline path, and marks a shape element's own
        /// pixels in GetShapeElements before they are labelled; region labels stay below it, so
        /// "&lt; NotPatternSide" separates unlabelled shape pixels from everything else.
        /// </summary>
        private const byte NotPatternSide = 255;
        /// <summary>
        /// Marks pixels outside a shape element's bounding box and its one-pixel frame; it also
        /// caps the region label counter in GetShapeElements, so at most 253 regions receive
        /// labels.
        /// </summary>
        private const byte NoFabricP = 254;
        /// <summary>
        /// Value of pixels not yet marked; after the fill in GetRasterElementGeometryPointList the
        /// pixels still holding it are the ones to outline.
        /// </summary>
        private const byte NoRow = 0;
        /// <summary>
        /// The single value GetSingleStepVectorsInStitches traces when called from
        /// GetRasterElementGeometryPointList.
        /// </summary>
        private const byte NotAssigned = 1;

        /// <summary>
        /// Returns the corner points of one raster element's outline, shifted by
        /// rasterPatternElementPosition; it stores stateDataBase in _stateData first and then works
        /// only on the array returned by GetEnlargedByteArray.
        /// </summary>
        public List<Position<int>> GetRasterElementGeometryPointList(IStateDataBase stateDataBase, Position<int> rasterPatternElementPosition)
        {
            _stateData = stateDataBase;
            List<Position<int>> rasterElementPointList = new List<Position<int>>();

            byte[] enlargedByteArray = GetEnlargedByteArray();
            Fill4Stack(0, 0, enlargedByteArray, 0, 255); // NotPatternSide = 255
            // In the operation above all pixels that are not pattern elements are marked with 255 (NotPatternSide)
            // Now mark all remaining pixels which are not target pixels with 1 (NotAssigned)
            for (int i = 0; i < enlargedByteArray.Length; i++)
            {
                // Pixels the fill left at zero are the ones to outline; turning them into
                // NotAssigned gives the tracer one target value to follow.
                if (enlargedByteArray[i] == NoRow)
                {
                    enlargedByteArray[i] = NotAssigned;
                }
            }

            // The trace starts at the first NotAssigned pixel in row-major order and returns one
            // direction per step; startPixelState comes back already shifted by one in each axis.
            List<IFabricPieceBusinessBase.Direction> singleStepVectorList =
                GetSingleStepVectorsInStitches(enlargedByteArray, NotAssigned, out Position<int> startPixelState);
            // Top with length 0 primes the run compression: the trace's first step is Top, its
            // start direction, so that step only extends this empty run to 1 instead of emitting a
            // point.
            IFabricPieceBusinessBase.Direction lastVector = IFabricPieceBusinessBase.Direction.Top;
            int vectorLength = 0;
            // The first corner is the start pixel in element coordinates plus the element's raster
            // position, e.g. start (5,3) in the enlarged array gives startPixelState (4,2), and
            // with position (100,40) the point is (104,42).
            Position<int> actNextPosition = new Position<int>(
                startPixelState.X + rasterPatternElementPosition.X,
                startPixelState.Y + rasterPatternElementPosition.Y);
            rasterElementPointList.Add(actNextPosition);
            // Consecutive equal directions collapse into one run; a point is added only when the
            // direction changes, at the end of the previous run. E.g. Top, Top, Right: the two
            // Tops make length 2, at Right the point (x, y+2) is added and the Right run starts at
            // length 1. A run still open when the list ends adds no point.
            foreach (IFabricPieceBusinessBase.Direction vector in singleStepVectorList)
            {
                if (vector == lastVector)
                {
                    vectorLength++;
                    continue;
                }

                switch (lastVector)
                {
                    // Top increases Y and Bottom decreases it, matching
                    // GetNextPixelCoordinateClockwise, where a Top step goes to y+1.
                    case IFabricPieceBusinessBase.Direction.Top:
                        Position<int> pos1 = new Position<int>(actNextPosition.X, actNextPosition.Y + vectorLength);
                        rasterElementPointList.Add(pos1);
                        actNextPosition = pos1;
                        break;
                    case IFabricPieceBusinessBase.Direction.Right:
                        Position<int> pos2 = new Position<int>(actNextPosition.X + vectorLength, actNextPosition.Y);
                        rasterElementPointList.Add(pos2);
                        actNextPosition = pos2;
                        break;
                    case IFabricPieceBusinessBase.Direction.Bottom:
                        Position<int> pos3 = new Position<int>(actNextPosition.X, actNextPosition.Y - vectorLength);
                        rasterElementPointList.Add(pos3);
                        actNextPosition = pos3;
                        break;
                    case IFabricPieceBusinessBase.Direction.Left:
                        Position<int> pos4 = new Position<int>(actNextPosition.X - vectorLength, actNextPosition.Y);
                        rasterElementPointList.Add(pos4);
                        actNextPosition = pos4;
                        break;
                }

                lastVector = vector;
                // The step that changed direction counts as the first step of the new run.
                vectorLength = 1;
            }

            return rasterElementPointList;
        }

        // startIndexes are indexes of pre-existing pattern pixels that are next to middle separations
        private void CreateFabricPieceSteppingList(List<int> startIndexes)
        {
            // Go through each index of a pixel directly after a separation
            foreach (int i in startIndexes)
            {
                // The piece number at the start pixel selects which pixels belong to the piece in
                // every later scan; a piece appearing at several start indexes may yield several
                // steppings.
                byte actFabricPieceNumber =
                    _fabricPieceArray[i]; // for processing that pattern, store the pattern element number

                // Splits the row-major index, e.g. width 50 and index 263 give column 13, row 5.
                int startColumn = i % _enlargedWidth;
                int startRow = i / _enlargedWidth;
                // The scan from the right edge sets maxColumn to the rightmost pixel of the same
                // piece in this row, without requiring the pixels between to be filled; it cannot
                // pass startColumn, which always matches.
                int maxColumn = startColumn;

                // Go through all remaining indexes of the top Start row to find the rightmost Start row index
                for (int column = (_enlargedWidth - 1); column >= startColumn; column--)
                {
                    // pattern element number found?
                    if (_fabricPieceArray[(startRow * _enlargedWidth) + column] == actFabricPieceNumber)
                    {
                        maxColumn = column;
                        break;
                    }
                }

                // If GetStartRectangle returns false, these hold the defaults it assigns before
                // any return, and both doubling widths stay 0.
                Int32Rect startRectangle;
                Position<int> postStartPos;
                KeKey16 startKeKey;
                int doublingWidthLeft = 0;
                int doublingWidthRight = 0;

                // A rectangular area could be found...
                if (GetStartRectangle(startRow, startColumn, maxColumn,
                        actFabricPieceNumber, out startRectangle, out postStartPos, out startKeKey))
                {
                    // Startrectangle may be plugged together - start pixel may have moved right
                    startColumn = postStartPos.X;
                    // postStartPos is the leftmost piece pixel in the first row after the
                    // rectangle; the rectangle pixels are already zero, so the rightmost-column
                    // scan that follows measures that row only.
                    startRow = postStartPos.Y;

                    // Pre-determine the x value to properly calculate the doubling width
                    for (int column = (_enlargedWidth - 1); column >= startColumn; column--)
                    {
                        // pattern element number found?
                        if (_fabricPieceArray[(startRow * _enlargedWidth) + column] == actFabricPieceNumber)
                        {
                            maxColumn = column;
                            break;
                        }
                    }

                    // The doubling widths say how far the rectangle reaches past the new start row
                    // on each side. E.g. rectangle X 10, width 6 (last column 15), startColumn 12,
                    // maxColumn 13 gives left 2, right 2; with maxColumn 17 the right width is -2,
                    // the signs differ and both reset to 0. Math.Sign(0) is 0, so a zero width
                    // paired with a non-zero one also resets both.
                    if ((startRectangle.X != startColumn) ||
                        (startRectangle.X + startRectangle.Width - 1) != maxColumn)
                    {
                        doublingWidthLeft = startColumn - startRectangle.X;
                        doublingWidthRight = (startRectangle.X + startRectangle.Width - 1) - maxColumn;
                        // left width and right width ought to have the same sign; otherwise nonsensical,
                        if (Math.Sign(doublingWidthLeft) != Math.Sign(doublingWidthRight))
                        {
                            doublingWidthLeft = 0;
                            doublingWidthRight = 0;
                        }
                    }
                }

                // The anchor is the integer midpoint, e.g. columns 12 and 17 give 14.
                int anchorPositionXAxis = ((startColumn + maxColumn) / 2);

                Position<int> anchorPosition = new Position<int>(anchorPositionXAxis, startRow);
                // One list instance is passed to both step conversions and to GetShapeElements,
                // and stored on the result, so all of them share it.
                List<BorderDataExchangeRange> borderDataExchangeRangeList = new List<BorderDataExchangeRange>();

                // Get the stepping of the pattern element that will start to plot to the MCall from the anchorPosition
                Position<int> designEndPixel;
                IFabricPieceBusinessBase.Direction leftEndDirection;
                // The left trace also fixes designEndPixel and leftEndDirection, which the right
                // trace needs as its stop condition; the list is empty only when GetEndPixel found
                // no end pixel, and then the piece is skipped.
                List<IFabricPieceBusinessBase.Direction> leftSingleStepVectorList = this
                    .GetLeftSingleStepVectorsInStitches(_fabricPieceArray, actFabricPieceNumber, anchorPosition,
                    out designEndPixel, out leftEndDirection);
                if (leftSingleStepVectorList.Count == 0)
                {
                    continue;
                }

                List<IFabricPieceBusinessBase.Direction> rightSingleStepVectorList = this
                    .GetRightSingleStepVectorsInStitches(_fabricPieceArray, actFabricPieceNumber, anchorPosition,
                    designEndPixel, leftEndDirection);

                // The bool selects the side, true for left and false for right;
                // default(ShapeElementType) is used for the piece's main outline.
                List<MainLineSteps> leftFormDataSteps = 
                    GetStepsWithFormData(leftSingleStepVectorList, true, anchorPosition, borderDataExchangeRangeList, default(ShapeElementType));
                List<MainLineSteps> rightFormDataSteps = 
                    GetStepsWithFormData(rightSingleStepVectorList, false, anchorPosition, borderDataExchangeRangeList, default(ShapeElementType));
                
                // If neither side converts into any step, no stepping is stored for this start
                // index.
                if (leftFormDataSteps.Count + rightFormDataSteps.Count == 0)
                {
                    continue;
                }

                // FabricPieceHeight counts rows inclusively, e.g. anchor row 8 and end row 43 give
                // 36. GetShapeElements runs inside this initializer, after both side traces, so
                // the separations those traces marked are already excluded from its standalone
                // Hole lines.
                FabricPieceStepping fabricPieceStepping = new FabricPieceStepping
                {
                    FabricPieceNumber = actFabricPieceNumber,
                    LeftFormDataSteps = leftFormDataSteps,
                    RightFormDataSteps = rightFormDataSteps,
                    AnchorPositionX = anchorPosition.X,
                    AnchorPositionY = anchorPosition.Y,
                    ShapeElementStepList = GetShapeElements(actFabricPieceNumber, borderDataExchangeRangeList),
                    StartKeKey = startKeKey,
                    DoublingWidthLeft = doublingWidthLeft,
                    DoublingWidthRight = doublingWidthRight,
                    StartRectangle = startRectangle,
                    BorderDataExchangeRangeList = borderDataExchangeRangeList,
                    FabricPieceHeight = designEndPixel.Y - anchorPosition.Y + 1,
                    KwLayer = NoLayer,
                    FormPieceType = KwFormPieceType.Unfolded
                };

                // Steppings are appended in the order of startIndexes, each with at least one
                // step.
                _fabricPieceSteppingList.Add(fabricPieceStepping);
            }
        } 
        
        /// <summary>
        /// Tests whether the piece begins with a rectangle of Start-flagged pixels spanning
        /// firstColumn to lastColumn from row onward. Each row of the rectangle must hold the piece
        /// across exactly those columns and nowhere outside them, with the exception of
        /// triangular-step rows and their window. The rectangle ends at the first row whose
        /// leftmost piece pixel is missing or lacks the Start flag. On success it returns the
        /// rectangle, the next start pixel and the KeKey16 left of the first pixel, and erases the
        /// rectangle from _fabricPieceArray.
        /// </summary>
        private bool GetStartRectangle(
            int row, 
            int firstColumn, 
            int lastColumn, 
            int fabricPieceIndex, 
            out Int32Rect startRectangle, 
            out Position<int> postStartPos, 
            out KeKey16 startKeKey)
        {
            // The out values are set first, so every false return leaves them at these defaults.
            startRectangle = new Int32Rect();
            postStartPos = new Position<int>();
            startKeKey = new KeKey16();

            int lastPixelColumnIndex = 0;
            int lastRowWithStartStitches = 0;
            bool triangularStepFound = false;
            // The window (first, last) is exclusive at both ends and starts empty: for columns 10
            // to 15 first is (10+15+1)/2 = 13 and last is 14, and no integer lies strictly between
            // them.
            int triangularStepFirstIndex = (firstColumn + lastColumn + 1) / 2; // integer divisions as index base !
            int triangularStepLastIndex = triangularStepFirstIndex + 1;
            // The Start row itself must be this piece and flagged Start at every column from
            // firstColumn to lastColumn.
            for (int i = firstColumn; i <= lastColumn; i++)
            {
                if (_fabricPieceArray[(row * _enlargedWidth) + i] != fabricPieceIndex)
                {
                    // no rectangle found, because all Start row stitches must have the same pattern element number 
                    return false;
                }

                if ((_shapeInfoArray[(row * _enlargedWidth) + i] & ShapeInfoType.Start) != ShapeInfoType.Start)
                {
                    return false;
                }

            }

            // Go through the whole image from Start row down
            for (int actRow = (row + 1); actRow < _enlargedHeight; actRow++)
            {
                bool endRowFound = false;

                // ---
                // build tec requirement - triangular step as third fabric piece element:
                // requirements: 
                //  - one colored stitch only
                //  - same action front and rear
                //  - max three stitches front and rear
                // ---
                IRowData getOrgRow0 = SinglePatternDataViewModel.DesignState.GetRowByIndex(actRow-1);
                // The design row is read at actRow-1, one below the enlarged row index, the same
                // shift used for the row and column of startKeKey further down.
                INeedleDataNeedleActionFront actFront0 = getOrgRow0.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
                INeedleDataNeedleActionRear actRear0 = getOrgRow0.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
                INeedleDataColorIndexFront colorFront0 = getOrgRow0.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront);
                // A row with a single front color, Stitch on both front and rear, and fewer than
                // four occurrence entries on each side counts as a triangular step; such a row
                // skips every pixel check below and cannot end the rectangle.
                if (((colorFront0.Occurrences.Count == 1) && (actFront0.Occurrences.Contains(NeedleActionId.Stitch))  &&
                        (actRear0.Occurrences.Contains(NeedleActionId.Stitch))) &&
                        (actFront0.Occurrences.Count < 4) && (actRear0.Occurrences.Count < 4))
                {
                    // The window is measured only on the first such row and then reused for all
                    // later rows.
                    if (!triangularStepFound)
                    {
                        // Design column c lines up with enlarged column c+1. With the first front
                        // stitch at design column f and the last at l, the window (f, l+2)
                        // excludes enlarged columns f+1 to l+1, exactly the stitched ones. A bound
                        // keeps its earlier value if its scan finds no stitch.
                        for (int i = firstColumn-1; i < lastColumn; i++)
                        {
                            if (actFront0[i] == NeedleActionId.Stitch)
                            {
                                triangularStepFirstIndex = i;
                                break;
                            }
                        }

                        for (int i = lastColumn - 1; i > triangularStepFirstIndex; i--)
                        {
                            if (actFront0[i] == NeedleActionId.Stitch)
                            {
                                triangularStepLastIndex = i + 2;
                                break;
                            }
                        }
                    }

                    triangularStepFound = true;
                }
                else
                {
                    // Go through all pixel columns of the actual page line
                    for (int i = 0; i < _enlargedWidth; i++)
                    {
                        // Is there a fabric piece of the Start area element number?
                        if (_fabricPieceArray[(actRow * _enlargedWidth) + i] == fabricPieceIndex)
                        {
                            // Only the leftmost piece pixel of the row is examined; its column is
                            // kept so that a terminating row reports where the piece continues.
                            lastPixelColumnIndex = i;
                            // Is it a Start row pixel?
                            if ((_shapeInfoArray[(actRow * _enlargedWidth) + i] & ShapeInfoType.Start) ==
                                ShapeInfoType.Start)
                            {
                                endRowFound = true;
                            }

                            break;
                        }
                    }

                    // no more start stitches enough to find any fabric piece part?
                    if (endRowFound == false)
                    {
                        // This row's index becomes both the exclusive end of the rectangle and the
                        // post-start row.
                        lastRowWithStartStitches = actRow;
                        break;
                    }

                    // --- left part from current y line ---
                    // check if the stitches are left to the minimum fabric x-coordinate
                    for (int i = 0; i < firstColumn; i++)
                    {
                        if (_fabricPieceArray[(actRow * _enlargedWidth) + i] == fabricPieceIndex)
                        {
                            // no rectangle found, because the left side of the current row must not contain the search fabric piece number
                            return false;
                        }
                    }

                    // --- inner part from current y line ---
                    for (int i = firstColumn; i <= lastColumn; i++)
                    {
                        // except the window for the triangular step
                        if ((i > triangularStepFirstIndex) && (i < triangularStepLastIndex))
                        {
                            continue;
                        }

                        if (_fabricPieceArray[(actRow * _enlargedWidth) + i] != fabricPieceIndex)
                        {
                            // no rectangle found, because all stitches have to have the same fabric piece number 
                            return false;
                        }

                        if ((_shapeInfoArray[(actRow * _enlargedWidth) + i] & ShapeInfoType.Start) !=
                            ShapeInfoType.Start)
                        {
                            // no rectangle found, because all stitches have to be of type Start 
                            return false;
                        }
                    }

                    // --- right part from current y line  ---
                    for (int i = (lastColumn + 1); i < _enlargedWidth; i++)
                    {
                        // search if an element stitch occurs on the right side of the target x coordinate
                        if (_fabricPieceArray[(actRow * _enlargedWidth) + i] == fabricPieceIndex)
                        {
                            // no rectangle found, because there are pattern elements on the target x coordinate of the 
                            // right side of the actual row
                            return false;
                        }
                    }
                }
            }

            // The height excludes the terminating row. E.g. row 3, columns 10 to 15, Start through
            // row 7, and row 8 whose leftmost piece pixel at column 11 lacks Start give the
            // rectangle (10,3,6,5) and postStartPos (11,8).
            startRectangle = new Int32Rect(firstColumn, row, (lastColumn - firstColumn + 1),
                (lastRowWithStartStitches - row));
            postStartPos = new Position<int>(lastPixelColumnIndex, lastRowWithStartStitches);

            // The KeKey is read from state row row-1 at column firstColumn-1, the design cell of
            // the rectangle's top-left pixel under the one-pixel shift, with racking not applied.
            startKeKey = _stateData.GetRowByIndex(row - 1).GetNeedleDataAt<KeKey16>(NeedleDataKind.KeKey, firstColumn - 1, useRacking: false);

            // Start rectangle stitches are removed from the fabric piece array
            for (int actRow = startRectangle.Y; actRow < (startRectangle.Y + startRectangle.Height); actRow++)
            {
                // Zeroing removes the rectangle from every later scan of _fabricPieceArray,
                // including the traces started from postStartPos, so this must run after the
                // rectangle is fixed.
                for (int actColumn = startRectangle.X; actColumn < (startRectangle.X + startRectangle.Width);
                     actColumn++)
                {
                    _fabricPieceArray[(actRow * _enlargedWidth) + actColumn] = 0;
                }
            }

            return true;
        }

        /// <summary>
        /// For one fabric piece, builds step lists for each type in _usedShapeElementTypes. The
        /// type's pixels are copied into a scratch array, enclosed gaps are filled and connected
        /// regions are labelled. Each region is traced left and right from an anchor, which is
        /// taken from a separation or color border above it when one is found. Afterwards, each
        /// vertical run of the piece's separation pixels not yet consumed becomes its own Hole
        /// entry, with the same Top steps used for both sides.
        /// </summary>
        private List<ShapeElementSteps> GetShapeElements(
            byte fabricPieceNumber, 
            List<BorderDataExchangeRange> borderDataExchangeRanges)
        {
            var shapeElementStepList = new List<ShapeElementSteps>();

            for (int i = 0; i < _usedShapeElementTypes.Length; i++)
            {
                ShapeInfoType shapeElementType = _usedShapeElementTypes[i];

                // first determine the final size of the region of the pattern element
                bool isShape = false;
                // A fresh scratch array per type keeps one type's labels from mixing with
                // another's.
                byte[] pixelArrayFromShapeElement = new byte[_fabricPieceArray.Length];
                (int minX, int maxX, int minY, int maxY) = (Int32.MaxValue, Int32.MinValue, Int32.MaxValue, Int32.MinValue);

                // The outer rows and columns are never copied, so minX and minY are at least 1 and
                // maxX, maxY at most size minus 2, which keeps every minus-one and plus-one
                // neighbour used below inside the array.
                for (int row = 1; row < (_enlargedHeight - 1); row++) // border rows should not be affected
                {
                    for (int column = 1; column < (_enlargedWidth - 1); column++) // border columns should not be affected
                    {
                        int actArrayPos = (row * _enlargedWidth) + column;
                        if ((_fabricPieceArray[actArrayPos] == fabricPieceNumber) &&
                            ((_shapeInfoArray[actArrayPos] & shapeElementType) == shapeElementType))
                        {
                            minX = Math.Min(column, minX);
                            maxX = Math.Max(column, maxX);
                            minY = Math.Min(row, minY);
                            maxY = Math.Max(row, maxY);
                            // Shape pixels get NotPatternSide, the value the labelling loop below
                            // looks for.
                            pixelArrayFromShapeElement[actArrayPos] = NotPatternSide;
                            isShape = true;
                        }
                    }
                }

                // A type absent from this piece yields no entry.
                if (!isShape)
                {
                    continue;
                }

                // Set NoFabricP to ...
                // ... pixel areas beyond x,y values of found shape pixels 
                for (int row = 0; row < _enlargedHeight; row++)
                {
                    // Rows more than one away from the box, and columns left of minX-1 or right of
                    // maxX+1, become NoFabricP; this leaves a one-pixel zero frame around the box,
                    // and the fill that follows is seeded at its corner (minX-1, minY-1).
                    if ((row < (minY - 1)) || (row > (maxY + 1)))
                    {
                        for (int column = 0; column < _enlargedWidth; column++)
                        {
                            pixelArrayFromShapeElement[(row * _enlargedWidth) + column] = NoFabricP;
                        }
                    }
                    else
                    {
                        for (int column = 0; column < (minX - 1); column++)
                        {
                            pixelArrayFromShapeElement[(row * _enlargedWidth) + column] = NoFabricP;
                        }

                        for (int column = (maxX + 2); column < _enlargedWidth; column++)
                        {
                            pixelArrayFromShapeElement[(row * _enlargedWidth) + column] = NoFabricP;
                        }
                    }
                }

                //Set NoFabricP for all enclosed shape elements
                Fill4Stack(minX - 1, minY - 1, pixelArrayFromShapeElement, 0, NoFabricP);

                // Zeros still left inside the box after the fill become shape pixels, so gaps
                // enclosed by the shape join its region.
                for (int row = minY; row <= maxY; row++)
                {
                    for (int column = minX; column <= maxX; column++)
                    {
                        int actPixelPosition = (row * _enlargedWidth) + column;
                        if (pixelArrayFromShapeElement[actPixelPosition] == 0)
                        {
                            pixelArrayFromShapeElement[actPixelPosition] = NotPatternSide;
                        }
                    }
                }

                // Labels start at 1 and rise with each region met in row-major order; once the
                // counter reaches NoFabricP the scan stops, so at most 253 regions get labels.
                // Labelled pixels, NoFabricP and 0 are all below NotPatternSide and are skipped.
                byte processedValue = 0;
                List<int> startIndexList = new List<int>();
                for (int i1 = 0; i1 < pixelArrayFromShapeElement.Length; i1++)
                {
                    // for each element stitch - starting from left next to bottom - go up until a non element
                    // stitch occurs. Mark each element stitch with the processing value...

                    if (pixelArrayFromShapeElement[i1] < NotPatternSide)
                    {
                        continue;
                    }

                    processedValue = (byte) (processedValue + 1);

                    if (processedValue == NoFabricP) // looks for reset...
                    {
                        break;
                    }

                    // A region's start index is its first pixel in row-major order, the smallest
                    // row and then the smallest column.
                    startIndexList.Add(i1);

                    // Fill4Stack gets the pixel's column and row, NotPatternSide as the value to
                    // replace and the new label.
                    Fill4Stack(i1 % _enlargedWidth, i1 / _enlargedWidth, pixelArrayFromShapeElement, NotPatternSide,
                        processedValue);
                }

                foreach (int startIndex in startIndexList)
                {
                    // Despite the variable name, the value here is the region label written by the
                    // fill, not the piece number.
                    byte actFabricPieceNumber =
                        pixelArrayFromShapeElement[
                            startIndex]; // for processing that pattern, store the pattern element number
                    int startRow = startIndex / _enlargedWidth;
                    int startColumn = startIndex % _enlargedWidth;

                    // Unlike CreateFabricPieceSteppingList, the run here is contiguous and stops
                    // at the first column holding another value.
                    int maxColumn = startColumn;

                    // Go through all remaining indexes of the top Start row to find the rightmost Start row index
                    for (int column = (startColumn + 1); column < _enlargedWidth; column++)
                    {
                        // pattern element number found?
                        if (pixelArrayFromShapeElement[(startRow * _enlargedWidth) + column] ==
                            actFabricPieceNumber)
                        {
                            maxColumn = column;
                        }
                        else
                        {
                            break;
                        }
                    }

                    // The default anchor is the run's midpoint, e.g. columns 20 to 25 give 22.
                    int anchorPositionX =
                        (startColumn + maxColumn) / 2; // init for standard navigation with right steps up

                    // If shape is a docking or a separation, there may be a line that connect both child pieces of the 
                    // parent fabric piece. This line ought to border on separations or docking divisions at the top.
                    // If so, this line should be set as anchor point of the child shape.
                    for (int column = startColumn - 1; column <= maxColumn; column++)
                    {
                        if (shapeElementType == ShapeInfoType.Docking)
                        {
                            if (((_shapeInfoArray[((startRow - 1) * _enlargedWidth) + column] &
                                  ShapeInfoType.BorderColorDivision) != 0) /* Color border */ ||
                                ((_shapeInfoArray[((startRow - 1) * _enlargedWidth) + column] &
                                  ShapeInfoType.Separation) != 0) /* Separation */)
                            {
                                anchorPositionX = column;
                                break;
                            }
                        }
                        else if ((_shapeInfoArray[((startRow - 1) * _enlargedWidth) + column] &
                                  ShapeInfoType.Separation) != 0) /* Separation */
                        {
                            anchorPositionX = column;
                            break;
                        }
                    }

                    int anchorPositionY = startRow;

                    Position<int> anchorPosition = new Position<int>(anchorPositionX, anchorPositionY);

                    Position<int> designEndPixel;
                    IFabricPieceBusinessBase.Direction leftEndDirection;

                    // Get the stepping of the pattern element that will start to plot to the MCall from the anchorPosition
                    List<IFabricPieceBusinessBase.Direction> leftSingleStepVectorList =
                        GetLeftSingleStepVectorsInStitches(pixelArrayFromShapeElement, actFabricPieceNumber,
                            anchorPosition, out designEndPixel, out leftEndDirection);

                    List<IFabricPieceBusinessBase.Direction> rightSingleStepVectorList =
                        GetRightSingleStepVectorsInStitches(pixelArrayFromShapeElement, actFabricPieceNumber,
                            anchorPosition, designEndPixel, leftEndDirection);

                    // Add left and right bottom separations until other regions are reached
                    for (int row = anchorPosition.Y - 1; row >= 0; row--)
                    {
                        if (((_shapeInfoArray[(_enlargedWidth * row) + anchorPosition.X] &
                              ShapeInfoType.Separation) == 0) /* Separation */ &&
                            ((shapeElementType != ShapeInfoType.Docking) || ((_shapeInfoArray[(_enlargedWidth * row) + anchorPosition.X] & ShapeInfoType.BorderColorDivision) == 0)) /* Color border */)
                        {
                            break;
                        }

                        leftSingleStepVectorList.Insert(0, IFabricPieceBusinessBase.Direction.Top);
                        rightSingleStepVectorList.Insert(0, IFabricPieceBusinessBase.Direction.Top);
                        anchorPosition = new Position<int>(anchorPosition.X, row);

                        // Only real separations, not color borders, are recorded as consumed.
                        if ((_shapeInfoArray[(_enlargedWidth * row) + anchorPosition.X] & ShapeInfoType.Separation) != 0) // Separation
                        {
                            _shapeElementDependentSeparationHashSet.Add((_enlargedWidth * row) + anchorPosition.X);
                        }

                    }

                    // If the left trace ended heading Top, the walk continues in the column one
                    // left of the end pixel, otherwise in its own column, e.g. end (30,45) heading
                    // Top gives x 29.
                    int x = ((byte) leftEndDirection == (byte) IFabricPieceBusinessBase.Direction.Top)
                        ? designEndPixel.X - 1
                        : designEndPixel.X;

                    // From the row after the end pixel, Top is appended to both sides for as long
                    // as that column holds a separation or, for Docking, a color border.
                    for (int row = designEndPixel.Y + 1; row < _enlargedHeight; row++)
                    {
                        if (((_shapeInfoArray[(_enlargedWidth * row) + x] & ShapeInfoType.Separation) == 0) /* Separation */ &&
                            ((shapeElementType != ShapeInfoType.Docking) || ((_shapeInfoArray[(_enlargedWidth * row) + x] & ShapeInfoType.BorderColorDivision) == 0)) /* Color border */)
                        {
                            break;
                        }

                        leftSingleStepVectorList.Add(IFabricPieceBusinessBase.Direction.Top);
                        rightSingleStepVectorList.Add(IFabricPieceBusinessBase.Direction.Top);
                        
                        // This checks x, so the column recorded is the one just followed.
                        if ((_shapeInfoArray[(_enlargedWidth * row) + x] & ShapeInfoType.Separation) != 0) // Separation
                        {
                            _shapeElementDependentSeparationHashSet.Add((_enlargedWidth * row) + x);
                        }
                    }

                    // Hole maps to Hole, Neck and VNeck map to Neck, and Docking, KnitThroughNeck
                    // and any other type keep the default value.
                    ShapeElementType shapeElementTypeApplied = default; // other version: = ShapeElementType.Invalid;
                    switch (shapeElementType)
                    {
                        case ShapeInfoType.Hole:
                            shapeElementTypeApplied = ShapeElementType.Hole;
                            break;
                        case ShapeInfoType.Docking:
                            // other version: shapeElementTypeApplied = ShapeElementType.DockingDivision;
                            break;
                        case ShapeInfoType.KnitThroughNeck:
                            // other version: shapeElementTypeApplied = ShapeElementType.KnitThroughNeck;
                            break;
                        case ShapeInfoType.Neck:
                        case ShapeInfoType.VNeck:
                            shapeElementTypeApplied = ShapeElementType.Neck;
                            break;
                    }

                    List<MainLineSteps> leftSteps = GetStepsWithFormData(leftSingleStepVectorList, true, anchorPosition, borderDataExchangeRanges, shapeElementTypeApplied);
                    List<MainLineSteps> rightSteps = GetStepsWithFormData(rightSingleStepVectorList, false, anchorPosition, borderDataExchangeRanges, shapeElementTypeApplied);

                    // Regions whose conversion yields no steps are dropped.
                    if ((leftSteps.Count + rightSteps.Count) != 0)
                    {
                        shapeElementStepList.Add(new ShapeElementSteps
                        {
                            LeftElementFormDataSteps = leftSteps,
                            RightElementFormDataSteps = rightSteps,
                            AnchorPosition = anchorPosition,
                            ShapeElementType = shapeElementTypeApplied
                        });
                    }
                }
            }

            // Separation pixels of this piece that no trace consumed become standalone lines. The
            // index-order scan meets the top cell (lowest row) of a vertical run first, and
            // marking the cells below it as consumed makes each run yield one entry. E.g.
            // separations in rows 20, 21 and 22 of column 7 give one entry at (7,20) with three
            // Top steps.
            for (var index = 0; index < _shapeInfoArray.Length; index++)
            {
                if ((_fabricPieceArray[index] == fabricPieceNumber) && ((_shapeInfoArray[index] & ShapeInfoType.Separation) != 0) && 
                        (!_shapeElementDependentSeparationHashSet.Contains(index)))
                {
                    var leftSingleStepVectorList = new List<IFabricPieceBusinessBase.Direction> { IFabricPieceBusinessBase.Direction.Top }; 
                    
                    int row = index / _enlargedWidth;
                    int column = index % _enlargedWidth;

                    _shapeElementDependentSeparationHashSet.Add(index);
                    // The run below continues on the separation flag alone, without checking the
                    // piece number.
                    for (var belowIndex = index + _enlargedWidth; belowIndex < _shapeInfoArray.Length; belowIndex += _enlargedWidth)
                    {
                        if ((_shapeInfoArray[belowIndex] & ShapeInfoType.Separation) == 0)
                        {
                            break;
                        }

                        leftSingleStepVectorList.Add(IFabricPieceBusinessBase.Direction.Top);
                        _shapeElementDependentSeparationHashSet.Add(belowIndex);
                    }
                    var position = new Position<int>(column, row);

                    // The same step list is converted for both sides, with the Hole type.
                    var leftSteps = GetStepsWithFormData(leftSingleStepVectorList, true, position, borderDataExchangeRanges, ShapeElementType.Hole);
                    var rightSteps = GetStepsWithFormData(leftSingleStepVectorList, false, position, borderDataExchangeRanges, ShapeElementType.Hole);

                    shapeElementStepList.Add(new ShapeElementSteps
                    {
                        LeftElementFormDataSteps = leftSteps,
                        RightElementFormDataSteps = rightSteps,
                        AnchorPosition = position,
                        ShapeElementType = ShapeElementType.Hole
                    });
                }
            }

            return shapeElementStepList;
        }

        /// <summary>
        /// Traces the left side clockwise over pixels equal to targetIndex, from the anchor to the
        /// end pixel chosen by GetEndPixel, and returns one direction per step. endPixel and
        /// endDirection are passed out for the right trace. The list is empty, and endPixel is
        /// (-1,-1), when no pixel matches.
        /// </summary>
        private List<IFabricPieceBusinessBase.Direction> GetLeftSingleStepVectorsInStitches(
            byte[] array, 
            byte targetIndex,
            Position<int> anchorPosition, 
            out Position<int> endPixel,
            out IFabricPieceBusinessBase.Direction endDirection)
        {
            // Right stays the end direction unless GetEndPixel switches it to Top, which it does
            // only in its first early return.
            endDirection = IFabricPieceBusinessBase.Direction.Right;
            Position<int> startPixel = anchorPosition;
            var startDirection = IFabricPieceBusinessBase.Direction.Left;

            // anchor pixel is not part of the element: start right of it going up
            if (array[(anchorPosition.Y * _enlargedWidth) + anchorPosition.X] != targetIndex)
            {
                startPixel = new Position<int>(anchorPosition.X + 1, anchorPosition.Y);
                startDirection = IFabricPieceBusinessBase.Direction.Top;
            }

            List<IFabricPieceBusinessBase.Direction> leftSingleStepVectorList =
                new List<IFabricPieceBusinessBase.Direction>();

            // Get end pixel position and end direction to start raster regression against start pixel and start direction
            endPixel = GetEndPixel(array, targetIndex, anchorPosition, ref endDirection);

            if (endPixel.X == -1) // given the case no end pixel exists for this element
            {
                return leftSingleStepVectorList;
            }

            var actPixel = startPixel;
            bool stop;

            // For the actPixel the next pixel gets computed and the vector from actPixel to the next pixel gets added. 
            // Raster regression terminates when start pixel and start direction are reached again.
            do
            {
                // The stop test runs before the step is stored, so the step taken at the end pixel
                // in the end direction is the last one in the list.
                stop = actPixel.Equals(endPixel) && (startDirection == endDirection);
                leftSingleStepVectorList.Add(startDirection);
                actPixel = GetNextPixelCoordinateClockwise(actPixel, ref startDirection, array, targetIndex);
            } while (!stop);

            // Separations below the end pixel are added as steps from the end pixel down to the anchor row.
            for (int row = endPixel.Y; row >= anchorPosition.Y; row--)
            {
                // The walk stops at the first row without the Separation flag; each cell walked is
                // marked consumed, so GetShapeElements will not turn it into a standalone Hole
                // line.
                if ((_shapeInfoArray[(_enlargedWidth * row) + endPixel.X] & ShapeInfoType.Separation) != ShapeInfoType.Separation)
                {
                    break;
                }

                leftSingleStepVectorList.Add(IFabricPieceBusinessBase.Direction.Bottom);
                _shapeElementDependentSeparationHashSet.Add((_enlargedWidth * row) + endPixel.X);
            }

            return leftSingleStepVectorList;
        }

        /// <summary>
        /// Traces the right side anti-clockwise from the anchor, stopping at an end pixel and
        /// direction derived from the left trace's result. It then appends Bottom steps for the
        /// separations in the column left of the end pixel.
        /// </summary>
        private List<IFabricPieceBusinessBase.Direction> GetRightSingleStepVectorsInStitches(
            byte[] array,
            byte targetIndex,
            Position<int> anchorPosition,
            Position<int> endPixel,
            IFabricPieceBusinessBase.Direction leftEndDirection)
        {
            IFabricPieceBusinessBase.Direction startDirection;
            Position<int> startPixel = anchorPosition;

            List<IFabricPieceBusinessBase.Direction> rightSingleStepVectorList =
                new List<IFabricPieceBusinessBase.Direction>();

            // If the pixel right of the anchor belongs to the element, the trace starts there
            // heading Right; otherwise it starts at the anchor heading Top.
            if (array[(startPixel.Y * _enlargedWidth) + startPixel.X + 1] == targetIndex)
            {
                startDirection = IFabricPieceBusinessBase.Direction.Right;
                startPixel = new Position<int>(startPixel.X + 1, startPixel.Y);
            }
            else
            {
                startDirection = IFabricPieceBusinessBase.Direction.Top;
            }

            Position<int> actPixel = startPixel;

            bool stop;

            IFabricPieceBusinessBase.Direction endDirection;

            // If the left side ended heading Top, the right side ends at the same pixel heading
            // Left. Otherwise the diagonal pixel (x+1, y+1), if in the element, becomes the end
            // heading Bottom; failing that, (x+1, y) becomes the end heading Left; else the same
            // pixel heading Top. E.g. end (30,45) with (31,46) in the element gives (31,46)
            // heading Bottom.
            if ((byte) leftEndDirection == (byte) IFabricPieceBusinessBase.Direction.Top)
            {
                endDirection = IFabricPieceBusinessBase.Direction.Left;
            }
            else if (array[((endPixel.Y + 1) * _enlargedWidth) + endPixel.X + 1] == targetIndex)
            {
                endPixel = new Position<int>(endPixel.X + 1, endPixel.Y + 1);
                endDirection = IFabricPieceBusinessBase.Direction.Bottom;
            }
            else if (array[(endPixel.Y * _enlargedWidth) + endPixel.X + 1] == targetIndex)
            {
                endPixel = new Position<int>(endPixel.X + 1, endPixel.Y);
                endDirection = IFabricPieceBusinessBase.Direction.Left;
            }
            else
            {
                endDirection = IFabricPieceBusinessBase.Direction.Top;
            }

            do
            {
                stop = actPixel.Equals(endPixel) && (startDirection == endDirection);
                rightSingleStepVectorList.Add(startDirection);
                // Each step comes from GetNextPixelCoordinateAntiClockwise, which also receives
                // _enlargedWidth.
                actPixel = GetNextPixelCoordinateAntiClockwise(actPixel, ref startDirection, array, _enlargedWidth,
                    targetIndex);
            } while (!stop);

            // Column endPixel.X-1 is checked; when the end pixel was shifted right above, that is
            // the column where the left trace ended.
            for (int i = endPixel.Y; i >= anchorPosition.Y; i--)
            {
                if ((_shapeInfoArray[(_enlargedWidth * i) + (endPixel.X - 1)] & ShapeInfoType.Separation) !=
                    ShapeInfoType.Separation)
                {
                    break;
                }

                rightSingleStepVectorList.Add(IFabricPieceBusinessBase.Direction.Bottom);
                _shapeElementDependentSeparationHashSet.Add((_enlargedWidth * i) + endPixel.X - 1);
            }

            return rightSingleStepVectorList;
        }

        /// <summary>
        /// Traces the whole outline clockwise from the first target pixel in row-major order,
        /// starting with Top and stopping after the step taken from that pixel heading Left.
        /// Returns the steps, with the start pixel minus one in each axis as startPixelState. If no
        /// pixel matches, the start stays at the value of new Position&lt;int&gt;().
        /// </summary>
        private List<IFabricPieceBusinessBase.Direction> GetSingleStepVectorsInStitches(
            byte[] array, 
            byte targetIndex, 
            out Position<int> startPixelState)
        {
            var startPixel = new Position<int>();
            for (var i = 0; i < array.Length; i++)
            {
                if (array[i] == targetIndex) // assigned yet ?
                {
                    startPixel = new Position<int>(i % _enlargedWidth, i / _enlargedWidth);
                    break;
                }
            }

            var startDirection = IFabricPieceBusinessBase.Direction.Top;

            var singleStepVectorList = new List<IFabricPieceBusinessBase.Direction>();

            var actPixel = startPixel;
            bool stop;
            do
            {
                // As in the left trace, the stop test precedes the add, so the closing Left step
                // is included.
                stop = actPixel.Equals(startPixel) && (startDirection == IFabricPieceBusinessBase.Direction.Left);
                singleStepVectorList.Add(startDirection);
                actPixel = GetNextPixelCoordinateClockwise(actPixel, ref startDirection, array, targetIndex);
            } while (!stop);

            startPixelState = new Position<int>(startPixel.X - 1, startPixel.Y - 1);
            return singleStepVectorList;
        }

        /// <summary>
        /// Picks where the left trace ends. It finds the leftmost element pixel in the
        /// highest-index row that holds the element, and the rightmost pixel in that row. It then
        /// tries, in order: that pixel itself heading Top; a pixel of its run next to a border; the
        /// anchor column; the midpoint column; and finally (-1,-1). endDirection is changed only on
        /// the first choice.
        /// </summary>
        private Position<int> GetEndPixel(
            byte[] array, 
            byte targetIndex,
            Position<int> anchorPosition,
            ref IFabricPieceBusinessBase.Direction endDirection)
        {
            // The row count is derived from the array's own length, not from _enlargedHeight.
            int availableRows = (array.Length / _enlargedWidth);
            var endPixel = new Position<int>(-1, -1);
            bool colorIndexFound = false;

            // find lowest and more left pattern element pixel
            for (int row = availableRows - 1; row >= 0; row--)
            {
                for (int column = 0; column < _enlargedWidth; column++)
                {
                    if (array[(row * _enlargedWidth) + column] == targetIndex)
                    {
                        endPixel = new Position<int>(column, row);
                        colorIndexFound = true;
                        break;
                    }
                }

                if (colorIndexFound)
                {
                    break;
                }
            }

            if (!colorIndexFound)
            {
                return new Position<int>(-1, -1);
            }
            
            int maxColumn = endPixel.X;
            for (int column = (_enlargedWidth - 1); column >= endPixel.X; column--)
            {
                if (array[(endPixel.Y * _enlargedWidth) + column] == targetIndex)
                {
                    maxColumn = column;
                    break;
                }
            }

            // an element is found - but only enlarged by 1 pixel - the points determined now ought to be original
            // therefore a correction by one pixel needs to be performed since the enlarged image was used for the
            // operations above to get the single pixel steps that plot a closed contour line
            if (
                ((_shapeInfoArray[((endPixel.Y + 1) * _enlargedWidth) + (endPixel.X - 1)] &
                  ShapeInfoType.BorderColorDivision) != 0) /* Color border */ ||
                ((_shapeInfoArray[((endPixel.Y + 1) * _enlargedWidth) + (endPixel.X - 1)] &
                  ShapeInfoType.Separation) != 0) /* Separation */ ||
                (endPixel.X > anchorPosition.X)
                    )
            {
                // The pixel itself ends the trace heading Top when the _shapeInfoArray cell one
                // row further and one column left is a color border or separation, or when the
                // pixel lies right of the anchor column.
                endDirection = IFabricPieceBusinessBase.Direction.Top;
                return endPixel;
            }

            // Otherwise the contiguous run from the end pixel is scanned, and the first column
            // whose next-row cell is a color border or separation is returned, e.g. run 20 to 26
            // with a separation under column 23 returns (23, row).
            for (int column = endPixel.X; column <= maxColumn; column++)
            {
                if (array[(endPixel.Y * _enlargedWidth) + column] != targetIndex)
                {
                    break;
                }

                if ((_shapeInfoArray[((endPixel.Y + 1) * _enlargedWidth) + column] &
                     ShapeInfoType.BorderColorDivision) != 0 ||  /* Color border */
                    (_shapeInfoArray[((endPixel.Y + 1) * _enlargedWidth) + column] &
                     ShapeInfoType.Separation) != 0)
                {
                    return new Position<int>(column, endPixel.Y);
                }
            }

            // first find the anchor point column belonging to the endPixel row ...
            if ((anchorPosition.X >= endPixel.X) &&
                (anchorPosition.X <= maxColumn))
            {
                // When the anchor column lies within the end row's extent, the search moves from
                // the end row back toward the anchor row in that column and returns the first
                // element pixel found.
                for (int row = endPixel.Y; row >= anchorPosition.Y; row--)
                {
                    if (array[(row * _enlargedWidth) + anchorPosition.X] == targetIndex)
                    {
                        return new Position<int>(anchorPosition.X, row);
                    }
                }
            }

            // The fallback uses the midpoint of the end row's extent, e.g. 20 and 27 give 23,
            // searched the same way.
            int halfwayColumn = ((endPixel.X + maxColumn) / 2);
            for (int row = endPixel.Y; row >= anchorPosition.Y; row--)
            {
                if (array[(row * _enlargedWidth) + halfwayColumn] == targetIndex)
                {
                    return new Position<int>(halfwayColumn, row);
                }
            }

            // No element pixel was found in the chosen column between the end row and the anchor
            // row.
            return new Position<int>(-1, -1);
        }

        /// <summary>
        /// Makes one step of the clockwise border walk. From actPosition it tries the diagonal
        /// neighbour given by the first offset pair, then the straight neighbour given by the
        /// second pair, and otherwise stays on the same pixel; the new heading is returned through
        /// direction.
        /// </summary>
        private Position<int> GetNextPixelCoordinateClockwise(
            Position<int> actPosition, 
            ref IFabricPieceBusinessBase.Direction direction, 
            byte[] enlargedByteArray, 
            byte targetIndex)
        {
            // Each entry holds the diagonal offset followed by the straight offset, e.g. heading
            // Top from (5,5) the diagonal is (4,6) and the straight neighbour is (5,6).
            var neighbourOffsets = new Dictionary<IFabricPieceBusinessBase.Direction, Tuple<int, int, int, int>>
            {
                {IFabricPieceBusinessBase.Direction.Top, new Tuple<int, int, int, int>(-1, 1, 0, 1)},
                {IFabricPieceBusinessBase.Direction.Right, new Tuple<int, int, int, int>(1, 1, 1, 0)},
                {IFabricPieceBusinessBase.Direction.Bottom, new Tuple<int, int, int, int>(1, -1, 0, -1)},
                {IFabricPieceBusinessBase.Direction.Left, new Tuple<int, int, int, int>(-1, -1, -1, 0)}
            };
            var offsets = neighbourOffsets[direction];

            var x = actPosition.X + offsets.Item1;
            var y = actPosition.Y + offsets.Item2;
            if (enlargedByteArray[(y * _enlargedWidth) + x] == targetIndex)
            {
                // A diagonal move decrements the direction value modulo 4; the byte cast turns 0-1
                // into 255, and 255 % 4 is 3, so the value wraps to 3.
                direction = (IFabricPieceBusinessBase.Direction) (byte) ((byte) ((byte) direction - 1) % 4);
                return new Position<int>(x, y);
            }

            x = actPosition.X + offsets.Item3;
            y = actPosition.Y + offsets.Item4;
            if (enlargedByteArray[(y * _enlargedWidth) + x] == targetIndex)
            {
                // A straight move keeps the direction.
                return new Position<int>(x, y);
            }

            // With neither neighbour in the element, the direction is incremented modulo 4, e.g. 3
            // becomes 0, and the same pixel is returned.
            direction = (IFabricPieceBusinessBase.Direction) (byte) ((byte) ((byte) direction + 1) % 4);
            // the raster regression ought to continue with the same pixel
            return actPosition;
        }
    }
}
