/*
 * Writes one fixed grading template into the shape collection that is passed in, and keeps no
 * state between calls. It first picks one size id as the selected grading size. It then stores
 * four table formulas and nine dimensioning lines, each line tying a formula or measurement to
 * grading point pairs on fabric piece 51 or 52. Eight grading points are stored as mirrored pairs.
 * The three base formula keys are appended to the "MeasurementSequence" metadata list. Finally it
 * makes sure a base size with that id exists and gives the piece 51 and piece 52 single shapes
 * their shape line keys and shape line items, either building new shapes or extending existing
 * ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Shape;

namespace Phx.Components.Data.Templates
{
    /// <summary>
    /// Sealed implementation of IGksTemplateSetter with no fields, so each call works only on the
    /// collection it is given. The Guid attribute from System.Runtime.InteropServices gives the
    /// type a fixed identity.
    /// </summary>
    [Guid("72647e83-80ff-4d1c-9809-eecee80aded7")]
    public sealed class GksTemplateSetter36 : IGksTemplateSetter
    {
        /// <summary>
        /// Fills shapeData in a single pass in this order: formulas, dimensioning, grading points,
        /// metadata, size, then the two single shapes. A null shapeData fails with
        /// NullReferenceException on the first property access, before anything has been written.
        /// </summary>
        public void SetTemplateData(IShapeCollection shapeData)
        {
            // The same size id literal appears again in every size-specific entry below and in the
            // size lookup near the end. If it changes here, every other copy must change with it,
            // or the entries point at a size that is not selected.
            shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // Every formula below follows the same steps: create, set the expression and its
            // reference list, set the control id, key and description, attach one size-specific
            // entry for the selected size, then AddOrSet into this table.
            var tableFormulaData = shapeData.Grading.TableFormula;

            // Used in Elements

            var tfi_16800 = tableFormulaData.CreateItem();
            // Example for the fixed key 16800: with M5100 = 50 and M5600 = 30, the result is (50 -
            // 30) / 2 = 10, then 10 / 1.25 = 8.
            tfi_16800.FormulaExpression = "([M5100]-[M5600])/2/1.25";
            // Each reference mirrors one bracket token of the expression, in order. The flag is
            // true for [M...] measurement tokens and false for [F...] formula tokens, as the 5100
            // and 5600 entries show. When editing an expression, keep this list in step with it.
            tfi_16800.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[]{ new UsedMeasurementOrFormulaReference(true, new Key16(5100)), new UsedMeasurementOrFormulaReference(true, new Key16(5600)) };
            tfi_16800.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
            tfi_16800.Key = Key16.Parse("16800");
            tfi_16800.Description = "gid:{495cdac0-b3bc-4819-9240-3d7d25cc543e}";
            ISizeSpecificMeasurementOrFormulaData tfi_16800_sSFormula;
            tfi_16800_sSFormula = tfi_16800.CreateSizeSpecificMeasurementOrFormulaData();
            tfi_16800_sSFormula.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // The size-specific entry carries only the selected size id and this length value. All
            // four formulas in this method set the same -1.
            tfi_16800_sSFormula.LengthInCm = -1;
            tfi_16800.AddSizeSpecificMeasurementOrFormulaData(tfi_16800_sSFormula);
            // AddOrSet stores the item only after every property and size-specific entry has been
            // set on it.
            tableFormulaData.AddOrSet(tfi_16800);

            // F17000 is stored before F17100, which its expression uses, so the formulas are not
            // added in dependency order. Items here refer to each other only by key.
            var tfi_17000 = tableFormulaData.CreateItem();
            // Continuing the example: with F17100 = 16 and F16800 = 8, F17000 = 16 + 8 = 24.
            tfi_17000.FormulaExpression = "[F17100]+[F16800]";
            tfi_17000.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[]{ new UsedMeasurementOrFormulaReference(false, new Key16(17100)), new UsedMeasurementOrFormulaReference(false, new Key16(16800)) };
            tfi_17000.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
            tfi_17000.Key = Key16.Parse("17000");
            tfi_17000.Description = "gid:{6e41e6cb-b9c9-4e5d-a332-8947bc26fe6e}";
            ISizeSpecificMeasurementOrFormulaData tfi_17000_sSFormula;
            tfi_17000_sSFormula = tfi_17000.CreateSizeSpecificMeasurementOrFormulaData();
            tfi_17000_sSFormula.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            tfi_17000_sSFormula.LengthInCm = -1;
            tfi_17000.AddSizeSpecificMeasurementOrFormulaData(tfi_17000_sSFormula);
            tableFormulaData.AddOrSet(tfi_17000);

            // F17100 depends on F16800 and on F16900. No formula with key 16900 is created in this
            // method.
            var tfi_17100 = tableFormulaData.CreateItem();
            // Continuing the example: with F16900 = 20 and F16800 = 8, the result is 20 - (8 / 2)
            // = 16.
            tfi_17100.FormulaExpression = "[F16900]-([F16800]/2)";
            tfi_17100.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[]{ new UsedMeasurementOrFormulaReference(false, new Key16(16900)), new UsedMeasurementOrFormulaReference(false, new Key16(16800)) };
            tfi_17100.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
            tfi_17100.Key = Key16.Parse("17100");
            tfi_17100.Description = "gid:{d4315d21-95c4-4bf4-b259-d33683a7960e}";
            ISizeSpecificMeasurementOrFormulaData tfi_17100_sSFormula;
            tfi_17100_sSFormula = tfi_17100.CreateSizeSpecificMeasurementOrFormulaData();
            tfi_17100_sSFormula.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            tfi_17100_sSFormula.LengthInCm = -1;
            tfi_17100.AddSizeSpecificMeasurementOrFormulaData(tfi_17100_sSFormula);
            tableFormulaData.AddOrSet(tfi_17100);

            // The only formula that mixes measurements and other formulas in a geometric term. It
            // is not used by any dimensioning line below and is not added to the measurement
            // sequence.
            var tfi_16700 = tableFormulaData.CreateItem();
            // Worked example: F15200 = 3, M5000 = 58, M5100 = 50. Then (58 - 50) / 2 = 4 and
            // Sqrt(9 + 16) = 5. Doubled, that gives 10, and 10 + 16 - 3 + 24 - 3 = 44, using
            // F17100 = 16 and F17000 = 24 from above.
            tfi_16700.FormulaExpression = "(Sqrt(Pow([F15200],2)+Pow(([M5000]-[M5100])/2,2)))*2+[F17100]-[F15200]+[F17000]-[F15200]";
            // F15200 occurs three times in the expression, so it is listed three times here,
            // keeping one entry per token. M5000 and M5100 carry true because they are
            // measurements.
            tfi_16700.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[]{ new UsedMeasurementOrFormulaReference(false, new Key16(15200)), new UsedMeasurementOrFormulaReference(true, new Key16(5000)), new UsedMeasurementOrFormulaReference(true, new Key16(5100)), new UsedMeasurementOrFormulaReference(false, new Key16(17100)), new UsedMeasurementOrFormulaReference(false, new Key16(15200)), new UsedMeasurementOrFormulaReference(false, new Key16(17000)), new UsedMeasurementOrFormulaReference(false, new Key16(15200)) };
            tfi_16700.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
            tfi_16700.Key = Key16.Parse("16700");
            tfi_16700.Description = "gid:{80551ce0-ddc4-4c12-8cc7-06251f6e7e42}";
            ISizeSpecificMeasurementOrFormulaData tfi_16700_sSFormula;
            tfi_16700_sSFormula = tfi_16700.CreateSizeSpecificMeasurementOrFormulaData();
            tfi_16700_sSFormula.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            tfi_16700_sSFormula.LengthInCm = -1;
            tfi_16700.AddSizeSpecificMeasurementOrFormulaData(tfi_16700_sSFormula);
            tableFormulaData.AddOrSet(tfi_16700);

            // Create TableDimensioning line

            var tdi_16851_52 = shapeData.Grading.TableDimensioning.CreateItem();
            // The key of each dimensioning line is its source formula or measurement key plus its
            // fabric piece number: 16800 + 51 = 16851, 17000 + 52 = 17052, 5600 + 51 = 5651. New
            // lines should keep this pattern.
            tdi_16851_52.FabricPieceKey = Key16.Parse("51");
            tdi_16851_52.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
            tdi_16851_52.Key = Key16.Parse("16851");
            // A line takes its value from exactly one source. This line and the other
            // formula-driven lines set FormulaKey, while the 5600, 5800 and 7500 lines set
            // MeasurementKey instead.
            tdi_16851_52.FormulaKey = Key16.Parse("16800");
            // The size-specific entry for this line only names the selected size. Correction
            // values are set on it only for the 16151, 5651, 5652 and 5851 lines.
            var sSD_16851_52 = tdi_16851_52.CreateSizeSpecificDimensioningData();
            sSD_16851_52.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            tdi_16851_52.AddSizeSpecificDimensioningData(sSD_16851_52);
            // The concrete entry spans two grading points of the same piece: piece 51 uses points
            // numbered 13xx and piece 52 uses 23xx. Factor and offset are stored as given, and all
            // three 16800- and 17000-driven lines and the 17151 line use offset -4.
            var cD_16851_52 = tdi_16851_52.CreateConcreteDimensioningData();
            cD_16851_52.StartGradingPointKey = Key16.Parse("1343");
            cD_16851_52.EndGradingPointKey = Key16.Parse("1351");
            cD_16851_52.Factor = 1;
            cD_16851_52.Offset = -4;
            tdi_16851_52.AddConcreteDimensioningData(cD_16851_52);
            shapeData.Grading.TableDimensioning.AddOrSet(tdi_16851_52);

            // Same formula pattern as 16851, but on piece 52: points 2321 to 2351 with formula
            // 17000.
            var tdi_17052_52 = shapeData.Grading.TableDimensioning.CreateItem();
            tdi_17052_52.FabricPieceKey = Key16.Parse("52");
            tdi_17052_52.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
            tdi_17052_52.Key = Key16.Parse("17052");
            tdi_17052_52.FormulaKey = Key16.Parse("17000");
            var sSD_17052_52 = tdi_17052_52.CreateSizeSpecificDimensioningData();
            sSD_17052_52.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            tdi_17052_52.AddSizeSpecificDimensioningData(sSD_17052_52);
            var cD_17052_52 = tdi_17052_52.CreateConcreteDimensioningData();
            cD_17052_52.StartGradingPointKey = Key16.Parse("2321");
            cD_17052_52.EndGradingPointKey = Key16.Parse("2351");
            cD_17052_52.Factor = 1;
            cD_17052_52.Offset = -4;
            tdi_17052_52.AddConcreteDimensioningData(cD_17052_52);
            shapeData.Grading.TableDimensioning.AddOrSet(tdi_17052_52);

            // Uses formula 17100 on piece 51. Its span, 1321 to 1343, ends where the 16851 span,
            // 1343 to 1351, begins.
            var tdi_17151_51 = shapeData.Grading.TableDimensioning.CreateItem();
            tdi_17151_51.FabricPieceKey = Key16.Parse("51");
            tdi_17151_51.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
            tdi_17151_51.Key = Key16.Parse("17151");
            tdi_17151_51.FormulaKey = Key16.Parse("17100");
            var sSD_17151_51 = tdi_17151_51.CreateSizeSpecificDimensioningData();
            sSD_17151_51.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            tdi_17151_51.AddSizeSpecificDimensioningData(sSD_17151_51);
            var cD_17151_51 = tdi_17151_51.CreateConcreteDimensioningData();
            cD_17151_51.StartGradingPointKey = Key16.Parse("1321");
            cD_17151_51.EndGradingPointKey = Key16.Parse("1343");
            cD_17151_51.Factor = 1;
            cD_17151_51.Offset = -4;
            tdi_17151_51.AddConcreteDimensioningData(cD_17151_51);
            shapeData.Grading.TableDimensioning.AddOrSet(tdi_17151_51);

            var tdi_16151_51 = shapeData.Grading.TableDimensioning.CreateItem();
            // Marked horizontal, unlike the formula lines above, which leave IsHorizontal unset.
            // Its formula key 16100 is not among the formulas created in this method.
            tdi_16151_51.IsHorizontal = true;
            tdi_16151_51.FabricPieceKey = Key16.Parse("51");
            tdi_16151_51.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
            tdi_16151_51.Key = Key16.Parse("16151");
            tdi_16151_51.FormulaKey = Key16.Parse("16100");
            var sSD_16151_51 = tdi_16151_51.CreateSizeSpecificDimensioningData();
            sSD_16151_51.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // The centimetre and stitch corrections are separate literals. Changing one here does
            // not update the other.
            sSD_16151_51.CorrectionInCm = -2;
            sSD_16151_51.CorrectionInStitches = -11;
            tdi_16151_51.AddSizeSpecificDimensioningData(sSD_16151_51);
            var cD_16151_51 = tdi_16151_51.CreateConcreteDimensioningData();
            cD_16151_51.StartGradingPointKey = Key16.Parse("1363");
            cD_16151_51.EndGradingPointKey = Key16.Parse("1364");
            cD_16151_51.Factor = 1;
            cD_16151_51.Offset = 9;
            tdi_16151_51.AddConcreteDimensioningData(cD_16151_51);
            shapeData.Grading.TableDimensioning.AddOrSet(tdi_16151_51);

            // Second use of formula 16800, now on piece 52, so its key is 16800 + 52 = 16852. Its
            // span runs from 2353 to 2343, with the higher-numbered point as the start.
            var tdi_16852_52 = shapeData.Grading.TableDimensioning.CreateItem();
            tdi_16852_52.FabricPieceKey = Key16.Parse("52");
            tdi_16852_52.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
            tdi_16852_52.Key = Key16.Parse("16852");
            tdi_16852_52.FormulaKey = Key16.Parse("16800");
            var sSD_16852_52 = tdi_16852_52.CreateSizeSpecificDimensioningData();
            sSD_16852_52.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            tdi_16852_52.AddSizeSpecificDimensioningData(sSD_16852_52);
            var cD_16852_52 = tdi_16852_52.CreateConcreteDimensioningData();
            cD_16852_52.StartGradingPointKey = Key16.Parse("2353");
            cD_16852_52.EndGradingPointKey = Key16.Parse("2343");
            cD_16852_52.Factor = 1;
            cD_16852_52.Offset = -4;
            tdi_16852_52.AddConcreteDimensioningData(cD_16852_52);
            shapeData.Grading.TableDimensioning.AddOrSet(tdi_16852_52);

            var tdi_5651_51 = shapeData.Grading.TableDimensioning.CreateItem();
            // Horizontal measurement line for 5600 on piece 51. It spans the mirrored pair 1352 to
            // 1351 defined in the grading point table below.
            tdi_5651_51.IsHorizontal = true;
            tdi_5651_51.FabricPieceKey = Key16.Parse("51");
            tdi_5651_51.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
            tdi_5651_51.Key = Key16.Parse("5651");
            tdi_5651_51.MeasurementKey = Key16.Parse("5600");
            var sSD_5651_51 = tdi_5651_51.CreateSizeSpecificDimensioningData();
            sSD_5651_51.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sSD_5651_51.CorrectionInCm = -1;
            sSD_5651_51.CorrectionInStitches = -5;
            tdi_5651_51.AddSizeSpecificDimensioningData(sSD_5651_51);
            var cD_5651_51 = tdi_5651_51.CreateConcreteDimensioningData();
            cD_5651_51.StartGradingPointKey = Key16.Parse("1352");
            cD_5651_51.EndGradingPointKey = Key16.Parse("1351");
            cD_5651_51.Factor = 1;
            cD_5651_51.Offset = 12;
            tdi_5651_51.AddConcreteDimensioningData(cD_5651_51);
            shapeData.Grading.TableDimensioning.AddOrSet(tdi_5651_51);

            // Counterpart of 5651 on piece 52. It spans the mirrored pair 2351 to 2352, with a
            // larger correction and a different offset.
            var tdi_5652_52 = shapeData.Grading.TableDimensioning.CreateItem();
            tdi_5652_52.IsHorizontal = true;
            tdi_5652_52.FabricPieceKey = Key16.Parse("52");
            tdi_5652_52.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
            tdi_5652_52.Key = Key16.Parse("5652");
            tdi_5652_52.MeasurementKey = Key16.Parse("5600");
            var sSD_5652_52 = tdi_5652_52.CreateSizeSpecificDimensioningData();
            sSD_5652_52.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sSD_5652_52.CorrectionInCm = -2;
            sSD_5652_52.CorrectionInStitches = -11;
            tdi_5652_52.AddSizeSpecificDimensioningData(sSD_5652_52);
            var cD_5652_52 = tdi_5652_52.CreateConcreteDimensioningData();
            cD_5652_52.StartGradingPointKey = Key16.Parse("2351");
            cD_5652_52.EndGradingPointKey = Key16.Parse("2352");
            cD_5652_52.Factor = 1;
            cD_5652_52.Offset = 8;
            tdi_5652_52.AddConcreteDimensioningData(cD_5652_52);
            shapeData.Grading.TableDimensioning.AddOrSet(tdi_5652_52);

            // Not marked horizontal, and the only line in this method with two concrete entries.
            var tdi_5851_51 = shapeData.Grading.TableDimensioning.CreateItem();
            tdi_5851_51.FabricPieceKey = Key16.Parse("51");
            tdi_5851_51.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
            tdi_5851_51.Key = Key16.Parse("5851");
            tdi_5851_51.MeasurementKey = Key16.Parse("5800");
            var sSD_5851_51 = tdi_5851_51.CreateSizeSpecificDimensioningData();
            sSD_5851_51.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sSD_5851_51.CorrectionInCm = -0.5;
            sSD_5851_51.CorrectionInStitches = -2;
            tdi_5851_51.AddSizeSpecificDimensioningData(sSD_5851_51);
            var cD_5851_51 = tdi_5851_51.CreateConcreteDimensioningData();
            cD_5851_51.StartGradingPointKey = Key16.Parse("1352");
            cD_5851_51.EndGradingPointKey = Key16.Parse("1364");
            cD_5851_51.Factor = 1;
            cD_5851_51.Offset = 8;
            tdi_5851_51.AddConcreteDimensioningData(cD_5851_51);
            // The second concrete entry shares start point 1352, factor and offset with the first.
            // Only its end point differs: 1366 instead of 1364.
            var cD_5851_51_2 = tdi_5851_51.CreateConcreteDimensioningData();
            cD_5851_51_2.StartGradingPointKey = Key16.Parse("1352");
            cD_5851_51_2.EndGradingPointKey = Key16.Parse("1366");
            cD_5851_51_2.Factor = 1;
            cD_5851_51_2.Offset = 8;
            tdi_5851_51.AddConcreteDimensioningData(cD_5851_51_2);
            shapeData.Grading.TableDimensioning.AddOrSet(tdi_5851_51);

            // Horizontal measurement line for 7500 on piece 51, from 1351 to 1361. It sets no
            // corrections on its size-specific entry.
            var tdi_7551_51 = shapeData.Grading.TableDimensioning.CreateItem();
            tdi_7551_51.IsHorizontal = true;
            tdi_7551_51.FabricPieceKey = Key16.Parse("51");
            tdi_7551_51.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
            tdi_7551_51.Key = Key16.Parse("7551");
            tdi_7551_51.MeasurementKey = Key16.Parse("7500");
            var sSD_7551_51 = tdi_7551_51.CreateSizeSpecificDimensioningData();
            sSD_7551_51.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            tdi_7551_51.AddSizeSpecificDimensioningData(sSD_7551_51);
            var cD_7551_51 = tdi_7551_51.CreateConcreteDimensioningData();
            cD_7551_51.StartGradingPointKey = Key16.Parse("1351");
            cD_7551_51.EndGradingPointKey = Key16.Parse("1361");
            cD_7551_51.Factor = 1;
            cD_7551_51.Offset = 4;
            tdi_7551_51.AddConcreteDimensioningData(cD_7551_51);
            shapeData.Grading.TableDimensioning.AddOrSet(tdi_7551_51);
            

            // Create TableGradingPoint line

            var tgpi_1351_51 = shapeData.Grading.TableGradingPoint.CreateItem();
            // Each grading point below names its partner, and that partner names it back:
            // 1351/1352, 1361/1362, 2351/2352 and 2353/2354. Adding or removing one side requires
            // changing the other.
            tgpi_1351_51.FabricPieceKey = Key16.Parse("51");
            // The dependency kind is chosen before the item exists, and the orientation and
            // partner are filled in on the returned object. The dependency is attached with
            // AddDependency before the item itself is stored.
            var dGP_1351_51 = tgpi_1351_51.CreateDependency(GradingPointDependendyKind.Mirror);
                dGP_1351_51.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dGP_1351_51.KindMirrorGradingPointMirrored = Key16.Parse("1352");
            tgpi_1351_51.AddDependency(dGP_1351_51);
            tgpi_1351_51.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
            tgpi_1351_51.Key = Key16.Parse("1351");
            shapeData.Grading.TableGradingPoint.AddOrSet(tgpi_1351_51);

            var tgpi_1352_51 = shapeData.Grading.TableGradingPoint.CreateItem();
            tgpi_1352_51.FabricPieceKey = Key16.Parse("51");
            var dGP_1352_51 = tgpi_1352_51.CreateDependency(GradingPointDependendyKind.Mirror);
                dGP_1352_51.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dGP_1352_51.KindMirrorGradingPointMirrored = Key16.Parse("1351");
            tgpi_1352_51.AddDependency(dGP_1352_51);
            tgpi_1352_51.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
            tgpi_1352_51.Key = Key16.Parse("1352");
            shapeData.Grading.TableGradingPoint.AddOrSet(tgpi_1352_51);

            var tgpi_1361_51 = shapeData.Grading.TableGradingPoint.CreateItem();
            tgpi_1361_51.FabricPieceKey = Key16.Parse("51");
            var dGP_1361_51 = tgpi_1361_51.CreateDependency(GradingPointDependendyKind.Mirror);
                dGP_1361_51.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dGP_1361_51.KindMirrorGradingPointMirrored = Key16.Parse("1362");
            tgpi_1361_51.AddDependency(dGP_1361_51);
            tgpi_1361_51.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
            tgpi_1361_51.Key = Key16.Parse("1361");
            shapeData.Grading.TableGradingPoint.AddOrSet(tgpi_1361_51);

            var tgpi_1362_51 = shapeData.Grading.TableGradingPoint.CreateItem();
            tgpi_1362_51.FabricPieceKey = Key16.Parse("51");
            var dGP_1362_51 = tgpi_1362_51.CreateDependency(GradingPointDependendyKind.Mirror);
                dGP_1362_51.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dGP_1362_51.KindMirrorGradingPointMirrored = Key16.Parse("1361");
            tgpi_1362_51.AddDependency(dGP_1362_51);
            tgpi_1362_51.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
            tgpi_1362_51.Key = Key16.Parse("1362");
            shapeData.Grading.TableGradingPoint.AddOrSet(tgpi_1362_51);

            var tgpi_2351_52 = shapeData.Grading.TableGradingPoint.CreateItem();
            tgpi_2351_52.FabricPieceKey = Key16.Parse("52");
            var dGP_2351_52 = tgpi_2351_52.CreateDependency(GradingPointDependendyKind.Mirror);
                dGP_2351_52.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dGP_2351_52.KindMirrorGradingPointMirrored = Key16.Parse("2352");
            tgpi_2351_52.AddDependency(dGP_2351_52);
            tgpi_2351_52.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
            tgpi_2351_52.Key = Key16.Parse("2351");
            shapeData.Grading.TableGradingPoint.AddOrSet(tgpi_2351_52);

            var tgpi_2352_52 = shapeData.Grading.TableGradingPoint.CreateItem();
            tgpi_2352_52.FabricPieceKey = Key16.Parse("52");
            var dGP_2352_52 = tgpi_2352_52.CreateDependency(GradingPointDependendyKind.Mirror);
                dGP_2352_52.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dGP_2352_52.KindMirrorGradingPointMirrored = Key16.Parse("2351");
            tgpi_2352_52.AddDependency(dGP_2352_52);
            tgpi_2352_52.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
            tgpi_2352_52.Key = Key16.Parse("2352");
            shapeData.Grading.TableGradingPoint.AddOrSet(tgpi_2352_52);

            var tgpi_2353_52 = shapeData.Grading.TableGradingPoint.CreateItem();
            tgpi_2353_52.FabricPieceKey = Key16.Parse("52");
            var dGP_2353_52 = tgpi_2353_52.CreateDependency(GradingPointDependendyKind.Mirror);
                dGP_2353_52.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dGP_2353_52.KindMirrorGradingPointMirrored = Key16.Parse("2354");
            tgpi_2353_52.AddDependency(dGP_2353_52);
            tgpi_2353_52.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
            tgpi_2353_52.Key = Key16.Parse("2353");
            shapeData.Grading.TableGradingPoint.AddOrSet(tgpi_2353_52);

            var tgpi_2354_52 = shapeData.Grading.TableGradingPoint.CreateItem();
            tgpi_2354_52.FabricPieceKey = Key16.Parse("52");
            var dGP_2354_52 = tgpi_2354_52.CreateDependency(GradingPointDependendyKind.Mirror);
                dGP_2354_52.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dGP_2354_52.KindMirrorGradingPointMirrored = Key16.Parse("2353");
            tgpi_2354_52.AddDependency(dGP_2354_52);
            tgpi_2354_52.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
            tgpi_2354_52.Key = Key16.Parse("2354");
            shapeData.Grading.TableGradingPoint.AddOrSet(tgpi_2354_52);

            // The measurement sequence is shared metadata, so other template setters may already
            // have stored keys in it.
            var metaData = shapeData.MetaData.GetCustomMetaData("MeasurementSequence");
            if (metaData == null)
            {
                // When no sequence exists yet, it starts as an empty List<Key16>. That is the type
                // the cast below requires.
                metaData = new CustomMetaDataItem() { Value = new List<Key16>() };
            }
            // The stored value must be a List<Key16>. Any other type makes the "as" cast yield
            // null, and AddRange then throws.
            var keyList = metaData.Value as List<Key16>;
            // The keys are appended in this order and never deduplicated, as List.AddRange does.
            // Calling the method twice on the same collection adds 16800, 17000 and 17100 a second
            // time.
            keyList.AddRange(new Key16[] { 
                Key16.Parse("16800"), 
                Key16.Parse("17000"), 
                Key16.Parse("17100")});
            // The list is written back inside a new metadata item, so the sequence is stored even
            // when it was created fresh above.
            shapeData.MetaData.SetCustomMetaData("MeasurementSequence", new CustomMetaDataItem() { Value = keyList });

            // Looks up the selected grading size by the same id literal used throughout.
            // Guid.Parse runs again for each size compared.
            var sSize = shapeData.ShapeSizes.FirstOrDefault(size => size.Id == Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));
            if (sSize == null)
            {
                // A size is created only when the id is absent. It is named "M", marked as the
                // base size, and given the id. An existing size keeps its own name and IsBase
                // value.
                sSize = shapeData.CreateShapeSize("M");
                sSize.IsBase = true;
                sSize.Id = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            }

            // create a new SingleShape:
            if (!sSize.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 51))
            {
                // Runs only when the size has no single shape for piece 51. A new shape is created
                // on that size, given a base element and a 150 by 187 dimension, set to grading
                // input and tied to piece 51.
                var siSh = shapeData.CreateNewSingleShape(sSize);
                var shapeElement = siSh.CreateBaseShapeElement();
                siSh.SetDimension(newWidth: 150, newHeight: 187);
                siSh.ShapeInputType = ShapeInputType.Grading;
                siSh.FabricPieceKey = Key16.Parse("51");

                // Shape line keys are added in the order 35100, 36100, 35200, 36200. In this
                // template, keys ending in 100 use the unmirrored grading points and keys ending
                // in 200 use the mirrored partners.
                var eG = siSh.BaseShapeElement;
                eG.GeometryMirrorType = MirrorKind.NotMirrored;
                eG.AddShapeLineKey(new Key16(35100));
                eG.AddShapeLineKey(new Key16(36100));
                eG.AddShapeLineKey(new Key16(35200));
                eG.AddShapeLineKey(new Key16(36200));

                // The shape line table belongs to this single shape, so keys such as 35100 here
                // are separate from the 35100 item of piece 52.
                var tSL = siSh.TableShapeLine; var sSS = tSL.CreateItem(); 
                
                // Item 35100 is graded from point 1351 and item 35200 from its mirror 1352. The
                // two items share curve, size and stepping values; 35200 differs in its right-half
                // location and its color.
                sSS.ShapeCurveTypeForMainLine = ShapeCurveType.AngularOutsideForm;
                sSS.LineSteppingXInStitches = 10;
                sSS.LineSteppingYInStitches = 0;
                // The stitch and centimetre sizes are independent literals, here -32 stitches to
                // -10 cm in X and 38 stitches to 10 cm in Y. Change both together.
                sSS.LineSizeXInStitches = -32;
                sSS.LineSizeYInStitches = 38;
                sSS.LineSizeXInCm = -10;
                sSS.LineSizeYInCm = 10;
                sSS.SteppingFactorHandKnitting = 0;
                sSS.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                sSS.IsDynamicLineFunction = true;
                sSS.GradingPointKey = Key16.Parse("1351");
                sSS.CurveParameterForMainLine.StepWidthNarrowing = 0;
                sSS.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
                sSS.Key = Key16.Parse("35100");
                sSS.ItemColor = new DataColor("#ffc04000");
                tSL.AddOrSet(sSS);

                // Right-half counterpart of 35100. Only it sets LineLocationForMainLine, while the
                // left-hand item keeps the default location.
                sSS = tSL.CreateItem(); 
                sSS.ShapeCurveTypeForMainLine = ShapeCurveType.AngularOutsideForm;
                sSS.LineLocationForMainLine = LineLocation.RightHalf;
                sSS.LineSteppingXInStitches = 10;
                sSS.LineSteppingYInStitches = 0;
                sSS.LineSizeXInStitches = -32;
                sSS.LineSizeYInStitches = 38;
                sSS.LineSizeXInCm = -10;
                sSS.LineSizeYInCm = 10;
                sSS.SteppingFactorHandKnitting = 0;
                sSS.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                sSS.IsDynamicLineFunction = true;
                sSS.GradingPointKey = Key16.Parse("1352");
                sSS.CurveParameterForMainLine.StepWidthNarrowing = 0;
                sSS.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
                sSS.Key = Key16.Parse("35200");
                sSS.ItemColor = new DataColor("#ff8c632b");
                tSL.AddOrSet(sSS);

                // Inside-form line with no line function and only a horizontal size: -9 stitches
                // or -3 cm, with zero Y. It is graded from 1361.
                sSS = tSL.CreateItem(); 
                sSS.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                sSS.LineSteppingXInStitches = 0;
                sSS.LineSteppingYInStitches = 0; 
                sSS.SteppingFactor = 0;
                sSS.LineSizeXInStitches = -9;
                sSS.LineSizeYInStitches = 0;    
                sSS.LineSizeXInCm = -3;
                sSS.LineSizeYInCm = 0;
                sSS.SteppingFactorHandKnitting = 0;
                sSS.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                sSS.GradingPointKey = Key16.Parse("1361");
                sSS.Key = Key16.Parse("36100");
                sSS.ItemColor = new DataColor("#ffc04000");
                tSL.AddOrSet(sSS);

                // Right-half counterpart of 36100, graded from the mirrored point 1362.
                sSS = tSL.CreateItem();
                sSS.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                sSS.LineLocationForMainLine = LineLocation.RightHalf;
                sSS.LineSteppingXInStitches = 0;
                sSS.LineSteppingYInStitches = 0; 
                sSS.SteppingFactor = 0;
                sSS.LineSizeXInStitches = -9;
                sSS.LineSizeYInStitches = 0;    
                sSS.LineSizeXInCm = -3;
                sSS.LineSizeYInCm = 0;
                sSS.SteppingFactorHandKnitting = 0;
                sSS.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                sSS.GradingPointKey = Key16.Parse("1362");
                sSS.Key = Key16.Parse("36200");
                sSS.ItemColor = new DataColor("#ff8c632b");
                tSL.AddOrSet(sSS);
            }
            else
            {
                // An existing piece 51 shape is extended rather than replaced. The shape line
                // items below repeat the values of the creation branch, so an edit to one branch
                // must be copied to the other.
                var sSiSh = sSize.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 51);
                var eG = sSiSh.BaseShapeElement;
                // The anchor is the first key, in list order, whose value is divisible by 200. For
                // example, in 35100, 35200 it is 35200, since 35200 % 200 = 0 and 35100 % 200 =
                // 100.
                var lastShapeLineKey = eG.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
                // Keys ending in 100 are placed relative to the anchor, while keys ending in 200
                // are appended at the end of the list.
                eG.InsertShapeLineKey(new Key16(35100), lastShapeLineKey);
                eG.InsertShapeLineKey(new Key16(36100), lastShapeLineKey);
                eG.AddShapeLineKey(new Key16(35200));
                eG.AddShapeLineKey(new Key16(36200));

                // Items are added through AddOrSet on the existing shape's own table, with the
                // same keys used by the creation branch.
                var tSL = sSiSh.TableShapeLine; var sSS = tSL.CreateItem(); 
                
                sSS.ShapeCurveTypeForMainLine = ShapeCurveType.AngularOutsideForm;
                sSS.LineSteppingXInStitches = 10;
                sSS.LineSteppingYInStitches = 0;
                sSS.LineSizeXInStitches = -32;
                sSS.LineSizeYInStitches = 38;
                sSS.LineSizeXInCm = -10;
                sSS.LineSizeYInCm = 10;
                sSS.SteppingFactorHandKnitting = 0;
                sSS.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                sSS.IsDynamicLineFunction = true;
                sSS.GradingPointKey = Key16.Parse("1351");
                sSS.CurveParameterForMainLine.StepWidthNarrowing = 0;
                sSS.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
                sSS.Key = Key16.Parse("35100");
                sSS.ItemColor = new DataColor("#ffc04000");
                tSL.AddOrSet(sSS);

                sSS = tSL.CreateItem(); 
                sSS.ShapeCurveTypeForMainLine = ShapeCurveType.AngularOutsideForm;
                sSS.LineLocationForMainLine = LineLocation.RightHalf;
                sSS.LineSteppingXInStitches = 10;
                sSS.LineSteppingYInStitches = 0;
                sSS.LineSizeXInStitches = -32;
                sSS.LineSizeYInStitches = 38;
                sSS.LineSizeXInCm = -10;
                sSS.LineSizeYInCm = 10;
                sSS.SteppingFactorHandKnitting = 0;
                sSS.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                sSS.IsDynamicLineFunction = true;
                sSS.GradingPointKey = Key16.Parse("1352");
                sSS.CurveParameterForMainLine.StepWidthNarrowing = 0;
                sSS.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
                sSS.Key = Key16.Parse("35200");
                sSS.ItemColor = new DataColor("#ff8c632b");
                tSL.AddOrSet(sSS);

                sSS = tSL.CreateItem(); 
                sSS.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                sSS.LineSteppingXInStitches = 0;
                sSS.LineSteppingYInStitches = 0; 
                sSS.SteppingFactor = 0;
                sSS.LineSizeXInStitches = -9;
                sSS.LineSizeYInStitches = 0;    
                sSS.LineSizeXInCm = -3;
                sSS.LineSizeYInCm = 0;
                sSS.SteppingFactorHandKnitting = 0;
                sSS.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                sSS.GradingPointKey = Key16.Parse("1361");
                sSS.Key = Key16.Parse("36100");
                sSS.ItemColor = new DataColor("#ffc04000");
                tSL.AddOrSet(sSS);

                sSS = tSL.CreateItem();
                sSS.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                sSS.LineLocationForMainLine = LineLocation.RightHalf;
                sSS.LineSteppingXInStitches = 0;
                sSS.LineSteppingYInStitches = 0; 
                sSS.SteppingFactor = 0;
                sSS.LineSizeXInStitches = -9;
                sSS.LineSizeYInStitches = 0;    
                sSS.LineSizeXInCm = -3;
                sSS.LineSizeYInCm = 0;
                sSS.SteppingFactorHandKnitting = 0;
                sSS.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                sSS.GradingPointKey = Key16.Parse("1362");
                sSS.Key = Key16.Parse("36200");
                sSS.ItemColor = new DataColor("#ff8c632b");
                tSL.AddOrSet(sSS);
            }

            // create a new SingleShape:
            if (!sSize.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 52))
            {
                // Creates the piece 52 shape only when the size lacks one. Its dimension and input
                // type match the piece 51 shape.
                var siSh = shapeData.CreateNewSingleShape(sSize);
                var shapeElement = siSh.CreateBaseShapeElement();
                siSh.SetDimension(newWidth: 150, newHeight: 187);
                siSh.ShapeInputType = ShapeInputType.Grading;
                siSh.FabricPieceKey = Key16.Parse("52");

                var eG = siSh.BaseShapeElement;
                eG.GeometryMirrorType = MirrorKind.NotMirrored;
                // The key order is 35300, 35100, 35400, 35200. In this piece, 35300 and 35100 use
                // the unmirrored points 2353 and 2351, and 35400 and 35200 use their mirrors 2354
                // and 2352.
                eG.AddShapeLineKey(new Key16(35300));
                eG.AddShapeLineKey(new Key16(35100));
                eG.AddShapeLineKey(new Key16(35400));
                eG.AddShapeLineKey(new Key16(35200));

                var tSL = siSh.TableShapeLine; var sSS = tSL.CreateItem(); 

                // Vertical line with stepping only in Y: 38 stitches of stepping and a size of 30
                // stitches or 10 cm. It sets no ShapeLineFunctionType, unlike the piece 51 items.
                sSS.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                sSS.LineSteppingXInStitches = 0;
                sSS.LineSteppingYInStitches = 38;
                sSS.LineSizeXInStitches = 0;
                sSS.LineSizeYInStitches = 30;
                sSS.LineSizeXInCm = 0;
                sSS.LineSizeYInCm = 10;
                sSS.SteppingFactorHandKnitting = 0;
                sSS.IsDynamicLineFunction = true;
                sSS.GradingPointKey = Key16.Parse("2353");
                sSS.Key = Key16.Parse("35300");
                sSS.ItemColor = new DataColor("#ffc04000");
                tSL.AddOrSet(sSS);

                // Piece 52's 35100 item is graded from 2351. Its X size is -15 stitches or -5 cm,
                // larger than the -9 of the piece 51 inside lines.
                sSS = tSL.CreateItem(); 
                sSS.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                sSS.LineSteppingXInStitches = 0;
                sSS.LineSteppingYInStitches = 0; 
                sSS.SteppingFactor = 0;
                sSS.LineSizeXInStitches = -15;
                sSS.LineSizeYInStitches = 0;    
                sSS.LineSizeXInCm = -5;
                sSS.LineSizeYInCm = 0;
                sSS.SteppingFactorHandKnitting = 0;
                sSS.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                sSS.GradingPointKey = Key16.Parse("2351");
                sSS.Key = Key16.Parse("35100");
                sSS.ItemColor = new DataColor("#ff80c0c0");
                tSL.AddOrSet(sSS);

                // Right-half counterpart of 35300, graded from the mirror point 2354, with the
                // same size values.
                sSS = tSL.CreateItem();
                sSS.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                sSS.LineLocationForMainLine = LineLocation.RightHalf;
                sSS.LineSteppingXInStitches = 0;
                sSS.LineSteppingYInStitches = 38;
                sSS.LineSizeXInStitches = 0;
                sSS.LineSizeYInStitches = 30;
                sSS.LineSizeXInCm = 0;
                sSS.LineSizeYInCm = 10;
                sSS.SteppingFactorHandKnitting = 0;
                sSS.IsDynamicLineFunction = true;
                sSS.GradingPointKey = Key16.Parse("2354");
                sSS.Key = Key16.Parse("35400");
                sSS.ItemColor = new DataColor("#ff8c632b");
                tSL.AddOrSet(sSS);

                // Right-half counterpart of 35100 for piece 52, graded from 2352.
                sSS = tSL.CreateItem();
                sSS.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                sSS.LineLocationForMainLine = LineLocation.RightHalf;
                sSS.LineSteppingXInStitches = 0;
                sSS.LineSteppingYInStitches = 0; 
                sSS.SteppingFactor = 0;
                sSS.LineSizeXInStitches = -15;
                sSS.LineSizeYInStitches = 0;    
                sSS.LineSizeXInCm = -5;
                sSS.LineSizeYInCm = 0;
                sSS.SteppingFactorHandKnitting = 0;
                sSS.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                sSS.GradingPointKey = Key16.Parse("2352");
                sSS.Key = Key16.Parse("35200");
                sSS.ItemColor = new DataColor("#ffff40c0");
                tSL.AddOrSet(sSS);
            }
            else
            {
                // Extends an existing piece 52 shape. The items below must stay identical to the
                // creation branch above.
                var sSiSh = sSize.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 52);
                var eG = sSiSh.BaseShapeElement;
                // The same divisible-by-200 anchor rule as for piece 51. Here 35400 and 35200
                // qualify, while 35300 and 35100 leave remainder 100.
                var lastShapeLineKey = eG.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
                // 35300 and 35100 are placed at the anchor. 35400 and 35200 are appended after the
                // existing keys.
                eG.InsertShapeLineKey(new Key16(35300), lastShapeLineKey);
                eG.InsertShapeLineKey(new Key16(35100), lastShapeLineKey);
                eG.AddShapeLineKey(new Key16(35400));
                eG.AddShapeLineKey(new Key16(35200));

                // Each AddOrSet writes into the existing shape's table under keys 35300, 35100,
                // 35400 and 35200.
                var tSL = sSiSh.TableShapeLine; var sSS = tSL.CreateItem(); 

                sSS.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                sSS.LineSteppingXInStitches = 0;
                sSS.LineSteppingYInStitches = 38;
                sSS.LineSizeXInStitches = 0;
                sSS.LineSizeYInStitches = 30;
                sSS.LineSizeXInCm = 0;
                sSS.LineSizeYInCm = 10;
                sSS.SteppingFactorHandKnitting = 0;
                sSS.IsDynamicLineFunction = true;
                sSS.GradingPointKey = Key16.Parse("2353");
                sSS.Key = Key16.Parse("35300");
                sSS.ItemColor = new DataColor("#ffc04000");
                tSL.AddOrSet(sSS);

                sSS = tSL.CreateItem(); 
                sSS.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                sSS.LineSteppingXInStitches = 0;
                sSS.LineSteppingYInStitches = 0; 
                sSS.SteppingFactor = 0;
                sSS.LineSizeXInStitches = -15;
                sSS.LineSizeYInStitches = 0;    
                sSS.LineSizeXInCm = -5;
                sSS.LineSizeYInCm = 0;
                sSS.SteppingFactorHandKnitting = 0;
                sSS.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                sSS.GradingPointKey = Key16.Parse("2351");
                sSS.Key = Key16.Parse("35100");
                sSS.ItemColor = new DataColor("#ff80c0c0");
                tSL.AddOrSet(sSS);

                sSS = tSL.CreateItem();
                sSS.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                sSS.LineLocationForMainLine = LineLocation.RightHalf;
                sSS.LineSteppingXInStitches = 0;
                sSS.LineSteppingYInStitches = 38;
                sSS.LineSizeXInStitches = 0;
                sSS.LineSizeYInStitches = 30;
                sSS.LineSizeXInCm = 0;
                sSS.LineSizeYInCm = 10;
                sSS.SteppingFactorHandKnitting = 0;
                sSS.IsDynamicLineFunction = true;
                sSS.GradingPointKey = Key16.Parse("2354");
                sSS.Key = Key16.Parse("35400");
                sSS.ItemColor = new DataColor("#ff8c632b");
                tSL.AddOrSet(sSS);

                sSS = tSL.CreateItem();
                sSS.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                sSS.LineLocationForMainLine = LineLocation.RightHalf;
                sSS.LineSteppingXInStitches = 0;
                sSS.LineSteppingYInStitches = 0; 
                sSS.SteppingFactor = 0;
                sSS.LineSizeXInStitches = -15;
                sSS.LineSizeYInStitches = 0;    
                sSS.LineSizeXInCm = -5;
                sSS.LineSizeYInCm = 0;
                sSS.SteppingFactorHandKnitting = 0;
                sSS.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                sSS.GradingPointKey = Key16.Parse("2352");
                sSS.Key = Key16.Parse("35200");
                sSS.ItemColor = new DataColor("#ffff40c0");
                tSL.AddOrSet(sSS);
            }
        }
    }
}
