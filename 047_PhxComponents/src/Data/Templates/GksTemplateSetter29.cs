/*
 * Fills a shape collection with a fixed template for fabric piece 51 and size M, in three steps:
 * three dimensioning entries, four mirrored grading points, and six shape lines with their table
 * entries. The size M GUID is set as the selected size before the size itself is found or created.
 * That same value is used by every size-specific record and by the lookup. If no shape for piece
 * 51 exists in that size, a new single shape is built and its six line keys are added in order.
 * Otherwise the existing shape gets three keys inserted, three appended, and the same six line
 * entries written through AddOrSet.
 */
using System.Runtime.InteropServices;

using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.Templates;

/// <summary>
/// Template setter for GKS Template 29.
/// </summary>
[System.Runtime.InteropServices.Guid("8895bc17-bcd5-465c-a359-b4f0a646b83e")]
public sealed class GksTemplateSetter29 : IGksTemplateSetter
{
    /// <summary>
    /// Sets the template data for the template in the source code.
    /// </summary>
    /// <param name="shapeData">The shape collection.</param>
    public void SetTemplateData(IShapeCollection shapeData)
    {
        // selected shape
        shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

        // distances - Dimensioning
        {
            // Three entries for fabric piece 51, all under one shape type control id. Each gets
            // one size-specific record for size M and one or two concrete spans between grading
            // points. The variable item is reused for each entry in turn.
            var table = shapeData.Grading.TableDimensioning;

            // lo1 obere Maschengröße von Bindeanfang bis Bindeende
            var item = table.CreateItem();
            // Only this first entry sets IsHorizontal; the two formula entries below leave it at
            // whatever CreateItem gives them.
            item.IsHorizontal = true;
            item.FabricPieceKey = Key16.Parse("51");
            item.ShapeTypeControlId = Guid.Parse("f6bcde64-103f-4960-ac87-be4b45ee56d3");
            // The key matches the measurement key plus the piece number: 5100 + 51 = 5151. The
            // formula entries follow the same pattern: 15200 + 51 = 15251 and 17100 + 51 = 17151.
            item.Key = Key16.Parse("5151");
            item.MeasurementKey = Key16.Parse("5100");
            {
                var sizedata = item.CreateSizeSpecificDimensioningData();
                // This GUID must equal the one given to SelectedShapeSizeId and to the size looked
                // up or created under shape data. Every literal in the method carries the same
                // value, so changing one of them alone breaks the link between records.
                sizedata.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");    // Größe M
                // Only this entry carries corrections for size M, -1.5 cm and -9 stitches; the two
                // entries below add size data with just the size id.
                sizedata.CorrectionInCm = -1.5;
                sizedata.CorrectionInStitches = -9;
                item.AddSizeSpecificDimensioningData(sizedata);
            }
            {
                // This entry measures two spans, 1341 to 1342 and 1343 to 1344, each with factor 1
                // and offset 0. Both are the mirrored point pairs set up in the grading-point
                // table below.
                var concretedata = item.CreateConcreteDimensioningData();
                concretedata.StartGradingPointKey = Key16.Parse("1341");
                concretedata.EndGradingPointKey = Key16.Parse("1342");
                concretedata.Factor = 1d;
                concretedata.Offset = 0d;
                item.AddConcreteDimensioningData(concretedata);
            }
            {
                var concretedata = item.CreateConcreteDimensioningData();
                concretedata.StartGradingPointKey = Key16.Parse("1343");
                concretedata.EndGradingPointKey = Key16.Parse("1344");
                concretedata.Factor = 1d;
                concretedata.Offset = 0d;
                item.AddConcreteDimensioningData(concretedata);
            }

            // The entry is written only after its size data and spans are attached to it.
            table.AddOrSet(item);

            // lo1 untere Maschengröße von Bindeanfang bis Bindeende
            item = table.CreateItem();
            item.FabricPieceKey = Key16.Parse("51");
            item.ShapeTypeControlId = Guid.Parse("f6bcde64-103f-4960-ac87-be4b45ee56d3");
            item.Key = Key16.Parse("15251");
            // This entry and the next use FormulaKey where the first entry used MeasurementKey.
            item.FormulaKey = Key16.Parse("15200");
            {
                var sizedata = item.CreateSizeSpecificDimensioningData();
                sizedata.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");    // Größe M
                item.AddSizeSpecificDimensioningData(sizedata);
            }
            {
                var concretedata = item.CreateConcreteDimensioningData();
                concretedata.StartGradingPointKey = Key16.Parse("1321");
                concretedata.EndGradingPointKey = Key16.Parse("1341");
                concretedata.Factor = 1d;
                concretedata.Offset = 0d;
                item.AddConcreteDimensioningData(concretedata);
            }
            table.AddOrSet(item);

            // lo1 untere Maschengröße von Bindeende bis Bindebreitenteiler
            item = table.CreateItem();
            item.FabricPieceKey = Key16.Parse("51");
            item.ShapeTypeControlId = Guid.Parse("f6bcde64-103f-4960-ac87-be4b45ee56d3");
            item.Key = Key16.Parse("17151");
            item.FormulaKey = Key16.Parse("17100");
            {
                var sizedata = item.CreateSizeSpecificDimensioningData();
                sizedata.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");    // Größe M
                item.AddSizeSpecificDimensioningData(sizedata);
            }
            {
                var concretedata = item.CreateConcreteDimensioningData();
                concretedata.StartGradingPointKey = Key16.Parse("1322");
                concretedata.EndGradingPointKey = Key16.Parse("1344");
                concretedata.Factor = 1d;
                // This is the only span with a non-zero offset; the other three use 0.
                concretedata.Offset = 4d;
                item.AddConcreteDimensioningData(concretedata);
            }

            table.AddOrSet(item);
        }

        // grading points
        {
            // Four grading points form two pairs mirrored on the vertical axis, 1341 with 1342 and
            // 1343 with 1344. Each pair is written in both directions, so each point names its
            // partner.
            var table = shapeData.Grading.TableGradingPoint;

            // 19
            var item = table.CreateItem();
            item.FabricPieceKey = Key16.Parse("51");
            {
                // The mirror dependency is attached before the point's own key is set; the
                // numbered comments above each point do not match the keys.
                var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("1344");
                item.AddDependency(dependency);
            }
            // Grading points use a different shape type control id from the dimensioning entries.
            item.ShapeTypeControlId = Guid.Parse("24511bf5-20a4-4eb9-b365-3423b0fbb0e3");
            item.Key = Key16.Parse("1343");
            table.AddOrSet(item);

            // 20
            item = table.CreateItem();
            item.FabricPieceKey = Key16.Parse("51");
            {
                var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("1342");
                item.AddDependency(dependency);
            }
            item.ShapeTypeControlId = Guid.Parse("24511bf5-20a4-4eb9-b365-3423b0fbb0e3");
            item.Key = Key16.Parse("1341");
            table.AddOrSet(item);

            // 21
            item = table.CreateItem();
            item.FabricPieceKey = Key16.Parse("51");
            {
                var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("1343");
                item.AddDependency(dependency);
            }
            item.ShapeTypeControlId = Guid.Parse("24511bf5-20a4-4eb9-b365-3423b0fbb0e3");
            item.Key = Key16.Parse("1344");
            table.AddOrSet(item);

            // 22
            item = table.CreateItem();
            item.FabricPieceKey = Key16.Parse("51");
            {
                var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("1341");
                item.AddDependency(dependency);
            }
            item.ShapeTypeControlId = Guid.Parse("24511bf5-20a4-4eb9-b365-3423b0fbb0e3");
            item.Key = Key16.Parse("1342");
            table.AddOrSet(item);
        }

        // shape data
        {
            // create size specific data
            var sizedata = shapeData.ShapeSizes.FirstOrDefault(size => size.Id == Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));
            // A base size M is created only when no size with this GUID exists. An existing size
            // is reused as found, so its IsBase flag is left as it is.
            if (sizedata == null)
            {
                sizedata = shapeData.CreateShapeSize("M");
                sizedata.IsBase = true;
                // The Id is set to the fixed GUID so the lookup above can find this size, and so
                // SelectedShapeSizeId and the size records point at it.
                sizedata.Id = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            }

            // check if shape data are required
            if (!sizedata.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 51))
            {
                // create shape
                var shape = shapeData.CreateNewSingleShape(sizedata);
                // The base shape element is created here, before BaseShapeElement is read into
                // mainShapeElement below.
                shape.CreateBaseShapeElement();
                shape.SetDimension(150, 187);
                shape.ShapeInputType = ShapeInputType.Grading;
                // Piece 51 is the value the Any check above tests. Once this shape exists in size
                // M, a later call takes the else branch instead of building a second shape.
                shape.FabricPieceKey = Key16.Parse("51");

                // create shape line keys
                var mainShapeElement = shape.BaseShapeElement;
                // Geometry mirroring is off. The right side is described by its own entries, which
                // set LineLocation.RightHalf.
                mainShapeElement.GeometryMirrorType = MirrorKind.None;

                mainShapeElement.AddShapeLineKey(new Key16(34100));
                mainShapeElement.AddShapeLineKey(new Key16(34101));
                mainShapeElement.AddShapeLineKey(new Key16(34300));
                mainShapeElement.AddShapeLineKey(new Key16(34200));
                mainShapeElement.AddShapeLineKey(new Key16(34201));
                mainShapeElement.AddShapeLineKey(new Key16(34400));

                // add shape line data
                var table = shape.TableShapeLine;

                // The first left line, 34100, is a J-curve narrowing anchored at grading point
                // 1341. Its size is given both in stitches (-19 by 22) and in cm (-6 by 6).
                var item = table.CreateItem();
                item.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
                item.LineSteppingXInStitches = 0;
                item.LineSteppingYInStitches = 0;
                item.SteppingFactor = 0;
                item.LineSizeXInStitches = -19;
                item.LineSizeYInStitches = 22;
                item.LineSizeXInCm = -6;
                item.LineSizeYInCm = 6;
                item.SteppingFactorHandKnitting = 0;

                item.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                item.IsDynamicLineFunction = true;
                item.GradingPointKey = Key16.Parse("1341");
                // The narrowing curve uses step width 2 and a minimum step height of 2, with curve
                // bind-off allowed and the bind-off width fixed in stitches.
                item.CurveParameterForMainLine.StepWidthNarrowing = 2;
                item.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
                item.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
                item.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;

                item.Key = Key16.Parse("34100");
                item.ItemColor = new DataColor("#ff80c0c0");
                table.AddOrSet(item);

                item = table.CreateItem();
                item.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
                item.IsDynamicLineFunction = true;
                item.LineSteppingXInStitches = 0;
                item.LineSteppingYInStitches = 0;
                item.LineSizeXInStitches = 0;
                item.LineSizeYInStitches = 0;
                item.LineSizeXInCm = -1.5;
                item.LineSizeYInCm = 0;
                item.StitchDensityKey = Key16.Parse("1");
                item.IsInsertedByBindOffForSubLine = true;
                item.IsSteppingFactorFixedForSubLine = true;

                item.Key = Key16.Parse("34101");
                item.ItemColor = new DataColor("#ffa4ffa4");
                table.AddOrSet(item);

                // 34200 repeats 34100 in the right half. It is anchored at 1342, the mirror
                // partner of 1341.
                item = table.CreateItem();
                item.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
                item.LineLocationForMainLine = LineLocation.RightHalf;
                item.LineSteppingXInStitches = 0;
                item.LineSteppingYInStitches = 0;
                item.SteppingFactor = 0;
                item.LineSizeXInStitches = -19;
                item.LineSizeYInStitches = 22;
                item.LineSizeXInCm = -6;
                item.LineSizeYInCm = 6;
                item.SteppingFactorHandKnitting = 0;

                item.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                item.IsDynamicLineFunction = true;
                item.GradingPointKey = Key16.Parse("1342");
                item.CurveParameterForMainLine.StepWidthNarrowing = 2;
                item.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
                item.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
                item.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;

                item.Key = Key16.Parse("34200");
                item.ItemColor = new DataColor("#ffff40c0");
                table.AddOrSet(item);

                item = table.CreateItem();
                item.LineLocationForMainLine = LineLocation.RightHalf;
                item.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
                item.IsDynamicLineFunction = true;
                item.LineSteppingXInStitches = 0;
                item.LineSteppingYInStitches = 0;
                item.LineSizeXInStitches = 0;
                item.LineSizeYInStitches = 0;
                item.LineSizeXInCm = -1.5;
                item.LineSizeYInCm = 0;
                item.StitchDensityKey = Key16.Parse("1");
                item.IsInsertedByBindOffForSubLine = true;
                item.IsSteppingFactorFixedForSubLine = true;

                item.Key = Key16.Parse("34201");
                item.ItemColor = new DataColor("#ffc0c0ff");
                table.AddOrSet(item);

                // 34300 is an angular inside form with an X stepping of 10 stitches and a height
                // of 30 stitches or 10 cm, anchored at 1343. It sets no ShapeLineFunctionType.
                item = table.CreateItem();
                item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                item.LineSteppingXInStitches = 10;
                item.LineSteppingYInStitches = 0;
                item.LineSizeXInStitches = 0;
                item.LineSizeYInStitches = 30;
                item.LineSizeXInCm = 0;
                item.LineSizeYInCm = 10;
                item.SteppingFactorHandKnitting = 0;

                item.IsDynamicLineFunction = true;
                item.GradingPointKey = Key16.Parse("1343");

                item.Key = Key16.Parse("34300");
                item.ItemColor = new DataColor("#ffc04000");
                table.AddOrSet(item);

                // 34400 repeats 34300 in the right half, anchored at 1344.
                item = table.CreateItem();
                item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                item.LineLocationForMainLine = LineLocation.RightHalf;
                item.LineSteppingXInStitches = 10;
                item.LineSteppingYInStitches = 0;
                item.LineSizeXInStitches = 0;
                item.LineSizeYInStitches = 30;
                item.LineSizeXInCm = 0;
                item.LineSizeYInCm = 10;
                item.SteppingFactorHandKnitting = 0;

                item.IsDynamicLineFunction = true;
                item.GradingPointKey = Key16.Parse("1344");

                item.Key = Key16.Parse("34400");
                item.ItemColor = new DataColor("#ff8c632b");
                table.AddOrSet(item);
            }
            else
            {
                // The negated Any check above sends control here only when a shape for piece 51
                // exists in this size, so FirstOrDefault finds one.
                var singleShape = sizedata.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 51)!;
                // The existing shape is changed in place: its base element gains the keys and its
                // table gains the entries.
                var shape = singleShape.BaseShapeElement;

                // create shape line keys
                var keyMainShapeForInsert = shape.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);

                // The left keys are inserted relative to the first existing key divisible by 200.
                // For example, 34200 % 200 is 0 and qualifies, while 34100 % 200 is 100 and does
                // not.
                shape.InsertShapeLineKey(new Key16(34100), keyMainShapeForInsert);
                shape.InsertShapeLineKey(new Key16(34101), keyMainShapeForInsert);
                shape.InsertShapeLineKey(new Key16(34300), keyMainShapeForInsert);
                // The right keys are appended after the existing keys rather than inserted.
                shape.AddShapeLineKey(new Key16(34200));
                shape.AddShapeLineKey(new Key16(34201));
                shape.AddShapeLineKey(new Key16(34400));

                // add shape line data
                var table = singleShape.TableShapeLine;

                // These six entries are the same as in the new-shape branch, so a change to one
                // branch must be made in the other as well.
                var item = table.CreateItem();
                item.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
                item.LineSteppingXInStitches = 0;
                item.LineSteppingYInStitches = 0;
                item.SteppingFactor = 0;
                item.LineSizeXInStitches = -19;
                item.LineSizeYInStitches = 22;
                item.LineSizeXInCm = -6;
                item.LineSizeYInCm = 6;
                item.SteppingFactorHandKnitting = 0;

                item.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                item.IsDynamicLineFunction = true;
                item.GradingPointKey = Key16.Parse("1341");
                item.CurveParameterForMainLine.StepWidthNarrowing = 2;
                item.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
                item.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
                item.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;

                item.Key = Key16.Parse("34100");
                item.ItemColor = new DataColor("#ff80c0c0");
                table.AddOrSet(item);

                item = table.CreateItem();
                item.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
                item.IsDynamicLineFunction = true;
                item.LineSteppingXInStitches = 0;
                item.LineSteppingYInStitches = 0;
                item.LineSizeXInStitches = 0;
                item.LineSizeYInStitches = 0;
                item.LineSizeXInCm = -1.5;
                item.LineSizeYInCm = 0;
                item.StitchDensityKey = Key16.Parse("1");
                item.IsInsertedByBindOffForSubLine = true;
                item.IsSteppingFactorFixedForSubLine = true;

                item.Key = Key16.Parse("34101");
                item.ItemColor = new DataColor("#ffa4ffa4");
                table.AddOrSet(item);

                item = table.CreateItem();
                item.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
                item.LineLocationForMainLine = LineLocation.RightHalf;
                item.LineSteppingXInStitches = 0;
                item.LineSteppingYInStitches = 0;
                item.SteppingFactor = 0;
                item.LineSizeXInStitches = -19;
                item.LineSizeYInStitches = 22;
                item.LineSizeXInCm = -6;
                item.LineSizeYInCm = 6;
                item.SteppingFactorHandKnitting = 0;

                item.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                item.IsDynamicLineFunction = true;
                item.GradingPointKey = Key16.Parse("1342");
                item.CurveParameterForMainLine.StepWidthNarrowing = 2;
                item.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
                item.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
                item.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;

                item.Key = Key16.Parse("34200");
                item.ItemColor = new DataColor("#ffff40c0");
                table.AddOrSet(item);

                item = table.CreateItem();
                item.LineLocationForMainLine = LineLocation.RightHalf;
                item.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
                item.IsDynamicLineFunction = true;
                item.LineSteppingXInStitches = 0;
                item.LineSteppingYInStitches = 0;
                item.LineSizeXInStitches = 0;
                item.LineSizeYInStitches = 0;
                item.LineSizeXInCm = -1.5;
                item.LineSizeYInCm = 0;
                item.StitchDensityKey = Key16.Parse("1");
                item.IsInsertedByBindOffForSubLine = true;
                item.IsSteppingFactorFixedForSubLine = true;

                item.Key = Key16.Parse("34201");
                item.ItemColor = new DataColor("#ffc0c0ff");
                table.AddOrSet(item);

                item = table.CreateItem();
                item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                item.LineSteppingXInStitches = 10;
                item.LineSteppingYInStitches = 0;
                item.LineSizeXInStitches = 0;
                item.LineSizeYInStitches = 30;
                item.LineSizeXInCm = 0;
                item.LineSizeYInCm = 10;
                item.SteppingFactorHandKnitting = 0;

                item.IsDynamicLineFunction = true;
                // Anchored at 1343, whose mirror partner 1344 anchors 34400 below.
                item.GradingPointKey = Key16.Parse("1343");

                item.Key = Key16.Parse("34300");
                item.ItemColor = new DataColor("#ffc04000");
                table.AddOrSet(item);

                item = table.CreateItem();
                item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                item.LineLocationForMainLine = LineLocation.RightHalf;
                item.LineSteppingXInStitches = 10;
                item.LineSteppingYInStitches = 0;
                item.LineSizeXInStitches = 0;
                item.LineSizeYInStitches = 30;
                item.LineSizeXInCm = 0;
                item.LineSizeYInCm = 10;
                item.SteppingFactorHandKnitting = 0;

                item.IsDynamicLineFunction = true;
                item.GradingPointKey = Key16.Parse("1344");

                // 34400 is the last entry written, so both branches end with the same six keys in
                // the shape's table.
                item.Key = Key16.Parse("34400");
                item.ItemColor = new DataColor("#ff8c632b");
                table.AddOrSet(item);
            }
        }
    }
}
