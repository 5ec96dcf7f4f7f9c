/*
 * Fills a shape collection with grading data for two new pieces, 65 and 67, and adds shape lines
 * to the existing pieces 51 and 52. SetTemplateData works through the grading tables in order: one
 * measurement row, four formula rows built on measurements and on each other, dimensioning rows
 * that tie a measurement or formula to pairs of grading points, the grading points with their
 * mirror and position links, and the fabric-piece rows for 65 and 67. It then appends three
 * formula keys to the MeasurementSequence metadata and finds or creates the base size. Next it
 * adds six shape lines to piece 51 and eight to piece 52, then creates one new single shape each
 * for pieces 65 and 67 with their lines and marks. Rows are linked only through Key16 values and
 * one size Guid that every size-specific entry repeats, so changing a key or that Guid in one
 * place means changing every place that names it.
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
    /// The fixed Guid gives the class an identity that Type.GUID reports and that does not depend
    /// on the class name; the class itself holds no fields, so every call works only on the
    /// collection passed in.
    /// </summary>
    [Guid("e909c1cd-1a7f-4b62-93ee-854f2799d2dc")]
    public sealed class GksTemplateSetter138 : IGksTemplateSetter
    {
        /// <summary>
        /// Writes every row straight into the tables reached through shapeData.Grading,
        /// shapeData.MetaData and the single shapes of the chosen size, and returns nothing.
        /// Preconditions: the chosen size must already hold single shapes for fabric pieces 51 and
        /// 52, and an existing MeasurementSequence entry must hold a List&lt;Key16&gt;; otherwise a
        /// null reference is dereferenced further down. A second call on the same collection
        /// appends the three sequence keys again, inserts the piece 51 and 52 line keys again and
        /// creates two more single shapes.
        /// </summary>
        public void SetTemplateData(IShapeCollection shapeData)
        {
            // Selects the size whose Guid is repeated in every size-specific entry below and in
            // the size lookup near the end. All these copies must stay identical: the lookup
            // compares Ids with ==, and an entry carrying a different Guid would belong to some
            // other size.
            shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // Measurement table, with a single row keyed 5700. Formulas 18200 and 18900 read it as
            // [M5700], and dimensioning row 5752 names it through MeasurementKey, so its key must
            // not change without them.
            ITableRefMeasurement tableMeasurement = shapeData.Grading.TableMeasurement;
            {
                // CreateItem only builds a detached row; it reaches the table through AddOrSet
                // further down, after every field including Key has been set. The same build,
                // fill, hand-off order is kept for every table in this method.
                ITableItemRefMeasurement item = tableMeasurement.CreateItem();
                // Only this measurement row sets IsPrintOut; none of the formula or dimensioning
                // rows below touch a print flag.
                item.IsPrintOut = true;
                item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                item.Key = Key16.Parse("5700");
                item.Description = "gid:{27c87e65-03f1-45f2-a909-0c2ca49123a0}";
                {
                    // One size-specific entry, for the single size chosen above. A row gets one
                    // entry per size it carries, and the template carries exactly one size, so
                    // every row below creates exactly one such entry.
                    ISizeSpecificMeasurementOrFormulaData newItem = item.CreateSizeSpecificMeasurementOrFormulaData();
                    // new Guid(string) and Guid.Parse(string) give the same value for this text,
                    // so mixing the two forms here and in the size lookup is harmless; what
                    // matters is that the text is identical everywhere.
                    newItem.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    // The measurement's value in the chosen size, 7 cm. It feeds formula 18900
                    // directly: with M5200 = 20, [M5200]-[M5700] gives 20 - 7 = 13.
                    newItem.LengthInCm = 7;
                    item.AddSizeSpecificMeasurementOrFormulaData(newItem);
                }
                // Hands the finished row to the table; the row is complete at this point, key
                // included, and is not touched again afterwards.
                TableExtensionsForTemplates.AddOrSet(tableMeasurement, item);
            }

            // Formula table with four rows. Expressions name measurements as [M key] and formulas
            // as [F key]. Each row's UsedMeasurementOrFormula lists every such token in the order
            // it appears, with isMeasurement true for M tokens and false for F tokens; a new or
            // edited expression needs its list rebuilt the same way.
            ITableRefFormula tableFormula = shapeData.Grading.TableFormula;
            // formulaItem is reused for all four formula rows, so each row must be passed to
            // AddOrSet before the next CreateItem call replaces the reference.
            ITableItemRefFormula formulaItem = tableFormula.CreateItem();
            // Formula 16500 doubles and adds two other formulas: with F18200 = 10 and F18300 = 12
            // it yields 10*2 + 12*2 = 44. Both formulas it reads are added to the table after this
            // row, so the table receives the reference before the referenced rows.
            formulaItem.FormulaExpression = "[F18200]*2+[F18300]*2";
            // Two entries, both formulas, in the same order as [F18200] and [F18300] appear in the
            // expression.
            formulaItem.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[2]
            {
                new UsedMeasurementOrFormulaReference(isMeasurement: false, new Key16(18200)),
                new UsedMeasurementOrFormulaReference(isMeasurement: false, new Key16(18300))
            };
            // The same control Guid is used on the measurement row, all formula rows, all
            // dimensioning rows, both fabric-piece rows and all grading points except 65483 and
            // 2302.
            formulaItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            // Key 16500 is the FormulaKey of dimensioning row 16565 on piece 65; it is not part of
            // the MeasurementSequence list appended later.
            formulaItem.Key = Key16.Parse("16500");
            formulaItem.Description = "gid:{23b25722-92bb-448f-9078-2a7b43669c98}";
            {
                ISizeSpecificMeasurementOrFormulaData newItem = formulaItem.CreateSizeSpecificMeasurementOrFormulaData();
                newItem.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                // All four formula rows store -1.0 as their size-specific length, while the
                // measurement row above stores a plain 7.
                newItem.LengthInCm = -1.0;
                formulaItem.AddSizeSpecificMeasurementOrFormulaData(newItem);
            }
            // Adds formula 16500 before the formulas it reads; the next three rows supply 18200,
            // 18300 and 18900.
            TableExtensionsForTemplates.AddOrSet(tableFormula, formulaItem);
            formulaItem = tableFormula.CreateItem();
            // Formula 18200: a root-of-squares term plus half of F16400, minus the [P0.3] term.
            // With M5700 = 4, M5600 = 10 and F16400 = 4: (10 - 4)/2 = 3, Sqrt(4² + 3²) = 5, plus
            // 4/2 = 2 gives 7 before [P0.3] is subtracted.
            formulaItem.FormulaExpression = "Sqrt(Pow([M5700],2)+Pow(([M5600]-[F16400])/2,2))+[F16400]/2-[P0.3]";
            // Four entries for four tokens: F16400 appears twice in the expression, so it is
            // listed twice, in place. [P0.3] is not an M or F token and has no entry.
            formulaItem.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[4]
            {
                new UsedMeasurementOrFormulaReference(isMeasurement: true, new Key16(5700)),
                new UsedMeasurementOrFormulaReference(isMeasurement: true, new Key16(5600)),
                new UsedMeasurementOrFormulaReference(isMeasurement: false, new Key16(16400)),
                new UsedMeasurementOrFormulaReference(isMeasurement: false, new Key16(16400))
            };
            formulaItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            // Key 18200 is read by formula 16500, named by dimensioning row 18265 on piece 65 and
            // appended to MeasurementSequence further down.
            formulaItem.Key = Key16.Parse("18200");
            formulaItem.Description = "gid:{b319a93d-f588-4c7e-932c-182abff9b6cf}";
            {
                ISizeSpecificMeasurementOrFormulaData newItem = formulaItem.CreateSizeSpecificMeasurementOrFormulaData();
                newItem.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                newItem.LengthInCm = -1.0;
                formulaItem.AddSizeSpecificMeasurementOrFormulaData(newItem);
            }
            TableExtensionsForTemplates.AddOrSet(tableFormula, formulaItem);
            formulaItem = tableFormula.CreateItem();
            // Same form as 18200 but built on M5800 and F16800. With M5800 = 12, M5600 = 20 and
            // F16800 = 10: (20 - 10)/2 = 5, Sqrt(144 + 25) = 13, plus 10/2 = 5 gives 18 before
            // [P0.3] is subtracted.
            formulaItem.FormulaExpression = "Sqrt(Pow([M5800],2)+Pow(([M5600]-[F16800])/2,2))+[F16800]/2-[P0.3]";
            // As for 18200: four entries in token order, F16800 listed twice because the
            // expression reads it twice.
            formulaItem.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[4]
            {
                new UsedMeasurementOrFormulaReference(isMeasurement: true, new Key16(5800)),
                new UsedMeasurementOrFormulaReference(isMeasurement: true, new Key16(5600)),
                new UsedMeasurementOrFormulaReference(isMeasurement: false, new Key16(16800)),
                new UsedMeasurementOrFormulaReference(isMeasurement: false, new Key16(16800))
            };
            formulaItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            // Key 18300 is read by formula 16500 and appended to MeasurementSequence; no
            // dimensioning row names it directly.
            formulaItem.Key = Key16.Parse("18300");
            formulaItem.Description = "gid:{0c75f80a-b397-4da8-998d-f74b41b9a9c0}";
            {
                ISizeSpecificMeasurementOrFormulaData newItem = formulaItem.CreateSizeSpecificMeasurementOrFormulaData();
                newItem.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                newItem.LengthInCm = -1.0;
                formulaItem.AddSizeSpecificMeasurementOrFormulaData(newItem);
            }
            TableExtensionsForTemplates.AddOrSet(tableFormula, formulaItem);
            formulaItem = tableFormula.CreateItem();
            // Plain difference of two measurements; with M5200 = 20 and the 7 cm of M5700 above it
            // gives 13.
            formulaItem.FormulaExpression = "[M5200]-[M5700]";
            // Both tokens are measurements, so both entries have isMeasurement: true.
            formulaItem.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[2]
            {
                new UsedMeasurementOrFormulaReference(isMeasurement: true, new Key16(5200)),
                new UsedMeasurementOrFormulaReference(isMeasurement: true, new Key16(5700))
            };
            formulaItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            // Key 18900 is the FormulaKey of dimensioning row 18967 on piece 67 and the last key
            // appended to MeasurementSequence.
            formulaItem.Key = Key16.Parse("18900");
            formulaItem.Description = "gid:{e300289e-f08c-40ba-8acd-85fac4edfe00}";
            {
                ISizeSpecificMeasurementOrFormulaData newItem = formulaItem.CreateSizeSpecificMeasurementOrFormulaData();
                newItem.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                newItem.LengthInCm = -1.0;
                formulaItem.AddSizeSpecificMeasurementOrFormulaData(newItem);
            }
            TableExtensionsForTemplates.AddOrSet(tableFormula, formulaItem);

            // Dimensioning table. Each row ties one measurement (MeasurementKey) or one formula
            // (FormulaKey) to one or more spans between grading points on one fabric piece. In
            // every row here the Key is that measurement or formula key plus the fabric piece key,
            // e.g., 5600 + 52 = 5652 and 18200 + 65 = 18265; rows added later should follow the
            // same sum.
            ITableRefDimensioning tableDimensioning = shapeData.Grading.TableDimensioning;
            // dimensionItem is reused for all fifteen rows, so each must reach AddOrSet before the
            // next CreateItem call replaces it.
            ITableItemRefDimensioning dimensionItem = tableDimensioning.CreateItem();
            // IsHorizontal is set on 5652, 5651, 16452, 16851, 18265, 16565, 18967, 7551 and 7552;
            // the other six rows leave it at the item default.
            dimensionItem.IsHorizontal = true;
            dimensionItem.FabricPieceKey = Key16.Parse("52");
            dimensionItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            dimensionItem.Key = Key16.Parse("5652");
            // Measurement 5600 is the one formulas 18200 and 18300 read as [M5600]; rows 5652 and
            // 5651 link it to pieces 52 and 51.
            dimensionItem.MeasurementKey = Key16.Parse("5600");
            {
                // Size-specific correction for the one size: -2 cm paired with -6 stitches. Only
                // four rows set corrections (5652, 5651, 16851, 5851); the rest create the size
                // entry and leave both values at their defaults.
                ISizeSpecificDimensioningData newItem = dimensionItem.CreateSizeSpecificDimensioningData();
                newItem.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                newItem.CorrectionInCm = -2.0;
                newItem.CorrectionInStitches = -6;
                dimensionItem.AddSizeSpecificDimensioningData(newItem);
            }
            {
                // A span from 2389 to 2390, which the grading point table declares as mirror
                // images of each other on piece 52. Every span in this table uses Factor 1.0; only
                // the offsets differ.
                IConcreteDimensioningData newItem = dimensionItem.CreateConcreteDimensioningData();
                newItem.StartGradingPointKey = Key16.Parse("2389");
                newItem.EndGradingPointKey = Key16.Parse("2390");
                newItem.Factor = 1.0;
                newItem.Offset = 8.0;
                dimensionItem.AddConcreteDimensioningData(newItem);
            }
            TableExtensionsForTemplates.AddOrSet(tableDimensioning, dimensionItem);
            // Counterpart of 5652 on piece 51: the same measurement, correction and offset, with
            // the 13xx points 1389 and 1390 in place of 2389 and 2390.
            dimensionItem = tableDimensioning.CreateItem();
            dimensionItem.IsHorizontal = true;
            dimensionItem.FabricPieceKey = Key16.Parse("51");
            dimensionItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            dimensionItem.Key = Key16.Parse("5651");
            dimensionItem.MeasurementKey = Key16.Parse("5600");
            {
                ISizeSpecificDimensioningData newItem = dimensionItem.CreateSizeSpecificDimensioningData();
                newItem.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                newItem.CorrectionInCm = -2.0;
                newItem.CorrectionInStitches = -6;
                dimensionItem.AddSizeSpecificDimensioningData(newItem);
            }
            {
                IConcreteDimensioningData newItem = dimensionItem.CreateConcreteDimensioningData();
                newItem.StartGradingPointKey = Key16.Parse("1389");
                newItem.EndGradingPointKey = Key16.Parse("1390");
                newItem.Factor = 1.0;
                newItem.Offset = 8.0;
                dimensionItem.AddConcreteDimensioningData(newItem);
            }
            TableExtensionsForTemplates.AddOrSet(tableDimensioning, dimensionItem);
            // First formula-based row: FormulaKey 16400 instead of a MeasurementKey, with no size
            // correction. Key 16452 is 16400 + 52.
            dimensionItem = tableDimensioning.CreateItem();
            dimensionItem.IsHorizontal = true;
            dimensionItem.FabricPieceKey = Key16.Parse("52");
            dimensionItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            dimensionItem.Key = Key16.Parse("16452");
            dimensionItem.FormulaKey = Key16.Parse("16400");
            {
                ISizeSpecificDimensioningData newItem = dimensionItem.CreateSizeSpecificDimensioningData();
                newItem.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                dimensionItem.AddSizeSpecificDimensioningData(newItem);
            }
            {
                IConcreteDimensioningData newItem = dimensionItem.CreateConcreteDimensioningData();
                newItem.StartGradingPointKey = Key16.Parse("2385");
                newItem.EndGradingPointKey = Key16.Parse("2386");
                newItem.Factor = 1.0;
                newItem.Offset = 11.0;
                dimensionItem.AddConcreteDimensioningData(newItem);
            }
            TableExtensionsForTemplates.AddOrSet(tableDimensioning, dimensionItem);
            // Formula 16800 on piece 51, key 16800 + 51 = 16851, with a -1 cm / -3 stitch
            // correction.
            dimensionItem = tableDimensioning.CreateItem();
            dimensionItem.IsHorizontal = true;
            dimensionItem.FabricPieceKey = Key16.Parse("51");
            dimensionItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            dimensionItem.Key = Key16.Parse("16851");
            dimensionItem.FormulaKey = Key16.Parse("16800");
            {
                ISizeSpecificDimensioningData newItem = dimensionItem.CreateSizeSpecificDimensioningData();
                newItem.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                newItem.CorrectionInCm = -1.0;
                newItem.CorrectionInStitches = -3;
                dimensionItem.AddSizeSpecificDimensioningData(newItem);
            }
            {
                IConcreteDimensioningData newItem = dimensionItem.CreateConcreteDimensioningData();
                newItem.StartGradingPointKey = Key16.Parse("1383");
                newItem.EndGradingPointKey = Key16.Parse("1384");
                newItem.Factor = 1.0;
                newItem.Offset = 5.0;
                dimensionItem.AddConcreteDimensioningData(newItem);
            }
            TableExtensionsForTemplates.AddOrSet(tableDimensioning, dimensionItem);
            // Measurement 5700 on piece 52, key 5752. IsHorizontal is not set here, unlike the
            // four rows above.
            dimensionItem = tableDimensioning.CreateItem();
            dimensionItem.FabricPieceKey = Key16.Parse("52");
            dimensionItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            dimensionItem.Key = Key16.Parse("5752");
            dimensionItem.MeasurementKey = Key16.Parse("5700");
            {
                ISizeSpecificDimensioningData newItem = dimensionItem.CreateSizeSpecificDimensioningData();
                newItem.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                dimensionItem.AddSizeSpecificDimensioningData(newItem);
            }
            {
                IConcreteDimensioningData newItem = dimensionItem.CreateConcreteDimensioningData();
                // Two spans share start point 2362 and end at 2384 and 2386, both with offset 20;
                // the second span's end is the same point row 16452 ends on.
                newItem.StartGradingPointKey = Key16.Parse("2362");
                newItem.EndGradingPointKey = Key16.Parse("2384");
                newItem.Factor = 1.0;
                newItem.Offset = 20.0;
                dimensionItem.AddConcreteDimensioningData(newItem);
            }
            {
                IConcreteDimensioningData newItem = dimensionItem.CreateConcreteDimensioningData();
                newItem.StartGradingPointKey = Key16.Parse("2362");
                newItem.EndGradingPointKey = Key16.Parse("2386");
                newItem.Factor = 1.0;
                newItem.Offset = 20.0;
                dimensionItem.AddConcreteDimensioningData(newItem);
            }
            TableExtensionsForTemplates.AddOrSet(tableDimensioning, dimensionItem);
            // Piece 51 row for measurement 5800, key 5851, with a -0.5 cm / -2 stitch correction,
            // the smallest correction in the table.
            dimensionItem = tableDimensioning.CreateItem();
            dimensionItem.FabricPieceKey = Key16.Parse("51");
            dimensionItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            dimensionItem.Key = Key16.Parse("5851");
            dimensionItem.MeasurementKey = Key16.Parse("5800");
            {
                ISizeSpecificDimensioningData newItem = dimensionItem.CreateSizeSpecificDimensioningData();
                newItem.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                newItem.CorrectionInCm = -0.5;
                newItem.CorrectionInStitches = -2;
                dimensionItem.AddSizeSpecificDimensioningData(newItem);
            }
            {
                IConcreteDimensioningData newItem = dimensionItem.CreateConcreteDimensioningData();
                // Two spans from 1362 to 1382 and to 1384, both offset 17; 1382 and 1384 are end
                // points of piece 51's bind-off and narrowing right-half lines.
                newItem.StartGradingPointKey = Key16.Parse("1362");
                newItem.EndGradingPointKey = Key16.Parse("1382");
                newItem.Factor = 1.0;
                newItem.Offset = 17.0;
                dimensionItem.AddConcreteDimensioningData(newItem);
            }
            {
                IConcreteDimensioningData newItem = dimensionItem.CreateConcreteDimensioningData();
                newItem.StartGradingPointKey = Key16.Parse("1362");
                newItem.EndGradingPointKey = Key16.Parse("1384");
                newItem.Factor = 1.0;
                newItem.Offset = 17.0;
                dimensionItem.AddConcreteDimensioningData(newItem);
            }
            TableExtensionsForTemplates.AddOrSet(tableDimensioning, dimensionItem);
            // First row for the new piece 65: formula 18200, horizontal, no size correction. Key
            // 18265 is 18200 + 65.
            dimensionItem = tableDimensioning.CreateItem();
            dimensionItem.IsHorizontal = true;
            dimensionItem.FabricPieceKey = Key16.Parse("65");
            dimensionItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            dimensionItem.Key = Key16.Parse("18265");
            dimensionItem.FormulaKey = Key16.Parse("18200");
            {
                ISizeSpecificDimensioningData newItem = dimensionItem.CreateSizeSpecificDimensioningData();
                newItem.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                dimensionItem.AddSizeSpecificDimensioningData(newItem);
            }
            {
                IConcreteDimensioningData newItem = dimensionItem.CreateConcreteDimensioningData();
                // Spans 15305→15307 and 15306→15308, each with offset 1.5; 15305/15306 are a
                // mirror pair, while 15307/15308 carry no dependencies.
                newItem.StartGradingPointKey = Key16.Parse("15305");
                newItem.EndGradingPointKey = Key16.Parse("15307");
                newItem.Factor = 1.0;
                newItem.Offset = 1.5;
                dimensionItem.AddConcreteDimensioningData(newItem);
            }
            {
                IConcreteDimensioningData newItem = dimensionItem.CreateConcreteDimensioningData();
                newItem.StartGradingPointKey = Key16.Parse("15306");
                newItem.EndGradingPointKey = Key16.Parse("15308");
                newItem.Factor = 1.0;
                newItem.Offset = 1.5;
                dimensionItem.AddConcreteDimensioningData(newItem);
            }
            TableExtensionsForTemplates.AddOrSet(tableDimensioning, dimensionItem);
            // Measurement 7600 on piece 65; row 7667 below uses the same measurement on piece 67
            // with the matching 173xx points.
            dimensionItem = tableDimensioning.CreateItem();
            dimensionItem.FabricPieceKey = Key16.Parse("65");
            dimensionItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            dimensionItem.Key = Key16.Parse("7665");
            dimensionItem.MeasurementKey = Key16.Parse("7600");
            {
                ISizeSpecificDimensioningData newItem = dimensionItem.CreateSizeSpecificDimensioningData();
                newItem.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                dimensionItem.AddSizeSpecificDimensioningData(newItem);
            }
            {
                IConcreteDimensioningData newItem = dimensionItem.CreateConcreteDimensioningData();
                // Single span running from 15306 to 15304, offset 5; start and end are the upper
                // points of two different mirror pairs.
                newItem.StartGradingPointKey = Key16.Parse("15306");
                newItem.EndGradingPointKey = Key16.Parse("15304");
                newItem.Factor = 1.0;
                newItem.Offset = 5.0;
                dimensionItem.AddConcreteDimensioningData(newItem);
            }
            TableExtensionsForTemplates.AddOrSet(tableDimensioning, dimensionItem);
            // Formula 16500 on piece 65, key 16565, horizontal. Its three spans each join one
            // mirror pair, with offsets -4, 6 and 10.
            dimensionItem = tableDimensioning.CreateItem();
            dimensionItem.IsHorizontal = true;
            dimensionItem.FabricPieceKey = Key16.Parse("65");
            dimensionItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            dimensionItem.Key = Key16.Parse("16565");
            dimensionItem.FormulaKey = Key16.Parse("16500");
            {
                ISizeSpecificDimensioningData newItem = dimensionItem.CreateSizeSpecificDimensioningData();
                newItem.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                dimensionItem.AddSizeSpecificDimensioningData(newItem);
            }
            {
                IConcreteDimensioningData newItem = dimensionItem.CreateConcreteDimensioningData();
                newItem.StartGradingPointKey = Key16.Parse("15301");
                newItem.EndGradingPointKey = Key16.Parse("15302");
                newItem.Factor = 1.0;
                newItem.Offset = -4.0;
                dimensionItem.AddConcreteDimensioningData(newItem);
            }
            {
                IConcreteDimensioningData newItem = dimensionItem.CreateConcreteDimensioningData();
                newItem.StartGradingPointKey = Key16.Parse("15303");
                newItem.EndGradingPointKey = Key16.Parse("15304");
                newItem.Factor = 1.0;
                newItem.Offset = 6.0;
                dimensionItem.AddConcreteDimensioningData(newItem);
            }
            {
                IConcreteDimensioningData newItem = dimensionItem.CreateConcreteDimensioningData();
                newItem.StartGradingPointKey = Key16.Parse("15305");
                newItem.EndGradingPointKey = Key16.Parse("15306");
                newItem.Factor = 1.0;
                newItem.Offset = 10.0;
                dimensionItem.AddConcreteDimensioningData(newItem);
            }
            TableExtensionsForTemplates.AddOrSet(tableDimensioning, dimensionItem);
            // Measurement 6200 on piece 65, key 6265. All three spans start at 15301 and end at
            // 15305, 15307 and 15308, each with offset -4.
            dimensionItem = tableDimensioning.CreateItem();
            dimensionItem.FabricPieceKey = Key16.Parse("65");
            dimensionItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            dimensionItem.Key = Key16.Parse("6265");
            dimensionItem.MeasurementKey = Key16.Parse("6200");
            {
                ISizeSpecificDimensioningData newItem = dimensionItem.CreateSizeSpecificDimensioningData();
                newItem.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                dimensionItem.AddSizeSpecificDimensioningData(newItem);
            }
            {
                IConcreteDimensioningData newItem = dimensionItem.CreateConcreteDimensioningData();
                newItem.StartGradingPointKey = Key16.Parse("15301");
                newItem.EndGradingPointKey = Key16.Parse("15305");
                newItem.Factor = 1.0;
                newItem.Offset = -4.0;
                dimensionItem.AddConcreteDimensioningData(newItem);
            }
            {
                IConcreteDimensioningData newItem = dimensionItem.CreateConcreteDimensioningData();
                newItem.StartGradingPointKey = Key16.Parse("15301");
                newItem.EndGradingPointKey = Key16.Parse("15307");
                newItem.Factor = 1.0;
                newItem.Offset = -4.0;
                dimensionItem.AddConcreteDimensioningData(newItem);
            }
            {
                IConcreteDimensioningData newItem = dimensionItem.CreateConcreteDimensioningData();
                newItem.StartGradingPointKey = Key16.Parse("15301");
                newItem.EndGradingPointKey = Key16.Parse("15308");
                newItem.Factor = 1.0;
                newItem.Offset = -4.0;
                dimensionItem.AddConcreteDimensioningData(newItem);
            }
            TableExtensionsForTemplates.AddOrSet(tableDimensioning, dimensionItem);
            // Measurement 7600 on piece 67, key 7667: the piece 67 copy of 7665, span 17306→17304
            // with offset 5.
            dimensionItem = tableDimensioning.CreateItem();
            dimensionItem.FabricPieceKey = Key16.Parse("67");
            dimensionItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            dimensionItem.Key = Key16.Parse("7667");
            dimensionItem.MeasurementKey = Key16.Parse("7600");
            {
                ISizeSpecificDimensioningData newItem = dimensionItem.CreateSizeSpecificDimensioningData();
                newItem.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                dimensionItem.AddSizeSpecificDimensioningData(newItem);
            }
            {
                IConcreteDimensioningData newItem = dimensionItem.CreateConcreteDimensioningData();
                newItem.StartGradingPointKey = Key16.Parse("17306");
                newItem.EndGradingPointKey = Key16.Parse("17304");
                newItem.Factor = 1.0;
                newItem.Offset = 5.0;
                dimensionItem.AddConcreteDimensioningData(newItem);
            }
            TableExtensionsForTemplates.AddOrSet(tableDimensioning, dimensionItem);
            // Formula 18900 on piece 67, key 18967. Same three-pair layout as 16565 on piece 65,
            // but with offsets -4, 4 and 8 instead of -4, 6 and 10.
            dimensionItem = tableDimensioning.CreateItem();
            dimensionItem.IsHorizontal = true;
            dimensionItem.FabricPieceKey = Key16.Parse("67");
            dimensionItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            dimensionItem.Key = Key16.Parse("18967");
            dimensionItem.FormulaKey = Key16.Parse("18900");
            {
                ISizeSpecificDimensioningData newItem = dimensionItem.CreateSizeSpecificDimensioningData();
                newItem.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                dimensionItem.AddSizeSpecificDimensioningData(newItem);
            }
            {
                IConcreteDimensioningData newItem = dimensionItem.CreateConcreteDimensioningData();
                newItem.StartGradingPointKey = Key16.Parse("17301");
                newItem.EndGradingPointKey = Key16.Parse("17302");
                newItem.Factor = 1.0;
                newItem.Offset = -4.0;
                dimensionItem.AddConcreteDimensioningData(newItem);
            }
            {
                IConcreteDimensioningData newItem = dimensionItem.CreateConcreteDimensioningData();
                newItem.StartGradingPointKey = Key16.Parse("17303");
                newItem.EndGradingPointKey = Key16.Parse("17304");
                newItem.Factor = 1.0;
                newItem.Offset = 4.0;
                dimensionItem.AddConcreteDimensioningData(newItem);
            }
            {
                IConcreteDimensioningData newItem = dimensionItem.CreateConcreteDimensioningData();
                newItem.StartGradingPointKey = Key16.Parse("17305");
                newItem.EndGradingPointKey = Key16.Parse("17306");
                newItem.Factor = 1.0;
                newItem.Offset = 8.0;
                dimensionItem.AddConcreteDimensioningData(newItem);
            }
            TableExtensionsForTemplates.AddOrSet(tableDimensioning, dimensionItem);
            // Measurement 6200 on piece 67, key 6267: the piece 67 copy of 6265, three spans from
            // 17301, each offset -4.
            dimensionItem = tableDimensioning.CreateItem();
            dimensionItem.FabricPieceKey = Key16.Parse("67");
            dimensionItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            dimensionItem.Key = Key16.Parse("6267");
            dimensionItem.MeasurementKey = Key16.Parse("6200");
            {
                ISizeSpecificDimensioningData newItem = dimensionItem.CreateSizeSpecificDimensioningData();
                newItem.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                dimensionItem.AddSizeSpecificDimensioningData(newItem);
            }
            {
                IConcreteDimensioningData newItem = dimensionItem.CreateConcreteDimensioningData();
                newItem.StartGradingPointKey = Key16.Parse("17301");
                newItem.EndGradingPointKey = Key16.Parse("17305");
                newItem.Factor = 1.0;
                newItem.Offset = -4.0;
                dimensionItem.AddConcreteDimensioningData(newItem);
            }
            {
                IConcreteDimensioningData newItem = dimensionItem.CreateConcreteDimensioningData();
                newItem.StartGradingPointKey = Key16.Parse("17301");
                newItem.EndGradingPointKey = Key16.Parse("17307");
                newItem.Factor = 1.0;
                newItem.Offset = -4.0;
                dimensionItem.AddConcreteDimensioningData(newItem);
            }
            {
                IConcreteDimensioningData newItem = dimensionItem.CreateConcreteDimensioningData();
                newItem.StartGradingPointKey = Key16.Parse("17301");
                newItem.EndGradingPointKey = Key16.Parse("17308");
                newItem.Factor = 1.0;
                newItem.Offset = -4.0;
                dimensionItem.AddConcreteDimensioningData(newItem);
            }
            TableExtensionsForTemplates.AddOrSet(tableDimensioning, dimensionItem);
            // Measurement 7500 on piece 51, key 7551, horizontal; a single span 1361→1389 with
            // offset 4.
            dimensionItem = tableDimensioning.CreateItem();
            dimensionItem.IsHorizontal = true;
            dimensionItem.FabricPieceKey = Key16.Parse("51");
            dimensionItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            dimensionItem.Key = Key16.Parse("7551");
            dimensionItem.MeasurementKey = Key16.Parse("7500");
            {
                ISizeSpecificDimensioningData newItem = dimensionItem.CreateSizeSpecificDimensioningData();
                newItem.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                dimensionItem.AddSizeSpecificDimensioningData(newItem);
            }
            {
                IConcreteDimensioningData newItem = dimensionItem.CreateConcreteDimensioningData();
                newItem.StartGradingPointKey = Key16.Parse("1361");
                newItem.EndGradingPointKey = Key16.Parse("1389");
                newItem.Factor = 1.0;
                newItem.Offset = 4.0;
                dimensionItem.AddConcreteDimensioningData(newItem);
            }
            TableExtensionsForTemplates.AddOrSet(tableDimensioning, dimensionItem);
            // Measurement 7500 on piece 52, key 7552: the same span as 7551 moved to the 23xx
            // points, 2361→2389, offset 4.
            dimensionItem = tableDimensioning.CreateItem();
            dimensionItem.IsHorizontal = true;
            dimensionItem.FabricPieceKey = Key16.Parse("52");
            dimensionItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            dimensionItem.Key = Key16.Parse("7552");
            dimensionItem.MeasurementKey = Key16.Parse("7500");
            {
                ISizeSpecificDimensioningData newItem = dimensionItem.CreateSizeSpecificDimensioningData();
                newItem.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                dimensionItem.AddSizeSpecificDimensioningData(newItem);
            }
            {
                IConcreteDimensioningData newItem = dimensionItem.CreateConcreteDimensioningData();
                newItem.StartGradingPointKey = Key16.Parse("2361");
                newItem.EndGradingPointKey = Key16.Parse("2389");
                newItem.Factor = 1.0;
                newItem.Offset = 4.0;
                dimensionItem.AddConcreteDimensioningData(newItem);
            }
            TableExtensionsForTemplates.AddOrSet(tableDimensioning, dimensionItem);

            // Grading point table. Point keys follow their piece: 13xx for 51, 23xx for 52, 153xx
            // for 65 and 173xx for 67. Most rows declare a Mirror dependency on a partner with
            // OnVerticalAxis, and partners name each other both ways, e.g., 1381 names 1382 and
            // 1382 names 1381.
            ITableRefGradingPoint tableGradingPoint = shapeData.Grading.TableGradingPoint;
            ITableItemRefGradingPoint gradingPointItem = tableGradingPoint.CreateItem();
            gradingPointItem.FabricPieceKey = Key16.Parse("51");
            // CreateDependency only builds the link; AddDependency attaches it.
            // gradingPointDependencyRef is reused for every dependency in the table, so each one
            // has to be added before the next CreateDependency call replaces the reference.
            IGradingPointDependencyRef gradingPointDependencyRef = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("1382");
            gradingPointItem.AddDependency(gradingPointDependencyRef);
            gradingPointItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            // In every grading point row Key is set just before AddOrSet, after the piece,
            // dependencies and control Guid.
            gradingPointItem.Key = Key16.Parse("1381");
            TableExtensionsForTemplates.AddOrSet(tableGradingPoint, gradingPointItem);
            gradingPointItem = tableGradingPoint.CreateItem();
            gradingPointItem.FabricPieceKey = Key16.Parse("51");
            gradingPointDependencyRef = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("1381");
            gradingPointItem.AddDependency(gradingPointDependencyRef);
            gradingPointItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPointItem.Key = Key16.Parse("1382");
            TableExtensionsForTemplates.AddOrSet(tableGradingPoint, gradingPointItem);
            gradingPointItem = tableGradingPoint.CreateItem();
            gradingPointItem.FabricPieceKey = Key16.Parse("51");
            gradingPointDependencyRef = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("1384");
            gradingPointItem.AddDependency(gradingPointDependencyRef);
            gradingPointItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPointItem.Key = Key16.Parse("1383");
            TableExtensionsForTemplates.AddOrSet(tableGradingPoint, gradingPointItem);
            gradingPointItem = tableGradingPoint.CreateItem();
            gradingPointItem.FabricPieceKey = Key16.Parse("51");
            gradingPointDependencyRef = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("1383");
            gradingPointItem.AddDependency(gradingPointDependencyRef);
            gradingPointItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPointItem.Key = Key16.Parse("1384");
            TableExtensionsForTemplates.AddOrSet(tableGradingPoint, gradingPointItem);
            gradingPointItem = tableGradingPoint.CreateItem();
            gradingPointItem.FabricPieceKey = Key16.Parse("51");
            gradingPointDependencyRef = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("1390");
            gradingPointItem.AddDependency(gradingPointDependencyRef);
            gradingPointItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPointItem.Key = Key16.Parse("1389");
            TableExtensionsForTemplates.AddOrSet(tableGradingPoint, gradingPointItem);
            gradingPointItem = tableGradingPoint.CreateItem();
            gradingPointItem.FabricPieceKey = Key16.Parse("51");
            gradingPointDependencyRef = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("1389");
            gradingPointItem.AddDependency(gradingPointDependencyRef);
            gradingPointItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPointItem.Key = Key16.Parse("1390");
            TableExtensionsForTemplates.AddOrSet(tableGradingPoint, gradingPointItem);
            gradingPointItem = tableGradingPoint.CreateItem();
            gradingPointItem.FabricPieceKey = Key16.Parse("52");
            gradingPointDependencyRef = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("2384");
            gradingPointItem.AddDependency(gradingPointDependencyRef);
            gradingPointItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPointItem.Key = Key16.Parse("2383");
            TableExtensionsForTemplates.AddOrSet(tableGradingPoint, gradingPointItem);
            gradingPointItem = tableGradingPoint.CreateItem();
            gradingPointItem.FabricPieceKey = Key16.Parse("52");
            gradingPointDependencyRef = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("2386");
            gradingPointItem.AddDependency(gradingPointDependencyRef);
            gradingPointItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPointItem.Key = Key16.Parse("2385");
            TableExtensionsForTemplates.AddOrSet(tableGradingPoint, gradingPointItem);
            // 2384 carries two dependencies: the mirror link to 2383 and a position link to helper
            // point 65483. Row 65483 lists 2384 back as one of its own position links, so the two
            // rows refer to each other.
            gradingPointItem = tableGradingPoint.CreateItem();
            gradingPointItem.FabricPieceKey = Key16.Parse("52");
            gradingPointDependencyRef = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("2383");
            gradingPointItem.AddDependency(gradingPointDependencyRef);
            gradingPointItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPointDependencyRef = gradingPointItem.CreateDependency(GradingPointDependendyKind.Position);
            gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPointDependencyRef.KindPositionGradingPoint = Key16.Parse("65483");
            gradingPointItem.AddDependency(gradingPointDependencyRef);
            gradingPointItem.Key = Key16.Parse("2384");
            TableExtensionsForTemplates.AddOrSet(tableGradingPoint, gradingPointItem);
            // Helper point 65483 on piece 52 with OriginKind.Mirrored and the second control Guid.
            // Its link to 2301 sets no Orientation and keeps the default; its link to 2384 uses
            // OnVerticalAxis.
            gradingPointItem = tableGradingPoint.CreateItem();
            gradingPointItem.FabricPieceKey = Key16.Parse("52");
            gradingPointItem.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
            gradingPointItem.OriginKind = OriginKind.Mirrored;
            gradingPointDependencyRef = gradingPointItem.CreateDependency(GradingPointDependendyKind.Position);
            gradingPointDependencyRef.KindPositionGradingPoint = Key16.Parse("2301");
            gradingPointItem.AddDependency(gradingPointDependencyRef);
            gradingPointDependencyRef = gradingPointItem.CreateDependency(GradingPointDependendyKind.Position);
            gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPointDependencyRef.KindPositionGradingPoint = Key16.Parse("2384");
            gradingPointItem.AddDependency(gradingPointDependencyRef);
            gradingPointItem.Key = Key16.Parse("65483");
            TableExtensionsForTemplates.AddOrSet(tableGradingPoint, gradingPointItem);
            gradingPointItem = tableGradingPoint.CreateItem();
            gradingPointItem.FabricPieceKey = Key16.Parse("52");
            gradingPointDependencyRef = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("2385");
            gradingPointItem.AddDependency(gradingPointDependencyRef);
            gradingPointItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPointItem.Key = Key16.Parse("2386");
            TableExtensionsForTemplates.AddOrSet(tableGradingPoint, gradingPointItem);
            gradingPointItem = tableGradingPoint.CreateItem();
            gradingPointItem.FabricPieceKey = Key16.Parse("52");
            gradingPointDependencyRef = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("2382");
            gradingPointItem.AddDependency(gradingPointDependencyRef);
            gradingPointItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPointItem.Key = Key16.Parse("2381");
            TableExtensionsForTemplates.AddOrSet(tableGradingPoint, gradingPointItem);
            // 2382 adds a position link to 2302 after its mirror link; 2302 below names 2382 back
            // the same way.
            gradingPointItem = tableGradingPoint.CreateItem();
            gradingPointItem.FabricPieceKey = Key16.Parse("52");
            gradingPointDependencyRef = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("2381");
            gradingPointItem.AddDependency(gradingPointDependencyRef);
            gradingPointItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPointDependencyRef = gradingPointItem.CreateDependency(GradingPointDependendyKind.Position);
            gradingPointDependencyRef.KindPositionGradingPoint = Key16.Parse("2302");
            gradingPointItem.AddDependency(gradingPointDependencyRef);
            gradingPointItem.Key = Key16.Parse("2382");
            TableExtensionsForTemplates.AddOrSet(tableGradingPoint, gradingPointItem);
            // 2302 mirrors 2301 and takes its position from 2382, and uses the second control Guid
            // like 65483. Point 2301 is only named here and in 65483; no row for it is created in
            // this method.
            gradingPointItem = tableGradingPoint.CreateItem();
            gradingPointItem.FabricPieceKey = Key16.Parse("52");
            gradingPointDependencyRef = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("2301");
            gradingPointItem.AddDependency(gradingPointDependencyRef);
            gradingPointItem.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
            gradingPointDependencyRef = gradingPointItem.CreateDependency(GradingPointDependendyKind.Position);
            gradingPointDependencyRef.KindPositionGradingPoint = Key16.Parse("2382");
            gradingPointItem.AddDependency(gradingPointDependencyRef);
            gradingPointItem.Key = Key16.Parse("2302");
            TableExtensionsForTemplates.AddOrSet(tableGradingPoint, gradingPointItem);
            gradingPointItem = tableGradingPoint.CreateItem();
            gradingPointItem.FabricPieceKey = Key16.Parse("52");
            gradingPointDependencyRef = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("2390");
            gradingPointItem.AddDependency(gradingPointDependencyRef);
            gradingPointItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPointItem.Key = Key16.Parse("2389");
            TableExtensionsForTemplates.AddOrSet(tableGradingPoint, gradingPointItem);
            gradingPointItem = tableGradingPoint.CreateItem();
            gradingPointItem.FabricPieceKey = Key16.Parse("52");
            gradingPointDependencyRef = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("2389");
            gradingPointItem.AddDependency(gradingPointDependencyRef);
            gradingPointItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPointItem.Key = Key16.Parse("2390");
            TableExtensionsForTemplates.AddOrSet(tableGradingPoint, gradingPointItem);
            // Helper point 65470 for piece 65: mirrored origin, positioned from 15301, and 15301
            // lists 65470 back. Shape mark 1 of piece 65 is anchored on this key.
            gradingPointItem = tableGradingPoint.CreateItem();
            gradingPointItem.FabricPieceKey = Key16.Parse("65");
            gradingPointItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPointItem.OriginKind = OriginKind.Mirrored;
            gradingPointDependencyRef = gradingPointItem.CreateDependency(GradingPointDependendyKind.Position);
            gradingPointDependencyRef.KindPositionGradingPoint = Key16.Parse("15301");
            gradingPointItem.AddDependency(gradingPointDependencyRef);
            gradingPointItem.Key = Key16.Parse("65470");
            TableExtensionsForTemplates.AddOrSet(tableGradingPoint, gradingPointItem);
            gradingPointItem = tableGradingPoint.CreateItem();
            gradingPointItem.FabricPieceKey = Key16.Parse("65");
            gradingPointDependencyRef = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("15302");
            gradingPointItem.AddDependency(gradingPointDependencyRef);
            gradingPointItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPointDependencyRef = gradingPointItem.CreateDependency(GradingPointDependendyKind.Position);
            gradingPointDependencyRef.KindPositionGradingPoint = Key16.Parse("65470");
            gradingPointItem.AddDependency(gradingPointDependencyRef);
            gradingPointItem.Key = Key16.Parse("15301");
            TableExtensionsForTemplates.AddOrSet(tableGradingPoint, gradingPointItem);
            gradingPointItem = tableGradingPoint.CreateItem();
            gradingPointItem.FabricPieceKey = Key16.Parse("65");
            gradingPointDependencyRef = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("15304");
            gradingPointItem.AddDependency(gradingPointDependencyRef);
            gradingPointItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPointItem.Key = Key16.Parse("15303");
            TableExtensionsForTemplates.AddOrSet(tableGradingPoint, gradingPointItem);
            gradingPointItem = tableGradingPoint.CreateItem();
            gradingPointItem.FabricPieceKey = Key16.Parse("65");
            gradingPointDependencyRef = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("15301");
            gradingPointItem.AddDependency(gradingPointDependencyRef);
            gradingPointItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPointItem.Key = Key16.Parse("15302");
            TableExtensionsForTemplates.AddOrSet(tableGradingPoint, gradingPointItem);
            gradingPointItem = tableGradingPoint.CreateItem();
            gradingPointItem.FabricPieceKey = Key16.Parse("65");
            gradingPointDependencyRef = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("15303");
            gradingPointItem.AddDependency(gradingPointDependencyRef);
            gradingPointItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPointItem.Key = Key16.Parse("15304");
            TableExtensionsForTemplates.AddOrSet(tableGradingPoint, gradingPointItem);
            gradingPointItem = tableGradingPoint.CreateItem();
            gradingPointItem.FabricPieceKey = Key16.Parse("65");
            gradingPointDependencyRef = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("15306");
            gradingPointItem.AddDependency(gradingPointDependencyRef);
            gradingPointItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPointItem.Key = Key16.Parse("15305");
            TableExtensionsForTemplates.AddOrSet(tableGradingPoint, gradingPointItem);
            gradingPointItem = tableGradingPoint.CreateItem();
            gradingPointItem.FabricPieceKey = Key16.Parse("65");
            gradingPointDependencyRef = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("15305");
            gradingPointItem.AddDependency(gradingPointDependencyRef);
            gradingPointItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPointItem.Key = Key16.Parse("15306");
            TableExtensionsForTemplates.AddOrSet(tableGradingPoint, gradingPointItem);
            gradingPointItem = tableGradingPoint.CreateItem();
            gradingPointItem.FabricPieceKey = Key16.Parse("65");
            gradingPointItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPointItem.Key = Key16.Parse("15307");
            TableExtensionsForTemplates.AddOrSet(tableGradingPoint, gradingPointItem);
            gradingPointItem = tableGradingPoint.CreateItem();
            gradingPointItem.FabricPieceKey = Key16.Parse("65");
            gradingPointItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPointItem.Key = Key16.Parse("15308");
            TableExtensionsForTemplates.AddOrSet(tableGradingPoint, gradingPointItem);
            gradingPointItem = tableGradingPoint.CreateItem();
            gradingPointItem.FabricPieceKey = Key16.Parse("65");
            gradingPointItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPointItem.Key = Key16.Parse("15310");
            TableExtensionsForTemplates.AddOrSet(tableGradingPoint, gradingPointItem);
            // Helper point 65468 for piece 67, built like 65470: mirrored origin, positioned from
            // 17301, and 17301 lists 65468 back. Shape mark 1 of piece 67 is anchored on it.
            gradingPointItem = tableGradingPoint.CreateItem();
            gradingPointItem.FabricPieceKey = Key16.Parse("67");
            gradingPointItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPointItem.OriginKind = OriginKind.Mirrored;
            gradingPointDependencyRef = gradingPointItem.CreateDependency(GradingPointDependendyKind.Position);
            gradingPointDependencyRef.KindPositionGradingPoint = Key16.Parse("17301");
            gradingPointItem.AddDependency(gradingPointDependencyRef);
            gradingPointItem.Key = Key16.Parse("65468");
            TableExtensionsForTemplates.AddOrSet(tableGradingPoint, gradingPointItem);
            gradingPointItem = tableGradingPoint.CreateItem();
            gradingPointItem.FabricPieceKey = Key16.Parse("67");
            gradingPointDependencyRef = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("17302");
            gradingPointItem.AddDependency(gradingPointDependencyRef);
            gradingPointItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPointDependencyRef = gradingPointItem.CreateDependency(GradingPointDependendyKind.Position);
            gradingPointDependencyRef.KindPositionGradingPoint = Key16.Parse("65468");
            gradingPointItem.AddDependency(gradingPointDependencyRef);
            gradingPointItem.Key = Key16.Parse("17301");
            TableExtensionsForTemplates.AddOrSet(tableGradingPoint, gradingPointItem);
            // 17303 is also fabric piece 67's VerticalReferenceGradingPointKey.
            gradingPointItem = tableGradingPoint.CreateItem();
            gradingPointItem.FabricPieceKey = Key16.Parse("67");
            gradingPointDependencyRef = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("17304");
            gradingPointItem.AddDependency(gradingPointDependencyRef);
            gradingPointItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPointItem.Key = Key16.Parse("17303");
            TableExtensionsForTemplates.AddOrSet(tableGradingPoint, gradingPointItem);
            gradingPointItem = tableGradingPoint.CreateItem();
            gradingPointItem.FabricPieceKey = Key16.Parse("67");
            gradingPointDependencyRef = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("17301");
            gradingPointItem.AddDependency(gradingPointDependencyRef);
            gradingPointItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPointItem.Key = Key16.Parse("17302");
            TableExtensionsForTemplates.AddOrSet(tableGradingPoint, gradingPointItem);
            gradingPointItem = tableGradingPoint.CreateItem();
            gradingPointItem.FabricPieceKey = Key16.Parse("67");
            gradingPointDependencyRef = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("17303");
            gradingPointItem.AddDependency(gradingPointDependencyRef);
            gradingPointItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPointItem.Key = Key16.Parse("17304");
            TableExtensionsForTemplates.AddOrSet(tableGradingPoint, gradingPointItem);
            gradingPointItem = tableGradingPoint.CreateItem();
            gradingPointItem.FabricPieceKey = Key16.Parse("67");
            gradingPointDependencyRef = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("17306");
            gradingPointItem.AddDependency(gradingPointDependencyRef);
            gradingPointItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPointItem.Key = Key16.Parse("17305");
            TableExtensionsForTemplates.AddOrSet(tableGradingPoint, gradingPointItem);
            gradingPointItem = tableGradingPoint.CreateItem();
            gradingPointItem.FabricPieceKey = Key16.Parse("67");
            gradingPointDependencyRef = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("17305");
            gradingPointItem.AddDependency(gradingPointDependencyRef);
            gradingPointItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPointItem.Key = Key16.Parse("17306");
            TableExtensionsForTemplates.AddOrSet(tableGradingPoint, gradingPointItem);
            // Unlike 15307 and 15308 on piece 65, the piece 67 points 17307 and 17308 are declared
            // as mirrors of each other.
            gradingPointItem = tableGradingPoint.CreateItem();
            gradingPointItem.FabricPieceKey = Key16.Parse("67");
            gradingPointDependencyRef = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("17308");
            gradingPointItem.AddDependency(gradingPointDependencyRef);
            gradingPointItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPointItem.Key = Key16.Parse("17307");
            TableExtensionsForTemplates.AddOrSet(tableGradingPoint, gradingPointItem);
            gradingPointItem = tableGradingPoint.CreateItem();
            gradingPointItem.FabricPieceKey = Key16.Parse("67");
            gradingPointDependencyRef = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("17307");
            gradingPointItem.AddDependency(gradingPointDependencyRef);
            gradingPointItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            gradingPointItem.Key = Key16.Parse("17308");
            TableExtensionsForTemplates.AddOrSet(tableGradingPoint, gradingPointItem);

            // Fabric-piece rows for the two new pieces. Their keys 65 and 67 are what the grading
            // points, dimensioning rows and new single shapes name as FabricPieceKey.
            ITableRefFabricPiece tableFabricPiece = shapeData.Grading.TableFabricPiece;
            ITableItemRefFabricPiece fabricItem = tableFabricPiece.CreateItem();
            // Piece 65 is a Pocket placed centered on the body; piece 67 below sets no
            // PositionAtBody and keeps the default.
            fabricItem.ShapeKind = SingleShapeKind.Pocket;
            fabricItem.PositionAtBody = SingleShapePositionAtBody.Centered;
            fabricItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            fabricItem.VerticalReferenceGradingPointKey = Key16.Parse("15303");
            // Both pieces use linking-row stitch length key 4200 with LinkingRowPosition.Both.
            fabricItem.LinkingRowStitchLengthKey = Key16.Parse("4200");
            fabricItem.LinkingRowPosition = LinkingRowPositionKind.Both;
            // Both pieces share the same two protection-row elements and the same fill element.
            fabricItem.ProtectionRowsRef.WithCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("89daf70e-31a5-471b-acd0-0c801bcc22b1");
            fabricItem.ProtectionRowsRef.WithoutCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("bc9b7399-2988-4d39-b70c-bdb283586409");
            fabricItem.FillKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("2d8cf4ba-6604-4f39-aeac-216c032b581c");
            fabricItem.Key = Key16.Parse("65");
            fabricItem.Name = "gid:{933953e6-e20e-4230-9eb8-803adc0381a0}";
            TableExtensionsForTemplates.AddOrSet(tableFabricPiece, fabricItem);
            fabricItem = tableFabricPiece.CreateItem();
            fabricItem.ShapeKind = SingleShapeKind.PocketFlap;
            fabricItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            fabricItem.VerticalReferenceGradingPointKey = Key16.Parse("17303");
            // Only piece 67 sets a count of pieces to knit, 2; piece 65 keeps the item default.
            fabricItem.CountOfPiecesToKnit = 2;
            fabricItem.LinkingRowStitchLengthKey = Key16.Parse("4200");
            fabricItem.LinkingRowPosition = LinkingRowPositionKind.Both;
            fabricItem.ProtectionRowsRef.WithCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("89daf70e-31a5-471b-acd0-0c801bcc22b1");
            fabricItem.ProtectionRowsRef.WithoutCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("bc9b7399-2988-4d39-b70c-bdb283586409");
            fabricItem.FillKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("2d8cf4ba-6604-4f39-aeac-216c032b581c");
            fabricItem.Key = Key16.Parse("67");
            fabricItem.Name = "gid:{a02681f2-7730-44b7-a90d-eacadef83e1b}";
            TableExtensionsForTemplates.AddOrSet(tableFabricPiece, fabricItem);

            // Reads the MeasurementSequence entry and, when none exists, starts a new item with an
            // empty list. A stored Value must be a List<Key16>: the as-cast yields null for any
            // other type, and AddRange would then throw.
            CustomMetaDataItem customMetaDataItem = shapeData.MetaData.GetCustomMetaData("MeasurementSequence");
            if (customMetaDataItem == null)
            {
                customMetaDataItem = new CustomMetaDataItem
                {
                    Value = new List<Key16>()
                };
            }
            List<Key16> sequence = customMetaDataItem.Value as List<Key16>;
            // Appends formula keys 18200, 18300 and 18900 after whatever the list already holds;
            // 16500 is not appended. AddRange keeps duplicates, so a repeated call lists the three
            // keys twice.
            sequence.AddRange(new Key16[3]
            {
                new Key16(18200),
                new Key16(18300),
                new Key16(18900)
            });
            // Writes the entry back under the same name. This step is what stores a freshly
            // created item; for an existing one it stores a new item wrapping the same list.
            shapeData.MetaData.SetCustomMetaData("MeasurementSequence", new CustomMetaDataItem
            {
                Value = sequence
            });

            // Looks the size up by the same Guid as at the top. When none matches, a size named
            // "M" is created, marked as base and given that Guid, so the size-specific entries
            // above match it either way.
            IShapeSizeData size = shapeData.ShapeSizes.FirstOrDefault((IShapeSizeData shapeSize) => shapeSize.Id == Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));
            if (size == null)
            {
                size = shapeData.CreateShapeSize("M");
                // IsBase is set only in the creation branch; an existing size keeps whatever base
                // flag it already has.
                size.IsBase = true;
                size.Id = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            }
            {
                // The size must already hold a single shape for fabric piece 51. FirstOrDefault
                // returns null when there is none, and the next line would then throw.
                ISingleShapeData singleShape = size.SingleShapes.FirstOrDefault((ISingleShapeData siSh) => siSh.FabricPieceKey.Key == 51);
                IShapeElementData shapeElementData = singleShape.BaseShapeElement;
                // Anchor for the inserts: the first existing line key divisible by 200, e.g.,
                // 30200 (remainder 0) but not 30100 (remainder 100). Keys divisible by 200 belong
                // to RightHalf lines and the others to default-location lines, so the new
                // default-location keys go before the first RightHalf key. With no match,
                // FirstOrDefault yields default(Key16).
                Key16 insertBeforeKey = shapeElementData.ShapeLineKeys.FirstOrDefault((Key16 k) => k.Key % 200 == 0);
                // Three default-location keys go in before the same anchor, in the call order
                // 38900, 38300, 38100.
                shapeElementData.InsertShapeLineKey(new Key16(38900), insertBeforeKey);
                shapeElementData.InsertShapeLineKey(new Key16(38300), insertBeforeKey);
                shapeElementData.InsertShapeLineKey(new Key16(38100), insertBeforeKey);
                // The RightHalf partners, whose keys are all divisible by 200, are appended at the
                // end of the key list instead, in the order 39000, 38400, 38200.
                shapeElementData.AddShapeLineKey(new Key16(39000));
                shapeElementData.AddShapeLineKey(new Key16(38400));
                shapeElementData.AddShapeLineKey(new Key16(38200));
                {
                    // Shape-line rows for piece 51. In each line, the two digits before "00" in
                    // the key match the last two digits of its grading point: 38900 uses 1389,
                    // 39000 uses 1390, and so on. Lines come in pairs, and the second of each pair
                    // is set to LineLocation.RightHalf.
                    ITableRefShapeLine tableShapeLine = singleShape.TableShapeLine;
                    // item is reused for all six lines, so each must reach AddOrSet before the
                    // next CreateItem call.
                    ITableItemRefShapeLine item = tableShapeLine.CreateItem();
                    // 38900: an angular line stepped 10 stitches in X, -3 stitches / -1 cm wide,
                    // with no line function; 39000 below is its RightHalf copy on 1390.
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    item.LineSteppingXInStitches = 10;
                    item.LineSteppingYInStitches = 0;
                    item.LineSizeXInStitches = -3;
                    item.LineSizeYInStitches = 0;
                    item.LineSizeXInCm = -1.0;
                    item.LineSizeYInCm = 0.0;
                    item.SteppingFactorHandKnitting = 0;
                    item.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                    item.GradingPointKey = Key16.Parse("1389");
                    item.Key = Key16.Parse("38900");
                    item.ItemColor = new DataColor("#ffc04000");
                    TableExtensionsForTemplates.AddOrSet(tableShapeLine, item);
                    item = tableShapeLine.CreateItem();
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    item.LineLocationForMainLine = LineLocation.RightHalf;
                    item.LineSteppingXInStitches = 10;
                    item.LineSteppingYInStitches = 0;
                    item.LineSizeXInStitches = -3;
                    item.LineSizeYInStitches = 0;
                    item.LineSizeXInCm = -1.0;
                    item.LineSizeYInCm = 0.0;
                    item.SteppingFactorHandKnitting = 0;
                    item.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                    item.GradingPointKey = Key16.Parse("1390");
                    item.Key = Key16.Parse("39000");
                    item.ItemColor = new DataColor("#ff8c632b");
                    TableExtensionsForTemplates.AddOrSet(tableShapeLine, item);
                    item = tableShapeLine.CreateItem();
                    // 38300: narrowing J-curve with a dynamic line function, -10 by -10 stitches
                    // and -2.5 by -2.0 cm. SteppingFactor is set only on the J-curve rows.
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
                    item.LineSteppingXInStitches = 0;
                    item.LineSteppingYInStitches = 0;
                    item.SteppingFactor = 0;
                    item.LineSizeXInStitches = -10;
                    item.LineSizeYInStitches = -10;
                    item.LineSizeXInCm = -2.5;
                    item.LineSizeYInCm = -2.0;
                    item.SteppingFactorHandKnitting = 0;
                    item.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                    item.IsDynamicLineFunction = true;
                    item.GradingPointKey = Key16.Parse("1383");
                    // Curve parameters 2, 2 and 2 for step width, minimum step height and minimum
                    // end step height; piece 52's 38500/38600 use 4 for the last one.
                    item.CurveParameterForMainLine.StepWidthNarrowing = 2;
                    item.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
                    item.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
                    item.Key = Key16.Parse("38300");
                    item.ItemColor = new DataColor("#ff80c0c0");
                    TableExtensionsForTemplates.AddOrSet(tableShapeLine, item);
                    item = tableShapeLine.CreateItem();
                    // 38400 is the RightHalf copy of 38300 on point 1384, with identical sizes and
                    // curve parameters.
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
                    item.LineLocationForMainLine = LineLocation.RightHalf;
                    item.LineSteppingXInStitches = 0;
                    item.LineSteppingYInStitches = 0;
                    item.SteppingFactor = 0;
                    item.LineSizeXInStitches = -10;
                    item.LineSizeYInStitches = -10;
                    item.LineSizeXInCm = -2.5;
                    item.LineSizeYInCm = -2.0;
                    item.SteppingFactorHandKnitting = 0;
                    item.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                    item.IsDynamicLineFunction = true;
                    item.GradingPointKey = Key16.Parse("1384");
                    item.CurveParameterForMainLine.StepWidthNarrowing = 2;
                    item.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
                    item.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
                    item.Key = Key16.Parse("38400");
                    item.ItemColor = new DataColor("#ffff40c0");
                    TableExtensionsForTemplates.AddOrSet(tableShapeLine, item);
                    item = tableShapeLine.CreateItem();
                    // 38100: a bind-off line stepped 38 stitches in Y, -5 stitches / -2 cm wide.
                    // The bind-off element here differs from the one piece 52's bind-off lines
                    // use.
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    item.LineSteppingXInStitches = 0;
                    item.LineSteppingYInStitches = 38;
                    item.LineSizeXInStitches = -5;
                    item.LineSizeYInStitches = 0;
                    item.LineSizeXInCm = -2.0;
                    item.LineSizeYInCm = 0.0;
                    item.SteppingFactorHandKnitting = 0;
                    item.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
                    item.IsDynamicLineFunction = true;
                    item.BindOffKnittingElement = UnionKeKeyOrId.Parse("ae9bad31-0736-454a-b00b-976460f0585b");
                    item.GradingPointKey = Key16.Parse("1381");
                    item.Key = Key16.Parse("38100");
                    item.ItemColor = new DataColor("#ffc04000");
                    TableExtensionsForTemplates.AddOrSet(tableShapeLine, item);
                    item = tableShapeLine.CreateItem();
                    // 38200 is the RightHalf copy of 38100 on point 1382, with the same bind-off
                    // element.
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    item.LineLocationForMainLine = LineLocation.RightHalf;
                    item.LineSteppingXInStitches = 0;
                    item.LineSteppingYInStitches = 38;
                    item.LineSizeXInStitches = -5;
                    item.LineSizeYInStitches = 0;
                    item.LineSizeXInCm = -2.0;
                    item.LineSizeYInCm = 0.0;
                    item.SteppingFactorHandKnitting = 0;
                    item.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
                    item.IsDynamicLineFunction = true;
                    item.BindOffKnittingElement = UnionKeKeyOrId.Parse("ae9bad31-0736-454a-b00b-976460f0585b");
                    item.GradingPointKey = Key16.Parse("1382");
                    item.Key = Key16.Parse("38200");
                    item.ItemColor = new DataColor("#ff8c632b");
                    TableExtensionsForTemplates.AddOrSet(tableShapeLine, item);
                }
            }
            {
                // The size must also hold a single shape for fabric piece 52; the same null
                // precondition as for piece 51 applies.
                ISingleShapeData singleShape = size.SingleShapes.FirstOrDefault((ISingleShapeData siSh) => siSh.FabricPieceKey.Key == 52);
                IShapeElementData shapeElementData = singleShape.BaseShapeElement;
                // Same anchor rule as for piece 51: the first key divisible by 200 in this piece's
                // own key list.
                Key16 insertBeforeKey = shapeElementData.ShapeLineKeys.FirstOrDefault((Key16 k) => k.Key % 200 == 0);
                // Four default-location keys go in before the anchor: 38900, 38500, 38300, 38100.
                // Piece 52 gets the extra pair 38500/38600 that piece 51 does not have.
                shapeElementData.InsertShapeLineKey(new Key16(38900), insertBeforeKey);
                shapeElementData.InsertShapeLineKey(new Key16(38500), insertBeforeKey);
                shapeElementData.InsertShapeLineKey(new Key16(38300), insertBeforeKey);
                shapeElementData.InsertShapeLineKey(new Key16(38100), insertBeforeKey);
                // The four RightHalf partners are appended in the order 39000, 38600, 38400,
                // 38200.
                shapeElementData.AddShapeLineKey(new Key16(39000));
                shapeElementData.AddShapeLineKey(new Key16(38600));
                shapeElementData.AddShapeLineKey(new Key16(38400));
                shapeElementData.AddShapeLineKey(new Key16(38200));
                {
                    // Shape-line rows for piece 52, using the 23xx points. A key does not carry
                    // the same kind of line across pieces: 38300 is a narrowing on piece 51 but a
                    // bind-off here, and the narrowing moves to 38500/38600.
                    ITableRefShapeLine tableShapeLine = singleShape.TableShapeLine;
                    ITableItemRefShapeLine item = tableShapeLine.CreateItem();
                    // 38900/39000 match piece 51's pair exactly except for their points 2389 and
                    // 2390.
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    item.LineSteppingXInStitches = 10;
                    item.LineSteppingYInStitches = 0;
                    item.LineSizeXInStitches = -3;
                    item.LineSizeYInStitches = 0;
                    item.LineSizeXInCm = -1.0;
                    item.LineSizeYInCm = 0.0;
                    item.SteppingFactorHandKnitting = 0;
                    item.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                    item.GradingPointKey = Key16.Parse("2389");
                    item.Key = Key16.Parse("38900");
                    item.ItemColor = new DataColor("#ffc04000");
                    TableExtensionsForTemplates.AddOrSet(tableShapeLine, item);
                    item = tableShapeLine.CreateItem();
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    item.LineLocationForMainLine = LineLocation.RightHalf;
                    item.LineSteppingXInStitches = 10;
                    item.LineSteppingYInStitches = 0;
                    item.LineSizeXInStitches = -3;
                    item.LineSizeYInStitches = 0;
                    item.LineSizeXInCm = -1.0;
                    item.LineSizeYInCm = 0.0;
                    item.SteppingFactorHandKnitting = 0;
                    item.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                    item.GradingPointKey = Key16.Parse("2390");
                    item.Key = Key16.Parse("39000");
                    item.ItemColor = new DataColor("#ff8c632b");
                    TableExtensionsForTemplates.AddOrSet(tableShapeLine, item);
                    item = tableShapeLine.CreateItem();
                    // 38500: narrowing J-curve on 2385 with the same sizes as piece 51's
                    // narrowing, but MinStepHeightAtEnd 4 instead of 2.
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
                    item.LineSteppingXInStitches = 0;
                    item.LineSteppingYInStitches = 0;
                    item.SteppingFactor = 0;
                    item.LineSizeXInStitches = -10;
                    item.LineSizeYInStitches = -10;
                    item.LineSizeXInCm = -2.5;
                    item.LineSizeYInCm = -2.0;
                    item.SteppingFactorHandKnitting = 0;
                    item.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                    item.IsDynamicLineFunction = true;
                    item.GradingPointKey = Key16.Parse("2385");
                    item.CurveParameterForMainLine.StepWidthNarrowing = 2;
                    item.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
                    item.CurveParameterForMainLine.MinStepHeightAtEnd = 4;
                    item.Key = Key16.Parse("38500");
                    item.ItemColor = new DataColor("#ff80c0c0");
                    TableExtensionsForTemplates.AddOrSet(tableShapeLine, item);
                    item = tableShapeLine.CreateItem();
                    // 38600 is the RightHalf copy of 38500 on point 2386.
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
                    item.LineLocationForMainLine = LineLocation.RightHalf;
                    item.LineSteppingXInStitches = 0;
                    item.LineSteppingYInStitches = 0;
                    item.SteppingFactor = 0;
                    item.LineSizeXInStitches = -10;
                    item.LineSizeYInStitches = -10;
                    item.LineSizeXInCm = -2.5;
                    item.LineSizeYInCm = -2.0;
                    item.SteppingFactorHandKnitting = 0;
                    item.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                    item.IsDynamicLineFunction = true;
                    item.GradingPointKey = Key16.Parse("2386");
                    item.CurveParameterForMainLine.StepWidthNarrowing = 2;
                    item.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
                    item.CurveParameterForMainLine.MinStepHeightAtEnd = 4;
                    item.Key = Key16.Parse("38600");
                    item.ItemColor = new DataColor("#ffff40c0");
                    TableExtensionsForTemplates.AddOrSet(tableShapeLine, item);
                    item = tableShapeLine.CreateItem();
                    // 38300: bind-off on 2383, stepped 38 stitches in Y, -5 stitches / -2 cm wide,
                    // with piece 52's own bind-off element.
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    item.LineSteppingXInStitches = 0;
                    item.LineSteppingYInStitches = 38;
                    item.LineSizeXInStitches = -5;
                    item.LineSizeYInStitches = 0;
                    item.LineSizeXInCm = -2.0;
                    item.LineSizeYInCm = 0.0;
                    item.SteppingFactorHandKnitting = 0;
                    item.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
                    item.IsDynamicLineFunction = true;
                    item.BindOffKnittingElement = UnionKeKeyOrId.Parse("a25a32c6-7a75-421e-9728-eeb5aa642bc3");
                    item.GradingPointKey = Key16.Parse("2383");
                    item.Key = Key16.Parse("38300");
                    item.ItemColor = new DataColor("#ffc04000");
                    TableExtensionsForTemplates.AddOrSet(tableShapeLine, item);
                    item = tableShapeLine.CreateItem();
                    // 38400 is the RightHalf copy of 38300 on point 2384, the point that is also
                    // position-linked to helper 65483.
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    item.LineLocationForMainLine = LineLocation.RightHalf;
                    item.LineSteppingXInStitches = 0;
                    item.LineSteppingYInStitches = 38;
                    item.LineSizeXInStitches = -5;
                    item.LineSizeYInStitches = 0;
                    item.LineSizeXInCm = -2.0;
                    item.LineSizeYInCm = 0.0;
                    item.SteppingFactorHandKnitting = 0;
                    item.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
                    item.IsDynamicLineFunction = true;
                    item.BindOffKnittingElement = UnionKeKeyOrId.Parse("a25a32c6-7a75-421e-9728-eeb5aa642bc3");
                    item.GradingPointKey = Key16.Parse("2384");
                    item.Key = Key16.Parse("38400");
                    item.ItemColor = new DataColor("#ff8c632b");
                    TableExtensionsForTemplates.AddOrSet(tableShapeLine, item);
                    item = tableShapeLine.CreateItem();
                    // 38100 on piece 52 sets no ShapeLineFunctionType and no bind-off element,
                    // unlike 38100 on piece 51, and runs in Y: -36 stitches / -12 cm, 3 stitches
                    // per cm.
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    item.LineSteppingXInStitches = 0;
                    item.LineSteppingYInStitches = 38;
                    item.LineSizeXInStitches = 0;
                    item.LineSizeYInStitches = -36;
                    item.LineSizeXInCm = 0.0;
                    item.LineSizeYInCm = -12.0;
                    item.SteppingFactorHandKnitting = 0;
                    item.IsDynamicLineFunction = true;
                    item.GradingPointKey = Key16.Parse("2381");
                    item.Key = Key16.Parse("38100");
                    item.ItemColor = new DataColor("#ffc04000");
                    TableExtensionsForTemplates.AddOrSet(tableShapeLine, item);
                    item = tableShapeLine.CreateItem();
                    // 38200 is the RightHalf copy of 38100 on point 2382, with the same vertical
                    // size.
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    item.LineLocationForMainLine = LineLocation.RightHalf;
                    item.LineSteppingXInStitches = 0;
                    item.LineSteppingYInStitches = 38;
                    item.LineSizeXInStitches = 0;
                    item.LineSizeYInStitches = -36;
                    item.LineSizeXInCm = 0.0;
                    item.LineSizeYInCm = -12.0;
                    item.SteppingFactorHandKnitting = 0;
                    item.IsDynamicLineFunction = true;
                    item.GradingPointKey = Key16.Parse("2382");
                    item.Key = Key16.Parse("38200");
                    item.ItemColor = new DataColor("#ff8c632b");
                    TableExtensionsForTemplates.AddOrSet(tableShapeLine, item);
                }
            }

            // New single shape for piece 65 in the found size. CreateBaseShapeElement must run
            // before BaseShapeElement is read below. SetDimension receives 150 and 190; piece 67
            // uses the same values.
            ISingleShapeData singleShapeData = shapeData.CreateNewSingleShape(size);
            singleShapeData.CreateBaseShapeElement();
            singleShapeData.SetDimension(150, 190);
            // The new shape is marked as a grading-input shape, like the second new shape below.
            singleShapeData.ShapeInputType = ShapeInputType.Grading;
            // Key 65 ties this shape to fabric-piece row 65 and to every grading point and
            // dimensioning row carrying FabricPieceKey 65.
            singleShapeData.FabricPieceKey = Key16.Parse("65");
            {
                IShapeElementData shapeElementData = singleShapeData.BaseShapeElement;
                // The base element is mirrored horizontally; the line rows below are still given
                // in left and RightHalf pairs.
                shapeElementData.GeometryMirrorType = MirrorKind.Horizontal;
                shapeElementData.AddShapeLineKey(new Key16(30100));
                shapeElementData.AddShapeLineKey(new Key16(30300));
                shapeElementData.AddShapeLineKey(new Key16(30500));
                shapeElementData.AddShapeLineKey(new Key16(30700));
                shapeElementData.AddShapeLineKey(new Key16(30200));
                shapeElementData.AddShapeLineKey(new Key16(30400));
                shapeElementData.AddShapeLineKey(new Key16(30600));
                shapeElementData.AddShapeLineKey(new Key16(30800));
                shapeElementData.AddShapeLineKey(new Key16(31000));
                {
                    // Rows for piece 65. Line key 30n00 uses grading point 1530n, and 31000 uses
                    // 15310. In every line of this piece the cm size is the stitch size divided by
                    // 3, e.g., 60 stitches ↔ 20 cm and -72 ↔ -24 cm, so a size change must update
                    // both values.
                    ITableRefShapeLine tableShapeLine = singleShapeData.TableShapeLine;
                    // item is reused for all nine lines of this piece and must reach AddOrSet each
                    // time before CreateItem replaces it.
                    ITableItemRefShapeLine item = tableShapeLine.CreateItem();
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    // 30100: stepped 72 stitches in X, 60 stitches / 20 cm wide, dynamic line
                    // function, no explicit function type.
                    item.LineSteppingXInStitches = 72;
                    item.LineSteppingYInStitches = 0;
                    item.LineSizeXInStitches = 60;
                    item.LineSizeYInStitches = 0;
                    item.LineSizeXInCm = 20.0;
                    item.LineSizeYInCm = 0.0;
                    item.SteppingFactorHandKnitting = 0;
                    item.IsDynamicLineFunction = true;
                    item.GradingPointKey = Key16.Parse("15301");
                    item.Key = Key16.Parse("30100");
                    // Every line of the new pieces sets its fade-out and stitch-length border
                    // fields explicitly instead of relying on item defaults.
                    item.FadeOut.Width = 0;
                    item.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                    item.StitchLengthBorderWidthFront = 0;
                    item.StitchLengthBorderWidthRear = 0;
                    item.StitchLengthBorderKeyFront = Key16.Empty;
                    item.StitchLengthBorderKeyRear = Key16.Empty;
                    TableExtensionsForTemplates.AddOrSet(tableShapeLine, item);
                    item = tableShapeLine.CreateItem();
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    item.LineSteppingXInStitches = 0;
                    // 30300 is stepped 15 stitches in Y and is 6 stitches / 2 cm tall.
                    item.LineSteppingYInStitches = 15;
                    item.LineSizeXInStitches = 0;
                    item.LineSizeYInStitches = 6;
                    item.LineSizeXInCm = 0.0;
                    item.LineSizeYInCm = 2.0;
                    item.SteppingFactorHandKnitting = 0;
                    item.IsDynamicLineFunction = true;
                    item.GradingPointKey = Key16.Parse("15303");
                    item.IsStartForMainLine = true;
                    item.Key = Key16.Parse("30300");
                    item.FadeOut.Width = 0;
                    item.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                    item.StitchLengthBorderWidthFront = 0;
                    item.StitchLengthBorderWidthRear = 0;
                    item.StitchLengthBorderKeyFront = Key16.Empty;
                    item.StitchLengthBorderKeyRear = Key16.Empty;
                    TableExtensionsForTemplates.AddOrSet(tableShapeLine, item);
                    item = tableShapeLine.CreateItem();
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    // 30200 is the RightHalf copy of 30100 on point 15302.
                    item.LineLocationForMainLine = LineLocation.RightHalf;
                    item.LineSteppingXInStitches = 72;
                    item.LineSteppingYInStitches = 0;
                    item.LineSizeXInStitches = 60;
                    item.LineSizeYInStitches = 0;
                    item.LineSizeXInCm = 20.0;
                    item.LineSizeYInCm = 0.0;
                    item.SteppingFactorHandKnitting = 0;
                    item.IsDynamicLineFunction = true;
                    item.GradingPointKey = Key16.Parse("15302");
                    item.Key = Key16.Parse("30200");
                    item.ItemColor = new DataColor("#ffffffa4");
                    item.FadeOut.Width = 0;
                    item.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                    item.StitchLengthBorderWidthFront = 0;
                    item.StitchLengthBorderWidthRear = 0;
                    item.StitchLengthBorderKeyFront = Key16.Empty;
                    item.StitchLengthBorderKeyRear = Key16.Empty;
                    TableExtensionsForTemplates.AddOrSet(tableShapeLine, item);
                    item = tableShapeLine.CreateItem();
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    // 30400 is the RightHalf copy of 30300 on 15304 and is the second start line.
                    item.LineLocationForMainLine = LineLocation.RightHalf;
                    item.LineSteppingXInStitches = 0;
                    item.LineSteppingYInStitches = 15;
                    item.LineSizeXInStitches = 0;
                    item.LineSizeYInStitches = 6;
                    item.LineSizeXInCm = 0.0;
                    item.LineSizeYInCm = 2.0;
                    item.SteppingFactorHandKnitting = 0;
                    item.IsDynamicLineFunction = true;
                    item.GradingPointKey = Key16.Parse("15304");
                    item.IsStartForMainLine = true;
                    item.Key = Key16.Parse("30400");
                    item.ItemColor = new DataColor("#ffffffa4");
                    item.FadeOut.Width = 0;
                    item.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                    item.StitchLengthBorderWidthFront = 0;
                    item.StitchLengthBorderWidthRear = 0;
                    item.StitchLengthBorderKeyFront = Key16.Empty;
                    item.StitchLengthBorderKeyRear = Key16.Empty;
                    TableExtensionsForTemplates.AddOrSet(tableShapeLine, item);
                    item = tableShapeLine.CreateItem();
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    item.LineSteppingXInStitches = 0;
                    // 30500: the longest step in the piece, 171 stitches in Y, but only 3 stitches
                    // / 1 cm tall; 30600 below is its RightHalf copy on 15306.
                    item.LineSteppingYInStitches = 171;
                    item.LineSizeXInStitches = 0;
                    item.LineSizeYInStitches = 3;
                    item.LineSizeXInCm = 0.0;
                    item.LineSizeYInCm = 1.0;
                    item.SteppingFactorHandKnitting = 0;
                    item.IsDynamicLineFunction = true;
                    item.GradingPointKey = Key16.Parse("15305");
                    item.Key = Key16.Parse("30500");
                    item.ItemColor = new DataColor("#ff4040e0");
                    item.FadeOut.Width = 0;
                    item.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                    item.StitchLengthBorderWidthFront = 0;
                    item.StitchLengthBorderWidthRear = 0;
                    item.StitchLengthBorderKeyFront = Key16.Empty;
                    item.StitchLengthBorderKeyRear = Key16.Empty;
                    TableExtensionsForTemplates.AddOrSet(tableShapeLine, item);
                    item = tableShapeLine.CreateItem();
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    item.LineLocationForMainLine = LineLocation.RightHalf;
                    item.LineSteppingXInStitches = 0;
                    item.LineSteppingYInStitches = 171;
                    item.LineSizeXInStitches = 0;
                    item.LineSizeYInStitches = 3;
                    item.LineSizeXInCm = 0.0;
                    item.LineSizeYInCm = 1.0;
                    item.SteppingFactorHandKnitting = 0;
                    item.IsDynamicLineFunction = true;
                    item.GradingPointKey = Key16.Parse("15306");
                    item.Key = Key16.Parse("30600");
                    item.ItemColor = new DataColor("#ff408080");
                    item.FadeOut.Width = 0;
                    item.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                    item.StitchLengthBorderWidthFront = 0;
                    item.StitchLengthBorderWidthRear = 0;
                    item.StitchLengthBorderKeyFront = Key16.Empty;
                    item.StitchLengthBorderKeyRear = Key16.Empty;
                    TableExtensionsForTemplates.AddOrSet(tableShapeLine, item);
                    item = tableShapeLine.CreateItem();
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    // 30700: stepped -48 stitches in X, -24 stitches / -8 cm wide, with no line
                    // function. It is the line that carries shape mark 10001.
                    item.LineSteppingXInStitches = -48;
                    item.LineSteppingYInStitches = 0;
                    item.LineSizeXInStitches = -24;
                    item.LineSizeYInStitches = 0;
                    item.LineSizeXInCm = -8.0;
                    item.LineSizeYInCm = 0.0;
                    item.SteppingFactorHandKnitting = 0;
                    item.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                    item.GradingPointKey = Key16.Parse("15307");
                    // Links mark 10001 to this line; the mark row with that key is created in the
                    // shape-mark table below.
                    item.AddShapeMarkKey(new Key16(10001));
                    item.Key = Key16.Parse("30700");
                    item.ItemColor = new DataColor("#ffc04000");
                    item.FadeOut.Width = 0;
                    item.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                    item.StitchLengthBorderWidthFront = 0;
                    item.StitchLengthBorderWidthRear = 0;
                    item.StitchLengthBorderKeyFront = Key16.Empty;
                    item.StitchLengthBorderKeyRear = Key16.Empty;
                    TableExtensionsForTemplates.AddOrSet(tableShapeLine, item);
                    item = tableShapeLine.CreateItem();
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    item.LineLocationForMainLine = LineLocation.RightHalf;
                    // 30800 is the RightHalf copy of 30700 on point 15308 but carries no mark.
                    item.LineSteppingXInStitches = -48;
                    item.LineSteppingYInStitches = 0;
                    item.LineSizeXInStitches = -24;
                    item.LineSizeYInStitches = 0;
                    item.LineSizeXInCm = -8.0;
                    item.LineSizeYInCm = 0.0;
                    item.SteppingFactorHandKnitting = 0;
                    item.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                    item.GradingPointKey = Key16.Parse("15308");
                    item.Key = Key16.Parse("30800");
                    item.ItemColor = new DataColor("#ff8c632b");
                    item.FadeOut.Width = 0;
                    item.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                    item.StitchLengthBorderWidthFront = 0;
                    item.StitchLengthBorderWidthRear = 0;
                    item.StitchLengthBorderKeyFront = Key16.Empty;
                    item.StitchLengthBorderKeyRear = Key16.Empty;
                    TableExtensionsForTemplates.AddOrSet(tableShapeLine, item);
                    item = tableShapeLine.CreateItem();
                    // 31000: RightHalf line on 15310 with no default-location partner, -72
                    // stitches / -24 cm wide, carrying mark 10002. Piece 67 has no such line.
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    item.LineLocationForMainLine = LineLocation.RightHalf;
                    item.LineSteppingXInStitches = -48;
                    item.LineSteppingYInStitches = 0;
                    item.LineSizeXInStitches = -72;
                    item.LineSizeYInStitches = 0;
                    item.LineSizeXInCm = -24.0;
                    item.LineSizeYInCm = 0.0;
                    item.SteppingFactorHandKnitting = 0;
                    item.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                    item.GradingPointKey = Key16.Parse("15310");
                    // Links mark 10002 to this line; its mark row below places it at the line's
                    // start.
                    item.AddShapeMarkKey(new Key16(10002));
                    item.Key = Key16.Parse("31000");
                    item.ItemColor = new DataColor("#ff8c632b");
                    item.FadeOut.Width = 0;
                    item.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                    item.StitchLengthBorderWidthFront = 0;
                    item.StitchLengthBorderWidthRear = 0;
                    item.StitchLengthBorderKeyFront = Key16.Empty;
                    item.StitchLengthBorderKeyRear = Key16.Empty;
                    TableExtensionsForTemplates.AddOrSet(tableShapeLine, item);
                }
                {
                    // Shape marks for piece 65. Mark 1 is anchored on helper point 65470, shows a
                    // knitting element and uses the mirrored origin for all sizes.
                    ITableRefShapeMark tableShapeMark = singleShapeData.TableShapeMark;
                    ITableItemRefShapeMark item = tableShapeMark.CreateItem();
                    item.GradingPointKey = Key16.Parse("65470");
                    item.MarkContentKind = MarkContentKind.KnittingElement;
                    item.OriginPointAllSizes = OriginKind.Mirrored;
                    item.Key = Key16.Parse("1");
                    TableExtensionsForTemplates.AddOrSet(tableShapeMark, item);
                    item = tableShapeMark.CreateItem();
                    item.ShapeMarkKind = ShapeMarkKind.LineDependend;
                    item.PositionAtShapeLine = ShapeMarkLinePos.AtEndPosition;
                    item.KnittingElement = UnionKeKeyOrId.Parse("7818be39-6538-4128-8113-5dd8aca12807");
                    item.OffsetInUnitAtShapeLine = new Position<double>(0.3, 0.0);
                    item.GradingPointKey = Key16.Parse("0");
                    item.OffsetInStitchesAtShapeLine = new Position<int>(1, 0);
                    item.Key = Key16.Parse("10001");
                    item.Alignment = ShapeSideAnchor.RightTop;
                    TableExtensionsForTemplates.AddOrSet(tableShapeMark, item);
                    item = tableShapeMark.CreateItem();
                    item.ShapeMarkKind = ShapeMarkKind.LineDependend;
                    item.PositionAtShapeLine = ShapeMarkLinePos.AtStartPosition;
                    item.KnittingElement = UnionKeKeyOrId.Parse("7818be39-6538-4128-8113-5dd8aca12807");
                    item.OffsetInUnitAtShapeLine = new Position<double>(0.3, 0.0);
                    item.GradingPointKey = Key16.Parse("0");
                    item.OffsetInStitchesAtShapeLine = new Position<int>(1, 0);
                    item.Key = Key16.Parse("10002");
                    item.Alignment = ShapeSideAnchor.RightTop;
                    TableExtensionsForTemplates.AddOrSet(tableShapeMark, item);
                }
            }

            // Second new single shape, for piece 67, built in the same order as piece 65's:
            // create, base element, dimension, input type, piece key.
            ISingleShapeData singleShapeData2 = shapeData.CreateNewSingleShape(size);
            singleShapeData2.CreateBaseShapeElement();
            singleShapeData2.SetDimension(150, 190);
            singleShapeData2.ShapeInputType = ShapeInputType.Grading;
            singleShapeData2.FabricPieceKey = Key16.Parse("67");
            {
                IShapeElementData shapeElementData = singleShapeData2.BaseShapeElement;
                // Eight line keys this time, default-location lines first, then RightHalf lines;
                // there is no 31000.
                shapeElementData.GeometryMirrorType = MirrorKind.Horizontal;
                shapeElementData.AddShapeLineKey(new Key16(30100));
                shapeElementData.AddShapeLineKey(new Key16(30300));
                shapeElementData.AddShapeLineKey(new Key16(30500));
                shapeElementData.AddShapeLineKey(new Key16(30700));
                shapeElementData.AddShapeLineKey(new Key16(30200));
                shapeElementData.AddShapeLineKey(new Key16(30400));
                shapeElementData.AddShapeLineKey(new Key16(30600));
                shapeElementData.AddShapeLineKey(new Key16(30800));
                {
                    // Rows for piece 67 with line key 30n00 on point 1730n. The 3-stitches-per-cm
                    // ratio holds here too: 84 stitches ↔ 28 cm, 6 ↔ 2 and 3 ↔ 1.
                    ITableRefShapeLine tableShapeLine = singleShapeData2.TableShapeLine;
                    ITableItemRefShapeLine item = tableShapeLine.CreateItem();
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    // 30100 on piece 67 is stepped 72 stitches in X like piece 65's, but is 84
                    // stitches / 28 cm wide instead of 60 / 20.
                    item.LineSteppingXInStitches = 72;
                    item.LineSteppingYInStitches = 0;
                    item.LineSizeXInStitches = 84;
                    item.LineSizeYInStitches = 0;
                    item.LineSizeXInCm = 28.0;
                    item.LineSizeYInCm = 0.0;
                    item.SteppingFactorHandKnitting = 0;
                    item.IsDynamicLineFunction = true;
                    item.GradingPointKey = Key16.Parse("17301");
                    item.Key = Key16.Parse("30100");
                    item.FadeOut.Width = 0;
                    item.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                    item.StitchLengthBorderWidthFront = 0;
                    item.StitchLengthBorderWidthRear = 0;
                    item.StitchLengthBorderKeyFront = Key16.Empty;
                    item.StitchLengthBorderKeyRear = Key16.Empty;
                    TableExtensionsForTemplates.AddOrSet(tableShapeLine, item);
                    item = tableShapeLine.CreateItem();
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    item.LineSteppingXInStitches = 0;
                    item.LineSteppingYInStitches = 15;
                    item.LineSizeXInStitches = 0;
                    item.LineSizeYInStitches = 6;
                    item.LineSizeXInCm = 0.0;
                    item.LineSizeYInCm = 2.0;
                    item.SteppingFactorHandKnitting = 0;
                    item.IsDynamicLineFunction = true;
                    item.GradingPointKey = Key16.Parse("17303");
                    item.IsStartForMainLine = true;
                    item.Key = Key16.Parse("30300");
                    item.FadeOut.Width = 0;
                    item.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                    item.StitchLengthBorderWidthFront = 0;
                    item.StitchLengthBorderWidthRear = 0;
                    item.StitchLengthBorderKeyFront = Key16.Empty;
                    item.StitchLengthBorderKeyRear = Key16.Empty;
                    TableExtensionsForTemplates.AddOrSet(tableShapeLine, item);
                    item = tableShapeLine.CreateItem();
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    item.LineLocationForMainLine = LineLocation.RightHalf;
                    item.LineSteppingXInStitches = 72;
                    item.LineSteppingYInStitches = 0;
                    item.LineSizeXInStitches = 84;
                    item.LineSizeYInStitches = 0;
                    item.LineSizeXInCm = 28.0;
                    item.LineSizeYInCm = 0.0;
                    item.SteppingFactorHandKnitting = 0;
                    item.IsDynamicLineFunction = true;
                    item.GradingPointKey = Key16.Parse("17302");
                    item.Key = Key16.Parse("30200");
                    item.ItemColor = new DataColor("#ffffffa4");
                    item.FadeOut.Width = 0;
                    item.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                    item.StitchLengthBorderWidthFront = 0;
                    item.StitchLengthBorderWidthRear = 0;
                    item.StitchLengthBorderKeyFront = Key16.Empty;
                    item.StitchLengthBorderKeyRear = Key16.Empty;
                    TableExtensionsForTemplates.AddOrSet(tableShapeLine, item);
                    item = tableShapeLine.CreateItem();
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    item.LineLocationForMainLine = LineLocation.RightHalf;
                    item.LineSteppingXInStitches = 0;
                    item.LineSteppingYInStitches = 15;
                    item.LineSizeXInStitches = 0;
                    item.LineSizeYInStitches = 6;
                    item.LineSizeXInCm = 0.0;
                    item.LineSizeYInCm = 2.0;
                    item.SteppingFactorHandKnitting = 0;
                    item.IsDynamicLineFunction = true;
                    item.GradingPointKey = Key16.Parse("17304");
                    item.IsStartForMainLine = true;
                    item.Key = Key16.Parse("30400");
                    item.ItemColor = new DataColor("#ffffffa4");
                    item.FadeOut.Width = 0;
                    item.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                    item.StitchLengthBorderWidthFront = 0;
                    item.StitchLengthBorderWidthRear = 0;
                    item.StitchLengthBorderKeyFront = Key16.Empty;
                    item.StitchLengthBorderKeyRear = Key16.Empty;
                    TableExtensionsForTemplates.AddOrSet(tableShapeLine, item);
                    item = tableShapeLine.CreateItem();
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    item.LineSteppingXInStitches = 0;
                    item.LineSteppingYInStitches = 171;
                    item.LineSizeXInStitches = 0;
                    item.LineSizeYInStitches = 3;
                    item.LineSizeXInCm = 0.0;
                    item.LineSizeYInCm = 1.0;
                    item.SteppingFactorHandKnitting = 0;
                    item.IsDynamicLineFunction = true;
                    item.GradingPointKey = Key16.Parse("17305");
                    item.Key = Key16.Parse("30500");
                    item.ItemColor = new DataColor("#ff4040e0");
                    item.FadeOut.Width = 0;
                    item.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                    item.StitchLengthBorderWidthFront = 0;
                    item.StitchLengthBorderWidthRear = 0;
                    item.StitchLengthBorderKeyFront = Key16.Empty;
                    item.StitchLengthBorderKeyRear = Key16.Empty;
                    TableExtensionsForTemplates.AddOrSet(tableShapeLine, item);
                    item = tableShapeLine.CreateItem();
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    item.LineLocationForMainLine = LineLocation.RightHalf;
                    item.LineSteppingXInStitches = 0;
                    item.LineSteppingYInStitches = 171;
                    item.LineSizeXInStitches = 0;
                    item.LineSizeYInStitches = 3;
                    item.LineSizeXInCm = 0.0;
                    item.LineSizeYInCm = 1.0;
                    item.SteppingFactorHandKnitting = 0;
                    item.IsDynamicLineFunction = true;
                    item.GradingPointKey = Key16.Parse("17306");
                    item.Key = Key16.Parse("30600");
                    item.ItemColor = new DataColor("#ff408080");
                    item.FadeOut.Width = 0;
                    item.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                    item.StitchLengthBorderWidthFront = 0;
                    item.StitchLengthBorderWidthRear = 0;
                    item.StitchLengthBorderKeyFront = Key16.Empty;
                    item.StitchLengthBorderKeyRear = Key16.Empty;
                    TableExtensionsForTemplates.AddOrSet(tableShapeLine, item);
                    item = tableShapeLine.CreateItem();
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    // 30700 on piece 67 steps -72 in X and is -84 stitches / -28 cm wide,
                    // mirroring the width of 30100 exactly; it carries no shape mark.
                    item.LineSteppingXInStitches = -72;
                    item.LineSteppingYInStitches = 0;
                    item.LineSizeXInStitches = -84;
                    item.LineSizeYInStitches = 0;
                    item.LineSizeXInCm = -28.0;
                    item.LineSizeYInCm = 0.0;
                    item.SteppingFactorHandKnitting = 0;
                    item.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                    item.GradingPointKey = Key16.Parse("17307");
                    item.Key = Key16.Parse("30700");
                    item.ItemColor = new DataColor("#ffc04000");
                    item.FadeOut.Width = 0;
                    item.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                    item.StitchLengthBorderWidthFront = 0;
                    item.StitchLengthBorderWidthRear = 0;
                    item.StitchLengthBorderKeyFront = Key16.Empty;
                    item.StitchLengthBorderKeyRear = Key16.Empty;
                    TableExtensionsForTemplates.AddOrSet(tableShapeLine, item);
                    item = tableShapeLine.CreateItem();
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    item.LineLocationForMainLine = LineLocation.RightHalf;
                    item.LineSteppingXInStitches = -72;
                    item.LineSteppingYInStitches = 0;
                    item.LineSizeXInStitches = -84;
                    item.LineSizeYInStitches = 0;
                    item.LineSizeXInCm = -28.0;
                    item.LineSizeYInCm = 0.0;
                    item.SteppingFactorHandKnitting = 0;
                    item.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                    item.GradingPointKey = Key16.Parse("17308");
                    item.Key = Key16.Parse("30800");
                    item.ItemColor = new DataColor("#ff8c632b");
                    item.FadeOut.Width = 0;
                    item.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                    item.StitchLengthBorderWidthFront = 0;
                    item.StitchLengthBorderWidthRear = 0;
                    item.StitchLengthBorderKeyFront = Key16.Empty;
                    item.StitchLengthBorderKeyRear = Key16.Empty;
                    TableExtensionsForTemplates.AddOrSet(tableShapeLine, item);
                }
                {
                    // Piece 67 gets only mark 1, anchored on helper point 65468; none of its lines
                    // carry mark keys.
                    ITableRefShapeMark tableShapeMark = singleShapeData2.TableShapeMark;
                    ITableItemRefShapeMark item = tableShapeMark.CreateItem();
                    item.GradingPointKey = Key16.Parse("65468");
                    item.MarkContentKind = MarkContentKind.KnittingElement;
                    item.OriginPointAllSizes = OriginKind.Mirrored;
                    item.Key = Key16.Parse("1");
                    TableExtensionsForTemplates.AddOrSet(tableShapeMark, item);
                }
            }
        }
    }
}
