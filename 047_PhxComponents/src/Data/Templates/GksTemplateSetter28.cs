/*
 * Fills a shape collection with grading data and a shape outline for fabric piece 51 in one shape
 * size, identified throughout by the same fixed GUID. SetTemplateData first adds one formula, four
 * dimensioning items and four grading points to the shared Grading tables. It then looks up or
 * creates the matching shape size. Finally it either builds a new single shape with six shape
 * lines, or splices the same six line keys into the existing shape of piece 51 and adds the same
 * line items. The grading points are added before the shape lines that refer to them by key (1341
 * to 1344).
 */
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using System.Linq;
using System.Runtime.InteropServices;

namespace Phx.Components.Data.Templates;


/// <summary>
/// The GUID attribute from System.Runtime.InteropServices gives the class a fixed type identifier,
/// separate from the GUIDs used as data inside the method.
/// </summary>
[Guid("583c4123-a389-413c-8f71-7e63eecb51ba")]
public sealed class GksTemplateSetter28 : IGksTemplateSetter
{
    /// <summary>
    /// Does everything in a single pass and returns nothing; each table entry is built with the
    /// table's CreateItem, filled in, and only then handed to AddOrSet, so every property is set
    /// before the item reaches its table.
    /// </summary>
    public void SetTemplateData(IShapeCollection shapeData)
    {
        // The same GUID is used again as ShapeSizeId on every size-specific entry below and as the
        // Id looked up in ShapeSizes, so all of them must stay identical.
        shapeData.Grading.SelectedShapeSizeId = System.Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        var tableFormula = shapeData.Grading.TableFormula;
        var formulaItem = tableFormula.CreateItem();
        // The result is half the difference of the two measurements times 1.35; for example, with
        // M5000 = 100 and M5400 = 60 it gives (100 - 60) / 2 * 1.35 = 27.
        formulaItem.FormulaExpression =
            """
            ([M5000]-[M5400])/2*1.35
            """;
        // Lists the same two keys, 5000 and 5400, that appear in brackets in the expression, so
        // editing one of them means editing the other to match.
        formulaItem.UsedMeasurementOrFormula =
            [new UsedMeasurementOrFormulaReference(true, new Key16(5000))
            , new UsedMeasurementOrFormulaReference(true, new Key16(5400))
            ];

        formulaItem.ShapeTypeControlId = System.Guid.Parse("f6bcde64-103f-4960-ac87-be4b45ee56d3");
        // Key 15200 is the key that the fourth dimensioning item below names as its FormulaKey,
        // which ties that item to this formula.
        formulaItem.Key = Key16.Parse("15200");
        formulaItem.Description = """
            gid:{b3d43a98-f3db-4af9-a031-343afc51aa9f}
            """;

        // The size-specific entry is created from the formula item and tied to the shared size
        // GUID before it is attached to the item.
        var size1 = formulaItem.CreateSizeSpecificMeasurementOrFormulaData();
        size1.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        size1.LengthInCm = -1;
        formulaItem.AddSizeSpecificMeasurementOrFormulaData(size1);
        // The formula is complete, including its size-specific data, before it is passed to the
        // table.
        tableFormula.AddOrSet(formulaItem);

        // Each dimensioning key below is the measurement or formula key plus the fabric piece key
        // 51: 5400 gives 5451, 5100 gives 5151, 17100 gives 17151 and 15200 gives 15251.
        var tableDimensioning = shapeData.Grading.TableDimensioning;
        var dimensioningItem = tableDimensioning.CreateItem();
        // This item is horizontal and measures from grading point 1341 to 1342, which are set up
        // further down as mirror images of each other on the vertical axis.
        dimensioningItem.IsHorizontal = true;
        dimensioningItem.FabricPieceKey = Key16.Parse("51");
        dimensioningItem.ShapeTypeControlId = System.Guid.Parse("f6bcde64-103f-4960-ac87-be4b45ee56d3");
        dimensioningItem.Key = Key16.Parse("5451");
        // This item is driven by measurement 5400, which is also the subtrahend in the formula
        // above.
        dimensioningItem.MeasurementKey = Key16.Parse("5400");

        var size2 = dimensioningItem.CreateSizeSpecificDimensioningData();
        size2.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        dimensioningItem.AddSizeSpecificDimensioningData(size2);
        // Factor 1 with offset 0 takes the span between the two grading points as it is.
        var concrete1 = dimensioningItem.CreateConcreteDimensioningData();
        concrete1.StartGradingPointKey = Key16.Parse("1341");
        concrete1.EndGradingPointKey = Key16.Parse("1342");
        concrete1.Factor = 1;
        concrete1.Offset = 0;
        dimensioningItem.AddConcreteDimensioningData(concrete1);
        tableDimensioning.AddOrSet(dimensioningItem);

        // The variable is reused for each new item, so the previous item must already have been
        // passed to AddOrSet before this reassignment.
        dimensioningItem = tableDimensioning.CreateItem();
        dimensioningItem.IsHorizontal = true;
        dimensioningItem.FabricPieceKey = Key16.Parse("51");
        dimensioningItem.ShapeTypeControlId = System.Guid.Parse("f6bcde64-103f-4960-ac87-be4b45ee56d3");
        dimensioningItem.Key = Key16.Parse("5151");
        // This item is driven by measurement 5100 and spans grading points 1343 to 1344, the
        // second mirrored pair.
        dimensioningItem.MeasurementKey = Key16.Parse("5100");

        var size3 = dimensioningItem.CreateSizeSpecificDimensioningData();
        size3.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        // This size carries its own corrections, -1.5 cm and -9 stitches, which are given as two
        // separate values; the other dimensioning items leave both unset.
        size3.CorrectionInCm = -1.5;
        size3.CorrectionInStitches = -9;
        dimensioningItem.AddSizeSpecificDimensioningData(size3);
        var concrete2 = dimensioningItem.CreateConcreteDimensioningData();
        concrete2.StartGradingPointKey = Key16.Parse("1343");
        concrete2.EndGradingPointKey = Key16.Parse("1344");
        concrete2.Factor = 1;
        concrete2.Offset = 0;
        dimensioningItem.AddConcreteDimensioningData(concrete2);
        tableDimensioning.AddOrSet(dimensioningItem);

        // Unlike the two items above, this one and the next set no IsHorizontal and are driven by
        // a formula key rather than a measurement key.
        dimensioningItem = tableDimensioning.CreateItem();
        dimensioningItem.FabricPieceKey = Key16.Parse("51");
        dimensioningItem.ShapeTypeControlId = System.Guid.Parse("f6bcde64-103f-4960-ac87-be4b45ee56d3");
        dimensioningItem.Key = Key16.Parse("17151");
        // This item refers to the formula with key 17100, not to the formula 15200 created in this
        // method.
        dimensioningItem.FormulaKey = Key16.Parse("17100");

        var size4 = dimensioningItem.CreateSizeSpecificDimensioningData();
        size4.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        dimensioningItem.AddSizeSpecificDimensioningData(size4);
        var concrete3 = dimensioningItem.CreateConcreteDimensioningData();
        concrete3.StartGradingPointKey = Key16.Parse("1322");
        concrete3.EndGradingPointKey = Key16.Parse("1344");
        concrete3.Factor = 1;
        // This is the only concrete span with a non-zero offset: 4, added to the span from grading
        // point 1322 to 1344.
        concrete3.Offset = 4;
        dimensioningItem.AddConcreteDimensioningData(concrete3);
        tableDimensioning.AddOrSet(dimensioningItem);

        dimensioningItem = tableDimensioning.CreateItem();
        dimensioningItem.FabricPieceKey = Key16.Parse("51");
        dimensioningItem.ShapeTypeControlId = System.Guid.Parse("f6bcde64-103f-4960-ac87-be4b45ee56d3");
        dimensioningItem.Key = Key16.Parse("15251");
        // Links to the formula 15200 created at the top of this method, so that formula's result
        // drives the span from 1321 to 1341.
        dimensioningItem.FormulaKey = Key16.Parse("15200");

        var size5 = dimensioningItem.CreateSizeSpecificDimensioningData();
        size5.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        dimensioningItem.AddSizeSpecificDimensioningData(size5);
        var concrete4 = dimensioningItem.CreateConcreteDimensioningData();
        concrete4.StartGradingPointKey = Key16.Parse("1321");
        concrete4.EndGradingPointKey = Key16.Parse("1341");
        concrete4.Factor = 1;
        concrete4.Offset = 0;
        dimensioningItem.AddConcreteDimensioningData(concrete4);
        tableDimensioning.AddOrSet(dimensioningItem);

        // The four grading points form two pairs that name each other as mirror partners on the
        // vertical axis: 1341 with 1342, and 1343 with 1344.
        var tableGradingPoint = shapeData.Grading.TableGradingPoint;
        var gradingPointItem = tableGradingPoint.CreateItem();
        gradingPointItem.FabricPieceKey = Key16.Parse("51");

        // The dependency is created from its own grading point item and attached with
        // AddDependency before the item gets its key and is added to the table.
        var ref1 = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
        ref1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        // Point 1341 names 1342 as its mirror, and the third item below names 1341 back, so each
        // pair refers to the other in both directions.
        ref1.KindMirrorGradingPointMirrored = Key16.Parse("1342");
        gradingPointItem.AddDependency(ref1);

        // Grading points use a different ShapeTypeControlId from the formula and dimensioning
        // items above.
        gradingPointItem.ShapeTypeControlId = System.Guid.Parse("24511bf5-20a4-4eb9-b365-3423b0fbb0e3");
        gradingPointItem.Key = Key16.Parse("1341");
        tableGradingPoint.AddOrSet(gradingPointItem);

        gradingPointItem = tableGradingPoint.CreateItem();
        gradingPointItem.FabricPieceKey = Key16.Parse("51");

        var ref2 = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
        ref2.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        ref2.KindMirrorGradingPointMirrored = Key16.Parse("1344");
        gradingPointItem.AddDependency(ref2);

        gradingPointItem.ShapeTypeControlId = System.Guid.Parse("24511bf5-20a4-4eb9-b365-3423b0fbb0e3");
        gradingPointItem.Key = Key16.Parse("1343");
        tableGradingPoint.AddOrSet(gradingPointItem);

        // The reverse side of the first pair: 1342 mirrors 1341.
        gradingPointItem = tableGradingPoint.CreateItem();
        gradingPointItem.FabricPieceKey = Key16.Parse("51");

        var ref3 = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
        ref3.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        ref3.KindMirrorGradingPointMirrored = Key16.Parse("1341");
        gradingPointItem.AddDependency(ref3);

        gradingPointItem.ShapeTypeControlId = System.Guid.Parse("24511bf5-20a4-4eb9-b365-3423b0fbb0e3");
        gradingPointItem.Key = Key16.Parse("1342");
        tableGradingPoint.AddOrSet(gradingPointItem);

        // The reverse side of the second pair: 1344 mirrors 1343.
        gradingPointItem = tableGradingPoint.CreateItem();
        gradingPointItem.FabricPieceKey = Key16.Parse("51");

        var ref4 = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
        ref4.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        ref4.KindMirrorGradingPointMirrored = Key16.Parse("1343");
        gradingPointItem.AddDependency(ref4);

        gradingPointItem.ShapeTypeControlId = System.Guid.Parse("24511bf5-20a4-4eb9-b365-3423b0fbb0e3");
        gradingPointItem.Key = Key16.Parse("1344");
        tableGradingPoint.AddOrSet(gradingPointItem);

        // Looks up the size by the shared GUID so that the shape below is attached to the same
        // size the grading entries refer to.
        var size = shapeData.ShapeSizes.FirstOrDefault(size => size.Id == System.Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));
        if (size is null)
        {
            // A size is created only when none has this id; it is then named "M", marked as base
            // and given the shared GUID. An existing size keeps its own name and base flag.
            size = shapeData.CreateShapeSize("M");
            size.IsBase = true;
            size.Id = System.Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            
        }
        // Looks for a single shape of fabric piece 51 by the numeric key value; the result decides
        // whether a new shape is built or the lines are spliced into the existing one.
        if (!size.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 51))
        {
            // The new single shape is created against the size found or created above; its base
            // shape element has to be created before it can be read back through BaseShapeElement.
            var si = shapeData.CreateNewSingleShape(size);
            si.CreateBaseShapeElement();
            si.SetDimension(newWidth: 150, newHeight: 187);
            si.ShapeInputType = ShapeInputType.Grading;
            si.FabricPieceKey = Key16.Parse("51");

            var shape = si.BaseShapeElement;
            shape.GeometryMirrorType = Phx.Components.Data.PatternData.MirrorKind.None;
            // Each key added here has a matching shape line item with the same key in the table
            // below, so the key list and the table must be changed together.
            shape.AddShapeLineKey(new Key16(34100));
            shape.AddShapeLineKey(new Key16(34101));
            shape.AddShapeLineKey(new Key16(34300));
            shape.AddShapeLineKey(new Key16(34200));
            shape.AddShapeLineKey(new Key16(34201));
            shape.AddShapeLineKey(new Key16(34400));

            // The shape line items in this branch are the same six as in the else branch, field
            // for field, so a change to one branch has to be repeated in the other.
            var tableShapeLine = si.TableShapeLine;
            var shapeLineItem = tableShapeLine.CreateItem();
            shapeLineItem.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
            shapeLineItem.LineSteppingXInStitches = 0;
            shapeLineItem.LineSteppingYInStitches = 0;
            shapeLineItem.SteppingFactor = 0;
            shapeLineItem.LineSizeXInStitches = -19;
            shapeLineItem.LineSizeYInStitches = 22;
            shapeLineItem.LineSizeXInCm = -6;
            shapeLineItem.LineSizeYInCm = 6;
            shapeLineItem.SteppingFactorHandKnitting = 0;
            shapeLineItem.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            shapeLineItem.IsDynamicLineFunction = true;
            shapeLineItem.GradingPointKey = Key16.Parse("1341");
            // Curve settings apply to the main line only; this narrowing uses step width 2 and
            // minimum step height 2 and allows a curved bind-off.
            shapeLineItem.CurveParameterForMainLine.StepWidthNarrowing = 2;
            shapeLineItem.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
            shapeLineItem.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
            shapeLineItem.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;
            shapeLineItem.Key = Key16.Parse("34100");
            shapeLineItem.ItemColor = new DataColor("#ff80c0c0");
            tableShapeLine.AddOrSet(shapeLineItem);

            shapeLineItem = tableShapeLine.CreateItem();
            shapeLineItem.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
            shapeLineItem.IsDynamicLineFunction = true;
            shapeLineItem.LineSteppingXInStitches = 0;
            shapeLineItem.LineSteppingYInStitches = 0;
            shapeLineItem.LineSizeXInStitches = 0;
            shapeLineItem.LineSizeYInStitches = 0;
            shapeLineItem.LineSizeXInCm = -1.5;
            shapeLineItem.LineSizeYInCm = 0;
            shapeLineItem.StitchDensityKey = Key16.Parse("1");
            shapeLineItem.IsInsertedByBindOffForSubLine = true;
            shapeLineItem.IsSteppingFactorFixedForSubLine = true;
            shapeLineItem.Key = Key16.Parse("34101");
            shapeLineItem.ItemColor = new DataColor("#ffa4ffa4");
            tableShapeLine.AddOrSet(shapeLineItem);

            shapeLineItem = tableShapeLine.CreateItem();
            shapeLineItem.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
            shapeLineItem.LineLocationForMainLine = LineLocation.RightHalf;
            shapeLineItem.LineSteppingXInStitches = 0;
            shapeLineItem.LineSteppingYInStitches = 0;
            shapeLineItem.SteppingFactor = 0;
            shapeLineItem.LineSizeXInStitches = -19;
            shapeLineItem.LineSizeYInStitches = 22;
            shapeLineItem.LineSizeXInCm = -6;
            shapeLineItem.LineSizeYInCm = 6;
            shapeLineItem.SteppingFactorHandKnitting = 0;
            shapeLineItem.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            shapeLineItem.IsDynamicLineFunction = true;
            shapeLineItem.GradingPointKey = Key16.Parse("1342");
            shapeLineItem.CurveParameterForMainLine.StepWidthNarrowing = 2;
            shapeLineItem.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
            shapeLineItem.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
            shapeLineItem.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;
            shapeLineItem.Key = Key16.Parse("34200");
            shapeLineItem.ItemColor = new DataColor("#ffff40c0");
            tableShapeLine.AddOrSet(shapeLineItem);

            // Right bind-off 34201 matches 34101 apart from its right-half location and colour.
            shapeLineItem = tableShapeLine.CreateItem();
            shapeLineItem.LineLocationForMainLine = LineLocation.RightHalf;
            shapeLineItem.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
            shapeLineItem.IsDynamicLineFunction = true;
            shapeLineItem.LineSteppingXInStitches = 0;
            shapeLineItem.LineSteppingYInStitches = 0;
            shapeLineItem.LineSizeXInStitches = 0;
            shapeLineItem.LineSizeYInStitches = 0;
            shapeLineItem.LineSizeXInCm = -1.5;
            shapeLineItem.LineSizeYInCm = 0;
            shapeLineItem.StitchDensityKey = Key16.Parse("1");
            shapeLineItem.IsInsertedByBindOffForSubLine = true;
            shapeLineItem.IsSteppingFactorFixedForSubLine = true;
            shapeLineItem.Key = Key16.Parse("34201");
            shapeLineItem.ItemColor = new DataColor("#ffc0c0ff");
            tableShapeLine.AddOrSet(shapeLineItem);

            shapeLineItem = tableShapeLine.CreateItem();
            shapeLineItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLineItem.LineSteppingXInStitches = 0;
            shapeLineItem.LineSteppingYInStitches = 0;
            shapeLineItem.SteppingFactor = 0;
            shapeLineItem.LineSizeXInStitches = 0;
            shapeLineItem.LineSizeYInStitches = 30;
            shapeLineItem.LineSizeXInCm = 0;
            shapeLineItem.LineSizeYInCm = 10;
            shapeLineItem.SteppingFactorHandKnitting = 0;
            shapeLineItem.IsDynamicLineFunction = true;
            shapeLineItem.GradingPointKey = Key16.Parse("1343");
            shapeLineItem.Key = Key16.Parse("34300");
            shapeLineItem.ItemColor = new DataColor("#ffc04000");
            tableShapeLine.AddOrSet(shapeLineItem);

            shapeLineItem = tableShapeLine.CreateItem();
            shapeLineItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLineItem.LineLocationForMainLine = LineLocation.RightHalf;
            shapeLineItem.LineSteppingXInStitches = 0;
            shapeLineItem.LineSteppingYInStitches = 0;
            shapeLineItem.SteppingFactor = 0;
            shapeLineItem.LineSizeXInStitches = 0;
            shapeLineItem.LineSizeYInStitches = 30;
            shapeLineItem.LineSizeXInCm = 0;
            shapeLineItem.LineSizeYInCm = 10;
            shapeLineItem.SteppingFactorHandKnitting = 0;
            shapeLineItem.IsDynamicLineFunction = true;
            shapeLineItem.GradingPointKey = Key16.Parse("1344");
            shapeLineItem.Key = Key16.Parse("34400");
            shapeLineItem.ItemColor = new DataColor("#ff8c632b");
            tableShapeLine.AddOrSet(shapeLineItem);
        }
        else
        {
            // The predicate is the same as the Any check above, so this lookup finds the shape
            // whose presence selected this branch.
            var si = size.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 51);
            var shape = si.BaseShapeElement;
            // Picks the first existing line key divisible by 200 as the insertion anchor; for keys
            // 10100, 10200, 10300 it is 10200, since 10100 % 200 = 100. If no key qualifies, j200
            // is the default value and is passed on as it is.
            var j200 = shape.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
            // The three left-side keys are inserted relative to the same anchor, while the three
            // right-side keys below are appended at the end of the list.
            shape.InsertShapeLineKey(new Key16(34100), j200, false);
            shape.InsertShapeLineKey(new Key16(34101), j200, false);
            shape.InsertShapeLineKey(new Key16(34300), j200, false);
            shape.AddShapeLineKey(new Key16(34200));
            shape.AddShapeLineKey(new Key16(34201));
            shape.AddShapeLineKey(new Key16(34400));

            // The six items below are the same as those built for a new shape in the branch above.
            var tableShapeLine = si.TableShapeLine;
            // Left narrowing 34100, tied to grading point 1341.
            var shapeLineItem = tableShapeLine.CreateItem();
            shapeLineItem.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
            shapeLineItem.LineSteppingXInStitches = 0;
            shapeLineItem.LineSteppingYInStitches = 0;
            shapeLineItem.SteppingFactor = 0;
            shapeLineItem.LineSizeXInStitches = -19;
            shapeLineItem.LineSizeYInStitches = 22;
            shapeLineItem.LineSizeXInCm = -6;
            shapeLineItem.LineSizeYInCm = 6;
            shapeLineItem.SteppingFactorHandKnitting = 0;
            shapeLineItem.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            shapeLineItem.IsDynamicLineFunction = true;
            shapeLineItem.GradingPointKey = Key16.Parse("1341");
            shapeLineItem.CurveParameterForMainLine.StepWidthNarrowing = 2;
            shapeLineItem.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
            shapeLineItem.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
            shapeLineItem.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;
            shapeLineItem.Key = Key16.Parse("34100");
            shapeLineItem.ItemColor = new DataColor("#ff80c0c0");
            tableShapeLine.AddOrSet(shapeLineItem);

            // Bind-off 34101 after the left narrowing.
            shapeLineItem = tableShapeLine.CreateItem();
            shapeLineItem.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
            shapeLineItem.IsDynamicLineFunction = true;
            shapeLineItem.LineSteppingXInStitches = 0;
            shapeLineItem.LineSteppingYInStitches = 0;
            shapeLineItem.LineSizeXInStitches = 0;
            shapeLineItem.LineSizeYInStitches = 0;
            shapeLineItem.LineSizeXInCm = -1.5;
            shapeLineItem.LineSizeYInCm = 0;
            shapeLineItem.StitchDensityKey = Key16.Parse("1");
            shapeLineItem.IsInsertedByBindOffForSubLine = true;
            shapeLineItem.IsSteppingFactorFixedForSubLine = true;
            shapeLineItem.Key = Key16.Parse("34101");
            shapeLineItem.ItemColor = new DataColor("#ffa4ffa4");
            tableShapeLine.AddOrSet(shapeLineItem);

            // Right narrowing 34200, tied to grading point 1342.
            shapeLineItem = tableShapeLine.CreateItem();
            shapeLineItem.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
            shapeLineItem.LineLocationForMainLine = LineLocation.RightHalf;
            shapeLineItem.LineSteppingXInStitches = 0;
            shapeLineItem.LineSteppingYInStitches = 0;
            shapeLineItem.SteppingFactor = 0;
            shapeLineItem.LineSizeXInStitches = -19;
            shapeLineItem.LineSizeYInStitches = 22;
            shapeLineItem.LineSizeXInCm = -6;
            shapeLineItem.LineSizeYInCm = 6;
            shapeLineItem.SteppingFactorHandKnitting = 0;
            shapeLineItem.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            shapeLineItem.IsDynamicLineFunction = true;
            shapeLineItem.GradingPointKey = Key16.Parse("1342");
            shapeLineItem.CurveParameterForMainLine.StepWidthNarrowing = 2;
            shapeLineItem.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
            shapeLineItem.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
            shapeLineItem.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;
            shapeLineItem.Key = Key16.Parse("34200");
            shapeLineItem.ItemColor = new DataColor("#ffff40c0");
            tableShapeLine.AddOrSet(shapeLineItem);

            // Right bind-off 34201.
            shapeLineItem = tableShapeLine.CreateItem();
            shapeLineItem.LineLocationForMainLine = LineLocation.RightHalf;
            shapeLineItem.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
            shapeLineItem.IsDynamicLineFunction = true;
            shapeLineItem.LineSteppingXInStitches = 0;
            shapeLineItem.LineSteppingYInStitches = 0;
            shapeLineItem.LineSizeXInStitches = 0;
            shapeLineItem.LineSizeYInStitches = 0;
            shapeLineItem.LineSizeXInCm = -1.5;
            shapeLineItem.LineSizeYInCm = 0;
            shapeLineItem.StitchDensityKey = Key16.Parse("1");
            shapeLineItem.IsInsertedByBindOffForSubLine = true;
            shapeLineItem.IsSteppingFactorFixedForSubLine = true;
            shapeLineItem.Key = Key16.Parse("34201");
            shapeLineItem.ItemColor = new DataColor("#ffc0c0ff");
            tableShapeLine.AddOrSet(shapeLineItem);

            shapeLineItem = tableShapeLine.CreateItem();
            shapeLineItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLineItem.LineSteppingXInStitches = 0;
            shapeLineItem.LineSteppingYInStitches = 0;
            shapeLineItem.SteppingFactor = 0;
            shapeLineItem.LineSizeXInStitches = 0;
            shapeLineItem.LineSizeYInStitches = 30;
            shapeLineItem.LineSizeXInCm = 0;
            shapeLineItem.LineSizeYInCm = 10;
            shapeLineItem.SteppingFactorHandKnitting = 0;
            shapeLineItem.IsDynamicLineFunction = true;
            shapeLineItem.GradingPointKey = Key16.Parse("1343");
            shapeLineItem.Key = Key16.Parse("34300");
            shapeLineItem.ItemColor = new DataColor("#ffc04000");
            tableShapeLine.AddOrSet(shapeLineItem);

            shapeLineItem = tableShapeLine.CreateItem();
            shapeLineItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLineItem.LineLocationForMainLine = LineLocation.RightHalf;
            shapeLineItem.LineSteppingXInStitches = 0;
            shapeLineItem.LineSteppingYInStitches = 0;
            shapeLineItem.SteppingFactor = 0;
            shapeLineItem.LineSizeXInStitches = 0;
            shapeLineItem.LineSizeYInStitches = 30;
            shapeLineItem.LineSizeXInCm = 0;
            shapeLineItem.LineSizeYInCm = 10;
            shapeLineItem.SteppingFactorHandKnitting = 0;
            shapeLineItem.IsDynamicLineFunction = true;
            shapeLineItem.GradingPointKey = Key16.Parse("1344");
            shapeLineItem.Key = Key16.Parse("34400");
            shapeLineItem.ItemColor = new DataColor("#ff8c632b");
            tableShapeLine.AddOrSet(shapeLineItem);
        }
    }
}
