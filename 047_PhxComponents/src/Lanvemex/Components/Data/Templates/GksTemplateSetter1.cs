/*
 * Fills a shape collection with a fixed template for two fabric pieces, keys 51 and 52, under one
 * shape size. The single method writes its parts in this order: the selected size, four rows in
 * the grading dimensioning table, six mirror-linked rows in the grading point table, and finally a
 * size with a single shape and shape lines for each piece. These parts are tied together only by
 * shared keys. Dimensioning rows and shape lines name grading points by key, base shape elements
 * list shape lines by key, and size-specific data and the size share one size GUID. If a piece
 * already has a single shape in that size, its new line keys are added to the existing base
 * element instead of building a new shape. No state is kept between calls, and every write goes
 * into the collection passed in.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.Templates;

/// <summary>
/// Has no fields, so one instance can fill any number of collections. The GUID in this attribute is
/// the same literal that every dimensioning and grading point row below gets as ShapeTypeControlId.
/// </summary>
[Guid("b8f5abc9-ecfc-4e2a-8aa5-af50980a4ce5")]
public sealed class GksTemplateSetter1 : IGksTemplateSetter
{
    /// <summary>
    /// Writes directly into shapeData and its Grading tables, so shapeData must not be null. One
    /// size GUID literal is repeated in several places: the size selection, each size-specific
    /// record, the size lookup and the new size's Id. Changing only some of them would leave
    /// dimensioning data naming a size that this method neither selects nor creates.
    /// </summary>
    public void SetTemplateData(IShapeCollection shapeData)
    {
        // fünf hinzugefügt
        shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

        // All four dimensioning rows are created from this one table and stored back into it.
        ITableRefDimensioning tableDimensioning = shapeData.Grading.TableDimensioning;

        // Each row is finished on a fresh item before it is passed to AddOrSet. The variable is
        // reassigned only through a new CreateItem, so a row that is already stored is not touched
        // again.
        var tableDimensioningItem = tableDimensioning.CreateItem();
        tableDimensioningItem.FabricPieceKey = Key16.Parse("51");
        tableDimensioningItem.ShapeTypeControlId = Guid.Parse("b8f5abc9-ecfc-4e2a-8aa5-af50980a4ce5");
        // In each of the four rows the Key is the FormulaKey or MeasurementKey plus the piece
        // number. For example, 16800 + 51 = 16851 here, and 5600 + 52 = 5652 in the horizontal
        // row.
        tableDimensioningItem.Key = Key16.Parse("16851");
        tableDimensioningItem.FormulaKey = Key16.Parse("16800");

        // Each record follows the same order: create it from the item, set ShapeSizeId, then hand
        // it to the item.
        var tableDimensioningItemDimensioanlSizeSpecificData = tableDimensioningItem.CreateSizeSpecificDimensioningData();
        // new Guid(string) and Guid.Parse accept this format and give equal values, so this
        // matches the size selected at the start.
        tableDimensioningItemDimensioanlSizeSpecificData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

        tableDimensioningItem.AddSizeSpecificDimensioningData(tableDimensioningItemDimensioanlSizeSpecificData);

        var tableDimensioningItempDimensionalConcreteData = tableDimensioningItem.CreateConcreteDimensioningData();

        // Spans grading point 1343 to 1351 on piece 51. The method adds 1351 to the grading point
        // table further down, but it does not add 1343.
        tableDimensioningItempDimensionalConcreteData.StartGradingPointKey = Key16.Parse("1343");
        tableDimensioningItempDimensionalConcreteData.EndGradingPointKey = Key16.Parse("1351");
        tableDimensioningItempDimensionalConcreteData.Factor = 1;
        // All four rows use Factor 1. The offsets are -4 here, 4 and -4 in the next two rows, and
        // 8 in the horizontal row.
        tableDimensioningItempDimensionalConcreteData.Offset = -4;

        tableDimensioningItem.AddConcreteDimensioningData(tableDimensioningItempDimensionalConcreteData);

        // Nothing is written to this row after it is stored.
        tableDimensioning.AddOrSet(tableDimensioningItem);

        // zwei hinzugefügt
        tableDimensioningItem = tableDimensioning.CreateItem();
        tableDimensioningItem.FabricPieceKey = Key16.Parse("52");
        tableDimensioningItem.ShapeTypeControlId = Guid.Parse("b8f5abc9-ecfc-4e2a-8aa5-af50980a4ce5");
        // The second and third rows both belong to piece 52, but their formula keys 17000 and
        // 16800 give them distinct keys, 17052 and 16852.
        tableDimensioningItem.Key = Key16.Parse("17052");
        tableDimensioningItem.FormulaKey = Key16.Parse("17000");

        var tableDimensionalSizeSpecificData = tableDimensioningItem.CreateSizeSpecificDimensioningData();
        tableDimensionalSizeSpecificData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

        tableDimensioningItem.AddSizeSpecificDimensioningData(tableDimensionalSizeSpecificData);

        var tableDimensioningItempDimensionalConcreteData2 = tableDimensioningItem.CreateConcreteDimensioningData();

        // Ends at 2352, which is set up below as the mirror partner of 2351.
        tableDimensioningItempDimensionalConcreteData2.StartGradingPointKey = Key16.Parse("2322");
        tableDimensioningItempDimensionalConcreteData2.EndGradingPointKey = Key16.Parse("2352");
        tableDimensioningItempDimensionalConcreteData2.Factor = 1;
        tableDimensioningItempDimensionalConcreteData2.Offset = 4;

        // The concrete data is attached before the row is stored, the same order used in the first
        // row.
        tableDimensioningItem.AddConcreteDimensioningData(tableDimensioningItempDimensionalConcreteData2);

        tableDimensioning.AddOrSet(tableDimensioningItem);

        // drei hinzugefügt
        tableDimensioningItem = tableDimensioning.CreateItem();
        tableDimensioningItem.FabricPieceKey = Key16.Parse("52");
        tableDimensioningItem.ShapeTypeControlId = Guid.Parse("b8f5abc9-ecfc-4e2a-8aa5-af50980a4ce5");
        tableDimensioningItem.Key = Key16.Parse("16852");
        tableDimensioningItem.FormulaKey = Key16.Parse("16800");

        var tableDimensioningItemDimensioanlSizeSpecificData3 = tableDimensioningItem.CreateSizeSpecificDimensioningData();
        tableDimensioningItemDimensioanlSizeSpecificData3.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

        tableDimensioningItem.AddSizeSpecificDimensioningData(tableDimensioningItemDimensioanlSizeSpecificData3);

        var tableDimensioningItempDimensionalConcreteData3 = tableDimensioningItem.CreateConcreteDimensioningData();

        // Starts at 2351, the mirror partner of the previous row's end point 2352, and runs toward
        // 2343.
        tableDimensioningItempDimensionalConcreteData3.StartGradingPointKey = Key16.Parse("2351");
        tableDimensioningItempDimensionalConcreteData3.EndGradingPointKey = Key16.Parse("2343");
        tableDimensioningItempDimensionalConcreteData3.Factor = 1;
        tableDimensioningItempDimensionalConcreteData3.Offset = -4;

        tableDimensioningItem.AddConcreteDimensioningData(tableDimensioningItempDimensionalConcreteData3);

        tableDimensioning.AddOrSet(tableDimensioningItem);

        // vier hinzugefügt
        tableDimensioningItem = tableDimensioning.CreateItem();
        // Only this row is horizontal, and only this row uses MeasurementKey instead of
        // FormulaKey.
        tableDimensioningItem.IsHorizontal = true;
        tableDimensioningItem.FabricPieceKey = Key16.Parse("52");
        tableDimensioningItem.ShapeTypeControlId = Guid.Parse("b8f5abc9-ecfc-4e2a-8aa5-af50980a4ce5");
        tableDimensioningItem.Key = Key16.Parse("5652");
        tableDimensioningItem.MeasurementKey = Key16.Parse("5600");

        var tableDimensioningItempDimensionalSizeSpecificData4 = tableDimensioningItem.CreateSizeSpecificDimensioningData();
        tableDimensioningItempDimensionalSizeSpecificData4.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        // Only this row's size-specific record carries corrections: -2 in centimetres and -11 in
        // stitches.
        tableDimensioningItempDimensionalSizeSpecificData4.CorrectionInCm = -2;
        tableDimensioningItempDimensionalSizeSpecificData4.CorrectionInStitches = -11;

        tableDimensioningItem.AddSizeSpecificDimensioningData(tableDimensioningItempDimensionalSizeSpecificData4);

        var tableDimensioningItempDimensionalConcreteData4 = tableDimensioningItem.CreateConcreteDimensioningData();

        // Spans 2353 to 2354, which are set up below as mirror partners of each other.
        tableDimensioningItempDimensionalConcreteData4.StartGradingPointKey = Key16.Parse("2353");
        tableDimensioningItempDimensionalConcreteData4.EndGradingPointKey = Key16.Parse("2354");
        tableDimensioningItempDimensionalConcreteData4.Factor = 1;
        tableDimensioningItempDimensionalConcreteData4.Offset = 8;

        tableDimensioningItem.AddConcreteDimensioningData(tableDimensioningItempDimensionalConcreteData4);

        tableDimensioning.AddOrSet(tableDimensioningItem);

        // Punkt hinzufügen
        ITableRefGradingPoint tableItemRefGradingPoint = shapeData.Grading.TableGradingPoint;

        // Six rows follow in three mirror pairs: 1351/1352 on piece 51, and 2351/2352 and
        // 2353/2354 on piece 52. Each row names its partner, so if a key in a pair changes, both
        // rows must be changed together.
        var tableItemRefGradingPointLocal = tableItemRefGradingPoint.CreateItem();
        tableItemRefGradingPointLocal.FabricPieceKey = Key16.Parse("51");

        // The dependency is created from the item, given its orientation and partner, and only
        // then attached with AddDependency.
        var newDependency = tableItemRefGradingPointLocal.CreateDependency(GradingPointDependendyKind.Mirror);
        newDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        // 51 1352 Punkt auf das gemapped wird
        newDependency.KindMirrorGradingPointMirrored = Key16.Parse("1352");
        tableItemRefGradingPointLocal.AddDependency(newDependency);
        tableItemRefGradingPointLocal.ShapeTypeControlId = Guid.Parse("b8f5abc9-ecfc-4e2a-8aa5-af50980a4ce5");
        // The Key is set after the dependency is attached but before AddOrSet stores the row.
        tableItemRefGradingPointLocal.Key = Key16.Parse("1351");

        tableItemRefGradingPoint.AddOrSet(tableItemRefGradingPointLocal);

        // Punkt hinzufügen
        tableItemRefGradingPointLocal = tableItemRefGradingPoint.CreateItem();
        tableItemRefGradingPointLocal.FabricPieceKey = Key16.Parse("51");

        newDependency = tableItemRefGradingPointLocal.CreateDependency(GradingPointDependendyKind.Mirror);
        newDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        // 51 1351 Punkt auf das gemapped wird
        newDependency.KindMirrorGradingPointMirrored = Key16.Parse("1351");
        // This dependency points back to 1351, closing the pair started by the previous row.
        tableItemRefGradingPointLocal.AddDependency(newDependency);
        tableItemRefGradingPointLocal.ShapeTypeControlId = Guid.Parse("b8f5abc9-ecfc-4e2a-8aa5-af50980a4ce5");
        tableItemRefGradingPointLocal.Key = Key16.Parse("1352");

        tableItemRefGradingPoint.AddOrSet(tableItemRefGradingPointLocal);

        // Punkt hinzufügen
        tableItemRefGradingPointLocal = tableItemRefGradingPoint.CreateItem();
        tableItemRefGradingPointLocal.FabricPieceKey = Key16.Parse("52");

        newDependency = tableItemRefGradingPointLocal.CreateDependency(GradingPointDependendyKind.Mirror);
        newDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        // 52 2352 Punkt auf das gemapped wird
        newDependency.KindMirrorGradingPointMirrored = Key16.Parse("2352");
        tableItemRefGradingPointLocal.AddDependency(newDependency);
        tableItemRefGradingPointLocal.ShapeTypeControlId = Guid.Parse("b8f5abc9-ecfc-4e2a-8aa5-af50980a4ce5");
        tableItemRefGradingPointLocal.Key = Key16.Parse("2351");

        tableItemRefGradingPoint.AddOrSet(tableItemRefGradingPointLocal);

        // Punkt hinzufügen
        tableItemRefGradingPointLocal = tableItemRefGradingPoint.CreateItem();
        tableItemRefGradingPointLocal.FabricPieceKey = Key16.Parse("52");

        newDependency = tableItemRefGradingPointLocal.CreateDependency(GradingPointDependendyKind.Mirror);
        newDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        // 52 2351 Punkt auf das gemapped wird
        newDependency.KindMirrorGradingPointMirrored = Key16.Parse("2351");
        tableItemRefGradingPointLocal.AddDependency(newDependency);
        tableItemRefGradingPointLocal.ShapeTypeControlId = Guid.Parse("b8f5abc9-ecfc-4e2a-8aa5-af50980a4ce5");
        tableItemRefGradingPointLocal.Key = Key16.Parse("2352");

        tableItemRefGradingPoint.AddOrSet(tableItemRefGradingPointLocal);

        // The rows for the 2353/2354 pair follow the same create, attach, set, store order as the
        // four rows above.
        tableItemRefGradingPointLocal = tableItemRefGradingPoint.CreateItem();
        tableItemRefGradingPointLocal.FabricPieceKey = Key16.Parse("52");

        newDependency = tableItemRefGradingPointLocal.CreateDependency(GradingPointDependendyKind.Mirror);
        newDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        // 52 2354 Punkt auf das gemapped wird
        newDependency.KindMirrorGradingPointMirrored = Key16.Parse("2354");
        tableItemRefGradingPointLocal.AddDependency(newDependency);
        tableItemRefGradingPointLocal.ShapeTypeControlId = Guid.Parse("b8f5abc9-ecfc-4e2a-8aa5-af50980a4ce5");
        tableItemRefGradingPointLocal.Key = Key16.Parse("2353");

        tableItemRefGradingPoint.AddOrSet(tableItemRefGradingPointLocal);

        tableItemRefGradingPointLocal = tableItemRefGradingPoint.CreateItem();
        tableItemRefGradingPointLocal.FabricPieceKey = Key16.Parse("52");

        newDependency = tableItemRefGradingPointLocal.CreateDependency(GradingPointDependendyKind.Mirror);
        newDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        // 52 2353 Punkt auf das gemapped wird
        newDependency.KindMirrorGradingPointMirrored = Key16.Parse("2353");
        tableItemRefGradingPointLocal.AddDependency(newDependency);
        tableItemRefGradingPointLocal.ShapeTypeControlId = Guid.Parse("b8f5abc9-ecfc-4e2a-8aa5-af50980a4ce5");
        tableItemRefGradingPointLocal.Key = Key16.Parse("2354");

        // All grading points are stored before the size and shape lines that refer to them are
        // built.
        tableItemRefGradingPoint.AddOrSet(tableItemRefGradingPointLocal);

        // neue Größe anlegen
        var shapeSize = shapeData.ShapeSizes.FirstOrDefault(size => size.Id == Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));
        // FirstOrDefault returns null when no size has this GUID, and only then is a new base size
        // created. An existing size keeps its own name and base flag.
        if (shapeSize == null)
        {
            // The name M is used only for a newly created size. Its Id is set right after
            // creation, so a later call finds it with the lookup above.
            shapeSize = shapeData.CreateShapeSize("M");
            shapeSize.IsBase = true;
            shapeSize.Id = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        }

        // SingleShape für beide Seiten anlegen
        if (!shapeSize.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 51))
        {
            var newShapeSingleShape = shapeData.CreateNewSingleShape(shapeSize);
            // The base element has to exist before it is read below through BaseShapeElement.
            newShapeSingleShape.CreateBaseShapeElement();

            // Both pieces get the same dimension values when their single shapes are newly
            // created.
            newShapeSingleShape.SetDimension(150, 187);
            newShapeSingleShape.ShapeInputType = ShapeInputType.Grading;
            newShapeSingleShape.FabricPieceKey = Key16.Parse("51");
            var baseShapeEkement = newShapeSingleShape.BaseShapeElement;
            baseShapeEkement.GeometryMirrorType = MirrorKind.None;
            // Keys are listed in the order they are added: 35100, then 35200. Each key matches a
            // line stored in TableShapeLine below.
            baseShapeEkement.AddShapeLineKey(new Key16(35100));
            baseShapeEkement.AddShapeLineKey(new Key16(35200));

            var shapeLineTable = newShapeSingleShape.TableShapeLine;
            var shapeLine = shapeLineTable.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularOutsideForm;
            shapeLine.LineSteppingXInStitches = 10;
            shapeLine.LineSteppingYInStitches = 0;
            shapeLine.LineSizeXInStitches = -32;
            shapeLine.LineSizeYInStitches = 38;
            shapeLine.LineSizeXInCm = -10;
            shapeLine.LineSizeYInCm = 10;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            shapeLine.IsDynamicLineFunction = true;
            shapeLine.GradingPointKey = Key16.Parse("1351");
            shapeLine.CurveParameterForMainLine.StepWidthNarrowing = 0;
            shapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 0;
            shapeLine.Key = Key16.Parse("35100");
            shapeLine.ItemColor = new DataColor("#ffc04000");

            shapeLineTable.AddOrSet(shapeLine);

            var localShapeLine = shapeLineTable.CreateItem();
            localShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularOutsideForm;
            // Only the second line of the pair is placed on the right half.
            localShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            localShapeLine.LineSteppingXInStitches = 10;
            localShapeLine.LineSteppingYInStitches = 0;
            localShapeLine.LineSizeXInStitches = -32;
            localShapeLine.LineSizeYInStitches = 38;
            localShapeLine.LineSizeXInCm = -10;
            localShapeLine.LineSizeYInCm = 10;
            localShapeLine.SteppingFactorHandKnitting = 0;
            localShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            localShapeLine.IsDynamicLineFunction = true;
            localShapeLine.GradingPointKey = Key16.Parse("1352");
            localShapeLine.CurveParameterForMainLine.StepWidthNarrowing = 0;
            localShapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 0;
            localShapeLine.Key = Key16.Parse("35200");
            localShapeLine.ItemColor = new DataColor("#ff8c632b");

            shapeLineTable.AddOrSet(localShapeLine);
        }
        else
        {
            // The Any check was true in this branch, so this lookup finds a shape and cond is not
            // null. The existing shape keeps its dimension, input type and mirror kind, and only
            // keys and lines are added.
            var cond = shapeSize.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 51);
            var baseShapeEkement = cond.BaseShapeElement;
            // Picks the first existing line key divisible by 200. For example, 35200 qualifies
            // (35200 / 200 = 176, no remainder), but 35100 does not (remainder 100). 35100 is
            // inserted relative to that key, while 35200 is appended at the end.
            var keyOfTopElement = baseShapeEkement.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
            baseShapeEkement.InsertShapeLineKey(new Key16(35100), keyOfTopElement, false);

            baseShapeEkement.AddShapeLineKey(new Key16(35200));

            // These two lines repeat the values of the branch above, so an edit to one branch's
            // line values must also be made in the other.
            var shapeLineTable = cond.TableShapeLine;

            var shapeLine = shapeLineTable.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularOutsideForm;
            shapeLine.LineSteppingXInStitches = 10;
            shapeLine.LineSteppingYInStitches = 0;
            shapeLine.LineSizeXInStitches = -32;
            shapeLine.LineSizeYInStitches = 38;
            shapeLine.LineSizeXInCm = -10;
            shapeLine.LineSizeYInCm = 10;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            shapeLine.IsDynamicLineFunction = true;
            shapeLine.GradingPointKey = Key16.Parse("1351");
            shapeLine.CurveParameterForMainLine.StepWidthNarrowing = 0;
            shapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 0;
            shapeLine.Key = Key16.Parse("35100");
            shapeLine.ItemColor = new DataColor("#ffc04000");

            shapeLineTable.AddOrSet(shapeLine);

            var localShapeLine = shapeLineTable.CreateItem();
            localShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularOutsideForm;
            localShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            localShapeLine.LineSteppingXInStitches = 10;
            localShapeLine.LineSteppingYInStitches = 0;
            localShapeLine.LineSizeXInStitches = -32;
            localShapeLine.LineSizeYInStitches = 38;
            localShapeLine.LineSizeXInCm = -10;
            localShapeLine.LineSizeYInCm = 10;
            localShapeLine.SteppingFactorHandKnitting = 0;
            localShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            localShapeLine.IsDynamicLineFunction = true;
            localShapeLine.GradingPointKey = Key16.Parse("1352");
            localShapeLine.CurveParameterForMainLine.StepWidthNarrowing = 0;
            localShapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 0;
            localShapeLine.Key = Key16.Parse("35200");
            localShapeLine.ItemColor = new DataColor("#ff8c632b");

            shapeLineTable.AddOrSet(localShapeLine);
        }

        // Piece 52 follows the same create-or-extend pattern, but with four lines instead of two.
        if (!shapeSize.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 52))
        {
            var newShapeSingleShape = shapeData.CreateNewSingleShape(shapeSize);
            newShapeSingleShape.CreateBaseShapeElement();

            newShapeSingleShape.SetDimension(150, 187);
            newShapeSingleShape.ShapeInputType = ShapeInputType.Grading;
            newShapeSingleShape.FabricPieceKey = Key16.Parse("52");
            var baseShapeEkement = newShapeSingleShape.BaseShapeElement;
            baseShapeEkement.GeometryMirrorType = MirrorKind.None;
            // The key order is 35100, 35300, 35200, 35400. Each main line is followed by the line
            // with the same bind-off element, first the pair without a line location, then the
            // right-half pair.
            baseShapeEkement.AddShapeLineKey(new Key16(35100));
            baseShapeEkement.AddShapeLineKey(new Key16(35300));
            baseShapeEkement.AddShapeLineKey(new Key16(35200));
            baseShapeEkement.AddShapeLineKey(new Key16(35400));

            var shapeLineTable = newShapeSingleShape.TableShapeLine;
            var shapeLine = shapeLineTable.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine.LineSteppingXInStitches = 0;
            shapeLine.LineSteppingYInStitches = 38;
            shapeLine.LineSizeXInStitches = 0;
            shapeLine.LineSizeYInStitches = 30;
            shapeLine.LineSizeXInCm = 0;
            shapeLine.LineSizeYInCm = 10;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.IsDynamicLineFunction = true;
            shapeLine.GradingPointKey = Key16.Parse("2351");
            shapeLine.Key = Key16.Parse("35100");
            shapeLine.ItemColor = new DataColor("#ffc04000");

            shapeLineTable.AddOrSet(shapeLine);

            var localShapeLine = shapeLineTable.CreateItem();
            localShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            localShapeLine.LineSteppingXInStitches = 0;
            localShapeLine.LineSteppingYInStitches = 0;
            // 35300 and 35400 both set SteppingFactor to 0, use WithoutFunction, and name the same
            // BindOffKnittingElement.
            localShapeLine.SteppingFactor = 0;
            localShapeLine.LineSizeXInStitches = -15;
            localShapeLine.LineSizeYInStitches = 0;
            localShapeLine.LineSizeXInCm = -5;
            localShapeLine.LineSizeYInCm = 0;
            localShapeLine.SteppingFactorHandKnitting = 0;
            localShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            localShapeLine.GradingPointKey = Key16.Parse("2353");
            localShapeLine.BindOffKnittingElement = UnionKeKeyOrId.Parse("df5571ef-20d9-4f96-87c6-fe2ed5076db4");
            localShapeLine.Key = Key16.Parse("35300");
            localShapeLine.ItemColor = new DataColor("#ff80c0c0");

            shapeLineTable.AddOrSet(localShapeLine);

            localShapeLine = shapeLineTable.CreateItem();
            localShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            // Right-half counterpart of 35100, tied to 2352, the mirror partner of 2351.
            localShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            localShapeLine.LineSteppingXInStitches = 0;
            localShapeLine.LineSteppingYInStitches = 38;
            localShapeLine.LineSizeXInStitches = 0;
            localShapeLine.LineSizeYInStitches = 30;
            localShapeLine.LineSizeXInCm = 0;
            localShapeLine.LineSizeYInCm = 10;
            localShapeLine.SteppingFactorHandKnitting = 0;
            localShapeLine.IsDynamicLineFunction = true;
            localShapeLine.GradingPointKey = Key16.Parse("2352");
            localShapeLine.Key = Key16.Parse("35200");
            localShapeLine.ItemColor = new DataColor("#ff8c632b");

            shapeLineTable.AddOrSet(localShapeLine);

            // Right-half counterpart of 35300, tied to 2354, the mirror partner of 2353.
            localShapeLine = shapeLineTable.CreateItem();
            localShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            localShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            localShapeLine.LineSteppingXInStitches = 0;
            localShapeLine.LineSteppingYInStitches = 0;
            localShapeLine.SteppingFactor = 0;
            localShapeLine.LineSizeXInStitches = -15;
            localShapeLine.LineSizeYInStitches = 0;
            localShapeLine.LineSizeXInCm = -5;
            localShapeLine.LineSizeYInCm = 0;
            localShapeLine.SteppingFactorHandKnitting = 0;
            localShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            localShapeLine.GradingPointKey = Key16.Parse("2354");
            localShapeLine.BindOffKnittingElement = UnionKeKeyOrId.Parse("df5571ef-20d9-4f96-87c6-fe2ed5076db4");
            localShapeLine.Key = Key16.Parse("35400");
            localShapeLine.ItemColor = new DataColor("#ffff40c0");

            shapeLineTable.AddOrSet(localShapeLine);
        }
        else
        {
            // As for piece 51, the Any check guarantees that cond is not null here.
            var cond = shapeSize.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 52);
            var baseShapeEkement = cond.BaseShapeElement;
            // The same divisible-by-200 rule picks the anchor. 35100 and 35300 are both inserted
            // relative to that one anchor, so their final order depends on how InsertShapeLineKey
            // places keys. 35200 and 35400 are appended at the end.
            var keyOfTopElement = baseShapeEkement.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
            baseShapeEkement.InsertShapeLineKey(new Key16(35100), keyOfTopElement, false);
            baseShapeEkement.InsertShapeLineKey(new Key16(35300), keyOfTopElement, false);

            baseShapeEkement.AddShapeLineKey(new Key16(35200));
            baseShapeEkement.AddShapeLineKey(new Key16(35400));

            var shapeLineTable = cond.TableShapeLine;
            // The four line rows in this branch repeat the new-shape branch above, so both
            // branches must be kept alike when editing.
            var shapeLine = shapeLineTable.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine.LineSteppingXInStitches = 0;
            shapeLine.LineSteppingYInStitches = 38;
            shapeLine.LineSizeXInStitches = 0;
            shapeLine.LineSizeYInStitches = 30;
            shapeLine.LineSizeXInCm = 0;
            shapeLine.LineSizeYInCm = 10;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.IsDynamicLineFunction = true;
            shapeLine.GradingPointKey = Key16.Parse("2351");
            shapeLine.Key = Key16.Parse("35100");
            shapeLine.ItemColor = new DataColor("#ffc04000");

            shapeLineTable.AddOrSet(shapeLine);

            // The variable now points to a fresh item, so the row stored just above is left as it
            // was.
            shapeLine = shapeLineTable.CreateItem();
            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine.LineSteppingXInStitches = 0;
            shapeLine.LineSteppingYInStitches = 0;
            shapeLine.SteppingFactor = 0;
            shapeLine.LineSizeXInStitches = -15;
            shapeLine.LineSizeYInStitches = 0;
            shapeLine.LineSizeXInCm = -5;
            shapeLine.LineSizeYInCm = 0;
            shapeLine.SteppingFactorHandKnitting = 0;
            shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            shapeLine.GradingPointKey = Key16.Parse("2353");
            shapeLine.BindOffKnittingElement = UnionKeKeyOrId.Parse("df5571ef-20d9-4f96-87c6-fe2ed5076db4");
            shapeLine.Key = Key16.Parse("35300");
            shapeLine.ItemColor = new DataColor("#ff80c0c0");

            shapeLineTable.AddOrSet(shapeLine);

            var localShapeLine = shapeLineTable.CreateItem();
            localShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            localShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            localShapeLine.LineSteppingXInStitches = 0;
            localShapeLine.LineSteppingYInStitches = 38;
            localShapeLine.LineSizeXInStitches = 0;
            localShapeLine.LineSizeYInStitches = 30;
            localShapeLine.LineSizeXInCm = 0;
            localShapeLine.LineSizeYInCm = 10;
            localShapeLine.SteppingFactorHandKnitting = 0;
            localShapeLine.IsDynamicLineFunction = true;
            localShapeLine.GradingPointKey = Key16.Parse("2352");
            localShapeLine.Key = Key16.Parse("35200");
            localShapeLine.ItemColor = new DataColor("#ff8c632b");

            shapeLineTable.AddOrSet(localShapeLine);

            localShapeLine = shapeLineTable.CreateItem();
            localShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            localShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            localShapeLine.LineSteppingXInStitches = 0;
            localShapeLine.LineSteppingYInStitches = 0;
            localShapeLine.SteppingFactor = 0;
            localShapeLine.LineSizeXInStitches = -15;
            localShapeLine.LineSizeYInStitches = 0;
            localShapeLine.LineSizeXInCm = -5;
            localShapeLine.LineSizeYInCm = 0;
            localShapeLine.SteppingFactorHandKnitting = 0;
            localShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            localShapeLine.GradingPointKey = Key16.Parse("2354");
            localShapeLine.BindOffKnittingElement = UnionKeKeyOrId.Parse("df5571ef-20d9-4f96-87c6-fe2ed5076db4");
            localShapeLine.Key = Key16.Parse("35400");
            localShapeLine.ItemColor = new DataColor("#ffff40c0");

            // Last write of the method. Both pieces now have their single shape, base element keys
            // and shape lines in the selected size.
            shapeLineTable.AddOrSet(localShapeLine);
        }
    }
}
