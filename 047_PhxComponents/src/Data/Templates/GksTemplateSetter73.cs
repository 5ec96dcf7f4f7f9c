/*
 * Fills an IShapeCollection with one template's grading data for a single shape size, then builds
 * the shapes for that size. The one method works in a fixed sequence. It writes one measurement,
 * four formulas, eleven dimensionings, twenty-eight grading points and two fabric pieces into the
 * Grading tables. It then finds or creates the size it selected at the start, extends the existing
 * shape for fabric piece 52, and adds new shapes for pieces 65 and 66. Every row follows the same
 * pattern: CreateItem, set fields, attach size entries, spans or dependencies, then AddOrSet. The
 * sections are linked only by shared Key16 values and the one size GUID, so a key changed in one
 * place must change everywhere it is named.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.Templates;
/// <summary>
/// GuidAttribute fixes the GUID that Type.GUID reports for this class, independent of the assembly.
/// Editing the literal changes that identity for anything that reads the type's GUID.
/// </summary>
[Guid("723a4394-f28a-4ad5-a4c0-b7a7cbfa57ea")]
public sealed class GksTemplateSetter73 : IGksTemplateSetter
{
    /// <summary>
    /// Mutates shapeData in place and returns nothing. A null argument throws
    /// NullReferenceException at the first statement, before anything is written. The table rows go
    /// through AddOrSet. The shape-line insertions, the appends and the CreateNewSingleShape calls
    /// near the end run again on every call, so a second call on one collection repeats them
    /// instead of replacing them.
    /// </summary>
    public void SetTemplateData(IShapeCollection shapeData)
    {
        // Selects the size before the lookup further down finds or creates it; every size-specific
        // entry below uses this same GUID. Guid.Parse and new Guid(string) on the same text
        // produce equal values, so the mixed forms in this method all name one size. Moving to
        // another size means changing every copy of this literal, including the Id given to a
        // newly created size.
        shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        {
            // Each table section sits in its own brace block, so the names table and item can be
            // declared again in the next section. This section adds a single measurement row, key
            // 5700. Formula 18200 reads it as [M5700], and dimensioning 5752 shows it through
            // MeasurementKey.
            var table = shapeData.Grading.TableMeasurement;

            // As with every row in this method, the item is built apart from the table and handed
            // to it at AddOrSet only after all its fields and sub-entries are set.
            var item = table.CreateItem();

            // IsPrintOut is set only on this measurement row; no formula row in the method touches
            // it.
            item.IsPrintOut = true;
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            item.Key = Key16.Parse("5700");
            item.Description = "gid:{27c87e65-03f1-45f2-a909-0c2ca49123a0}";
            {
                // Each row gets one size-specific entry, tied to the selected size by ShapeSizeId.
                // The entry is created from the item but joins it only through the Add call that
                // follows, so the create and the add must stay paired.
                var size = item.CreateSizeSpecificMeasurementOrFormulaData();
                size.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                // This is the length the row stores for the selected size. [M5700] in formula
                // 18200 names this row, and the worked example there uses 7.
                size.LengthInCm = 7d;
                item.AddSizeSpecificMeasurementOrFormulaData(size);
            }   
            table.AddOrSet(item);
        }
        {
            // Formula section with four rows, keyed 16500, 18200, 18300 and 19000. In the
            // expressions, bracketed F keys match formula row keys and bracketed M keys match
            // measurement keys. Row 16500 is added before the three rows its expression names.
            var table = shapeData.Grading.TableFormula;

            var item = table.CreateItem();

            // Doubles three other formulas and adds them up. With 18200 = 6, 18300 = 2.5 and 19000
            // = 5, the result is 6*2 + 2.5*2 + 5*2 = 27. Dimensioning row 16565 points at this
            // formula through its FormulaKey.
            item.FormulaExpression = "[F18200]*2+[F18300]*2+[F19000]*2";
            // UsedMeasurementOrFormula holds one entry for each bracketed key in the expression,
            // in the order written. The flag is false for F terms and true for M terms. Editing
            // the expression without editing this list leaves the two out of step.
            item.UsedMeasurementOrFormula = new[] {
                new UsedMeasurementOrFormulaReference(false, new Key16(18200)),
                new UsedMeasurementOrFormulaReference(false, new Key16(18300)),
                new UsedMeasurementOrFormulaReference(false, new Key16(19000)),
            };

            // Every row this method adds to the Grading tables carries this same
            // ShapeTypeControlId, across all five tables.
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            // Key 16500 is the FormulaKey of dimensioning 16565.
            item.Key = Key16.Parse("16500");
            item.Description = "gid:{23b25722-92bb-448f-9078-2a7b43669c98}";
            {
                var size = item.CreateSizeSpecificMeasurementOrFormulaData();
                size.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                // All four formula rows store -1 here, while the measurement row stores 7. The
                // value is written as given and is not derived anywhere in this method.
                size.LengthInCm = -1d;
                item.AddSizeSpecificMeasurementOrFormulaData(size);
            }   
            table.AddOrSet(item);
            // The variable is reused, not the object: every row gets its own item from CreateItem
            // before its fields are set.
            item = table.CreateItem();

            // Read Sqrt and Pow as square root and power, and take [M5700] = 7, [F16300] = 3,
            // [F16100] = 10, [F16400] = 4 and [M7800] = 2. The root is Sqrt(4² + 3²) = 5. Adding
            // 4/2 and subtracting 2/2 gives 6, before the [P0.3] term. Unlike the M and F terms,
            // [P0.3] has no entry in the reference list below.
            item.FormulaExpression = "Sqrt(Pow([M5700]-[F16300],2)+Pow(([F16100]-[F16400])/2,2))+[F16400]/2-[M7800]/2+[P0.3]";
            // 16400 appears twice because the expression uses [F16400] twice: the list records
            // occurrences, not distinct keys. The two true flags match the two M terms, 5700 and
            // 7800, in their written positions.
            item.UsedMeasurementOrFormula = new[] {
                new UsedMeasurementOrFormulaReference(true, new Key16(5700)),
                new UsedMeasurementOrFormulaReference(false, new Key16(16300)),
                new UsedMeasurementOrFormulaReference(false, new Key16(16100)),
                new UsedMeasurementOrFormulaReference(false, new Key16(16400)),
                new UsedMeasurementOrFormulaReference(false, new Key16(16400)),
                new UsedMeasurementOrFormulaReference(true, new Key16(7800)),
            };

            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            // Key 18200 is read by formula 16500 as [F18200] and shown by dimensioning 18265.
            item.Key = Key16.Parse("18200");
            item.Description = "gid:{b319a93d-f588-4c7e-932c-182abff9b6cf}";
            {
                var size = item.CreateSizeSpecificMeasurementOrFormulaData();
                size.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                size.LengthInCm = -1d;
                item.AddSizeSpecificMeasurementOrFormulaData(size);
            }   
            table.AddOrSet(item);
            item = table.CreateItem();

            // Halves formula 16200 and adds the [P0.1] term. With [F16200] = 5, the part before
            // that term is 2.5. Only the F term gets a reference entry.
            item.FormulaExpression = "[F16200]/2+[P0.1]";
            item.UsedMeasurementOrFormula = new[] {
                new UsedMeasurementOrFormulaReference(false, new Key16(16200)),
            };

            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            // Key 18300 feeds formula 16500. No dimensioning row in this method names it.
            item.Key = Key16.Parse("18300");
            item.Description = "gid:{0c75f80a-b397-4da8-998d-f74b41b9a9c0}";
            {
                var size = item.CreateSizeSpecificMeasurementOrFormulaData();
                size.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                size.LengthInCm = -1d;
                item.AddSizeSpecificMeasurementOrFormulaData(size);
            }   
            table.AddOrSet(item);
            item = table.CreateItem();

            // Combines [M7200] with the difference of two formulas. Taking Sqrt and Pow as root
            // and power, with [M7200] = 3, [F15800] = 9 and [F15700] = 5, it gives Sqrt(9 + 16) =
            // 5.
            item.FormulaExpression = "Sqrt(Pow([M7200],2)+Pow([F15800]-[F15700],2))";
            item.UsedMeasurementOrFormula = new[] {
                new UsedMeasurementOrFormulaReference(true, new Key16(7200)),
                new UsedMeasurementOrFormulaReference(false, new Key16(15800)),
                new UsedMeasurementOrFormulaReference(false, new Key16(15700)),
            };

            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            // Key 19000 feeds formula 16500 and is shown by dimensioning 19065.
            item.Key = Key16.Parse("19000");
            item.Description = "gid:{a42a7ee6-53e4-43c7-b448-909090552b11}";
            {
                var size = item.CreateSizeSpecificMeasurementOrFormulaData();
                size.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                size.LengthInCm = -1d;
                item.AddSizeSpecificMeasurementOrFormulaData(size);
            }   
            table.AddOrSet(item);
        }
        {
            // Dimensioning section with eleven rows over fabric pieces 52, 65 and 66. Each row
            // names exactly one source, either FormulaKey or MeasurementKey. It gets one
            // size-specific entry for the selected size and one or more concrete spans between
            // grading points.
            var table = shapeData.Grading.TableDimensioning;

            var item = table.CreateItem();

            // IsHorizontal is set on six of the eleven rows: 16452, 7852, 16565, 18265, 19065 and
            // 7766. The other five keep the property's default.
            item.IsHorizontal = true;
            item.FabricPieceKey = Key16.Parse("52");
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            // Each dimensioning key here is its source key plus its fabric piece key: 16400 + 52 =
            // 16452, 5700 + 52 = 5752, 16500 + 65 = 16565. All eleven keys come out distinct this
            // way. A second row for an already used source on the same piece would produce a key
            // that is already taken.
            item.Key = Key16.Parse("16452");
            // Rows 16452, 16565, 18265 and 19065 use FormulaKey; the other seven use
            // MeasurementKey. No row sets both.
            item.FormulaKey = Key16.Parse("16400");
            {
                // The size entry carries no values on this row; row 16565 is the only one that
                // fills in corrections.
                var size = item.CreateSizeSpecificDimensioningData();
                size.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                item.AddSizeSpecificDimensioningData(size);
            }   
            {
                // Each concrete entry is one span from StartGradingPointKey to EndGradingPointKey,
                // with its own Factor and Offset. A row may list several, as 5752 does with two.
                // Every span in this method uses Factor 1.
                var oneData = item.CreateConcreteDimensioningData();
                // 2367 and 2368 are mirror partners in the grading point table below, so this span
                // joins a point to its own mirror.
                oneData.StartGradingPointKey = Key16.Parse("2367");
                oneData.EndGradingPointKey = Key16.Parse("2368");
                oneData.Factor = 1d;
                oneData.Offset = 3d;
                item.AddConcreteDimensioningData(oneData);
            }   
            table.AddOrSet(item);
            item = table.CreateItem();

            item.FabricPieceKey = Key16.Parse("52");
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            item.Key = Key16.Parse("5752");
            // 5700 is the measurement row created at the top of the method.
            item.MeasurementKey = Key16.Parse("5700");
            {
                var size = item.CreateSizeSpecificDimensioningData();
                size.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                item.AddSizeSpecificDimensioningData(size);
            }   
            {
                // Both spans of 5752 start at 2002 and use the same offset of 6. They end at
                // different points, first 2368 and then 2366.
                var oneData = item.CreateConcreteDimensioningData();
                oneData.StartGradingPointKey = Key16.Parse("2002");
                oneData.EndGradingPointKey = Key16.Parse("2368");
                oneData.Factor = 1d;
                oneData.Offset = 6d;
                item.AddConcreteDimensioningData(oneData);
            }   
            {
                var oneData = item.CreateConcreteDimensioningData();
                oneData.StartGradingPointKey = Key16.Parse("2002");
                oneData.EndGradingPointKey = Key16.Parse("2366");
                oneData.Factor = 1d;
                oneData.Offset = 6d;
                item.AddConcreteDimensioningData(oneData);
            }   
            table.AddOrSet(item);
            item = table.CreateItem();

            item.FabricPieceKey = Key16.Parse("52");
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            // 7752 spans 2366 to 2364 and 2366 to 2362, both with offset 4. All three points are
            // the mirror partners of 2365, 2363 and 2361 in the grading point table.
            item.Key = Key16.Parse("7752");
            item.MeasurementKey = Key16.Parse("7700");
            {
                var size = item.CreateSizeSpecificDimensioningData();
                size.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                item.AddSizeSpecificDimensioningData(size);
            }   
            {
                var oneData = item.CreateConcreteDimensioningData();
                oneData.StartGradingPointKey = Key16.Parse("2366");
                oneData.EndGradingPointKey = Key16.Parse("2364");
                oneData.Factor = 1d;
                oneData.Offset = 4d;
                item.AddConcreteDimensioningData(oneData);
            }   
            {
                var oneData = item.CreateConcreteDimensioningData();
                oneData.StartGradingPointKey = Key16.Parse("2366");
                oneData.EndGradingPointKey = Key16.Parse("2362");
                oneData.Factor = 1d;
                oneData.Offset = 4d;
                item.AddConcreteDimensioningData(oneData);
            }   
            table.AddOrSet(item);
            item = table.CreateItem();

            item.IsHorizontal = true;
            item.FabricPieceKey = Key16.Parse("52");
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            // 7852 spans two mirrored pairs, 2363 to 2364 and 2365 to 2366, but gives them
            // different offsets, -10 and 0.
            item.Key = Key16.Parse("7852");
            item.MeasurementKey = Key16.Parse("7800");
            {
                var size = item.CreateSizeSpecificDimensioningData();
                size.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                item.AddSizeSpecificDimensioningData(size);
            }   
            {
                var oneData = item.CreateConcreteDimensioningData();
                oneData.StartGradingPointKey = Key16.Parse("2363");
                oneData.EndGradingPointKey = Key16.Parse("2364");
                oneData.Factor = 1d;
                oneData.Offset = -10d;
                item.AddConcreteDimensioningData(oneData);
            }   
            {
                var oneData = item.CreateConcreteDimensioningData();
                oneData.StartGradingPointKey = Key16.Parse("2365");
                oneData.EndGradingPointKey = Key16.Parse("2366");
                oneData.Factor = 1d;
                oneData.Offset = 0d;
                item.AddConcreteDimensioningData(oneData);
            }   
            table.AddOrSet(item);
            item = table.CreateItem();

            // The rows for fabric piece 65 start here. Their spans use the 153xx grading points
            // that are defined for that piece below.
            item.FabricPieceKey = Key16.Parse("65");
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            // 7665 has one span, from 15304 to 15306, for measurement 7600, with offset 5.
            item.Key = Key16.Parse("7665");
            item.MeasurementKey = Key16.Parse("7600");
            {
                var size = item.CreateSizeSpecificDimensioningData();
                size.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                item.AddSizeSpecificDimensioningData(size);
            }   
            {
                var oneData = item.CreateConcreteDimensioningData();
                oneData.StartGradingPointKey = Key16.Parse("15304");
                oneData.EndGradingPointKey = Key16.Parse("15306");
                oneData.Factor = 1d;
                oneData.Offset = 5d;
                item.AddConcreteDimensioningData(oneData);
            }   
            table.AddOrSet(item);
            item = table.CreateItem();

            item.IsHorizontal = true;
            item.FabricPieceKey = Key16.Parse("65");
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            // 16565 shows formula 16500, the doubled sum, across three mirrored pairs: 15301 to
            // 15302, 15303 to 15304 and 15305 to 15306. Each span has its own offset: -4, 6 and
            // 10.
            item.Key = Key16.Parse("16565");
            item.FormulaKey = Key16.Parse("16500");
            {
                var size = item.CreateSizeSpecificDimensioningData();
                size.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                // This is the only size entry in the method with corrections: 0.6 cm alongside 2
                // stitches. The two numbers are stored separately, and neither is computed from
                // the other here.
                size.CorrectionInCm = 0.6;
                size.CorrectionInStitches = 2;
                item.AddSizeSpecificDimensioningData(size);
            }   
            {
                var oneData = item.CreateConcreteDimensioningData();
                oneData.StartGradingPointKey = Key16.Parse("15301");
                oneData.EndGradingPointKey = Key16.Parse("15302");
                oneData.Factor = 1d;
                oneData.Offset = -4d;
                item.AddConcreteDimensioningData(oneData);
            }   
            {
                var oneData = item.CreateConcreteDimensioningData();
                oneData.StartGradingPointKey = Key16.Parse("15303");
                oneData.EndGradingPointKey = Key16.Parse("15304");
                oneData.Factor = 1d;
                oneData.Offset = 6d;
                item.AddConcreteDimensioningData(oneData);
            }   
            {
                var oneData = item.CreateConcreteDimensioningData();
                oneData.StartGradingPointKey = Key16.Parse("15305");
                oneData.EndGradingPointKey = Key16.Parse("15306");
                oneData.Factor = 1d;
                oneData.Offset = 10d;
                item.AddConcreteDimensioningData(oneData);
            }   
            table.AddOrSet(item);
            item = table.CreateItem();

            item.FabricPieceKey = Key16.Parse("65");
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            item.Key = Key16.Parse("6265");
            // 6265 draws four spans from the same start, 15301, to 15305, 15307, 15309 and 15311,
            // all with offset -4. Each end is the odd-numbered member of a later mirror pair.
            item.MeasurementKey = Key16.Parse("6200");
            {
                var size = item.CreateSizeSpecificDimensioningData();
                size.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                item.AddSizeSpecificDimensioningData(size);
            }   
            {
                var oneData = item.CreateConcreteDimensioningData();
                oneData.StartGradingPointKey = Key16.Parse("15301");
                oneData.EndGradingPointKey = Key16.Parse("15305");
                oneData.Factor = 1d;
                oneData.Offset = -4d;
                item.AddConcreteDimensioningData(oneData);
            }   
            {
                var oneData = item.CreateConcreteDimensioningData();
                oneData.StartGradingPointKey = Key16.Parse("15301");
                oneData.EndGradingPointKey = Key16.Parse("15307");
                oneData.Factor = 1d;
                oneData.Offset = -4d;
                item.AddConcreteDimensioningData(oneData);
            }   
            {
                var oneData = item.CreateConcreteDimensioningData();
                oneData.StartGradingPointKey = Key16.Parse("15301");
                oneData.EndGradingPointKey = Key16.Parse("15309");
                oneData.Factor = 1d;
                oneData.Offset = -4d;
                item.AddConcreteDimensioningData(oneData);
            }   
            {
                var oneData = item.CreateConcreteDimensioningData();
                oneData.StartGradingPointKey = Key16.Parse("15301");
                oneData.EndGradingPointKey = Key16.Parse("15311");
                oneData.Factor = 1d;
                oneData.Offset = -4d;
                item.AddConcreteDimensioningData(oneData);
            }   
            table.AddOrSet(item);
            item = table.CreateItem();

            item.IsHorizontal = true;
            item.FabricPieceKey = Key16.Parse("65");
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            item.Key = Key16.Parse("18265");
            // 18265 shows formula 18200 on the span 15305 to 15307. 19065 below shows formula
            // 19000 on the next span, 15307 to 15309. Both use offset 1.5.
            item.FormulaKey = Key16.Parse("18200");
            {
                var size = item.CreateSizeSpecificDimensioningData();
                size.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                item.AddSizeSpecificDimensioningData(size);
            }   
            {
                var oneData = item.CreateConcreteDimensioningData();
                oneData.StartGradingPointKey = Key16.Parse("15305");
                oneData.EndGradingPointKey = Key16.Parse("15307");
                oneData.Factor = 1d;
                oneData.Offset = 1.5;
                item.AddConcreteDimensioningData(oneData);
            }   
            table.AddOrSet(item);
            item = table.CreateItem();

            item.IsHorizontal = true;
            item.FabricPieceKey = Key16.Parse("65");
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            item.Key = Key16.Parse("19065");
            item.FormulaKey = Key16.Parse("19000");
            {
                var size = item.CreateSizeSpecificDimensioningData();
                size.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                item.AddSizeSpecificDimensioningData(size);
            }   
            {
                var oneData = item.CreateConcreteDimensioningData();
                oneData.StartGradingPointKey = Key16.Parse("15307");
                oneData.EndGradingPointKey = Key16.Parse("15309");
                oneData.Factor = 1d;
                oneData.Offset = 1.5;
                item.AddConcreteDimensioningData(oneData);
            }   
            table.AddOrSet(item);
            item = table.CreateItem();

            // The rows for fabric piece 66 use the 163xx points. 7866 and 7766 reuse measurements
            // 7800 and 7700, which piece 52 also shows in 7852 and 7752.
            item.FabricPieceKey = Key16.Parse("66");
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            item.Key = Key16.Parse("7866");
            item.MeasurementKey = Key16.Parse("7800");
            {
                var size = item.CreateSizeSpecificDimensioningData();
                size.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                item.AddSizeSpecificDimensioningData(size);
            }   
            {
                var oneData = item.CreateConcreteDimensioningData();
                oneData.StartGradingPointKey = Key16.Parse("16301");
                oneData.EndGradingPointKey = Key16.Parse("16303");
                oneData.Factor = 1d;
                oneData.Offset = -4d;
                item.AddConcreteDimensioningData(oneData);
            }   
            {
                var oneData = item.CreateConcreteDimensioningData();
                oneData.StartGradingPointKey = Key16.Parse("16301");
                oneData.EndGradingPointKey = Key16.Parse("16305");
                oneData.Factor = 1d;
                oneData.Offset = -4d;
                item.AddConcreteDimensioningData(oneData);
            }   
            table.AddOrSet(item);
            item = table.CreateItem();

            item.IsHorizontal = true;
            item.FabricPieceKey = Key16.Parse("66");
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            // 7766 is horizontal, while 7752 for the same measurement on piece 52 is not. Its
            // spans, 16301 to 16302 and 16303 to 16304, have offsets -4 and 4.
            item.Key = Key16.Parse("7766");
            item.MeasurementKey = Key16.Parse("7700");
            {
                var size = item.CreateSizeSpecificDimensioningData();
                size.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                item.AddSizeSpecificDimensioningData(size);
            }   
            {
                var oneData = item.CreateConcreteDimensioningData();
                oneData.StartGradingPointKey = Key16.Parse("16301");
                oneData.EndGradingPointKey = Key16.Parse("16302");
                oneData.Factor = 1d;
                oneData.Offset = -4d;
                item.AddConcreteDimensioningData(oneData);
            }   
            {
                var oneData = item.CreateConcreteDimensioningData();
                oneData.StartGradingPointKey = Key16.Parse("16303");
                oneData.EndGradingPointKey = Key16.Parse("16304");
                oneData.Factor = 1d;
                oneData.Offset = 4d;
                item.AddConcreteDimensioningData(oneData);
            }   
            table.AddOrSet(item);
        }
        {
            // Grading point section. Most points come in mirror pairs on the vertical axis, each
            // side naming the other. Piece 52 has 2361 with 2362 through 2367 with 2368. Piece 65
            // has 15301 with 15302 through 15311 with 15312. Piece 66 has 16301 with 16302 through
            // 16305 with 16306. Keeping the pattern means adding both partners with opposite
            // references.
            var table = shapeData.Grading.TableGradingPoint;

            var item = table.CreateItem();

            item.FabricPieceKey = Key16.Parse("52");
            {
                // CreateDependency takes the kind up front. A Mirror dependency then gets an
                // Orientation and the key of the point it mirrors, and it is attached by
                // AddDependency. Every mirror in this method uses OnVerticalAxis.
                var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("2362");
                item.AddDependency(dependency);
            }
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            // Piece 52 adds the odd keys 2361, 2363, 2365 and 2367 first and their partners
            // afterwards. Each odd point therefore names a partner that has not yet been handed to
            // the table.
            item.Key = Key16.Parse("2361");
            table.AddOrSet(item);
            item = table.CreateItem();

            item.FabricPieceKey = Key16.Parse("52");
            {
                var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("2364");
                item.AddDependency(dependency);
            }
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            item.Key = Key16.Parse("2363");
            table.AddOrSet(item);
            item = table.CreateItem();

            item.FabricPieceKey = Key16.Parse("52");
            {
                var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("2366");
                item.AddDependency(dependency);
            }
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            item.Key = Key16.Parse("2365");
            table.AddOrSet(item);
            item = table.CreateItem();

            item.FabricPieceKey = Key16.Parse("52");
            {
                var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("2368");
                item.AddDependency(dependency);
            }
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            item.Key = Key16.Parse("2367");
            table.AddOrSet(item);
            item = table.CreateItem();

            item.FabricPieceKey = Key16.Parse("52");
            {
                var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("2361");
                item.AddDependency(dependency);
            }
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            // The even keys of piece 52 follow from here, each pointing back at the odd key that
            // named it.
            item.Key = Key16.Parse("2362");
            table.AddOrSet(item);
            item = table.CreateItem();

            item.FabricPieceKey = Key16.Parse("52");
            {
                var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("2363");
                item.AddDependency(dependency);
            }
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            item.Key = Key16.Parse("2364");
            table.AddOrSet(item);
            item = table.CreateItem();

            item.FabricPieceKey = Key16.Parse("52");
            {
                var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("2365");
                item.AddDependency(dependency);
            }
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            item.Key = Key16.Parse("2366");
            table.AddOrSet(item);
            item = table.CreateItem();

            item.FabricPieceKey = Key16.Parse("52");
            {
                var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("2367");
                item.AddDependency(dependency);
            }
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            item.Key = Key16.Parse("2368");
            table.AddOrSet(item);
            item = table.CreateItem();

            // 65470 has no mirror. It is the one piece-65 point with OriginKind.Component, and its
            // Position dependency names 15301. Shape mark 1 of the piece-65 shape sits on this
            // point.
            item.FabricPieceKey = Key16.Parse("65");
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            item.OriginKind = OriginKind.Component;
            {
                var dependency = item.CreateDependency(GradingPointDependendyKind.Position);
                dependency.KindPositionGradingPoint = Key16.Parse("15301");
                item.AddDependency(dependency);
            }
            item.Key = Key16.Parse("65470");
            table.AddOrSet(item);
            item = table.CreateItem();

            item.FabricPieceKey = Key16.Parse("65");
            {
                var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("15302");
                item.AddDependency(dependency);
            }
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            {
                // 15301 carries two dependencies: its mirror 15302 and a Position dependency on
                // 65470. As a result, 65470 and 15301 each name the other by position.
                var dependency = item.CreateDependency(GradingPointDependendyKind.Position);
                dependency.KindPositionGradingPoint = Key16.Parse("65470");
                item.AddDependency(dependency);
            }
            item.Key = Key16.Parse("15301");
            table.AddOrSet(item);
            item = table.CreateItem();

            item.FabricPieceKey = Key16.Parse("65");
            {
                var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("15304");
                item.AddDependency(dependency);
            }
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            item.Key = Key16.Parse("15303");
            table.AddOrSet(item);
            item = table.CreateItem();

            item.FabricPieceKey = Key16.Parse("65");
            {
                var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("15301");
                item.AddDependency(dependency);
            }
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            item.Key = Key16.Parse("15302");
            table.AddOrSet(item);
            item = table.CreateItem();

            item.FabricPieceKey = Key16.Parse("65");
            {
                var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("15303");
                item.AddDependency(dependency);
            }
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            item.Key = Key16.Parse("15304");
            table.AddOrSet(item);
            item = table.CreateItem();

            item.FabricPieceKey = Key16.Parse("65");
            {
                var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("15306");
                item.AddDependency(dependency);
            }
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            item.Key = Key16.Parse("15305");
            table.AddOrSet(item);
            item = table.CreateItem();

            item.FabricPieceKey = Key16.Parse("65");
            {
                var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("15305");
                item.AddDependency(dependency);
            }
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            item.Key = Key16.Parse("15306");
            table.AddOrSet(item);
            item = table.CreateItem();

            item.FabricPieceKey = Key16.Parse("65");
            {
                var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("15308");
                item.AddDependency(dependency);
            }
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            // 15307 and 15309 bound the spans of 18265 and 19065. 15307 through 15310 are the
            // grading points of the lines that carry marks 10001 to 10004.
            item.Key = Key16.Parse("15307");
            table.AddOrSet(item);
            item = table.CreateItem();

            item.FabricPieceKey = Key16.Parse("65");
            {
                var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("15307");
                item.AddDependency(dependency);
            }
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            item.Key = Key16.Parse("15308");
            table.AddOrSet(item);
            item = table.CreateItem();

            item.FabricPieceKey = Key16.Parse("65");
            {
                var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("15310");
                item.AddDependency(dependency);
            }
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            item.Key = Key16.Parse("15309");
            table.AddOrSet(item);
            item = table.CreateItem();

            item.FabricPieceKey = Key16.Parse("65");
            {
                var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("15309");
                item.AddDependency(dependency);
            }
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            item.Key = Key16.Parse("15310");
            table.AddOrSet(item);
            item = table.CreateItem();

            item.FabricPieceKey = Key16.Parse("65");
            {
                var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("15312");
                item.AddDependency(dependency);
            }
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            item.Key = Key16.Parse("15311");
            table.AddOrSet(item);
            item = table.CreateItem();

            item.FabricPieceKey = Key16.Parse("65");
            {
                var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("15311");
                item.AddDependency(dependency);
            }
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            item.Key = Key16.Parse("15312");
            table.AddOrSet(item);
            item = table.CreateItem();

            // Piece 66 repeats the piece-65 pattern. 65469 is the component-origin point,
            // positioned on 16301, and 16301 in turn names 65469 below.
            item.FabricPieceKey = Key16.Parse("66");
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            item.OriginKind = OriginKind.Component;
            {
                var dependency = item.CreateDependency(GradingPointDependendyKind.Position);
                dependency.KindPositionGradingPoint = Key16.Parse("16301");
                item.AddDependency(dependency);
            }
            // 65469 is the point that mark 1 of the piece-66 shape refers to.
            item.Key = Key16.Parse("65469");
            table.AddOrSet(item);
            item = table.CreateItem();

            item.FabricPieceKey = Key16.Parse("66");
            {
                var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("16302");
                item.AddDependency(dependency);
            }
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            {
                var dependency = item.CreateDependency(GradingPointDependendyKind.Position);
                dependency.KindPositionGradingPoint = Key16.Parse("65469");
                item.AddDependency(dependency);
            }
            item.Key = Key16.Parse("16301");
            table.AddOrSet(item);
            item = table.CreateItem();

            item.FabricPieceKey = Key16.Parse("66");
            {
                var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("16301");
                item.AddDependency(dependency);
            }
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            item.Key = Key16.Parse("16302");
            table.AddOrSet(item);
            item = table.CreateItem();

            item.FabricPieceKey = Key16.Parse("66");
            {
                var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("16304");
                item.AddDependency(dependency);
            }
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            item.Key = Key16.Parse("16303");
            table.AddOrSet(item);
            item = table.CreateItem();

            item.FabricPieceKey = Key16.Parse("66");
            {
                var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("16303");
                item.AddDependency(dependency);
            }
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            item.Key = Key16.Parse("16304");
            table.AddOrSet(item);
            item = table.CreateItem();

            item.FabricPieceKey = Key16.Parse("66");
            {
                var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("16306");
                item.AddDependency(dependency);
            }
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            item.Key = Key16.Parse("16305");
            table.AddOrSet(item);
            item = table.CreateItem();

            item.FabricPieceKey = Key16.Parse("66");
            {
                var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependency.KindMirrorGradingPointMirrored = Key16.Parse("16305");
                item.AddDependency(dependency);
            }
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            item.Key = Key16.Parse("16306");
            table.AddOrSet(item);
        }
        {
            // Fabric piece section, with rows for pieces 65 and 66 only. Both share
            // LinkingRowStitchLengthKey 4200, and each names a vertical reference point from its
            // own grading points.
            var table = shapeData.Grading.TableFabricPiece;

            var item = table.CreateItem();

            // Piece 65 is a ShapeWithMaxOnePossibleLinkingRow placed on the left, with its linking
            // row also on the left. Piece 66 below differs in kind, in side and in count.
            item.ShapeKind = SingleShapeKind.ShapeWithMaxOnePossibleLinkingRow;
            item.PositionAtBody = SingleShapePositionAtBody.Left;
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            item.VerticalReferenceGradingPointKey = Key16.Parse("15303");
            item.LinkingRowStitchLengthKey = Key16.Parse("4200");
            item.LinkingRowPosition = LinkingRowPositionKind.Left;
            // The protection-row and fill references are GUID text parsed by UnionKeKeyOrId. Each
            // piece has its own three values.
            item.ProtectionRowsRef.WithCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("89daf70e-31a5-471b-acd0-0c801bcc22b1");
            item.ProtectionRowsRef.WithoutCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("bc9b7399-2988-4d39-b70c-bdb283586409");
            item.FillKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("2d8cf4ba-6604-4f39-aeac-216c032b581c");
            item.Key = Key16.Parse("65");
            item.Name = "gid:{933953e6-e20e-4230-9eb8-803adc0381a0}";
            table.AddOrSet(item);
            item = table.CreateItem();

            // Piece 66 is a CompleteKnitPiece with no PositionAtBody set, knitted twice, with its
            // linking row on the right.
            item.ShapeKind = SingleShapeKind.CompleteKnitPiece;
            item.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            // 16301 is also the Position anchor of the component-origin point 65469.
            item.VerticalReferenceGradingPointKey = Key16.Parse("16301");
            item.CountOfPiecesToKnit = 2;
            item.LinkingRowStitchLengthKey = Key16.Parse("4200");
            item.LinkingRowPosition = LinkingRowPositionKind.Right;
            item.ProtectionRowsRef.WithCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("8d6a2bf2-dece-45a3-8493-64196981b103");
            item.ProtectionRowsRef.WithoutCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("9d8c9677-002d-48fc-a113-29798caf5d16");
            item.FillKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("a1159eba-629b-4cc7-93e3-203586fd1bf1");
            item.Key = Key16.Parse("66");
            item.Name = "gid:{b478ba13-0f59-47a9-a520-1c8dc04975ab}";
            table.AddOrSet(item);
        }
        {
            // Looks for the selected size in the collection. The lambda compares against the same
            // GUID that was assigned to SelectedShapeSizeId at the start.
            var size = shapeData.ShapeSizes.FirstOrDefault(size => size.Id == Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));
            
            // A new size is made only when no size matches. It is named M, marked as base and
            // given the selected id, so the earlier SelectedShapeSizeId names it. A size that
            // already exists keeps its own name and IsBase value.
            if (size == null)
            {
                size = shapeData.CreateShapeSize("M");
                size.IsBase = true;
                size.Id = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            }

            {
                // This needs a single shape with FabricPieceKey 52 already in the size. If none
                // matches, shape is null and the next line throws NullReferenceException. A size
                // created just above goes through the same lookup.
                var shape = size.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 52);

                // Each odd-hundred key is inserted relative to the first existing line key that is
                // a multiple of 200; in a list such as 30100, 30200 that key is 30200. 36700,
                // 36500, 36300 and 36100 are not multiples of 200, so none of them becomes the
                // anchor and the search finds the same key on each call. With no qualifying key,
                // FirstOrDefault passes default(Key16).
                shape.BaseShapeElement.InsertShapeLineKey(new Key16(36700), shape.BaseShapeElement.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0), false);
                shape.BaseShapeElement.InsertShapeLineKey(new Key16(36500), shape.BaseShapeElement.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0), false);
                shape.BaseShapeElement.InsertShapeLineKey(new Key16(36300), shape.BaseShapeElement.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0), false);
                shape.BaseShapeElement.InsertShapeLineKey(new Key16(36100), shape.BaseShapeElement.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0), false);
                // The multiple-of-200 keys are appended at the end instead. In every line this
                // method defines, a multiple-of-200 key sets LineLocation.RightHalf and sits on
                // the mirror partner of its odd-hundred neighbour's grading point, for example
                // 36700 on 2367 and 36800 on 2368.
                shape.BaseShapeElement.AddShapeLineKey(new Key16(36800));
                shape.BaseShapeElement.AddShapeLineKey(new Key16(36600));
                shape.BaseShapeElement.AddShapeLineKey(new Key16(36400));
                shape.BaseShapeElement.AddShapeLineKey(new Key16(36200));

                // These are the line rows for the piece-52 shape. Each key matches one of the
                // eight added to BaseShapeElement above.
                var table = shape.TableShapeLine;
                {
                    // 36700 and its partner 36800 are the only J-curve Narrowing lines. They are
                    // also the only lines in the method that set SteppingFactor and
                    // CurveParameterForMainLine.
                    var item = table.CreateItem();
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
                    item.LineSteppingXInStitches = 0;
                    item.LineSteppingYInStitches = 0;
                    item.SteppingFactor = 0;
                    item.LineSizeXInStitches = -7;
                    item.LineSizeYInStitches = -11;
                    item.LineSizeXInCm = -2.4;
                    item.LineSizeYInCm = -3.8;
                    item.SteppingFactorHandKnitting = 0;
                    item.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                    item.IsDynamicLineFunction = true;
                    item.GradingPointKey = Key16.Parse("2367");
                    item.CurveParameterForMainLine.StepWidthNarrowing = 2;
                    item.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
                    item.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
                    item.Key = Key16.Parse("36700");
                    item.ItemColor = new DataColor("#ff80c0c0");
                    table.AddOrSet(item);
                }
                {
                    var item = table.CreateItem();
                    // Bind-off line. 36500 and 36600 share one BindOffKnittingElement, while 36100
                    // and 36200 share another.
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    item.LineSteppingXInStitches = 0;
                    item.LineSteppingYInStitches = 38;
                    item.LineSizeXInStitches = -4;
                    item.LineSizeYInStitches = 0;
                    item.LineSizeXInCm = -1.2;
                    item.LineSizeYInCm = 0d;
                    item.SteppingFactorHandKnitting = 0;
                    item.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
                    item.IsDynamicLineFunction = true;
                    item.BindOffKnittingElement = UnionKeKeyOrId.Parse("a25a32c6-7a75-421e-9728-eeb5aa642bc3");
                    item.GradingPointKey = Key16.Parse("2365");
                    item.Key = Key16.Parse("36500");
                    item.ItemColor = new DataColor("#ffc04000");
                    table.AddOrSet(item);
                }
                {
                    // Unlike the bind-off lines around them, 36300 and 36400 set no
                    // ShapeLineFunctionType. They have zero horizontal size and move -40 stitches
                    // and -12 cm vertically.
                    var item = table.CreateItem();
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    item.LineSteppingXInStitches = 0;
                    item.LineSteppingYInStitches = 38;
                    item.LineSizeXInStitches = 0;
                    item.LineSizeYInStitches = -40;
                    item.LineSizeXInCm = 0d;
                    item.LineSizeYInCm = -12d;
                    item.SteppingFactorHandKnitting = 0;
                    item.IsDynamicLineFunction = true;
                    item.GradingPointKey = Key16.Parse("2363");
                    item.Key = Key16.Parse("36300");
                    item.ItemColor = new DataColor("#ffc04000");
                    table.AddOrSet(item);
                }
                {
                    // 36100, on grading point 2361, pairs with 36200 on 2362.
                    var item = table.CreateItem();
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    item.LineSteppingXInStitches = 0;
                    item.LineSteppingYInStitches = 38;
                    item.LineSizeXInStitches = -4;
                    item.LineSizeYInStitches = 0;
                    item.LineSizeXInCm = -1.5;
                    item.LineSizeYInCm = 0d;
                    item.SteppingFactorHandKnitting = 0;
                    item.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
                    item.IsDynamicLineFunction = true;
                    item.BindOffKnittingElement = UnionKeKeyOrId.Parse("ae9bad31-0736-454a-b00b-976460f0585b");
                    item.GradingPointKey = Key16.Parse("2361");
                    item.Key = Key16.Parse("36100");
                    item.ItemColor = new DataColor("#ffc04000");
                    table.AddOrSet(item);
                }
                {
                    // Same values as 36700 apart from RightHalf and the color. Its grading point,
                    // 2368, is the mirror of 2367.
                    var item = table.CreateItem();
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
                    item.LineLocationForMainLine = LineLocation.RightHalf;
                    item.LineSteppingXInStitches = 0;
                    item.LineSteppingYInStitches = 0;
                    item.SteppingFactor = 0;
                    item.LineSizeXInStitches = -7;
                    item.LineSizeYInStitches = -11;
                    item.LineSizeXInCm = -2.4;
                    item.LineSizeYInCm = -3.8;
                    item.SteppingFactorHandKnitting = 0;
                    item.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                    item.IsDynamicLineFunction = true;
                    item.GradingPointKey = Key16.Parse("2368");
                    item.CurveParameterForMainLine.StepWidthNarrowing = 2;
                    item.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
                    item.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
                    item.Key = Key16.Parse("36800");
                    item.ItemColor = new DataColor("#ffff40c0");
                    table.AddOrSet(item);
                }
                {
                    var item = table.CreateItem();
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    item.LineLocationForMainLine = LineLocation.RightHalf;
                    item.LineSteppingXInStitches = 0;
                    item.LineSteppingYInStitches = 38;
                    item.LineSizeXInStitches = -4;
                    item.LineSizeYInStitches = 0;
                    item.LineSizeXInCm = -1.2;
                    item.LineSizeYInCm = 0d;
                    item.SteppingFactorHandKnitting = 0;
                    item.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
                    item.IsDynamicLineFunction = true;
                    item.BindOffKnittingElement = UnionKeKeyOrId.Parse("a25a32c6-7a75-421e-9728-eeb5aa642bc3");
                    item.GradingPointKey = Key16.Parse("2366");
                    item.Key = Key16.Parse("36600");
                    item.ItemColor = new DataColor("#ff8c632b");
                    table.AddOrSet(item);
                }
                {
                    var item = table.CreateItem();
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    item.LineLocationForMainLine = LineLocation.RightHalf;
                    item.LineSteppingXInStitches = 0;
                    item.LineSteppingYInStitches = 38;
                    item.LineSizeXInStitches = 0;
                    item.LineSizeYInStitches = -40;
                    item.LineSizeXInCm = 0d;
                    item.LineSizeYInCm = -12d;
                    item.SteppingFactorHandKnitting = 0;
                    item.IsDynamicLineFunction = true;
                    item.GradingPointKey = Key16.Parse("2364");
                    item.Key = Key16.Parse("36400");
                    item.ItemColor = new DataColor("#ff8c632b");
                    table.AddOrSet(item);
                }
                {
                    // Unlike the other pairs, 36200's sizes differ from those of its partner
                    // 36100: -5 stitches and -1.6 cm against -4 stitches and -1.5 cm.
                    var item = table.CreateItem();
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    item.LineLocationForMainLine = LineLocation.RightHalf;
                    item.LineSteppingXInStitches = 0;
                    item.LineSteppingYInStitches = 38;
                    item.LineSizeXInStitches = -5;
                    item.LineSizeYInStitches = 0;
                    item.LineSizeXInCm = -1.6;
                    item.LineSizeYInCm = 0d;
                    item.SteppingFactorHandKnitting = 0;
                    item.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
                    item.IsDynamicLineFunction = true;
                    item.BindOffKnittingElement = UnionKeKeyOrId.Parse("ae9bad31-0736-454a-b00b-976460f0585b");
                    item.GradingPointKey = Key16.Parse("2362");
                    item.Key = Key16.Parse("36200");
                    item.ItemColor = new DataColor("#ff8c632b");
                    table.AddOrSet(item);
                }

                // Adds a new single shape for piece 65 to the size. CreateBaseShapeElement runs
                // before any line that reads BaseShapeElement, and the lines below use that
                // property straight away.
                var shape1 = shapeData.CreateNewSingleShape(size);
                
                shape1.CreateBaseShapeElement();

                // SetDimension receives 150 and 190 here; the piece-66 shape receives 160 and 190.
                shape1.SetDimension(150, 190);
                shape1.ShapeInputType = ShapeInputType.Grading;

                // 65 matches the fabric piece row, and also the 153xx grading points and 65470
                // used by this shape's lines and marks.
                shape1.FabricPieceKey = Key16.Parse("65");
                shape1.BaseShapeElement.GeometryMirrorType = MirrorKind.None;
                // All odd-hundred keys come first, 30100 to 31100, then their multiple-of-200
                // partners, 30200 to 31200. This is the same layout the piece-52 shape ends up
                // with.
                shape1.BaseShapeElement.AddShapeLineKey(new Key16(30100));
                shape1.BaseShapeElement.AddShapeLineKey(new Key16(30300));
                shape1.BaseShapeElement.AddShapeLineKey(new Key16(30500));
                shape1.BaseShapeElement.AddShapeLineKey(new Key16(30700));
                shape1.BaseShapeElement.AddShapeLineKey(new Key16(30900));
                shape1.BaseShapeElement.AddShapeLineKey(new Key16(31100));
                shape1.BaseShapeElement.AddShapeLineKey(new Key16(30200));
                shape1.BaseShapeElement.AddShapeLineKey(new Key16(30400));
                shape1.BaseShapeElement.AddShapeLineKey(new Key16(30600));
                shape1.BaseShapeElement.AddShapeLineKey(new Key16(30800));
                shape1.BaseShapeElement.AddShapeLineKey(new Key16(31000));
                shape1.BaseShapeElement.AddShapeLineKey(new Key16(31200));

                // The variable from the piece-52 block is reused, so both TableShapeLine
                // properties share one static type. From here on, rows go into the new shape's
                // table.
                table = shape1.TableShapeLine;
                {
                    // 30100 on 15301 and 30200 on 15302 form a mirrored pair of lines, each 72
                    // stitches and 24 cm wide.
                    var item = table.CreateItem();
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    item.LineSteppingXInStitches = 72;
                    item.LineSteppingYInStitches = 0;
                    item.LineSizeXInStitches = 72;
                    item.LineSizeYInStitches = 0;
                    item.LineSizeXInCm = 24d;
                    item.LineSizeYInCm = 0d;
                    item.SteppingFactorHandKnitting = 0;
                    item.IsDynamicLineFunction = true;
                    item.GradingPointKey = Key16.Parse("15301");
                    item.Key = Key16.Parse("30100");
                    // Every line of both new shapes sets these same FadeOut and StitchLengthBorder
                    // values; the piece-52 lines leave them untouched.
                    item.FadeOut.Width = 0;
                    item.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                    item.StitchLengthBorderWidthFront = 0;
                    item.StitchLengthBorderWidthRear = 0;
                    item.StitchLengthBorderKeyFront = Key16.Empty;
                    item.StitchLengthBorderKeyRear = Key16.Empty;
                    table.AddOrSet(item);
                }
                {

                    // Right-half partner of 30100, differing only in location and color.
                    var item = table.CreateItem();
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    item.LineLocationForMainLine = LineLocation.RightHalf;
                    item.LineSteppingXInStitches = 72;
                    item.LineSteppingYInStitches = 0;
                    item.LineSizeXInStitches = 72;
                    item.LineSizeYInStitches = 0;
                    item.LineSizeXInCm = 24d;
                    item.LineSizeYInCm = 0d;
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
                    table.AddOrSet(item);
                }
                {
                    // 30300 and 30400 are the only lines in the method with IsStartForMainLine.
                    // Their grading point 15303 is the piece's vertical reference.
                    var item = table.CreateItem();
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    item.LineSteppingXInStitches = 0;
                    item.LineSteppingYInStitches = 6;
                    item.LineSizeXInStitches = 0;
                    item.LineSizeYInStitches = 6;
                    item.LineSizeXInCm = 0d;
                    item.LineSizeYInCm = 2d;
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
                    table.AddOrSet(item);
                }
                {

                    var item = table.CreateItem();
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    item.LineLocationForMainLine = LineLocation.RightHalf;
                    item.LineSteppingXInStitches = 0;
                    item.LineSteppingYInStitches = 6;
                    item.LineSizeXInStitches = 0;
                    item.LineSizeYInStitches = 6;
                    item.LineSizeXInCm = 0d;
                    item.LineSizeYInCm = 2d;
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
                    table.AddOrSet(item);
                }
                {

                    // 30500 and 30600 repeat the 30300 pattern at half size: 3 stitches and 1 cm,
                    // against 6 stitches and 2 cm.
                    var item = table.CreateItem();
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    item.LineSteppingXInStitches = 0;
                    item.LineSteppingYInStitches = 3;
                    item.LineSizeXInStitches = 0;
                    item.LineSizeYInStitches = 3;
                    item.LineSizeXInCm = 0d;
                    item.LineSizeYInCm = 1d;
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
                    table.AddOrSet(item);
                }
                {

                    var item = table.CreateItem();
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    item.LineLocationForMainLine = LineLocation.RightHalf;
                    item.LineSteppingXInStitches = 0;
                    item.LineSteppingYInStitches = 3;
                    item.LineSizeXInStitches = 0;
                    item.LineSizeYInStitches = 3;
                    item.LineSizeXInCm = 0d;
                    item.LineSizeYInCm = 1d;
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
                    table.AddOrSet(item);
                }
                {

                    var item = table.CreateItem();
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    item.LineSteppingXInStitches = -48;
                    item.LineSteppingYInStitches = 0;
                    item.LineSizeXInStitches = -30;
                    item.LineSizeYInStitches = 0;
                    item.LineSizeXInCm = -10.2;
                    item.LineSizeYInCm = 0d;
                    item.SteppingFactorHandKnitting = 0;
                    item.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                    item.GradingPointKey = Key16.Parse("15307");
                    item.AddShapeMarkKey(new Key16(10001));
                    item.Key = Key16.Parse("30700");
                    item.ItemColor = new DataColor("#ffc04000");
                    item.FadeOut.Width = 0;
                    item.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                    item.StitchLengthBorderWidthFront = 0;
                    item.StitchLengthBorderWidthRear = 0;
                    item.StitchLengthBorderKeyFront = Key16.Empty;
                    item.StitchLengthBorderKeyRear = Key16.Empty;
                    table.AddOrSet(item);
                }
                {

                    var item = table.CreateItem();
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    item.LineLocationForMainLine = LineLocation.RightHalf;
                    item.LineSteppingXInStitches = -48;
                    item.LineSteppingYInStitches = 0;
                    item.LineSizeXInStitches = -30;
                    item.LineSizeYInStitches = 0;
                    item.LineSizeXInCm = -10.2;
                    item.LineSizeYInCm = 0d;
                    item.SteppingFactorHandKnitting = 0;
                    item.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                    item.GradingPointKey = Key16.Parse("15308");
                    item.AddShapeMarkKey(new Key16(10002));
                    item.Key = Key16.Parse("30800");
                    item.ItemColor = new DataColor("#ff8c632b");
                    item.FadeOut.Width = 0;
                    item.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                    item.StitchLengthBorderWidthFront = 0;
                    item.StitchLengthBorderWidthRear = 0;
                    item.StitchLengthBorderKeyFront = Key16.Empty;
                    item.StitchLengthBorderKeyRear = Key16.Empty;
                    table.AddOrSet(item);
                }
                {

                    // The three -30-stitch pairs share a stepping of -48 but have cm widths of
                    // -10.2, -7.4 and -5.6. Stitches and centimetres are therefore stored
                    // independently, not one derived from the other.
                    var item = table.CreateItem();
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    item.LineSteppingXInStitches = -48;
                    item.LineSteppingYInStitches = 0;
                    item.LineSizeXInStitches = -30;
                    item.LineSizeYInStitches = 0;
                    item.LineSizeXInCm = -7.4;
                    item.LineSizeYInCm = 0d;
                    item.SteppingFactorHandKnitting = 0;
                    item.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                    item.GradingPointKey = Key16.Parse("15309");
                    item.AddShapeMarkKey(new Key16(10003));
                    item.Key = Key16.Parse("30900");
                    item.ItemColor = new DataColor("#ffc04000");
                    item.FadeOut.Width = 0;
                    item.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                    item.StitchLengthBorderWidthFront = 0;
                    item.StitchLengthBorderWidthRear = 0;
                    item.StitchLengthBorderKeyFront = Key16.Empty;
                    item.StitchLengthBorderKeyRear = Key16.Empty;
                    table.AddOrSet(item);
                }
                {

                    var item = table.CreateItem();
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    item.LineLocationForMainLine = LineLocation.RightHalf;
                    item.LineSteppingXInStitches = -48;
                    item.LineSteppingYInStitches = 0;
                    item.LineSizeXInStitches = -30;
                    item.LineSizeYInStitches = 0;
                    item.LineSizeXInCm = -7.4;
                    item.LineSizeYInCm = 0d;
                    item.SteppingFactorHandKnitting = 0;
                    item.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                    item.GradingPointKey = Key16.Parse("15310");
                    item.AddShapeMarkKey(new Key16(10004));
                    item.Key = Key16.Parse("31000");
                    item.ItemColor = new DataColor("#ff8c632b");
                    item.FadeOut.Width = 0;
                    item.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                    item.StitchLengthBorderWidthFront = 0;
                    item.StitchLengthBorderWidthRear = 0;
                    item.StitchLengthBorderKeyFront = Key16.Empty;
                    item.StitchLengthBorderKeyRear = Key16.Empty;
                    table.AddOrSet(item);
                }
                {

                    // 31100 and 31200 are the only piece-65 lines from 30700 on without a shape
                    // mark.
                    var item = table.CreateItem();
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    item.LineSteppingXInStitches = -48;
                    item.LineSteppingYInStitches = 0;
                    item.LineSizeXInStitches = -30;
                    item.LineSizeYInStitches = 0;
                    item.LineSizeXInCm = -5.6;
                    item.LineSizeYInCm = 0d;
                    item.SteppingFactorHandKnitting = 0;
                    item.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                    item.GradingPointKey = Key16.Parse("15311");
                    item.Key = Key16.Parse("31100");
                    item.ItemColor = new DataColor("#ff8c632b");
                    item.FadeOut.Width = 0;
                    item.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                    item.StitchLengthBorderWidthFront = 0;
                    item.StitchLengthBorderWidthRear = 0;
                    item.StitchLengthBorderKeyFront = Key16.Empty;
                    item.StitchLengthBorderKeyRear = Key16.Empty;
                    table.AddOrSet(item);
                }
                {

                    var item = table.CreateItem();
                    item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    item.LineLocationForMainLine = LineLocation.RightHalf;
                    item.LineSteppingXInStitches = -48;
                    item.LineSteppingYInStitches = 0;
                    item.LineSizeXInStitches = -30;
                    item.LineSizeYInStitches = 0;
                    item.LineSizeXInCm = -5.6;
                    item.LineSizeYInCm = 0d;
                    item.SteppingFactorHandKnitting = 0;
                    item.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                    item.GradingPointKey = Key16.Parse("15312");
                    item.Key = Key16.Parse("31200");
                    item.ItemColor = new DataColor("#ff8c632b");
                    item.FadeOut.Width = 0;
                    item.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                    item.StitchLengthBorderWidthFront = 0;
                    item.StitchLengthBorderWidthRear = 0;
                    item.StitchLengthBorderKeyFront = Key16.Empty;
                    item.StitchLengthBorderKeyRear = Key16.Empty;
                    table.AddOrSet(item);
                }
                var table1 = shape1.TableShapeMark;
                {
                    // Mark 1 sits at grading point 65470, the piece's component-origin point, with
                    // OriginKind.Component for all sizes.
                    var item = table1.CreateItem();
                    item.GradingPointKey = Key16.Parse("65470");
                    item.MarkContentKind = MarkContentKind.KnittingElement;
                    item.OriginPointAllSizes = OriginKind.Component;
                    item.Key = Key16.Parse("1");
                    table1.AddOrSet(item);
                }
                {
                    // Four LineDependend marks that differ only in key. Each key matches one
                    // AddShapeMarkKey call on a line, so renaming one side alone leaves a line
                    // naming a mark key with no row. All four sit at the line's end position with
                    // zero offsets in units and in stitches.
                    var item = table1.CreateItem();
                    item.ShapeMarkKind = ShapeMarkKind.LineDependend;
                    item.PositionAtShapeLine = ShapeMarkLinePos.AtEndPosition;
                    item.KnittingElement = UnionKeKeyOrId.Parse("7818be39-6538-4128-8113-5dd8aca12807");
                    item.OffsetInUnitAtShapeLine = new Position<double>(0d, 0d);
                    item.GradingPointKey = Key16.Parse("0");
                    item.OffsetInStitchesAtShapeLine = new Position<int>(0, 0);
                    item.Key = Key16.Parse("10001");
                    item.Alignment = ShapeSideAnchor.LeftTop;
                    table1.AddOrSet(item);

                    item = table1.CreateItem();
                    item.ShapeMarkKind = ShapeMarkKind.LineDependend;
                    item.PositionAtShapeLine = ShapeMarkLinePos.AtEndPosition;
                    item.KnittingElement = UnionKeKeyOrId.Parse("7818be39-6538-4128-8113-5dd8aca12807");
                    item.OffsetInUnitAtShapeLine = new Position<double>(0d, 0d);
                    item.GradingPointKey = Key16.Parse("0");
                    item.OffsetInStitchesAtShapeLine = new Position<int>(0, 0);
                    item.Key = Key16.Parse("10002");
                    item.Alignment = ShapeSideAnchor.LeftTop;
                    table1.AddOrSet(item);

                    item = table1.CreateItem();
                    item.ShapeMarkKind = ShapeMarkKind.LineDependend;
                    item.PositionAtShapeLine = ShapeMarkLinePos.AtEndPosition;
                    item.KnittingElement = UnionKeKeyOrId.Parse("7818be39-6538-4128-8113-5dd8aca12807");
                    item.OffsetInUnitAtShapeLine = new Position<double>(0d, 0d);
                    item.GradingPointKey = Key16.Parse("0");
                    item.OffsetInStitchesAtShapeLine = new Position<int>(0, 0);
                    item.Key = Key16.Parse("10003");
                    item.Alignment = ShapeSideAnchor.LeftTop;
                    table1.AddOrSet(item);

                    item = table1.CreateItem();
                    item.ShapeMarkKind = ShapeMarkKind.LineDependend;
                    item.PositionAtShapeLine = ShapeMarkLinePos.AtEndPosition;
                    item.KnittingElement = UnionKeKeyOrId.Parse("7818be39-6538-4128-8113-5dd8aca12807");
                    item.OffsetInUnitAtShapeLine = new Position<double>(0d, 0d);
                    item.GradingPointKey = Key16.Parse("0");
                    item.OffsetInStitchesAtShapeLine = new Position<int>(0, 0);
                    item.Key = Key16.Parse("10004");
                    item.Alignment = ShapeSideAnchor.LeftTop;
                    table1.AddOrSet(item);
                }

                // Second new shape, for piece 66, built in the same order as the first: create,
                // base element, dimension, input type, piece key, mirror type, line keys, lines,
                // marks.
                var shape2 = shapeData.CreateNewSingleShape(size);

                shape2.CreateBaseShapeElement();

                // The second value, 190, is what the vertical lines of this shape add up to; see
                // 30300 below.
                shape2.SetDimension(160, 190);
                shape2.ShapeInputType = ShapeInputType.Grading;

                shape2.FabricPieceKey = Key16.Parse("66");
                shape2.BaseShapeElement.GeometryMirrorType = MirrorKind.None;
                // Six keys, odd hundreds first, giving three lines per half instead of six.
                shape2.BaseShapeElement.AddShapeLineKey(new Key16(30100));
                shape2.BaseShapeElement.AddShapeLineKey(new Key16(30300));
                shape2.BaseShapeElement.AddShapeLineKey(new Key16(30500));
                shape2.BaseShapeElement.AddShapeLineKey(new Key16(30200));
                shape2.BaseShapeElement.AddShapeLineKey(new Key16(30400));
                shape2.BaseShapeElement.AddShapeLineKey(new Key16(30600));

                // table2 and table3 hold this shape's tables. None of its lines sets
                // ShapeCurveTypeForMainLine or attaches a mark key.
                var table2 = shape2.TableShapeLine;
                {
                    var item = table2.CreateItem();
                    item.LineSteppingXInStitches = 80;
                    item.LineSteppingYInStitches = 0;
                    item.LineSizeXInStitches = 80;
                    item.LineSizeYInStitches = 0;
                    item.LineSizeXInCm = 25d;
                    item.LineSizeYInCm = 0d;
                    item.SteppingFactorHandKnitting = 0;
                    item.IsDynamicLineFunction = true;
                    item.GradingPointKey = Key16.Parse("16301");
                    item.Key = Key16.Parse("30100");
                    item.FadeOut.Width = 0;
                    item.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                    item.StitchLengthBorderWidthFront = 0;
                    item.StitchLengthBorderWidthRear = 0;
                    item.StitchLengthBorderKeyFront = Key16.Empty;
                    item.StitchLengthBorderKeyRear = Key16.Empty;
                    table2.AddOrSet(item);
                }
                {
                    var item = table2.CreateItem();
                    item.LineLocationForMainLine = LineLocation.RightHalf;
                    item.LineSteppingXInStitches = 80;
                    item.LineSteppingYInStitches = 0;
                    item.LineSizeXInStitches = 80;
                    item.LineSizeYInStitches = 0;
                    item.LineSizeXInCm = 25d;
                    item.LineSizeYInCm = 0d;
                    item.SteppingFactorHandKnitting = 0;
                    item.IsDynamicLineFunction = true;
                    item.GradingPointKey = Key16.Parse("16302");
                    item.Key = Key16.Parse("30200");
                    item.ItemColor = new DataColor("#ffffffa4");
                    item.FadeOut.Width = 0;
                    item.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                    item.StitchLengthBorderWidthFront = 0;
                    item.StitchLengthBorderWidthRear = 0;
                    item.StitchLengthBorderKeyFront = Key16.Empty;
                    item.StitchLengthBorderKeyRear = Key16.Empty;
                    table2.AddOrSet(item);
                }
                {
                    // Summing one half: +80 stitches along X (30100), +190 along Y (30300), then
                    // -80 along X (30500). That brings X back to 0 and leaves 190, equal to the
                    // second value given to SetDimension. The cm values follow the same path: 25,
                    // 50, -25.
                    var item = table2.CreateItem();
                    item.LineSteppingXInStitches = 0;
                    item.LineSteppingYInStitches = 190;
                    item.LineSizeXInStitches = 0;
                    item.LineSizeYInStitches = 190;
                    item.LineSizeXInCm = 0d;
                    item.LineSizeYInCm = 50d;
                    item.SteppingFactorHandKnitting = 0;
                    item.IsDynamicLineFunction = true;
                    item.GradingPointKey = Key16.Parse("16303");
                    item.Key = Key16.Parse("30300");
                    item.ItemColor = new DataColor("#ffb88238");
                    item.FadeOut.Width = 0;
                    item.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                    item.StitchLengthBorderWidthFront = 0;
                    item.StitchLengthBorderWidthRear = 0;
                    item.StitchLengthBorderKeyFront = Key16.Empty;
                    item.StitchLengthBorderKeyRear = Key16.Empty;
                    table2.AddOrSet(item);
                }
                {
                    var item = table2.CreateItem();
                    item.LineLocationForMainLine = LineLocation.RightHalf;
                    item.LineSteppingXInStitches = 0;
                    item.LineSteppingYInStitches = 190;
                    item.LineSizeXInStitches = 0;
                    item.LineSizeYInStitches = 190;
                    item.LineSizeXInCm = 0d;
                    item.LineSizeYInCm = 50d;
                    item.SteppingFactorHandKnitting = 0;
                    item.IsDynamicLineFunction = true;
                    item.GradingPointKey = Key16.Parse("16304");
                    item.Key = Key16.Parse("30400");
                    item.ItemColor = new DataColor("#ff98984b");
                    item.FadeOut.Width = 0;
                    item.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                    item.StitchLengthBorderWidthFront = 0;
                    item.StitchLengthBorderWidthRear = 0;
                    item.StitchLengthBorderKeyFront = Key16.Empty;
                    item.StitchLengthBorderKeyRear = Key16.Empty;
                    table2.AddOrSet(item);
                }
                {
                    // 30500 and 30600 are WithoutFunction and do not set IsDynamicLineFunction,
                    // like the later lines of the piece-65 shape.
                    var item = table2.CreateItem();
                    item.LineSteppingXInStitches = -80;
                    item.LineSteppingYInStitches = 0;
                    item.LineSizeXInStitches = -80;
                    item.LineSizeYInStitches = 0;
                    item.LineSizeXInCm = -25d;
                    item.LineSizeYInCm = 0d;
                    item.SteppingFactorHandKnitting = 0;
                    item.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                    item.GradingPointKey = Key16.Parse("16305");
                    item.Key = Key16.Parse("30500");
                    item.ItemColor = new DataColor("#ff8c8c46");
                    item.FadeOut.Width = 0;
                    item.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                    item.StitchLengthBorderWidthFront = 0;
                    item.StitchLengthBorderWidthRear = 0;
                    item.StitchLengthBorderKeyFront = Key16.Empty;
                    item.StitchLengthBorderKeyRear = Key16.Empty;
                    table2.AddOrSet(item);
                }
                {
                    var item = table2.CreateItem();
                    item.LineLocationForMainLine = LineLocation.RightHalf;
                    item.LineSteppingXInStitches = -80;
                    item.LineSteppingYInStitches = 0;
                    item.LineSizeXInStitches = -80;
                    item.LineSizeYInStitches = 0;
                    item.LineSizeXInCm = -25d;
                    item.LineSizeYInCm = 0d;
                    item.SteppingFactorHandKnitting = 0;
                    item.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                    item.GradingPointKey = Key16.Parse("16306");
                    item.Key = Key16.Parse("30600");
                    item.ItemColor = new DataColor("#ffc0dcc0");
                    item.FadeOut.Width = 0;
                    item.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                    item.StitchLengthBorderWidthFront = 0;
                    item.StitchLengthBorderWidthRear = 0;
                    item.StitchLengthBorderKeyFront = Key16.Empty;
                    item.StitchLengthBorderKeyRear = Key16.Empty;
                    table2.AddOrSet(item);
                }

                // The piece-66 shape gets a single mark, key 1, on its component-origin point
                // 65469. The key 1 repeats the first shape's mark key, but it goes into this
                // shape's own mark table.
                var table3 = shape2.TableShapeMark;
                {
                    var item = table3.CreateItem();
                    item.GradingPointKey = Key16.Parse("65469");
                    item.MarkContentKind = MarkContentKind.KnittingElement;
                    item.OriginPointAllSizes = OriginKind.Component;
                    item.Key = Key16.Parse("1");
                    table3.AddOrSet(item);
                }
            }
        }
    }
}
