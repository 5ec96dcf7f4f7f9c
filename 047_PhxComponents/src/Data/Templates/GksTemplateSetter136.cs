/*
 * Writes one fixed template into a shape collection: the selected size, grading tables (one
 * measurement, three formulas, ten dimensioning rows, the grading points and one fabric piece
 * row), a measurement sequence in custom metadata, and then shape lines and marks for three single
 * shapes. The rows are tied to each other only by keys. Formulas name measurement and formula keys
 * inside their expressions, and dimensioning rows name a measurement or formula plus start and end
 * grading points. Shape lines name grading points and shape marks. One size GUID appears as the
 * selected size, on every size-specific row and as the id of the shape size that receives the
 * shape lines. Single shapes for pieces 51 and 52 must already exist in that size and are
 * extended; the shape for piece 61 is created here.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Data.Templates
{
    /// <summary>
    /// The type keeps no fields and is given a fixed GUID through the interop Guid attribute. Each
    /// call therefore works only on the collection passed to SetTemplateData, and all of its data
    /// is written inline in that one method.
    /// </summary>
    [System.Runtime.InteropServices.Guid("82032a1c-ab9b-49ce-ade3-73a4b1ea1235")]
    public sealed class GksTemplateSetter136 : IGksTemplateSetter
    {
        /// <summary>
        /// Changes shapeData in place and returns nothing. The order is fixed: grading tables
        /// first, then the measurement sequence metadata, then the shape size is found or created.
        /// Only after that are shape lines and marks written to the single shapes of that size,
        /// because those shapes are reached through the size. A second call on the same collection
        /// appends 18200 and 18300 to the measurement sequence again, because the list keeps
        /// duplicates, and passes every table row to AddOrSet again with the same keys.
        /// </summary>
        public void SetTemplateData(IShapeCollection shapeData)
        {
            // The same GUID is repeated as ShapeSizeId on every size-specific row below and as the
            // id searched for in the shape size lookup. If it is changed here but not everywhere
            // else, the selected size and the size-specific rows no longer name the same size.
            shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

			#region MEASUREMENTROWS

			// One measurement row, marked for print-out, with a single size-specific length of
			// 12.0 cm for the selected size. Its key 5700 is the [M5700] operand in formula 18200
			// and the MeasurementKey of dimensioning row 5752, so renaming it means editing both
			// of those places.
			ITableRefMeasurement tableMeasurementRef = shapeData.Grading.TableMeasurement;
			ITableItemRefMeasurement tableMeasurement = null;

			// prepare measurement
			tableMeasurement = tableMeasurementRef.CreateItem();
			// Every row in this method, in every table, sets ShapeTypeControlId to the same GUID.
			// A row added by hand should copy that value so that it matches its siblings.
			tableMeasurement.IsPrintOut = true;
			tableMeasurement.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
			tableMeasurement.Key = Key16.Parse("5700");
			// Descriptions and names in this method are gid:-prefixed GUID strings, not literal
			// text.
			tableMeasurement.Description = "gid:{27c87e65-03f1-45f2-a909-0c2ca49123a0}";
			// Each size-specific or concrete data block in this method follows the same steps on
			// its owning row: it is created from the row, its fields are filled, and it is added
			// back to the row. Only after that is the row itself passed to AddOrSet.
			var sizeSpecificMeasurementData = tableMeasurement.CreateSizeSpecificMeasurementOrFormulaData();
			sizeSpecificMeasurementData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			// This 12.0 is the value that [M5700] takes for this size in formula 18200; the worked
			// example at that formula uses it.
			sizeSpecificMeasurementData.LengthInCm = 12.0d;
			tableMeasurement.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurementData);
			tableMeasurementRef.AddOrSet(tableMeasurement);

			#endregion

			#region FORMULAS

			// Three formula rows follow. Operands are written as bracketed keys: [F…] for a
			// formula key and [M…] for a measurement key. A further [P…] term appears in 18200 and
			// 18300; this method writes it into the expression string as given.
			ITableRefFormula tableFormulaRef = shapeData.Grading.TableFormula;
			ITableItemRefFormula itemFormula = null;

			itemFormula = tableFormulaRef.CreateItem();
			// Adds twice each of the two formulas defined next. For example, with F18200 = 13 and
			// F18300 = 21 the result is 13*2 + 21*2 = 68. This row is written before the two rows
			// it names.
			itemFormula.FormulaExpression = "[F18200]*2+[F18300]*2";
			// The reference list mirrors the bracketed operands of the expression in the order
			// they appear, with one entry per occurrence. The flag is false for each [F…] operand
			// here and true for each [M…] operand in the next two rows. Keep the list and
			// FormulaExpression in step when editing either.
			itemFormula.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[] {new UsedMeasurementOrFormulaReference(false, new Key16(18200)), new UsedMeasurementOrFormulaReference(false, new Key16(18300))};
			itemFormula.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
			// 16500 is also the FormulaKey of dimensioning row 16561 on piece 61, so that row
			// depends on this key.
			itemFormula.Key = Key16.Parse("16500");
			itemFormula.Description = "gid:{23b25722-92bb-448f-9078-2a7b43669c98}";
			var sizeSpecificFormulaData2 = itemFormula.CreateSizeSpecificMeasurementOrFormulaData();
			sizeSpecificFormulaData2.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			// All three formula rows write -1 as their size-specific length, whereas measurement
			// 5700 writes 12.0. The value is stored as given for the selected size.
			sizeSpecificFormulaData2.LengthInCm = -1;
			itemFormula.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificFormulaData2);
			tableFormulaRef.AddOrSet(itemFormula);

			itemFormula = tableFormulaRef.CreateItem();
			// Trace with M5700 = 12 (the length set above) and an assumed M5600 of 10: Pow(12,2) =
			// 144, (10/2)² = 25, Sqrt(169) = 13, and the [P0.2] term is then subtracted from 13.
			// This 13 is the F18200 in the example at formula 16500.
			itemFormula.FormulaExpression = "Sqrt(Pow([M5700],2)+Pow(([M5600])/2,2))-[P0.2]";
			// Both operands are measurements, so both flags are true. The order 5700 then 5600
			// follows the expression.
			itemFormula.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[] {new UsedMeasurementOrFormulaReference(true, new Key16(5700)), new UsedMeasurementOrFormulaReference(true, new Key16(5600))};
			itemFormula.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
			// 18200 is the first operand of formula 16500 and the first key appended to the
			// MeasurementSequence metadata further down.
			itemFormula.Key = Key16.Parse("18200");
			itemFormula.Description = "gid:{b319a93d-f588-4c7e-932c-182abff9b6cf}";
			var sizeSpecificFormulaData3 = itemFormula.CreateSizeSpecificMeasurementOrFormulaData();
			sizeSpecificFormulaData3.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			sizeSpecificFormulaData3.LengthInCm = -1;
			itemFormula.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificFormulaData3);
			tableFormulaRef.AddOrSet(itemFormula);

			itemFormula = tableFormulaRef.CreateItem();
			// Trace with assumed values M5800 = 12, M5600 = 26 and F16800 = 16: (26 − 16)/2 = 5,
			// Sqrt(144 + 25) = 13, and adding 16/2 = 8 gives 21, from which the [P0.5] term is
			// subtracted. This 21 is the F18300 in the example at formula 16500.
			itemFormula.FormulaExpression = "Sqrt(Pow([M5800],2)+Pow(([M5600]-[F16800])/2,2))+[F16800]/2-[P0.5]";
			// 16800 is listed twice because the expression uses [F16800] twice. The entries run in
			// order of appearance: M5800, M5600, F16800, F16800.
			itemFormula.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[] {new UsedMeasurementOrFormulaReference(true, new Key16(5800)), new UsedMeasurementOrFormulaReference(true, new Key16(5600)), new UsedMeasurementOrFormulaReference(false, new Key16(16800)), new UsedMeasurementOrFormulaReference(false, new Key16(16800))};
			itemFormula.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
			// 18300 is the second operand of 16500 and the second key appended to
			// MeasurementSequence.
			itemFormula.Key = Key16.Parse("18300");
			itemFormula.Description = "gid:{0c75f80a-b397-4da8-998d-f74b41b9a9c0}";
			var sizeSpecificFormulaData8 = itemFormula.CreateSizeSpecificMeasurementOrFormulaData();
			sizeSpecificFormulaData8.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			sizeSpecificFormulaData8.LengthInCm = -1;
			itemFormula.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificFormulaData8);
			tableFormulaRef.AddOrSet(itemFormula);

			#endregion

			#region T:DimensioningRow
			// Ten dimensioning rows follow. In each of them the row key equals the referenced
			// measurement or formula key plus the fabric piece key, for example 5600 + 52 = 5652
			// and 16800 + 51 = 16851. Each row names its source, then optionally a size-specific
			// correction, then one or more concrete blocks that span a start and an end grading
			// point.
			ITableRefDimensioning tableDimensioningRef = shapeData.Grading.TableDimensioning;
			ITableItemRefDimensioning tableDimensioning = null;
			tableDimensioning = tableDimensioningRef.CreateItem();
			// IsHorizontal is set only on rows 5652, 5651, 16851, 16561, 7551 and 7552. The other
			// four rows keep whatever value CreateItem gave them.
			tableDimensioning.IsHorizontal = true;
			tableDimensioning.FabricPieceKey = Key16.Parse("52");
			tableDimensioning.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
			tableDimensioning.Key = Key16.Parse("5652");
			// Each dimensioning row here sets exactly one of MeasurementKey and FormulaKey. Rows
			// 16851 and 16561 use FormulaKey; all others use MeasurementKey.
			tableDimensioning.MeasurementKey = Key16.Parse("5600");
			var sizeSpecificDimensioningData1 = tableDimensioning.CreateSizeSpecificDimensioningData();
			sizeSpecificDimensioningData1.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			// The correction is given both in centimetres and in stitches. This method sets each
			// value on its own and derives neither from the other: -2 cm sits beside -6 stitches
			// here, -1 beside -3 in row 16851, and -0.5 beside -2 in row 5851. Rows 5752, 7661,
			// 16561, 6261, 7551 and 7552 add a size-specific block but set no correction on it.
			sizeSpecificDimensioningData1.CorrectionInCm = -2;
			sizeSpecificDimensioningData1.CorrectionInStitches = -6;
			tableDimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData1);
			var concreteDimensioningData = tableDimensioning.CreateConcreteDimensioningData();
			concreteDimensioningData.StartGradingPointKey = Key16.Parse("2389");
			concreteDimensioningData.EndGradingPointKey = Key16.Parse("2390");
			// Every concrete block in this method uses Factor 1; only Offset varies, from -4 up to
			// 20.
			concreteDimensioningData.Factor = 1;
			concreteDimensioningData.Offset = 8;
			tableDimensioning.AddConcreteDimensioningData(concreteDimensioningData);
			tableDimensioningRef.AddOrSet(tableDimensioning);
			// --row
			tableDimensioning = tableDimensioningRef.CreateItem();
			tableDimensioning.IsHorizontal = true;
			// Same as row 5652 but for piece 51. It spans the mirrored pair 1389/1390 instead of
			// 2389/2390, and its key follows the same measurement-plus-piece rule.
			tableDimensioning.FabricPieceKey = Key16.Parse("51");
			tableDimensioning.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
			tableDimensioning.Key = Key16.Parse("5651");
			tableDimensioning.MeasurementKey = Key16.Parse("5600");
			var sizeSpecificDimensioningData6 = tableDimensioning.CreateSizeSpecificDimensioningData();
			sizeSpecificDimensioningData6.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			sizeSpecificDimensioningData6.CorrectionInCm = -2;
			sizeSpecificDimensioningData6.CorrectionInStitches = -6;
			tableDimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData6);
			var concreteDimensioningData7 = tableDimensioning.CreateConcreteDimensioningData();
			concreteDimensioningData7.StartGradingPointKey = Key16.Parse("1389");
			concreteDimensioningData7.EndGradingPointKey = Key16.Parse("1390");
			concreteDimensioningData7.Factor = 1;
			concreteDimensioningData7.Offset = 8;
			tableDimensioning.AddConcreteDimensioningData(concreteDimensioningData7);
			tableDimensioningRef.AddOrSet(tableDimensioning);
			// --row
			tableDimensioning = tableDimensioningRef.CreateItem();
			tableDimensioning.IsHorizontal = true;
			tableDimensioning.FabricPieceKey = Key16.Parse("51");
			tableDimensioning.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
			tableDimensioning.Key = Key16.Parse("16851");
			// This row sources formula 16800 rather than a measurement. 16800 is also the [F16800]
			// operand used twice in formula 18300.
			tableDimensioning.FormulaKey = Key16.Parse("16800");
			var sizeSpecificDimensioningData12 = tableDimensioning.CreateSizeSpecificDimensioningData();
			sizeSpecificDimensioningData12.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			sizeSpecificDimensioningData12.CorrectionInCm = -1;
			sizeSpecificDimensioningData12.CorrectionInStitches = -3;
			tableDimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData12);
			var concreteDimensioningData13 = tableDimensioning.CreateConcreteDimensioningData();
			concreteDimensioningData13.StartGradingPointKey = Key16.Parse("1383");
			concreteDimensioningData13.EndGradingPointKey = Key16.Parse("1384");
			concreteDimensioningData13.Factor = 1;
			concreteDimensioningData13.Offset = 5;
			tableDimensioning.AddConcreteDimensioningData(concreteDimensioningData13);
			tableDimensioningRef.AddOrSet(tableDimensioning);
			// --row
			tableDimensioning = tableDimensioningRef.CreateItem();
			tableDimensioning.FabricPieceKey = Key16.Parse("52");
			tableDimensioning.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
			// Row 5752 takes its source from measurement 5700, the one measurement row created at
			// the top. Its correction block is left empty, and its single span runs from 2362 to
			// 2382 with the largest offset here, 20.
			tableDimensioning.Key = Key16.Parse("5752");
			tableDimensioning.MeasurementKey = Key16.Parse("5700");
			var sizeSpecificDimensioningData17 = tableDimensioning.CreateSizeSpecificDimensioningData();
			sizeSpecificDimensioningData17.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			tableDimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData17);
			var concreteDimensioningData18 = tableDimensioning.CreateConcreteDimensioningData();
			concreteDimensioningData18.StartGradingPointKey = Key16.Parse("2362");
			concreteDimensioningData18.EndGradingPointKey = Key16.Parse("2382");
			concreteDimensioningData18.Factor = 1;
			concreteDimensioningData18.Offset = 20;
			tableDimensioning.AddConcreteDimensioningData(concreteDimensioningData18);
			tableDimensioningRef.AddOrSet(tableDimensioning);
			// --row
			tableDimensioning = tableDimensioningRef.CreateItem();
			tableDimensioning.FabricPieceKey = Key16.Parse("51");
			tableDimensioning.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
			// A row can hold more than one concrete block. Here the two blocks share start 1362
			// and offset 17 and differ only in the end point, 1382 or 1384.
			tableDimensioning.Key = Key16.Parse("5851");
			tableDimensioning.MeasurementKey = Key16.Parse("5800");
			var sizeSpecificDimensioningData21 = tableDimensioning.CreateSizeSpecificDimensioningData();
			sizeSpecificDimensioningData21.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			sizeSpecificDimensioningData21.CorrectionInCm = -0.5;
			sizeSpecificDimensioningData21.CorrectionInStitches = -2;
			tableDimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData21);
			var concreteDimensioningData22 = tableDimensioning.CreateConcreteDimensioningData();
			concreteDimensioningData22.StartGradingPointKey = Key16.Parse("1362");
			concreteDimensioningData22.EndGradingPointKey = Key16.Parse("1382");
			concreteDimensioningData22.Factor = 1;
			concreteDimensioningData22.Offset = 17;
			tableDimensioning.AddConcreteDimensioningData(concreteDimensioningData22);
			var concreteDimensioningData23 = tableDimensioning.CreateConcreteDimensioningData();
			concreteDimensioningData23.StartGradingPointKey = Key16.Parse("1362");
			concreteDimensioningData23.EndGradingPointKey = Key16.Parse("1384");
			concreteDimensioningData23.Factor = 1;
			concreteDimensioningData23.Offset = 17;
			tableDimensioning.AddConcreteDimensioningData(concreteDimensioningData23);
			tableDimensioningRef.AddOrSet(tableDimensioning);
			// --row
			tableDimensioning = tableDimensioningRef.CreateItem();
			tableDimensioning.FabricPieceKey = Key16.Parse("61");
			tableDimensioning.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
			// Row 7661 on piece 61 spans 11304 to 11306 with offset 5. It has no IsHorizontal and
			// no correction.
			tableDimensioning.Key = Key16.Parse("7661");
			tableDimensioning.MeasurementKey = Key16.Parse("7600");
			var sizeSpecificDimensioningData26 = tableDimensioning.CreateSizeSpecificDimensioningData();
			sizeSpecificDimensioningData26.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			tableDimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData26);
			var concreteDimensioningData27 = tableDimensioning.CreateConcreteDimensioningData();
			concreteDimensioningData27.StartGradingPointKey = Key16.Parse("11304");
			concreteDimensioningData27.EndGradingPointKey = Key16.Parse("11306");
			concreteDimensioningData27.Factor = 1;
			concreteDimensioningData27.Offset = 5;
			tableDimensioning.AddConcreteDimensioningData(concreteDimensioningData27);
			tableDimensioningRef.AddOrSet(tableDimensioning);
			// --row
			tableDimensioning = tableDimensioningRef.CreateItem();
			tableDimensioning.IsHorizontal = true;
			tableDimensioning.FabricPieceKey = Key16.Parse("61");
			tableDimensioning.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
			// The three blocks of row 16561 span exactly the three mirrored pairs on piece 61
			// (11301/11302, 11303/11304, 11305/11306), with offsets -4, 4 and 8.
			tableDimensioning.Key = Key16.Parse("16561");
			tableDimensioning.FormulaKey = Key16.Parse("16500");
			var sizeSpecificDimensioningData30 = tableDimensioning.CreateSizeSpecificDimensioningData();
			sizeSpecificDimensioningData30.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			tableDimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData30);
			var concreteDimensioningData31 = tableDimensioning.CreateConcreteDimensioningData();
			concreteDimensioningData31.StartGradingPointKey = Key16.Parse("11301");
			concreteDimensioningData31.EndGradingPointKey = Key16.Parse("11302");
			concreteDimensioningData31.Factor = 1;
			concreteDimensioningData31.Offset = -4;
			tableDimensioning.AddConcreteDimensioningData(concreteDimensioningData31);
			var concreteDimensioningData32 = tableDimensioning.CreateConcreteDimensioningData();
			concreteDimensioningData32.StartGradingPointKey = Key16.Parse("11303");
			concreteDimensioningData32.EndGradingPointKey = Key16.Parse("11304");
			concreteDimensioningData32.Factor = 1;
			concreteDimensioningData32.Offset = 4;
			tableDimensioning.AddConcreteDimensioningData(concreteDimensioningData32);
			var concreteDimensioningData33 = tableDimensioning.CreateConcreteDimensioningData();
			concreteDimensioningData33.StartGradingPointKey = Key16.Parse("11305");
			concreteDimensioningData33.EndGradingPointKey = Key16.Parse("11306");
			concreteDimensioningData33.Factor = 1;
			concreteDimensioningData33.Offset = 8;
			tableDimensioning.AddConcreteDimensioningData(concreteDimensioningData33);
			tableDimensioningRef.AddOrSet(tableDimensioning);
			// --row
			tableDimensioning = tableDimensioningRef.CreateItem();
			tableDimensioning.FabricPieceKey = Key16.Parse("61");
			tableDimensioning.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
			// All three blocks of row 6261 start at 11301 with offset -4 and end at 11305, 11307
			// and 11308 respectively.
			tableDimensioning.Key = Key16.Parse("6261");
			tableDimensioning.MeasurementKey = Key16.Parse("6200");
			var sizeSpecificDimensioningData37 = tableDimensioning.CreateSizeSpecificDimensioningData();
			sizeSpecificDimensioningData37.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			tableDimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData37);
			var concreteDimensioningData38 = tableDimensioning.CreateConcreteDimensioningData();
			concreteDimensioningData38.StartGradingPointKey = Key16.Parse("11301");
			concreteDimensioningData38.EndGradingPointKey = Key16.Parse("11305");
			concreteDimensioningData38.Factor = 1;
			concreteDimensioningData38.Offset = -4;
			tableDimensioning.AddConcreteDimensioningData(concreteDimensioningData38);
			var concreteDimensioningData39 = tableDimensioning.CreateConcreteDimensioningData();
			concreteDimensioningData39.StartGradingPointKey = Key16.Parse("11301");
			concreteDimensioningData39.EndGradingPointKey = Key16.Parse("11307");
			concreteDimensioningData39.Factor = 1;
			concreteDimensioningData39.Offset = -4;
			tableDimensioning.AddConcreteDimensioningData(concreteDimensioningData39);
			var concreteDimensioningData40 = tableDimensioning.CreateConcreteDimensioningData();
			concreteDimensioningData40.StartGradingPointKey = Key16.Parse("11301");
			concreteDimensioningData40.EndGradingPointKey = Key16.Parse("11308");
			concreteDimensioningData40.Factor = 1;
			concreteDimensioningData40.Offset = -4;
			tableDimensioning.AddConcreteDimensioningData(concreteDimensioningData40);
			tableDimensioningRef.AddOrSet(tableDimensioning);
			// --row
			tableDimensioning = tableDimensioningRef.CreateItem();
			tableDimensioning.IsHorizontal = true;
			tableDimensioning.FabricPieceKey = Key16.Parse("51");
			tableDimensioning.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
			// Rows 7551 and 7552 both source measurement 7500 and are counterparts: 1361→1389 on
			// piece 51 and 2361→2389 on piece 52, each with offset 4.
			tableDimensioning.Key = Key16.Parse("7551");
			tableDimensioning.MeasurementKey = Key16.Parse("7500");
			var sizeSpecificDimensioningData44 = tableDimensioning.CreateSizeSpecificDimensioningData();
			sizeSpecificDimensioningData44.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			tableDimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData44);
			var concreteDimensioningData45 = tableDimensioning.CreateConcreteDimensioningData();
			concreteDimensioningData45.StartGradingPointKey = Key16.Parse("1361");
			concreteDimensioningData45.EndGradingPointKey = Key16.Parse("1389");
			concreteDimensioningData45.Factor = 1;
			concreteDimensioningData45.Offset = 4;
			tableDimensioning.AddConcreteDimensioningData(concreteDimensioningData45);
			tableDimensioningRef.AddOrSet(tableDimensioning);
			// --row
			tableDimensioning = tableDimensioningRef.CreateItem();
			tableDimensioning.IsHorizontal = true;
			tableDimensioning.FabricPieceKey = Key16.Parse("52");
			tableDimensioning.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
			tableDimensioning.Key = Key16.Parse("7552");
			tableDimensioning.MeasurementKey = Key16.Parse("7500");
			var sizeSpecificDimensioningData47 = tableDimensioning.CreateSizeSpecificDimensioningData();
			sizeSpecificDimensioningData47.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			tableDimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData47);
			var concreteDimensioningData48 = tableDimensioning.CreateConcreteDimensioningData();
			concreteDimensioningData48.StartGradingPointKey = Key16.Parse("2361");
			concreteDimensioningData48.EndGradingPointKey = Key16.Parse("2389");
			concreteDimensioningData48.Factor = 1;
			concreteDimensioningData48.Offset = 4;
			tableDimensioning.AddConcreteDimensioningData(concreteDimensioningData48);
			tableDimensioningRef.AddOrSet(tableDimensioning);
			#endregion

			#region T:GradingPointRow
			// Points on pieces 51 and 52, and six of those on piece 61, come in pairs that mirror
			// each other about the vertical axis. For example, 1381 names 1382 and 1382 names
			// 1381. Both halves of each pair are written as separate rows, so changing one key
			// means editing the partner row as well.
			ITableRefGradingPoint tableGradingPointRef = shapeData.Grading.TableGradingPoint;
			ITableItemRefGradingPoint gradingPoint = null;
			gradingPoint = tableGradingPointRef.CreateItem();
			gradingPoint.FabricPieceKey = Key16.Parse("51");
			// The mirror dependency is created from the point with its kind, given its axis and
			// partner key, and then added to the point. The partner key is the Key of another row
			// in this table.
			var dependency = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
			dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
			dependency.KindMirrorGradingPointMirrored = Key16.Parse("1382");
			gradingPoint.AddDependency(dependency);
			gradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
			gradingPoint.Key = Key16.Parse("1381");
			tableGradingPointRef.AddOrSet(gradingPoint);
			// --row
			gradingPoint = tableGradingPointRef.CreateItem();
			gradingPoint.FabricPieceKey = Key16.Parse("51");
			var dependency2 = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
			dependency2.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
			dependency2.KindMirrorGradingPointMirrored = Key16.Parse("1381");
			gradingPoint.AddDependency(dependency2);
			gradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
			gradingPoint.Key = Key16.Parse("1382");
			tableGradingPointRef.AddOrSet(gradingPoint);
			// --row
			gradingPoint = tableGradingPointRef.CreateItem();
			gradingPoint.FabricPieceKey = Key16.Parse("51");
			var dependency4 = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
			dependency4.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
			dependency4.KindMirrorGradingPointMirrored = Key16.Parse("1384");
			gradingPoint.AddDependency(dependency4);
			gradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
			gradingPoint.Key = Key16.Parse("1383");
			tableGradingPointRef.AddOrSet(gradingPoint);
			// --row
			gradingPoint = tableGradingPointRef.CreateItem();
			gradingPoint.FabricPieceKey = Key16.Parse("51");
			var dependency6 = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
			dependency6.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
			dependency6.KindMirrorGradingPointMirrored = Key16.Parse("1383");
			gradingPoint.AddDependency(dependency6);
			gradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
			gradingPoint.Key = Key16.Parse("1384");
			tableGradingPointRef.AddOrSet(gradingPoint);
			// --row
			gradingPoint = tableGradingPointRef.CreateItem();
			gradingPoint.FabricPieceKey = Key16.Parse("51");
			var dependency8 = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
			dependency8.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
			dependency8.KindMirrorGradingPointMirrored = Key16.Parse("1390");
			gradingPoint.AddDependency(dependency8);
			gradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
			gradingPoint.Key = Key16.Parse("1389");
			tableGradingPointRef.AddOrSet(gradingPoint);
			// --row
			gradingPoint = tableGradingPointRef.CreateItem();
			gradingPoint.FabricPieceKey = Key16.Parse("51");
			var dependency10 = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
			dependency10.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
			dependency10.KindMirrorGradingPointMirrored = Key16.Parse("1389");
			gradingPoint.AddDependency(dependency10);
			gradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
			gradingPoint.Key = Key16.Parse("1390");
			tableGradingPointRef.AddOrSet(gradingPoint);
			// --row
			gradingPoint = tableGradingPointRef.CreateItem();
			// Piece 52 repeats piece 51's first and last pairs with 23xx keys in place of 13xx,
			// giving 2381/2382 and 2389/2390. There is no 2383/2384 pair, which matches the
			// absence of 383xx/384xx shape lines on that piece.
			gradingPoint.FabricPieceKey = Key16.Parse("52");
			var dependency12 = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
			dependency12.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
			dependency12.KindMirrorGradingPointMirrored = Key16.Parse("2382");
			gradingPoint.AddDependency(dependency12);
			gradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
			gradingPoint.Key = Key16.Parse("2381");
			tableGradingPointRef.AddOrSet(gradingPoint);
			// --row
			gradingPoint = tableGradingPointRef.CreateItem();
			gradingPoint.FabricPieceKey = Key16.Parse("52");
			var dependency14 = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
			dependency14.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
			dependency14.KindMirrorGradingPointMirrored = Key16.Parse("2381");
			gradingPoint.AddDependency(dependency14);
			gradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
			gradingPoint.Key = Key16.Parse("2382");
			tableGradingPointRef.AddOrSet(gradingPoint);
			// --row
			gradingPoint = tableGradingPointRef.CreateItem();
			gradingPoint.FabricPieceKey = Key16.Parse("52");
			var dependency16 = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
			dependency16.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
			dependency16.KindMirrorGradingPointMirrored = Key16.Parse("2390");
			gradingPoint.AddDependency(dependency16);
			gradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
			gradingPoint.Key = Key16.Parse("2389");
			tableGradingPointRef.AddOrSet(gradingPoint);
			// --row
			gradingPoint = tableGradingPointRef.CreateItem();
			gradingPoint.FabricPieceKey = Key16.Parse("52");
			var dependency18 = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
			dependency18.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
			dependency18.KindMirrorGradingPointMirrored = Key16.Parse("2389");
			gradingPoint.AddDependency(dependency18);
			gradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
			gradingPoint.Key = Key16.Parse("2390");
			tableGradingPointRef.AddOrSet(gradingPoint);
			// --row
			gradingPoint = tableGradingPointRef.CreateItem();
			// Point 65474 has no mirror partner. It carries OriginKind.OrthogonalLine and a
			// Position dependency on 11301. It is also the grading point of shape mark 1 on piece
			// 61, which uses the same origin kind.
			gradingPoint.FabricPieceKey = Key16.Parse("61");
			gradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
			gradingPoint.OriginKind = OriginKind.OrthogonalLine;
			var dependency20 = gradingPoint.CreateDependency(GradingPointDependendyKind.Position);
			dependency20.KindPositionGradingPoint = Key16.Parse("11301");
			gradingPoint.AddDependency(dependency20);
			gradingPoint.Key = Key16.Parse("65474");
			tableGradingPointRef.AddOrSet(gradingPoint);
			// --row
			gradingPoint = tableGradingPointRef.CreateItem();
			// 11301 carries two dependencies: the mirror link to 11302 and a Position dependency
			// on 65474. As a result, 65474 and 11301 each name the other through a Position
			// dependency.
			gradingPoint.FabricPieceKey = Key16.Parse("61");
			var dependency21 = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
			dependency21.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
			dependency21.KindMirrorGradingPointMirrored = Key16.Parse("11302");
			gradingPoint.AddDependency(dependency21);
			gradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
			var dependency22 = gradingPoint.CreateDependency(GradingPointDependendyKind.Position);
			dependency22.KindPositionGradingPoint = Key16.Parse("65474");
			gradingPoint.AddDependency(dependency22);
			gradingPoint.Key = Key16.Parse("11301");
			tableGradingPointRef.AddOrSet(gradingPoint);
			// --row
			gradingPoint = tableGradingPointRef.CreateItem();
			gradingPoint.FabricPieceKey = Key16.Parse("61");
			var dependency23 = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
			dependency23.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
			dependency23.KindMirrorGradingPointMirrored = Key16.Parse("11304");
			gradingPoint.AddDependency(dependency23);
			gradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
			gradingPoint.Key = Key16.Parse("11303");
			tableGradingPointRef.AddOrSet(gradingPoint);
			// --row
			gradingPoint = tableGradingPointRef.CreateItem();
			gradingPoint.FabricPieceKey = Key16.Parse("61");
			var dependency25 = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
			dependency25.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
			dependency25.KindMirrorGradingPointMirrored = Key16.Parse("11301");
			gradingPoint.AddDependency(dependency25);
			gradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
			gradingPoint.Key = Key16.Parse("11302");
			tableGradingPointRef.AddOrSet(gradingPoint);
			// --row
			gradingPoint = tableGradingPointRef.CreateItem();
			gradingPoint.FabricPieceKey = Key16.Parse("61");
			var dependency27 = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
			dependency27.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
			dependency27.KindMirrorGradingPointMirrored = Key16.Parse("11303");
			gradingPoint.AddDependency(dependency27);
			gradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
			gradingPoint.Key = Key16.Parse("11304");
			tableGradingPointRef.AddOrSet(gradingPoint);
			// --row
			gradingPoint = tableGradingPointRef.CreateItem();
			gradingPoint.FabricPieceKey = Key16.Parse("61");
			var dependency29 = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
			dependency29.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
			dependency29.KindMirrorGradingPointMirrored = Key16.Parse("11306");
			gradingPoint.AddDependency(dependency29);
			gradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
			gradingPoint.Key = Key16.Parse("11305");
			tableGradingPointRef.AddOrSet(gradingPoint);
			// --row
			gradingPoint = tableGradingPointRef.CreateItem();
			gradingPoint.FabricPieceKey = Key16.Parse("61");
			var dependency31 = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
			dependency31.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
			dependency31.KindMirrorGradingPointMirrored = Key16.Parse("11305");
			gradingPoint.AddDependency(dependency31);
			gradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
			gradingPoint.Key = Key16.Parse("11306");
			tableGradingPointRef.AddOrSet(gradingPoint);
			// --row
			gradingPoint = tableGradingPointRef.CreateItem();
			gradingPoint.FabricPieceKey = Key16.Parse("61");
			gradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
			gradingPoint.Key = Key16.Parse("11307");
			tableGradingPointRef.AddOrSet(gradingPoint);
			// --row
			gradingPoint = tableGradingPointRef.CreateItem();
			gradingPoint.FabricPieceKey = Key16.Parse("61");
			gradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
			gradingPoint.Key = Key16.Parse("11308");
			tableGradingPointRef.AddOrSet(gradingPoint);
			// --row
			gradingPoint = tableGradingPointRef.CreateItem();
			gradingPoint.FabricPieceKey = Key16.Parse("61");
			gradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
			gradingPoint.Key = Key16.Parse("11310");
			tableGradingPointRef.AddOrSet(gradingPoint);
			#endregion

			#region T:FabricPieceRows
			// One fabric piece row is written, for piece 61. This matches the FabricPieceKey given
			// to the single shape that is created further down.
			ITableRefFabricPiece tableFabricPieceRef = shapeData.Grading.TableFabricPiece;
			ITableItemRefFabricPiece tableFabricPiece = null;
			tableFabricPiece = tableFabricPieceRef.CreateItem();
			tableFabricPiece.ShapeKind = SingleShapeKind.TopTri;
			tableFabricPiece.PositionAtBody = SingleShapePositionAtBody.Right;
			tableFabricPiece.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
			tableFabricPiece.VerticalReferenceGradingPointKey = Key16.Parse("11303");
			tableFabricPiece.LinkingRowStitchLengthKey = Key16.Parse("4200");
			tableFabricPiece.LinkingRowPosition = LinkingRowPositionKind.Top;
			// The protection-row and fill settings are GUID strings parsed into UnionKeKeyOrId.
			// Shape lines and marks below use the same type for knitting element references.
			tableFabricPiece.ProtectionRowsRef.WithCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("89daf70e-31a5-471b-acd0-0c801bcc22b1");
			tableFabricPiece.ProtectionRowsRef.WithoutCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("bc9b7399-2988-4d39-b70c-bdb283586409");
			tableFabricPiece.FillKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("2d8cf4ba-6604-4f39-aeac-216c032b581c");
			tableFabricPiece.Key = Key16.Parse("61");
			tableFabricPiece.Name = "gid:{933953e6-e20e-4230-9eb8-803adc0381a0}";
			tableFabricPieceRef.AddOrSet(tableFabricPiece);
			#endregion

			// The existing sequence is read first so that the two formula keys are appended to it
			// rather than replacing it. If no entry exists, an empty list is used instead.
			var measSeqMetaData = shapeData.MetaData.GetCustomMetaData("MeasurementSequence");

			if (measSeqMetaData == null)
			{
				measSeqMetaData = new CustomMetaDataItem
				{
					Value = new List<Key16>()
				};
			}

			// The as-cast yields null when Value is not a List<Key16>, and the AddRange below
			// would then throw NullReferenceException. An existing entry must therefore hold that
			// list type.
			var measurementSequence = measSeqMetaData.Value as List<Key16>;
			// Keys are appended without a duplicate check. A sequence already holding [18200,
			// 18300] becomes [18200, 18300, 18200, 18300].
			measurementSequence.AddRange(new Key16[]{new Key16(18200), new Key16(18300)});

			// A new item is stored that wraps the same list object. It is written back whether the
			// list came from existing metadata or was created above.
			shapeData.MetaData.SetCustomMetaData("MeasurementSequence", new CustomMetaDataItem {Value = measurementSequence});

			// Looks up the size by the GUID selected at the top. Guid.Parse runs again for each
			// size the lambda checks.
			IShapeSizeData shapeSize = shapeData.ShapeSizes.Where(size => size.Id == Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"))
					.FirstOrDefault();

			if (shapeSize == null)
			{
				// Create default size M
				shapeSize = shapeData.CreateShapeSize("M");
				// IsBase and Id are set after CreateShapeSize. This makes the selected size id and
				// the ShapeSizeId on the size-specific rows name this new size.
				shapeSize.IsBase = true;
				shapeSize.Id = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			}

			#region singleShape1
			// Precondition: the size must already hold a single shape for piece 51. FirstOrDefault
			// returns null when none matches, and the next line would then throw
			// NullReferenceException.
			var _SingleShape = shapeSize.SingleShapes.Where(siSh => siSh.FabricPieceKey.Key == 51)
					.FirstOrDefault();
			// New shape line keys go into the base shape element of piece 51. Each of them gets a
			// matching row in this shape's shape line table below.
			IShapeElementData shapeElement = _SingleShape.BaseShapeElement;
			#region ShapeLineKeyInsertion
			// insert a number of keys into a ShapeElement definition at proper active order positions
			// reference will always be a key of the main line (sub line keys ignored)
			Key16 refKey1 = shapeElement.ShapeLineKeys.FirstOrDefault(k => (k.Key % 200) == 0);

			// refKey1 is taken once, before any insert, as the first existing key that is a
			// multiple of 200. For example, 38200 qualifies because 191 × 200 = 38200, but 38100
			// does not. All three inserts therefore use the same reference. If no key qualifies,
			// FirstOrDefault yields the default Key16 value.
			shapeElement.InsertShapeLineKey(Key16.Parse("38900"), refKey1, false);

			shapeElement.InsertShapeLineKey(Key16.Parse("38300"), refKey1, false);

			shapeElement.InsertShapeLineKey(Key16.Parse("38100"), refKey1, false);

			// Every inserted key is an odd hundred (38900, 38300, 38100), and every appended key
			// is a multiple of 200 (39000, 38400, 38200). In the table below, the appended keys
			// are also the rows marked RightHalf.
			shapeElement.AddShapeLineKey(Key16.Parse("39000"));

			shapeElement.AddShapeLineKey(Key16.Parse("38400"));

			shapeElement.AddShapeLineKey(Key16.Parse("38200"));

			#endregion

			// Each shape line key follows the grading point it names: 30000 plus the point's last
			// two digits times 100. For example, point 1389 gives 38900 and point 11310 gives
			// 31000. Every key added to the shape element above has a row with that key in this
			// table.
			ITableRefShapeLine tableShapeLineRef = _SingleShape.TableShapeLine;
			ITableItemRefShapeLine tableShapeLine = null;
			tableShapeLine = tableShapeLineRef.CreateItem();
			// The rows come in pairs built on the mirrored points. The row with the
			// multiple-of-200 key repeats its partner's values, adds LineLocationForMainLine =
			// RightHalf and uses a different colour.
			tableShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			// Stitch and centimetre sizes are assigned independently here: -3 stitches sits beside
			// -1.0 cm, and this method computes neither from the other.
			tableShapeLine.LineSteppingXInStitches = 10;
			tableShapeLine.LineSteppingYInStitches = 0;
			tableShapeLine.LineSizeXInStitches = -3;
			tableShapeLine.LineSizeYInStitches = 0;
			tableShapeLine.LineSizeXInCm = -1.0;
			tableShapeLine.LineSizeYInCm = 0;
			tableShapeLine.SteppingFactorHandKnitting = 0;
			tableShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
			tableShapeLine.GradingPointKey = Key16.Parse("1389");
			tableShapeLine.Key = Key16.Parse("38900");
			tableShapeLine.ItemColor = new DataColor("#ffc04000");
			tableShapeLineRef.AddOrSet(tableShapeLine);
			// --row
			tableShapeLine = tableShapeLineRef.CreateItem();
			tableShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			tableShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
			tableShapeLine.LineSteppingXInStitches = 10;
			tableShapeLine.LineSteppingYInStitches = 0;
			tableShapeLine.LineSizeXInStitches = -3;
			tableShapeLine.LineSizeYInStitches = 0;
			tableShapeLine.LineSizeXInCm = -1.0;
			tableShapeLine.LineSizeYInCm = 0;
			tableShapeLine.SteppingFactorHandKnitting = 0;
			tableShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
			tableShapeLine.GradingPointKey = Key16.Parse("1390");
			tableShapeLine.Key = Key16.Parse("39000");
			tableShapeLine.ItemColor = new DataColor("#ff8c632b");
			tableShapeLineRef.AddOrSet(tableShapeLine);
			// --row
			tableShapeLine = tableShapeLineRef.CreateItem();
			// A narrowing J-curve with IsDynamicLineFunction set. X uses -10 stitches beside -2.5
			// cm and Y uses -10 beside -2.0 cm, a different stitch-to-cm relation from the angular
			// rows, which keep 3 stitches per cm. Edit both numbers together when changing either.
			tableShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
			tableShapeLine.LineSteppingXInStitches = 0;
			tableShapeLine.LineSteppingYInStitches = 0;
			tableShapeLine.SteppingFactor = 0;
			tableShapeLine.LineSizeXInStitches = -10;
			tableShapeLine.LineSizeYInStitches = -10;
			tableShapeLine.LineSizeXInCm = -2.5;
			tableShapeLine.LineSizeYInCm = -2.0;
			tableShapeLine.SteppingFactorHandKnitting = 0;
			tableShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
			tableShapeLine.IsDynamicLineFunction = true;
			tableShapeLine.GradingPointKey = Key16.Parse("1383");
			// CurveParameterForMainLine is a sub-object of the row and is filled in place before
			// AddOrSet. Both narrowing rows on this piece use 2 for all three step values.
			tableShapeLine.CurveParameterForMainLine.StepWidthNarrowing = 2;
			tableShapeLine.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
			tableShapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
			tableShapeLine.Key = Key16.Parse("38300");
			tableShapeLine.ItemColor = new DataColor("#ff80c0c0");
			tableShapeLineRef.AddOrSet(tableShapeLine);
			// --row
			tableShapeLine = tableShapeLineRef.CreateItem();
			tableShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
			tableShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
			tableShapeLine.LineSteppingXInStitches = 0;
			tableShapeLine.LineSteppingYInStitches = 0;
			tableShapeLine.SteppingFactor = 0;
			tableShapeLine.LineSizeXInStitches = -10;
			tableShapeLine.LineSizeYInStitches = -10;
			tableShapeLine.LineSizeXInCm = -2.5;
			tableShapeLine.LineSizeYInCm = -2.0;
			tableShapeLine.SteppingFactorHandKnitting = 0;
			tableShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
			tableShapeLine.IsDynamicLineFunction = true;
			tableShapeLine.GradingPointKey = Key16.Parse("1384");
			tableShapeLine.CurveParameterForMainLine.StepWidthNarrowing = 2;
			tableShapeLine.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
			tableShapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
			tableShapeLine.Key = Key16.Parse("38400");
			tableShapeLine.ItemColor = new DataColor("#ffff40c0");
			tableShapeLineRef.AddOrSet(tableShapeLine);
			// --row
			tableShapeLine = tableShapeLineRef.CreateItem();
			tableShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			tableShapeLine.LineSteppingXInStitches = 0;
			tableShapeLine.LineSteppingYInStitches = 38;
			tableShapeLine.LineSizeXInStitches = -5;
			tableShapeLine.LineSizeYInStitches = 0;
			tableShapeLine.LineSizeXInCm = -2.0;
			tableShapeLine.LineSizeYInCm = 0;
			tableShapeLine.SteppingFactorHandKnitting = 0;
			// Bind-off rows set their knitting element by GUID through BindOffKnittingElement, and
			// 38100 and its partner 38200 use the same one. Both also step 38 in Y with a -5
			// stitch / -2.0 cm size.
			tableShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
			tableShapeLine.IsDynamicLineFunction = true;
			tableShapeLine.BindOffKnittingElement = UnionKeKeyOrId.Parse("ae9bad31-0736-454a-b00b-976460f0585b");
			tableShapeLine.GradingPointKey = Key16.Parse("1381");
			tableShapeLine.Key = Key16.Parse("38100");
			tableShapeLine.ItemColor = new DataColor("#ffc04000");
			tableShapeLineRef.AddOrSet(tableShapeLine);
			// --row
			tableShapeLine = tableShapeLineRef.CreateItem();
			tableShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			tableShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
			tableShapeLine.LineSteppingXInStitches = 0;
			tableShapeLine.LineSteppingYInStitches = 38;
			tableShapeLine.LineSizeXInStitches = -5;
			tableShapeLine.LineSizeYInStitches = 0;
			tableShapeLine.LineSizeXInCm = -2.0;
			tableShapeLine.LineSizeYInCm = 0;
			tableShapeLine.SteppingFactorHandKnitting = 0;
			tableShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
			tableShapeLine.IsDynamicLineFunction = true;
			tableShapeLine.BindOffKnittingElement = UnionKeKeyOrId.Parse("ae9bad31-0736-454a-b00b-976460f0585b");
			tableShapeLine.GradingPointKey = Key16.Parse("1382");
			tableShapeLine.Key = Key16.Parse("38200");
			tableShapeLine.ItemColor = new DataColor("#ff8c632b");
			tableShapeLineRef.AddOrSet(tableShapeLine);
			#endregion

			#region singleShape2
			// Precondition as for piece 51: a single shape for piece 52 must already exist in the
			// size, or the next line throws NullReferenceException. This piece receives four keys
			// rather than six, with no 383xx/384xx pair.
			var _SingleShape2 = shapeSize.SingleShapes.Where(siSh => siSh.FabricPieceKey.Key == 52)
					.FirstOrDefault();
			IShapeElementData shapeElement2 = _SingleShape2.BaseShapeElement;
			#region ShapeLineKeyInsertion
			// insert a number of keys into a ShapeElement definition at proper active order positions
			// reference will always be a key of the main line (sub line keys ignored)
			Key16 refKey2 = shapeElement2.ShapeLineKeys.FirstOrDefault(k => (k.Key % 200) == 0);

			shapeElement2.InsertShapeLineKey(Key16.Parse("38900"), refKey2, false);

			shapeElement2.InsertShapeLineKey(Key16.Parse("38100"), refKey2, false);

			shapeElement2.AddShapeLineKey(Key16.Parse("39000"));

			shapeElement2.AddShapeLineKey(Key16.Parse("38200"));

			#endregion

			ITableRefShapeLine tableShapeLineRef2 = _SingleShape2.TableShapeLine;
			ITableItemRefShapeLine tableShapeLine2 = null;
			tableShapeLine2 = tableShapeLineRef2.CreateItem();
			tableShapeLine2.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			tableShapeLine2.LineSteppingXInStitches = 10;
			tableShapeLine2.LineSteppingYInStitches = 0;
			tableShapeLine2.LineSizeXInStitches = -3;
			tableShapeLine2.LineSizeYInStitches = 0;
			tableShapeLine2.LineSizeXInCm = -1.0;
			tableShapeLine2.LineSizeYInCm = 0;
			tableShapeLine2.SteppingFactorHandKnitting = 0;
			tableShapeLine2.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
			tableShapeLine2.GradingPointKey = Key16.Parse("2389");
			tableShapeLine2.Key = Key16.Parse("38900");
			tableShapeLine2.ItemColor = new DataColor("#ffc04000");
			tableShapeLineRef2.AddOrSet(tableShapeLine2);
			// --row
			tableShapeLine2 = tableShapeLineRef2.CreateItem();
			tableShapeLine2.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			tableShapeLine2.LineSteppingXInStitches = 0;
			// On piece 52, 38100 is a narrowing line rather than a bind-off. It has -24/-36
			// stitches beside -8.0/-12.0 cm (3 per cm on both axes), MinStepHeightAtEnd 4, and it
			// links a shape mark.
			tableShapeLine2.LineSteppingYInStitches = 38;
			tableShapeLine2.LineSizeXInStitches = -24;
			tableShapeLine2.LineSizeYInStitches = -36;
			tableShapeLine2.LineSizeXInCm = -8.0;
			tableShapeLine2.LineSizeYInCm = -12.0;
			tableShapeLine2.SteppingFactorHandKnitting = 0;
			tableShapeLine2.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
			tableShapeLine2.IsDynamicLineFunction = true;
			tableShapeLine2.GradingPointKey = Key16.Parse("2381");
			// Links shape mark 10005, whose row is written to this shape's mark table below. Its
			// partner row 38200 lists no mark.
			tableShapeLine2.AddShapeMarkKey(Key16.Parse("10005"));
			tableShapeLine2.CurveParameterForMainLine.StepWidthNarrowing = 2;
			tableShapeLine2.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
			tableShapeLine2.CurveParameterForMainLine.MinStepHeightAtEnd = 4;
			tableShapeLine2.Key = Key16.Parse("38100");
			tableShapeLine2.ItemColor = new DataColor("#ffc04000");
			tableShapeLineRef2.AddOrSet(tableShapeLine2);
			// --row
			tableShapeLine2 = tableShapeLineRef2.CreateItem();
			tableShapeLine2.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			tableShapeLine2.LineLocationForMainLine = LineLocation.RightHalf;
			tableShapeLine2.LineSteppingXInStitches = 10;
			tableShapeLine2.LineSteppingYInStitches = 0;
			tableShapeLine2.LineSizeXInStitches = -3;
			tableShapeLine2.LineSizeYInStitches = 0;
			tableShapeLine2.LineSizeXInCm = -1.0;
			tableShapeLine2.LineSizeYInCm = 0;
			tableShapeLine2.SteppingFactorHandKnitting = 0;
			tableShapeLine2.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
			tableShapeLine2.GradingPointKey = Key16.Parse("2390");
			tableShapeLine2.Key = Key16.Parse("39000");
			tableShapeLine2.ItemColor = new DataColor("#ff8c632b");
			tableShapeLineRef2.AddOrSet(tableShapeLine2);
			// --row
			tableShapeLine2 = tableShapeLineRef2.CreateItem();
			tableShapeLine2.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			tableShapeLine2.LineLocationForMainLine = LineLocation.RightHalf;
			tableShapeLine2.LineSteppingXInStitches = 0;
			tableShapeLine2.LineSteppingYInStitches = 38;
			tableShapeLine2.LineSizeXInStitches = -24;
			tableShapeLine2.LineSizeYInStitches = -36;
			tableShapeLine2.LineSizeXInCm = -8.0;
			tableShapeLine2.LineSizeYInCm = -12.0;
			tableShapeLine2.SteppingFactorHandKnitting = 0;
			tableShapeLine2.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
			tableShapeLine2.IsDynamicLineFunction = true;
			tableShapeLine2.GradingPointKey = Key16.Parse("2382");
			tableShapeLine2.CurveParameterForMainLine.StepWidthNarrowing = 2;
			tableShapeLine2.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
			tableShapeLine2.CurveParameterForMainLine.MinStepHeightAtEnd = 4;
			tableShapeLine2.Key = Key16.Parse("38200");
			tableShapeLine2.ItemColor = new DataColor("#ff8c632b");
			tableShapeLineRef2.AddOrSet(tableShapeLine2);
			ITableRefShapeMark tableShapeMarkRef2 = _SingleShape2.TableShapeMark;
			ITableItemRefShapeMark tableShapeMark2 = null;
			tableShapeMark2 = tableShapeMarkRef2.CreateItem();
			tableShapeMark2.ShapeMarkKind = ShapeMarkKind.LineDependend;
			tableShapeMark2.PositionAtShapeLine = ShapeMarkLinePos.AtEndPosition;
			tableShapeMark2.KnittingElement = UnionKeKeyOrId.Parse("03007117-C6CD-4C57-8834-7D61592CFD78");
			// Offsets are given both in units and in stitches. Here they are (0, -0.3) and (-1, 0)
			// with LeftTop alignment, whereas piece 61's line marks use (0.3, 0) and (1, 0) with
			// RightTop.
			tableShapeMark2.OffsetInUnitAtShapeLine = new Position<double>(0, -0.3);
			// Each of the three line-dependent marks in this method parses its grading point key
			// from "0". Each of them is listed by a shape line through AddShapeMarkKey.
			tableShapeMark2.GradingPointKey = Key16.Parse("0");
			tableShapeMark2.OffsetInStitchesAtShapeLine = new Position<int>(-1, 0);
			tableShapeMark2.Key = Key16.Parse("10005");
			tableShapeMark2.Alignment = ShapeSideAnchor.LeftTop;
			tableShapeMarkRef2.AddOrSet(tableShapeMark2);
			#endregion

			#region singleShape
			// Unlike pieces 51 and 52, this single shape is created for the size here.
			// CreateBaseShapeElement is called before BaseShapeElement is read below, and the
			// dimension 150, 190 and the Grading input type are set before the shape is tied to
			// piece 61.
			var _SingleShape3 = shapeData.CreateNewSingleShape(shapeSize);
			_SingleShape3.CreateBaseShapeElement();
			_SingleShape3.SetDimension(150, 190);
			_SingleShape3.ShapeInputType = ShapeInputType.Grading;
			_SingleShape3.FabricPieceKey = Key16.Parse("61");

			IShapeElementData shapeElement3 = _SingleShape3.BaseShapeElement;

			#region ShapeElements
			// Keys are added odd hundreds first (30100 to 30700) and then the multiples of 200
			// (30200 to 31000). That gives nine keys, each with a row in the shape line table
			// below.
			shapeElement3.GeometryMirrorType = MirrorKind.NotMirrored;
			shapeElement3.AddShapeLineKey(Key16.Parse("30100"));
			shapeElement3.AddShapeLineKey(Key16.Parse("30300"));
			shapeElement3.AddShapeLineKey(Key16.Parse("30500"));
			shapeElement3.AddShapeLineKey(Key16.Parse("30700"));
			shapeElement3.AddShapeLineKey(Key16.Parse("30200"));
			shapeElement3.AddShapeLineKey(Key16.Parse("30400"));
			shapeElement3.AddShapeLineKey(Key16.Parse("30600"));
			shapeElement3.AddShapeLineKey(Key16.Parse("30800"));
			shapeElement3.AddShapeLineKey(Key16.Parse("31000"));
			#endregion

			ITableRefShapeLine tableShapeLineRef3 = _SingleShape3.TableShapeLine;
			ITableItemRefShapeLine tableShapeLine3 = null;
			// Every row on this shape explicitly sets FadeOut width 0, an all-zero GUID as filling
			// element, stitch-length border widths of 0 and border keys of Key16.Empty. The rows
			// on pieces 51 and 52 leave these fields untouched.
			tableShapeLine3 = tableShapeLineRef3.CreateItem();
			tableShapeLine3.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			// 72 stitches beside 24.0 cm keeps 3 stitches per cm. The same ratio holds on the
			// other rows of this shape: 6/2.0, 3/1.0, -24/-8.0 and 48/16.0.
			tableShapeLine3.LineSteppingXInStitches = 72;
			tableShapeLine3.LineSteppingYInStitches = 0;
			tableShapeLine3.LineSizeXInStitches = 72;
			tableShapeLine3.LineSizeYInStitches = 0;
			tableShapeLine3.LineSizeXInCm = 24.0;
			tableShapeLine3.LineSizeYInCm = 0;
			tableShapeLine3.SteppingFactorHandKnitting = 0;
			tableShapeLine3.IsDynamicLineFunction = true;
			tableShapeLine3.GradingPointKey = Key16.Parse("11301");
			tableShapeLine3.Key = Key16.Parse("30100");
			tableShapeLine3.FadeOut.Width = 0;
			tableShapeLine3.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
			tableShapeLine3.StitchLengthBorderWidthFront = 0;
			tableShapeLine3.StitchLengthBorderWidthRear = 0;
			tableShapeLine3.StitchLengthBorderKeyFront = Key16.Empty;
			tableShapeLine3.StitchLengthBorderKeyRear = Key16.Empty;
			tableShapeLineRef3.AddOrSet(tableShapeLine3);
			// --row
			tableShapeLine3 = tableShapeLineRef3.CreateItem();
			// Rows 30100 to 30600 set no ShapeLineFunctionType and keep the default from
			// CreateItem. Only 30700, 30800 and 31000 set WithoutFunction.
			tableShapeLine3.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			tableShapeLine3.LineSteppingXInStitches = 0;
			tableShapeLine3.LineSteppingYInStitches = 15;
			tableShapeLine3.LineSizeXInStitches = 0;
			tableShapeLine3.LineSizeYInStitches = 6;
			tableShapeLine3.LineSizeXInCm = 0;
			tableShapeLine3.LineSizeYInCm = 2.0;
			tableShapeLine3.SteppingFactorHandKnitting = 0;
			tableShapeLine3.IsDynamicLineFunction = true;
			tableShapeLine3.GradingPointKey = Key16.Parse("11303");
			// Only 30300 and its RightHalf partner 30400 set IsStartForMainLine on this shape.
			tableShapeLine3.IsStartForMainLine = true;
			tableShapeLine3.Key = Key16.Parse("30300");
			tableShapeLine3.FadeOut.Width = 0;
			tableShapeLine3.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
			tableShapeLine3.StitchLengthBorderWidthFront = 0;
			tableShapeLine3.StitchLengthBorderWidthRear = 0;
			tableShapeLine3.StitchLengthBorderKeyFront = Key16.Empty;
			tableShapeLine3.StitchLengthBorderKeyRear = Key16.Empty;
			tableShapeLineRef3.AddOrSet(tableShapeLine3);
			// --row
			tableShapeLine3 = tableShapeLineRef3.CreateItem();
			tableShapeLine3.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			tableShapeLine3.LineLocationForMainLine = LineLocation.RightHalf;
			tableShapeLine3.LineSteppingXInStitches = 72;
			tableShapeLine3.LineSteppingYInStitches = 0;
			tableShapeLine3.LineSizeXInStitches = 72;
			tableShapeLine3.LineSizeYInStitches = 0;
			tableShapeLine3.LineSizeXInCm = 24.0;
			tableShapeLine3.LineSizeYInCm = 0;
			tableShapeLine3.SteppingFactorHandKnitting = 0;
			tableShapeLine3.IsDynamicLineFunction = true;
			tableShapeLine3.GradingPointKey = Key16.Parse("11302");
			tableShapeLine3.Key = Key16.Parse("30200");
			// 30100 and 30300 set no ItemColor, while their RightHalf partners 30200 and 30400 do.
			tableShapeLine3.ItemColor = new DataColor("#ffffffa4");
			tableShapeLine3.FadeOut.Width = 0;
			tableShapeLine3.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
			tableShapeLine3.StitchLengthBorderWidthFront = 0;
			tableShapeLine3.StitchLengthBorderWidthRear = 0;
			tableShapeLine3.StitchLengthBorderKeyFront = Key16.Empty;
			tableShapeLine3.StitchLengthBorderKeyRear = Key16.Empty;
			tableShapeLineRef3.AddOrSet(tableShapeLine3);
			// --row
			tableShapeLine3 = tableShapeLineRef3.CreateItem();
			tableShapeLine3.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			tableShapeLine3.LineLocationForMainLine = LineLocation.RightHalf;
			tableShapeLine3.LineSteppingXInStitches = 0;
			tableShapeLine3.LineSteppingYInStitches = 15;
			tableShapeLine3.LineSizeXInStitches = 0;
			tableShapeLine3.LineSizeYInStitches = 6;
			tableShapeLine3.LineSizeXInCm = 0;
			tableShapeLine3.LineSizeYInCm = 2.0;
			tableShapeLine3.SteppingFactorHandKnitting = 0;
			tableShapeLine3.IsDynamicLineFunction = true;
			tableShapeLine3.GradingPointKey = Key16.Parse("11304");
			tableShapeLine3.IsStartForMainLine = true;
			tableShapeLine3.Key = Key16.Parse("30400");
			tableShapeLine3.ItemColor = new DataColor("#ffffffa4");
			tableShapeLine3.FadeOut.Width = 0;
			tableShapeLine3.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
			tableShapeLine3.StitchLengthBorderWidthFront = 0;
			tableShapeLine3.StitchLengthBorderWidthRear = 0;
			tableShapeLine3.StitchLengthBorderKeyFront = Key16.Empty;
			tableShapeLine3.StitchLengthBorderKeyRear = Key16.Empty;
			tableShapeLineRef3.AddOrSet(tableShapeLine3);
			// --row
			tableShapeLine3 = tableShapeLineRef3.CreateItem();
			tableShapeLine3.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			tableShapeLine3.LineSteppingXInStitches = 0;
			// 30500 and its partner 30600 step 171 in Y, the largest stepping in this method, with
			// a size of 3 stitches beside 1.0 cm.
			tableShapeLine3.LineSteppingYInStitches = 171;
			tableShapeLine3.LineSizeXInStitches = 0;
			tableShapeLine3.LineSizeYInStitches = 3;
			tableShapeLine3.LineSizeXInCm = 0;
			tableShapeLine3.LineSizeYInCm = 1.0;
			tableShapeLine3.SteppingFactorHandKnitting = 0;
			tableShapeLine3.IsDynamicLineFunction = true;
			tableShapeLine3.GradingPointKey = Key16.Parse("11305");
			tableShapeLine3.Key = Key16.Parse("30500");
			tableShapeLine3.ItemColor = new DataColor("#ff4040e0");
			tableShapeLine3.FadeOut.Width = 0;
			tableShapeLine3.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
			tableShapeLine3.StitchLengthBorderWidthFront = 0;
			tableShapeLine3.StitchLengthBorderWidthRear = 0;
			tableShapeLine3.StitchLengthBorderKeyFront = Key16.Empty;
			tableShapeLine3.StitchLengthBorderKeyRear = Key16.Empty;
			tableShapeLineRef3.AddOrSet(tableShapeLine3);
			// --row
			tableShapeLine3 = tableShapeLineRef3.CreateItem();
			tableShapeLine3.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			tableShapeLine3.LineLocationForMainLine = LineLocation.RightHalf;
			tableShapeLine3.LineSteppingXInStitches = 0;
			tableShapeLine3.LineSteppingYInStitches = 171;
			tableShapeLine3.LineSizeXInStitches = 0;
			tableShapeLine3.LineSizeYInStitches = 3;
			tableShapeLine3.LineSizeXInCm = 0;
			tableShapeLine3.LineSizeYInCm = 1.0;
			tableShapeLine3.SteppingFactorHandKnitting = 0;
			tableShapeLine3.IsDynamicLineFunction = true;
			tableShapeLine3.GradingPointKey = Key16.Parse("11306");
			tableShapeLine3.Key = Key16.Parse("30600");
			tableShapeLine3.ItemColor = new DataColor("#ff408080");
			tableShapeLine3.FadeOut.Width = 0;
			tableShapeLine3.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
			tableShapeLine3.StitchLengthBorderWidthFront = 0;
			tableShapeLine3.StitchLengthBorderWidthRear = 0;
			tableShapeLine3.StitchLengthBorderKeyFront = Key16.Empty;
			tableShapeLine3.StitchLengthBorderKeyRear = Key16.Empty;
			tableShapeLineRef3.AddOrSet(tableShapeLine3);
			// --row
			tableShapeLine3 = tableShapeLineRef3.CreateItem();
			tableShapeLine3.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			// 30700 and 30800 match except for RightHalf, colour and the link to mark 10001. 31000
			// reuses the same -48 stepping but has a positive 48-stitch / 16.0 cm size and links
			// mark 10002.
			tableShapeLine3.LineSteppingXInStitches = -48;
			tableShapeLine3.LineSteppingYInStitches = 0;
			tableShapeLine3.LineSizeXInStitches = -24;
			tableShapeLine3.LineSizeYInStitches = 0;
			tableShapeLine3.LineSizeXInCm = -8.0;
			tableShapeLine3.LineSizeYInCm = 0;
			tableShapeLine3.SteppingFactorHandKnitting = 0;
			tableShapeLine3.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
			tableShapeLine3.GradingPointKey = Key16.Parse("11307");
			tableShapeLine3.AddShapeMarkKey(Key16.Parse("10001"));
			tableShapeLine3.Key = Key16.Parse("30700");
			tableShapeLine3.ItemColor = new DataColor("#ffc04000");
			tableShapeLine3.FadeOut.Width = 0;
			tableShapeLine3.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
			tableShapeLine3.StitchLengthBorderWidthFront = 0;
			tableShapeLine3.StitchLengthBorderWidthRear = 0;
			tableShapeLine3.StitchLengthBorderKeyFront = Key16.Empty;
			tableShapeLine3.StitchLengthBorderKeyRear = Key16.Empty;
			tableShapeLineRef3.AddOrSet(tableShapeLine3);
			// --row
			tableShapeLine3 = tableShapeLineRef3.CreateItem();
			tableShapeLine3.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			tableShapeLine3.LineLocationForMainLine = LineLocation.RightHalf;
			tableShapeLine3.LineSteppingXInStitches = -48;
			tableShapeLine3.LineSteppingYInStitches = 0;
			tableShapeLine3.LineSizeXInStitches = -24;
			tableShapeLine3.LineSizeYInStitches = 0;
			tableShapeLine3.LineSizeXInCm = -8.0;
			tableShapeLine3.LineSizeYInCm = 0;
			tableShapeLine3.SteppingFactorHandKnitting = 0;
			tableShapeLine3.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
			tableShapeLine3.GradingPointKey = Key16.Parse("11308");
			tableShapeLine3.Key = Key16.Parse("30800");
			tableShapeLine3.ItemColor = new DataColor("#ff8c632b");
			tableShapeLine3.FadeOut.Width = 0;
			tableShapeLine3.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
			tableShapeLine3.StitchLengthBorderWidthFront = 0;
			tableShapeLine3.StitchLengthBorderWidthRear = 0;
			tableShapeLine3.StitchLengthBorderKeyFront = Key16.Empty;
			tableShapeLine3.StitchLengthBorderKeyRear = Key16.Empty;
			tableShapeLineRef3.AddOrSet(tableShapeLine3);
			// --row
			tableShapeLine3 = tableShapeLineRef3.CreateItem();
			tableShapeLine3.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			tableShapeLine3.LineLocationForMainLine = LineLocation.RightHalf;
			tableShapeLine3.LineSteppingXInStitches = -48;
			tableShapeLine3.LineSteppingYInStitches = 0;
			tableShapeLine3.LineSizeXInStitches = 48;
			tableShapeLine3.LineSizeYInStitches = 0;
			tableShapeLine3.LineSizeXInCm = 16.0;
			tableShapeLine3.LineSizeYInCm = 0.0;
			tableShapeLine3.SteppingFactorHandKnitting = 0;
			tableShapeLine3.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
			tableShapeLine3.GradingPointKey = Key16.Parse("11310");
			// Mark 10002 is listed here and its row is written in the mark table below. The two
			// keys must change together.
			tableShapeLine3.AddShapeMarkKey(Key16.Parse("10002"));
			tableShapeLine3.Key = Key16.Parse("31000");
			tableShapeLine3.ItemColor = new DataColor("#ff8c632b");
			tableShapeLine3.FadeOut.Width = 0;
			tableShapeLine3.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
			tableShapeLine3.StitchLengthBorderWidthFront = 0;
			tableShapeLine3.StitchLengthBorderWidthRear = 0;
			tableShapeLine3.StitchLengthBorderKeyFront = Key16.Empty;
			tableShapeLine3.StitchLengthBorderKeyRear = Key16.Empty;
			tableShapeLineRef3.AddOrSet(tableShapeLine3);
			ITableRefShapeMark tableShapeMarkRef = _SingleShape3.TableShapeMark;
			ITableItemRefShapeMark tableShapeMark = null;
			tableShapeMark = tableShapeMarkRef.CreateItem();
			// Mark 1 is placed by point 65474 and uses the same OrthogonalLine origin that this
			// point carries. It has a knitting-element content kind, and no shape line lists it.
			tableShapeMark.GradingPointKey = Key16.Parse("65474");
			tableShapeMark.MarkContentKind = MarkContentKind.KnittingElement;
			tableShapeMark.OriginPointAllSizes = OriginKind.OrthogonalLine;
			tableShapeMark.Key = Key16.Parse("1");
			tableShapeMarkRef.AddOrSet(tableShapeMark);
			// --row
			tableShapeMark = tableShapeMarkRef.CreateItem();
			tableShapeMark.ShapeMarkKind = ShapeMarkKind.LineDependend;
			// Mark 10001 sits at the end position of its line, while 10002 below sits at the
			// start. Apart from that and the key, the two rows are set identically.
			tableShapeMark.PositionAtShapeLine = ShapeMarkLinePos.AtEndPosition;
			tableShapeMark.KnittingElement = UnionKeKeyOrId.Parse("7818be39-6538-4128-8113-5dd8aca12807");
			tableShapeMark.OffsetInUnitAtShapeLine = new Position<double>(0.3, 0);
			tableShapeMark.GradingPointKey = Key16.Parse("0");
			tableShapeMark.OffsetInStitchesAtShapeLine = new Position<int>(1, 0);
			tableShapeMark.Key = Key16.Parse("10001");
			tableShapeMark.Alignment = ShapeSideAnchor.RightTop;
			tableShapeMarkRef.AddOrSet(tableShapeMark);
			// --row
			tableShapeMark = tableShapeMarkRef.CreateItem();
			tableShapeMark.ShapeMarkKind = ShapeMarkKind.LineDependend;
			tableShapeMark.PositionAtShapeLine = ShapeMarkLinePos.AtStartPosition;
			tableShapeMark.KnittingElement = UnionKeKeyOrId.Parse("7818be39-6538-4128-8113-5dd8aca12807");
			tableShapeMark.OffsetInUnitAtShapeLine = new Position<double>(0.3, 0);
			tableShapeMark.GradingPointKey = Key16.Parse("0");
			tableShapeMark.OffsetInStitchesAtShapeLine = new Position<int>(1, 0);
			tableShapeMark.Key = Key16.Parse("10002");
			tableShapeMark.Alignment = ShapeSideAnchor.RightTop;
			tableShapeMarkRef.AddOrSet(tableShapeMark);

			#endregion
		}
    }
}
