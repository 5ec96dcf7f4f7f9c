/*
 * Fills a shape collection with the fixed grading data of template 137. That data is one
 * measurement, three formulas, eleven dimensioning entries, twenty-two grading points with their
 * mirror and position links, and a fabric piece row for key 61, all tied to one shape size id.
 * After the grading tables, it appends the two new formula keys to the "MeasurementSequence"
 * metadata list and finds or creates the base shape size. It then adds three mirrored pairs of
 * shape lines to each of the existing single shapes for fabric pieces 51 and 52. Last, it builds a
 * new single shape for piece 61 with nine lines and three marks. Keys written into one table are
 * named again in others, so a key changed in one place must be changed everywhere it appears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.Templates
{
    /// <summary>
    /// The GuidAttribute from System.Runtime.InteropServices pins a fixed identifier on the class.
    /// The class is sealed and keeps no fields, so all of its work happens inside SetTemplateData.
    /// </summary>
    [Guid("df4e421f-e6cf-4002-9ffd-46ff4eb84682")]
    public sealed class GksTemplateSetter137 : IGksTemplateSetter
    {
        /// <summary>
        /// Writes straight into the tables reached through shapeData.Grading, shapeData.MetaData
        /// and shapeData.ShapeSizes and returns nothing. Shape lines further down name grading
        /// point keys defined in the grading point table here. Two of them name mark keys that are
        /// only added to the mark table at the very end of this method.
        /// </summary>
        public void SetTemplateData(IShapeCollection shapeData)
        {
            // Nr Größe auswählen
            shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // The size id just selected is the same value written into every ShapeSizeId below and
            // used again to look up the base size near the end. It is written both with Guid.Parse
            // and with new Guid, and every copy has to change together.
            var tableMeasurement = shapeData.Grading.TableMeasurement;
            // 5700 Aufnahme (Stichlänge) Pos:2381
            var item5700 = tableMeasurement.CreateItem();
            // The single measurement entry, key 5700, gets a concrete length of 7.0 cm for the
            // selected size. Formula 18200 reads it as [M5700], and dimensioning entry 5752 links
            // to it through MeasurementKey.
            item5700.IsPrintOut = true;
            // Every grading-table entry in this method gets this same ShapeTypeControlId,
            // including the grading points and the fabric piece row. The shape line and mark
            // entries near the end do not set it.
            item5700.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            item5700.Key = Key16.Parse("5700");
            // Descriptions, like the fabric piece name further down, are gid strings holding an id
            // in braces rather than readable text. Each entry has its own id.
            item5700.Description = "gid:{27c87e65-03f1-45f2-a909-0c2ca49123a0}";
            // Size-specific data is created from the item, filled and attached with
            // AddSizeSpecificMeasurementOrFormulaData. The item is stored with AddOrSet only after
            // that, so the size data is already on it when it reaches the table.
            var sizeSpecific5700 = item5700.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecific5700.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecific5700.LengthInCm = 7.0;
            item5700.AddSizeSpecificMeasurementOrFormulaData(sizeSpecific5700);
            tableMeasurement.AddOrSet(item5700);
            var tableFormula = shapeData.Grading.TableFormula;
            // F16500 Formel Schr.üDweite Rücken: Pos:2383
            var itemF18200 = tableFormula.CreateItem();
            // Formula 16500 doubles and sums the two underarm formulas: with F18200 = 20 and
            // F18300 = 22 the expression gives 20*2 + 22*2 = 84. Both keys it names are only added
            // to the table in the next two blocks.
            itemF18200.FormulaExpression = "[F18200]*2+[F18300]*2";
            // Each reference pairs a flag with a key. The flag is true for the [M...] measurement
            // terms and false for the [F...] formula terms, matching how each key is written in
            // the expression.
            itemF18200.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[]
            {
            new UsedMeasurementOrFormulaReference(false, new Key16(18200)),
            new UsedMeasurementOrFormulaReference(false, new Key16(18300))
            };
            itemF18200.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            // Despite the variable name, this first entry is stored under key 16500. The same
            // variable is reassigned to a fresh CreateItem result for key 18200 below.
            itemF18200.Key = Key16.Parse("16500");
            itemF18200.Description = "gid:{23b25722-92bb-448f-9078-2a7b43669c98}";
            var sizeSpecificF18200 = itemF18200.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecificF18200.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // Formula entries get -1 as their size-specific length, whereas the measurement entry
            // above carries an actual 7.0.
            sizeSpecificF18200.LengthInCm = -1;
            itemF18200.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificF18200);
            // Each table item follows the same sequence: create, fill, attach the size data, then
            // AddOrSet once. Every block below keeps that order.
            tableFormula.AddOrSet(itemF18200);
            // F18200 Formel Hoehe bis Achsel Pos:2381
            itemF18200 = tableFormula.CreateItem();
            // Formula 18200 adds a right-triangle length to half of F16400: Sqrt(M5700² + ((M5600
            // - F16400)/2)²) + F16400/2 - P0.4. Read as plain arithmetic with M5700 = 7, M5600 =
            // 40 and F16400 = 34, the root is Sqrt(49 + 9) ≈ 7.62. Adding 17 gives about 24.62,
            // before [P0.4] is subtracted.
            itemF18200.FormulaExpression = "Sqrt(Pow([M5700],2)+Pow(([M5600]-[F16400])/2,2))+[F16400]/2-[P0.4]";
            // F16400 is listed twice because it occurs twice in the expression, while the [P0.4]
            // term has no entry in this list.
            itemF18200.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[]
            {
            new UsedMeasurementOrFormulaReference(true, new Key16(5700)),
            new UsedMeasurementOrFormulaReference(true, new Key16(5600)),
            new UsedMeasurementOrFormulaReference(false, new Key16(16400)),
            new UsedMeasurementOrFormulaReference(false, new Key16(16400))
            };
            itemF18200.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            itemF18200.Key = Key16.Parse("18200");
            itemF18200.Description = "gid:{b319a93d-f588-4c7e-932c-182abff9b6cf}";
            var sizeSpecificF18200_2 = itemF18200.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecificF18200_2.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecificF18200_2.LengthInCm = -1;
            itemF18200.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificF18200_2);
            tableFormula.AddOrSet(itemF18200);
            // F18300 Formel Hoehe bis Achsel Pos:2383
            var itemF18300 = tableFormula.CreateItem();
            // Formula 18300 has the same shape as 18200, with M5800, F16800 and [P0.3] in place of
            // M5700, F16400 and [P0.4]. Both feed formula 16500 and are appended to the
            // MeasurementSequence metadata later.
            itemF18300.FormulaExpression = "Sqrt(Pow([M5800],2)+Pow(([M5600]-[F16800])/2,2))+[F16800]/2-[P0.3]";
            itemF18300.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[]
            {
            new UsedMeasurementOrFormulaReference(true, new Key16(5800)),
            new UsedMeasurementOrFormulaReference(true, new Key16(5600)),
            new UsedMeasurementOrFormulaReference(false, new Key16(16800)),
            new UsedMeasurementOrFormulaReference(false, new Key16(16800))
            };
            itemF18300.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            itemF18300.Key = Key16.Parse("18300");
            itemF18300.Description = "gid:{0c75f80a-b397-4da8-998d-f74b41b9a9c0}";
            var sizeSpecificF18300 = itemF18300.CreateSizeSpecificMeasurementOrFormulaData();
            sizeSpecificF18300.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecificF18300.LengthInCm = -1;
            itemF18300.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificF18300);
            tableFormula.AddOrSet(itemF18300);
            // Each dimensioning entry binds a measurement (MeasurementKey) or a formula
            // (FormulaKey) to one or more spans between two grading points on one fabric piece.
            // Every entry here sets exactly one of the two keys.
            var tableDimensioning = shapeData.Grading.TableDimensioning;
            //1452 Breite Lückenseite Pos:2382
            var itemD1452 = tableDimensioning.CreateItem();
            // The itemD1452 variable is reassigned for every dimensioning entry below, so its name
            // does not track the key it holds. This first one is stored as 5652.
            itemD1452.IsHorizontal = true;
            // FabricPieceKey decides the piece an entry belongs to. Entries alternate between 52
            // and 51, and only 7661, 16561 and 6261 go to piece 61.
            itemD1452.FabricPieceKey = Key16.Parse("52");
            itemD1452.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            itemD1452.Key = Key16.Parse("5652");
            itemD1452.MeasurementKey = Key16.Parse("5600"); //5600 Körperbreite
            var sizeSpecificD1452 = itemD1452.CreateSizeSpecificDimensioningData();
            sizeSpecificD1452.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // The correction is given both ways: -2 cm together with -6 stitches, a three-to-one
            // ratio. Entry 16851 repeats that ratio with -1 cm and -3 stitches, while entry 5851
            // pairs -0.5 cm with -2 stitches.
            sizeSpecificD1452.CorrectionInCm = -2;
            sizeSpecificD1452.CorrectionInStitches = -6;
            itemD1452.AddSizeSpecificDimensioningData(sizeSpecificD1452);
            var concreteD1452 = itemD1452.CreateConcreteDimensioningData();
            // The span runs from grading point 2389 to its mirror partner 2390, as defined in the
            // grading point table below. Factor and Offset are plain numbers per span, here 1 and
            // 8.
            concreteD1452.StartGradingPointKey = Key16.Parse("2389");
            concreteD1452.EndGradingPointKey = Key16.Parse("2390");
            concreteD1452.Factor = 1;
            concreteD1452.Offset = 8;
            itemD1452.AddConcreteDimensioningData(concreteD1452);
            tableDimensioning.AddOrSet(itemD1452);
            //1452 Breite Lückenseite Pos:2390
            itemD1452 = tableDimensioning.CreateItem();
            itemD1452.IsHorizontal = true;
            // Same settings as entry 5652, moved to piece 51 and its grading points 1389 and 1390,
            // and stored as 5651.
            itemD1452.FabricPieceKey = Key16.Parse("51");
            itemD1452.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            itemD1452.Key = Key16.Parse("5651");
            itemD1452.MeasurementKey = Key16.Parse("5600"); //5600 Körperbreite
            var sizeSpecificD1452_2 = itemD1452.CreateSizeSpecificDimensioningData();
            sizeSpecificD1452_2.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecificD1452_2.CorrectionInCm = -2;
            sizeSpecificD1452_2.CorrectionInStitches = -6;
            itemD1452.AddSizeSpecificDimensioningData(sizeSpecificD1452_2);
            var concreteD1452_2 = itemD1452.CreateConcreteDimensioningData();
            concreteD1452_2.StartGradingPointKey = Key16.Parse("1389");
            concreteD1452_2.EndGradingPointKey = Key16.Parse("1390");
            concreteD1452_2.Factor = 1;
            concreteD1452_2.Offset = 8;
            itemD1452.AddConcreteDimensioningData(concreteD1452_2);
            tableDimensioning.AddOrSet(itemD1452);
            //16452 Höhe bis Achsel Lückenseite Pos:2383
            itemD1452 = tableDimensioning.CreateItem();
            itemD1452.IsHorizontal = true;
            itemD1452.FabricPieceKey = Key16.Parse("52");
            itemD1452.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            itemD1452.Key = Key16.Parse("16452");
            // This entry uses FormulaKey 16400 instead of a measurement and sets no correction on
            // its size data. Its span is the mirrored pair 2383 to 2384 with offset 11.
            itemD1452.FormulaKey = Key16.Parse("16400"); //16400 F Hoehe bis Achsel Lückenseite
            var sizeSpecificD16452 = itemD1452.CreateSizeSpecificDimensioningData();
            sizeSpecificD16452.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // The size-specific data is attached with only its ShapeSizeId set, so no correction
            // value is given for this entry.
            itemD1452.AddSizeSpecificDimensioningData(sizeSpecificD16452);
            var concreteD16452 = itemD1452.CreateConcreteDimensioningData();
            concreteD16452.StartGradingPointKey = Key16.Parse("2383");
            concreteD16452.EndGradingPointKey = Key16.Parse("2384");
            concreteD16452.Factor = 1;
            concreteD16452.Offset = 11;
            itemD1452.AddConcreteDimensioningData(concreteD16452);
            tableDimensioning.AddOrSet(itemD1452);
            //16851 Höhe bis Achsel Pos:1383
            itemD1452 = tableDimensioning.CreateItem();
            itemD1452.IsHorizontal = true;
            itemD1452.FabricPieceKey = Key16.Parse("51");
            itemD1452.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            itemD1452.Key = Key16.Parse("16851");
            // The piece-51 counterpart of 16452, but on formula 16800, with a -1 cm / -3 stitch
            // correction and offset 5 on the pair 1383 to 1384.
            itemD1452.FormulaKey = Key16.Parse("16800"); //16800 F Hoehe bis Achsel Lückenseite
            var sizeSpecificD16851 = itemD1452.CreateSizeSpecificDimensioningData();
            sizeSpecificD16851.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecificD16851.CorrectionInCm = -1;
            sizeSpecificD16851.CorrectionInStitches = -3;
            itemD1452.AddSizeSpecificDimensioningData(sizeSpecificD16851);
            var concreteD16851 = itemD1452.CreateConcreteDimensioningData();
            concreteD16851.StartGradingPointKey = Key16.Parse("1383");
            concreteD16851.EndGradingPointKey = Key16.Parse("1384");
            concreteD16851.Factor = 1;
            concreteD16851.Offset = 5;
            itemD1452.AddConcreteDimensioningData(concreteD16851);
            tableDimensioning.AddOrSet(itemD1452);
            //5752 Länge hinten (Insg.-Volumen) Pos:2384
            itemD1452 = tableDimensioning.CreateItem();
            // Entry 5752 sets no IsHorizontal flag, unlike the width entries above. It has two
            // spans that share start point 2362 and end at 2382 and 2384, both with factor 1 and
            // offset 20.
            itemD1452.FabricPieceKey = Key16.Parse("52");
            itemD1452.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            itemD1452.Key = Key16.Parse("5752");
            // Measurement 5700 is the one defined at the top of this method with its 7.0 cm
            // length.
            itemD1452.MeasurementKey = Key16.Parse("5700"); //5700 5700 Aufnahme (Stichlänge)
            var sizeSpecificD5752 = itemD1452.CreateSizeSpecificDimensioningData();
            sizeSpecificD5752.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            itemD1452.AddSizeSpecificDimensioningData(sizeSpecificD5752);
            var concreteD5752 = itemD1452.CreateConcreteDimensioningData();
            concreteD5752.StartGradingPointKey = Key16.Parse("2362");
            concreteD5752.EndGradingPointKey = Key16.Parse("2382");
            concreteD5752.Factor = 1;
            concreteD5752.Offset = 20;
            itemD1452.AddConcreteDimensioningData(concreteD5752);
            // A second concrete span is created from the same item and added after the first. One
            // dimensioning entry can therefore hold several spans, here both pieces of the same
            // measurement route.
            var concreteD5752_2 = itemD1452.CreateConcreteDimensioningData();
            concreteD5752_2.StartGradingPointKey = Key16.Parse("2362");
            concreteD5752_2.EndGradingPointKey = Key16.Parse("2384");
            concreteD5752_2.Factor = 1;
            concreteD5752_2.Offset = 20;
            itemD1452.AddConcreteDimensioningData(concreteD5752_2);
            tableDimensioning.AddOrSet(itemD1452);
            //5851 Länge vorne (Insg.-Volumen) Pos:1384
            itemD1452 = tableDimensioning.CreateItem();
            // Counterpart of 5752 on piece 51: measurement 5800, spans from 1362 to 1382 and to
            // 1384 with offset 17, and a correction of -0.5 cm / -2 stitches.
            itemD1452.FabricPieceKey = Key16.Parse("51");
            itemD1452.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            itemD1452.Key = Key16.Parse("5851");
            itemD1452.MeasurementKey = Key16.Parse("5800"); //5800 5800 Aufnahme Simuliert Körper
            var sizeSpecificD5851 = itemD1452.CreateSizeSpecificDimensioningData();
            sizeSpecificD5851.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecificD5851.CorrectionInCm = -0.5;
            sizeSpecificD5851.CorrectionInStitches = -2;
            itemD1452.AddSizeSpecificDimensioningData(sizeSpecificD5851);
            var concreteD5851 = itemD1452.CreateConcreteDimensioningData();
            concreteD5851.StartGradingPointKey = Key16.Parse("1362");
            concreteD5851.EndGradingPointKey = Key16.Parse("1382");
            concreteD5851.Factor = 1;
            concreteD5851.Offset = 17;
            itemD1452.AddConcreteDimensioningData(concreteD5851);
            var concreteD5851_2 = itemD1452.CreateConcreteDimensioningData();
            concreteD5851_2.StartGradingPointKey = Key16.Parse("1362");
            concreteD5851_2.EndGradingPointKey = Key16.Parse("1384");
            concreteD5851_2.Factor = 1;
            concreteD5851_2.Offset = 17;
            itemD1452.AddConcreteDimensioningData(concreteD5851_2);
            tableDimensioning.AddOrSet(itemD1452);

            //7661 Schultergröße rechts Pos:11304
            itemD1452 = tableDimensioning.CreateItem();
            // From here the entries refer to piece 61, whose fabric piece row and 113xx grading
            // points are created further down in this method. This one spans 11304 to 11306 for
            // measurement 7600 with offset 5.
            itemD1452.FabricPieceKey = Key16.Parse("61");
            itemD1452.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            itemD1452.Key = Key16.Parse("7661");
            itemD1452.MeasurementKey = Key16.Parse("7600"); //7600 Schultergröße
            var sizeSpecificD7661 = itemD1452.CreateSizeSpecificDimensioningData();
            sizeSpecificD7661.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            itemD1452.AddSizeSpecificDimensioningData(sizeSpecificD7661);
            var concreteD7661 = itemD1452.CreateConcreteDimensioningData();
            concreteD7661.StartGradingPointKey = Key16.Parse("11304");
            concreteD7661.EndGradingPointKey = Key16.Parse("11306");
            concreteD7661.Factor = 1;
            concreteD7661.Offset = 5;
            itemD1452.AddConcreteDimensioningData(concreteD7661);
            tableDimensioning.AddOrSet(itemD1452);
            //16561 Fadenlauf und Achselabnahme Pos:11303
            itemD1452 = tableDimensioning.CreateItem();
            itemD1452.IsHorizontal = true;
            itemD1452.FabricPieceKey = Key16.Parse("61");
            itemD1452.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            itemD1452.Key = Key16.Parse("16561");
            // Links to formula 16500, which sums twice F18200 and twice F18300, across three
            // mirrored spans: 11301 to 11302 with offset -4, 11303 to 11304 with 6, and 11305 to
            // 11306 with 10.
            itemD1452.FormulaKey = Key16.Parse("16500"); //16500 Schr.üDweite Rücken:
            var sizeSpecificD16561 = itemD1452.CreateSizeSpecificDimensioningData();
            sizeSpecificD16561.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            itemD1452.AddSizeSpecificDimensioningData(sizeSpecificD16561);
            var concreteD16561 = itemD1452.CreateConcreteDimensioningData();
            concreteD16561.StartGradingPointKey = Key16.Parse("11301");
            concreteD16561.EndGradingPointKey = Key16.Parse("11302");
            concreteD16561.Factor = 1;
            concreteD16561.Offset = -4;
            itemD1452.AddConcreteDimensioningData(concreteD16561);
            var concreteD16561_2 = itemD1452.CreateConcreteDimensioningData();
            concreteD16561_2.StartGradingPointKey = Key16.Parse("11303");
            concreteD16561_2.EndGradingPointKey = Key16.Parse("11304");
            concreteD16561_2.Factor = 1;
            concreteD16561_2.Offset = 6;
            itemD1452.AddConcreteDimensioningData(concreteD16561_2);
            var concreteD16561_3 = itemD1452.CreateConcreteDimensioningData();
            concreteD16561_3.StartGradingPointKey = Key16.Parse("11305");
            concreteD16561_3.EndGradingPointKey = Key16.Parse("11306");
            concreteD16561_3.Factor = 1;
            concreteD16561_3.Offset = 10;
            itemD1452.AddConcreteDimensioningData(concreteD16561_3);
            tableDimensioning.AddOrSet(itemD1452);
            //6261 Rückenbreite Pos:11303
            itemD1452 = tableDimensioning.CreateItem();
            itemD1452.FabricPieceKey = Key16.Parse("61");
            itemD1452.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            // Measurement 6200 gets three spans that all start at 11301 and end at 11305, 11307
            // and 11308, each with offset -4. 11307 and 11308 are grading points defined without
            // any dependency.
            itemD1452.Key = Key16.Parse("6261");
            itemD1452.MeasurementKey = Key16.Parse("6200"); //6200 Rückenbreite
            var sizeSpecificD6261 = itemD1452.CreateSizeSpecificDimensioningData();
            sizeSpecificD6261.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            itemD1452.AddSizeSpecificDimensioningData(sizeSpecificD6261);
            var concreteD6261 = itemD1452.CreateConcreteDimensioningData();
            concreteD6261.StartGradingPointKey = Key16.Parse("11301");
            concreteD6261.EndGradingPointKey = Key16.Parse("11305");
            concreteD6261.Factor = 1;
            concreteD6261.Offset = -4;
            itemD1452.AddConcreteDimensioningData(concreteD6261);
            var concreteD6261_2 = itemD1452.CreateConcreteDimensioningData();
            concreteD6261_2.StartGradingPointKey = Key16.Parse("11301");
            concreteD6261_2.EndGradingPointKey = Key16.Parse("11307");
            concreteD6261_2.Factor = 1;
            concreteD6261_2.Offset = -4;
            itemD1452.AddConcreteDimensioningData(concreteD6261_2);
            var concreteD6261_3 = itemD1452.CreateConcreteDimensioningData();
            concreteD6261_3.StartGradingPointKey = Key16.Parse("11301");
            concreteD6261_3.EndGradingPointKey = Key16.Parse("11308");
            concreteD6261_3.Factor = 1;
            concreteD6261_3.Offset = -4;
            itemD1452.AddConcreteDimensioningData(concreteD6261_3);
            tableDimensioning.AddOrSet(itemD1452);

            //7551 Weite bis Hals links Pos:1369
            itemD1452 = tableDimensioning.CreateItem();
            itemD1452.IsHorizontal = true;
            // Entries 7551 and 7552 carry the same measurement 7500 on pieces 51 and 52. Their
            // spans run 1361 to 1389 and 2361 to 2389, each with offset 4.
            itemD1452.FabricPieceKey = Key16.Parse("51");
            itemD1452.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            itemD1452.Key = Key16.Parse("7551");
            itemD1452.MeasurementKey = Key16.Parse("7500"); //7500 Halsweite
            var sizeSpecificD7551 = itemD1452.CreateSizeSpecificDimensioningData();
            sizeSpecificD7551.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            itemD1452.AddSizeSpecificDimensioningData(sizeSpecificD7551);
            var concreteD7551 = itemD1452.CreateConcreteDimensioningData();
            concreteD7551.StartGradingPointKey = Key16.Parse("1361");
            concreteD7551.EndGradingPointKey = Key16.Parse("1389");
            concreteD7551.Factor = 1;
            concreteD7551.Offset = 4;
            itemD1452.AddConcreteDimensioningData(concreteD7551);
            tableDimensioning.AddOrSet(itemD1452);
            //7552 Weite bis Hals links Pos:2372
            itemD1452 = tableDimensioning.CreateItem();
            itemD1452.IsHorizontal = true;
            itemD1452.FabricPieceKey = Key16.Parse("52");
            itemD1452.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            itemD1452.Key = Key16.Parse("7552");
            itemD1452.MeasurementKey = Key16.Parse("7500"); //7500 Halsweite
            var sizeSpecificD7552 = itemD1452.CreateSizeSpecificDimensioningData();
            sizeSpecificD7552.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            itemD1452.AddSizeSpecificDimensioningData(sizeSpecificD7552);
            var concreteD7552 = itemD1452.CreateConcreteDimensioningData();
            concreteD7552.StartGradingPointKey = Key16.Parse("2361");
            concreteD7552.EndGradingPointKey = Key16.Parse("2389");
            concreteD7552.Factor = 1;
            concreteD7552.Offset = 4;
            itemD1452.AddConcreteDimensioningData(concreteD7552);
            tableDimensioning.AddOrSet(itemD1452);

            // Most grading points come in mirror pairs. Each point gets a Mirror dependency on the
            // vertical axis naming its partner, and the partner names it back, for example 1381
            // names 1382 and 1382 names 1381. Renaming one key means changing its partner's
            // dependency too.
            var tableGradingPoint = shapeData.Grading.TableGradingPoint;
            //1381 Schulterkurve
            var itemG1381 = tableGradingPoint.CreateItem();
            // The piece-51 pairs 1381/1382, 1383/1384 and 1389/1390 are the points that the
            // piece-51 shape lines attach to further down.
            itemG1381.FabricPieceKey = Key16.Parse("51");
            // CreateDependency only builds the dependency. AddDependency attaches it to the point,
            // and AddOrSet then stores the point in the table.
            var itemD1381_1 = itemG1381.CreateDependency(GradingPointDependendyKind.Mirror);
            // OnVerticalAxis is the orientation given to every mirror dependency in this method.
            itemD1381_1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            itemD1381_1.KindMirrorGradingPointMirrored = Key16.Parse("1382");
            itemG1381.AddDependency(itemD1381_1);
            itemG1381.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            itemG1381.Key = Key16.Parse("1381");
            tableGradingPoint.AddOrSet(itemG1381);
            //1382 Schulterkurve
            itemG1381 = tableGradingPoint.CreateItem();
            itemG1381.FabricPieceKey = Key16.Parse("51");
            var itemD1382_1 = itemG1381.CreateDependency(GradingPointDependendyKind.Mirror);
            itemD1382_1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            itemD1382_1.KindMirrorGradingPointMirrored = Key16.Parse("1381");
            itemG1381.AddDependency(itemD1382_1);
            itemG1381.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            itemG1381.Key = Key16.Parse("1382");
            tableGradingPoint.AddOrSet(itemG1381);
            //1383 Schulterecke
            itemG1381 = tableGradingPoint.CreateItem();
            itemG1381.FabricPieceKey = Key16.Parse("51");
            var itemD1383_1 = itemG1381.CreateDependency(GradingPointDependendyKind.Mirror);
            itemD1383_1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            itemD1383_1.KindMirrorGradingPointMirrored = Key16.Parse("1384");
            itemG1381.AddDependency(itemD1383_1);
            itemG1381.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            itemG1381.Key = Key16.Parse("1383");
            tableGradingPoint.AddOrSet(itemG1381);
            //1384 Ekz betont im Rücken mitstricken
            itemG1381 = tableGradingPoint.CreateItem();
            itemG1381.FabricPieceKey = Key16.Parse("51");
            var itemD1384_1 = itemG1381.CreateDependency(GradingPointDependendyKind.Mirror);
            itemD1384_1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            itemD1384_1.KindMirrorGradingPointMirrored = Key16.Parse("1383");
            itemG1381.AddDependency(itemD1384_1);
            itemG1381.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            itemG1381.Key = Key16.Parse("1384");
            tableGradingPoint.AddOrSet(itemG1381);
            //1389 Halseckzunahme
            itemG1381 = tableGradingPoint.CreateItem();
            itemG1381.FabricPieceKey = Key16.Parse("51");
            var itemD1389_1 = itemG1381.CreateDependency(GradingPointDependendyKind.Mirror);
            itemD1389_1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            itemD1389_1.KindMirrorGradingPointMirrored = Key16.Parse("1390");
            itemG1381.AddDependency(itemD1389_1);
            itemG1381.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            itemG1381.Key = Key16.Parse("1389");
            tableGradingPoint.AddOrSet(itemG1381);
            //1390 Halseckzunahme
            itemG1381 = tableGradingPoint.CreateItem();
            itemG1381.FabricPieceKey = Key16.Parse("51");
            var itemD1390_1 = itemG1381.CreateDependency(GradingPointDependendyKind.Mirror);
            itemD1390_1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            itemD1390_1.KindMirrorGradingPointMirrored = Key16.Parse("1389");
            itemG1381.AddDependency(itemD1390_1);
            itemG1381.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            itemG1381.Key = Key16.Parse("1390");
            tableGradingPoint.AddOrSet(itemG1381);
            //2381 Schulterkurve
            itemG1381 = tableGradingPoint.CreateItem();
            // Piece 52 repeats the same three mirror pairs under keys 2381 to 2390. The blocks run
            // in the order 2381, 2383, 2382, 2384, and the dependency variable names do not follow
            // the keys.
            itemG1381.FabricPieceKey = Key16.Parse("52");
            var itemD2381_1 = itemG1381.CreateDependency(GradingPointDependendyKind.Mirror);
            itemD2381_1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            itemD2381_1.KindMirrorGradingPointMirrored = Key16.Parse("2382");
            itemG1381.AddDependency(itemD2381_1);
            itemG1381.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            itemG1381.Key = Key16.Parse("2381");
            tableGradingPoint.AddOrSet(itemG1381);
            //2383 Schulterecke
            itemG1381 = tableGradingPoint.CreateItem();
            itemG1381.FabricPieceKey = Key16.Parse("52");
            var itemD2382_1 = itemG1381.CreateDependency(GradingPointDependendyKind.Mirror);
            itemD2382_1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            itemD2382_1.KindMirrorGradingPointMirrored = Key16.Parse("2384");
            itemG1381.AddDependency(itemD2382_1);
            itemG1381.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            itemG1381.Key = Key16.Parse("2383");
            tableGradingPoint.AddOrSet(itemG1381);
            //2382 Schulterkurve
            itemG1381 = tableGradingPoint.CreateItem();
            itemG1381.FabricPieceKey = Key16.Parse("52");
            var itemD2383_1 = itemG1381.CreateDependency(GradingPointDependendyKind.Mirror);
            itemD2383_1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            itemD2383_1.KindMirrorGradingPointMirrored = Key16.Parse("2381");
            itemG1381.AddDependency(itemD2383_1);
            itemG1381.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            itemG1381.Key = Key16.Parse("2382");
            tableGradingPoint.AddOrSet(itemG1381);
            //2384 Ekz betont im Rücken mitstricken
            itemG1381 = tableGradingPoint.CreateItem();
            itemG1381.FabricPieceKey = Key16.Parse("52");
            var itemD2384_1 = itemG1381.CreateDependency(GradingPointDependendyKind.Mirror);
            itemD2384_1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            itemD2384_1.KindMirrorGradingPointMirrored = Key16.Parse("2383");
            itemG1381.AddDependency(itemD2384_1);
            itemG1381.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            itemG1381.Key = Key16.Parse("2384");
            tableGradingPoint.AddOrSet(itemG1381);
            //2389 Halseckzunahme
            itemG1381 = tableGradingPoint.CreateItem();
            itemG1381.FabricPieceKey = Key16.Parse("52");
            var itemD2389_1 = itemG1381.CreateDependency(GradingPointDependendyKind.Mirror);
            itemD2389_1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            itemD2389_1.KindMirrorGradingPointMirrored = Key16.Parse("2390");
            itemG1381.AddDependency(itemD2389_1);
            itemG1381.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            itemG1381.Key = Key16.Parse("2389");
            tableGradingPoint.AddOrSet(itemG1381);
            //2390 Halseckzunahme
            itemG1381 = tableGradingPoint.CreateItem();
            itemG1381.FabricPieceKey = Key16.Parse("52");
            var itemD2390_1 = itemG1381.CreateDependency(GradingPointDependendyKind.Mirror);
            itemD2390_1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            itemD2390_1.KindMirrorGradingPointMirrored = Key16.Parse("2389");
            itemG1381.AddDependency(itemD2390_1);
            itemG1381.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            itemG1381.Key = Key16.Parse("2390");
            tableGradingPoint.AddOrSet(itemG1381);
            //65474 Rückenmitte
            itemG1381 = tableGradingPoint.CreateItem();
            itemG1381.FabricPieceKey = Key16.Parse("61");
            itemG1381.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            // Point 65474 is marked OriginKind.FoundNew and has only a Position dependency on
            // 11301. Point 11301 in turn has a Position dependency back on 65474, and mark 1 at
            // the end sits on 65474.
            itemG1381.OriginKind = OriginKind.FoundNew;
            var itemD65474_1 = itemG1381.CreateDependency(GradingPointDependendyKind.Position);
            itemD65474_1.KindPositionGradingPoint = Key16.Parse("11301");
            itemG1381.AddDependency(itemD65474_1);
            itemG1381.Key = Key16.Parse("65474");
            tableGradingPoint.AddOrSet(itemG1381);
            //11301 Rückenmitte
            itemG1381 = tableGradingPoint.CreateItem();
            itemG1381.FabricPieceKey = Key16.Parse("61");
            // 11301 carries two dependencies, added in this order: a Mirror to 11302 and a
            // Position to 65474.
            var itemD11301_1 = itemG1381.CreateDependency(GradingPointDependendyKind.Mirror);
            itemD11301_1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            itemD11301_1.KindMirrorGradingPointMirrored = Key16.Parse("11302");
            itemG1381.AddDependency(itemD11301_1);
            itemG1381.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            var itemD11301_2 = itemG1381.CreateDependency(GradingPointDependendyKind.Position);
            itemD11301_2.KindPositionGradingPoint = Key16.Parse("65474");
            itemG1381.AddDependency(itemD11301_2);
            itemG1381.Key = Key16.Parse("11301");
            tableGradingPoint.AddOrSet(itemG1381);
            //11303 Punkt
            itemG1381 = tableGradingPoint.CreateItem();
            // The blocks for 11303 and 11302 appear in swapped order relative to their keys. The
            // pairs are still 11301/11302, 11303/11304 and 11305/11306.
            itemG1381.FabricPieceKey = Key16.Parse("61");
            var itemD11302_1 = itemG1381.CreateDependency(GradingPointDependendyKind.Mirror);
            itemD11302_1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            itemD11302_1.KindMirrorGradingPointMirrored = Key16.Parse("11304");
            itemG1381.AddDependency(itemD11302_1);
            itemG1381.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            itemG1381.Key = Key16.Parse("11303");
            tableGradingPoint.AddOrSet(itemG1381);
            //11302 Punkt
            itemG1381 = tableGradingPoint.CreateItem();
            itemG1381.FabricPieceKey = Key16.Parse("61");
            var itemD11303_1 = itemG1381.CreateDependency(GradingPointDependendyKind.Mirror);
            itemD11303_1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            itemD11303_1.KindMirrorGradingPointMirrored = Key16.Parse("11301");
            itemG1381.AddDependency(itemD11303_1);
            itemG1381.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            itemG1381.Key = Key16.Parse("11302");
            tableGradingPoint.AddOrSet(itemG1381);
            //11304 Punkt
            itemG1381 = tableGradingPoint.CreateItem();
            itemG1381.FabricPieceKey = Key16.Parse("61");
            var itemD11304_1 = itemG1381.CreateDependency(GradingPointDependendyKind.Mirror);
            itemD11304_1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            itemD11304_1.KindMirrorGradingPointMirrored = Key16.Parse("11303");
            itemG1381.AddDependency(itemD11304_1);
            itemG1381.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            itemG1381.Key = Key16.Parse("11304");
            tableGradingPoint.AddOrSet(itemG1381);
            //11305 Punkt
            itemG1381 = tableGradingPoint.CreateItem();
            itemG1381.FabricPieceKey = Key16.Parse("61");
            var itemD11305_1 = itemG1381.CreateDependency(GradingPointDependendyKind.Mirror);
            itemD11305_1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            itemD11305_1.KindMirrorGradingPointMirrored = Key16.Parse("11306");
            itemG1381.AddDependency(itemD11305_1);
            itemG1381.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            itemG1381.Key = Key16.Parse("11305");
            tableGradingPoint.AddOrSet(itemG1381);
            //11306 Punkt
            itemG1381 = tableGradingPoint.CreateItem();
            itemG1381.FabricPieceKey = Key16.Parse("61");
            var itemD11306_1 = itemG1381.CreateDependency(GradingPointDependendyKind.Mirror);
            itemD11306_1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            itemD11306_1.KindMirrorGradingPointMirrored = Key16.Parse("11305");
            itemG1381.AddDependency(itemD11306_1);
            itemG1381.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            itemG1381.Key = Key16.Parse("11306");
            tableGradingPoint.AddOrSet(itemG1381);
            //11307 Punkt
            itemG1381 = tableGradingPoint.CreateItem();
            itemG1381.FabricPieceKey = Key16.Parse("61");
            itemG1381.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            itemG1381.Key = Key16.Parse("11307");
            tableGradingPoint.AddOrSet(itemG1381);
            //11308 Punkt
            itemG1381 = tableGradingPoint.CreateItem();
            itemG1381.FabricPieceKey = Key16.Parse("61");
            itemG1381.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            itemG1381.Key = Key16.Parse("11308");
            tableGradingPoint.AddOrSet(itemG1381);
            //11310 Schulterkurve
            itemG1381 = tableGradingPoint.CreateItem();
            itemG1381.FabricPieceKey = Key16.Parse("61");
            itemG1381.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            itemG1381.Key = Key16.Parse("11310");
            tableGradingPoint.AddOrSet(itemG1381);

            var tableFabricNPiece = shapeData.Grading.TableFabricPiece;
            //FabricPiece Rückenstück
            var itemFabricPiece = tableFabricNPiece.CreateItem();
            // Adds the fabric piece row for key 61, the piece the new single shape at the end is
            // tied to through FabricPieceKey. Pieces 51 and 52 get no row in this method.
            itemFabricPiece.ShapeKind = SingleShapeKind.BodyPart; //Rückenstück
            itemFabricPiece.PositionAtBody = SingleShapePositionAtBody.Middle;
            itemFabricPiece.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            itemFabricPiece.VerticalReferenceGradingPointKey = Key16.Parse("11303");
            // The linking row stitch length refers to entry 4200, and linking rows go on both the
            // left and the right edge.
            itemFabricPiece.LinkingRowStitchLengthKey = Key16.Parse("4200"); //Schutzreihen
            itemFabricPiece.LinkingRowPosition = LinkingRowPositionKind.EdgeLeftAndRight;
            // The protection rows name two knitting elements or needle actions, one for knitting
            // with comb and one without, and a third id sets the fill element. All three are union
            // values parsed from id strings.
            itemFabricPiece.ProtectionRowsRef.WithCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("89daf70e-31a5-471b-acd0-0c801bcc22b1");
            itemFabricPiece.ProtectionRowsRef.WithoutCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("bc9b7399-2988-4d39-b70c-bdb283586409");
            itemFabricPiece.FillKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("2d8cf4ba-6604-4f39-aeac-216c032b581c");
            itemFabricPiece.Key = Key16.Parse("61");
            itemFabricPiece.Name = "gid:{933953e6-e20e-4230-9eb8-803adc0381a0}";
            tableFabricNPiece.AddOrSet(itemFabricPiece);

            // template 137, simple top down manche and back inlet raglan
            var mKey = shapeData.MetaData.GetCustomMetaData("MeasurementSequence");

            // When no MeasurementSequence metadata exists yet, a new item with an empty Key16 list
            // is started, so the append below has a list to add to.
            if (mKey == null)
            {
                mKey = new CustomMetaDataItem() { Value = new List<Key16>() };
            }

            // The value is cast with as List<Key16>, so existing metadata has to hold a
            // List<Key16>. Keys 18200 and 18300 go after whatever it already lists, and running
            // this method twice on the same data lists them twice.
            var mSeqList = mKey.Value as List<Key16>;
            mSeqList.AddRange(new Key16[] { new Key16(18200), new Key16(18300) });
            // The list is written back in a fresh CustomMetaDataItem under the same name. This is
            // the step that stores the list when it was newly created above.
            shapeData.MetaData.SetCustomMetaData("MeasurementSequence", new CustomMetaDataItem { Value = mSeqList });

            // Looks up the base shape size by the template's size id. If the collection has none,
            // a size named "M" is created, flagged IsBase and given that id, which makes a later
            // lookup find it.
            var bodyPartShapeSize = shapeData.ShapeSizes.FirstOrDefault(size => size.Id == Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));
            if (bodyPartShapeSize == null)
            {
                bodyPartShapeSize = shapeData.CreateShapeSize("M");
                bodyPartShapeSize.IsBase = true;
                bodyPartShapeSize.Id = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            }

            // This size has to hold a single shape for fabric piece 51 already. Otherwise
            // FirstOrDefault returns null and the next line throws, and the same holds for piece
            // 52 further down.
            ISingleShapeData singleShape = bodyPartShapeSize.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 51);
            // The new line keys go into the base shape element of that single shape, and the line
            // data goes into the single shape's own line table.
            IShapeElementData shape = singleShape.BaseShapeElement;

            // The anchor is the first existing line key that is a multiple of 200. With keys
            // 30100, 30200, 30300 it is 30200, since 30100 % 200 = 100 and 30200 % 200 = 0. It is
            // taken before any key is added here.
            var firstStadiumKey = shape.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
            // Three keys ending in an odd hundred (38900, 38300, 38100) are inserted at the
            // anchor. Their partners 100 higher (39000, 38400, 38200) are appended at the end of
            // the list. Each pair sits on a mirror pair of grading points, for example 38900 on
            // 1389 and 39000 on 1390.
            shape.InsertShapeLineKey(new Key16(38900), firstStadiumKey, false);
            shape.InsertShapeLineKey(new Key16(38300), firstStadiumKey, false);
            shape.InsertShapeLineKey(new Key16(38100), firstStadiumKey, false);

            shape.AddShapeLineKey(new Key16(39000));
            shape.AddShapeLineKey(new Key16(38400));
            shape.AddShapeLineKey(new Key16(38200));

            // Shape line entries live in the single shape's own table, not in the grading tables.
            // Piece 52 therefore gets its own set below, even though the keys are the same.
            ITableRefShapeLine tableShapeLine = singleShape.TableShapeLine;
            var item38900 = tableShapeLine.CreateItem();
            item38900.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            // Stitch and cm sizes are set side by side. They pair -3 stitches with -1.0 cm here,
            // -10 with -2.5 on the J-curve narrowings, and -5 with -2.0 on the bind-offs.
            item38900.LineSteppingXInStitches = 10;
            item38900.LineSteppingYInStitches = 0;
            item38900.LineSizeXInStitches = -3;
            item38900.LineSizeYInStitches = 0;
            item38900.LineSizeXInCm = -1.0;
            item38900.LineSizeYInCm = 0.0;
            item38900.SteppingFactorHandKnitting = 0;
            item38900.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            item38900.GradingPointKey = Key16.Parse("1389");
            item38900.Key = Key16.Parse("38900");
            // Colour strings are reused: 38900 and 38100 share one, and 39000 and 38200 share
            // another.
            item38900.ItemColor = new DataColor("#ffc04000");
            tableShapeLine.AddOrSet(item38900);

            var item39000 = tableShapeLine.CreateItem();
            item39000.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            item39000.LineLocationForMainLine = LineLocation.RightHalf;
            item39000.LineSteppingXInStitches = 10;
            item39000.LineSteppingYInStitches = 0;
            item39000.LineSizeXInStitches = -3;
            item39000.LineSizeYInStitches = 0;
            item39000.LineSizeXInCm = -1.0;
            item39000.LineSizeYInCm = 0.0;
            item39000.SteppingFactorHandKnitting = 0;
            item39000.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            item39000.GradingPointKey = Key16.Parse("1390");
            item39000.Key = Key16.Parse("39000");
            item39000.ItemColor = new DataColor("#ff8c632b");
            tableShapeLine.AddOrSet(item39000);

            //ekz, abnahmen
            var item38300 = tableShapeLine.CreateItem();
            // The J-curve narrowing lines are the only ones here that set SteppingFactor and the
            // CurveParameterForMainLine values. On piece 51 these are step width 2, minimum step
            // height 2 and minimum step height at the end 2.
            item38300.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
            item38300.LineSteppingXInStitches = 0;
            item38300.LineSteppingYInStitches = 0;
            item38300.SteppingFactor = 0;
            item38300.LineSizeXInStitches = -10;
            item38300.LineSizeYInStitches = -10;
            item38300.LineSizeXInCm = -2.5;
            item38300.LineSizeYInCm = -2.0;
            item38300.SteppingFactorHandKnitting = 0;
            item38300.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            item38300.IsDynamicLineFunction = true;
            item38300.GradingPointKey = Key16.Parse("1383");
            item38300.CurveParameterForMainLine.StepWidthNarrowing = 2;
            item38300.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
            item38300.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
            item38300.Key = Key16.Parse("38300");
            item38300.ItemColor = new DataColor("#ff80c0c0");
            tableShapeLine.AddOrSet(item38300);

            var item38400 = tableShapeLine.CreateItem();
            item38400.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
            item38400.LineLocationForMainLine = LineLocation.RightHalf;
            item38400.LineSteppingXInStitches = 0;
            item38400.LineSteppingYInStitches = 0;
            item38400.SteppingFactor = 0;
            item38400.LineSizeXInStitches = -10;
            item38400.LineSizeYInStitches = -10;
            item38400.LineSizeXInCm = -2.5;
            item38400.LineSizeYInCm = -2.0;
            item38400.SteppingFactorHandKnitting = 0;
            item38400.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            item38400.IsDynamicLineFunction = true;
            item38400.GradingPointKey = Key16.Parse("1384");
            item38400.CurveParameterForMainLine.StepWidthNarrowing = 2;
            item38400.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
            item38400.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
            item38400.Key = Key16.Parse("38400");
            item38400.ItemColor = new DataColor("#ffff40c0");
            tableShapeLine.AddOrSet(item38400);

            var item38100 = tableShapeLine.CreateItem();
            item38100.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            item38100.LineSteppingXInStitches = 0;
            // The bind-off lines step 38 stitches in Y and name the knitting element to bind off
            // with. 38100 sits on 1381 and its partner 38200 on 1382.
            item38100.LineSteppingYInStitches = 38;
            item38100.LineSizeXInStitches = -5;
            item38100.LineSizeYInStitches = 0;
            item38100.LineSizeXInCm = -2.0;
            item38100.LineSizeYInCm = 0.0;
            item38100.SteppingFactorHandKnitting = 0;
            item38100.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
            item38100.IsDynamicLineFunction = true;
            // The same bind-off element id is used on all four bind-off lines of pieces 51 and 52.
            item38100.BindOffKnittingElement = UnionKeKeyOrId.Parse("ae9bad31-0736-454a-b00b-976460f0585b");
            item38100.GradingPointKey = Key16.Parse("1381");
            item38100.Key = Key16.Parse("38100");
            item38100.ItemColor = new DataColor("#ffc04000");
            tableShapeLine.AddOrSet(item38100);

            var item38200 = tableShapeLine.CreateItem();
            item38200.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            item38200.LineLocationForMainLine = LineLocation.RightHalf;
            item38200.LineSteppingXInStitches = 0;
            item38200.LineSteppingYInStitches = 38;
            item38200.LineSizeXInStitches = -5;
            item38200.LineSizeYInStitches = 0;
            item38200.LineSizeXInCm = -2.0;
            item38200.LineSizeYInCm = 0.0;
            item38200.SteppingFactorHandKnitting = 0;
            item38200.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
            item38200.IsDynamicLineFunction = true;
            item38200.BindOffKnittingElement = UnionKeKeyOrId.Parse("ae9bad31-0736-454a-b00b-976460f0585b");
            item38200.GradingPointKey = Key16.Parse("1382");
            item38200.Key = Key16.Parse("38200");
            item38200.ItemColor = new DataColor("#ff8c632b");
            tableShapeLine.AddOrSet(item38200);

            //b
            singleShape = bodyPartShapeSize.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 52);
            // Piece 52 gets the same six lines on its own shape, with 23xx grading points. Its
            // narrowings 38300 and 38400 differ from piece 51 only in LineSizeYInCm (-7.0 instead
            // of -2.0) and MinStepHeightAtEnd (4 instead of 2).
            shape = singleShape.BaseShapeElement;

            // The anchor is looked up again in piece 52's own line list, under the same
            // multiple-of-200 rule.
            firstStadiumKey = shape.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
            shape.InsertShapeLineKey(new Key16(38900), firstStadiumKey, false);
            shape.InsertShapeLineKey(new Key16(38300), firstStadiumKey, false);
            shape.InsertShapeLineKey(new Key16(38100), firstStadiumKey, false);

            shape.AddShapeLineKey(new Key16(39000));
            shape.AddShapeLineKey(new Key16(38400));
            shape.AddShapeLineKey(new Key16(38200));

            // tableShapeLine and the item variables now point at piece 52's table. Every entry
            // here is a new CreateItem result, not the piece-51 object.
            tableShapeLine = singleShape.TableShapeLine;
            item38900 = tableShapeLine.CreateItem();
            item38900.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            item38900.LineSteppingXInStitches = 10;
            item38900.LineSteppingYInStitches = 0;
            item38900.LineSizeXInStitches = -3;
            item38900.LineSizeYInStitches = 0;
            item38900.LineSizeXInCm = -1.0;
            item38900.LineSizeYInCm = 0.0;
            item38900.SteppingFactorHandKnitting = 0;
            item38900.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            item38900.GradingPointKey = Key16.Parse("2389");
            item38900.Key = Key16.Parse("38900");
            item38900.ItemColor = new DataColor("#ffc04000");
            tableShapeLine.AddOrSet(item38900);

            item38300 = tableShapeLine.CreateItem();
            item38300.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
            item38300.LineSteppingXInStitches = 0;
            item38300.LineSteppingYInStitches = 0;
            item38300.SteppingFactor = 0;
            item38300.LineSizeXInStitches = -10;
            item38300.LineSizeYInStitches = -10;
            item38300.LineSizeXInCm = -2.5;
            // Pairs -7.0 cm with -10 stitches, where piece 51 pairs -2.0 cm with the same -10.
            item38300.LineSizeYInCm = -7.0;
            item38300.SteppingFactorHandKnitting = 0;
            item38300.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            item38300.IsDynamicLineFunction = true;
            item38300.GradingPointKey = Key16.Parse("2383");
            item38300.CurveParameterForMainLine.StepWidthNarrowing = 2;
            item38300.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
            item38300.CurveParameterForMainLine.MinStepHeightAtEnd = 4;
            item38300.Key = Key16.Parse("38300");
            item38300.ItemColor = new DataColor("#ff80c0c0");
            tableShapeLine.AddOrSet(item38300);

            item38100 = tableShapeLine.CreateItem();
            item38100.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            item38100.LineSteppingXInStitches = 0;
            item38100.LineSteppingYInStitches = 38;
            item38100.LineSizeXInStitches = -5;
            item38100.LineSizeYInStitches = 0;
            item38100.LineSizeXInCm = -2.0;
            item38100.LineSizeYInCm = 0.0;
            item38100.SteppingFactorHandKnitting = 0;
            item38100.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
            item38100.IsDynamicLineFunction = true;
            item38100.BindOffKnittingElement = UnionKeKeyOrId.Parse("ae9bad31-0736-454a-b00b-976460f0585b");
            item38100.GradingPointKey = Key16.Parse("2381");
            item38100.Key = Key16.Parse("38100");
            item38100.ItemColor = new DataColor("#ffc04000");
            tableShapeLine.AddOrSet(item38100);

            item39000 = tableShapeLine.CreateItem();
            item39000.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            item39000.LineLocationForMainLine = LineLocation.RightHalf;
            item39000.LineSteppingXInStitches = 10;
            item39000.LineSteppingYInStitches = 0;
            item39000.LineSizeXInStitches = -3;
            item39000.LineSizeYInStitches = 0;
            item39000.LineSizeXInCm = -1.0;
            item39000.LineSizeYInCm = 0.0;
            item39000.SteppingFactorHandKnitting = 0;
            item39000.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            item39000.GradingPointKey = Key16.Parse("2390");
            item39000.Key = Key16.Parse("39000");
            item39000.ItemColor = new DataColor("#ff8c632b");
            tableShapeLine.AddOrSet(item39000);

            item38400 = tableShapeLine.CreateItem();
            item38400.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
            item38400.LineLocationForMainLine = LineLocation.RightHalf;
            item38400.LineSteppingXInStitches = 0;
            item38400.LineSteppingYInStitches = 0;
            item38400.SteppingFactor = 0;
            item38400.LineSizeXInStitches = -10;
            item38400.LineSizeYInStitches = -10;
            item38400.LineSizeXInCm = -2.5;
            item38400.LineSizeYInCm = -7.0;
            item38400.SteppingFactorHandKnitting = 0;
            item38400.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            item38400.IsDynamicLineFunction = true;
            item38400.GradingPointKey = Key16.Parse("2384");
            item38400.CurveParameterForMainLine.StepWidthNarrowing = 2;
            item38400.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
            item38400.CurveParameterForMainLine.MinStepHeightAtEnd = 4;
            item38400.Key = Key16.Parse("38400");
            item38400.ItemColor = new DataColor("#ffff40c0");
            tableShapeLine.AddOrSet(item38400);

            item38200 = tableShapeLine.CreateItem();
            item38200.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            item38200.LineLocationForMainLine = LineLocation.RightHalf;
            item38200.LineSteppingXInStitches = 0;
            item38200.LineSteppingYInStitches = 38;
            item38200.LineSizeXInStitches = -5;
            item38200.LineSizeYInStitches = 0;
            item38200.LineSizeXInCm = -2.0;
            item38200.LineSizeYInCm = 0.0;
            item38200.SteppingFactorHandKnitting = 0;
            item38200.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
            item38200.IsDynamicLineFunction = true;
            item38200.BindOffKnittingElement = UnionKeKeyOrId.Parse("ae9bad31-0736-454a-b00b-976460f0585b");
            item38200.GradingPointKey = Key16.Parse("2382");
            item38200.Key = Key16.Parse("38200");
            item38200.ItemColor = new DataColor("#ff8c632b");
            tableShapeLine.AddOrSet(item38200);

            // body part 61
            var item30100 = shapeData.CreateNewSingleShape(bodyPartShapeSize);
            // A new single shape for piece 61 is created on the base size found or made above.
            // CreateBaseShapeElement is called before BaseShapeElement is read further down.
            item30100.CreateBaseShapeElement();
            // The dimension arguments 150 and 190 are passed as they stand. The input type is set
            // to Grading and the fabric piece key to 61, tying the shape to the fabric piece row
            // added earlier.
            item30100.SetDimension(150, 190);
            item30100.ShapeInputType = ShapeInputType.Grading;
            item30100.FabricPieceKey = Key16.Parse("61");
            IShapeElementData bodyPartShape61 = item30100.BaseShapeElement;
            bodyPartShape61.GeometryMirrorType = MirrorKind.None;
            // Nine line keys are appended, first the odd series 30100, 30300, 30500, 30700, then
            // 30200, 30400, 30600, 30800 and 31000. Each even key is the RightHalf partner of the
            // key 100 below it, except 31000, which has no such partner.
            bodyPartShape61.AddShapeLineKey(new Key16(30100));
            bodyPartShape61.AddShapeLineKey(new Key16(30300));
            bodyPartShape61.AddShapeLineKey(new Key16(30500));
            bodyPartShape61.AddShapeLineKey(new Key16(30700));
            bodyPartShape61.AddShapeLineKey(new Key16(30200));
            bodyPartShape61.AddShapeLineKey(new Key16(30400));
            bodyPartShape61.AddShapeLineKey(new Key16(30600));
            bodyPartShape61.AddShapeLineKey(new Key16(30800));
            bodyPartShape61.AddShapeLineKey(new Key16(31000));

            ITableRefShapeLine tableShapeLine61 = item30100.TableShapeLine;
            item38900 = tableShapeLine61.CreateItem();
            item38900.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            item38900.LineSteppingXInStitches = 72;
            item38900.LineSteppingYInStitches = 0;
            // Every piece-61 line keeps three stitches per cm: 60 stitches for 20.0 cm here, then
            // 6 for 2.0, 3 for 1.0, -24 for -8.0 and -72 for -24.0 further down.
            item38900.LineSizeXInStitches = 60;
            item38900.LineSizeYInStitches = 0;
            item38900.LineSizeXInCm = 20.0;
            item38900.LineSizeYInCm = 0.0;
            item38900.SteppingFactorHandKnitting = 0;
            item38900.IsDynamicLineFunction = true;
            item38900.GradingPointKey = Key16.Parse("11301");
            item38900.Key = Key16.Parse("30100");
            // Each piece-61 line sets FadeOut width to 0 with a parsed filling element id, and
            // both stitch-length border widths to 0 with Key16.Empty keys. The lines of pieces 51
            // and 52 leave these properties untouched.
            var fadeout = item38900.FadeOut;
            fadeout.Width = (ushort)0;
            fadeout.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            item38900.StitchLengthBorderWidthFront = (ushort)0;
            item38900.StitchLengthBorderWidthRear = (ushort)0;
            item38900.StitchLengthBorderKeyFront = Key16.Empty;
            item38900.StitchLengthBorderKeyRear = Key16.Empty;
            tableShapeLine61.AddOrSet(item38900);

            item39000 = tableShapeLine61.CreateItem();
            item39000.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            item39000.LineSteppingXInStitches = 0;
            item39000.LineSteppingYInStitches = 15;
            item39000.LineSizeXInStitches = 0;
            item39000.LineSizeYInStitches = 6;
            item39000.LineSizeXInCm = 0.0;
            item39000.LineSizeYInCm = 2.0;
            item39000.SteppingFactorHandKnitting = 0;
            item39000.IsDynamicLineFunction = true;
            item39000.GradingPointKey = Key16.Parse("11303");
            item39000.IsStartForMainLine = true;
            item39000.Key = Key16.Parse("30300");
            fadeout = item39000.FadeOut;
            fadeout.Width = (ushort)0;
            fadeout.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            item39000.StitchLengthBorderWidthFront = (ushort)0;
            item39000.StitchLengthBorderWidthRear = (ushort)0;
            item39000.StitchLengthBorderKeyFront = Key16.Empty;
            item39000.StitchLengthBorderKeyRear = Key16.Empty;
            tableShapeLine61.AddOrSet(item39000);

            item39000 = tableShapeLine61.CreateItem();
            item39000.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            item39000.LineLocationForMainLine = LineLocation.RightHalf;
            item39000.LineSteppingXInStitches = 72;
            item39000.LineSteppingYInStitches = 0;
            item39000.LineSizeXInStitches = 60;
            item39000.LineSizeYInStitches = 0;
            item39000.LineSizeXInCm = 20.0;
            item39000.LineSizeYInCm = 0.0;
            item39000.SteppingFactorHandKnitting = 0;
            item39000.IsDynamicLineFunction = true;
            item39000.GradingPointKey = Key16.Parse("11302");
            item39000.Key = Key16.Parse("30200");
            item39000.ItemColor = new DataColor("#ffffffa4");
            fadeout = item39000.FadeOut;
            fadeout.Width = (ushort)0;
            fadeout.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            item39000.StitchLengthBorderWidthFront = (ushort)0;
            item39000.StitchLengthBorderWidthRear = (ushort)0;
            item39000.StitchLengthBorderKeyFront = Key16.Empty;
            item39000.StitchLengthBorderKeyRear = Key16.Empty;
            tableShapeLine61.AddOrSet(item39000);

            item39000 = tableShapeLine61.CreateItem();
            item39000.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            item39000.LineLocationForMainLine = LineLocation.RightHalf;
            item39000.LineSteppingXInStitches = 0;
            item39000.LineSteppingYInStitches = 15;
            item39000.LineSizeXInStitches = 0;
            item39000.LineSizeYInStitches = 6;
            item39000.LineSizeXInCm = 0;
            item39000.LineSizeYInCm = 2.0;
            item39000.SteppingFactorHandKnitting = 0;
            item39000.IsDynamicLineFunction = true;
            item39000.GradingPointKey = Key16.Parse("11304");
            item39000.IsStartForMainLine = true;
            item39000.Key = Key16.Parse("30400");
            item39000.ItemColor = new DataColor("#ffffffa4");
            fadeout = item39000.FadeOut;
            fadeout.Width = (ushort)0;
            fadeout.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            item39000.StitchLengthBorderWidthFront = (ushort)0;
            item39000.StitchLengthBorderWidthRear = (ushort)0;
            item39000.StitchLengthBorderKeyFront = Key16.Empty;
            item39000.StitchLengthBorderKeyRear = Key16.Empty;
            tableShapeLine61.AddOrSet(item39000);

            item38300 = tableShapeLine61.CreateItem();
            item38300.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            item38300.LineSteppingXInStitches = 0;
            // 30500 and its partner 30600 step 171 stitches in Y and are 3 stitches (1.0 cm) high,
            // on the mirror pair 11305/11306.
            item38300.LineSteppingYInStitches = 171;
            item38300.LineSizeXInStitches = 0;
            item38300.LineSizeYInStitches = 3;
            item38300.LineSizeXInCm = 0.0;
            item38300.LineSizeYInCm = 1.0;
            item38300.SteppingFactorHandKnitting = 0;
            item38300.IsDynamicLineFunction = true;
            item38300.GradingPointKey = Key16.Parse("11305");
            item38300.Key = Key16.Parse("30500");
            item38300.ItemColor = new DataColor("#ff4040e0");
            fadeout = item38300.FadeOut;
            fadeout.Width = (ushort)0;
            fadeout.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            item38300.StitchLengthBorderWidthFront = (ushort)0;
            item38300.StitchLengthBorderWidthRear = (ushort)0;
            item38300.StitchLengthBorderKeyFront = Key16.Empty;
            item38300.StitchLengthBorderKeyRear = Key16.Empty;
            tableShapeLine61.AddOrSet(item38300);

            item38400 = tableShapeLine61.CreateItem();
            item38400.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            item38400.LineLocationForMainLine = LineLocation.RightHalf;
            item38400.LineSteppingXInStitches = 0;
            item38400.LineSteppingYInStitches = 171;
            item38400.LineSizeXInStitches = 0;
            item38400.LineSizeYInStitches = 3;
            item38400.LineSizeXInCm = 0.0;
            item38400.LineSizeYInCm = 1.0;
            item38400.SteppingFactorHandKnitting = 0;
            item38400.IsDynamicLineFunction = true;
            item38400.GradingPointKey = Key16.Parse("11306");
            item38400.Key = Key16.Parse("30600");
            item38400.ItemColor = new DataColor("#ff408080");
            fadeout = item38400.FadeOut;
            fadeout.Width = (ushort)0;
            fadeout.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            item38400.StitchLengthBorderWidthFront = (ushort)0;
            item38400.StitchLengthBorderWidthRear = (ushort)0;
            item38400.StitchLengthBorderKeyFront = Key16.Empty;
            item38400.StitchLengthBorderKeyRear = Key16.Empty;
            tableShapeLine61.AddOrSet(item38400);

            //shoulder arc
            item38100 = tableShapeLine61.CreateItem();
            item38100.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            // The shoulder lines step -48 stitches in X. 30700 and 30800 are -24 stitches wide,
            // while 31000 is -72 wide.
            item38100.LineSteppingXInStitches = -48;
            item38100.LineSteppingYInStitches = 0;
            item38100.LineSizeXInStitches = -24;
            item38100.LineSizeYInStitches = 0;
            item38100.LineSizeXInCm = -8.0;
            item38100.LineSizeYInCm = 0.0;
            item38100.SteppingFactorHandKnitting = 0;
            item38100.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            item38100.GradingPointKey = Key16.Parse("11307");
            item38100.AddShapeMarkKey(new Key16(10001));
            item38100.Key = Key16.Parse("30700");
            item38100.ItemColor = new DataColor("#ffc04000");
            fadeout = item38100.FadeOut;
            fadeout.Width = (ushort)0;
            fadeout.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            item38100.StitchLengthBorderWidthFront = (ushort)0;
            item38100.StitchLengthBorderWidthRear = (ushort)0;
            item38100.StitchLengthBorderKeyFront = Key16.Empty;
            item38100.StitchLengthBorderKeyRear = Key16.Empty;
            tableShapeLine61.AddOrSet(item38100);

            item38200 = tableShapeLine61.CreateItem();
            item38200.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            item38200.LineLocationForMainLine = LineLocation.RightHalf;
            item38200.LineSteppingXInStitches = -48;
            item38200.LineSteppingYInStitches = 0;
            item38200.LineSizeXInStitches = -24;
            item38200.LineSizeYInStitches = 0;
            item38200.LineSizeXInCm = -8.0;
            item38200.LineSizeYInCm = 0.0;
            item38200.SteppingFactorHandKnitting = 0;
            item38200.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            item38200.GradingPointKey = Key16.Parse("11308");
            item38200.Key = Key16.Parse("30800");
            item38200.ItemColor = new DataColor("#ff8c632b");
            fadeout = item38200.FadeOut;
            fadeout.Width = (ushort)0;
            fadeout.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            item38200.StitchLengthBorderWidthFront = (ushort)0;
            item38200.StitchLengthBorderWidthRear = (ushort)0;
            item38200.StitchLengthBorderKeyFront = Key16.Empty;
            item38200.StitchLengthBorderKeyRear = Key16.Empty;
            tableShapeLine61.AddOrSet(item38200);

            item39000 = tableShapeLine61.CreateItem();
            item39000.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            item39000.LineLocationForMainLine = LineLocation.RightHalf;
            item39000.LineSteppingXInStitches = -48;
            item39000.LineSteppingYInStitches = 0;
            item39000.LineSizeXInStitches = -72;
            item39000.LineSizeYInStitches = 0;
            item39000.LineSizeXInCm = -24.0;
            item39000.LineSizeYInCm = 0.0;
            item39000.SteppingFactorHandKnitting = 0;
            item39000.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            item39000.GradingPointKey = Key16.Parse("11310");
            item39000.AddShapeMarkKey(new Key16(10002));
            item39000.Key = Key16.Parse("31000");
            item39000.ItemColor = new DataColor("#ff8c632b");
            fadeout = item39000.FadeOut;
            fadeout.Width = (ushort)0;
            fadeout.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            item39000.StitchLengthBorderWidthFront = (ushort)0;
            item39000.StitchLengthBorderWidthRear = (ushort)0;
            item39000.StitchLengthBorderKeyFront = Key16.Empty;
            item39000.StitchLengthBorderKeyRear = Key16.Empty;
            tableShapeLine61.AddOrSet(item39000);

            ITableRefShapeMark tableShapeMark = item30100.TableShapeMark;
            var mark1 = tableShapeMark.CreateItem();
            mark1.GradingPointKey = Key16.Parse("65474");
            mark1.MarkContentKind = MarkContentKind.KnittingElement;
            // Mark 1 uses OriginKind.FoundNew for all sizes, the same origin kind given to its
            // grading point 65474.
            mark1.OriginPointAllSizes = OriginKind.FoundNew;
            mark1.Key = Key16.Parse("1");
            tableShapeMark.AddOrSet(mark1);

            var mark2 = tableShapeMark.CreateItem();
            // Line-dependent marks take grading point key 0 and are placed along their line: 10001
            // at the line's end and 10002 at its start. Both are offset by 0.3 units and 1 stitch
            // in X, aligned at the right top, and use the same knitting element.
            mark2.ShapeMarkKind = ShapeMarkKind.LineDependend;
            mark2.PositionAtShapeLine = ShapeMarkLinePos.AtEndPosition;
            mark2.KnittingElement = UnionKeKeyOrId.Parse("7818be39-6538-4128-8113-5dd8aca12807");
            mark2.OffsetInUnitAtShapeLine = new Position<double>(0.3, 0);
            mark2.GradingPointKey = Key16.Parse("0");
            mark2.OffsetInStitchesAtShapeLine = new Position<int>(1, 0);
            mark2.Key = Key16.Parse("10001");
            mark2.Alignment = ShapeSideAnchor.RightTop;
            tableShapeMark.AddOrSet(mark2);

            var mark3 = tableShapeMark.CreateItem();
            mark3.ShapeMarkKind = ShapeMarkKind.LineDependend;
            mark3.PositionAtShapeLine = ShapeMarkLinePos.AtStartPosition;
            mark3.KnittingElement = UnionKeKeyOrId.Parse("7818be39-6538-4128-8113-5dd8aca12807");
            mark3.OffsetInUnitAtShapeLine = new Position<double>(0.3, 0);
            mark3.GradingPointKey = Key16.Parse("0");
            mark3.OffsetInStitchesAtShapeLine = new Position<int>(1, 0);
            mark3.Key = Key16.Parse("10002");
            mark3.Alignment = ShapeSideAnchor.RightTop;
            tableShapeMark.AddOrSet(mark3);
        }
    }
}
