/*
 * Fills a shape collection with one fixed template. It selects a base shape size and writes rows
 * into the grading tables for measurements, formulas, dimensioning, grading points and fabric
 * pieces. It then appends three formula keys to the "MeasurementSequence" metadata list and builds
 * shape lines and marks for fabric pieces 52, 63 and 64. Rows refer to each other only by Key16
 * values, so keys must stay consistent across all sections. Piece 52 must already exist in the
 * chosen size, while single shapes for pieces 63 and 64 are created here.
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
    /// GksTemplateSetter77 - sets the grading tables and shape data of this template
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("f2f19b2b-d95d-481f-855f-39f89406355c")]
    public sealed class GksTemplateSetter77 : IGksTemplateSetter
    {
        /// <summary>
        /// Changes shapeData in place and returns nothing. Rows are written with AddOrSet, the
        /// metadata list is appended to, and new single shapes are created unconditionally. A
        /// second call on the same collection therefore works on whatever state the first call left
        /// behind. shapeData and its Grading, MetaData and ShapeSizes members are used without null
        /// checks.
        /// </summary>
        public void SetTemplateData(IShapeCollection shapeData)
        {
            // Selected shape size
            shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

            // The selected size id set just above is the same GUID used by every size-specific
            // entry below and by the later shape-size lookup. Changing the template's size means
            // changing every occurrence together; otherwise those entries would name a size other
            // than the selected one.
            var tableMeasurement = shapeData.Grading.TableMeasurement;

            // Row 5700
            var tableItem5700 = tableMeasurement.CreateItem();
            // Only this measurement row sets IsPrintOut. The formula and dimensioning rows leave
            // that property at whatever CreateItem gives them.
            tableItem5700.IsPrintOut = true;
            // Almost every grading row in this method uses this same control id. Grading points
            // 65483 and 2302 are the only rows given the second id.
            tableItem5700.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            // Formulas read this row through the [M5700] token: both 18200 and 18800 use it.
            // Dimensioning row 5752 also names 5700 as its MeasurementKey, so renaming this key
            // means updating all three places.
            tableItem5700.Key = Key16.Parse("5700");
            // The description is stored as a gid string, unchanged. Each table row in this method
            // carries its own distinct one.
            tableItem5700.Description = "gid:{27c87e65-03f1-45f2-a909-0c2ca49123a0}";

            // The size-specific entry is created from the row and given the size id. It is
            // attached with AddSizeSpecificMeasurementOrFormulaData only after that. The row
            // itself goes to the table last, so AddOrSet receives it with its size data already in
            // place.
            var sizeSpecData5700 = tableItem5700.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecData5700.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // 12.0 cm is the length this measurement holds for the template's only size. With it,
            // the first squared term of formula 18200 becomes Pow(12 - [F16300], 2).
            sizeSpecData5700.LengthInCm = 12.0;
            tableItem5700.AddSizeSpecificMeasurementOrFormulaData(sizeSpecData5700);
            // AddOrSet receives the finished row, including its Key. Every row in this method
            // follows the same order: create, fill, set Key, then add.
            tableMeasurement.AddOrSet(tableItem5700);

            // Formula rows follow. Each FormulaExpression names formula rows as [F key] and
            // measurement rows as [M key]. The UsedMeasurementOrFormula array lists the same keys
            // in expression order, with true for M and false for F. The [P...] tokens carry their
            // number inside the bracket and have no entry in the array. Expression and array are
            // kept in step by hand when a formula is edited.
            var tableFormula = shapeData.Grading.TableFormula;

            // Row 16500
            var tableItem16500 = tableFormula.CreateItem();
            // 16500 doubles and sums three formulas from this section. With assumed values 18200 =
            // 8, 18300 = 5 and 19000 = 10, it gives 8*2 + 5*2 + 10*2 = 46. It is added before
            // those three rows, so rows reach the table in key-listing order, not in dependency
            // order.
            tableItem16500.FormulaExpression = "[F18200]*2+[F18300]*2+[F19000]*2";
            // All three references are false because each token is an [F] key. The order 18200,
            // 18300, 19000 matches the order in the expression.
            tableItem16500.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[] {
            new UsedMeasurementOrFormulaReference(false, new Key16(18200)),
            new UsedMeasurementOrFormulaReference(false, new Key16(18300)),
            new UsedMeasurementOrFormulaReference(false, new Key16(19000))};
            tableItem16500.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            // Key16.Parse takes the key's decimal text, while the reference arrays build keys with
            // new Key16(int). Both forms produce the same key values used across this file.
            tableItem16500.Key = Key16.Parse("16500");
            tableItem16500.Description = "gid:{23b25722-92bb-448f-9078-2a7b43669c98}";

            var sizeSpecData16500 = tableItem16500.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecData16500.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // Every formula row in this section stores -1.0 here for the selected size, in
            // contrast to the 12.0 stored by measurement row 5700.
            sizeSpecData16500.LengthInCm = -1.0;
            tableItem16500.AddSizeSpecificMeasurementOrFormulaData(sizeSpecData16500);
            // Formula rows go to the separate TableFormula fetched above, not to TableMeasurement,
            // even though both use the same size-specific data type.
            tableFormula.AddOrSet(tableItem16500);

            // Row 18200
            var tableItem18200 = tableFormula.CreateItem();
            // 18200 has the form of a hypotenuse: the square root of (M5700 - F16300) squared plus
            // (F16100 / 2) squared, followed by the [P0.3] term. With assumed values F16300 = 4
            // and F16100 = 6: Pow(12 - 4, 2) = 64 and Pow(6 / 2, 2) = 9, so Sqrt(73) ≈ 8.54 before
            // the P term is added.
            tableItem18200.FormulaExpression = "Sqrt(Pow([M5700]-[F16300],2)+Pow([F16100]/2,2))+[P0.3]";
            // Only 5700 is flagged true, because [M5700] is the only measurement token. 16300 and
            // 16100 are formula keys and are flagged false.
            tableItem18200.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[] {
            new UsedMeasurementOrFormulaReference(true, new Key16(5700)),
            new UsedMeasurementOrFormulaReference(false, new Key16(16300)),
            new UsedMeasurementOrFormulaReference(false, new Key16(16100))};
            tableItem18200.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItem18200.Key = Key16.Parse("18200");
            tableItem18200.Description = "gid:{b319a93d-f588-4c7e-932c-182abff9b6cf}";

            var sizeSpecData18200 = tableItem18200.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecData18200.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecData18200.LengthInCm = -1.0;
            tableItem18200.AddSizeSpecificMeasurementOrFormulaData(sizeSpecData18200);
            tableFormula.AddOrSet(tableItem18200);

            // Row 18300
            var tableItem18300 = tableFormula.CreateItem();
            // 18300 halves [F16200] and adds the [P0.1] term. For an assumed 16200 = 10, the
            // division gives 5 before that term. Rows 16500, 18600 and 18700 all read this row.
            tableItem18300.FormulaExpression = "[F16200]/2+[P0.1]";
            tableItem18300.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[] {
            new UsedMeasurementOrFormulaReference(false, new Key16(16200))};
            tableItem18300.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItem18300.Key = Key16.Parse("18300");
            tableItem18300.Description = "gid:{0c75f80a-b397-4da8-998d-f74b41b9a9c0}";

            var sizeSpecData18300 = tableItem18300.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecData18300.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecData18300.LengthInCm = -1.0;
            tableItem18300.AddSizeSpecificMeasurementOrFormulaData(sizeSpecData18300);
            tableFormula.AddOrSet(tableItem18300);

            // Row 19000
            var tableItem19000 = tableFormula.CreateItem();
            // 19000 has the same square-root-of-squares form as 18200, built from [M7200] and the
            // difference [F15800] - [F15700]. Example with assumed values M7200 = 6, F15800 = 20
            // and F15700 = 12: Sqrt(36 + 64) = 10. Rows 16500 and 18800 consume it.
            tableItem19000.FormulaExpression = "Sqrt(Pow([M7200],2)+Pow([F15800]-[F15700],2))";
            // 7200 is the only measurement here, so it is the only entry flagged true. The two
            // formula keys follow in expression order.
            tableItem19000.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[] {
            new UsedMeasurementOrFormulaReference(true, new Key16(7200)),
            new UsedMeasurementOrFormulaReference(false, new Key16(15800)),
            new UsedMeasurementOrFormulaReference(false, new Key16(15700))};
            tableItem19000.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItem19000.Key = Key16.Parse("19000");
            tableItem19000.Description = "gid:{a42a7ee6-53e4-43c7-b448-909090552b11}";

            var sizeSpecData19000 = tableItem19000.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecData19000.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecData19000.LengthInCm = -1.0;
            tableItem19000.AddSizeSpecificMeasurementOrFormulaData(sizeSpecData19000);
            tableFormula.AddOrSet(tableItem19000);

            // Row 18600
            var tableItem18600 = tableFormula.CreateItem();
            // 18600 adds [F18800] and [F18300] once each. 18700 below is identical except that
            // [F18300] is doubled. With assumed values 18800 = 40 and 18300 = 5, they give 45 and
            // 50. Both read 18800, which is added after them.
            tableItem18600.FormulaExpression = "[F18800]+[F18300]";
            tableItem18600.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[] {
            new UsedMeasurementOrFormulaReference(false, new Key16(18800)),
            new UsedMeasurementOrFormulaReference(false, new Key16(18300))};
            tableItem18600.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItem18600.Key = Key16.Parse("18600");
            tableItem18600.Description = "gid:{610c5608-eff7-4efc-83b1-b8cb3d9cb1f3}";

            var sizeSpecData18600 = tableItem18600.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecData18600.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecData18600.LengthInCm = -1.0;
            tableItem18600.AddSizeSpecificMeasurementOrFormulaData(sizeSpecData18600);
            tableFormula.AddOrSet(tableItem18600);

            // Row 18700
            var tableItem18700 = tableFormula.CreateItem();
            // The only difference from 18600 is the factor 2 on [F18300]. Because the reference
            // array lists keys rather than occurrences, it holds the same two entries.
            tableItem18700.FormulaExpression = "[F18800]+[F18300]*2";
            tableItem18700.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[] {
            new UsedMeasurementOrFormulaReference(false, new Key16(18800)),
            new UsedMeasurementOrFormulaReference(false, new Key16(18300))};
            tableItem18700.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItem18700.Key = Key16.Parse("18700");
            tableItem18700.Description = "gid:{bfaec7ef-d592-43c2-a35d-c898c6d83ae6}";

            var sizeSpecData18700 = tableItem18700.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecData18700.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecData18700.LengthInCm = -1.0;
            tableItem18700.AddSizeSpecificMeasurementOrFormulaData(sizeSpecData18700);
            tableFormula.AddOrSet(tableItem18700);

            // Row 18800
            var tableItem18800 = tableFormula.CreateItem();
            // 18800 combines two measurements and two formulas. With assumed values M5200 = 30 and
            // M5700 = 12, and 18200 ≈ 8.54 and 19000 = 10 from the examples above, it yields 30 -
            // 12 + 8.54 + 10 = 36.54. The array holds four entries in expression order: two true,
            // then two false.
            tableItem18800.FormulaExpression = "[M5200]-[M5700]+[F18200]+[F19000]";
            tableItem18800.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[] {
            new UsedMeasurementOrFormulaReference(true, new Key16(5200)),
            new UsedMeasurementOrFormulaReference(true, new Key16(5700)),
            new UsedMeasurementOrFormulaReference(false, new Key16(18200)),
            new UsedMeasurementOrFormulaReference(false, new Key16(19000))};
            tableItem18800.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItem18800.Key = Key16.Parse("18800");
            tableItem18800.Description = "gid:{900336e0-3a77-4f89-b55e-85b2c2e9f3ac}";

            var sizeSpecData18800 = tableItem18800.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecData18800.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecData18800.LengthInCm = -1.0;
            tableItem18800.AddSizeSpecificMeasurementOrFormulaData(sizeSpecData18800);
            tableFormula.AddOrSet(tableItem18800);

            // Dimensioning rows tie a measurement to a fabric piece. Here each row key is the
            // measurement key plus the fabric piece key: 5700 + 52 = 5752, 7600 + 63 = 7663, 7600
            // + 64 = 7664, 6200 + 63 = 6263 and 6200 + 64 = 6264. FabricPieceKey, Key and
            // MeasurementKey are set separately, so all three must be changed together.
            var tableDimensioning = shapeData.Grading.TableDimensioning;

            // Row 5752
            var tableItem5752 = tableDimensioning.CreateItem();
            // Piece 52 is named here and in the grading point table, but it gets no fabric piece
            // row in this method. Its single shape is looked up later instead of created.
            tableItem5752.FabricPieceKey = Key16.Parse("52");
            tableItem5752.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItem5752.Key = Key16.Parse("5752");
            tableItem5752.MeasurementKey = Key16.Parse("5700");

            // The size-specific dimensioning entry carries only the size id. The span itself
            // (start and end grading point, factor and offset) lives on the concrete entries added
            // next.
            var dimeW5752 = tableItem5752.CreateSizeSpecificDimensioningData();
            dimeW5752.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            tableItem5752.AddSizeSpecificDimensioningData(dimeW5752);

            // This span runs from grading point 2002 to 2364 with factor 1.0 and offset 10.0. 2364
            // is defined in the grading point table below with fabric piece 52, which matches this
            // row's FabricPieceKey.
            var dimeS5752W1 = tableItem5752.CreateConcreteDimensioningData();
            dimeS5752W1.StartGradingPointKey = Key16.Parse("2002");
            dimeS5752W1.EndGradingPointKey = Key16.Parse("2364");
            dimeS5752W1.Factor = 1.0;
            dimeS5752W1.Offset = 10.0;
            tableItem5752.AddConcreteDimensioningData(dimeS5752W1);
            tableDimensioning.AddOrSet(tableItem5752);

            // Row 7663
            var tableItem7663 = tableDimensioning.CreateItem();
            tableItem7663.FabricPieceKey = Key16.Parse("63");
            tableItem7663.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItem7663.Key = Key16.Parse("7663");
            // 7663 and 7664 share measurement 7600 and the same factor 1.0 and offset 5.0. They
            // differ only in piece (63 or 64) and in the points they span: 13306 to 13304 and
            // 14306 to 14304. The two pieces are therefore dimensioned the same way through their
            // parallel point sets.
            tableItem7663.MeasurementKey = Key16.Parse("7600");

            var dimeW7663 = tableItem7663.CreateSizeSpecificDimensioningData();
            dimeW7663.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            tableItem7663.AddSizeSpecificDimensioningData(dimeW7663);

            var dimeS7663W1 = tableItem7663.CreateConcreteDimensioningData();
            dimeS7663W1.StartGradingPointKey = Key16.Parse("13306");
            dimeS7663W1.EndGradingPointKey = Key16.Parse("13304");
            dimeS7663W1.Factor = 1.0;
            dimeS7663W1.Offset = 5.0;
            tableItem7663.AddConcreteDimensioningData(dimeS7663W1);
            tableDimensioning.AddOrSet(tableItem7663);

            // Row 7664
            var tableItem7664 = tableDimensioning.CreateItem();
            // 64 is the second of the two fabric pieces that get full rows, single shapes and
            // shape lines here. Its keys mirror piece 63 with 143xx points in place of 133xx.
            tableItem7664.FabricPieceKey = Key16.Parse("64");
            tableItem7664.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItem7664.Key = Key16.Parse("7664");
            tableItem7664.MeasurementKey = Key16.Parse("7600");

            var dimeW7664 = tableItem7664.CreateSizeSpecificDimensioningData();
            dimeW7664.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            tableItem7664.AddSizeSpecificDimensioningData(dimeW7664);

            var dimeS7664W1 = tableItem7664.CreateConcreteDimensioningData();
            dimeS7664W1.StartGradingPointKey = Key16.Parse("14306");
            dimeS7664W1.EndGradingPointKey = Key16.Parse("14304");
            dimeS7664W1.Factor = 1.0;
            dimeS7664W1.Offset = 5.0;
            tableItem7664.AddConcreteDimensioningData(dimeS7664W1);
            tableDimensioning.AddOrSet(tableItem7664);

            // Row 6263
            var tableItem6263 = tableDimensioning.CreateItem();
            tableItem6263.FabricPieceKey = Key16.Parse("63");
            tableItem6263.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItem6263.Key = Key16.Parse("6263");
            tableItem6263.MeasurementKey = Key16.Parse("6200");

            var dimeW6263 = tableItem6263.CreateSizeSpecificDimensioningData();
            dimeW6263.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            tableItem6263.AddSizeSpecificDimensioningData(dimeW6263);

            // Row 6263 holds two concrete entries. Both start at 13301 and end at 13305 and 13307
            // respectively, and each has factor 1.0 and offset -4.0, so measurement 6200 is
            // applied over two spans of piece 63.
            var dimeS6263W1 = tableItem6263.CreateConcreteDimensioningData();
            dimeS6263W1.StartGradingPointKey = Key16.Parse("13301");
            dimeS6263W1.EndGradingPointKey = Key16.Parse("13305");
            dimeS6263W1.Factor = 1.0;
            dimeS6263W1.Offset = -4.0;
            tableItem6263.AddConcreteDimensioningData(dimeS6263W1);

            // The second entry differs from the first only in its end point, 13307 instead of
            // 13305. Each entry is a new object from CreateConcreteDimensioningData.
            var dimeS6263W2 = tableItem6263.CreateConcreteDimensioningData();
            dimeS6263W2.StartGradingPointKey = Key16.Parse("13301");
            dimeS6263W2.EndGradingPointKey = Key16.Parse("13307");
            dimeS6263W2.Factor = 1.0;
            dimeS6263W2.Offset = -4.0;
            tableItem6263.AddConcreteDimensioningData(dimeS6263W2);
            tableDimensioning.AddOrSet(tableItem6263);

            // Row 6264
            var tableItem6264 = tableDimensioning.CreateItem();
            // Row 6264 repeats 6263 on piece 64, with the start point 14301 and end points 14305
            // and 14307 shifted by 1000 from the 133xx keys.
            tableItem6264.FabricPieceKey = Key16.Parse("64");
            tableItem6264.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItem6264.Key = Key16.Parse("6264");
            tableItem6264.MeasurementKey = Key16.Parse("6200");

            var dimeW6264 = tableItem6264.CreateSizeSpecificDimensioningData();
            dimeW6264.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            tableItem6264.AddSizeSpecificDimensioningData(dimeW6264);

            var dimeS6264W1 = tableItem6264.CreateConcreteDimensioningData();
            dimeS6264W1.StartGradingPointKey = Key16.Parse("14301");
            dimeS6264W1.EndGradingPointKey = Key16.Parse("14305");
            dimeS6264W1.Factor = 1.0;
            dimeS6264W1.Offset = -4.0;
            tableItem6264.AddConcreteDimensioningData(dimeS6264W1);

            var dimeS6264W2 = tableItem6264.CreateConcreteDimensioningData();
            dimeS6264W2.StartGradingPointKey = Key16.Parse("14301");
            dimeS6264W2.EndGradingPointKey = Key16.Parse("14307");
            dimeS6264W2.Factor = 1.0;
            dimeS6264W2.Offset = -4.0;
            tableItem6264.AddConcreteDimensioningData(dimeS6264W2);
            tableDimensioning.AddOrSet(tableItem6264);

            // Grading point rows follow. Mirror dependencies come in pairs on the vertical axis,
            // each point naming its partner: 2363/2364, 2361/2362, 13301/13302, 13303/13304,
            // 13305/13306, and the matching 143xx pairs. Editing one side of a pair without the
            // other leaves the two naming different partners.
            var tableGradingPoint = shapeData.Grading.TableGradingPoint;

            // Row 2363
            var tableItem2363 = tableGradingPoint.CreateItem();
            tableItem2363.FabricPieceKey = Key16.Parse("52");

            // A dependency is created from its row, configured, and then attached with
            // AddDependency. A row can hold several dependencies of different kinds, as 2364 shows
            // next.
            var depMirr2363 = tableItem2363.CreateDependency(GradingPointDependendyKind.Mirror);
            depMirr2363.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            depMirr2363.KindMirrorGradingPointMirrored = Key16.Parse("2364");
            tableItem2363.AddDependency(depMirr2363);

            tableItem2363.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItem2363.Key = Key16.Parse("2363");
            tableGradingPoint.AddOrSet(tableItem2363);

            // Row 2364
            var tableItem2364 = tableGradingPoint.CreateItem();
            tableItem2364.FabricPieceKey = Key16.Parse("52");

            var depMirr2364 = tableItem2364.CreateDependency(GradingPointDependendyKind.Mirror);
            depMirr2364.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            depMirr2364.KindMirrorGradingPointMirrored = Key16.Parse("2363");
            tableItem2364.AddDependency(depMirr2364);

            tableItem2364.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            // Besides its mirror, 2364 takes a position dependency on 65483 along the vertical
            // axis. 65483 in turn lists 2364 among its own position dependencies, so the two rows
            // point at each other.
            var depPos2364 = tableItem2364.CreateDependency(GradingPointDependendyKind.Position);
            depPos2364.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            depPos2364.KindPositionGradingPoint = Key16.Parse("65483");
            tableItem2364.AddDependency(depPos2364);
            tableItem2364.Key = Key16.Parse("2364");
            tableGradingPoint.AddOrSet(tableItem2364);

            // Row 65483
            var tableItem65483 = tableGradingPoint.CreateItem();
            tableItem65483.FabricPieceKey = Key16.Parse("52");
            // 65483 uses the second control id and is marked as an origin point for piece 52. It
            // is the only origin point among the 23xx keys.
            tableItem65483.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
            tableItem65483.OriginKind = OriginKind.OriginPoint;

            // The first position dependency, on 2301, sets no Orientation and so keeps whatever
            // CreateDependency gives it. The second, on 2364, is limited to the vertical axis.
            var depPos65483 = tableItem65483.CreateDependency(GradingPointDependendyKind.Position);
            depPos65483.KindPositionGradingPoint = Key16.Parse("2301");
            tableItem65483.AddDependency(depPos65483);

            var depPos65483B = tableItem65483.CreateDependency(GradingPointDependendyKind.Position);
            depPos65483B.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            depPos65483B.KindPositionGradingPoint = Key16.Parse("2364");
            tableItem65483.AddDependency(depPos65483B);
            tableItem65483.Key = Key16.Parse("65483");
            tableGradingPoint.AddOrSet(tableItem65483);

            // Row 2361
            var tableItem2361 = tableGradingPoint.CreateItem();
            tableItem2361.FabricPieceKey = Key16.Parse("52");

            var depMirr2361 = tableItem2361.CreateDependency(GradingPointDependendyKind.Mirror);
            depMirr2361.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            depMirr2361.KindMirrorGradingPointMirrored = Key16.Parse("2362");
            tableItem2361.AddDependency(depMirr2361);

            tableItem2361.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItem2361.Key = Key16.Parse("2361");
            tableGradingPoint.AddOrSet(tableItem2361);

            // Row 2362
            var tableItem2362 = tableGradingPoint.CreateItem();
            tableItem2362.FabricPieceKey = Key16.Parse("52");

            var depMirr2362 = tableItem2362.CreateDependency(GradingPointDependendyKind.Mirror);
            depMirr2362.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            depMirr2362.KindMirrorGradingPointMirrored = Key16.Parse("2361");
            tableItem2362.AddDependency(depMirr2362);

            tableItem2362.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            // 2362 takes a position dependency on 2302 with no orientation. 2302 below takes one
            // on 2362 in return, so this is again a pair of rows naming each other.
            var depPos2362 = tableItem2362.CreateDependency(GradingPointDependendyKind.Position);
            depPos2362.KindPositionGradingPoint = Key16.Parse("2302");
            tableItem2362.AddDependency(depPos2362);
            tableItem2362.Key = Key16.Parse("2362");
            tableGradingPoint.AddOrSet(tableItem2362);

            // Row 2302
            var tableItem2302 = tableGradingPoint.CreateItem();
            tableItem2302.FabricPieceKey = Key16.Parse("52");

            // 2302 mirrors 2301, the same key that 65483 uses as its first position reference.
            // Like 65483, 2302 carries the second control id.
            var depMirr2302 = tableItem2302.CreateDependency(GradingPointDependendyKind.Mirror);
            depMirr2302.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            depMirr2302.KindMirrorGradingPointMirrored = Key16.Parse("2301");
            tableItem2302.AddDependency(depMirr2302);

            tableItem2302.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
            var depPos2302 = tableItem2302.CreateDependency(GradingPointDependendyKind.Position);
            depPos2302.KindPositionGradingPoint = Key16.Parse("2362");
            tableItem2302.AddDependency(depPos2302);
            tableItem2302.Key = Key16.Parse("2302");
            tableGradingPoint.AddOrSet(tableItem2302);

            // Row 65472
            var tableItem65472 = tableGradingPoint.CreateItem();
            tableItem65472.FabricPieceKey = Key16.Parse("63");
            tableItem65472.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            // 65472 is the origin point of piece 63; 65471 plays the same part for piece 64. Each
            // takes a position dependency on the first point of its piece (13301 or 14301), and
            // that point takes one back on the origin. Shape mark 1 of each piece is placed on
            // this origin key.
            tableItem65472.OriginKind = OriginKind.OriginPoint;

            var depPos65472 = tableItem65472.CreateDependency(GradingPointDependendyKind.Position);
            depPos65472.KindPositionGradingPoint = Key16.Parse("13301");
            tableItem65472.AddDependency(depPos65472);
            tableItem65472.Key = Key16.Parse("65472");
            tableGradingPoint.AddOrSet(tableItem65472);

            // Row 13301
            var tableItem13301 = tableGradingPoint.CreateItem();
            tableItem13301.FabricPieceKey = Key16.Parse("63");

            var depMirr13301 = tableItem13301.CreateDependency(GradingPointDependendyKind.Mirror);
            depMirr13301.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            depMirr13301.KindMirrorGradingPointMirrored = Key16.Parse("13302");
            tableItem13301.AddDependency(depMirr13301);

            tableItem13301.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            // The position dependency on origin 65472 has no orientation set. Of the 133xx points,
            // only 13301 has a dependency besides its mirror.
            var depPos13301 = tableItem13301.CreateDependency(GradingPointDependendyKind.Position);
            depPos13301.KindPositionGradingPoint = Key16.Parse("65472");
            tableItem13301.AddDependency(depPos13301);
            tableItem13301.Key = Key16.Parse("13301");
            tableGradingPoint.AddOrSet(tableItem13301);

            // Row 13303
            var tableItem13303 = tableGradingPoint.CreateItem();
            tableItem13303.FabricPieceKey = Key16.Parse("63");

            var depMirr13303 = tableItem13303.CreateDependency(GradingPointDependendyKind.Mirror);
            depMirr13303.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            depMirr13303.KindMirrorGradingPointMirrored = Key16.Parse("13304");
            tableItem13303.AddDependency(depMirr13303);

            tableItem13303.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItem13303.Key = Key16.Parse("13303");
            tableGradingPoint.AddOrSet(tableItem13303);

            // Row 13302
            var tableItem13302 = tableGradingPoint.CreateItem();
            tableItem13302.FabricPieceKey = Key16.Parse("63");

            var depMirr13302 = tableItem13302.CreateDependency(GradingPointDependendyKind.Mirror);
            depMirr13302.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            depMirr13302.KindMirrorGradingPointMirrored = Key16.Parse("13301");
            tableItem13302.AddDependency(depMirr13302);

            tableItem13302.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItem13302.Key = Key16.Parse("13302");
            tableGradingPoint.AddOrSet(tableItem13302);

            // Row 13304
            var tableItem13304 = tableGradingPoint.CreateItem();
            tableItem13304.FabricPieceKey = Key16.Parse("63");

            var depMirr13304 = tableItem13304.CreateDependency(GradingPointDependendyKind.Mirror);
            depMirr13304.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            depMirr13304.KindMirrorGradingPointMirrored = Key16.Parse("13303");
            tableItem13304.AddDependency(depMirr13304);

            tableItem13304.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItem13304.Key = Key16.Parse("13304");
            tableGradingPoint.AddOrSet(tableItem13304);

            // Row 13305
            var tableItem13305 = tableGradingPoint.CreateItem();
            tableItem13305.FabricPieceKey = Key16.Parse("63");

            var depMirr13305 = tableItem13305.CreateDependency(GradingPointDependendyKind.Mirror);
            depMirr13305.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            depMirr13305.KindMirrorGradingPointMirrored = Key16.Parse("13306");
            tableItem13305.AddDependency(depMirr13305);

            tableItem13305.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItem13305.Key = Key16.Parse("13305");
            tableGradingPoint.AddOrSet(tableItem13305);

            // Row 13306
            var tableItem13306 = tableGradingPoint.CreateItem();
            tableItem13306.FabricPieceKey = Key16.Parse("63");

            var depMirr13306 = tableItem13306.CreateDependency(GradingPointDependendyKind.Mirror);
            depMirr13306.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            depMirr13306.KindMirrorGradingPointMirrored = Key16.Parse("13305");
            tableItem13306.AddDependency(depMirr13306);

            tableItem13306.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItem13306.Key = Key16.Parse("13306");
            tableGradingPoint.AddOrSet(tableItem13306);

            // Row 13307
            var tableItem13307 = tableGradingPoint.CreateItem();
            tableItem13307.FabricPieceKey = Key16.Parse("63");
            tableItem13307.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItem13307.Key = Key16.Parse("13307");
            tableGradingPoint.AddOrSet(tableItem13307);

            // Row 13308
            var tableItem13308 = tableGradingPoint.CreateItem();
            tableItem13308.FabricPieceKey = Key16.Parse("63");
            tableItem13308.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItem13308.Key = Key16.Parse("13308");
            tableGradingPoint.AddOrSet(tableItem13308);

            // Row 65471
            var tableItem65471 = tableGradingPoint.CreateItem();
            // The 143xx points and origin 65471 repeat the 133xx layout of piece 63 key for key,
            // shifted by 1000 and with FabricPieceKey 64. Shape groups 63 and 64 differ only in
            // these keys, so the two point sets are kept parallel.
            tableItem65471.FabricPieceKey = Key16.Parse("64");
            tableItem65471.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItem65471.OriginKind = OriginKind.OriginPoint;

            var depPos65471 = tableItem65471.CreateDependency(GradingPointDependendyKind.Position);
            depPos65471.KindPositionGradingPoint = Key16.Parse("14301");
            tableItem65471.AddDependency(depPos65471);
            tableItem65471.Key = Key16.Parse("65471");
            tableGradingPoint.AddOrSet(tableItem65471);

            // Row 14301
            var tableItem14301 = tableGradingPoint.CreateItem();
            tableItem14301.FabricPieceKey = Key16.Parse("64");

            var depMirr14301 = tableItem14301.CreateDependency(GradingPointDependendyKind.Mirror);
            depMirr14301.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            depMirr14301.KindMirrorGradingPointMirrored = Key16.Parse("14302");
            tableItem14301.AddDependency(depMirr14301);

            tableItem14301.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            var depPos14301 = tableItem14301.CreateDependency(GradingPointDependendyKind.Position);
            // As with 13301, this dependency on origin 65471 has no orientation, and 14301 is the
            // first point of the span in dimensioning row 6264.
            depPos14301.KindPositionGradingPoint = Key16.Parse("65471");
            tableItem14301.AddDependency(depPos14301);
            tableItem14301.Key = Key16.Parse("14301");
            tableGradingPoint.AddOrSet(tableItem14301);

            // Row 14303
            var tableItem14303 = tableGradingPoint.CreateItem();
            tableItem14303.FabricPieceKey = Key16.Parse("64");

            var depMirr14303 = tableItem14303.CreateDependency(GradingPointDependendyKind.Mirror);
            depMirr14303.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            depMirr14303.KindMirrorGradingPointMirrored = Key16.Parse("14304");
            tableItem14303.AddDependency(depMirr14303);

            tableItem14303.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItem14303.Key = Key16.Parse("14303");
            tableGradingPoint.AddOrSet(tableItem14303);

            // Row 14302
            var tableItem14302 = tableGradingPoint.CreateItem();
            tableItem14302.FabricPieceKey = Key16.Parse("64");

            var depMirr14302 = tableItem14302.CreateDependency(GradingPointDependendyKind.Mirror);
            depMirr14302.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            depMirr14302.KindMirrorGradingPointMirrored = Key16.Parse("14301");
            tableItem14302.AddDependency(depMirr14302);

            tableItem14302.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItem14302.Key = Key16.Parse("14302");
            tableGradingPoint.AddOrSet(tableItem14302);

            // Row 14304
            var tableItem14304 = tableGradingPoint.CreateItem();
            tableItem14304.FabricPieceKey = Key16.Parse("64");

            var depMirr14304 = tableItem14304.CreateDependency(GradingPointDependendyKind.Mirror);
            depMirr14304.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            depMirr14304.KindMirrorGradingPointMirrored = Key16.Parse("14303");
            tableItem14304.AddDependency(depMirr14304);

            tableItem14304.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItem14304.Key = Key16.Parse("14304");
            tableGradingPoint.AddOrSet(tableItem14304);

            // Row 14305
            var tableItem14305 = tableGradingPoint.CreateItem();
            tableItem14305.FabricPieceKey = Key16.Parse("64");

            var depMirr14305 = tableItem14305.CreateDependency(GradingPointDependendyKind.Mirror);
            depMirr14305.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            depMirr14305.KindMirrorGradingPointMirrored = Key16.Parse("14306");
            tableItem14305.AddDependency(depMirr14305);

            tableItem14305.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItem14305.Key = Key16.Parse("14305");
            tableGradingPoint.AddOrSet(tableItem14305);

            // Row 14306
            var tableItem14306 = tableGradingPoint.CreateItem();
            tableItem14306.FabricPieceKey = Key16.Parse("64");

            var depMirr14306 = tableItem14306.CreateDependency(GradingPointDependendyKind.Mirror);
            depMirr14306.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            depMirr14306.KindMirrorGradingPointMirrored = Key16.Parse("14305");
            tableItem14306.AddDependency(depMirr14306);

            tableItem14306.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItem14306.Key = Key16.Parse("14306");
            tableGradingPoint.AddOrSet(tableItem14306);

            // Row 14307
            var tableItem14307 = tableGradingPoint.CreateItem();
            tableItem14307.FabricPieceKey = Key16.Parse("64");
            tableItem14307.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItem14307.Key = Key16.Parse("14307");
            tableGradingPoint.AddOrSet(tableItem14307);

            // Row 14308
            var tableItem14308 = tableGradingPoint.CreateItem();
            tableItem14308.FabricPieceKey = Key16.Parse("64");
            tableItem14308.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItem14308.Key = Key16.Parse("14308");
            tableGradingPoint.AddOrSet(tableItem14308);

            // Fabric piece rows 63 and 64 are the pieces that dimensioning rows, grading points
            // and the new single shapes reference by FabricPieceKey. Both rows are set up
            // identically except for key, name and vertical reference point.
            var tableFabricPiece = shapeData.Grading.TableFabricPiece;

            // Row 63
            var tableItem63 = tableFabricPiece.CreateItem();
            tableItem63.ShapeKind = SingleShapeKind.ComplexG;
            tableItem63.PositionAtBody = SingleShapePositionAtBody.Left;
            tableItem63.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItem63.VerticalReferenceGradingPointKey = Key16.Parse("13303");
            // Both pieces use stitch length key 4200 for the linking row and leave its position
            // Unspecified.
            tableItem63.LinkingRowStitchLengthKey = Key16.Parse("4200");
            tableItem63.LinkingRowPosition = LinkingRowPositionKind.Unspecified;

            // The two protection-row references and the fill reference are parsed from GUID
            // strings into UnionKeKeyOrId. Pieces 63 and 64 use the same three values.
            tableItem63.ProtectionRowsRef.WithCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("89daf70e-31a5-471b-acd0-0c801bcc22b1");
            tableItem63.ProtectionRowsRef.WithoutCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("bc9b7399-2988-4d39-b70c-bdb283586409");
            tableItem63.FillKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("2d8cf4ba-6604-4f39-aeac-216c032b581c");
            tableItem63.Key = Key16.Parse("63");
            tableItem63.Name = "gid:{94078ef9-2e5d-4a81-817f-3dc1b229b8b5}";
            tableFabricPiece.AddOrSet(tableItem63);

            // Row 64
            var tableItem64 = tableFabricPiece.CreateItem();
            tableItem64.ShapeKind = SingleShapeKind.ComplexG;
            tableItem64.PositionAtBody = SingleShapePositionAtBody.Left;
            tableItem64.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItem64.VerticalReferenceGradingPointKey = Key16.Parse("14303");
            tableItem64.LinkingRowStitchLengthKey = Key16.Parse("4200");
            tableItem64.LinkingRowPosition = LinkingRowPositionKind.Unspecified;

            tableItem64.ProtectionRowsRef.WithCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("89daf70e-31a5-471b-acd0-0c801bcc22b1");
            tableItem64.ProtectionRowsRef.WithoutCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("bc9b7399-2988-4d39-b70c-bdb283586409");
            tableItem64.FillKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("2d8cf4ba-6604-4f39-aeac-216c032b581c");
            tableItem64.Key = Key16.Parse("64");
            tableItem64.Name = "gid:{011e5c86-0a1a-4356-8032-f416a388424a}";
            tableFabricPiece.AddOrSet(tableItem64);

            // Keys 18600-18800 added in MeasurementSequence as MetaData

            var tempMetaDataKeys = shapeData.MetaData.GetCustomMetaData("MeasurementSequence");

            // GetCustomMetaData returns null when no "MeasurementSequence" entry exists. In that
            // case a fresh item with an empty List<Key16> is built, so the append below has a list
            // to work on.
            if (tempMetaDataKeys == null)
            {
                tempMetaDataKeys = new CustomMetaDataItem()
                {
                    Value = new List<Key16>()
                };
            }

            // An existing item's Value must be a List<Key16>: the as cast yields null for any
            // other type, and the next line calls AddRange on the result without a check.
            var tempListKeys = tempMetaDataKeys.Value as List<Key16>;

            // The three keys go to the end of the stored sequence, in the order 18600, 18700,
            // 18800. Earlier entries keep their positions. List.AddRange does not look for keys
            // already present, so a second run on the same collection appends the three again.
            tempListKeys.AddRange(new Key16[] { new Key16(18600), new Key16(18700), new Key16(18800) });

            // The list is wrapped in a new CustomMetaDataItem and stored under the same name. When
            // the entry already existed, the same List instance was extended in place before being
            // handed over again.
            shapeData.MetaData.SetCustomMetaData("MeasurementSequence", new CustomMetaDataItem()
            {
                Value = tempListKeys
            });

            // shape structures
            var shapeSize3X4 = shapeData.ShapeSizes.FirstOrDefault(size => size.Id == Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));
            // The size is found by the template's fixed id. If no size matches, one named "M" is
            // created, marked as base, and given that id, so the single shapes for pieces 63 and
            // 64 always have a size to attach to.
            if (shapeSize3X4 == null)
            {
                shapeSize3X4 = shapeData.CreateShapeSize("M");
                shapeSize3X4.IsBase = true;
                shapeSize3X4.Id = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            }

            // prepare shape fabric piece 'ShapeData3X4-52'
            var shapeData3X4S52 = shapeSize3X4.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 52);

            #region shape group 52
            // The piece-52 single shape was found by FabricPieceKey.Key == 52. FirstOrDefault
            // returns null when the size has none, and BaseShapeElement is read here without a
            // check, so piece 52 must already be in the size.
            var shapeElement52 = shapeData3X4S52.BaseShapeElement;
            // The anchor is the first existing line key that is a multiple of 200; for example,
            // 36200 % 200 = 0 while 36300 % 200 = 100. It is taken before any new key is added. If
            // no key matches, FirstOrDefault yields the default Key16, which is passed to the
            // inserts unchanged.
            var nextShapeLineKey52 = shapeElement52.ShapeLineKeys.FirstOrDefault(k => (k.Key % 200) == 0);

            // 36300 and then 36100 are inserted against the same anchor with the same flag. 36400
            // and 36200 are added with AddShapeLineKey afterwards. The keys are placed in the
            // element before their rows are created in the table below.
            shapeElement52.InsertShapeLineKey(new Key16(36300), nextShapeLineKey52, false);
            shapeElement52.InsertShapeLineKey(new Key16(36100), nextShapeLineKey52, false);
            shapeElement52.AddShapeLineKey(new Key16(36400));
            shapeElement52.AddShapeLineKey(new Key16(36200));

            // Grk 52 line "left"
            var shapeLine36300 = shapeData3X4S52.TableShapeLine.CreateItem();
            // 36300 and 36400 form a left/right pair with identical stepping, sizes and narrowing
            // parameters. 36400 is set to RightHalf and bound to 2364, the mirror partner of this
            // line's 2363. A change to one side's numbers has to be repeated on the other to keep
            // the pair matched.
            shapeLine36300.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine36300.LineSteppingXInStitches = 0;
            shapeLine36300.LineSteppingYInStitches = 38;
            shapeLine36300.LineSizeXInStitches = -20;
            shapeLine36300.LineSizeYInStitches = -30;
            shapeLine36300.LineSizeXInCm = -5.5;
            shapeLine36300.LineSizeYInCm = -7.5;
            shapeLine36300.SteppingFactorHandKnitting = 0;
            shapeLine36300.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            shapeLine36300.IsDynamicLineFunction = true;
            shapeLine36300.GradingPointKey = Key16.Parse("2363");
            shapeLine36300.CurveParameterForMainLine.StepWidthNarrowing = 2;
            shapeLine36300.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
            shapeLine36300.CurveParameterForMainLine.MinStepHeightAtEnd = 4;
            shapeLine36300.Key = Key16.Parse("36300");
            shapeLine36300.ItemColor = new DataColor("#ffc04000");
            shapeData3X4S52.TableShapeLine.AddOrSet(shapeLine36300);

            // Grk 52 line "right"
            var shapeLine36400 = shapeData3X4S52.TableShapeLine.CreateItem();
            shapeLine36400.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine36400.LineLocationForMainLine = LineLocation.RightHalf;
            shapeLine36400.LineSteppingXInStitches = 0;
            shapeLine36400.LineSteppingYInStitches = 38;
            shapeLine36400.LineSizeXInStitches = -20;
            shapeLine36400.LineSizeYInStitches = -30;
            shapeLine36400.LineSizeXInCm = -5.5;
            shapeLine36400.LineSizeYInCm = -7.5;
            shapeLine36400.SteppingFactorHandKnitting = 0;
            shapeLine36400.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            shapeLine36400.IsDynamicLineFunction = true;
            // The grading point is the only key that differs from 36300 apart from the line key
            // itself; RightHalf is the only added property.
            shapeLine36400.GradingPointKey = Key16.Parse("2364");
            shapeLine36400.CurveParameterForMainLine.StepWidthNarrowing = 2;
            shapeLine36400.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
            shapeLine36400.CurveParameterForMainLine.MinStepHeightAtEnd = 4;
            shapeLine36400.Key = Key16.Parse("36400");
            shapeLine36400.ItemColor = new DataColor("#ff8c632b");
            shapeData3X4S52.TableShapeLine.AddOrSet(shapeLine36400);

            // Grk 52 line "left 2"
            var shapeLine36100 = shapeData3X4S52.TableShapeLine.CreateItem();
            // 36100 and 36200 form the second pair: a purely vertical line of -36 stitches over
            // -12 cm, a ratio of 3 stitches per centimetre. They are bound to points 2361 and
            // 2362, which are mirror partners in the grading point table.
            shapeLine36100.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine36100.LineSteppingXInStitches = 0;
            shapeLine36100.LineSteppingYInStitches = 38;
            shapeLine36100.LineSizeXInStitches = 0;
            shapeLine36100.LineSizeYInStitches = -36;
            shapeLine36100.LineSizeXInCm = 0;
            shapeLine36100.LineSizeYInCm = -12;
            shapeLine36100.SteppingFactorHandKnitting = 0;
            // These two lines set IsDynamicLineFunction but no ShapeLineFunctionType, so they keep
            // whatever function type TableShapeLine.CreateItem assigns.
            shapeLine36100.IsDynamicLineFunction = true;
            shapeLine36100.GradingPointKey = Key16.Parse("2361");
            shapeLine36100.Key = Key16.Parse("36100");
            shapeLine36100.ItemColor = new DataColor("#ffc04000");
            shapeData3X4S52.TableShapeLine.AddOrSet(shapeLine36100);

            // Grk 52 line "right 2"
            var shapeLine36200 = shapeData3X4S52.TableShapeLine.CreateItem();
            shapeLine36200.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine36200.LineLocationForMainLine = LineLocation.RightHalf;
            shapeLine36200.LineSteppingXInStitches = 0;
            shapeLine36200.LineSteppingYInStitches = 38;
            shapeLine36200.LineSizeXInStitches = 0;
            shapeLine36200.LineSizeYInStitches = -36;
            shapeLine36200.LineSizeXInCm = 0;
            shapeLine36200.LineSizeYInCm = -12;
            shapeLine36200.SteppingFactorHandKnitting = 0;
            shapeLine36200.IsDynamicLineFunction = true;
            shapeLine36200.GradingPointKey = Key16.Parse("2362");
            shapeLine36200.Key = Key16.Parse("36200");
            shapeLine36200.ItemColor = new DataColor("#ff8c632b");
            shapeData3X4S52.TableShapeLine.AddOrSet(shapeLine36200);
            #endregion

            // 2. create formal shape structure (ShapeSize, SingleShape und SingleShapeElements)
            var ShapeData3X4S10ss63 = shapeData.CreateNewSingleShape(shapeSize3X4);

            #region shape group 63
            // A new single shape for piece 63 is created on the size on every call, unlike piece
            // 52, which is looked up. BaseShapeElement is read only after CreateBaseShapeElement
            // has run.
            ShapeData3X4S10ss63.CreateBaseShapeElement();
            // Pieces 63 and 64 both get SetDimension(150, 190) and the Grading input type.
            ShapeData3X4S10ss63.SetDimension(150, 190);
            ShapeData3X4S10ss63.ShapeInputType = ShapeInputType.Grading;
            // FabricPieceKey 63 links this shape to fabric piece row 63 and to the 133xx grading
            // points its lines name.
            ShapeData3X4S10ss63.FabricPieceKey = Key16.Parse("63");

            var shapeElement63 = ShapeData3X4S10ss63.BaseShapeElement;
            shapeElement63.GeometryMirrorType = MirrorKind.NoMirror;
            shapeElement63.AddShapeLineKey(new Key16(30100));
            shapeElement63.AddShapeLineKey(new Key16(30300));
            shapeElement63.AddShapeLineKey(new Key16(30500));
            shapeElement63.AddShapeLineKey(new Key16(30700));
            shapeElement63.AddShapeLineKey(new Key16(30200));
            shapeElement63.AddShapeLineKey(new Key16(30400));
            shapeElement63.AddShapeLineKey(new Key16(30600));
            shapeElement63.AddShapeLineKey(new Key16(30800));

            // Grk 63 line 30100
            var shapeLine30100 = ShapeData3X4S10ss63.TableShapeLine.CreateItem();
            // Along the odd sequence the X parts cancel: 30100 runs +72 stitches (24 cm) and 30700
            // runs -72 (-24 cm). Meanwhile 30300 and 30500 add 6 + 3 = 9 stitches (2 + 1 = 3 cm)
            // in Y. Every line in this shape keeps 3 stitches per centimetre, e.g. 72 / 24 = 3 and
            // 6 / 2 = 3.
            shapeLine30100.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine30100.LineSteppingXInStitches = 72;
            shapeLine30100.LineSteppingYInStitches = 0;
            shapeLine30100.LineSizeXInStitches = 72;
            shapeLine30100.LineSizeYInStitches = 0;
            shapeLine30100.LineSizeXInCm = 24;
            shapeLine30100.LineSizeYInCm = 0;
            shapeLine30100.SteppingFactorHandKnitting = 0;
            shapeLine30100.IsDynamicLineFunction = true;
            // Each line is bound to one grading point. The odd lines use 13301, 13303, 13305 and
            // 13307; the RightHalf lines use the mirror partners 13302, 13304, 13306 and 13308.
            shapeLine30100.GradingPointKey = Key16.Parse("13301");
            shapeLine30100.Key = Key16.Parse("30100");
            shapeLine30100.FadeOut.Width = 0;
            shapeLine30100.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            shapeLine30100.StitchLengthBorderWidthFront = 0;
            shapeLine30100.StitchLengthBorderWidthRear = 0;
            shapeLine30100.StitchLengthBorderKeyFront = Key16.Empty;
            shapeLine30100.StitchLengthBorderKeyRear = Key16.Empty;
            ShapeData3X4S10ss63.TableShapeLine.AddOrSet(shapeLine30100);

            // Grk 63 line 30300
            var shapeLine30300 = ShapeData3X4S10ss63.TableShapeLine.CreateItem();
            shapeLine30300.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine30300.LineSteppingXInStitches = 0;
            shapeLine30300.LineSteppingYInStitches = 6;
            shapeLine30300.LineSizeXInStitches = 0;
            shapeLine30300.LineSizeYInStitches = 6;
            shapeLine30300.LineSizeXInCm = 0;
            shapeLine30300.LineSizeYInCm = 2;
            shapeLine30300.SteppingFactorHandKnitting = 0;
            shapeLine30300.IsDynamicLineFunction = true;
            shapeLine30300.GradingPointKey = Key16.Parse("13303");
            // 30300 and its right partner 30400 are the two lines flagged IsStartForMainLine in
            // this shape. Their grading points, 13303 and 13304, are a mirror pair.
            shapeLine30300.IsStartForMainLine = true;
            shapeLine30300.Key = Key16.Parse("30300");
            shapeLine30300.FadeOut.Width = 0;
            shapeLine30300.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            shapeLine30300.StitchLengthBorderWidthFront = 0;
            shapeLine30300.StitchLengthBorderWidthRear = 0;
            shapeLine30300.StitchLengthBorderKeyFront = Key16.Empty;
            shapeLine30300.StitchLengthBorderKeyRear = Key16.Empty;
            ShapeData3X4S10ss63.TableShapeLine.AddOrSet(shapeLine30300);

            // Grk 63 line 30200
            var shapeLine30200 = ShapeData3X4S10ss63.TableShapeLine.CreateItem();
            shapeLine30200.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            // 30200 repeats the geometry of 30100 and only adds RightHalf, the partner grading
            // point 13302 and a color, which 30100 does not set.
            shapeLine30200.LineLocationForMainLine = LineLocation.RightHalf;
            shapeLine30200.LineSteppingXInStitches = 72;
            shapeLine30200.LineSteppingYInStitches = 0;
            shapeLine30200.LineSizeXInStitches = 72;
            shapeLine30200.LineSizeYInStitches = 0;
            shapeLine30200.LineSizeXInCm = 24;
            shapeLine30200.LineSizeYInCm = 0;
            shapeLine30200.SteppingFactorHandKnitting = 0;
            shapeLine30200.IsDynamicLineFunction = true;
            shapeLine30200.GradingPointKey = Key16.Parse("13302");
            shapeLine30200.Key = Key16.Parse("30200");
            shapeLine30200.ItemColor = new DataColor("#ffffffa4");
            shapeLine30200.FadeOut.Width = 0;
            shapeLine30200.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            shapeLine30200.StitchLengthBorderWidthFront = 0;
            shapeLine30200.StitchLengthBorderWidthRear = 0;
            shapeLine30200.StitchLengthBorderKeyFront = Key16.Empty;
            shapeLine30200.StitchLengthBorderKeyRear = Key16.Empty;
            ShapeData3X4S10ss63.TableShapeLine.AddOrSet(shapeLine30200);

            // Grk 63 line 30400
            var shapeLine30400 = ShapeData3X4S10ss63.TableShapeLine.CreateItem();
            shapeLine30400.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine30400.LineLocationForMainLine = LineLocation.RightHalf;
            shapeLine30400.LineSteppingXInStitches = 0;
            shapeLine30400.LineSteppingYInStitches = 6;
            shapeLine30400.LineSizeXInStitches = 0;
            shapeLine30400.LineSizeYInStitches = 6;
            shapeLine30400.LineSizeXInCm = 0;
            shapeLine30400.LineSizeYInCm = 2;
            shapeLine30400.SteppingFactorHandKnitting = 0;
            shapeLine30400.IsDynamicLineFunction = true;
            shapeLine30400.GradingPointKey = Key16.Parse("13304");
            shapeLine30400.IsStartForMainLine = true;
            shapeLine30400.Key = Key16.Parse("30400");
            shapeLine30400.ItemColor = new DataColor("#ffffffa4");
            shapeLine30400.FadeOut.Width = 0;
            shapeLine30400.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            shapeLine30400.StitchLengthBorderWidthFront = 0;
            shapeLine30400.StitchLengthBorderWidthRear = 0;
            shapeLine30400.StitchLengthBorderKeyFront = Key16.Empty;
            shapeLine30400.StitchLengthBorderKeyRear = Key16.Empty;
            ShapeData3X4S10ss63.TableShapeLine.AddOrSet(shapeLine30400);

            // Grk 63 line 30500
            var shapeLine30500 = ShapeData3X4S10ss63.TableShapeLine.CreateItem();
            shapeLine30500.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine30500.LineSteppingXInStitches = 0;
            shapeLine30500.LineSteppingYInStitches = 3;
            shapeLine30500.LineSizeXInStitches = 0;
            shapeLine30500.LineSizeYInStitches = 3;
            shapeLine30500.LineSizeXInCm = 0;
            shapeLine30500.LineSizeYInCm = 1;
            shapeLine30500.SteppingFactorHandKnitting = 0;
            shapeLine30500.IsDynamicLineFunction = true;
            // 30500 and 30600 are the shortest lines, 3 stitches over 1 cm in Y, and each pair
            // member gets its own color string.
            shapeLine30500.GradingPointKey = Key16.Parse("13305");
            shapeLine30500.Key = Key16.Parse("30500");
            shapeLine30500.ItemColor = new DataColor("#ff4040e0");
            shapeLine30500.FadeOut.Width = 0;
            shapeLine30500.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            shapeLine30500.StitchLengthBorderWidthFront = 0;
            shapeLine30500.StitchLengthBorderWidthRear = 0;
            shapeLine30500.StitchLengthBorderKeyFront = Key16.Empty;
            shapeLine30500.StitchLengthBorderKeyRear = Key16.Empty;
            ShapeData3X4S10ss63.TableShapeLine.AddOrSet(shapeLine30500);

            // Grk 63 line 30600
            var shapeLine30600 = ShapeData3X4S10ss63.TableShapeLine.CreateItem();
            shapeLine30600.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine30600.LineLocationForMainLine = LineLocation.RightHalf;
            shapeLine30600.LineSteppingXInStitches = 0;
            shapeLine30600.LineSteppingYInStitches = 3;
            shapeLine30600.LineSizeXInStitches = 0;
            shapeLine30600.LineSizeYInStitches = 3;
            shapeLine30600.LineSizeXInCm = 0;
            shapeLine30600.LineSizeYInCm = 1;
            shapeLine30600.SteppingFactorHandKnitting = 0;
            shapeLine30600.IsDynamicLineFunction = true;
            shapeLine30600.GradingPointKey = Key16.Parse("13306");
            shapeLine30600.Key = Key16.Parse("30600");
            shapeLine30600.ItemColor = new DataColor("#ff408080");
            shapeLine30600.FadeOut.Width = 0;
            shapeLine30600.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            shapeLine30600.StitchLengthBorderWidthFront = 0;
            shapeLine30600.StitchLengthBorderWidthRear = 0;
            shapeLine30600.StitchLengthBorderKeyFront = Key16.Empty;
            shapeLine30600.StitchLengthBorderKeyRear = Key16.Empty;
            ShapeData3X4S10ss63.TableShapeLine.AddOrSet(shapeLine30600);

            // Grk 63 line 30700
            var shapeLine30700 = ShapeData3X4S10ss63.TableShapeLine.CreateItem();
            shapeLine30700.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine30700.LineSteppingXInStitches = -72;
            shapeLine30700.LineSteppingYInStitches = 0;
            shapeLine30700.LineSizeXInStitches = -72;
            shapeLine30700.LineSizeYInStitches = 0;
            shapeLine30700.LineSizeXInCm = -24;
            shapeLine30700.LineSizeYInCm = 0;
            shapeLine30700.SteppingFactorHandKnitting = 0;
            // 30700 and 30800 use WithoutFunction and do not set IsDynamicLineFunction. The other
            // six lines set IsDynamicLineFunction and no function type.
            shapeLine30700.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            shapeLine30700.GradingPointKey = Key16.Parse("13307");
            // 30700 is the only line in this shape that lists a shape mark key. Key 10001 is the
            // line-dependent mark added at the end of this region, so that mark is tied to this
            // line's key list. 30800 lists no mark.
            shapeLine30700.AddShapeMarkKey(new Key16(10001));
            shapeLine30700.Key = Key16.Parse("30700");
            shapeLine30700.ItemColor = new DataColor("#ffc04000");
            shapeLine30700.FadeOut.Width = 0;
            shapeLine30700.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            shapeLine30700.StitchLengthBorderWidthFront = 0;
            shapeLine30700.StitchLengthBorderWidthRear = 0;
            shapeLine30700.StitchLengthBorderKeyFront = Key16.Empty;
            shapeLine30700.StitchLengthBorderKeyRear = Key16.Empty;
            ShapeData3X4S10ss63.TableShapeLine.AddOrSet(shapeLine30700);

            // Grk 63 line 30800
            var shapeLine30800 = ShapeData3X4S10ss63.TableShapeLine.CreateItem();
            shapeLine30800.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine30800.LineLocationForMainLine = LineLocation.RightHalf;
            shapeLine30800.LineSteppingXInStitches = -72;
            shapeLine30800.LineSteppingYInStitches = 0;
            shapeLine30800.LineSizeXInStitches = -72;
            shapeLine30800.LineSizeYInStitches = 0;
            shapeLine30800.LineSizeXInCm = -24;
            shapeLine30800.LineSizeYInCm = 0;
            shapeLine30800.SteppingFactorHandKnitting = 0;
            shapeLine30800.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            shapeLine30800.GradingPointKey = Key16.Parse("13308");
            shapeLine30800.Key = Key16.Parse("30800");
            shapeLine30800.ItemColor = new DataColor("#ff8c632b");
            shapeLine30800.FadeOut.Width = 0;
            shapeLine30800.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            shapeLine30800.StitchLengthBorderWidthFront = 0;
            shapeLine30800.StitchLengthBorderWidthRear = 0;
            shapeLine30800.StitchLengthBorderKeyFront = Key16.Empty;
            shapeLine30800.StitchLengthBorderKeyRear = Key16.Empty;
            ShapeData3X4S10ss63.TableShapeLine.AddOrSet(shapeLine30800);

            // Grk 63 shape marks 1 and 10001
            var shapeMarkGrk10001 = ShapeData3X4S10ss63.TableShapeMark.CreateItem();
            // Mark 1 sits on origin grading point 65472, with OriginKind.OriginPoint for all sizes
            // and knitting-element content.
            shapeMarkGrk10001.GradingPointKey = Key16.Parse("65472");
            shapeMarkGrk10001.MarkContentKind = MarkContentKind.KnittingElement;
            shapeMarkGrk10001.OriginPointAllSizes = OriginKind.OriginPoint;
            shapeMarkGrk10001.Key = Key16.Parse("1");
            ShapeData3X4S10ss63.TableShapeMark.AddOrSet(shapeMarkGrk10001);

            // The local variable is reused for the second mark. The first row was already passed
            // to AddOrSet, so reassigning the variable does not change that row. Despite the
            // variable's name, only this second row has key 10001.
            shapeMarkGrk10001 = ShapeData3X4S10ss63.TableShapeMark.CreateItem();
            shapeMarkGrk10001.ShapeMarkKind = ShapeMarkKind.LineDependend;
            shapeMarkGrk10001.PositionAtShapeLine = ShapeMarkLinePos.AtEndPosition;
            // Mark 10001 is line dependent and sits at the end position of its line, offset 0.3 in
            // units and 1 stitch in X, aligned RightTop. Its GradingPointKey is key 0, not one of
            // the piece's 133xx points.
            shapeMarkGrk10001.KnittingElement = UnionKeKeyOrId.Parse("7818be39-6538-4128-8113-5dd8aca12807");
            shapeMarkGrk10001.OffsetInUnitAtShapeLine = new Position<double>(0.3, 0);
            shapeMarkGrk10001.GradingPointKey = Key16.Parse("0");
            shapeMarkGrk10001.OffsetInStitchesAtShapeLine = new Position<int>(1, 0);
            shapeMarkGrk10001.Key = Key16.Parse("10001");
            shapeMarkGrk10001.Alignment = ShapeSideAnchor.RightTop;
            ShapeData3X4S10ss63.TableShapeMark.AddOrSet(shapeMarkGrk10001);
            #endregion

            // Piece 64 is built exactly like 63, with the same line keys, geometry, colors and
            // marks. Only the grading points (143xx), the origin 65471 and FabricPieceKey differ.
            // Line keys such as 30100 appear in both shapes because each single shape has its own
            // TableShapeLine.
            var ShapeData3X4S10ss64 = shapeData.CreateNewSingleShape(shapeSize3X4);

            #region shape group 64
            ShapeData3X4S10ss64.CreateBaseShapeElement();
            ShapeData3X4S10ss64.SetDimension(150, 190);
            ShapeData3X4S10ss64.ShapeInputType = ShapeInputType.Grading;
            ShapeData3X4S10ss64.FabricPieceKey = Key16.Parse("64");

            var shapeElement64 = ShapeData3X4S10ss64.BaseShapeElement;
            // The line key order matches shape 63: the odd left keys first, then the even
            // RightHalf keys.
            shapeElement64.GeometryMirrorType = MirrorKind.NoMirror;
            shapeElement64.AddShapeLineKey(new Key16(30100));
            shapeElement64.AddShapeLineKey(new Key16(30300));
            shapeElement64.AddShapeLineKey(new Key16(30500));
            shapeElement64.AddShapeLineKey(new Key16(30700));
            shapeElement64.AddShapeLineKey(new Key16(30200));
            shapeElement64.AddShapeLineKey(new Key16(30400));
            shapeElement64.AddShapeLineKey(new Key16(30600));
            shapeElement64.AddShapeLineKey(new Key16(30800));

            // Grk 64 line 30100
            var shapeLine30100S64 = ShapeData3X4S10ss64.TableShapeLine.CreateItem();
            shapeLine30100S64.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine30100S64.LineSteppingXInStitches = 72;
            shapeLine30100S64.LineSteppingYInStitches = 0;
            shapeLine30100S64.LineSizeXInStitches = 72;
            shapeLine30100S64.LineSizeYInStitches = 0;
            shapeLine30100S64.LineSizeXInCm = 24;
            shapeLine30100S64.LineSizeYInCm = 0;
            shapeLine30100S64.SteppingFactorHandKnitting = 0;
            shapeLine30100S64.IsDynamicLineFunction = true;
            // 14301 takes the place of 13301; every grading point in this region is the shape-63
            // key plus 1000.
            shapeLine30100S64.GradingPointKey = Key16.Parse("14301");
            shapeLine30100S64.Key = Key16.Parse("30100");
            shapeLine30100S64.FadeOut.Width = 0;
            shapeLine30100S64.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            shapeLine30100S64.StitchLengthBorderWidthFront = 0;
            shapeLine30100S64.StitchLengthBorderWidthRear = 0;
            shapeLine30100S64.StitchLengthBorderKeyFront = Key16.Empty;
            shapeLine30100S64.StitchLengthBorderKeyRear = Key16.Empty;
            ShapeData3X4S10ss64.TableShapeLine.AddOrSet(shapeLine30100S64);

            // Grk 64 line 30300
            var shapeLine30300S64 = ShapeData3X4S10ss64.TableShapeLine.CreateItem();
            shapeLine30300S64.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine30300S64.LineSteppingXInStitches = 0;
            shapeLine30300S64.LineSteppingYInStitches = 6;
            shapeLine30300S64.LineSizeXInStitches = 0;
            shapeLine30300S64.LineSizeYInStitches = 6;
            shapeLine30300S64.LineSizeXInCm = 0;
            shapeLine30300S64.LineSizeYInCm = 2;
            shapeLine30300S64.SteppingFactorHandKnitting = 0;
            shapeLine30300S64.IsDynamicLineFunction = true;
            shapeLine30300S64.GradingPointKey = Key16.Parse("14303");
            shapeLine30300S64.IsStartForMainLine = true;
            shapeLine30300S64.Key = Key16.Parse("30300");
            shapeLine30300S64.FadeOut.Width = 0;
            shapeLine30300S64.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            shapeLine30300S64.StitchLengthBorderWidthFront = 0;
            shapeLine30300S64.StitchLengthBorderWidthRear = 0;
            shapeLine30300S64.StitchLengthBorderKeyFront = Key16.Empty;
            shapeLine30300S64.StitchLengthBorderKeyRear = Key16.Empty;
            ShapeData3X4S10ss64.TableShapeLine.AddOrSet(shapeLine30300S64);

            // Grk 64 line 30200
            var shapeLine30200S64 = ShapeData3X4S10ss64.TableShapeLine.CreateItem();
            shapeLine30200S64.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine30200S64.LineLocationForMainLine = LineLocation.RightHalf;
            shapeLine30200S64.LineSteppingXInStitches = 72;
            shapeLine30200S64.LineSteppingYInStitches = 0;
            shapeLine30200S64.LineSizeXInStitches = 72;
            shapeLine30200S64.LineSizeYInStitches = 0;
            shapeLine30200S64.LineSizeXInCm = 24;
            shapeLine30200S64.LineSizeYInCm = 0;
            shapeLine30200S64.SteppingFactorHandKnitting = 0;
            shapeLine30200S64.IsDynamicLineFunction = true;
            shapeLine30200S64.GradingPointKey = Key16.Parse("14302");
            shapeLine30200S64.Key = Key16.Parse("30200");
            shapeLine30200S64.ItemColor = new DataColor("#ffffffa4");
            shapeLine30200S64.FadeOut.Width = 0;
            shapeLine30200S64.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            shapeLine30200S64.StitchLengthBorderWidthFront = 0;
            shapeLine30200S64.StitchLengthBorderWidthRear = 0;
            shapeLine30200S64.StitchLengthBorderKeyFront = Key16.Empty;
            shapeLine30200S64.StitchLengthBorderKeyRear = Key16.Empty;
            ShapeData3X4S10ss64.TableShapeLine.AddOrSet(shapeLine30200S64);

            // Grk 64 line 30400
            var shapeLine30400S64 = ShapeData3X4S10ss64.TableShapeLine.CreateItem();
            shapeLine30400S64.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine30400S64.LineLocationForMainLine = LineLocation.RightHalf;
            shapeLine30400S64.LineSteppingXInStitches = 0;
            shapeLine30400S64.LineSteppingYInStitches = 6;
            shapeLine30400S64.LineSizeXInStitches = 0;
            shapeLine30400S64.LineSizeYInStitches = 6;
            shapeLine30400S64.LineSizeXInCm = 0;
            shapeLine30400S64.LineSizeYInCm = 2;
            shapeLine30400S64.SteppingFactorHandKnitting = 0;
            shapeLine30400S64.IsDynamicLineFunction = true;
            shapeLine30400S64.GradingPointKey = Key16.Parse("14304");
            // As in shape 63, 30300 and 30400 are the lines flagged IsStartForMainLine, here on
            // the mirror pair 14303 and 14304.
            shapeLine30400S64.IsStartForMainLine = true;
            shapeLine30400S64.Key = Key16.Parse("30400");
            shapeLine30400S64.ItemColor = new DataColor("#ffffffa4");
            shapeLine30400S64.FadeOut.Width = 0;
            shapeLine30400S64.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            shapeLine30400S64.StitchLengthBorderWidthFront = 0;
            shapeLine30400S64.StitchLengthBorderWidthRear = 0;
            shapeLine30400S64.StitchLengthBorderKeyFront = Key16.Empty;
            shapeLine30400S64.StitchLengthBorderKeyRear = Key16.Empty;
            ShapeData3X4S10ss64.TableShapeLine.AddOrSet(shapeLine30400S64);

            // Grk 64 line 30500
            var shapeLine30500S64 = ShapeData3X4S10ss64.TableShapeLine.CreateItem();
            shapeLine30500S64.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine30500S64.LineSteppingXInStitches = 0;
            shapeLine30500S64.LineSteppingYInStitches = 3;
            shapeLine30500S64.LineSizeXInStitches = 0;
            shapeLine30500S64.LineSizeYInStitches = 3;
            shapeLine30500S64.LineSizeXInCm = 0;
            shapeLine30500S64.LineSizeYInCm = 1;
            shapeLine30500S64.SteppingFactorHandKnitting = 0;
            shapeLine30500S64.IsDynamicLineFunction = true;
            shapeLine30500S64.GradingPointKey = Key16.Parse("14305");
            shapeLine30500S64.Key = Key16.Parse("30500");
            shapeLine30500S64.ItemColor = new DataColor("#ff4040e0");
            shapeLine30500S64.FadeOut.Width = 0;
            shapeLine30500S64.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            shapeLine30500S64.StitchLengthBorderWidthFront = 0;
            shapeLine30500S64.StitchLengthBorderWidthRear = 0;
            shapeLine30500S64.StitchLengthBorderKeyFront = Key16.Empty;
            shapeLine30500S64.StitchLengthBorderKeyRear = Key16.Empty;
            ShapeData3X4S10ss64.TableShapeLine.AddOrSet(shapeLine30500S64);

            // Grk 64 line 30600
            var shapeLine30600S64 = ShapeData3X4S10ss64.TableShapeLine.CreateItem();
            shapeLine30600S64.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine30600S64.LineLocationForMainLine = LineLocation.RightHalf;
            shapeLine30600S64.LineSteppingXInStitches = 0;
            shapeLine30600S64.LineSteppingYInStitches = 3;
            shapeLine30600S64.LineSizeXInStitches = 0;
            shapeLine30600S64.LineSizeYInStitches = 3;
            shapeLine30600S64.LineSizeXInCm = 0;
            shapeLine30600S64.LineSizeYInCm = 1;
            shapeLine30600S64.SteppingFactorHandKnitting = 0;
            shapeLine30600S64.IsDynamicLineFunction = true;
            shapeLine30600S64.GradingPointKey = Key16.Parse("14306");
            shapeLine30600S64.Key = Key16.Parse("30600");
            shapeLine30600S64.ItemColor = new DataColor("#ff408080");
            shapeLine30600S64.FadeOut.Width = 0;
            shapeLine30600S64.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            shapeLine30600S64.StitchLengthBorderWidthFront = 0;
            shapeLine30600S64.StitchLengthBorderWidthRear = 0;
            shapeLine30600S64.StitchLengthBorderKeyFront = Key16.Empty;
            shapeLine30600S64.StitchLengthBorderKeyRear = Key16.Empty;
            ShapeData3X4S10ss64.TableShapeLine.AddOrSet(shapeLine30600S64);

            // Grk 64 line 30700
            var shapeLine30700S64 = ShapeData3X4S10ss64.TableShapeLine.CreateItem();
            shapeLine30700S64.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine30700S64.LineSteppingXInStitches = -72;
            shapeLine30700S64.LineSteppingYInStitches = 0;
            shapeLine30700S64.LineSizeXInStitches = -72;
            shapeLine30700S64.LineSizeYInStitches = 0;
            shapeLine30700S64.LineSizeXInCm = -24;
            shapeLine30700S64.LineSizeYInCm = 0;
            shapeLine30700S64.SteppingFactorHandKnitting = 0;
            shapeLine30700S64.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            shapeLine30700S64.GradingPointKey = Key16.Parse("14307");
            // Like its counterpart in shape 63, only 30700 lists mark key 10001. The mark row
            // itself is added to this shape's own TableShapeMark below.
            shapeLine30700S64.AddShapeMarkKey(new Key16(10001));
            shapeLine30700S64.Key = Key16.Parse("30700");
            shapeLine30700S64.ItemColor = new DataColor("#ffc04000");
            shapeLine30700S64.FadeOut.Width = 0;
            shapeLine30700S64.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            shapeLine30700S64.StitchLengthBorderWidthFront = 0;
            shapeLine30700S64.StitchLengthBorderWidthRear = 0;
            shapeLine30700S64.StitchLengthBorderKeyFront = Key16.Empty;
            shapeLine30700S64.StitchLengthBorderKeyRear = Key16.Empty;
            ShapeData3X4S10ss64.TableShapeLine.AddOrSet(shapeLine30700S64);

            // Grk 64 line 30800
            var shapeLine30800S64 = ShapeData3X4S10ss64.TableShapeLine.CreateItem();
            shapeLine30800S64.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLine30800S64.LineLocationForMainLine = LineLocation.RightHalf;
            shapeLine30800S64.LineSteppingXInStitches = -72;
            shapeLine30800S64.LineSteppingYInStitches = 0;
            shapeLine30800S64.LineSizeXInStitches = -72;
            shapeLine30800S64.LineSizeYInStitches = 0;
            shapeLine30800S64.LineSizeXInCm = -24;
            shapeLine30800S64.LineSizeYInCm = 0;
            shapeLine30800S64.SteppingFactorHandKnitting = 0;
            shapeLine30800S64.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            shapeLine30800S64.GradingPointKey = Key16.Parse("14308");
            shapeLine30800S64.Key = Key16.Parse("30800");
            shapeLine30800S64.ItemColor = new DataColor("#ff8c632b");
            shapeLine30800S64.FadeOut.Width = 0;
            shapeLine30800S64.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            shapeLine30800S64.StitchLengthBorderWidthFront = 0;
            shapeLine30800S64.StitchLengthBorderWidthRear = 0;
            shapeLine30800S64.StitchLengthBorderKeyFront = Key16.Empty;
            shapeLine30800S64.StitchLengthBorderKeyRear = Key16.Empty;
            ShapeData3X4S10ss64.TableShapeLine.AddOrSet(shapeLine30800S64);

            // Grk 64 shape marks 1 and 10001
            var shapeMarkGrk10001S64 = ShapeData3X4S10ss64.TableShapeMark.CreateItem();
            // Mark 1 of piece 64 sits on origin 65471, the counterpart of 65472 in piece 63.
            shapeMarkGrk10001S64.GradingPointKey = Key16.Parse("65471");
            shapeMarkGrk10001S64.MarkContentKind = MarkContentKind.KnittingElement;
            shapeMarkGrk10001S64.OriginPointAllSizes = OriginKind.OriginPoint;
            shapeMarkGrk10001S64.Key = Key16.Parse("1");
            ShapeData3X4S10ss64.TableShapeMark.AddOrSet(shapeMarkGrk10001S64);

            // The second mark reuses the variable as in shape 63. It gets key 10001, the same
            // line-end placement, offsets and RightTop alignment, and grading point key 0.
            shapeMarkGrk10001S64 = ShapeData3X4S10ss64.TableShapeMark.CreateItem();
            shapeMarkGrk10001S64.ShapeMarkKind = ShapeMarkKind.LineDependend;
            shapeMarkGrk10001S64.PositionAtShapeLine = ShapeMarkLinePos.AtEndPosition;
            shapeMarkGrk10001S64.KnittingElement = UnionKeKeyOrId.Parse("7818be39-6538-4128-8113-5dd8aca12807");
            shapeMarkGrk10001S64.OffsetInUnitAtShapeLine = new Position<double>(0.3, 0);
            shapeMarkGrk10001S64.GradingPointKey = Key16.Parse("0");
            shapeMarkGrk10001S64.OffsetInStitchesAtShapeLine = new Position<int>(1, 0);
            shapeMarkGrk10001S64.Key = Key16.Parse("10001");
            shapeMarkGrk10001S64.Alignment = ShapeSideAnchor.RightTop;
            ShapeData3X4S10ss64.TableShapeMark.AddOrSet(shapeMarkGrk10001S64);
            #endregion
        }
    }
}
