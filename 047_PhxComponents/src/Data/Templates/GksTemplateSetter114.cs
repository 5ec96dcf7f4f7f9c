/*
 * Fills a shape collection with a fixed template for fabric pieces 51 and 52, using only literal
 * values; nothing is returned. It first selects a shape size by GUID. It then writes six
 * dimensioning entries and twelve grading points, arranged as mirrored pairs, into the grading
 * tables. Finally it finds or creates that size, extends each piece's outline with eight shape
 * line keys, and fills the matching shape line and shape mark rows. Piece 52 repeats piece 51 with
 * grading point keys moved from the 13xx range to the 23xx range. The only other differences are
 * in dimension keys and one dimension offset.
 */
namespace Phx.Components.Data.Templates
{
    using System;
    using System.Linq;
    using System.Runtime.InteropServices;
    using Phx.Components.Data.PatternData;
    using Phx.Components.Data.PatternData.Shape;
    using Phx.Components.Data.PatternData.Tables;

    /// <summary>
    /// The GUID in this attribute is the same literal the method writes into ShapeTypeControlId on
    /// every dimensioning item and every grading point item. If one is changed without the others,
    /// the items carry a different value than the class.
    /// </summary>
    [GuidAttribute("d3ebdb74-c807-4923-9d95-242f6814a105")]
    public sealed class GksTemplateSetter114 : IGksTemplateSetter
    {
        #region public methods

        # region IGksTemplateSetter Members
        /// <summary>
        /// Changes shapeData in place. It expects a Grading section to exist. It also expects the
        /// selected size to hold single shapes whose FabricPieceKey.Key is 51 and 52, because their
        /// BaseShapeElement, TableShapeLine and TableShapeMark are read directly.
        /// </summary>
        public void SetTemplateData(IShapeCollection shapeData)
        {
            // The same GUID is used as ShapeSizeId in every size-specific dimensioning record and
            // as the Id looked up or assigned for size M in the shapes section. All of these must
            // stay in step.
            shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            #region Grading Dimensions

            #region Fabric Piece

            #region 51

            // Each dimensioning entry follows one pattern. Create it from the table and set the
            // piece, control ID, key and either a formula or a measurement key. Attach one
            // size-specific record and one concrete record holding start point, end point, factor
            // and offset, then AddOrSet.
            var it1251 = shapeData.Grading.TableDimensioning.CreateItem();
            it1251.FabricPieceKey = Key16.Parse("51");
            it1251.ShapeTypeControlId = Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105");
            // The entry key is the formula key plus the piece number: 15200 + 51 = 15251. The same
            // rule gives 15252, 16051, 16052, 7251 and 7252 below.
            it1251.Key = Key16.Parse("15251");
            it1251.FormulaKey = Key16.Parse("15200");

            // The size-specific record names the size this entry applies to. It is created from
            // the item and must be attached with AddSizeSpecificDimensioningData, or the item does
            // not hold it.
            var shsdd151 = it1251.CreateSizeSpecificDimensioningData();
            shsdd151.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            it1251.AddSizeSpecificDimensioningData(shsdd151);
            var ddc151 = it1251.CreateConcreteDimensioningData();
            // Start and end are grading point keys. 1346 is created for piece 51 in the grading
            // point section below. The piece 52 copy uses 2322 and 2346, swapping the leading 1
            // for 2.
            ddc151.StartGradingPointKey = Key16.Parse("1322");
            ddc151.EndGradingPointKey = Key16.Parse("1346");
            // Factor 1 with offset 0 here. The taper entries keep factor 1 but use offset -3, and
            // the 7200 measurement entries use factor 0.5.
            ddc151.Factor = 1;
            ddc151.Offset = 0;
            it1251.AddConcreteDimensioningData(ddc151);

            shapeData.Grading.TableDimensioning.AddOrSet(it1251);

            #endregion Fabric Piece - 51

            #region 52

            // Same layout as entry 15251, for piece 52 with key 15200 + 52 = 15252. Its start and
            // end points are the 23xx counterparts of 1322 and 1346.
            var it1252 = shapeData.Grading.TableDimensioning.CreateItem();
            it1252.FabricPieceKey = Key16.Parse("52");
            it1252.ShapeTypeControlId = Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105");
            it1252.Key = Key16.Parse("15252");
            it1252.FormulaKey = Key16.Parse("15200");

            var shsdd1252 = it1252.CreateSizeSpecificDimensioningData();
            shsdd1252.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            it1252.AddSizeSpecificDimensioningData(shsdd1252);
            var ddc1252 = it1252.CreateConcreteDimensioningData();
            ddc1252.StartGradingPointKey = Key16.Parse("2322");
            ddc1252.EndGradingPointKey = Key16.Parse("2346");
            ddc1252.Factor = 1;
            ddc1252.Offset = 0;
            it1252.AddConcreteDimensioningData(ddc1252);

            shapeData.Grading.TableDimensioning.AddOrSet(it1252);

            #endregion Fabric Piece - 52

            #region 51 Taper

            // Taper entry for piece 51 under formula key 16000, key 16000 + 51 = 16051. It spans
            // grading points 1321 to 1341 with offset -3 instead of 0.
            var it1351 = shapeData.Grading.TableDimensioning.CreateItem();
            it1351.FabricPieceKey = Key16.Parse("51");
            it1351.ShapeTypeControlId = Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105");
            it1351.Key = Key16.Parse("16051");
            it1351.FormulaKey = Key16.Parse("16000");

            var shsdd1351 = it1351.CreateSizeSpecificDimensioningData();
            shsdd1351.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            it1351.AddSizeSpecificDimensioningData(shsdd1351);
            var ddc1351 = it1351.CreateConcreteDimensioningData();
            ddc1351.StartGradingPointKey = Key16.Parse("1321");
            ddc1351.EndGradingPointKey = Key16.Parse("1341");
            ddc1351.Factor = 1;
            ddc1351.Offset = -3;
            it1351.AddConcreteDimensioningData(ddc1351);

            shapeData.Grading.TableDimensioning.AddOrSet(it1351);

            #endregion 51 Taper

            #region 52 Taper

            // Piece 52 counterpart of 16051: key 16052, points 2321 to 2341, with the same factor
            // 1 and offset -3.
            var it1352 = shapeData.Grading.TableDimensioning.CreateItem();
            it1352.FabricPieceKey = Key16.Parse("52");
            it1352.ShapeTypeControlId = Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105");
            it1352.Key = Key16.Parse("16052");
            it1352.FormulaKey = Key16.Parse("16000");

            var shsdd1352 = it1352.CreateSizeSpecificDimensioningData();
            shsdd1352.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            it1352.AddSizeSpecificDimensioningData(shsdd1352);
            var ddc1352 = it1352.CreateConcreteDimensioningData();
            ddc1352.StartGradingPointKey = Key16.Parse("2321");
            ddc1352.EndGradingPointKey = Key16.Parse("2341");
            ddc1352.Factor = 1;
            ddc1352.Offset = -3;
            it1352.AddConcreteDimensioningData(ddc1352);

            shapeData.Grading.TableDimensioning.AddOrSet(it1352);

            #endregion Fabric Piece - 52

            #region 51

            // This entry sets MeasurementKey instead of FormulaKey, with key 7200 + 51 = 7251. It
            // spans grading points 1342 and 1344, which are the mirror partners of 1341 and 1343
            // defined below.
            var it1551 = shapeData.Grading.TableDimensioning.CreateItem();
            it1551.FabricPieceKey = Key16.Parse("51");
            it1551.ShapeTypeControlId = Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105");
            it1551.Key = Key16.Parse("7251");
            it1551.MeasurementKey = Key16.Parse("7200");

            var shsdd1551 = it1551.CreateSizeSpecificDimensioningData();
            shsdd1551.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            it1551.AddSizeSpecificDimensioningData(shsdd1551);
            var ddc1551 = it1551.CreateConcreteDimensioningData();
            ddc1551.StartGradingPointKey = Key16.Parse("1342");
            ddc1551.EndGradingPointKey = Key16.Parse("1344");
            // Factor 0.5 with offset 9 for piece 51. The piece 52 entry keeps factor 0.5 but uses
            // offset 4, so this measurement is not an exact copy between the two pieces.
            ddc1551.Factor = 0.5;
            ddc1551.Offset = 9;
            it1551.AddConcreteDimensioningData(ddc1551);

            shapeData.Grading.TableDimensioning.AddOrSet(it1551);

            #endregion Fabric Piece - 51

            #region 52

            var it1552 = shapeData.Grading.TableDimensioning.CreateItem();
            it1552.FabricPieceKey = Key16.Parse("52");
            it1552.ShapeTypeControlId = Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105");
            it1552.Key = Key16.Parse("7252");
            it1552.MeasurementKey = Key16.Parse("7200");

            var shsdd1552 = it1552.CreateSizeSpecificDimensioningData();
            shsdd1552.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            it1552.AddSizeSpecificDimensioningData(shsdd1552);
            var ddc1552 = it1552.CreateConcreteDimensioningData();
            ddc1552.StartGradingPointKey = Key16.Parse("2342");
            ddc1552.EndGradingPointKey = Key16.Parse("2344");
            // Offset 4 here versus 9 in entry 7251. Editing one side does not change the other.
            ddc1552.Factor = 0.5;
            ddc1552.Offset = 4;
            it1552.AddConcreteDimensioningData(ddc1552);

            shapeData.Grading.TableDimensioning.AddOrSet(it1552);

            #endregion Fabric Piece - 52

            #endregion Fabric Piece

            #endregion Grading Dimensions

            #region Grading Points

            #region 1 - Fabric Piece 51

            // Six grading points per piece are added as three mirror pairs: 1341↔1342, 1343↔1344
            // and 1345↔1346. Each point gets one Mirror dependency on its partner across the
            // vertical axis, so every pair refers to each other in both directions.
            var item1341 = shapeData.Grading.TableGradingPoint.CreateItem();
            item1341.FabricPieceKey = Key16.Parse("51");
            // The dependency is created from the item, configured, and only then attached with
            // AddDependency. The variable name carries the partner's key (1342 here), which is the
            // value written into KindMirrorGradingPointMirrored.
            var gp1342dependPiece51 = item1341.CreateDependency(GradingPointDependendyKind.Mirror);
            gp1342dependPiece51.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gp1342dependPiece51.KindMirrorGradingPointMirrored = Key16.Parse("1342");
            item1341.AddDependency(gp1342dependPiece51);

            // ShapeTypeControlId and Key are set after the dependency is attached. AddOrSet then
            // stores the finished item in the grading point table.
            item1341.ShapeTypeControlId = Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105");
            item1341.Key = Key16.Parse("1341");
            shapeData.Grading.TableGradingPoint.AddOrSet(item1341);

            var item1342 = shapeData.Grading.TableGradingPoint.CreateItem();
            item1342.FabricPieceKey = Key16.Parse("51");
            var gp1341dependPiece51 = item1342.CreateDependency(GradingPointDependendyKind.Mirror);
            gp1341dependPiece51.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gp1341dependPiece51.KindMirrorGradingPointMirrored = Key16.Parse("1341");
            item1342.AddDependency(gp1341dependPiece51);

            item1342.ShapeTypeControlId = Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105");
            item1342.Key = Key16.Parse("1342");
            shapeData.Grading.TableGradingPoint.AddOrSet(item1342);

            var item1343 = shapeData.Grading.TableGradingPoint.CreateItem();
            item1343.FabricPieceKey = Key16.Parse("51");
            var gp1344dependPiece51 = item1343.CreateDependency(GradingPointDependendyKind.Mirror);
            gp1344dependPiece51.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gp1344dependPiece51.KindMirrorGradingPointMirrored = Key16.Parse("1344");
            item1343.AddDependency(gp1344dependPiece51);

            item1343.ShapeTypeControlId = Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105");
            item1343.Key = Key16.Parse("1343");
            shapeData.Grading.TableGradingPoint.AddOrSet(item1343);

            var item1344 = shapeData.Grading.TableGradingPoint.CreateItem();
            item1344.FabricPieceKey = Key16.Parse("51");
            var gp1343dependPiece51 = item1344.CreateDependency(GradingPointDependendyKind.Mirror);
            gp1343dependPiece51.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gp1343dependPiece51.KindMirrorGradingPointMirrored = Key16.Parse("1343");
            item1344.AddDependency(gp1343dependPiece51);

            item1344.ShapeTypeControlId = Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105");
            item1344.Key = Key16.Parse("1344");
            shapeData.Grading.TableGradingPoint.AddOrSet(item1344);

            var item1345 = shapeData.Grading.TableGradingPoint.CreateItem();
            item1345.FabricPieceKey = Key16.Parse("51");
            var gp1346dependPiece51 = item1345.CreateDependency(GradingPointDependendyKind.Mirror);
            gp1346dependPiece51.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gp1346dependPiece51.KindMirrorGradingPointMirrored = Key16.Parse("1346");
            item1345.AddDependency(gp1346dependPiece51);

            item1345.ShapeTypeControlId = Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105");
            item1345.Key = Key16.Parse("1345");
            shapeData.Grading.TableGradingPoint.AddOrSet(item1345);

            var item1346 = shapeData.Grading.TableGradingPoint.CreateItem();
            item1346.FabricPieceKey = Key16.Parse("51");
            var gp1345dependPiece51 = item1346.CreateDependency(GradingPointDependendyKind.Mirror);
            gp1345dependPiece51.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gp1345dependPiece51.KindMirrorGradingPointMirrored = Key16.Parse("1345");
            item1346.AddDependency(gp1345dependPiece51);

            item1346.ShapeTypeControlId = Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105");
            item1346.Key = Key16.Parse("1346");
            shapeData.Grading.TableGradingPoint.AddOrSet(item1346);

            #endregion 1 - Fabric Piece 51

            #region 2 - Fabric Piece 52

            // Piece 52 repeats the same three mirror pairs with keys moved by 1000, for example
            // 1341 + 1000 = 2341. The dependencies point only to partners within piece 52.
            var item2341 = shapeData.Grading.TableGradingPoint.CreateItem();
            item2341.FabricPieceKey = Key16.Parse("52");
            var gp2342dependPiece52 = item2341.CreateDependency(GradingPointDependendyKind.Mirror);
            gp2342dependPiece52.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gp2342dependPiece52.KindMirrorGradingPointMirrored = Key16.Parse("2342");
            item2341.AddDependency(gp2342dependPiece52);

            item2341.ShapeTypeControlId = Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105");
            item2341.Key = Key16.Parse("2341");
            shapeData.Grading.TableGradingPoint.AddOrSet(item2341);

            var item2342 = shapeData.Grading.TableGradingPoint.CreateItem();
            item2342.FabricPieceKey = Key16.Parse("52");
            var gp2341dependPiece52 = item2342.CreateDependency(GradingPointDependendyKind.Mirror);
            gp2341dependPiece52.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gp2341dependPiece52.KindMirrorGradingPointMirrored = Key16.Parse("2341");
            item2342.AddDependency(gp2341dependPiece52);

            item2342.ShapeTypeControlId = Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105");
            item2342.Key = Key16.Parse("2342");
            shapeData.Grading.TableGradingPoint.AddOrSet(item2342);

            var item2343 = shapeData.Grading.TableGradingPoint.CreateItem();
            item2343.FabricPieceKey = Key16.Parse("52");
            var gp2344dependPiece52 = item2343.CreateDependency(GradingPointDependendyKind.Mirror);
            gp2344dependPiece52.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gp2344dependPiece52.KindMirrorGradingPointMirrored = Key16.Parse("2344");
            item2343.AddDependency(gp2344dependPiece52);

            item2343.ShapeTypeControlId = Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105");
            item2343.Key = Key16.Parse("2343");
            shapeData.Grading.TableGradingPoint.AddOrSet(item2343);

            var item2344 = shapeData.Grading.TableGradingPoint.CreateItem();
            item2344.FabricPieceKey = Key16.Parse("52");
            var gp2343dependPiece52 = item2344.CreateDependency(GradingPointDependendyKind.Mirror);
            gp2343dependPiece52.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gp2343dependPiece52.KindMirrorGradingPointMirrored = Key16.Parse("2343");
            item2344.AddDependency(gp2343dependPiece52);

            item2344.ShapeTypeControlId = Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105");
            item2344.Key = Key16.Parse("2344");
            shapeData.Grading.TableGradingPoint.AddOrSet(item2344);

            var item2345 = shapeData.Grading.TableGradingPoint.CreateItem();
            item2345.FabricPieceKey = Key16.Parse("52");
            var gp2346dependPiece52 = item2345.CreateDependency(GradingPointDependendyKind.Mirror);
            gp2346dependPiece52.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gp2346dependPiece52.KindMirrorGradingPointMirrored = Key16.Parse("2346");
            item2345.AddDependency(gp2346dependPiece52);

            item2345.ShapeTypeControlId = Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105");
            item2345.Key = Key16.Parse("2345");
            shapeData.Grading.TableGradingPoint.AddOrSet(item2345);

            var item2346 = shapeData.Grading.TableGradingPoint.CreateItem();
            item2346.FabricPieceKey = Key16.Parse("52");
            var gp2345dependPiece52 = item2346.CreateDependency(GradingPointDependendyKind.Mirror);
            gp2345dependPiece52.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gp2345dependPiece52.KindMirrorGradingPointMirrored = Key16.Parse("2345");
            item2346.AddDependency(gp2345dependPiece52);

            item2346.ShapeTypeControlId = Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105");
            item2346.Key = Key16.Parse("2346");
            shapeData.Grading.TableGradingPoint.AddOrSet(item2346);

            #endregion 2 - Fabric Piece 52

            #endregion Grading Points

            #region Shapes

            #region ShapeSize - M+ F51

            // Looks up the size by the GUID chosen for SelectedShapeSizeId. Only when no size has
            // that Id is a new one created with the name "M", marked as base and given that Id. A
            // size found here is used as it is, so its IsBase is not touched.
            var shsiM = shapeData.ShapeSizes.FirstOrDefault(size => size.Id == Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));
            if (shsiM == null)
            {
                shsiM = shapeData.CreateShapeSize("M");
                shsiM.IsBase = true;
                shsiM.Id = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            }

            #region Shape Pieces F51

            // Takes the first single shape whose fabric piece key is 51. The lines that follow
            // read its members directly, so the size must already contain a shape for piece 51.
            var s1 = shsiM.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 51);

            var shs1 = s1.BaseShapeElement;
            // The anchor is the first outline key that is a multiple of 200. For example, 34200 %
            // 200 = 0 (34200 = 171 × 200), while 34100 % 200 = 100, so 34100 would be passed over.
            // All four inserts use this same anchor, so their final order depends on where
            // InsertShapeLineKey places a key relative to it.
            var keyInsertShLeft = shs1.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
            shs1.InsertShapeLineKey(new Key16(34500), keyInsertShLeft);
            shs1.InsertShapeLineKey(new Key16(34501), keyInsertShLeft);
            shs1.InsertShapeLineKey(new Key16(34300), keyInsertShLeft);
            shs1.InsertShapeLineKey(new Key16(34100), keyInsertShLeft);
            // The four right-half keys are appended to the end of the outline, not inserted. This
            // gives each inserted key a partner: 34500/34600, 34501/34601, 34300/34400 and
            // 34100/34200. Every key placed in the outline here gets a row with the same Key in
            // TableShapeLine below.
            shs1.AddShapeLineKey(new Key16(34600));
            shs1.AddShapeLineKey(new Key16(34601));
            shs1.AddShapeLineKey(new Key16(34400));
            shs1.AddShapeLineKey(new Key16(34200));

            var tablShe1 = s1.TableShapeLine;
            // Narrowing line with a J curve, sized -19 by 22 stitches and -6 by 6 cm. The stitch
            // and centimetre sizes are set separately here, not computed from each other. It is
            // tied to grading point 1345, whose mirror 1346 anchors the right-half twin 34600.
            var item34500 = tablShe1.CreateItem();
            item34500.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
            item34500.LineSteppingXInStitches = 0;
            item34500.LineSteppingYInStitches = 0;
            item34500.SteppingFactor = 0;
            item34500.LineSizeXInStitches = -19;
            item34500.LineSizeYInStitches = 22;
            item34500.LineSizeXInCm = -6;
            item34500.LineSizeYInCm = 6;
            item34500.SteppingFactorHandKnitting = 0;
            item34500.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            item34500.IsDynamicLineFunction = true;
            item34500.GradingPointKey = Key16.Parse("1345");
            // Curve settings for the narrowing: step width 2 and minimum step height 2, with
            // bind-off allowed on the curve and a fixed bind-off width in stitches. Row 34600 uses
            // the same four values.
            item34500.CurveParameterForMainLine.StepWidthNarrowing = 2;
            item34500.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
            item34500.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
            item34500.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;

            item34500.Key = Key16.Parse("34500");
            item34500.ItemColor = new DataColor("#ff80c0c0");
            tablShe1.AddOrSet(item34500);
            var item35101 = tablShe1.CreateItem();
            item35101.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
            item35101.IsDynamicLineFunction = true;
            item35101.LineSteppingXInStitches = 0;
            item35101.LineSteppingYInStitches = 0;
            item35101.LineSizeXInStitches = 0;
            item35101.LineSizeYInStitches = 0;
            item35101.LineSizeXInCm = -1.5;
            item35101.LineSizeYInCm = 0;
            item35101.StitchDensityKey = Key16.Parse("1");
            item35101.IsInsertedByBindOffForSubLine = true;
            item35101.IsSteppingFactorFixedForSubLine = true;

            item35101.Key = Key16.Parse("34501");
            item35101.ItemColor = new DataColor("#ffa4ffa4");
            tablShe1.AddOrSet(item35101);
            // Right-half twin of 34500. It uses the same sizes and curve settings but differs in
            // LineLocationForMainLine, in grading point 1346 and in its color.
            var item34600 = tablShe1.CreateItem();
            item34600.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
            item34600.LineLocationForMainLine = LineLocation.RightHalf;
            item34600.LineSteppingXInStitches = 0;
            item34600.LineSteppingYInStitches = 0;
            item34600.SteppingFactor = 0;
            item34600.LineSizeXInStitches = -19;
            item34600.LineSizeYInStitches = 22;
            item34600.LineSizeXInCm = -6;
            item34600.LineSizeYInCm = 6;
            item34600.SteppingFactorHandKnitting = 0;
            item34600.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            item34600.IsDynamicLineFunction = true;
            item34600.GradingPointKey = Key16.Parse("1346");
            item34600.CurveParameterForMainLine.StepWidthNarrowing = 2;
            item34600.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
            item34600.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
            item34600.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;

            item34600.Key = Key16.Parse("34600");
            item34600.ItemColor = new DataColor("#ffff40c0");
            tablShe1.AddOrSet(item34600);
            // Right-half twin of bind-off row 34501, with the same sizes, density key and sub-line
            // flags. Only the location and the color differ.
            var item34601 = tablShe1.CreateItem();
            item34601.LineLocationForMainLine = LineLocation.RightHalf;
            item34601.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
            item34601.IsDynamicLineFunction = true;
            item34601.LineSteppingXInStitches = 0;
            item34601.LineSteppingYInStitches = 0;
            item34601.LineSizeXInStitches = 0;
            item34601.LineSizeYInStitches = 0;
            item34601.LineSizeXInCm = -1.5;
            item34601.LineSizeYInCm = 0;
            item34601.StitchDensityKey = Key16.Parse("1");
            item34601.IsInsertedByBindOffForSubLine = true;
            item34601.IsSteppingFactorFixedForSubLine = true;

            item34601.Key = Key16.Parse("34601");
            item34601.ItemColor = new DataColor("#ffc0c0ff");
            tablShe1.AddOrSet(item34601);
            // Angular line with 10 stitches of stepping in X and a height of 30 stitches over 10
            // cm in Y, which is 3 stitches per cm by these two literals. It is tied to grading
            // point 1343. No ShapeLineFunctionType or SteppingFactor is set, so those keep
            // whatever CreateItem gives them.
            var item34300 = tablShe1.CreateItem();
            item34300.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            item34300.LineSteppingXInStitches = 10;
            item34300.LineSteppingYInStitches = 0;
            item34300.LineSizeXInStitches = 0;
            item34300.LineSizeYInStitches = 30;
            item34300.LineSizeXInCm = 0;
            item34300.LineSizeYInCm = 10;
            item34300.SteppingFactorHandKnitting = 0;
            item34300.IsDynamicLineFunction = true;
            item34300.GradingPointKey = Key16.Parse("1343");

            item34300.Key = Key16.Parse("34300");
            item34300.ItemColor = new DataColor("#ffc04000");
            tablShe1.AddOrSet(item34300);
            // Right-half twin of 34300, tied to 1344, the mirror partner of 1343. It shares
            // 34300's sizes and stepping.
            var item34400 = tablShe1.CreateItem();
            item34400.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            item34400.LineLocationForMainLine = LineLocation.RightHalf;
            item34400.LineSteppingXInStitches = 10;
            item34400.LineSteppingYInStitches = 0;
            item34400.LineSizeXInStitches = 0;
            item34400.LineSizeYInStitches = 30;
            item34400.LineSizeXInCm = 0;
            item34400.LineSizeYInCm = 10;
            item34400.SteppingFactorHandKnitting = 0;
            item34400.IsDynamicLineFunction = true;
            item34400.GradingPointKey = Key16.Parse("1344");

            item34400.Key = Key16.Parse("34400");
            item34400.ItemColor = new DataColor("#ff8c632b");
            tablShe1.AddOrSet(item34400);
            // The variable is named item34101, but the row's Key is 34100, matching the outline
            // key. The line is half the height of 34300 (15 stitches over 5 cm) and tied to
            // grading point 1341. It lists shape mark 10001, which is defined in the mark table
            // below.
            var item34101 = tablShe1.CreateItem();
            item34101.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            item34101.LineSteppingXInStitches = 10;
            item34101.LineSteppingYInStitches = 0;
            item34101.LineSizeXInStitches = 0;
            item34101.LineSizeYInStitches = 15;
            item34101.LineSizeXInCm = 0;
            item34101.LineSizeYInCm = 5;
            item34101.SteppingFactorHandKnitting = 0;
            item34101.IsDynamicLineFunction = true;
            item34101.GradingPointKey = Key16.Parse("1341");
            // The mark key listed here must match a row in TableShapeMark. Mark 10001 is added
            // further down with this same key.
            item34101.AddShapeMarkKey(new Key16(10001));

            item34101.Key = Key16.Parse("34100");
            item34101.ItemColor = new DataColor("#ffc04000");
            tablShe1.AddOrSet(item34101);
            // Right-half twin with Key 34200, tied to grading point 1342. It lists mark 10002, the
            // mirrored counterpart of 10001.
            var item34201 = tablShe1.CreateItem();
            item34201.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            item34201.LineLocationForMainLine = LineLocation.RightHalf;
            item34201.LineSteppingXInStitches = 10;
            item34201.LineSteppingYInStitches = 0;
            item34201.LineSizeXInStitches = 0;
            item34201.LineSizeYInStitches = 15;
            item34201.LineSizeXInCm = 0;
            item34201.LineSizeYInCm = 5;
            item34201.SteppingFactorHandKnitting = 0;
            item34201.IsDynamicLineFunction = true;
            item34201.GradingPointKey = Key16.Parse("1342");
            item34201.AddShapeMarkKey(new Key16(10002));

            item34201.Key = Key16.Parse("34200");
            item34201.ItemColor = new DataColor("#ff8c632b");
            tablShe1.AddOrSet(item34201);

            var tablSma1 = s1.TableShapeMark;
            var itemMark10001 = tablSma1.CreateItem();
            itemMark10001.ShapeMarkKind = ShapeMarkKind.LineDependend;
            itemMark10001.PositionAtShapeLine = ShapeMarkLinePos.AtStartPosition;
            itemMark10001.KnittingElement = UnionKeKeyOrId.Parse("33ca440a-b14d-4e6c-bfa8-f76d693e2642;;NotMirrored");
            // The position is given relative to the owning shape line, at its start position. It
            // carries one offset in units as a double pair and one offset in stitches as an int
            // pair.
            itemMark10001.OffsetInUnitAtShapeLine = new Position<double>(0.3, 0);
            // Both marks use grading point key 0, while every shape line here uses a key from the
            // grading point table above.
            itemMark10001.GradingPointKey = Key16.Parse("0");
            itemMark10001.OffsetInStitchesAtShapeLine = new Position<int>(1, 0);
            itemMark10001.Key = Key16.Parse("10001");
            itemMark10001.Alignment = ShapeSideAnchor.LeftBottom;
            tablSma1.AddOrSet(itemMark10001);
            var itemMark10002 = tablSma1.CreateItem();
            itemMark10002.ShapeMarkKind = ShapeMarkKind.LineDependend;
            itemMark10002.PositionAtShapeLine = ShapeMarkLinePos.AtStartPosition;
            itemMark10002.KnittingElement = UnionKeKeyOrId.Parse("33ca440a-b14d-4e6c-bfa8-f76d693e2642;;Mirrored");
            itemMark10002.OffsetInUnitAtShapeLine = new Position<double>(-0.3, 0);
            itemMark10002.GradingPointKey = Key16.Parse("0");
            itemMark10002.OffsetInStitchesAtShapeLine = new Position<int>(-1, 0);
            itemMark10002.Key = Key16.Parse("10002");
            itemMark10002.Alignment = ShapeSideAnchor.RightBottom;
            tablSma1.AddOrSet(itemMark10002);

            #endregion Shape Pieces F51

            #region Shape Pieces F52

            // Piece 52 repeats the piece 51 shape setup line for line. In this shape section the
            // only value differences are the grading point keys in the 23xx range. The variables
            // from piece 51 are reused by reassignment, so each item written below is a fresh
            // CreateItem from tablShe2 or tablSma2.
            var s2 = shsiM.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 52);
            var shs2 = s2.BaseShapeElement;
            // The anchor is found again in piece 52's own outline with the same multiple-of-200
            // rule. It is not carried over from piece 51.
            keyInsertShLeft = shs2.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
            shs2.InsertShapeLineKey(new Key16(34500), keyInsertShLeft);
            shs2.InsertShapeLineKey(new Key16(34501), keyInsertShLeft);
            shs2.InsertShapeLineKey(new Key16(34300), keyInsertShLeft);
            shs2.InsertShapeLineKey(new Key16(34100), keyInsertShLeft);
            shs2.AddShapeLineKey(new Key16(34600));
            shs2.AddShapeLineKey(new Key16(34601));
            shs2.AddShapeLineKey(new Key16(34400));
            shs2.AddShapeLineKey(new Key16(34200));
            var tablShe2 = s2.TableShapeLine;
            // Same narrowing row as piece 51's 34500, differing only in grading point 2345.
            item34500 = tablShe2.CreateItem();
            item34500.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
            item34500.LineSteppingXInStitches = 0;
            item34500.LineSteppingYInStitches = 0;
            item34500.SteppingFactor = 0;
            item34500.LineSizeXInStitches = -19;
            item34500.LineSizeYInStitches = 22;
            item34500.LineSizeXInCm = -6;
            item34500.LineSizeYInCm = 6;
            item34500.SteppingFactorHandKnitting = 0;
            item34500.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            item34500.IsDynamicLineFunction = true;
            // 2345 is the piece 52 counterpart of 1345. Its mirror partner 2346 anchors row 34600
            // below.
            item34500.GradingPointKey = Key16.Parse("2345");
            item34500.CurveParameterForMainLine.StepWidthNarrowing = 2;
            item34500.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
            item34500.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
            item34500.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;

            item34500.Key = Key16.Parse("34500");
            item34500.ItemColor = new DataColor("#ff80c0c0");
            tablShe2.AddOrSet(item34500);
            // Bind-off row keyed 34501 for piece 52, with values identical to piece 51's row.
            item35101 = tablShe2.CreateItem();
            item35101.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
            item35101.IsDynamicLineFunction = true;
            item35101.LineSteppingXInStitches = 0;
            item35101.LineSteppingYInStitches = 0;
            item35101.LineSizeXInStitches = 0;
            item35101.LineSizeYInStitches = 0;
            item35101.LineSizeXInCm = -1.5;
            item35101.LineSizeYInCm = 0;
            item35101.StitchDensityKey = Key16.Parse("1");
            item35101.IsInsertedByBindOffForSubLine = true;
            item35101.IsSteppingFactorFixedForSubLine = true;

            item35101.Key = Key16.Parse("34501");
            item35101.ItemColor = new DataColor("#ffa4ffa4");
            tablShe2.AddOrSet(item35101);
            item34600 = tablShe2.CreateItem();
            item34600.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
            item34600.LineLocationForMainLine = LineLocation.RightHalf;
            item34600.LineSteppingXInStitches = 0;
            item34600.LineSteppingYInStitches = 0;
            item34600.SteppingFactor = 0;
            item34600.LineSizeXInStitches = -19;
            item34600.LineSizeYInStitches = 22;
            item34600.LineSizeXInCm = -6;
            item34600.LineSizeYInCm = 6;
            item34600.SteppingFactorHandKnitting = 0;
            item34600.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            item34600.IsDynamicLineFunction = true;
            // Grading point 2346, mirror partner of 2345, matching the pairing used for piece 51.
            item34600.GradingPointKey = Key16.Parse("2346");
            item34600.CurveParameterForMainLine.StepWidthNarrowing = 2;
            item34600.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
            item34600.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
            item34600.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;

            item34600.Key = Key16.Parse("34600");
            item34600.ItemColor = new DataColor("#ffff40c0");
            tablShe2.AddOrSet(item34600);
            item34601 = tablShe2.CreateItem();
            item34601.LineLocationForMainLine = LineLocation.RightHalf;
            item34601.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
            item34601.IsDynamicLineFunction = true;
            item34601.LineSteppingXInStitches = 0;
            item34601.LineSteppingYInStitches = 0;
            item34601.LineSizeXInStitches = 0;
            item34601.LineSizeYInStitches = 0;
            item34601.LineSizeXInCm = -1.5;
            item34601.LineSizeYInCm = 0;
            item34601.StitchDensityKey = Key16.Parse("1");
            item34601.IsInsertedByBindOffForSubLine = true;
            item34601.IsSteppingFactorFixedForSubLine = true;

            item34601.Key = Key16.Parse("34601");
            item34601.ItemColor = new DataColor("#ffc0c0ff");
            tablShe2.AddOrSet(item34601);
            // Angular row 34300 for piece 52, tied to grading point 2343.
            item34300 = tablShe2.CreateItem();
            item34300.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            item34300.LineSteppingXInStitches = 10;
            item34300.LineSteppingYInStitches = 0;
            item34300.LineSizeXInStitches = 0;
            item34300.LineSizeYInStitches = 30;
            item34300.LineSizeXInCm = 0;
            item34300.LineSizeYInCm = 10;
            item34300.SteppingFactorHandKnitting = 0;
            item34300.IsDynamicLineFunction = true;
            item34300.GradingPointKey = Key16.Parse("2343");

            item34300.Key = Key16.Parse("34300");
            item34300.ItemColor = new DataColor("#ffc04000");
            tablShe2.AddOrSet(item34300);
            item34400 = tablShe2.CreateItem();
            item34400.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            item34400.LineLocationForMainLine = LineLocation.RightHalf;
            item34400.LineSteppingXInStitches = 10;
            item34400.LineSteppingYInStitches = 0;
            item34400.LineSizeXInStitches = 0;
            item34400.LineSizeYInStitches = 30;
            item34400.LineSizeXInCm = 0;
            item34400.LineSizeYInCm = 10;
            item34400.SteppingFactorHandKnitting = 0;
            item34400.IsDynamicLineFunction = true;
            // Grading point 2344, mirror partner of 2343 used by row 34300.
            item34400.GradingPointKey = Key16.Parse("2344");

            item34400.Key = Key16.Parse("34400");
            item34400.ItemColor = new DataColor("#ff8c632b");
            tablShe2.AddOrSet(item34400);
            item34101 = tablShe2.CreateItem();
            item34101.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            item34101.LineSteppingXInStitches = 10;
            item34101.LineSteppingYInStitches = 0;
            item34101.LineSizeXInStitches = 0;
            item34101.LineSizeYInStitches = 15;
            item34101.LineSizeXInCm = 0;
            item34101.LineSizeYInCm = 5;
            item34101.SteppingFactorHandKnitting = 0;
            item34101.IsDynamicLineFunction = true;
            item34101.GradingPointKey = Key16.Parse("2341");
            // Mark key 10001 again; piece 52's own mark table defines a row with this key below.
            item34101.AddShapeMarkKey(new Key16(10001));

            item34101.Key = Key16.Parse("34100");
            item34101.ItemColor = new DataColor("#ffc04000");
            tablShe2.AddOrSet(item34101);
            item34201 = tablShe2.CreateItem();
            item34201.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            item34201.LineLocationForMainLine = LineLocation.RightHalf;
            item34201.LineSteppingXInStitches = 10;
            item34201.LineSteppingYInStitches = 0;
            item34201.LineSizeXInStitches = 0;
            item34201.LineSizeYInStitches = 15;
            item34201.LineSizeXInCm = 0;
            item34201.LineSizeYInCm = 5;
            item34201.SteppingFactorHandKnitting = 0;
            item34201.IsDynamicLineFunction = true;
            // Grading point 2342, mirror partner of 2341 used by row 34100, and this row lists
            // mark 10002.
            item34201.GradingPointKey = Key16.Parse("2342");
            item34201.AddShapeMarkKey(new Key16(10002));

            item34201.Key = Key16.Parse("34200");
            item34201.ItemColor = new DataColor("#ff8c632b");
            tablShe2.AddOrSet(item34201);

            // Marks for piece 52 use the same keys, offsets, alignments and knitting element
            // strings as piece 51. They go into piece 52's own mark table.
            var tablSma2 = s2.TableShapeMark;
            itemMark10001 = tablSma2.CreateItem();
            itemMark10001.ShapeMarkKind = ShapeMarkKind.LineDependend;
            itemMark10001.PositionAtShapeLine = ShapeMarkLinePos.AtStartPosition;
            itemMark10001.KnittingElement = UnionKeKeyOrId.Parse("33ca440a-b14d-4e6c-bfa8-f76d693e2642;;NotMirrored");
            itemMark10001.OffsetInUnitAtShapeLine = new Position<double>(0.3, 0);
            itemMark10001.GradingPointKey = Key16.Parse("0");
            itemMark10001.OffsetInStitchesAtShapeLine = new Position<int>(1, 0);
            itemMark10001.Key = Key16.Parse("10001");
            itemMark10001.Alignment = ShapeSideAnchor.LeftBottom;
            tablSma2.AddOrSet(itemMark10001);
            itemMark10002 = tablSma2.CreateItem();
            itemMark10002.ShapeMarkKind = ShapeMarkKind.LineDependend;
            itemMark10002.PositionAtShapeLine = ShapeMarkLinePos.AtStartPosition;
            itemMark10002.KnittingElement = UnionKeKeyOrId.Parse("33ca440a-b14d-4e6c-bfa8-f76d693e2642;;Mirrored");
            itemMark10002.OffsetInUnitAtShapeLine = new Position<double>(-0.3, 0);
            itemMark10002.GradingPointKey = Key16.Parse("0");
            itemMark10002.OffsetInStitchesAtShapeLine = new Position<int>(-1, 0);
            itemMark10002.Key = Key16.Parse("10002");
            itemMark10002.Alignment = ShapeSideAnchor.RightBottom;
            tablSma2.AddOrSet(itemMark10002);

            #endregion Shape Pieces F52

            #endregion ShapeSize - M

            #endregion Shapes
        }

        #endregion IGksTemplateSetter Members

        #endregion public methods
    }
}
