/*
 * Loads a fixed template into the given shape collection. It selects one size GUID, adds
 * dimensioning rows and mirrored grading points for fabric pieces 51 and 52, then makes sure a
 * shape size with that GUID exists and gives each piece four shape lines. The same size GUID is
 * written to Grading.SelectedShapeSizeId, to every size-specific dimensioning row and to the size
 * lookup, so all of these copies have to change together. Grading point keys such as 1341 or 2343
 * tie the stages together, because dimensioning spans, mirror dependencies and shape lines all
 * refer to them. For each piece, one branch builds a new single shape from scratch and the other
 * extends a single shape that already exists under the size.
 */
using System;
using System.Runtime.InteropServices;
using System.Linq;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.Templates
{
    /// <summary>
    /// GuidAttribute gives the class a fixed type identity, so Type.GUID returns this value rather
    /// than a generated one.
    /// </summary>
    [Guid("aeabe540-c6a5-4899-b1e7-c6676ea383ec")]
    public sealed class GksTemplateSetter6 : IGksTemplateSetter
    {
        /// <summary>
        /// Writes the template into shapeData in three stages: the dimensioning table, then the
        /// grading point table, then the shape sizes and single shapes. Each stage takes its target
        /// table from shapeData.Grading or from a single shape. Each row comes from CreateItem, is
        /// filled in completely and is only then handed to AddOrSet. shapeData and its Grading
        /// member are dereferenced in the first statements with no null check.
        /// </summary>
        public void SetTemplateData(IShapeCollection shapeData)
        {
            // The size GUID selected here is repeated as a separate literal in each size-specific
            // dimensioning row and in the shape size lookup below. Editing one copy without the
            // others leaves the rows referring to a size other than the selected one.
            shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

            #region Table Dimensioning

            // Both pieces get parallel dimensioning rows: a measurement row (5151/5152) and a
            // formula row under 15200 (15251/15252). Piece 51 alone gets a second formula row
            // under 17000 (17051). Within each pair the row keys differ only in their last two
            // digits, and those digits match the FabricPieceKey.
            ITableRefDimensioning tblDimensioning_1 = shapeData.Grading.TableDimensioning;

            // Horizontal measurement row for piece 51. It binds measurement key 5100 to two
            // grading-point spans on that piece, 1341 to 1342 and 1343 to 1344, which are exactly
            // the two mirror pairs declared in the grading point table.
            ITableItemRefDimensioning tblItDimRefDimensioning_1_1 = tblDimensioning_1.CreateItem();
            tblItDimRefDimensioning_1_1.IsHorizontal = true;
            // Every dimensioning row and grading point row in this file uses this same
            // ShapeTypeControlId GUID. Each row is tied to one fabric piece by FabricPieceKey.
            tblItDimRefDimensioning_1_1.FabricPieceKey = Key16.Parse("51");
            tblItDimRefDimensioning_1_1.ShapeTypeControlId = Guid.Parse("24511bf5-20a4-4eb9-b365-3423b0fbb0e3");
            tblItDimRefDimensioning_1_1.Key = Key16.Parse("5151");
            tblItDimRefDimensioning_1_1.MeasurementKey = Key16.Parse("5100");

            // Size-specific correction for the selected size. The centimetre value and the stitch
            // value are both set by hand, and nothing in this method derives one from the other
            // (here -1.5 cm against -9 stitches, a ratio of six to one). A change to one needs a
            // matching change to the other.
            ISizeSpecificDimensioningData ssDimensioning_1_1_1 = tblItDimRefDimensioning_1_1.CreateSizeSpecificDimensioningData();
            ssDimensioning_1_1_1.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            ssDimensioning_1_1_1.CorrectionInCm = -1.5d;
            ssDimensioning_1_1_1.CorrectionInStitches = -9;
            tblItDimRefDimensioning_1_1.AddSizeSpecificDimensioningData(ssDimensioning_1_1_1);

            // Every concrete entry in this file uses Factor 1.0 and Offset 0.0; only the start and
            // end grading point keys vary between them.
            IConcreteDimensioningData cDimensioning_1_1_1 = tblItDimRefDimensioning_1_1.CreateConcreteDimensioningData();
            cDimensioning_1_1_1.StartGradingPointKey = Key16.Parse("1341");
            cDimensioning_1_1_1.EndGradingPointKey = Key16.Parse("1342");
            cDimensioning_1_1_1.Factor = 1.0d;
            cDimensioning_1_1_1.Offset = 0.0d;
            tblItDimRefDimensioning_1_1.AddConcreteDimensioningData(cDimensioning_1_1_1);

            // Second span on the same row. It is added after the first, so the row holds 1341 to
            // 1342 first and 1343 to 1344 second.
            IConcreteDimensioningData cDimensioning_1_1_2 = tblItDimRefDimensioning_1_1.CreateConcreteDimensioningData();
            cDimensioning_1_1_2.StartGradingPointKey = Key16.Parse("1343");
            cDimensioning_1_1_2.EndGradingPointKey = Key16.Parse("1344");
            cDimensioning_1_1_2.Factor = 1.0d;
            cDimensioning_1_1_2.Offset = 0.0d;
            tblItDimRefDimensioning_1_1.AddConcreteDimensioningData(cDimensioning_1_1_2);

            // The row reaches AddOrSet only after its Key 5151, its size-specific entry and both
            // concrete entries are in place, so the table receives the finished item.
            tblDimensioning_1.AddOrSet(tblItDimRefDimensioning_1_1);

            // Piece 52 counterpart of the row above. It keeps the same measurement key, shape type
            // control and size correction, and moves each grading point key from the 13xx range to
            // the 23xx range (1341 becomes 2341, and so on).
            ITableItemRefDimensioning tblItDimRefDimensioning_1_2 = tblDimensioning_1.CreateItem();
            tblItDimRefDimensioning_1_2.IsHorizontal = true;
            tblItDimRefDimensioning_1_2.FabricPieceKey = Key16.Parse("52");
            tblItDimRefDimensioning_1_2.ShapeTypeControlId = Guid.Parse("24511bf5-20a4-4eb9-b365-3423b0fbb0e3");
            tblItDimRefDimensioning_1_2.Key = Key16.Parse("5152");
            tblItDimRefDimensioning_1_2.MeasurementKey = Key16.Parse("5100");

            ISizeSpecificDimensioningData ssDimensioning_1_2_1 = tblItDimRefDimensioning_1_2.CreateSizeSpecificDimensioningData();
            ssDimensioning_1_2_1.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            ssDimensioning_1_2_1.CorrectionInCm = -1.5d;
            ssDimensioning_1_2_1.CorrectionInStitches = -9;
            tblItDimRefDimensioning_1_2.AddSizeSpecificDimensioningData(ssDimensioning_1_2_1);

            IConcreteDimensioningData cDimensioning_1_2_1 = tblItDimRefDimensioning_1_2.CreateConcreteDimensioningData();
            cDimensioning_1_2_1.StartGradingPointKey = Key16.Parse("2341");
            cDimensioning_1_2_1.EndGradingPointKey = Key16.Parse("2342");
            cDimensioning_1_2_1.Factor = 1.0d;
            cDimensioning_1_2_1.Offset = 0.0d;
            tblItDimRefDimensioning_1_2.AddConcreteDimensioningData(cDimensioning_1_2_1);

            IConcreteDimensioningData cDimensioning_1_2_2 = tblItDimRefDimensioning_1_2.CreateConcreteDimensioningData();
            cDimensioning_1_2_2.StartGradingPointKey = Key16.Parse("2343");
            cDimensioning_1_2_2.EndGradingPointKey = Key16.Parse("2344");
            cDimensioning_1_2_2.Factor = 1.0d;
            cDimensioning_1_2_2.Offset = 0.0d;
            tblItDimRefDimensioning_1_2.AddConcreteDimensioningData(cDimensioning_1_2_2);

            tblDimensioning_1.AddOrSet(tblItDimRefDimensioning_1_2);

            // Formula row: it sets FormulaKey 15200 instead of MeasurementKey and leaves
            // IsHorizontal unset, unlike the two measurement rows above.
            ITableItemRefDimensioning tblItDimRefDimensioning_1_3 = tblDimensioning_1.CreateItem();
            tblItDimRefDimensioning_1_3.FabricPieceKey = Key16.Parse("51");
            tblItDimRefDimensioning_1_3.ShapeTypeControlId = Guid.Parse("24511bf5-20a4-4eb9-b365-3423b0fbb0e3");
            tblItDimRefDimensioning_1_3.Key = Key16.Parse("15251");
            tblItDimRefDimensioning_1_3.FormulaKey = Key16.Parse("15200");

            // For formula rows the size-specific entry carries only the size GUID. CorrectionInCm
            // and CorrectionInStitches keep whatever values the created object starts with.
            ISizeSpecificDimensioningData ssDimensioning_1_3_1 = tblItDimRefDimensioning_1_3.CreateSizeSpecificDimensioningData();
            ssDimensioning_1_3_1.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            tblItDimRefDimensioning_1_3.AddSizeSpecificDimensioningData(ssDimensioning_1_3_1);

            // Span from 1321 to 1341. Point 1341 is also the start of the first measurement span
            // on row 5151, so the two rows share that grading point.
            IConcreteDimensioningData cDimensioning_1_3_1 = tblItDimRefDimensioning_1_3.CreateConcreteDimensioningData();
            cDimensioning_1_3_1.StartGradingPointKey = Key16.Parse("1321");
            cDimensioning_1_3_1.EndGradingPointKey = Key16.Parse("1341");
            cDimensioning_1_3_1.Factor = 1.0d;
            cDimensioning_1_3_1.Offset = 0.0d;
            tblItDimRefDimensioning_1_3.AddConcreteDimensioningData(cDimensioning_1_3_1);

            tblDimensioning_1.AddOrSet(tblItDimRefDimensioning_1_3);

            // Piece 52 counterpart of row 15251 with the same formula key. Its span, 2321 to 2341,
            // follows the same shift from 13xx to 23xx.
            ITableItemRefDimensioning tblItDimRefDimensioning_1_4 = tblDimensioning_1.CreateItem();
            tblItDimRefDimensioning_1_4.FabricPieceKey = Key16.Parse("52");
            tblItDimRefDimensioning_1_4.ShapeTypeControlId = Guid.Parse("24511bf5-20a4-4eb9-b365-3423b0fbb0e3");
            tblItDimRefDimensioning_1_4.Key = Key16.Parse("15252");
            tblItDimRefDimensioning_1_4.FormulaKey = Key16.Parse("15200");

            ISizeSpecificDimensioningData ssDimensioning_1_4_1 = tblItDimRefDimensioning_1_4.CreateSizeSpecificDimensioningData();
            ssDimensioning_1_4_1.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            tblItDimRefDimensioning_1_4.AddSizeSpecificDimensioningData(ssDimensioning_1_4_1);

            IConcreteDimensioningData cDimensioning_1_4_1 = tblItDimRefDimensioning_1_4.CreateConcreteDimensioningData();
            cDimensioning_1_4_1.StartGradingPointKey = Key16.Parse("2321");
            cDimensioning_1_4_1.EndGradingPointKey = Key16.Parse("2341");
            cDimensioning_1_4_1.Factor = 1.0d;
            cDimensioning_1_4_1.Offset = 0.0d;
            tblItDimRefDimensioning_1_4.AddConcreteDimensioningData(cDimensioning_1_4_1);

            tblDimensioning_1.AddOrSet(tblItDimRefDimensioning_1_4);

            // Second formula row for piece 51, under formula key 17000 and spanning 1321 to 1343.
            // This method adds no row with this formula key for piece 52.
            ITableItemRefDimensioning tblItDimRefDimensioning_1_5 = tblDimensioning_1.CreateItem();
            tblItDimRefDimensioning_1_5.FabricPieceKey = Key16.Parse("51");
            tblItDimRefDimensioning_1_5.ShapeTypeControlId = Guid.Parse("24511bf5-20a4-4eb9-b365-3423b0fbb0e3");
            tblItDimRefDimensioning_1_5.Key = Key16.Parse("17051");
            tblItDimRefDimensioning_1_5.FormulaKey = Key16.Parse("17000");

            ISizeSpecificDimensioningData ssDimensioning_1_5_1 = tblItDimRefDimensioning_1_5.CreateSizeSpecificDimensioningData();
            ssDimensioning_1_5_1.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            tblItDimRefDimensioning_1_5.AddSizeSpecificDimensioningData(ssDimensioning_1_5_1);

            IConcreteDimensioningData cDimensioning_1_5_1 = tblItDimRefDimensioning_1_5.CreateConcreteDimensioningData();
            cDimensioning_1_5_1.StartGradingPointKey = Key16.Parse("1321");
            cDimensioning_1_5_1.EndGradingPointKey = Key16.Parse("1343");
            cDimensioning_1_5_1.Factor = 1.0d;
            cDimensioning_1_5_1.Offset = 0.0d;
            tblItDimRefDimensioning_1_5.AddConcreteDimensioningData(cDimensioning_1_5_1);

            tblDimensioning_1.AddOrSet(tblItDimRefDimensioning_1_5);
            #endregion

            #region Table Grading Points

            // Each fabric piece gets four grading points arranged as two pairs mirrored on the
            // vertical axis: for piece 51, 1341 with 1342 and 1343 with 1344. Piece 52 uses 2341
            // to 2344 the same way. Each point's Mirror dependency names its partner, so the two
            // points of a pair refer to each other in both directions.
            ITableRefGradingPoint tblGradingPoint_1 = shapeData.Grading.TableGradingPoint;

            // Point 1343. The dependency is created and attached first, then ShapeTypeControlId
            // and Key are set, and only after that is the row passed to AddOrSet.
            ITableItemRefGradingPoint tblItemRefGradPoints_1_1 = tblGradingPoint_1.CreateItem();
            tblItemRefGradPoints_1_1.FabricPieceKey = Key16.Parse("51");

            // CreateDependency takes the dependency kind up front. The axis and the mirrored
            // partner are set afterwards on the returned object, before AddDependency attaches it.
            IGradingPointDependencyRef dependencyRef_1_1_1 = tblItemRefGradPoints_1_1.CreateDependency(GradingPointDependendyKind.Mirror);
            dependencyRef_1_1_1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependencyRef_1_1_1.KindMirrorGradingPointMirrored = Key16.Parse("1344");

            tblItemRefGradPoints_1_1.AddDependency(dependencyRef_1_1_1);
            tblItemRefGradPoints_1_1.ShapeTypeControlId = Guid.Parse("24511bf5-20a4-4eb9-b365-3423b0fbb0e3");

            // The row's own key is 1343 while its dependency points to 1344. The row for 1344
            // further down points back to 1343.
            tblItemRefGradPoints_1_1.Key = Key16.Parse("1343");

            tblGradingPoint_1.AddOrSet(tblItemRefGradPoints_1_1);


            // Point 1341, mirrored to 1342. Together with the next two rows, this completes both
            // pairs for piece 51.
            ITableItemRefGradingPoint tblItemRefGradPoints_1_2 = tblGradingPoint_1.CreateItem();
            tblItemRefGradPoints_1_2.FabricPieceKey = Key16.Parse("51");

            IGradingPointDependencyRef dependencyRef_1_2_1 = tblItemRefGradPoints_1_2.CreateDependency(GradingPointDependendyKind.Mirror);
            dependencyRef_1_2_1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependencyRef_1_2_1.KindMirrorGradingPointMirrored = Key16.Parse("1342");

            tblItemRefGradPoints_1_2.AddDependency(dependencyRef_1_2_1);
            tblItemRefGradPoints_1_2.ShapeTypeControlId = Guid.Parse("24511bf5-20a4-4eb9-b365-3423b0fbb0e3");

            tblItemRefGradPoints_1_2.Key = Key16.Parse("1341");

            tblGradingPoint_1.AddOrSet(tblItemRefGradPoints_1_2);


            ITableItemRefGradingPoint tblItemRefGradPoints_1_3 = tblGradingPoint_1.CreateItem();
            tblItemRefGradPoints_1_3.FabricPieceKey = Key16.Parse("51");

            IGradingPointDependencyRef dependencyRef_1_3_1 = tblItemRefGradPoints_1_3.CreateDependency(GradingPointDependendyKind.Mirror);
            dependencyRef_1_3_1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependencyRef_1_3_1.KindMirrorGradingPointMirrored = Key16.Parse("1343");

            tblItemRefGradPoints_1_3.AddDependency(dependencyRef_1_3_1);
            tblItemRefGradPoints_1_3.ShapeTypeControlId = Guid.Parse("24511bf5-20a4-4eb9-b365-3423b0fbb0e3");

            tblItemRefGradPoints_1_3.Key = Key16.Parse("1344");

            tblGradingPoint_1.AddOrSet(tblItemRefGradPoints_1_3);


            ITableItemRefGradingPoint tblItemRefGradPoints_1_4 = tblGradingPoint_1.CreateItem();
            tblItemRefGradPoints_1_4.FabricPieceKey = Key16.Parse("51");

            IGradingPointDependencyRef dependencyRef_1_4_1 = tblItemRefGradPoints_1_4.CreateDependency(GradingPointDependendyKind.Mirror);
            dependencyRef_1_4_1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependencyRef_1_4_1.KindMirrorGradingPointMirrored = Key16.Parse("1341");

            tblItemRefGradPoints_1_4.AddDependency(dependencyRef_1_4_1);
            tblItemRefGradPoints_1_4.ShapeTypeControlId = Guid.Parse("24511bf5-20a4-4eb9-b365-3423b0fbb0e3");

            tblItemRefGradPoints_1_4.Key = Key16.Parse("1342");

            tblGradingPoint_1.AddOrSet(tblItemRefGradPoints_1_4);


            // Piece 52 repeats the piece 51 layout with 23xx keys: 2343 mirrored to 2344 here,
            // then 2341, 2344 and 2342 in the following rows.
            ITableItemRefGradingPoint tblItemRefGradPoints_1_5 = tblGradingPoint_1.CreateItem();
            tblItemRefGradPoints_1_5.FabricPieceKey = Key16.Parse("52");

            IGradingPointDependencyRef dependencyRef_1_5_1 = tblItemRefGradPoints_1_5.CreateDependency(GradingPointDependendyKind.Mirror);
            dependencyRef_1_5_1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependencyRef_1_5_1.KindMirrorGradingPointMirrored = Key16.Parse("2344");

            tblItemRefGradPoints_1_5.AddDependency(dependencyRef_1_5_1);
            tblItemRefGradPoints_1_5.ShapeTypeControlId = Guid.Parse("24511bf5-20a4-4eb9-b365-3423b0fbb0e3");

            tblItemRefGradPoints_1_5.Key = Key16.Parse("2343");

            tblGradingPoint_1.AddOrSet(tblItemRefGradPoints_1_5);


            ITableItemRefGradingPoint tblItemRefGradPoints_1_6 = tblGradingPoint_1.CreateItem();
            tblItemRefGradPoints_1_6.FabricPieceKey = Key16.Parse("52");

            IGradingPointDependencyRef dependencyRef_1_6_1 = tblItemRefGradPoints_1_6.CreateDependency(GradingPointDependendyKind.Mirror);
            dependencyRef_1_6_1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependencyRef_1_6_1.KindMirrorGradingPointMirrored = Key16.Parse("2342");

            tblItemRefGradPoints_1_6.AddDependency(dependencyRef_1_6_1);
            tblItemRefGradPoints_1_6.ShapeTypeControlId = Guid.Parse("24511bf5-20a4-4eb9-b365-3423b0fbb0e3");

            tblItemRefGradPoints_1_6.Key = Key16.Parse("2341");

            tblGradingPoint_1.AddOrSet(tblItemRefGradPoints_1_6);


            ITableItemRefGradingPoint tblItemRefGradPoints_1_7 = tblGradingPoint_1.CreateItem();
            tblItemRefGradPoints_1_7.FabricPieceKey = Key16.Parse("52");

            IGradingPointDependencyRef dependencyRef_1_7_1 = tblItemRefGradPoints_1_7.CreateDependency(GradingPointDependendyKind.Mirror);
            dependencyRef_1_7_1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependencyRef_1_7_1.KindMirrorGradingPointMirrored = Key16.Parse("2343");

            tblItemRefGradPoints_1_7.AddDependency(dependencyRef_1_7_1);
            tblItemRefGradPoints_1_7.ShapeTypeControlId = Guid.Parse("24511bf5-20a4-4eb9-b365-3423b0fbb0e3");

            tblItemRefGradPoints_1_7.Key = Key16.Parse("2344");

            tblGradingPoint_1.AddOrSet(tblItemRefGradPoints_1_7);


            ITableItemRefGradingPoint tblItemRefGradPoints_1_8 = tblGradingPoint_1.CreateItem();
            tblItemRefGradPoints_1_8.FabricPieceKey = Key16.Parse("52");

            IGradingPointDependencyRef dependencyRef_1_8_1 = tblItemRefGradPoints_1_8.CreateDependency(GradingPointDependendyKind.Mirror);
            dependencyRef_1_8_1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependencyRef_1_8_1.KindMirrorGradingPointMirrored = Key16.Parse("2341");

            tblItemRefGradPoints_1_8.AddDependency(dependencyRef_1_8_1);
            tblItemRefGradPoints_1_8.ShapeTypeControlId = Guid.Parse("24511bf5-20a4-4eb9-b365-3423b0fbb0e3");

            tblItemRefGradPoints_1_8.Key = Key16.Parse("2342");

            tblGradingPoint_1.AddOrSet(tblItemRefGradPoints_1_8);
            #endregion

            #region Shape Sizes & Shape

            // Looks up the size whose Id equals the selected size GUID. FirstOrDefault returns
            // null when no size matches, which is the case that creates a new size.
            IShapeSizeData shapeSize = shapeData.ShapeSizes.FirstOrDefault(size => size.Id == Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));
            if (shapeSize is null)
            {
                // A newly created size is named "M", flagged as base and given the selected GUID.
                // When a matching size already exists, its name and IsBase flag are left
                // untouched.
                shapeSize = shapeData.CreateShapeSize("M");
                shapeSize.IsBase = true;
                shapeSize.Id = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            }


            // Piece 51 is detected by the numeric Key of each single shape's FabricPieceKey. If no
            // such shape exists, a fresh single shape is built; otherwise the four lines are
            // merged into the existing one.
            if (!shapeSize.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 51))
            {
                // The new single shape is created under shapeSize. CreateBaseShapeElement runs
                // before BaseShapeElement is read a few lines further down, so the element
                // configured there is the one created here.
                ISingleShapeData fabric_51 = shapeData.CreateNewSingleShape(shapeSize);

                fabric_51.CreateBaseShapeElement();
                // Both pieces use SetDimension(150, 187) and ShapeInputType.Grading. Piece key 51
                // is set to the value the Any check above tests for.
                fabric_51.SetDimension(150, 187);

                fabric_51.ShapeInputType = ShapeInputType.Grading;
                fabric_51.FabricPieceKey = Key16.Parse("51");

                IShapeElementData baseShape = fabric_51.BaseShapeElement;
                baseShape.GeometryMirrorType = MirrorKind.None;

                // Line keys are added in the order 34100, 34300, 34200, 34400, not in numeric
                // order. Each key has a matching row with the same Key in TableShapeLine below.
                baseShape.AddShapeLineKey(new Key16(34100));
                baseShape.AddShapeLineKey(new Key16(34300));
                baseShape.AddShapeLineKey(new Key16(34200));
                baseShape.AddShapeLineKey(new Key16(34400));

                // The shape line table belongs to this single shape, not to shapeData.Grading. As
                // a result, piece 51 and piece 52 each carry their own rows under the same keys,
                // 34100 to 34400.
                ITableRefShapeLine tblShapeLine_1 = fabric_51.TableShapeLine;

                ITableItemRefShapeLine tblItemRefShLine_2_1 = tblShapeLine_1.CreateItem();
                tblItemRefShLine_2_1.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
                tblItemRefShLine_2_1.LineSteppingXInStitches = 0;
                tblItemRefShLine_2_1.LineSteppingYInStitches = 0;
                tblItemRefShLine_2_1.SteppingFactor = 0;
                // Line size is given both in stitches (-19, 22) and in centimetres (-6.0, 6.0) as
                // independent fields. Nothing here converts between them, so both pairs should be
                // edited together.
                tblItemRefShLine_2_1.LineSizeXInStitches = -19;
                tblItemRefShLine_2_1.LineSizeYInStitches = 22;
                tblItemRefShLine_2_1.LineSizeXInCm = -6.0d;
                tblItemRefShLine_2_1.LineSizeYInCm = 6.0d;
                tblItemRefShLine_2_1.SteppingFactorHandKnitting = 0;
                tblItemRefShLine_2_1.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                tblItemRefShLine_2_1.IsDynamicLineFunction = true;
                tblItemRefShLine_2_1.GradingPointKey = Key16.Parse("1341");
                tblItemRefShLine_2_1.Key = Key16.Parse("34100");
                tblItemRefShLine_2_1.ItemColor = new DataColor("#ff80c0c0");

                tblShapeLine_1.AddOrSet(tblItemRefShLine_2_1);


                ITableItemRefShapeLine tblItemRefShLine_2_2 = tblShapeLine_1.CreateItem();
                tblItemRefShLine_2_2.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
                tblItemRefShLine_2_2.LineLocationForMainLine = LineLocation.RightHalf;
                tblItemRefShLine_2_2.LineSteppingXInStitches = 0;
                tblItemRefShLine_2_2.LineSteppingYInStitches = 0;
                tblItemRefShLine_2_2.SteppingFactor = 0;
                tblItemRefShLine_2_2.LineSizeXInStitches = -19;
                tblItemRefShLine_2_2.LineSizeYInStitches = 22;
                tblItemRefShLine_2_2.LineSizeXInCm = -6.0d;
                tblItemRefShLine_2_2.LineSizeYInCm = 6.0d;
                tblItemRefShLine_2_2.SteppingFactorHandKnitting = 0;
                tblItemRefShLine_2_2.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                tblItemRefShLine_2_2.IsDynamicLineFunction = true;
                tblItemRefShLine_2_2.GradingPointKey = Key16.Parse("1342");
                tblItemRefShLine_2_2.Key = Key16.Parse("34200");
                tblItemRefShLine_2_2.ItemColor = new DataColor("#ffff40c0");

                tblShapeLine_1.AddOrSet(tblItemRefShLine_2_2);


                ITableItemRefShapeLine tblItemRefShLine_2_3 = tblShapeLine_1.CreateItem();
                tblItemRefShLine_2_3.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                tblItemRefShLine_2_3.LineSteppingXInStitches = 10;
                tblItemRefShLine_2_3.LineSteppingYInStitches = 0;
                tblItemRefShLine_2_3.LineSizeXInStitches = 0;
                tblItemRefShLine_2_3.LineSizeYInStitches = 30;
                tblItemRefShLine_2_3.LineSizeXInCm = 0.0d;
                tblItemRefShLine_2_3.LineSizeYInCm = 10.0d;
                tblItemRefShLine_2_3.SteppingFactorHandKnitting = 0;
                tblItemRefShLine_2_3.IsDynamicLineFunction = true;
                tblItemRefShLine_2_3.GradingPointKey = Key16.Parse("1343");
                tblItemRefShLine_2_3.Key = Key16.Parse("34300");
                tblItemRefShLine_2_3.ItemColor = new DataColor("#ffc04000");

                tblShapeLine_1.AddOrSet(tblItemRefShLine_2_3);


                ITableItemRefShapeLine tblItemRefShLine_2_4 = tblShapeLine_1.CreateItem();
                tblItemRefShLine_2_4.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                tblItemRefShLine_2_4.LineLocationForMainLine = LineLocation.RightHalf;
                tblItemRefShLine_2_4.LineSteppingXInStitches = 10;
                tblItemRefShLine_2_4.LineSteppingYInStitches = 0;
                tblItemRefShLine_2_4.LineSizeXInStitches = 0;
                tblItemRefShLine_2_4.LineSizeYInStitches = 30;
                tblItemRefShLine_2_4.LineSizeXInCm = 0.0d;
                tblItemRefShLine_2_4.LineSizeYInCm = 10.0d;
                tblItemRefShLine_2_4.SteppingFactorHandKnitting = 0;
                tblItemRefShLine_2_4.IsDynamicLineFunction = true;
                tblItemRefShLine_2_4.GradingPointKey = Key16.Parse("1344");
                tblItemRefShLine_2_4.Key = Key16.Parse("34400");
                tblItemRefShLine_2_4.ItemColor = new DataColor("#ff8c632b");

                tblShapeLine_1.AddOrSet(tblItemRefShLine_2_4);
            }
            else
            {
                // This branch runs only when a piece 51 shape exists under the size, so
                // FirstOrDefault finds it here with the same predicate the Any check used.
                ISingleShapeData fabric_51 = shapeSize.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 51);
                IShapeElementData baseShape = fabric_51.BaseShapeElement;

                // The first existing line key divisible by 200 becomes the insertion reference.
                // For example, 34200 % 200 is 0 and would qualify, while 34100 % 200 is 100 and
                // would not. If no key qualifies, FirstOrDefault yields default(Key16).
                Key16 firstCurveKey = baseShape.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
                // 34100 and then 34300 are inserted relative to firstCurveKey, while 34200 and
                // 34400 go through AddShapeLineKey, as in the new-shape branch.
                baseShape.InsertShapeLineKey(new Key16(34100), firstCurveKey);
                baseShape.InsertShapeLineKey(new Key16(34300), firstCurveKey);
                baseShape.AddShapeLineKey(new Key16(34200));
                baseShape.AddShapeLineKey(new Key16(34400));

                // The rows below are identical to the new-shape branch for piece 51 but go into
                // the existing table, so an edit to one branch has to be copied to the other.
                ITableRefShapeLine tblShapeLine_1 = fabric_51.TableShapeLine;

                ITableItemRefShapeLine tblItemRefShLine_2_1 = tblShapeLine_1.CreateItem();
                tblItemRefShLine_2_1.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
                tblItemRefShLine_2_1.LineSteppingXInStitches = 0;
                tblItemRefShLine_2_1.LineSteppingYInStitches = 0;
                tblItemRefShLine_2_1.SteppingFactor = 0;
                tblItemRefShLine_2_1.LineSizeXInStitches = -19;
                tblItemRefShLine_2_1.LineSizeYInStitches = 22;
                tblItemRefShLine_2_1.LineSizeXInCm = -6.0d;
                tblItemRefShLine_2_1.LineSizeYInCm = 6.0d;
                tblItemRefShLine_2_1.SteppingFactorHandKnitting = 0;
                tblItemRefShLine_2_1.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                tblItemRefShLine_2_1.IsDynamicLineFunction = true;
                tblItemRefShLine_2_1.GradingPointKey = Key16.Parse("1341");
                tblItemRefShLine_2_1.Key = Key16.Parse("34100");
                tblItemRefShLine_2_1.ItemColor = new DataColor("#ff80c0c0");

                tblShapeLine_1.AddOrSet(tblItemRefShLine_2_1);


                ITableItemRefShapeLine tblItemRefShLine_2_2 = tblShapeLine_1.CreateItem();
                tblItemRefShLine_2_2.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
                tblItemRefShLine_2_2.LineLocationForMainLine = LineLocation.RightHalf;
                tblItemRefShLine_2_2.LineSteppingXInStitches = 0;
                tblItemRefShLine_2_2.LineSteppingYInStitches = 0;
                tblItemRefShLine_2_2.SteppingFactor = 0;
                tblItemRefShLine_2_2.LineSizeXInStitches = -19;
                tblItemRefShLine_2_2.LineSizeYInStitches = 22;
                tblItemRefShLine_2_2.LineSizeXInCm = -6.0d;
                tblItemRefShLine_2_2.LineSizeYInCm = 6.0d;
                tblItemRefShLine_2_2.SteppingFactorHandKnitting = 0;
                tblItemRefShLine_2_2.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                tblItemRefShLine_2_2.IsDynamicLineFunction = true;
                tblItemRefShLine_2_2.GradingPointKey = Key16.Parse("1342");
                tblItemRefShLine_2_2.Key = Key16.Parse("34200");
                tblItemRefShLine_2_2.ItemColor = new DataColor("#ffff40c0");

                tblShapeLine_1.AddOrSet(tblItemRefShLine_2_2);


                ITableItemRefShapeLine tblItemRefShLine_2_3 = tblShapeLine_1.CreateItem();
                tblItemRefShLine_2_3.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                tblItemRefShLine_2_3.LineSteppingXInStitches = 10;
                tblItemRefShLine_2_3.LineSteppingYInStitches = 0;
                tblItemRefShLine_2_3.LineSizeXInStitches = 0;
                tblItemRefShLine_2_3.LineSizeYInStitches = 30;
                tblItemRefShLine_2_3.LineSizeXInCm = 0.0d;
                tblItemRefShLine_2_3.LineSizeYInCm = 10.0d;
                tblItemRefShLine_2_3.SteppingFactorHandKnitting = 0;
                tblItemRefShLine_2_3.IsDynamicLineFunction = true;
                tblItemRefShLine_2_3.GradingPointKey = Key16.Parse("1343");
                tblItemRefShLine_2_3.Key = Key16.Parse("34300");
                tblItemRefShLine_2_3.ItemColor = new DataColor("#ffc04000");

                tblShapeLine_1.AddOrSet(tblItemRefShLine_2_3);


                ITableItemRefShapeLine tblItemRefShLine_2_4 = tblShapeLine_1.CreateItem();
                tblItemRefShLine_2_4.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                tblItemRefShLine_2_4.LineLocationForMainLine = LineLocation.RightHalf;
                tblItemRefShLine_2_4.LineSteppingXInStitches = 10;
                tblItemRefShLine_2_4.LineSteppingYInStitches = 0;
                tblItemRefShLine_2_4.LineSizeXInStitches = 0;
                tblItemRefShLine_2_4.LineSizeYInStitches = 30;
                tblItemRefShLine_2_4.LineSizeXInCm = 0.0d;
                tblItemRefShLine_2_4.LineSizeYInCm = 10.0d;
                tblItemRefShLine_2_4.SteppingFactorHandKnitting = 0;
                tblItemRefShLine_2_4.IsDynamicLineFunction = true;
                tblItemRefShLine_2_4.GradingPointKey = Key16.Parse("1344");
                tblItemRefShLine_2_4.Key = Key16.Parse("34400");
                tblItemRefShLine_2_4.ItemColor = new DataColor("#ff8c632b");

                tblShapeLine_1.AddOrSet(tblItemRefShLine_2_4);
            }

            // Piece 52 follows the same create-or-extend pattern but is checked on its own. One
            // piece can therefore take the create branch while the other extends an existing
            // shape.
            if (!shapeSize.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 52))
            {
                ISingleShapeData fabric_52 = shapeData.CreateNewSingleShape(shapeSize);

                fabric_52.CreateBaseShapeElement();
                fabric_52.SetDimension(150, 187);

                fabric_52.ShapeInputType = ShapeInputType.Grading;
                fabric_52.FabricPieceKey = Key16.Parse("52");

                IShapeElementData baseShape = fabric_52.BaseShapeElement;
                baseShape.GeometryMirrorType = MirrorKind.None;

                baseShape.AddShapeLineKey(new Key16(34100));
                baseShape.AddShapeLineKey(new Key16(34300));
                baseShape.AddShapeLineKey(new Key16(34200));
                baseShape.AddShapeLineKey(new Key16(34400));
                ITableRefShapeLine tblShapeLine_1 = fabric_52.TableShapeLine;

                ITableItemRefShapeLine tblItemRefShLine_2_1 = tblShapeLine_1.CreateItem();
                tblItemRefShLine_2_1.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
                tblItemRefShLine_2_1.LineSteppingXInStitches = 0;
                tblItemRefShLine_2_1.LineSteppingYInStitches = 0;
                tblItemRefShLine_2_1.SteppingFactor = 0;
                tblItemRefShLine_2_1.LineSizeXInStitches = -19;
                tblItemRefShLine_2_1.LineSizeYInStitches = 22;
                tblItemRefShLine_2_1.LineSizeXInCm = -6.0d;
                tblItemRefShLine_2_1.LineSizeYInCm = 6.0d;
                tblItemRefShLine_2_1.SteppingFactorHandKnitting = 0;
                tblItemRefShLine_2_1.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                tblItemRefShLine_2_1.IsDynamicLineFunction = true;
                // Piece 52 lines bind to the 23xx grading points: 34100 to 2341, 34200 to 2342,
                // 34300 to 2343 and 34400 to 2344.
                tblItemRefShLine_2_1.GradingPointKey = Key16.Parse("2341");
                tblItemRefShLine_2_1.Key = Key16.Parse("34100");
                tblItemRefShLine_2_1.ItemColor = new DataColor("#ff80c0c0");

                tblShapeLine_1.AddOrSet(tblItemRefShLine_2_1);


                ITableItemRefShapeLine tblItemRefShLine_2_2 = tblShapeLine_1.CreateItem();
                tblItemRefShLine_2_2.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
                tblItemRefShLine_2_2.LineLocationForMainLine = LineLocation.RightHalf;
                tblItemRefShLine_2_2.LineSteppingXInStitches = 0;
                tblItemRefShLine_2_2.LineSteppingYInStitches = 0;
                tblItemRefShLine_2_2.SteppingFactor = 0;
                tblItemRefShLine_2_2.LineSizeXInStitches = -19;
                tblItemRefShLine_2_2.LineSizeYInStitches = 22;
                tblItemRefShLine_2_2.LineSizeXInCm = -6.0d;
                tblItemRefShLine_2_2.LineSizeYInCm = 6.0d;
                tblItemRefShLine_2_2.SteppingFactorHandKnitting = 0;
                tblItemRefShLine_2_2.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                tblItemRefShLine_2_2.IsDynamicLineFunction = true;
                tblItemRefShLine_2_2.GradingPointKey = Key16.Parse("2342");
                tblItemRefShLine_2_2.Key = Key16.Parse("34200");
                tblItemRefShLine_2_2.ItemColor = new DataColor("#ffff40c0");

                tblShapeLine_1.AddOrSet(tblItemRefShLine_2_2);


                ITableItemRefShapeLine tblItemRefShLine_2_3 = tblShapeLine_1.CreateItem();
                tblItemRefShLine_2_3.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                tblItemRefShLine_2_3.LineSteppingXInStitches = 0;
                tblItemRefShLine_2_3.LineSteppingYInStitches = 38;
                tblItemRefShLine_2_3.LineSizeXInStitches = 0;
                tblItemRefShLine_2_3.LineSizeYInStitches = 30;
                tblItemRefShLine_2_3.LineSizeXInCm = 0.0d;
                tblItemRefShLine_2_3.LineSizeYInCm = 10.0d;
                tblItemRefShLine_2_3.SteppingFactorHandKnitting = 0;
                tblItemRefShLine_2_3.IsDynamicLineFunction = true;
                tblItemRefShLine_2_3.GradingPointKey = Key16.Parse("2343");
                tblItemRefShLine_2_3.Key = Key16.Parse("34300");
                tblItemRefShLine_2_3.ItemColor = new DataColor("#ffc04000");

                tblShapeLine_1.AddOrSet(tblItemRefShLine_2_3);


                ITableItemRefShapeLine tblItemRefShLine_2_4 = tblShapeLine_1.CreateItem();
                tblItemRefShLine_2_4.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                tblItemRefShLine_2_4.LineLocationForMainLine = LineLocation.RightHalf;
                tblItemRefShLine_2_4.LineSteppingXInStitches = 0;
                tblItemRefShLine_2_4.LineSteppingYInStitches = 38;
                tblItemRefShLine_2_4.LineSizeXInStitches = 0;
                tblItemRefShLine_2_4.LineSizeYInStitches = 30;
                tblItemRefShLine_2_4.LineSizeXInCm = 0.0d;
                tblItemRefShLine_2_4.LineSizeYInCm = 10.0d;
                tblItemRefShLine_2_4.SteppingFactorHandKnitting = 0;
                tblItemRefShLine_2_4.IsDynamicLineFunction = true;
                tblItemRefShLine_2_4.GradingPointKey = Key16.Parse("2344");
                tblItemRefShLine_2_4.Key = Key16.Parse("34400");
                tblItemRefShLine_2_4.ItemColor = new DataColor("#ff8c632b");

                tblShapeLine_1.AddOrSet(tblItemRefShLine_2_4);
            }
            else
            {
                // Extend branch for piece 52. It inserts around the first key divisible by 200, as
                // for piece 51, and binds its rows to 2341 through 2344.
                ISingleShapeData fabric_52 = shapeSize.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 52);
                IShapeElementData baseShape = fabric_52.BaseShapeElement;

                Key16 firstCurveKey = baseShape.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
                baseShape.InsertShapeLineKey(new Key16(34100), firstCurveKey);
                baseShape.InsertShapeLineKey(new Key16(34300), firstCurveKey);
                baseShape.AddShapeLineKey(new Key16(34200));
                baseShape.AddShapeLineKey(new Key16(34400));

                // These rows duplicate the create branch for piece 52, including the 38-stitch Y
                // stepping on 34300 and 34400, so the two copies have to be kept in step.
                ITableRefShapeLine tblShapeLine_1 = fabric_52.TableShapeLine;

                ITableItemRefShapeLine tblItemRefShLine_2_1 = tblShapeLine_1.CreateItem();
                tblItemRefShLine_2_1.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
                tblItemRefShLine_2_1.LineSteppingXInStitches = 0;
                tblItemRefShLine_2_1.LineSteppingYInStitches = 0;
                tblItemRefShLine_2_1.SteppingFactor = 0;
                tblItemRefShLine_2_1.LineSizeXInStitches = -19;
                tblItemRefShLine_2_1.LineSizeYInStitches = 22;
                tblItemRefShLine_2_1.LineSizeXInCm = -6.0d;
                tblItemRefShLine_2_1.LineSizeYInCm = 6.0d;
                tblItemRefShLine_2_1.SteppingFactorHandKnitting = 0;
                tblItemRefShLine_2_1.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                tblItemRefShLine_2_1.IsDynamicLineFunction = true;
                tblItemRefShLine_2_1.GradingPointKey = Key16.Parse("2341");
                tblItemRefShLine_2_1.Key = Key16.Parse("34100");
                tblItemRefShLine_2_1.ItemColor = new DataColor("#ff80c0c0");

                tblShapeLine_1.AddOrSet(tblItemRefShLine_2_1);


                ITableItemRefShapeLine tblItemRefShLine_2_2 = tblShapeLine_1.CreateItem();
                tblItemRefShLine_2_2.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
                tblItemRefShLine_2_2.LineLocationForMainLine = LineLocation.RightHalf;
                tblItemRefShLine_2_2.LineSteppingXInStitches = 0;
                tblItemRefShLine_2_2.LineSteppingYInStitches = 0;
                tblItemRefShLine_2_2.SteppingFactor = 0;
                tblItemRefShLine_2_2.LineSizeXInStitches = -19;
                tblItemRefShLine_2_2.LineSizeYInStitches = 22;
                tblItemRefShLine_2_2.LineSizeXInCm = -6.0d;
                tblItemRefShLine_2_2.LineSizeYInCm = 6.0d;
                tblItemRefShLine_2_2.SteppingFactorHandKnitting = 0;
                tblItemRefShLine_2_2.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                tblItemRefShLine_2_2.IsDynamicLineFunction = true;
                tblItemRefShLine_2_2.GradingPointKey = Key16.Parse("2342");
                tblItemRefShLine_2_2.Key = Key16.Parse("34200");
                tblItemRefShLine_2_2.ItemColor = new DataColor("#ffff40c0");

                tblShapeLine_1.AddOrSet(tblItemRefShLine_2_2);


                // Same values as 34300 in the create branch: AngularInsideForm, Y stepping of 38,
                // and a Y size of 30 stitches or 10.0 cm.
                ITableItemRefShapeLine tblItemRefShLine_2_3 = tblShapeLine_1.CreateItem();
                tblItemRefShLine_2_3.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                tblItemRefShLine_2_3.LineSteppingXInStitches = 0;
                tblItemRefShLine_2_3.LineSteppingYInStitches = 38;
                tblItemRefShLine_2_3.LineSizeXInStitches = 0;
                tblItemRefShLine_2_3.LineSizeYInStitches = 30;
                tblItemRefShLine_2_3.LineSizeXInCm = 0.0d;
                tblItemRefShLine_2_3.LineSizeYInCm = 10.0d;
                tblItemRefShLine_2_3.SteppingFactorHandKnitting = 0;
                tblItemRefShLine_2_3.IsDynamicLineFunction = true;
                tblItemRefShLine_2_3.GradingPointKey = Key16.Parse("2343");
                tblItemRefShLine_2_3.Key = Key16.Parse("34300");
                tblItemRefShLine_2_3.ItemColor = new DataColor("#ffc04000");

                tblShapeLine_1.AddOrSet(tblItemRefShLine_2_3);


                ITableItemRefShapeLine tblItemRefShLine_2_4 = tblShapeLine_1.CreateItem();
                tblItemRefShLine_2_4.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                tblItemRefShLine_2_4.LineLocationForMainLine = LineLocation.RightHalf;
                tblItemRefShLine_2_4.LineSteppingXInStitches = 0;
                tblItemRefShLine_2_4.LineSteppingYInStitches = 38;
                tblItemRefShLine_2_4.LineSizeXInStitches = 0;
                tblItemRefShLine_2_4.LineSizeYInStitches = 30;
                tblItemRefShLine_2_4.LineSizeXInCm = 0.0d;
                tblItemRefShLine_2_4.LineSizeYInCm = 10.0d;
                tblItemRefShLine_2_4.SteppingFactorHandKnitting = 0;
                tblItemRefShLine_2_4.IsDynamicLineFunction = true;
                tblItemRefShLine_2_4.GradingPointKey = Key16.Parse("2344");
                tblItemRefShLine_2_4.Key = Key16.Parse("34400");
                tblItemRefShLine_2_4.ItemColor = new DataColor("#ff8c632b");

                tblShapeLine_1.AddOrSet(tblItemRefShLine_2_4);
            }
            #endregion
        }
    }
}
