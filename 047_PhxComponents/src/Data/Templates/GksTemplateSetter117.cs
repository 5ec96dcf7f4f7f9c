/*
 * Fills a shape collection with a fixed template for two fabric pieces, 51 and 52, in one pass. It
 * selects a shape size, adds dimensioning entries and grading points for both pieces, and then
 * gives each piece's single shape two shape lines. Keys tie the sections together: the concrete
 * dimensioning segments and the shape lines name grading points 1321/1322 and 2321/2322, which the
 * grading-point section defines as mirror pairs. Table items are created with CreateItem, filled
 * in, and only then stored with AddOrSet. Only the shape section reads existing data: it reuses a
 * matching shape size and single shape when present and otherwise creates them.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Phx.Components.Data.Templates
{
    /// <summary>
    /// GKS-Strickschrift
    /// </summary>
    [Guid("b9596960-6b6b-4e4b-9a2a-27df22121ebd")]
    public sealed class GksTemplateSetter117 : IGksTemplateSetter
    {
        /// <summary>
        /// Runs the dimensioning, grading-point and shape steps in that order on the passed
        /// collection. The first two write without checking what is already there, while the shape
        /// step branches on what the collection already holds for each fabric piece. Calling it on
        /// a collection that already has these pieces therefore extends their base elements instead
        /// of building new shapes.
        /// </summary>
        public void SetTemplateData(IShapeCollection shapeData)
        {
            #region ShapeSizeData

            // select shapeSize
            shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

            #endregion ShapeSizeData

            #region Dimensioning

            // Two horizontal dimensioning items follow, one per fabric piece (item keys 5051 and
            // 5052). Both use measurement key 5000 and the same shape type control id as the
            // grading points below.
            var tableDimensioning = shapeData.Grading.TableDimensioning;
            var dimensioningItem = tableDimensioning.CreateItem();
            dimensioningItem.IsHorizontal = true;
            dimensioningItem.FabricPieceKey = Key16.Parse("51");
            dimensioningItem.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            dimensioningItem.Key = Key16.Parse("5051");
            dimensioningItem.MeasurementKey = Key16.Parse("5000");

            // The size-specific entry is created from the item but only becomes part of it through
            // AddSizeSpecificDimensioningData; for piece 51 it carries no correction values.
            var dimensioningSize = dimensioningItem.CreateSizeSpecificDimensioningData();
            dimensioningSize.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioningItem.AddSizeSpecificDimensioningData(dimensioningSize);

            // Each concrete entry spans a start and an end grading point. The first pair, 1321 to
            // 1322, is the mirror pair defined in the grading-point section and also anchors the
            // shape lines of piece 51.
            var concreteDims = dimensioningItem.CreateConcreteDimensioningData();
            concreteDims.StartGradingPointKey = Key16.Parse("1321");
            concreteDims.EndGradingPointKey = Key16.Parse("1322");
            concreteDims.Factor = 1;
            concreteDims.Offset = 0;

            dimensioningItem.AddConcreteDimensioningData(concreteDims);

            // The variable is reassigned to a fresh entry from CreateConcreteDimensioningData, so
            // the entry already added is left as it was; this segment differs from the other two
            // only in its offset of -4.
            concreteDims = dimensioningItem.CreateConcreteDimensioningData();
            concreteDims.StartGradingPointKey = Key16.Parse("1301");
            concreteDims.EndGradingPointKey = Key16.Parse("1302");
            concreteDims.Factor = 1;
            concreteDims.Offset = -4;

            dimensioningItem.AddConcreteDimensioningData(concreteDims);

            concreteDims = dimensioningItem.CreateConcreteDimensioningData();
            concreteDims.StartGradingPointKey = Key16.Parse("1303");
            concreteDims.EndGradingPointKey = Key16.Parse("1304");
            concreteDims.Factor = 1;
            concreteDims.Offset = 0;

            dimensioningItem.AddConcreteDimensioningData(concreteDims);

            // The item is stored only after its size-specific entry and all three concrete entries
            // have been attached.
            tableDimensioning.AddOrSet(dimensioningItem);

            // A new item object for piece 52 replaces the reference, so the stored 5051 item is
            // not changed by the settings that follow.
            dimensioningItem = tableDimensioning.CreateItem();
            dimensioningItem.IsHorizontal = true;
            dimensioningItem.FabricPieceKey = Key16.Parse("52");
            dimensioningItem.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            dimensioningItem.Key = Key16.Parse("5052");
            dimensioningItem.MeasurementKey = Key16.Parse("5000");

            dimensioningSize = dimensioningItem.CreateSizeSpecificDimensioningData();
            dimensioningSize.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // Unlike piece 51, piece 52 carries a correction, given both in centimetres (1.5) and
            // in stitches (9).
            dimensioningSize.CorrectionInCm = 1.5;
            dimensioningSize.CorrectionInStitches = 9;
            dimensioningItem.AddSizeSpecificDimensioningData(dimensioningSize);

            // Same three-segment layout as piece 51, with the grading point keys moved from the
            // 13xx to the 23xx range: 2321/2322, then 2301/2302 with offset -4, then 2303/2304.
            concreteDims = dimensioningItem.CreateConcreteDimensioningData();
            concreteDims.StartGradingPointKey = Key16.Parse("2321");
            concreteDims.EndGradingPointKey = Key16.Parse("2322");
            concreteDims.Factor = 1;
            concreteDims.Offset = 0;
            dimensioningItem.AddConcreteDimensioningData(concreteDims);

            concreteDims = dimensioningItem.CreateConcreteDimensioningData();
            concreteDims.StartGradingPointKey = Key16.Parse("2301");
            concreteDims.EndGradingPointKey = Key16.Parse("2302");
            concreteDims.Factor = 1;
            concreteDims.Offset = -4;

            dimensioningItem.AddConcreteDimensioningData(concreteDims);

            concreteDims = dimensioningItem.CreateConcreteDimensioningData();
            concreteDims.StartGradingPointKey = Key16.Parse("2303");
            concreteDims.EndGradingPointKey = Key16.Parse("2304");
            concreteDims.Factor = 1;
            concreteDims.Offset = 0;
            dimensioningItem.AddConcreteDimensioningData(concreteDims);

            tableDimensioning.AddOrSet(dimensioningItem);

            #endregion Dimensioning

            #region Graduation points

            // Four grading points form two mirror pairs on the vertical axis: 1321 with 1322 on
            // piece 51, and 2321 with 2322 on piece 52. Each point names its partner in
            // KindMirrorGradingPointMirrored, so the relation is written in both directions.
            var tableGradingPoint = shapeData.Grading.TableGradingPoint;
            var gradiationPoint = tableGradingPoint.CreateItem();
            gradiationPoint.FabricPieceKey = Key16.Parse("51");
            // The dependency is created from the point, configured, and only then attached with
            // AddDependency. The point's own Key is set afterwards, still before AddOrSet stores
            // it.
            var dependency = gradiationPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency.KindMirrorGradingPointMirrored = Key16.Parse("1322");
            gradiationPoint.AddDependency(dependency);
            gradiationPoint.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            gradiationPoint.Key = Key16.Parse("1321");
            tableGradingPoint.AddOrSet(gradiationPoint);

            gradiationPoint = tableGradingPoint.CreateItem();
            gradiationPoint.FabricPieceKey = Key16.Parse("51");
            dependency = gradiationPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency.KindMirrorGradingPointMirrored = Key16.Parse("1321");
            gradiationPoint.AddDependency(dependency);
            gradiationPoint.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            gradiationPoint.Key = Key16.Parse("1322");
            tableGradingPoint.AddOrSet(gradiationPoint);

            gradiationPoint = tableGradingPoint.CreateItem();
            gradiationPoint.FabricPieceKey = Key16.Parse("52");
            dependency = gradiationPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency.KindMirrorGradingPointMirrored = Key16.Parse("2322");
            gradiationPoint.AddDependency(dependency);
            gradiationPoint.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            gradiationPoint.Key = Key16.Parse("2321");
            tableGradingPoint.AddOrSet(gradiationPoint);

            gradiationPoint = tableGradingPoint.CreateItem();
            gradiationPoint.FabricPieceKey = Key16.Parse("52");
            dependency = gradiationPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency.KindMirrorGradingPointMirrored = Key16.Parse("2321");
            gradiationPoint.AddDependency(dependency);
            gradiationPoint.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            gradiationPoint.Key = Key16.Parse("2322");
            tableGradingPoint.AddOrSet(gradiationPoint);

            #endregion Graduation points

            #region Shape

            // Looks the shape size up by the GUID selected at the start. FirstOrDefault yields
            // null when no size matches, and that case leads to creating the size.
            var shapeSize = shapeData.ShapeSizes.FirstOrDefault(size => size.Id == Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));
            if (shapeSize is null)
            {
                // A missing size is created under the name "M", marked as base and given the
                // expected GUID, so it matches the grading selection made above.
                shapeSize = shapeData.CreateShapeSize("M");
                shapeSize.IsBase = true;
                shapeSize.Id = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            }

            // For piece 51, a shape is built from scratch when this size has none with that fabric
            // piece key; otherwise the existing shape gets the two lines merged into its base
            // element.
            if (!shapeSize.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 51))
            {
                // The new single shape is created against the shape size and needs
                // CreateBaseShapeElement before its BaseShapeElement is read below.
                var singleShape = shapeData.CreateNewSingleShape(shapeSize);
                singleShape.CreateBaseShapeElement();
                singleShape.SetDimension(150, 187);
                singleShape.ShapeInputType = ShapeInputType.Grading;
                singleShape.FabricPieceKey = Key16.Parse("51");
                var ee = singleShape.BaseShapeElement;
                ee.GeometryMirrorType = MirrorKind.NotMirrored;
                // The base element lists its lines by key, in the order 32100 then 32200; each key
                // matches the Key of an entry added to the shape's own line table below.
                ee.AddShapeLineKey(new Key16(32100));
                ee.AddShapeLineKey(new Key16(32200));
                var tsl = singleShape.TableShapeLine;
                // Both lines have no horizontal extent and a vertical size and stepping of 102
                // stitches, with the size also given as 34 cm; these values work out to 102 / 34 =
                // 3 stitches per centimetre.
                var linie = tsl.CreateItem();
                linie.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                linie.LineSteppingXInStitches = 0;
                linie.LineSteppingYInStitches = 102;
                linie.LineSizeXInStitches = 0;
                linie.LineSizeYInStitches = 102;
                linie.LineSizeXInCm = 0;
                linie.LineSizeYInCm = 34;
                linie.SteppingFactorHandKnitting = 0;
                linie.IsDynamicLineFunction = true;
                linie.GradingPointKey = Key16.Parse("1321");
                linie.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                linie.Key = Key16.Parse("32100");
                linie.ItemColor = new DataColor("#ff4040e0");
                tsl.AddOrSet(linie);

                linie = tsl.CreateItem();
                linie.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                // Only the second line sets a line location (RightHalf); the first keeps whatever
                // default a new item has.
                linie.LineLocationForMainLine = LineLocation.RightHalf;
                linie.LineSteppingXInStitches = 0;
                linie.LineSteppingYInStitches = 102;
                linie.LineSizeXInStitches = 0;
                linie.LineSizeYInStitches = 102;
                linie.LineSizeXInCm = 0;
                linie.LineSizeYInCm = 34;
                linie.SteppingFactorHandKnitting = 0;
                linie.IsDynamicLineFunction = true;
                linie.GradingPointKey = Key16.Parse("1322");
                linie.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                linie.Key = Key16.Parse("32200");
                linie.ItemColor = new DataColor("#ff408080");
                tsl.AddOrSet(linie);
            }
            else
            {
                // Cannot be null here, because the Any check above found a shape with fabric piece
                // key 51 on this same size.
                var singleShape = shapeSize.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 51);
                var ee = singleShape.BaseShapeElement;
                // Picks the first existing line key that is a multiple of 200. For example, 32200
                // qualifies (32200 % 200 = 0) but 32100 does not (remainder 100). The new key
                // 32100 is inserted relative to that key, and 32200 is appended at the end.
                var lastKey = ee.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
                ee.InsertShapeLineKey(new Key16(32100), lastKey, false);
                ee.AddShapeLineKey(new Key16(32200));
                var tsl = singleShape.TableShapeLine;
                // These line definitions are identical to the ones built for a new shape of piece
                // 51.
                var linie = tsl.CreateItem();
                linie.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                linie.LineSteppingXInStitches = 0;
                linie.LineSteppingYInStitches = 102;
                linie.LineSizeXInStitches = 0;
                linie.LineSizeYInStitches = 102;
                linie.LineSizeXInCm = 0;
                linie.LineSizeYInCm = 34;
                linie.SteppingFactorHandKnitting = 0;
                linie.IsDynamicLineFunction = true;
                linie.GradingPointKey = Key16.Parse("1321");
                linie.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                linie.Key = Key16.Parse("32100");
                linie.ItemColor = new DataColor("#ff4040e0");
                tsl.AddOrSet(linie);

                linie = tsl.CreateItem();
                linie.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                linie.LineLocationForMainLine = LineLocation.RightHalf;
                linie.LineSteppingXInStitches = 0;
                linie.LineSteppingYInStitches = 102;
                linie.LineSizeXInStitches = 0;
                linie.LineSizeYInStitches = 102;
                linie.LineSizeXInCm = 0;
                linie.LineSizeYInCm = 34;
                linie.SteppingFactorHandKnitting = 0;
                linie.IsDynamicLineFunction = true;
                linie.GradingPointKey = Key16.Parse("1322");
                linie.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                linie.Key = Key16.Parse("32200");
                linie.ItemColor = new DataColor("#ff408080");
                tsl.AddOrSet(linie);
            }

            // Piece 52 repeats the piece 51 logic with the same line keys 32100 and 32200, reused
            // here because each single shape has its own TableShapeLine. The lines are anchored to
            // grading points 2321 and 2322 instead.
            if (!shapeSize.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 52))
            {
                var singleShape = shapeData.CreateNewSingleShape(shapeSize);
                singleShape.CreateBaseShapeElement();
                singleShape.SetDimension(150, 187);
                singleShape.ShapeInputType = ShapeInputType.Grading;
                singleShape.FabricPieceKey = Key16.Parse("52");
                var ee = singleShape.BaseShapeElement;
                ee.GeometryMirrorType = MirrorKind.NotMirrored;
                ee.AddShapeLineKey(new Key16(32100));
                ee.AddShapeLineKey(new Key16(32200));
                var tsl = singleShape.TableShapeLine;
                var linie = tsl.CreateItem();
                linie.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                linie.LineSteppingXInStitches = 0;
                linie.LineSteppingYInStitches = 102;
                linie.LineSizeXInStitches = 0;
                linie.LineSizeYInStitches = 102;
                linie.LineSizeXInCm = 0;
                linie.LineSizeYInCm = 34;
                linie.SteppingFactorHandKnitting = 0;
                linie.IsDynamicLineFunction = true;
                // Grading point 2321 here and 2322 on the second line are the piece 52 mirror
                // pair.
                linie.GradingPointKey = Key16.Parse("2321");
                linie.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                linie.Key = Key16.Parse("32100");
                linie.ItemColor = new DataColor("#ff4040e0");
                tsl.AddOrSet(linie);

                linie = tsl.CreateItem();
                linie.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                linie.LineLocationForMainLine = LineLocation.RightHalf;
                linie.LineSteppingXInStitches = 0;
                linie.LineSteppingYInStitches = 102;
                linie.LineSizeXInStitches = 0;
                linie.LineSizeYInStitches = 102;
                linie.LineSizeXInCm = 0;
                linie.LineSizeYInCm = 34;
                linie.SteppingFactorHandKnitting = 0;
                linie.IsDynamicLineFunction = true;
                linie.GradingPointKey = Key16.Parse("2322");
                linie.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                linie.Key = Key16.Parse("32200");
                linie.ItemColor = new DataColor("#ff408080");
                tsl.AddOrSet(linie);
            }
            else
            {
                // Non-null for the same reason as for piece 51: the Any check confirmed a shape
                // with fabric piece key 52 on this size.
                var singleShape = shapeSize.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 52);
                var ee = singleShape.BaseShapeElement;
                // Same multiple-of-200 lookup as for piece 51, so 32100 lands relative to the
                // first such key already in this shape.
                var lastKey = ee.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
                ee.InsertShapeLineKey(new Key16(32100), lastKey, false);
                ee.AddShapeLineKey(new Key16(32200));
                var tsl = singleShape.TableShapeLine;
                // These line values match the new-shape branch for piece 52 exactly, so both
                // branches yield the same two line definitions.
                var linie = tsl.CreateItem();
                linie.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                linie.LineSteppingXInStitches = 0;
                linie.LineSteppingYInStitches = 102;
                linie.LineSizeXInStitches = 0;
                linie.LineSizeYInStitches = 102;
                linie.LineSizeXInCm = 0;
                linie.LineSizeYInCm = 34;
                linie.SteppingFactorHandKnitting = 0;
                linie.IsDynamicLineFunction = true;
                linie.GradingPointKey = Key16.Parse("2321");
                linie.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                linie.Key = Key16.Parse("32100");
                linie.ItemColor = new DataColor("#ff4040e0");
                tsl.AddOrSet(linie);

                linie = tsl.CreateItem();
                linie.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                linie.LineLocationForMainLine = LineLocation.RightHalf;
                linie.LineSteppingXInStitches = 0;
                linie.LineSteppingYInStitches = 102;
                linie.LineSizeXInStitches = 0;
                linie.LineSizeYInStitches = 102;
                linie.LineSizeXInCm = 0;
                linie.LineSizeYInCm = 34;
                linie.SteppingFactorHandKnitting = 0;
                linie.IsDynamicLineFunction = true;
                linie.GradingPointKey = Key16.Parse("2322");
                linie.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                linie.Key = Key16.Parse("32200");
                linie.ItemColor = new DataColor("#ff408080");
                tsl.AddOrSet(linie);
            }

            #endregion Shape
        }
    }
}
