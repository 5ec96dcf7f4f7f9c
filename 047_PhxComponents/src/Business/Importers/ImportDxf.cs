/*
 * Reads a text DXF pattern file, groups its entities into fabric pieces, and adds each piece as a
 * fabric piece to a shape collection view model, either an existing one or a newly created
 * project. The parameterless ImportFabricPieces walks the lines field, which each entry point
 * fills first. It turns block and section markers, AAMA-style "KEY: value" lines, and POLYLINE,
 * LINE and POINT entities into ImportFabricPiece records sorted by layer. The overload that takes
 * a file name then converts each record. It picks an outline and thins it with Douglas-Peucker
 * reduction, makes it clockwise, cuts it into left and right halves around a reference X, and
 * scales it by 0.1. It hands the result to the grading business or the line-shape business, chosen
 * by IsGKS. ShapeCollectionViewModel and StitchdensityViewModel must be set before that second
 * step, either by the caller's arguments or by one of the CreateNew* methods.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Input;

using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Formula;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Measurement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;
using static Phx.Components.ViewModelFactory.ViewModel;

namespace Phx.Components.Business.Importers
{
    /// <summary>
    /// Keeps the file lines, the target view models and the layer-name map in fields, so each
    /// public entry point fills lines, parses, and converts on the same instance before returning.
    /// </summary>
    internal class ImportDxf : IImportDxf
    {
        /// <summary>
        /// Target collection for every fabric piece the conversion creates. Its IsGKS flag decides
        /// whether the grading or the line-shape business services build each piece.
        /// </summary>
        protected IShapeCollectionViewModel ShapeCollectionViewModel;
        /// <summary>
        /// Stitch density handed to each fabric piece the conversion creates. Import and
        /// CreateProjectAndImport set it, and ImportDxfAama leaves whatever value the field already
        /// holds.
        /// </summary>
        protected ITableItemStitchDensityViewModel StitchdensityViewModel;
        /// <summary>
        /// Resolved once per instance from the dependency container. It builds fabric pieces, shape
        /// elements and start joins when the target collection is a grading (IsGKS) collection.
        /// </summary>
        private readonly IShapingGrading shapingGradingBusiness = DependencyInjectionFactory.GetInstance<IShapingGrading>();
        /// <summary>
        /// Resolved once per instance. It builds fabric pieces and shape elements for line-shape
        /// collections, and is also used to toggle SetIgnore and update single shapes.
        /// </summary>
        private readonly IShapingLineShape shapingLineShapeBusiness = DependencyInjectionFactory.GetInstance<IShapingLineShape>();
        /// <summary>
        /// Every coordinate is parsed with this culture, so a '.' decimal separator is read the
        /// same way whatever culture the machine runs under.
        /// </summary>
        private readonly CultureInfo culture = CultureInfo.CreateSpecificCulture("en-GB");
        /// <summary>
        /// Maps non-numeric layer names to numbers. It lives as long as the instance, so a name
        /// that repeats in the same file, or in a later file read by the same instance, keeps the
        /// number it first got.
        /// </summary>
        private Dictionary<string, int> unknownLayers = new Dictionary<string, int>();
        /// <summary>
        /// First number handed out to a named layer: the first new name gets 10001, the second
        /// 10002, and so on, counting the names already in unknownLayers.
        /// </summary>
        private static int startUnknownLayer = 10001;

        /// <summary>
        /// The kind of start lines of a fabric piece.
        /// </summary>
        private enum StartLineType : byte
        {
            /// <summary>
            /// No layer-8 start line matched the outline, so no start joins or start flags are set.
            /// </summary>
            NoStart,

            /// <summary>
            /// A layer-8 start line matched when the outline has only a left half, whose first and
            /// last edges are both vertical at the same heights.
            /// </summary>
            OnlyLeftlines,

            /// <summary>
            /// Same as OnlyLeftlines, tested on the right half when the left half has at most three
            /// points.
            /// </summary>
            OnlyRightlines,

            /// <summary>
            /// Both halves begin with a vertical edge of matching height, and a layer-8 line lies
            /// at the height of their second points.
            /// </summary>
            LeftAndRightLines,
        }

        /// <summary>
        /// The import fabric piece.
        /// </summary>
        private struct ImportFabricPiece
        {
            /// <summary>
            /// Set from group code 2 of the block header, or from the first "PIECE NAME:" line when
            /// the block gave none. An empty name is replaced by the file name during conversion.
            /// </summary>
            public string Name;

            /// <summary>
            /// POINT entities with their layer number. Those on layer 4 become knitting-element
            /// mark points of the piece.
            /// </summary>
            public List<System.Tuple<Position<double>, int>> Points;

            /// <summary>
            /// POLYLINE vertex lists keyed by layer number. The conversion looks at layer 1 first
            /// when it picks the outline, and every polyline except the outline becomes an inner
            /// shape element.
            /// </summary>
            public Dictionary<int, List<List<Position<double>>>> PolyLines;

            /// <summary>
            /// Text after "SIZE:". Only the first piece's value is read, to name the shape size of
            /// a newly created project ("M" when empty).
            /// </summary>
            public string Size;

            /// <summary>
            /// Text after "CATEGORY:" for the piece.
            /// </summary>
            public string Category;

            /// <summary>
            /// Defaults to 1 and is replaced only by a "QUANTITY:" value that parses as an integer.
            /// It is passed on when the fabric piece is created.
            /// </summary>
            public int Quantity;

            /// <summary>
            /// LINE entities as start, end and layer. Layer 5 and layer 6 lines set the reference X
            /// and the mirror handling. Layer 1 lines can form the outline, and lines on layers
            /// above 7 are searched for closed darts.
            /// </summary>
            public List<Tuple<Position<double>, Position<double>, int>> Lines;
        }

        /// <summary>
        /// Raw file lines. The parser treats them as group-code/value pairs, reading a code at
        /// index j and its value at j + 1.
        /// </summary>
        private string[] lines;

        /// <summary>
        /// Imports an aama (dxf) file from an specific directory and adds its information to the ShapeCollectionViewModel. This Import only give basic support for gradient.
        /// </summary>
        /// <param name="shapeCollectionViewModel">
        /// Here is the destination.
        /// </param>
        /// <param name="fileName">
        /// Here is the source path of the importFile.
        /// </param>
        /// <param name="error">
        /// Contains errors if any. Empty if none.
        /// </param>
        /// <returns>
        /// If success returns true.
        /// </returns>
        public bool ImportDxfAama(ref IShapeCollectionViewModel shapeCollectionViewModel, string fileName, out string error)
        {
            // Stays empty unless the conversion reports that an outline has too many points.
            error = string.Empty;

            lines = File.ReadAllLines(fileName);
            // Parsing happens before the target is touched, so a file with no usable pieces
            // returns false and leaves the caller's reference as it was.
            var importedFromNewFeature = this.ImportFabricPieces();

            if (!importedFromNewFeature.Any())
            {
                // Only this early exit resets the cursor here; on the other paths the conversion
                // sets and resets it.
                Mouse.SetCursor(Cursors.Arrow);
                return false;
            }

            // A null target means a new grading project is built from the file. The ref parameter
            // is then pointed at the new collection so the caller receives it.
            if (shapeCollectionViewModel == null)
            {
                this.CreateNewDxfImportGradientShape(fileName, importedFromNewFeature);
                shapeCollectionViewModel = this.ShapeCollectionViewModel;
            }
            else
            {
                // Otherwise the caller's collection becomes the target, and StitchdensityViewModel
                // keeps its current value.
                this.ShapeCollectionViewModel = shapeCollectionViewModel;
            }

            // The result is true only when at least one piece became a fabric piece.
            return this.ImportFabricPieces(fileName, ref error, importedFromNewFeature);
        }

        /// <summary>
        /// Turns each parsed piece into a fabric piece. It finds an outline, cuts it at a reference
        /// point on its lowest edge into left and right halves, then adds the inner polylines,
        /// layer-4 mark points, start joins and closed dart chains. Pieces that fail a check are
        /// skipped without an error, except when an outline keeps more than 300 points; that sets
        /// error and moves on to the next piece. The return value is true when any piece was
        /// created.
        /// </summary>
        private bool ImportFabricPieces(string fileName, ref string error, List<ImportFabricPiece> importFabricPieces)
        {
            // The wait cursor set here is reset to the arrow after the loop.
            Mouse.SetCursor(Cursors.Wait);
            var successfulImports = 0;

            // Scales file units to shape units. The reference names treat file coordinates as
            // millimetres, so 125 becomes 12.5.
            var factor = 0.1;
            for (var ip = 0; ip < importFabricPieces.Count; ip++)
            {
                // ImportFabricPiece is a struct, so this is a copy. Its list and dictionary fields
                // still refer to the parsed collections, so edits to them are seen by the stored
                // record, while a reassigned Name is not.
                var importFabricPiece = importFabricPieces[ip];
                double referencePosXinMm;

                // Null when the piece has no layer-5 line. Otherwise its start X becomes the
                // reference X.
                var startPoint = importFabricPiece.Lines.FirstOrDefault(a => a.Item3 == 5);
                // The first layer-6 line. If it is horizontal, the piece is mirrored across its Y
                // below and this variable is cleared. If it is not, it stays set and marks the
                // piece as mirrored for the fabric-piece business.
                var endPoint = importFabricPiece.Lines.FirstOrDefault(a => a.Item3 == 6);
                // This query is deferred. It is only evaluated when the mark points are built,
                // after the mirroring below may have replaced entries in Points, so it then sees
                // the mirrored positions.
                var referencePoints = importFabricPiece.Points.Where(a => a.Item2 == 4);

                if (endPoint != null)
                {
                    // An exactly horizontal layer-6 line means the file holds one half of a
                    // symmetric piece. The geometry is completed by reflecting it across that
                    // line's Y before the normal processing.
                    if (endPoint.Item1.Y.Equals(endPoint.Item2.Y))
                    {
                        // the lines are configured for mirror
                        // mirror all y values to prepare the data for the normal standard import-process
                        var refPosY = endPoint.Item1.Y;
                        foreach (var layer in importFabricPiece.PolyLines.Keys)
                        {
                            foreach (var polyline in importFabricPiece.PolyLines[layer])
                            {
                                // Polylines with fewer than four points are left unmirrored.
                                if (polyline.Count < 4)
                                {
                                    continue;
                                }

                                // startIndex always trails j by one, so this finds the first pair
                                // of consecutive points that both lie exactly on the mirror line,
                                // and index is the second of that pair. For Y values [5, 0, 0, 7]
                                // with refPosY 0, index is 2.
                                var startIndex = 0;
                                var index = -1;

                                for (var j = 1; j < polyline.Count; j++)
                                {
                                    if (polyline[startIndex].Y.Equals(refPosY))
                                    {
                                        if (polyline[j].Y.Equals(refPosY))
                                        {
                                            index = j;
                                            break;
                                        }
                                    }

                                    startIndex++;
                                }

                                // A polyline with no such pair is left as it is.
                                if (index >= 0)
                                {
                                    var pointCount = polyline.Count;
                                    var lastPosition = polyline[index];

                                    var insertingPolyline = new List<Position<double>>();
                                    // Walks once around the polyline, starting after index and
                                    // wrapping with the modulo. It skips repeats of the previous
                                    // point and points on the mirror line, and reflects every
                                    // other Y as 2·refPosY − Y. With refPosY 10, a Y of 30 becomes
                                    // −10.
                                    for (var j = 1; j < pointCount; j++)
                                    {
                                        var position = polyline[(index + j) % pointCount];
                                        if (lastPosition.Equals(position))
                                        {
                                            continue;
                                        }

                                        lastPosition = position;
                                        if (position.Y.Equals(refPosY))
                                        {
                                            continue;
                                        }

                                        var newY = position.Y - ((position.Y - refPosY) * 2);
                                        // Inserting at the front reverses the walk order. Once the
                                        // reflected points are placed at index, between the two
                                        // on-axis points, the outline runs on around the mirrored
                                        // half in a continuous direction.
                                        insertingPolyline.Insert(0, new Position<double>(position.X, newY));
                                    }

                                    if (insertingPolyline.Any())
                                    {
                                        // Changes the list in place, so the polyline stored in
                                        // PolyLines now holds both halves.
                                        polyline.InsertRange(index, insertingPolyline);
                                    }
                                }
                            }
                        }

                        // Points are moved to their reflected Y rather than duplicated. Points on
                        // the mirror line stay where they are, and LINE entities are not mirrored.
                        for (var i = 0; i < importFabricPiece.Points.Count; i++)
                        {
                            var pos = importFabricPiece.Points[i].Item1;
                            if (!pos.Y.Equals(refPosY))
                            {
                                var newY = pos.Y - ((pos.Y - refPosY) * 2);
                                importFabricPiece.Points[i] = new Tuple<Position<double>, int>(new Position<double>(pos.X, newY), importFabricPiece.Points[i].Item2);
                            }
                        }

                        // With the geometry now complete, clearing endPoint makes everything below
                        // treat the piece as an ordinary full piece.
                        endPoint = null;
                    }
                }

                // The outline is chosen by a cascade, each step running only while border is still
                // empty. The order is: the layer-1 polylines; the end points of layer-1 LINEs; the
                // largest polyline on any other layer; and finally all LINEs when they share one
                // layer and number more than three.
                var border = new List<Position<double>>();

                if (importFabricPiece.PolyLines.ContainsKey(1))
                {
                    var layer1Lines = importFabricPiece.PolyLines[1];

                    if (layer1Lines.Count == 1)
                    {
                        // A single layer-1 polyline is used as it is; border is the same list
                        // instance stored in the dictionary.
                        border = layer1Lines[0];
                    }
                    else
                    {
                        // Layer-1 polylines that continue one another are joined first. The joined
                        // list is stored back so the element loop further down sees the same
                        // lists.
                        layer1Lines = CombineLayer1PolyLines(layer1Lines);
                        importFabricPiece.PolyLines[1] = layer1Lines;

                        double maxArea = 0;
                        // Among the joined layer-1 polylines, the one with the largest
                        // bounding-box area wins. A 100 × 50 box scores 5000. Ties keep the
                        // earlier one, and a polyline with zero area is never chosen.
                        if (!Enumerable.Any(border))
                        {
                            foreach (var layerItem in layer1Lines)
                            {
                                var area = (layerItem.Max(a => a.X) - layerItem.Min(a => a.X)) * (layerItem.Max(a => a.Y) - layerItem.Min(a => a.Y));
                                if (area > maxArea)
                                {
                                    border = layerItem;
                                    maxArea = area;
                                }
                            }
                        }
                    }

                    if (border.Count > 0)
                    {
                        // Removal goes by reference, so the chosen outline is not added again as
                        // an inner element when layer 1 is walked later.
                        layer1Lines.Remove(border);
                    }
                }

                if (!Enumerable.Any(border))
                {
                    // Only fabricpiece with one line
                    foreach (var line in importFabricPiece.Lines.Where(a => a.Item3 == 1))
                    {
                        border.Add(line.Item2);
                    }
                }

                if (!Enumerable.Any(border))
                {
                    double maxArea = 0;
                    var outLine = new List<Position<double>>();
                    // Layer 1 is excluded because it has already been looked at. Area is measured
                    // by bounding box, as in the layer-1 step.
                    foreach (var layer in importFabricPiece.PolyLines.Keys.Where(a => a != 1))
                    {
                        foreach (var layerItem in importFabricPiece.PolyLines[layer])
                        {
                            var area = (layerItem.Max(a => a.X) - layerItem.Min(a => a.X)) * (layerItem.Max(a => a.Y) - layerItem.Min(a => a.Y));
                            if (area > maxArea)
                            {
                                outLine = layerItem;
                                maxArea = area;
                            }
                        }
                    }

                    if (outLine.Count > 0)
                    {
                        border = outLine;
                    }
                }

                if (!Enumerable.Any(border))
                {
                    // Only fabricpiece with many separate lines
                    if (importFabricPiece.Lines.Select(a => a.Item3).Distinct().Count() == 1 && importFabricPiece.Lines.Count > 3)
                    {
                        foreach (var line in importFabricPiece.Lines)
                        {
                            border.Add(line.Item2);
                        }
                    }
                }

                // A piece for which no outline was found is skipped without any error.
                if (Enumerable.Any(border))
                {
                    var borderCorrected = new List<Position<double>>();

                    if (Enumerable.Any(border))
                    {
                        // The tolerance is in file units. Outlines of 40 points or fewer are kept
                        // without reduction.
                        var epsilonBase = 0.5;
                        var minPointList = border.Count > 40 ? this.DouglasPeuckerReductionInternal(border, epsilonBase) : border;

                        // When more than 200 points survive, the tolerance is raised by 0.5 and
                        // the reduction rerun, for at most 50 rounds, until 100 or fewer remain.
                        // The last round uses 25.5, and its result is used whatever its size.
                        if (minPointList.Count > 200)
                        {
                            // to manny Points after excecute of DP-Algo 
                            // so iterate for more efficient DP-Algo-Result
                            for (var maxiter = 0; maxiter < 50; maxiter++)
                            {
                                if (minPointList.Count <= 100)
                                {
                                    break;
                                }

                                epsilonBase += 0.5;
                                minPointList = this.DouglasPeuckerReductionInternal(border, epsilonBase);
                            }
                        }

                        // Copies all but the last point, then adds the last one back only when it
                        // differs from the first. [A, B, C, A] becomes [A, B, C], while [A, B, C,
                        // D] stays whole.
                        for (var j = 0; j < minPointList.Count - 1; j++)
                        {
                            borderCorrected.Add(minPointList[j]);
                        }

                        if (!Enumerable.First(minPointList).Equals(Enumerable.Last(minPointList)))
                        {
                            borderCorrected.Add(Enumerable.Last(minPointList));
                        }
                    }

                    // Fewer than three points cannot enclose an area, so the piece is skipped.
                    if (borderCorrected.Count < 3)
                    {
                        continue;
                    }

                    // The error key is set, and the loop goes on with the remaining pieces.
                    if (borderCorrected.Count > 300)
                    {
                        error = "DXF_Import_TooManyLinesError";
                        continue;
                    }

                    // Puts every outline in the orientation IsClockwisePolygon reports as
                    // clockwise, so the left/right split below always walks in the same direction.
                    if (!IsClockwisePolygon(borderCorrected))
                    {
                        borderCorrected.Reverse();
                    }

                    // Points within 2 units of the lowest Y are snapped onto it. The bottom edge
                    // becomes exactly flat, which the exact Equals tests on referenceY below
                    // depend on. With minY 0, a point at Y 1.5 becomes 0.
                    var minY = borderCorrected.Min(a => a.Y);
                    for (var i = 0; i < borderCorrected.Count; i++)
                    {
                        var pos = borderCorrected[i];
                        if (Math.Abs(pos.Y - minY) < 2)
                        {
                            pos.Y = minY;
                            borderCorrected[i] = pos;
                        }
                    }

                    // The reference X is the layer-5 line's start when there is one, otherwise the
                    // centre of the outline's X range. An outline spanning X 0 to 400 gives 200.
                    referencePosXinMm = startPoint?.Item1.X ?? (borderCorrected.Min(a => a.X) + borderCorrected.Max(a => a.X)) / 2;

                    // A layer-6 line that is still set (not horizontal) overrides the reference X
                    // with its own start X.
                    if (endPoint != null)
                    {
                        referencePosXinMm = endPoint.Item1.X;
                    }

                    //// the border should be given in numbers of needles and rows
                    var referenceY = minY;

                    // int.MaxValue means no bottom-edge vertex at the reference X has been found
                    // or inserted yet.
                    var referenceIndexInMm = int.MaxValue;

                    // if there are lines with a difference to referencePosXinMm in mm
                    var minDiffFromReferencePosXinMm = double.MaxValue;
                    var minDiffFromReferencePosXinMmForIndex = int.MaxValue;

                    // lastPosXleft holds the X of the previous bottom-edge point. It is seeded
                    // from the last point so the edge wrapping from the end to the start is
                    // covered, and reset whenever a point off the bottom edge breaks the run.
                    var lastPosXleft = Enumerable.Last(borderCorrected).Y.Equals(referenceY) ? Enumerable.Last(borderCorrected).X : double.MaxValue;
                    for (var i = 0; i < borderCorrected.Count; i++)
                    {
                        var pos = borderCorrected[i];
                        if (!pos.Y.Equals(referenceY))
                        {
                            lastPosXleft = double.MaxValue;
                            continue;
                        }

                        // A bottom point that lies exactly at the reference X becomes the
                        // reference vertex.
                        if (pos.X.Equals(referencePosXinMm))
                        {
                            referenceIndexInMm = i;
                            break;
                        }

                        // Two consecutive bottom points on opposite sides of the reference X get a
                        // new vertex at (reference X, bottom Y) between them. With the previous X
                        // at 150, the current X at 250 and the reference at 200, the signs differ
                        // and (200, minY) is inserted at i.
                        if (!lastPosXleft.Equals(double.MaxValue) && Math.Sign(pos.X - referencePosXinMm) != Math.Sign(lastPosXleft - referencePosXinMm))
                        {
                            // the line to point referencePosXinMm is a cut
                            borderCorrected.Insert(i, new Position<double>(referencePosXinMm, referenceY));
                            referenceIndexInMm = i;
                            break;
                        }

                        lastPosXleft = pos.X;
                        var diffFromReferencePosXinMm = Math.Abs(pos.X - referencePosXinMm);

                        // Tracks the bottom point nearest the reference X, in case neither test
                        // above fires.
                        if (diffFromReferencePosXinMm < minDiffFromReferencePosXinMm)
                        {
                            // is min diffFromReferencePosXinMm
                            minDiffFromReferencePosXinMmForIndex = i;
                            minDiffFromReferencePosXinMm = diffFromReferencePosXinMm;
                        }
                    }

                    // When no exact or crossing vertex was found, the nearest bottom point becomes
                    // the reference and the reference X moves onto it. The lowest point itself
                    // lies on the bottom edge, so an index is always recorded.
                    if (referenceIndexInMm == int.MaxValue)
                    {
                        referenceIndexInMm = minDiffFromReferencePosXinMmForIndex;
                        referencePosXinMm = borderCorrected[referenceIndexInMm].X;
                    }

                    var leftLines = new List<Position<double>>();
                    var rightLines = new List<Position<double>>();

                    // if border is only one line at reference x pos
                    var borderCorrectedIsLeftOfReferencePosXinMm = borderCorrected.All(a => a.X - referencePosXinMm > -2);
                    for (var i = 0; i < borderCorrected.Count; i++)
                    {
                        // Starts just after the reference vertex and wraps once, so the reference
                        // vertex is visited last. With 10 points and the reference at 3, the order
                        // is 4…9, 0…3.
                        var index = (i + referenceIndexInMm + 1) % borderCorrected.Count;
                        var point = borderCorrected[index];

                        // Moves the reference to the origin and scales. With the reference at
                        // (200, 0), the point (250, 40) becomes (5, 4).
                        var shapePoint = new Position<double>((point.X - referencePosXinMm) * factor, (point.Y - referenceY) * factor);

                        // The reference vertex itself maps to the origin and is left out, so
                        // neither half begins with it.
                        if (shapePoint.Equals(default(Position<double>)))
                        {
                            // ignore
                            continue;
                        }

                        // Once the first point with positive X has been seen, the flag stays set
                        // for the rest of the walk.
                        if (!borderCorrectedIsLeftOfReferencePosXinMm && shapePoint.X > 0)
                        {
                            borderCorrectedIsLeftOfReferencePosXinMm = true;
                        }

                        // A layer-6 line that was not horizontal marks the piece as mirrored. Only
                        // the points before the first positive-X point are kept; each goes into
                        // leftLines, and its X-negated copy goes into rightLines.
                        if (endPoint != null)
                        {
                            if ((shapePoint.Equals(default(Position<double>)) && i == borderCorrected.Count - 1) || shapePoint.X > 0)
                            {
                                break;
                            }

                            // start for mirror
                            rightLines.Add(new Position<double>(-shapePoint.X, shapePoint.Y));
                            leftLines.Add(shapePoint);
                            continue;
                        }

                        // Points after the switch are put at the front of rightLines, so that half
                        // ends up in reverse walk order while leftLines keeps walk order.
                        if (borderCorrectedIsLeftOfReferencePosXinMm)
                        {
                            rightLines.Insert(0, shapePoint);
                        }
                        else
                        {
                            leftLines.Add(shapePoint);
                        }
                    }

                    // In the unmirrored case, both halves are made to end at one shared point on
                    // the Y axis, so the two sides meet.
                    if (endPoint == null)
                    {
                        //// START new special filter
                        if (!Enumerable.Any(rightLines))
                        {
                            leftLines.Add(default(Position<double>));
                        }
                        else if (!Enumerable.Any(leftLines))
                        {
                            rightLines.Add(default(Position<double>));
                        }
                        else
                        {
                            // A left end point within 0.2 of the axis is snapped onto it.
                            if (Math.Abs(Enumerable.Last(leftLines).X) < 0.2)
                            {
                                leftLines[leftLines.Count - 1] = new Position<double>(0, Enumerable.Last(leftLines).Y);
                            }

                            var endPositionLeftLines = Enumerable.Last(leftLines);
                            // If the left end is still off the axis, a point on the axis is added
                            // by linear interpolation towards the right end. With the left end at
                            // (−2, 10) and the right end at (3, 20), yLines is 10, xLines is 5,
                            // and newY = 10 + 10·2/5 = 14.
                            if (!endPositionLeftLines.X.Equals(0))
                            {
                                var yLines = Enumerable.Last(rightLines).Y - Enumerable.Last(leftLines).Y;
                                var xLines = Enumerable.Last(rightLines).X - Enumerable.Last(leftLines).X;
                                var newY = Enumerable.Last(leftLines).Y + (yLines * Math.Abs(Enumerable.Last(leftLines).X)) / xLines;

                                leftLines.Add(new Position<double>(0, newY));
                            }

                            // A right end point within 0.2 of the new shared end, in both X and Y,
                            // is dropped as a duplicate.
                            if (rightLines.Count > 1 && Math.Abs(Enumerable.Last(rightLines).X) < 0.2
                                && Math.Abs(Enumerable.Last(rightLines).Y - Enumerable.Last(leftLines).Y) < 0.2)
                            {
                                // redundant point
                                rightLines.Remove(Enumerable.Last(rightLines));
                            }

                            var endPositionRightLines = Enumerable.Last(rightLines);
                            // The right half then gets the left half's end point, so both halves
                            // end at the same position.
                            if (!endPositionRightLines.Equals(Enumerable.Last(leftLines)))
                            {
                                rightLines.Add(Enumerable.Last(leftLines));
                            }

                            // start remove garbage
                            if (Math.Abs(Enumerable.First(leftLines).Y) < 0.2 && Math.Abs(Enumerable.First(leftLines).X) < 0.2)
                            {
                                leftLines.Remove(Enumerable.First(leftLines));
                            }

                            if (Math.Abs(Enumerable.First(rightLines).Y) < 0.2 && Math.Abs(Enumerable.First(rightLines).X) < 0.2)
                            {
                                rightLines.Remove(Enumerable.First(rightLines));
                            }

                            //// END new special filter
                        }
                    }

                    // Fewer than four points across both halves are too few for a fabric piece, so
                    // the piece is skipped.
                    if (leftLines.Count + rightLines.Count < 4)
                    {
                        continue;
                    }

                    // Falls back to the file name without its extension. This renames only the
                    // local copy of the record.
                    if (importFabricPiece.Name == string.Empty)
                    {
                        importFabricPiece.Name = Path.GetFileNameWithoutExtension(fileName);
                    }

                    ITableItemFabricPieceViewModel fabricPieceViewModel = null;
                    // Both business paths get the same halves, the mirrored flag, the quantity and
                    // the stitch density; IsGKS decides which one builds the fabric piece.
                    if (this.ShapeCollectionViewModel.IsGKS)
                    {
                        fabricPieceViewModel = this.shapingGradingBusiness.FabricPieceBusiness
                            .CreateDxfImportFabricPieceForGrading(
                                this.ShapeCollectionViewModel,
                                importFabricPiece.Name,
                                endPoint != null,
                                leftLines,
                                rightLines,
                                importFabricPiece.Quantity,
                                this.StitchdensityViewModel);
                    }
                    else
                    {
                        fabricPieceViewModel = this.shapingLineShapeBusiness.FabricPieceBusiness
                            .CreateDxfImportFabricPieceForLineShape(
                                this.ShapeCollectionViewModel,
                                importFabricPiece.Name,
                                endPoint != null,
                                leftLines,
                                rightLines,
                                importFabricPiece.Quantity,
                                this.StitchdensityViewModel);
                    }

                    // A piece the business could not create is not counted, and its inner lines
                    // and marks are skipped.
                    if (fabricPieceViewModel == null)
                    {
                        continue;
                    }

                    successfulImports++;

                    // Grading collections call SetIgnore(true) on the line-shape single-shape
                    // business before elements are added.
                    if (this.ShapeCollectionViewModel.IsGKS)
                    {
                        this.shapingLineShapeBusiness.SingleShapeBusiness.SetIgnore(true);
                    }

                    // Layer-4 points are moved and scaled the same way as the outline, so marks
                    // line up with the halves.
                    var endingPointList = new List<Position<double>>();

                    foreach (var point in referencePoints.Where(a => a.Item2 == 4))
                    {
                        endingPointList.Add(new Position<double>((point.Item1.X - referencePosXinMm) * factor, (point.Item1.Y - referenceY) * factor));
                    }

                    if (Enumerable.Any(endingPointList))
                    {
                        // Grading marks are added to every single shape of the piece in shape
                        // units. Line-shape marks are first converted to needle and row counts.
                        if (this.ShapeCollectionViewModel.IsGKS)
                        {
                            this.AddShapeMarkPoints(fabricPieceViewModel, endingPointList, endPoint != null);
                        }
                        else
                        {
                            this.AddShapeMarkPointsForLineShape(fabricPieceViewModel, endingPointList, endPoint != null);
                        }
                    }

                    // Layer-8 two-point lines that are level within 2 units can mark the piece as
                    // having a start line. Each such line that qualifies overwrites the result, so
                    // the last one decides.
                    var startLineType = StartLineType.NoStart;

                    foreach (var layer in importFabricPiece.PolyLines.Keys)
                    {
                        foreach (var polyLine in importFabricPiece.PolyLines[layer])
                        {
                            // Compared by reference, so an outline taken from a layer other than 1
                            // is skipped here and not added twice.
                            if (polyLine == border)
                            {
                                // write border first with grading points
                                continue;
                            }

                            // check for base flattening lines
                            if (layer == 8 && polyLine.Count == 2 && Math.Abs(polyLine[0].Y - polyLine[1].Y) < 2)
                            {
                                // With both halves holding at least two points, the first two
                                // points of each half must share their heights within 0.2, and
                                // each half's first edge must be vertical within 0.2.
                                if (leftLines.Count > 1 && rightLines.Count > 1)
                                {
                                    if (Math.Abs(leftLines[1].Y - rightLines[1].Y) < 0.2 && Math.Abs(leftLines[0].Y - rightLines[0].Y) < 0.2
                                                                                     && Math.Abs(leftLines[0].X - leftLines[1].X) < 0.2
                                                                                     && Math.Abs(rightLines[0].X - rightLines[1].X) < 0.2)
                                    {
                                        startLineType = StartLineType.LeftAndRightLines;

                                        foreach (var polyLine1 in polyLine)
                                        {
                                            // Every point of the layer-8 line must lie, after
                                            // moving and scaling, within 0.2 of the height of
                                            // leftLines[1]. A file Y of 15 with referenceY 0 gives
                                            // 1.5, which matches a second point at 1.5.
                                            var lineLeftY = ((polyLine1.Y - referenceY) * factor) - leftLines[1].Y;
                                            if (Math.Abs(lineLeftY) >= 0.2)
                                            {
                                                startLineType = StartLineType.NoStart;
                                                break;
                                            }
                                        }
                                    }
                                }
                                else if (leftLines.Count > 3)
                                {
                                    if (Math.Abs(leftLines[1].Y - leftLines[leftLines.Count - 2].Y) < 0.2 && Math.Abs(leftLines[0].Y - leftLines[leftLines.Count - 1].Y) < 0.2
                                                                                                             && Math.Abs(leftLines[0].X - leftLines[1].X) < 0.2
                                                                                                             && Math.Abs(leftLines[leftLines.Count - 1].X - leftLines[leftLines.Count - 2].X) < 0.2)
                                    {
                                        startLineType = StartLineType.OnlyLeftlines;

                                        foreach (var polyLine1 in polyLine)
                                        {
                                            var lineLeftY = ((polyLine1.Y - referenceY) * factor) - leftLines[1].Y;
                                            if (Math.Abs(lineLeftY) >= 0.2)
                                            {
                                                startLineType = StartLineType.NoStart;
                                                break;
                                            }
                                        }
                                    }
                                }
                                else if (rightLines.Count > 3)
                                {
                                    if (Math.Abs(rightLines[1].Y - rightLines[rightLines.Count - 2].Y) < 0.2 && Math.Abs(rightLines[0].Y - rightLines[rightLines.Count - 1].Y) < 0.2
                                                                                                             && Math.Abs(rightLines[0].X - rightLines[1].X) < 0.2
                                                                                                             && Math.Abs(rightLines[rightLines.Count - 1].X - rightLines[rightLines.Count - 2].X) < 0.2)
                                    {
                                        startLineType = StartLineType.OnlyRightlines;

                                        foreach (var polyLine1 in polyLine)
                                        {
                                            var lineLeftY = ((polyLine1.Y - referenceY) * factor) - rightLines[1].Y;
                                            if (Math.Abs(lineLeftY) >= 0.2)
                                            {
                                                startLineType = StartLineType.NoStart;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }

                            // Two-point polylines, including the layer-8 start lines, are used
                            // only for the test above and are not added as elements.
                            if (polyLine.Count < 3)
                            {
                                continue;
                            }

                            // Douglas-Peucker tolerance for inner lines, starting at 0.5 file
                            // units.
                            var maxPoints = 0.5;

                            // Drops a closing duplicate from the stored polyline itself before
                            // reduction.
                            if (Enumerable.First(polyLine).Equals(Enumerable.Last(polyLine)))
                            {
                                // delete last point if it is equal to the first
                                polyLine.Remove(Enumerable.Last(polyLine));
                            }

                            // Inner polylines are always reduced, unlike the outline, which is
                            // reduced only above 40 points.
                            var minPointList = this.DouglasPeuckerReductionInternal(polyLine, maxPoints);

                            // As with the outline, the tolerance rises by 0.5 for at most 50
                            // rounds while more than 100 points remain. A polyline still above 100
                            // afterwards is left out.
                            if (minPointList.Count > 100)
                            {
                                // to manny Points after excecute of DP-Algo 
                                // so iterate for more efficient DP-Algo-Result
                                for (var maxiter = 0; maxiter < 50; maxiter++)
                                {
                                    if (minPointList.Count <= 100)
                                    {
                                        break;
                                    }

                                    maxPoints += 0.5;
                                    minPointList = this.DouglasPeuckerReductionInternal(polyLine, maxPoints);
                                }
                            }

                            if (minPointList.Count > 100)
                            {
                                continue;
                            }

                            // Inner lines use the same origin and scale as the outline halves.
                            var shapeLines = new List<Position<double>>();
                            foreach (var point in minPointList)
                            {
                                shapeLines.Add(new Position<double>((point.X - referencePosXinMm) * factor, (point.Y - referenceY) * factor));
                            }

                            // Grading elements are added as they are. Line-shape elements also
                            // carry their orientation.
                            if (this.ShapeCollectionViewModel.IsGKS)
                            {
                                this.shapingGradingBusiness.FabricPieceBusiness.CreateDxfImportShapeElement(fabricPieceViewModel, shapeLines);

                                // if mirrored correct lines
                                if (endPoint != null)
                                {
                                    // For a mirrored piece, the X-negated copy adds the element on
                                    // the other half.
                                    var invertedshapeLines = new List<Position<double>>();
                                    foreach (var shapeLine in shapeLines)
                                    {
                                        invertedshapeLines.Add(new Position<double>(-shapeLine.X, shapeLine.Y));
                                    }

                                    this.shapingGradingBusiness.FabricPieceBusiness.CreateDxfImportShapeElement(fabricPieceViewModel, invertedshapeLines);
                                }
                            }
                            else
                            {
                                var clockwise = IsClockwisePolygon(shapeLines);
                                this.shapingLineShapeBusiness.FabricPieceBusiness.CreateDxfImportShapeElementForLineShape(fabricPieceViewModel, shapeLines, clockwise);

                                // if mirrored correct lines
                                if (endPoint != null)
                                {
                                    var invertedshapeLines = new List<Position<double>>();
                                    foreach (var shapeLine in shapeLines)
                                    {
                                        invertedshapeLines.Add(new Position<double>(-shapeLine.X, shapeLine.Y));
                                    }

                                    // Negating X reverses the winding, so the mirrored copy is
                                    // given the opposite orientation flag.
                                    this.shapingLineShapeBusiness.FabricPieceBusiness.CreateDxfImportShapeElementForLineShape(fabricPieceViewModel, invertedshapeLines, !clockwise);
                                }
                            }
                        }
                    }

                    // Start joins and start flags are applied only to grading collections.
                    if (this.ShapeCollectionViewModel.IsGKS && (startLineType is not StartLineType.NoStart))
                    {
                        // The grading-point joins are made only once, on the first shape with
                        // enough main lines; the start flags are set on every shape.
                        var start = true;
                        foreach (var shape in fabricPieceViewModel.GetSingleShapeViewModels())
                        {
                            switch (startLineType)
                            {
                                case StartLineType.LeftAndRightLines:
                                {
                                    // if start base flattening added
                                    var shapeLinesLeftForStart = (from shapeLine in shape.BaseShapeElementDataViewModel.TableItemShapeLineCollection
                                                                  where shapeLine.IsMainLine && shapeLine.LineLocationForMainLine == LineLocation.LeftHalf
                                                                  orderby shapeLine.SortIndex
                                                                  select shapeLine).ToList();

                                    var shapeLinesRightForStart = (from shapeLine in shape.BaseShapeElementDataViewModel.TableItemShapeLineCollection
                                                                   where shapeLine.IsMainLine && shapeLine.LineLocationForMainLine == LineLocation.RightHalf
                                                                   orderby shapeLine.SortIndex
                                                                   select shapeLine).ToList();

                                    // This continue moves on to the next shape without clearing
                                    // start, so the joins are still made on the first shape that
                                    // has enough lines.
                                    if (shapeLinesLeftForStart.Count() < 2 || shapeLinesRightForStart.Count() < 2)
                                    {
                                        // to less line for a correct base flattening start
                                        continue;
                                    }

                                    if (start)
                                    {
                                        // Important let GradingPoint[0] to GradingPoint[1] with a 90 degree insideBend

                                        // join left grading points
                                        this.shapingGradingBusiness.GradingPointBusiness.JoinGradingPoints(shapeLinesLeftForStart[0].TableItemGradingPointViewModel, fabricPieceViewModel.OriginGradingPointViewModel, true, true);

                                        // Joins that tie the right half to the origin and to the
                                        // left half are made only for unmirrored pieces.
                                        if (endPoint == null)
                                        {
                                            // join pints on the yAxis if not mirrored
                                            this.shapingGradingBusiness.GradingPointBusiness.JoinGradingPoints(shapeLinesRightForStart[0].TableItemGradingPointViewModel, fabricPieceViewModel.OriginGradingPointViewModel, true, true);
                                            this.shapingGradingBusiness.GradingPointBusiness.JoinGradingPoints(
                                                shapeLinesLeftForStart[1].TableItemGradingPointViewModel,
                                                shapeLinesRightForStart[1].TableItemGradingPointViewModel,
                                                true,
                                                true);

                                            this.shapingGradingBusiness.GradingPointBusiness.JoinGradingPoints(
                                                shapeLinesRightForStart[0].TableItemGradingPointViewModel,
                                                shapeLinesRightForStart[1].TableItemGradingPointViewModel,
                                                false,
                                                true);
                                        }

                                        // add bend info also for the start-line
                                        this.shapingGradingBusiness.GradingPointBusiness.JoinGradingPoints(
                                            shapeLinesLeftForStart[0].TableItemGradingPointViewModel,
                                            shapeLinesLeftForStart[1].TableItemGradingPointViewModel,
                                            false,
                                            true);
                                    }

                                    // The second line of each half is flagged as the main-line
                                    // start, and the first two lines of each half as start
                                    // geometry.
                                    shapeLinesLeftForStart[1].IsStartForMainLine = true;
                                    shapeLinesRightForStart[1].IsStartForMainLine = true;

                                    shapeLinesLeftForStart[0].IsStartGeometry = true;
                                    shapeLinesLeftForStart[1].IsStartGeometry = true;
                                    shapeLinesRightForStart[0].IsStartGeometry = true;
                                    shapeLinesRightForStart[1].IsStartGeometry = true;
                                    break;
                                }

                                case StartLineType.OnlyLeftlines or StartLineType.OnlyRightlines:
                                {
                                    // Takes the main lines of whichever half the start type names,
                                    // in SortIndex order.
                                    var shapeLinesForStart = startLineType is StartLineType.OnlyLeftlines
                                                                 ? (from shapeLine in shape.BaseShapeElementDataViewModel.TableItemShapeLineCollection
                                                                    where shapeLine.IsMainLine && shapeLine.LineLocationForMainLine == LineLocation.LeftHalf
                                                                    orderby shapeLine.SortIndex
                                                                    select shapeLine).ToList()
                                                                 : (from shapeLine in shape.BaseShapeElementDataViewModel.TableItemShapeLineCollection
                                                                    where shapeLine.IsMainLine && shapeLine.LineLocationForMainLine == LineLocation.RightHalf
                                                                    orderby shapeLine.SortIndex
                                                                    select shapeLine).ToList();

                                    if (start)
                                    {
                                        // Important let GradingPoint[0] to GradingPoint[1] with a 90 degree insideBend
                                        // GradingPoint[0] to GradingPoint[count-1] with a 90 degree insideBend
                                        // orglayer base flattening

                                        // join left grading points
                                        this.shapingGradingBusiness.GradingPointBusiness.JoinGradingPoints(shapeLinesForStart[0].TableItemGradingPointViewModel, fabricPieceViewModel.OriginGradingPointViewModel, true, true);
                                        // Joins the second line's grading point to the
                                        // second-to-last, which ties the two ends of the single
                                        // half to each other.
                                        this.shapingGradingBusiness.GradingPointBusiness.JoinGradingPoints(shapeLinesForStart[1].TableItemGradingPointViewModel, shapeLinesForStart[^2].TableItemGradingPointViewModel, true, true);

                                        // add bend info also for the start-line
                                        this.shapingGradingBusiness.GradingPointBusiness.JoinGradingPoints(shapeLinesForStart[0].TableItemGradingPointViewModel, shapeLinesForStart[1].TableItemGradingPointViewModel, false, true);
                                        this.shapingGradingBusiness.GradingPointBusiness.JoinGradingPoints(
                                            shapeLinesForStart[^1].TableItemGradingPointViewModel,
                                            shapeLinesForStart[^2].TableItemGradingPointViewModel,
                                            false,
                                            true);
                                    }

                                    // The second and last lines get the main-line start flag; the
                                    // first, second and last lines are flagged as start geometry.
                                    shapeLinesForStart[1].IsStartForMainLine = true;
                                    shapeLinesForStart[^1].IsStartForMainLine = true;

                                    shapeLinesForStart[0].IsStartGeometry = true;
                                    shapeLinesForStart[1].IsStartGeometry = true;
                                    shapeLinesForStart[^1].IsStartGeometry = true;
                                    break;
                                }
                            }

                            // Clearing start after a shape has been handled stops the joins from
                            // being made again on later shapes.
                            start = false;
                        }
                    }

                    //// search for VERTICAL DARTS

                    foreach (var lineLayer in importFabricPiece.Lines.Where(a => a.Item3 > 7).Select(a => a.Item3).Distinct())
                    {
                        var dartLines = importFabricPiece.Lines.Where(a => a.Item3 == lineLayer).ToList();
                        // At least three lines are needed to close a loop.
                        if (dartLines.Count < 3)
                        {
                            // to less lines for a dart
                            continue;
                        }

                        var routeStartPoint = dartLines[0];
                        // The chain starts at the first line's end point; its start point is what
                        // the chain must get back to.
                        var currentEndPoint = dartLines[0].Item2;

                        dartLines.Remove(routeStartPoint);

                        var shapeLines = new List<Position<double>>();
                        shapeLines.Add(new Position<double>((currentEndPoint.X - referencePosXinMm) * factor, (currentEndPoint.Y - referenceY) * factor));

                        var successConnected = true;
                        var isDart = false;

                        while (successConnected)
                        {
                            // Points must match exactly. A following line may be stored in either
                            // direction, so one running backwards is followed from its end to its
                            // start.
                            var connectedLine = dartLines.FirstOrDefault(a => a.Item1.Equals(currentEndPoint));
                            if (connectedLine != null)
                            {
                                shapeLines.Add(new Position<double>((connectedLine.Item2.X - referencePosXinMm) * factor, (connectedLine.Item2.Y - referenceY) * factor));
                                currentEndPoint = connectedLine.Item2;
                                dartLines.Remove(connectedLine);

                                if (currentEndPoint.Equals(routeStartPoint.Item1))
                                {
                                    isDart = true;
                                    break;
                                }
                            }
                            else
                            {
                                connectedLine = dartLines.FirstOrDefault(a => a.Item2.Equals(currentEndPoint));
                                if (connectedLine != null)
                                {
                                    shapeLines.Add(new Position<double>((connectedLine.Item1.X - referencePosXinMm) * factor, (connectedLine.Item1.Y - referenceY) * factor));
                                    currentEndPoint = connectedLine.Item1;
                                    dartLines.Remove(connectedLine);

                                    if (currentEndPoint.Equals(routeStartPoint.Item1))
                                    {
                                        isDart = true;
                                        break;
                                    }
                                }
                                else
                                {
                                    // When nothing connects, the chain stops open and is not
                                    // added.
                                    successConnected = false;
                                }
                            }
                        }

                        if (shapeLines.Count < 3)
                        {
                            continue;
                        }

                        if (isDart)
                        {
                            // Grading collections add the closed dart once. Line-shape collections
                            // also add a mirrored copy with the opposite orientation for mirrored
                            // pieces.
                            if (this.ShapeCollectionViewModel.IsGKS)
                            {
                                this.shapingGradingBusiness.FabricPieceBusiness.CreateDxfImportShapeElement(fabricPieceViewModel, shapeLines);
                            }
                            else
                            {
                                var clockwise = IsClockwisePolygon(shapeLines);
                                this.shapingLineShapeBusiness.FabricPieceBusiness.CreateDxfImportShapeElementForLineShape(fabricPieceViewModel, shapeLines, clockwise);

                                // if mirrored correct lines
                                if (endPoint != null)
                                {
                                    var invertedshapeLines = new List<Position<double>>();
                                    foreach (var shapeLine in shapeLines)
                                    {
                                        invertedshapeLines.Add(new Position<double>(-shapeLine.X, shapeLine.Y));
                                    }

                                    this.shapingLineShapeBusiness.FabricPieceBusiness.CreateDxfImportShapeElementForLineShape(fabricPieceViewModel, invertedshapeLines, !clockwise);
                                }
                            }
                        }
                    }

                    // Line-shape collections re-enable the single-shape business and then update
                    // the piece's single shape.
                    if (!fabricPieceViewModel.ShapeCollectionViewModel.IsGKS)
                    {
                        this.shapingLineShapeBusiness.SingleShapeBusiness.SetIgnore(false);

                        var singleShape = fabricPieceViewModel.ShapeCollectionViewModel.GetAllSingleShapeViewModels().FirstOrDefault(a => a.FabricPieceKey.Key == fabricPieceViewModel.Key.Key);
                        // No update is made when the shape is missing, or when it has no mark
                        // points and no element with a ShapeElementType other than 0.
                        if (singleShape == null || (!Enumerable.Any(endingPointList) && !singleShape.ShapeElementCollection.Any(a => a.ShapeElementType != 0)))
                        {
                            continue;
                        }

                        this.shapingLineShapeBusiness.SingleShapeBusiness.UpdateSingeShapeForLineShape(singleShape);
                    }
                }
            }

            Mouse.SetCursor(Cursors.Arrow);
            // True when at least one piece was created, even if others were skipped or set an
            // error.
            return successfulImports > 0;
        }

        /// <summary>
        /// Public wrapper that copies the input to a list and runs the same recursive reduction.
        /// </summary>
        public IReadOnlyList<Position<double>> DouglasPeuckerReduction(IReadOnlyList<Position<double>> pointList, double epsilon)
            => this.DouglasPeuckerReductionInternal(pointList.ToList(), epsilon);

        /// <summary>
        /// Imports into the collection that owns the given stitch density, and adds every piece
        /// with that stitch density. Any error text from the conversion is discarded.
        /// </summary>
        public bool Import(string fileName, ITableItemStitchDensityViewModel stitchDensity)
        {
            if (!File.Exists(fileName))
            {
                return false;
            }

            // This entry point reads the file as UTF-8.
            this.lines = File.ReadAllLines(fileName, Encoding.UTF8);
            var importedFromNewFeature = this.ImportFabricPieces();

            if (!importedFromNewFeature.Any())
            {
                return false;
            }

            // Both targets come from the argument, so no new project is created here.
            this.ShapeCollectionViewModel = stitchDensity.ShapeCollectionViewModel;
            this.StitchdensityViewModel = stitchDensity;

            var error = string.Empty;
            return this.ImportFabricPieces(fileName, ref error, importedFromNewFeature);
        }

        /// <summary>
        /// Creates a new project of the requested kind and makes sure it holds the given stitch
        /// density. It then imports the pieces, saves the project to a temporary file, and starts
        /// the application on that file with the DXF import option.
        /// </summary>
        public bool CreateProjectAndImport(string fileName, ITableItemRefStitchDensity stitchDensity, PatternProjectKind patternProjectKind)
        {
            if (!File.Exists(fileName))
            {
                return false;
            }

            this.lines = File.ReadAllLines(fileName);
            var importFabricPieces = this.ImportFabricPieces();
            if (!importFabricPieces.Any())
            {
                return false;
            }

            // GradingShapes and LineShapes create those project kinds; any other kind creates a Kw
            // line-shape project.
            switch (patternProjectKind)
            {
                case PatternProjectKind.GradingShapes:
                    this.CreateNewDxfImportGradientShape(fileName, importFabricPieces);
                    break;

                case PatternProjectKind.LineShapes:
                    this.CreateNewDxfImportLineShape(fileName, importFabricPieces);
                    break;

                default:
                    this.CreateNewDxfImportLineShapeKw(fileName, importFabricPieces);
                    break;
            }

            // Stops here if no target collection is set after the creation step.
            if (this.ShapeCollectionViewModel == null)
            {
                return false;
            }

            var stitchdensityTableViewModel = this.ShapeCollectionViewModel.GradingDataViewModel.TableStitchDensityViewModel;
            // Looks for a stitch density with the same key in the new project's table.
            this.StitchdensityViewModel = stitchdensityTableViewModel.Items.FirstOrDefault(a => a.Key.Key == stitchDensity.Key.Key);
            if (this.StitchdensityViewModel == null)
            {
                var newStitchdensity = stitchdensityTableViewModel.CreateItem();
                // A missing one is copied in, key included, with Rows and Needles raised to at
                // least 1.
                stitchDensity.CopyTo(newStitchdensity, withKey: true);
                if (newStitchdensity.Rows < 1)
                {
                    newStitchdensity.Rows = 1;
                }

                if (newStitchdensity.Needles < 1)
                {
                    newStitchdensity.Needles = 1;
                }

                stitchdensityTableViewModel.AddItem(newStitchdensity);
                // Reads the item back from the table after adding, so the field holds the table's
                // instance.
                this.StitchdensityViewModel = stitchdensityTableViewModel.Items.First(a => a.Key.Key == newStitchdensity.Key.Key);
            }
            else
            {
                // copy data
                stitchDensity.CopyTo(this.StitchdensityViewModel.DataItem, withKey: true);
            }

            var error = string.Empty;
            // The project is saved and started even when no piece was imported; this result is
            // what the method returns.
            var success = this.ImportFabricPieces(fileName, ref error, importFabricPieces);

            var shapeCollection = this.ShapeCollectionViewModel.ShapeCollection;

            var fileExtension = string.Empty;
            // Kinds other than these three leave the extension empty.
            switch (patternProjectKind)
            {
                case PatternProjectKind.LineShapesKw:
                    fileExtension = ".slsfkw";
                    break;
                case PatternProjectKind.GradingShapes:
                    fileExtension = ".sgsf";
                    break;
                case PatternProjectKind.LineShapes:
                    fileExtension = ".slsf";
                    break;
            }

            // The temporary file is named after the project name, which the creation step set from
            // the DXF file name.
            var startFile = Path.GetTempPath() + shapeCollection.MetaData.Name + fileExtension;

            var storageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
            // The latest storage schema is loaded before saving.
            storageSchema.LoadLatestSchema();
            // When saving fails, false is returned and the application is not started.
            if (!shapeCollection.SaveFile(startFile, storageSchema))
            {
                return false;
            }

            ProcessStarter.StartPhxApp(startFile + $" -{StartOptions.ImportDxf}");

            // Returns whether any piece was imported, not whether the project was saved.
            return success;
        }

        /// <summary>
        /// Single pass over the lines that builds the piece records. Each line's text before the
        /// first ':' is upper-cased and matched against markers, header keys and entity names.
        /// Entities are read in code/value pairs starting at the line after their name. The
        /// accumulators reset at SECTION, BLOCK and ENDBLK. A piece is emitted at ENDSEC when it
        /// has polylines or lines, and at ENDBLK when it has any of polylines, points or lines.
        /// </summary>
        private List<ImportFabricPiece> ImportFabricPieces()
        {
            var result = new List<ImportFabricPiece>();

            var name = string.Empty;
            var size = string.Empty;
            var category = string.Empty;
            var quantity = 1;
            var points = new List<Tuple<Position<double>, int>>();
            var lines = new List<Tuple<Position<double>, Position<double>, int>>();
            var polyLines = new Dictionary<int, List<List<Position<double>>>>();

            for (var i = 0; i < this.lines.Length; i++)
            {
                // A line without ':' keeps its whole text as the key, so entity names such as
                // "SECTION" or "LINE" match directly. A value containing further colons keeps only
                // its first part.
                var idAndValue = this.lines[i].Split(':');
                var key = idAndValue[0].ToUpper();
                switch (key)
                {
                    case "SECTION":
                        name = string.Empty;
                        size = string.Empty;
                        category = string.Empty;
                        quantity = 1;
                        points = new List<Tuple<Position<double>, int>>();
                        lines = new List<Tuple<Position<double>, Position<double>, int>>();
                        polyLines = new Dictionary<int, List<List<Position<double>>>>();
                        // The extra increment skips the line after "SECTION" as well.
                        i++;
                        break;

                    case "BLOCK":
                        name = string.Empty;
                        size = string.Empty;
                        category = string.Empty;
                        quantity = 1;
                        points = new List<Tuple<Position<double>, int>>();
                        lines = new List<Tuple<Position<double>, Position<double>, int>>();
                        polyLines = new Dictionary<int, List<List<Position<double>>>>();

                        var sectionFound = false;

                        // Reads the block header pair by pair. Group 2 supplies the name, and the
                        // first group 0 ends the header.
                        for (var j = i + 1; j < this.lines.Length; j = j + 2)
                        {
                            var tmpCodeValuePair = this.lines[j].Trim();
                            switch (tmpCodeValuePair)
                            {
                                case "2":
                                    name = this.lines[j + 1];
                                    break;

                                case "0":
                                    // The outer loop's increment then lands on the value of that
                                    // group 0, which is the name of the first entity.
                                    i = j;
                                    sectionFound = true;
                                    break;
                            }

                            if (sectionFound)
                            {
                                break;
                            }
                        }

                        break;

                    case "ENDSEC":
                        // ENDSEC emits a piece but does not clear the accumulators; a section
                        // holding only points is not emitted.
                        if (polyLines.Any() || lines.Any())
                        {
                            result.Add(new ImportFabricPiece { Points = points, Name = name, Size = size, Category = category, Quantity = quantity, Lines = lines, PolyLines = polyLines });
                        }

                        break;

                    case "ENDBLK":
                        // ENDBLK emits the block and resets every accumulator for the next one.
                        if (polyLines.Any() || points.Any() || lines.Any())
                        {
                            result.Add(new ImportFabricPiece { Points = points, Name = name, Size = size, Category = category, Quantity = quantity, Lines = lines, PolyLines = polyLines });
                        }

                        name = string.Empty;
                        size = string.Empty;
                        category = string.Empty;
                        quantity = 1;
                        points = new List<Tuple<Position<double>, int>>();
                        lines = new List<Tuple<Position<double>, Position<double>, int>>();
                        polyLines = new Dictionary<int, List<List<Position<double>>>>();
                        break;

                    case "SIZE":
                        if (idAndValue.Length > 1)
                        {
                            // Keeps the text after the colon with leading spaces removed.
                            size = idAndValue[1].TrimStart(' ');
                        }

                        break;

                    case "PIECE NAME":
                        if (idAndValue.Length > 1)
                        {
                            var newName = idAndValue[1].TrimStart(' ');
                            // Only the first piece name counts, and a name already taken from the
                            // block header is kept.
                            if (string.IsNullOrEmpty(name))
                            {
                                name = newName;
                            }
                        }

                        break;

                    case "CATEGORY":
                        if (idAndValue.Length > 1)
                        {
                            category = idAndValue[1].TrimStart(' ');
                        }

                        break;

                    case "QUANTITY":
                        // A quantity that does not parse leaves the current value, which starts at
                        // 1.
                        if (idAndValue.Length > 1 && int.TryParse(idAndValue[1].TrimStart(' '), out var parsedQty))
                        {
                            quantity = parsedQty;
                        }

                        break;

                    case "POLYLINE":
                        {
                            var foundEntityEnd = false;
                            var layer = 0;
                            var factor = 1d;
                            int j;
                            // Header pass. Group 8 gives the layer: a number is used as it is,
                            // otherwise the name is mapped through GetLayerFromName; layer 0 is
                            // used when there is no group 8. Group 230 gives a factor applied to
                            // every vertex X.
                            for (j = i + 1; j < this.lines.Length && !foundEntityEnd; j = j + 2)
                            {
                                var tmpCodeValuePair = this.lines[j].TrimStart(' ');
                                switch (tmpCodeValuePair)
                                {
                                    case "0":
                                        foundEntityEnd = true;
                                        break;
                                    case "8":
                                        if (!int.TryParse(this.lines[j + 1], out layer))
                                        {
                                            layer = this.GetLayerFromName(this.lines[j + 1]);
                                        }

                                        break;

                                    case "230":
                                        // With a factor of −1, a vertex X of 25 is read as −25.
                                        double.TryParse(this.lines[j + 1], NumberStyles.Float, this.culture, out factor);
                                        break;
                                }
                            }

                            // The loop stepped two past the header's group 0 line, so i now points
                            // two lines after that code line.
                            i = j;
                            var polyLine = new List<Position<double>>();

                            var x = 0d;
                            var y = 0d;
                            foundEntityEnd = false;

                            // Vertex pass, starting two pairs after the header's group 0 and
                            // stepping in pairs so it stays on code lines.
                            for (j = i + 2; j < this.lines.Length && !foundEntityEnd; j = j + 2)
                            {
                                var tmpCodeValuePair = this.lines[j].TrimStart(' ');
                                switch (tmpCodeValuePair)
                                {
                                    case "0":
                                        // Each group 0 closes the vertex read so far. x and y are
                                        // not reset, so a vertex that lacks a coordinate repeats
                                        // the previous value.
                                        polyLine.Add(new Position<double>(x, y));
                                        var tmpEntity = this.lines[j + 1].TrimStart(' ');
                                        switch (tmpEntity)
                                        {
                                            // SEQEND, or the start of a LINE, POINT, SECTION or
                                            // BLOCK, ends the polyline; a VERTEX or any other
                                            // entity name continues it.
                                            case "SEQEND":
                                            case "LINE":
                                            case "POINT":
                                            case "SECTION":
                                            case "BLOCK":

                                                foundEntityEnd = true;

                                                break;

                                            case "VERTEX":
                                                break;
                                        }

                                        break;

                                    case "10":
                                        double.TryParse(this.lines[j + 1], NumberStyles.Float, this.culture, out x);
                                        x *= factor;
                                        break;

                                    case "20":
                                        double.TryParse(this.lines[j + 1], NumberStyles.Float, this.culture, out y);
                                        break;
                                }

                                if (!foundEntityEnd)
                                {
                                    continue;
                                }

                                // A finished polyline is added to its layer's list, creating the
                                // list for the first polyline of that layer.
                                if (polyLines.ContainsKey(layer))
                                {
                                    polyLines[layer].Add(polyLine);
                                }
                                else
                                {
                                    polyLines.Add(layer, new List<List<Position<double>>> { polyLine });
                                }
                            }

                            // The outer loop resumes just past the code line that ended the
                            // polyline.
                            i = j;
                            break;
                        }

                    case "LINE":
                        {
                            var foundEntityEnd = false;
                            var actStartX = 0d;
                            var actStartY = 0d;
                            var actEndX = 0d;
                            var actEndY = 0d;

                            var layer = 0;

                            // Reads layer, start (10, 20) and end (11, 21) up to the next group 0.
                            // Coordinates that are missing stay 0.
                            for (var j = i + 1; j < this.lines.Length; j = j + 2)
                            {
                                var tmpCodeValuePair = this.lines[j].Trim();
                                switch (tmpCodeValuePair)
                                {
                                    case "8":
                                        if (!int.TryParse(this.lines[j + 1], out layer))
                                        {
                                            layer = this.GetLayerFromName(this.lines[j + 1]);
                                        }

                                        break;
                                    case "10":
                                        double.TryParse(this.lines[j + 1], NumberStyles.Float, this.culture, out actStartX);
                                        break;
                                    case "20":
                                        double.TryParse(this.lines[j + 1], NumberStyles.Float, this.culture, out actStartY);
                                        break;
                                    case "11":
                                        double.TryParse(this.lines[j + 1], NumberStyles.Float, this.culture, out actEndX);
                                        break;
                                    case "21":
                                        double.TryParse(this.lines[j + 1], NumberStyles.Float, this.culture, out actEndY);
                                        break;
                                    case "0":
                                        foundEntityEnd = true;
                                        break;
                                }

                                if (!foundEntityEnd)
                                {
                                    continue;
                                }

                                // Stores the line and moves i to the group 0 code line, so the
                                // next entity's name is read on the next outer step.
                                lines.Add(new Tuple<Position<double>, Position<double>, int>(new Position<double>(actStartX, actStartY), new Position<double>(actEndX, actEndY), layer));
                                i = j;
                                break;
                            }

                            break;
                        }

                    case "POINT":
                        {
                            var foundEntityEnd = false;
                            var actX = 0d;
                            var actY = 0d;
                            var layer = 0;

                            // Reads layer and position (10, 20) up to the next group 0.
                            // Coordinates that are missing stay 0.
                            for (var j = i + 1; j < this.lines.Length; j = j + 2)
                            {
                                var tmpCodeValuePair = this.lines[j].Trim();
                                switch (tmpCodeValuePair)
                                {
                                    case "8":
                                        if (!int.TryParse(this.lines[j + 1], out layer))
                                        {
                                            layer = this.GetLayerFromName(this.lines[j + 1]);
                                        }

                                        break;
                                    case "10":
                                        double.TryParse(this.lines[j + 1], NumberStyles.Float, this.culture, out actX);
                                        break;
                                    case "20":
                                        double.TryParse(this.lines[j + 1], NumberStyles.Float, this.culture, out actY);
                                        break;
                                    case "0":
                                        foundEntityEnd = true;
                                        break;
                                }

                                if (!foundEntityEnd)
                                {
                                    continue;
                                }

                                // Stores the point and moves i to the group 0 code line.
                                points.Add(new Tuple<Position<double>, int>(new Position<double>(actX, actY), layer));
                                i = j;
                                break;
                            }

                            break;
                        }
                }
            }

            return result;
        }

        /// <summary>
        /// Builds a new grading project as the target. Its one shape size is named from the first
        /// piece's size, it uses cm units and a StitchDensityTo of 10, and it gets the loaded
        /// templates. The measurement and formula tables of a template picked by a fixed id are
        /// copied in. Callers only reach it with at least one piece.
        /// </summary>
        private void CreateNewDxfImportGradientShape(string fileName, List<ImportFabricPiece> importFabricPieces)
        {
            Mouse.SetCursor(Cursors.Wait);

            var shapeCollection = DependencyInjectionFactory.GetInstance<IShapeCollectionGrading>();
            shapeCollection.CreateGradientShape();

            shapeCollection.CreateShapeSize(importFabricPieces[0].Size != string.Empty ? importFabricPieces[0].Size : "M");
            shapeCollection.Grading.SelectedShapeSizeId = Enumerable.First(shapeCollection.ShapeSizes).Id;
            shapeCollection.Grading.GradingProperties.UserInputUnit = ShapeInputUnit.cm;
            shapeCollection.Grading.GradingProperties.StitchDensityTo = 10;

            var templateManager = DependencyInjectionFactory.GetInstance<ITemplateManager>();

            templateManager.LoadTemplates(shapeCollection);
            // The target is the shape collection view model of a temporary project view model
            // wrapped around the new collection.
            this.ShapeCollectionViewModel = Factory.GetTemporaryPatternProjectViewModel(shapeCollection.PatternProject).ShapeCollectionViewModel;

            var layoutExpressTestWithFabricTypeAndStitchDensity = new Guid("{c729bd38-647c-44c6-8ed9-7333e5f47716}");
            // A second, separate collection that receives the template; it is cleaned up after its
            // tables have been copied.
            var gksFileCG = DependencyInjectionFactory.GetInstance<IShapeCollectionGrading>();

            var success = templateManager.LoadGksTemplate(
                gksFileCG,
                FabricType.FullyFashion,
                layoutExpressTestWithFabricTypeAndStitchDensity,
                new Dictionary<Guid, Guid>(),
                new List<Guid>().ToArray());

            // The tables and the name are copied only when the template loaded; otherwise the
            // project keeps its defaults.
            if (gksFileCG != null && success)
            {
                var measurementTable = this.ShapeCollectionViewModel.GradingDataViewModel.TableMeasurementViewModel;

                foreach (var measurementItem in gksFileCG.Grading.TableMeasurement)
                {
                    var newItem = measurementTable.CreateItem();
                    newItem.Description = measurementItem.Description;
                    newItem.Key = measurementItem.Key;
                    newItem.ItemColor = measurementItem.ItemColor;

                    measurementTable.AddItem(newItem);

                    // Every size of a new item gets the length of the template item's first size
                    // entry, so a template value of 42 cm is given to each size.
                    var baseValue = measurementItem.SizeSpecificMeasurementOrFormulaDataCollection.First();
                    foreach (var value in newItem.SizeSpecificMeasurementOrFormulaDataCollection)
                    {
                        value.LengthInCm = baseValue.LengthInCm;
                    }
                }

                var formulaTable = this.ShapeCollectionViewModel.GradingDataViewModel.TableFormulaViewModel;

                foreach (ITableItemRefFormula formulaItem in gksFileCG.Grading.TableFormula)
                {
                    var newItem = formulaTable.CreateItem();
                    newItem.Description = formulaItem.Description;
                    newItem.Key = formulaItem.Key;
                    newItem.FormulaExpression = formulaItem.FormulaExpression;
                    newItem.ItemColor = formulaItem.ItemColor;

                    formulaTable.AddItem(newItem);

                    var baseValue = formulaItem.SizeSpecificMeasurementOrFormulaDataCollection.First();
                    foreach (var value in newItem.SizeSpecificMeasurementOrFormulaDataCollection)
                    {
                        value.LengthInCm = baseValue.LengthInCm;
                    }
                }

                gksFileCG.Cleanup();

                var name = new StringBuilder(string.Empty);
                name.Append(Path.GetFileNameWithoutExtension(fileName));
                // The project is named after the DXF file without its extension.
                this.ShapeCollectionViewModel.MetaDataViewModel.Name = name.ToString();
            }

            Mouse.SetCursor(Cursors.Arrow);
        }

        /// <summary>
        /// Same setup as the grading project with a plain line-shape collection: one size named
        /// from the first piece or "M", cm units, StitchDensityTo 10, templates loaded, and the
        /// file name as project name. No template tables are copied.
        /// </summary>
        private void CreateNewDxfImportLineShape(string fileName, List<ImportFabricPiece> importFabricPieces)
        {
            var shapeCollection = DependencyInjectionFactory.GetInstance<IShapeCollection>();
            shapeCollection.CreateShape();

            shapeCollection.CreateShapeSize(importFabricPieces[0].Size != string.Empty ? importFabricPieces[0].Size : "M");
            shapeCollection.Grading.SelectedShapeSizeId = Enumerable.First(shapeCollection.ShapeSizes).Id;
            shapeCollection.Grading.GradingProperties.UserInputUnit = ShapeInputUnit.cm;
            shapeCollection.Grading.GradingProperties.StitchDensityTo = 10;

            var templateManager = DependencyInjectionFactory.GetInstance<ITemplateManager>();

            templateManager.LoadTemplates(shapeCollection);
            this.ShapeCollectionViewModel = Factory.GetTemporaryPatternProjectViewModel(shapeCollection.PatternProject).ShapeCollectionViewModel;

            var name = new StringBuilder(string.Empty);
            name.Append(Path.GetFileNameWithoutExtension(fileName));
            this.ShapeCollectionViewModel.MetaDataViewModel.Name = name.ToString();
        }

        /// <summary>
        /// Same setup as CreateNewDxfImportLineShape, using the Kw collection type and
        /// CreateShapeKw.
        /// </summary>
        private void CreateNewDxfImportLineShapeKw(string fileName, List<ImportFabricPiece> importFabricPieces)
        {
            IShapeCollection shapeCollection = DependencyInjectionFactory.GetInstance<IShapeCollectionKw>();
            shapeCollection.CreateShapeKw();

            shapeCollection.CreateShapeSize(importFabricPieces[0].Size != string.Empty ? importFabricPieces[0].Size : "M");
            shapeCollection.Grading.SelectedShapeSizeId = Enumerable.First(shapeCollection.ShapeSizes).Id;
            shapeCollection.Grading.GradingProperties.UserInputUnit = ShapeInputUnit.cm;
            shapeCollection.Grading.GradingProperties.StitchDensityTo = 10;

            var templateManager = DependencyInjectionFactory.GetInstance<ITemplateManager>();

            templateManager.LoadTemplates(shapeCollection);
            this.ShapeCollectionViewModel = Factory.GetTemporaryPatternProjectViewModel(shapeCollection.PatternProject).ShapeCollectionViewModel;

            var name = new StringBuilder(string.Empty);
            name.Append(Path.GetFileNameWithoutExtension(fileName));
            this.ShapeCollectionViewModel.MetaDataViewModel.Name = name.ToString();
        }

        /// <summary>
        /// Adds each position as a knitting-element mark to every single shape of the piece, in the
        /// same scaled shape units as the outline halves.
        /// </summary>
        private void AddShapeMarkPoints(ITableItemFabricPieceViewModel fabricPieceViewModel, List<Position<double>> positionList, bool mirrored)
        {
            foreach (var shape in fabricPieceViewModel.GetSingleShapeViewModels())
            {
                foreach (var position in positionList)
                {
                    this.shapingGradingBusiness.SingleShapeBusiness.CreateGradingPointForShapeMarkForGrading(shape, position.X, position.Y, mirrored, MarkContentKind.KnittingElement);
                }
            }
        }

        private void AddShapeMarkPointsForLineShape(ITableItemFabricPieceViewModel fabricPieceViewModel, List<Position<double>> positionList, bool mirrored)
        {
            // Only the first single shape whose fabric piece key matches gets marks; if none
            // matches, nothing is added.
            var shape = fabricPieceViewModel.ShapeCollectionViewModel.GetAllSingleShapeViewModels().FirstOrDefault(a => a.FabricPieceKey.Key == fabricPieceViewModel.Key.Key);

            if (shape == null)
            {
                return;
            }

            var realRows = fabricPieceViewModel.StitchDensityPatternViewModel.Rows;
            var realNeedles = fabricPieceViewModel.StitchDensityPatternViewModel.Needles;
            var stitchDensityTo = fabricPieceViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.StitchDensityTo;

            foreach (var position in positionList)
            {
                // Converts shape units to needle and row counts, rounding halves away from zero.
                // With 50 needles, StitchDensityTo 10 and X 4.3, the count is 50·4.3/10 = 21.5,
                // which becomes 22.
                var posX = (int)Math.Round((realNeedles * position.X) / stitchDensityTo, MidpointRounding.AwayFromZero);
                var posY = (int)Math.Round((realRows * position.Y) / stitchDensityTo, MidpointRounding.AwayFromZero);

                this.shapingLineShapeBusiness.SingleShapeBusiness.CreateGradingPointForShapeMarkForLineShape(shape, posX, posY, mirrored, MarkContentKind.KnittingElement);
            }
        }

        /// <summary>
        /// "BASE_FLATTENING" is read as layer 1 and so can become the outline. Other names get
        /// stable numbers from 10001 upwards. Names are compared exactly as they appear in the
        /// file, without trimming or case folding.
        /// </summary>
        private int GetLayerFromName(string layerName)
        {
            if (layerName.Equals("BASE_FLATTENING"))
            {
                return 1;
            }

            var layer = 0;
            if (this.unknownLayers.ContainsKey(layerName))
            {
                layer = this.unknownLayers[layerName];
            }
            else
            {
                layer = startUnknownLayer + this.unknownLayers.Count;
                this.unknownLayers.Add(layerName, startUnknownLayer + this.unknownLayers.Count);
            }

            return layer;
        }

        private static bool IsClockwisePolygon(List<Position<double>> originPolygon)
        {
            // Works on a copy so the caller's list is not closed or changed.
            var polygon = originPolygon.ToList();

            if (!Enumerable.First(polygon).Equals(Enumerable.Last(polygon)))
            {
                polygon.Add(Enumerable.First(polygon));
            }

            double sum = 0;
            for (var i = 0; i < polygon.Count - 1; i++)
            {
                // Sums (x2 − x1)·(y2 + y1) over every edge, including the closing one. For (0,0) →
                // (0,1) → (1,1) → (1,0) the only non-zero term is 1·2, so the sum is 2 and the
                // result is true.
                sum += (polygon[i + 1].X - polygon[i].X) * (polygon[i + 1].Y + polygon[i].Y);
            }

            // A sum of exactly zero, as for a degenerate polygon, counts as not clockwise.
            return sum > 0;
        }

        /// <summary>
        /// DouglasPeuckerReduction. see https://de.wikipedia.org/wiki/Douglas-Peucker-Algorithmus.
        /// </summary>
        /// <returns>
        /// Return the new reduced List of Positions.
        /// </returns>
        private List<Position<double>> DouglasPeuckerReductionInternal(IReadOnlyList<Position<double>> pointList, double epsilon)
        {
            // find the point with the maximum distance
            var dmax = (double)0;
            // The first and last points are always kept, and only interior points are tested
            // against the chord between them.
            var index = 0;
            for (var i = 1; i < pointList.Count - 1; i++)
            {
                // When the first and last points coincide, as on a closed ring, the chord has zero
                // length and this becomes the plain distance from the start point, so the ring is
                // still split at its farthest point.
                var d = PerpendicularDistance(
                    pointList[i],
                    pointList[0],
                    pointList[pointList.Count - 1]);
                if (d > dmax)
                {
                    index = i;
                    dmax = d;
                }
            }

            var reducedPoints = new List<Position<double>>();

            // For (0,0), (1,0.3), (2,0), a tolerance of 0.5 keeps only the two ends; 0.2 splits at
            // the middle point and keeps all three.
            if (dmax > epsilon)
            {
                // recursive call
                var left = pointList.Take(index + 1).ToList();
                var right = pointList.Skip(index).ToList();

                var results1 = this.DouglasPeuckerReductionInternal(left, epsilon);
                var results2 = this.DouglasPeuckerReductionInternal(right, epsilon);

                // build the result list
                reducedPoints.AddRange(results1.Take(results1.Count - 1));
                reducedPoints.AddRange(results2);
            }
            else
            {
                reducedPoints.Clear();
                reducedPoints.Add(pointList[0]);
                reducedPoints.Add(pointList[pointList.Count - 1]);
            }

            return reducedPoints;
        }

        /// <summary>
        /// Distance from pt to the infinite line through the two points, measured as the part of
        /// the offset that is perpendicular to the line. For pt (1,1) and the line from (0,0) to
        /// (2,0), the projection is 1, the remainder is (0,1), and the distance is 1.
        /// </summary>
        private static double PerpendicularDistance(Position<double> pt, Position<double> lineStart, Position<double> lineEnd)
        {
            double dx = lineEnd.X - lineStart.X;
            double dy = lineEnd.Y - lineStart.Y;

            // Normalize
            var mag = Math.Sqrt((dx * dx) + (dy * dy));
            // A zero-length line leaves the direction at zero, so the result is the plain distance
            // from lineStart.
            if (mag > 0.0)
            {
                dx /= mag; dy /= mag;
            }

            var pvx = pt.X - lineStart.X;
            var pvy = pt.Y - lineStart.Y;

            // Get dot product (project pv onto normalized direction)
            var pvdot = (dx * pvx) + (dy * pvy);

            // Scale line direction vector and subtract it from pv
            var ax = pvx - (pvdot * dx);
            var ay = pvy - (pvdot * dy);

            return Math.Sqrt((ax * ax) + (ay * ay));
        }

        /// <summary>
        /// Joins polylines that follow each other in list order when one ends exactly where the
        /// next begins. [A,B], [B,C], [D,E] becomes [A,B,C], [D,E]. Points are appended to the
        /// earlier list itself, so the input lists are changed, and non-adjacent pieces are never
        /// joined.
        /// </summary>
        private List<List<Position<double>>> CombineLayer1PolyLines(List<List<Position<double>>> allPolyLinesLayer1)
        {
            var combinedPolyLinesLayer1 = new List<List<Position<double>>>();
            var currentPolyLine = allPolyLinesLayer1[0];
            for (var i = 1; i < allPolyLinesLayer1.Count; i++)
            {
                var nextPolyLine = allPolyLinesLayer1[i];
                if (Enumerable.Last(currentPolyLine).Equals(Enumerable.First(nextPolyLine)))
                {
                    // The next polyline's first point is skipped because it equals the current
                    // end.
                    for (var j = 1; j < nextPolyLine.Count; j++)
                    {
                        currentPolyLine.Add(nextPolyLine[j]);
                    }
                }
                else
                {
                    combinedPolyLinesLayer1.Add(currentPolyLine);
                    currentPolyLine = nextPolyLine;
                }
            }

            combinedPolyLinesLayer1.Add(currentPolyLine);
            return combinedPolyLinesLayer1;
        }
    }
}
