/*
 * Builds a DXF text file of shape outlines with one block per single shape, and can also return
 * per-element outline points in millimetres without writing anything. The file export fills
 * _lineList in a fixed order: an empty header and an opened BLOCKS section, one BLOCK per shape,
 * then the ENTITIES section with one INSERT per recorded block plus caption texts, then EOF.
 * Grading shapes are inserted at their stored view position; other shapes are stacked in rows per
 * size and chained left to right within a row. GetPolyLineEndPoints is the shared walk that turns
 * main and sub lines from centimetres into millimetre point lists. The fields hold per-export
 * state, so one instance cannot serve two exports at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.IO;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using Phx.Extensions.UI;

namespace Phx.Components.Business
{
    /// <summary>
    /// Exports a dxf file as a AAMA outline.
    /// </summary>
    internal class ExportDxf : IExportDxf
    {
        #region Private Fields

        /// <summary>
        /// The entites for the entities-section of the dxf are saved here temporarily.
        /// Values: Name of the block, x, y
        /// </summary>
        private List<(string, double, double)> _entities;

        /// <summary>
        /// One unit equals 1 cm. The factor is set to get final values in mm.
        /// </summary>
        private const double UnitFactor = 10;

        /// <summary>
        /// This list contains all lines of the dxf-file.
        /// </summary>
        private List<string> _lineList;

        /// <summary>
        /// List of all size names
        /// </summary>
        private List<string> _sizes;

        /// <summary>
        /// Font size
        /// </summary>
        private const double TextSize = 10;

        /// <summary>
        /// Distance between the text-lines in the dxf output
        /// </summary>
        private const double TextMargin = 3;

        /// <summary>
        /// When false, GetPolyLineEndPoints leaves out the sub-line point that a bind-off curve
        /// adds at the start or end of a main line. The file export sets it; the IDxfOutput
        /// overload reads it without setting it, so it keeps whatever the last file export stored
        /// (false on a new instance).
        /// </summary>
        private bool _addBindOffLinePoint;

        /// <summary>
        /// When false, GetPolyLineEndPoints leaves out the point of the minimum step height at the
        /// end of a main line, a neighbouring sub line with no X size. Same lifetime as
        /// _addBindOffLinePoint.
        /// </summary>
        private bool _addMinStepHeightAtEndPoint;

        #endregion Private Fields

        #region Public Methods

        /// <summary>
        /// Writes all given shapes to fileName as one DXF file, overwriting it. An empty list
        /// returns before any field is touched or any file is written. The input type of the first
        /// shape picks the layout for the whole list: grading shapes each become a block inserted
        /// at their stored view position, and any other type is laid out per size as a row of line
        /// shapes. The two flags are stored in fields because the point walk reads them deep inside
        /// its loops.
        /// </summary>
        public void ExportDxfAama(
            List<ISingleShapeDataViewModel> singleShapeList,
            string fileName,
            bool addBindOffLinePoint,
            bool addMinStepHeightAtEndPoint)
        {
            var shapeViewModel = singleShapeList.FirstOrDefault();
            if (shapeViewModel == null)
            {
                return;
            }
            // Stored before any block is built, since every GetPolyLineEndPoints call below reads
            // them.
            _addBindOffLinePoint = addBindOffLinePoint;
            _addMinStepHeightAtEndPoint = addMinStepHeightAtEndPoint;
            // check if this is tuck stitch
            bool isTuckStitch = false /* shapeViewModel.ShapeCollectionViewModel.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.Tuck (other version) */;
            // Distinct size names; AddEntities writes a sample-size caption only when this holds
            // exactly one name.
            _sizes = singleShapeList.Select(sh => sh.ShapeSizeDataViewModel.Name).Distinct().ToList();
            // A fresh list per export, so lines from an earlier call never reach this file. The
            // header must come first because it opens the BLOCKS section that the block methods
            // write into.
            _lineList = new List<string>();
            this.AddHeaderLines();
            // Each block method records its block name and insert point in mm here; AddEntities
            // turns them into INSERT entities once the BLOCKS section is closed.
            _entities = new List<(string, double, double)>();
            // Y in mm below which AddEntities places the captions. The grading branch sets it to
            // the lowest insert Y; the line-shape branch steps it down once per size.
            var viewOffsetYInMm = 0.0;
            if (shapeViewModel.ShapeInputType == ShapeInputType.Grading)
            {
                foreach (var svm in singleShapeList)
                {
                    this.AddBlockForGrading(svm);
                }

                // Enumerable.Min over the insert Y values. The list is not empty here because the
                // input had at least one shape and each one added an entity.
                viewOffsetYInMm = _entities.Min(viewOffset => viewOffset.Item3);
            }
            else
            {
                // Resolved once from the container and reused; its SingleShapeBusiness is called
                // on each exported shape before that shape is measured.
                var serviceLineShape = DependencyInjectionFactory.GetInstance<IShapingLineShape>();
                // Sizes come from the exported shapes themselves, without repeats, and are laid
                // out in SortIndex order, so the first size sits at the top and each further size
                // below it.
                var shapeSizes = singleShapeList.Select(s => s.ShapeSizeDataViewModel).Distinct()
                    .OrderBy(si => si.SortIndex);
                // gap between sizes and between line shapes in mm
                var gapInMm = 50.0;
                // Each size gets a row whose base line sits 50 mm plus the size height below the
                // previous base. Example: a first size 45 cm tall gives 0 - 50 - 450 = -500 mm,
                // and a next size 30 cm tall gives -500 - 50 - 300 = -850 mm.
                foreach (var shapeSize in shapeSizes)
                {
                    // The size's own collection is walked, so shapes keep their order within the
                    // size; the membership check below drops shapes that were not passed in.
                    var singleShapes = shapeSize.SingleShapeCollection;
                    // shape is positioned on patterning area of patternsheet and protrudes upwards 
                    double theShapeHeight = double.MinValue;
                    // Per exported shape: the shape, its start height in cm and its lowest Y in
                    // mm, which later shifts the insert point so that the lowest point lands on
                    // the row's base line.
                    List<(ISingleShapeDataViewModel, double, double)> singleShapeInformation = new List<(ISingleShapeDataViewModel, double, double)>();
                    foreach (var singleShape in singleShapes)
                    {

                        if (singleShapeList.Contains(singleShape))
                        {
                            // Runs before the tables are read below, so the heights and the
                            // start-line checks see the shape as that call leaves it.
                            serviceLineShape.SingleShapeBusiness.UpdateSingeShapeForLineShape(singleShape);
                            // Extra height in cm reserved below the shape for a start area; stays
                            // 0 unless all three conditions below hold.
                            var startHeightInCm = 0.0;
                            // The first check is true when no main line lies below row 0; the
                            // second is true when a main line sits exactly on row 0.
                            var noStartLineBelowExists = !singleShape.BaseShapeElementDataViewModel.TableItemShapeLineCollection.Any(sl =>
                                sl.IsMainLine && sl.AbsolutePositionYInStitches < 0);
                            var normalStartLineExists = singleShape.BaseShapeElementDataViewModel.TableItemShapeLineCollection.Any(sl =>
                                sl.IsMainLine && sl.AbsolutePositionYInStitches == 0);
                            // A start area is reserved only for a fabric piece that has a start
                            // element and whose main lines begin on row 0 with nothing below it.
                            if (!singleShape.FabricPieceViewModel.StartDataRefViewModel.StartElementKeyOrId.IsEmpty &
                                noStartLineBelowExists & normalStartLineExists)
                            {
                                // fabric piece starts not immediately above shaping line
                                // the star area should be added with a little gap below
                                if (isTuckStitch && singleShape.FabricPieceViewModel.StitchDensityStartViewModel != null)
                                {
                                    // special consideration of tuck stitches
                                    // stitch density of start area reference - unit cm high & total rows: 100 cm = 80 rows = 0,8 rows/cm
                                    startHeightInCm = (shapeSize.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.StitchDensityTo * singleShape.FabricPieceViewModel.StartData.DesignHeightInRows)
                                                      / singleShape.FabricPieceViewModel.StitchDensityStartViewModel.Rows;
                                }
                                else
                                {
                                    // Fixed start area height of 5 cm. GetPolyLineEndPoints lifts
                                    // every outline point by this amount and draws the base row as
                                    // a separate start line.
                                    startHeightInCm = 5;
                                }
                            }

                            // Lowest Y in cm over main lines and shape marks together.
                            // Enumerable.Min throws InvalidOperationException on an empty
                            // sequence, so the shape needs at least one main line and one mark.
                            var lowestMainLine = Math.Min(
                                singleShape.TableShapeLineViewModel.Items.Where(sl => sl.IsMainLine)
                                    .Min(ml => ml.AbsolutePositionYInCm), singleShape.TableShapeMarkViewModel.Items
                                    .Min(sm => sm.AbsolutePositionYInCm));
                            // Highest Y in cm over the same two sets, with the same non-empty
                            // requirement.
                            double highestMainLine = Math.Max(
                                singleShape.TableShapeLineViewModel.Items.Where(sl => sl.IsMainLine)
                                    .Max(pos => pos.AbsolutePositionYInCm), singleShape.TableShapeMarkViewModel.Items
                                    .Max(sl => sl.AbsolutePositionYInCm));
                            // The row height is that of the tallest exported shape of the size,
                            // start area included. Example: main lines and marks from -2 to 38 cm
                            // with a 5 cm start area give 38 + 5 - (-2) = 45 cm.
                            theShapeHeight = Math.Max(theShapeHeight, highestMainLine + startHeightInCm - lowestMainLine);
                            // The lowest Y is stored in mm, using the factor 10 that UnitFactor
                            // also holds, for use by AddBlockForLineShape.
                            singleShapeInformation.Add((singleShape, startHeightInCm, lowestMainLine * 10));
                        }
                    }

                    // this is the height the actual size is taking up
                    double sizeHeight = theShapeHeight;
                    // move down by the gap between different sizes
                    viewOffsetYInMm -= gapInMm;
                    // move down by the size height (converted to mm)
                    viewOffsetYInMm -= (sizeHeight * 10);
                    // x chains are shifted to the right to accommodate the next size shape
                    double xChainShift = 0.0;
                    // each shape within a size is displayed right next to the shape within the next line
                    foreach (var singleShapeInfo in singleShapeInformation)
                    {
                        // the lowest value of the x property is used to determine the left point of the current line shape
                        double shiftToLeft = Math.Min(singleShapeInfo.Item1.TableShapeLineViewModel.Items.Where(l => l.IsMainLine)
                                .Min(x =>
                                    x.AbsolutePositionXInCm), singleShapeInfo.Item1.TableShapeMarkViewModel.Items.Min(x =>
                                    x.AbsolutePositionXInCm));

                        // gap between line shapes
                        xChainShift += gapInMm;
                        // subtract the left point of the current line shape from the shift - 
                        // the shape might be placed outside the outline, so it moves back to the left
                        xChainShift -= (shiftToLeft * 10); // convert to mm
                        // xChainShift is passed by ref: AddBlockForLineShape uses it as the insert
                        // X and then adds the block's right-most turn point X. Example: a leftmost
                        // X of -15 cm gives 0 + 50 + 150 = 200 mm, which puts the left edge at 50
                        // mm. A right-most turn point at 150 mm moves the chain to 350, and a next
                        // shape with a leftmost X of -10 cm goes in at 500, its left edge at 400,
                        // 50 mm past the previous right edge.
                        AddBlockForLineShape(singleShapeInfo.Item1, singleShapeInfo.Item2,
                            viewOffsetYInMm,
                            ref xChainShift, singleShapeInfo.Item3);
                    }
                }
            }

            // Closes BLOCKS, writes the INSERT entities and the captions below viewOffsetYInMm,
            // then closes ENTITIES. It must follow all block building because it reads _entities.
            this.AddEntities(viewOffsetYInMm);
            // EOF must be the final pair of the file.
            this.AddEndLines();

            // File.WriteAllLines creates or overwrites the file with one DXF line per entry.
            // Nothing is written before this point, so an exception during layout leaves the
            // target file as it was.
            File.WriteAllLines(fileName, _lineList);
        }

        /// <summary>
        /// Computes outline points in mm for each shape element of one shape without touching the
        /// DXF line list. Entry 0 is the base element, followed by every non-base element in
        /// collection order. Mirroring is off and the start height is 0. The bind-off and min-step
        /// flags keep the values from the last file export on this instance.
        /// </summary>
        public IDxfOutput ExportDxfAama(ISingleShapeDataViewModel singleShape)
        {
            List<Position<double>> turnPoints = new List<Position<double>>();
            List<Position<double>> curvePoints = new List<Position<double>>();
            List<Position<double>> shapeMarks = new List<Position<double>>();
            List<Position<double>> mainLineEndPoints = GetPolyLineEndPoints(singleShape.BaseShapeElementDataViewModel, false, ref turnPoints, ref curvePoints, ref shapeMarks, out List<Position<double>> _);


            var dxfOutput = new DxfOutput();
            dxfOutput.SingleShapeDataViewModel = singleShape;
            dxfOutput.OutlinePointsByShapeElement = new List<Tuple<IShapeElementDataViewModel, IList<Data.Position<double>>>>();
            // The base element entry is created first, so it sits at index 0.
            dxfOutput.OutlinePointsByShapeElement.Add(new Tuple<IShapeElementDataViewModel, IList<Data.Position<double>>>(singleShape.BaseShapeElementDataViewModel, new List<Data.Position<double>>()));
            mainLineEndPoints.ForEach(itm => dxfOutput.OutlinePointsByShapeElement[0].Item2.Add(itm));
            // Index of the next tuple. It advances only for non-base elements, so it stays equal
            // to the position of the tuple just added.
            int count = 1;
            foreach (var shapeElement in singleShape.ShapeElementCollection)
            {
                // skip base shape element here because it was already added above
                if (shapeElement.ShapeElementType == ShapeElementType.Base)
                {
                    continue;
                }
                List<Position<double>> shapeElementOutline = GetPolyLineEndPoints(shapeElement, false, ref turnPoints, ref curvePoints, ref shapeMarks, out List<Position<double>> _);
                dxfOutput.OutlinePointsByShapeElement.Add(new Tuple<IShapeElementDataViewModel, IList<Data.Position<double>>>(shapeElement, new List<Data.Position<double>>()));
                shapeElementOutline.ForEach(itm => dxfOutput.OutlinePointsByShapeElement[count].Item2.Add(itm));
                count++;
            }
            return dxfOutput;
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Emits DXF group-code/value pairs: an empty HEADER section, then opens the BLOCKS section
        /// and leaves it open. AddEntities writes the matching ENDSEC, so the two must run in that
        /// order, with all blocks written in between.
        /// </summary>
        private void AddHeaderLines()
        {
            _lineList.Add("  0");
            _lineList.Add("SECTION");
            _lineList.Add("  2");
            _lineList.Add("HEADER");
            _lineList.Add("  0");
            _lineList.Add("ENDSEC");
            _lineList.Add("  0");
            _lineList.Add("SECTION");
            _lineList.Add("  2");
            _lineList.Add("BLOCKS");
        }

        /// <summary>
        /// Writes one BLOCK for a grading shape and records its insert point. The geometry comes
        /// from the given shape. The insert point comes from the shape that GetSingleShapeViewModel
        /// returns for the size currently selected in the grading data.
        /// </summary>
        private void AddBlockForGrading(
            ISingleShapeDataViewModel singleShapeDataViewModel)
        {
            var singleShape = singleShapeDataViewModel.FabricPieceViewModel.GetSingleShapeViewModel(singleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.SelectedShapeSizeDataViewModel);
            var origin = new Position<double>(0, 0);
            // The view position is in cm: X is scaled by 10, and Y is scaled by 10 and negated.
            // Example: a view position of (12, 30) gives an insert point of (120, -300) mm.
            var viewOffset = new Position<double>(singleShape.MetaDataViewModel.GradingViewPosition.X * UnitFactor, -singleShape.MetaDataViewModel.GradingViewPosition.Y * UnitFactor);
            var turnPoints = new List<Position<double>>();
            var curvePoints = new List<Position<double>>();
            var shapeMarks = new List<Position<double>>();
            var mirrored = IsShapeMirroredForGrading(singleShapeDataViewModel);
            // The block name is the fabric piece name, an underscore and the size name. The same
            // string names the BLOCK and is what the INSERT refers to, so two shapes with equal
            // piece and size names produce blocks with the same name.
            var sb = new StringBuilder();
            sb.Append(singleShapeDataViewModel.FabricPieceViewModel.Name);
            sb.Append("_");
            sb.Append(singleShapeDataViewModel.ShapeSizeDataViewModel.Name);
            var blockName = sb.ToString();
            // BLOCK header: name (2), layer 1 (8), flag 64 (70) and base point 0,0 (10/20).
            // Placement lives in the insert point alone, not in the block base.
            _lineList.Add("  0");
            _lineList.Add("BLOCK");
            _lineList.Add("  2");
            _lineList.Add(sb.ToString());
            _lineList.Add("  8");
            _lineList.Add("1");
            _lineList.Add("  70");
            _lineList.Add("64");
            _lineList.Add("  10");
            _lineList.Add("0.0000");
            _lineList.Add("  20");
            _lineList.Add("0.0000");
            sb.Clear();
            List<Position<double>> startLine;

            // The base outline is built first; it also puts the origin into turnPoints, which
            // keeps the Min and Max calls for the label from running on an empty list.
            var outline = GetPolyLineEndPoints(singleShapeDataViewModel.BaseShapeElementDataViewModel, mirrored, ref turnPoints,
                ref curvePoints, ref shapeMarks, out startLine);
            // Height in mm used for the axis and marker lines at the end of the block.
            var halfMainLineHeight = GetMiddleLineEndPosition(singleShapeDataViewModel.BaseShapeElementDataViewModel,
                mirrored);
            var outlines = new List<List<Position<double>>>();
            // Every non-base element adds its own closed outline, drawn on layer 8, and appends
            // its turn points and marks to the shared lists.
            foreach (var se in singleShapeDataViewModel.ShapeElementCollection)
            {
                if (se.ShapeElementType != ShapeElementType.Base)
                {
                    outlines.Add(GetPolyLineEndPoints(se, mirrored, ref turnPoints,
                        ref curvePoints, ref shapeMarks, out var _));
                }
            }

            // A start segment across the base row is added only if the base element marks a start
            // for its main line.
            if (singleShapeDataViewModel.BaseShapeElementDataViewModel.TableItemShapeLineCollection.Any(sl =>
                    sl.IsStartForMainLine))
            {
                // First left-half line flagged as start, or null.
                var startPoint =
                    singleShapeDataViewModel.BaseShapeElementDataViewModel.TableItemShapeLineCollection.FirstOrDefault(
                        sl => sl.LineLocationForMainLine == LineLocation.LeftHalf && sl.IsStartForMainLine);
                Data.Position<double> leftOutline = new Data.Position<double>();
                Data.Position<double> rightOutline = new Data.Position<double>();
                bool create = false;
                // In the mirrored case the segment runs from the left start point to the axis at X
                // 0, at the same height.
                if (mirrored && startPoint != null)
                {
                    // first start point found is left half line, because there is no other line --> fold
                    leftOutline = new Data.Position<double>()
                    {
                        X = startPoint.AbsolutePositionXInCm * UnitFactor,
                        Y = startPoint.AbsolutePositionYInCm * UnitFactor,
                    };
                    rightOutline = new Data.Position<double>()
                    {
                        X = 0,
                        Y = startPoint.AbsolutePositionYInCm * UnitFactor,
                    };
                    create = true;
                }
                else
                {
                    // not mirrored
                    // first start point found is left half line, because if right half line
                    // exists it would be the first start point found
                    var rightStartPoint = singleShapeDataViewModel
                        .BaseShapeElementDataViewModel.TableItemShapeLineCollection.FirstOrDefault(sl =>
                            sl.LineLocationForMainLine == LineLocation.RightHalf && sl.IsStartForMainLine);
                    // When both halves have a start point, the segment joins them directly, in mm.
                    if (startPoint != null && rightStartPoint != null)
                    {
                        leftOutline = new Data.Position<double>()
                        {
                            X = startPoint.AbsolutePositionXInCm * UnitFactor,
                            Y = startPoint.AbsolutePositionYInCm * UnitFactor,
                        };
                        rightOutline = new Data.Position<double>
                        {
                            X = rightStartPoint.AbsolutePositionXInCm * UnitFactor,
                            Y = rightStartPoint.AbsolutePositionYInCm * UnitFactor
                        };
                        create = true;
                    }
                    else
                    {
                        // not mirrored, left start point and right start point of main line could not be found, because 
                        // first main line does not start at 0 --> take that start point and mirror it to the other side
                        // left half lines found with StartForMainLine = true, which is not left
                        List<ITableItemShapeLineViewModel> startPointLeft =
                              singleShapeDataViewModel.BaseShapeElementDataViewModel.TableItemShapeLineCollection
                                  .Where(sl =>
                                      sl.LineLocationForMainLine == LineLocation.LeftHalf && sl.IsStartForMainLine).ToList();
                        List<ITableItemShapeLineViewModel> startPointRight =
                              singleShapeDataViewModel.BaseShapeElementDataViewModel.TableItemShapeLineCollection
                                  .Where(sl =>
                                      sl.LineLocationForMainLine == LineLocation.RightHalf && sl.IsStartForMainLine).ToList();
                        // Exactly two left start points: the segment spans from the smaller to the
                        // larger X, at the higher of the two Y values. Example: points at (-20, 0)
                        // and (-4, 1) cm give a segment from (-200, 10) to (-40, 10) mm.
                        if (startPointLeft.Count == 2)
                        {
                            // main line points for left and right in left element was used for positioning the other points
                            double height = startPointLeft.Max(sl => sl.AbsolutePositionYInCm);
                            double mirroX = startPointLeft.Min(sl => sl.AbsolutePositionXInCm);
                            double x = startPointLeft.Max(sl => sl.AbsolutePositionXInCm);
                            leftOutline = new Data.Position<double>()
                            {
                                X = mirroX * UnitFactor,
                                Y = height * UnitFactor,
                            };
                            rightOutline = new Data.Position<double>
                            {
                                X = x * UnitFactor,
                                Y = height * UnitFactor
                            };
                            create = true;
                        }
                        else if (startPointRight.Count == 2)
                        {
                            // main line points for left and right in right element was used for positioning the other points
                            double height = startPointRight.Max(sl => sl.AbsolutePositionYInCm);
                            // Same span built from two right start points. If neither half has
                            // exactly two, create stays false and no segment is drawn.
                            double x = startPointRight.Min(sl => sl.AbsolutePositionXInCm);
                            double mirroX = startPointRight.Max(sl => sl.AbsolutePositionXInCm);

                            leftOutline = new Data.Position<double>()
                            {
                                X = x * UnitFactor,
                                Y = height * UnitFactor,
                            };
                            rightOutline = new Data.Position<double>
                            {
                                X = mirroX * UnitFactor,
                                Y = height * UnitFactor
                            };
                            create = true;
                        }
                    }

                }

                // The segment is drawn as its own layer-8 polygon, and both ends become turn
                // points, so they also widen the label's bounding box.
                if (create)
                {
                    outlines.Add(new List<Data.Position<double>>() { leftOutline, rightOutline });
                    turnPoints.Add(leftOutline);
                    turnPoints.Add(rightOutline);
                }
            }

            // The label is centred on the bounding box of all turn points, then moved left by two
            // thirds of TextSize per character pair and down 5 mm. Example: a name of length 7
            // gives len 3 by integer division and a shift of 3 * 10 * 2 / 3 = 20 mm.
            var len = blockName.Length / 2;
            var tx = (turnPoints.Min(p => p.X) + turnPoints.Max(p => p.X)) / 2 - len * TextSize * 2 / 3;
            var ty = (turnPoints.Min(p => p.Y) + turnPoints.Max(p => p.Y)) / 2 - 5;

            this.AddText(blockName, tx + origin.X, ty + origin.Y);
            // Layers sort the content: 1 is the base outline, 2 turn points, 3 curve points, 4
            // shape marks and 8 element outlines. Everything is offset by origin, which is 0,0
            // here.
            this.AddPolygon(origin, outline, 1);
            foreach (var p in turnPoints)
            {
                this.AddPoint(p.X + origin.X, p.Y + origin.Y, 2);
            }
            foreach (var p in curvePoints)
            {
                this.AddPoint(p.X + origin.X, p.Y + origin.Y, 3);
            }
            foreach (var p in shapeMarks)
            {
                this.AddPoint(p.X + origin.X, p.Y + origin.Y, 4);
            }
            foreach (var item in outlines)
            {
                AddPolygon(origin, item, 8);
            }

            // Mirrored shapes get a line on layer 6 along the axis, from the origin up to the
            // middle line height.
            if (mirrored)
            {
                this.AddLine(origin.X, origin.Y, origin.X, halfMainLineHeight + origin.Y, 6);
            }

            // Marker segment on the axis from 10% to 90% of the middle line height, written once
            // on layer 5 and once on layer 7. Example: a height of 400 mm gives a segment from 40
            // to 360 mm.
            double dxf_o_w = halfMainLineHeight * .1;
            this.AddLine(origin.X, dxf_o_w + origin.Y, origin.X, halfMainLineHeight - dxf_o_w + origin.Y, 5);
            this.AddLine(origin.X, dxf_o_w + origin.Y, origin.X, halfMainLineHeight - dxf_o_w + origin.Y, 7);

            // ENDBLK must follow all geometry of the block.
            this._lineList.Add("  0");
            this._lineList.Add("ENDBLK");

            // Recorded for AddEntities: the block name and the insert point in mm.
            this._entities.Add((blockName, viewOffset.X, viewOffset.Y));
        }

        // position cascading of single sizes underneath another
        private void AddBlockForLineShape(
            ISingleShapeDataViewModel singleShapeDataViewModel, double startHeightInCm, double viewOffsetYInMm, ref double viewOffsetXInMm, double shapeOffsetY)
        {
            // Origin stays at the default position, so block coordinates are used as they are and
            // placement comes only from the insert point. That point is the row base minus the
            // shape's lowest Y in mm. Example without a start area: a row base of -500 mm and a
            // lowest Y of -20 mm give an insert Y of -480, so the point at -20 in the block ends
            // up at -500.
            Position<double> origin = new Position<double>();
            var viewOffset = new Position<double>(viewOffsetXInMm, viewOffsetYInMm - shapeOffsetY);
            var turnPoints = new List<Position<double>>();
            var curvePoints = new List<Position<double>>();
            var shapeMarks = new List<Position<double>>();
            // Mirroring follows the element geometry settings checked by
            // IsShapeMirroredForLineShape.
            var mirrored = IsShapeMirroredForLineShape(singleShapeDataViewModel);
            var sb = new StringBuilder();
            sb.Append(singleShapeDataViewModel.FabricPieceViewModel.Name);
            sb.Append("_");
            sb.Append(singleShapeDataViewModel.ShapeSizeDataViewModel.Name);
            var blockName = sb.ToString();
            _lineList.Add("  0");
            _lineList.Add("BLOCK");
            _lineList.Add("  2");
            _lineList.Add(sb.ToString());
            _lineList.Add("  8");
            _lineList.Add("1");
            _lineList.Add("  70");
            _lineList.Add("64");
            _lineList.Add("  10");
            _lineList.Add("0.0000");
            _lineList.Add("  20");
            _lineList.Add("0.0000");
            sb.Clear();
            List<Position<double>> startLine;

            // startHeightInCm lifts every point of the base outline. The base-row segment comes
            // back through startLine, which is empty unless exactly two end points were found.
            var outline = GetPolyLineEndPoints(singleShapeDataViewModel.BaseShapeElementDataViewModel, mirrored, ref turnPoints,
                ref curvePoints, ref shapeMarks, out startLine, startHeightInCm);
            var halfMainLineHeight = GetMiddleLineEndPosition(singleShapeDataViewModel.BaseShapeElementDataViewModel,
                mirrored);
            var outlines = new List<List<Position<double>>>();
            foreach (var shapeElement in singleShapeDataViewModel.ShapeElementCollection)
            {
                if (shapeElement.ShapeElementType != ShapeElementType.Base)
                {
                    // Non-base elements are lifted by the same start height, so they stay aligned
                    // with the base outline.
                    var outlinesPart = GetPolyLineEndPoints(shapeElement, mirrored, ref turnPoints,
                ref curvePoints, ref shapeMarks, out var _, startHeightInCm);
                    outlines.Add(outlinesPart);
                }
            }


            // Same label placement as for grading blocks; turnPoints holds at least the origin
            // from the base outline.
            var len = blockName.Length / 2;
            var tx = (turnPoints.Min(p => p.X) + turnPoints.Max(p => p.X)) / 2 - len * TextSize * 2 / 3;
            var ty = (turnPoints.Min(p => p.Y) + turnPoints.Max(p => p.Y)) / 2 - 5;

            this.AddText(blockName, tx + origin.X, ty + origin.Y);
            this.AddPolygon(origin, outline, 1);
            foreach (var p in turnPoints)
            {
                this.AddPoint(p.X + origin.X, p.Y + origin.Y, 2);
            }
            foreach (var p in curvePoints)
            {
                this.AddPoint(p.X + origin.X, p.Y + origin.Y, 3);
            }
            foreach (var p in shapeMarks)
            {
                this.AddPoint(p.X + origin.X, p.Y + origin.Y, 4);
            }
            foreach (var item in outlines)
            {
                AddPolygon(origin, item, 8);
            }
            // startLine is never null, because GetPolyLineEndPoints always assigns a new list; it
            // is drawn on layer 8 only when it has points.
            if (startLine.Any())
            {
                AddPolygon(origin, startLine, 8);
            }

            // The axis and marker lines are raised by the start height in mm to match the lifted
            // outline. Example: a start height of 5 cm and a middle height of 400 mm give an axis
            // from 50 to 450 mm.
            if (mirrored)
            {
                this.AddLine(origin.X, origin.Y + startHeightInCm * 10,
                    origin.X,
                    halfMainLineHeight + origin.Y + startHeightInCm * 10, 6);
            }

            // Marker segment from 10% to 90% of the middle line height, then lifted, and written
            // on layers 5 and 7.
            double dxf_o_w = halfMainLineHeight * .1;
            this.AddLine(origin.X, dxf_o_w + origin.Y + startHeightInCm * 10,
                origin.X,
                halfMainLineHeight - dxf_o_w + origin.Y + startHeightInCm * 10, 5);
            this.AddLine(origin.X, dxf_o_w + origin.Y + startHeightInCm * 10,
                origin.X,
                halfMainLineHeight - dxf_o_w + origin.Y + startHeightInCm * 10, 7);


            this._lineList.Add("  0");
            this._lineList.Add("ENDBLK");

            // Insert point for AddEntities: the current chain X and the row base shifted by the
            // lowest Y.
            this._entities.Add((blockName, viewOffset.X, viewOffset.Y));

            // adjust the view offset for the next size shape
            var viewOffsetXInMmForNextItem = turnPoints.Select(tp => tp.X).Max();
            // The chain advances by the largest turn point X in mm, which is the shape's right
            // edge in its own coordinates. The caller then adds the gap and the next shape's left
            // offset.
            viewOffsetXInMm += viewOffsetXInMmForNextItem;
        }

        /// <summary>
        /// Closes the BLOCKS section opened by AddHeaderLines, then writes ENTITIES: one INSERT per
        /// recorded block on layer 1, then captions at X 0. The first caption sits 23 mm below
        /// viewOffsetYInMm (two text sizes plus one margin), and each further one 13 mm lower. The
        /// sample-size caption appears only when exactly one distinct size was exported. EOF is
        /// left to AddEndLines.
        /// </summary>
        private void AddEntities(double viewOffsetYInMm)
        {
            this._lineList.Add("  0");
            this._lineList.Add("ENDSEC");
            this._lineList.Add("  0");
            this._lineList.Add("SECTION");
            this._lineList.Add("  2");
            this._lineList.Add("ENTITIES");

            foreach (var entity in this._entities)
            {
                this._lineList.Add("  0");
                this._lineList.Add("INSERT");
                this._lineList.Add("  8");
                this._lineList.Add("1");
                this._lineList.Add("  2");
                this._lineList.Add(entity.Item1);
                this._lineList.Add("  10");
                // Coordinates are rounded to 4 decimals and formatted with '##.0000', which drops
                // a zero integer part, so 0.5 becomes '.5000'. The replace turns a culture's
                // decimal comma into a point.
                this._lineList.Add(Math.Round(entity.Item2, 4).ToString("##.0000").Replace(',', '.'));
                this._lineList.Add("  20");
                this._lineList.Add(Math.Round(entity.Item3, 4).ToString("##.0000").Replace(',', '.'));
            }

            var y = viewOffsetYInMm - TextSize - TextMargin - TextSize;

            // One timestamp is read, so the date and time captions agree.
            var time = DateTime.Now;

            var date = time.ToString("yyyy-MM-dd");
            var sb = new StringBuilder();

            sb.Append("Creation Date: ");
            sb.Append(date);

            this.AddText(sb.ToString(), 0, y);

            y -= TextSize;
            y -= TextMargin;

            var t = time.ToString("HH:mm:ss");
            sb.Clear();

            sb.Append("Creation Time: ");
            sb.Append(t);

            this.AddText(sb.ToString(), 0, y);

            y -= TextSize;
            y -= TextMargin;

            this.AddText("Author: NORDALIN R&D GmbH", 0, y);

            y -= TextSize;
            y -= TextMargin;

            if (_sizes.Count == 1)
            {
                var size = _sizes[0];
                sb.Clear();

                sb.Append("Sample Size: ");
                sb.Append(size);

                this.AddText(sb.ToString(), 0, y);

                y -= TextSize;
                y -= TextMargin;
            }

            this.AddText("Units: METRIC", 0, y);

            this._lineList.Add("  0");
            this._lineList.Add("ENDSEC");
        }

        /// <summary>
        /// Ends the file; must be the last pair in _lineList.
        /// </summary>
        private void AddEndLines()
        {
            this._lineList.Add("  0");
            this._lineList.Add("EOF");
        }

        /// <summary>
        /// Writes one POLYLINE: 66 1 announces that VERTEX records follow, and 70 1 marks it
        /// closed, so the last vertex joins the first. Each point is shifted by viewOffset and
        /// written through AddPolyLine on the polygon's layer. SEQEND ends the vertex list on layer
        /// 1 whatever the polygon layer is. An empty point list still writes the header and SEQEND.
        /// </summary>
        private void AddPolygon(
            Position<double> viewOffset,
            List<Position<double>> polyLineEndPoints,
            int layer)
        {
            this._lineList.Add("  0");
            this._lineList.Add("POLYLINE");
            this._lineList.Add("  8");
            this._lineList.Add(layer.ToString("D"));
            this._lineList.Add("  66");
            this._lineList.Add("1");
            this._lineList.Add("  70");
            this._lineList.Add("1");
            foreach (var p in polyLineEndPoints)
            {
                this.AddPolyLine(p.X + viewOffset.X, p.Y + viewOffset.Y, layer);
            }

            this._lineList.Add("  0");
            this._lineList.Add("SEQEND");
            this._lineList.Add("  8");
            this._lineList.Add("1");
        }

        /// <summary>
        /// Walks the main lines of one shape element and returns its outline in mm for AddPolygon.
        /// Points are built in cm: the left half is walked in SortIndex order and appended. Unless
        /// mirrored, the right half is walked next, and each of its points is inserted where the
        /// left half ended, which reverses it, so the polygon runs up the left side and back down
        /// the right. Example: O, L1, L2 from the left and R1, R2, R3 from the right give O, L1,
        /// L2, R3, R2, R1.
        /// </summary>
        private List<Position<double>> GetPolyLineEndPoints(
            IShapeElementDataViewModel shapeElementViewModel,
            bool mirrored,
            ref List<Position<double>> turnPoints,
            ref List<Position<double>> curvePoints,
            ref List<Position<double>> shapeMarks,
            out List<Position<double>> startLine,
            double startHeight = 0)
        {
            // Grading shapes give sub-line X sizes a sign that depends on IsIncreasing; other
            // shapes use the size as it is.
            bool singleShapeWithGrading = shapeElementViewModel.SingleShapeDataViewModel.ShapeInputType == ShapeInputType.Grading;
            startLine = new List<Position<double>>();
            var result = new List<Position<double>>();
            var elementTurnPoints = new List<Position<double>>();
            var elementCurvePoints = new List<Position<double>>();
            var elementShapeMarks = new List<Position<double>>();
            // Halves are detected from any non-completion line at that location, not only from
            // main lines; the walks below then use main lines only.
            var mainLineLeft = shapeElementViewModel.TableItemShapeLineCollection.Any(sl =>
                sl.LineLocationForMainLine == LineLocation.LeftHalf && sl.IsCompletionLine == false);
            var mainLineRight = shapeElementViewModel.TableItemShapeLineCollection.Any(sl =>
                sl.LineLocationForMainLine == LineLocation.RightHalf && sl.IsCompletionLine == false);
            bool isBaseShapeElement = shapeElementViewModel.ShapeElementType == ShapeElementType.Base;
            // Only the base element of a shape with a start area gets a separate base row: its
            // first main line on row 0 is drawn at Y 0, while everything else is lifted by
            // startHeight.
            var isBaseLevelLineViewModelExist = isBaseShapeElement && startHeight > 0;
            List<Position<double>> shapeElementPolylineEndPoints = new List<Position<double>>();
            if (isBaseShapeElement)
            {
                // startpoint for base element always set to 0,0 (even if base element contains start area)
                result.Add(new Data.Position<double>());
                elementTurnPoints.Add(new Data.Position<double>());
            }
            else if (mainLineLeft && mainLineRight)
            {
                // start in the middle with the right half, mirrored shape (LayoutButton shape) / wide shaping
                result.Add(new Position<double>(
                            shapeElementViewModel.ShapeElementAnchorViewModel.PositionElement.X,
                            (shapeElementViewModel.ShapeElementAnchorViewModel.PositionElement.Y) + startHeight));
                // A non-base element with both halves starts at its anchor, lifted by startHeight.
                // An element with only one half has no explicit start point and begins at its
                // first walked point.
                elementTurnPoints.Add(result.First());
            }
            // Walk position in cm: the anchor for non-base elements and the origin for the base
            // element. Sub-line sizes move it relatively, and each main line end resets it to that
            // line's absolute position.
            Position<double> startViewModel = !isBaseShapeElement ? shapeElementViewModel.ShapeElementAnchorViewModel.PositionElement : new Position<double>();
            if (mainLineLeft)
            {
                var first = true;
                foreach (var lineViewModel in shapeElementViewModel.TableItemShapeLineCollection.Where(
                        sl => sl.IsMainLine && sl.LineLocationForMainLine == LineLocation.LeftHalf).OrderBy(sl => sl.SortIndex))
                {
                    // For the base element with a start area, the first left main line on row 0
                    // adds its X at Y 0, the bottom of the start area, and records the same X at
                    // startHeight as one end of the start line. Example: X -20 cm with startHeight
                    // 5 gives the outline point (-20, 0) and the start-line end (-20, 5), later
                    // (-200, 0) and (-200, 50) mm.
                    if (isBaseLevelLineViewModelExist && first && lineViewModel.AbsolutePositionYInStitches == 0)
                    {
                        result.Add(new Position<double>(lineViewModel.AbsolutePositionXInCm, 0));
                        elementTurnPoints.Add(new Position<double>(lineViewModel.AbsolutePositionXInCm, 0));
                        shapeElementPolylineEndPoints.Add(new Position<double>(lineViewModel.AbsolutePositionXInCm, startHeight));
                    }
                    first = false;
                    if (lineViewModel.SubTableItemShapeLineCollection.Count > 0)
                    {
                        // Sub lines are kept when their GroupFactorId is 0 or equals their own
                        // key, then ordered by SortIndex.
                        var subLinesToDraw = lineViewModel.SubTableItemShapeLineCollection.Where(sl =>
                            sl.GroupFactorId == 0 || sl.GroupFactorId == sl.Key.Key)
                            .OrderBy(sl => sl.SortIndex).ToArray();
                        for (var index = 0; index < subLinesToDraw.Length; index++)
                        {
                            var subLineViewModel = subLinesToDraw[index];
                            // Density transition sub lines are not outline points and do not move
                            // the walk position.
                            if (subLineViewModel.IsStitchDensityTransitionForSubLine)
                            {
                                continue;
                            }

                            // The last sub line is not walked; the main line end added after this
                            // loop stands for its end point.
                            if (index + 1 == subLinesToDraw.Length)
                            {
                                break;
                            }

                            // New X: for grading shapes that are not increasing, the sub-line size
                            // is negated. The left half then subtracts the size and the right half
                            // adds it. Example: walk X -10 cm and size 2 cm on the left half give
                            // -12 when increasing and -8 when not.
                            var iDensity = singleShapeWithGrading == true ?
                                shapeElementViewModel.IsIncreasing ? AddRelativeValueInKnitCoordinateSystemToAbsoluteCoordinateInMathematicalSystemX(startViewModel.X, subLineViewModel.LineSizeXInCm, lineViewModel.LineLocationForMainLine) : AddRelativeValueInKnitCoordinateSystemToAbsoluteCoordinateInMathematicalSystemX(startViewModel.X, subLineViewModel.LineSizeXInCm * -1, lineViewModel.LineLocationForMainLine) :
                                AddRelativeValueInKnitCoordinateSystemToAbsoluteCoordinateInMathematicalSystemX(startViewModel.X, subLineViewModel.LineSizeXInCm, lineViewModel.LineLocationForMainLine);
                            var jDensity = AddRelativeValueInKnitCoordinateSystemToAbsoluteCoordinateInMathematicalSystemY(startViewModel.Y, subLineViewModel.LineSizeYInCm);
                            // A pleat-type FairIsle line with stepping in both directions first
                            // gets a corner at the old X and the new Y, so the step is drawn as a
                            // rise followed by a horizontal move.
                            if (subLineViewModel.LineSteppingXInStitches != 0 && subLineViewModel.LineSteppingYInStitches != 0 &&
                                lineViewModel.ShapeCurveTypeForMainLine == ShapeCurveType.FairIsle && lineViewModel.MultiStepNarrowingViewModel.JagType == ShapeMultiStepJagType.Pleat)
                            {
                                result.Add(new Position<double>(startViewModel.X, jDensity + startHeight));
                                elementTurnPoints.Add(new Position<double>(startViewModel.X, jDensity + startHeight));
                            }

                            // make smaller to bigger relative value positive absolute value
                            // make bigger to smaller relative value negative absolute value

                            startViewModel = new Position<double>(iDensity, jDensity);

                            // The walk position is already advanced, so a point skipped below
                            // still moves the next one. On rising main lines, the first bind-off
                            // point and the point before a closing step with no X size are dropped
                            // unless their flag asks for them. On other main lines, the opening
                            // step with no X size and the closing bind-off point are dropped.
                            if (lineViewModel.LineSizeYInStitches > 0)
                            {
                                if (index == 0 && lineViewModel.CurveParameterForMainLine.IsCurveBindOffAllowed &&
                                    subLineViewModel.IsInsertedByBindOffForSubLine && !_addBindOffLinePoint)
                                {
                                    continue;
                                }
                                // drop min step height - do not draw lines 
                                if (lineViewModel.CurveParameterForMainLine.MinStepHeightAtEnd > 0 &&
                                    index + 2 == subLinesToDraw.Length &&
                                    subLinesToDraw[index + 1].LineSizeXInStitches == 0 && !_addMinStepHeightAtEndPoint)
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                // drop min step height - do not draw lines 
                                if (lineViewModel.CurveParameterForMainLine.MinStepHeightAtEnd > 0 &&
                                    subLineViewModel.LineSizeXInStitches == 0 && index == 0 && !_addMinStepHeightAtEndPoint)
                                {
                                    continue;
                                }
                                // bind-off - do not draw lines at the end
                                if (lineViewModel.CurveParameterForMainLine.IsCurveBindOffAllowed &&
                                    index + 2 == subLinesToDraw.Length && subLinesToDraw[index + 1].LineSizeYInStitches == 0 && !_addBindOffLinePoint)
                                {
                                    continue;
                                }
                            }

                            // Curves other than Line, and FairIsle curves of the pleat type, keep
                            // every walked point. Line curves and other FairIsle curves keep only
                            // the first and the second-to-last point, because the main line end
                            // after the loop closes the line.
                            if (((lineViewModel.ShapeCurveTypeForMainLine != ShapeCurveType.FairIsle ||
                                  lineViewModel.MultiStepNarrowingViewModel.JagType == ShapeMultiStepJagType.Pleat) &&
                                 lineViewModel.ShapeCurveTypeForMainLine != ShapeCurveType.Line) ||
                                (index == 0 || index == subLinesToDraw.Length - 2))
                            {
                                result.Add(new Position<double>(startViewModel.X, startViewModel.Y + startHeight));
                                elementTurnPoints.Add(new Position<double>(startViewModel.X, startViewModel.Y + startHeight));
                            }
                        }
                    }
                    else if (lineViewModel.ShapeCurveTypeForMainLine == ShapeCurveType.FairIsle &&
                          lineViewModel.MultiStepNarrowingViewModel.JagType == ShapeMultiStepJagType.Pleat)
                    {
                        // A pleat FairIsle main line without sub lines gets one corner at the
                        // current X and the line's end Y. It goes into the outline only, not into
                        // the turn points.
                        result.Add(new Position<double>(startViewModel.X, lineViewModel.AbsolutePositionInCm.Y + startHeight));
                    }
                    // mirrored - start at 0
                    if (mirrored && lineViewModel.AbsolutePositionInCm.X > 0)
                    {
                        // A mirrored outline never crosses the axis: an end to the right of X 0 is
                        // moved onto the axis at the same height.
                        startViewModel = new Position<double>(0, lineViewModel.AbsolutePositionInCm.Y);
                    }
                    else
                    {
                        startViewModel = lineViewModel.AbsolutePositionInCm.ToPosition();
                    }

                    // Every main line end is both an outline point and a turn point.
                    result.Add(new Position<double>(startViewModel.X, startViewModel.Y + startHeight));
                    elementTurnPoints.Add(new Position<double>(startViewModel.X, startViewModel.Y + startHeight)); // Last point of the Polyline

                    // Marks of this line are collected, except knitting-element or pattern-element
                    // marks whose element is empty; they are lifted by startHeight like the
                    // outline.
                    foreach (var mark in lineViewModel.TableItemShapeMarkCollection)
                    {
                        if (mark.MarkContentKind == MarkContentKind.KnittingElement && mark.KnittingElement.IsEmpty)
                        {
                            continue;
                        }
                        if (mark.MarkContentKind == MarkContentKind.PatternElement &&
                            mark.PatternElement.IsEmpty)
                        {
                            continue;
                        }
                        elementShapeMarks.Add(
                            new Position<double>(
                                mark.AbsolutePositionXInCm,
                                mark.AbsolutePositionYInCm + startHeight));
                    }
                }
                // For a mirrored shape the left half alone forms the polygon, so it returns to the
                // origin on the axis.
                if (mirrored)
                {
                    // no additional last point if the polyline already ends at the origin
                    if (startViewModel.Equals(new Position<double>()) == false)
                    {
                        result.Add(new Position<double>());        // Last point of the Polyline
                    }
                }
            }

            // The right half is walked only for unmirrored shapes; in a mirrored shape the axis
            // takes its place.
            if (!mirrored && mainLineRight)
            {
                // Insertion indexes fixed at the end of the left half. Every right point is
                // inserted there and pushes earlier right points back, so the right half ends up
                // in reverse order.
                var count = result.Count;

                var cc = elementTurnPoints.Count;
                // The walk restarts at the element's anchor, for the base element too.
                startViewModel = shapeElementViewModel.ShapeElementAnchorViewModel.PositionElement;

                bool first = true;
                foreach (var lineViewModel in shapeElementViewModel.TableItemShapeLineCollection.Where(sl =>
                            sl.IsMainLine && sl.LineLocationForMainLine == LineLocation.RightHalf).OrderBy(sl => sl.SortIndex))
                {
                    // Same start-area base-row point as on the left. Because it is inserted first
                    // at the fixed index, it ends up last in the polygon, so the outline goes down
                    // to Y 0 on the right before closing.
                    if (isBaseLevelLineViewModelExist && first && lineViewModel.AbsolutePositionYInStitches == 0)
                    {
                        result.Insert(count, new Position<double>(lineViewModel.AbsolutePositionXInCm, 0));
                        elementTurnPoints.Insert(cc, new Position<double>(lineViewModel.AbsolutePositionXInCm, 0));
                        shapeElementPolylineEndPoints.Add(new Position<double>(lineViewModel.AbsolutePositionXInCm, startHeight));

                    }
                    first = false;
                    if (lineViewModel.SubTableItemShapeLineCollection.Count > 0)
                    {
                        var subLinesToDraw = lineViewModel.SubTableItemShapeLineCollection.Where(sl =>
                            sl.GroupFactorId == 0 || sl.GroupFactorId == sl.Key.Key)
                            .OrderBy(sl => sl.SortIndex).ToArray();
                        for (var index = 0; index < subLinesToDraw.Length; index++)
                        {
                            var subLineViewModel = subLinesToDraw[index];
                            if (subLineViewModel.IsStitchDensityTransitionForSubLine)
                            {
                                continue;
                            }

                            if (index + 1 == subLinesToDraw.Length)
                            {
                                break;
                            }

                            // Same X rule as the left half; RightHalf makes the helper add the
                            // size.
                            var iDensity = singleShapeWithGrading == true ?
                                shapeElementViewModel.IsIncreasing ? AddRelativeValueInKnitCoordinateSystemToAbsoluteCoordinateInMathematicalSystemX(startViewModel.X, subLineViewModel.LineSizeXInCm, lineViewModel.LineLocationForMainLine) : AddRelativeValueInKnitCoordinateSystemToAbsoluteCoordinateInMathematicalSystemX(startViewModel.X, subLineViewModel.LineSizeXInCm * -1, lineViewModel.LineLocationForMainLine) :
                                AddRelativeValueInKnitCoordinateSystemToAbsoluteCoordinateInMathematicalSystemX(startViewModel.X, subLineViewModel.LineSizeXInCm, lineViewModel.LineLocationForMainLine);
                            var jDensity =
                                AddRelativeValueInKnitCoordinateSystemToAbsoluteCoordinateInMathematicalSystemY(
                                    startViewModel.Y, subLineViewModel.LineSizeYInCm);
                            // Same pleat corner as on the left, inserted at the fixed index.
                            if (subLineViewModel.LineSteppingXInStitches != 0 && subLineViewModel.LineSteppingYInStitches != 0 &&
                                lineViewModel.ShapeCurveTypeForMainLine == ShapeCurveType.FairIsle && lineViewModel.MultiStepNarrowingViewModel.JagType == ShapeMultiStepJagType.Pleat)
                            {
                                result.Insert(count, new Position<double>(startViewModel.X, jDensity + startHeight));
                                elementTurnPoints.Insert(cc, new Position<double>(startViewModel.X, jDensity + startHeight));
                            }

                            startViewModel = new Position<double>(iDensity, jDensity);

                            // Same skip rules as for the left half.
                            if (lineViewModel.LineSizeYInStitches > 0)
                            {
                                if (index == 0 && lineViewModel.CurveParameterForMainLine.IsCurveBindOffAllowed && subLineViewModel.IsInsertedByBindOffForSubLine && !_addBindOffLinePoint)
                                {
                                    continue;
                                }
                                // drop min step height - do not draw lines 
                                if (lineViewModel.CurveParameterForMainLine.MinStepHeightAtEnd > 0 &&
                                    index + 2 == subLinesToDraw.Length &&
                                    subLinesToDraw[index + 1].LineSizeXInStitches == 0 && !_addMinStepHeightAtEndPoint)
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                // drop min step height - do not draw lines 
                                if (lineViewModel.CurveParameterForMainLine.MinStepHeightAtEnd > 0 &&
                                    subLineViewModel.LineSizeXInStitches == 0 && index == 0 && !_addMinStepHeightAtEndPoint)
                                {
                                    continue;
                                }
                                // bind-off - do not draw lines at the end
                                if (lineViewModel.CurveParameterForMainLine.IsCurveBindOffAllowed &&
                                    index + 2 == subLinesToDraw.Length &&
                                    subLinesToDraw[index + 1].LineSizeYInStitches == 0 && !_addBindOffLinePoint)
                                {
                                    continue;
                                }
                            }

                            // Same point-keeping rule as for the left half.
                            if (((lineViewModel.ShapeCurveTypeForMainLine != ShapeCurveType.FairIsle ||
                                  lineViewModel.MultiStepNarrowingViewModel.JagType == ShapeMultiStepJagType.Pleat) &&
                                 lineViewModel.ShapeCurveTypeForMainLine != ShapeCurveType.Line) ||
                                (index == 0 || index == subLinesToDraw.Length - 2))
                            {
                                result.Insert(count, new Position<double>(startViewModel.X,
                                    startViewModel.Y + startHeight));
                                elementTurnPoints.Insert(cc, new Position<double>(startViewModel.X,
                                    startViewModel.Y + startHeight));
                            }
                        }
                    }
                    else if (lineViewModel.ShapeCurveTypeForMainLine == ShapeCurveType.FairIsle &&
                            lineViewModel.MultiStepNarrowingViewModel.JagType == ShapeMultiStepJagType.Pleat)
                    {
                        result.Insert(count,
                            new Position<double>(startViewModel.X, lineViewModel.AbsolutePositionInCm.Y + startHeight));
                        elementTurnPoints.Insert(cc,
                                        new Position<double>(startViewModel.X, lineViewModel.AbsolutePositionInCm.Y + startHeight));

                    }
                    // Right ends are not moved onto the axis, because this half is walked only
                    // when not mirrored.
                    startViewModel = lineViewModel.AbsolutePositionInCm.ToPosition();

                    result.Insert(count, new Position<double>(startViewModel.X, startViewModel.Y + startHeight));
                    elementTurnPoints.Insert(cc, new Position<double>(startViewModel.X, startViewModel.Y + startHeight)); // Last point of the Polyline

                    // Same mark filter as for the left half.
                    foreach (var mark in lineViewModel.TableItemShapeMarkCollection)
                    {
                        if (mark.MarkContentKind == MarkContentKind.KnittingElement && mark.KnittingElement.IsEmpty)
                        {
                            continue;
                        }
                        if (mark.MarkContentKind == MarkContentKind.PatternElement &&
                            mark.PatternElement.IsEmpty)
                        {
                            continue;
                        }
                        elementShapeMarks.Add(
                            new Position<double>(
                                mark.AbsolutePositionXInCm,
                                mark.AbsolutePositionYInCm + startHeight));
                    }
                }
            }

            if (isBaseShapeElement)
            {
                foreach (var markViewModel in shapeElementViewModel.SingleShapeDataViewModel.FreeTableItemShapeMarkCollection)
                {
                    // only base level
                    if (true /* markViewModel.OriginPointAllSizes != OriginKind.BaseLevel (other version) */)
                    {
                        continue;
                    }

                    if (markViewModel.MarkContentKind == MarkContentKind.KnittingElement && markViewModel.KnittingElement.IsEmpty)
                    {
                        continue;
                    }
                    if (markViewModel.MarkContentKind == MarkContentKind.PatternElement &&
                        markViewModel.PatternElement.IsEmpty)
                    {
                        continue;
                    }
                    // skip shape marks in launch area
                    if (mirrored && markViewModel.AbsolutePositionXInCm > 0)
                    {
                        continue;
                    }

                    elementShapeMarks.Add(new Position<double>(markViewModel.AbsolutePositionXInCm,
                        markViewModel.AbsolutePositionYInCm + startHeight));
                }
            }
            // add line for fabric piece with start area and no additional line at left and right main line height within the shape element
            if (isBaseShapeElement && shapeElementPolylineEndPoints.Count == 1)
            {
                // Only one half reached row 0, so the start line is closed at the axis. Example: a
                // single left end at (-20, 5) cm gets (0, 5), giving a segment from (-200, 50) to
                // (0, 50) mm.
                shapeElementPolylineEndPoints.Add(new Data.Position<double>(0, startHeight));
            }

            // With exactly two end points the start line is scaled to mm; with any other count it
            // stays empty.
            if (shapeElementPolylineEndPoints.Count == 2)
            {
                foreach (var location in shapeElementPolylineEndPoints)
                {
                    startLine.Add(new Position<double>(location.X * UnitFactor, location.Y * UnitFactor));
                }
            }

            // Scaling to mm happens once here, after all lifting, so startHeight is given in cm
            // like the table values.
            for (int i = 0; i < result.Count; i++)
            {
                result[i] = new Position<double>(result[i].X * UnitFactor, result[i].Y * UnitFactor);
            }
            for (int i = 0; i < elementTurnPoints.Count; i++)
            {
                elementTurnPoints[i] = new Position<double>(elementTurnPoints[i].X * UnitFactor, elementTurnPoints[i].Y * UnitFactor);
            }
            for (int i = 0; i < elementCurvePoints.Count; i++)
            {
                elementCurvePoints[i] = new Position<double>(elementCurvePoints[i].X * UnitFactor, elementCurvePoints[i].Y * UnitFactor);
            }
            for (int i = 0; i < elementShapeMarks.Count; i++)
            {
                elementShapeMarks[i] = new Position<double>(elementShapeMarks[i].X * UnitFactor, elementShapeMarks[i].Y * UnitFactor);
            }
            // Element points are appended to the caller's lists only now, already in mm; those
            // lists collect over every element of a block.
            turnPoints.AddRange(elementTurnPoints);
            curvePoints.AddRange(elementCurvePoints);
            shapeMarks.AddRange(elementShapeMarks);

            return result;
        }
        /// <summary>
        /// TEXT entity on layer 1 at (x, y), with height TextSize (40) and the text itself (1),
        /// using the same 4-decimal coordinate format as the other writers.
        /// </summary>
        private void AddText(string text, double x, double y)
        {
            this._lineList.Add("  0");
            this._lineList.Add("TEXT");
            this._lineList.Add("  8");
            this._lineList.Add("1");
            this._lineList.Add("  10");
            this._lineList.Add(Math.Round(x, 4).ToString("##.0000").Replace(',', '.'));
            this._lineList.Add("  20");
            this._lineList.Add(Math.Round(y, 4).ToString("##.0000").Replace(',', '.'));
            this._lineList.Add("  40");
            this._lineList.Add(Math.Round(TextSize, 4).ToString("##.0000").Replace(',', '.'));
            this._lineList.Add("  1");
            this._lineList.Add(text);
        }

        /// <summary>
        /// Writes one VERTEX of the POLYLINE that AddPolygon has opened; it belongs between that
        /// header and SEQEND.
        /// </summary>
        private void AddPolyLine(double x, double y, int layer)
        {
            this._lineList.Add("  0");
            this._lineList.Add("VERTEX");
            this._lineList.Add("  8");
            this._lineList.Add(layer.ToString("D"));
            this._lineList.Add("  10");
            this._lineList.Add(Math.Round(x, 4).ToString("##.0000").Replace(',', '.'));
            this._lineList.Add("  20");
            this._lineList.Add(Math.Round(y, 4).ToString("##.0000").Replace(',', '.'));
        }

        /// <summary>
        /// POINT entity on the given layer, used for turn points, curve points and marks.
        /// </summary>
        private void AddPoint(double x, double y, int layer)
        {
            this._lineList.Add("  0");
            this._lineList.Add("POINT");
            this._lineList.Add("  8");
            this._lineList.Add(layer.ToString("D"));
            this._lineList.Add("  10");
            this._lineList.Add(Math.Round(x, 4).ToString("##.0000").Replace(',', '.'));
            this._lineList.Add("  20");
            this._lineList.Add(Math.Round(y, 4).ToString("##.0000").Replace(',', '.'));
        }

        /// <summary>
        /// LINE entity from the start point (10/20) to the end point (11/21) on the given layer.
        /// </summary>
        private void AddLine(double xStart, double yStart, double xEnd, double yEnd, int layer)
        {
            this._lineList.Add("  0");
            this._lineList.Add("LINE");
            this._lineList.Add("  8");
            this._lineList.Add(layer.ToString("D"));
            this._lineList.Add("  10");
            this._lineList.Add(Math.Round(xStart, 4).ToString("##.0000").Replace(',', '.'));
            this._lineList.Add("  20");
            this._lineList.Add(Math.Round(yStart, 4).ToString("##.0000").Replace(',', '.'));
            this._lineList.Add("  11");
            this._lineList.Add(Math.Round(xEnd, 4).ToString("##.0000").Replace(',', '.'));
            this._lineList.Add("  21");
            this._lineList.Add(Math.Round(yEnd, 4).ToString("##.0000").Replace(',', '.'));
        }
        #endregion Private Methods

        private static bool IsShapeMirroredForGrading(ISingleShapeDataViewModel singleShapeViewModel)
        {
            if (true /* singleShapeViewModel.FabricPieceViewModel.ShapeKind != SingleShapeKind.Normal (other version) */)
            {
                return false;
            }

            if (singleShapeViewModel.ShapeElementCollection.Count > 1)
            {
                return false;
            }

            var leftItems = singleShapeViewModel.BaseShapeElementDataViewModel.TableItemShapeLineCollection.Where(
                    sl => sl.IsMainLine && sl.LineLocationForMainLine == LineLocation.LeftHalf).OrderBy(sl => sl.SortIndex)
                .ToList();

            var rightItems = singleShapeViewModel.BaseShapeElementDataViewModel.TableItemShapeLineCollection.Where(
                    sl => sl.IsMainLine && sl.LineLocationForMainLine == LineLocation.RightHalf).OrderBy(sl => sl.SortIndex)
                .ToList();


            if (leftItems.Count != rightItems.Count)
            {
                return false;
            }

            for (var i = 0; i < leftItems.Count; i++)
            {
                if (!leftItems[i].TableItemGradingPointViewModel.IsMirroredOnVerticalOriginAxis ||
                    !rightItems[i].TableItemGradingPointViewModel.IsMirroredOnVerticalOriginAxis)
                {
                    return false;
                }
            }

            if (singleShapeViewModel.FreeTableItemShapeMarkCollection.Any(sm =>
                    true /* sm.OriginPointAllSizes != OriginKind.FreelyPositionedForEachSize (other version) */ &&
                    !sm.TableItemGradingPointViewModel.IsMirroredOnVerticalOriginAxis))
            {
                return false;
            }


            return true;
        }

        /// <summary>
        /// A shape counts as mirrored only if no element has GeometryMirrorType NotMirrored and
        /// every non-base element's anchor sits at stitch X 0, on the axis. An empty element
        /// collection counts as mirrored.
        /// </summary>
        private static bool IsShapeMirroredForLineShape(ISingleShapeDataViewModel singleShapeViewModel)
        {
            if (singleShapeViewModel.ShapeElementCollection.Any(se => se.GeometryMirrorType == MirrorKind.NotMirrored))
            {
                return false;
            }

            if (singleShapeViewModel.ShapeElementCollection.Any(se => se.ShapeElementType != ShapeElementType.Base && se.ShapeElementAnchorViewModel.PositionElementAbsoluteStitches.X != 0))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the Y in mm where the middle line ends: the last left main line by SortIndex
        /// whose end is not on stitch row 0. When not mirrored, the right half's value replaces it
        /// if that value is smaller in magnitude. Example: left 400 and right 380 give 380, and so
        /// do left 380 and right 400. With one or no left main line the left value stays 0, no
        /// right value can be smaller, and the result is 0.
        /// </summary>
        private double GetMiddleLineEndPosition(IShapeElementDataViewModel baseShapeElement, bool mirrored)
        {
            double yPositionMainLine = 0;
            var leftItems = baseShapeElement.TableItemShapeLineCollection.Where(
                    sl => sl.IsMainLine && sl.LineLocationForMainLine == LineLocation.LeftHalf)
                .OrderByDescending(i => i.SortIndex).ToList();
            if (leftItems.Count > 1)
            {
                foreach (var item in leftItems)
                {
                    if (item.AbsolutePositionInStitches.Y == 0)
                    {
                        continue;
                    }
                    yPositionMainLine = item.AbsolutePositionInCm.Y * UnitFactor;
                    break;
                }
            }
            if (!mirrored)
            {
                var rightItems =
                    baseShapeElement.TableItemShapeLineCollection.Where(
                            sl => sl.IsMainLine && sl.LineLocationForMainLine == LineLocation.RightHalf)
                        .OrderByDescending(i => i.SortIndex).ToList();
                if (rightItems.Count > 1)
                {
                    foreach (var item in rightItems)
                    {
                        if (item.AbsolutePositionInStitches.Y == 0)
                        {
                            continue;
                        }

                        var val = item.AbsolutePositionInCm.Y * UnitFactor;
                        if (Math.Abs(val) >= Math.Abs(yPositionMainLine))
                        {
                            break;
                        }
                        yPositionMainLine = val;
                        break;
                    }
                }
            }

            return yPositionMainLine;
        }
        /// <summary>
        /// Turns an X offset from the knitting system into mathematical X: on the left half the
        /// offset grows toward negative X, on the right half toward positive X. Example: origin -10
        /// and offset 2 give -12 on the left; origin 10 and offset 2 give 12 on the right.
        /// </summary>
        private static double AddRelativeValueInKnitCoordinateSystemToAbsoluteCoordinateInMathematicalSystemX(double originCoordinateMathematicalSystemX, double offsetInKnittingCoordinateSystemX, LineLocation location)
        {
            if (location == LineLocation.LeftHalf)
            {
                return originCoordinateMathematicalSystemX - offsetInKnittingCoordinateSystemX;
            }

            return originCoordinateMathematicalSystemX + offsetInKnittingCoordinateSystemX;
        }

        /// <summary>
        /// Y offsets point the same way in both systems, so they are simply added.
        /// </summary>
        private static double AddRelativeValueInKnitCoordinateSystemToAbsoluteCoordinateInMathematicalSystemY(double originCoordinateMathematicalSystemY, double offsetInKnittingCoordinateSystemY)
        {
            return originCoordinateMathematicalSystemY + offsetInKnittingCoordinateSystemY;
        }
    }
}
