/*
 * Fills a shape collection with a fixed set of template entries for one size and one fabric piece
 * (key 52). The single method first writes grading data: one measurement, a formula built on it,
 * two dimensioning rows and a mirrored pair of grading points. It then finds or creates the size,
 * takes that piece's single shape, places two shape-line keys in its base element, and adds the
 * matching shape-line and shape-mark rows. Keys tie the entries together: measurement 5700 feeds
 * the formula and a dimensioning row, points 2361 and 2362 anchor the two shape lines, and mark
 * 10001 is linked from the first line.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.Templates
{
    /// <summary>
    /// The attribute gives the class a fixed GUID, readable through Type.GUID, so the value stays
    /// the same when the class is renamed or moved.
    /// </summary>
    [Guid("82032a1c-ab9b-49ce-ade3-73a4b1ea1235")]
    public sealed class GksTemplateSetter89 : IGksTemplateSetter
    {
        /// <summary>
        /// Runs in a fixed order: grading tables first, then the size lookup, then the per-shape
        /// element and tables, because the shape-level rows refer to grading points created
        /// earlier. Each row is fully filled, including its size-specific and concrete data, before
        /// AddOrSet receives it.
        /// </summary>
        public void SetTemplateData(Phx.Components.Data.PatternData.Shape.IShapeCollection shapeData)
        {
            // The same size id appears in every size-specific entry below and in the size lookup;
            // changing one occurrence without the others leaves the data pointing at different
            // sizes.
            shapeData.Grading.SelectedShapeSizeId = System.Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

            // insert
            Phx.Components.Data.PatternData.Tables.ITableRefMeasurement tableMeasurement = shapeData.Grading.TableMeasurement;
            // Measurement 5700 is defined here and is referenced later by the formula expression
            // and by the first dimensioning row's MeasurementKey.
            Phx.Components.Data.PatternData.Tables.ITableItemRefMeasurement line = tableMeasurement.CreateItem();
            line.IsPrintOut = true;
            line.ShapeTypeControlId = System.Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            line.Key = Key16.Parse("5700");
            line.Description = "gid:{27c87e65-03f1-45f2-a909-0c2ca49123a0}";
            var sizeData = line.CreateSizeSpecificMeasurementOrFormulaData();
            sizeData.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // For the selected size this measurement is 12 cm, the value the formula reads as
            // [M5700].
            sizeData.LengthInCm = 12;
            line.AddSizeSpecificMeasurementOrFormulaData(sizeData);
            TableExtensionsForTemplates.AddOrSet(tableMeasurement, line);

            // insert
            Phx.Components.Data.PatternData.Tables.ITableRefFormula tableFormula = shapeData.Grading.TableFormula;
            Phx.Components.Data.PatternData.Tables.ITableItemRefFormula line1 = tableFormula.CreateItem();
            // Computes 2*sqrt((M5600/2)^2 + M5700^2). Example: with M5600 = 20 and M5700 = 12 this
            // gives 2*sqrt(100 + 144) = 2*sqrt(244), about 31.24.
            line1.FormulaExpression = "Sqrt([M5600]*[M5600]/4+[M5700]*[M5700])*2";
            // One reference per occurrence in the expression, in the same order: M5600 twice, then
            // M5700 twice. Adding or removing a term in the expression needs the same change here.
            line1.UsedMeasurementOrFormula = new Phx.Components.Data.PatternData.Tables.UsedMeasurementOrFormulaReference[]
                {
                    new Phx.Components.Data.PatternData.Tables.UsedMeasurementOrFormulaReference(true, new Key16(5600)),
                    new Phx.Components.Data.PatternData.Tables.UsedMeasurementOrFormulaReference(true, new Key16(5600)),
                    new Phx.Components.Data.PatternData.Tables.UsedMeasurementOrFormulaReference(true, new Key16(5700)),
                    new Phx.Components.Data.PatternData.Tables.UsedMeasurementOrFormulaReference(true, new Key16(5700))
                };
            line1.ShapeTypeControlId = System.Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            line1.Key = Key16.Parse("18000");
            line1.Description = "gid:{f972a879-d36d-4d7a-ab0b-7113f1d18fe3}";
            var sizeData1 = line1.CreateSizeSpecificMeasurementOrFormulaData();
            sizeData1.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeData1.LengthInCm = -1;
            line1.AddSizeSpecificMeasurementOrFormulaData(sizeData1);
            TableExtensionsForTemplates.AddOrSet(tableFormula, line1);

            // insert
            Phx.Components.Data.PatternData.Tables.ITableRefDimensioning tableDimensioning = shapeData.Grading.TableDimensioning;
            // Dimensioning row 5752 measures measurement 5700 on piece 52 between grading points
            // 2344 and 2362.
            Phx.Components.Data.PatternData.Tables.ITableItemRefDimensioning line5 = tableDimensioning.CreateItem();
            line5.FabricPieceKey = Key16.Parse("52");
            line5.ShapeTypeControlId = System.Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            line5.Key = Key16.Parse("5752");
            line5.MeasurementKey = Key16.Parse("5700");
            var dimensioningSizeData = line5.CreateSizeSpecificDimensioningData();
            dimensioningSizeData.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // This row is corrected by -0.5 cm and -3 stitches, while row 8452 below uses +0.5 cm
            // and +3 stitches.
            dimensioningSizeData.CorrectionInCm = -0.5;
            dimensioningSizeData.CorrectionInStitches = -3;
            line5.AddSizeSpecificDimensioningData(dimensioningSizeData);
            var concreteData = line5.CreateConcreteDimensioningData();
            concreteData.StartGradingPointKey = Key16.Parse("2344");
            concreteData.EndGradingPointKey = Key16.Parse("2362");
            concreteData.Factor = 1;
            concreteData.Offset = 10;
            line5.AddConcreteDimensioningData(concreteData);
            TableExtensionsForTemplates.AddOrSet(tableDimensioning, line5);

            // insert
            Phx.Components.Data.PatternData.Tables.ITableRefDimensioning tableDimensioning1 = shapeData.Grading.TableDimensioning;
            Phx.Components.Data.PatternData.Tables.ITableItemRefDimensioning line6 = tableDimensioning1.CreateItem();
            line6.FabricPieceKey = Key16.Parse("52");
            line6.ShapeTypeControlId = System.Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105");
            line6.Key = Key16.Parse("8452");
            line6.MeasurementKey = Key16.Parse("8400");
            var dimensioningSizeData1 = line6.CreateSizeSpecificDimensioningData();
            dimensioningSizeData1.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioningSizeData1.CorrectionInCm = 0.5;
            dimensioningSizeData1.CorrectionInStitches = 3;
            line6.AddSizeSpecificDimensioningData(dimensioningSizeData1);
            // Row 8452 gets two concrete spans that share start point 2001 and the offset -6 and
            // differ only in the end point (2341 and 2343).
            var concreteData1 = line6.CreateConcreteDimensioningData();
            concreteData1.StartGradingPointKey = Key16.Parse("2001");
            concreteData1.EndGradingPointKey = Key16.Parse("2341");
            concreteData1.Factor = 1;
            concreteData1.Offset = -6;
            line6.AddConcreteDimensioningData(concreteData1);
            var concreteData2 = line6.CreateConcreteDimensioningData();
            concreteData2.StartGradingPointKey = Key16.Parse("2001");
            concreteData2.EndGradingPointKey = Key16.Parse("2343");
            concreteData2.Factor = 1;
            concreteData2.Offset = -6;
            line6.AddConcreteDimensioningData(concreteData2);
            TableExtensionsForTemplates.AddOrSet(tableDimensioning1, line6);

            // insert
            Phx.Components.Data.PatternData.Tables.ITableRefGradingPoint tableGradingPoint = shapeData.Grading.TableGradingPoint;
            Phx.Components.Data.PatternData.Tables.ITableItemRefGradingPoint line7 = tableGradingPoint.CreateItem();
            line7.FabricPieceKey = Key16.Parse("52");
            // Points 2361 and 2362 each name the other as their mirror on the vertical axis, so
            // the two rows are only complete together.
            var dependency = line7.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency.KindMirrorGradingPointMirrored = Key16.Parse("2362");
            line7.AddDependency(dependency);
            line7.ShapeTypeControlId = System.Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            line7.Key = Key16.Parse("2361");
            TableExtensionsForTemplates.AddOrSet(tableGradingPoint, line7);

            // insert
            Phx.Components.Data.PatternData.Tables.ITableRefGradingPoint tableGradingPoint1 = shapeData.Grading.TableGradingPoint;
            Phx.Components.Data.PatternData.Tables.ITableItemRefGradingPoint line8 = tableGradingPoint1.CreateItem();
            line8.FabricPieceKey = Key16.Parse("52");
            var dependency1 = line8.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency1.KindMirrorGradingPointMirrored = Key16.Parse("2361");
            line8.AddDependency(dependency1);
            line8.ShapeTypeControlId = System.Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            line8.Key = Key16.Parse("2362");
            TableExtensionsForTemplates.AddOrSet(tableGradingPoint1, line8);

            // The size is matched by the same id selected at the start. If it is absent, a new
            // size "M" is created, marked as base and given that id, so the size data above always
            // has a size to attach to.
            var shapeSizeData = shapeData.ShapeSizes.FirstOrDefault((size) => (size.Id == System.Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8")));
            if (shapeSizeData == null)
            {
                shapeSizeData = shapeData.CreateShapeSize("M");
                shapeSizeData.IsBase = true;
                shapeSizeData.Id = System.Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            }

            // The result is used without a null check, so the size must already contain a single
            // shape for fabric piece 52.
            ISingleShapeData singleShapeData = shapeSizeData.SingleShapes.FirstOrDefault((siSh) => (siSh.FabricPieceKey.Key == 52));
            // insert

            var shapeElement = singleShapeData.BaseShapeElement;

            // Picks the first line key that is a multiple of 200; for keys 36000 and 36050 that is
            // 36000. The lookup runs before 36200, itself a multiple of 200, is appended, so that
            // key cannot be picked by this call.
            var lineKey = shapeElement.ShapeLineKeys.FirstOrDefault((k) => (k.Key % 200 == 0));
            // Keys 36100 and 36200 are placed in the element first; the shape-line rows created
            // below carry the same keys.
            ShapeElementExtensions.InsertShapeLineKey(shapeElement, Key16.Parse("36100"), lineKey, false);
            ShapeElementExtensions.AddShapeLineKey(shapeElement, Key16.Parse("36200"));

            Phx.Components.Data.PatternData.Tables.ITableRefShapeLine tableShapeLine = singleShapeData.TableShapeLine;
            Phx.Components.Data.PatternData.Tables.ITableItemRefShapeLine line9 = tableShapeLine.CreateItem();
            line9.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            line9.LineSteppingXInStitches = 0;
            line9.LineSteppingYInStitches = 38;
            line9.LineSizeXInStitches = -20;
            line9.LineSizeYInStitches = -36;
            line9.LineSizeXInCm = -5.5;
            line9.LineSizeYInCm = -12;
            line9.SteppingFactorHandKnitting = 0;
            line9.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            line9.IsDynamicLineFunction = true;
            line9.GradingPointKey = Key16.Parse("2361");
            line9.AddShapeMarkKey(Key16.Parse("10001"));
            line9.CurveParameterForMainLine.StepWidthNarrowing = 0;
            line9.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
            line9.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
            line9.Key = Key16.Parse("36100");
            // The two shape lines get different colors so they can be told apart.
            line9.ItemColor = new Phx.Components.Data.DataColor("#ffc04000");
            TableExtensionsForTemplates.AddOrSet(tableShapeLine, line9);

            Phx.Components.Data.PatternData.Tables.ITableItemRefShapeLine line10 = tableShapeLine.CreateItem();
            line10.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            line10.LineLocationForMainLine = LineLocation.RightHalf;
            line10.LineSteppingXInStitches = 0;
            line10.LineSteppingYInStitches = 38;
            line10.LineSizeXInStitches = -20;
            line10.LineSizeYInStitches = -36;
            line10.LineSizeXInCm = -5.5;
            line10.LineSizeYInCm = -12;
            line10.SteppingFactorHandKnitting = 0;
            line10.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            line10.IsDynamicLineFunction = true;
            line10.GradingPointKey = Key16.Parse("2362");
            line10.CurveParameterForMainLine.StepWidthNarrowing = 0;
            line10.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
            line10.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
            line10.Key = Key16.Parse("36200");
            line10.ItemColor = new Phx.Components.Data.DataColor("#ff8c632b");
            TableExtensionsForTemplates.AddOrSet(tableShapeLine, line10);

            Phx.Components.Data.PatternData.Tables.ITableRefShapeMark tableShapeMark = singleShapeData.TableShapeMark;
            Phx.Components.Data.PatternData.Tables.ITableItemRefShapeMark line11 = tableShapeMark.CreateItem();
            line11.ShapeMarkKind = ShapeMarkKind.LineDependend;
            line11.PositionAtShapeLine = ShapeMarkLinePos.AtEndPosition;
            line11.KnittingElement = Phx.Components.Data.PatternData.UnionKeKeyOrId.Parse("03007117-C6CD-4C57-8834-7D61592CFD78");
            line11.OffsetInUnitAtShapeLine = new Position<double>(0.0, -0.3);
            line11.GradingPointKey = Key16.Parse("0");
            line11.OffsetInStitchesAtShapeLine = new Position<int>(-1, 0);
            line11.Key = Key16.Parse("10001");
            line11.Alignment = ShapeSideAnchor.LeftTop;
            TableExtensionsForTemplates.AddOrSet(tableShapeMark, line11);
        }
    }
}
