/*
 * Fills a shape collection with one fixed grading template for the size whose id is repeated
 * throughout. It adds one measurement and three formulas, then dimensioning entries that tie
 * formulas or measurements to spans between grading points. Next come the grading points
 * themselves, linked by mirror, axis and position dependencies, and a fabric piece entry for piece
 * 61. Finally it extends the existing single shape of fabric piece 52 and creates a new single
 * shape for piece 61, each with its own shape lines and marks. The tables are joined only by
 * numeric keys: dimensioning spans, shape lines and the fabric piece name grading points, and
 * shape lines name marks, so a changed key has to be changed everywhere it appears. The input must
 * already hold the selected size, a shape for piece 52 in that size, and grading point 65483.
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
    /// The Guid attribute from System.Runtime.InteropServices gives this IGksTemplateSetter
    /// implementation a fixed type identity. The class has no fields, so each call to
    /// SetTemplateData works only on the collection it is passed.
    /// </summary>
    [Guid("df4e421f-e6cf-4002-9ffd-46ff4eb84682")]
    public sealed class GksTemplateSetter110 : IGksTemplateSetter
    {
        /// <summary>
        /// Builds everything in one pass, in the order measurement, formulas, dimensioning, grading
        /// points, fabric piece, then shapes. Preconditions the code relies on: shapeData is not
        /// null, ShapeSizes contains the size with the id used below, that size has a single shape
        /// whose fabric piece key is 52, and the grading point table already holds key 65483. If
        /// the size or the shape is absent, FirstOrDefault yields null and the next member access
        /// throws a NullReferenceException before any shape is changed, although all grading tables
        /// have already been written by then.
        /// </summary>
        public void SetTemplateData(IShapeCollection shapeData)
        {
            // This size id appears literally in every size-specific entry below and in the
            // ShapeSizes lookup near the end. Changing the template's size means changing every
            // copy; otherwise the entries would describe a different size than the one selected
            // here.
            shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

            // TableMeasurement
            var tableMeasurement = shapeData.Grading.TableMeasurement;
            // Measurement 5700 is the only measurement added. It is flagged for print-out, and its
            // size-specific data gives the selected size a length of 8 cm.
            var mes5700 = tableMeasurement.CreateItem();
            mes5700.IsPrintOut = true;
            mes5700.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            mes5700.Key = Key16.Parse("5700");
            mes5700.Description = "gid:{27c87e65-03f1-45f2-a909-0c2ca49123a0}";

            // Size-specific data is created from the item, filled, and attached to that item with
            // AddSizeSpecificMeasurementOrFormulaData. Only after that is the item handed to the
            // table with AddOrSet, so the table receives it complete. The three formulas below
            // follow the same create, fill, attach, store order.
            var mes5700SizeData = mes5700.CreateSizeSpecificMeasurementOrFormulaData();
            mes5700SizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            mes5700SizeData.LengthInCm = 8;

            mes5700.AddSizeSpecificMeasurementOrFormulaData(mes5700SizeData);

            // AddOrSet stores the item under the Key it was given above, which is why Key is
            // assigned before this call for every item in this method.
            tableMeasurement.AddOrSet(mes5700);

            // Formula
            var tableFormula = shapeData.Grading.TableFormula;
            // Formula 16500 doubles three other formulas and adds them together. For example, with
            // 18200 = 10, 18300 = 6 and 17500 = 4, the result is 10·2 + 6·2 + 4·2 = 40. Formulas
            // 18200 and 18300 are defined next. 17500 is referenced here but not created by this
            // method. Dimensioning item 16561 later points at this formula.
            var for16500 = tableFormula.CreateItem();
            for16500.FormulaExpression = "[F18200]*2+[F18300]*2+[F17500]*2";
            // Holds one reference per [F…] term of the expression, in the same order, and each
            // passes false as the first argument. When the expression gains or loses a term, this
            // array needs the matching edit. The same pairing holds for 18200 and 18300 below.
            for16500.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[] {
                new UsedMeasurementOrFormulaReference(false, new Key16(18200)),
                new UsedMeasurementOrFormulaReference(false, new Key16(18300)),
                new UsedMeasurementOrFormulaReference(false, new Key16(17500))
            };
            for16500.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            for16500.Key = Key16.Parse("16500");
            for16500.Description = "gid:{23b25722-92bb-448f-9078-2a7b43669c98}";

            // Formula size data gets LengthInCm -1 for the selected size, where the measurement
            // above got a concrete 8. The same value is used for all three formulas.
            var for16500SizeData = for16500.CreateSizeSpecificMeasurementOrFormulaData();
            for16500SizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            for16500SizeData.LengthInCm = -1;

            for16500.AddSizeSpecificMeasurementOrFormulaData(for16500SizeData);

            // Formulas are stored in the order 16500, 18200, 18300. So 16500 enters the table
            // before the two formulas it uses; storing a formula does not wait for the formulas it
            // depends on.
            tableFormula.AddOrSet(for16500);

            var for18200 = tableFormula.CreateItem();
            // Computes the hypotenuse of a right triangle whose legs are formula 16300 and half of
            // formula 16100, then adds the [P0.2] term. Worked: with 16300 = 3 and 16100 = 8,
            // Sqrt(Pow(3,2) + Pow(8/2,2)) = Sqrt(9 + 16) = 5, and [P0.2] is added to that. Only
            // the two [F…] terms appear in UsedMeasurementOrFormula. The same two formulas, 16100
            // and 16300, are the FormulaKey of dimensioning items 16152 and 16352.
            for18200.FormulaExpression = "Sqrt(Pow([F16300],2)+Pow([F16100]/2,2))+[P0.2]";
            for18200.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[] {
                new UsedMeasurementOrFormulaReference(false, new Key16(16300)),
                new UsedMeasurementOrFormulaReference(false, new Key16(16100))
            };
            for18200.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            for18200.Key = Key16.Parse("18200");
            for18200.Description = "gid:{b319a93d-f588-4c7e-932c-182abff9b6cf}";

            var for18200SizeData = for18200.CreateSizeSpecificMeasurementOrFormulaData();
            for18200SizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            for18200SizeData.LengthInCm = -1;

            for18200.AddSizeSpecificMeasurementOrFormulaData(for18200SizeData);

            tableFormula.AddOrSet(for18200);

            var for18300 = tableFormula.CreateItem();
            // Half of formula 16200 plus the [P0.1] term. For example, 16200 = 12 gives 6 plus
            // [P0.1]. This result and that of 18200 both feed 16500 above.
            for18300.FormulaExpression = "[F16200]/2+[P0.1]";
            for18300.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[] {
                new UsedMeasurementOrFormulaReference(false, new Key16(16200))
            };
            for18300.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            for18300.Key = Key16.Parse("18300");
            for18300.Description = "gid:{0c75f80a-b397-4da8-998d-f74b41b9a9c0}";

            var for18300SizeData = for18300.CreateSizeSpecificMeasurementOrFormulaData();
            for18300SizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            for18300SizeData.LengthInCm = -1;

            for18300.AddSizeSpecificMeasurementOrFormulaData(for18300SizeData);

            tableFormula.AddOrSet(for18300);

            // TableDimensioning
            var tableDimensioning = shapeData.Grading.TableDimensioning;

            // Dimensioning keys follow one scheme: take the referenced formula or measurement key,
            // keep its hundreds, and put the fabric piece key in the last two digits. For example,
            // formula 16100 on piece 52 gives 16152, and measurement 7600 on piece 61 gives 7661.
            // Every item in this section matches that scheme, but the variable names do not, so
            // always go by the Key value. New items should follow the scheme to stay distinct.
            var dim7552 = tableDimensioning.CreateItem();
            // IsHorizontal is set on items 16152, 17952, 7552 and 16561. The other dimensioning
            // items leave it at its default.
            dim7552.IsHorizontal = true;
            dim7552.FabricPieceKey = Key16.Parse("52");
            dim7552.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            dim7552.Key = Key16.Parse("16152");
            dim7552.FormulaKey = Key16.Parse("16100");

            // Each dimensioning item gets exactly one size-specific entry, for the selected size.
            // It is attached before the concrete spans, and the item goes into the table only
            // after all its spans are added.
            var dim7552SizeData = dim7552.CreateSizeSpecificDimensioningData();
            dim7552SizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

            dim7552.AddSizeSpecificDimensioningData(dim7552SizeData);

            // A concrete entry measures from a start grading point to an end grading point, with a
            // factor and an offset. Here it runs from 2383 to 2384, factor 1 and offset 13. Both
            // points are created further down as a mirror pair about axis point 2380. Every span
            // in this method uses factor 1, so only the offsets differ.
            var dim16152Con1 = dim7552.CreateConcreteDimensioningData();
            dim16152Con1.StartGradingPointKey = Key16.Parse("2383");
            dim16152Con1.EndGradingPointKey = Key16.Parse("2384");
            dim16152Con1.Factor = 1;
            dim16152Con1.Offset = 13;

            dim7552.AddConcreteDimensioningData(dim16152Con1);

            tableDimensioning.AddOrSet(dim7552);

            // Item 16352 links formula 16300 to piece 52 and is the only dimensioning item without
            // a nonzero span offset besides those that use 0 explicitly. Its single span runs from
            // 2384 to the axis point 2380.
            var dim7652 = tableDimensioning.CreateItem();
            dim7652.FabricPieceKey = Key16.Parse("52");
            dim7652.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            dim7652.Key = Key16.Parse("16352");
            dim7652.FormulaKey = Key16.Parse("16300");

            var dim16352SizeData = dim7652.CreateSizeSpecificDimensioningData();
            dim16352SizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // This is the only size-specific dimensioning entry that sets corrections: 0.7 cm and
            // 3 stitches for the selected size. Every other entry leaves both at their defaults.
            dim16352SizeData.CorrectionInCm = 0.7;
            dim16352SizeData.CorrectionInStitches = 3;


            dim7652.AddSizeSpecificDimensioningData(dim16352SizeData);

            var dim16352Con1 = dim7652.CreateConcreteDimensioningData();
            dim16352Con1.StartGradingPointKey = Key16.Parse("2384");
            dim16352Con1.EndGradingPointKey = Key16.Parse("2380");
            dim16352Con1.Factor = 1;
            dim16352Con1.Offset = 0;

            dim7652.AddConcreteDimensioningData(dim16352Con1);

            tableDimensioning.AddOrSet(dim7652);

            // Item 17351 is the only one on fabric piece 51, and it uses grading points in the
            // 1300 range. This method adds neither that piece nor those points. Its two spans are
            // 1301→1345 with offset -9 and 1347→1301 with offset 0.
            var dim7751 = tableDimensioning.CreateItem();
            dim7751.FabricPieceKey = Key16.Parse("51");
            dim7751.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            dim7751.Key = Key16.Parse("17351");
            dim7751.FormulaKey = Key16.Parse("17300");

            var dim17351SizeData = dim7751.CreateSizeSpecificDimensioningData();
            dim17351SizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

            dim7751.AddSizeSpecificDimensioningData(dim17351SizeData);

            var dim17351Con1 = dim7751.CreateConcreteDimensioningData();
            dim17351Con1.StartGradingPointKey = Key16.Parse("1301");
            dim17351Con1.EndGradingPointKey = Key16.Parse("1345");
            dim17351Con1.Factor = 1;
            dim17351Con1.Offset = -9;

            dim7751.AddConcreteDimensioningData(dim17351Con1);

            var dim17351Con2 = dim7751.CreateConcreteDimensioningData();
            dim17351Con2.StartGradingPointKey = Key16.Parse("1347");
            dim17351Con2.EndGradingPointKey = Key16.Parse("1301");
            dim17351Con2.Factor = 1;
            dim17351Con2.Offset = 0;

            dim7751.AddConcreteDimensioningData(dim17351Con2);

            tableDimensioning.AddOrSet(dim7751);

            // Item 17252 has four spans that all start at grading point 2301 and end at 2345,
            // 2361, 2383 and 2385. Three of them use offset -9, and the one ending at 2361 uses 0.
            // Point 2301 is referenced here but not among the points this method creates.
            var dim7752 = tableDimensioning.CreateItem();
            dim7752.FabricPieceKey = Key16.Parse("52");
            dim7752.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            dim7752.Key = Key16.Parse("17252");
            dim7752.FormulaKey = Key16.Parse("17200");

            var dim17252SizeData = dim7752.CreateSizeSpecificDimensioningData();
            dim17252SizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

            dim7752.AddSizeSpecificDimensioningData(dim17252SizeData);

            var dim17252Con1 = dim7752.CreateConcreteDimensioningData();
            dim17252Con1.StartGradingPointKey = Key16.Parse("2301");
            dim17252Con1.EndGradingPointKey = Key16.Parse("2345");
            dim17252Con1.Factor = 1;
            dim17252Con1.Offset = -9;

            dim7752.AddConcreteDimensioningData(dim17252Con1);

            var dim17252Con2 = dim7752.CreateConcreteDimensioningData();
            dim17252Con2.StartGradingPointKey = Key16.Parse("2301");
            dim17252Con2.EndGradingPointKey = Key16.Parse("2361");
            dim17252Con2.Factor = 1;
            dim17252Con2.Offset = 0;

            dim7752.AddConcreteDimensioningData(dim17252Con2);

            var dim17252Con3 = dim7752.CreateConcreteDimensioningData();
            dim17252Con3.StartGradingPointKey = Key16.Parse("2301");
            dim17252Con3.EndGradingPointKey = Key16.Parse("2383");
            dim17252Con3.Factor = 1;
            dim17252Con3.Offset = -9;

            dim7752.AddConcreteDimensioningData(dim17252Con3);

            var dim17252Con4 = dim7752.CreateConcreteDimensioningData();
            dim17252Con4.StartGradingPointKey = Key16.Parse("2301");
            dim17252Con4.EndGradingPointKey = Key16.Parse("2385");
            dim17252Con4.Factor = 1;
            dim17252Con4.Offset = -9;

            dim7752.AddConcreteDimensioningData(dim17252Con4);

            tableDimensioning.AddOrSet(dim7752);

            // Item 17952 measures across the other mirror pair about 2380, from 2381 to 2382, with
            // offset 10. Item 16152 does the same for 2383–2384 with offset 13.
            var dim17952 = tableDimensioning.CreateItem();
            dim17952.IsHorizontal = true;
            dim17952.FabricPieceKey = Key16.Parse("52");
            dim17952.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            dim17952.Key = Key16.Parse("17952");
            dim17952.FormulaKey = Key16.Parse("17900");

            var dim17952SizeData = dim17952.CreateSizeSpecificDimensioningData();
            dim17952SizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

            dim17952.AddSizeSpecificDimensioningData(dim17952SizeData);

            var dim17952Con1 = dim17952.CreateConcreteDimensioningData();
            dim17952Con1.StartGradingPointKey = Key16.Parse("2381");
            dim17952Con1.EndGradingPointKey = Key16.Parse("2382");
            dim17952Con1.Factor = 1;
            dim17952Con1.Offset = 10;

            dim17952.AddConcreteDimensioningData(dim17952Con1);

            tableDimensioning.AddOrSet(dim17952);


            // Unlike the items above, 7552 refers to a measurement through MeasurementKey (7500)
            // instead of a formula through FormulaKey. Its span runs from 2384 to 2346 with offset
            // 3.
            var dim7552Y = tableDimensioning.CreateItem();
            dim7552Y.IsHorizontal = true;
            dim7552Y.FabricPieceKey = Key16.Parse("52");
            dim7552Y.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            dim7552Y.Key = Key16.Parse("7552");
            dim7552Y.MeasurementKey = Key16.Parse("7500");

            var dim7552YSizeData = dim7552Y.CreateSizeSpecificDimensioningData();
            dim7552YSizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

            dim7552Y.AddSizeSpecificDimensioningData(dim7552YSizeData);

            var dim7552YConcrete = dim7552Y.CreateConcreteDimensioningData();
            dim7552YConcrete.StartGradingPointKey = Key16.Parse("2384");
            dim7552YConcrete.EndGradingPointKey = Key16.Parse("2346");
            dim7552YConcrete.Factor = 1;
            dim7552YConcrete.Offset = 3;

            dim7552Y.AddConcreteDimensioningData(dim7552YConcrete);

            tableDimensioning.AddOrSet(dim7552Y);

            // The first dimensioning item for fabric piece 61 refers to measurement 7600. It spans
            // 11304 to 11306 with offset 5. Both points are created in the piece-61 grading point
            // block below.
            var dim76Base = tableDimensioning.CreateItem();
            dim76Base.FabricPieceKey = Key16.Parse("61");
            dim76Base.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            dim76Base.Key = Key16.Parse("7661");
            dim76Base.MeasurementKey = Key16.Parse("7600");

            var dim76BaseSizeData = dim76Base.CreateSizeSpecificDimensioningData();
            dim76BaseSizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

            dim76Base.AddSizeSpecificDimensioningData(dim76BaseSizeData);

            var dim76BaseConcrete1 = dim76Base.CreateConcreteDimensioningData();
            dim76BaseConcrete1.StartGradingPointKey = Key16.Parse("11304");
            dim76BaseConcrete1.EndGradingPointKey = Key16.Parse("11306");
            dim76BaseConcrete1.Factor = 1;
            dim76BaseConcrete1.Offset = 5;

            dim76Base.AddConcreteDimensioningData(dim76BaseConcrete1);

            tableDimensioning.AddOrSet(dim76Base);

            // Item 16561 applies the summed formula 16500 to piece 61 over three consecutive pairs
            // of points: 11301→11302 with offset -4, 11303→11304 with offset 6, and 11305→11306
            // with offset 10. By key, these are exactly the three mirror pairs set up for piece 61
            // further down.
            var dim71652 = tableDimensioning.CreateItem();
            dim71652.IsHorizontal = true;
            dim71652.FabricPieceKey = Key16.Parse("61");
            dim71652.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            dim71652.Key = Key16.Parse("16561");
            dim71652.FormulaKey = Key16.Parse("16500");

            var dim71652SizeData = dim71652.CreateSizeSpecificDimensioningData();
            dim71652SizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

            dim71652.AddSizeSpecificDimensioningData(dim71652SizeData);

            var dim71652Concrete1 = dim71652.CreateConcreteDimensioningData();
            dim71652Concrete1.StartGradingPointKey = Key16.Parse("11301");
            dim71652Concrete1.EndGradingPointKey = Key16.Parse("11302");
            dim71652Concrete1.Factor = 1;
            dim71652Concrete1.Offset = -4;

            dim71652.AddConcreteDimensioningData(dim71652Concrete1);

            var dim71652Concrete2 = dim71652.CreateConcreteDimensioningData();
            dim71652Concrete2.StartGradingPointKey = Key16.Parse("11303");
            dim71652Concrete2.EndGradingPointKey = Key16.Parse("11304");
            dim71652Concrete2.Factor = 1;
            dim71652Concrete2.Offset = 6;

            dim71652.AddConcreteDimensioningData(dim71652Concrete2);

            var dim71652Concrete3 = dim71652.CreateConcreteDimensioningData();
            dim71652Concrete3.StartGradingPointKey = Key16.Parse("11305");
            dim71652Concrete3.EndGradingPointKey = Key16.Parse("11306");
            dim71652Concrete3.Factor = 1;
            dim71652Concrete3.Offset = 10;

            dim71652.AddConcreteDimensioningData(dim71652Concrete3);

            tableDimensioning.AddOrSet(dim71652);

            // Item 6261 refers to measurement 6200 and has five spans. All of them start at 11301
            // with offset -4, and they end at 11305, 11307, 11308, 11309 and 11310. Four of those
            // end points are created below without any dependencies.
            var dim6261 = tableDimensioning.CreateItem();
            dim6261.FabricPieceKey = Key16.Parse("61");
            dim6261.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            dim6261.Key = Key16.Parse("6261");
            dim6261.MeasurementKey = Key16.Parse("6200");

            var dim6261SizeData = dim6261.CreateSizeSpecificDimensioningData();
            dim6261SizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

            dim6261.AddSizeSpecificDimensioningData(dim6261SizeData);

            var dim6261Concrete1 = dim6261.CreateConcreteDimensioningData();
            dim6261Concrete1.StartGradingPointKey = Key16.Parse("11301");
            dim6261Concrete1.EndGradingPointKey = Key16.Parse("11305");
            dim6261Concrete1.Factor = 1;
            dim6261Concrete1.Offset = -4;

            dim6261.AddConcreteDimensioningData(dim6261Concrete1);

            var dim6261Concrete2 = dim6261.CreateConcreteDimensioningData();
            dim6261Concrete2.StartGradingPointKey = Key16.Parse("11301");
            dim6261Concrete2.EndGradingPointKey = Key16.Parse("11307");
            dim6261Concrete2.Factor = 1;
            dim6261Concrete2.Offset = -4;

            dim6261.AddConcreteDimensioningData(dim6261Concrete2);

            var dim6261Concrete3 = dim6261.CreateConcreteDimensioningData();
            dim6261Concrete3.StartGradingPointKey = Key16.Parse("11301");
            dim6261Concrete3.EndGradingPointKey = Key16.Parse("11308");
            dim6261Concrete3.Factor = 1;
            dim6261Concrete3.Offset = -4;

            dim6261.AddConcreteDimensioningData(dim6261Concrete3);

            var dim6261Concrete4 = dim6261.CreateConcreteDimensioningData();
            dim6261Concrete4.StartGradingPointKey = Key16.Parse("11301");
            dim6261Concrete4.EndGradingPointKey = Key16.Parse("11309");
            dim6261Concrete4.Factor = 1;
            dim6261Concrete4.Offset = -4;

            dim6261.AddConcreteDimensioningData(dim6261Concrete4);

            var dim6261Concrete5 = dim6261.CreateConcreteDimensioningData();
            dim6261Concrete5.StartGradingPointKey = Key16.Parse("11301");
            dim6261Concrete5.EndGradingPointKey = Key16.Parse("11310");
            dim6261Concrete5.Factor = 1;
            dim6261Concrete5.Offset = -4;

            dim6261.AddConcreteDimensioningData(dim6261Concrete5);

            tableDimensioning.AddOrSet(dim6261);


            // GradingPoint
            var tableGradingPoint = shapeData.Grading.TableGradingPoint;
            var gp2361 = tableGradingPoint.CreateItem();
            gp2361.FabricPieceKey = Key16.Parse("52");
            // Each dependency is built with CreateDependency on its owning point, configured, and
            // then attached with AddDependency. For a Mirror dependency, the Mirrored field names
            // the partner point, and the Axis field, where it is set, names the point mirrored
            // about.
            var gp2361Dep1 = gp2361.CreateDependency(GradingPointDependendyKind.Mirror);
            gp2361Dep1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gp2361Dep1.KindMirrorGradingPointMirrored = Key16.Parse("2362");
            gp2361.AddDependency(gp2361Dep1);
            gp2361.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gp2361.Key = Key16.Parse("2361");

            tableGradingPoint.AddOrSet(gp2361);

            var gp2362 = tableGradingPoint.CreateItem();
            gp2362.FabricPieceKey = Key16.Parse("52");
            var gp2362Dep1 = gp2362.CreateDependency(GradingPointDependendyKind.Mirror);
            gp2362Dep1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gp2362Dep1.KindMirrorGradingPointMirrored = Key16.Parse("2361");
            gp2362.AddDependency(gp2362Dep1);
            gp2362.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gp2362.Key = Key16.Parse("2362");

            tableGradingPoint.AddOrSet(gp2362);

            // Point 2380 is the Row1 origin of piece 52, and the other points of the piece are
            // arranged around it. It is stored with AddOrSet first, and its five dependencies are
            // then added to the same object: axis links to the pairs 2381/2382, 2383/2384 and
            // 2385/2386, a vertical position link to 65483, and a horizontal position link to
            // 2381.
            var gp2380 = tableGradingPoint.CreateItem();
            gp2380.FabricPieceKey = Key16.Parse("52");
            gp2380.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gp2380.Key = Key16.Parse("2380");
            gp2380.OriginKind = OriginKind.Row1;

            tableGradingPoint.AddOrSet(gp2380);

            var gp2380Dep1 = gp2380.CreateDependency(GradingPointDependendyKind.Axis);
            gp2380Dep1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gp2380Dep1.KindAxisGradingPoint1 = Key16.Parse("2381");
            gp2380Dep1.KindAxisGradingPoint2 = Key16.Parse("2382");
            gp2380.AddDependency(gp2380Dep1);

            var gp2380Dep2 = gp2380.CreateDependency(GradingPointDependendyKind.Axis);
            gp2380Dep2.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gp2380Dep2.KindAxisGradingPoint1 = Key16.Parse("2383");
            gp2380Dep2.KindAxisGradingPoint2 = Key16.Parse("2384");
            gp2380.AddDependency(gp2380Dep2);

            var gp2380Dep3 = gp2380.CreateDependency(GradingPointDependendyKind.Axis);
            gp2380Dep3.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gp2380Dep3.KindAxisGradingPoint1 = Key16.Parse("2385");
            gp2380Dep3.KindAxisGradingPoint2 = Key16.Parse("2386");
            gp2380.AddDependency(gp2380Dep3);

            var gp2380Dep4 = gp2380.CreateDependency(GradingPointDependendyKind.Position);
            gp2380Dep4.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gp2380Dep4.KindPositionGradingPoint = Key16.Parse("65483");
            gp2380.AddDependency(gp2380Dep4);

            var gp2380Dep5 = gp2380.CreateDependency(GradingPointDependendyKind.Position);
            gp2380Dep5.Orientation = GradingPointDependencyOrientation.OnHorizontalAxis;
            gp2380Dep5.KindPositionGradingPoint = Key16.Parse("2381");
            gp2380.AddDependency(gp2380Dep5);

            // Point 65483 is read from the table by key, not created, so the input must already
            // contain it. After this step, 2380 and 65483 each carry a vertical position
            // dependency on the other.
            var gp65483 = tableGradingPoint[Key16.Parse("65483")];
            var gp65483Dep1 = gp65483.CreateDependency(GradingPointDependendyKind.Position);
            gp65483Dep1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gp65483Dep1.KindPositionGradingPoint = Key16.Parse("2380");
            gp65483.AddDependency(gp65483Dep1);

            // Point 2381 mirrors 2382 about 2380 and also carries a horizontal position dependency
            // on 2380, while 2380 carries one on 2381. Its partner 2382 gets only the mirror link.
            var gp2381 = tableGradingPoint.CreateItem();
            gp2381.FabricPieceKey = Key16.Parse("52");
            var gp2381Dep1 = gp2381.CreateDependency(GradingPointDependendyKind.Mirror);
            gp2381Dep1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gp2381Dep1.KindMirrorGradingPointMirrored = Key16.Parse("2382");
            gp2381Dep1.KindMirrorGradingPointAxis = Key16.Parse("2380");
            gp2381.AddDependency(gp2381Dep1);
            var gp2381Dep2 = gp2381.CreateDependency(GradingPointDependendyKind.Position);
            gp2381Dep2.Orientation = GradingPointDependencyOrientation.OnHorizontalAxis;
            gp2381Dep2.KindPositionGradingPoint = Key16.Parse("2380");
            gp2381.AddDependency(gp2381Dep2);
            gp2381.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gp2381.Key = Key16.Parse("2381");

            tableGradingPoint.AddOrSet(gp2381);

            var gp2382 = tableGradingPoint.CreateItem();
            gp2382.FabricPieceKey = Key16.Parse("52");
            var gp2382Dep1 = gp2382.CreateDependency(GradingPointDependendyKind.Mirror);
            gp2382Dep1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gp2382Dep1.KindMirrorGradingPointMirrored = Key16.Parse("2381");
            gp2382Dep1.KindMirrorGradingPointAxis = Key16.Parse("2380");
            gp2382.AddDependency(gp2382Dep1);
            gp2382.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gp2382.Key = Key16.Parse("2382");

            tableGradingPoint.AddOrSet(gp2382);

            // Pairs 2383/2384 and 2385/2386 repeat the 2381/2382 setup without the extra position
            // link. Each point names its partner and axis point 2380, so the relation is declared
            // from both sides.
            var gp2383 = tableGradingPoint.CreateItem();
            gp2383.FabricPieceKey = Key16.Parse("52");
            var gp2383Dep1 = gp2383.CreateDependency(GradingPointDependendyKind.Mirror);
            gp2383Dep1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gp2383Dep1.KindMirrorGradingPointMirrored = Key16.Parse("2384");
            gp2383Dep1.KindMirrorGradingPointAxis = Key16.Parse("2380");
            gp2383.AddDependency(gp2383Dep1);
            gp2383.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gp2383.Key = Key16.Parse("2383");

            tableGradingPoint.AddOrSet(gp2383);

            var gp2384 = tableGradingPoint.CreateItem();
            gp2384.FabricPieceKey = Key16.Parse("52");
            var gp2384Dep1 = gp2384.CreateDependency(GradingPointDependendyKind.Mirror);
            gp2384Dep1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gp2384Dep1.KindMirrorGradingPointMirrored = Key16.Parse("2383");
            gp2384Dep1.KindMirrorGradingPointAxis = Key16.Parse("2380");
            gp2384.AddDependency(gp2384Dep1);
            gp2384.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gp2384.Key = Key16.Parse("2384");

            tableGradingPoint.AddOrSet(gp2384);

            var gp2385 = tableGradingPoint.CreateItem();
            gp2385.FabricPieceKey = Key16.Parse("52");
            var gp2385Dep1 = gp2385.CreateDependency(GradingPointDependendyKind.Mirror);
            gp2385Dep1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gp2385Dep1.KindMirrorGradingPointMirrored = Key16.Parse("2386");
            gp2385Dep1.KindMirrorGradingPointAxis = Key16.Parse("2380");
            gp2385.AddDependency(gp2385Dep1);
            gp2385.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gp2385.Key = Key16.Parse("2385");

            tableGradingPoint.AddOrSet(gp2385);

            var gp2386 = tableGradingPoint.CreateItem();
            gp2386.FabricPieceKey = Key16.Parse("52");
            var gp2386Dep1 = gp2386.CreateDependency(GradingPointDependendyKind.Mirror);
            gp2386Dep1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gp2386Dep1.KindMirrorGradingPointMirrored = Key16.Parse("2385");
            gp2386Dep1.KindMirrorGradingPointAxis = Key16.Parse("2380");
            gp2386.AddDependency(gp2386Dep1);
            gp2386.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gp2386.Key = Key16.Parse("2386");

            tableGradingPoint.AddOrSet(gp2386);

            // Point 65474 is the Start origin of piece 61. Its position dependency on 11301 is the
            // only one in this method that leaves Orientation unset. Shape-61 mark 1 is placed at
            // this point.
            var gp61lox = tableGradingPoint.CreateItem();
            gp61lox.FabricPieceKey = Key16.Parse("61");
            gp61lox.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gp61lox.OriginKind = OriginKind.Start;
            var gp65474Dep1 = gp61lox.CreateDependency(GradingPointDependendyKind.Position);
            gp65474Dep1.KindPositionGradingPoint = Key16.Parse("11301");
            gp61lox.AddDependency(gp65474Dep1);
            gp61lox.Key = Key16.Parse("65474");

            tableGradingPoint.AddOrSet(gp61lox);

            // In this block the variable names do not match the keys they receive: gp11302 gets
            // 11301, gp11304 gets 11303, gp11303 gets 11302, and gp11301 gets 11304. Read by Key,
            // the points form mutual mirror pairs 11301/11302 and 11303/11304, as 11305/11306 do
            // below, and none names an axis point. The point keyed 11301 also depends on 65474 by
            // position, while 65474 depends on it.
            var gp11302 = tableGradingPoint.CreateItem();
            gp11302.FabricPieceKey = Key16.Parse("61");
            var gp11302Dep1 = gp11302.CreateDependency(GradingPointDependendyKind.Mirror);
            gp11302Dep1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gp11302Dep1.KindMirrorGradingPointMirrored = Key16.Parse("11302");
            gp11302.AddDependency(gp11302Dep1);
            gp11302.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            var gp11302Dep2 = gp11302.CreateDependency(GradingPointDependendyKind.Position);
            gp11302Dep2.KindPositionGradingPoint = Key16.Parse("65474");
            gp11302.AddDependency(gp11302Dep2);
            gp11302.Key = Key16.Parse("11301");

            tableGradingPoint.AddOrSet(gp11302);

            var gp11304 = tableGradingPoint.CreateItem();
            gp11304.FabricPieceKey = Key16.Parse("61");
            var gp11302Dep3 = gp11304.CreateDependency(GradingPointDependendyKind.Mirror);
            gp11302Dep3.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gp11302Dep3.KindMirrorGradingPointMirrored = Key16.Parse("11304");
            gp11304.AddDependency(gp11302Dep3);
            gp11304.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gp11304.Key = Key16.Parse("11303");

            tableGradingPoint.AddOrSet(gp11304);

            var gp11303 = tableGradingPoint.CreateItem();
            gp11303.FabricPieceKey = Key16.Parse("61");
            var gp11303Dep1 = gp11303.CreateDependency(GradingPointDependendyKind.Mirror);
            gp11303Dep1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gp11303Dep1.KindMirrorGradingPointMirrored = Key16.Parse("11301");
            gp11303.AddDependency(gp11303Dep1);
            gp11303.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gp11303.Key = Key16.Parse("11302");

            tableGradingPoint.AddOrSet(gp11303);

            var gp11301 = tableGradingPoint.CreateItem();
            gp11301.FabricPieceKey = Key16.Parse("61");
            var gp11301Dep1 = gp11301.CreateDependency(GradingPointDependendyKind.Mirror);
            gp11301Dep1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gp11301Dep1.KindMirrorGradingPointMirrored = Key16.Parse("11303");
            gp11301.AddDependency(gp11301Dep1);
            gp11301.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gp11301.Key = Key16.Parse("11304");

            tableGradingPoint.AddOrSet(gp11301);

            var gp11305 = tableGradingPoint.CreateItem();
            gp11305.FabricPieceKey = Key16.Parse("61");
            var gp11305Dep1 = gp11305.CreateDependency(GradingPointDependendyKind.Mirror);
            gp11305Dep1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gp11305Dep1.KindMirrorGradingPointMirrored = Key16.Parse("11306");
            gp11305.AddDependency(gp11305Dep1);
            gp11305.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gp11305.Key = Key16.Parse("11305");

            tableGradingPoint.AddOrSet(gp11305);

            var gp11306 = tableGradingPoint.CreateItem();
            gp11306.FabricPieceKey = Key16.Parse("61");
            var gp11306Dep1 = gp11306.CreateDependency(GradingPointDependendyKind.Mirror);
            gp11306Dep1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gp11306Dep1.KindMirrorGradingPointMirrored = Key16.Parse("11305");
            gp11306.AddDependency(gp11306Dep1);
            gp11306.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gp11306.Key = Key16.Parse("11306");

            tableGradingPoint.AddOrSet(gp11306);

            var gp11307 = tableGradingPoint.CreateItem();
            gp11307.FabricPieceKey = Key16.Parse("61");
            gp11307.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gp11307.Key = Key16.Parse("11307");

            tableGradingPoint.AddOrSet(gp11307);

            var gp11308 = tableGradingPoint.CreateItem();
            gp11308.FabricPieceKey = Key16.Parse("61");
            gp11308.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gp11308.Key = Key16.Parse("11308");

            tableGradingPoint.AddOrSet(gp11308);

            var gp11309 = tableGradingPoint.CreateItem();
            gp11309.FabricPieceKey = Key16.Parse("61");
            gp11309.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gp11309.Key = Key16.Parse("11309");

            tableGradingPoint.AddOrSet(gp11309);

            var gp11310 = tableGradingPoint.CreateItem();
            gp11310.FabricPieceKey = Key16.Parse("61");
            gp11310.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gp11310.Key = Key16.Parse("11310");

            tableGradingPoint.AddOrSet(gp11310);

            var gp11312 = tableGradingPoint.CreateItem();
            gp11312.FabricPieceKey = Key16.Parse("61");
            gp11312.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gp11312.Key = Key16.Parse("11312");

            tableGradingPoint.AddOrSet(gp11312);


            // TableFabricPiece
            var tableFabricPiece = shapeData.Grading.TableFabricPiece;
            // Piece 61 is the only fabric piece this method creates; piece 52 is only referenced.
            // It is a master part positioned at the right, with vertical reference point 11303 and
            // linking-row stitch length key 4200, which may be placed at any position above. Its
            // protection-row and fill actions are given as GUID-based UnionKeKeyOrId values.
            var fp61 = tableFabricPiece.CreateItem();
            fp61.ShapeKind = SingleShapeKind.MasterPart;
            fp61.PositionAtBody = SingleShapePositionAtBody.Right;
            fp61.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            fp61.VerticalReferenceGradingPointKey = Key16.Parse("11303");
            fp61.LinkingRowStitchLengthKey = Key16.Parse("4200");
            fp61.LinkingRowPosition = LinkingRowPositionKind.AnyPositionAbove;
            fp61.ProtectionRowsRef.WithCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("89daf70e-31a5-471b-acd0-0c801bcc22b1");
            fp61.ProtectionRowsRef.WithoutCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("bc9b7399-2988-4d39-b70c-bdb283586409");
            fp61.FillKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("2d8cf4ba-6604-4f39-aeac-216c032b581c");
            fp61.Key = Key16.Parse("61");
            fp61.Name = "gid:{933953e6-e20e-4230-9eb8-803adc0381a0}";

            tableFabricPiece.AddOrSet(fp61);

            // ShapeSize
            var shpSize = shapeData.ShapeSizes.FirstOrDefault(size => size.Id == Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));

            // FirstShape
            var shp52 = shpSize.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 52);

            // Shape 52_S01
            var shp52BaseElement = shp52.BaseShapeElement;
            // Picks the first base-element line key that is a multiple of 200. For example, 36000
            // % 200 == 0 is chosen, while 36100 % 200 == 100 is skipped. That key is the anchor
            // for inserting 36100.
            var key52BaseElement36000 = shp52BaseElement.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);

            // 36100 is inserted relative to the anchor found above, while 36200 is added with
            // AddShapeLineKey. The base element thus refers to the two lines created below at
            // points 2361 and 2362.
            shp52BaseElement.InsertShapeLineKey(new Key16(36100), key52BaseElement36000);
            shp52BaseElement.AddShapeLineKey(new Key16(36200));

            // Adds a Left element to shape 52 with neither geometry nor attributes mirrored. Its
            // origin is axis point 2380, and its normal and fade-out ZIndex are both 2023000000.
            var shp52SplitLeftRecto = shp52.CreateAdditionalShapeElement(ShapeElementType.Left);
            shp52SplitLeftRecto.GeometryMirrorType = MirrorKind.NotMirrored;
            shp52SplitLeftRecto.AttributesMirrorType = MirrorKind.NotMirrored;
            shp52SplitLeftRecto.OriginGradingPointKey = Key16.Parse("2380");
            shp52SplitLeftRecto.ZIndex = 2023000000;
            shp52SplitLeftRecto.ZIndexFadeOut = 2023000000;

            // Keys are added in two groups: first the lines without a line location (38100, 38300,
            // 38500), then their RightHalf partners (38200, 38400, 38600). Each key must match a
            // line stored in TableShapeLine below.
            shp52SplitLeftRecto.AddShapeLineKey(new Key16(38100));
            shp52SplitLeftRecto.AddShapeLineKey(new Key16(38300));
            shp52SplitLeftRecto.AddShapeLineKey(new Key16(38500));
            shp52SplitLeftRecto.AddShapeLineKey(new Key16(38200));
            shp52SplitLeftRecto.AddShapeLineKey(new Key16(38400));
            shp52SplitLeftRecto.AddShapeLineKey(new Key16(38600));

            // TableShapeLine 52_S01
            var shpLine52 = shp52.TableShapeLine;

            var shpLIne36100 = shpLine52.CreateItem();
            shpLIne36100.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shpLIne36100.LineSteppingXInStitches = 0;
            shpLIne36100.LineSteppingYInStitches = 0;
            shpLIne36100.SteppingFactor = 0;
            shpLIne36100.LineSizeXInStitches = -3;
            shpLIne36100.LineSizeYInStitches = 0;
            shpLIne36100.LineSizeXInCm = -1;
            shpLIne36100.LineSizeYInCm = 0;
            shpLIne36100.SteppingFactorHandKnitting = 0;
            shpLIne36100.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            shpLIne36100.GradingPointKey = Key16.Parse("2361");
            shpLIne36100.Key = Key16.Parse("36100");
            shpLIne36100.ItemColor = new DataColor("#ffc04000");

            shpLine52.AddOrSet(shpLIne36100);

            var shpLIne36200 = shpLine52.CreateItem();
            shpLIne36200.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shpLIne36200.LineLocationForMainLine = LineLocation.RightHalf;
            shpLIne36200.LineSteppingXInStitches = 0;
            shpLIne36200.LineSteppingYInStitches = 0;
            shpLIne36200.SteppingFactor = 0;
            shpLIne36200.LineSizeXInStitches = -3;
            shpLIne36200.LineSizeYInStitches = 0;
            shpLIne36200.LineSizeXInCm = -1;
            shpLIne36200.LineSizeYInCm = 0;
            shpLIne36200.SteppingFactorHandKnitting = 0;
            shpLIne36200.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            shpLIne36200.GradingPointKey = Key16.Parse("2362");
            shpLIne36200.Key = Key16.Parse("36200");
            shpLIne36200.ItemColor = new DataColor("#ff8c632b");

            shpLine52.AddOrSet(shpLIne36200);

            var shpLIne36300 = shpLine52.CreateItem();
            shpLIne36300.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shpLIne36300.LineSteppingXInStitches = 0;
            shpLIne36300.LineSteppingYInStitches = 0;
            shpLIne36300.LineSizeXInStitches = -5;
            shpLIne36300.LineSizeYInStitches = 0;
            shpLIne36300.LineSizeXInCm = -2;
            shpLIne36300.LineSizeYInCm = 0;
            shpLIne36300.SteppingFactorHandKnitting = 0;
            shpLIne36300.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            shpLIne36300.IsDynamicLineFunction = true;
            shpLIne36300.Narrowing.Width = 1;
            shpLIne36300.Narrowing.FillingUnionKeyOrId = new PatternData.UnionKeKeyOrId(ConstantId.PetinetAsNarrowingModule);
            shpLIne36300.GradingPointKey = Key16.Parse("2381");
            shpLIne36300.FadeOut.Width = 1;
            shpLIne36300.CurveParameterForMainLine.StepWidthNarrowing = 2;
            shpLIne36300.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
            shpLIne36300.CurveParameterForMainLine.MinStepHeightAtEnd = 4;
            shpLIne36300.Key = Key16.Parse("38100");
            shpLIne36300.ItemColor = new DataColor("#ffc04000");

            shpLine52.AddOrSet(shpLIne36300);

            var shpLIne36500 = shpLine52.CreateItem();
            shpLIne36500.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shpLIne36500.LineLocationForMainLine = LineLocation.RightHalf;
            shpLIne36500.LineSteppingXInStitches = 0;
            shpLIne36500.LineSteppingYInStitches = 0;
            shpLIne36500.LineSizeXInStitches = -5;
            shpLIne36500.LineSizeYInStitches = 0;
            shpLIne36500.LineSizeXInCm = -2;
            shpLIne36500.LineSizeYInCm = 0;
            shpLIne36500.SteppingFactorHandKnitting = 0;
            shpLIne36500.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            shpLIne36500.IsDynamicLineFunction = true;
            shpLIne36500.Narrowing.Width = 1;
            shpLIne36500.Narrowing.FillingUnionKeyOrId = new PatternData.UnionKeKeyOrId(ConstantId.PetinetAsNarrowingModule);
            shpLIne36500.GradingPointKey = Key16.Parse("2382");
            shpLIne36500.FadeOut.Width = 1;
            shpLIne36500.CurveParameterForMainLine.StepWidthNarrowing = 2;
            shpLIne36500.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
            shpLIne36500.CurveParameterForMainLine.MinStepHeightAtEnd = 4;
            shpLIne36500.Key = Key16.Parse("38200");
            shpLIne36500.ItemColor = new DataColor("#ff8c632b");

            shpLine52.AddOrSet(shpLIne36500);

            var shpLIne36700 = shpLine52.CreateItem();
            shpLIne36700.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
            shpLIne36700.LineSteppingXInStitches = 0;
            shpLIne36700.LineSteppingYInStitches = 0;
            shpLIne36700.SteppingFactor = 0;
            shpLIne36700.LineSizeXInStitches = -10;
            shpLIne36700.LineSizeYInStitches = 10;
            shpLIne36700.LineSizeXInCm = -2.5;
            shpLIne36700.LineSizeYInCm = 2;
            shpLIne36700.SteppingFactorHandKnitting = 0;
            shpLIne36700.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            shpLIne36700.IsDynamicLineFunction = false;
            shpLIne36700.Narrowing.Width = 1;
            shpLIne36700.Narrowing.FillingUnionKeyOrId = new PatternData.UnionKeKeyOrId(ConstantId.PetinetAsNarrowingModule);
            shpLIne36700.GradingPointKey = Key16.Parse("2383");
            shpLIne36700.FadeOut.Width = 1;
            shpLIne36700.CurveParameterForMainLine.StepWidthNarrowing = 0;
            shpLIne36700.CurveParameterForMainLine.MinStepHeightNarrowing = 0;
            shpLIne36700.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
            shpLIne36700.Key = Key16.Parse("38300");
            shpLIne36700.ItemColor = new DataColor("#ff80c0c0");

            shpLine52.AddOrSet(shpLIne36700);

            var shpLIne36900 = shpLine52.CreateItem();
            shpLIne36900.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
            shpLIne36900.LineLocationForMainLine = LineLocation.RightHalf;
            shpLIne36900.LineSteppingXInStitches = 0;
            shpLIne36900.LineSteppingYInStitches = 0;
            shpLIne36900.SteppingFactor = 0;
            shpLIne36900.LineSizeXInStitches = -10;
            shpLIne36900.LineSizeYInStitches = 10;
            shpLIne36900.LineSizeXInCm = -2.5;
            shpLIne36900.LineSizeYInCm = 2;
            shpLIne36900.SteppingFactorHandKnitting = 0;
            shpLIne36900.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            shpLIne36900.IsDynamicLineFunction = false;
            shpLIne36900.Narrowing.Width = 1;
            shpLIne36900.Narrowing.FillingUnionKeyOrId = new PatternData.UnionKeKeyOrId(ConstantId.PetinetAsNarrowingModule);
            shpLIne36900.GradingPointKey = Key16.Parse("2384");
            shpLIne36900.FadeOut.Width = 1;
            shpLIne36900.CurveParameterForMainLine.StepWidthNarrowing = 0;
            shpLIne36900.CurveParameterForMainLine.MinStepHeightNarrowing = 0;
            shpLIne36900.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
            shpLIne36900.Key = Key16.Parse("38400");
            shpLIne36900.ItemColor = new DataColor("#ff80c0c0");

            shpLine52.AddOrSet(shpLIne36900);

            var shpLIne37100 = shpLine52.CreateItem();
            shpLIne37100.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shpLIne37100.LineSteppingXInStitches = 0;
            shpLIne37100.LineSteppingYInStitches = 0;
            shpLIne37100.LineSizeXInStitches = 18;
            shpLIne37100.LineSizeYInStitches = 0;
            shpLIne37100.LineSizeXInCm = 6;
            shpLIne37100.LineSizeYInCm = 0;
            shpLIne37100.SteppingFactorHandKnitting = 0;
            shpLIne37100.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            shpLIne37100.IsDynamicLineFunction = true;
            shpLIne37100.Narrowing.Width = 1;
            shpLIne37100.Narrowing.FillingUnionKeyOrId = new PatternData.UnionKeKeyOrId(ConstantId.PetinetAsNarrowingModule);
            shpLIne37100.GradingPointKey = Key16.Parse("2385");
            shpLIne37100.FadeOut.Width = 1;
            shpLIne37100.CurveParameterForMainLine.StepWidthNarrowing = 2;
            shpLIne37100.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
            shpLIne37100.CurveParameterForMainLine.MinStepHeightAtEnd = 4;
            shpLIne37100.Key = Key16.Parse("38500");
            shpLIne37100.ItemColor = new DataColor("#ffc04000");

            shpLine52.AddOrSet(shpLIne37100);

            var shpLIne37300 = shpLine52.CreateItem();
            shpLIne37300.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shpLIne37300.LineLocationForMainLine = LineLocation.RightHalf;
            shpLIne37300.LineSteppingXInStitches = 0;
            shpLIne37300.LineSteppingYInStitches = 0;
            shpLIne37300.LineSizeXInStitches = 18;
            shpLIne37300.LineSizeYInStitches = 0;
            shpLIne37300.LineSizeXInCm = 6;
            shpLIne37300.LineSizeYInCm = 0;
            shpLIne37300.SteppingFactorHandKnitting = 0;
            shpLIne37300.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            shpLIne37300.IsDynamicLineFunction = true;
            shpLIne37300.Narrowing.Width = 1;
            shpLIne37300.Narrowing.FillingUnionKeyOrId = new PatternData.UnionKeKeyOrId(ConstantId.PetinetAsNarrowingModule);
            shpLIne37300.GradingPointKey = Key16.Parse("2386");
            shpLIne37300.FadeOut.Width = 1;
            shpLIne37300.CurveParameterForMainLine.StepWidthNarrowing = 2;
            shpLIne37300.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
            shpLIne37300.CurveParameterForMainLine.MinStepHeightAtEnd = 4;
            shpLIne37300.Key = Key16.Parse("38600");
            shpLIne37300.ItemColor = new DataColor("#ff8c632b");

            shpLine52.AddOrSet(shpLIne37300);

            // TableShapeMark 52_S01
            var shpMark52 = shp52.TableShapeMark;

            // The single shape-52 mark is a free knitting-element mark at axis point 2380, with
            // the Row1 origin for all sizes. Its key comes from GetNextFreeKey, while every
            // shape-61 mark gets a fixed key.
            var shpMark52Tools = shpMark52.CreateItem();
            shpMark52Tools.GradingPointKey = Key16.Parse("2380");
            shpMark52Tools.MarkContentKind = MarkContentKind.KnittingElement;
            shpMark52Tools.OriginPointAllSizes = OriginKind.Row1;
            shpMark52Tools.ShapeMarkKind = ShapeMarkKind.Free;
            shpMark52Tools.Key = shpMark52.GetNextFreeKey();

            shpMark52.AddOrSet(shpMark52Tools);

            // SecondShape
            var shp61 = shapeData.CreateNewSingleShape(shpSize);
            shp61.CreateBaseShapeElement();
            shp61.SetDimension(150, 190);
            shp61.ShapeInputType = ShapeInputType.Grading;
            shp61.FabricPieceKey = Key16.Parse("61");

            // Shape 52_S02
            var shp61BaseElement = shp61.BaseShapeElement;
            // Base-element keys are added in three groups: the lines without a location (30100 to
            // 30900), their RightHalf partners (30200 to 30800), and then 31000 and 31200, which
            // are also RightHalf. Every key here has a matching line stored in TableShapeLine
            // below.
            shp61BaseElement.GeometryMirrorType = MirrorKind.NotMirrored;

            shp61BaseElement.AddShapeLineKey(new Key16(30100));
            shp61BaseElement.AddShapeLineKey(new Key16(30300));
            shp61BaseElement.AddShapeLineKey(new Key16(30500));
            shp61BaseElement.AddShapeLineKey(new Key16(30700));
            shp61BaseElement.AddShapeLineKey(new Key16(30900));

            shp61BaseElement.AddShapeLineKey(new Key16(30200));
            shp61BaseElement.AddShapeLineKey(new Key16(30400));
            shp61BaseElement.AddShapeLineKey(new Key16(30600));
            shp61BaseElement.AddShapeLineKey(new Key16(30800));

            shp61BaseElement.AddShapeLineKey(new Key16(31000));
            shp61BaseElement.AddShapeLineKey(new Key16(31200));

            // TableShapeLine 52_S02
            var shpLine61 = shp61.TableShapeLine;

            var shpLine30100 = shpLine61.CreateItem();
            shpLine30100.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shpLine30100.LineSteppingXInStitches = 72;
            shpLine30100.LineSteppingYInStitches = 0;
            shpLine30100.LineSizeXInStitches = 72;
            shpLine30100.LineSizeYInStitches = 0;
            shpLine30100.LineSizeXInCm = 24;
            shpLine30100.LineSizeYInCm = 0;
            shpLine30100.SteppingFactorHandKnitting = 0;
            shpLine30100.IsDynamicLineFunction = true;
            shpLine30100.GradingPointKey = Key16.Parse("11301");
            shpLine30100.Key = Key16.Parse("30100");
            shpLine30100.FadeOut.Width = 0;
            shpLine30100.FadeOut.FillingKnittingElementKeyOrId = PatternData.UnionKeKeyOrId.Parse(Guid.Empty.ToString());
            shpLine30100.StitchLengthBorderWidthFront = 0;
            shpLine30100.StitchLengthBorderWidthRear = 0;
            shpLine30100.StitchLengthBorderKeyFront = Key16.Empty;
            shpLine30100.StitchLengthBorderKeyRear = Key16.Empty;

            shpLine61.AddOrSet(shpLine30100);

            var shpLine30300 = shpLine61.CreateItem();
            shpLine30300.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shpLine30300.LineSteppingXInStitches = 0;
            shpLine30300.LineSteppingYInStitches = 6;
            shpLine30300.LineSizeXInStitches = 0;
            shpLine30300.LineSizeYInStitches = 6;
            shpLine30300.LineSizeXInCm = 0;
            shpLine30300.LineSizeYInCm = 2;
            shpLine30300.SteppingFactorHandKnitting = 0;
            shpLine30300.IsDynamicLineFunction = true;
            shpLine30300.GradingPointKey = Key16.Parse("11303");
            shpLine30300.IsStartForMainLine = true;
            shpLine30300.Key = Key16.Parse("30300");
            shpLine30300.FadeOut.Width = 0;
            shpLine30300.FadeOut.FillingKnittingElementKeyOrId = PatternData.UnionKeKeyOrId.Parse(Guid.Empty.ToString());
            shpLine30300.StitchLengthBorderWidthFront = 0;
            shpLine30300.StitchLengthBorderWidthRear = 0;
            shpLine30300.StitchLengthBorderKeyFront = Key16.Empty;
            shpLine30300.StitchLengthBorderKeyRear = Key16.Empty;

            shpLine61.AddOrSet(shpLine30300);

            // From here on, variable names and keys differ again: shpLine30500 gets key 30200,
            // shpLine30600 gets 30400, and so on. Only the Key value links a line to the base
            // element and to other lines.
            var shpLine30500 = shpLine61.CreateItem();
            shpLine30500.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shpLine30500.LineLocationForMainLine = LineLocation.RightHalf;
            shpLine30500.LineSteppingXInStitches = 72;
            shpLine30500.LineSteppingYInStitches = 0;
            shpLine30500.LineSizeXInStitches = 72;
            shpLine30500.LineSizeYInStitches = 0;
            shpLine30500.LineSizeXInCm = 24;
            shpLine30500.LineSizeYInCm = 0;
            shpLine30500.SteppingFactorHandKnitting = 0;
            shpLine30500.IsDynamicLineFunction = true;
            shpLine30500.GradingPointKey = Key16.Parse("11302");
            shpLine30500.Key = Key16.Parse("30200");
            shpLine30500.ItemColor = new DataColor("#ffffffa4");
            shpLine30500.FadeOut.Width = 0;
            shpLine30500.FadeOut.FillingKnittingElementKeyOrId = PatternData.UnionKeKeyOrId.Parse(Guid.Empty.ToString());
            shpLine30500.StitchLengthBorderWidthFront = 0;
            shpLine30500.StitchLengthBorderWidthRear = 0;
            shpLine30500.StitchLengthBorderKeyFront = Key16.Empty;
            shpLine30500.StitchLengthBorderKeyRear = Key16.Empty;

            shpLine61.AddOrSet(shpLine30500);

            var shpLine30600 = shpLine61.CreateItem();
            shpLine30600.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shpLine30600.LineLocationForMainLine = LineLocation.RightHalf;
            shpLine30600.LineSteppingXInStitches = 0;
            shpLine30600.LineSteppingYInStitches = 6;
            shpLine30600.LineSizeXInStitches = 0;
            shpLine30600.LineSizeYInStitches = 6;
            shpLine30600.LineSizeXInCm = 0;
            shpLine30600.LineSizeYInCm = 2;
            shpLine30600.SteppingFactorHandKnitting = 0;
            shpLine30600.IsDynamicLineFunction = true;
            shpLine30600.GradingPointKey = Key16.Parse("11304");
            shpLine30600.IsStartForMainLine = true;
            shpLine30600.Key = Key16.Parse("30400");
            shpLine30600.ItemColor = new DataColor("#ffffffa4");
            shpLine30600.FadeOut.Width = 0;
            shpLine30600.FadeOut.FillingKnittingElementKeyOrId = PatternData.UnionKeKeyOrId.Parse(Guid.Empty.ToString());
            shpLine30600.StitchLengthBorderWidthFront = 0;
            shpLine30600.StitchLengthBorderWidthRear = 0;
            shpLine30600.StitchLengthBorderKeyFront = Key16.Empty;
            shpLine30600.StitchLengthBorderKeyRear = Key16.Empty;

            shpLine61.AddOrSet(shpLine30600);

            var shpLine30700 = shpLine61.CreateItem();
            shpLine30700.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shpLine30700.LineSteppingXInStitches = 0;
            shpLine30700.LineSteppingYInStitches = 3;
            shpLine30700.LineSizeXInStitches = 0;
            shpLine30700.LineSizeYInStitches = 3;
            shpLine30700.LineSizeXInCm = 0;
            shpLine30700.LineSizeYInCm = 1;
            shpLine30700.SteppingFactorHandKnitting = 0;
            shpLine30700.IsDynamicLineFunction = true;
            shpLine30700.GradingPointKey = Key16.Parse("11305");
            shpLine30700.Key = Key16.Parse("30500");
            shpLine30700.ItemColor = new DataColor("#ff4040e0");
            shpLine30700.FadeOut.Width = 0;
            shpLine30700.FadeOut.FillingKnittingElementKeyOrId = PatternData.UnionKeKeyOrId.Parse(Guid.Empty.ToString());
            shpLine30700.StitchLengthBorderWidthFront = 0;
            shpLine30700.StitchLengthBorderWidthRear = 0;
            shpLine30700.StitchLengthBorderKeyFront = Key16.Empty;
            shpLine30700.StitchLengthBorderKeyRear = Key16.Empty;

            shpLine61.AddOrSet(shpLine30700);

            var shpLine30800 = shpLine61.CreateItem();
            shpLine30800.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shpLine30800.LineLocationForMainLine = LineLocation.RightHalf;
            shpLine30800.LineSteppingXInStitches = 0;
            shpLine30800.LineSteppingYInStitches = 3;
            shpLine30800.LineSizeXInStitches = 0;
            shpLine30800.LineSizeYInStitches = 3;
            shpLine30800.LineSizeXInCm = 0;
            shpLine30800.LineSizeYInCm = 1;
            shpLine30800.SteppingFactorHandKnitting = 0;
            shpLine30800.IsDynamicLineFunction = true;
            shpLine30800.GradingPointKey = Key16.Parse("11306");
            shpLine30800.Key = Key16.Parse("30600");
            shpLine30800.ItemColor = new DataColor("#ff408080");
            shpLine30800.FadeOut.Width = 0;
            shpLine30800.FadeOut.FillingKnittingElementKeyOrId = PatternData.UnionKeKeyOrId.Parse(Guid.Empty.ToString());
            shpLine30800.StitchLengthBorderWidthFront = 0;
            shpLine30800.StitchLengthBorderWidthRear = 0;
            shpLine30800.StitchLengthBorderKeyFront = Key16.Empty;
            shpLine30800.StitchLengthBorderKeyRear = Key16.Empty;

            shpLine61.AddOrSet(shpLine30800);

            // The four lines at points 11307 to 11310, and the one at 11312, each have an X
            // stepping of -48 stitches but a size of -30 stitches (-10 cm). None of them has a
            // line function.
            var shpLine30900 = shpLine61.CreateItem();
            shpLine30900.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shpLine30900.LineSteppingXInStitches = -48;
            shpLine30900.LineSteppingYInStitches = 0;
            shpLine30900.LineSizeXInStitches = -30;
            shpLine30900.LineSizeYInStitches = 0;
            shpLine30900.LineSizeXInCm = -10;
            shpLine30900.LineSizeYInCm = 0;
            shpLine30900.SteppingFactorHandKnitting = 0;
            shpLine30900.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            shpLine30900.GradingPointKey = Key16.Parse("11307");
            shpLine30900.AddShapeMarkKey(new Key16(10001));
            shpLine30900.Key = Key16.Parse("30700");
            shpLine30900.ItemColor = new DataColor("#ffc04000");
            shpLine30900.FadeOut.Width = 0;
            shpLine30900.FadeOut.FillingKnittingElementKeyOrId = PatternData.UnionKeKeyOrId.Parse(Guid.Empty.ToString());
            shpLine30900.StitchLengthBorderWidthFront = 0;
            shpLine30900.StitchLengthBorderWidthRear = 0;
            shpLine30900.StitchLengthBorderKeyFront = Key16.Empty;
            shpLine30900.StitchLengthBorderKeyRear = Key16.Empty;

            shpLine61.AddOrSet(shpLine30900);

            var shpLine31100 = shpLine61.CreateItem();
            shpLine31100.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shpLine31100.LineLocationForMainLine = LineLocation.RightHalf;
            shpLine31100.LineSteppingXInStitches = -48;
            shpLine31100.LineSteppingYInStitches = 0;
            shpLine31100.LineSizeXInStitches = -30;
            shpLine31100.LineSizeYInStitches = 0;
            shpLine31100.LineSizeXInCm = -10;
            shpLine31100.LineSizeYInCm = 0;
            shpLine31100.SteppingFactorHandKnitting = 0;
            shpLine31100.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            shpLine31100.GradingPointKey = Key16.Parse("11308");
            shpLine31100.Key = Key16.Parse("30800");
            shpLine31100.ItemColor = new DataColor("#ff8c632b");
            shpLine31100.FadeOut.Width = 0;
            shpLine31100.FadeOut.FillingKnittingElementKeyOrId = PatternData.UnionKeKeyOrId.Parse(Guid.Empty.ToString());
            shpLine31100.StitchLengthBorderWidthFront = 0;
            shpLine31100.StitchLengthBorderWidthRear = 0;
            shpLine31100.StitchLengthBorderKeyFront = Key16.Empty;
            shpLine31100.StitchLengthBorderKeyRear = Key16.Empty;

            shpLine61.AddOrSet(shpLine31100);

            var shpLine31300 = shpLine61.CreateItem();
            shpLine31300.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shpLine31300.LineSteppingXInStitches = -48;
            shpLine31300.LineSteppingYInStitches = 0;
            shpLine31300.LineSizeXInStitches = -30;
            shpLine31300.LineSizeYInStitches = 0;
            shpLine31300.LineSizeXInCm = -10;
            shpLine31300.LineSizeYInCm = 0;
            shpLine31300.SteppingFactorHandKnitting = 0;
            shpLine31300.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            shpLine31300.GradingPointKey = Key16.Parse("11309");
            shpLine31300.AddShapeMarkKey(new Key16(10002));
            shpLine31300.Key = Key16.Parse("30900");
            shpLine31300.ItemColor = new DataColor("#ffc04000");
            shpLine31300.FadeOut.Width = 0;
            shpLine31300.FadeOut.FillingKnittingElementKeyOrId = PatternData.UnionKeKeyOrId.Parse(Guid.Empty.ToString());
            shpLine31300.StitchLengthBorderWidthFront = 0;
            shpLine31300.StitchLengthBorderWidthRear = 0;
            shpLine31300.StitchLengthBorderKeyFront = Key16.Empty;
            shpLine31300.StitchLengthBorderKeyRear = Key16.Empty;

            shpLine61.AddOrSet(shpLine31300);

            var shpLine31500 = shpLine61.CreateItem();
            shpLine31500.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shpLine31500.LineLocationForMainLine = LineLocation.RightHalf;
            shpLine31500.LineSteppingXInStitches = -48;
            shpLine31500.LineSteppingYInStitches = 0;
            shpLine31500.LineSizeXInStitches = -30;
            shpLine31500.LineSizeYInStitches = 0;
            shpLine31500.LineSizeXInCm = -10;
            shpLine31500.LineSizeYInCm = 0;
            shpLine31500.SteppingFactorHandKnitting = 0;
            shpLine31500.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            shpLine31500.GradingPointKey = Key16.Parse("11310");
            shpLine31500.AddShapeMarkKey(new Key16(10003));
            shpLine31500.Key = Key16.Parse("31000");
            shpLine31500.ItemColor = new DataColor("#ff8c632b");
            shpLine31500.FadeOut.Width = 0;
            shpLine31500.FadeOut.FillingKnittingElementKeyOrId = PatternData.UnionKeKeyOrId.Parse(Guid.Empty.ToString());
            shpLine31500.StitchLengthBorderWidthFront = 0;
            shpLine31500.StitchLengthBorderWidthRear = 0;
            shpLine31500.StitchLengthBorderKeyFront = Key16.Empty;
            shpLine31500.StitchLengthBorderKeyRear = Key16.Empty;

            shpLine61.AddOrSet(shpLine31500);

            var shpLine31700 = shpLine61.CreateItem();
            shpLine31700.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shpLine31700.LineLocationForMainLine = LineLocation.RightHalf;
            shpLine31700.LineSteppingXInStitches = -48;
            shpLine31700.LineSteppingYInStitches = 0;
            shpLine31700.LineSizeXInStitches = -30;
            shpLine31700.LineSizeYInStitches = 0;
            shpLine31700.LineSizeXInCm = -10;
            shpLine31700.LineSizeYInCm = 0;
            shpLine31700.SteppingFactorHandKnitting = 0;
            shpLine31700.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            shpLine31700.GradingPointKey = Key16.Parse("11312");
            shpLine31700.AddShapeMarkKey(new Key16(10004));
            shpLine31700.Key = Key16.Parse("31200");
            shpLine31700.ItemColor = new DataColor("#ff8c632b");
            shpLine31700.FadeOut.Width = 0;
            shpLine31700.FadeOut.FillingKnittingElementKeyOrId = PatternData.UnionKeKeyOrId.Parse(Guid.Empty.ToString());
            shpLine31700.StitchLengthBorderWidthFront = 0;
            shpLine31700.StitchLengthBorderWidthRear = 0;
            shpLine31700.StitchLengthBorderKeyFront = Key16.Empty;
            shpLine31700.StitchLengthBorderKeyRear = Key16.Empty;

            shpLine61.AddOrSet(shpLine31700);

            // TableShapeMark 52_S02
            var shpMark61 = shp61.TableShapeMark;

            // Mark 1 is a knitting-element mark at piece-61 origin point 65474, using the Start
            // origin for all sizes.
            var shpMark652Base = shpMark61.CreateItem();
            shpMark652Base.GradingPointKey = Key16.Parse("65474");
            shpMark652Base.MarkContentKind = MarkContentKind.KnittingElement;
            shpMark652Base.OriginPointAllSizes = OriginKind.Start;
            shpMark652Base.Key = Key16.Parse("1");

            shpMark61.AddOrSet(shpMark652Base);

            // Marks 10001 to 10004 are line-dependent. They are placed from the line that lists
            // them, at its end or start, with an offset of 0.3 units and 1 stitch in X, and they
            // carry grading point key 0. All four use the same knitting element and are anchored
            // at RightTop.
            var shpMark1001 = shpMark61.CreateItem();
            shpMark1001.ShapeMarkKind = ShapeMarkKind.LineDependend;
            shpMark1001.PositionAtShapeLine = ShapeMarkLinePos.AtEndPosition;
            shpMark1001.KnittingElement = UnionKeKeyOrId.Parse("7818be39-6538-4128-8113-5dd8aca12807");
            shpMark1001.OffsetInUnitAtShapeLine = new Position<double>(0.3, 0);
            shpMark1001.GradingPointKey = Key16.Parse("0");
            shpMark1001.OffsetInStitchesAtShapeLine = new Position<int>(1, 0);
            shpMark1001.Key = Key16.Parse("10001");
            shpMark1001.Alignment = ShapeSideAnchor.RightTop;

            shpMark61.AddOrSet(shpMark1001);

            var shpMark1002 = shpMark61.CreateItem();
            shpMark1002.ShapeMarkKind = ShapeMarkKind.LineDependend;
            shpMark1002.PositionAtShapeLine = ShapeMarkLinePos.AtEndPosition;
            shpMark1002.KnittingElement = UnionKeKeyOrId.Parse("7818be39-6538-4128-8113-5dd8aca12807");
            shpMark1002.OffsetInUnitAtShapeLine = new Position<double>(0.3, 0);
            shpMark1002.GradingPointKey = Key16.Parse("0");
            shpMark1002.OffsetInStitchesAtShapeLine = new Position<int>(1, 0);
            shpMark1002.Key = Key16.Parse("10002");
            shpMark1002.Alignment = ShapeSideAnchor.RightTop;

            shpMark61.AddOrSet(shpMark1002);

            var shpMark1003 = shpMark61.CreateItem();
            shpMark1003.ShapeMarkKind = ShapeMarkKind.LineDependend;
            shpMark1003.PositionAtShapeLine = ShapeMarkLinePos.AtStartPosition;
            shpMark1003.KnittingElement = UnionKeKeyOrId.Parse("7818be39-6538-4128-8113-5dd8aca12807");
            shpMark1003.OffsetInUnitAtShapeLine = new Position<double>(0.3, 0);
            shpMark1003.GradingPointKey = Key16.Parse("0");
            shpMark1003.OffsetInStitchesAtShapeLine = new Position<int>(1, 0);
            shpMark1003.Key = Key16.Parse("10003");
            shpMark1003.Alignment = ShapeSideAnchor.RightTop;

            shpMark61.AddOrSet(shpMark1003);

            // Mark 10004 is the last item written. No step afterwards checks that every referenced
            // key exists, so a mark or grading point key removed here simply stays referenced.
            var shpMark1004 = shpMark61.CreateItem();
            shpMark1004.ShapeMarkKind = ShapeMarkKind.LineDependend;
            shpMark1004.PositionAtShapeLine = ShapeMarkLinePos.AtStartPosition;
            shpMark1004.KnittingElement = UnionKeKeyOrId.Parse("7818be39-6538-4128-8113-5dd8aca12807");
            shpMark1004.OffsetInUnitAtShapeLine = new Position<double>(0.3, 0);
            shpMark1004.GradingPointKey = Key16.Parse("0");
            shpMark1004.OffsetInStitchesAtShapeLine = new Position<int>(1, 0);
            shpMark1004.Key = Key16.Parse("10004");
            shpMark1004.Alignment = ShapeSideAnchor.RightTop;

            shpMark61.AddOrSet(shpMark1004);
        }
    }
}
