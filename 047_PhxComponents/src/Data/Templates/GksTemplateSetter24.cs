/*
 * Fills a shape collection with one fixed pattern template for a single size. It writes body
 * measurements, formulas, dimensionings, grading points and a fabric piece into the grading
 * tables, and appends formula keys to the "MeasurementSequence" metadata. It then extends the
 * outlines of the existing pieces 51 and 52 and builds a new single shape for piece 61 with its
 * lines and marks. Each table entry is made the same way: CreateItem on the table, set fields,
 * attach any size-specific, concrete or dependency sub-records, then AddOrSet back into that
 * table. Entries are linked only through Key16 values and one shared size Guid, so keys named in
 * one section must match the keys defined in another.
 */
using System;
using System.Linq;
using Phx.Components.Data.Templates;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.Templates
{
    /// <summary>
    /// Class to set template data.
    /// You can add object of this class to the directory Phoenix.Components.Data.Templates.
    /// </summary>
    [System.Runtime.InteropServices.Guid("82032a1c-ab9b-49ce-ade3-73a4b1ea1235")]
    public sealed class GksTemplateSetter24 : IGksTemplateSetter
    {
        #region Public methods

        /// <summary>
        /// SetTemplateDataFirst.
        /// This method initializes the data collection with the content of a pattern template.
        /// </summary>
        /// <param name="shapeData">Shape data. Will be written in that.</param>
        public void SetTemplateData(IShapeCollection shapeData)
        {
            // The selected size Guid is repeated literally in every ShapeSizeId below and in the
            // size lookup near the end. Changing it here alone would leave the size-specific
            // records pointing at a different size than the selected one.
            shapeData.Grading.SelectedShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

            // Each measurement item made by CreateItem is filled in, given its size-specific
            // record, and only then passed to AddOrSet on this same table at the end of its block.
            var tableMeasurement = shapeData.Grading.TableMeasurement;

            // Körpermaße

            var newItemRefMeasurementWithFormula = tableMeasurement.CreateItem();
            // The same control Guid is assigned to every measurement, formula, dimensioning,
            // grading point, fabric piece and new shape in this method, so all template entries
            // share one shape type control.
            newItemRefMeasurementWithFormula.IsPrintOut = true;
            newItemRefMeasurementWithFormula.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");

            // Key 5700 is the measurement that formula 18200 reads as [M5700], and the one
            // dimensioning 5752 on piece 52 names as its MeasurementKey.
            newItemRefMeasurementWithFormula.Key = Key16.Parse("5700");
            newItemRefMeasurementWithFormula.Description = "gid:{27c87e65-03f1-45f2-a909-0c2ca49123a0}";

            // The size-specific record is created from the item, given the template size Guid and
            // a length of 12 cm, and attached to the item before the item itself is stored in the
            // table.
            var sizeSpecificItemRefMeasurementWithFormula = newItemRefMeasurementWithFormula.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecificItemRefMeasurementWithFormula.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecificItemRefMeasurementWithFormula.LengthInCm = 12;
            newItemRefMeasurementWithFormula.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificItemRefMeasurementWithFormula);
            tableMeasurement.AddOrSet(newItemRefMeasurementWithFormula);

            newItemRefMeasurementWithFormula = tableMeasurement.CreateItem();
            newItemRefMeasurementWithFormula.IsPrintOut = true;
            newItemRefMeasurementWithFormula.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");

            newItemRefMeasurementWithFormula.Key = Key16.Parse("5700");
            newItemRefMeasurementWithFormula.Description = "gid:{27c87e65-03f1-45f2-a909-0c2ca49123a0}";

            sizeSpecificItemRefMeasurementWithFormula = newItemRefMeasurementWithFormula.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecificItemRefMeasurementWithFormula.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecificItemRefMeasurementWithFormula.LengthInCm = 12;
            newItemRefMeasurementWithFormula.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificItemRefMeasurementWithFormula);
            tableMeasurement.AddOrSet(newItemRefMeasurementWithFormula);

            // Formula items have their own table. Formulas refer to other formulas by key as
            // [F<key>] tokens, as 16500 does with 18200 and 18300, and to measurements as [M<key>]
            // tokens.
            var tableFormula = shapeData.Grading.TableFormula;

            // Formeln

            // Formula_Einheimische_Maße
            //---------------------------
            var newItemRefFormula = tableFormula.CreateItem();
            // 16500 is twice 18200 plus twice 18300. For example, with 18200 at 13 and 18300 at 10
            // it gives 26 + 20 = 46.
            newItemRefFormula.FormulaExpression = "[F18200]*2+[F18300]*2";
            // UsedMeasurementOrFormula lists the keys the expression reads. In every list in this
            // method the flag is true for a key written as [M...] and false for a key written as
            // [F...], so both entries here are false.
            newItemRefFormula.UsedMeasurementOrFormula = new[]
            {
                new UsedMeasurementOrFormulaReference(false, new Key16(18200)),
                new UsedMeasurementOrFormulaReference(false, new Key16(18300))
            };
            newItemRefFormula.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");

            // Key 16500 is what dimensioning 16561 on piece 61 names as its FormulaKey, and it is
            // the first key appended to the measurement sequence further down.
            newItemRefFormula.Key = Key16.Parse("16500");
            newItemRefFormula.Description = "gid:{23b25722-92bb-448f-9078-2a7b43669c98}";

            // Each formula also gets one size-specific record for the template size. All three
            // formula records set LengthInCm to -1.0, while the measurement records above carry
            // 12.
            var sizeSpecificItemRefFormula = newItemRefFormula.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecificItemRefFormula.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecificItemRefFormula.LengthInCm = -1.0;
            newItemRefFormula.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificItemRefFormula);
            tableFormula.AddOrSet(newItemRefFormula);

            // Formula_Beine
            //---------------
            newItemRefFormula = tableFormula.CreateItem();
            // Formula 18200 takes the square root of [M5700] squared plus half of [M5600] squared,
            // then subtracts the [P0.2] term. With M5700 = 12 and, say, M5600 = 10, Sqrt(144 + 25)
            // = 13 before that subtraction.
            newItemRefFormula.FormulaExpression = "Sqrt(Pow([M5700],2)+Pow(([M5600])/2,2))-[P0.2]";
            // Both measurement keys carry true. The [P0.2] token has no entry in this list, and
            // neither does [P0.5] in the next formula.
            newItemRefFormula.UsedMeasurementOrFormula = new[]
            {
                new UsedMeasurementOrFormulaReference(true, new Key16(5700)),
                new UsedMeasurementOrFormulaReference(true, new Key16(5600))
            };
            newItemRefFormula.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");

            // Key 18200 matches the [F18200] token of formula 16500, and is the second key
            // appended to the measurement sequence.
            newItemRefFormula.Key = Key16.Parse("18200");
            newItemRefFormula.Description = "gid:{b319a93d-f588-4c7e-932c-182abff9b6cf}";

            // Same pattern as for 16500: one record for the template size with LengthInCm -1.0,
            // attached before AddOrSet.
            sizeSpecificItemRefFormula = newItemRefFormula.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecificItemRefFormula.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecificItemRefFormula.LengthInCm = -1.0;
            newItemRefFormula.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificItemRefFormula);
            tableFormula.AddOrSet(newItemRefFormula);
            newItemRefFormula = tableFormula.CreateItem();
            // Formula 18300 combines [M5800] with half of what remains of [M5600] after [F16100],
            // adds half of [F16100] back and subtracts the [P0.5] term. With M5800 = 12, M5600 =
            // 26 and F16100 = 16: (26 - 16) / 2 = 5, Sqrt(144 + 25) = 13, plus 16 / 2 = 8 gives 21
            // before that subtraction.
            newItemRefFormula.FormulaExpression = "Sqrt(Pow([M5800],2)+Pow(([M5600]-[F16100])/2,2))+[F16100]/2-[P0.5]";
            // The two measurement keys carry true and formula key 16100 carries false, following
            // the same M/F rule as the other lists.
            newItemRefFormula.UsedMeasurementOrFormula = new[]
            {
                new UsedMeasurementOrFormulaReference(true, new Key16(5800)),
                new UsedMeasurementOrFormulaReference(true, new Key16(5600)),
                new UsedMeasurementOrFormulaReference(false, new Key16(16100)),
                new UsedMeasurementOrFormulaReference(false, new Key16(16100))
            };
            newItemRefFormula.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");

            // Key 18300 matches the [F18300] token of formula 16500, and is the last key appended
            // to the measurement sequence.
            newItemRefFormula.Key = Key16.Parse("18300");
            newItemRefFormula.Description = "gid:{0c75f80a-b397-4da8-998d-f74b41b9a9c0}";

            // The record is attached to the item before AddOrSet, so the formula enters the table
            // together with its template-size data.
            sizeSpecificItemRefFormula = newItemRefFormula.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecificItemRefFormula.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecificItemRefFormula.LengthInCm = -1.0;
            newItemRefFormula.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificItemRefFormula);
            tableFormula.AddOrSet(newItemRefFormula);

            // Each dimensioning ties one measurement or formula key to one fabric piece and to
            // grading-point segments. Every key here equals its measurement or formula key plus
            // the fabric piece key, for example 5600 + 51 = 5651 and 16500 + 61 = 16561.
            var tableDimensioning = shapeData.Grading.TableDimensioning;

            // Bemaßungen

            // M5600_Breite_Brust
            // ------------------
            var newItemRefDimensioning = tableDimensioning.CreateItem();
            // IsHorizontal is assigned only on 5651, 7551, 16151 and 16561. The other four
            // dimensionings never set it.
            newItemRefDimensioning.IsHorizontal = true;
            newItemRefDimensioning.FabricPieceKey = Key16.Parse("51");
            newItemRefDimensioning.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");

            newItemRefDimensioning.Key = Key16.Parse("5651");
            newItemRefDimensioning.MeasurementKey = Key16.Parse("5600");

            // The size-specific record holds the corrections for the template size, here -1 cm and
            // -5 stitches. Dimensionings 7551, 5752, 7661, 16561 and 6261 attach a record that
            // carries only the size Guid and no correction.
            var sizeSpecificItemRefDimensioning = newItemRefDimensioning.CreateSizeSpecificDimensioningData();
            sizeSpecificItemRefDimensioning.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecificItemRefDimensioning.CorrectionInCm = -1;
            sizeSpecificItemRefDimensioning.CorrectionInStitches = -5;
            newItemRefDimensioning.AddSizeSpecificDimensioningData(sizeSpecificItemRefDimensioning);

            // A concrete record names the segment the dimension spans, from grading point 1352 to
            // 1351. A dimensioning can hold several such records, as 5851, 16561 and 6261 do.
            var concreteItemRefDimensioning = newItemRefDimensioning.CreateConcreteDimensioningData();
            concreteItemRefDimensioning.StartGradingPointKey = Key16.Parse("1352");
            concreteItemRefDimensioning.EndGradingPointKey = Key16.Parse("1351");
            // Every concrete record in this method uses Factor 1, so only the offsets differ
            // between them: 12, 4, 10, 8, 8, 0, 5, -4, 6, 10, -4, -4 and -4, in the order they are
            // added.
            concreteItemRefDimensioning.Factor = 1;
            concreteItemRefDimensioning.Offset = 12;
            newItemRefDimensioning.AddConcreteDimensioningData(concreteItemRefDimensioning);
            tableDimensioning.AddOrSet(newItemRefDimensioning);

            // Dimensioning 7551 spans from 1351 to 1361 on piece 51. 1361 is one of the mirrored
            // grading points defined in the grading-point table below.
            newItemRefDimensioning = tableDimensioning.CreateItem();
            newItemRefDimensioning.IsHorizontal = true;
            newItemRefDimensioning.FabricPieceKey = Key16.Parse("51");
            newItemRefDimensioning.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");

            newItemRefDimensioning.Key = Key16.Parse("7551");
            newItemRefDimensioning.MeasurementKey = Key16.Parse("7500");

            // This size-specific record sets only the size Guid. It is still attached, like every
            // dimensioning here, before the item is stored.
            sizeSpecificItemRefDimensioning = newItemRefDimensioning.CreateSizeSpecificDimensioningData();
            sizeSpecificItemRefDimensioning.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            newItemRefDimensioning.AddSizeSpecificDimensioningData(sizeSpecificItemRefDimensioning);

            concreteItemRefDimensioning = newItemRefDimensioning.CreateConcreteDimensioningData();
            concreteItemRefDimensioning.StartGradingPointKey = Key16.Parse("1351");
            concreteItemRefDimensioning.EndGradingPointKey = Key16.Parse("1361");
            concreteItemRefDimensioning.Factor = 1;
            concreteItemRefDimensioning.Offset = 4;
            newItemRefDimensioning.AddConcreteDimensioningData(concreteItemRefDimensioning);
            tableDimensioning.AddOrSet(newItemRefDimensioning);

            // 16151 sets FormulaKey rather than MeasurementKey, so it dimensions formula 16100
            // instead of a measurement. 16561 below does the same for formula 16500.
            newItemRefDimensioning = tableDimensioning.CreateItem();
            newItemRefDimensioning.IsHorizontal = true;
            newItemRefDimensioning.FabricPieceKey = Key16.Parse("51");
            newItemRefDimensioning.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");

            newItemRefDimensioning.Key = Key16.Parse("16151");
            newItemRefDimensioning.FormulaKey = Key16.Parse("16100");

            sizeSpecificItemRefDimensioning = newItemRefDimensioning.CreateSizeSpecificDimensioningData();
            sizeSpecificItemRefDimensioning.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // Corrections for this one are -2 cm and -11 stitches, applied to the segment between
            // the mirrored pair 1363 and 1364.
            sizeSpecificItemRefDimensioning.CorrectionInCm = -2;
            sizeSpecificItemRefDimensioning.CorrectionInStitches = -11;
            newItemRefDimensioning.AddSizeSpecificDimensioningData(sizeSpecificItemRefDimensioning);

            concreteItemRefDimensioning = newItemRefDimensioning.CreateConcreteDimensioningData();
            concreteItemRefDimensioning.StartGradingPointKey = Key16.Parse("1363");
            concreteItemRefDimensioning.EndGradingPointKey = Key16.Parse("1364");
            concreteItemRefDimensioning.Factor = 1;
            concreteItemRefDimensioning.Offset = 10;
            newItemRefDimensioning.AddConcreteDimensioningData(concreteItemRefDimensioning);
            tableDimensioning.AddOrSet(newItemRefDimensioning);

            // Dimensioning 5851 does not set IsHorizontal. It carries two concrete segments that
            // both start at 1352, ending at 1364 and 1366, each with Offset 8.
            newItemRefDimensioning = tableDimensioning.CreateItem();
            newItemRefDimensioning.FabricPieceKey = Key16.Parse("51");
            newItemRefDimensioning.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");

            newItemRefDimensioning.Key = Key16.Parse("5851");
            newItemRefDimensioning.MeasurementKey = Key16.Parse("5800");

            sizeSpecificItemRefDimensioning = newItemRefDimensioning.CreateSizeSpecificDimensioningData();
            sizeSpecificItemRefDimensioning.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecificItemRefDimensioning.CorrectionInCm = -0.5;
            sizeSpecificItemRefDimensioning.CorrectionInStitches = -2;
            newItemRefDimensioning.AddSizeSpecificDimensioningData(sizeSpecificItemRefDimensioning);

            // Both concrete records are created from the same item and added one after another, so
            // the item holds two segments when it reaches AddOrSet.
            concreteItemRefDimensioning = newItemRefDimensioning.CreateConcreteDimensioningData();
            concreteItemRefDimensioning.StartGradingPointKey = Key16.Parse("1352");
            concreteItemRefDimensioning.EndGradingPointKey = Key16.Parse("1364");
            concreteItemRefDimensioning.Factor = 1;
            concreteItemRefDimensioning.Offset = 8;
            newItemRefDimensioning.AddConcreteDimensioningData(concreteItemRefDimensioning);

            concreteItemRefDimensioning = newItemRefDimensioning.CreateConcreteDimensioningData();
            concreteItemRefDimensioning.StartGradingPointKey = Key16.Parse("1352");
            concreteItemRefDimensioning.EndGradingPointKey = Key16.Parse("1366");
            concreteItemRefDimensioning.Factor = 1;
            concreteItemRefDimensioning.Offset = 8;
            newItemRefDimensioning.AddConcreteDimensioningData(concreteItemRefDimensioning);
            tableDimensioning.AddOrSet(newItemRefDimensioning);

            // This is the only dimensioning on piece 52. It measures 5700 between grading points
            // 2361 and 2354, with Offset 0 and no correction.
            newItemRefDimensioning = tableDimensioning.CreateItem();
            newItemRefDimensioning.FabricPieceKey = Key16.Parse("52");
            newItemRefDimensioning.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");

            newItemRefDimensioning.Key = Key16.Parse("5752");
            newItemRefDimensioning.MeasurementKey = Key16.Parse("5700");

            sizeSpecificItemRefDimensioning = newItemRefDimensioning.CreateSizeSpecificDimensioningData();
            sizeSpecificItemRefDimensioning.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            newItemRefDimensioning.AddSizeSpecificDimensioningData(sizeSpecificItemRefDimensioning);

            concreteItemRefDimensioning = newItemRefDimensioning.CreateConcreteDimensioningData();
            concreteItemRefDimensioning.StartGradingPointKey = Key16.Parse("2361");
            concreteItemRefDimensioning.EndGradingPointKey = Key16.Parse("2354");
            concreteItemRefDimensioning.Factor = 1;
            concreteItemRefDimensioning.Offset = 0;
            newItemRefDimensioning.AddConcreteDimensioningData(concreteItemRefDimensioning);
            tableDimensioning.AddOrSet(newItemRefDimensioning);

            // The last three dimensionings belong to piece 61, the piece built as a new single
            // shape further down. Their grading points 11301 to 11308 are defined in the
            // grading-point table below.
            newItemRefDimensioning = tableDimensioning.CreateItem();
            newItemRefDimensioning.FabricPieceKey = Key16.Parse("61");
            newItemRefDimensioning.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");

            newItemRefDimensioning.Key = Key16.Parse("7661");
            newItemRefDimensioning.MeasurementKey = Key16.Parse("7600");

            sizeSpecificItemRefDimensioning = newItemRefDimensioning.CreateSizeSpecificDimensioningData();
            sizeSpecificItemRefDimensioning.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            newItemRefDimensioning.AddSizeSpecificDimensioningData(sizeSpecificItemRefDimensioning);

            // 7661 spans 11304 to 11306, with Offset 5.
            concreteItemRefDimensioning = newItemRefDimensioning.CreateConcreteDimensioningData();
            concreteItemRefDimensioning.StartGradingPointKey = Key16.Parse("11304");
            concreteItemRefDimensioning.EndGradingPointKey = Key16.Parse("11306");
            concreteItemRefDimensioning.Factor = 1;
            concreteItemRefDimensioning.Offset = 5;
            newItemRefDimensioning.AddConcreteDimensioningData(concreteItemRefDimensioning);
            tableDimensioning.AddOrSet(newItemRefDimensioning);

            // 16561 spans three segments of the piece 61 outline, each between a grading point and
            // its mirror partner (11301/11302, 11303/11304, 11305/11306), with offsets -4, 6 and
            // 10.
            newItemRefDimensioning = tableDimensioning.CreateItem();
            newItemRefDimensioning.IsHorizontal = true;
            newItemRefDimensioning.FabricPieceKey = Key16.Parse("61");
            newItemRefDimensioning.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");

            newItemRefDimensioning.Key = Key16.Parse("16561");
            newItemRefDimensioning.FormulaKey = Key16.Parse("16500");

            sizeSpecificItemRefDimensioning = newItemRefDimensioning.CreateSizeSpecificDimensioningData();
            sizeSpecificItemRefDimensioning.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            newItemRefDimensioning.AddSizeSpecificDimensioningData(sizeSpecificItemRefDimensioning);

            concreteItemRefDimensioning = newItemRefDimensioning.CreateConcreteDimensioningData();
            concreteItemRefDimensioning.StartGradingPointKey = Key16.Parse("11301");
            concreteItemRefDimensioning.EndGradingPointKey = Key16.Parse("11302");
            concreteItemRefDimensioning.Factor = 1;
            concreteItemRefDimensioning.Offset = -4;
            newItemRefDimensioning.AddConcreteDimensioningData(concreteItemRefDimensioning);

            concreteItemRefDimensioning = newItemRefDimensioning.CreateConcreteDimensioningData();
            concreteItemRefDimensioning.StartGradingPointKey = Key16.Parse("11303");
            concreteItemRefDimensioning.EndGradingPointKey = Key16.Parse("11304");
            concreteItemRefDimensioning.Factor = 1;
            concreteItemRefDimensioning.Offset = 6;
            newItemRefDimensioning.AddConcreteDimensioningData(concreteItemRefDimensioning);

            concreteItemRefDimensioning = newItemRefDimensioning.CreateConcreteDimensioningData();
            concreteItemRefDimensioning.StartGradingPointKey = Key16.Parse("11305");
            concreteItemRefDimensioning.EndGradingPointKey = Key16.Parse("11306");
            concreteItemRefDimensioning.Factor = 1;
            concreteItemRefDimensioning.Offset = 10;
            newItemRefDimensioning.AddConcreteDimensioningData(concreteItemRefDimensioning);
            tableDimensioning.AddOrSet(newItemRefDimensioning);

            // 6261 measures 6200 from the common start 11301 to three different end points, 11305,
            // 11307 and 11308, each with Offset -4 and no correction.
            newItemRefDimensioning = tableDimensioning.CreateItem();
            newItemRefDimensioning.FabricPieceKey = Key16.Parse("61");
            newItemRefDimensioning.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");

            newItemRefDimensioning.Key = Key16.Parse("6261");
            newItemRefDimensioning.MeasurementKey = Key16.Parse("6200");

            sizeSpecificItemRefDimensioning = newItemRefDimensioning.CreateSizeSpecificDimensioningData();
            sizeSpecificItemRefDimensioning.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            newItemRefDimensioning.AddSizeSpecificDimensioningData(sizeSpecificItemRefDimensioning);

            concreteItemRefDimensioning = newItemRefDimensioning.CreateConcreteDimensioningData();
            concreteItemRefDimensioning.StartGradingPointKey = Key16.Parse("11301");
            concreteItemRefDimensioning.EndGradingPointKey = Key16.Parse("11305");
            concreteItemRefDimensioning.Factor = 1;
            concreteItemRefDimensioning.Offset = -4;
            newItemRefDimensioning.AddConcreteDimensioningData(concreteItemRefDimensioning);

            concreteItemRefDimensioning = newItemRefDimensioning.CreateConcreteDimensioningData();
            concreteItemRefDimensioning.StartGradingPointKey = Key16.Parse("11301");
            concreteItemRefDimensioning.EndGradingPointKey = Key16.Parse("11307");
            concreteItemRefDimensioning.Factor = 1;
            concreteItemRefDimensioning.Offset = -4;
            newItemRefDimensioning.AddConcreteDimensioningData(concreteItemRefDimensioning);

            concreteItemRefDimensioning = newItemRefDimensioning.CreateConcreteDimensioningData();
            concreteItemRefDimensioning.StartGradingPointKey = Key16.Parse("11301");
            concreteItemRefDimensioning.EndGradingPointKey = Key16.Parse("11308");
            concreteItemRefDimensioning.Factor = 1;
            concreteItemRefDimensioning.Offset = -4;
            newItemRefDimensioning.AddConcreteDimensioningData(concreteItemRefDimensioning);
            tableDimensioning.AddOrSet(newItemRefDimensioning);

            // Grading points are declared per fabric piece. Most carry a Mirror dependency on the
            // vertical axis naming a partner point, and each partner names the first point back,
            // so both members of a pair must change together when a key changes.
            var tableGradingPoint = shapeData.Grading.TableGradingPoint;

            // Messpunkte

            // Messpunkte_Fabrikationsteil_51
            // ------------------------------
            var newItemRefGradingPoint = tableGradingPoint.CreateItem();
            newItemRefGradingPoint.FabricPieceKey = Key16.Parse("51");

            // Dependencies follow the same sequence as table items: CreateDependency with the
            // kind, set orientation and partner key, then AddDependency on the same point.
            var findItemRefGradingPointDependency = newItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            findItemRefGradingPointDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            findItemRefGradingPointDependency.KindMirrorGradingPointMirrored = Key16.Parse("1362");
            newItemRefGradingPoint.AddDependency(findItemRefGradingPointDependency);

            newItemRefGradingPoint.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");

            newItemRefGradingPoint.Key = Key16.Parse("1361");
            tableGradingPoint.AddOrSet(newItemRefGradingPoint);

            newItemRefGradingPoint = tableGradingPoint.CreateItem();
            newItemRefGradingPoint.FabricPieceKey = Key16.Parse("51");

            findItemRefGradingPointDependency = newItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            findItemRefGradingPointDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            findItemRefGradingPointDependency.KindMirrorGradingPointMirrored = Key16.Parse("1361");
            newItemRefGradingPoint.AddDependency(findItemRefGradingPointDependency);

            newItemRefGradingPoint.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");

            newItemRefGradingPoint.Key = Key16.Parse("1362");
            tableGradingPoint.AddOrSet(newItemRefGradingPoint);

            newItemRefGradingPoint = tableGradingPoint.CreateItem();
            newItemRefGradingPoint.FabricPieceKey = Key16.Parse("51");

            findItemRefGradingPointDependency = newItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            findItemRefGradingPointDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            findItemRefGradingPointDependency.KindMirrorGradingPointMirrored = Key16.Parse("1364");
            newItemRefGradingPoint.AddDependency(findItemRefGradingPointDependency);

            newItemRefGradingPoint.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");

            newItemRefGradingPoint.Key = Key16.Parse("1363");
            tableGradingPoint.AddOrSet(newItemRefGradingPoint);

            newItemRefGradingPoint = tableGradingPoint.CreateItem();
            newItemRefGradingPoint.FabricPieceKey = Key16.Parse("51");

            findItemRefGradingPointDependency = newItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            findItemRefGradingPointDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            findItemRefGradingPointDependency.KindMirrorGradingPointMirrored = Key16.Parse("1363");
            newItemRefGradingPoint.AddDependency(findItemRefGradingPointDependency);

            newItemRefGradingPoint.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");

            // 1364 also ends the first segment of dimensioning 5851.
            newItemRefGradingPoint.Key = Key16.Parse("1364");
            tableGradingPoint.AddOrSet(newItemRefGradingPoint);

            newItemRefGradingPoint = tableGradingPoint.CreateItem();
            newItemRefGradingPoint.FabricPieceKey = Key16.Parse("51");

            findItemRefGradingPointDependency = newItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            findItemRefGradingPointDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            findItemRefGradingPointDependency.KindMirrorGradingPointMirrored = Key16.Parse("1366");
            newItemRefGradingPoint.AddDependency(findItemRefGradingPointDependency);

            newItemRefGradingPoint.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");

            newItemRefGradingPoint.Key = Key16.Parse("1365");
            tableGradingPoint.AddOrSet(newItemRefGradingPoint);

            newItemRefGradingPoint = tableGradingPoint.CreateItem();
            newItemRefGradingPoint.FabricPieceKey = Key16.Parse("51");

            findItemRefGradingPointDependency = newItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            findItemRefGradingPointDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            findItemRefGradingPointDependency.KindMirrorGradingPointMirrored = Key16.Parse("1365");
            newItemRefGradingPoint.AddDependency(findItemRefGradingPointDependency);

            newItemRefGradingPoint.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");

            newItemRefGradingPoint.Key = Key16.Parse("1366");
            tableGradingPoint.AddOrSet(newItemRefGradingPoint);

            // Messpunkte_Fabrikationsteil_52
            // ------------------------------
            newItemRefGradingPoint = tableGradingPoint.CreateItem();
            newItemRefGradingPoint.FabricPieceKey = Key16.Parse("52");

            findItemRefGradingPointDependency = newItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            findItemRefGradingPointDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            findItemRefGradingPointDependency.KindMirrorGradingPointMirrored = Key16.Parse("2362");
            newItemRefGradingPoint.AddDependency(findItemRefGradingPointDependency);

            newItemRefGradingPoint.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");

            newItemRefGradingPoint.Key = Key16.Parse("2361");
            tableGradingPoint.AddOrSet(newItemRefGradingPoint);

            newItemRefGradingPoint = tableGradingPoint.CreateItem();
            newItemRefGradingPoint.FabricPieceKey = Key16.Parse("52");

            findItemRefGradingPointDependency = newItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            findItemRefGradingPointDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            findItemRefGradingPointDependency.KindMirrorGradingPointMirrored = Key16.Parse("2361");
            newItemRefGradingPoint.AddDependency(findItemRefGradingPointDependency);

            newItemRefGradingPoint.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");

            newItemRefGradingPoint.Key = Key16.Parse("2362");
            tableGradingPoint.AddOrSet(newItemRefGradingPoint);

            // Messpunkte_Fabrikationsteil_61
            // ------------------------------
            newItemRefGradingPoint = tableGradingPoint.CreateItem();
            // Point 65474 is set up as an origin for piece 61: it gets OriginKind.MinMin and a
            // Position dependency on 11301. Mark 1 at the end of the method is placed on it with
            // the same origin kind.
            newItemRefGradingPoint.FabricPieceKey = Key16.Parse("61");

            newItemRefGradingPoint.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            newItemRefGradingPoint.OriginKind = OriginKind.MinMin;

            // A Position dependency uses KindPositionGradingPoint instead of a mirror partner and
            // no orientation.
            var newItemRefGradingPointDependency = newItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Position);
            newItemRefGradingPointDependency.KindPositionGradingPoint = Key16.Parse("11301");
            newItemRefGradingPoint.AddDependency(newItemRefGradingPointDependency);

            newItemRefGradingPoint.Key = Key16.Parse("65474");
            tableGradingPoint.AddOrSet(newItemRefGradingPoint);

            newItemRefGradingPoint = tableGradingPoint.CreateItem();
            newItemRefGradingPoint.FabricPieceKey = Key16.Parse("61");

            // 11301 carries two dependencies: the mirror link to 11302 and a Position dependency
            // on 65474. The origin point and 11301 therefore each name the other.
            findItemRefGradingPointDependency = newItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            findItemRefGradingPointDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            findItemRefGradingPointDependency.KindMirrorGradingPointMirrored = Key16.Parse("11302");
            newItemRefGradingPoint.AddDependency(findItemRefGradingPointDependency);

            newItemRefGradingPoint.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");

            newItemRefGradingPointDependency = newItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Position);
            newItemRefGradingPointDependency.KindPositionGradingPoint = Key16.Parse("65474");
            newItemRefGradingPoint.AddDependency(newItemRefGradingPointDependency);

            newItemRefGradingPoint.Key = Key16.Parse("11301");
            tableGradingPoint.AddOrSet(newItemRefGradingPoint);

            newItemRefGradingPoint = tableGradingPoint.CreateItem();
            newItemRefGradingPoint.FabricPieceKey = Key16.Parse("61");

            findItemRefGradingPointDependency = newItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            findItemRefGradingPointDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            findItemRefGradingPointDependency.KindMirrorGradingPointMirrored = Key16.Parse("11304");
            newItemRefGradingPoint.AddDependency(findItemRefGradingPointDependency);

            newItemRefGradingPoint.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");

            newItemRefGradingPoint.Key = Key16.Parse("11303");
            tableGradingPoint.AddOrSet(newItemRefGradingPoint);

            newItemRefGradingPoint = tableGradingPoint.CreateItem();
            newItemRefGradingPoint.FabricPieceKey = Key16.Parse("61");

            findItemRefGradingPointDependency = newItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            findItemRefGradingPointDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            findItemRefGradingPointDependency.KindMirrorGradingPointMirrored = Key16.Parse("11301");
            newItemRefGradingPoint.AddDependency(findItemRefGradingPointDependency);

            newItemRefGradingPoint.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");

            newItemRefGradingPoint.Key = Key16.Parse("11302");
            tableGradingPoint.AddOrSet(newItemRefGradingPoint);

            newItemRefGradingPoint = tableGradingPoint.CreateItem();
            newItemRefGradingPoint.FabricPieceKey = Key16.Parse("61");

            findItemRefGradingPointDependency = newItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            findItemRefGradingPointDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            findItemRefGradingPointDependency.KindMirrorGradingPointMirrored = Key16.Parse("11303");
            newItemRefGradingPoint.AddDependency(findItemRefGradingPointDependency);

            newItemRefGradingPoint.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");

            // 11304 closes the second 16561 segment and starts dimensioning 7661.
            newItemRefGradingPoint.Key = Key16.Parse("11304");
            tableGradingPoint.AddOrSet(newItemRefGradingPoint);

            newItemRefGradingPoint = tableGradingPoint.CreateItem();
            newItemRefGradingPoint.FabricPieceKey = Key16.Parse("61");

            findItemRefGradingPointDependency = newItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            findItemRefGradingPointDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            findItemRefGradingPointDependency.KindMirrorGradingPointMirrored = Key16.Parse("11306");
            newItemRefGradingPoint.AddDependency(findItemRefGradingPointDependency);

            newItemRefGradingPoint.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");

            newItemRefGradingPoint.Key = Key16.Parse("11305");
            tableGradingPoint.AddOrSet(newItemRefGradingPoint);

            newItemRefGradingPoint = tableGradingPoint.CreateItem();
            newItemRefGradingPoint.FabricPieceKey = Key16.Parse("61");

            findItemRefGradingPointDependency = newItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            findItemRefGradingPointDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            findItemRefGradingPointDependency.KindMirrorGradingPointMirrored = Key16.Parse("11305");
            newItemRefGradingPoint.AddDependency(findItemRefGradingPointDependency);

            newItemRefGradingPoint.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");

            newItemRefGradingPoint.Key = Key16.Parse("11306");
            tableGradingPoint.AddOrSet(newItemRefGradingPoint);

            newItemRefGradingPoint = tableGradingPoint.CreateItem();
            newItemRefGradingPoint.FabricPieceKey = Key16.Parse("61");

            newItemRefGradingPoint.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");

            newItemRefGradingPoint.Key = Key16.Parse("11307");
            tableGradingPoint.AddOrSet(newItemRefGradingPoint);

            newItemRefGradingPoint = tableGradingPoint.CreateItem();
            newItemRefGradingPoint.FabricPieceKey = Key16.Parse("61");

            newItemRefGradingPoint.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");

            newItemRefGradingPoint.Key = Key16.Parse("11308");
            tableGradingPoint.AddOrSet(newItemRefGradingPoint);

            newItemRefGradingPoint = tableGradingPoint.CreateItem();
            newItemRefGradingPoint.FabricPieceKey = Key16.Parse("61");

            newItemRefGradingPoint.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");

            newItemRefGradingPoint.Key = Key16.Parse("11310");
            tableGradingPoint.AddOrSet(newItemRefGradingPoint);

            // One fabric piece entry is added, for key 61, matching the FabricPieceKey on the
            // dimensionings and grading points above and on the new single shape built below.
            var tableFabricPiece = shapeData.Grading.TableFabricPiece;

            // Fabrikationsteile

            // 61_Bein_Hosenbein_gesamt
            // ------------------------
            var fabricPieceItemRef = tableFabricPiece.CreateItem();
            // Knitting kind and body position come first. The remaining fields point to other data
            // by key or id: a grading point, a stitch-length key, and knitting elements given as
            // UnionKeKeyOrId parsed from Guid strings.
            fabricPieceItemRef.ShapeKind = SingleShapeKind.CircularKnitting;
            fabricPieceItemRef.PositionAtBody = SingleShapePositionAtBody.MiddleRight;
            fabricPieceItemRef.ShapeTypeControlId = new Guid("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");

            fabricPieceItemRef.VerticalReferenceGradingPointKey = Key16.Parse("11303");

            // Key 4200 is used only here, as the linking-row stitch length. The linking row
            // position is set to Delete.
            fabricPieceItemRef.LinkingRowStitchLengthKey = Key16.Parse("4200");
            fabricPieceItemRef.LinkingRowPosition = LinkingRowPositionKind.Delete;

            fabricPieceItemRef.ProtectionRowsRef.WithCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("89daf70e-31a5-471b-acd0-0c801bcc22b1"); // Wabe - M
            fabricPieceItemRef.ProtectionRowsRef.WithoutCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("bc9b7399-2988-4d39-b70c-bdb283586409"); // Abnäherreihe ohne Abnaeherkante

            fabricPieceItemRef.FillKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("2d8cf4ba-6604-4f39-aeac-216c032b581c"); // Plattieren-Schusseinlage

            // The item key is set last, just before AddOrSet. Name is stored in the same gid:{...}
            // form as the measurement and formula descriptions.
            fabricPieceItemRef.Key = Key16.Parse("61");
            fabricPieceItemRef.Name = "gid:{933953e6-e20e-4230-9eb8-803adc0381a0}";

            tableFabricPiece.AddOrSet(fabricPieceItemRef);

            // Sondersetzung 'Meßmethode bestimmen'
            // ------------------------------------
            var metaDataValue = shapeData.MetaData.GetCustomMetaData("MeasurementSequence");
            // The formula keys are appended to the custom "MeasurementSequence" metadata. When no
            // such entry exists yet, a fresh item with an empty Key16 list is used instead.
            if (metaDataValue == null)
            {
                metaDataValue = new CustomMetaDataItem
                {
                    Value = new System.Collections.Generic.List<Key16>()
                };
            }
            // The list taken from the item is extended in place. For a stored list holding one key
            // K, the result is [K, 16500, 18200, 18300]; from an empty start it is [16500, 18200,
            // 18300].
            var keys = metaDataValue.Value as System.Collections.Generic.List<Key16>;
            keys.AddRange(new Key16[] { new Key16(16500), new Key16(18200), new Key16(18300) });
            // The extended list is written back under the same name, wrapped in a new
            // CustomMetaDataItem rather than the one read above.
            shapeData.MetaData.SetCustomMetaData("MeasurementSequence", new CustomMetaDataItem { Value = keys });

            // ---
            // Binde Grössen ein
            // ---
            var shapeSizeData = shapeData.ShapeSizes.FirstOrDefault(size => size.Id == new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));
            // The template size is looked up by the same Guid used for SelectedShapeSizeId. Only
            // when no size has it is a new size named "M" created, marked as base size and given
            // that Guid.
            if (shapeSizeData == null)
            {
                shapeSizeData = shapeData.CreateShapeSize("M");
                // Setze die Grösse als Basisgrösse
                shapeSizeData.IsBase = true;
                shapeSizeData.Id = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            }

            // ---
            // Binde Teile ein
            // ---
            var shape = shapeSizeData.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 51);

            // The method expects the size to hold a single shape with fabric piece key 51. Its
            // base shape element gets six new line keys, whose line items are added to the same
            // shape's TableShapeLine below.
            var shapeElement = shape.BaseShapeElement;
            // The anchor is the first existing line key that is a multiple of 200. For keys 30100,
            // 30200, 30300 that is 30200 (30200 / 200 = 151), while 30100 leaves remainder 100.
            // The odd-hundred keys are inserted relative to this anchor.
            var secondShapeLineKey = shapeElement.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
            shapeElement.InsertShapeLineKey(new Key16(36100), secondShapeLineKey, false);
            shapeElement.InsertShapeLineKey(new Key16(36300), secondShapeLineKey, false);
            shapeElement.InsertShapeLineKey(new Key16(36500), secondShapeLineKey, false);
            // The even-hundred keys are appended with AddShapeLineKey in the order 36200, 36400,
            // 36600, the same order their line items are created below.
            shapeElement.AddShapeLineKey(new Key16(36200));
            shapeElement.AddShapeLineKey(new Key16(36400));
            shapeElement.AddShapeLineKey(new Key16(36600));

            // Gebe Linien zu den Teilen hinzu.
            var tableShapeLine = shape.TableShapeLine;
            var newItemRefShapeLine = tableShapeLine.CreateItem();
            newItemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            newItemRefShapeLine.LineSteppingXInStitches = -1;
            newItemRefShapeLine.LineSteppingYInStitches = 0;
            newItemRefShapeLine.LineSizeXInStitches = -9;
            newItemRefShapeLine.LineSizeYInStitches = 0;
            newItemRefShapeLine.LineSizeXInCm = -3;
            newItemRefShapeLine.LineSizeYInCm = 0;
            newItemRefShapeLine.SteppingFactorHandKnitting = 0;
            newItemRefShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;

            newItemRefShapeLine.GradingPointKey = Key16.Parse("1361");

            newItemRefShapeLine.Key = Key16.Parse("36100");
            // Throughout this piece the first line of each pair uses color #ffc04000 and its
            // right-half partner uses #ff8c632b.
            newItemRefShapeLine.ItemColor = new DataColor("#ffc04000");
            tableShapeLine.AddOrSet(newItemRefShapeLine);

            newItemRefShapeLine = tableShapeLine.CreateItem();
            newItemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            newItemRefShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            newItemRefShapeLine.LineSteppingXInStitches = -1;
            newItemRefShapeLine.LineSteppingYInStitches = 0;
            newItemRefShapeLine.LineSizeXInStitches = -9;
            newItemRefShapeLine.LineSizeYInStitches = 0;
            newItemRefShapeLine.LineSizeXInCm = -3;
            newItemRefShapeLine.LineSizeYInCm = 0;
            newItemRefShapeLine.SteppingFactorHandKnitting = 0;
            newItemRefShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;

            newItemRefShapeLine.GradingPointKey = Key16.Parse("1362");

            newItemRefShapeLine.Key = Key16.Parse("36200");
            newItemRefShapeLine.ItemColor = new DataColor("#ff8c632b");
            tableShapeLine.AddOrSet(newItemRefShapeLine);

            newItemRefShapeLine = tableShapeLine.CreateItem();
            // 36300 and 36400 are dynamic narrowing J-curves on 1363 and 1364. They are sized -8
            // by -9 stitches and -2.169 by -2.169 cm, with step width 2, minimum step height 2 and
            // minimum step height at end 2.
            newItemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
            newItemRefShapeLine.LineSteppingXInStitches = 0;
            newItemRefShapeLine.LineSteppingYInStitches = 0;
            newItemRefShapeLine.SteppingFactor = 0;
            newItemRefShapeLine.LineSizeXInStitches = -8;
            newItemRefShapeLine.LineSizeYInStitches = -9;
            newItemRefShapeLine.LineSizeXInCm = -2.169;
            newItemRefShapeLine.LineSizeYInCm = -2.169;
            newItemRefShapeLine.SteppingFactorHandKnitting = 0;
            newItemRefShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            newItemRefShapeLine.IsDynamicLineFunction = true;

            newItemRefShapeLine.GradingPointKey = Key16.Parse("1363");

            // The curve parameters are written on the CurveParameterForMainLine object read from
            // the item, not on a separately created record.
            newItemRefShapeLine.CurveParameterForMainLine.StepWidthNarrowing = 2;
            newItemRefShapeLine.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
            newItemRefShapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 2;

            newItemRefShapeLine.Key = Key16.Parse("36300");
            newItemRefShapeLine.ItemColor = new DataColor("#ffc04000");
            tableShapeLine.AddOrSet(newItemRefShapeLine);

            newItemRefShapeLine = tableShapeLine.CreateItem();
            newItemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
            // Apart from LineLocation.RightHalf, grading point 1364, key and color, this item
            // repeats every value of 36300.
            newItemRefShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            newItemRefShapeLine.LineSteppingXInStitches = 0;
            newItemRefShapeLine.LineSteppingYInStitches = 0;
            newItemRefShapeLine.SteppingFactor = 0;
            newItemRefShapeLine.LineSizeXInStitches = -8;
            newItemRefShapeLine.LineSizeYInStitches = -9;
            newItemRefShapeLine.LineSizeXInCm = -2.169;
            newItemRefShapeLine.LineSizeYInCm = -2.169;
            newItemRefShapeLine.SteppingFactorHandKnitting = 0;
            newItemRefShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            newItemRefShapeLine.IsDynamicLineFunction = true;

            newItemRefShapeLine.GradingPointKey = Key16.Parse("1364");

            newItemRefShapeLine.CurveParameterForMainLine.StepWidthNarrowing = 2;
            newItemRefShapeLine.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
            newItemRefShapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 2;

            newItemRefShapeLine.Key = Key16.Parse("36400");
            newItemRefShapeLine.ItemColor = new DataColor("#ff8c632b");
            tableShapeLine.AddOrSet(newItemRefShapeLine);

            newItemRefShapeLine = tableShapeLine.CreateItem();
            // 36500 and 36600 are dynamic bind-off lines on 1365 and 1366. They are -18 stitches
            // or -6 cm wide, flat in Y, and both use the same bind-off knitting element.
            newItemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            newItemRefShapeLine.LineSteppingXInStitches = 0;
            newItemRefShapeLine.LineSteppingYInStitches = 0;
            newItemRefShapeLine.SteppingFactor = 0;
            newItemRefShapeLine.LineSizeXInStitches = -18;
            newItemRefShapeLine.LineSizeYInStitches = 0;
            newItemRefShapeLine.LineSizeXInCm = -6;
            newItemRefShapeLine.LineSizeYInCm = 0;
            newItemRefShapeLine.SteppingFactorHandKnitting = 0;
            newItemRefShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
            newItemRefShapeLine.IsDynamicLineFunction = true;
            newItemRefShapeLine.BindOffKnittingElement = UnionKeKeyOrId.Parse("ae9bad31-0736-454a-b00b-976460f0585b"); // Abketter

            newItemRefShapeLine.GradingPointKey = Key16.Parse("1365");

            newItemRefShapeLine.Key = Key16.Parse("36500");
            newItemRefShapeLine.ItemColor = new DataColor("#ffc04000");
            tableShapeLine.AddOrSet(newItemRefShapeLine);

            newItemRefShapeLine = tableShapeLine.CreateItem();
            newItemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            newItemRefShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            newItemRefShapeLine.LineSteppingXInStitches = 0;
            newItemRefShapeLine.LineSteppingYInStitches = 0;
            newItemRefShapeLine.SteppingFactor = 0;
            newItemRefShapeLine.LineSizeXInStitches = -18;
            newItemRefShapeLine.LineSizeYInStitches = 0;
            newItemRefShapeLine.LineSizeXInCm = -6;
            newItemRefShapeLine.LineSizeYInCm = 0;
            newItemRefShapeLine.SteppingFactorHandKnitting = 0;
            newItemRefShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
            newItemRefShapeLine.IsDynamicLineFunction = true;
            newItemRefShapeLine.BindOffKnittingElement = UnionKeKeyOrId.Parse("ae9bad31-0736-454a-b00b-976460f0585b"); // Abketter

            // 1366 is the mirror partner of 1365, so this right-half line ends the third pair of
            // piece 51.
            newItemRefShapeLine.GradingPointKey = Key16.Parse("1366");

            newItemRefShapeLine.Key = Key16.Parse("36600");
            newItemRefShapeLine.ItemColor = new DataColor("#ff8c632b");
            tableShapeLine.AddOrSet(newItemRefShapeLine);

            // Piece 52 gets the same treatment with one pair: 36100 is inserted relative to its
            // first multiple-of-200 line key and 36200 is appended. The key numbers repeat those
            // of piece 51 but go into piece 52's own TableShapeLine.
            var shape2 = shapeSizeData.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 52);
            var shapeElement02 = shape2.BaseShapeElement;
            secondShapeLineKey = shapeElement02.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
            shapeElement02.InsertShapeLineKey(new Key16(36100), secondShapeLineKey, false);
            shapeElement02.AddShapeLineKey(new Key16(36200));

            var tableShapeLine2 = shape2.TableShapeLine;
            // Both piece 52 lines are dynamic narrowing lines of -20 by -30 stitches and -8 by
            // -7.5 cm on the mirrored points 2361 and 2362. Their minimum step height at end is 4,
            // compared with 2 on piece 51.
            var newItemRefShapeLine2 = tableShapeLine2.CreateItem();
            newItemRefShapeLine2.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            newItemRefShapeLine2.LineSteppingXInStitches = 0;
            newItemRefShapeLine2.LineSteppingYInStitches = 0;
            newItemRefShapeLine2.LineSizeXInStitches = -20;
            newItemRefShapeLine2.LineSizeYInStitches = -30;
            newItemRefShapeLine2.LineSizeXInCm = -8;
            newItemRefShapeLine2.LineSizeYInCm = -7.50;
            newItemRefShapeLine2.SteppingFactorHandKnitting = 0;
            newItemRefShapeLine2.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            newItemRefShapeLine2.IsDynamicLineFunction = true;

            newItemRefShapeLine2.GradingPointKey = Key16.Parse("2361");

            newItemRefShapeLine2.AddShapeMarkKey(new Key16(10001));

            newItemRefShapeLine2.CurveParameterForMainLine.StepWidthNarrowing = 2;
            newItemRefShapeLine2.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
            newItemRefShapeLine2.CurveParameterForMainLine.MinStepHeightAtEnd = 4;

            newItemRefShapeLine2.Key = Key16.Parse("36100");
            newItemRefShapeLine2.ItemColor = new DataColor("#ffc04000");
            tableShapeLine2.AddOrSet(newItemRefShapeLine2);

            // The right-half partner on 2362 repeats the curve values but names no shape mark.
            newItemRefShapeLine2 = tableShapeLine2.CreateItem();
            newItemRefShapeLine2.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            newItemRefShapeLine2.LineLocationForMainLine = LineLocation.RightHalf;
            newItemRefShapeLine2.LineSteppingXInStitches = 0;
            newItemRefShapeLine2.LineSteppingYInStitches = 0;
            newItemRefShapeLine2.LineSizeXInStitches = -20;
            newItemRefShapeLine2.LineSizeYInStitches = -30;
            newItemRefShapeLine2.LineSizeXInCm = -8;
            newItemRefShapeLine2.LineSizeYInCm = -7.50;
            newItemRefShapeLine2.SteppingFactorHandKnitting = 0;
            newItemRefShapeLine2.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            newItemRefShapeLine2.IsDynamicLineFunction = true;

            newItemRefShapeLine2.GradingPointKey = Key16.Parse("2362");

            newItemRefShapeLine2.CurveParameterForMainLine.StepWidthNarrowing = 2;
            newItemRefShapeLine2.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
            newItemRefShapeLine2.CurveParameterForMainLine.MinStepHeightAtEnd = 4;

            newItemRefShapeLine2.Key = Key16.Parse("36200");
            newItemRefShapeLine2.ItemColor = new DataColor("#ff8c632b");
            tableShapeLine2.AddOrSet(newItemRefShapeLine2);

            var tableShapeMark2 = shape2.TableShapeMark;
            // Mark 10001 is line dependent and sits at the end position of the line that names it.
            // It is shifted by -1 stitch and (0, -0.3) units and anchored at its left top.
            var newItemRefShapeMark2 = tableShapeMark2.CreateItem();
            newItemRefShapeMark2.ShapeMarkKind = ShapeMarkKind.LineDependend; // variabelPosition
            newItemRefShapeMark2.PositionAtShapeLine = ShapeMarkLinePos.AtEndPosition;
            newItemRefShapeMark2.KnittingElement = UnionKeKeyOrId.Parse("03007117-C6CD-4C57-8834-7D61592CFD78"); // Platine_normal
            newItemRefShapeMark2.OffsetInUnitAtShapeLine = new Position<double>(0, -0.3);
            newItemRefShapeMark2.GradingPointKey = Key16.Parse("0");
            newItemRefShapeMark2.OffsetInStitchesAtShapeLine = new Position<int>(-1, 0);

            newItemRefShapeMark2.Key = Key16.Parse("10001");
            newItemRefShapeMark2.Alignment = ShapeSideAnchor.LeftTop;
            tableShapeMark2.AddOrSet(newItemRefShapeMark2);

            // Gebe neue Teile zur Grösse hinzu.
            var shapexxx = shapeData.CreateNewSingleShape(shapeSizeData);
            // A new single shape is created for the template size. Its base shape element is
            // created before BaseShapeElement is read below; the shape is then sized 150 by 190,
            // set to grading input and tied to fabric piece 61.
            shapexxx.CreateBaseShapeElement();
            shapexxx.SetDimension(150, 190);
            shapexxx.ShapeInputType = ShapeInputType.Grading;
            shapexxx.FabricPieceKey = Key16.Parse("61");
            var baseShapeElement = shapexxx.BaseShapeElement;
            // Geometry mirroring is set to None on this element. For the pairs 11301/11302,
            // 11303/11304 and 11305/11306 the outline lists both lines, the second one with
            // LineLocation.RightHalf.
            baseShapeElement.GeometryMirrorType = MirrorKind.None;

            // Line keys are added odd hundreds first (30100 to 30700), then even hundreds (30200
            // to 31000). Each key gets a matching line item below whose grading point is 11300 +
            // (key - 30000) / 100; for example, 31000 gives 11310.
            baseShapeElement.AddShapeLineKey(new Key16(30100));
            baseShapeElement.AddShapeLineKey(new Key16(30300));
            baseShapeElement.AddShapeLineKey(new Key16(30500));
            baseShapeElement.AddShapeLineKey(new Key16(30700));
            baseShapeElement.AddShapeLineKey(new Key16(30200));
            baseShapeElement.AddShapeLineKey(new Key16(30400));
            baseShapeElement.AddShapeLineKey(new Key16(30600));
            baseShapeElement.AddShapeLineKey(new Key16(30800));
            baseShapeElement.AddShapeLineKey(new Key16(31000));

            var toPasteInSingleShape = shapexxx.TableShapeLine;
            // In every line of this shape the stitch size is three times the centimetre size (72
            // for 24, 15 for 5, 171 for 57, -48 for -16), and the stepping values equal the stitch
            // sizes.
            newItemRefShapeLine = toPasteInSingleShape.CreateItem();
            newItemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            newItemRefShapeLine.LineSteppingXInStitches = 72;
            newItemRefShapeLine.LineSteppingYInStitches = 0;
            newItemRefShapeLine.LineSizeXInStitches = 72;
            newItemRefShapeLine.LineSizeYInStitches = 0;
            newItemRefShapeLine.LineSizeXInCm = 24;
            newItemRefShapeLine.LineSizeYInCm = 0;
            newItemRefShapeLine.SteppingFactorHandKnitting = 0;
            newItemRefShapeLine.IsDynamicLineFunction = true;

            newItemRefShapeLine.GradingPointKey = Key16.Parse("11301");
            newItemRefShapeLine.Key = Key16.Parse("30100");
            // Each line of the new shape sets the same six values: fade-out width and filling
            // element, and both stitch-length border widths and keys. The block repeats unchanged
            // for all nine lines.
            newItemRefShapeLine.FadeOut.Width = 0;
            newItemRefShapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse(Guid.Empty.ToString()); // underlay
            newItemRefShapeLine.StitchLengthBorderWidthFront = 0;
            newItemRefShapeLine.StitchLengthBorderWidthRear = 0;
            newItemRefShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
            newItemRefShapeLine.StitchLengthBorderKeyRear = Key16.Empty;
            toPasteInSingleShape.AddOrSet(newItemRefShapeLine);

            // 30300 is the 15-stitch or 5 cm vertical line on 11303.
            newItemRefShapeLine = toPasteInSingleShape.CreateItem();
            newItemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            newItemRefShapeLine.LineSteppingXInStitches = 0;
            newItemRefShapeLine.LineSteppingYInStitches = 15;
            newItemRefShapeLine.LineSizeXInStitches = 0;
            newItemRefShapeLine.LineSizeYInStitches = 15;
            newItemRefShapeLine.LineSizeXInCm = 0;
            newItemRefShapeLine.LineSizeYInCm = 5;
            newItemRefShapeLine.SteppingFactorHandKnitting = 0;
            newItemRefShapeLine.IsDynamicLineFunction = true;

            newItemRefShapeLine.GradingPointKey = Key16.Parse("11303");
            // IsStartForMainLine is set only on 30300 and its right-half partner 30400, the two
            // 15-stitch vertical lines on 11303 and 11304.
            newItemRefShapeLine.IsStartForMainLine = true;
            newItemRefShapeLine.Key = Key16.Parse("30300");
            newItemRefShapeLine.FadeOut.Width = 0;
            newItemRefShapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse(Guid.Empty.ToString()); // underlay
            newItemRefShapeLine.StitchLengthBorderWidthFront = 0;
            newItemRefShapeLine.StitchLengthBorderWidthRear = 0;
            newItemRefShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
            newItemRefShapeLine.StitchLengthBorderKeyRear = Key16.Empty;

            toPasteInSingleShape.AddOrSet(newItemRefShapeLine);

            // 30200 mirrors 30100: 72 stitches or 24 cm in X on 11302, placed in the right half.
            newItemRefShapeLine = toPasteInSingleShape.CreateItem();
            newItemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            newItemRefShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            newItemRefShapeLine.LineSteppingXInStitches = 72;
            newItemRefShapeLine.LineSteppingYInStitches = 0;
            newItemRefShapeLine.LineSizeXInStitches = 72;
            newItemRefShapeLine.LineSizeYInStitches = 0;
            newItemRefShapeLine.LineSizeXInCm = 24;
            newItemRefShapeLine.LineSizeYInCm = 0;
            newItemRefShapeLine.SteppingFactorHandKnitting = 0;
            newItemRefShapeLine.IsDynamicLineFunction = true;

            newItemRefShapeLine.GradingPointKey = Key16.Parse("11302");
            newItemRefShapeLine.Key = Key16.Parse("30200");
            // 30100 and 30300 never set ItemColor, while every other line in this shape does.
            newItemRefShapeLine.ItemColor = new DataColor("#ffffffa4");
            newItemRefShapeLine.FadeOut.Width = 0;
            newItemRefShapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse(Guid.Empty.ToString()); // underlay
            newItemRefShapeLine.StitchLengthBorderWidthFront = 0;
            newItemRefShapeLine.StitchLengthBorderWidthRear = 0;
            newItemRefShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
            newItemRefShapeLine.StitchLengthBorderKeyRear = Key16.Empty;

            toPasteInSingleShape.AddOrSet(newItemRefShapeLine);

            newItemRefShapeLine = toPasteInSingleShape.CreateItem();
            newItemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            newItemRefShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            newItemRefShapeLine.LineSteppingXInStitches = 0;
            newItemRefShapeLine.LineSteppingYInStitches = 15;
            newItemRefShapeLine.LineSizeXInStitches = 0;
            newItemRefShapeLine.LineSizeYInStitches = 15;
            newItemRefShapeLine.LineSizeXInCm = 0;
            newItemRefShapeLine.LineSizeYInCm = 5;
            newItemRefShapeLine.SteppingFactorHandKnitting = 0;
            newItemRefShapeLine.IsDynamicLineFunction = true;

            newItemRefShapeLine.GradingPointKey = Key16.Parse("11304");
            newItemRefShapeLine.IsStartForMainLine = true;
            newItemRefShapeLine.Key = Key16.Parse("30400");
            newItemRefShapeLine.ItemColor = new DataColor("#ffffffa4");
            newItemRefShapeLine.FadeOut.Width = 0;
            newItemRefShapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse(Guid.Empty.ToString()); // underlay
            newItemRefShapeLine.StitchLengthBorderWidthFront = 0;
            newItemRefShapeLine.StitchLengthBorderWidthRear = 0;
            newItemRefShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
            newItemRefShapeLine.StitchLengthBorderKeyRear = Key16.Empty;

            toPasteInSingleShape.AddOrSet(newItemRefShapeLine);

            // 30500 and 30600 are the long vertical lines on the mirrored pair 11305/11306, 171
            // stitches or 57 cm each, each with its own color.
            newItemRefShapeLine = toPasteInSingleShape.CreateItem();
            newItemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            newItemRefShapeLine.LineSteppingXInStitches = 0;
            newItemRefShapeLine.LineSteppingYInStitches = 171;
            newItemRefShapeLine.LineSizeXInStitches = 0;
            newItemRefShapeLine.LineSizeYInStitches = 171;
            newItemRefShapeLine.LineSizeXInCm = 0;
            newItemRefShapeLine.LineSizeYInCm = 57;
            newItemRefShapeLine.SteppingFactorHandKnitting = 0;
            newItemRefShapeLine.IsDynamicLineFunction = true;

            newItemRefShapeLine.GradingPointKey = Key16.Parse("11305");
            newItemRefShapeLine.Key = Key16.Parse("30500");
            newItemRefShapeLine.ItemColor = new DataColor("#ff4040e0");
            newItemRefShapeLine.FadeOut.Width = 0;
            newItemRefShapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse(Guid.Empty.ToString()); // underlay
            newItemRefShapeLine.StitchLengthBorderWidthFront = 0;
            newItemRefShapeLine.StitchLengthBorderWidthRear = 0;
            newItemRefShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
            newItemRefShapeLine.StitchLengthBorderKeyRear = Key16.Empty;

            toPasteInSingleShape.AddOrSet(newItemRefShapeLine);

            newItemRefShapeLine = toPasteInSingleShape.CreateItem();
            newItemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            newItemRefShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            newItemRefShapeLine.LineSteppingXInStitches = 0;
            newItemRefShapeLine.LineSteppingYInStitches = 171;
            newItemRefShapeLine.LineSizeXInStitches = 0;
            newItemRefShapeLine.LineSizeYInStitches = 171;
            newItemRefShapeLine.LineSizeXInCm = 0;
            newItemRefShapeLine.LineSizeYInCm = 57;
            newItemRefShapeLine.SteppingFactorHandKnitting = 0;
            newItemRefShapeLine.IsDynamicLineFunction = true;

            newItemRefShapeLine.GradingPointKey = Key16.Parse("11306");
            newItemRefShapeLine.Key = Key16.Parse("30600");
            newItemRefShapeLine.ItemColor = new DataColor("#ff408080");
            newItemRefShapeLine.FadeOut.Width = 0;
            newItemRefShapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse(Guid.Empty.ToString()); // underlay
            newItemRefShapeLine.StitchLengthBorderWidthFront = 0;
            newItemRefShapeLine.StitchLengthBorderWidthRear = 0;
            newItemRefShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
            newItemRefShapeLine.StitchLengthBorderKeyRear = Key16.Empty;

            toPasteInSingleShape.AddOrSet(newItemRefShapeLine);

            // The three remaining lines run -48 stitches or -16 cm in X and have no line function.
            // 30700 names mark 10001 and 31000 names mark 10002, both defined in this shape's mark
            // table at the end.
            newItemRefShapeLine = toPasteInSingleShape.CreateItem();
            newItemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            newItemRefShapeLine.LineSteppingXInStitches = -48;
            newItemRefShapeLine.LineSteppingYInStitches = 0;
            newItemRefShapeLine.LineSizeXInStitches = -48;
            newItemRefShapeLine.LineSizeYInStitches = 0;
            newItemRefShapeLine.LineSizeXInCm = -16;
            newItemRefShapeLine.LineSizeYInCm = 0;
            newItemRefShapeLine.SteppingFactorHandKnitting = 0;
            newItemRefShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;

            newItemRefShapeLine.GradingPointKey = Key16.Parse("11307");
            newItemRefShapeLine.AddShapeMarkKey(new Key16(10001));
            newItemRefShapeLine.Key = Key16.Parse("30700");
            newItemRefShapeLine.ItemColor = new DataColor("#ffc04000");
            newItemRefShapeLine.FadeOut.Width = 0;
            newItemRefShapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse(Guid.Empty.ToString()); // underlay
            newItemRefShapeLine.StitchLengthBorderWidthFront = 0;
            newItemRefShapeLine.StitchLengthBorderWidthRear = 0;
            newItemRefShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
            newItemRefShapeLine.StitchLengthBorderKeyRear = Key16.Empty;

            toPasteInSingleShape.AddOrSet(newItemRefShapeLine);

            // 30800 differs from 30700 by its RightHalf location, its color, its grading point
            // 11308, and by naming no mark.
            newItemRefShapeLine = toPasteInSingleShape.CreateItem();
            newItemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            newItemRefShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            newItemRefShapeLine.LineSteppingXInStitches = -48;
            newItemRefShapeLine.LineSteppingYInStitches = 0;
            newItemRefShapeLine.LineSizeXInStitches = -48;
            newItemRefShapeLine.LineSizeYInStitches = 0;
            newItemRefShapeLine.LineSizeXInCm = -16;
            newItemRefShapeLine.LineSizeYInCm = 0;
            newItemRefShapeLine.SteppingFactorHandKnitting = 0;
            newItemRefShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;

            newItemRefShapeLine.GradingPointKey = Key16.Parse("11308");
            newItemRefShapeLine.Key = Key16.Parse("30800");
            newItemRefShapeLine.ItemColor = new DataColor("#ff8c632b");
            newItemRefShapeLine.FadeOut.Width = 0;
            newItemRefShapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse(Guid.Empty.ToString()); // underlay
            newItemRefShapeLine.StitchLengthBorderWidthFront = 0;
            newItemRefShapeLine.StitchLengthBorderWidthRear = 0;
            newItemRefShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
            newItemRefShapeLine.StitchLengthBorderKeyRear = Key16.Empty;

            toPasteInSingleShape.AddOrSet(newItemRefShapeLine);

            // 31000 on 11310 is also placed in the right half. It names mark 10002, the mark
            // placed at the start position of its line.
            newItemRefShapeLine = toPasteInSingleShape.CreateItem();
            newItemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            newItemRefShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            newItemRefShapeLine.LineSteppingXInStitches = -48;
            newItemRefShapeLine.LineSteppingYInStitches = 0;
            newItemRefShapeLine.LineSizeXInStitches = -48;
            newItemRefShapeLine.LineSizeYInStitches = 0;
            newItemRefShapeLine.LineSizeXInCm = -16;
            newItemRefShapeLine.LineSizeYInCm = 0;
            newItemRefShapeLine.SteppingFactorHandKnitting = 0;
            newItemRefShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;

            newItemRefShapeLine.GradingPointKey = Key16.Parse("11310");
            newItemRefShapeLine.AddShapeMarkKey(new Key16(10002));
            newItemRefShapeLine.Key = Key16.Parse("31000");
            newItemRefShapeLine.ItemColor = new DataColor("#ff8c632b");
            newItemRefShapeLine.FadeOut.Width = 0;
            newItemRefShapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse(Guid.Empty.ToString()); // underlay
            newItemRefShapeLine.StitchLengthBorderWidthFront = 0;
            newItemRefShapeLine.StitchLengthBorderWidthRear = 0;
            newItemRefShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
            newItemRefShapeLine.StitchLengthBorderKeyRear = Key16.Empty;

            toPasteInSingleShape.AddOrSet(newItemRefShapeLine);

            // Gebe Markierungen zu den Teilen hinzu.
            var toPasteInSingleShapeMerk = shapexxx.TableShapeMark;
            // Mark 1 sits on the origin grading point 65474, with OriginKind.MinMin for all sizes,
            // and shows a knitting element as content. It is the only mark of this shape that no
            // line names.
            newItemRefShapeMark2 = toPasteInSingleShapeMerk.CreateItem();
            newItemRefShapeMark2.GradingPointKey = Key16.Parse("65474");
            newItemRefShapeMark2.MarkContentKind = MarkContentKind.KnittingElement;
            newItemRefShapeMark2.OriginPointAllSizes = OriginKind.MinMin;
            newItemRefShapeMark2.Key = new Key16(1);
            toPasteInSingleShapeMerk.AddOrSet(newItemRefShapeMark2);

            // Marks 10001 and 10002 use the same transfer-marking element, offset one stitch and
            // 0.3 units in X, and are anchored at the right top. 10001 sits at the end of its
            // line, 30700.
            newItemRefShapeMark2 = toPasteInSingleShapeMerk.CreateItem();
            newItemRefShapeMark2.ShapeMarkKind = ShapeMarkKind.LineDependend;
            newItemRefShapeMark2.PositionAtShapeLine = ShapeMarkLinePos.AtEndPosition;
            newItemRefShapeMark2.KnittingElement = UnionKeKeyOrId.Parse("7818be39-6538-4128-8113-5dd8aca12807"); // Transfermarkierung
            newItemRefShapeMark2.OffsetInUnitAtShapeLine = new Position<double>(0.3, 0);
            newItemRefShapeMark2.GradingPointKey = Key16.Parse("0");
            newItemRefShapeMark2.OffsetInStitchesAtShapeLine = new Position<int>(1, 0);

            // This 10001 is a separate entry from the 10001 in piece 52's mark table; each belongs
            // to its own shape's TableShapeMark.
            newItemRefShapeMark2.Key = new Key16(10001);
            newItemRefShapeMark2.Alignment = ShapeSideAnchor.RightTop;

            toPasteInSingleShapeMerk.AddOrSet(newItemRefShapeMark2);

            newItemRefShapeMark2 = toPasteInSingleShapeMerk.CreateItem();
            newItemRefShapeMark2.ShapeMarkKind = ShapeMarkKind.LineDependend;
            newItemRefShapeMark2.PositionAtShapeLine = ShapeMarkLinePos.AtStartPosition;
            newItemRefShapeMark2.KnittingElement = UnionKeKeyOrId.Parse("7818be39-6538-4128-8113-5dd8aca12807"); // Transfermarkierung
            newItemRefShapeMark2.OffsetInUnitAtShapeLine = new Position<double>(0.3, 0);
            newItemRefShapeMark2.GradingPointKey = Key16.Parse("0");
            newItemRefShapeMark2.OffsetInStitchesAtShapeLine = new Position<int>(1, 0);

            newItemRefShapeMark2.Key = new Key16(10002);
            newItemRefShapeMark2.Alignment = ShapeSideAnchor.RightTop;

            toPasteInSingleShapeMerk.AddOrSet(newItemRefShapeMark2);
        }

        #endregion
    }
}
