/*
 * Rotates, scales or otherwise maps a pattern element with a 2D matrix and builds a new element of
 * fitting size. Each public entry sets the mode flags and the last* parameters, assigns the
 * source, runs the calculation for its mode and then builds the result. Assigning the source
 * rebuilds the bit grids through Init when the element or the rotation mode has changed. The
 * calculation works backward: every target cell is mapped through the inverted matrix to a source
 * cell, and it is kept only when that cell is inside the form. The kept pairs and the source and
 * target bounds go to trafoHelper, which CreateTransformedPatternElement reads to copy needle data
 * cell by cell. All of this lives in instance fields, so one call's steps depend on the state left
 * by the steps before.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;
using Phx.Extensions.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;

namespace Phx.Components.Business
{
    internal partial class PatternElementTransformation : IPatternElementTransformation
    {
        /// <summary>
        /// One bit per grid cell, set where the source needle is InsideForm; in rotation mode the
        /// source sits inside a padded border.
        /// </summary>
        private BitArray[] selectionSource;
        /// <summary>
        /// Result bits for the target grid. The scaling path replaces this array with one sized to
        /// the target.
        /// </summary>
        private BitArray[] selectionTransformed;

        /// <summary>
        /// Assigning the same element again in the same rotation mode keeps the grids. A new
        /// element, or a change of isRotate since the last Init, rebuilds them. For that reason
        /// every entry sets isRotate before it assigns the source.
        /// </summary>
        public IPatternElementData SourcePatternElement
        {
            get { return sourcePatternElement; }
            set
            {
                if (sourcePatternElement != value || initIsRotate != isRotate)
                {
                    sourcePatternElement = value;
                    Init();
                }
            }
        }
        /// <summary>
        /// Backing field; only the setter changes it.
        /// </summary>
        private IPatternElementData sourcePatternElement;
        /// <summary>
        /// Rotation mode in force when Init last ran; compared with isRotate to detect a mode
        /// change.
        /// </summary>
        private bool initIsRotate;

        /// <summary>
        /// Carries the target-to-source pairs and the bounds from the calculation to
        /// CreateTransformedPatternElement.
        /// </summary>
        private readonly TransformationHelper trafoHelper = new();

        /// <summary>
        /// Verbose level builds the corner point strings; info level builds a dump of both grids.
        /// </summary>
        public static TraceSwitch TraceSwitch { get; } = new TraceSwitch("PatternElementTransformation.TraceSwitch", "PatternElementTransformation Trace Switch");

        /// <summary>
        /// Built forward from the parameters, then inverted in place, so it maps target cells back
        /// to source cells.
        /// </summary>
        private Matrix currentTransformationMatrixRaster;
        /// <summary>
        /// Parameters of the latest call. The rotation calculation picks angle first, then scale,
        /// then the general matrix, so unused ones are reset to zero or identity.
        /// </summary>
        private double lastRotatedAngle;
        private Point lastScaleXY;
        private Point lastScaleCenterXY;
        private Matrix lastTransformationMatrix;
        /// <summary>
        /// Chooses the padded grid and the rotation calculation; isScale only matters when isRotate
        /// is false.
        /// </summary>
        private bool isRotate;
        private bool isScale;

        /// <summary>
        /// Rotates about the center of the source by the given number of degrees, applied as
        /// RotateAt(-angle). Returns null when no target cell lands on a source cell inside the
        /// form.
        /// </summary>
        public IPatternElementData RotatePatternElement(double angleInDegree, IPatternElementData srcPatternElement)
        {
            isRotate = true;
            isScale = false;
            SourcePatternElement = srcPatternElement;
            lastScaleXY = new Point(0, 0);
            lastScaleCenterXY = new Point(0, 0);
            lastRotatedAngle = angleInDegree;
            lastTransformationMatrix = Matrix.Identity;
            // An identity matrix means that grid coordinates are used without any extra shift.
            CalculateTransformedArea_ForRotation(Matrix.Identity);
            return CreateTransformedPatternElement();
        }

        /// <summary>
        /// With no center given, the calculation scales about the middle of the source rectangle.
        /// Unlike the other entries, the source is assigned after the parameters, but the mode
        /// flags are already set, so Init sees the right mode.
        /// </summary>
        public IPatternElementData ScalePatternElement(Point scaleXY, IPatternElementData srcPatternElement)
        {
            isRotate = false;
            isScale = true;
            lastScaleXY = scaleXY;
            lastScaleCenterXY = new Point(0, 0);
            lastRotatedAngle = 0.0;
            lastTransformationMatrix = Matrix.Identity;
            SourcePatternElement = srcPatternElement;
            CalculateTransformedArea_ForScaling(Matrix.Identity);
            return CreateTransformedPatternElement();
        }

        /// <summary>
        /// This entry sets the scaling mode before the source is assigned, so scaling always runs.
        /// </summary>
        public IPatternElementData ScaleAtPatternElement(Point scaleXY, Point scaleCenterXY, IPatternElementData srcPatternElement)
        {
            isRotate = false;
            isScale = true;
            SourcePatternElement = srcPatternElement;
            lastScaleXY = scaleXY;
            lastScaleCenterXY = scaleCenterXY;
            lastRotatedAngle = 0.0;
            lastTransformationMatrix = Matrix.Identity;
            CalculateTransformedArea_ForScaling(Matrix.Identity);
            return CreateTransformedPatternElement();
        }

        /// <summary>
        /// Uses the rotation path with a zero angle and zero scale, so the given matrix is used
        /// directly in padded grid coordinates.
        /// </summary>
        public IPatternElementData TransformPatternElement(Matrix transformationMatrix, IPatternElementData srcPatternElement)
        {
            isRotate = true;
            isScale = false;
            SourcePatternElement = srcPatternElement;
            lastScaleXY = new Point(0, 0);
            lastScaleCenterXY = new Point(0, 0);
            lastRotatedAngle = 0;
            lastTransformationMatrix = transformationMatrix;
            // The matrix is applied about the padded grid origin, not about the element's center.
            CalculateTransformedArea_ForRotation(Matrix.Identity);
            return CreateTransformedPatternElement();
        }

        /// <summary>
        /// Rebuilds both selection grids whenever the source or the rotation mode changes. The source sits at
        /// (size,size), and its non-transparent needles are set to true.
        /// </summary>
        private void Init()
        {
            // create all layers size and initialize transparent
            if (SourcePatternElement != null)
            {
                // calculate source offset XY (needle, row, ...)
                (int offsetX, int offsetY, int size) = GetOffsetXyFromSourcePatternElement(SourcePatternElement);

                // Grid size is the element plus a border of size cells on each side. Example: 10
                // needles by 4 rows in rotation mode give a size of 10, a grid of 24 rows by 30
                // columns, and the source at rows 10 to 13 and columns 10 to 19. In scaling mode
                // the size is 0, so the grid matches the element.
                selectionSource = new BitArray[offsetY + 2 * size];
                selectionTransformed = new BitArray[offsetY + 2 * size];
                for (int r = 0; r < selectionSource.Length; r++)
                {
                    selectionSource[r] = new BitArray(offsetX + 2 * size);
                    selectionTransformed[r] = new BitArray(offsetX + 2 * size);
                    // Only grid rows that cover the source are filled; all border rows stay false.
                    if (r >= size && r < size + offsetY)
                    {
                        int r2 = r - size;
                        INeedleDataTransparency rowTransparency = SourcePatternElement.StateData.Rows[r2].GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency);
                        for (int c = size; c < size + offsetX; c++)
                        {
                            int c2 = c - size;
                            // Only InsideForm sets a bit. Every other transparency value leaves
                            // the cell outside the form, and such cells are never mapped to a
                            // target.
                            if (rowTransparency[c2] == NeedleTransparency.InsideForm)
                            {
                                selectionSource[r].Set(c, true);
                            }
                        }
                    }
                }
            }
            // The helper's source is refreshed even when the source is null, and the mode is
            // stored so the setter can notice the next mode change.
            trafoHelper.SrcPatternElement = SourcePatternElement;
            initIsRotate = isRotate;
        }

        /// <summary>
        /// Fills selectionTransformed and trafoHelper for rotation or a general matrix; it returns
        /// at once in pure scaling mode. Example with 10 by 4 needles and a size of 10: sourceRect
        /// is (10,10,10,4), its center is (15,12), and the rotation turns about that point.
        /// </summary>
        private void CalculateTransformedArea_ForRotation(Matrix translateMatrixRaster)
        {
            if (!isRotate && isScale)
            {
                return;
            }
            // calculate source offset XY (needle, row, ...)
            (int offsetX, int offsetY, int size) = GetOffsetXyFromSourcePatternElement(SourcePatternElement);
            // source area
            Point lefttop = new Point(size, size);
            // The rectangle's width and height come from the source dimensions and agree with
            // offsetX and offsetY.
            Rect sourceRect = new Rect(lefttop.X, lefttop.Y, SourcePatternElement.StateData.NrOfNeedles, SourcePatternElement.StateData.NrOfRows);
            // The first corner is repeated at the end, closing the outline; this does not change
            // the bounding box.
            List<Point> cornerPointsRasterSource = new List<Point>()
            {
                new Point(lefttop.X, lefttop.Y),
                new Point(lefttop.X, lefttop.Y + offsetY),
                new Point(lefttop.X + offsetX, lefttop.Y + offsetY),
                new Point(lefttop.X + offsetX, lefttop.Y),
                new Point(lefttop.X, lefttop.Y)
            };
            // init target bitmap
            selectionTransformed.ForEach(a => a.SetAll(false));
            // Starts from identity and appends the raster shift passed in by the caller.
            currentTransformationMatrixRaster = new Matrix();
            currentTransformationMatrixRaster.Append(translateMatrixRaster);
            double rotationAngle = lastRotatedAngle;
            Point scaleXY = lastScaleXY;
            Point scaleCenter = lastScaleCenterXY;
            Matrix someTransformationMatrix = lastTransformationMatrix;
            // Values within 0.001 of zero count as not set. An angle takes priority, then a scale,
            // then a non-identity matrix; if none applies, the matrix stays the plain shift.
            if (Math.Abs(rotationAngle) > 0.001)
            {
                Point sourceCenterRect = new Point((sourceRect.Left + sourceRect.Right) / 2.0, (sourceRect.Bottom + sourceRect.Top) / 2.0);
                Point sourceRasterCenterRect = translateMatrixRaster.Transform(sourceCenterRect);

                // Rotation is about the source center after the raster shift, so the element turns
                // in place inside its padding.
                currentTransformationMatrixRaster.RotateAt(-rotationAngle, sourceRasterCenterRect.X, sourceRasterCenterRect.Y);
            }
            else if (Math.Abs(scaleXY.X) > 0.001 || Math.Abs(scaleXY.Y) > 0.001)
            {
                // Both center coordinates must be non-zero to count as a given center; otherwise
                // the source center is used.
                if (Math.Abs(scaleCenter.X) > 0.001 && Math.Abs(scaleCenter.Y) > 0.001)
                {
                    Point sourceCenter2 = translateMatrixRaster.Transform(scaleCenter);
                    currentTransformationMatrixRaster.ScaleAt(scaleXY.X, scaleXY.Y, sourceCenter2.X, sourceCenter2.Y);
                }
                else
                {
                    scaleCenter = new Point((sourceRect.Left + sourceRect.Right) / 2.0, (sourceRect.Bottom + sourceRect.Top) / 2.0);
                    Point scaleCenter2 = translateMatrixRaster.Transform(scaleCenter);
                    currentTransformationMatrixRaster.ScaleAt(scaleXY.X, scaleXY.Y, scaleCenter2.X, scaleCenter2.Y);
                }
            }
            else if (someTransformationMatrix != Matrix.Identity)
            {
                // The matrix replaces the whole transform, so no raster shift is added on this
                // path.
                currentTransformationMatrixRaster = someTransformationMatrix;
            }
            Point[] cornerPointsRasterTransformed = cornerPointsRasterSource.Select(a => currentTransformationMatrixRaster.Transform(a)).ToArray();
            if (TraceSwitch.TraceVerbose)
            {
                StringBuilder sb = new StringBuilder("cornerPointsRasterSource     ");
                cornerPointsRasterSource.ForEach(a => sb.Append($"  {a}"));
                StringBuilder sb2 = new StringBuilder("cornerPointsRasterTransformed");
                cornerPointsRasterTransformed.ForEach(a => sb2.Append($"  {a}"));
            }
            if (!cornerPointsRasterTransformed.Any())
            {
                return;
            }
            // A zero determinant has no inverse, so the calculation stops before Invert.
            if (currentTransformationMatrixRaster.Determinant == 0)
            {
                return;
            }
            // calculate Transformationsrahmen um die Matrix drumrum
            double tmpMinX = cornerPointsRasterTransformed.Min(a => a.X);
            double tmpMinY = cornerPointsRasterTransformed.Min(a => a.Y);
            double tmpMaxX = cornerPointsRasterTransformed.Max(a => a.X);
            double tmpMaxY = cornerPointsRasterTransformed.Max(a => a.Y);
            // Floors widened by one cell on each side keep the partly covered edge cells inside
            // the box. Example: a minimum X of 9.3 gives a left edge of 8, and a maximum of 19.7
            // gives a right edge of 20.
            Rect areaTransformed = new Rect(new Point(Math.Floor(tmpMinX) - 1, Math.Floor(tmpMinY) - 1), new Point(Math.Floor(tmpMaxX) + 1, Math.Floor(tmpMaxY) + 1));
            // be ready to transform target bitmap
            currentTransformationMatrixRaster.Invert();

            // calculate start pos in transformed bitmap
            Point topLeftTarget = areaTransformed.TopLeft.Addition(0.5, 0.5);
            // Cell centers are used, so the top-left target cell is sampled at its middle (+0.5)
            // when mapped into source space.
            Point topLeftTargetSrcCtx = currentTransformationMatrixRaster.Transform(topLeftTarget);

            // The box is iterated inclusively, and cells outside the grid are skipped inside the
            // loops.
            int iStartX = (int)areaTransformed.Left;
            int iEndX = (int)areaTransformed.Right;
            int iStartY = (int)areaTransformed.Top;
            int iEndY = (int)areaTransformed.Bottom;

            int destMinX = int.MaxValue;
            int destMaxX = int.MinValue;
            int destMinY = int.MaxValue;
            int destMaxY = int.MinValue;

            // Pairs from the previous calculation are dropped before new ones are collected.
            trafoHelper.SrcDestMatcher.Clear();
            // das alles nicht so richtig gerne, aber sonst werden die Schleifen falsch aufgebaut
            double m11 = currentTransformationMatrixRaster.M11;
            double m12 = currentTransformationMatrixRaster.M12;
            double m21 = currentTransformationMatrixRaster.M21;
            double m22 = currentTransformationMatrixRaster.M22;
            double x = topLeftTargetSrcCtx.X;
            double y = topLeftTargetSrcCtx.Y;
            int sizeY = selectionSource.Length;
            int sizeX = selectionSource[0].Length;
            int lastSrcX = int.MaxValue;
            int lastSrcY = int.MaxValue;
            bool lastIsTransparent = false;

            // x and y advance on every target row, including the ones skipped, so the start point
            // of each row stays correct.
            for (int targetY = iStartY; targetY <= iEndY; targetY++, x += m21, y += m22)
            {
                if (targetY < 0 || targetY >= sizeY)
                {
                    continue;
                }
                // Despite the names, tmpYCalc carries the source X and tmpXCalc carries the source
                // Y, matching srcX and srcY below.
                double tmpYCalc = x;
                double tmpXCalc = y;
                // One slot per grid column for this target row; -1 in both coordinates marks a
                // column without a source.
                Position<int>[] newSrcMatchers = new Position<int>[sizeX];
                for (int offset = 0; offset < newSrcMatchers.Length; offset++)
                {
                    newSrcMatchers[offset].X = -1;
                    newSrcMatchers[offset].Y = -1;
                }
                bool hit = false;
                for (int targetX = iStartX; targetX <= iEndX; targetX++, tmpYCalc += m11, tmpXCalc += m12)
                {
                    if (targetX < 0 || targetX >= sizeX)
                    {
                        continue;
                    }
                    if (newSrcMatchers[targetX].X >= 0 && newSrcMatchers[targetX].Y >= 0)
                    {
                        continue;
                    }
                    // Negative values are rejected before the cast, because the cast truncates
                    // toward zero and would turn -0.5 into cell 0.
                    if (tmpYCalc < 0 || tmpXCalc < 0)
                    {
                        continue;
                    }
                    // Truncation picks the source cell that contains the sampled point.
                    int srcX = (int)tmpYCalc;
                    int srcY = (int)tmpXCalc;

                    if (srcX < 0 || srcX >= sizeX)
                    {
                        continue;
                    }
                    if (srcY < 0 || srcY >= sizeY)
                    {
                        continue;
                    }
                    // Neighbouring target cells often fall into the same source cell, so the bit
                    // is looked up again only when the cell changes.
                    if (srcX != lastSrcX || srcY != lastSrcY)
                    {
                        lastSrcX = srcX;
                        lastSrcY = srcY;
                        lastIsTransparent = selectionSource[srcY][srcX];
                    }
                    // The value is the source bit itself, so only cells inside the form are paired
                    // and everything else stays unpaired.
                    if (!lastIsTransparent)
                    {
                        continue;
                    }
                    newSrcMatchers[targetX].X = srcX;
                    newSrcMatchers[targetX].Y = srcY;
                    // The target bounds grow with paired cells only, so they enclose the inked
                    // result rather than the whole box.
                    destMinX = Math.Min(targetX, destMinX);
                    destMaxX = Math.Max(targetX, destMaxX);
                    destMinY = Math.Min(targetY, destMinY);
                    destMaxY = Math.Max(targetY, destMaxY);
                    hit = true;
                }
                if (hit)
                {
                    // A row with no paired cell gets no entry; CreateTransformedPatternElement
                    // turns such rows fully transparent.
                    trafoHelper.SrcDestMatcher[targetY] = newSrcMatchers;
                }
                if (hit)
                {
                    for (int targetX = iStartX; targetX <= iEndX; targetX++)
                    {
                        if (targetX < 0 || targetX >= sizeX)
                        {
                            continue;
                        }
                        if (newSrcMatchers[targetX].X >= 0 && newSrcMatchers[targetX].Y >= 0)
                        {
                            selectionTransformed[targetY][targetX] = selectionSource[newSrcMatchers[targetX].Y][newSrcMatchers[targetX].X];
                        }
                    }
                }
            }

            // Source bounds in grid coordinates, used later to get back to element indexes.
            // Example with a size of 10 and 10 by 4 needles: X runs from 10 to 19 and Y from 10 to
            // 13.
            trafoHelper.SrcMinX = (int)sourceRect.X;
            trafoHelper.SrcMaxX = (int)sourceRect.X + (int)sourceRect.Width - 1;
            trafoHelper.SrcMinY = (int)sourceRect.Y;
            trafoHelper.SrcMaxY = (int)sourceRect.Y + (int)sourceRect.Height - 1;
            trafoHelper.DestMinX = destMinX;
            trafoHelper.DestMaxX = destMaxX;
            trafoHelper.DestMinY = destMinY;
            trafoHelper.DestMaxY = destMaxY;
            Rect inDestMaxArea = new Rect(new Point(trafoHelper.DestMinX, trafoHelper.DestMinY), new Point(trafoHelper.DestMaxX + 1, trafoHelper.DestMaxY + 1));
            
            if (TraceSwitch.TraceInfo)
            {
                DumpBitArray("Dump source and Transformed", selectionSource, selectionTransformed);
            }
        }

        /// <summary>
        /// Scaling counterpart; it returns in rotation mode. Here the size is 0, so grid and
        /// element coordinates are the same, and the target grid is sized to the scaled element
        /// rather than padded. Target indexes start at 0, and the top-left of the transformed box
        /// maps back to the first source cell.
        /// </summary>
        private void CalculateTransformedArea_ForScaling(Matrix translateMatrixRaster)
        {
            if (isRotate)
            {
                return;
            }
            // determine the needed new size
            (int offsetX, int offsetY, int size) = GetOffsetXyFromSourcePatternElement(SourcePatternElement);
            double scaleX = lastScaleXY.X;
            double scaleY = lastScaleXY.Y;
            int sourceSizeX = offsetX;
            int sourceSizeY = offsetY;
            // Banker's rounding, then the absolute value so a mirrored scale still gives a
            // positive size. Example: 10 × 1.25 = 12.5 gives 12, and 10 × 1.35 = 13.5 gives 14.
            int destSizeX = Math.Abs((int)Math.Round((double)sourceSizeX * lastScaleXY.X, MidpointRounding.ToEven));
            int destSizeY = Math.Abs((int)Math.Round((double)sourceSizeY * lastScaleXY.Y, MidpointRounding.ToEven));
            Point revertedScale = new Point(1.0, 1.0);
            Point revertedScaleRaster = new Point(revertedScale.X / scaleX, revertedScale.Y / scaleY);
            // source area
            Point lefttop = new Point(size, size);
            Rect sourceRect = new Rect(lefttop.X, lefttop.Y, sourceSizeX, sourceSizeY);
            List<Point> cornerPointsRasterSource = new List<Point>()
            {
                new Point(lefttop.X, lefttop.Y),
                new Point(lefttop.X, lefttop.Y + sourceSizeY),
                new Point(lefttop.X + sourceSizeX, lefttop.Y + sourceSizeY),
                new Point(lefttop.X + sourceSizeX, lefttop.Y),
                new Point(lefttop.X, lefttop.Y)
            };
            // target area
            lefttop = new Point(size, size);
            List<Point> cornerPointsRasterTarget = new List<Point>()
            {
                new Point(lefttop.X, lefttop.Y),
                new Point(lefttop.X, lefttop.Y + destSizeY),
                new Point(lefttop.X + destSizeX, lefttop.Y + destSizeY),
                new Point(lefttop.X + destSizeX, lefttop.Y),
                new Point(lefttop.X, lefttop.Y)
            };
            // the calculation does it all wrong, do it manually the other way around
            selectionTransformed.ForEach(a => a.SetAll(false));
            // The target grid is replaced by one of exactly the target size, so its indexes run
            // from 0 to size minus 1.
            selectionTransformed = new BitArray[destSizeY];
            for (int i = 0; i < selectionTransformed.Length; i++)
            {
                selectionTransformed[i] = new BitArray(destSizeX);
            }
            // init target bitmap
            currentTransformationMatrixRaster = new Matrix();
            currentTransformationMatrixRaster.Append(translateMatrixRaster);
            Point scaleXY = lastScaleXY;
            Point scaleCenter = lastScaleCenterXY;
            // With no center given, the scale is about the middle of the source rectangle.
            // Example: 10 by 4 needles at scale 2 are scaled about (5,2), so corner (0,0) goes to
            // (-5,-2).
            if (Math.Abs(scaleXY.X) > 0.001 || Math.Abs(scaleXY.Y) > 0.001)
            {
                if (Math.Abs(scaleCenter.X) > 0.001 && Math.Abs(scaleCenter.Y) > 0.001)
                {
                    // we need the coordinates in the raster world, this includes a translation of the source
                    Point sourceCenter2 = translateMatrixRaster.Transform(scaleCenter);
                    currentTransformationMatrixRaster.ScaleAt(scaleXY.X, scaleXY.Y, sourceCenter2.X, sourceCenter2.Y);
                }
                else
                {
                    // no scale position, put scale center to patternelement center!
                    scaleCenter = new Point(sourceRect.X + sourceRect.Width / 2.0, sourceRect.Y + sourceRect.Height / 2.0);
                    // we need the coordinates in the raster world, this includes a translation of the source
                    Point scaleCenter2 = translateMatrixRaster.Transform(scaleCenter);
                    currentTransformationMatrixRaster.ScaleAt(scaleXY.X, scaleXY.Y, scaleCenter2.X, scaleCenter2.Y);
                }
            }
            // Used only for the bounding box and tracing.
            Point[] cornerPointsRasterTransformed = cornerPointsRasterSource.Select(a => currentTransformationMatrixRaster.Transform(a)).ToArray();
            if (!cornerPointsRasterTransformed.Any())
            {
                return;
            }
            if (currentTransformationMatrixRaster.Determinant == 0)
            {
                return;
            }
            // calculate Transformationsrahmen um die Matrix drumrum
            double tmpMinX = cornerPointsRasterTransformed.Min(a => a.X);
            double tmpMinY = cornerPointsRasterTransformed.Min(a => a.Y);
            double tmpMaxX = cornerPointsRasterTransformed.Max(a => a.X);
            double tmpMaxY = cornerPointsRasterTransformed.Max(a => a.Y);
            // No flooring or margin here, because the loop below runs over the fixed target size.
            Rect areaTransformed = new Rect(new Point(tmpMinX, tmpMinY), new Point(tmpMaxX, tmpMaxY));
            if (TraceSwitch.TraceVerbose)
            {
                StringBuilder sb = new StringBuilder("cornerPointsRasterSource     ");
                cornerPointsRasterSource.ForEach(a => sb.Append($"  {a}"));
                StringBuilder sb2 = new StringBuilder("cornerPointsRasterTransformed");
                cornerPointsRasterTransformed.ForEach(a => sb2.Append($"  {a}"));
                StringBuilder sb3 = new StringBuilder("cornerPointsRasterTarget     ");
                cornerPointsRasterTarget.ForEach(a => sb3.Append($"  {a}"));
            }
            // bevor transfomation source to target, be ready to transform target to source bitmap
            currentTransformationMatrixRaster.Invert();
            // calculate start pos in transformed bitmap
            Point topLeftTarget = new Point(areaTransformed.X, areaTransformed.Y);
            // The box's top-left maps back to the source start. In the scale-2 example, (-5,-2)
            // maps back to (0,0), and each target column then adds 0.5, so columns 0 and 1 both
            // read source column 0.
            Point topLeftTargetSrcCtx = currentTransformationMatrixRaster.Transform(topLeftTarget);

            // The loop ranges reach the target size inclusively; the guards below skip the extra
            // index.
            int iStartX = 0;
            int iEndX = destSizeX;
            int iStartY = 0;
            int iEndY = destSizeY;
            int destMinX = Int32.MaxValue;
            int destMaxX = Int32.MinValue;
            int destMinY = Int32.MaxValue;
            int destMaxY = Int32.MinValue;

            trafoHelper.SrcDestMatcher.Clear();
            double m11 = currentTransformationMatrixRaster.M11;
            double m12 = currentTransformationMatrixRaster.M12;
            double m21 = currentTransformationMatrixRaster.M21;
            double m22 = currentTransformationMatrixRaster.M22;
            double x = topLeftTargetSrcCtx.X;
            double y = topLeftTargetSrcCtx.Y;
            // A negative scale mirrors the element, so the box's top-left maps to the far source
            // edge, and one step in is added. Example: scale -1 on 10 needles about 5 maps 0 back
            // to 10, and with M11 at -1 the first target column reads source column 9.
            if (scaleXY.X < 0)
            {
                x += m11;
            }
            if (scaleXY.Y < 0)
            {
                y += m22;
            }
            int sizeY = selectionSource.Length;
            int sizeX = selectionSource[0].Length;
            int lastSrcX = int.MaxValue;
            int lastSrcY = int.MaxValue;
            bool lastIsTransparent = false;

            // Same incremental walk as the rotation path, bounded by the target size instead of
            // the padded grid.
            for (int targetY = iStartY; targetY <= iEndY; targetY++, x += m21, y += m22)
            {
                if (targetY < 0 || targetY >= destSizeY)
                {
                    continue;
                }
                double tmpYCalc = x;
                double tmpXCalc = y;
                Position<int>[] newSrcMatchers = new Position<int>[destSizeX];
                for (int offset = 0; offset < newSrcMatchers.Length; offset++)
                {
                    newSrcMatchers[offset].X = -1;
                    newSrcMatchers[offset].Y = -1;
                }
                bool hit = false;
                for (int targetX = iStartX; targetX <= iEndX; targetX++, tmpYCalc += m11, tmpXCalc += m12)
                {
                    if (targetX < 0 || targetX >= destSizeX)
                    {
                        continue;
                    }
                    if (newSrcMatchers[targetX].X >= 0 && newSrcMatchers[targetX].Y >= 0)
                    {
                        continue;
                    }
                    // Rounding to 10 decimals first removes floating-point noise, so a value such
                    // as 0.99999999999 truncates to 1 instead of 0.
                    int srcX = (int)Math.Round(tmpYCalc, 10);
                    int srcY = (int)Math.Round(tmpXCalc, 10);

                    if (srcX < 0 || srcX >= sizeX)
                    {
                        continue;
                    }
                    if (srcY < 0 || srcY >= sizeY)
                    {
                        continue;
                    }
                    if (srcX != lastSrcX || srcY != lastSrcY)
                    {
                        lastSrcX = srcX;
                        lastSrcY = srcY;
                        lastIsTransparent = selectionSource[srcY][srcX];
                    }
                    if (!lastIsTransparent)
                    {
                        continue;
                    }
                    newSrcMatchers[targetX].X = srcX;
                    newSrcMatchers[targetX].Y = srcY;
                    destMinX = Math.Min(targetX, destMinX);
                    destMaxX = Math.Max(targetX, destMaxX);
                    destMinY = Math.Min(targetY, destMinY);
                    destMaxY = Math.Max(targetY, destMaxY);
                    hit = true;

                }
                if (hit)
                {
                    // As in rotation, only rows with at least one paired cell are kept.
                    trafoHelper.SrcDestMatcher[targetY] = newSrcMatchers;
                }
                if (hit)
                {
                    for (int targetX = iStartX; targetX <= iEndX; targetX++)
                    {
                        if (targetX < 0 || targetX >= destSizeX)
                        {
                            continue;
                        }
                        if (newSrcMatchers[targetX].X >= 0 && newSrcMatchers[targetX].Y >= 0)
                        {
                            selectionTransformed[targetY][targetX] = selectionSource[newSrcMatchers[targetX].Y][newSrcMatchers[targetX].X];
                        }
                    }
                }
            }

            trafoHelper.SrcMinX = (int)sourceRect.X;
            trafoHelper.SrcMaxX = (int)sourceRect.X + (int)sourceRect.Width - 1;
            trafoHelper.SrcMinY = (int)sourceRect.Y;
            trafoHelper.SrcMaxY = (int)sourceRect.Y + (int)sourceRect.Height - 1;
            trafoHelper.DestMinX = destMinX;
            trafoHelper.DestMaxX = destMaxX;
            trafoHelper.DestMinY = destMinY;
            trafoHelper.DestMaxY = destMaxY;
            Rect inDestMaxArea = new Rect(new Point(trafoHelper.DestMinX, trafoHelper.DestMinY), new Point(trafoHelper.DestMaxX + 1, trafoHelper.DestMaxY + 1));
            if (TraceSwitch.TraceInfo)
            {
                DumpBitArray("Dump source and Transformed", selectionSource, selectionTransformed);
            }
        }

        /// <summary>
        /// Builds the result from trafoHelper. Its size is the target bounds. Example: DestMinX 8
        /// and DestMaxX 20 give 13 needles. Returns null when no target row has a pair.
        /// </summary>
        private IPatternElementData CreateTransformedPatternElement()
        {
            int destSizeX = trafoHelper.DestMaxX - trafoHelper.DestMinX + 1;
            int destSizeY = trafoHelper.DestMaxY - trafoHelper.DestMinY + 1;
            if (!trafoHelper.SrcDestMatcher.Keys.Any())
            {
                return null;
            }
            // create a new element state with new size
            IPatternElementData patternElement = !SourcePatternElement.IsMcJacquard ? SourcePatternElement.Collection.CreatePatternElement() : SourcePatternElement.Collection.CreateMcJacquardPatternElement();
            // Source kind and source state kind are copied from the source's metadata.
            patternElement.MetaData.Source = SourcePatternElement.MetaData.Source;
            patternElement.MetaData.SourceStateKind = SourcePatternElement.MetaData.SourceStateKind;
            IPatternElementStateData srcState = trafoHelper.SrcPatternElement.StateData;
            // Default needle data is copied before the element is sized by CreatePatternElement.
            patternElement.StateData.DefaultNeedleData.InitFrom(srcState.DefaultNeedleData, false);
            patternElement.CreatePatternElement(destSizeX, destSizeY);
            // When the source's state kind is Design and the source is not Mc jacquard, every new
            // row is marked as a design row.
            if (false /* other version: trafoHelper.SrcPatternElement.MetaData.SourceStateKind == StateKind.None */ || trafoHelper.SrcPatternElement.MetaData.SourceStateKind == StateKind.Design)
            {
                // the type of the pattern element may be changed to 'none', mark a design row
                if (!trafoHelper.SrcPatternElement.IsMcJacquard)
                {
                    patternElement.StateData.Rows.ForEach(a => a.IsDesignRow = true);
                }
            }
            if (trafoHelper.SrcPatternElement == null)
            {
                return patternElement;
            }
            IPatternElementStateData dst = patternElement.StateData;
            int srcMinY = trafoHelper.SrcMinY;
            int srcMinX = trafoHelper.SrcMinX;
            int destMinY = trafoHelper.DestMinY;
            int destMaxY = trafoHelper.DestMaxY;
            int destMinX = trafoHelper.DestMinX;
            int destMaxX = trafoHelper.DestMaxX;
            // Copies every needle data kind that any source row uses, plus front and rear color
            // index and needle action, which are always copied.
            HashSet<NeedleDataKind> hashSetForDataUsed = srcState.Rows.SelectMany(a => a.UsedNeedleData).ToHashSet();
            hashSetForDataUsed.Add(NeedleDataKind.ColorIndexFront);
            hashSetForDataUsed.Add(NeedleDataKind.ColorIndexRear);
            hashSetForDataUsed.Add(NeedleDataKind.NeedleActionFront);
            hashSetForDataUsed.Add(NeedleDataKind.NeedleActionRear);
            // other version: hashSetForDataUsed.Remove(NeedleDataKind.KnittCode);
            // other version: hashSetForDataUsed.Remove(NeedleDataKind.Knitlength); // Not used
            // other version: hashSetForDataUsed.Remove(NeedleDataKind.KnittingWidth); // Not used
            // other version: hashSetForDataUsed.Remove(NeedleDataKind.TraceMask);

            for (int targetY = destMinY; targetY <= destMaxY; targetY++)
            {
                int dstRow = targetY - destMinY;
                IRowData dstRowData = dst.GetRowByIndex(dstRow);
                // Target rows with no pairs become fully transparent across their whole length.
                if (!trafoHelper.SrcDestMatcher.ContainsKey(targetY))
                {
                    INeedleDataTransparencyRw transparentRow = dstRowData.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).GetWriteable();
                    for (int n = 0; n < transparentRow.Length; n++)
                    {
                        transparentRow[n] = NeedleTransparency.FullyTransparent;
                    }
                    dstRowData.Set(NeedleDataKind.Transparency, transparentRow);
                    continue;
                }
                // The stored array is indexed by grid column; subtracting DestMinX gives the
                // column in the new element.
                Position<int>[] srcMatchers = trafoHelper.SrcDestMatcher[targetY];
                for (int targetX = destMinX; targetX <= destMaxX; targetX++)
                {
                    // Guards against columns outside the stored row array.
                    if (targetX < 0 || targetX >= srcMatchers.Length)
                    {
                        continue;
                    }
                    int dstCol = targetX - destMinX;
                    if (srcMatchers[targetX].X >= 0 && srcMatchers[targetX].Y >= 0)
                    {
                        int srcRow = srcMatchers[targetX].Y;
                        int srcCol = srcMatchers[targetX].X;

                        // Grid positions are turned back into source element indexes. Example:
                        // grid column 12 with SrcMinX 10 is needle 2.
                        int srcRowIndex = srcRow - srcMinY;
                        int srcColIndex = srcCol - srcMinX;
                        IRowData srcRowData = srcState.GetRowByIndex(srcRowIndex);
                        if (srcRowData == null)
                        {
                            continue;
                        }
                        if (srcColIndex < 0)
                        {
                            continue;
                        }

                        // Each kind in the set is copied one needle wide from the paired source
                        // cell into the target cell.
                        if (true /* other version: srcRowData.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KnittCode)[srcColIndex].Key == KeKey16.Empty.Key */)
                        {
                            // Empty KentNo.
                            foreach (NeedleDataKind kind in hashSetForDataUsed)
                            {
                                INeedleDataBase rowNeedleData = srcRowData.GetOrDefault<INeedleDataBase>(kind);
                                INeedleDataBaseRw dataRw = dstRowData.GetOrDefault<INeedleDataBase>(kind).GetWriteable();
                                dataRw.CopyFrom(dstCol, rowNeedleData, srcColIndex, 1);
                                dstRowData.Set(kind, dataRw);
                            }
                        }
                        else
                        {
                            // Proper Kentnumber
                            foreach (NeedleDataKind kind in hashSetForDataUsed)
                            {
                                INeedleDataBase rowNeedleData = srcRowData.GetOrDefault<INeedleDataBase>(kind);
                                INeedleDataBaseRw dataRw = dstRowData.GetOrDefault<INeedleDataBase>(kind).GetWriteable();
                                switch (kind)
                                {
                                    // other version: case NeedleDataKind.BackgroundColor:
                                    // other version: case NeedleDataKind.KnittCode:
                                    // other version: case NeedleDataKind.Knitlength:
                                    // other version: case NeedleDataKind.KnittingWidth:
                                    // other version: case NeedleDataKind.TraceMask:
                                    //     {
                                    //         // ignore
                                    //         break;
                                    //     }
                                    case NeedleDataKind.NeedleActionFront:
                                    case NeedleDataKind.NeedleActionRear:
                                        {
                                            if (dataRw is INeedleDataBaseRw<NeedleActionId> data)
                                            {
                                                data[dstCol] = NeedleActionId.Undefined;
                                            }
                                            // Don't copy the actions from source
                                            break;
                                        }
                                    default:
                                        {
                                            dataRw.CopyFrom(dstCol, rowNeedleData, srcColIndex, 1);
                                            break;
                                        }
                                }
                                dstRowData.Set(kind, dataRw);
                            }
                        }
                    }
                    else
                    {
                        // source not available
                        // -> transparent
                        INeedleDataTransparencyRw transparentRow = dstRowData.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).GetWriteable();
                        // Cells without a source become fully transparent, one needle at a time.
                        transparentRow[dstCol] = NeedleTransparency.FullyTransparent;
                        dstRowData.Set(NeedleDataKind.Transparency, transparentRow);
                    }
                }
            }
            return patternElement;
        }

        /// <summary>
        /// Builds a text picture of both grids, top row first. The ruler row puts X on every tenth
        /// column and a dot on every fifth. In the grid, + means both bits are set, - only the
        /// source, | only the target, and a dot neither. A column that lies past the end of one of
        /// the two rows is drawn with that row's symbol only.
        /// </summary>
        private static void DumpBitArray(string dumpTitle, BitArray[] source, BitArray[] transformed)
        {
            StringBuilder sb = new StringBuilder(dumpTitle);
            if (source != null && transformed != null)
            {
                sb.AppendLine();
                int maxLength = Math.Max(source.Length, transformed.Length);
                for (int r = maxLength - 1; r >= 0; r--)
                {
                    BitArray sourceRow = source.Length > r ? source[r] : null;
                    int sourceCount = sourceRow?.Count ?? 0;
                    BitArray transformedRow = transformed.Length > r ? transformed[r] : null;
                    int transformedCount = transformedRow?.Count ?? 0;
                    int count = Math.Max(sourceCount, transformedCount);
                    // The ruler is written once, above the top row.
                    if (r == maxLength - 1)
                    {
                        sb.Append("   ");
                        for (int c = 0; c < count; c++)
                        {
                            if (c % 10 == 9)
                            {
                                sb.Append("X");
                            }
                            else if (c % 5 == 4)
                            {
                                sb.Append(".");
                            }
                            else
                            {
                                sb.Append(" ");
                            }
                        }
                        sb.AppendLine();
                    }
                    // Row numbers are right-aligned in two characters.
                    sb.Append($"{r,2}:");
                    for (int c = 0; c < count; c++)
                    {
                        if (c < sourceCount && c < transformedCount)
                        {
                            if (sourceRow != null && sourceRow[c] && transformedRow != null && transformedRow[c])
                            {
                                sb.Append("+");
                            }
                            else if (sourceRow != null && sourceRow[c])
                            {
                                sb.Append("-");
                            }
                            else if (transformedRow != null && transformedRow[c])
                            {
                                sb.Append("|");
                            }
                            else
                            {
                                sb.Append(".");
                            }
                        }
                        else
                        {
                            if (c < sourceCount) sb.Append("-");
                            else if (c < transformedCount) sb.Append("|");
                        }
                    }
                    sb.AppendLine();
                }
            }
        }

        /// <summary>
        /// Returns the source width in needles, its height in rows and a border size. The border is
        /// non-zero only in rotation mode, where it equals the larger side. Example: 10 needles by
        /// 4 rows give (10, 4, 10). That border fits any rotation about the element's center, since
        /// half the diagonal never goes past it.
        /// </summary>
        private (int offsetX, int offsetY, int offsetZ) GetOffsetXyFromSourcePatternElement(IPatternElementData source)
        {
            int offsetX = source.StateData.NrOfNeedles;
            int offsetY = source.StateData.NrOfRows;
            int offsetZ = 0;
            if (isRotate)
            {
                // need for rotation, because bottom left is toggling
                offsetZ = Math.Max(offsetY, offsetX);
            }
            return (offsetX, offsetY, offsetZ);
        }
    }
}
