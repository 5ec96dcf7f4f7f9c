/*
 * Fills a shape collection with one fixed template. It adds measurement, formula, dimensioning,
 * grading-point and fabric-piece entries to the grading tables, then shape lines and marks for a
 * single size. Every size-specific record, the selected size and the size lookup share one size
 * GUID; if no size with that id exists, a base size named "M" is created with it. Pieces 51 and 52
 * are looked up in that size and each gets four extra shape lines, while piece 68 gets a
 * fabric-piece entry and a new single shape with six lines and two marks. Entries point at each
 * other by Key16 numbers: a dimensioning names grading points and a measurement or formula, a line
 * names its start grading point, and a line lists the marks it carries.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;


#pragma warning disable S1075 // URIs should not be hardcoded
#pragma warning disable S125 // Sections of code should not be commented out
#pragma warning disable MA0051 // Method is too long
#nullable enable

namespace Phx.Components.Data.Templates;

/// <summary>
/// Holds no state; the single method writes straight into the collection it is given. The Guid
/// attribute fixes the value that Type.GUID returns for this class.
/// </summary>
[System.Runtime.InteropServices.Guid("021fa0a2-34b0-4735-a01f-0255ead87d86")]
public sealed class GksTemplateSetter134 : IGksTemplateSetter
{
    /// <summary>
    /// Mutates shapeData in place and returns nothing. Steps run top to bottom: grading tables
    /// first, then the MeasurementSequence metadata, then the size and its single shapes. Every
    /// table item is built with the table's CreateItem, filled, and only then passed to AddOrSet.
    /// Calling the method twice on one collection repeats every step, so 8800 is appended to the
    /// metadata list again, the insert and add calls on pieces 51 and 52 run again, and
    /// CreateNewSingleShape is called again for piece 68.
    /// </summary>
    public void SetTemplateData(IShapeCollection shapeData)
    {
        // Assigned before the size with this id is looked up or created near the end, so right
        // after this step the selected id can name a size that does not exist yet. The same GUID
        // string is repeated for every ShapeSizeId below and for that lookup; changing it in only
        // one place would split the template across two sizes.
        shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

        {
            // Two measurements are added, 5700 and 8800, each with one size-specific length for
            // the template size only. 5600 and 6200, which the formula and the dimensionings below
            // refer to, are not added by this method.
            var tableMeasurement = shapeData.Grading.TableMeasurement;
            // Table Item Measurements
            var item = tableMeasurement.CreateItem();
            // IsPrintOut is set on both measurement items; the formula and dimensioning items do
            // not set it.
            item.IsPrintOut = true;
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            item.Key = Key16.Parse("5700");
            item.Description = "gid:{27c87e65-03f1-45f2-a909-0c2ca49123a0}";

            {
                // The size-specific record is created from the item, filled, then attached with
                // AddSizeSpecificMeasurementOrFormulaData; the inner braces keep sizeSpecificData
                // local so the same name can be reused for the next item.
                var sizeSpecificData = item.CreateSizeSpecificMeasurementOrFormulaData();
                sizeSpecificData.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                sizeSpecificData.LengthInCm = 7;
                item.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificData);
            }
            // The item reaches AddOrSet only after its key, description and size data are
            // complete.
            tableMeasurement.AddOrSet(item);

            // The same variable is reassigned to a new CreateItem result, so fields not set below
            // keep whatever CreateItem gives rather than the previous item's values. Measurement
            // 8800 is the one later appended to MeasurementSequence and named by dimensioning 8868
            // on piece 68.
            item = tableMeasurement.CreateItem();
            item.IsPrintOut = true;
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            item.Key = Key16.Parse("8800");
            item.Description = "gid:{28da503a-35cc-40ec-9fbf-0878a53e9645}";

            {
                var sizeSpecificData = item.CreateSizeSpecificMeasurementOrFormulaData();
                sizeSpecificData.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                // 2 cm for the template size, against 7 cm for measurement 5700.
                sizeSpecificData.LengthInCm = 2;
                item.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificData);
            }
            tableMeasurement.AddOrSet(item);
        }
        {
            // One formula, key 16500, built like the measurements but with an expression and a
            // list of the items it reads. Dimensioning 16568 on piece 68 points at it through
            // FormulaKey.
            var tableFormula = shapeData.Grading.TableFormula;
            // Table Item Formulas
            var item = tableFormula.CreateItem();
            item.FormulaExpression = "[M5600]*2";
            // The reference list names 5600, the same number written as [M5600] in the expression.
            // The text and the list are set separately and nothing in this method checks one
            // against the other, so editing one means editing the other.
            item.UsedMeasurementOrFormula = [new UsedMeasurementOrFormulaReference(true, 5600)];
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            item.Key = Key16.Parse("16500");
            item.Description = "gid:{23b25722-92bb-448f-9078-2a7b43669c98}";

            {
                var sizeSpecificData = item.CreateSizeSpecificMeasurementOrFormulaData();
                sizeSpecificData.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                // The formula's size-specific record stores -1 for the template size, unlike the
                // positive lengths stored on the two measurements.
                sizeSpecificData.LengthInCm = -1;
                item.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificData);
            }
            tableFormula.AddOrSet(item);
        }
        {
            // Each dimensioning key is its measurement or formula key plus its fabric piece key:
            // 5600 + 51 = 5651, 5600 + 52 = 5652, 6200 + 51 = 6251, 6200 + 52 = 6252, 16500 + 68 =
            // 16568 and 8800 + 68 = 8868. Each entry sets exactly one of MeasurementKey or
            // FormulaKey, one size-specific record and two grading-point segments.
            var tableDimensioning = shapeData.Grading.TableDimensioning;
            // Table Item Dimensionings
            var item = tableDimensioning.CreateItem();
            // Only 5651, 5652 and 16568 set IsHorizontal; 6251, 6252 and 8868 leave it at the
            // CreateItem value.
            item.IsHorizontal = true;
            item.FabricPieceKey = Key16.Parse("51");
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            item.Key = Key16.Parse("5651");
            item.MeasurementKey = Key16.Parse("5600");
            {
                var sizeSpecificData = item.CreateSizeSpecificDimensioningData();
                sizeSpecificData.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                // Corrections are given both in centimetres (-1) and in stitches (-3); only 5651
                // and 5652 set corrections, the other four attach a size-specific record with just
                // the size id.
                sizeSpecificData.CorrectionInCm = -1;
                sizeSpecificData.CorrectionInStitches = -3;
                item.AddSizeSpecificDimensioningData(sizeSpecificData);
            }
            {
                // Each concrete record is a segment between two grading points with a factor and
                // an offset. Here 1361 to 1362 gets offset 8 and 1383 to 1384 gets offset -8, the
                // same size with opposite signs, both with factor 1.
                var dimensioningData = item.CreateConcreteDimensioningData();
                dimensioningData.StartGradingPointKey = Key16.Parse("1361");
                dimensioningData.EndGradingPointKey = Key16.Parse("1362");
                dimensioningData.Factor = 1;
                dimensioningData.Offset = 8;
                item.AddConcreteDimensioningData(dimensioningData);
            }

            {
                var dimensioningData = item.CreateConcreteDimensioningData();
                dimensioningData.StartGradingPointKey = Key16.Parse("1383");
                dimensioningData.EndGradingPointKey = Key16.Parse("1384");
                dimensioningData.Factor = 1;
                dimensioningData.Offset = -8;
                item.AddConcreteDimensioningData(dimensioningData);
            }
            tableDimensioning.AddOrSet(item);

            // Same layout as 5651 moved to piece 52: every grading point key is 1000 higher (1361
            // becomes 2361, 1383 becomes 2383) while factor, offsets and corrections stay
            // identical.
            item = tableDimensioning.CreateItem();
            item.IsHorizontal = true;
            item.FabricPieceKey = Key16.Parse("52");
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            item.Key = Key16.Parse("5652");
            item.MeasurementKey = Key16.Parse("5600");
            {
                var sizeSpecificData = item.CreateSizeSpecificDimensioningData();
                sizeSpecificData.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                sizeSpecificData.CorrectionInCm = -1;
                sizeSpecificData.CorrectionInStitches = -3;
                item.AddSizeSpecificDimensioningData(sizeSpecificData);
            }
            {
                var dimensioningData = item.CreateConcreteDimensioningData();
                dimensioningData.StartGradingPointKey = Key16.Parse("2361");
                dimensioningData.EndGradingPointKey = Key16.Parse("2362");
                dimensioningData.Factor = 1;
                dimensioningData.Offset = 8;
                item.AddConcreteDimensioningData(dimensioningData);
            }

            {
                var dimensioningData = item.CreateConcreteDimensioningData();
                dimensioningData.StartGradingPointKey = Key16.Parse("2383");
                dimensioningData.EndGradingPointKey = Key16.Parse("2384");
                dimensioningData.Factor = 1;
                dimensioningData.Offset = -8;
                item.AddConcreteDimensioningData(dimensioningData);
            }
            tableDimensioning.AddOrSet(item);

            // Measurement 6200 on piece 51. Both segments start at 1362 and end at 1384 and 1382,
            // the two points mirrored to 1383 and 1381, each with factor 1 and offset 16.
            item = tableDimensioning.CreateItem();
            item.FabricPieceKey = Key16.Parse("51");
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            item.Key = Key16.Parse("6251");
            item.MeasurementKey = Key16.Parse("6200");
            {
                var sizeSpecificData = item.CreateSizeSpecificDimensioningData();
                sizeSpecificData.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                item.AddSizeSpecificDimensioningData(sizeSpecificData);
            }
            {
                var dimensioningData = item.CreateConcreteDimensioningData();
                dimensioningData.StartGradingPointKey = Key16.Parse("1362");
                dimensioningData.EndGradingPointKey = Key16.Parse("1384");
                dimensioningData.Factor = 1;
                dimensioningData.Offset = 16;
                item.AddConcreteDimensioningData(dimensioningData);
            }

            {
                var dimensioningData = item.CreateConcreteDimensioningData();
                dimensioningData.StartGradingPointKey = Key16.Parse("1362");
                dimensioningData.EndGradingPointKey = Key16.Parse("1382");
                dimensioningData.Factor = 1;
                dimensioningData.Offset = 16;
                item.AddConcreteDimensioningData(dimensioningData);
            }
            tableDimensioning.AddOrSet(item);

            // Piece 52 counterpart of 6251 with keys shifted by 1000 (2362, 2384, 2382), but with
            // offset 20 on both segments instead of 16, so the two pieces differ here.
            item = tableDimensioning.CreateItem();
            item.FabricPieceKey = Key16.Parse("52");
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            item.Key = Key16.Parse("6252");
            item.MeasurementKey = Key16.Parse("6200");
            {
                var sizeSpecificData = item.CreateSizeSpecificDimensioningData();
                sizeSpecificData.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                item.AddSizeSpecificDimensioningData(sizeSpecificData);
            }
            {
                var dimensioningData = item.CreateConcreteDimensioningData();
                dimensioningData.StartGradingPointKey = Key16.Parse("2362");
                dimensioningData.EndGradingPointKey = Key16.Parse("2384");
                dimensioningData.Factor = 1;
                dimensioningData.Offset = 20;
                item.AddConcreteDimensioningData(dimensioningData);
            }

            {
                var dimensioningData = item.CreateConcreteDimensioningData();
                dimensioningData.StartGradingPointKey = Key16.Parse("2362");
                dimensioningData.EndGradingPointKey = Key16.Parse("2382");
                dimensioningData.Factor = 1;
                dimensioningData.Offset = 20;
                item.AddConcreteDimensioningData(dimensioningData);
            }
            tableDimensioning.AddOrSet(item);

            // Sets FormulaKey 16500 instead of a MeasurementKey, so this entry depends on the
            // formula built from 5600. Its segments span the mirror pairs 18301/18302 and
            // 18303/18304 with offsets -4 and 4.
            item = tableDimensioning.CreateItem();
            item.IsHorizontal = true;
            item.FabricPieceKey = Key16.Parse("68");
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            item.Key = Key16.Parse("16568");
            item.FormulaKey = Key16.Parse("16500");
            {
                var sizeSpecificData = item.CreateSizeSpecificDimensioningData();
                sizeSpecificData.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                item.AddSizeSpecificDimensioningData(sizeSpecificData);
            }
            {
                var dimensioningData = item.CreateConcreteDimensioningData();
                dimensioningData.StartGradingPointKey = Key16.Parse("18301");
                dimensioningData.EndGradingPointKey = Key16.Parse("18302");
                dimensioningData.Factor = 1;
                dimensioningData.Offset = -4;
                item.AddConcreteDimensioningData(dimensioningData);
            }

            {
                var dimensioningData = item.CreateConcreteDimensioningData();
                dimensioningData.StartGradingPointKey = Key16.Parse("18303");
                dimensioningData.EndGradingPointKey = Key16.Parse("18304");
                dimensioningData.Factor = 1;
                dimensioningData.Offset = 4;
                item.AddConcreteDimensioningData(dimensioningData);
            }
            tableDimensioning.AddOrSet(item);

            item = tableDimensioning.CreateItem();
            item.FabricPieceKey = Key16.Parse("68");
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            item.Key = Key16.Parse("8868");
            item.MeasurementKey = Key16.Parse("8800");
            {
                var sizeSpecificData = item.CreateSizeSpecificDimensioningData();
                sizeSpecificData.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                item.AddSizeSpecificDimensioningData(sizeSpecificData);
            }
            {
                var dimensioningData = item.CreateConcreteDimensioningData();
                dimensioningData.StartGradingPointKey = Key16.Parse("18301");
                dimensioningData.EndGradingPointKey = Key16.Parse("18303");
                dimensioningData.Factor = 1;
                dimensioningData.Offset = -4;
                item.AddConcreteDimensioningData(dimensioningData);
            }

            {
                var dimensioningData = item.CreateConcreteDimensioningData();
                dimensioningData.StartGradingPointKey = Key16.Parse("18301");
                dimensioningData.EndGradingPointKey = Key16.Parse("18305");
                dimensioningData.Factor = 1;
                dimensioningData.Offset = -4;
                item.AddConcreteDimensioningData(dimensioningData);
            }
            tableDimensioning.AddOrSet(item);
        }
        {
            // Table Item Grading-Points
            var tableGradingPoint = shapeData.Grading.TableGradingPoint;
            // Grading points are grouped by fabric piece. On pieces 51 and 52 every point is one
            // half of a mirror pair on the vertical axis, and each pair is entered from both
            // sides: 1381 names 1382 as mirrored and 1382 names 1381.
            var item = tableGradingPoint.CreateItem();
            item.FabricPieceKey = Key16.Parse("51");
            {
                // CreateDependency takes the kind up front; orientation and the mirrored key are
                // then set on the dependency before AddDependency attaches it to the item.
                var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("1382");
                item.AddDependency(dependency);
            }
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            item.Key = Key16.Parse("1381");
            tableGradingPoint.AddOrSet(item);

            item = tableGradingPoint.CreateItem();
            item.FabricPieceKey = Key16.Parse("51");
            {
                var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("1381");
                item.AddDependency(dependency);
            }
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            item.Key = Key16.Parse("1382");
            tableGradingPoint.AddOrSet(item);

            item = tableGradingPoint.CreateItem();
            item.FabricPieceKey = Key16.Parse("51");
            {
                var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("1384");
                item.AddDependency(dependency);
            }
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            item.Key = Key16.Parse("1383");
            tableGradingPoint.AddOrSet(item);

            item = tableGradingPoint.CreateItem();
            item.FabricPieceKey = Key16.Parse("51");
            {
                var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("1383");
                item.AddDependency(dependency);
            }
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            item.Key = Key16.Parse("1384");
            tableGradingPoint.AddOrSet(item);

            // Piece 52 repeats the piece 51 pairs with keys 1000 higher, but adds them in the
            // order 2381, 2383, 2382, 2384 instead of pair by pair.
            item = tableGradingPoint.CreateItem();
            item.FabricPieceKey = Key16.Parse("52");
            {
                var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("2382");
                item.AddDependency(dependency);
            }
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            item.Key = Key16.Parse("2381");
            tableGradingPoint.AddOrSet(item);

            item = tableGradingPoint.CreateItem();
            item.FabricPieceKey = Key16.Parse("52");
            {
                var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("2384");
                item.AddDependency(dependency);
            }
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            item.Key = Key16.Parse("2383");
            tableGradingPoint.AddOrSet(item);

            item = tableGradingPoint.CreateItem();
            item.FabricPieceKey = Key16.Parse("52");
            {
                var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("2381");
                item.AddDependency(dependency);
            }
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            item.Key = Key16.Parse("2382");
            tableGradingPoint.AddOrSet(item);

            item = tableGradingPoint.CreateItem();
            item.FabricPieceKey = Key16.Parse("52");
            {
                var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("2383");
                item.AddDependency(dependency);
            }
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            item.Key = Key16.Parse("2384");
            tableGradingPoint.AddOrSet(item);

            // 65467 is the only grading point in this method whose OriginKind is set, to
            // ShapeOrigin. Its one dependency is of kind Position on 18301, and mark 1 on piece 68
            // is anchored to this key.
            item = tableGradingPoint.CreateItem();
            item.FabricPieceKey = Key16.Parse("68");
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            item.OriginKind = OriginKind.ShapeOrigin;
            {
                var dependency = item.CreateDependency(GradingPointDependendyKind.Position);
                dependency.KindPositionGradingPoint = Key16.Parse("18301");
                item.AddDependency(dependency);
            }
            // Key is assigned after the dependency here, unlike the mirror entries, but still
            // before AddOrSet.
            item.Key = Key16.Parse("65467");
            tableGradingPoint.AddOrSet(item);

            item = tableGradingPoint.CreateItem();
            item.FabricPieceKey = Key16.Parse("68");
            {
                var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("18302");
                item.AddDependency(dependency);
            }

            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            {
                var dependency = item.CreateDependency(GradingPointDependendyKind.Position);
                dependency.KindPositionGradingPoint = Key16.Parse("65467");
                item.AddDependency(dependency);
            }
            item.Key = Key16.Parse("18301");
            tableGradingPoint.AddOrSet(item);

            item = tableGradingPoint.CreateItem();
            item.FabricPieceKey = Key16.Parse("68");
            {
                var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("18304");
                item.AddDependency(dependency);
            }
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            item.Key = Key16.Parse("18303");
            tableGradingPoint.AddOrSet(item);

            item = tableGradingPoint.CreateItem();
            item.FabricPieceKey = Key16.Parse("68");
            {
                var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("18301");
                item.AddDependency(dependency);
            }
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            item.Key = Key16.Parse("18302");
            tableGradingPoint.AddOrSet(item);

            item = tableGradingPoint.CreateItem();
            item.FabricPieceKey = Key16.Parse("68");
            {
                var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("18303");
                item.AddDependency(dependency);
            }
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            item.Key = Key16.Parse("18304");
            tableGradingPoint.AddOrSet(item);

            item = tableGradingPoint.CreateItem();
            item.FabricPieceKey = Key16.Parse("68");
            {
                var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("18306");
                item.AddDependency(dependency);
            }
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            item.Key = Key16.Parse("18305");
            tableGradingPoint.AddOrSet(item);

            item = tableGradingPoint.CreateItem();
            item.FabricPieceKey = Key16.Parse("68");
            {
                var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("18305");
                item.AddDependency(dependency);
            }
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            item.Key = Key16.Parse("18306");
            tableGradingPoint.AddOrSet(item);
        }
        {
            // Only piece 68 gets a fabric-piece entry; its Key 68 is the value every
            // FabricPieceKey for this piece uses in the tables above and the single shape below.
            var tableFabricPieces = shapeData.Grading.TableFabricPiece;
            var item = tableFabricPieces.CreateItem();
            // A connecting piece at the left of the body, with its linking row between fabric
            // pieces and its linking-row stitch length given by key 4200.
            item.ShapeKind = SingleShapeKind.Connecting;
            item.PositionAtBody = SingleShapePositionAtBody.Left;
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            item.VerticalReferenceGradingPointKey = Key16.Parse("18301");
            item.LinkingRowStitchLengthKey = Key16.Parse("4200");
            item.LinkingRowPosition = LinkingRowPositionKind.BetweenFabricPieces;
            // Protection rows and fill use UnionKeKeyOrId values parsed from GUID strings, not
            // numeric Key16 keys.
            item.ProtectionRowsRef.WithCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("8d6a2bf2-dece-45a3-8493-64196981b103");
            item.ProtectionRowsRef.WithoutCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("9d8c9677-002d-48fc-a113-29798caf5d16");
            item.FillKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("a1159eba-629b-4cc7-93e3-203586fd1bf1");
            item.Key = Key16.Parse("68");
            item.Name = "gid:{2e32d120-ac3e-4872-b9bf-14afa78f182e}";
            tableFabricPieces.AddOrSet(item);
        }

        {
            // set meta data
            var metaData = shapeData.MetaData.GetCustomMetaData("MeasurementSequence") ?? new CustomMetaDataItem { Value = new List<Key16>() };
            // Reads the existing MeasurementSequence entry, or starts a new item holding an empty
            // List<Key16> when GetCustomMetaData returns null. The stored Value must be a
            // List<Key16>: any other type makes the as-cast yield null, the ! only hides the
            // compiler warning, and AddRange then throws NullReferenceException. When the entry
            // exists, ms is the stored list itself, so AddRange changes it in place.
            var ms = metaData.Value as List<Key16>;
            // The collection expression converts 8800 to Key16 for AddRange. Nothing checks for
            // duplicates, so a list that already holds 8800 ends up with it twice.
            ms!.AddRange([8800]);
            // The list is written back in a fresh CustomMetaDataItem whether or not it was found,
            // so after this step the key is set in both cases.
            shapeData.MetaData.SetCustomMetaData("MeasurementSequence", new CustomMetaDataItem { Value = ms });
        }
        {
            {
                // selected single shape size
                var shapeSize = shapeData.ShapeSizes.FirstOrDefault(size => size.Id == Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));
                // If no size carries the template GUID, a new one is created, named "M", flagged
                // IsBase and given that GUID, so the earlier size-specific records and
                // SelectedShapeSizeId name it. A size that is found keeps its own name and IsBase
                // value.
                if (shapeSize == null)
                {
                    shapeSize = shapeData.CreateShapeSize("M");
                    shapeSize.IsBase = true;
                    shapeSize.Id = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                }

                // single shape 1
                {
                    // FirstOrDefault returns null when the size holds no single shape for piece
                    // 51, and reading BaseShapeElement then throws NullReferenceException, so the
                    // size must already contain a single shape for piece 51, and likewise for
                    // piece 52 below.
                    var sizeSingleShape = shapeSize.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 51);
                    {
                        var sizeBase = sizeSingleShape.BaseShapeElement;
                        // Takes the first line key that is a multiple of 200: 38200 qualifies
                        // (38200 % 200 = 0), 38300 does not (remainder 100). The search runs
                        // before 38400 and 38200 are added, so those new keys cannot be picked
                        // although both are multiples of 200.
                        var keyBlockingLine = sizeBase.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);

                        // 38300 goes in first and 38100 second, both against the same anchor;
                        // swapping the two calls swaps their order in the key list.
                        sizeBase.InsertShapeLineKey(38300, keyBlockingLine);
                        sizeBase.InsertShapeLineKey(38100, keyBlockingLine);

                        // The right-half counterparts 38400 and 38200 go in through
                        // AddShapeLineKey instead of being inserted against the anchor key.
                        sizeBase.AddShapeLineKey(38400);
                        sizeBase.AddShapeLineKey(38200);
                    }
                    // The four new lines follow the grading point pairs: 38300/38400 start at
                    // 1383/1384 and 38100/38200 at 1381/1382. Each line key is the grading point's
                    // last three digits times 100, e.g. 1383 gives 383 × 100 = 38300; piece 68
                    // follows the same rule (18301 gives 30100).
                    var sizeShapeLine = sizeSingleShape.TableShapeLine;
                    {
                        {
                            // Vertical line: 9 stitches or 3 cm in Y and nothing in X, with a Y
                            // stepping of 38 stitches. 9 / 3 gives 3 stitches per cm, and the
                            // horizontal lines below keep that ratio with -24 stitches for -8 cm.
                            var itemLine = sizeShapeLine.CreateItem();
                            itemLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                            itemLine.LineSteppingXInStitches = 0;
                            itemLine.LineSteppingYInStitches = 38;
                            itemLine.LineSizeXInStitches = 0;
                            itemLine.LineSizeYInStitches = 9;
                            itemLine.LineSizeXInCm = 0;
                            itemLine.LineSizeYInCm = 3;
                            itemLine.SteppingFactorHandKnitting = 0;
                            itemLine.IsDynamicLineFunction = true;
                            itemLine.GradingPointKey = Key16.Parse("1383");
                            itemLine.Key = Key16.Parse("38300");
                            itemLine.ItemColor = new DataColor("#ffc04000");

                            sizeShapeLine.AddOrSet(itemLine);
                        }
                        {
                            // Right-half twin of 38300; only LineLocationForMainLine, grading
                            // point, key and colour differ.
                            var itemLine = sizeShapeLine.CreateItem();
                            itemLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                            itemLine.LineLocationForMainLine = LineLocation.RightHalf;
                            itemLine.LineSteppingXInStitches = 0;
                            itemLine.LineSteppingYInStitches = 38;
                            itemLine.LineSizeXInStitches = 0;
                            itemLine.LineSizeYInStitches = 9;
                            itemLine.LineSizeXInCm = 0;
                            itemLine.LineSizeYInCm = 3;
                            itemLine.SteppingFactorHandKnitting = 0;
                            itemLine.IsDynamicLineFunction = true;
                            itemLine.GradingPointKey = Key16.Parse("1384");
                            itemLine.Key = Key16.Parse("38400");
                            itemLine.ItemColor = new DataColor("#ff8c632b");

                            sizeShapeLine.AddOrSet(itemLine);
                        }
                        {
                            // Horizontal line of -24 stitches or -8 cm in X. It sets
                            // ShapeLineFunctionType to WithoutFunction instead of
                            // IsDynamicLineFunction, the same split used for the negative-X lines
                            // on piece 68.
                            var itemLine = sizeShapeLine.CreateItem();
                            itemLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                            itemLine.LineSteppingXInStitches = 0;
                            itemLine.LineSteppingYInStitches = 38;
                            itemLine.LineSizeXInStitches = -24;
                            itemLine.LineSizeYInStitches = 0;
                            itemLine.LineSizeXInCm = -8;
                            itemLine.LineSizeYInCm = 0;
                            itemLine.SteppingFactorHandKnitting = 0;
                            itemLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                            itemLine.GradingPointKey = Key16.Parse("1381");
                            itemLine.Key = Key16.Parse("38100");
                            itemLine.ItemColor = new DataColor("#ffc04000");

                            sizeShapeLine.AddOrSet(itemLine);
                        }
                        {
                            // Right-half twin of 38100, starting at 1382.
                            var itemLine = sizeShapeLine.CreateItem();
                            itemLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                            itemLine.LineLocationForMainLine = LineLocation.RightHalf;
                            itemLine.LineSteppingXInStitches = 0;
                            itemLine.LineSteppingYInStitches = 38;
                            itemLine.LineSizeXInStitches = -24;
                            itemLine.LineSizeYInStitches = 0;
                            itemLine.LineSizeXInCm = -8;
                            itemLine.LineSizeYInCm = 0;
                            itemLine.SteppingFactorHandKnitting = 0;
                            itemLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                            itemLine.GradingPointKey = Key16.Parse("1382");
                            itemLine.Key = Key16.Parse("38200");
                            itemLine.ItemColor = new DataColor("#ff8c632b");

                            sizeShapeLine.AddOrSet(itemLine);
                        }
                    }

                }
                // single shape 2
                {
                    // Piece 52 gets the same four lines under the same keys 38100 to 38400; only
                    // the grading points change, to 2381 to 2384. The keys can repeat because each
                    // single shape's lines go into that shape's own TableShapeLine.
                    var sizeSingleShape = shapeSize.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 52);
                    {
                        var sizeBase = sizeSingleShape.BaseShapeElement;
                        var keyBlockingLine = sizeBase.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);

                        sizeBase.InsertShapeLineKey(38300, keyBlockingLine);
                        sizeBase.InsertShapeLineKey(38100, keyBlockingLine);

                        sizeBase.AddShapeLineKey(38400);
                        sizeBase.AddShapeLineKey(38200);
                    }
                    var sizeShapeLine = sizeSingleShape.TableShapeLine;
                    {
                        {
                            var itemLine = sizeShapeLine.CreateItem();
                            itemLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                            itemLine.LineSteppingXInStitches = 0;
                            itemLine.LineSteppingYInStitches = 38;
                            itemLine.LineSizeXInStitches = 0;
                            itemLine.LineSizeYInStitches = 9;
                            itemLine.LineSizeXInCm = 0;
                            itemLine.LineSizeYInCm = 3;
                            itemLine.SteppingFactorHandKnitting = 0;
                            itemLine.IsDynamicLineFunction = true;
                            // Grading points on piece 52 are the piece 51 keys plus 1000, matching
                            // the pairs set in the grading-point table.
                            itemLine.GradingPointKey = Key16.Parse("2383");
                            itemLine.Key = Key16.Parse("38300");
                            itemLine.ItemColor = new DataColor("#ffc04000");

                            sizeShapeLine.AddOrSet(itemLine);
                        }
                        {
                            var itemLine = sizeShapeLine.CreateItem();
                            itemLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                            itemLine.LineLocationForMainLine = LineLocation.RightHalf;
                            itemLine.LineSteppingXInStitches = 0;
                            itemLine.LineSteppingYInStitches = 38;
                            itemLine.LineSizeXInStitches = 0;
                            itemLine.LineSizeYInStitches = 9;
                            itemLine.LineSizeXInCm = 0;
                            itemLine.LineSizeYInCm = 3;
                            itemLine.SteppingFactorHandKnitting = 0;
                            itemLine.IsDynamicLineFunction = true;
                            itemLine.GradingPointKey = Key16.Parse("2384");
                            itemLine.Key = Key16.Parse("38400");
                            itemLine.ItemColor = new DataColor("#ff8c632b");

                            sizeShapeLine.AddOrSet(itemLine);
                        }
                        {
                            var itemLine = sizeShapeLine.CreateItem();
                            itemLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                            itemLine.LineSteppingXInStitches = 0;
                            itemLine.LineSteppingYInStitches = 38;
                            itemLine.LineSizeXInStitches = -24;
                            itemLine.LineSizeYInStitches = 0;
                            itemLine.LineSizeXInCm = -8;
                            itemLine.LineSizeYInCm = 0;
                            itemLine.SteppingFactorHandKnitting = 0;
                            itemLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                            itemLine.GradingPointKey = Key16.Parse("2381");
                            itemLine.Key = Key16.Parse("38100");
                            itemLine.ItemColor = new DataColor("#ffc04000");

                            sizeShapeLine.AddOrSet(itemLine);
                        }
                        {

                            var itemLine = sizeShapeLine.CreateItem();
                            itemLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                            itemLine.LineLocationForMainLine = LineLocation.RightHalf;
                            itemLine.LineSteppingXInStitches = 0;
                            itemLine.LineSteppingYInStitches = 38;
                            itemLine.LineSizeXInStitches = -24;
                            itemLine.LineSizeYInStitches = 0;
                            itemLine.LineSizeXInCm = -8;
                            itemLine.LineSizeYInCm = 0;
                            itemLine.SteppingFactorHandKnitting = 0;
                            itemLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                            itemLine.GradingPointKey = Key16.Parse("2382");
                            itemLine.Key = Key16.Parse("38200");
                            itemLine.ItemColor = new DataColor("#ff8c632b");

                            sizeShapeLine.AddOrSet(itemLine);
                        }
                    }
                }

                {
                    // Piece 68 is built from scratch as a new single shape in the template size,
                    // with grading input and fabric piece key 68.
                    var singleShape = shapeData.CreateNewSingleShape(shapeSize);
                    // Has to run before BaseShapeElement is read in the next block, which sets the
                    // mirror kind and line keys on it.
                    singleShape.CreateBaseShapeElement();
                    singleShape.SetDimension(160, 190);
                    singleShape.ShapeInputType = ShapeInputType.Grading;
                    singleShape.FabricPieceKey = Key16.Parse("68");

                    {
                        var shapeElement = singleShape.BaseShapeElement;
                        shapeElement.GeometryMirrorType = MirrorKind.None;
                        shapeElement.AddShapeLineKey(inShapeLine: new Key16(key: 30100));
                        shapeElement.AddShapeLineKey(inShapeLine: new Key16(key: 30300));
                        shapeElement.AddShapeLineKey(inShapeLine: new Key16(key: 30500));
                        shapeElement.AddShapeLineKey(inShapeLine: new Key16(key: 30200));
                        shapeElement.AddShapeLineKey(inShapeLine: new Key16(key: 30400));
                        shapeElement.AddShapeLineKey(inShapeLine: new Key16(key: 30600));
                    }

                    {
                        var tableShapeLine = singleShape.TableShapeLine;

                        {
                            {
                                // Horizontal line of 80 stitches or 25 cm, 3.2 stitches per cm,
                                // starting at 18301. Unlike the lines on pieces 51 and 52, every
                                // piece 68 line sets fade-out width and filling element and both
                                // stitch-length border widths and keys explicitly; 30100 is the
                                // only one of the six without an ItemColor.
                                var itemLine = tableShapeLine.CreateItem();
                                itemLine.LineSteppingXInStitches = 80;
                                itemLine.LineSteppingYInStitches = 0;
                                itemLine.LineSizeXInStitches = 80;
                                itemLine.LineSizeYInStitches = 0;
                                itemLine.LineSizeXInCm = 25;
                                itemLine.LineSizeYInCm = 0;
                                itemLine.SteppingFactorHandKnitting = 0;
                                itemLine.IsDynamicLineFunction = true;
                                itemLine.GradingPointKey = Key16.Parse("18301");
                                itemLine.Key = Key16.Parse("30100");
                                itemLine.FadeOut.Width = (ushort)0;
                                itemLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                                itemLine.StitchLengthBorderWidthFront = (ushort)0;
                                itemLine.StitchLengthBorderWidthRear = (ushort)0;
                                itemLine.StitchLengthBorderKeyFront = Key16.Empty;
                                itemLine.StitchLengthBorderKeyRear = Key16.Empty;

                                tableShapeLine.AddOrSet(itemLine);
                            }
                            {
                                // Right-half twin of 30100, starting at the mirrored point 18302.
                                var itemLine = tableShapeLine.CreateItem();
                                itemLine.LineLocationForMainLine = LineLocation.RightHalf;
                                itemLine.LineSteppingXInStitches = 80;
                                itemLine.LineSteppingYInStitches = 0;
                                itemLine.LineSizeXInStitches = 80;
                                itemLine.LineSizeYInStitches = 0;
                                itemLine.LineSizeXInCm = 25;
                                itemLine.LineSizeYInCm = 0;
                                itemLine.SteppingFactorHandKnitting = 0;
                                itemLine.IsDynamicLineFunction = true;
                                itemLine.GradingPointKey = Key16.Parse("18302");
                                itemLine.Key = Key16.Parse("30200");
                                itemLine.ItemColor = new DataColor("#ffffffa4");
                                itemLine.FadeOut.Width = (ushort)0;
                                itemLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                                itemLine.StitchLengthBorderWidthFront = (ushort)0;
                                itemLine.StitchLengthBorderWidthRear = (ushort)0;
                                itemLine.StitchLengthBorderKeyFront = Key16.Empty;
                                itemLine.StitchLengthBorderKeyRear = Key16.Empty;

                                tableShapeLine.AddOrSet(itemLine);
                            }
                            {
                                // Vertical line of 190 stitches or 50 cm, 3.8 stitches per cm, a
                                // different ratio from the 3.2 of the horizontal lines.
                                var itemLine = tableShapeLine.CreateItem();
                                itemLine.LineSteppingXInStitches = 0;
                                itemLine.LineSteppingYInStitches = 190;
                                itemLine.LineSizeXInStitches = 0;
                                itemLine.LineSizeYInStitches = 190;
                                itemLine.LineSizeXInCm = 0;
                                itemLine.LineSizeYInCm = 50;
                                itemLine.SteppingFactorHandKnitting = 0;
                                itemLine.IsDynamicLineFunction = true;
                                itemLine.GradingPointKey = Key16.Parse("18303");
                                itemLine.Key = Key16.Parse("30300");
                                itemLine.ItemColor = new DataColor("#ffb88238");
                                itemLine.FadeOut.Width = (ushort)0;
                                itemLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                                itemLine.StitchLengthBorderWidthFront = (ushort)0;
                                itemLine.StitchLengthBorderWidthRear = (ushort)0;
                                itemLine.StitchLengthBorderKeyFront = Key16.Empty;
                                itemLine.StitchLengthBorderKeyRear = Key16.Empty;

                                tableShapeLine.AddOrSet(itemLine);
                            }
                            {
                                // Right-half twin of 30300, starting at 18304.
                                var itemLine = tableShapeLine.CreateItem();
                                itemLine.LineLocationForMainLine = LineLocation.RightHalf;
                                itemLine.LineSteppingXInStitches = 0;
                                itemLine.LineSteppingYInStitches = 190;
                                itemLine.LineSizeXInStitches = 0;
                                itemLine.LineSizeYInStitches = 190;
                                itemLine.LineSizeXInCm = 0;
                                itemLine.LineSizeYInCm = 50;
                                itemLine.SteppingFactorHandKnitting = 0;
                                itemLine.IsDynamicLineFunction = true;
                                itemLine.GradingPointKey = Key16.Parse("18304");
                                itemLine.Key = Key16.Parse("30400");
                                itemLine.ItemColor = new DataColor("#ff98984b");
                                itemLine.FadeOut.Width = (ushort)0;
                                itemLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                                itemLine.StitchLengthBorderWidthFront = (ushort)0;
                                itemLine.StitchLengthBorderWidthRear = (ushort)0;
                                itemLine.StitchLengthBorderKeyFront = Key16.Empty;
                                itemLine.StitchLengthBorderKeyRear = Key16.Empty;

                                tableShapeLine.AddOrSet(itemLine);
                            }
                            {
                                // Goes back -80 stitches or -25 cm in X from 18305 and uses
                                // WithoutFunction instead of IsDynamicLineFunction.
                                var itemLine = tableShapeLine.CreateItem();
                                itemLine.LineSteppingXInStitches = -80;
                                itemLine.LineSteppingYInStitches = 0;
                                itemLine.LineSizeXInStitches = -80;
                                itemLine.LineSizeYInStitches = 0;
                                itemLine.LineSizeXInCm = -25;
                                itemLine.LineSizeYInCm = 0;
                                itemLine.SteppingFactorHandKnitting = 0;
                                itemLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                                itemLine.GradingPointKey = Key16.Parse("18305");
                                itemLine.Key = Key16.Parse("30500");
                                itemLine.ItemColor = new DataColor("#ff8c8c46");
                                itemLine.FadeOut.Width = (ushort)0;
                                itemLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                                itemLine.StitchLengthBorderWidthFront = (ushort)0;
                                itemLine.StitchLengthBorderWidthRear = (ushort)0;
                                itemLine.StitchLengthBorderKeyFront = Key16.Empty;
                                itemLine.StitchLengthBorderKeyRear = Key16.Empty;

                                tableShapeLine.AddOrSet(itemLine);
                            }
                            {
                                // Right-half twin of 30500 and the only line here that carries a
                                // mark.
                                var itemLine = tableShapeLine.CreateItem();
                                itemLine.LineLocationForMainLine = LineLocation.RightHalf;
                                itemLine.LineSteppingXInStitches = -80;
                                itemLine.LineSteppingYInStitches = 0;
                                itemLine.LineSizeXInStitches = -80;
                                itemLine.LineSizeYInStitches = 0;
                                itemLine.LineSizeXInCm = -25;
                                itemLine.LineSizeYInCm = 0;
                                itemLine.SteppingFactorHandKnitting = 0;
                                itemLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                                itemLine.GradingPointKey = Key16.Parse("18306");
                                itemLine.AddShapeMarkKey(inShapeMark: 10001);
                                itemLine.Key = Key16.Parse("30600");
                                itemLine.ItemColor = new DataColor("#ffc0dcc0");
                                itemLine.FadeOut.Width = (ushort)0;
                                itemLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                                itemLine.StitchLengthBorderWidthFront = (ushort)0;
                                itemLine.StitchLengthBorderWidthRear = (ushort)0;
                                itemLine.StitchLengthBorderKeyFront = Key16.Empty;
                                itemLine.StitchLengthBorderKeyRear = Key16.Empty;

                                tableShapeLine.AddOrSet(itemLine);
                            }
                        }
                    }
                    {
                        var tableItemShapeMark = singleShape.TableShapeMark;

                        // Item
                        {
                            // Uses grading point 65467 with ShapeOrigin as origin for all sizes,
                            // the same origin kind given to 65467 in the grading-point table, and
                            // carries knitting element content.
                            var itemMark = tableItemShapeMark.CreateItem();
                            {
                                itemMark.GradingPointKey = Key16.Parse("65467");
                                itemMark.MarkContentKind = MarkContentKind.KnittingElement;
                                itemMark.OriginPointAllSizes = OriginKind.ShapeOrigin;
                            }
                            itemMark.Key = Key16.Parse("1");
                            tableItemShapeMark.AddOrSet(itemMark);

                        }
                        {
                            var itemMark = tableItemShapeMark.CreateItem();
                            {
                                // Its unit and stitch offsets along the line are both (0, 0), so
                                // it sits exactly at the line position chosen by
                                // PositionAtShapeLine.
                                itemMark.ShapeMarkKind = ShapeMarkKind.LineDependend;
                                itemMark.PositionAtShapeLine = ShapeMarkLinePos.AtEndPosition;
                                itemMark.KnittingElement = UnionKeKeyOrId.Parse("33ca440a-b14d-4e6c-bfa8-f76d693e2642;;NotMirrored");
                                itemMark.OffsetInUnitAtShapeLine = new(0, 0);
                                // Grading point key 0 here, while mark 1 names a real point; this
                                // mark's place comes from the line that lists it.
                                itemMark.GradingPointKey = Key16.Parse("0");
                                itemMark.OffsetInStitchesAtShapeLine = new(0, 0);
                            }
                            itemMark.Key = Key16.Parse("10001");
                            // Alignment LeftTop is set only on this mark; mark 1 keeps the
                            // CreateItem value.
                            itemMark.Alignment = ShapeSideAnchor.LeftTop;
                            tableItemShapeMark.AddOrSet(itemMark);
                        }
                    }
                }
            }
        }
    }
}
#pragma warning restore MA0051 // Method is too long
#pragma warning restore S1075 // URIs should not be hardcoded
#pragma warning restore S125 // Sections of code should not be commented out
#pragma warning restore CS8602
