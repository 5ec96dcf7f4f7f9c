/*
 * Turns a background bitmap into a new fabric piece, and copies knitting range placements from one
 * fabric piece's shape lines to another's. The creation path converts the image, ensures a stitch
 * density entry, traces two border paths and reduces them to vertices. It tags each vertex with
 * the row parity of the steps before it and scales it into the fabric piece's stitch density. It
 * then adds the fabric piece and its origin grading point to the tables and lets
 * CreateVectorizedBaseShapeElement build the shape. Shaping.IgnoreUpdate is held at
 * CalculationAndRasterize while the records are built and set back to None on both exits after
 * that point.
 */
using Phx.Components.Business.Base;
using Phx.Components.Business.Grading;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.BackgroundImageRef;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;
using Phx.Translation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Phx.Components.Business
{
    partial class FabricPieceBusinessForGrading : FabricPieceBusinessBase, IFabricPieceBusinessForGrading
    {
        /// <summary>
        /// Copies knitting range placements along a map from source grading points to target
        /// grading points, single shape by single shape. Both fabric pieces are taken from the
        /// map's first entry, so all keys are expected to belong to one source piece and all values
        /// to one target piece. Placements are added to the target shape lines and nothing is
        /// removed there.
        /// </summary>
        private void ResetKnittingAreas(Dictionary<ITableItemGradingPointViewModel, ITableItemGradingPointViewModel> gradingPointDictionary)
        {
            // An empty map gives no fabric pieces to read, so it returns before First() would
            // throw.
            if (!gradingPointDictionary.Any())
            {
                return;
            }

            ITableItemFabricPieceViewModel source = gradingPointDictionary.First().Key.FabricPieceViewModel;
            ITableItemFabricPieceViewModel target = gradingPointDictionary.First().Value.FabricPieceViewModel;
            foreach (ISingleShapeDataViewModel sourceS in source.GetSingleShapeViewModels())
            {
                // Source and target single shapes are paired by their shape size view model.
                var targetS = target.GetSingleShapeViewModel(sourceS.ShapeSizeDataViewModel);
                foreach (var shapeLine in
                         sourceS.TableShapeLineViewModel.Items.Where(sl =>
                             sl.TableItemGradingPointViewModel != null &&
                             sl.KnittingRangePlacementCollection.Any()))
                {
                    ITableItemGradingPointViewModel sourceGradingPointViewModel = shapeLine.TableItemGradingPointViewModel;
                    // The target shape line is matched by the numeric key of the mapped target
                    // grading point; source grading points missing from the map get null and copy
                    // nothing.
                    var targetShapeLine = gradingPointDictionary.ContainsKey(sourceGradingPointViewModel)
                        ? targetS.TableShapeLineViewModel.Items.FirstOrDefault(sl =>
                            sl.GradingPointKey.Key == gradingPointDictionary[sourceGradingPointViewModel].Key.Key)
                        : null;
                    if (gradingPointDictionary.ContainsKey(sourceGradingPointViewModel))
                    {
                        foreach (IKnittingRangePlacementDataViewModel knittingAreaShapeLine in shapeLine
                            .KnittingRangePlacementCollection)
                        {
                            if (targetShapeLine != null)
                            {
                                targetShapeLine.AddKnittingRangePlacementData(
                                    knittingAreaShapeLine.KnittingRangePlacementData);
                            }
                        }
                    }

                    // For a grading point mirrored on the vertical origin axis, the placements of
                    // its mirror partner's shape line in the same source single shape also go to
                    // this target line. The target line then gathers placements from both sides.
                    ITableItemGradingPointViewModel mirroredSourceGradingPointViewModel =
                        sourceGradingPointViewModel.IsMirroredOnVerticalOriginAxis
                            ? Shaping.GradingPointBusinessInternal.GetMirroredGradingPointOfVerticalOriginAxis(
                                sourceGradingPointViewModel)
                            : null;
                    if (mirroredSourceGradingPointViewModel != null)
                    {
                        var mirroredShapeLine =
                            sourceS.TableShapeLineViewModel.Items.FirstOrDefault(sl =>
                                sl.GradingPointKey.Key == mirroredSourceGradingPointViewModel.Key.Key);
                        if (mirroredShapeLine != null)
                        {
                            foreach (IKnittingRangePlacementDataViewModel knittingAreaShapeLine in
                                     mirroredShapeLine.KnittingRangePlacementCollection)
                            {
                                if (targetShapeLine != null)
                                {
                                    targetShapeLine.AddKnittingRangePlacementData(
                                        knittingAreaShapeLine.KnittingRangePlacementData);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds an unmirrored fabric piece from the background image; see
        /// CreateVectorizedFabricPieceInternal.
        /// </summary>
        public ITableItemFabricPieceViewModel
            CreateVectorizedFabricPiece(
                ITableItemBackgroundImageViewModel backgroundImageViewModel,
                IShapeCollectionViewModel shapeCollectionViewModel,
                string title)
        {
            return CreateVectorizedFabricPieceInternal(
                backgroundImageViewModel,
                shapeCollectionViewModel,
                title,
                false);
        }

        /// <summary>
        /// Same as CreateVectorizedFabricPiece, but passes mirror = true on to
        /// CreateVectorizedBaseShapeElement.
        /// </summary>
        public ITableItemFabricPieceViewModel CreateVectorizedMirroredFabricPiece(
            ITableItemBackgroundImageViewModel backgroundImageViewModel,
            IShapeCollectionViewModel shapeCollectionViewModel,
            string title)
        {
            return CreateVectorizedFabricPieceInternal(
                backgroundImageViewModel,
                shapeCollectionViewModel,
                title,
                true);
        }
 
        /// <summary>
        /// Returns the new fabric piece view model, or null when the image is not a BitmapSource,
        /// cannot be converted, or the added fabric piece cannot be found again among the table's
        /// view models. The early exits before the table writes change nothing. When the image has
        /// no stitch density and is scaled on both axes, though, the stitch density table gets an
        /// entry before the border is traced.
        /// </summary>
        private ITableItemFabricPieceViewModel CreateVectorizedFabricPieceInternal(
            ITableItemBackgroundImageViewModel backgroundImageViewModel,
            IShapeCollectionViewModel shapeCollectionViewModel,
            string title,
            bool mirror)
        {
            var bitmap = shapeCollectionViewModel.ShapeCollection.ImagePool.GetImage(backgroundImageViewModel.ImageKey);
            string name = shapeCollectionViewModel.ShapeCollection.ImagePool.GetName(backgroundImageViewModel.ImageKey);
            if (bitmap is not BitmapSource imageSource)
            {
                return null;
            }

            // The border tracing reads the image in Pbgra32 pixel format.
            var writeable = BitmapFactory.ConvertToPbgra32Format(imageSource);
            if (writeable == null)
            {
                return null;
            }

            // StitchDensityTo is the grading density into which every traced point and offset
            // below is converted.
            double patternStitchDensity =
                shapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.StitchDensityTo;
            // A stitch density is derived from the image only when none is assigned and both
            // ScaleX and ScaleY differ from 1. When one axis is unscaled, the table is left as is.
            if (backgroundImageViewModel
                    .StitchDensityItemViewModel == null && Math.Abs(
                    backgroundImageViewModel.ScaleX - 1) > double.Epsilon && Math.Abs(
                    backgroundImageViewModel.ScaleY - 1) > double.Epsilon)
            {
                int pixelsX = writeable.PixelWidth;
                int pixelsY = writeable.PixelHeight;
                double widthMM = writeable.Width * backgroundImageViewModel.ScaleX;
                double heightMM = writeable.Height * backgroundImageViewModel.ScaleY;
                // Pixels per scaled unit times the grading density: 400 pixels over Width 400 at
                // ScaleX 0.5 gives widthMM 200, so needles = 400 / 200 × StitchDensityTo = 2 ×
                // StitchDensityTo.
                double stitchDensityRows = pixelsY / (double)heightMM *
                                           patternStitchDensity;
                double stitchDensityNeedles = pixelsX / (double)widthMM *
                                              patternStitchDensity;
                var item = shapeCollectionViewModel.GradingDataViewModel.TableStitchDensityViewModel.CreateItem();
                item.Description = name;
                item.Needles = stitchDensityNeedles;
                item.Rows = stitchDensityRows;
                shapeCollectionViewModel.GradingDataViewModel.TableStitchDensityViewModel.AddItem(item);
                // The new entry is linked to the image through its key, so the image now holds the
                // stitch density derived from its pixel size.
                backgroundImageViewModel.StitchDensityKey = item.Key;
            }

            // Returns two step paths along the border as direction lists, plus the pixel where the
            // border starts; that start pixel is later used for the image offset.
            GetSingleStepVectorsFromBitmap(
                writeable,
                out List<IFabricPieceBusinessBase.Direction> vBorder,
                out Position<int> borderStartVertexPt,
                out List<IFabricPieceBusinessBase.Direction> hBorderBottom,
                null);
            List<Point> initV = GetInitialEndPointList(vBorder, default); // the traces start at (0, 0), the start vertex is added below
            List<Point> initH = GetInitialEndPointList(hBorderBottom, default);
            // Both paths are first reduced with tolerance 2 and kept if they hold fewer than 320
            // points together.
            List<Point>
                listV =
                    DouglasPeuckerReduction(
                        initV,
                        2 /*Rather small value for better detection of important points*/);
            List<Point>
                listH =
                    DouglasPeuckerReduction(
                        initH,
                        2 /*Rather small value for better detection of important points*/);
            // Otherwise the tolerance rises by 1 from 3 and both paths are reduced again from the
            // unreduced lists. The count is checked before each new reduction, so a result with
            // 400 points at 2 and 300 at 3 stops with the tolerance-3 lists. After tolerance 99
            // the loop ends without a further check.
            for (int epsilon = 3;
                 epsilon < 100;
                 epsilon += 1)
            {
                if (listV.Count + listH.Count < 320)
                {
                    break;
                }

                listV = DouglasPeuckerReduction(initV, epsilon);
                listH = DouglasPeuckerReduction(initH, epsilon);
            }

            var table = shapeCollectionViewModel.GradingDataViewModel.TableStitchDensityViewModel;
            // Picks the pattern density for the piece in this order: the image's own entry, an
            // entry whose Needles and Rows both equal StitchDensityTo exactly, an unreferenced
            // entry with key 1 overwritten with those values, or a new entry.
            var stitchDensityPattern = backgroundImageViewModel.StitchDensityItemViewModel;
            if (stitchDensityPattern == null)
            {
                stitchDensityPattern =
                    table.Items.FirstOrDefault(sd => sd.Needles.Equals(patternStitchDensity) &&
                                                     sd.Rows.Equals(patternStitchDensity));
                if (stitchDensityPattern == null)
                {
                    // Only an entry that nothing references yet is reused and overwritten, so
                    // pieces already using key 1 keep their values.
                    stitchDensityPattern = table.Items.FirstOrDefault(itm => itm.Key.Key == 1 && !itm.IsReferenced);
                    if (stitchDensityPattern != null)
                    {
                        stitchDensityPattern.Needles = patternStitchDensity;
                        stitchDensityPattern.Rows = patternStitchDensity;
                        stitchDensityPattern.Description = TranslationManager
                            .Translation["VectorizeStitchDensityDescription"].ToString();
                    }
                }

                if (stitchDensityPattern == null)
                {
                    // The new entry takes the next free main key and the translated description,
                    // the same as the reused key 1 entry.
                    var item = table.CreateItem();
                    item.Key = table.DataTable.GetNextFreeMainKey();
                    item.Needles = patternStitchDensity;
                    item.Rows = patternStitchDensity;
                    item.Description = TranslationManager.Translation["VectorizeStitchDensityDescription"]
                        .ToString();
                    stitchDensityPattern = table.AddItem(item);
                }
            }

            // Scale from pattern stitches to grading stitches: StitchDensityTo 10 and Needles 5
            // give 2, so a traced X of 30 becomes 60.
            double factorNeedleLeft =
                shapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.StitchDensityTo /
                stitchDensityPattern.Needles;
            double factorRowBottom =
                shapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.StitchDensityTo /
                stitchDensityPattern.Rows;
            var
                steppingHeights1 = new List<Tuple<Position<double>, SteppingHeight>>();
            YStepsInLine
                yStepsInLine = YStepsInLine.Undefined;
            // Walks every unreduced point of the first path and stops at each kept vertex.
            // reducedIndex1 starts at 1 because the reduced list is expected to begin with the
            // same point as the unreduced list. Each kept vertex is stored scaled, together with
            // the parity of the row changes seen since the previous vertex.
            int reducedIndex1 = 1;
            Point referencePoint1 = listV[0];
            for (int i = 1; i < initV.Count; i++)
            {
                Point point = initV[i];
                // Exact Point equality works here because the reduced list holds points taken from
                // the unreduced list.
                if (point == listV[reducedIndex1])
                {
                    SteppingHeight step;
                    switch (yStepsInLine)
                    {
                        case YStepsInLine.OnEvenNumberedRows:
                            step = SteppingHeight.OnEvenNumberedRows;
                            break;
                        case YStepsInLine.OnOddNumberedRows:
                            step = SteppingHeight.OnOddNumberedRows;
                            break;
                        default:
                            step = SteppingHeight.Arbitrary;
                            break;
                    }

                    steppingHeights1.Add(new Tuple<Position<double>, SteppingHeight>(
                        new Position<double>(
                            point.X * factorNeedleLeft,
                            point.Y * factorRowBottom),
                        step));

                    // Parity tracking restarts for each segment. The last vertex ends the walk, so
                    // any unreduced points after it are not examined.
                    yStepsInLine = YStepsInLine.Undefined;
                    reducedIndex1++;
                    if (reducedIndex1 == listV.Count)
                    {
                        break;
                    }

                    // Y changes are compared with the reference point. For the first segment that
                    // is the path's start point; after that it is the vertex that ends the segment
                    // being walked.
                    referencePoint1 = listV[reducedIndex1];
                }
                else if (yStepsInLine != YStepsInLine.OnEvenAndOddNumberedRows)
                {
                    // Parity is read from the truncated Y of each point whose Y differs from the
                    // reference. Even values alone give OnEvenNumberedRows and odd values alone
                    // give OnOddNumberedRows. Both kinds, or none, end up as Arbitrary; for
                    // example, Y values 4 and 6 followed by 7 turn the state into
                    // OnEvenAndOddNumberedRows. Once that mixed state is reached, the remaining
                    // points of the segment are skipped.
                    if (point.Y.Equals(referencePoint1.Y) == false)
                    {
                        if (((int)point.Y) % 2 == 0)
                        {
                            if (yStepsInLine == YStepsInLine.OnOddNumberedRows)
                            {
                                yStepsInLine = YStepsInLine.OnEvenAndOddNumberedRows;
                            }
                            else if (yStepsInLine == YStepsInLine.Undefined)
                            {
                                yStepsInLine = YStepsInLine.OnEvenNumberedRows;
                            }
                        }
                        else if (yStepsInLine == YStepsInLine.OnEvenNumberedRows)
                        {
                            yStepsInLine = YStepsInLine.OnEvenAndOddNumberedRows;
                        }
                        else if (yStepsInLine == YStepsInLine.Undefined)
                        {
                            yStepsInLine = YStepsInLine.OnOddNumberedRows;
                        }
                    }
                }
            }

            // Same vertex walk and parity tagging as above, run on the second path's points.
            var
                steppingHeights2 = new List<Tuple<Position<double>, SteppingHeight>>();
            var
                yStepsInLine2 = YStepsInLine.Undefined;
            int reducedIndex2 = 1;
            Point referencePoint2 = listH[0];
            for (int i = 1; i < initH.Count; i++)
            {
                Point point = initH[i];
                if (point == listH[reducedIndex2])
                {
                    SteppingHeight step;
                    switch (yStepsInLine2)
                    {
                        case YStepsInLine.OnEvenNumberedRows:
                            step = SteppingHeight.OnEvenNumberedRows;
                            break;
                        case YStepsInLine.OnOddNumberedRows:
                            step = SteppingHeight.OnOddNumberedRows;
                            break;
                        default:
                            step = SteppingHeight.Arbitrary;
                            break;
                    }

                    steppingHeights2.Add(new Tuple<Position<double>, SteppingHeight>(
                        new Position<double>(
                            point.X * factorNeedleLeft,
                            point.Y * factorRowBottom),
                        step));

                    yStepsInLine2 = YStepsInLine.Undefined;
                    reducedIndex2++;
                    if (reducedIndex2 == listH.Count)
                    {
                        break;
                    }

                    referencePoint2 = listH[reducedIndex2];
                }
                else if (yStepsInLine2 != YStepsInLine.OnEvenAndOddNumberedRows)
                {
                    if (point.Y.Equals(referencePoint2.Y) == false)
                    {
                        if (((int)point.Y) % 2 == 0)
                        {
                            if (yStepsInLine2 == YStepsInLine.OnOddNumberedRows)
                            {
                                yStepsInLine2 = YStepsInLine.OnEvenAndOddNumberedRows;
                            }
                            else if (yStepsInLine2 == YStepsInLine.Undefined)
                            {
                                yStepsInLine2 = YStepsInLine.OnEvenNumberedRows;
                            }
                        }
                        else if (yStepsInLine2 == YStepsInLine.OnEvenNumberedRows)
                        {
                            yStepsInLine2 = YStepsInLine.OnEvenAndOddNumberedRows;
                        }
                        else if (yStepsInLine2 == YStepsInLine.Undefined)
                        {
                            yStepsInLine2 = YStepsInLine.OnOddNumberedRows;
                        }
                    }
                }
            }

            // Suppresses calculation and rasterizing while the table records and shape are built.
            Shaping.IgnoreUpdate =
                Ignore.CalculationAndRasterize;
            ITableRefFabricPiece fabricPieceTable =
                shapeCollectionViewModel.GradingDataViewModel.TableFabricPieceViewModel.DataTable;
            var newFabricPiece = fabricPieceTable.CreateItem();
            // The record gets the next free main key; its name is made unique against the
            // translated names of all existing fabric pieces.
            newFabricPiece.Key = fabricPieceTable.GetNextFreeMainKey();
            var stringBuilder = new StringBuilder(string.Empty);
            stringBuilder.Append(title);
            string suffix = string.Empty;
            // Suffixes "_1", "_2" and so on are tried until a free name turns up. With "Front" and
            // "Front_1" taken, the result is "Front_2". If every suffix up to 65534 is taken, the
            // loop ends and the name stays the plain title.
            for (ushort index = 1; index < 65535; index++)
            {
                if (fabricPieceTable.Any(fp => TranslationManager.GetTextByGID(fp.Name) == stringBuilder?.ToString() + suffix))
                {
                    suffix = "_" + index;
                }
                else
                {
                    stringBuilder.Append(suffix);
                    break;
                }
            }

            newFabricPiece.Name = stringBuilder.ToString();
            newFabricPiece.ShapeKind = SingleShapeKind.BodyShape;
            newFabricPiece.StitchDensityPatternKey = stitchDensityPattern.Key;
            newFabricPiece.StitchDensityStartKey = stitchDensityPattern.Key;
            // A pattern color key of 1 is set only when the default needle action gives a
            // non-empty fill.
            newFabricPiece.FillKnittingElementOrNeedleAction =
                new UnionKeKeyOrId(ConstantId.DefaultNeedleActionId);
            if (!newFabricPiece.FillKnittingElementOrNeedleAction.IsEmpty)
            {
                newFabricPiece.PatternColorKey =
                    new Key16(1);
            }

            fabricPieceTable.Add(newFabricPiece);
            // The view model for the new record is looked up by key, and all later steps work on
            // it rather than on the raw record.
            var fabricPiece = shapeCollectionViewModel
                .GradingDataViewModel.TableFabricPieceViewModel.Items.FirstOrDefault(fp =>
                    fp.Key.Key == newFabricPiece.Key.Key);
            // IgnoreUpdate must be reset on this exit too, or updates would stay suppressed after
            // the early return.
            if (fabricPiece == null)
            {
                Shaping.IgnoreUpdate = Ignore.None;
                return null;
            }

            var tableGradingPoint = fabricPiece.ShapeCollectionViewModel.GradingDataViewModel
                .TableGradingPointViewModel.DataTable;
            var newGradingPoint = tableGradingPoint.CreateItem();
            // Grading point keys count down from 65535 by fabric piece key, so piece 3 gets
            // grading point 65532.
            newGradingPoint.Key = new Key16((ushort)(65535 - fabricPiece.Key.Key));
            newGradingPoint.FabricPieceKey = fabricPiece.Key;
            // newGradingPoint.OriginKind = OriginKind.Origin; (other version: OriginKind holds no such value)
            newGradingPoint.ShapeTypeControlId = System.Guid.Empty;
            tableGradingPoint.Add(newGradingPoint);
            // The shape is built from both tagged vertex lists while updates are still suppressed,
            // and SetSingleShapesValues then applies all single shape values.
            CreateVectorizedBaseShapeElement(fabricPiece, steppingHeights1, steppingHeights2, mirror);
            SetSingleShapesValues(fabricPiece,
                FabricPieceBusinessBase.SingleShapesChanges.Everything);
            Shaping.IgnoreUpdate = Ignore.None;
            // Integer division: a 401-pixel-wide image gives 200, the bottom middle used as
            // anchor.
            int middleInPixel = writeable.PixelWidth / 2;
            // Offset from the image's bottom middle to the traced start pixel, converted from
            // pixels into grading stitches. With middle 200, start X 150, StitchDensityTo 10 and
            // Needles 5, X becomes 50 × 10 / 5 = 100. The Y part is negative when the start pixel
            // lies above the bottom row.
            var offsetSS = new Position<double>(
                (middleInPixel - borderStartVertexPt.X) * patternStitchDensity /
                fabricPiece.StitchDensityPatternViewModel.Needles,
                (borderStartVertexPt.Y - writeable.PixelHeight) * patternStitchDensity /
                fabricPiece.StitchDensityPatternViewModel.Rows);
            // Image position plus the image's bottom middle in grading stitches, used as the view
            // position of every single shape.
            var gradingPositionSS = new Position<double>(
                backgroundImageViewModel.Position.X +
                middleInPixel * patternStitchDensity / fabricPiece.StitchDensityPatternViewModel.Needles,
                backgroundImageViewModel.Position.Y +
                writeable.PixelHeight * patternStitchDensity / fabricPiece.StitchDensityPatternViewModel.Rows);
            // After updates are allowed again, the name is pushed and each single shape is updated
            // for grading.
            Shaping.FabricPieceBusinessBaseInternal.UpdateFabricPieceProperty(fabricPiece,
                TableItemRefFabricPieceProperties.Name);
            foreach (var ss in fabricPiece.GetSingleShapeViewModels())
            {
                Shaping.SingleShapeBusinessBaseInternal.UpdateSingleShapeForGrading(ss, true, true, false, null);
                ss.MetaDataViewModel.GradingViewPosition = gradingPositionSS;
                // Only the single shape of the currently selected shape size is linked to the
                // background image, together with the offset from the image.
                if (ss.ShapeSizeDataViewModel.Equals(shapeCollectionViewModel.GradingDataViewModel
                        .SelectedShapeSizeDataViewModel))
                {
                    backgroundImageViewModel.SingleShapeKey = ss.Key;
                    backgroundImageViewModel.MidBottomOffsetToSingleShapeOriginPoint = offsetSS;
                }
            }

            return fabricPiece;
        }

        /// <summary>
        /// A point is passed on as a zero-size detect area at that point.
        /// </summary>
        public void CreateVectorizedShapeElement(ITableItemBackgroundImageViewModel backGroundImage,
            ITableItemFabricPieceViewModel fabricPiece, Point targetPoint)
        {
            CreateVectorizedShapeElementInternal(backGroundImage, fabricPiece,
                new Rect(targetPoint, new Size(0, 0)));
        }

        /// <summary>
        /// Passes the detect area on unchanged to CreateVectorizedShapeElementInternal.
        /// </summary>
        public void CreateVectorizedShapeElement(ITableItemBackgroundImageViewModel backGroundImage,
            ITableItemFabricPieceViewModel fabricPiece, Rect detectArea)
        {
            CreateVectorizedShapeElementInternal(backGroundImage, fabricPiece, detectArea);
        }
    }
}
