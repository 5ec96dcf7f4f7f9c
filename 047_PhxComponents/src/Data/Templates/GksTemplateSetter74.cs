/*
 * Fills one pattern's grading data and shape geometry with fixed values. A single method writes
 * the selected size, one measurement, four formulas, six dimensioning rows, sixteen grading points
 * and one fabric-piece row into the tables under `shapeData.Grading`. It then finds the size with
 * the shared size GUID, or creates it. On that size it extends the existing single shape for
 * fabric piece 52 and builds a new single shape for piece 61, each with its own shape-line and
 * shape-mark rows. Rows in different tables refer to each other only through `Key16` values, so a
 * key changed in one block must be changed in every block that names it.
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
    /// `GuidAttribute` gives this setter a fixed type GUID (`Type.GUID`) rather than a generated
    /// one. The class holds no fields, and its only work is the one call to `SetTemplateData`. Each
    /// call writes the same rows again through `AddOrSet` and `CreateNewSingleShape`.
    /// </summary>
    [Guid("82032A1C-AB9B-49CE-ADE3-73A4B1EA1235")]
    public sealed class GksTemplateSetter74 : IGksTemplateSetter
    {
        /// <summary>
        /// Changes `shapeData` in place and returns nothing. The order is: grading tables
        /// (measurement, formula, dimensioning, grading point, fabric piece), then the size lookup,
        /// then shape 52, then the new shape 61. The size must be resolved before either single
        /// shape is touched, because both are reached through `size_0`. The method expects
        /// `shapeData.Grading` and `shapeData.ShapeSizes` to be readable. It also expects a single
        /// shape with fabric piece key 52 to already exist if the size is found.
        /// </summary>
        public void SetTemplateData(Phx.Components.Data.PatternData.Shape.IShapeCollection shapeData)
        {
			// The same size GUID appears here, in every `ShapeSizeId` below and in the size lookup
			// at the end. All of these must match, or the size-specific rows would point at a size
			// other than the one selected and built.
			shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

			// The measurement table gets one row, key 5700. Formula 18200 reads it as `[M5700]`,
			// and dimensioning row 5752 names it as its `MeasurementKey`.
			Phx.Components.Data.PatternData.Tables.ITableRefMeasurement table_0 = shapeData.Grading.TableMeasurement;
			Phx.Components.Data.PatternData.Tables.ITableItemRefMeasurement item_0 = table_0.CreateItem();
			item_0.IsPrintOut = true;
			item_0.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
			// Every row in this method sets the same `ShapeTypeControlId` GUID and assigns its
			// `Key` before calling `AddOrSet`.
			item_0.Key = Key16.Parse("5700");
			item_0.Description = "gid:{27c87e65-03f1-45f2-a909-0c2ca49123a0}";
			// Each size-specific row is created from its parent item, given the size GUID and a
			// value, and then added back to the same item. Here the value is 12 for the one shape
			// size.
			Phx.Components.Data.PatternData.Tables.ISizeSpecificMeasurementOrFormulaData sizeData_0 = item_0.CreateSizeSpecificMeasurementOrFormulaData();
			sizeData_0.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			sizeData_0.LengthInCm = 12;
			item_0.AddSizeSpecificMeasurementOrFormulaData(sizeData_0);
			table_0.AddOrSet(item_0);

			// Four formula rows are added. Row 16500 is added first, yet its expression names
			// 18200, 18300 and 19000, which are added after it. Insertion order therefore does not
			// follow the order in which formulas depend on each other; they reference each other
			// only by key.
			Phx.Components.Data.PatternData.Tables.ITableRefFormula table_1 = shapeData.Grading.TableFormula;
			Phx.Components.Data.PatternData.Tables.ITableItemRefFormula item_1 = table_1.CreateItem();
			// Worked example: if 18200, 18300 and 19000 evaluate to 10, 20 and 30, then 16500 =
			// 10*2 + 20*2 + 30*2 = 120. Dimensioning row 16561 uses this formula through its
			// `FormulaKey`.
			item_1.FormulaExpression = "[F18200]*2+[F18300]*2+[F19000]*2";
			// The reference array lists each bracketed key of the expression once, in the order it
			// appears. The flag is false for `[F…]` terms and true for `[M…]` terms, as the rows
			// at 46 and 70 show. Editing the expression without editing this array leaves the two
			// out of step.
			item_1.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[] { new UsedMeasurementOrFormulaReference(false, new Key16((UInt16)18200)), new UsedMeasurementOrFormulaReference(false, new Key16((UInt16)18300)), new UsedMeasurementOrFormulaReference(false, new Key16((UInt16)19000)) };
			item_1.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
			item_1.Key = Key16.Parse("16500");
			item_1.Description = "gid:{23b25722-92bb-448f-9078-2a7b43669c98}";
			Phx.Components.Data.PatternData.Tables.ISizeSpecificMeasurementOrFormulaData sizeData_1 = item_1.CreateSizeSpecificMeasurementOrFormulaData();
			sizeData_1.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			// All four formula rows store -1 as their size-specific length, while the one
			// measurement row stores 12.
			sizeData_1.LengthInCm = -1;
			item_1.AddSizeSpecificMeasurementOrFormulaData(sizeData_1);
			table_1.AddOrSet(item_1);

			item_1 = table_1.CreateItem();
			// This computes sqrt((M5700 − F16300)² + (F16100 / 2)²) plus the `[P0.3]` term. Worked
			// example: with M5700 = 12, F16300 = 4 and F16100 = 12, the root is sqrt(8² + 6²) =
			// sqrt(100) = 10, before `[P0.3]` is added. Formulas 16300 and 16100 are referenced
			// but not created in this method.
			item_1.FormulaExpression = "Sqrt(Pow([M5700]-[F16300],2)+Pow([F16100]/2,2))+[P0.3]";
			// The first entry is flagged true because 5700 appears as `[M5700]`. The other two,
			// `[F16300]` and `[F16100]`, are flagged false.
			item_1.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[] { new UsedMeasurementOrFormulaReference(true, new Key16((UInt16)5700)), new UsedMeasurementOrFormulaReference(false, new Key16((UInt16)16300)), new UsedMeasurementOrFormulaReference(false, new Key16((UInt16)16100)) };
			item_1.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
			item_1.Key = Key16.Parse("18200");
			item_1.Description = "gid:{b319a93d-f588-4c7e-932c-182abff9b6cf}";
			Phx.Components.Data.PatternData.Tables.ISizeSpecificMeasurementOrFormulaData sizeData_2 = item_1.CreateSizeSpecificMeasurementOrFormulaData();
			sizeData_2.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			sizeData_2.LengthInCm = -1;
			item_1.AddSizeSpecificMeasurementOrFormulaData(sizeData_2);
			table_1.AddOrSet(item_1);

			item_1 = table_1.CreateItem();
			// Half of formula 16200 plus the `[P0.1]` term. For example, if F16200 = 40, the first
			// part is 20. Only 16200 is listed in the reference array, because the `[P…]` term is
			// not a measurement or formula key.
			item_1.FormulaExpression = "[F16200]/2+[P0.1]";
			item_1.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[] { new UsedMeasurementOrFormulaReference(false, new Key16((UInt16)16200)) };
			item_1.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
			item_1.Key = Key16.Parse("18300");
			item_1.Description = "gid:{0c75f80a-b397-4da8-998d-f74b41b9a9c0}";
			Phx.Components.Data.PatternData.Tables.ISizeSpecificMeasurementOrFormulaData sizeData_3 = item_1.CreateSizeSpecificMeasurementOrFormulaData();
			sizeData_3.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			sizeData_3.LengthInCm = -1;
			item_1.AddSizeSpecificMeasurementOrFormulaData(sizeData_3);
			table_1.AddOrSet(item_1);

			item_1 = table_1.CreateItem();
			// This computes sqrt(M7200² + (F15800 − F15700)²). Worked example: M7200 = 6 with
			// F15800 − F15700 = 8 gives sqrt(36 + 64) = 10. Measurement 7200 is read here but not
			// created in this method.
			item_1.FormulaExpression = "Sqrt(Pow([M7200],2)+Pow([F15800]-[F15700],2))";
			// 7200 is flagged true to match its `[M7200]` tag; 15800 and 15700 are flagged false
			// as `[F…]` terms.
			item_1.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[] { new UsedMeasurementOrFormulaReference(true, new Key16((UInt16)7200)), new UsedMeasurementOrFormulaReference(false, new Key16((UInt16)15800)), new UsedMeasurementOrFormulaReference(false, new Key16((UInt16)15700)) };
			item_1.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
			item_1.Key = Key16.Parse("19000");
			item_1.Description = "gid:{a42a7ee6-53e4-43c7-b448-909090552b11}";
			Phx.Components.Data.PatternData.Tables.ISizeSpecificMeasurementOrFormulaData sizeData_4 = item_1.CreateSizeSpecificMeasurementOrFormulaData();
			sizeData_4.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			sizeData_4.LengthInCm = -1;
			item_1.AddSizeSpecificMeasurementOrFormulaData(sizeData_4);
			table_1.AddOrSet(item_1);

			// Six dimensioning rows are added. In each one, `Key` equals the measurement or
			// formula key plus the fabric piece key. For example: 5700 + 52 = 5752, 7600 + 54 =
			// 7654, 16100 + 52 = 16152 and 16500 + 61 = 16561. New rows that keep this pattern
			// stay distinct per piece.
			Phx.Components.Data.PatternData.Tables.ITableRefDimensioning table_2 = shapeData.Grading.TableDimensioning;
			Phx.Components.Data.PatternData.Tables.ITableItemRefDimensioning item_2 = table_2.CreateItem();
			item_2.FabricPieceKey = Key16.Parse("52");
			item_2.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
			item_2.Key = Key16.Parse("5752");
			item_2.MeasurementKey = Key16.Parse("5700");
			// Each dimensioning row receives one size-specific entry for the shared size. Only row
			// 16152 fills in correction values on that entry.
			Phx.Components.Data.PatternData.Tables.ISizeSpecificDimensioningData sizeData_5 = item_2.CreateSizeSpecificDimensioningData();
			sizeData_5.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			item_2.AddSizeSpecificDimensioningData(sizeData_5);
			// Concrete data names a start and end grading point with a factor and an offset. All
			// ten concrete entries in this method use factor 1. The end point 2362 is defined in
			// the grading point table as the mirror partner of 2361.
			Phx.Components.Data.PatternData.Tables.IConcreteDimensioningData concreteData_0 = item_2.CreateConcreteDimensioningData();
			concreteData_0.StartGradingPointKey = Key16.Parse("2002");
			concreteData_0.EndGradingPointKey = Key16.Parse("2362");
			concreteData_0.Factor = 1;
			concreteData_0.Offset = 10;
			item_2.AddConcreteDimensioningData(concreteData_0);
			table_2.AddOrSet(item_2);

			// Row 7654 belongs to fabric piece 54 and carries two concrete segments. Both start at
			// 4304 and use offset 5; they differ only in their end points.
			item_2 = table_2.CreateItem();
			item_2.FabricPieceKey = Key16.Parse("54");
			item_2.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
			item_2.Key = Key16.Parse("7654");
			item_2.MeasurementKey = Key16.Parse("7600");
			Phx.Components.Data.PatternData.Tables.ISizeSpecificDimensioningData sizeData_6 = item_2.CreateSizeSpecificDimensioningData();
			sizeData_6.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			item_2.AddSizeSpecificDimensioningData(sizeData_6);
			Phx.Components.Data.PatternData.Tables.IConcreteDimensioningData concreteData_1 = item_2.CreateConcreteDimensioningData();
			concreteData_1.StartGradingPointKey = Key16.Parse("4304");
			concreteData_1.EndGradingPointKey = Key16.Parse("4322");
			concreteData_1.Factor = 1;
			concreteData_1.Offset = 5;
			item_2.AddConcreteDimensioningData(concreteData_1);
			Phx.Components.Data.PatternData.Tables.IConcreteDimensioningData concreteData_2 = item_2.CreateConcreteDimensioningData();
			concreteData_2.StartGradingPointKey = Key16.Parse("4304");
			concreteData_2.EndGradingPointKey = Key16.Parse("4342");
			concreteData_2.Factor = 1;
			concreteData_2.Offset = 5;
			item_2.AddConcreteDimensioningData(concreteData_2);
			table_2.AddOrSet(item_2);

			// The two rows marked horizontal, 16152 and 16561, are also the only rows that use a
			// `FormulaKey`. The other four use a `MeasurementKey`.
			item_2 = table_2.CreateItem();
			item_2.IsHorizontal = true;
			item_2.FabricPieceKey = Key16.Parse("52");
			item_2.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
			item_2.Key = Key16.Parse("16152");
			item_2.FormulaKey = Key16.Parse("16100");
			Phx.Components.Data.PatternData.Tables.ISizeSpecificDimensioningData sizeData_7 = item_2.CreateSizeSpecificDimensioningData();
			sizeData_7.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			// This is the only size-specific dimensioning entry with corrections: 0.5 cm and 3
			// stitches.
			sizeData_7.CorrectionInCm = 0.5;
			sizeData_7.CorrectionInStitches = 3;
			item_2.AddSizeSpecificDimensioningData(sizeData_7);
			Phx.Components.Data.PatternData.Tables.IConcreteDimensioningData concreteData_3 = item_2.CreateConcreteDimensioningData();
			concreteData_3.StartGradingPointKey = Key16.Parse("2343");
			concreteData_3.EndGradingPointKey = Key16.Parse("2344");
			concreteData_3.Factor = 1;
			concreteData_3.Offset = 12;
			item_2.AddConcreteDimensioningData(concreteData_3);
			table_2.AddOrSet(item_2);

			item_2 = table_2.CreateItem();
			item_2.FabricPieceKey = Key16.Parse("61");
			item_2.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
			item_2.Key = Key16.Parse("7661");
			item_2.MeasurementKey = Key16.Parse("7600");
			Phx.Components.Data.PatternData.Tables.ISizeSpecificDimensioningData sizeData_8 = item_2.CreateSizeSpecificDimensioningData();
			sizeData_8.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			item_2.AddSizeSpecificDimensioningData(sizeData_8);
			Phx.Components.Data.PatternData.Tables.IConcreteDimensioningData concreteData_4 = item_2.CreateConcreteDimensioningData();
			concreteData_4.StartGradingPointKey = Key16.Parse("11304");
			concreteData_4.EndGradingPointKey = Key16.Parse("11306");
			concreteData_4.Factor = 1;
			concreteData_4.Offset = 5;
			item_2.AddConcreteDimensioningData(concreteData_4);
			table_2.AddOrSet(item_2);

			// Row 16561 measures formula 16500 over three consecutive point pairs: 11301–11302,
			// 11303–11304 and 11305–11306. Each pair is a mirror pair in the grading point table.
			// The offsets are −4, 6 and 10.
			item_2 = table_2.CreateItem();
			item_2.IsHorizontal = true;
			item_2.FabricPieceKey = Key16.Parse("61");
			item_2.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
			item_2.Key = Key16.Parse("16561");
			item_2.FormulaKey = Key16.Parse("16500");
			Phx.Components.Data.PatternData.Tables.ISizeSpecificDimensioningData sizeData_9 = item_2.CreateSizeSpecificDimensioningData();
			sizeData_9.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			item_2.AddSizeSpecificDimensioningData(sizeData_9);
			Phx.Components.Data.PatternData.Tables.IConcreteDimensioningData concreteData_5 = item_2.CreateConcreteDimensioningData();
			concreteData_5.StartGradingPointKey = Key16.Parse("11301");
			concreteData_5.EndGradingPointKey = Key16.Parse("11302");
			concreteData_5.Factor = 1;
			concreteData_5.Offset = -4;
			item_2.AddConcreteDimensioningData(concreteData_5);
			Phx.Components.Data.PatternData.Tables.IConcreteDimensioningData concreteData_6 = item_2.CreateConcreteDimensioningData();
			concreteData_6.StartGradingPointKey = Key16.Parse("11303");
			concreteData_6.EndGradingPointKey = Key16.Parse("11304");
			concreteData_6.Factor = 1;
			concreteData_6.Offset = 6;
			item_2.AddConcreteDimensioningData(concreteData_6);
			Phx.Components.Data.PatternData.Tables.IConcreteDimensioningData concreteData_7 = item_2.CreateConcreteDimensioningData();
			concreteData_7.StartGradingPointKey = Key16.Parse("11305");
			concreteData_7.EndGradingPointKey = Key16.Parse("11306");
			concreteData_7.Factor = 1;
			concreteData_7.Offset = 10;
			item_2.AddConcreteDimensioningData(concreteData_7);
			table_2.AddOrSet(item_2);

			item_2 = table_2.CreateItem();
			item_2.FabricPieceKey = Key16.Parse("61");
			item_2.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
			item_2.Key = Key16.Parse("6261");
			item_2.MeasurementKey = Key16.Parse("6200");
			Phx.Components.Data.PatternData.Tables.ISizeSpecificDimensioningData sizeData_10 = item_2.CreateSizeSpecificDimensioningData();
			sizeData_10.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			item_2.AddSizeSpecificDimensioningData(sizeData_10);
			Phx.Components.Data.PatternData.Tables.IConcreteDimensioningData concreteData_8 = item_2.CreateConcreteDimensioningData();
			concreteData_8.StartGradingPointKey = Key16.Parse("11301");
			concreteData_8.EndGradingPointKey = Key16.Parse("11305");
			concreteData_8.Factor = 1;
			concreteData_8.Offset = -4;
			item_2.AddConcreteDimensioningData(concreteData_8);
			Phx.Components.Data.PatternData.Tables.IConcreteDimensioningData concreteData_9 = item_2.CreateConcreteDimensioningData();
			concreteData_9.StartGradingPointKey = Key16.Parse("11301");
			concreteData_9.EndGradingPointKey = Key16.Parse("11307");
			concreteData_9.Factor = 1;
			concreteData_9.Offset = -4;
			item_2.AddConcreteDimensioningData(concreteData_9);
			Phx.Components.Data.PatternData.Tables.IConcreteDimensioningData concreteData_10 = item_2.CreateConcreteDimensioningData();
			concreteData_10.StartGradingPointKey = Key16.Parse("11301");
			concreteData_10.EndGradingPointKey = Key16.Parse("11308");
			concreteData_10.Factor = 1;
			concreteData_10.Offset = -4;
			item_2.AddConcreteDimensioningData(concreteData_10);
			Phx.Components.Data.PatternData.Tables.IConcreteDimensioningData concreteData_11 = item_2.CreateConcreteDimensioningData();
			concreteData_11.StartGradingPointKey = Key16.Parse("11301");
			concreteData_11.EndGradingPointKey = Key16.Parse("11309");
			concreteData_11.Factor = 1;
			concreteData_11.Offset = -4;
			item_2.AddConcreteDimensioningData(concreteData_11);
			Phx.Components.Data.PatternData.Tables.IConcreteDimensioningData concreteData_12 = item_2.CreateConcreteDimensioningData();
			concreteData_12.StartGradingPointKey = Key16.Parse("11301");
			concreteData_12.EndGradingPointKey = Key16.Parse("11310");
			concreteData_12.Factor = 1;
			concreteData_12.Offset = -4;
			item_2.AddConcreteDimensioningData(concreteData_12);
			table_2.AddOrSet(item_2);

			// Grading points are mostly mirror pairs on the vertical axis, each naming the other:
			// 2361/2362, 11301/11302, 11303/11304 and 11305/11306. Changing one key of a pair
			// means changing its partner's mirror reference too.
			Phx.Components.Data.PatternData.Tables.ITableRefGradingPoint table_3 = shapeData.Grading.TableGradingPoint;
			Phx.Components.Data.PatternData.Tables.ITableItemRefGradingPoint item_3 = table_3.CreateItem();
			item_3.FabricPieceKey = Key16.Parse("52");
			// A dependency is created from its item, configured, and only then attached with
			// `AddDependency`. `Orientation` and the mirrored key are set before it is attached.
			Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef depData_0 = item_3.CreateDependency(GradingPointDependendyKind.Mirror);
			depData_0.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
			depData_0.KindMirrorGradingPointMirrored = Key16.Parse("2362");
			item_3.AddDependency(depData_0);
			item_3.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
			item_3.Key = Key16.Parse("2361");
			table_3.AddOrSet(item_3);

			item_3 = table_3.CreateItem();
			item_3.FabricPieceKey = Key16.Parse("52");
			Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef depData_1 = item_3.CreateDependency(GradingPointDependendyKind.Mirror);
			depData_1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
			depData_1.KindMirrorGradingPointMirrored = Key16.Parse("2361");
			item_3.AddDependency(depData_1);
			item_3.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
			item_3.Key = Key16.Parse("2362");
			table_3.AddOrSet(item_3);

			// Point 65474 is a static origin with a position dependency on 11301. Point 11301, in
			// turn, has a position dependency on 65474. Shape mark 1 on piece 61 is anchored to
			// 65474.
			item_3 = table_3.CreateItem();
			item_3.FabricPieceKey = Key16.Parse("61");
			item_3.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
			item_3.OriginKind = OriginKind.StaticOrigin;
			Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef depData_2 = item_3.CreateDependency(GradingPointDependendyKind.Position);
			depData_2.KindPositionGradingPoint = Key16.Parse("11301");
			item_3.AddDependency(depData_2);
			item_3.Key = Key16.Parse("65474");
			table_3.AddOrSet(item_3);

			item_3 = table_3.CreateItem();
			item_3.FabricPieceKey = Key16.Parse("61");
			Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef depData_3 = item_3.CreateDependency(GradingPointDependendyKind.Mirror);
			depData_3.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
			depData_3.KindMirrorGradingPointMirrored = Key16.Parse("11302");
			item_3.AddDependency(depData_3);
			item_3.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
			Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef depData_4 = item_3.CreateDependency(GradingPointDependendyKind.Position);
			depData_4.KindPositionGradingPoint = Key16.Parse("65474");
			item_3.AddDependency(depData_4);
			item_3.Key = Key16.Parse("11301");
			table_3.AddOrSet(item_3);

			item_3 = table_3.CreateItem();
			item_3.FabricPieceKey = Key16.Parse("61");
			Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef depData_5 = item_3.CreateDependency(GradingPointDependendyKind.Mirror);
			depData_5.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
			depData_5.KindMirrorGradingPointMirrored = Key16.Parse("11304");
			item_3.AddDependency(depData_5);
			item_3.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
			item_3.Key = Key16.Parse("11303");
			table_3.AddOrSet(item_3);

			item_3 = table_3.CreateItem();
			item_3.FabricPieceKey = Key16.Parse("61");
			Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef depData_6 = item_3.CreateDependency(GradingPointDependendyKind.Mirror);
			depData_6.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
			depData_6.KindMirrorGradingPointMirrored = Key16.Parse("11301");
			item_3.AddDependency(depData_6);
			item_3.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
			item_3.Key = Key16.Parse("11302");
			table_3.AddOrSet(item_3);

			item_3 = table_3.CreateItem();
			item_3.FabricPieceKey = Key16.Parse("61");
			Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef depData_7 = item_3.CreateDependency(GradingPointDependendyKind.Mirror);
			depData_7.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
			depData_7.KindMirrorGradingPointMirrored = Key16.Parse("11303");
			item_3.AddDependency(depData_7);
			item_3.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
			item_3.Key = Key16.Parse("11304");
			table_3.AddOrSet(item_3);

			item_3 = table_3.CreateItem();
			item_3.FabricPieceKey = Key16.Parse("61");
			Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef depData_8 = item_3.CreateDependency(GradingPointDependendyKind.Mirror);
			depData_8.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
			depData_8.KindMirrorGradingPointMirrored = Key16.Parse("11306");
			item_3.AddDependency(depData_8);
			item_3.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
			item_3.Key = Key16.Parse("11305");
			table_3.AddOrSet(item_3);

			item_3 = table_3.CreateItem();
			item_3.FabricPieceKey = Key16.Parse("61");
			Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef depData_9 = item_3.CreateDependency(GradingPointDependendyKind.Mirror);
			depData_9.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
			depData_9.KindMirrorGradingPointMirrored = Key16.Parse("11305");
			item_3.AddDependency(depData_9);
			item_3.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
			item_3.Key = Key16.Parse("11306");
			table_3.AddOrSet(item_3);

			item_3 = table_3.CreateItem();
			item_3.FabricPieceKey = Key16.Parse("61");
			item_3.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
			item_3.Key = Key16.Parse("11307");
			table_3.AddOrSet(item_3);

			item_3 = table_3.CreateItem();
			item_3.FabricPieceKey = Key16.Parse("61");
			item_3.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
			item_3.Key = Key16.Parse("11308");
			table_3.AddOrSet(item_3);

			item_3 = table_3.CreateItem();
			item_3.FabricPieceKey = Key16.Parse("61");
			item_3.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
			item_3.Key = Key16.Parse("11309");
			table_3.AddOrSet(item_3);

			item_3 = table_3.CreateItem();
			item_3.FabricPieceKey = Key16.Parse("61");
			item_3.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
			item_3.Key = Key16.Parse("11310");
			table_3.AddOrSet(item_3);

			item_3 = table_3.CreateItem();
			item_3.FabricPieceKey = Key16.Parse("61");
			item_3.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
			item_3.Key = Key16.Parse("11312");
			table_3.AddOrSet(item_3);

			// Only fabric piece 61 gets a row in the fabric piece table. Piece 52 is not added
			// here; its single shape is instead looked up by key further down.
			Phx.Components.Data.PatternData.Tables.ITableRefFabricPiece table_4 = shapeData.Grading.TableFabricPiece;
			Phx.Components.Data.PatternData.Tables.ITableItemRefFabricPiece item_4 = table_4.CreateItem();
			item_4.ShapeKind = SingleShapeKind.Round;
			item_4.PositionAtBody = SingleShapePositionAtBody.Rear;
			item_4.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
			// The vertical reference is 11303, one of the mirrored points of this piece.
			item_4.VerticalReferenceGradingPointKey = Key16.Parse("11303");
			item_4.LinkingRowStitchLengthKey = Key16.Parse("4200");
			item_4.LinkingRowPosition = LinkingRowPositionKind.BelowMarkRow;
			// The two protection-row settings and the fill setting are each parsed from a GUID
			// string into `UnionKeKeyOrId`.
			item_4.ProtectionRowsRef.WithCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("89daf70e-31a5-471b-acd0-0c801bcc22b1");
			item_4.ProtectionRowsRef.WithoutCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("bc9b7399-2988-4d39-b70c-bdb283586409");
			item_4.FillKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("2d8cf4ba-6604-4f39-aeac-216c032b581c");
			item_4.Key = Key16.Parse("61");
			item_4.Name = "gid:{933953e6-e20e-4230-9eb8-803adc0381a0}";
			table_4.AddOrSet(item_4);

			// The size is looked up by the shared GUID. If none matches, a size named "M" is
			// created below, so later calls reuse it instead of adding another.
			IShapeSizeData size_0 = shapeData.ShapeSizes.FirstOrDefault((IShapeSizeData size) => { return size.Id == Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"); });
		    if (size_0 == null)
	        {
				// A newly created size is marked as the base size. Its `Id` is then set to the
				// shared GUID, so both the lookup above and the size-specific rows refer to it.
				size_0 = shapeData.CreateShapeSize("M");
				size_0.IsBase = true;
				size_0.Id = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			}
			// The first single shape with fabric piece key 52 is used. Its `BaseShapeElement` is
			// read straight away, so on a freshly created size this shape has to exist already.
			ISingleShapeData singleShape_0 = size_0.SingleShapes.FirstOrDefault((ISingleShapeData siSh) => { return siSh.FabricPieceKey.Key == 52; });
			IShapeElementData shEl_0 = singleShape_0.BaseShapeElement;
			// This picks the first existing shape-line key that is a multiple of 200. For example,
			// in the list 30100, 30200, 30300, it picks 30200, because 30100 % 200 = 100 and 30200
			// % 200 = 0. If none matches, `anchorKey_0` is the default `Key16`.
			Key16 anchorKey_0 = shEl_0.ShapeLineKeys.FirstOrDefault((Key16 k) => { return k.Key % 200 == 0; });
			// 36100 is inserted relative to the anchor, while 36200 is appended at the end of the
			// key list. The rows added below carry exactly these two keys.
			shEl_0.InsertShapeLineKey(new Key16(36100), anchorKey_0, false);
			shEl_0.AddShapeLineKey(new Key16(36200));
			Phx.Components.Data.PatternData.Tables.ITableRefShapeLine table_5 = singleShape_0.TableShapeLine;
			Phx.Components.Data.PatternData.Tables.ITableItemRefShapeLine item_5 = table_5.CreateItem();
			item_5.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			item_5.LineSteppingXInStitches = 0;
			// Stepping is 38 stitches in Y. The line sizes are −20 × −30 stitches and −5.5 × −7.5
			// cm.
			item_5.LineSteppingYInStitches = 38;
			item_5.LineSizeXInStitches = -20;
			item_5.LineSizeYInStitches = -30;
			item_5.LineSizeXInCm = -5.5;
			item_5.LineSizeYInCm = -7.5;
			item_5.SteppingFactorHandKnitting = 0;
			item_5.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
			item_5.IsDynamicLineFunction = true;
			item_5.GradingPointKey = Key16.Parse("2361");
			// Mark key 10001 is resolved in this shape's mark table, `table_6`. Shape 61 has its
			// own 10001 in `table_8`, so the same key number stands for different marks in the two
			// shapes.
			item_5.AddShapeMarkKey(new Key16(10001));
		    item_5.CurveParameterForMainLine.StepWidthNarrowing = 2;
			item_5.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
			item_5.CurveParameterForMainLine.MinStepHeightAtEnd = 4;
			item_5.Key = Key16.Parse("36100");
			item_5.ItemColor = new DataColor("#ffc04000");
			table_5.AddOrSet(item_5);

			item_5 = table_5.CreateItem();
			item_5.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			item_5.LineLocationForMainLine = LineLocation.RightHalf;
			item_5.LineSteppingXInStitches = 0;
			item_5.LineSteppingYInStitches = 38;
			item_5.LineSizeXInStitches = -20;
			item_5.LineSizeYInStitches = -30;
			item_5.LineSizeXInCm = -5.5;
			item_5.LineSizeYInCm = -7.5;
			item_5.SteppingFactorHandKnitting = 0;
			item_5.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
			item_5.IsDynamicLineFunction = true;
			item_5.GradingPointKey = Key16.Parse("2362");
			item_5.CurveParameterForMainLine.StepWidthNarrowing = 2;
			item_5.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
			item_5.CurveParameterForMainLine.MinStepHeightAtEnd = 4;
			item_5.Key = Key16.Parse("36200");
			item_5.ItemColor = new DataColor("#ff8c632b");
			table_5.AddOrSet(item_5);

			Phx.Components.Data.PatternData.Tables.ITableRefShapeMark table_6 = singleShape_0.TableShapeMark;
			// Mark 10001 on piece 52 is line-dependent and placed at the line's end position. Its
			// offset is (0, −0.3) in units and (−1, 0) in stitches, and its grading point key is
			// 0.
			Phx.Components.Data.PatternData.Tables.ITableItemRefShapeMark item_6 = table_6.CreateItem();
			item_6.ShapeMarkKind = ShapeMarkKind.LineDependend;
			item_6.PositionAtShapeLine = ShapeMarkLinePos.AtEndPosition;
			item_6.KnittingElement = UnionKeKeyOrId.Parse("03007117-C6CD-4C57-8834-7D61592CFD78");
			item_6.OffsetInUnitAtShapeLine = new Position<Double>(0,-0.3);
			item_6.GradingPointKey = Key16.Parse("0");
			item_6.OffsetInStitchesAtShapeLine = new Position<Int32>(-1, 0);
			item_6.Key = Key16.Parse("10001");
			item_6.Alignment = ShapeSideAnchor.LeftTop;
			table_6.AddOrSet(item_6);

		    // A new single shape for piece 61 is added under `size_0`. `CreateBaseShapeElement`
		    // must run before `BaseShapeElement` is read a few lines later.
		    ISingleShapeData singleShape_1 = shapeData.CreateNewSingleShape(size_0);
			singleShape_1.CreateBaseShapeElement();
			singleShape_1.SetDimension(150, 190);
		    singleShape_1.ShapeInputType = ShapeInputType.Grading;
			singleShape_1.FabricPieceKey = Key16.Parse("61");
			IShapeElementData shEl_1 = singleShape_1.BaseShapeElement;
		    shEl_1.GeometryMirrorType = MirrorKind.None;
			// Keys are appended in two runs: the odd hundreds 30100 to 30900 first, then the even
			// hundreds 30200 to 31200. Every row in the even run sets `LineLocationForMainLine` to
			// `RightHalf`, and no row in the odd run does.
			shEl_1.AddShapeLineKey(new Key16(30100));
			shEl_1.AddShapeLineKey(new Key16(30300));
			shEl_1.AddShapeLineKey(new Key16(30500));
			shEl_1.AddShapeLineKey(new Key16(30700));
			shEl_1.AddShapeLineKey(new Key16(30900));
			shEl_1.AddShapeLineKey(new Key16(30200));
			shEl_1.AddShapeLineKey(new Key16(30400));
			shEl_1.AddShapeLineKey(new Key16(30600));
			shEl_1.AddShapeLineKey(new Key16(30800));
			shEl_1.AddShapeLineKey(new Key16(31000));
			shEl_1.AddShapeLineKey(new Key16(31200));
			Phx.Components.Data.PatternData.Tables.ITableRefShapeLine table_7 = singleShape_1.TableShapeLine;
			Phx.Components.Data.PatternData.Tables.ITableItemRefShapeLine item_7 = table_7.CreateItem();
			item_7.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			item_7.LineSteppingXInStitches = 72;
			item_7.LineSteppingYInStitches = 0;
			item_7.LineSizeXInStitches = 72;
			item_7.LineSizeYInStitches = 0;
			item_7.LineSizeXInCm = 23.2;
			item_7.LineSizeYInCm = 0;
			item_7.SteppingFactorHandKnitting = 0;
			item_7.IsDynamicLineFunction = true;
			item_7.GradingPointKey = Key16.Parse("11301");
			item_7.Key = Key16.Parse("30100");
			// The fade-out width, fill element, border widths and border keys are set to the same
			// values on all eleven lines of this shape. A change meant for every line has to be
			// repeated in each block.
			item_7.FadeOut.Width = (ushort)0;
			item_7.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
			item_7.StitchLengthBorderWidthFront = (ushort)0;
			item_7.StitchLengthBorderWidthRear = (ushort)0;
			item_7.StitchLengthBorderKeyFront = Key16.Empty;
			item_7.StitchLengthBorderKeyRear = Key16.Empty;
			table_7.AddOrSet(item_7);

			item_7 = table_7.CreateItem();
			item_7.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			item_7.LineSteppingXInStitches = 0;
			item_7.LineSteppingYInStitches = 6;
			item_7.LineSizeXInStitches = 0;
			item_7.LineSizeYInStitches = 6;
			item_7.LineSizeXInCm = 0;
			item_7.LineSizeYInCm = 2;
			item_7.SteppingFactorHandKnitting = 0;
			item_7.IsDynamicLineFunction = true;
			item_7.GradingPointKey = Key16.Parse("11303");
			item_7.IsStartForMainLine = true;
			item_7.Key = Key16.Parse("30300");
			item_7.FadeOut.Width = (ushort)0;
			item_7.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
			item_7.StitchLengthBorderWidthFront = (ushort)0;
			item_7.StitchLengthBorderWidthRear = (ushort)0;
			item_7.StitchLengthBorderKeyFront = Key16.Empty;
			item_7.StitchLengthBorderKeyRear = Key16.Empty;
			table_7.AddOrSet(item_7);

			item_7 = table_7.CreateItem();
			item_7.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			item_7.LineLocationForMainLine = LineLocation.RightHalf;
			item_7.LineSteppingXInStitches = 72;
			item_7.LineSteppingYInStitches = 0;
			item_7.LineSizeXInStitches = 72;
			item_7.LineSizeYInStitches = 0;
			item_7.LineSizeXInCm = 23.2;
			item_7.LineSizeYInCm = 0;
			item_7.SteppingFactorHandKnitting = 0;
			item_7.IsDynamicLineFunction = true;
			item_7.GradingPointKey = Key16.Parse("11302");
			item_7.Key = Key16.Parse("30200");
			// This and the other `DataColor` values use #AARRGGBB hex strings. Mirrored pairs on
			// piece 61 do not all share one color.
			item_7.ItemColor = new DataColor("#ffffffa4");
			item_7.FadeOut.Width = (ushort)0;
			item_7.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
			item_7.StitchLengthBorderWidthFront = (ushort)0;
			item_7.StitchLengthBorderWidthRear = (ushort)0;
			item_7.StitchLengthBorderKeyFront = Key16.Empty;
			item_7.StitchLengthBorderKeyRear = Key16.Empty;
			table_7.AddOrSet(item_7);

			item_7 = table_7.CreateItem();
			item_7.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			item_7.LineLocationForMainLine = LineLocation.RightHalf;
			item_7.LineSteppingXInStitches = 0;
			item_7.LineSteppingYInStitches = 6;
			item_7.LineSizeXInStitches = 0;
			item_7.LineSizeYInStitches = 6;
			item_7.LineSizeXInCm = 0;
			item_7.LineSizeYInCm = 2;
			item_7.SteppingFactorHandKnitting = 0;
			item_7.IsDynamicLineFunction = true;
			item_7.GradingPointKey = Key16.Parse("11304");
			item_7.IsStartForMainLine = true;
			item_7.Key = Key16.Parse("30400");
			item_7.ItemColor = new DataColor("#ffffffa4");
			item_7.FadeOut.Width = (ushort)0;
			item_7.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
			item_7.StitchLengthBorderWidthFront = (ushort)0;
			item_7.StitchLengthBorderWidthRear = (ushort)0;
			item_7.StitchLengthBorderKeyFront = Key16.Empty;
			item_7.StitchLengthBorderKeyRear = Key16.Empty;
			table_7.AddOrSet(item_7);

			item_7 = table_7.CreateItem();
			item_7.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			item_7.LineSteppingXInStitches = 0;
			item_7.LineSteppingYInStitches = 3;
			item_7.LineSizeXInStitches = 0;
			item_7.LineSizeYInStitches = 3;
			item_7.LineSizeXInCm = 0;
			item_7.LineSizeYInCm = 1;
			item_7.SteppingFactorHandKnitting = 0;
			item_7.IsDynamicLineFunction = true;
			item_7.GradingPointKey = Key16.Parse("11305");
			item_7.Key = Key16.Parse("30500");
			item_7.ItemColor = new DataColor("#ff4040e0");
			item_7.FadeOut.Width = (ushort)0;
			item_7.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
			item_7.StitchLengthBorderWidthFront = (ushort)0;
			item_7.StitchLengthBorderWidthRear = (ushort)0;
			item_7.StitchLengthBorderKeyFront = Key16.Empty;
			item_7.StitchLengthBorderKeyRear = Key16.Empty;
			table_7.AddOrSet(item_7);

			item_7 = table_7.CreateItem();
			item_7.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			item_7.LineLocationForMainLine = LineLocation.RightHalf;
			item_7.LineSteppingXInStitches = 0;
			item_7.LineSteppingYInStitches = 3;
			item_7.LineSizeXInStitches = 0;
			item_7.LineSizeYInStitches = 3;
			item_7.LineSizeXInCm = 0;
			item_7.LineSizeYInCm = 1;
			item_7.SteppingFactorHandKnitting = 0;
			item_7.IsDynamicLineFunction = true;
			item_7.GradingPointKey = Key16.Parse("11306");
			item_7.Key = Key16.Parse("30600");
			item_7.ItemColor = new DataColor("#ff408080");
			item_7.FadeOut.Width = (ushort)0;
			item_7.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
			item_7.StitchLengthBorderWidthFront = (ushort)0;
			item_7.StitchLengthBorderWidthRear = (ushort)0;
			item_7.StitchLengthBorderKeyFront = Key16.Empty;
			item_7.StitchLengthBorderKeyRear = Key16.Empty;
			table_7.AddOrSet(item_7);

			item_7 = table_7.CreateItem();
			item_7.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			item_7.LineSteppingXInStitches = -48;
			item_7.LineSteppingYInStitches = 0;
			item_7.LineSizeXInStitches = -30;
			item_7.LineSizeYInStitches = 0;
			item_7.LineSizeXInCm = -9.3;
			item_7.LineSizeYInCm = 0;
			item_7.SteppingFactorHandKnitting = 0;
			item_7.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
			item_7.GradingPointKey = Key16.Parse("11307");
			// Lines attach marks by key: 30700 to 10001, 30900 to 10002, 31000 to 10003 and 31200
			// to 10004. All four keys are defined in `table_8` below.
			item_7.AddShapeMarkKey(new Key16(10001));
			item_7.Key = Key16.Parse("30700");
			item_7.ItemColor = new DataColor("#ffc04000");
			item_7.FadeOut.Width = (ushort)0;
			item_7.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
			item_7.StitchLengthBorderWidthFront = (ushort)0;
			item_7.StitchLengthBorderWidthRear = (ushort)0;
			item_7.StitchLengthBorderKeyFront = Key16.Empty;
			item_7.StitchLengthBorderKeyRear = Key16.Empty;
			table_7.AddOrSet(item_7);

			item_7 = table_7.CreateItem();
			item_7.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			item_7.LineLocationForMainLine = LineLocation.RightHalf;
			item_7.LineSteppingXInStitches = -48;
			item_7.LineSteppingYInStitches = 0;
			item_7.LineSizeXInStitches = -30;
			item_7.LineSizeYInStitches = 0;
			item_7.LineSizeXInCm = -3.5;
			item_7.LineSizeYInCm = 0;
			item_7.SteppingFactorHandKnitting = 0;
			item_7.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
			item_7.GradingPointKey = Key16.Parse("11308");
			item_7.Key = Key16.Parse("30800");
			item_7.ItemColor = new DataColor("#ff8c632b");
			item_7.FadeOut.Width = (ushort)0;
			item_7.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
			item_7.StitchLengthBorderWidthFront = (ushort)0;
			item_7.StitchLengthBorderWidthRear = (ushort)0;
			item_7.StitchLengthBorderKeyFront = Key16.Empty;
			item_7.StitchLengthBorderKeyRear = Key16.Empty;
			table_7.AddOrSet(item_7);

			item_7 = table_7.CreateItem();
			item_7.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			item_7.LineSteppingXInStitches = -48;
			item_7.LineSteppingYInStitches = 0;
			item_7.LineSizeXInStitches = -30;
			item_7.LineSizeYInStitches = 0;
			item_7.LineSizeXInCm = -9.3;
			item_7.LineSizeYInCm = 0;
			item_7.SteppingFactorHandKnitting = 0;
			item_7.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
			item_7.GradingPointKey = Key16.Parse("11309");
			item_7.AddShapeMarkKey(new Key16(10002));
			item_7.Key = Key16.Parse("30900");
			item_7.ItemColor = new DataColor("#ffc04000");
			item_7.FadeOut.Width = (ushort)0;
			item_7.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
			item_7.StitchLengthBorderWidthFront = (ushort)0;
			item_7.StitchLengthBorderWidthRear = (ushort)0;
			item_7.StitchLengthBorderKeyFront = Key16.Empty;
			item_7.StitchLengthBorderKeyRear = Key16.Empty;
			table_7.AddOrSet(item_7);

			item_7 = table_7.CreateItem();
			item_7.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			item_7.LineLocationForMainLine = LineLocation.RightHalf;
			item_7.LineSteppingXInStitches = -48;
			item_7.LineSteppingYInStitches = 0;
			item_7.LineSizeXInStitches = -30;
			item_7.LineSizeYInStitches = 0;
			item_7.LineSizeXInCm = -3.5;
			item_7.LineSizeYInCm = 0;
			item_7.SteppingFactorHandKnitting = 0;
			item_7.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
			item_7.GradingPointKey = Key16.Parse("11310");
			item_7.AddShapeMarkKey(new Key16(10003));
			item_7.Key = Key16.Parse("31000");
			item_7.ItemColor = new DataColor("#ff8c632b");
			item_7.FadeOut.Width = (ushort)0;
			item_7.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
			item_7.StitchLengthBorderWidthFront = (ushort)0;
			item_7.StitchLengthBorderWidthRear = (ushort)0;
			item_7.StitchLengthBorderKeyFront = Key16.Empty;
			item_7.StitchLengthBorderKeyRear = Key16.Empty;
			table_7.AddOrSet(item_7);

			item_7 = table_7.CreateItem();
			item_7.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			item_7.LineLocationForMainLine = LineLocation.RightHalf;
			item_7.LineSteppingXInStitches = -48;
			item_7.LineSteppingYInStitches = 0;
			item_7.LineSizeXInStitches = -30;
			item_7.LineSizeYInStitches = 0;
			item_7.LineSizeXInCm = -20.9;
			item_7.LineSizeYInCm = 0;
			item_7.SteppingFactorHandKnitting = 0;
			item_7.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
			item_7.GradingPointKey = Key16.Parse("11312");
			item_7.AddShapeMarkKey(new Key16(10004));
			item_7.Key = Key16.Parse("31200");
			item_7.ItemColor = new DataColor("#ff8c632b");
			item_7.FadeOut.Width = (ushort)0;
			item_7.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
			item_7.StitchLengthBorderWidthFront = (ushort)0;
			item_7.StitchLengthBorderWidthRear = (ushort)0;
			item_7.StitchLengthBorderKeyFront = Key16.Empty;
			item_7.StitchLengthBorderKeyRear = Key16.Empty;
			table_7.AddOrSet(item_7);

			// Shape 61's mark table holds five rows. Row 1 is pinned to static point 65474. The
			// other four are line-dependent marks matching the keys attached to shape lines above.
			Phx.Components.Data.PatternData.Tables.ITableRefShapeMark table_8 = singleShape_1.TableShapeMark;
			Phx.Components.Data.PatternData.Tables.ITableItemRefShapeMark item_8 = table_8.CreateItem();
			// Mark 1 shows a knitting element at point 65474, with a static origin for all sizes.
			// The point it is anchored to is itself a static origin.
			item_8.GradingPointKey = Key16.Parse("65474");
			item_8.MarkContentKind = MarkContentKind.KnittingElement;
			item_8.OriginPointAllSizes = OriginKind.StaticOrigin;
			item_8.Key = Key16.Parse("1");
			table_8.AddOrSet( item_8);

			// Marks 10001 and 10002 sit at the end position of their lines. Marks 10003 and 10004
			// sit at the start position. All four use offset (0.3, 0) in units and (1, 0) in
			// stitches.
			item_8 = table_8.CreateItem();
			item_8.ShapeMarkKind = ShapeMarkKind.LineDependend;
			item_8.PositionAtShapeLine = ShapeMarkLinePos.AtEndPosition;
			item_8.KnittingElement = UnionKeKeyOrId.Parse("7818be39-6538-4128-8113-5dd8aca12807");
			item_8.OffsetInUnitAtShapeLine = new Position<Double>(0.3,0);
			item_8.GradingPointKey = Key16.Parse("0");
			item_8.OffsetInStitchesAtShapeLine = new Position<Int32>(1,0);
			item_8.Key = Key16.Parse("10001");
			item_8.Alignment = ShapeSideAnchor.LeftTop;
			table_8.AddOrSet(item_8);

			item_8 = table_8.CreateItem();
			item_8.ShapeMarkKind = ShapeMarkKind.LineDependend;
			item_8.PositionAtShapeLine = ShapeMarkLinePos.AtEndPosition;
			item_8.KnittingElement = UnionKeKeyOrId.Parse("7818be39-6538-4128-8113-5dd8aca12807");
			item_8.OffsetInUnitAtShapeLine = new Position<Double>(0.3,0);
			item_8.GradingPointKey = Key16.Parse("0");
			item_8.OffsetInStitchesAtShapeLine = new Position<Int32>(1,0);
			item_8.Key = Key16.Parse("10002");
			item_8.Alignment = ShapeSideAnchor.LeftTop;
			table_8.AddOrSet(item_8);

			// Except for the start position, this mark matches 10001 and 10002: same knitting
			// element, offsets and `LeftTop` alignment.
			item_8 = table_8.CreateItem();
			item_8.ShapeMarkKind = ShapeMarkKind.LineDependend;
			item_8.PositionAtShapeLine = ShapeMarkLinePos.AtStartPosition;
			item_8.KnittingElement = UnionKeKeyOrId.Parse("7818be39-6538-4128-8113-5dd8aca12807");
			item_8.OffsetInUnitAtShapeLine = new Position<Double>(0.3,0);
			item_8.GradingPointKey = Key16.Parse("0");
			item_8.OffsetInStitchesAtShapeLine = new Position<Int32>(1,0);
			item_8.Key = Key16.Parse("10003");
			item_8.Alignment = ShapeSideAnchor.LeftTop;
			table_8.AddOrSet(item_8);

			item_8 = table_8.CreateItem();
			item_8.ShapeMarkKind = ShapeMarkKind.LineDependend;
			item_8.PositionAtShapeLine = ShapeMarkLinePos.AtStartPosition;
			item_8.KnittingElement = UnionKeKeyOrId.Parse("7818be39-6538-4128-8113-5dd8aca12807");
			item_8.OffsetInUnitAtShapeLine = new Position<Double>(0.3,0);
			item_8.GradingPointKey = Key16.Parse("0");
			item_8.OffsetInStitchesAtShapeLine = new Position<Int32>(1,0);
			item_8.Key = Key16.Parse("10004");
			item_8.Alignment = ShapeSideAnchor.LeftTop;
			table_8.AddOrSet(item_8);
		}
	}
}
