/*
 * Writes one fixed template of grading data and shape lines into a shape collection for fabric
 * piece 52 and one shape size, identified by a single GUID. SetTemplateData first selects that
 * size. It then adds a formula, three dimensioning entries and four grading points to the shared
 * grading tables, and ties each formula and dimensioning entry to the size through size-specific
 * data. Finally it finds or creates the size and either builds a new single shape for piece 52
 * with six shape lines, or splices the same six line keys into the shape that already exists. The
 * items refer to each other only through Key16 values, so formula, measurement, grading point and
 * shape line keys must stay consistent across all the blocks.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using System;
using System.Linq;

namespace Phx.Components.Data.Templates
{
    /// <summary>
    /// The Guid attribute fixes the GUID that Type.GUID reports for this class, whatever its name
    /// or namespace.
    /// </summary>
    [System.Runtime.InteropServices.Guid("d115c49f-2e8e-4ee5-a3a4-161e27e8738f")]
    public sealed class GksTemplateSetter13 : IGksTemplateSetter
    {
        /// <inheritdoc />
        public void SetTemplateData(IShapeCollection shapeData)
        {
            // Selects the size GUID that every size-specific record below also uses, as does the
            // shape size lookup near the end. If one occurrence changes without the others,
            // entries point at a size that is not the selected one.
            shapeData.Grading.SelectedShapeSizeId = System.Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            {
                // Formula 15200 halves the difference between measurements 5000 and 5400 and
                // scales it by 1.35. For example, values 40 and 24 give (40 - 24) / 2 * 1.35 =
                // 10.8.
                var tableItem = shapeData.Grading.TableFormula.CreateItem();
                tableItem.FormulaExpression = "([M5000]-[M5400])/2*1.35";
                // Lists the two measurements that the expression reads, each built with true and
                // its numeric key. This array must change together with the bracketed keys in
                // FormulaExpression.
                tableItem.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[]
                {
                    new UsedMeasurementOrFormulaReference(true, new Key16((System.UInt16)5000)),
                    new UsedMeasurementOrFormulaReference(true, new Key16((System.UInt16)5400)) };
                tableItem.ShapeTypeControlId = System.Guid.Parse("4131fbd1-cf92-491f-859a-f42863e67e95");
                // Dimensioning entry 15252 further down refers back to this formula by repeating
                // this key in its FormulaKey.
                tableItem.Key = Key16.Parse("15200");
                tableItem.Description = "gid:{b3d43a98-f3db-4af9-a031-343afc51aa9f}";
                {
                    // Creates a per-size record for the selected size with LengthInCm set to -1,
                    // and adds it to the formula only after its fields are filled.
                    var sizeSpecficTableItem = tableItem.CreateSizeSpecificMeasurementOrFormulaData();
                    sizeSpecficTableItem.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    sizeSpecficTableItem.LengthInCm = -1;
                    tableItem.AddSizeSpecificMeasurementOrFormulaData(sizeSpecficTableItem);
                }
                // The formula reaches the table only after its key, references and per-size data
                // are all set.
                shapeData.Grading.TableFormula.AddOrSet(tableItem);
            }
            {
                // Horizontal dimensioning of piece 52, driven by measurement 5400. Its key 5452
                // equals that measurement key plus the piece key 52, and keys 5152 and 15252
                // follow the same pattern.
                var tableItem = shapeData.Grading.TableDimensioning.CreateItem();
                tableItem.IsHorizontal = true;
                tableItem.FabricPieceKey = Key16.Parse("52");
                tableItem.ShapeTypeControlId = System.Guid.Parse("4131fbd1-cf92-491f-859a-f42863e67e95");
                tableItem.Key = Key16.Parse("5452");
                tableItem.MeasurementKey = Key16.Parse("5400");
                {
                    // The per-size record for the selected size carries no correction values here,
                    // unlike entry 5152.
                    var sizeSpecficTableItem = tableItem.CreateSizeSpecificDimensioningData();
                    sizeSpecficTableItem.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    tableItem.AddSizeSpecificDimensioningData(sizeSpecficTableItem);
                }
                {
                    var dim = tableItem.CreateConcreteDimensioningData();
                    dim.StartGradingPointKey = Key16.Parse("2341");
                    dim.EndGradingPointKey = Key16.Parse("2342");
                    dim.Factor = 1;
                    dim.Offset = 0;
                    tableItem.AddConcreteDimensioningData(dim);
                }
                shapeData.Grading.TableDimensioning.AddOrSet(tableItem);
            }
            {
                // Second horizontal dimensioning of piece 52, driven by measurement 5100 and
                // spread over two concrete spans.
                var tableItem = shapeData.Grading.TableDimensioning.CreateItem();
                tableItem.IsHorizontal = true;
                tableItem.FabricPieceKey = Key16.Parse("52");
                tableItem.ShapeTypeControlId = System.Guid.Parse("4131fbd1-cf92-491f-859a-f42863e67e95");
                tableItem.Key = Key16.Parse("5152");
                tableItem.MeasurementKey = Key16.Parse("5100");
                {
                    var sizeSpecficTableItem = tableItem.CreateSizeSpecificDimensioningData();
                    sizeSpecficTableItem.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    // For the selected size, this record carries a correction of -1.5 cm together
                    // with -9 stitches.
                    sizeSpecficTableItem.CorrectionInCm = -1.5;
                    sizeSpecficTableItem.CorrectionInStitches = -9;
                    tableItem.AddSizeSpecificDimensioningData(sizeSpecficTableItem);
                }
                {
                    // First span, from point 2351 to 2352, with offset 12.
                    var dim = tableItem.CreateConcreteDimensioningData();
                    dim.StartGradingPointKey = Key16.Parse("2351");
                    dim.EndGradingPointKey = Key16.Parse("2352");
                    dim.Factor = 1;
                    dim.Offset = 12;
                    tableItem.AddConcreteDimensioningData(dim);
                }
                {
                    var dim = tableItem.CreateConcreteDimensioningData();
                    dim.StartGradingPointKey = Key16.Parse("2343");
                    dim.EndGradingPointKey = Key16.Parse("2344");
                    dim.Factor = 1;
                    dim.Offset = -3;
                    tableItem.AddConcreteDimensioningData(dim);
                }
                shapeData.Grading.TableDimensioning.AddOrSet(tableItem);
            }
            {
                // Dimensioning driven by formula 15200 instead of a measurement. FormulaKey is
                // set, while MeasurementKey and IsHorizontal keep whatever CreateItem gave them.
                var tableItem = shapeData.Grading.TableDimensioning.CreateItem();
                tableItem.FabricPieceKey = Key16.Parse("52");
                tableItem.ShapeTypeControlId = System.Guid.Parse("4131fbd1-cf92-491f-859a-f42863e67e95");
                tableItem.Key = Key16.Parse("15252");
                tableItem.FormulaKey = Key16.Parse("15200");
                {
                    var sizeSpecficTableItem = tableItem.CreateSizeSpecificDimensioningData();
                    sizeSpecficTableItem.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    tableItem.AddSizeSpecificDimensioningData(sizeSpecficTableItem);
                }
                {
                    var dim = tableItem.CreateConcreteDimensioningData();
                    dim.StartGradingPointKey = Key16.Parse("2321");
                    dim.EndGradingPointKey = Key16.Parse("2341");
                    dim.Factor = 1;
                    dim.Offset = 0;
                    tableItem.AddConcreteDimensioningData(dim);
                }
                shapeData.Grading.TableDimensioning.AddOrSet(tableItem);
            }
            {
                // Four grading points follow. Each is a vertical-axis mirror of one partner: 2341
                // with 2342, and 2343 with 2344, with every pair declared from both sides. They
                // share one ShapeTypeControlId, which differs from the one on the formula and
                // dimensioning entries.
                var tableItem = shapeData.Grading.TableGradingPoint.CreateItem();
                tableItem.FabricPieceKey = Key16.Parse("52");
                {
                    // The dependency kind goes into CreateDependency. Orientation and the mirrored
                    // point are filled in afterwards, and only then is the dependency added to the
                    // item.
                    var gradingPointDependencyItem = tableItem.CreateDependency(GradingPointDependendyKind.Mirror);
                    gradingPointDependencyItem.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                    gradingPointDependencyItem.KindMirrorGradingPointMirrored = Key16.Parse("2342");
                    tableItem.AddDependency(gradingPointDependencyItem);
                }
                tableItem.ShapeTypeControlId = System.Guid.Parse("24511bf5-20a4-4eb9-b365-3423b0fbb0e3");
                // The key is assigned after the dependency but before AddOrSet, the same order
                // used for the other three points.
                tableItem.Key = Key16.Parse("2341");
                shapeData.Grading.TableGradingPoint.AddOrSet(tableItem);
            }
            {
                // Point 2343 mirrors 2344, opening the second pair.
                var tableItem = shapeData.Grading.TableGradingPoint.CreateItem();
                tableItem.FabricPieceKey = Key16.Parse("52");
                {
                    var gradingPointDependencyItem = tableItem.CreateDependency(GradingPointDependendyKind.Mirror);
                    gradingPointDependencyItem.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                    gradingPointDependencyItem.KindMirrorGradingPointMirrored = Key16.Parse("2344");
                    tableItem.AddDependency(gradingPointDependencyItem);
                }
                tableItem.ShapeTypeControlId = System.Guid.Parse("24511bf5-20a4-4eb9-b365-3423b0fbb0e3");
                tableItem.Key = Key16.Parse("2343");
                shapeData.Grading.TableGradingPoint.AddOrSet(tableItem);
            }
            {
                // Point 2342 names 2341 as its mirror, completing the pair that point 2341 opened.
                var tableItem = shapeData.Grading.TableGradingPoint.CreateItem();
                tableItem.FabricPieceKey = Key16.Parse("52");
                {
                    var gradingPointDependencyItem = tableItem.CreateDependency(GradingPointDependendyKind.Mirror);
                    gradingPointDependencyItem.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                    gradingPointDependencyItem.KindMirrorGradingPointMirrored = Key16.Parse("2341");
                    tableItem.AddDependency(gradingPointDependencyItem);
                }
                tableItem.ShapeTypeControlId = System.Guid.Parse("24511bf5-20a4-4eb9-b365-3423b0fbb0e3");
                tableItem.Key = Key16.Parse("2342");
                shapeData.Grading.TableGradingPoint.AddOrSet(tableItem);
            }
            {
                // Point 2344 mirrors 2343, closing the second pair.
                var tableItem = shapeData.Grading.TableGradingPoint.CreateItem();
                tableItem.FabricPieceKey = Key16.Parse("52");
                {
                    var gradingPointDependencyItem = tableItem.CreateDependency(GradingPointDependendyKind.Mirror);
                    gradingPointDependencyItem.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                    gradingPointDependencyItem.KindMirrorGradingPointMirrored = Key16.Parse("2343");
                    tableItem.AddDependency(gradingPointDependencyItem);
                }
                tableItem.ShapeTypeControlId = System.Guid.Parse("24511bf5-20a4-4eb9-b365-3423b0fbb0e3");
                tableItem.Key = Key16.Parse("2344");
                shapeData.Grading.TableGradingPoint.AddOrSet(tableItem);
            }
            // Looks up the selected size by the same GUID used at the top. FirstOrDefault yields
            // null when no size has it.
            var shapeSize = shapeData.ShapeSizes.FirstOrDefault(size => size.Id == System.Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));
            if (shapeSize == null)
            {
                // When no such size exists, a base size named M is created and given that GUID, so
                // the per-size records above match it.
                shapeSize = shapeData.CreateShapeSize("M");
                shapeSize.IsBase = true;
                shapeSize.Id = System.Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            }
            // Chooses the branch by whether this size already holds a single shape for piece 52,
            // comparing the numeric Key of FabricPieceKey.
            if (!shapeSize.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 52))
            {
                // New-shape path: a fresh single shape for this size gets its base element before
                // its dimension, input type and piece key are set.
                var singleShape = shapeData.CreateNewSingleShape(shapeSize);
                singleShape.CreateBaseShapeElement();
                // SetDimension receives 150 and 187 as its two arguments.
                singleShape.SetDimension(150, 187);
                singleShape.ShapeInputType = ShapeInputType.Grading;
                singleShape.FabricPieceKey = Key16.Parse("52");
                // Line keys are appended in the order 34100, 34101, 34300, then 34200, 34201,
                // 34400. The three lines without RightHalf come first, followed by their three
                // RightHalf counterparts.
                var burstShapeElement = singleShape.BaseShapeElement;
                burstShapeElement.GeometryMirrorType = MirrorKind.NotMirrored;
                burstShapeElement.AddShapeLineKey(new Key16(34100));
                burstShapeElement.AddShapeLineKey(new Key16(34101));
                burstShapeElement.AddShapeLineKey(new Key16(34300));
                burstShapeElement.AddShapeLineKey(new Key16(34200));
                burstShapeElement.AddShapeLineKey(new Key16(34201));
                burstShapeElement.AddShapeLineKey(new Key16(34400));
                {
                    var tableItem = singleShape.TableShapeLine.CreateItem();
                    tableItem.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
                    tableItem.LineSteppingXInStitches = 0;
                    tableItem.LineSteppingYInStitches = 0;
                    tableItem.SteppingFactor = 0;
                    tableItem.LineSizeXInStitches = -19;
                    tableItem.LineSizeYInStitches = 22;
                    tableItem.LineSizeXInCm = -6;
                    tableItem.LineSizeYInCm = 6;
                    tableItem.SteppingFactorHandKnitting = 0;
                    tableItem.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                    tableItem.IsDynamicLineFunction = true;
                    tableItem.GradingPointKey = Key16.Parse("2341");
                    // Step width and minimum step height of 2, plus the two flags, are written
                    // onto the object that CurveParameterForMainLine returns.
                    tableItem.CurveParameterForMainLine.StepWidthNarrowing = 2;
                    tableItem.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
                    tableItem.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
                    tableItem.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;
                    tableItem.Key = Key16.Parse("34100");
                    // Each of the six lines gets its own colour string, passed to the DataColor
                    // constructor.
                    tableItem.ItemColor = new DataColor("#ff80c0c0");
                    singleShape.TableShapeLine.AddOrSet(tableItem);
                }
                {
                    var tableItem = singleShape.TableShapeLine.CreateItem();
                    tableItem.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
                    tableItem.IsDynamicLineFunction = true;
                    tableItem.LineSteppingXInStitches = 0;
                    tableItem.LineSteppingYInStitches = 0;
                    tableItem.LineSizeXInStitches = 0;
                    tableItem.LineSizeYInStitches = 0;
                    tableItem.LineSizeXInCm = -1.5;
                    tableItem.LineSizeYInCm = 0;
                    tableItem.StitchDensityKey = Key16.Parse("1");
                    tableItem.IsInsertedByBindOffForSubLine = true;
                    tableItem.IsSteppingFactorFixedForSubLine = true;
                    tableItem.Key = Key16.Parse("34101");
                    tableItem.ItemColor = new DataColor("#ffa4ffa4");
                    singleShape.TableShapeLine.AddOrSet(tableItem);
                }
                {
                    var tableItem = singleShape.TableShapeLine.CreateItem();
                    tableItem.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
                    tableItem.LineLocationForMainLine = LineLocation.RightHalf;
                    tableItem.LineSteppingXInStitches = 0;
                    tableItem.LineSteppingYInStitches = 0;
                    tableItem.SteppingFactor = 0;
                    tableItem.LineSizeXInStitches = -19;
                    tableItem.LineSizeYInStitches = 22;
                    tableItem.LineSizeXInCm = -6;
                    tableItem.LineSizeYInCm = 6;
                    tableItem.SteppingFactorHandKnitting = 0;
                    tableItem.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                    tableItem.IsDynamicLineFunction = true;
                    tableItem.GradingPointKey = Key16.Parse("2342");
                    tableItem.CurveParameterForMainLine.StepWidthNarrowing = 2;
                    tableItem.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
                    tableItem.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
                    tableItem.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;
                    tableItem.Key = Key16.Parse("34200");
                    tableItem.ItemColor = new DataColor("#ffff40c0");
                    singleShape.TableShapeLine.AddOrSet(tableItem);
                }
                {
                    var tableItem = singleShape.TableShapeLine.CreateItem();
                    tableItem.LineLocationForMainLine = LineLocation.RightHalf;
                    tableItem.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
                    tableItem.IsDynamicLineFunction = true;
                    tableItem.LineSteppingXInStitches = 0;
                    tableItem.LineSteppingYInStitches = 0;
                    tableItem.LineSizeXInStitches = 0;
                    tableItem.LineSizeYInStitches = 0;
                    tableItem.LineSizeXInCm = -1.5;
                    tableItem.LineSizeYInCm = 0;
                    tableItem.StitchDensityKey = Key16.Parse("1");
                    tableItem.IsInsertedByBindOffForSubLine = true;
                    tableItem.IsSteppingFactorFixedForSubLine = true;
                    tableItem.Key = Key16.Parse("34201");
                    tableItem.ItemColor = new DataColor("#ffc0c0ff");
                    singleShape.TableShapeLine.AddOrSet(tableItem);
                }
                {
                    var tableItem = singleShape.TableShapeLine.CreateItem();
                    tableItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    tableItem.LineSteppingXInStitches = 0;
                    tableItem.LineSteppingYInStitches = 38;
                    tableItem.LineSizeXInStitches = 0;
                    tableItem.LineSizeYInStitches = 30;
                    tableItem.LineSizeXInCm = 0;
                    tableItem.LineSizeYInCm = 10;
                    tableItem.SteppingFactorHandKnitting = 0;
                    tableItem.IsDynamicLineFunction = true;
                    tableItem.GradingPointKey = Key16.Parse("2343");
                    tableItem.Key = Key16.Parse("34300");
                    tableItem.ItemColor = new DataColor("#ffc04000");
                    singleShape.TableShapeLine.AddOrSet(tableItem);
                }
                {
                    var tableItem = singleShape.TableShapeLine.CreateItem();
                    tableItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    tableItem.LineLocationForMainLine = LineLocation.RightHalf;
                    tableItem.LineSteppingXInStitches = 0;
                    tableItem.LineSteppingYInStitches = 38;
                    tableItem.LineSizeXInStitches = 0;
                    tableItem.LineSizeYInStitches = 30;
                    tableItem.LineSizeXInCm = 0;
                    tableItem.LineSizeYInCm = 10;
                    tableItem.SteppingFactorHandKnitting = 0;
                    tableItem.IsDynamicLineFunction = true;
                    tableItem.GradingPointKey = Key16.Parse("2344");
                    tableItem.Key = Key16.Parse("34400");
                    tableItem.ItemColor = new DataColor("#ff8c632b");
                    singleShape.TableShapeLine.AddOrSet(tableItem);
                }
            }
            else
            {
                // Existing-shape path: this search uses the same predicate as the Any check above,
                // so it finds a shape.
                var singleShape = shapeSize.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 52);
                var burstShapeElement = singleShape.BaseShapeElement;
                // Takes the first existing line key that is a multiple of 200 as the insertion
                // anchor. For example, 34200 % 200 is 0, while 34100 % 200 is 100.
                var burstEndAxKey = burstShapeElement.ShapeLineKeys.FirstOrDefault(k => (k.Key % 200) == 0);
                // The three keys without RightHalf are inserted relative to that anchor, with
                // false as the third argument, in the same order as in the new-shape path.
                burstShapeElement.InsertShapeLineKey(new Key16(34100), burstEndAxKey, false);
                burstShapeElement.InsertShapeLineKey(new Key16(34101), burstEndAxKey, false);
                burstShapeElement.InsertShapeLineKey(new Key16(34300), burstEndAxKey, false);
                // The right-half keys are appended at the end, as in the new-shape path.
                burstShapeElement.AddShapeLineKey(new Key16(34200));
                burstShapeElement.AddShapeLineKey(new Key16(34201));
                burstShapeElement.AddShapeLineKey(new Key16(34400));
                {
                    // The six table items below repeat those of the new-shape path value for
                    // value, so both branches leave identical line definitions. Any change to one
                    // copy must be made to the other as well.
                    var tableItem = singleShape.TableShapeLine.CreateItem();
                    tableItem.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
                    tableItem.LineSteppingXInStitches = 0;
                    tableItem.LineSteppingYInStitches = 0;
                    tableItem.SteppingFactor = 0;
                    tableItem.LineSizeXInStitches = -19;
                    tableItem.LineSizeYInStitches = 22;
                    tableItem.LineSizeXInCm = -6;
                    tableItem.LineSizeYInCm = 6;
                    tableItem.SteppingFactorHandKnitting = 0;
                    tableItem.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                    tableItem.IsDynamicLineFunction = true;
                    tableItem.GradingPointKey = Key16.Parse("2341");
                    tableItem.CurveParameterForMainLine.StepWidthNarrowing = 2;
                    tableItem.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
                    tableItem.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
                    tableItem.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;
                    tableItem.Key = Key16.Parse("34100");
                    tableItem.ItemColor = new DataColor("#ff80c0c0");
                    singleShape.TableShapeLine.AddOrSet(tableItem);
                }
                {
                    var tableItem = singleShape.TableShapeLine.CreateItem();
                    tableItem.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
                    tableItem.IsDynamicLineFunction = true;
                    tableItem.LineSteppingXInStitches = 0;
                    tableItem.LineSteppingYInStitches = 0;
                    tableItem.LineSizeXInStitches = 0;
                    tableItem.LineSizeYInStitches = 0;
                    tableItem.LineSizeXInCm = -1.5;
                    tableItem.LineSizeYInCm = 0;
                    tableItem.StitchDensityKey = Key16.Parse("1");
                    tableItem.IsInsertedByBindOffForSubLine = true;
                    tableItem.IsSteppingFactorFixedForSubLine = true;
                    tableItem.Key = Key16.Parse("34101");
                    tableItem.ItemColor = new DataColor("#ffa4ffa4");
                    singleShape.TableShapeLine.AddOrSet(tableItem);
                }
                {
                    // Right-half narrowing 34200 starts at point 2342, with the same sizes and
                    // curve parameters as 34100.
                    var tableItem = singleShape.TableShapeLine.CreateItem();
                    tableItem.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
                    tableItem.LineLocationForMainLine = LineLocation.RightHalf;
                    tableItem.LineSteppingXInStitches = 0;
                    tableItem.LineSteppingYInStitches = 0;
                    tableItem.SteppingFactor = 0;
                    tableItem.LineSizeXInStitches = -19;
                    tableItem.LineSizeYInStitches = 22;
                    tableItem.LineSizeXInCm = -6;
                    tableItem.LineSizeYInCm = 6;
                    tableItem.SteppingFactorHandKnitting = 0;
                    tableItem.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                    tableItem.IsDynamicLineFunction = true;
                    tableItem.GradingPointKey = Key16.Parse("2342");
                    tableItem.CurveParameterForMainLine.StepWidthNarrowing = 2;
                    tableItem.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
                    tableItem.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
                    tableItem.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;
                    tableItem.Key = Key16.Parse("34200");
                    tableItem.ItemColor = new DataColor("#ffff40c0");
                    singleShape.TableShapeLine.AddOrSet(tableItem);
                }
                {
                    // Right-half bind-off 34201, identical to 34101 apart from its location and
                    // colour.
                    var tableItem = singleShape.TableShapeLine.CreateItem();
                    tableItem.LineLocationForMainLine = LineLocation.RightHalf;
                    tableItem.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
                    tableItem.IsDynamicLineFunction = true;
                    tableItem.LineSteppingXInStitches = 0;
                    tableItem.LineSteppingYInStitches = 0;
                    tableItem.LineSizeXInStitches = 0;
                    tableItem.LineSizeYInStitches = 0;
                    tableItem.LineSizeXInCm = -1.5;
                    tableItem.LineSizeYInCm = 0;
                    tableItem.StitchDensityKey = Key16.Parse("1");
                    tableItem.IsInsertedByBindOffForSubLine = true;
                    tableItem.IsSteppingFactorFixedForSubLine = true;
                    tableItem.Key = Key16.Parse("34201");
                    tableItem.ItemColor = new DataColor("#ffc0c0ff");
                    singleShape.TableShapeLine.AddOrSet(tableItem);
                }
                {
                    // Angular inside form 34300 at point 2343, with the same 38-stitch Y stepping
                    // as in the new-shape path.
                    var tableItem = singleShape.TableShapeLine.CreateItem();
                    tableItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    tableItem.LineSteppingXInStitches = 0;
                    tableItem.LineSteppingYInStitches = 38;
                    tableItem.LineSizeXInStitches = 0;
                    tableItem.LineSizeYInStitches = 30;
                    tableItem.LineSizeXInCm = 0;
                    tableItem.LineSizeYInCm = 10;
                    tableItem.SteppingFactorHandKnitting = 0;
                    tableItem.IsDynamicLineFunction = true;
                    tableItem.GradingPointKey = Key16.Parse("2343");
                    tableItem.Key = Key16.Parse("34300");
                    tableItem.ItemColor = new DataColor("#ffc04000");
                    singleShape.TableShapeLine.AddOrSet(tableItem);
                }
                {
                    var tableItem = singleShape.TableShapeLine.CreateItem();
                    tableItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    tableItem.LineLocationForMainLine = LineLocation.RightHalf;
                    tableItem.LineSteppingXInStitches = 0;
                    tableItem.LineSteppingYInStitches = 38;
                    tableItem.LineSizeXInStitches = 0;
                    tableItem.LineSizeYInStitches = 30;
                    tableItem.LineSizeXInCm = 0;
                    tableItem.LineSizeYInCm = 10;
                    tableItem.SteppingFactorHandKnitting = 0;
                    tableItem.IsDynamicLineFunction = true;
                    tableItem.GradingPointKey = Key16.Parse("2344");
                    tableItem.Key = Key16.Parse("34400");
                    tableItem.ItemColor = new DataColor("#ff8c632b");
                    singleShape.TableShapeLine.AddOrSet(tableItem);
                }
            }
        }
    }
}
