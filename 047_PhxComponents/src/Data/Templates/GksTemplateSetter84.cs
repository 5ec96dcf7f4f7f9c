/*
 * Fills the grading tables of a shape collection with one fixed pattern, then adds a single shape
 * that uses them. The grading part adds one measurement (key 8600), one formula (key 18100), two
 * dimensionings (18165, 8665), seven grading points and one fabric piece (key 65). The shape part
 * finds or creates the size whose id is also written as the selected size, builds a single shape
 * for it with six shape lines and one mark. Every item refers to others only through Key16 values
 * and one shared size id, so a changed key or id must be changed at each place it is used. The
 * only state touched is the collection passed in.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using System.Linq;
using UnionKeKeyOrId = Phx.Components.Data.PatternData.UnionKeKeyOrId;

namespace Phx.Components.Data.Templates
{
    /// <summary>
    /// The fixed interop GUID gives this setter a stable identity that stays the same when the
    /// class is renamed or moved.
    /// </summary>
    [System.Runtime.InteropServices.Guid("4a7e52e5-0610-4607-bfe0-3fd83e683b04")]
    public sealed class GksTemplateSetter84 : IGksTemplateSetter
    {
        /// <summary>
        /// Every item follows the same steps: CreateItem on a table, set its properties, attach any
        /// child data created through the item itself, then AddOrSet on the same table. The Key is
        /// always assigned before AddOrSet is called. Items added early are referred to by key from
        /// items added later, for example fabric piece 65 and grading point 15301.
        /// </summary>
        public void SetTemplateData(IShapeCollection shapeData)
        {
            // This size id string appears again in every size-specific record, in the size lookup
            // and in the fallback size creation. All copies must match, or the records and the
            // selected size would point at different sizes.
            shapeData.Grading.SelectedShapeSizeId = System.Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // The measurement table gets a single item. Its key 8600 is used again as the
            // MeasurementKey of dimensioning 8665 further down.
            ITableRefMeasurement tableMeasurement = shapeData.Grading.TableMeasurement;
            ITableItemRefMeasurement tableItemMeasurement = tableMeasurement.CreateItem();
            tableItemMeasurement.ShapeTypeControlId = System.Guid.Parse("399f79c6-c7cc-49f2-8640-af0d529c2f1e");
            // Key16.Parse turns the decimal text into a key. The same key built from a ushort, as
            // in the formula references below, is written new Key16((ushort)8600).
            tableItemMeasurement.Key = Key16.Parse("8600");
            tableItemMeasurement.Description = "gid:{74f951aa-21f8-4da5-bcbc-854f564a0e44}";
            // Size-specific data is created through the item and attached with
            // AddSizeSpecificMeasurementOrFormulaData. The only value it gives here is a length of
            // 2 cm for the one size this template sets up.
            ISizeSpecificMeasurementOrFormulaData sizeSpecificMeasurementOrFormula = tableItemMeasurement.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecificMeasurementOrFormula.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecificMeasurementOrFormula.LengthInCm = 2;
            tableItemMeasurement.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurementOrFormula);
            tableMeasurement.AddOrSet(tableItemMeasurement);
            // The formula item is added under key 18100, which dimensioning 18165 names as its
            // FormulaKey.
            ITableRefFormula tableFormula = shapeData.Grading.TableFormula;
            ITableItemRefFormula tableItemFormula = tableFormula.CreateItem();
            // Read as plain arithmetic, the expression is 2 × 1.08 × √(((M5000−M5600)²/4) +
            // F17100²) + M8400 + M8500. For example, with M5000 = 40, M5600 = 20 and F17100 = 0:
            // (20 × 20)/4 = 100, √100 = 10, 10 × 2 × 1.08 = 21.6. M8400 and M8500 are then added
            // to that result.
            tableItemFormula.FormulaExpression = "Sqrt(([M5000]-[M5600])*([M5000]-[M5600])/4+[F17100]*[F17100])*2*1.08+[M8400]+[M8500]";
            // The list holds one entry for each bracketed reference in the expression, in the
            // order they appear, so repeated references are listed again. The flag is true for the
            // [M…] references and false for the [F…] ones. This gives 8 entries for the 8
            // brackets, and if the expression changes the list has to be kept in step with it.
            tableItemFormula.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[]
            {
                new UsedMeasurementOrFormulaReference(true, new Key16((ushort)5000)),
                new UsedMeasurementOrFormulaReference(true, new Key16((ushort)5600)),
                new UsedMeasurementOrFormulaReference(true, new Key16((ushort)5000)),
                new UsedMeasurementOrFormulaReference(true, new Key16((ushort)5600)),
                new UsedMeasurementOrFormulaReference(false, new Key16((ushort)17100)),
                new UsedMeasurementOrFormulaReference(false, new Key16((ushort)17100)),
                new UsedMeasurementOrFormulaReference(true, new Key16((ushort)8400)),
                new UsedMeasurementOrFormulaReference(true, new Key16((ushort)8500))
            };
            tableItemFormula.ShapeTypeControlId = System.Guid.Parse("399f79c6-c7cc-49f2-8640-af0d529c2f1e");
            // This key is the link that dimensioning 18165 uses through its FormulaKey.
            tableItemFormula.Key = Key16.Parse("18100");
            tableItemFormula.Description = "gid:{ebde43c2-a205-423d-b99f-bb47f6eeaf12}";
            // This size-specific record uses the same size id as all the others. It is attached to
            // the formula item before that item goes into the table.
            ISizeSpecificMeasurementOrFormulaData sizeSpecificMeasurementOrFormulaData = tableItemFormula.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecificMeasurementOrFormulaData.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecificMeasurementOrFormulaData.LengthInCm = -1;
            tableItemFormula.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurementOrFormulaData);
            tableFormula.AddOrSet(tableItemFormula);
            // Two dimensioning items are added. The first depends on formula 18100 and the second
            // on measurement 8600, and both belong to fabric piece 65.
            ITableRefDimensioning tableDimensioning = shapeData.Grading.TableDimensioning;
            ITableItemRefDimensioning tableItemDimensioning = tableDimensioning.CreateItem();
            // Only this first dimensioning sets IsHorizontal. The second item (8665) leaves the
            // value CreateItem gives it.
            tableItemDimensioning.IsHorizontal = true;
            tableItemDimensioning.FabricPieceKey = Key16.Parse("65");
            tableItemDimensioning.ShapeTypeControlId = System.Guid.Parse("399f79c6-c7cc-49f2-8640-af0d529c2f1e");
            tableItemDimensioning.Key = Key16.Parse("18165");
            // FormulaKey 18100 is the formula item added above.
            tableItemDimensioning.FormulaKey = Key16.Parse("18100");
            // A size-specific dimensioning record only carries the size id. It has no value of its
            // own here.
            ISizeSpecificDimensioningData sizeSpecificDimensioning = tableItemDimensioning.CreateSizeSpecificDimensioningData();
            sizeSpecificDimensioning.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            tableItemDimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioning);
            // Each concrete dimensioning spans a start and an end grading point and has a factor
            // and an offset. This item gets two of them: 15301→15302 with offset −4 and
            // 15303→15304 with offset +4, both with factor 1.
            IConcreteDimensioningData concreteDimensioning = tableItemDimensioning.CreateConcreteDimensioningData();
            concreteDimensioning.StartGradingPointKey = Key16.Parse("15301");
            concreteDimensioning.EndGradingPointKey = Key16.Parse("15302");
            concreteDimensioning.Factor = 1;
            concreteDimensioning.Offset = -4;
            tableItemDimensioning.AddConcreteDimensioningData(concreteDimensioning);
            // A second record is created rather than the first one being reused. Both are added to
            // the same item, in the order they are created.
            IConcreteDimensioningData concreteDimensioning2 = tableItemDimensioning.CreateConcreteDimensioningData();
            concreteDimensioning2.StartGradingPointKey = Key16.Parse("15303");
            concreteDimensioning2.EndGradingPointKey = Key16.Parse("15304");
            concreteDimensioning2.Factor = 1;
            concreteDimensioning2.Offset = 4;
            tableItemDimensioning.AddConcreteDimensioningData(concreteDimensioning2);
            // After AddOrSet the variable gets a new item from CreateItem before anything else is
            // set, so no further property is written to item 18165 through it.
            tableDimensioning.AddOrSet(tableItemDimensioning);
            tableItemDimensioning = tableDimensioning.CreateItem();
            tableItemDimensioning.FabricPieceKey = Key16.Parse("65");
            tableItemDimensioning.ShapeTypeControlId = System.Guid.Parse("399f79c6-c7cc-49f2-8640-af0d529c2f1e");
            tableItemDimensioning.Key = Key16.Parse("8665");
            // MeasurementKey 8600 is the measurement item added first. This item sets
            // MeasurementKey where item 18165 sets FormulaKey.
            tableItemDimensioning.MeasurementKey = Key16.Parse("8600");
            ISizeSpecificDimensioningData sizeSpecificDimensioning2 = tableItemDimensioning.CreateSizeSpecificDimensioningData();
            sizeSpecificDimensioning2.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            tableItemDimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioning2);
            // Both concrete records of this item start at grading point 15301. They end at 15303
            // and at 15305, each with factor 1 and offset −4.
            IConcreteDimensioningData concreteDimensioning3 = tableItemDimensioning.CreateConcreteDimensioningData();
            concreteDimensioning3.StartGradingPointKey = Key16.Parse("15301");
            concreteDimensioning3.EndGradingPointKey = Key16.Parse("15303");
            concreteDimensioning3.Factor = 1;
            concreteDimensioning3.Offset = -4;
            tableItemDimensioning.AddConcreteDimensioningData(concreteDimensioning3);
            IConcreteDimensioningData concreteDimensioning4 = tableItemDimensioning.CreateConcreteDimensioningData();
            concreteDimensioning4.StartGradingPointKey = Key16.Parse("15301");
            concreteDimensioning4.EndGradingPointKey = Key16.Parse("15305");
            concreteDimensioning4.Factor = 1;
            concreteDimensioning4.Offset = -4;
            tableItemDimensioning.AddConcreteDimensioningData(concreteDimensioning4);
            tableDimensioning.AddOrSet(tableItemDimensioning);
            // The grading points are 65470, then 15301 to 15306, and all belong to fabric piece
            // 65. Only 65470 sets OriginKind, to Individual, and it depends only on the position
            // of 15301.
            ITableRefGradingPoint tableGradingPoint = shapeData.Grading.TableGradingPoint;
            ITableItemRefGradingPoint tableItemGradingPoint = tableGradingPoint.CreateItem();
            tableItemGradingPoint.FabricPieceKey = Key16.Parse("65");
            tableItemGradingPoint.ShapeTypeControlId = System.Guid.Parse("399f79c6-c7cc-49f2-8640-af0d529c2f1e");
            tableItemGradingPoint.OriginKind = OriginKind.Individual;
            // CreateDependency is given the kind first. Only the matching Kind… property is then
            // set, here KindPositionGradingPoint.
            IGradingPointDependencyRef gradingPointDependency = tableItemGradingPoint.CreateDependency(GradingPointDependendyKind.Position);
            gradingPointDependency.KindPositionGradingPoint = Key16.Parse("15301");
            tableItemGradingPoint.AddDependency(gradingPointDependency);
            tableItemGradingPoint.Key = Key16.Parse("65470");
            tableGradingPoint.AddOrSet(tableItemGradingPoint);
            // Point 15301 has two dependencies: it mirrors 15302 on the vertical axis and takes
            // the position of 65470. Point 65470 in turn takes the position of 15301, so each of
            // the two names the other.
            tableItemGradingPoint = tableGradingPoint.CreateItem();
            tableItemGradingPoint.FabricPieceKey = Key16.Parse("65");
            IGradingPointDependencyRef gradingPointDependency2 = tableItemGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPointDependency2.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPointDependency2.KindMirrorGradingPointMirrored = Key16.Parse("15302");
            tableItemGradingPoint.AddDependency(gradingPointDependency2);
            tableItemGradingPoint.ShapeTypeControlId = System.Guid.Parse("399f79c6-c7cc-49f2-8640-af0d529c2f1e");
            // The second dependency is added after the mirror one. The order of AddDependency
            // calls is the order in which they are attached to the item.
            IGradingPointDependencyRef gradingPointDependency3 = tableItemGradingPoint.CreateDependency(GradingPointDependendyKind.Position);
            gradingPointDependency3.KindPositionGradingPoint = Key16.Parse("65470");
            tableItemGradingPoint.AddDependency(gradingPointDependency3);
            // For grading points the Key is set after the dependencies, but always before
            // AddOrSet.
            tableItemGradingPoint.Key = Key16.Parse("15301");
            tableGradingPoint.AddOrSet(tableItemGradingPoint);
            // The remaining points come in mirror pairs on the vertical axis: 15301↔15302,
            // 15303↔15304 and 15305↔15306. Each point names its partner, and each of these points
            // later anchors one shape line.
            tableItemGradingPoint = tableGradingPoint.CreateItem();
            tableItemGradingPoint.FabricPieceKey = Key16.Parse("65");
            IGradingPointDependencyRef gradingPointDependency4 = tableItemGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPointDependency4.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPointDependency4.KindMirrorGradingPointMirrored = Key16.Parse("15301");
            tableItemGradingPoint.AddDependency(gradingPointDependency4);
            tableItemGradingPoint.ShapeTypeControlId = System.Guid.Parse("399f79c6-c7cc-49f2-8640-af0d529c2f1e");
            tableItemGradingPoint.Key = Key16.Parse("15302");
            tableGradingPoint.AddOrSet(tableItemGradingPoint);
            // Point 15303 mirrors 15304, and the next item, 15304, mirrors 15303 back.
            tableItemGradingPoint = tableGradingPoint.CreateItem();
            tableItemGradingPoint.FabricPieceKey = Key16.Parse("65");
            IGradingPointDependencyRef gradingPointDependency5 = tableItemGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPointDependency5.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPointDependency5.KindMirrorGradingPointMirrored = Key16.Parse("15304");
            tableItemGradingPoint.AddDependency(gradingPointDependency5);
            tableItemGradingPoint.ShapeTypeControlId = System.Guid.Parse("399f79c6-c7cc-49f2-8640-af0d529c2f1e");
            tableItemGradingPoint.Key = Key16.Parse("15303");
            tableGradingPoint.AddOrSet(tableItemGradingPoint);
            tableItemGradingPoint = tableGradingPoint.CreateItem();
            tableItemGradingPoint.FabricPieceKey = Key16.Parse("65");
            IGradingPointDependencyRef gradingPointDependency6 = tableItemGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPointDependency6.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPointDependency6.KindMirrorGradingPointMirrored = Key16.Parse("15303");
            tableItemGradingPoint.AddDependency(gradingPointDependency6);
            tableItemGradingPoint.ShapeTypeControlId = System.Guid.Parse("399f79c6-c7cc-49f2-8640-af0d529c2f1e");
            tableItemGradingPoint.Key = Key16.Parse("15304");
            tableGradingPoint.AddOrSet(tableItemGradingPoint);
            tableItemGradingPoint = tableGradingPoint.CreateItem();
            tableItemGradingPoint.FabricPieceKey = Key16.Parse("65");
            IGradingPointDependencyRef gradingPointDependency7 = tableItemGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPointDependency7.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPointDependency7.KindMirrorGradingPointMirrored = Key16.Parse("15306");
            tableItemGradingPoint.AddDependency(gradingPointDependency7);
            tableItemGradingPoint.ShapeTypeControlId = System.Guid.Parse("399f79c6-c7cc-49f2-8640-af0d529c2f1e");
            tableItemGradingPoint.Key = Key16.Parse("15305");
            tableGradingPoint.AddOrSet(tableItemGradingPoint);
            tableItemGradingPoint = tableGradingPoint.CreateItem();
            tableItemGradingPoint.FabricPieceKey = Key16.Parse("65");
            IGradingPointDependencyRef gradingPointDependency8 = tableItemGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPointDependency8.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPointDependency8.KindMirrorGradingPointMirrored = Key16.Parse("15305");
            tableItemGradingPoint.AddDependency(gradingPointDependency8);
            tableItemGradingPoint.ShapeTypeControlId = System.Guid.Parse("399f79c6-c7cc-49f2-8640-af0d529c2f1e");
            tableItemGradingPoint.Key = Key16.Parse("15306");
            tableGradingPoint.AddOrSet(tableItemGradingPoint);
            // The single fabric piece gets key 65. The dimensionings, the grading points and the
            // single shape all refer to it through FabricPieceKey 65.
            ITableRefFabricPiece tableFabricPiece = shapeData.Grading.TableFabricPiece;
            ITableItemRefFabricPiece tableItemFabricPiece = tableFabricPiece.CreateItem();
            tableItemFabricPiece.ShapeKind = SingleShapeKind.FullShapeWithOpenings;
            tableItemFabricPiece.PositionAtBody = SingleShapePositionAtBody.Right;
            tableItemFabricPiece.ShapeTypeControlId = System.Guid.Parse("399f79c6-c7cc-49f2-8640-af0d529c2f1e");
            // The vertical reference grading point is 15301. That point also starts three of the
            // four concrete dimensionings.
            tableItemFabricPiece.VerticalReferenceGradingPointKey = Key16.Parse("15301");
            tableItemFabricPiece.CountOfPiecesToKnit = 2;
            tableItemFabricPiece.LinkingRowStitchLengthKey = Key16.Parse("4200");
            tableItemFabricPiece.LinkingRowPosition = LinkingRowPositionKind.WithoutProtectionRow;
            // The protection-row values and the fill value are parsed from id text into
            // UnionKeKeyOrId, rather than given as Key16 keys.
            tableItemFabricPiece.ProtectionRowsRef.WithCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("8d6a2bf2-dece-45a3-8493-64196981b103");
            tableItemFabricPiece.ProtectionRowsRef.WithoutCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("9d8c9677-002d-48fc-a113-29798caf5d16");
            tableItemFabricPiece.FillKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("a1159eba-629b-4cc7-93e3-203586fd1bf1");
            tableItemFabricPiece.Key = Key16.Parse("65");
            tableItemFabricPiece.Name = "gid:{c7bc2407-d3ed-4f52-a244-d0e9ee2f9b16}";
            tableFabricPiece.AddOrSet(tableItemFabricPiece);
            // The size is looked up by the same id set as SelectedShapeSizeId. FirstOrDefault
            // returns null when no size has that id, and in that case one is created below, so
            // running this twice does not add a second size with the same id.
            IShapeSizeData shapeSizeData = shapeData.ShapeSizes.FirstOrDefault((IShapeSizeData size) => size.Id == System.Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));
            if (shapeSizeData == null)
            {
                // A newly created size is named "M" and marked as the base size. Its Id is then
                // set to the id searched for above, so the next lookup finds it.
                shapeSizeData = shapeData.CreateShapeSize("M");
                shapeSizeData.IsBase = true;
                shapeSizeData.Id = System.Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            }
            // The single shape is built for the size found or created above. It is tied to fabric
            // piece 65 and set to the Grading input type.
            ISingleShapeData singleShapeData = shapeData.CreateNewSingleShape(shapeSizeData);
            singleShapeData.CreateBaseShapeElement();
            singleShapeData.SetDimension(160, 190);
            singleShapeData.ShapeInputType = ShapeInputType.Grading;
            singleShapeData.FabricPieceKey = Key16.Parse("65");
            IShapeElementData baseShapeElement = singleShapeData.BaseShapeElement;
            // The base element takes the six shape-line keys in this order: 30100, 30300, 30500,
            // then 30200, 30400, 30600. The first three lines leave LineLocationForMainLine unset,
            // and the last three set it to RightHalf. The table items with these keys are added
            // right after.
            baseShapeElement.GeometryMirrorType = MirrorKind.BothSides;
            baseShapeElement.AddShapeLineKey(new Key16((ushort)30100));
            baseShapeElement.AddShapeLineKey(new Key16((ushort)30300));
            baseShapeElement.AddShapeLineKey(new Key16((ushort)30500));
            baseShapeElement.AddShapeLineKey(new Key16((ushort)30200));
            baseShapeElement.AddShapeLineKey(new Key16((ushort)30400));
            baseShapeElement.AddShapeLineKey(new Key16((ushort)30600));
            // Each shape line is anchored at one grading point, in order: 30100 at 15301, 30200 at
            // 15302 and so on up to 30600 at 15306. Lines with the same size values come in pairs
            // whose grading points mirror each other.
            ITableRefShapeLine tableShapeLine = singleShapeData.TableShapeLine;
            ITableItemRefShapeLine tableItemShapeLine = tableShapeLine.CreateItem();
            tableItemShapeLine.LineSteppingXInStitches = 80;
            tableItemShapeLine.LineSteppingYInStitches = 0;
            tableItemShapeLine.LineSizeXInStitches = 80;
            tableItemShapeLine.LineSizeYInStitches = 0;
            tableItemShapeLine.LineSizeXInCm = 25;
            tableItemShapeLine.LineSizeYInCm = 0;
            tableItemShapeLine.SteppingFactorHandKnitting = 0;
            tableItemShapeLine.IsDynamicLineFunction = true;
            tableItemShapeLine.GradingPointKey = Key16.Parse("15301");
            tableItemShapeLine.Key = Key16.Parse("30100");
            tableItemShapeLine.ItemColor = new DataColor("#ffe9ae5f");
            tableItemShapeLine.FadeOut.Width = 0;
            tableItemShapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            tableItemShapeLine.StitchLengthBorderWidthFront = 0;
            tableItemShapeLine.StitchLengthBorderWidthRear = 0;
            tableItemShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
            tableItemShapeLine.StitchLengthBorderKeyRear = Key16.Empty;
            tableShapeLine.AddOrSet(tableItemShapeLine);
            tableItemShapeLine = tableShapeLine.CreateItem();
            tableItemShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            tableItemShapeLine.LineSteppingXInStitches = 80;
            tableItemShapeLine.LineSteppingYInStitches = 0;
            tableItemShapeLine.LineSizeXInStitches = 80;
            tableItemShapeLine.LineSizeYInStitches = 0;
            tableItemShapeLine.LineSizeXInCm = 25;
            tableItemShapeLine.LineSizeYInCm = 0;
            tableItemShapeLine.SteppingFactorHandKnitting = 0;
            tableItemShapeLine.IsDynamicLineFunction = true;
            tableItemShapeLine.GradingPointKey = Key16.Parse("15302");
            tableItemShapeLine.Key = Key16.Parse("30200");
            tableItemShapeLine.ItemColor = new DataColor("#ffffffa4");
            tableItemShapeLine.FadeOut.Width = 0;
            tableItemShapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            tableItemShapeLine.StitchLengthBorderWidthFront = 0;
            tableItemShapeLine.StitchLengthBorderWidthRear = 0;
            tableItemShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
            tableItemShapeLine.StitchLengthBorderKeyRear = Key16.Empty;
            tableShapeLine.AddOrSet(tableItemShapeLine);
            tableItemShapeLine = tableShapeLine.CreateItem();
            tableItemShapeLine.LineSteppingXInStitches = 0;
            tableItemShapeLine.LineSteppingYInStitches = 0;
            tableItemShapeLine.SteppingFactor = 0;
            tableItemShapeLine.LineSizeXInStitches = 0;
            tableItemShapeLine.LineSizeYInStitches = 8;
            tableItemShapeLine.LineSizeXInCm = 0;
            tableItemShapeLine.LineSizeYInCm = 2;
            tableItemShapeLine.SteppingFactorHandKnitting = 0;
            tableItemShapeLine.IsDynamicLineFunction = true;
            tableItemShapeLine.GradingPointKey = Key16.Parse("15303");
            tableItemShapeLine.Key = Key16.Parse("30300");
            tableItemShapeLine.ItemColor = new DataColor("#ffb88238");
            tableItemShapeLine.FadeOut.Width = 0;
            tableItemShapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            tableItemShapeLine.StitchLengthBorderWidthFront = 0;
            tableItemShapeLine.StitchLengthBorderWidthRear = 0;
            tableItemShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
            tableItemShapeLine.StitchLengthBorderKeyRear = Key16.Empty;
            tableShapeLine.AddOrSet(tableItemShapeLine);
            tableItemShapeLine = tableShapeLine.CreateItem();
            tableItemShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            tableItemShapeLine.LineSteppingXInStitches = 0;
            tableItemShapeLine.LineSteppingYInStitches = 0;
            tableItemShapeLine.SteppingFactor = 0;
            tableItemShapeLine.LineSizeXInStitches = 0;
            tableItemShapeLine.LineSizeYInStitches = 8;
            tableItemShapeLine.LineSizeXInCm = 0;
            tableItemShapeLine.LineSizeYInCm = 2;
            tableItemShapeLine.SteppingFactorHandKnitting = 0;
            tableItemShapeLine.IsDynamicLineFunction = true;
            tableItemShapeLine.GradingPointKey = Key16.Parse("15304");
            tableItemShapeLine.Key = Key16.Parse("30400");
            tableItemShapeLine.ItemColor = new DataColor("#ff98984b");
            tableItemShapeLine.FadeOut.Width = 0;
            tableItemShapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            tableItemShapeLine.StitchLengthBorderWidthFront = 0;
            tableItemShapeLine.StitchLengthBorderWidthRear = 0;
            tableItemShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
            tableItemShapeLine.StitchLengthBorderKeyRear = Key16.Empty;
            tableShapeLine.AddOrSet(tableItemShapeLine);
            tableItemShapeLine = tableShapeLine.CreateItem();
            tableItemShapeLine.LineSteppingXInStitches = 0;
            tableItemShapeLine.LineSteppingYInStitches = 0;
            tableItemShapeLine.SteppingFactor = 0;
            tableItemShapeLine.LineSizeXInStitches = -80;
            tableItemShapeLine.LineSizeYInStitches = 0;
            tableItemShapeLine.LineSizeXInCm = -25;
            tableItemShapeLine.LineSizeYInCm = 0;
            tableItemShapeLine.SteppingFactorHandKnitting = 0;
            tableItemShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            tableItemShapeLine.GradingPointKey = Key16.Parse("15305");
            tableItemShapeLine.Key = Key16.Parse("30500");
            tableItemShapeLine.ItemColor = new DataColor("#ff8c8c46");
            tableItemShapeLine.FadeOut.Width = 0;
            tableItemShapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            tableItemShapeLine.StitchLengthBorderWidthFront = 0;
            tableItemShapeLine.StitchLengthBorderWidthRear = 0;
            tableItemShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
            tableItemShapeLine.StitchLengthBorderKeyRear = Key16.Empty;
            tableShapeLine.AddOrSet(tableItemShapeLine);
            // The last line is the RightHalf partner of 30500 and is anchored at 15306.
            tableItemShapeLine = tableShapeLine.CreateItem();
            tableItemShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            tableItemShapeLine.LineSteppingXInStitches = 0;
            tableItemShapeLine.LineSteppingYInStitches = 0;
            tableItemShapeLine.SteppingFactor = 0;
            tableItemShapeLine.LineSizeXInStitches = -80;
            tableItemShapeLine.LineSizeYInStitches = 0;
            tableItemShapeLine.LineSizeXInCm = -25;
            tableItemShapeLine.LineSizeYInCm = 0;
            tableItemShapeLine.SteppingFactorHandKnitting = 0;
            tableItemShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            tableItemShapeLine.GradingPointKey = Key16.Parse("15306");
            tableItemShapeLine.Key = Key16.Parse("30600");
            tableItemShapeLine.ItemColor = new DataColor("#ffc0dcc0");
            tableItemShapeLine.FadeOut.Width = 0;
            tableItemShapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            tableItemShapeLine.StitchLengthBorderWidthFront = 0;
            tableItemShapeLine.StitchLengthBorderWidthRear = 0;
            tableItemShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
            tableItemShapeLine.StitchLengthBorderKeyRear = Key16.Empty;
            tableShapeLine.AddOrSet(tableItemShapeLine);
            // The one shape mark sits at grading point 65470, which is the point placed through a
            // position dependency on 15301. The mark has content kind KnittingElement and origin
            // kind Individual.
            ITableRefShapeMark tableShapeMark = singleShapeData.TableShapeMark;
            ITableItemRefShapeMark tableItemShapeMark = tableShapeMark.CreateItem();
            tableItemShapeMark.GradingPointKey = Key16.Parse("65470");
            tableItemShapeMark.MarkContentKind = MarkContentKind.KnittingElement;
            tableItemShapeMark.OriginPointAllSizes = OriginKind.Individual;
            // The mark's key 1 is set last, just before AddOrSet, as with the other table items.
            tableItemShapeMark.Key = Key16.Parse("1");
            tableShapeMark.AddOrSet(tableItemShapeMark);
        }
    }
}
