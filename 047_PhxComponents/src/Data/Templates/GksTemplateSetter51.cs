/*
 * Writes one fixed grading template into the given shape collection. It adds a measurement, four
 * formulas, dimensioning entries, grading points with mirror and position dependencies, and two
 * fabric piece records. It then extends the shapes for fabric pieces 51 and 52 with new shape
 * lines and creates two new single shapes for pieces 65 and 67. All of these records point at each
 * other only through Key16 numbers. Formulas name measurement and formula keys, and dimensions
 * name a formula or measurement plus start and end grading points. Shape lines name grading
 * points, and base shape elements list shape line keys. One shape size id ties every size-specific
 * entry together: it is selected first, used by every size-specific entry, and looked up or
 * created before the shape-line part runs.
 */
namespace Phx.Components.Data.Templates;

using System.Collections.Generic;
using System.Linq;
using System;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

/// <summary>
/// GuidAttribute fixes the type's GUID, so Type.GUID reports this value for the class instead of
/// one generated from the type name; a copy of this class for another template needs its own value.
/// </summary>
[System.Runtime.InteropServices.Guid("E909C1CD-1A7F-4B62-93EE-854F2799D2DC")]
public sealed class GksTemplateSetter51 : IGksTemplateSetter
{
    /// <inheritdoc/>
    public void SetTemplateData(IShapeCollection shapeData)
    {
        // The same size id string appears in every size-specific entry below and in the size
        // lookup further down. Changing it here alone would leave those entries pointing at a
        // different size than the one selected.
        shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010C7E4-E9B8-4079-98F4-7AE8C32312A8");
        // The measurement table receives a single item here. Later formulas and dimensions refer
        // to it through key 5700, so the key and the size-specific length must stay in step with
        // those references.
        var measurementTable = shapeData.Grading.TableMeasurement;
        var item0 = measurementTable.CreateItem();
        // IsPrintOut is set only on this measurement item; no formula or dimensioning item in this
        // method sets it.
        item0.IsPrintOut = true;
        item0.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");   // de.dalranix.GradingKne
        // Key 5700 is what formula 18200 reads as [M5700], what formula 18900 subtracts as
        // [M5700], and what dimensioning item 5752 displays through MeasurementKey.
        item0.Key = Key16.Parse("5700");
        item0.Description = "gid:{27c87e65-03f1-45f2-a909-0c2ca49123a0}";
        // The size-specific record is created from the item itself and then added back to it. This
        // pattern is repeated for every measurement, formula and dimensioning item in the method.
        var sizeSpecificData = item0.CreateSizeSpecificMeasurementOrFormulaData();
        sizeSpecificData.ShapeSizeId = new Guid("6010C7E4-E9B8-4079-98F4-7AE8C32312A8");
        // 7.0 cm is the length stored for the base size. For example, formula 18900 = [M5200] −
        // [M5700] would give 23 if M5200 were 30, since 30 − 7 = 23.
        sizeSpecificData.LengthInCm = 7.0d;
        // The size-specific record is attached before the item is handed to the table, the same
        // order used for every item in this method.
        item0.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificData);
        measurementTable.AddOrSet(item0);

        // In every UsedMeasurementOrFormula list below, the flag is true for an [M…] token and
        // false for an [F…] token. Each list has one entry per M or F token, in the order the
        // tokens appear in the expression text.
        var formulaTable = shapeData.Grading.TableFormula;
        var itemF0 = formulaTable.CreateItem();
        // Formula 16500 doubles two other formulas and adds them. For example, F18200 = 21 and
        // F18300 = 19 give 21×2 + 19×2 = 80. Both referenced formulas are added to the table after
        // this one within the same method.
        itemF0.FormulaExpression = "[F18200]*2+[F18300]*2";
        // Two false flags, because both tokens in the expression are F tokens (18200 and 18300).
        itemF0.UsedMeasurementOrFormula = new[] {
            new UsedMeasurementOrFormulaReference(false, new Key16(18200)),
            new UsedMeasurementOrFormulaReference(false, new Key16(18300)),
        };
        itemF0.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");   // de.dalranix.GradingKne
        // Dimensioning item 16565 shows this formula on fabric piece 65 through its FormulaKey.
        itemF0.Key = Key16.Parse("16500");
        itemF0.Description = "gid:{23b25722-92bb-448f-9078-2a7b43669c98}";
        var sizeSpecificDataF0 = itemF0.CreateSizeSpecificMeasurementOrFormulaData();
        sizeSpecificDataF0.ShapeSizeId = new Guid("6010C7E4-E9B8-4079-98F4-7AE8C32312A8");
        // Every formula item gets -1.0 for the base size, while the measurement item above gets an
        // actual 7.0. Keep that split when adding formulas.
        sizeSpecificDataF0.LengthInCm = -1.0d;
        itemF0.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificDataF0);
        formulaTable.AddOrSet(itemF0);
        // itemF0 is reassigned to a fresh item from CreateItem once the previous one has been
        // stored. Each formula therefore needs its own CreateItem call rather than changing the
        // stored one.
        itemF0 = formulaTable.CreateItem();
        // The expression adds a square-root term to half of F16400 and subtracts the [P0.4] term.
        // Example with M5700 = 7 from the measurement table, M5600 = 40 and F16400 = 10: (40 −
        // 10)/2 = 15, √(49 + 225) = √274 ≈ 16.55, then 16.55 + 10/2 = 21.55 before the [P0.4] term
        // is subtracted.
        itemF0.FormulaExpression = "Sqrt(Pow([M5700],2)+Pow(([M5600]-[F16400])/2,2))+[F16400]/2-[P0.4]";
        // 16400 is listed twice because [F16400] occurs twice in the expression. The [P0.4] token
        // has no entry, since the list follows only M and F tokens.
        itemF0.UsedMeasurementOrFormula = new[] {
            new UsedMeasurementOrFormulaReference(true, new Key16(5700)),
            new UsedMeasurementOrFormulaReference(true, new Key16(5600)),
            new UsedMeasurementOrFormulaReference(false, new Key16(16400)),
            new UsedMeasurementOrFormulaReference(false, new Key16(16400)),
        };
        itemF0.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");   // de.dalranix.GradingKne
        // Key 18200 is read by formula 16500 and displayed on fabric piece 65 by dimensioning item
        // 18265.
        itemF0.Key = Key16.Parse("18200");
        itemF0.Description = "gid:{b319a93d-f588-4c7e-932c-182abff9b6cf}";
        var sizeSpecificDataF1 = itemF0.CreateSizeSpecificMeasurementOrFormulaData();
        sizeSpecificDataF1.ShapeSizeId = new Guid("6010C7E4-E9B8-4079-98F4-7AE8C32312A8");
        sizeSpecificDataF1.LengthInCm = -1.0d;
        itemF0.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificDataF1);
        formulaTable.AddOrSet(itemF0);
        itemF0 = formulaTable.CreateItem();
        // This expression has the same structure as 18200, but reads measurement 5800 instead of
        // 5700, formula 16100 instead of 16400, and subtracts [P0.3] instead of [P0.4].
        itemF0.FormulaExpression = "Sqrt(Pow([M5800],2)+Pow(([M5600]-[F16100])/2,2))+[F16100]/2-[P0.3]";
        // As with 18200, the repeated formula token (16100) gets two entries, in expression order.
        itemF0.UsedMeasurementOrFormula = new[] {
            new UsedMeasurementOrFormulaReference(true, new Key16(5800)),
            new UsedMeasurementOrFormulaReference(true, new Key16(5600)),
            new UsedMeasurementOrFormulaReference(false, new Key16(16100)),
            new UsedMeasurementOrFormulaReference(false, new Key16(16100)),
        };
        itemF0.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");   // de.dalranix.GradingKne
        // Key 18300 is used only by formula 16500 in this method. No dimensioning item below has
        // it as FormulaKey.
        itemF0.Key = Key16.Parse("18300");
        itemF0.Description = "gid:{0c75f80a-b397-4da8-998d-f74b41b9a9c0}";
        var sizeSpecificDataF2 = itemF0.CreateSizeSpecificMeasurementOrFormulaData();
        sizeSpecificDataF2.ShapeSizeId = new Guid("6010C7E4-E9B8-4079-98F4-7AE8C32312A8");
        sizeSpecificDataF2.LengthInCm = -1.0d;
        itemF0.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificDataF2);
        formulaTable.AddOrSet(itemF0);
        itemF0 = formulaTable.CreateItem();
        // This is a plain difference of two measurements. With M5200 = 30 and M5700 = 7, the
        // result is 23.
        itemF0.FormulaExpression = "[M5200]-[M5700]";
        itemF0.UsedMeasurementOrFormula = new[] {
            new UsedMeasurementOrFormulaReference(true, new Key16(5200)),
            new UsedMeasurementOrFormulaReference(true, new Key16(5700)),
        };
        itemF0.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");   // de.dalranix.GradingKne
        // Key 18900 is displayed on fabric piece 67 by dimensioning item 18967, and it is appended
        // to the "MeasurementSequence" metadata near the end of the method.
        itemF0.Key = Key16.Parse("18900");
        itemF0.Description = "gid:{e300289e-f08c-40ba-8acd-85fac4edfe00}";
        var sizeSpecificDataF3 = itemF0.CreateSizeSpecificMeasurementOrFormulaData();
        sizeSpecificDataF3.ShapeSizeId = new Guid("6010C7E4-E9B8-4079-98F4-7AE8C32312A8");
        sizeSpecificDataF3.LengthInCm = -1.0d;
        itemF0.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificDataF3);
        formulaTable.AddOrSet(itemF0);

        // In this table, each dimensioning key is its source formula or measurement key plus the
        // fabric piece key, because every source key ends in 00. For example, 16400 + 52 = 16452,
        // 7600 + 65 = 7665 and 7600 + 67 = 7667. This lets one measurement be dimensioned on
        // several pieces under distinct keys.
        var dimensioningTable = shapeData.Grading.TableDimensioning;
        var item8 = dimensioningTable.CreateItem();
        // Here every item with a FormulaKey sets IsHorizontal, and every item with a
        // MeasurementKey leaves it unset.
        item8.IsHorizontal = true;
        item8.FabricPieceKey = Key16.Parse("52");                                                          // Main body item 'Right fabric piece'
        item8.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");   // de.dalranix.GradingKne
        item8.Key = Key16.Parse("16452");
        item8.FormulaKey = Key16.Parse("16400");                                                           // Main body item 'New Formula = 16400'
        // The size-specific dimensioning record carries only the base size id; no other field on
        // it is set anywhere in this method.
        var sizeSpecificDataDim0 = item8.CreateSizeSpecificDimensioningData();
        sizeSpecificDataDim0.ShapeSizeId = new Guid("6010C7E4-E9B8-4079-98F4-7AE8C32312A8");
        item8.AddSizeSpecificDimensioningData(sizeSpecificDataDim0);
        // Each concrete record is one span from a start grading point to an end grading point,
        // with Factor 1.0 and an offset. An item may hold several spans, added one after another.
        var dimData0 = item8.CreateConcreteDimensioningData();
        dimData0.StartGradingPointKey = Key16.Parse("2365");                                               // Main body item 'BelowLine Unw L'
        // 2365 and 2366 are defined further down as mirror partners on fabric piece 52, so this
        // span joins the two.
        dimData0.EndGradingPointKey = Key16.Parse("2366");                                                 // Main body item 'BelowLine Unw R'
        dimData0.Factor = 1.0d;
        dimData0.Offset = 4.0d;                                                                            // The offset is in centimetres
        item8.AddConcreteDimensioningData(dimData0);
        dimensioningTable.AddOrSet(item8);
        // item8 and dimData0 are reused for each new table entry; every entry starts from a fresh
        // CreateItem or CreateConcreteDimensioningData call.
        item8 = dimensioningTable.CreateItem();
        item8.FabricPieceKey = Key16.Parse("52");                                                          // Main body item 'Right fabric piece'
        item8.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");   // de.dalranix.GradingKne
        // 5700 + 52 = 5752. This item shows the measurement that holds 7.0 cm for the base size.
        item8.Key = Key16.Parse("5752");
        item8.MeasurementKey = Key16.Parse("5700");                                                        // Main body item 'Measurement = 5700'
        var sizeSpecificDataDim1 = item8.CreateSizeSpecificDimensioningData();
        sizeSpecificDataDim1.ShapeSizeId = new Guid("6010C7E4-E9B8-4079-98F4-7AE8C32312A8");
        item8.AddSizeSpecificDimensioningData(sizeSpecificDataDim1);
        // A second span on the same item shares the start point 2352 but ends at 2364 instead of
        // 2366. Both spans use the same 4 cm offset.
        dimData0 = item8.CreateConcreteDimensioningData();
        dimData0.StartGradingPointKey = Key16.Parse("2352");                                               // Main body item 'Starting point'
        dimData0.EndGradingPointKey = Key16.Parse("2366");                                                 // Main body item 'BelowLine Unw R'
        dimData0.Factor = 1.0d;
        dimData0.Offset = 4.0d;                                                                            // The offset is in centimetres
        item8.AddConcreteDimensioningData(dimData0);
        dimData0 = item8.CreateConcreteDimensioningData();
        dimData0.StartGradingPointKey = Key16.Parse("2352");                                               // Main body item 'Starting point'
        dimData0.EndGradingPointKey = Key16.Parse("2364");                                                 // Main body item '2364 (Narrowing)'
        dimData0.Factor = 1.0d;
        dimData0.Offset = 4.0d;                                                                            // The offset is in centimetres
        item8.AddConcreteDimensioningData(dimData0);
        dimensioningTable.AddOrSet(item8);
        item8 = dimensioningTable.CreateItem();
        item8.IsHorizontal = true;
        item8.FabricPieceKey = Key16.Parse("65");                                                          // Armhole left item 'Front fabric piece'
        item8.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");   // de.dalranix.GradingKne
        // 18200 + 65 = 18265. Its two spans (15305→15307 and 15306→15308) both use a 1.5 cm
        // offset.
        item8.Key = Key16.Parse("18265");
        item8.FormulaKey = Key16.Parse("18200");                                                           // Armhole left item 'New Formula = 18200'
        var sizeSpecificDataDim2 = item8.CreateSizeSpecificDimensioningData();
        sizeSpecificDataDim2.ShapeSizeId = new Guid("6010C7E4-E9B8-4079-98F4-7AE8C32312A8");
        item8.AddSizeSpecificDimensioningData(sizeSpecificDataDim2);
        dimData0 = item8.CreateConcreteDimensioningData();
        dimData0.StartGradingPointKey = Key16.Parse("15305");                                              // Armhole left item '4. Pos. Welt (BelowLine L)'
        dimData0.EndGradingPointKey = Key16.Parse("15307");                                                // Armhole left item '4. Pos. Welt (BelowLine R)'
        dimData0.Factor = 1.0d;
        dimData0.Offset = 1.5d; // Armhole left item 'Offset = 1.5 [cm]' 
        item8.AddConcreteDimensioningData(dimData0);
        dimData0 = item8.CreateConcreteDimensioningData();
        dimData0.StartGradingPointKey = Key16.Parse("15306");                                              // Armhole left item '5. Neckpiece R/L (BelowLine R)'
        dimData0.EndGradingPointKey = Key16.Parse("15308");                                                // Armhole left item '5. Neckpiece R/L (BelowLine L)'
        dimData0.Factor = 1.0d;
        dimData0.Offset = 1.5d; // Armhole left item 'Offset = 1.5 [cm]' 
        item8.AddConcreteDimensioningData(dimData0);
        dimensioningTable.AddOrSet(item8);
        item8 = dimensioningTable.CreateItem();
        item8.FabricPieceKey = Key16.Parse("65");                                                          // Armhole left item 'Front fabric piece'
        item8.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");   // de.dalranix.GradingKne
        // 7600 + 65 = 7665. It has a single span from 15306 down to 15304 at 5 cm.
        item8.Key = Key16.Parse("7665");
        item8.MeasurementKey = Key16.Parse("7600");                                                        // Armhole left item 'Measurement = 7600'
        var sizeSpecificDataDim3 = item8.CreateSizeSpecificDimensioningData();
        sizeSpecificDataDim3.ShapeSizeId = new Guid("6010C7E4-E9B8-4079-98F4-7AE8C32312A8");
        item8.AddSizeSpecificDimensioningData(sizeSpecificDataDim3);
        dimData0 = item8.CreateConcreteDimensioningData();
        dimData0.StartGradingPointKey = Key16.Parse("15306");                                              // Armhole left item '5. Neckpiece R/L (BelowLine R)'
        dimData0.EndGradingPointKey = Key16.Parse("15304");                                                // Armhole left item '3. Pos. Bauch (BelowLine R)'
        dimData0.Factor = 1.0d;
        dimData0.Offset = 5.0d; // Armhole left item 'Offset = 5 [cm]' 
        item8.AddConcreteDimensioningData(dimData0);
        dimensioningTable.AddOrSet(item8);
        item8 = dimensioningTable.CreateItem();
        item8.IsHorizontal = true;
        item8.FabricPieceKey = Key16.Parse("65");                                                          // Armhole left item 'Front fabric piece'
        item8.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");   // de.dalranix.GradingKne
        // 16500 + 65 = 16565. It has three spans, and each one joins a grading point to its mirror
        // partner (15301/15302, 15303/15304, 15305/15306). The offsets are -4, 6 and 10 cm.
        item8.Key = Key16.Parse("16565");
        item8.FormulaKey = Key16.Parse("16500");                                                           // Armhole left item 'New Formula = 16500'
        var sizeSpecificDataDim4 = item8.CreateSizeSpecificDimensioningData();
        sizeSpecificDataDim4.ShapeSizeId = new Guid("6010C7E4-E9B8-4079-98F4-7AE8C32312A8");
        item8.AddSizeSpecificDimensioningData(sizeSpecificDataDim4);
        dimData0 = item8.CreateConcreteDimensioningData();
        dimData0.StartGradingPointKey = Key16.Parse("15301");                                              // Armhole left item '1. Pos. Arm-Anf (BelowLine R)'
        dimData0.EndGradingPointKey = Key16.Parse("15302");                                                // Armhole left item '2. Pos. Arm-End (BelowLine L)'
        dimData0.Factor = 1.0d;
        // The offset may be negative; -4 here against +6 and +10 on the later spans of the same
        // item.
        dimData0.Offset = -4.0d; // Armhole left item 'Offset = -4 [cm]' 
        item8.AddConcreteDimensioningData(dimData0);
        dimData0 = item8.CreateConcreteDimensioningData();
        dimData0.StartGradingPointKey = Key16.Parse("15303");                                              // Armhole left item '1. Pos. Schrg Anf (BelowLine L)'
        dimData0.EndGradingPointKey = Key16.Parse("15304");                                                // Armhole left item '3. Pos. Bauch (BelowLine R)'
        dimData0.Factor = 1.0d;
        dimData0.Offset = 6.0d; // Armhole left item 'Offset = 6 [cm]' 
        item8.AddConcreteDimensioningData(dimData0);
        dimData0 = item8.CreateConcreteDimensioningData();
        dimData0.StartGradingPointKey = Key16.Parse("15305");                                              // Armhole left item '4. Pos. Welt (BelowLine L)'
        dimData0.EndGradingPointKey = Key16.Parse("15306");                                                // Armhole left item '5. Neckpiece R/L (BelowLine R)'
        dimData0.Factor = 1.0d;
        dimData0.Offset = 10.0d; // Armhole left item 'Offset = 10 [cm]' 
        item8.AddConcreteDimensioningData(dimData0);
        dimensioningTable.AddOrSet(item8);
        item8 = dimensioningTable.CreateItem();
        item8.FabricPieceKey = Key16.Parse("65");                                                          // Armhole left item 'Front fabric piece'
        item8.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");   // de.dalranix.GradingKne
        // 6200 + 65 = 6265. Its three spans all start at 15301 and end at 15305, 15307 and 15308,
        // each with offset -4.
        item8.Key = Key16.Parse("6265");
        item8.MeasurementKey = Key16.Parse("6200");                                                        // Armhole left item 'Measurement = 6200'
        var sizeSpecificDataDim5 = item8.CreateSizeSpecificDimensioningData();
        sizeSpecificDataDim5.ShapeSizeId = new Guid("6010C7E4-E9B8-4079-98F4-7AE8C32312A8");
        item8.AddSizeSpecificDimensioningData(sizeSpecificDataDim5);
        dimData0 = item8.CreateConcreteDimensioningData();
        dimData0.StartGradingPointKey = Key16.Parse("15301");                                              // Armhole left item '1. Pos. Arm-Anf (BelowLine R)'
        dimData0.EndGradingPointKey = Key16.Parse("15305");                                                // Armhole left item '4. Pos. Welt (BelowLine L)'
        dimData0.Factor = 1.0d;
        dimData0.Offset = -4.0d; // Armhole left item 'Offset = -4 [cm]' 
        item8.AddConcreteDimensioningData(dimData0);
        dimData0 = item8.CreateConcreteDimensioningData();
        dimData0.StartGradingPointKey = Key16.Parse("15301");                                              // Armhole left item '1. Pos. Arm-Anf (BelowLine R)'
        dimData0.EndGradingPointKey = Key16.Parse("15307");                                                // Armhole left item '4. Pos. Welt (BelowLine R)'
        dimData0.Factor = 1.0d;
        dimData0.Offset = -4.0d; // Armhole left item 'Offset = -4 [cm]' 
        item8.AddConcreteDimensioningData(dimData0);
        dimData0 = item8.CreateConcreteDimensioningData();
        dimData0.StartGradingPointKey = Key16.Parse("15301");                                              // Armhole left item '1. Pos. Arm-Anf (BelowLine R)'
        dimData0.EndGradingPointKey = Key16.Parse("15308");                                                // Armhole left item '5. Neckpiece R/L (BelowLine L)'
        dimData0.Factor = 1.0d;
        dimData0.Offset = -4.0d; // Armhole left item 'Offset = -4 [cm]' 
        item8.AddConcreteDimensioningData(dimData0);
        dimensioningTable.AddOrSet(item8);
        item8 = dimensioningTable.CreateItem();
        item8.FabricPieceKey = Key16.Parse("67");                                                          // Armhole right item 'Back fabric piece'
        item8.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");   // de.dalranix.GradingKne
        // This item reuses measurement 7600 from item 7665, but on fabric piece 67, so its key
        // becomes 7667 instead of 7665.
        item8.Key = Key16.Parse("7667");
        item8.MeasurementKey = Key16.Parse("7600");                                                        // Armhole right item 'Measurement = 7600'
        var sizeSpecificDataDim6 = item8.CreateSizeSpecificDimensioningData();
        sizeSpecificDataDim6.ShapeSizeId = new Guid("6010C7E4-E9B8-4079-98F4-7AE8C32312A8");
        item8.AddSizeSpecificDimensioningData(sizeSpecificDataDim6);
        dimData0 = item8.CreateConcreteDimensioningData();
        dimData0.StartGradingPointKey = Key16.Parse("17306");                                              // Armhole right item '10. Nackenstück R'
        dimData0.EndGradingPointKey = Key16.Parse("17304");                                                // Armhole right item '8. Pos. Schrg Anf (BelowLine R)'
        dimData0.Factor = 1.0d;
        dimData0.Offset = 5.0d; // Armhole right item 'Offset = 5 [cm]' 
        item8.AddConcreteDimensioningData(dimData0);
        dimensioningTable.AddOrSet(item8);
        item8 = dimensioningTable.CreateItem();
        item8.IsHorizontal = true;
        item8.FabricPieceKey = Key16.Parse("67");                                                          // Armhole right item 'Back fabric piece'
        item8.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");   // de.dalranix.GradingKne
        // 18900 + 67 = 18967. Like 16565, its three spans each join mirror partners (17301/17302,
        // 17303/17304, 17305/17306). The offsets are -4, 4 and 8 cm.
        item8.Key = Key16.Parse("18967");
        item8.FormulaKey = Key16.Parse("18900");                                                           // Armhole right item 'New Formula = 18900'
        var sizeSpecificDataDim7 = item8.CreateSizeSpecificDimensioningData();
        sizeSpecificDataDim7.ShapeSizeId = new Guid("6010C7E4-E9B8-4079-98F4-7AE8C32312A8");
        item8.AddSizeSpecificDimensioningData(sizeSpecificDataDim7);
        dimData0 = item8.CreateConcreteDimensioningData();
        dimData0.StartGradingPointKey = Key16.Parse("17301");                                              // Armhole right item '7. Pos. Arm-Anf (BelowLine R)'
        dimData0.EndGradingPointKey = Key16.Parse("17302");                                                // Armhole right item '6. Pos. Arm-End (BelowLine L)'
        dimData0.Factor = 1.0d;
        dimData0.Offset = -4.0d; // Armhole right item 'Offset = -4 [cm]' 
        item8.AddConcreteDimensioningData(dimData0);
        dimData0 = item8.CreateConcreteDimensioningData();
        dimData0.StartGradingPointKey = Key16.Parse("17303");                                              // Armhole right item '7. Pos. Schrg Anf (BelowLine L)'
        dimData0.EndGradingPointKey = Key16.Parse("17304");                                                // Armhole right item '8. Pos. Schrg Anf (BelowLine R)'
        dimData0.Factor = 1.0d;
        dimData0.Offset = 4.0d; // Armhole right item 'Offset = 4 [cm]' 
        item8.AddConcreteDimensioningData(dimData0);
        dimData0 = item8.CreateConcreteDimensioningData();
        dimData0.StartGradingPointKey = Key16.Parse("17305");                                              // Armhole right item '9. Pos. Welt (BelowLine L)'
        dimData0.EndGradingPointKey = Key16.Parse("17306");                                                // Armhole right item '10. Nackenstück R'
        dimData0.Factor = 1.0d;
        dimData0.Offset = 8.0d; // Armhole right item 'Offset = 8 [cm]' 
        item8.AddConcreteDimensioningData(dimData0);
        dimensioningTable.AddOrSet(item8);
        item8 = dimensioningTable.CreateItem();
        item8.FabricPieceKey = Key16.Parse("67");                                                          // Armhole right item 'Back fabric piece'
        item8.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");   // de.dalranix.GradingKne
        // 6200 + 67 = 6267. This is the piece-67 counterpart of 6265: three spans from 17301 to
        // 17305, 17307 and 17308, all at -4.
        item8.Key = Key16.Parse("6267");
        item8.MeasurementKey = Key16.Parse("6200");                                                        // Armhole right item 'Measurement = 6200'
        var sizeSpecificDataDim8 = item8.CreateSizeSpecificDimensioningData();
        sizeSpecificDataDim8.ShapeSizeId = new Guid("6010C7E4-E9B8-4079-98F4-7AE8C32312A8");
        item8.AddSizeSpecificDimensioningData(sizeSpecificDataDim8);
        dimData0 = item8.CreateConcreteDimensioningData();
        dimData0.StartGradingPointKey = Key16.Parse("17301");                                              // Armhole right item '7. Pos. Arm-Anf (BelowLine R)'
        dimData0.EndGradingPointKey = Key16.Parse("17305");                                                // Armhole right item '9. Pos. Welt (BelowLine L)'
        dimData0.Factor = 1.0d;
        dimData0.Offset = -4.0d; // Armhole right item 'Offset = -4 [cm]' 
        item8.AddConcreteDimensioningData(dimData0);
        dimData0 = item8.CreateConcreteDimensioningData();
        dimData0.StartGradingPointKey = Key16.Parse("17301");                                              // Armhole right item '7. Pos. Arm-Anf (BelowLine R)'
        dimData0.EndGradingPointKey = Key16.Parse("17307");                                                // Armhole right item '1. Pos. Idenda (BelowLine L)'
        dimData0.Factor = 1.0d;
        dimData0.Offset = -4.0d; // Armhole right item 'Offset = -4 [cm]' 
        item8.AddConcreteDimensioningData(dimData0);
        dimData0 = item8.CreateConcreteDimensioningData();
        dimData0.StartGradingPointKey = Key16.Parse("17301");                                              // Armhole right item '7. Pos. Arm-Anf (BelowLine R)'
        dimData0.EndGradingPointKey = Key16.Parse("17308");                                                // Armhole right item '2. Pos. Schulter Anf (BelowLine L)'
        dimData0.Factor = 1.0d;
        dimData0.Offset = -4.0d; // Armhole right item 'Offset = -4 [cm]' 
        item8.AddConcreteDimensioningData(dimData0);
        dimensioningTable.AddOrSet(item8);

        // Most grading points below carry a Mirror dependency on the vertical axis that names a
        // partner, and the partner names it back (1363↔1364, 2365↔2366, 15303↔15304 and so on).
        // Removing one side leaves the other naming a point that no longer mirrors it.
        var gradingPointTable = shapeData.Grading.TableGradingPoint;
        var itemG0 = gradingPointTable.CreateItem();
        itemG0.FabricPieceKey = Key16.Parse("51");
        // Each dependency is created from its own grading point item with a kind, filled in, then
        // added with AddDependency. One item can take several dependencies this way.
        var dependency = itemG0.CreateDependency(GradingPointDependendyKind.Mirror);
        dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        dependency.KindMirrorGradingPointMirrored = Key16.Parse("1364");
        itemG0.AddDependency(dependency);
        itemG0.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");   // de.dalranix.GradingKne
        // The key is assigned after the dependencies are added. The items below vary in where the
        // key and the control id are set within each block.
        itemG0.Key = Key16.Parse("1363");
        gradingPointTable.AddOrSet(itemG0);
        itemG0 = gradingPointTable.CreateItem();
        itemG0.FabricPieceKey = Key16.Parse("51");
        dependency = itemG0.CreateDependency(GradingPointDependendyKind.Mirror);
        dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        dependency.KindMirrorGradingPointMirrored = Key16.Parse("1366");
        itemG0.AddDependency(dependency);
        itemG0.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");   // de.dalranix.GradingKne
        itemG0.Key = Key16.Parse("1365");
        gradingPointTable.AddOrSet(itemG0);
        itemG0 = gradingPointTable.CreateItem();
        itemG0.FabricPieceKey = Key16.Parse("51");
        dependency = itemG0.CreateDependency(GradingPointDependendyKind.Mirror);
        dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        dependency.KindMirrorGradingPointMirrored = Key16.Parse("1363");
        itemG0.AddDependency(dependency);
        itemG0.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");   // de.dalranix.GradingKne
        itemG0.Key = Key16.Parse("1364");
        gradingPointTable.AddOrSet(itemG0);
        itemG0 = gradingPointTable.CreateItem();
        itemG0.FabricPieceKey = Key16.Parse("51");
        dependency = itemG0.CreateDependency(GradingPointDependendyKind.Mirror);
        dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        dependency.KindMirrorGradingPointMirrored = Key16.Parse("1365");
        itemG0.AddDependency(dependency);
        itemG0.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");   // de.dalranix.GradingKne
        itemG0.Key = Key16.Parse("1366");
        gradingPointTable.AddOrSet(itemG0);
        // From here, the points belong to fabric piece 52; their keys match the start and end
        // points used by dimensioning items 16452 and 5752.
        itemG0 = gradingPointTable.CreateItem();
        itemG0.FabricPieceKey = Key16.Parse("52");
        dependency = itemG0.CreateDependency(GradingPointDependendyKind.Mirror);
        dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        dependency.KindMirrorGradingPointMirrored = Key16.Parse("2366");
        itemG0.AddDependency(dependency);
        itemG0.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");   // de.dalranix.GradingKne
        itemG0.Key = Key16.Parse("2365");
        gradingPointTable.AddOrSet(itemG0);
        itemG0 = gradingPointTable.CreateItem();
        itemG0.FabricPieceKey = Key16.Parse("52");
        dependency = itemG0.CreateDependency(GradingPointDependendyKind.Mirror);
        dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        dependency.KindMirrorGradingPointMirrored = Key16.Parse("2364");
        itemG0.AddDependency(dependency);
        itemG0.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");   // de.dalranix.GradingKne
        itemG0.Key = Key16.Parse("2363");
        gradingPointTable.AddOrSet(itemG0);
        itemG0 = gradingPointTable.CreateItem();
        itemG0.FabricPieceKey = Key16.Parse("52");
        dependency = itemG0.CreateDependency(GradingPointDependendyKind.Mirror);
        dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        dependency.KindMirrorGradingPointMirrored = Key16.Parse("2365");
        itemG0.AddDependency(dependency);
        itemG0.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");   // de.dalranix.GradingKne
        itemG0.Key = Key16.Parse("2366");
        gradingPointTable.AddOrSet(itemG0);
        itemG0 = gradingPointTable.CreateItem();
        itemG0.FabricPieceKey = Key16.Parse("52");
        dependency = itemG0.CreateDependency(GradingPointDependendyKind.Mirror);
        dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        dependency.KindMirrorGradingPointMirrored = Key16.Parse("2363");
        itemG0.AddDependency(dependency);
        itemG0.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");   // de.dalranix.GradingKne
        // Point 2364 gets a second dependency, a Position on the vertical axis tied to 65483.
        // Point 65483 in turn has a vertical Position dependency back on 2364.
        dependency = itemG0.CreateDependency(GradingPointDependendyKind.Position);
        dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        dependency.KindPositionGradingPoint = Key16.Parse("65483");
        itemG0.AddDependency(dependency);
        itemG0.Key = Key16.Parse("2364");
        gradingPointTable.AddOrSet(itemG0);
        itemG0 = gradingPointTable.CreateItem();
        itemG0.FabricPieceKey = Key16.Parse("52");
        // This point and 2302 use a different ShapeTypeControlId from the other grading points in
        // this method.
        itemG0.ShapeTypeControlId = Guid.Parse("FAB3E5C5-D239-47F2-90CF-18E681800A56");   // de.dalranix.Stoffschluessel
        // FixSetToThis is also set on 65470 and 65468, one point per fabric piece. In all three
        // cases the key equals 65535 minus the fabric piece key: 65535 − 52 = 65483, 65535 − 65 =
        // 65470, 65535 − 67 = 65468.
        itemG0.OriginKind = OriginKind.FixSetToThis;
        dependency = itemG0.CreateDependency(GradingPointDependendyKind.Position);
        // This Position dependency sets no Orientation, unlike the second one below it, which is
        // restricted to the vertical axis.
        dependency.KindPositionGradingPoint = Key16.Parse("2301");
        itemG0.AddDependency(dependency);
        dependency = itemG0.CreateDependency(GradingPointDependendyKind.Position);
        dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        dependency.KindPositionGradingPoint = Key16.Parse("2364");
        itemG0.AddDependency(dependency);
        itemG0.Key = Key16.Parse("65483");
        gradingPointTable.AddOrSet(itemG0);
        itemG0 = gradingPointTable.CreateItem();
        itemG0.FabricPieceKey = Key16.Parse("52");
        dependency = itemG0.CreateDependency(GradingPointDependendyKind.Mirror);
        dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        dependency.KindMirrorGradingPointMirrored = Key16.Parse("2362");
        itemG0.AddDependency(dependency);
        itemG0.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");   // de.dalranix.GradingKne
        itemG0.Key = Key16.Parse("2361");
        gradingPointTable.AddOrSet(itemG0);
        itemG0 = gradingPointTable.CreateItem();
        itemG0.FabricPieceKey = Key16.Parse("52");
        dependency = itemG0.CreateDependency(GradingPointDependendyKind.Mirror);
        dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        dependency.KindMirrorGradingPointMirrored = Key16.Parse("2361");
        itemG0.AddDependency(dependency);
        itemG0.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");   // de.dalranix.GradingKne
        // Besides mirroring 2361, point 2362 is positioned from 2302, and 2302 is positioned from
        // 2362 in turn.
        dependency = itemG0.CreateDependency(GradingPointDependendyKind.Position);
        dependency.KindPositionGradingPoint = Key16.Parse("2302");
        itemG0.AddDependency(dependency);
        itemG0.Key = Key16.Parse("2362");
        gradingPointTable.AddOrSet(itemG0);
        itemG0 = gradingPointTable.CreateItem();
        itemG0.FabricPieceKey = Key16.Parse("52");
        dependency = itemG0.CreateDependency(GradingPointDependendyKind.Mirror);
        dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        // Point 2302 mirrors 2301 rather than 2362, and takes its position from 2362 through the
        // next dependency.
        dependency.KindMirrorGradingPointMirrored = Key16.Parse("2301");
        itemG0.AddDependency(dependency);
        itemG0.ShapeTypeControlId = Guid.Parse("FAB3E5C5-D239-47F2-90CF-18E681800A56");   // de.dalranix.Stoffschluessel
        dependency = itemG0.CreateDependency(GradingPointDependendyKind.Position);
        dependency.KindPositionGradingPoint = Key16.Parse("2362");
        itemG0.AddDependency(dependency);
        itemG0.Key = Key16.Parse("2302");
        gradingPointTable.AddOrSet(itemG0);
        itemG0 = gradingPointTable.CreateItem();
        itemG0.FabricPieceKey = Key16.Parse("65");
        itemG0.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");   // de.dalranix.GradingKne
        // This is the fixed origin for fabric piece 65. The shape mark with key 1 on the new
        // piece-65 shape is anchored to this same point 65470.
        itemG0.OriginKind = OriginKind.FixSetToThis;
        dependency = itemG0.CreateDependency(GradingPointDependendyKind.Position);
        dependency.KindPositionGradingPoint = Key16.Parse("15301");
        itemG0.AddDependency(dependency);
        itemG0.Key = Key16.Parse("65470");
        gradingPointTable.AddOrSet(itemG0);
        itemG0 = gradingPointTable.CreateItem();
        itemG0.FabricPieceKey = Key16.Parse("65");
        // 15301 mirrors 15302 and also takes its position from the origin point 65470, which in
        // turn is positioned from 15301.
        dependency = itemG0.CreateDependency(GradingPointDependendyKind.Mirror);
        dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        dependency.KindMirrorGradingPointMirrored = Key16.Parse("15302");
        itemG0.AddDependency(dependency);
        itemG0.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");   // de.dalranix.GradingKne
        dependency = itemG0.CreateDependency(GradingPointDependendyKind.Position);
        dependency.KindPositionGradingPoint = Key16.Parse("65470");
        itemG0.AddDependency(dependency);
        itemG0.Key = Key16.Parse("15301");
        gradingPointTable.AddOrSet(itemG0);
        itemG0 = gradingPointTable.CreateItem();
        itemG0.FabricPieceKey = Key16.Parse("65");
        dependency = itemG0.CreateDependency(GradingPointDependendyKind.Mirror);
        dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        dependency.KindMirrorGradingPointMirrored = Key16.Parse("15304");
        itemG0.AddDependency(dependency);
        itemG0.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");   // de.dalranix.GradingKne
        itemG0.Key = Key16.Parse("15303");
        gradingPointTable.AddOrSet(itemG0);
        itemG0 = gradingPointTable.CreateItem();
        itemG0.FabricPieceKey = Key16.Parse("65");
        dependency = itemG0.CreateDependency(GradingPointDependendyKind.Mirror);
        dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        dependency.KindMirrorGradingPointMirrored = Key16.Parse("15301");
        itemG0.AddDependency(dependency);
        itemG0.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");   // de.dalranix.GradingKne
        itemG0.Key = Key16.Parse("15302");
        gradingPointTable.AddOrSet(itemG0);
        itemG0 = gradingPointTable.CreateItem();
        itemG0.FabricPieceKey = Key16.Parse("65");
        dependency = itemG0.CreateDependency(GradingPointDependendyKind.Mirror);
        dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        dependency.KindMirrorGradingPointMirrored = Key16.Parse("15303");
        itemG0.AddDependency(dependency);
        itemG0.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");   // de.dalranix.GradingKne
        itemG0.Key = Key16.Parse("15304");
        gradingPointTable.AddOrSet(itemG0);
        itemG0 = gradingPointTable.CreateItem();
        itemG0.FabricPieceKey = Key16.Parse("65");
        dependency = itemG0.CreateDependency(GradingPointDependendyKind.Mirror);
        dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        dependency.KindMirrorGradingPointMirrored = Key16.Parse("15306");
        itemG0.AddDependency(dependency);
        itemG0.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");   // de.dalranix.GradingKne
        itemG0.Key = Key16.Parse("15305");
        gradingPointTable.AddOrSet(itemG0);
        itemG0 = gradingPointTable.CreateItem();
        itemG0.FabricPieceKey = Key16.Parse("65");
        dependency = itemG0.CreateDependency(GradingPointDependendyKind.Mirror);
        dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        dependency.KindMirrorGradingPointMirrored = Key16.Parse("15305");
        itemG0.AddDependency(dependency);
        itemG0.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");   // de.dalranix.GradingKne
        itemG0.Key = Key16.Parse("15306");
        gradingPointTable.AddOrSet(itemG0);
        // 15307, 15308 and 15310 have no dependencies. The matching piece-67 points 17307 and
        // 17308 do mirror each other further down.
        itemG0 = gradingPointTable.CreateItem();
        itemG0.FabricPieceKey = Key16.Parse("65");
        itemG0.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");   // de.dalranix.GradingKne
        itemG0.Key = Key16.Parse("15307");
        gradingPointTable.AddOrSet(itemG0);
        itemG0 = gradingPointTable.CreateItem();
        itemG0.FabricPieceKey = Key16.Parse("65");
        itemG0.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");   // de.dalranix.GradingKne
        itemG0.Key = Key16.Parse("15308");
        gradingPointTable.AddOrSet(itemG0);
        itemG0 = gradingPointTable.CreateItem();
        itemG0.FabricPieceKey = Key16.Parse("65");
        itemG0.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");   // de.dalranix.GradingKne
        itemG0.Key = Key16.Parse("15310");
        gradingPointTable.AddOrSet(itemG0);
        itemG0 = gradingPointTable.CreateItem();
        itemG0.FabricPieceKey = Key16.Parse("67");
        itemG0.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");   // de.dalranix.GradingKne
        // This is the fixed origin for fabric piece 67, paired with 17301 in the same way that
        // 65470 is paired with 15301.
        itemG0.OriginKind = OriginKind.FixSetToThis;
        dependency = itemG0.CreateDependency(GradingPointDependendyKind.Position);
        dependency.KindPositionGradingPoint = Key16.Parse("17301");
        itemG0.AddDependency(dependency);
        itemG0.Key = Key16.Parse("65468");
        gradingPointTable.AddOrSet(itemG0);
        itemG0 = gradingPointTable.CreateItem();
        itemG0.FabricPieceKey = Key16.Parse("67");
        dependency = itemG0.CreateDependency(GradingPointDependendyKind.Mirror);
        dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        dependency.KindMirrorGradingPointMirrored = Key16.Parse("17302");
        itemG0.AddDependency(dependency);
        itemG0.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");   // de.dalranix.GradingKne
        dependency = itemG0.CreateDependency(GradingPointDependendyKind.Position);
        dependency.KindPositionGradingPoint = Key16.Parse("65468");
        itemG0.AddDependency(dependency);
        itemG0.Key = Key16.Parse("17301");
        gradingPointTable.AddOrSet(itemG0);
        itemG0 = gradingPointTable.CreateItem();
        itemG0.FabricPieceKey = Key16.Parse("67");
        dependency = itemG0.CreateDependency(GradingPointDependendyKind.Mirror);
        dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        dependency.KindMirrorGradingPointMirrored = Key16.Parse("17304");
        itemG0.AddDependency(dependency);
        itemG0.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");   // de.dalranix.GradingKne
        itemG0.Key = Key16.Parse("17303");
        gradingPointTable.AddOrSet(itemG0);
        itemG0 = gradingPointTable.CreateItem();
        itemG0.FabricPieceKey = Key16.Parse("67");
        dependency = itemG0.CreateDependency(GradingPointDependendyKind.Mirror);
        dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        dependency.KindMirrorGradingPointMirrored = Key16.Parse("17301");
        itemG0.AddDependency(dependency);
        itemG0.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");   // de.dalranix.GradingKne
        itemG0.Key = Key16.Parse("17302");
        gradingPointTable.AddOrSet(itemG0);
        itemG0 = gradingPointTable.CreateItem();
        itemG0.FabricPieceKey = Key16.Parse("67");
        dependency = itemG0.CreateDependency(GradingPointDependendyKind.Mirror);
        dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        dependency.KindMirrorGradingPointMirrored = Key16.Parse("17303");
        itemG0.AddDependency(dependency);
        itemG0.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");   // de.dalranix.GradingKne
        itemG0.Key = Key16.Parse("17304");
        gradingPointTable.AddOrSet(itemG0);
        itemG0 = gradingPointTable.CreateItem();
        itemG0.FabricPieceKey = Key16.Parse("67");
        dependency = itemG0.CreateDependency(GradingPointDependendyKind.Mirror);
        dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        dependency.KindMirrorGradingPointMirrored = Key16.Parse("17306");
        itemG0.AddDependency(dependency);
        itemG0.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");   // de.dalranix.GradingKne
        itemG0.Key = Key16.Parse("17305");
        gradingPointTable.AddOrSet(itemG0);
        itemG0 = gradingPointTable.CreateItem();
        itemG0.FabricPieceKey = Key16.Parse("67");
        dependency = itemG0.CreateDependency(GradingPointDependendyKind.Mirror);
        dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        dependency.KindMirrorGradingPointMirrored = Key16.Parse("17305");
        itemG0.AddDependency(dependency);
        itemG0.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");   // de.dalranix.GradingKne
        itemG0.Key = Key16.Parse("17306");
        gradingPointTable.AddOrSet(itemG0);
        // Piece 67 has 17307↔17308 as a mirror pair, which piece 65 does not have for 15307/15308.
        itemG0 = gradingPointTable.CreateItem();
        itemG0.FabricPieceKey = Key16.Parse("67");
        dependency = itemG0.CreateDependency(GradingPointDependendyKind.Mirror);
        dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        dependency.KindMirrorGradingPointMirrored = Key16.Parse("17308");
        itemG0.AddDependency(dependency);
        itemG0.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");   // de.dalranix.GradingKne
        itemG0.Key = Key16.Parse("17307");
        gradingPointTable.AddOrSet(itemG0);
        itemG0 = gradingPointTable.CreateItem();
        itemG0.FabricPieceKey = Key16.Parse("67");
        dependency = itemG0.CreateDependency(GradingPointDependendyKind.Mirror);
        dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        dependency.KindMirrorGradingPointMirrored = Key16.Parse("17307");
        itemG0.AddDependency(dependency);
        itemG0.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");   // de.dalranix.GradingKne
        itemG0.Key = Key16.Parse("17308");
        gradingPointTable.AddOrSet(itemG0);

        // These two records describe fabric pieces 65 and 67. Their keys must match the
        // FabricPieceKey of the grading points, dimensions and new single shapes that refer to
        // them.
        var fabricPieceTable = shapeData.Grading.TableFabricPiece;
        var itemFP0 = fabricPieceTable.CreateItem();
        // Piece 65 is a RectangleElement at the Front, while piece 67 below is a ShapeElement at
        // position First.
        itemFP0.ShapeKind = SingleShapeKind.RectangleElement;
        itemFP0.PositionAtBody = SingleShapePositionAtBody.Front;
        itemFP0.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");   // de.dalranix.GradingKne
        itemFP0.VerticalReferenceGradingPointKey = Key16.Parse("15303");
        // Both pieces use the same linking row stitch length key, linking row position and
        // protection and fill ids; a change meant for both must be made in both blocks.
        itemFP0.LinkingRowStitchLengthKey = Key16.Parse("4200");
        itemFP0.LinkingRowPosition = LinkingRowPositionKind.AllLoops;
        itemFP0.ProtectionRowsRef.WithCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("89daf70e-31a5-471b-acd0-0c801bcc22b1");
        itemFP0.ProtectionRowsRef.WithoutCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("bc9b7399-2988-4d39-b70c-bdb283586409");
        itemFP0.FillKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("2d8cf4ba-6604-4f39-aeac-216c032b581c");
        itemFP0.Key = Key16.Parse("65");
        itemFP0.Name = "gid:{933953e6-e20e-4230-9eb8-803adc0381a0}";
        fabricPieceTable.AddOrSet(itemFP0);
        itemFP0 = fabricPieceTable.CreateItem();
        itemFP0.ShapeKind = SingleShapeKind.ShapeElement;
        itemFP0.PositionAtBody = SingleShapePositionAtBody.First;
        itemFP0.ShapeTypeControlId = Guid.Parse("C7F2D339-B3A8-4122-9E8E-B33A28F7B109");   // de.dalranix.GradingKne
        itemFP0.VerticalReferenceGradingPointKey = Key16.Parse("17303");
        // CountOfPiecesToKnit is set only on piece 67; piece 65 leaves it unset.
        itemFP0.CountOfPiecesToKnit = 2;
        itemFP0.LinkingRowStitchLengthKey = Key16.Parse("4200");
        itemFP0.LinkingRowPosition = LinkingRowPositionKind.AllLoops;
        itemFP0.ProtectionRowsRef.WithCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("89daf70e-31a5-471b-acd0-0c801bcc22b1");
        itemFP0.ProtectionRowsRef.WithoutCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("bc9b7399-2988-4d39-b70c-bdb283586409");
        itemFP0.FillKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("2d8cf4ba-6604-4f39-aeac-216c032b581c");
        itemFP0.Key = Key16.Parse("67");
        itemFP0.Name = "gid:{a02681f2-7730-44b7-a90d-eacadef83e1b}";
        fabricPieceTable.AddOrSet(itemFP0);

        // If no "MeasurementSequence" metadata exists yet, a new item with an empty List<Key16> is
        // used. Otherwise the stored item is reused.
        var metaDataItem = shapeData.MetaData.GetCustomMetaData("MeasurementSequence") ?? new CustomMetaDataItem { Value = new List<Key16>() };
        // If the stored Value is not a List<Key16>, the as cast yields null, and the AddRange call
        // below throws a NullReferenceException.
        var measurementSequence = metaDataItem.Value as List<Key16>;
        // AddRange appends without checking for duplicates. Running this method twice on the same
        // collection leaves 18900 in the list twice.
        measurementSequence!.AddRange([
            new Key16(18900)
        ]);
        // The list is written back under the same name wrapped in a new CustomMetaDataItem. When
        // the item was found above, that list is the one already held by the stored item, extended
        // in place.
        shapeData.MetaData.SetCustomMetaData("MeasurementSequence", new CustomMetaDataItem { Value = measurementSequence });

        // Guid comparison is by value, so the upper-case text parses to the same Guid as any other
        // casing of these hex digits.
        var shapeSize = shapeData.ShapeSizes.FirstOrDefault(size => size.Id == Guid.Parse("6010C7E4-E9B8-4079-98F4-7AE8C32312A8"));
        if (shapeSize == null)
        {
            // When the base size is missing, it is created as "M", marked IsBase and given the id
            // used by every size-specific entry above.
            shapeSize = shapeData.CreateShapeSize("M");
            shapeSize.IsBase = true;
            shapeSize.Id = Guid.Parse("6010C7E4-E9B8-4079-98F4-7AE8C32312A8");
        }

        // The base size must already contain a single shape for fabric piece 51. Otherwise
        // FirstOrDefault returns null and reading BaseShapeElement throws a
        // NullReferenceException.
        var newShapeElement = shapeSize.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 51);
        var baseShapeElement = newShapeElement.BaseShapeElement;

        // The anchor is the first existing line key that is a multiple of 200, meaning the
        // hundreds part is even. For example, 36200 = 181 × 200 qualifies, while 36300 leaves a
        // remainder of 100. If none qualifies, FirstOrDefault yields the default Key16, and both
        // inserts receive that.
        var baseShapeKey = baseShapeElement.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
        // The odd-hundred keys 36300 and 36500 are placed through InsertShapeLineKey at the
        // anchor, in the order shown. The even-hundred keys follow through AddShapeLineKey.
        baseShapeElement.InsertShapeLineKey(new Key16(36300), baseShapeKey);
        baseShapeElement.InsertShapeLineKey(new Key16(36500), baseShapeKey);
        baseShapeElement.AddShapeLineKey(new Key16(36400));
        baseShapeElement.AddShapeLineKey(new Key16(36600));

        // The new lines go into the existing piece-51 shape's own line table. Their keys are the
        // ones just listed on its base element.
        var shapeLine = newShapeElement.TableShapeLine;
        // Each line's key is its grading point's last three digits times 100: 1363 → 36300, 1366 →
        // 36600. Piece 52 follows the same rule (2361 → 36100), and so do pieces 65 and 67 (15310
        // → 31000, 17301 → 30100).
        var item1 = shapeLine.CreateItem();
        item1.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
        item1.LineSteppingXInStitches = 0;
        item1.LineSteppingYInStitches = 0;
        item1.SteppingFactor = 0;
        item1.LineSizeXInStitches = -8;
        item1.LineSizeYInStitches = -9;
        // Both sizes are given in stitches and centimetres. Here -8 stitches across and -9 down
        // are both paired with -2.169 cm.
        item1.LineSizeXInCm = -2.169d;
        item1.LineSizeYInCm = -2.169d;
        item1.SteppingFactorHandKnitting = 0;
        item1.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
        item1.IsDynamicLineFunction = true;
        item1.GradingPointKey = Key16.Parse("1363");
        // The curve parameters are set only on the narrowing (JCurve) lines; the bind-off lines
        // below set a BindOffKnittingElement instead.
        item1.CurveParameterForMainLine.StepWidthNarrowing = 2;
        item1.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
        item1.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
        item1.Key = Key16.Parse("36300");
        item1.ItemColor = new DataColor("#ffc04000");
        shapeLine.AddOrSet(item1);
        item1 = shapeLine.CreateItem();
        item1.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
        // Lines with an even hundreds digit (36400, 36600 and so on) set LineLocation.RightHalf.
        // Lines with an odd one leave it at its default. Their grading points are the mirror pairs
        // from the grading point table, such as 1363 with 1364.
        item1.LineLocationForMainLine = LineLocation.RightHalf;
        item1.LineSteppingXInStitches = 0;
        item1.LineSteppingYInStitches = 0;
        item1.SteppingFactor = 0;
        item1.LineSizeXInStitches = -8;
        item1.LineSizeYInStitches = -9;
        item1.LineSizeXInCm = -2.169d;
        item1.LineSizeYInCm = -2.169d;
        item1.SteppingFactorHandKnitting = 0;
        item1.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
        item1.IsDynamicLineFunction = true;
        item1.GradingPointKey = Key16.Parse("1364");
        item1.CurveParameterForMainLine.StepWidthNarrowing = 2;
        item1.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
        item1.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
        item1.Key = Key16.Parse("36400");
        item1.ItemColor = new DataColor("#ff8c632b");
        shapeLine.AddOrSet(item1);
        item1 = shapeLine.CreateItem();
        // The bind-off lines are 12 stitches (4 cm) wide with no height, unlike the diagonal
        // narrowing lines above.
        item1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
        item1.LineSteppingXInStitches = 0;
        item1.LineSteppingYInStitches = 0;
        item1.SteppingFactor = 0;
        item1.LineSizeXInStitches = -12;
        item1.LineSizeYInStitches = 0;
        item1.LineSizeXInCm = -4.0d;
        item1.LineSizeYInCm = 0.0d;
        item1.SteppingFactorHandKnitting = 0;
        item1.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
        item1.IsDynamicLineFunction = true;
        // Both piece-51 bind-off lines use this element id; piece 52's bind-off lines below use a
        // different id.
        item1.BindOffKnittingElement = UnionKeKeyOrId.Parse("ae9bad31-0736-454a-b00b-976460f0585b");
        item1.GradingPointKey = Key16.Parse("1365");
        item1.Key = Key16.Parse("36500");
        item1.ItemColor = new DataColor("#ffc04000");
        shapeLine.AddOrSet(item1);
        item1 = shapeLine.CreateItem();
        item1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
        item1.LineLocationForMainLine = LineLocation.RightHalf;
        item1.LineSteppingXInStitches = 0;
        item1.LineSteppingYInStitches = 0;
        item1.SteppingFactor = 0;
        item1.LineSizeXInStitches = -12;
        item1.LineSizeYInStitches = 0;
        item1.LineSizeXInCm = -4.0d;
        item1.LineSizeYInCm = 0.0d;
        item1.SteppingFactorHandKnitting = 0;
        item1.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
        item1.IsDynamicLineFunction = true;
        item1.BindOffKnittingElement = UnionKeKeyOrId.Parse("ae9bad31-0736-454a-b00b-976460f0585b");
        item1.GradingPointKey = Key16.Parse("1366");
        item1.Key = Key16.Parse("36600");
        item1.ItemColor = new DataColor("#ff8c632b");
        shapeLine.AddOrSet(item1);

        // The same lookup as for piece 51 is repeated for piece 52, with the same requirement that
        // the shape already exists in the base size.
        var newShapeElementR = shapeSize.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 52);
        var baseShapeElementR = newShapeElementR.BaseShapeElement;
        // The anchor is recomputed on piece 52's own base element, so it does not depend on the
        // keys just added to piece 51.
        baseShapeKey = baseShapeElementR.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
        // Three keys are inserted at one anchor, in the order 36500, 36300, 36100. This is the
        // reverse of their numeric order.
        baseShapeElementR.InsertShapeLineKey(new Key16(36500), baseShapeKey);
        baseShapeElementR.InsertShapeLineKey(new Key16(36300), baseShapeKey);
        baseShapeElementR.InsertShapeLineKey(new Key16(36100), baseShapeKey);
        // The right-half partners are appended in the matching reverse order: 36600, 36400, 36200.
        baseShapeElementR.AddShapeLineKey(new Key16(36600));
        baseShapeElementR.AddShapeLineKey(new Key16(36400));
        baseShapeElementR.AddShapeLineKey(new Key16(36200));

        var shapeLineR = newShapeElementR.TableShapeLine;
        item1 = shapeLineR.CreateItem();
        item1.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
        item1.LineSteppingXInStitches = 0;
        item1.LineSteppingYInStitches = 0;
        item1.SteppingFactor = 0;
        item1.LineSizeXInStitches = -10;
        item1.LineSizeYInStitches = -10;
        item1.LineSizeXInCm = -2.5d;
        item1.LineSizeYInCm = -2.0d;
        item1.SteppingFactorHandKnitting = 0;
        item1.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
        item1.IsDynamicLineFunction = true;
        item1.GradingPointKey = Key16.Parse("2365");
        item1.CurveParameterForMainLine.StepWidthNarrowing = 2;
        item1.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
        // The piece-52 narrowing lines use MinStepHeightAtEnd 4, where piece 51 used 2. They are
        // also 10 stitches in both directions, with -2.5 cm and -2.0 cm.
        item1.CurveParameterForMainLine.MinStepHeightAtEnd = 4;
        item1.Key = Key16.Parse("36500");
        item1.ItemColor = new DataColor("#ff80c0c0");
        shapeLineR.AddOrSet(item1);
        item1 = shapeLineR.CreateItem();
        item1.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
        item1.LineLocationForMainLine = LineLocation.RightHalf;
        item1.LineSteppingXInStitches = 0;
        item1.LineSteppingYInStitches = 0;
        item1.SteppingFactor = 0;
        item1.LineSizeXInStitches = -10;
        item1.LineSizeYInStitches = -10;
        item1.LineSizeXInCm = -2.5d;
        item1.LineSizeYInCm = -2.0d;
        item1.SteppingFactorHandKnitting = 0;
        item1.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
        item1.IsDynamicLineFunction = true;
        item1.GradingPointKey = Key16.Parse("2366");
        item1.CurveParameterForMainLine.StepWidthNarrowing = 2;
        item1.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
        item1.CurveParameterForMainLine.MinStepHeightAtEnd = 4;
        item1.Key = Key16.Parse("36600");
        item1.ItemColor = new DataColor("#ffff40c0");
        shapeLineR.AddOrSet(item1);
        item1 = shapeLineR.CreateItem();
        item1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
        item1.LineSteppingXInStitches = 0;
        // The four remaining piece-52 lines set 38 rows of Y stepping and leave SteppingFactor
        // unset, unlike every piece-51 line.
        item1.LineSteppingYInStitches = 38;
        item1.LineSizeXInStitches = -8;
        item1.LineSizeYInStitches = 0;
        // 8 stitches are given as 2.8 cm here, while piece 51's bind-off used 12 stitches for 4
        // cm.
        item1.LineSizeXInCm = -2.8;
        item1.LineSizeYInCm = 0.0d;
        item1.SteppingFactorHandKnitting = 0;
        item1.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
        item1.IsDynamicLineFunction = true;
        item1.BindOffKnittingElement = UnionKeKeyOrId.Parse("a25a32c6-7a75-421e-9728-eeb5aa642bc3");
        item1.GradingPointKey = Key16.Parse("2363");
        item1.Key = Key16.Parse("36300");
        item1.ItemColor = new DataColor("#ffc04000");
        shapeLineR.AddOrSet(item1);
        item1 = shapeLineR.CreateItem();
        item1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
        item1.LineLocationForMainLine = LineLocation.RightHalf;
        item1.LineSteppingXInStitches = 0;
        item1.LineSteppingYInStitches = 38;
        item1.LineSizeXInStitches = -8;
        item1.LineSizeYInStitches = 0;
        item1.LineSizeXInCm = -2.8;
        item1.LineSizeYInCm = 0.0d;
        item1.SteppingFactorHandKnitting = 0;
        item1.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
        item1.IsDynamicLineFunction = true;
        item1.BindOffKnittingElement = UnionKeKeyOrId.Parse("a25a32c6-7a75-421e-9728-eeb5aa642bc3");
        item1.GradingPointKey = Key16.Parse("2364");
        item1.Key = Key16.Parse("36400");
        item1.ItemColor = new DataColor("#ff8c632b");
        shapeLineR.AddOrSet(item1);
        // 36100 and 36200 set no ShapeLineFunctionType. They are vertical only: -36 stitches, or
        // -12 cm, downward.
        item1 = shapeLineR.CreateItem();
        item1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
        item1.LineSteppingXInStitches = 0;
        item1.LineSteppingYInStitches = 38;
        item1.LineSizeXInStitches = 0;
        item1.LineSizeYInStitches = -36;
        item1.LineSizeXInCm = 0.0d;
        item1.LineSizeYInCm = -12.0d;
        item1.SteppingFactorHandKnitting = 0;
        item1.IsDynamicLineFunction = true;
        item1.GradingPointKey = Key16.Parse("2361");
        item1.Key = Key16.Parse("36100");
        item1.ItemColor = new DataColor("#ffc04000");
        shapeLineR.AddOrSet(item1);
        item1 = shapeLineR.CreateItem();
        item1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
        item1.LineLocationForMainLine = LineLocation.RightHalf;
        item1.LineSteppingXInStitches = 0;
        item1.LineSteppingYInStitches = 38;
        item1.LineSizeXInStitches = 0;
        item1.LineSizeYInStitches = -36;
        item1.LineSizeXInCm = 0.0d;
        item1.LineSizeYInCm = -12.0d;
        item1.SteppingFactorHandKnitting = 0;
        item1.IsDynamicLineFunction = true;
        item1.GradingPointKey = Key16.Parse("2362");
        item1.Key = Key16.Parse("36200");
        item1.ItemColor = new DataColor("#ff8c632b");
        shapeLineR.AddOrSet(item1);

        // A new single shape is created in the base size for fabric piece 65, the Front
        // RectangleElement from the fabric piece table. Its base element must be created before it
        // is read two lines below.
        var newShape = shapeData.CreateNewSingleShape(shapeSize);
        newShape.CreateBaseShapeElement();
        newShape.SetDimension(150, 190); // In mm
        newShape.ShapeInputType = ShapeInputType.Grading;
        newShape.FabricPieceKey = Key16.Parse("65");
        var baseShapeElement2 = newShape.BaseShapeElement;
        // MirrorKind.Left is set on both new shapes. Their default-location lines and RightHalf
        // lines pair up the same way as on pieces 51 and 52.
        baseShapeElement2.GeometryMirrorType = MirrorKind.Left;

        // The odd-hundred keys (30100–30700) are listed first, then the even ones (30200–31000).
        // Only piece 65 has 31000, which links to grading point 15310.
        baseShapeElement2.AddShapeLineKey(new Key16(30100));
        baseShapeElement2.AddShapeLineKey(new Key16(30300));
        baseShapeElement2.AddShapeLineKey(new Key16(30500));
        baseShapeElement2.AddShapeLineKey(new Key16(30700));
        baseShapeElement2.AddShapeLineKey(new Key16(30200));
        baseShapeElement2.AddShapeLineKey(new Key16(30400));
        baseShapeElement2.AddShapeLineKey(new Key16(30600));
        baseShapeElement2.AddShapeLineKey(new Key16(30800));
        baseShapeElement2.AddShapeLineKey(new Key16(31000));

        var shapeLine2 = newShape.TableShapeLine;
        // On both new shapes, every stitch count is three times its centimetre value. For example,
        // +72 stitches is 24 cm, 15 rows is 5 cm and 171 rows is 57 cm.
        item1 = shapeLine2.CreateItem();
        item1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
        item1.LineSteppingXInStitches = +72;
        item1.LineSteppingYInStitches = 0;
        item1.LineSizeXInStitches = +72;
        item1.LineSizeYInStitches = +0;
        item1.LineSizeXInCm = 24d;
        // The expression evaluates to 0.0 because its numerator is zero. A nonzero N would give N
        // / 36 / 0.6 × 10; for example, 18 gives 0.5 / 0.6 × 10 ≈ 8.33.
        item1.LineSizeYInCm = +0d / 36.0d / 0.6d * 10.0d;
        item1.SteppingFactorHandKnitting = 0;
        item1.IsDynamicLineFunction = true;
        item1.GradingPointKey = Key16.Parse("15301");
        item1.Key = Key16.Parse("30100");
        item1.FadeOut.Width = 0;
        // Each line on both new shapes explicitly sets fade-out width, filling id, stitch-length
        // border widths and border keys. A new line added here should set the same fields to
        // match.
        item1.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
        item1.StitchLengthBorderWidthFront = 0;
        item1.StitchLengthBorderWidthRear = 0;
        item1.StitchLengthBorderKeyFront = Key16.Empty;
        item1.StitchLengthBorderKeyRear = Key16.Empty;
        shapeLine2.AddOrSet(item1);
        item1 = shapeLine2.CreateItem();
        item1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
        item1.LineSteppingXInStitches = 0;
        item1.LineSteppingYInStitches = 15;
        item1.LineSizeXInStitches = 0;
        item1.LineSizeYInStitches = 15;
        item1.LineSizeXInCm = +0d;
        item1.LineSizeYInCm = 5d;
        item1.SteppingFactorHandKnitting = 0;
        item1.IsDynamicLineFunction = true;
        item1.GradingPointKey = Key16.Parse("15303");
        // 30300 and 30400 are the lines marked IsStartForMainLine on this shape; piece 67 marks
        // its 30300 and 30400 in the same way.
        item1.IsStartForMainLine = true;
        item1.Key = Key16.Parse("30300");
        item1.FadeOut.Width = 0;
        item1.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
        item1.StitchLengthBorderWidthFront = 0;
        item1.StitchLengthBorderWidthRear = 0;
        item1.StitchLengthBorderKeyFront = Key16.Empty;
        item1.StitchLengthBorderKeyRear = Key16.Empty;
        shapeLine2.AddOrSet(item1);
        item1 = shapeLine2.CreateItem();
        item1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
        // 30200 is the right-half partner of 30100, tied to grading point 15302, which mirrors
        // 15301.
        item1.LineLocationForMainLine = LineLocation.RightHalf;
        item1.LineSteppingXInStitches = 72;
        item1.LineSteppingYInStitches = 0;
        item1.LineSizeXInStitches = 72;
        item1.LineSizeYInStitches = 0;
        item1.LineSizeXInCm = 24d;
        item1.LineSizeYInCm = +0d / 36.0d / 0.6d * 10.0d;
        item1.SteppingFactorHandKnitting = 0;
        item1.IsDynamicLineFunction = true;
        item1.GradingPointKey = Key16.Parse("15302");
        item1.Key = Key16.Parse("30200");
        item1.ItemColor = new DataColor("#ffffffa4");
        item1.FadeOut.Width = 0;
        item1.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
        item1.StitchLengthBorderWidthFront = 0;
        item1.StitchLengthBorderWidthRear = 0;
        item1.StitchLengthBorderKeyFront = Key16.Empty;
        item1.StitchLengthBorderKeyRear = Key16.Empty;
        shapeLine2.AddOrSet(item1);
        item1 = shapeLine2.CreateItem();
        item1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
        item1.LineLocationForMainLine = LineLocation.RightHalf;
        item1.LineSteppingXInStitches = 0;
        item1.LineSteppingYInStitches = 15;
        item1.LineSizeXInStitches = 0;
        item1.LineSizeYInStitches = 15;
        item1.LineSizeXInCm = +0d;
        item1.LineSizeYInCm = 5d;
        item1.SteppingFactorHandKnitting = 0;
        item1.IsDynamicLineFunction = true;
        item1.GradingPointKey = Key16.Parse("15304");
        item1.IsStartForMainLine = true;
        item1.Key = Key16.Parse("30400");
        item1.ItemColor = new DataColor("#ffffffa4");
        item1.FadeOut.Width = 0;
        item1.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
        item1.StitchLengthBorderWidthFront = 0;
        item1.StitchLengthBorderWidthRear = 0;
        item1.StitchLengthBorderKeyFront = Key16.Empty;
        item1.StitchLengthBorderKeyRear = Key16.Empty;
        shapeLine2.AddOrSet(item1);
        item1 = shapeLine2.CreateItem();
        item1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
        item1.LineSteppingXInStitches = 0;
        item1.LineSteppingYInStitches = 171;
        item1.LineSizeXInStitches = 0;
        item1.LineSizeYInStitches = 171;
        item1.LineSizeXInCm = +0d;
        item1.LineSizeYInCm = 57d;
        item1.SteppingFactorHandKnitting = 0;
        item1.IsDynamicLineFunction = true;
        item1.GradingPointKey = Key16.Parse("15305");
        item1.Key = Key16.Parse("30500");
        item1.ItemColor = new DataColor("#ff4040e0");
        item1.FadeOut.Width = 0;
        item1.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
        item1.StitchLengthBorderWidthFront = 0;
        item1.StitchLengthBorderWidthRear = 0;
        item1.StitchLengthBorderKeyFront = Key16.Empty;
        item1.StitchLengthBorderKeyRear = Key16.Empty;
        shapeLine2.AddOrSet(item1);
        item1 = shapeLine2.CreateItem();
        item1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
        item1.LineLocationForMainLine = LineLocation.RightHalf;
        item1.LineSteppingXInStitches = 0;
        item1.LineSteppingYInStitches = 171;
        item1.LineSizeXInStitches = 0;
        item1.LineSizeYInStitches = 171;
        item1.LineSizeXInCm = +0d;
        item1.LineSizeYInCm = 57d;
        item1.SteppingFactorHandKnitting = 0;
        item1.IsDynamicLineFunction = true;
        item1.GradingPointKey = Key16.Parse("15306");
        item1.Key = Key16.Parse("30600");
        item1.ItemColor = new DataColor("#ff408080");
        item1.FadeOut.Width = 0;
        item1.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
        item1.StitchLengthBorderWidthFront = 0;
        item1.StitchLengthBorderWidthRear = 0;
        item1.StitchLengthBorderKeyFront = Key16.Empty;
        item1.StitchLengthBorderKeyRear = Key16.Empty;
        shapeLine2.AddOrSet(item1);
        item1 = shapeLine2.CreateItem();
        item1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
        // The three closing lines (30700, 30800, 31000) each step back 48 stitches. They use
        // WithoutFunction and do not set IsDynamicLineFunction.
        item1.LineSteppingXInStitches = -48;
        item1.LineSteppingYInStitches = 0;
        item1.LineSizeXInStitches = -48;
        item1.LineSizeYInStitches = 0;
        item1.LineSizeXInCm = -16d;
        item1.LineSizeYInCm = +0d / 36.0d / 0.6d * 10.0d;
        item1.SteppingFactorHandKnitting = 0;
        item1.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
        item1.GradingPointKey = Key16.Parse("15307");
        // Mark key 10001 on this line refers to the mark with that key in this shape's mark table,
        // placed at the line's end position.
        item1.AddShapeMarkKey(new Key16(10001));
        item1.Key = Key16.Parse("30700");
        item1.ItemColor = new DataColor("#ffc04000");
        item1.FadeOut.Width = 0;
        item1.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
        item1.StitchLengthBorderWidthFront = 0;
        item1.StitchLengthBorderWidthRear = 0;
        item1.StitchLengthBorderKeyFront = Key16.Empty;
        item1.StitchLengthBorderKeyRear = Key16.Empty;
        shapeLine2.AddOrSet(item1);
        item1 = shapeLine2.CreateItem();
        item1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
        item1.LineLocationForMainLine = LineLocation.RightHalf;
        item1.LineSteppingXInStitches = -48;
        item1.LineSteppingYInStitches = 0;
        item1.LineSizeXInStitches = -48;
        item1.LineSizeYInStitches = 0;
        item1.LineSizeXInCm = -16d;
        item1.LineSizeYInCm = 0.0d;
        item1.SteppingFactorHandKnitting = 0;
        item1.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
        item1.GradingPointKey = Key16.Parse("15308");
        item1.Key = Key16.Parse("30800");
        item1.ItemColor = new DataColor("#ff8c632b");
        item1.FadeOut.Width = 0;
        item1.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
        item1.StitchLengthBorderWidthFront = 0;
        item1.StitchLengthBorderWidthRear = 0;
        item1.StitchLengthBorderKeyFront = Key16.Empty;
        item1.StitchLengthBorderKeyRear = Key16.Empty;
        shapeLine2.AddOrSet(item1);
        item1 = shapeLine2.CreateItem();
        item1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
        item1.LineLocationForMainLine = LineLocation.RightHalf;
        item1.LineSteppingXInStitches = -48;
        item1.LineSteppingYInStitches = 0;
        item1.LineSizeXInStitches = -48;
        item1.LineSizeYInStitches = 0;
        item1.LineSizeXInCm = -16d;
        item1.LineSizeYInCm = 0.0d;
        item1.SteppingFactorHandKnitting = 0;
        item1.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
        item1.GradingPointKey = Key16.Parse("15310");
        // Mark key 10002 on 31000 refers to the second line-dependent mark, placed at the start
        // position.
        item1.AddShapeMarkKey(new Key16(10002));
        item1.Key = Key16.Parse("31000");
        item1.ItemColor = new DataColor("#ff8c632b");
        item1.FadeOut.Width = 0;
        item1.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
        item1.StitchLengthBorderWidthFront = 0;
        item1.StitchLengthBorderWidthRear = 0;
        item1.StitchLengthBorderKeyFront = Key16.Empty;
        item1.StitchLengthBorderKeyRear = Key16.Empty;
        shapeLine2.AddOrSet(item1);

        var shapeMarks = newShape.TableShapeMark;
        var itemMark = shapeMarks.CreateItem();
        // Mark 1 sits on the fixed origin point 65470 and uses the same FixSetToThis origin kind
        // as that grading point.
        itemMark.GradingPointKey = Key16.Parse("65470");
        itemMark.MarkContentKind = MarkContentKind.KnittingElement;
        itemMark.OriginPointAllSizes = OriginKind.FixSetToThis;
        itemMark.Key = Key16.Parse("1");
        shapeMarks.AddOrSet(itemMark);
        itemMark = shapeMarks.CreateItem();
        // Line-dependent marks find their position from the line that lists them, not from a
        // grading point. Accordingly their GradingPointKey is "0", unlike mark 1.
        itemMark.ShapeMarkKind = ShapeMarkKind.LineDependend;
        itemMark.PositionAtShapeLine = ShapeMarkLinePos.AtEndPosition;
        itemMark.KnittingElement = UnionKeKeyOrId.Parse("7818be39-6538-4128-8113-5dd8aca12807");
        // The offset along the line is given twice: 0.3 in OffsetInUnitAtShapeLine and 1 stitch in
        // OffsetInStitchesAtShapeLine.
        itemMark.OffsetInUnitAtShapeLine = new(0.3, 0.0d);
        itemMark.GradingPointKey = Key16.Parse("0");
        itemMark.OffsetInStitchesAtShapeLine = new(1, 0);
        itemMark.Key = Key16.Parse("10001");
        itemMark.Alignment = ShapeSideAnchor.RightTop;
        shapeMarks.AddOrSet(itemMark);
        itemMark = shapeMarks.CreateItem();
        itemMark.ShapeMarkKind = ShapeMarkKind.LineDependend;
        // Mark 10002 matches 10001 except that it sits at the start of its line instead of the
        // end.
        itemMark.PositionAtShapeLine = ShapeMarkLinePos.AtStartPosition;
        itemMark.KnittingElement = UnionKeKeyOrId.Parse("7818be39-6538-4128-8113-5dd8aca12807");
        itemMark.OffsetInUnitAtShapeLine = new(0.3, 0.0d);
        itemMark.GradingPointKey = Key16.Parse("0");
        itemMark.OffsetInStitchesAtShapeLine = new(1, 0);
        itemMark.Key = Key16.Parse("10002");
        itemMark.Alignment = ShapeSideAnchor.RightTop;
        shapeMarks.AddOrSet(itemMark);

        // A second new shape is created for fabric piece 67, the ShapeElement with
        // CountOfPiecesToKnit 2. It uses the same size, dimension and mirror setup as piece 65.
        newShape = shapeData.CreateNewSingleShape(shapeSize);
        newShape.CreateBaseShapeElement();
        newShape.SetDimension(150, 190); // In mm
        newShape.ShapeInputType = ShapeInputType.Grading;
        newShape.FabricPieceKey = Key16.Parse("67");
        baseShapeElement2 = newShape.BaseShapeElement;
        baseShapeElement2.GeometryMirrorType = MirrorKind.Left;

        // There are eight keys, without 31000, because piece 67 has no counterpart to grading
        // point 15310.
        baseShapeElement2.AddShapeLineKey(new Key16(30100));
        baseShapeElement2.AddShapeLineKey(new Key16(30300));
        baseShapeElement2.AddShapeLineKey(new Key16(30500));
        baseShapeElement2.AddShapeLineKey(new Key16(30700));
        baseShapeElement2.AddShapeLineKey(new Key16(30200));
        baseShapeElement2.AddShapeLineKey(new Key16(30400));
        baseShapeElement2.AddShapeLineKey(new Key16(30600));
        baseShapeElement2.AddShapeLineKey(new Key16(30800));

        shapeLine2 = newShape.TableShapeLine;
        item1 = shapeLine2.CreateItem();
        item1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
        item1.LineSteppingXInStitches = +72;
        item1.LineSteppingYInStitches = 0;
        item1.LineSizeXInStitches = +72;
        item1.LineSizeYInStitches = +0;
        item1.LineSizeXInCm = 24d;
        item1.LineSizeYInCm = +0d / 36.0d / 0.6d * 10.0d;
        item1.SteppingFactorHandKnitting = 0;
        item1.IsDynamicLineFunction = true;
        // Piece 67's lines point at the 173xx grading points with the same last three digits, so
        // the key rule gives the same 30100–30800 keys as on piece 65.
        item1.GradingPointKey = Key16.Parse("17301");
        item1.Key = Key16.Parse("30100");
        item1.FadeOut.Width = 0;
        item1.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
        item1.StitchLengthBorderWidthFront = 0;
        item1.StitchLengthBorderWidthRear = 0;
        item1.StitchLengthBorderKeyFront = Key16.Empty;
        item1.StitchLengthBorderKeyRear = Key16.Empty;
        shapeLine2.AddOrSet(item1);
        item1 = shapeLine2.CreateItem();
        item1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
        item1.LineSteppingXInStitches = 0;
        item1.LineSteppingYInStitches = 15;
        item1.LineSizeXInStitches = 0;
        item1.LineSizeYInStitches = 15;
        item1.LineSizeXInCm = +0d;
        item1.LineSizeYInCm = 5d;
        item1.SteppingFactorHandKnitting = 0;
        item1.IsDynamicLineFunction = true;
        item1.GradingPointKey = Key16.Parse("17303");
        item1.IsStartForMainLine = true;
        item1.Key = Key16.Parse("30300");
        item1.FadeOut.Width = 0;
        item1.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
        item1.StitchLengthBorderWidthFront = 0;
        item1.StitchLengthBorderWidthRear = 0;
        item1.StitchLengthBorderKeyFront = Key16.Empty;
        item1.StitchLengthBorderKeyRear = Key16.Empty;
        shapeLine2.AddOrSet(item1);
        item1 = shapeLine2.CreateItem();
        item1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
        item1.LineLocationForMainLine = LineLocation.RightHalf;
        item1.LineSteppingXInStitches = 72;
        item1.LineSteppingYInStitches = 0;
        item1.LineSizeXInStitches = 72;
        item1.LineSizeYInStitches = 0;
        item1.LineSizeXInCm = 24d;
        item1.LineSizeYInCm = +0d / 36.0d / 0.6d * 10.0d;
        item1.SteppingFactorHandKnitting = 0;
        item1.IsDynamicLineFunction = true;
        item1.GradingPointKey = Key16.Parse("17302");
        item1.Key = Key16.Parse("30200");
        item1.ItemColor = new DataColor("#ffffffa4");
        item1.FadeOut.Width = 0;
        item1.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
        item1.StitchLengthBorderWidthFront = 0;
        item1.StitchLengthBorderWidthRear = 0;
        item1.StitchLengthBorderKeyFront = Key16.Empty;
        item1.StitchLengthBorderKeyRear = Key16.Empty;
        shapeLine2.AddOrSet(item1);
        item1 = shapeLine2.CreateItem();
        item1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
        item1.LineLocationForMainLine = LineLocation.RightHalf;
        item1.LineSteppingXInStitches = 0;
        item1.LineSteppingYInStitches = 15;
        item1.LineSizeXInStitches = 0;
        item1.LineSizeYInStitches = 15;
        item1.LineSizeXInCm = +0d;
        item1.LineSizeYInCm = 5d;
        item1.SteppingFactorHandKnitting = 0;
        item1.IsDynamicLineFunction = true;
        item1.GradingPointKey = Key16.Parse("17304");
        item1.IsStartForMainLine = true;
        item1.Key = Key16.Parse("30400");
        item1.ItemColor = new DataColor("#ffffffa4");
        item1.FadeOut.Width = 0;
        item1.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
        item1.StitchLengthBorderWidthFront = 0;
        item1.StitchLengthBorderWidthRear = 0;
        item1.StitchLengthBorderKeyFront = Key16.Empty;
        item1.StitchLengthBorderKeyRear = Key16.Empty;
        shapeLine2.AddOrSet(item1);
        item1 = shapeLine2.CreateItem();
        item1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
        item1.LineSteppingXInStitches = 0;
        item1.LineSteppingYInStitches = 171;
        item1.LineSizeXInStitches = 0;
        item1.LineSizeYInStitches = 171;
        item1.LineSizeXInCm = +0d;
        item1.LineSizeYInCm = 57d;
        item1.SteppingFactorHandKnitting = 0;
        item1.IsDynamicLineFunction = true;
        item1.GradingPointKey = Key16.Parse("17305");
        item1.Key = Key16.Parse("30500");
        item1.ItemColor = new DataColor("#ff4040e0");
        item1.FadeOut.Width = 0;
        item1.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
        item1.StitchLengthBorderWidthFront = 0;
        item1.StitchLengthBorderWidthRear = 0;
        item1.StitchLengthBorderKeyFront = Key16.Empty;
        item1.StitchLengthBorderKeyRear = Key16.Empty;
        shapeLine2.AddOrSet(item1);
        item1 = shapeLine2.CreateItem();
        item1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
        item1.LineLocationForMainLine = LineLocation.RightHalf;
        item1.LineSteppingXInStitches = 0;
        item1.LineSteppingYInStitches = 171;
        item1.LineSizeXInStitches = 0;
        item1.LineSizeYInStitches = 171;
        item1.LineSizeXInCm = +0d;
        item1.LineSizeYInCm = 57d;
        item1.SteppingFactorHandKnitting = 0;
        item1.IsDynamicLineFunction = true;
        item1.GradingPointKey = Key16.Parse("17306");
        item1.Key = Key16.Parse("30600");
        item1.ItemColor = new DataColor("#ff408080");
        item1.FadeOut.Width = 0;
        item1.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
        item1.StitchLengthBorderWidthFront = 0;
        item1.StitchLengthBorderWidthRear = 0;
        item1.StitchLengthBorderKeyFront = Key16.Empty;
        item1.StitchLengthBorderKeyRear = Key16.Empty;
        shapeLine2.AddOrSet(item1);
        item1 = shapeLine2.CreateItem();
        item1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
        // Here the closing lines step back 72 stitches (24 cm), matching the 72-stitch bottom
        // lines, where piece 65 steps back 48. No shape mark keys are added to them.
        item1.LineSteppingXInStitches = -72;
        item1.LineSteppingYInStitches = 0;
        item1.LineSizeXInStitches = -72;
        item1.LineSizeYInStitches = 0;
        item1.LineSizeXInCm = -24d;
        item1.LineSizeYInCm = +0d / 36.0d / 0.6d * 10.0d;
        item1.SteppingFactorHandKnitting = 0;
        item1.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
        item1.GradingPointKey = Key16.Parse("17307");
        item1.Key = Key16.Parse("30700");
        item1.ItemColor = new DataColor("#ffc04000");
        item1.FadeOut.Width = 0;
        item1.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
        item1.StitchLengthBorderWidthFront = 0;
        item1.StitchLengthBorderWidthRear = 0;
        item1.StitchLengthBorderKeyFront = Key16.Empty;
        item1.StitchLengthBorderKeyRear = Key16.Empty;
        shapeLine2.AddOrSet(item1);
        item1 = shapeLine2.CreateItem();
        item1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
        item1.LineLocationForMainLine = LineLocation.RightHalf;
        item1.LineSteppingXInStitches = -72;
        item1.LineSteppingYInStitches = 0;
        item1.LineSizeXInStitches = -72;
        item1.LineSizeYInStitches = 0;
        item1.LineSizeXInCm = -24d;
        item1.LineSizeYInCm = +0d / 36.0d / 0.6d * 10.0d;
        item1.SteppingFactorHandKnitting = 0;
        item1.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
        item1.GradingPointKey = Key16.Parse("17308");
        item1.Key = Key16.Parse("30800");
        item1.ItemColor = new DataColor("#ff8c632b");
        item1.FadeOut.Width = 0;
        item1.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
        item1.StitchLengthBorderWidthFront = 0;
        item1.StitchLengthBorderWidthRear = 0;
        item1.StitchLengthBorderKeyFront = Key16.Empty;
        item1.StitchLengthBorderKeyRear = Key16.Empty;
        shapeLine2.AddOrSet(item1);

        // Piece 67 gets only mark 1, anchored on its fixed origin 65468; it has no line-dependent
        // marks 10001 or 10002.
        shapeMarks = newShape.TableShapeMark;
        itemMark = shapeMarks.CreateItem();
        itemMark.GradingPointKey = Key16.Parse("65468");
        itemMark.MarkContentKind = MarkContentKind.KnittingElement;
        itemMark.OriginPointAllSizes = OriginKind.FixSetToThis;
        itemMark.Key = Key16.Parse("1");
        shapeMarks.AddOrSet(itemMark);
    }
}
