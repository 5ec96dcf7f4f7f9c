/*
 * Configures pattern data for one fabric piece, keyed 52, by writing fixed entries into a shape
 * collection passed in by the caller. SetTemplateData first selects the size with id
 * 6010c7e4-e9b8-4079-98f4-7ae8c32312a8 as the grading size. It then fills the grading dimensioning
 * table and the grading point table. It then makes sure a base size with that same id exists.
 * Finally it either builds a new single shape for piece 52 from six shape lines, or splices the
 * same six lines into the piece-52 shape that already exists.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.Templates;

/// <summary>
/// GKS-Template setter for template 38.
/// </summary>
[Guid("2280399c-7787-4468-8c4b-e03020f18fec")]
public sealed class GksTemplateSetter38 : IGksTemplateSetter
{
#region IGksTemplateSetter

    /// <inheritdoc/>
    public void SetTemplateData(IShapeCollection shapeData)
    {
        // Size Base is M
        shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

        // The dimensioning table belongs to the shared Grading object, so the items below join
        // whatever entries the collection already holds.
        var tableDim = shapeData.Grading.TableDimensioning;
        // The first dimensioning item is horizontal and bound to measurement key 5100. Its
        // concrete entries link the grading points that the mirrored pairs below define.
        var item = tableDim.CreateItem();
        item.IsHorizontal = true;
        item.FabricPieceKey = Key16.Parse("52");
        item.ShapeTypeControlId = Guid.Parse("4131fbd1-cf92-491f-859a-f42863e67e95");
        // Key identifies the item inside the table when AddOrSet stores it. It must be set before
        // that call, because the entry is looked up by this key.
        item.Key = Key16.Parse("5152");
        item.MeasurementKey = Key16.Parse("5100");
        // Size-specific data applies to one size only. The ShapeSizeId must equal the id that is
        // selected above and used for the shape-size lookup further down, or this correction
        // attaches to a different size.
        var sizeSpecDim = item.CreateSizeSpecificDimensioningData();
        sizeSpecDim.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        // In size M the measurement is corrected by -1.5 cm, or equivalently -9 stitches.
        sizeSpecDim.CorrectionInCm = -1.5;
        sizeSpecDim.CorrectionInStitches = -9;
        item.AddSizeSpecificDimensioningData(sizeSpecDim);
        // Each concrete entry spans a start and an end grading point, with a factor and an offset.
        // This first span runs from 2341 to 2342 with factor 1 and offset -2.
        var concreteDim = item.CreateConcreteDimensioningData();
        concreteDim.StartGradingPointKey = Key16.Parse("2341");
        concreteDim.EndGradingPointKey = Key16.Parse("2342");
        concreteDim.Factor = 1;
        concreteDim.Offset = -2;
        item.AddConcreteDimensioningData(concreteDim);
        // The object is reused for a second span, from 2343 to 2344 with offset -7. It is a fresh
        // object from CreateConcreteDimensioningData, so the span already added is left unchanged.
        concreteDim = item.CreateConcreteDimensioningData();
        concreteDim.StartGradingPointKey = Key16.Parse("2343");
        concreteDim.EndGradingPointKey = Key16.Parse("2344");
        concreteDim.Factor = 1;
        concreteDim.Offset = -7;
        item.AddConcreteDimensioningData(concreteDim);
        // The third span runs from 2353 to 2354 with offset 12. The grading points in this span
        // are not among the four that this method defines below.
        concreteDim = item.CreateConcreteDimensioningData();
        concreteDim.StartGradingPointKey = Key16.Parse("2353");
        concreteDim.EndGradingPointKey = Key16.Parse("2354");
        concreteDim.Factor = 1;
        concreteDim.Offset = 12;
        item.AddConcreteDimensioningData(concreteDim);

        // The item is stored only after all its size-specific data and concrete data have been
        // attached.
        tableDim.AddOrSet(item);

        // The second item is not marked horizontal, and it uses formula key 15200 instead of a
        // measurement key. Its Key, 15252, differs from 5152, so it is stored as a separate entry.
        item = tableDim.CreateItem();
        item.FabricPieceKey = Key16.Parse("52");
        item.ShapeTypeControlId = Guid.Parse("4131fbd1-cf92-491f-859a-f42863e67e95");
        item.Key = Key16.Parse("15252");
        item.FormulaKey = Key16.Parse("15200");
        // This size-specific entry only names size M and sets no correction. It therefore keeps
        // whatever values CreateSizeSpecificDimensioningData starts with.
        sizeSpecDim = item.CreateSizeSpecificDimensioningData();
        sizeSpecDim.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        item.AddSizeSpecificDimensioningData(sizeSpecDim);
        // A single span from 2322 to 2342 with factor 1 and offset 4 is attached to the formula
        // item.
        concreteDim = item.CreateConcreteDimensioningData();
        concreteDim.StartGradingPointKey = Key16.Parse("2322");
        concreteDim.EndGradingPointKey = Key16.Parse("2342");
        concreteDim.Factor = 1;
        concreteDim.Offset = 4;
        item.AddConcreteDimensioningData(concreteDim);

        tableDim.AddOrSet(item);

        // Four grading points for piece 52 are added next. They form two mirror pairs across the
        // vertical axis: 2343 with 2344, and 2341 with 2342. Each point names its partner, so the
        // pairs are set from both sides.
        var gradingPointTable = shapeData.Grading.TableGradingPoint;

        var gradpoint = gradingPointTable.CreateItem();
        gradpoint.FabricPieceKey = Key16.Parse("52");
        // The dependency is created from the grading point and must be added back with
        // AddDependency. Creating it alone does not attach it.
        var gradingPointDependencyRef = gradpoint.CreateDependency(GradingPointDependendyKind.Mirror);
        gradingPointDependencyRef.Orientation = Phx.Components.Data.PatternData.Tables.GradingPointDependencyOrientation.OnVerticalAxis;
        // Point 2343 mirrors point 2344. The block for 2344 further down names 2343 in return.
        gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("2344");
        gradpoint.AddDependency(gradingPointDependencyRef);
        gradpoint.ShapeTypeControlId = Guid.Parse("4131fbd1-cf92-491f-859a-f42863e67e95");
        // The Key can be set after the dependency has been added, because the item is only placed
        // in the table by the AddOrSet that follows.
        gradpoint.Key = Key16.Parse("2343");
        gradingPointTable.AddOrSet(gradpoint);

        // Point 2341 mirrors 2342. This is the pair that the left and right narrowing lines, 34100
        // and 34200, refer to through their GradingPointKey.
        gradpoint = gradingPointTable.CreateItem();
        gradpoint.FabricPieceKey = Key16.Parse("52");
        gradingPointDependencyRef = gradpoint.CreateDependency(GradingPointDependendyKind.Mirror);
        gradingPointDependencyRef.Orientation = Phx.Components.Data.PatternData.Tables.GradingPointDependencyOrientation.OnVerticalAxis;
        gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("2342");
        gradpoint.AddDependency(gradingPointDependencyRef);
        gradpoint.ShapeTypeControlId = Guid.Parse("4131fbd1-cf92-491f-859a-f42863e67e95");
        gradpoint.Key = Key16.Parse("2341");
        gradingPointTable.AddOrSet(gradpoint);

        gradpoint = gradingPointTable.CreateItem();
        gradpoint.FabricPieceKey = Key16.Parse("52");
        gradingPointDependencyRef = gradpoint.CreateDependency(GradingPointDependendyKind.Mirror);
        gradingPointDependencyRef.Orientation = Phx.Components.Data.PatternData.Tables.GradingPointDependencyOrientation.OnVerticalAxis;
        gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("2343");
        gradpoint.AddDependency(gradingPointDependencyRef);
        gradpoint.ShapeTypeControlId = Guid.Parse("4131fbd1-cf92-491f-859a-f42863e67e95");
        gradpoint.Key = Key16.Parse("2344");
        gradingPointTable.AddOrSet(gradpoint);

        // Point 2342 mirrors 2341, completing the second pair.
        gradpoint = gradingPointTable.CreateItem();
        gradpoint.FabricPieceKey = Key16.Parse("52");
        gradingPointDependencyRef = gradpoint.CreateDependency(GradingPointDependendyKind.Mirror);
        gradingPointDependencyRef.Orientation = Phx.Components.Data.PatternData.Tables.GradingPointDependencyOrientation.OnVerticalAxis;
        gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("2341");
        gradpoint.AddDependency(gradingPointDependencyRef);
        gradpoint.ShapeTypeControlId = Guid.Parse("4131fbd1-cf92-491f-859a-f42863e67e95");
        gradpoint.Key = Key16.Parse("2342");
        gradingPointTable.AddOrSet(gradpoint);
        
        // The size is looked up by the same id that was selected above. A size created here is
        // therefore found again on the next call instead of being duplicated.
        var singleShapeSizeData = shapeData.ShapeSizes.FirstOrDefault(size => size.Id == Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));
        // With no matching size, a base size named "M" is created, and the selected id is assigned
        // to it.
        if (singleShapeSizeData == null)
        {
            singleShapeSizeData = shapeData.CreateShapeSize("M");
            singleShapeSizeData.IsBase = true;
            singleShapeSizeData.Id = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        }

        // The check matches on FabricPieceKey.Key == 52, the same value that Key16.Parse("52")
        // sets. So a shape already made for piece 52 in this size takes the else branch.
        if (!singleShapeSizeData.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 52))
        {
            // The new shape gets a base shape element and a dimension of 150 by 187. It is marked
            // as grading input and assigned to piece 52.
            var singleShape = shapeData.CreateNewSingleShape(singleShapeSizeData);
            singleShape.CreateBaseShapeElement();
            singleShape.SetDimension(150,187);
            singleShape.ShapeInputType = ShapeInputType.Grading;
            singleShape.FabricPieceKey = Key16.Parse("52");

            // The order of the six keys added here is the order of the lines in the base element.
            // The order is left narrowing 34100, bind-off 34101, angular 34300, then right
            // narrowing 34200, bind-off 34201, angular 34400.
            var shapeElement = singleShape.BaseShapeElement;
            shapeElement.GeometryMirrorType = MirrorKind.None;
            shapeElement.AddShapeLineKey(new Key16(34100));
            shapeElement.AddShapeLineKey(new Key16(34101));
            shapeElement.AddShapeLineKey(new Key16(34300));
            shapeElement.AddShapeLineKey(new Key16(34200));
            shapeElement.AddShapeLineKey(new Key16(34201));
            shapeElement.AddShapeLineKey(new Key16(34400));

            // Each key added above needs a matching shape-line item, with the same Key, in this
            // shape's own line table.
            var shapeLineTable = singleShape.TableShapeLine;
            var itemShapeLine = shapeLineTable.CreateItem();
            itemShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
            itemShapeLine.LineSteppingXInStitches = 0;
            itemShapeLine.LineSteppingYInStitches = 0;
            itemShapeLine.SteppingFactor = 0;
            itemShapeLine.LineSizeXInStitches = -19;
            itemShapeLine.LineSizeYInStitches = 22;
            itemShapeLine.LineSizeXInCm = -6;
            itemShapeLine.LineSizeYInCm = 6;
            itemShapeLine.SteppingFactorHandKnitting = 0;
            itemShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            itemShapeLine.IsDynamicLineFunction = true;
            itemShapeLine.GradingPointKey = Key16.Parse("2341");
            // The curve narrows in steps 2 wide and at least 2 high, and bind-off is allowed on
            // the curve.
            itemShapeLine.CurveParameterForMainLine.StepWidthNarrowing = 2;
            itemShapeLine.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
            itemShapeLine.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
            itemShapeLine.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;
            itemShapeLine.Key = Key16.Parse("34100");
            itemShapeLine.ItemColor = new DataColor("#ff80c0c0");
            shapeLineTable.AddOrSet(itemShapeLine);

            itemShapeLine = shapeLineTable.CreateItem();
            itemShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
            itemShapeLine.IsDynamicLineFunction = true;
            itemShapeLine.LineSteppingXInStitches = 0;
            itemShapeLine.LineSteppingYInStitches = 0;
            itemShapeLine.LineSizeXInStitches = 0;
            itemShapeLine.LineSizeYInStitches = 0;
            itemShapeLine.LineSizeXInCm = -1.5;
            itemShapeLine.LineSizeYInCm = 0;
            itemShapeLine.StitchDensityKey = Key16.Parse("1");
            itemShapeLine.IsInsertedByBindOffForSubLine = true;
            itemShapeLine.IsSteppingFactorFixedForSubLine = true;
            itemShapeLine.Key = Key16.Parse("34101");
            itemShapeLine.ItemColor = new DataColor("#ffa4ffa4");
            shapeLineTable.AddOrSet(itemShapeLine);

            itemShapeLine = shapeLineTable.CreateItem();
            itemShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
            itemShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            itemShapeLine.LineSteppingXInStitches = 0;
            itemShapeLine.LineSteppingYInStitches = 0;
            itemShapeLine.SteppingFactor = 0;
            itemShapeLine.LineSizeXInStitches = -19;
            itemShapeLine.LineSizeYInStitches = 22;
            itemShapeLine.LineSizeXInCm = -6;
            itemShapeLine.LineSizeYInCm = 6;
            itemShapeLine.SteppingFactorHandKnitting = 0;
            itemShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            itemShapeLine.IsDynamicLineFunction = true;
            itemShapeLine.GradingPointKey = Key16.Parse("2342");
            itemShapeLine.CurveParameterForMainLine.StepWidthNarrowing = 2;
            itemShapeLine.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
            itemShapeLine.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
            itemShapeLine.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;
            itemShapeLine.Key = Key16.Parse("34200");
            itemShapeLine.ItemColor = new DataColor("#ffff40c0");
            shapeLineTable.AddOrSet(itemShapeLine);

            itemShapeLine = shapeLineTable.CreateItem();
            itemShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            itemShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
            itemShapeLine.IsDynamicLineFunction = true;
            itemShapeLine.LineSteppingXInStitches = 0;
            itemShapeLine.LineSteppingYInStitches = 0;
            itemShapeLine.LineSizeXInStitches = 0;
            itemShapeLine.LineSizeYInStitches = 0;
            itemShapeLine.LineSizeXInCm = -1.5;
            itemShapeLine.LineSizeYInCm = 0;
            itemShapeLine.StitchDensityKey = Key16.Parse("1");
            itemShapeLine.IsInsertedByBindOffForSubLine = true;
            itemShapeLine.IsSteppingFactorFixedForSubLine = true;
            itemShapeLine.Key = Key16.Parse("34201");
            itemShapeLine.ItemColor = new DataColor("#ffc0c0ff");
            shapeLineTable.AddOrSet(itemShapeLine);

            itemShapeLine = shapeLineTable.CreateItem();
            itemShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            itemShapeLine.LineSteppingXInStitches = 0;
            itemShapeLine.LineSteppingYInStitches = 38;
            itemShapeLine.LineSizeXInStitches = 0;
            itemShapeLine.LineSizeYInStitches = 30;
            itemShapeLine.LineSizeXInCm = 0;
            itemShapeLine.LineSizeYInCm = 10;
            itemShapeLine.SteppingFactorHandKnitting = 0;
            itemShapeLine.IsDynamicLineFunction = true;
            itemShapeLine.GradingPointKey = Key16.Parse("2343");
            itemShapeLine.Key = Key16.Parse("34300");
            itemShapeLine.ItemColor = new DataColor("#ffc04000");
            shapeLineTable.AddOrSet(itemShapeLine);

            itemShapeLine = shapeLineTable.CreateItem();
            itemShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            itemShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            itemShapeLine.LineSteppingXInStitches = 0;
            itemShapeLine.LineSteppingYInStitches = 38;
            itemShapeLine.LineSizeXInStitches = 0;
            itemShapeLine.LineSizeYInStitches = 30;
            itemShapeLine.LineSizeXInCm = 0;
            itemShapeLine.LineSizeYInCm = 10;
            itemShapeLine.SteppingFactorHandKnitting = 0;
            itemShapeLine.IsDynamicLineFunction = true;
            itemShapeLine.GradingPointKey = Key16.Parse("2344");
            itemShapeLine.Key = Key16.Parse("34400");
            itemShapeLine.ItemColor = new DataColor("#ff8c632b");
            shapeLineTable.AddOrSet(itemShapeLine);
        }
        else
        {
            // This lookup repeats the predicate that just returned true, so it finds the piece-52
            // shape that made the check fail.
            var singleShapeMedium = singleShapeSizeData.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 52);
            var shapeElement = singleShapeMedium.BaseShapeElement;
            // The anchor is the first existing line key divisible by 200. For example, 34200
            // matches because 34200 / 200 = 171, while 34100 and 34300 leave a remainder of 100.
            var leftNarrowingLine = shapeElement.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);

            // The three left-side keys are placed relative to that anchor through
            // InsertShapeLineKey, each with the flag false. Their final positions depend on how
            // that call handles a shared anchor.
            shapeElement.InsertShapeLineKey(new Key16(34100), leftNarrowingLine, false);
            shapeElement.InsertShapeLineKey(new Key16(34101), leftNarrowingLine, false);
            shapeElement.InsertShapeLineKey(new Key16(34300), leftNarrowingLine, false);
            // The three right-side keys are appended after all existing keys, not inserted at the
            // anchor.
            shapeElement.AddShapeLineKey(new Key16(34200));
            shapeElement.AddShapeLineKey(new Key16(34201));
            shapeElement.AddShapeLineKey(new Key16(34400));

            // The six line items below are identical to those built in the new-shape branch. A
            // change to one branch must be made in both, or the two routes produce different
            // shapes.
            var shapeLineTable = singleShapeMedium.TableShapeLine;
            var itemShapeLine = shapeLineTable.CreateItem();
            itemShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
            itemShapeLine.LineSteppingXInStitches = 0;
            itemShapeLine.LineSteppingYInStitches = 0;
            itemShapeLine.SteppingFactor = 0;
            itemShapeLine.LineSizeXInStitches = -19;
            itemShapeLine.LineSizeYInStitches = 22;
            itemShapeLine.LineSizeXInCm = -6;
            itemShapeLine.LineSizeYInCm = 6;
            itemShapeLine.SteppingFactorHandKnitting = 0;
            itemShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            itemShapeLine.IsDynamicLineFunction = true;
            itemShapeLine.GradingPointKey = Key16.Parse("2341");
            itemShapeLine.CurveParameterForMainLine.StepWidthNarrowing = 2;
            itemShapeLine.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
            itemShapeLine.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
            itemShapeLine.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;
            itemShapeLine.Key = Key16.Parse("34100");
            itemShapeLine.ItemColor = new DataColor("#ff80c0c0");
            shapeLineTable.AddOrSet(itemShapeLine);

            itemShapeLine = shapeLineTable.CreateItem();
            itemShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
            itemShapeLine.IsDynamicLineFunction = true;
            itemShapeLine.LineSteppingXInStitches = 0;
            itemShapeLine.LineSteppingYInStitches = 0;
            itemShapeLine.LineSizeXInStitches = 0;
            itemShapeLine.LineSizeYInStitches = 0;
            itemShapeLine.LineSizeXInCm = -1.5;
            itemShapeLine.LineSizeYInCm = 0;
            itemShapeLine.StitchDensityKey = Key16.Parse("1");
            itemShapeLine.IsInsertedByBindOffForSubLine = true;
            itemShapeLine.IsSteppingFactorFixedForSubLine = true;
            itemShapeLine.Key = Key16.Parse("34101");
            itemShapeLine.ItemColor = new DataColor("#ffa4ffa4");
            shapeLineTable.AddOrSet(itemShapeLine);

            itemShapeLine = shapeLineTable.CreateItem();
            itemShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
            itemShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            itemShapeLine.LineSteppingXInStitches = 0;
            itemShapeLine.LineSteppingYInStitches = 0;
            itemShapeLine.SteppingFactor = 0;
            itemShapeLine.LineSizeXInStitches = -19;
            itemShapeLine.LineSizeYInStitches = 22;
            itemShapeLine.LineSizeXInCm = -6;
            itemShapeLine.LineSizeYInCm = 6;
            itemShapeLine.SteppingFactorHandKnitting = 0;
            itemShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            itemShapeLine.IsDynamicLineFunction = true;
            itemShapeLine.GradingPointKey = Key16.Parse("2342");
            itemShapeLine.CurveParameterForMainLine.StepWidthNarrowing = 2;
            itemShapeLine.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
            itemShapeLine.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
            itemShapeLine.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;
            itemShapeLine.Key = Key16.Parse("34200");
            itemShapeLine.ItemColor = new DataColor("#ffff40c0");
            shapeLineTable.AddOrSet(itemShapeLine);

            itemShapeLine = shapeLineTable.CreateItem();
            itemShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            itemShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
            itemShapeLine.IsDynamicLineFunction = true;
            itemShapeLine.LineSteppingXInStitches = 0;
            itemShapeLine.LineSteppingYInStitches = 0;
            itemShapeLine.LineSizeXInStitches = 0;
            itemShapeLine.LineSizeYInStitches = 0;
            itemShapeLine.LineSizeXInCm = -1.5;
            itemShapeLine.LineSizeYInCm = 0;
            itemShapeLine.StitchDensityKey = Key16.Parse("1");
            itemShapeLine.IsInsertedByBindOffForSubLine = true;
            itemShapeLine.IsSteppingFactorFixedForSubLine = true;
            itemShapeLine.Key = Key16.Parse("34201");
            itemShapeLine.ItemColor = new DataColor("#ffc0c0ff");
            shapeLineTable.AddOrSet(itemShapeLine);

            itemShapeLine = shapeLineTable.CreateItem();
            itemShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            itemShapeLine.LineSteppingXInStitches = 0;
            itemShapeLine.LineSteppingYInStitches = 38;
            itemShapeLine.LineSizeXInStitches = 0;
            itemShapeLine.LineSizeYInStitches = 30;
            itemShapeLine.LineSizeXInCm = 0;
            itemShapeLine.LineSizeYInCm = 10;
            itemShapeLine.SteppingFactorHandKnitting = 0;
            itemShapeLine.IsDynamicLineFunction = true;
            itemShapeLine.GradingPointKey = Key16.Parse("2343");
            itemShapeLine.Key = Key16.Parse("34300");
            itemShapeLine.ItemColor = new DataColor("#ffc04000");
            shapeLineTable.AddOrSet(itemShapeLine);

            itemShapeLine = shapeLineTable.CreateItem();
            itemShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            itemShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            itemShapeLine.LineSteppingXInStitches = 0;
            itemShapeLine.LineSteppingYInStitches = 38;
            itemShapeLine.LineSizeXInStitches = 0;
            itemShapeLine.LineSizeYInStitches = 30;
            itemShapeLine.LineSizeXInCm = 0;
            itemShapeLine.LineSizeYInCm = 10;
            itemShapeLine.SteppingFactorHandKnitting = 0;
            itemShapeLine.IsDynamicLineFunction = true;
            itemShapeLine.GradingPointKey = Key16.Parse("2344");
            itemShapeLine.Key = Key16.Parse("34400");
            itemShapeLine.ItemColor = new DataColor("#ff8c632b");
            shapeLineTable.AddOrSet(itemShapeLine);
        }
    }
#endregion
}
