/*
 * Fills a shape collection with a fixed grading template for two fabric pieces, keyed 51 and 52,
 * in one base size. It first selects the base size id. It then writes one horizontal dimensioning
 * entry per piece, each holding three concrete grading-point spans, and four grading points that
 * mirror each other in pairs on the vertical axis. Finally it finds or creates the size and, for
 * each piece, either builds a new single shape with two shape lines or adds those two lines to the
 * shape that already exists. The GUID and the grading-point and line keys are repeated across the
 * tables and must be kept in step when edited.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

using Phx.Components.Data.Templates;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.Templates
{
    /// <summary>
    /// The GuidAttribute gives the class a fixed identifier, so changing this value changes the
    /// identity the type exposes.
    /// </summary>
    [Guid("b9596960-6b6b-4e4b-9a2a-27df22121ebd")]
    public sealed class GksTemplateSetter82 : IGksTemplateSetter
    {
        #region IGksTemplateSetter Members
        /// <summary>
        /// Works only by mutating shapeData in place, in three stages: dimensioning, grading
        /// points, then sizes and shapes. A null argument fails at the first line. Calling it again
        /// on the same collection finds the size and both pieces already present, so it takes the
        /// else branches and inserts the line keys into the existing shape elements again.
        /// </summary>
        public void SetTemplateData(IShapeCollection shapeData)
        {
            // This GUID is repeated in the size-specific data and in the size lookup and creation
            // below; all of them must match for the selected size to be the one the shapes end up
            // in.
            shapeData.Grading.SelectedShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

            #region IGradingConcreteDimensioningData
            #region ITableItemRefDimensioning
            // Items built by CreateItem are filled in completely and only then handed to AddOrSet,
            // so every sub-entry is attached before the item enters the table.
            var dimTable = shapeData.Grading.TableDimensioning;
            var dimItem = dimTable.CreateItem();
            dimItem.IsHorizontal = true;
            // Piece key 51 binds this entry to the grading points 1321/1322 and the single shape
            // built for piece 51 further down.
            dimItem.FabricPieceKey = Key16.Parse("51");
            dimItem.ShapeTypeControlId = new Guid("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            // The two dimensioning items use different keys, 5051 and 5052, but share measurement
            // key 5000.
            dimItem.Key = Key16.Parse("5051");
            dimItem.MeasurementKey = Key16.Parse("5000");
            #region SizeSpecificDimensioningData
            // The size-specific entry for the base size carries no correction here, whereas the
            // piece 52 entry sets one.
            var dim_CD = dimItem.CreateSizeSpecificDimensioningData();
            dim_CD.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimItem.AddSizeSpecificDimensioningData(dim_CD);
            #endregion

            #region ConcreteDimensioning_CD
            var dimConcreteItem_CD = dimItem.CreateConcreteDimensioningData();
            // This span runs between grading points 1321 and 1322, which are defined below as
            // mirrors of each other.
            dimConcreteItem_CD.StartGradingPointKey = Key16.Parse("1321");
            dimConcreteItem_CD.EndGradingPointKey = Key16.Parse("1322");
            dimConcreteItem_CD.Factor = 1;
            dimConcreteItem_CD.Offset = 0;
            dimItem.AddConcreteDimensioningData(dimConcreteItem_CD);
            #endregion

            #region ConcreteDimensioning_Halfwidth
            var dimConcreteItem_Halfwidth = dimItem.CreateConcreteDimensioningData();
            dimConcreteItem_Halfwidth.StartGradingPointKey = Key16.Parse("1301");
            dimConcreteItem_Halfwidth.EndGradingPointKey = Key16.Parse("1302");
            dimConcreteItem_Halfwidth.Factor = 1;
            // The half-width span is the only one with a nonzero offset, -4. All spans use factor
            // 1.
            dimConcreteItem_Halfwidth.Offset = -4;
            dimItem.AddConcreteDimensioningData(dimConcreteItem_Halfwidth);
            #endregion

            #region ConcreteDimensioning_Seam

            var dimConcreteItem_Seam = dimItem.CreateConcreteDimensioningData();
            dimConcreteItem_Seam.StartGradingPointKey = Key16.Parse("1303");
            dimConcreteItem_Seam.EndGradingPointKey = Key16.Parse("1304");
            dimConcreteItem_Seam.Factor = 1;
            dimConcreteItem_Seam.Offset = 0;
            dimItem.AddConcreteDimensioningData(dimConcreteItem_Seam);
            #endregion
            // The first entry is stored here. Reassigning dimItem afterwards does not touch the
            // stored item.
            dimTable.AddOrSet(dimItem);

            // The second entry repeats the first for piece 52, with grading-point keys whose
            // leading digit is 2 instead of 1.
            dimItem = dimTable.CreateItem();
            dimItem.IsHorizontal = true;
            dimItem.FabricPieceKey = Key16.Parse("52");
            dimItem.ShapeTypeControlId = new Guid("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            dimItem.Key = Key16.Parse("5052");
            dimItem.MeasurementKey = Key16.Parse("5000");
            #region SizeSpecificDimensioningData
            var dim_CD2 = dimItem.CreateSizeSpecificDimensioningData();
            dim_CD2.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // Only this size-specific entry carries a correction, of 1.5 cm and 9 stitches.
            dim_CD2.CorrectionInCm = 1.5;
            dim_CD2.CorrectionInStitches = 9;
            dimItem.AddSizeSpecificDimensioningData(dim_CD2);
            #endregion

            #region ConcreteDimensioning_CD
            var dimConcreteItem_CD2 = dimItem.CreateConcreteDimensioningData();
            // This is the piece 52 counterpart of the 1321 to 1322 span, using the mirrored pair
            // 2321 and 2322.
            dimConcreteItem_CD2.StartGradingPointKey = Key16.Parse("2321");
            dimConcreteItem_CD2.EndGradingPointKey = Key16.Parse("2322");
            dimConcreteItem_CD2.Factor = 1;
            dimConcreteItem_CD2.Offset = 0;
            dimItem.AddConcreteDimensioningData(dimConcreteItem_CD2);
            #endregion

            #region ConcreteDimensioning_Halfwidth
            var dimConcreteItem_Halfwidth2 = dimItem.CreateConcreteDimensioningData();
            dimConcreteItem_Halfwidth2.StartGradingPointKey = Key16.Parse("2301");
            dimConcreteItem_Halfwidth2.EndGradingPointKey = Key16.Parse("2302");
            dimConcreteItem_Halfwidth2.Factor = 1;
            dimConcreteItem_Halfwidth2.Offset = -4;
            dimItem.AddConcreteDimensioningData(dimConcreteItem_Halfwidth2);
            #endregion

            #region ConcreteDimensioning_Seam

            var dimConcreteItem_Seam2 = dimItem.CreateConcreteDimensioningData();
            dimConcreteItem_Seam2.StartGradingPointKey = Key16.Parse("2303");
            dimConcreteItem_Seam2.EndGradingPointKey = Key16.Parse("2304");
            dimConcreteItem_Seam2.Factor = 1;
            dimConcreteItem_Seam2.Offset = 0;
            dimItem.AddConcreteDimensioningData(dimConcreteItem_Seam2);
            #endregion
            // The second dimensioning entry is complete once all three spans are attached.
            dimTable.AddOrSet(dimItem);
            #endregion
            #endregion

            #region Grading Points
            // Each grading point gets one Mirror dependency that names its partner, so 1321 pairs
            // with 1322 and 2321 pairs with 2322, each in both directions.
            var gpTable = shapeData.Grading.TableGradingPoint;
            var gp = gpTable.CreateItem();
            gp.FabricPieceKey = Key16.Parse("51");
            // The dependency comes from the point itself and is configured before AddDependency
            // attaches it.
            var gpDep = gp.CreateDependency(GradingPointDependendyKind.Mirror);
            gpDep.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gpDep.KindMirrorGradingPointMirrored = Key16.Parse("1322");
            gp.AddDependency(gpDep);
            // This is the same shape-type control GUID used on the dimensioning items.
            gp.ShapeTypeControlId = new Guid("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            gp.Key = Key16.Parse("1321");
            gpTable.AddOrSet(gp);

            // The partner point 1322 mirrors back to 1321, completing the pair for piece 51.
            gp = gpTable.CreateItem();
            gp.FabricPieceKey = Key16.Parse("51");
            gpDep = gp.CreateDependency(GradingPointDependendyKind.Mirror);
            gpDep.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gpDep.KindMirrorGradingPointMirrored = Key16.Parse("1321");
            gp.AddDependency(gpDep);
            gp.ShapeTypeControlId = new Guid("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            gp.Key = Key16.Parse("1322");
            gpTable.AddOrSet(gp);

            // Piece 52 gets the same mirrored pair structure, using keys 2321 and 2322.
            gp = gpTable.CreateItem();
            gp.FabricPieceKey = Key16.Parse("52");
            gpDep = gp.CreateDependency(GradingPointDependendyKind.Mirror);
            gpDep.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gpDep.KindMirrorGradingPointMirrored = Key16.Parse("2322");
            gp.AddDependency(gpDep);
            gp.ShapeTypeControlId = new Guid("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            gp.Key = Key16.Parse("2321");
            gpTable.AddOrSet(gp);

            gp = gpTable.CreateItem();
            gp.FabricPieceKey = Key16.Parse("52");
            gpDep = gp.CreateDependency(GradingPointDependendyKind.Mirror);
            gpDep.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gpDep.KindMirrorGradingPointMirrored = Key16.Parse("2321");
            gp.AddDependency(gpDep);
            gp.ShapeTypeControlId = new Guid("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            gp.Key = Key16.Parse("2322");
            gpTable.AddOrSet(gp);

            #endregion

            // The size is looked up by the same GUID as the selected size id. FirstOrDefault
            // yields null when no size has it, which leads to creation below.
            var size = shapeData.ShapeSizes.FirstOrDefault(size => size.Id == new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));
            if (size == null)
            {
                // A newly created size named "M" is marked as the base size and given the GUID, so
                // a later call finds it by id instead of creating another one.
                size = shapeData.CreateShapeSize("M");
                size.IsBase = true;
                size.Id = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            }

            // The check on the numeric piece key decides whether to build a fresh single shape for
            // piece 51 or add lines to the one already in this size.
            if (!(size.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 51)))
            {
                // The shape is created against the size. CreateBaseShapeElement must run before
                // BaseShapeElement is read a few lines down.
                var singleShape = shapeData.CreateNewSingleShape(size);
                singleShape.CreateBaseShapeElement();
                singleShape.SetDimension(150, 187);
                singleShape.ShapeInputType = ShapeInputType.Grading;
                singleShape.FabricPieceKey = Key16.Parse("51");
                var shapeElement = singleShape.BaseShapeElement;
                shapeElement.GeometryMirrorType = 0;
                // The element lists its lines by key and in order. 32100 and 32200 are the keys
                // given to the two shape-line items below, which it references.
                shapeElement.AddShapeLineKey(new Key16(32100));
                shapeElement.AddShapeLineKey(new Key16(32200));

                #region ITableItemRefShapeLine
                var shapeTable = singleShape.TableShapeLine;
                var item = shapeTable.CreateItem();
                item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                item.LineSteppingXInStitches = 0;
                // The Y size is 102 stitches for 34 cm, which is 3 stitches per cm. Every X value
                // is 0.
                item.LineSteppingYInStitches = 102;
                item.LineSizeXInStitches = 0;
                item.LineSizeYInStitches = 102;
                item.LineSizeXInCm = 0;
                item.LineSizeYInCm = 34;
                item.SteppingFactorHandKnitting = 0;
                item.IsDynamicLineFunction = true;
                // The first line is tied to grading point 1321, and the second to its mirror
                // partner 1322.
                item.GradingPointKey = Key16.Parse("1321");
                item.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                item.Key = Key16.Parse("32100");
                // The two lines differ only in location, grading point, key and color.
                item.ItemColor = new DataColor("#ff4040e0");
                shapeTable.AddOrSet(item);

                item = shapeTable.CreateItem();
                item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                // Only the second line sets a location, RightHalf; the first keeps whatever
                // default CreateItem gives it.
                item.LineLocationForMainLine = LineLocation.RightHalf;
                item.LineSteppingXInStitches = 0;
                item.LineSteppingYInStitches = 102;
                item.LineSizeXInStitches = 0;
                item.LineSizeYInStitches = 102;
                item.LineSizeXInCm = 0;
                item.LineSizeYInCm = 34;
                item.SteppingFactorHandKnitting = 0;
                item.IsDynamicLineFunction = true;
                item.GradingPointKey = Key16.Parse("1322");
                item.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                item.Key = Key16.Parse("32200");
                item.ItemColor = new DataColor("#ff408080");
                shapeTable.AddOrSet(item);
                #endregion
            }
            else
            {
                // Any has already confirmed that a piece 51 shape exists, so this lookup finds
                // that shape and is not null here.
                var sing = size.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 51);
                var shapeElement = sing.BaseShapeElement;
                // This picks the first existing line key whose numeric value is a multiple of 200.
                // For example, 32200 qualifies because 32200 % 200 = 0, while 32100 gives 100. If
                // no key matches, FirstOrDefault returns the default value.
                var idHelper = shapeElement.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
                // 32100 is inserted relative to the key found above rather than appended, while
                // 32200 goes at the end.
                shapeElement.InsertShapeLineKey(new Key16(32100), idHelper, false);
                shapeElement.AddShapeLineKey(new Key16(32200));
                #region ITableItemRefShapeLine
                // The shape lines written into the existing table carry the same values as in the
                // creation branch.
                var shapeTable = sing.TableShapeLine;
                var item = shapeTable.CreateItem();
                item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                item.LineSteppingXInStitches = 0;
                item.LineSteppingYInStitches = 102;
                item.LineSizeXInStitches = 0;
                item.LineSizeYInStitches = 102;
                item.LineSizeXInCm = 0;
                item.LineSizeYInCm = 34;
                item.SteppingFactorHandKnitting = 0;
                item.IsDynamicLineFunction = true;
                item.GradingPointKey = Key16.Parse("1321");
                item.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                item.Key = Key16.Parse("32100");
                item.ItemColor = new DataColor("#ff4040e0");
                shapeTable.AddOrSet(item);

                item = shapeTable.CreateItem();
                item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                item.LineLocationForMainLine = LineLocation.RightHalf;
                item.LineSteppingXInStitches = 0;
                item.LineSteppingYInStitches = 102;
                item.LineSizeXInStitches = 0;
                item.LineSizeYInStitches = 102;
                item.LineSizeXInCm = 0;
                item.LineSizeYInCm = 34;
                item.SteppingFactorHandKnitting = 0;
                item.IsDynamicLineFunction = true;
                item.GradingPointKey = Key16.Parse("1322");
                item.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                item.Key = Key16.Parse("32200");
                item.ItemColor = new DataColor("#ff408080");
                shapeTable.AddOrSet(item);
                #endregion
            }
            // Piece 52 follows the same create-or-extend choice as piece 51. It uses grading
            // points 2321 and 2322.
            if (!(size.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 52)))
            {
                var singleShape = shapeData.CreateNewSingleShape(size);
                singleShape.CreateBaseShapeElement();
                singleShape.SetDimension(150, 187);
                singleShape.ShapeInputType = ShapeInputType.Grading;
                singleShape.FabricPieceKey = Key16.Parse("52");
                var shapeElement = singleShape.BaseShapeElement;
                shapeElement.GeometryMirrorType = 0;
                // The line keys 32100 and 32200 are reused because each single shape has its own
                // TableShapeLine.
                shapeElement.AddShapeLineKey(new Key16(32100));
                shapeElement.AddShapeLineKey(new Key16(32200));

                #region ITableItemRefShapeLine
                var shapeTable = singleShape.TableShapeLine;
                var item = shapeTable.CreateItem();
                item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                item.LineSteppingXInStitches = 0;
                item.LineSteppingYInStitches = 102;
                item.LineSizeXInStitches = 0;
                item.LineSizeYInStitches = 102;
                item.LineSizeXInCm = 0;
                item.LineSizeYInCm = 34;
                item.SteppingFactorHandKnitting = 0;
                item.IsDynamicLineFunction = true;
                // This line anchors to grading point 2321, the piece 52 counterpart of 1321.
                item.GradingPointKey = Key16.Parse("2321");
                item.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                item.Key = Key16.Parse("32100");
                item.ItemColor = new DataColor("#ff4040e0");
                shapeTable.AddOrSet(item);

                item = shapeTable.CreateItem();
                item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                item.LineLocationForMainLine = LineLocation.RightHalf;
                item.LineSteppingXInStitches = 0;
                item.LineSteppingYInStitches = 102;
                item.LineSizeXInStitches = 0;
                item.LineSizeYInStitches = 102;
                item.LineSizeXInCm = 0;
                item.LineSizeYInCm = 34;
                item.SteppingFactorHandKnitting = 0;
                item.IsDynamicLineFunction = true;
                // The second line for piece 52 anchors to 2322, the mirror partner of 2321.
                item.GradingPointKey = Key16.Parse("2322");
                item.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                item.Key = Key16.Parse("32200");
                item.ItemColor = new DataColor("#ff408080");
                shapeTable.AddOrSet(item);
                #endregion
            }
            else
            {
                // Any guarantees a piece 52 shape exists, so this is not null.
                var sing = size.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 52);
                var shapeElement = sing.BaseShapeElement;
                // The same multiple-of-200 search as for piece 51 decides where 32100 is inserted.
                var idHelper = shapeElement.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
                shapeElement.InsertShapeLineKey(new Key16(32100), idHelper, false);
                shapeElement.AddShapeLineKey(new Key16(32200));
                #region ITableItemRefShapeLine
                var shapeTable = sing.TableShapeLine;
                var item = shapeTable.CreateItem();
                item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                item.LineSteppingXInStitches = 0;
                item.LineSteppingYInStitches = 102;
                item.LineSizeXInStitches = 0;
                item.LineSizeYInStitches = 102;
                item.LineSizeXInCm = 0;
                item.LineSizeYInCm = 34;
                item.SteppingFactorHandKnitting = 0;
                item.IsDynamicLineFunction = true;
                // The lines added to the existing piece 52 shape reference grading points 2321 and
                // 2322, matching the creation branch.
                item.GradingPointKey = Key16.Parse("2321");
                item.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                item.Key = Key16.Parse("32100");
                item.ItemColor = new DataColor("#ff4040e0");
                shapeTable.AddOrSet(item);

                item = shapeTable.CreateItem();
                item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                item.LineLocationForMainLine = LineLocation.RightHalf;
                item.LineSteppingXInStitches = 0;
                item.LineSteppingYInStitches = 102;
                item.LineSizeXInStitches = 0;
                item.LineSizeYInStitches = 102;
                item.LineSizeXInCm = 0;
                item.LineSizeYInCm = 34;
                item.SteppingFactorHandKnitting = 0;
                item.IsDynamicLineFunction = true;
                item.GradingPointKey = Key16.Parse("2322");
                item.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                item.Key = Key16.Parse("32200");
                item.ItemColor = new DataColor("#ff408080");
                shapeTable.AddOrSet(item);
                #endregion
            }
        }
        #endregion
    }
}
