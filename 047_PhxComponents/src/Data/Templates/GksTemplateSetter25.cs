/*
 * Fills a shape collection with a fixed template: the grading tables for measurements, formulas,
 * dimensioning, grading points and a fabric piece, then a metadata key list, then the outline
 * geometry of one base size. SetTemplateData is the only entry point, and it writes straight into
 * the passed collection, so that collection is the state every step shares. The records are tied
 * together only by matching keys: formulas name measurements and other formulas, dimensioning
 * items name a measurement or formula plus grading points, and shape lines and marks name grading
 * points and mark keys. One size id is used throughout, and pieces 51 and 52 must already exist on
 * that size while piece 61 is created here.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Phx.Components.Data.Templates
{
    /// <summary>
    /// GuidAttribute gives this template setter a fixed GUID that reflection or interop code can
    /// read; the class holds no fields, so all of its effect is what SetTemplateData writes into
    /// the collection it is given.
    /// </summary>
    [Guid("DF4E421F-E6CF-4002-9FFD-46FF4EB84682")]
    public sealed class GksTemplateSetter25 : IGksTemplateSetter
    {
        /// <summary>
        /// Runs top to bottom with no branching except the metadata null check and the size lookup.
        /// Grading tables are filled first, then the metadata sequence, then the size geometry
        /// whose shape lines and marks refer to grading point keys set up earlier in this method.
        /// Nothing is returned; every change lands in shapeData.
        /// </summary>
        public void SetTemplateData(IShapeCollection shapeData)
        {
            // The same size id appears here, in every size-specific record below (written with new
            // Guid, which gives the same value as Guid.Parse for the same text), and in the size
            // lookup further down. All of these must stay identical or the per-size values will
            // point at a size that the lookup does not find.
            shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            #region TableMeasurement

            {
                // The measurement table receives a single entry. Its key 5700 is read later by
                // formula 18200 as the token [M5700] and by the dimensioning item 5752.
                var tbl = shapeData.Grading.TableMeasurement;
                {
                    // Each table item follows the same pattern: it is created from its table, all
                    // fields and child records are filled in, and only then is it passed to
                    // AddOrSet.
                    var item = tbl.CreateItem();
                    // Only this measurement item sets IsPrintOut in the whole method; no formula
                    // or dimensioning item touches that flag.
                    item.IsPrintOut = true;
                    // Every measurement, formula, dimensioning, grading point and fabric piece
                    // item in this method carries this same control id. Shape line and shape mark
                    // items do not set one.
                    item.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");
                    item.Key = Key16.Parse("5700");
                    // Description holds a gid-prefixed identifier string that is stored exactly as
                    // written; the same form is used for the formula descriptions and the fabric
                    // piece name.
                    item.Description = "gid:{27c87e65-03f1-45f2-a909-0c2ca49123a0}";
                    {
                        // Size-specific data is created from the item, bound to a size through
                        // ShapeSizeId, and then added back to that same item, so the 7 cm value
                        // below applies only to the size with this id.
                        var sizeSpecificItem = item.CreateSizeSpecificMeasurementOrFormulaData();
                        sizeSpecificItem.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                        // For the base size, measurement 5700 is 7 cm. This is the value that
                        // [M5700] contributes to formula 18200.
                        sizeSpecificItem.LengthInCm = 7;
                        item.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificItem);
                    }
                    tbl.AddOrSet(item);
                }
            }

            #endregion

            #region TableFormula

            {
                // Formula expressions refer to values through bracketed tokens. [M…] marks a
                // measurement key and [F…] marks a formula key, and each item's
                // UsedMeasurementOrFormula list repeats those references with isMeasurement set to
                // match the letter.
                var tbl = shapeData.Grading.TableFormula;
                {
                    var item = tbl.CreateItem();
                    // Worked example: if formula 18200 evaluates to 10 and formula 18300 evaluates
                    // to 12, this formula gives 10*2 + 12*2 = 44. Both referenced formulas are
                    // defined further down in this same table.
                    item.FormulaExpression = "[F18200]*2+[F18300]*2";
                    // Two entries, both with isMeasurement false, in the order the two [F…] tokens
                    // appear in the expression.
                    item.UsedMeasurementOrFormula = new[] {
            new UsedMeasurementOrFormulaReference(isMeasurement: false, key: new Key16(18200)),
            new UsedMeasurementOrFormulaReference(isMeasurement: false, key: new Key16(18300))};
                    item.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");
                    // Key 16500 is also named by the dimensioning item 16561 and is the first key
                    // placed in the MeasurementSequence metadata list.
                    item.Key = Key16.Parse("16500");
                    item.Description = "gid:{23b25722-92bb-448f-9078-2a7b43669c98}";
                    {
                        var sizeSpecificItem = item.CreateSizeSpecificMeasurementOrFormulaData();
                        sizeSpecificItem.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                        // All three formulas in this table store -1 as their size-specific
                        // LengthInCm for the base size, whereas the measurement item above stores
                        // a concrete 7.
                        sizeSpecificItem.LengthInCm = (-1);
                        item.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificItem);
                    }
                    tbl.AddOrSet(item);
                }
                {
                    var item = tbl.CreateItem();
                    // Worked example, using M5700 = 7 from the table above and assuming M5600 = 30
                    // and F16400 = 20: (30-20)/2 = 5, so the root is Sqrt(49+25) ≈ 8.60. Adding
                    // 20/2 gives 18.60, and the [P0.4] term is then subtracted from that.
                    item.FormulaExpression = "Sqrt(Pow([M5700],2)+Pow(([M5600]-[F16400])/2,2))+[F16400]/2-[P0.4]";
                    // The list has one entry for each [M…] or [F…] token, in order, so 16400
                    // appears twice because the expression uses it twice. The [P0.4] token has no
                    // entry, since only M and F tokens are listed.
                    item.UsedMeasurementOrFormula = new[] {
            new UsedMeasurementOrFormulaReference(isMeasurement: true, key: new Key16(5700)),
            new UsedMeasurementOrFormulaReference(isMeasurement: true, key: new Key16(5600)),
            new UsedMeasurementOrFormulaReference(isMeasurement: false, key: new Key16(16400)),
            new UsedMeasurementOrFormulaReference(isMeasurement: false, key: new Key16(16400))};
                    item.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");
                    // Key 18200 is referenced as [F18200] by formula 16500 above and is the second
                    // key in the MeasurementSequence metadata list.
                    item.Key = Key16.Parse("18200");
                    item.Description = "gid:{b319a93d-f588-4c7e-932c-182abff9b6cf}";
                    {
                        var sizeSpecificItem = item.CreateSizeSpecificMeasurementOrFormulaData();
                        sizeSpecificItem.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                        sizeSpecificItem.LengthInCm = (-1);
                        item.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificItem);
                    }
                    tbl.AddOrSet(item);
                }
                {
                    var item = tbl.CreateItem();
                    // Same structure as formula 18200, but built on measurement 5800, formula
                    // 16100 and a [P0.3] term. For example, with M5800 = 7, M5600 = 30 and F16100
                    // = 20 the root part is again ≈ 8.60, and the result before the [P0.3] term is
                    // 18.60.
                    item.FormulaExpression = "Sqrt(Pow([M5800],2)+Pow(([M5600]-[F16100])/2,2))+[F16100]/2-[P0.3]";
                    // Four references in token order, with 16100 listed twice to match its two
                    // uses in the expression.
                    item.UsedMeasurementOrFormula = new[] {
            new UsedMeasurementOrFormulaReference(isMeasurement: true, key: new Key16(5800)),
            new UsedMeasurementOrFormulaReference(isMeasurement: true, key: new Key16(5600)),
            new UsedMeasurementOrFormulaReference(isMeasurement: false, key: new Key16(16100)),
            new UsedMeasurementOrFormulaReference(isMeasurement: false, key: new Key16(16100))};
                    item.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");
                    // Key 18300 is referenced as [F18300] by formula 16500 and is the third key in
                    // the MeasurementSequence metadata list.
                    item.Key = Key16.Parse("18300");
                    item.Description = "gid:{0c75f80a-b397-4da8-998d-f74b41b9a9c0}";
                    {
                        var sizeSpecificItem = item.CreateSizeSpecificMeasurementOrFormulaData();
                        sizeSpecificItem.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                        sizeSpecificItem.LengthInCm = (-1);
                        item.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificItem);
                    }
                    tbl.AddOrSet(item);
                }
            }


            #endregion

            #region TableDimensioning

            {
                // Each dimensioning item here names one fabric piece plus either a FormulaKey or a
                // MeasurementKey. In every item its own Key equals that measurement or formula key
                // plus the piece key, for example 16452 = 16400 + 52 and 5651 = 5600 + 51, so new
                // items should keep this sum.
                var tbl = shapeData.Grading.TableDimensioning;
                {
                    var item = tbl.CreateItem();
                    // IsHorizontal is set on items 16452, 5651, 7551, 16151 and 16561. Items 5752,
                    // 5851, 7661 and 6261 leave it at its default.
                    item.IsHorizontal = true;
                    item.FabricPieceKey = Key16.Parse("52");
                    item.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");
                    item.Key = Key16.Parse("16452");
                    // This item uses FormulaKey rather than MeasurementKey, so it dimensions
                    // formula 16400.
                    item.FormulaKey = Key16.Parse("16400");
                    {
                        // Size-specific data is added for the base size without any correction
                        // values. Compare items 5651, 16151 and 5851, which set CorrectionInCm and
                        // CorrectionInStitches.
                        var sizeSpecificItem = item.CreateSizeSpecificDimensioningData();
                        sizeSpecificItem.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                        item.AddSizeSpecificDimensioningData(sizeSpecificItem);
                    }
                    {
                        // A concrete entry spans two grading points, here 2363 and 2364, which the
                        // grading point table pairs as mirrors on piece 52. Factor is 1 in every
                        // concrete entry of this method; Offset is what varies between entries.
                        var concreteItem = item.CreateConcreteDimensioningData();
                        concreteItem.StartGradingPointKey = Key16.Parse("2363");
                        concreteItem.EndGradingPointKey = Key16.Parse("2364");
                        concreteItem.Factor = 1;
                        concreteItem.Offset = 4;
                        item.AddConcreteDimensioningData(concreteItem);
                    }
                    tbl.AddOrSet(item);
                }
                {
                    var item = tbl.CreateItem();
                    item.FabricPieceKey = Key16.Parse("52");
                    item.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");
                    // 5752 = 5700 + 52, so this item ties measurement 5700 to piece 52.
                    item.Key = Key16.Parse("5752");
                    item.MeasurementKey = Key16.Parse("5700");
                    {
                        var sizeSpecificItem = item.CreateSizeSpecificDimensioningData();
                        sizeSpecificItem.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                        item.AddSizeSpecificDimensioningData(sizeSpecificItem);
                    }
                    {
                        // This item gets two concrete entries that share the start point 2354 but
                        // end at 2364 and 2362 respectively, both with offset 4.
                        var concreteItem = item.CreateConcreteDimensioningData();
                        concreteItem.StartGradingPointKey = Key16.Parse("2354");
                        concreteItem.EndGradingPointKey = Key16.Parse("2364");
                        concreteItem.Factor = 1;
                        concreteItem.Offset = 4;
                        item.AddConcreteDimensioningData(concreteItem);
                    }
                    {
                        var concreteItem = item.CreateConcreteDimensioningData();
                        concreteItem.StartGradingPointKey = Key16.Parse("2354");
                        concreteItem.EndGradingPointKey = Key16.Parse("2362");
                        concreteItem.Factor = 1;
                        concreteItem.Offset = 4;
                        item.AddConcreteDimensioningData(concreteItem);
                    }
                    tbl.AddOrSet(item);
                }
                {
                    var item = tbl.CreateItem();
                    item.IsHorizontal = true;
                    item.FabricPieceKey = Key16.Parse("51");
                    item.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");
                    item.Key = Key16.Parse("5651");
                    // 5651 = 5600 + 51, so this item ties measurement 5600 to piece 51.
                    item.MeasurementKey = Key16.Parse("5600");
                    {
                        var sizeSpecificItem = item.CreateSizeSpecificDimensioningData();
                        sizeSpecificItem.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                        // The correction is given twice, -1 cm and -5 stitches, and both are bound
                        // to the base size through ShapeSizeId.
                        sizeSpecificItem.CorrectionInCm = (-1);
                        sizeSpecificItem.CorrectionInStitches = (-5);
                        item.AddSizeSpecificDimensioningData(sizeSpecificItem);
                    }
                    {
                        var concreteItem = item.CreateConcreteDimensioningData();
                        concreteItem.StartGradingPointKey = Key16.Parse("1352");
                        concreteItem.EndGradingPointKey = Key16.Parse("1351");
                        concreteItem.Factor = 1;
                        // Offset 12 is the largest offset used by any concrete entry in this
                        // table.
                        concreteItem.Offset = 12;
                        item.AddConcreteDimensioningData(concreteItem);
                    }
                    tbl.AddOrSet(item);
                }
                {
                    var item = tbl.CreateItem();
                    item.IsHorizontal = true;
                    item.FabricPieceKey = Key16.Parse("51");
                    item.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");
                    // 7551 = 7500 + 51. Its single span runs from 1351 to 1361, and 1361 is
                    // defined in the grading point table below for piece 51.
                    item.Key = Key16.Parse("7551");
                    item.MeasurementKey = Key16.Parse("7500");
                    {
                        var sizeSpecificItem = item.CreateSizeSpecificDimensioningData();
                        sizeSpecificItem.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                        item.AddSizeSpecificDimensioningData(sizeSpecificItem);
                    }
                    {
                        var concreteItem = item.CreateConcreteDimensioningData();
                        concreteItem.StartGradingPointKey = Key16.Parse("1351");
                        concreteItem.EndGradingPointKey = Key16.Parse("1361");
                        concreteItem.Factor = 1;
                        concreteItem.Offset = 4;
                        item.AddConcreteDimensioningData(concreteItem);
                    }
                    tbl.AddOrSet(item);
                }
                {
                    var item = tbl.CreateItem();
                    item.IsHorizontal = true;
                    item.FabricPieceKey = Key16.Parse("51");
                    item.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");
                    item.Key = Key16.Parse("16151");
                    // Formula 16100 is the one that formula 18300 reads twice. 16151 = 16100 + 51.
                    item.FormulaKey = Key16.Parse("16100");
                    {
                        var sizeSpecificItem = item.CreateSizeSpecificDimensioningData();
                        sizeSpecificItem.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                        // The base size receives a correction of -2 cm together with -11 stitches.
                        sizeSpecificItem.CorrectionInCm = (-2);
                        sizeSpecificItem.CorrectionInStitches = (-11);
                        item.AddSizeSpecificDimensioningData(sizeSpecificItem);
                    }
                    {
                        var concreteItem = item.CreateConcreteDimensioningData();
                        concreteItem.StartGradingPointKey = Key16.Parse("1363");
                        concreteItem.EndGradingPointKey = Key16.Parse("1364");
                        concreteItem.Factor = 1;
                        concreteItem.Offset = 10;
                        item.AddConcreteDimensioningData(concreteItem);
                    }
                    tbl.AddOrSet(item);
                }
                {
                    var item = tbl.CreateItem();
                    item.FabricPieceKey = Key16.Parse("51");
                    item.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");
                    item.Key = Key16.Parse("5851");
                    // 5851 = 5800 + 51, so this item dimensions measurement 5800, the same
                    // measurement that formula 18300 uses.
                    item.MeasurementKey = Key16.Parse("5800");
                    {
                        var sizeSpecificItem = item.CreateSizeSpecificDimensioningData();
                        sizeSpecificItem.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                        // A fractional correction is allowed: -0.5 cm, paired with -2 stitches.
                        sizeSpecificItem.CorrectionInCm = (-0.50000000000000000);
                        sizeSpecificItem.CorrectionInStitches = (-2);
                        item.AddSizeSpecificDimensioningData(sizeSpecificItem);
                    }
                    {
                        // Two spans start at 1352 and end at 1364 and 1366, both with offset 8.
                        var concreteItem = item.CreateConcreteDimensioningData();
                        concreteItem.StartGradingPointKey = Key16.Parse("1352");
                        concreteItem.EndGradingPointKey = Key16.Parse("1364");
                        concreteItem.Factor = 1;
                        concreteItem.Offset = 8;
                        item.AddConcreteDimensioningData(concreteItem);
                    }
                    {
                        var concreteItem = item.CreateConcreteDimensioningData();
                        concreteItem.StartGradingPointKey = Key16.Parse("1352");
                        concreteItem.EndGradingPointKey = Key16.Parse("1366");
                        concreteItem.Factor = 1;
                        concreteItem.Offset = 8;
                        item.AddConcreteDimensioningData(concreteItem);
                    }
                    tbl.AddOrSet(item);
                }
                {
                    var item = tbl.CreateItem();
                    item.FabricPieceKey = Key16.Parse("61");
                    item.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");
                    // 7661 = 7600 + 61, so this is the first dimensioning item for piece 61, which
                    // gets its fabric piece entry and geometry later in this method.
                    item.Key = Key16.Parse("7661");
                    item.MeasurementKey = Key16.Parse("7600");
                    {
                        var sizeSpecificItem = item.CreateSizeSpecificDimensioningData();
                        sizeSpecificItem.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                        item.AddSizeSpecificDimensioningData(sizeSpecificItem);
                    }
                    {
                        var concreteItem = item.CreateConcreteDimensioningData();
                        // Both ends of this span, 11304 and 11306, are grading points of piece 61
                        // defined below.
                        concreteItem.StartGradingPointKey = Key16.Parse("11304");
                        concreteItem.EndGradingPointKey = Key16.Parse("11306");
                        concreteItem.Factor = 1;
                        concreteItem.Offset = 5;
                        item.AddConcreteDimensioningData(concreteItem);
                    }
                    tbl.AddOrSet(item);
                }
                {
                    var item = tbl.CreateItem();
                    item.IsHorizontal = true;
                    item.FabricPieceKey = Key16.Parse("61");
                    item.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");
                    item.Key = Key16.Parse("16561");
                    // This item dimensions formula 16500, which sums formulas 18200 and 18300.
                    // 16561 = 16500 + 61.
                    item.FormulaKey = Key16.Parse("16500");
                    {
                        var sizeSpecificItem = item.CreateSizeSpecificDimensioningData();
                        sizeSpecificItem.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                        item.AddSizeSpecificDimensioningData(sizeSpecificItem);
                    }
                    {
                        var concreteItem = item.CreateConcreteDimensioningData();
                        // Three spans follow, covering the mirror pairs 11301/11302, 11303/11304
                        // and 11305/11306 of piece 61. Their offsets are -4, 6 and 10.
                        concreteItem.StartGradingPointKey = Key16.Parse("11301");
                        concreteItem.EndGradingPointKey = Key16.Parse("11302");
                        concreteItem.Factor = 1;
                        // Negative offsets are used; this is the first of them in the table, and
                        // -4 also appears in item 6261.
                        concreteItem.Offset = (-4);
                        item.AddConcreteDimensioningData(concreteItem);
                    }
                    {
                        var concreteItem = item.CreateConcreteDimensioningData();
                        concreteItem.StartGradingPointKey = Key16.Parse("11303");
                        concreteItem.EndGradingPointKey = Key16.Parse("11304");
                        concreteItem.Factor = 1;
                        concreteItem.Offset = 6;
                        item.AddConcreteDimensioningData(concreteItem);
                    }
                    {
                        var concreteItem = item.CreateConcreteDimensioningData();
                        concreteItem.StartGradingPointKey = Key16.Parse("11305");
                        concreteItem.EndGradingPointKey = Key16.Parse("11306");
                        concreteItem.Factor = 1;
                        concreteItem.Offset = 10;
                        item.AddConcreteDimensioningData(concreteItem);
                    }
                    tbl.AddOrSet(item);
                }
                {
                    var item = tbl.CreateItem();
                    item.FabricPieceKey = Key16.Parse("61");
                    item.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");
                    // 6261 = 6200 + 61. Its three spans all start at 11301 and end at 11305, 11307
                    // and 11308, each with offset -4.
                    item.Key = Key16.Parse("6261");
                    item.MeasurementKey = Key16.Parse("6200");
                    {
                        var sizeSpecificItem = item.CreateSizeSpecificDimensioningData();
                        sizeSpecificItem.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                        item.AddSizeSpecificDimensioningData(sizeSpecificItem);
                    }
                    {
                        var concreteItem = item.CreateConcreteDimensioningData();
                        concreteItem.StartGradingPointKey = Key16.Parse("11301");
                        concreteItem.EndGradingPointKey = Key16.Parse("11305");
                        concreteItem.Factor = 1;
                        concreteItem.Offset = (-4);
                        item.AddConcreteDimensioningData(concreteItem);
                    }
                    {
                        var concreteItem = item.CreateConcreteDimensioningData();
                        concreteItem.StartGradingPointKey = Key16.Parse("11301");
                        concreteItem.EndGradingPointKey = Key16.Parse("11307");
                        concreteItem.Factor = 1;
                        concreteItem.Offset = (-4);
                        item.AddConcreteDimensioningData(concreteItem);
                    }
                    {
                        var concreteItem = item.CreateConcreteDimensioningData();
                        concreteItem.StartGradingPointKey = Key16.Parse("11301");
                        concreteItem.EndGradingPointKey = Key16.Parse("11308");
                        concreteItem.Factor = 1;
                        concreteItem.Offset = (-4);
                        item.AddConcreteDimensioningData(concreteItem);
                    }
                    tbl.AddOrSet(item);
                }
            }


            #endregion

            #region TableGradingPoint

            {
                // Grading points are grouped by fabric piece: 136x belong to piece 51, 236x to
                // piece 52, and 113xx plus 65474 to piece 61. Most of them come in pairs that name
                // each other as vertical-axis mirrors.
                var tbl = shapeData.Grading.TableGradingPoint;
                {
                    var item = tbl.CreateItem();
                    item.FabricPieceKey = Key16.Parse("51");
                    {
                        // A dependency is created with its kind, completed with orientation and
                        // mirror partner, and then attached to the item. Here point 1361 names
                        // 1362 as its mirror.
                        var dependencyItem = item.CreateDependency(GradingPointDependendyKind.Mirror);
                        dependencyItem.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                        dependencyItem.KindMirrorGradingPointMirrored = Key16.Parse("1362");
                        item.AddDependency(dependencyItem);
                    }
                    item.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");
                    item.Key = Key16.Parse("1361");
                    tbl.AddOrSet(item);
                }
                {
                    var item = tbl.CreateItem();
                    item.FabricPieceKey = Key16.Parse("51");
                    {
                        var dependencyItem = item.CreateDependency(GradingPointDependendyKind.Mirror);
                        dependencyItem.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                        dependencyItem.KindMirrorGradingPointMirrored = Key16.Parse("1364");
                        item.AddDependency(dependencyItem);
                    }
                    item.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");
                    item.Key = Key16.Parse("1363");
                    tbl.AddOrSet(item);
                }
                {
                    var item = tbl.CreateItem();
                    item.FabricPieceKey = Key16.Parse("51");
                    {
                        var dependencyItem = item.CreateDependency(GradingPointDependendyKind.Mirror);
                        dependencyItem.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                        dependencyItem.KindMirrorGradingPointMirrored = Key16.Parse("1366");
                        item.AddDependency(dependencyItem);
                    }
                    item.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");
                    item.Key = Key16.Parse("1365");
                    tbl.AddOrSet(item);
                }
                {
                    var item = tbl.CreateItem();
                    item.FabricPieceKey = Key16.Parse("51");
                    {
                        var dependencyItem = item.CreateDependency(GradingPointDependendyKind.Mirror);
                        dependencyItem.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                        // Point 1362 names 1361, which closes the pair begun above. The pairs
                        // 1363/1364 and 1365/1366 are set up the same way in both directions.
                        dependencyItem.KindMirrorGradingPointMirrored = Key16.Parse("1361");
                        item.AddDependency(dependencyItem);
                    }
                    item.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");
                    item.Key = Key16.Parse("1362");
                    tbl.AddOrSet(item);
                }
                {
                    var item = tbl.CreateItem();
                    item.FabricPieceKey = Key16.Parse("51");
                    {
                        var dependencyItem = item.CreateDependency(GradingPointDependendyKind.Mirror);
                        dependencyItem.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                        dependencyItem.KindMirrorGradingPointMirrored = Key16.Parse("1363");
                        item.AddDependency(dependencyItem);
                    }
                    item.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");
                    item.Key = Key16.Parse("1364");
                    tbl.AddOrSet(item);
                }
                {
                    var item = tbl.CreateItem();
                    item.FabricPieceKey = Key16.Parse("51");
                    {
                        var dependencyItem = item.CreateDependency(GradingPointDependendyKind.Mirror);
                        dependencyItem.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                        dependencyItem.KindMirrorGradingPointMirrored = Key16.Parse("1365");
                        item.AddDependency(dependencyItem);
                    }
                    item.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");
                    item.Key = Key16.Parse("1366");
                    tbl.AddOrSet(item);
                }
                {
                    var item = tbl.CreateItem();
                    // Piece 52 has two mirror pairs, 2363/2364 and 2361/2362, and each member
                    // names the other.
                    item.FabricPieceKey = Key16.Parse("52");
                    {
                        var dependencyItem = item.CreateDependency(GradingPointDependendyKind.Mirror);
                        dependencyItem.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                        dependencyItem.KindMirrorGradingPointMirrored = Key16.Parse("2364");
                        item.AddDependency(dependencyItem);
                    }
                    item.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");
                    item.Key = Key16.Parse("2363");
                    tbl.AddOrSet(item);
                }
                {
                    var item = tbl.CreateItem();
                    item.FabricPieceKey = Key16.Parse("52");
                    {
                        var dependencyItem = item.CreateDependency(GradingPointDependendyKind.Mirror);
                        dependencyItem.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                        dependencyItem.KindMirrorGradingPointMirrored = Key16.Parse("2362");
                        item.AddDependency(dependencyItem);
                    }
                    item.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");
                    item.Key = Key16.Parse("2361");
                    tbl.AddOrSet(item);
                }
                {
                    var item = tbl.CreateItem();
                    item.FabricPieceKey = Key16.Parse("52");
                    {
                        var dependencyItem = item.CreateDependency(GradingPointDependendyKind.Mirror);
                        dependencyItem.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                        dependencyItem.KindMirrorGradingPointMirrored = Key16.Parse("2363");
                        item.AddDependency(dependencyItem);
                    }
                    item.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");
                    item.Key = Key16.Parse("2364");
                    tbl.AddOrSet(item);
                }
                {
                    var item = tbl.CreateItem();
                    item.FabricPieceKey = Key16.Parse("52");
                    {
                        var dependencyItem = item.CreateDependency(GradingPointDependendyKind.Mirror);
                        dependencyItem.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                        dependencyItem.KindMirrorGradingPointMirrored = Key16.Parse("2361");
                        item.AddDependency(dependencyItem);
                    }
                    item.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");
                    item.Key = Key16.Parse("2362");
                    tbl.AddOrSet(item);
                }
                {
                    var item = tbl.CreateItem();
                    item.FabricPieceKey = Key16.Parse("61");
                    item.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");
                    // Point 65474 is the only grading point in this method with an OriginKind, set
                    // to FirstRowOfShape. Shape mark 1 is placed at this point.
                    item.OriginKind = OriginKind.FirstRowOfShape;
                    {
                        // A Position dependency uses KindPositionGradingPoint instead of a mirror
                        // partner, and this one refers to point 11301.
                        var dependencyItem = item.CreateDependency(GradingPointDependendyKind.Position);
                        dependencyItem.KindPositionGradingPoint = Key16.Parse("11301");
                        item.AddDependency(dependencyItem);
                    }
                    item.Key = Key16.Parse("65474");
                    tbl.AddOrSet(item);
                }
                {
                    var item = tbl.CreateItem();
                    item.FabricPieceKey = Key16.Parse("61");
                    {
                        // Point 11301 carries two dependencies: a mirror on 11302 and, added after
                        // it, a position dependency on 65474. Together with the item above, 11301
                        // and 65474 each name the other.
                        var dependencyItem = item.CreateDependency(GradingPointDependendyKind.Mirror);
                        dependencyItem.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                        dependencyItem.KindMirrorGradingPointMirrored = Key16.Parse("11302");
                        item.AddDependency(dependencyItem);
                    }
                    item.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");
                    {
                        var dependencyItem = item.CreateDependency(GradingPointDependendyKind.Position);
                        dependencyItem.KindPositionGradingPoint = Key16.Parse("65474");
                        item.AddDependency(dependencyItem);
                    }
                    item.Key = Key16.Parse("11301");
                    tbl.AddOrSet(item);
                }
                {
                    var item = tbl.CreateItem();
                    // Piece 61 pairs 11303/11304 and 11305/11306 in the same way as 11301/11302,
                    // with each point naming its partner.
                    item.FabricPieceKey = Key16.Parse("61");
                    {
                        var dependencyItem = item.CreateDependency(GradingPointDependendyKind.Mirror);
                        dependencyItem.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                        dependencyItem.KindMirrorGradingPointMirrored = Key16.Parse("11304");
                        item.AddDependency(dependencyItem);
                    }
                    item.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");
                    item.Key = Key16.Parse("11303");
                    tbl.AddOrSet(item);
                }
                {
                    var item = tbl.CreateItem();
                    item.FabricPieceKey = Key16.Parse("61");
                    {
                        var dependencyItem = item.CreateDependency(GradingPointDependendyKind.Mirror);
                        dependencyItem.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                        dependencyItem.KindMirrorGradingPointMirrored = Key16.Parse("11301");
                        item.AddDependency(dependencyItem);
                    }
                    item.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");
                    item.Key = Key16.Parse("11302");
                    tbl.AddOrSet(item);
                }
                {
                    var item = tbl.CreateItem();
                    item.FabricPieceKey = Key16.Parse("61");
                    {
                        var dependencyItem = item.CreateDependency(GradingPointDependendyKind.Mirror);
                        dependencyItem.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                        dependencyItem.KindMirrorGradingPointMirrored = Key16.Parse("11303");
                        item.AddDependency(dependencyItem);
                    }
                    item.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");
                    item.Key = Key16.Parse("11304");
                    tbl.AddOrSet(item);
                }
                {
                    var item = tbl.CreateItem();
                    item.FabricPieceKey = Key16.Parse("61");
                    {
                        var dependencyItem = item.CreateDependency(GradingPointDependendyKind.Mirror);
                        dependencyItem.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                        dependencyItem.KindMirrorGradingPointMirrored = Key16.Parse("11306");
                        item.AddDependency(dependencyItem);
                    }
                    item.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");
                    item.Key = Key16.Parse("11305");
                    tbl.AddOrSet(item);
                }
                {
                    var item = tbl.CreateItem();
                    item.FabricPieceKey = Key16.Parse("61");
                    {
                        var dependencyItem = item.CreateDependency(GradingPointDependendyKind.Mirror);
                        dependencyItem.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                        dependencyItem.KindMirrorGradingPointMirrored = Key16.Parse("11305");
                        item.AddDependency(dependencyItem);
                    }
                    item.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");
                    item.Key = Key16.Parse("11306");
                    tbl.AddOrSet(item);
                }
                {
                    var item = tbl.CreateItem();
                    item.FabricPieceKey = Key16.Parse("61");
                    item.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");
                    item.Key = Key16.Parse("11307");
                    tbl.AddOrSet(item);
                }
                {
                    var item = tbl.CreateItem();
                    item.FabricPieceKey = Key16.Parse("61");
                    item.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");
                    item.Key = Key16.Parse("11308");
                    tbl.AddOrSet(item);
                }
                {
                    var item = tbl.CreateItem();
                    item.FabricPieceKey = Key16.Parse("61");
                    item.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");
                    item.Key = Key16.Parse("11310");
                    tbl.AddOrSet(item);
                }
            }

            #endregion

            #region TableFabricPiece

            {
                // The fabric piece table gets one entry, piece 61, which is the same key used by
                // the piece 61 dimensioning items, grading points and the single shape created
                // later.
                var tbl = shapeData.Grading.TableFabricPiece;
                {
                    var item = tbl.CreateItem();
                    // The piece is marked as an absolute single-shape sleeve placed on the right
                    // side of the body.
                    item.ShapeKind = SingleShapeKind.AbsolutSingleShapeSleeve;
                    item.PositionAtBody = SingleShapePositionAtBody.RightSide;
                    item.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");
                    item.VerticalReferenceGradingPointKey = Key16.Parse("11303");
                    // The linking row takes its stitch length from key 4200 and is placed instead
                    // of the start row.
                    item.LinkingRowStitchLengthKey = Key16.Parse("4200");
                    item.LinkingRowPosition = LinkingRowPositionKind.InsteadOfStartRow;
                    // The protection-row references and the fill element are given as
                    // UnionKeKeyOrId values parsed from id strings, so they refer to their targets
                    // by id rather than by key.
                    item.ProtectionRowsRef.WithCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("89daf70e-31a5-471b-acd0-0c801bcc22b1");
                    item.ProtectionRowsRef.WithoutCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("bc9b7399-2988-4d39-b70c-bdb283586409");
                    item.FillKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("2d8cf4ba-6604-4f39-aeac-216c032b581c");
                    item.Key = Key16.Parse("61");
                    // The name uses the same gid-prefixed string form as the descriptions, and it
                    // is stored exactly as written.
                    item.Name = "gid:{933953e6-e20e-4230-9eb8-803adc0381a0}";
                    tbl.AddOrSet(item);
                }
            }

            #endregion



            #region MeasurementSequence Metadatum

            {
                // The metadata item may be missing, and that is handled next.
                var items = shapeData.MetaData.GetCustomMetaData("MeasurementSequence");
                // When the item is missing, an empty list starts it, so the finished list holds
                // exactly 16500, 18200 and 18300.
                if (items == null) items = new CustomMetaDataItem { Value = new List<Key16>() };
                // Precondition: an existing MeasurementSequence value must be a List<Key16>, since
                // the cast result is used without a check.
                var keyList = items.Value as List<Key16>;
                // The keys are appended rather than replacing the list, so any keys already
                // present stay in front and the list grows by three entries on each call. The
                // three keys are the formulas defined in this method, in table order.
                keyList.AddRange(new Key16[] { new Key16(16500), new Key16(18200), new Key16(18300) });
                // keyList is the list taken from the existing item, so it has already been changed
                // in place. The new wrapper only carries that same list into SetCustomMetaData.
                items = new CustomMetaDataItem { Value = keyList };
                shapeData.MetaData.SetCustomMetaData("MeasurementSequence", items);
            }

            #endregion

            #region ShapeSizes

            #region Size: M

            // The base size is looked up by the same id used for SelectedShapeSizeId and for every
            // size-specific record above.
            var shapeSize = shapeData.ShapeSizes.FirstOrDefault(size => size.Id == Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));
            if (shapeSize == null)
            {
                // When the size is missing it is created as "M", marked as the base size, and
                // given that id so that the size-specific records resolve to it.
                shapeSize = shapeData.CreateShapeSize("M");
                shapeSize.IsBase = true;
                shapeSize.Id = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            }
            #region Shape: FabricPieceKey = 51
            // Precondition: this size must already hold a single shape for piece 51, because the
            // result of FirstOrDefault is used directly. A size created just above may not have
            // one.
            var fp51_shape = shapeSize.SingleShapes.Where(siSh => siSh.FabricPieceKey.Key == 51).FirstOrDefault();
            {
                var shapeElementData = fp51_shape.BaseShapeElement;
                // Picks the first existing shape line key that is a multiple of 200. Every line
                // key in this method that is a multiple of 200, such as 36200 (36200 % 200 = 0),
                // is a RightHalf line, while keys like 36100 (remainder 100) are not.
                var defaultKey = shapeElementData.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
                // The keys ending in an odd hundred (36100, 36300, 36500) are inserted relative to
                // defaultKey, each with the flag false. The even-hundred keys are appended
                // afterwards.
                shapeElementData.InsertShapeLineKey(new Key16(36100), defaultKey, false);
                shapeElementData.InsertShapeLineKey(new Key16(36300), defaultKey, false);
                shapeElementData.InsertShapeLineKey(new Key16(36500), defaultKey, false);
                shapeElementData.AddShapeLineKey(new Key16(36200));
                shapeElementData.AddShapeLineKey(new Key16(36400));
                shapeElementData.AddShapeLineKey(new Key16(36600));
            }
            #region TableShapeLine

            {
                // Six lines are built for piece 51. Each odd-hundred key has no LineLocation set,
                // and each even-hundred key is a RightHalf copy whose grading point is the mirror
                // partner, so 36100 uses 1361 and 36200 uses 1362.
                var tbl = fp51_shape.TableShapeLine;
                {
                    var item = tbl.CreateItem();
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    item.LineSteppingXInStitches = 0;
                    item.LineSteppingYInStitches = 0;
                    item.SteppingFactor = 0;
                    // This line moves -9 stitches, or -3 cm, in X and nothing in Y. All piece 51
                    // lines set their stepping values and SteppingFactor to 0.
                    item.LineSizeXInStitches = (-9);
                    item.LineSizeYInStitches = 0;
                    item.LineSizeXInCm = (-3);
                    item.LineSizeYInCm = 0;
                    item.SteppingFactorHandKnitting = 0;
                    item.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                    item.GradingPointKey = Key16.Parse("1361");
                    item.Key = Key16.Parse("36100");
                    item.ItemColor = new DataColor("#ffc04000");
                    tbl.AddOrSet(item);
                }
                {
                    var item = tbl.CreateItem();
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    item.LineLocationForMainLine = LineLocation.RightHalf;
                    item.LineSteppingXInStitches = 0;
                    item.LineSteppingYInStitches = 0;
                    item.SteppingFactor = 0;
                    item.LineSizeXInStitches = (-9);
                    item.LineSizeYInStitches = 0;
                    item.LineSizeXInCm = (-3);
                    item.LineSizeYInCm = 0;
                    item.SteppingFactorHandKnitting = 0;
                    item.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                    item.GradingPointKey = Key16.Parse("1362");
                    item.Key = Key16.Parse("36200");
                    item.ItemColor = new DataColor("#ff8c632b");
                    tbl.AddOrSet(item);
                }
                {
                    var item = tbl.CreateItem();
                    // A JCurve narrowing line of -8 by -9 stitches and -2.169 cm in both
                    // directions, with its line function marked dynamic.
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
                    item.LineSteppingXInStitches = 0;
                    item.LineSteppingYInStitches = 0;
                    item.SteppingFactor = 0;
                    item.LineSizeXInStitches = (-8);
                    item.LineSizeYInStitches = (-9);
                    item.LineSizeXInCm = (-2.1690000000000000);
                    item.LineSizeYInCm = (-2.1690000000000000);
                    item.SteppingFactorHandKnitting = 0;
                    item.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                    item.IsDynamicLineFunction = true;
                    item.GradingPointKey = Key16.Parse("1363");
                    // The narrowing curve uses a step width of 2 and minimum step heights of 2,
                    // both in the middle and at the end. Piece 52 uses 4 for the end value
                    // instead.
                    item.CurveParameterForMainLine.StepWidthNarrowing = 2;
                    item.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
                    item.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
                    item.Key = Key16.Parse("36300");
                    item.ItemColor = new DataColor("#ffc04000");
                    tbl.AddOrSet(item);
                }
                {
                    var item = tbl.CreateItem();
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
                    item.LineLocationForMainLine = LineLocation.RightHalf;
                    item.LineSteppingXInStitches = 0;
                    item.LineSteppingYInStitches = 0;
                    item.SteppingFactor = 0;
                    item.LineSizeXInStitches = (-8);
                    item.LineSizeYInStitches = (-9);
                    item.LineSizeXInCm = (-2.1690000000000000);
                    item.LineSizeYInCm = (-2.1690000000000000);
                    item.SteppingFactorHandKnitting = 0;
                    item.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                    item.IsDynamicLineFunction = true;
                    item.GradingPointKey = Key16.Parse("1364");
                    item.CurveParameterForMainLine.StepWidthNarrowing = 2;
                    item.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
                    item.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
                    item.Key = Key16.Parse("36400");
                    item.ItemColor = new DataColor("#ff8c632b");
                    tbl.AddOrSet(item);
                }
                {
                    var item = tbl.CreateItem();
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    item.LineSteppingXInStitches = 0;
                    item.LineSteppingYInStitches = 0;
                    item.SteppingFactor = 0;
                    item.LineSizeXInStitches = (-12);
                    item.LineSizeYInStitches = 0;
                    item.LineSizeXInCm = (-4);
                    item.LineSizeYInCm = 0;
                    item.SteppingFactorHandKnitting = 0;
                    item.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
                    item.IsDynamicLineFunction = true;
                    item.BindOffKnittingElement = UnionKeKeyOrId.Parse("ae9bad31-0736-454a-b00b-976460f0585b");
                    item.GradingPointKey = Key16.Parse("1365");
                    item.Key = Key16.Parse("36500");
                    item.ItemColor = new DataColor("#ffc04000");
                    tbl.AddOrSet(item);
                }
                {
                    var item = tbl.CreateItem();
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    item.LineLocationForMainLine = LineLocation.RightHalf;
                    item.LineSteppingXInStitches = 0;
                    item.LineSteppingYInStitches = 0;
                    item.SteppingFactor = 0;
                    item.LineSizeXInStitches = (-12);
                    item.LineSizeYInStitches = 0;
                    item.LineSizeXInCm = (-4);
                    item.LineSizeYInCm = 0;
                    item.SteppingFactorHandKnitting = 0;
                    item.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
                    item.IsDynamicLineFunction = true;
                    item.BindOffKnittingElement = UnionKeKeyOrId.Parse("ae9bad31-0736-454a-b00b-976460f0585b");
                    item.GradingPointKey = Key16.Parse("1366");
                    item.Key = Key16.Parse("36600");
                    item.ItemColor = new DataColor("#ff8c632b");
                    tbl.AddOrSet(item);
                }
            }

            #endregion

            #endregion
            #region Shape: FabricPieceKey = 52
            // Precondition: as with piece 51, the size must already hold a single shape for piece
            // 52, whose BaseShapeElement is read directly.
            var fp52_shape = shapeSize.SingleShapes.Where(siSh => siSh.FabricPieceKey.Key == 52).FirstOrDefault();
            {
                var shapeElementData = fp52_shape.BaseShapeElement;
                var defaultKey = shapeElementData.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
                // For piece 52, 36300 is inserted before 36100, the reverse of piece 51's order,
                // and then 36400 and 36200 are appended.
                shapeElementData.InsertShapeLineKey(new Key16(36300), defaultKey, false);
                shapeElementData.InsertShapeLineKey(new Key16(36100), defaultKey, false);
                shapeElementData.AddShapeLineKey(new Key16(36400));
                shapeElementData.AddShapeLineKey(new Key16(36200));
            }
            #region TableShapeLine

            {
                // Four lines are built for piece 52: the narrowing pair 36300/36400 on points
                // 2363/2364 and the bind-off pair 36100/36200 on points 2361/2362.
                var tbl = fp52_shape.TableShapeLine;
                {
                    var item = tbl.CreateItem();
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
                    item.LineSteppingXInStitches = 0;
                    item.LineSteppingYInStitches = 0;
                    item.SteppingFactor = 0;
                    // Here the size is -10 by -10 stitches against -2.5 by -2 cm, so the X and Y
                    // stitch-to-cm ratios differ (4 per cm against 5 per cm).
                    item.LineSizeXInStitches = (-10);
                    item.LineSizeYInStitches = (-10);
                    item.LineSizeXInCm = (-2.5000000000000000);
                    item.LineSizeYInCm = (-2);
                    item.SteppingFactorHandKnitting = 0;
                    item.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                    item.IsDynamicLineFunction = true;
                    item.GradingPointKey = Key16.Parse("2363");
                    item.CurveParameterForMainLine.StepWidthNarrowing = 2;
                    item.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
                    // MinStepHeightAtEnd is 4 here, while the other two curve parameters stay at
                    // 2.
                    item.CurveParameterForMainLine.MinStepHeightAtEnd = 4;
                    item.Key = Key16.Parse("36300");
                    item.ItemColor = new DataColor("#ff80c0c0");
                    tbl.AddOrSet(item);
                }
                {
                    var item = tbl.CreateItem();
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
                    item.LineLocationForMainLine = LineLocation.RightHalf;
                    item.LineSteppingXInStitches = 0;
                    item.LineSteppingYInStitches = 0;
                    item.SteppingFactor = 0;
                    item.LineSizeXInStitches = (-10);
                    item.LineSizeYInStitches = (-10);
                    item.LineSizeXInCm = (-2.5000000000000000);
                    item.LineSizeYInCm = (-2);
                    item.SteppingFactorHandKnitting = 0;
                    item.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                    item.IsDynamicLineFunction = true;
                    item.GradingPointKey = Key16.Parse("2364");
                    item.CurveParameterForMainLine.StepWidthNarrowing = 2;
                    item.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
                    item.CurveParameterForMainLine.MinStepHeightAtEnd = 4;
                    item.Key = Key16.Parse("36400");
                    item.ItemColor = new DataColor("#ffff40c0");
                    tbl.AddOrSet(item);
                }
                {
                    var item = tbl.CreateItem();
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    item.LineSteppingXInStitches = 0;
                    // These bind-off lines step 38 stitches in Y while their size in Y is 0, and
                    // unlike the narrowing lines above they do not set SteppingFactor.
                    item.LineSteppingYInStitches = 38;
                    item.LineSizeXInStitches = (-8);
                    item.LineSizeYInStitches = 0;
                    item.LineSizeXInCm = (-2.8000000000000000);
                    item.LineSizeYInCm = 0;
                    item.SteppingFactorHandKnitting = 0;
                    item.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
                    item.IsDynamicLineFunction = true;
                    item.BindOffKnittingElement = UnionKeKeyOrId.Parse("ae9bad31-0736-454a-b00b-976460f0585b");
                    item.GradingPointKey = Key16.Parse("2361");
                    item.Key = Key16.Parse("36100");
                    item.ItemColor = new DataColor("#ffc04000");
                    tbl.AddOrSet(item);
                }
                {
                    var item = tbl.CreateItem();
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    item.LineLocationForMainLine = LineLocation.RightHalf;
                    item.LineSteppingXInStitches = 0;
                    item.LineSteppingYInStitches = 38;
                    item.LineSizeXInStitches = (-8);
                    item.LineSizeYInStitches = 0;
                    item.LineSizeXInCm = (-2.8000000000000000);
                    item.LineSizeYInCm = 0;
                    item.SteppingFactorHandKnitting = 0;
                    item.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
                    item.IsDynamicLineFunction = true;
                    item.BindOffKnittingElement = UnionKeKeyOrId.Parse("ae9bad31-0736-454a-b00b-976460f0585b");
                    item.GradingPointKey = Key16.Parse("2362");
                    item.Key = Key16.Parse("36200");
                    item.ItemColor = new DataColor("#ff8c632b");
                    tbl.AddOrSet(item);
                }
            }

            #endregion

            #endregion
            #region Shape: FabricPieceKey = 61
            // Piece 61 has no existing shape to look up; a new single shape is created on the base
            // size instead.
            var fp61_shape = shapeData.CreateNewSingleShape(shapeSize);
            {
                // The base element must be created before BaseShapeElement is read a few lines
                // below.
                fp61_shape.CreateBaseShapeElement();
                fp61_shape.SetDimension(150, 190);
                fp61_shape.ShapeInputType = ShapeInputType.Grading;
                // Setting key 61 ties this shape to the fabric piece entry and to the grading
                // points of piece 61.
                fp61_shape.FabricPieceKey = Key16.Parse("61");
                var shapeElementData = fp61_shape.BaseShapeElement;
                shapeElementData.GeometryMirrorType = MirrorKind.NotMirrored;
                shapeElementData.AddShapeLineKey(new Key16(30100));
                shapeElementData.AddShapeLineKey(new Key16(30300));
                shapeElementData.AddShapeLineKey(new Key16(30500));
                shapeElementData.AddShapeLineKey(new Key16(30700));
                shapeElementData.AddShapeLineKey(new Key16(30200));
                shapeElementData.AddShapeLineKey(new Key16(30400));
                shapeElementData.AddShapeLineKey(new Key16(30600));
                shapeElementData.AddShapeLineKey(new Key16(30800));
                shapeElementData.AddShapeLineKey(new Key16(31000));
            }
            #region TableShapeLine

            {
                // On piece 61 every stitch count is three times its centimetre value (72 and 24,
                // 15 and 5, 171 and 57, -48 and -16), and each stepping value equals the line
                // size. Changing one of these numbers alone breaks both relations.
                var tbl = fp61_shape.TableShapeLine;
                {
                    var item = tbl.CreateItem();
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    item.LineSteppingXInStitches = 72;
                    item.LineSteppingYInStitches = 0;
                    item.LineSizeXInStitches = 72;
                    item.LineSizeYInStitches = 0;
                    item.LineSizeXInCm = 24;
                    item.LineSizeYInCm = 0;
                    item.SteppingFactorHandKnitting = 0;
                    item.IsDynamicLineFunction = true;
                    item.GradingPointKey = Key16.Parse("11301");
                    item.Key = Key16.Parse("30100");
                    item.FadeOut.Width = 0;
                    item.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                    item.StitchLengthBorderWidthFront = 0;
                    item.StitchLengthBorderWidthRear = 0;
                    item.StitchLengthBorderKeyFront = Key16.Empty;
                    item.StitchLengthBorderKeyRear = Key16.Empty;
                    tbl.AddOrSet(item);
                }
                {
                    var item = tbl.CreateItem();
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    item.LineSteppingXInStitches = 0;
                    item.LineSteppingYInStitches = 15;
                    item.LineSizeXInStitches = 0;
                    item.LineSizeYInStitches = 15;
                    item.LineSizeXInCm = 0;
                    item.LineSizeYInCm = 5;
                    item.SteppingFactorHandKnitting = 0;
                    item.IsDynamicLineFunction = true;
                    item.GradingPointKey = Key16.Parse("11303");
                    item.IsStartForMainLine = true;
                    item.Key = Key16.Parse("30300");
                    item.FadeOut.Width = 0;
                    item.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                    item.StitchLengthBorderWidthFront = 0;
                    item.StitchLengthBorderWidthRear = 0;
                    item.StitchLengthBorderKeyFront = Key16.Empty;
                    item.StitchLengthBorderKeyRear = Key16.Empty;
                    tbl.AddOrSet(item);
                }
                {
                    var item = tbl.CreateItem();
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    item.LineLocationForMainLine = LineLocation.RightHalf;
                    item.LineSteppingXInStitches = 72;
                    item.LineSteppingYInStitches = 0;
                    item.LineSizeXInStitches = 72;
                    item.LineSizeYInStitches = 0;
                    item.LineSizeXInCm = 24;
                    item.LineSizeYInCm = 0;
                    item.SteppingFactorHandKnitting = 0;
                    item.IsDynamicLineFunction = true;
                    item.GradingPointKey = Key16.Parse("11302");
                    item.Key = Key16.Parse("30200");
                    item.ItemColor = new DataColor("#ffffffa4");
                    item.FadeOut.Width = 0;
                    item.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                    item.StitchLengthBorderWidthFront = 0;
                    item.StitchLengthBorderWidthRear = 0;
                    item.StitchLengthBorderKeyFront = Key16.Empty;
                    item.StitchLengthBorderKeyRear = Key16.Empty;
                    tbl.AddOrSet(item);
                }
                {
                    var item = tbl.CreateItem();
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    item.LineLocationForMainLine = LineLocation.RightHalf;
                    item.LineSteppingXInStitches = 0;
                    item.LineSteppingYInStitches = 15;
                    item.LineSizeXInStitches = 0;
                    item.LineSizeYInStitches = 15;
                    item.LineSizeXInCm = 0;
                    item.LineSizeYInCm = 5;
                    item.SteppingFactorHandKnitting = 0;
                    item.IsDynamicLineFunction = true;
                    item.GradingPointKey = Key16.Parse("11304");
                    item.IsStartForMainLine = true;
                    item.Key = Key16.Parse("30400");
                    item.ItemColor = new DataColor("#ffffffa4");
                    item.FadeOut.Width = 0;
                    item.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                    item.StitchLengthBorderWidthFront = 0;
                    item.StitchLengthBorderWidthRear = 0;
                    item.StitchLengthBorderKeyFront = Key16.Empty;
                    item.StitchLengthBorderKeyRear = Key16.Empty;
                    tbl.AddOrSet(item);
                }
                {
                    var item = tbl.CreateItem();
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    item.LineSteppingXInStitches = 0;
                    // The longest rise is 171 stitches, or 57 cm. Together with 30300 the left
                    // side climbs 15 + 171 = 186 stitches.
                    item.LineSteppingYInStitches = 171;
                    item.LineSizeXInStitches = 0;
                    item.LineSizeYInStitches = 171;
                    item.LineSizeXInCm = 0;
                    item.LineSizeYInCm = 57;
                    item.SteppingFactorHandKnitting = 0;
                    item.IsDynamicLineFunction = true;
                    item.GradingPointKey = Key16.Parse("11305");
                    item.Key = Key16.Parse("30500");
                    item.ItemColor = new DataColor("#ff4040e0");
                    item.FadeOut.Width = 0;
                    item.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                    item.StitchLengthBorderWidthFront = 0;
                    item.StitchLengthBorderWidthRear = 0;
                    item.StitchLengthBorderKeyFront = Key16.Empty;
                    item.StitchLengthBorderKeyRear = Key16.Empty;
                    tbl.AddOrSet(item);
                }
                {
                    var item = tbl.CreateItem();
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    item.LineLocationForMainLine = LineLocation.RightHalf;
                    item.LineSteppingXInStitches = 0;
                    item.LineSteppingYInStitches = 171;
                    item.LineSizeXInStitches = 0;
                    item.LineSizeYInStitches = 171;
                    item.LineSizeXInCm = 0;
                    item.LineSizeYInCm = 57;
                    item.SteppingFactorHandKnitting = 0;
                    item.IsDynamicLineFunction = true;
                    item.GradingPointKey = Key16.Parse("11306");
                    item.Key = Key16.Parse("30600");
                    item.ItemColor = new DataColor("#ff408080");
                    item.FadeOut.Width = 0;
                    item.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                    item.StitchLengthBorderWidthFront = 0;
                    item.StitchLengthBorderWidthRear = 0;
                    item.StitchLengthBorderKeyFront = Key16.Empty;
                    item.StitchLengthBorderKeyRear = Key16.Empty;
                    tbl.AddOrSet(item);
                }
                {
                    var item = tbl.CreateItem();
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    // The top edge moves back -48 stitches (-16 cm) in X. From the 72-stitch
                    // bottom edge this leaves 72 - 48 = 24 stitches on the left half.
                    item.LineSteppingXInStitches = (-48);
                    item.LineSteppingYInStitches = 0;
                    item.LineSizeXInStitches = (-48);
                    item.LineSizeYInStitches = 0;
                    item.LineSizeXInCm = (-16);
                    item.LineSizeYInCm = 0;
                    item.SteppingFactorHandKnitting = 0;
                    item.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                    item.GradingPointKey = Key16.Parse("11307");
                    // Attaching mark key 10001 links this line to the line-dependent shape mark
                    // 10001 defined below.
                    item.AddShapeMarkKey(new Key16(10001));
                    item.Key = Key16.Parse("30700");
                    item.ItemColor = new DataColor("#ffc04000");
                    item.FadeOut.Width = 0;
                    item.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                    item.StitchLengthBorderWidthFront = 0;
                    item.StitchLengthBorderWidthRear = 0;
                    item.StitchLengthBorderKeyFront = Key16.Empty;
                    item.StitchLengthBorderKeyRear = Key16.Empty;
                    tbl.AddOrSet(item);
                }
                {
                    var item = tbl.CreateItem();
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    item.LineLocationForMainLine = LineLocation.RightHalf;
                    item.LineSteppingXInStitches = (-48);
                    item.LineSteppingYInStitches = 0;
                    item.LineSizeXInStitches = (-48);
                    item.LineSizeYInStitches = 0;
                    item.LineSizeXInCm = (-16);
                    item.LineSizeYInCm = 0;
                    item.SteppingFactorHandKnitting = 0;
                    item.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                    item.GradingPointKey = Key16.Parse("11308");
                    item.Key = Key16.Parse("30800");
                    item.ItemColor = new DataColor("#ff8c632b");
                    item.FadeOut.Width = 0;
                    item.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                    item.StitchLengthBorderWidthFront = 0;
                    item.StitchLengthBorderWidthRear = 0;
                    item.StitchLengthBorderKeyFront = Key16.Empty;
                    item.StitchLengthBorderKeyRear = Key16.Empty;
                    tbl.AddOrSet(item);
                }
                {
                    var item = tbl.CreateItem();
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    item.LineLocationForMainLine = LineLocation.RightHalf;
                    // A second RightHalf top line on the extra point 11310. It carries mark 10002,
                    // which is placed at the start position of its line.
                    item.LineSteppingXInStitches = (-48);
                    item.LineSteppingYInStitches = 0;
                    item.LineSizeXInStitches = (-48);
                    item.LineSizeYInStitches = 0;
                    item.LineSizeXInCm = (-16);
                    item.LineSizeYInCm = 0;
                    item.SteppingFactorHandKnitting = 0;
                    item.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                    item.GradingPointKey = Key16.Parse("11310");
                    item.AddShapeMarkKey(new Key16(10002));
                    item.Key = Key16.Parse("31000");
                    item.ItemColor = new DataColor("#ff8c632b");
                    item.FadeOut.Width = 0;
                    item.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                    item.StitchLengthBorderWidthFront = 0;
                    item.StitchLengthBorderWidthRear = 0;
                    item.StitchLengthBorderKeyFront = Key16.Empty;
                    item.StitchLengthBorderKeyRear = Key16.Empty;
                    tbl.AddOrSet(item);
                }
            }

            #endregion

            #region TableShapeMark

            {
                var tbl = fp61_shape.TableShapeMark;
                {
                    var item = tbl.CreateItem();
                    item.GradingPointKey = Key16.Parse("65474");
                    // Mark 1 shows a knitting element, and its origin for all sizes is
                    // FirstRowOfShape, the same origin kind that grading point 65474 uses.
                    item.MarkContentKind = MarkContentKind.KnittingElement;
                    item.OriginPointAllSizes = OriginKind.FirstRowOfShape;
                    item.Key = Key16.Parse("1");
                    tbl.AddOrSet(item);
                }
                {
                    var item = tbl.CreateItem();
                    item.ShapeMarkKind = ShapeMarkKind.LineDependend;
                    item.PositionAtShapeLine = ShapeMarkLinePos.AtEndPosition;
                    item.KnittingElement = UnionKeKeyOrId.Parse("7818be39-6538-4128-8113-5dd8aca12807");
                    // The offset is 0.3 in units along X and, separately, 1 stitch along X. Both
                    // offsets are zero in Y.
                    item.OffsetInUnitAtShapeLine = new Position<double>(0.30000000000000000, 0);
                    // Unlike mark 1, this mark carries grading point key 0. Its placement is set
                    // by the line position, the offsets and the RightTop alignment.
                    item.GradingPointKey = Key16.Parse("0");
                    item.OffsetInStitchesAtShapeLine = new Position<int>(1, 0);
                    item.Key = Key16.Parse("10001");
                    item.Alignment = ShapeSideAnchor.RightTop;
                    tbl.AddOrSet(item);
                }
                {
                    var item = tbl.CreateItem();
                    item.ShapeMarkKind = ShapeMarkKind.LineDependend;
                    item.PositionAtShapeLine = ShapeMarkLinePos.AtStartPosition;
                    item.KnittingElement = UnionKeKeyOrId.Parse("7818be39-6538-4128-8113-5dd8aca12807");
                    item.OffsetInUnitAtShapeLine = new Position<double>(0.30000000000000000, 0);
                    item.GradingPointKey = Key16.Parse("0");
                    item.OffsetInStitchesAtShapeLine = new Position<int>(1, 0);
                    item.Key = Key16.Parse("10002");
                    item.Alignment = ShapeSideAnchor.RightTop;
                    tbl.AddOrSet(item);
                }
            }
            #endregion
            #endregion

            #endregion

            #endregion
        }
    }
}
