/*
 * Fills a shape collection with one set of pattern data. It selects a single shape size, adds rows
 * to the measurement, formula, dimensioning, grading point and fabric piece tables of the grading
 * data, and appends formula keys to the MeasurementSequence custom metadata. It then edits the
 * single shapes for fabric pieces 51 and 52 in that size and creates new single shapes for pieces
 * 63 and 64. Data flows one way, from literals into tables reached through the IShapeCollection
 * argument, and the class keeps no state of its own. Rows refer to each other only by Key16
 * numbers, so a grading point key used by a dimensioning row, shape line or shape mark must match
 * a point key elsewhere. Each row is built the same way: CreateItem on the target table, set its
 * properties including Key, then AddOrSet on that same table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Shape;
using System.Runtime.InteropServices;

namespace Phx.Components.Data.Templates
{
    /// <summary>
    /// GuidAttribute from System.Runtime.InteropServices sets the value that Type.GUID reports for
    /// this class. It has no link to the GUID literals used as data inside SetTemplateData.
    /// </summary>
    [Guid("f2f19b2b-d95d-481f-855f-39f89406355c")]
    public sealed class GksTemplateSetter27 : IGksTemplateSetter
    {
        /// <summary>
        /// Writes all of the data in one pass and returns nothing. There are no checks on
        /// shapeData, so a null argument fails at the first property access. The order is fixed:
        /// grading tables first (measurements, formulas, dimensioning, grading points, fabric
        /// pieces), then metadata, then the size and its single shapes. Calling it twice on the
        /// same collection appends the MeasurementSequence keys a second time, because
        /// List.AddRange does not skip values that are already present.
        /// </summary>
        public void SetTemplateData(IShapeCollection shapeData)
        {
            // Set the Selection of single Shapesize
            shapeData.Grading.SelectedShapeSizeId = Guid.Parse(@"6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

            // Measurement rows tie a key to size-specific lengths. Key 5700 is the measurement
            // that formulas 18200 and 18800 read as [M5700], and that dimensioning row 5752 names
            // through MeasurementKey.
            var rolls = shapeData.Grading.TableMeasurement;
            // CreateItem only builds the row. The row enters the table only when AddOrSet is
            // called, after all of its properties, Key included, have been set.
            var newTableItem = rolls.CreateItem();
            // IsPrintOut is set only on the measurement rows. The formula rows below leave it as
            // CreateItem provides it.
            newTableItem.IsPrintOut = true;
            // Every row in the grading tables, and every grading point except 65483 and 2302, uses
            // this same ShapeTypeControlId.
            newTableItem.ShapeTypeControlId = Guid.Parse(@"c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            // Key16.Parse(@"5700") here and new Key16(5700) in the formula references below name
            // the same number, once from a string and once from an int.
            newTableItem.Key = Key16.Parse(@"5700");
            newTableItem.Description = @"gid:{27c87e65-03f1-45f2-a909-0c2ca49123a0}";
            // The size value is created from the row and stamped with the selected size id and a
            // length. It is then attached with AddSizeSpecificMeasurementOrFormulaData. The row
            // gets exactly one such value, for the selected size.
            var sizeValue = newTableItem.CreateSizeSpecificMeasurementOrFormulaData();
            sizeValue.ShapeSizeId = new Guid(@"6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // Read as arithmetic, this 12 is the value [M5700] takes in this size. For example,
            // formula 18800 then computes [M5200] minus 12 plus [F18200].
            sizeValue.LengthInCm = 12;
            newTableItem.AddSizeSpecificMeasurementOrFormulaData(sizeValue);
            // AddOrSet is the only call that puts the row into TableMeasurement. The size value
            // was attached to the row before this call, so the row arrives complete.
            rolls.AddOrSet(newTableItem);

            // A second row is built field for field like the previous one, key 5700, description
            // and 12 cm size value included, and is passed to AddOrSet on the same table.
            newTableItem = rolls.CreateItem();
            newTableItem.IsPrintOut = true;
            newTableItem.ShapeTypeControlId = Guid.Parse(@"c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            newTableItem.Key = Key16.Parse(@"5700");
            newTableItem.Description = @"gid:{27c87e65-03f1-45f2-a909-0c2ca49123a0}";
            sizeValue = newTableItem.CreateSizeSpecificMeasurementOrFormulaData();
            sizeValue.ShapeSizeId = new Guid(@"6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeValue.LengthInCm = 12;
            newTableItem.AddSizeSpecificMeasurementOrFormulaData(sizeValue);
            rolls.AddOrSet(newTableItem);


            // TableFormula gets five rows with keys 18200, 18300, 18600, 18700 and 18800, the same
            // keys later appended to MeasurementSequence in the same order. Each row stores an
            // expression string plus a UsedMeasurementOrFormula array naming the keys it reads. In
            // every row a true flag goes with an [M...] token and a false flag with an [F...]
            // token, so changing an expression means updating the array to match.
            var rolls2 = shapeData.Grading.TableFormula;
            var newTableItem3 = rolls2.CreateItem();
            // Read as arithmetic with [M5700] at 12 and [M5600] at 10: Pow(12,2)=144 and
            // Pow(10/2,2)=25, so Sqrt(169)=13, and [P0.4] is then subtracted. The parentheses
            // around [M5600] make the halving happen before the squaring.
            newTableItem3.FormulaExpression = @"Sqrt(Pow([M5700],2)+Pow(([M5600])/2,2))-[P0.4]";
            // The references follow the token order of the expression, 5700 then 5600, and both
            // are flagged true like every [M...] reference in this table.
            newTableItem3.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[] { new UsedMeasurementOrFormulaReference(true, new Key16(5700)), new UsedMeasurementOrFormulaReference(true, new Key16(5600)) };
            newTableItem3.ShapeTypeControlId = Guid.Parse(@"c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            newTableItem3.Key = Key16.Parse(@"18200");
            newTableItem3.Description = @"gid:{b319a93d-f588-4c7e-932c-182abff9b6cf}";
            var sizeValue3 = newTableItem3.CreateSizeSpecificMeasurementOrFormulaData();
            sizeValue3.ShapeSizeId = new Guid(@"6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // Every formula row here gives the selected size a LengthInCm of -1, unlike the 12 set
            // on the measurement row.
            sizeValue3.LengthInCm = -1;
            newTableItem3.AddSizeSpecificMeasurementOrFormulaData(sizeValue3);
            rolls2.AddOrSet(newTableItem3);

            newTableItem3 = rolls2.CreateItem();
            // With [M5800]=4, [M5600]=10 and [F16800]=4, the inner term is (10-4)/2=3 and
            // Sqrt(16+9)=5. Adding 4/2 gives 7, and [P0.3] is then subtracted. [F16800] appears
            // twice in the string, and the reference array lists key 16800 twice, both with a
            // false flag.
            newTableItem3.FormulaExpression = @"Sqrt(Pow([M5800],2)+Pow(([M5600]-[F16800])/2,2))+[F16800]/2-[P0.3]";
            // The array order follows the expression: measurements 5800 and 5600 first, flagged
            // true, then the two formula references, flagged false.
            newTableItem3.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[] { new UsedMeasurementOrFormulaReference(true, new Key16(5800)), new UsedMeasurementOrFormulaReference(true, new Key16(5600)), new UsedMeasurementOrFormulaReference(false, new Key16(16800)), new UsedMeasurementOrFormulaReference(false, new Key16(16800)) };
            newTableItem3.ShapeTypeControlId = Guid.Parse(@"c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            newTableItem3.Key = Key16.Parse(@"18300");
            newTableItem3.Description = @"gid:{0c75f80a-b397-4da8-998d-f74b41b9a9c0}";
            var sizeValue4 = newTableItem3.CreateSizeSpecificMeasurementOrFormulaData();
            sizeValue4.ShapeSizeId = new Guid(@"6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeValue4.LengthInCm = -1;
            newTableItem3.AddSizeSpecificMeasurementOrFormulaData(sizeValue4);
            rolls2.AddOrSet(newTableItem3);

            newTableItem3 = rolls2.CreateItem();
            // Formula 18600 adds formulas 18800 and 18300. Row 18800 is added to the table only
            // two rows later, so the insertion order here does not follow the order in which the
            // expressions depend on each other. With [F18800]=20 and [F18300]=5, the sum is 25.
            newTableItem3.FormulaExpression = @"[F18800]+[F18300]";
            newTableItem3.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[] { new UsedMeasurementOrFormulaReference(false, new Key16(18800)), new UsedMeasurementOrFormulaReference(false, new Key16(18300)) };
            newTableItem3.ShapeTypeControlId = Guid.Parse(@"c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            newTableItem3.Key = Key16.Parse(@"18600");
            newTableItem3.Description = @"gid:{610c5608-eff7-4efc-83b1-b8cb3d9cb1f3}";
            var sizeValue5 = newTableItem3.CreateSizeSpecificMeasurementOrFormulaData();
            sizeValue5.ShapeSizeId = new Guid(@"6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeValue5.LengthInCm = -1;
            newTableItem3.AddSizeSpecificMeasurementOrFormulaData(sizeValue5);
            rolls2.AddOrSet(newTableItem3);

            newTableItem3 = rolls2.CreateItem();
            // Formula 18700 uses the same inputs as 18600, with [F18300] doubled. For [F18800]=20
            // and [F18300]=5, the usual precedence gives 20+5*2=30.
            newTableItem3.FormulaExpression = @"[F18800]+[F18300]*2";
            newTableItem3.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[] { new UsedMeasurementOrFormulaReference(false, new Key16(18800)), new UsedMeasurementOrFormulaReference(false, new Key16(18300)) };
            newTableItem3.ShapeTypeControlId = Guid.Parse(@"c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            newTableItem3.Key = Key16.Parse(@"18700");
            newTableItem3.Description = @"gid:{bfaec7ef-d592-43c2-a35d-c898c6d83ae6}";
            var sizeValue6 = newTableItem3.CreateSizeSpecificMeasurementOrFormulaData();
            sizeValue6.ShapeSizeId = new Guid(@"6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeValue6.LengthInCm = -1;
            newTableItem3.AddSizeSpecificMeasurementOrFormulaData(sizeValue6);
            rolls2.AddOrSet(newTableItem3);

            newTableItem3 = rolls2.CreateItem();
            // Formula 18800 combines two measurements with formula 18200. With [M5200]=30,
            // [M5700]=12 and [F18200]=13, it gives 30-12+13=31. Formula 18200 itself reads
            // [M5700], so a change to measurement 5700 reaches this value through both terms.
            newTableItem3.FormulaExpression = @"[M5200]-[M5700]+[F18200]";
            // The three references list 5200 and 5700 flagged true and 18200 flagged false, in the
            // order the tokens appear.
            newTableItem3.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[] { new UsedMeasurementOrFormulaReference(true, new Key16(5200)), new UsedMeasurementOrFormulaReference(true, new Key16(5700)), new UsedMeasurementOrFormulaReference(false, new Key16(18200)) };
            newTableItem3.ShapeTypeControlId = Guid.Parse(@"c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            newTableItem3.Key = Key16.Parse(@"18800");
            newTableItem3.Description = @"gid:{900336e0-3a77-4f89-b55e-85b2c2e9f3ac}";
            var sizeValue7 = newTableItem3.CreateSizeSpecificMeasurementOrFormulaData();
            sizeValue7.ShapeSizeId = new Guid(@"6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeValue7.LengthInCm = -1;
            newTableItem3.AddSizeSpecificMeasurementOrFormulaData(sizeValue7);
            rolls2.AddOrSet(newTableItem3);


            // TableDimensioning rows link a measurement or formula to a fabric piece. In every
            // row, Key equals that source key plus the fabric piece key: 5600+51=5651,
            // 7500+51=7551, 16100+51=16151, 7600+63=7663 and 6200+64=6264. Each row then gets one
            // size value for the selected size and one or more concrete entries with a start
            // point, an end point, a factor and an offset.
            var rolls3 = shapeData.Grading.TableDimensioning;
            var newTableItem5 = rolls3.CreateItem();
            // IsHorizontal is set to true only on the first three rows, 5651, 7551 and 16151. The
            // remaining rows leave it as CreateItem provides it.
            newTableItem5.IsHorizontal = true;
            newTableItem5.FabricPieceKey = Key16.Parse(@"51");
            newTableItem5.ShapeTypeControlId = Guid.Parse(@"c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            newTableItem5.Key = Key16.Parse(@"5651");
            newTableItem5.MeasurementKey = Key16.Parse(@"5600");
            var sizeValue9 = newTableItem5.CreateSizeSpecificDimensioningData();
            sizeValue9.ShapeSizeId = new Guid(@"6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // CorrectionInCm and CorrectionInStitches are set as a pair here (-1 and -5). Rows
            // 7551, 5752, 7663, 7664, 6263 and 6264 attach a size value that carries only the size
            // id.
            sizeValue9.CorrectionInCm = -1;
            sizeValue9.CorrectionInStitches = -5;
            newTableItem5.AddSizeSpecificDimensioningData(sizeValue9);
            var grade3 = newTableItem5.CreateConcreteDimensioningData();
            // The concrete entry names its span by two grading point keys, here from 1352 to 1351,
            // and stores Factor 1 and Offset 12. It is attached with AddConcreteDimensioningData
            // before AddOrSet, so the row enters the table with its span.
            grade3.StartGradingPointKey = Key16.Parse(@"1352");
            grade3.EndGradingPointKey = Key16.Parse(@"1351");
            grade3.Factor = 1;
            grade3.Offset = 12;
            newTableItem5.AddConcreteDimensioningData(grade3);
            rolls3.AddOrSet(newTableItem5);

            newTableItem5 = rolls3.CreateItem();
            newTableItem5.IsHorizontal = true;
            newTableItem5.FabricPieceKey = Key16.Parse(@"51");
            newTableItem5.ShapeTypeControlId = Guid.Parse(@"c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            newTableItem5.Key = Key16.Parse(@"7551");
            newTableItem5.MeasurementKey = Key16.Parse(@"7500");
            var sizeValue10 = newTableItem5.CreateSizeSpecificDimensioningData();
            sizeValue10.ShapeSizeId = new Guid(@"6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            newTableItem5.AddSizeSpecificDimensioningData(sizeValue10);
            var grade4 = newTableItem5.CreateConcreteDimensioningData();
            // Row 7551 starts at 1351, where row 5651 ends, and ends at 1361. Point 1361 has a row
            // in the grading point table below, mirrored by 1362.
            grade4.StartGradingPointKey = Key16.Parse(@"1351");
            grade4.EndGradingPointKey = Key16.Parse(@"1361");
            grade4.Factor = 1;
            grade4.Offset = 4;
            newTableItem5.AddConcreteDimensioningData(grade4);
            rolls3.AddOrSet(newTableItem5);

            newTableItem5 = rolls3.CreateItem();
            newTableItem5.IsHorizontal = true;
            newTableItem5.FabricPieceKey = Key16.Parse(@"51");
            newTableItem5.ShapeTypeControlId = Guid.Parse(@"c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            newTableItem5.Key = Key16.Parse(@"16151");
            // This row names its source through FormulaKey instead of MeasurementKey. Formula
            // 16100 is not among the five formula rows added in this method, though it still
            // follows the source-plus-piece key rule (16100+51).
            newTableItem5.FormulaKey = Key16.Parse(@"16100");
            var sizeValue11 = newTableItem5.CreateSizeSpecificDimensioningData();
            sizeValue11.ShapeSizeId = new Guid(@"6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // The corrections here are -2 cm and -11 stitches. Row 5851 uses the smaller pair of
            // -0.5 cm and -2 stitches.
            sizeValue11.CorrectionInCm = -2;
            sizeValue11.CorrectionInStitches = -11;
            newTableItem5.AddSizeSpecificDimensioningData(sizeValue11);
            var grade5 = newTableItem5.CreateConcreteDimensioningData();
            grade5.StartGradingPointKey = Key16.Parse(@"1363");
            grade5.EndGradingPointKey = Key16.Parse(@"1364");
            grade5.Factor = 1;
            grade5.Offset = 10;
            newTableItem5.AddConcreteDimensioningData(grade5);
            rolls3.AddOrSet(newTableItem5);

            newTableItem5 = rolls3.CreateItem();
            // From this row on, IsHorizontal is not set at all.
            newTableItem5.FabricPieceKey = Key16.Parse(@"51");
            newTableItem5.ShapeTypeControlId = Guid.Parse(@"c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            newTableItem5.Key = Key16.Parse(@"5851");
            newTableItem5.MeasurementKey = Key16.Parse(@"5800");
            var sizeValue12 = newTableItem5.CreateSizeSpecificDimensioningData();
            sizeValue12.ShapeSizeId = new Guid(@"6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeValue12.CorrectionInCm = -0.5;
            sizeValue12.CorrectionInStitches = -2;
            newTableItem5.AddSizeSpecificDimensioningData(sizeValue12);
            // Row 5851 gets two concrete entries that share start point 1352. One ends at 1364 and
            // the other at 1366, both with Factor 1 and Offset 8, so measurement 5800 is applied
            // to two spans of the same piece.
            var grade6 = newTableItem5.CreateConcreteDimensioningData();
            grade6.StartGradingPointKey = Key16.Parse(@"1352");
            grade6.EndGradingPointKey = Key16.Parse(@"1364");
            grade6.Factor = 1;
            grade6.Offset = 8;
            newTableItem5.AddConcreteDimensioningData(grade6);
            var grade7 = newTableItem5.CreateConcreteDimensioningData();
            grade7.StartGradingPointKey = Key16.Parse(@"1352");
            grade7.EndGradingPointKey = Key16.Parse(@"1366");
            grade7.Factor = 1;
            grade7.Offset = 8;
            newTableItem5.AddConcreteDimensioningData(grade7);
            rolls3.AddOrSet(newTableItem5);

            newTableItem5 = rolls3.CreateItem();
            newTableItem5.FabricPieceKey = Key16.Parse(@"52");
            newTableItem5.ShapeTypeControlId = Guid.Parse(@"c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            newTableItem5.Key = Key16.Parse(@"5752");
            newTableItem5.MeasurementKey = Key16.Parse(@"5700");
            var sizeValue13 = newTableItem5.CreateSizeSpecificDimensioningData();
            sizeValue13.ShapeSizeId = new Guid(@"6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            newTableItem5.AddSizeSpecificDimensioningData(sizeValue13);
            var grade8 = newTableItem5.CreateConcreteDimensioningData();
            grade8.StartGradingPointKey = Key16.Parse(@"2354");
            grade8.EndGradingPointKey = Key16.Parse(@"2364");
            grade8.Factor = 1;
            grade8.Offset = 0;
            newTableItem5.AddConcreteDimensioningData(grade8);
            rolls3.AddOrSet(newTableItem5);

            newTableItem5 = rolls3.CreateItem();
            // Rows 7663 and 7664 apply measurement 7600 to pieces 63 and 64. Their spans, 13306 to
            // 13304 and 14306 to 14304, differ only in the prefix of the grading point key: 133xx
            // for piece 63 and 143xx for piece 64.
            newTableItem5.FabricPieceKey = Key16.Parse(@"63");
            newTableItem5.ShapeTypeControlId = Guid.Parse(@"c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            newTableItem5.Key = Key16.Parse(@"7663");
            newTableItem5.MeasurementKey = Key16.Parse(@"7600");
            var sizeValue14 = newTableItem5.CreateSizeSpecificDimensioningData();
            sizeValue14.ShapeSizeId = new Guid(@"6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            newTableItem5.AddSizeSpecificDimensioningData(sizeValue14);
            var grade9 = newTableItem5.CreateConcreteDimensioningData();
            grade9.StartGradingPointKey = Key16.Parse(@"13306");
            grade9.EndGradingPointKey = Key16.Parse(@"13304");
            grade9.Factor = 1;
            // Offset 5 is the same on both pieces' entries for measurement 7600, so the pieces
            // stay identical in this respect.
            grade9.Offset = 5;
            newTableItem5.AddConcreteDimensioningData(grade9);
            rolls3.AddOrSet(newTableItem5);

            newTableItem5 = rolls3.CreateItem();
            newTableItem5.FabricPieceKey = Key16.Parse(@"64");
            newTableItem5.ShapeTypeControlId = Guid.Parse(@"c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            newTableItem5.Key = Key16.Parse(@"7664");
            newTableItem5.MeasurementKey = Key16.Parse(@"7600");
            var sizeValue15 = newTableItem5.CreateSizeSpecificDimensioningData();
            sizeValue15.ShapeSizeId = new Guid(@"6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            newTableItem5.AddSizeSpecificDimensioningData(sizeValue15);
            var grade10 = newTableItem5.CreateConcreteDimensioningData();
            grade10.StartGradingPointKey = Key16.Parse(@"14306");
            grade10.EndGradingPointKey = Key16.Parse(@"14304");
            grade10.Factor = 1;
            grade10.Offset = 5;
            newTableItem5.AddConcreteDimensioningData(grade10);
            rolls3.AddOrSet(newTableItem5);

            newTableItem5 = rolls3.CreateItem();
            newTableItem5.FabricPieceKey = Key16.Parse(@"63");
            newTableItem5.ShapeTypeControlId = Guid.Parse(@"c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            newTableItem5.Key = Key16.Parse(@"6263");
            newTableItem5.MeasurementKey = Key16.Parse(@"6200");
            var sizeValue16 = newTableItem5.CreateSizeSpecificDimensioningData();
            sizeValue16.ShapeSizeId = new Guid(@"6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            newTableItem5.AddSizeSpecificDimensioningData(sizeValue16);
            var grade11 = newTableItem5.CreateConcreteDimensioningData();
            // Row 6263 has two entries with a common start, 13301 to 13305 and 13301 to 13307,
            // each with Offset -4. Row 6264 repeats this for piece 64 with 14301, 14305 and 14307.
            grade11.StartGradingPointKey = Key16.Parse(@"13301");
            grade11.EndGradingPointKey = Key16.Parse(@"13305");
            grade11.Factor = 1;
            grade11.Offset = -4;
            newTableItem5.AddConcreteDimensioningData(grade11);
            var grade12 = newTableItem5.CreateConcreteDimensioningData();
            grade12.StartGradingPointKey = Key16.Parse(@"13301");
            grade12.EndGradingPointKey = Key16.Parse(@"13307");
            grade12.Factor = 1;
            grade12.Offset = -4;
            newTableItem5.AddConcreteDimensioningData(grade12);
            rolls3.AddOrSet(newTableItem5);

            newTableItem5 = rolls3.CreateItem();
            newTableItem5.FabricPieceKey = Key16.Parse(@"64");
            newTableItem5.ShapeTypeControlId = Guid.Parse(@"c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            newTableItem5.Key = Key16.Parse(@"6264");
            newTableItem5.MeasurementKey = Key16.Parse(@"6200");
            var sizeValue17 = newTableItem5.CreateSizeSpecificDimensioningData();
            sizeValue17.ShapeSizeId = new Guid(@"6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            newTableItem5.AddSizeSpecificDimensioningData(sizeValue17);
            var grade13 = newTableItem5.CreateConcreteDimensioningData();
            grade13.StartGradingPointKey = Key16.Parse(@"14301");
            grade13.EndGradingPointKey = Key16.Parse(@"14305");
            grade13.Factor = 1;
            grade13.Offset = -4;
            newTableItem5.AddConcreteDimensioningData(grade13);
            var grade14 = newTableItem5.CreateConcreteDimensioningData();
            grade14.StartGradingPointKey = Key16.Parse(@"14301");
            grade14.EndGradingPointKey = Key16.Parse(@"14307");
            grade14.Factor = 1;
            grade14.Offset = -4;
            newTableItem5.AddConcreteDimensioningData(grade14);
            rolls3.AddOrSet(newTableItem5);


            // TableGradingPoint rows define the points that dimensioning rows, shape lines and
            // shape marks refer to. Most rows carry one Mirror dependency on the vertical axis
            // that names a partner, and the partner names it back: 1361 names 1362 and 1362 names
            // 1361. Row 2302 differs because it mirrors 2301, which has no row in this method.
            var rolls4 = shapeData.Grading.TableGradingPoint;
            var newTableItem7 = rolls4.CreateItem();
            newTableItem7.FabricPieceKey = Key16.Parse(@"51");

            // CreateDependency fixes the kind of the dependency. The dependency is then configured
            // and attached with AddDependency. The row's Key is set only afterwards, which works
            // because nothing in this method reads the key before AddOrSet.
            var dependency4 = newTableItem7.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency4.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            // KindMirrorGradingPointMirrored holds the partner key. Pairs 1361/1362, 1363/1364 and
            // 1365/1366 are each written in both directions over the next rows.
            dependency4.KindMirrorGradingPointMirrored = Key16.Parse(@"1362");
            newTableItem7.AddDependency(dependency4);
            newTableItem7.ShapeTypeControlId = Guid.Parse(@"c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            newTableItem7.Key = Key16.Parse(@"1361");
            rolls4.AddOrSet(newTableItem7);

            newTableItem7 = rolls4.CreateItem();
            newTableItem7.FabricPieceKey = Key16.Parse(@"51");
            var dependency5 = newTableItem7.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency5.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency5.KindMirrorGradingPointMirrored = Key16.Parse(@"1361");
            newTableItem7.AddDependency(dependency5);
            newTableItem7.ShapeTypeControlId = Guid.Parse(@"c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            newTableItem7.Key = Key16.Parse(@"1362");
            rolls4.AddOrSet(newTableItem7);

            newTableItem7 = rolls4.CreateItem();
            newTableItem7.FabricPieceKey = Key16.Parse(@"51");

            var dependency6 = newTableItem7.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency6.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency6.KindMirrorGradingPointMirrored = Key16.Parse(@"1364");
            newTableItem7.AddDependency(dependency6);
            newTableItem7.ShapeTypeControlId = Guid.Parse(@"c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            newTableItem7.Key = Key16.Parse(@"1363");
            rolls4.AddOrSet(newTableItem7);

            newTableItem7 = rolls4.CreateItem();
            newTableItem7.FabricPieceKey = Key16.Parse(@"51");

            var dependency7 = newTableItem7.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency7.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency7.KindMirrorGradingPointMirrored = Key16.Parse(@"1363");
            newTableItem7.AddDependency(dependency7);
            newTableItem7.ShapeTypeControlId = Guid.Parse(@"c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            newTableItem7.Key = Key16.Parse(@"1364");
            rolls4.AddOrSet(newTableItem7);

            newTableItem7 = rolls4.CreateItem();
            newTableItem7.FabricPieceKey = Key16.Parse(@"51");

            var dependency8 = newTableItem7.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency8.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency8.KindMirrorGradingPointMirrored = Key16.Parse(@"1366");
            newTableItem7.AddDependency(dependency8);
            newTableItem7.ShapeTypeControlId = Guid.Parse(@"c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            newTableItem7.Key = Key16.Parse(@"1365");
            rolls4.AddOrSet(newTableItem7);

            newTableItem7 = rolls4.CreateItem();
            newTableItem7.FabricPieceKey = Key16.Parse(@"51");

            var dependency9 = newTableItem7.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency9.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency9.KindMirrorGradingPointMirrored = Key16.Parse(@"1365");
            newTableItem7.AddDependency(dependency9);
            newTableItem7.ShapeTypeControlId = Guid.Parse(@"c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            newTableItem7.Key = Key16.Parse(@"1366");
            rolls4.AddOrSet(newTableItem7);

            newTableItem7 = rolls4.CreateItem();
            // Piece 52's points use 23xx keys. Pair 2363/2364 is written in both directions, like
            // the piece 51 pairs.
            newTableItem7.FabricPieceKey = Key16.Parse(@"52");

            var dependency10 = newTableItem7.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency10.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency10.KindMirrorGradingPointMirrored = Key16.Parse(@"2364");
            newTableItem7.AddDependency(dependency10);
            newTableItem7.ShapeTypeControlId = Guid.Parse(@"c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            newTableItem7.Key = Key16.Parse(@"2363");
            rolls4.AddOrSet(newTableItem7);

            newTableItem7 = rolls4.CreateItem();
            newTableItem7.FabricPieceKey = Key16.Parse(@"52");

            var dependency11 = newTableItem7.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency11.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency11.KindMirrorGradingPointMirrored = Key16.Parse(@"2363");
            newTableItem7.AddDependency(dependency11);
            newTableItem7.ShapeTypeControlId = Guid.Parse(@"c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            // Point 2364 gets a second dependency: kind Position on the vertical axis, tied to
            // point 65483. Row 65483, added next, takes a vertical Position dependency back on
            // 2364, so removing either row leaves the other naming a key that has no row.
            var dependency12 = newTableItem7.CreateDependency(GradingPointDependendyKind.Position);
            dependency12.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency12.KindPositionGradingPoint = Key16.Parse(@"65483");
            newTableItem7.AddDependency(dependency12);
            newTableItem7.Key = Key16.Parse(@"2364");
            rolls4.AddOrSet(newTableItem7);

            newTableItem7 = rolls4.CreateItem();
            newTableItem7.FabricPieceKey = Key16.Parse(@"52");
            // Only rows 65483 and 2302 carry this second ShapeTypeControlId. Every other row in
            // the method uses the first one.
            newTableItem7.ShapeTypeControlId = Guid.Parse(@"fab3e5c5-d239-47f2-90cf-18e681800a56");
            // OriginKind is set only on the helper points 65483, 65472 and 65471, each time to
            // GleichesMassMitErsterpassierstelle.
            newTableItem7.OriginKind = OriginKind.GleichesMassMitErsterpassierstelle;
            var dependency13 = newTableItem7.CreateDependency(GradingPointDependendyKind.Position);
            // This Position dependency sets no Orientation, unlike the vertical one that follows.
            // It keeps whatever value CreateDependency gives it.
            dependency13.KindPositionGradingPoint = Key16.Parse(@"2301");
            newTableItem7.AddDependency(dependency13);
            var dependency14 = newTableItem7.CreateDependency(GradingPointDependendyKind.Position);
            dependency14.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency14.KindPositionGradingPoint = Key16.Parse(@"2364");
            newTableItem7.AddDependency(dependency14);
            newTableItem7.Key = Key16.Parse(@"65483");
            rolls4.AddOrSet(newTableItem7);

            newTableItem7 = rolls4.CreateItem();
            newTableItem7.FabricPieceKey = Key16.Parse(@"52");

            var dependency15 = newTableItem7.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency15.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency15.KindMirrorGradingPointMirrored = Key16.Parse(@"2362");
            newTableItem7.AddDependency(dependency15);
            newTableItem7.ShapeTypeControlId = Guid.Parse(@"c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            newTableItem7.Key = Key16.Parse(@"2361");
            rolls4.AddOrSet(newTableItem7);

            newTableItem7 = rolls4.CreateItem();
            newTableItem7.FabricPieceKey = Key16.Parse(@"52");

            var dependency16 = newTableItem7.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency16.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency16.KindMirrorGradingPointMirrored = Key16.Parse(@"2361");
            newTableItem7.AddDependency(dependency16);
            newTableItem7.ShapeTypeControlId = Guid.Parse(@"c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            // Point 2362 combines its mirror link to 2361 with a Position dependency on 2302 that
            // has no orientation. Row 2302 below takes a Position dependency back on 2362.
            var dependency17 = newTableItem7.CreateDependency(GradingPointDependendyKind.Position);
            dependency17.KindPositionGradingPoint = Key16.Parse(@"2302");
            newTableItem7.AddDependency(dependency17);
            newTableItem7.Key = Key16.Parse(@"2362");
            rolls4.AddOrSet(newTableItem7);

            newTableItem7 = rolls4.CreateItem();
            newTableItem7.FabricPieceKey = Key16.Parse(@"52");

            var dependency18 = newTableItem7.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency18.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            // Row 2302 mirrors 2301, which is also the point that helper 65483 is positioned on
            // without an orientation.
            dependency18.KindMirrorGradingPointMirrored = Key16.Parse(@"2301");
            newTableItem7.AddDependency(dependency18);
            newTableItem7.ShapeTypeControlId = Guid.Parse(@"fab3e5c5-d239-47f2-90cf-18e681800a56");
            var dependency19 = newTableItem7.CreateDependency(GradingPointDependendyKind.Position);
            dependency19.KindPositionGradingPoint = Key16.Parse(@"2362");
            newTableItem7.AddDependency(dependency19);
            newTableItem7.Key = Key16.Parse(@"2302");
            rolls4.AddOrSet(newTableItem7);

            newTableItem7 = rolls4.CreateItem();
            newTableItem7.FabricPieceKey = Key16.Parse(@"63");
            newTableItem7.ShapeTypeControlId = Guid.Parse(@"c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            newTableItem7.OriginKind = OriginKind.GleichesMassMitErsterpassierstelle;
            // Piece 63's helper point 65472 is placed relative to 13301, and 13301 is placed back
            // on 65472 in the next row. Shape mark 1 of piece 63 sits on this helper point.
            var dependency20 = newTableItem7.CreateDependency(GradingPointDependendyKind.Position);
            dependency20.KindPositionGradingPoint = Key16.Parse(@"13301");
            newTableItem7.AddDependency(dependency20);
            newTableItem7.Key = Key16.Parse(@"65472");
            rolls4.AddOrSet(newTableItem7);

            newTableItem7 = rolls4.CreateItem();
            newTableItem7.FabricPieceKey = Key16.Parse(@"63");

            var dependency21 = newTableItem7.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency21.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            // Point 13301 carries both its mirror link to 13302 and its Position link to helper
            // 65472. The mirror pairs 13301/13302, 13303/13304 and 13305/13306 follow the same
            // two-way pattern as piece 51.
            dependency21.KindMirrorGradingPointMirrored = Key16.Parse(@"13302");
            newTableItem7.AddDependency(dependency21);
            newTableItem7.ShapeTypeControlId = Guid.Parse(@"c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            var dependency22 = newTableItem7.CreateDependency(GradingPointDependendyKind.Position);
            dependency22.KindPositionGradingPoint = Key16.Parse(@"65472");
            newTableItem7.AddDependency(dependency22);
            newTableItem7.Key = Key16.Parse(@"13301");
            rolls4.AddOrSet(newTableItem7);

            newTableItem7 = rolls4.CreateItem();
            newTableItem7.FabricPieceKey = Key16.Parse(@"63");

            var dependency23 = newTableItem7.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency23.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency23.KindMirrorGradingPointMirrored = Key16.Parse(@"13304");
            newTableItem7.AddDependency(dependency23);
            newTableItem7.ShapeTypeControlId = Guid.Parse(@"c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            newTableItem7.Key = Key16.Parse(@"13303");
            rolls4.AddOrSet(newTableItem7);

            newTableItem7 = rolls4.CreateItem();
            newTableItem7.FabricPieceKey = Key16.Parse(@"63");

            var dependency24 = newTableItem7.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency24.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency24.KindMirrorGradingPointMirrored = Key16.Parse(@"13301");
            newTableItem7.AddDependency(dependency24);
            newTableItem7.ShapeTypeControlId = Guid.Parse(@"c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            newTableItem7.Key = Key16.Parse(@"13302");
            rolls4.AddOrSet(newTableItem7);

            newTableItem7 = rolls4.CreateItem();
            newTableItem7.FabricPieceKey = Key16.Parse(@"63");

            var dependency25 = newTableItem7.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency25.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency25.KindMirrorGradingPointMirrored = Key16.Parse(@"13303");
            newTableItem7.AddDependency(dependency25);
            newTableItem7.ShapeTypeControlId = Guid.Parse(@"c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            newTableItem7.Key = Key16.Parse(@"13304");
            rolls4.AddOrSet(newTableItem7);

            newTableItem7 = rolls4.CreateItem();
            newTableItem7.FabricPieceKey = Key16.Parse(@"63");

            var dependency26 = newTableItem7.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency26.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency26.KindMirrorGradingPointMirrored = Key16.Parse(@"13306");
            newTableItem7.AddDependency(dependency26);
            newTableItem7.ShapeTypeControlId = Guid.Parse(@"c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            newTableItem7.Key = Key16.Parse(@"13305");
            rolls4.AddOrSet(newTableItem7);

            newTableItem7 = rolls4.CreateItem();
            newTableItem7.FabricPieceKey = Key16.Parse(@"63");

            var dependency27 = newTableItem7.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency27.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency27.KindMirrorGradingPointMirrored = Key16.Parse(@"13305");
            newTableItem7.AddDependency(dependency27);
            newTableItem7.ShapeTypeControlId = Guid.Parse(@"c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            newTableItem7.Key = Key16.Parse(@"13306");
            rolls4.AddOrSet(newTableItem7);

            newTableItem7 = rolls4.CreateItem();
            newTableItem7.FabricPieceKey = Key16.Parse(@"63");
            newTableItem7.ShapeTypeControlId = Guid.Parse(@"c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            newTableItem7.Key = Key16.Parse(@"13307");
            rolls4.AddOrSet(newTableItem7);

            newTableItem7 = rolls4.CreateItem();
            newTableItem7.FabricPieceKey = Key16.Parse(@"63");
            newTableItem7.ShapeTypeControlId = Guid.Parse(@"c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            newTableItem7.Key = Key16.Parse(@"13308");
            rolls4.AddOrSet(newTableItem7);

            newTableItem7 = rolls4.CreateItem();
            // From here, the rows for piece 64 match the rows for piece 63 one for one, with 143xx
            // in place of 133xx and helper point 65471 in place of 65472.
            newTableItem7.FabricPieceKey = Key16.Parse(@"64");
            newTableItem7.ShapeTypeControlId = Guid.Parse(@"c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            newTableItem7.OriginKind = OriginKind.GleichesMassMitErsterpassierstelle;
            var dependency28 = newTableItem7.CreateDependency(GradingPointDependendyKind.Position);
            dependency28.KindPositionGradingPoint = Key16.Parse(@"14301");
            newTableItem7.AddDependency(dependency28);
            newTableItem7.Key = Key16.Parse(@"65471");
            rolls4.AddOrSet(newTableItem7);

            newTableItem7 = rolls4.CreateItem();
            newTableItem7.FabricPieceKey = Key16.Parse(@"64");

            var dependency29 = newTableItem7.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency29.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency29.KindMirrorGradingPointMirrored = Key16.Parse(@"14302");
            newTableItem7.AddDependency(dependency29);
            newTableItem7.ShapeTypeControlId = Guid.Parse(@"c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            var dependency30 = newTableItem7.CreateDependency(GradingPointDependendyKind.Position);
            dependency30.KindPositionGradingPoint = Key16.Parse(@"65471");
            newTableItem7.AddDependency(dependency30);
            newTableItem7.Key = Key16.Parse(@"14301");
            rolls4.AddOrSet(newTableItem7);

            newTableItem7 = rolls4.CreateItem();
            newTableItem7.FabricPieceKey = Key16.Parse(@"64");

            var dependency31 = newTableItem7.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency31.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency31.KindMirrorGradingPointMirrored = Key16.Parse(@"14304");
            newTableItem7.AddDependency(dependency31);
            newTableItem7.ShapeTypeControlId = Guid.Parse(@"c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            newTableItem7.Key = Key16.Parse(@"14303");
            rolls4.AddOrSet(newTableItem7);

            newTableItem7 = rolls4.CreateItem();
            newTableItem7.FabricPieceKey = Key16.Parse(@"64");

            var dependency32 = newTableItem7.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency32.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency32.KindMirrorGradingPointMirrored = Key16.Parse(@"14301");
            newTableItem7.AddDependency(dependency32);
            newTableItem7.ShapeTypeControlId = Guid.Parse(@"c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            newTableItem7.Key = Key16.Parse(@"14302");
            rolls4.AddOrSet(newTableItem7);

            newTableItem7 = rolls4.CreateItem();
            newTableItem7.FabricPieceKey = Key16.Parse(@"64");

            var dependency33 = newTableItem7.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency33.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency33.KindMirrorGradingPointMirrored = Key16.Parse(@"14303");
            newTableItem7.AddDependency(dependency33);
            newTableItem7.ShapeTypeControlId = Guid.Parse(@"c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            newTableItem7.Key = Key16.Parse(@"14304");
            rolls4.AddOrSet(newTableItem7);

            newTableItem7 = rolls4.CreateItem();
            newTableItem7.FabricPieceKey = Key16.Parse(@"64");

            var dependency34 = newTableItem7.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency34.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency34.KindMirrorGradingPointMirrored = Key16.Parse(@"14306");
            newTableItem7.AddDependency(dependency34);
            newTableItem7.ShapeTypeControlId = Guid.Parse(@"c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            newTableItem7.Key = Key16.Parse(@"14305");
            rolls4.AddOrSet(newTableItem7);

            newTableItem7 = rolls4.CreateItem();
            newTableItem7.FabricPieceKey = Key16.Parse(@"64");

            var dependency35 = newTableItem7.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency35.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency35.KindMirrorGradingPointMirrored = Key16.Parse(@"14305");
            newTableItem7.AddDependency(dependency35);
            newTableItem7.ShapeTypeControlId = Guid.Parse(@"c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            newTableItem7.Key = Key16.Parse(@"14306");
            rolls4.AddOrSet(newTableItem7);

            newTableItem7 = rolls4.CreateItem();
            newTableItem7.FabricPieceKey = Key16.Parse(@"64");
            newTableItem7.ShapeTypeControlId = Guid.Parse(@"c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            // Like 13307 and 13308, points 14307 and 14308 have no dependencies.
            newTableItem7.Key = Key16.Parse(@"14307");
            rolls4.AddOrSet(newTableItem7);

            newTableItem7 = rolls4.CreateItem();
            newTableItem7.FabricPieceKey = Key16.Parse(@"64");
            newTableItem7.ShapeTypeControlId = Guid.Parse(@"c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            newTableItem7.Key = Key16.Parse(@"14308");
            rolls4.AddOrSet(newTableItem7);


            // TableFabricPiece gets rows only for the new pieces 63 and 64. Pieces 51 and 52 are
            // looked up as existing single shapes further down. The two rows are the same except
            // for Key, Name and the vertical reference point, which is the x3303 point of each
            // piece's own range: 13303 for 63 and 14303 for 64.
            var rolls5 = shapeData.Grading.TableFabricPiece;
            var newTableItem9 = rolls5.CreateItem();
            newTableItem9.ShapeKind = SingleShapeKind.Naeherungsstueck;
            newTableItem9.PositionAtBody = SingleShapePositionAtBody.Rechts;
            newTableItem9.ShapeTypeControlId = Guid.Parse(@"c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            newTableItem9.VerticalReferenceGradingPointKey = Key16.Parse(@"13303");
            // Both pieces name stitch length key 4200 and LinkingRowPosition
            // An_Moduluspositionkanten, so a change to the linking row belongs in both rows.
            newTableItem9.LinkingRowStitchLengthKey = Key16.Parse(@"4200");
            newTableItem9.LinkingRowPosition = LinkingRowPositionKind.An_Moduluspositionkanten;
            // The protection row references are written through the row's ProtectionRowsRef
            // property, so that object must exist after CreateItem. All three knitting references
            // are parsed into UnionKeKeyOrId from id strings and are the same for both pieces.
            newTableItem9.ProtectionRowsRef.WithCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse(@"89daf70e-31a5-471b-acd0-0c801bcc22b1");
            newTableItem9.ProtectionRowsRef.WithoutCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse(@"bc9b7399-2988-4d39-b70c-bdb283586409");
            newTableItem9.FillKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse(@"2d8cf4ba-6604-4f39-aeac-216c032b581c");
            newTableItem9.Key = Key16.Parse(@"63");
            // Name holds a "gid:{...}" string, in the same form as the Description of the
            // measurement and formula rows. Each row carries its own id.
            newTableItem9.Name = @"gid:{94078ef9-2e5d-4a81-817f-3dc1b229b8b5}";
            rolls5.AddOrSet(newTableItem9);

            newTableItem9 = rolls5.CreateItem();
            newTableItem9.ShapeKind = SingleShapeKind.Naeherungsstueck;
            newTableItem9.PositionAtBody = SingleShapePositionAtBody.Rechts;
            newTableItem9.ShapeTypeControlId = Guid.Parse(@"c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            newTableItem9.VerticalReferenceGradingPointKey = Key16.Parse(@"14303");
            newTableItem9.LinkingRowStitchLengthKey = Key16.Parse(@"4200");
            newTableItem9.LinkingRowPosition = LinkingRowPositionKind.An_Moduluspositionkanten;
            newTableItem9.ProtectionRowsRef.WithCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse(@"89daf70e-31a5-471b-acd0-0c801bcc22b1");
            newTableItem9.ProtectionRowsRef.WithoutCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse(@"bc9b7399-2988-4d39-b70c-bdb283586409");
            newTableItem9.FillKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse(@"2d8cf4ba-6604-4f39-aeac-216c032b581c");
            newTableItem9.Key = Key16.Parse(@"64");
            newTableItem9.Name = @"gid:{011e5c86-0a1a-4356-8032-f416a388424a}";
            rolls5.AddOrSet(newTableItem9);


            // Custom Metadata
            var existingCustomMetaDataMeasurementSequence = shapeData.MetaData.GetCustomMetaData(@"MeasurementSequence");
            // A null result means the collection has no MeasurementSequence entry yet.
            if (existingCustomMetaDataMeasurementSequence == null)
            {
                // A new item with an empty List<Key16> is created, so the append below works
                // whether or not an entry already existed.
                existingCustomMetaDataMeasurementSequence = new CustomMetaDataItem() { Value = new List<Key16>() };
            }

            // The as cast requires an existing entry's Value to be a List<Key16>. Any other type
            // yields null here, and AddRange on the next line then throws NullReferenceException.
            var customMetaDataMeasurementSequence = existingCustomMetaDataMeasurementSequence.Value as List<Key16>;
            // The five formula keys are appended after anything the sequence already holds, in the
            // same order as their rows were added to TableFormula.
            customMetaDataMeasurementSequence.AddRange(new Key16[] { new Key16(18200), new Key16(18300), new Key16(18600), new Key16(18700), new Key16(18800) });
            // A new CustomMetaDataItem wraps the same list instance and is written back under the
            // same name, so the store receives the combined list in both the new and the existing
            // case.
            shapeData.MetaData.SetCustomMetaData(@"MeasurementSequence", new CustomMetaDataItem() { Value = customMetaDataMeasurementSequence });

            // The size with the selected id is reused if it is present.
            var iShapeSizeData = shapeData.ShapeSizes.FirstOrDefault(size => size.Id == Guid.Parse(@"6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));
            if (iShapeSizeData == null)
            {
                // If no size has that id, a size named "M" is created, marked as the base size,
                // and given the id. The single-shape steps below then always have a size to work
                // on.
                iShapeSizeData = shapeData.CreateShapeSize(@"M");
                iShapeSizeData.IsBase = true;
                iShapeSizeData.Id = Guid.Parse(@"6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            }

            // Piece 51's single shape must already exist in this size. Otherwise FirstOrDefault
            // returns null and reading BaseShapeElement on the next line throws. Pieces 63 and 64
            // are created as new shapes further down instead.
            var iSingleShapeData = iShapeSizeData.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 51);
            var shapeElement = iSingleShapeData.BaseShapeElement;
            // The anchor is the first shape line key that is divisible by 200. For example, 36200
            // % 200 == 0 while 36100 % 200 == 100. The new lines pair up as odd hundreds with no
            // LineLocation and even hundreds with LineLocation.RightHalf, so the odd keys go ahead
            // of the first existing even key and the even keys go to the end. If no key matches,
            // FirstOrDefault yields default(Key16) as the anchor.
            var insertBeforeShapeLineKey = shapeElement.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
            // All three inserts use the same anchor key and are called in the order 36100, 36300,
            // 36500.
            shapeElement.InsertShapeLineKey(new Key16(36100), insertBeforeShapeLineKey);
            shapeElement.InsertShapeLineKey(new Key16(36300), insertBeforeShapeLineKey);
            shapeElement.InsertShapeLineKey(new Key16(36500), insertBeforeShapeLineKey);
            // The even-hundred keys are appended with AddShapeLineKey in the order 36200, 36400,
            // 36600, matching the order of the odd keys inserted above.
            shapeElement.AddShapeLineKey(new Key16(36200));
            shapeElement.AddShapeLineKey(new Key16(36400));
            shapeElement.AddShapeLineKey(new Key16(36600));

            // This TableShapeLine is read from the piece 51 single shape, and piece 52's table
            // below is read from its own single shape, where keys 36100 to 36400 appear again. The
            // rows here come in left/right pairs. Each odd-hundred row sits on one point of a
            // mirror pair (1361, 1363, 1365), and its even-hundred partner, with RightHalf, sits
            // on the other point (1362, 1364, 1366).
            var rolls7 = iSingleShapeData.TableShapeLine;
            var newTableItem11 = rolls7.CreateItem();
            newTableItem11.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            // Sizes are given in both stitches and centimetres: -9 stitches against -3 cm here,
            // which is 3 stitches per cm. Rows 36500 and 36600 keep the same ratio with -18
            // against -6.
            newTableItem11.LineSteppingXInStitches = -1;
            newTableItem11.LineSteppingYInStitches = 0;
            newTableItem11.LineSizeXInStitches = -9;
            newTableItem11.LineSizeYInStitches = 0;
            newTableItem11.LineSizeXInCm = -3;
            newTableItem11.LineSizeYInCm = 0;
            newTableItem11.SteppingFactorHandKnitting = 0;
            newTableItem11.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            // GradingPointKey 1361 ties this line to the grading point whose row above mirrors it
            // with 1362 on the vertical axis.
            newTableItem11.GradingPointKey = Key16.Parse(@"1361");
            newTableItem11.Key = Key16.Parse(@"36100");
            // Colours alternate by side. The odd-hundred rows of pieces 51 and 52 all use this
            // value, and their even-hundred partners use the other one.
            newTableItem11.ItemColor = new DataColor(@"#ffc04000");
            rolls7.AddOrSet(newTableItem11);

            newTableItem11 = rolls7.CreateItem();
            newTableItem11.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            // Setting RightHalf is what separates this row from 36100. Stepping, sizes and
            // function type are otherwise the same.
            newTableItem11.LineLocationForMainLine = LineLocation.RightHalf;
            newTableItem11.LineSteppingXInStitches = -1;
            newTableItem11.LineSteppingYInStitches = 0;
            newTableItem11.LineSizeXInStitches = -9;
            newTableItem11.LineSizeYInStitches = 0;
            newTableItem11.LineSizeXInCm = -3;
            newTableItem11.LineSizeYInCm = 0;
            newTableItem11.SteppingFactorHandKnitting = 0;
            newTableItem11.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            newTableItem11.GradingPointKey = Key16.Parse(@"1362");
            newTableItem11.Key = Key16.Parse(@"36200");
            newTableItem11.ItemColor = new DataColor(@"#ff8c632b");
            rolls7.AddOrSet(newTableItem11);

            newTableItem11 = rolls7.CreateItem();
            // Row 36300 uses a JCurve with a Narrowing function, and it also sets SteppingFactor
            // to 0, which rows 36100 and 36200 leave alone. X and Y sizes in cm are both -2.169,
            // while the stitch counts differ, -8 and -9.
            newTableItem11.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
            newTableItem11.LineSteppingXInStitches = 0;
            newTableItem11.LineSteppingYInStitches = 0;
            newTableItem11.SteppingFactor = 0;
            newTableItem11.LineSizeXInStitches = -8;
            newTableItem11.LineSizeYInStitches = -9;
            newTableItem11.LineSizeXInCm = -2.169;
            newTableItem11.LineSizeYInCm = -2.169;
            newTableItem11.SteppingFactorHandKnitting = 0;
            newTableItem11.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            newTableItem11.IsDynamicLineFunction = true;
            newTableItem11.GradingPointKey = Key16.Parse(@"1363");
            // Curve parameters are written through the row's CurveParameterForMainLine property,
            // so that object must already exist after CreateItem. The step width and both minimum
            // step heights are 2 here.
            newTableItem11.CurveParameterForMainLine.StepWidthNarrowing = 2;
            newTableItem11.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
            newTableItem11.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
            newTableItem11.Key = Key16.Parse(@"36300");
            newTableItem11.ItemColor = new DataColor(@"#ffc04000");
            rolls7.AddOrSet(newTableItem11);

            newTableItem11 = rolls7.CreateItem();
            newTableItem11.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
            newTableItem11.LineLocationForMainLine = LineLocation.RightHalf;
            newTableItem11.LineSteppingXInStitches = 0;
            newTableItem11.LineSteppingYInStitches = 0;
            newTableItem11.SteppingFactor = 0;
            newTableItem11.LineSizeXInStitches = -8;
            newTableItem11.LineSizeYInStitches = -9;
            newTableItem11.LineSizeXInCm = -2.169;
            newTableItem11.LineSizeYInCm = -2.169;
            newTableItem11.SteppingFactorHandKnitting = 0;
            newTableItem11.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            newTableItem11.IsDynamicLineFunction = true;
            // The partner row 36400 sits on 1364 and repeats 36300's curve settings.
            newTableItem11.GradingPointKey = Key16.Parse(@"1364");
            newTableItem11.CurveParameterForMainLine.StepWidthNarrowing = 2;
            newTableItem11.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
            newTableItem11.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
            newTableItem11.Key = Key16.Parse(@"36400");
            newTableItem11.ItemColor = new DataColor(@"#ff8c632b");
            rolls7.AddOrSet(newTableItem11);

            newTableItem11 = rolls7.CreateItem();
            newTableItem11.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            newTableItem11.LineSteppingXInStitches = 0;
            newTableItem11.LineSteppingYInStitches = 0;
            newTableItem11.SteppingFactor = 0;
            newTableItem11.LineSizeXInStitches = -18;
            newTableItem11.LineSizeYInStitches = 0;
            newTableItem11.LineSizeXInCm = -6;
            newTableItem11.LineSizeYInCm = 0;
            newTableItem11.SteppingFactorHandKnitting = 0;
            // Rows 36500 and 36600 use the BindOff function and name a knitting element by id
            // through BindOffKnittingElement. The other rows of piece 51 leave that property
            // unset.
            newTableItem11.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
            newTableItem11.IsDynamicLineFunction = true;
            newTableItem11.BindOffKnittingElement = UnionKeKeyOrId.Parse(@"ae9bad31-0736-454a-b00b-976460f0585b");
            newTableItem11.GradingPointKey = Key16.Parse(@"1365");
            newTableItem11.Key = Key16.Parse(@"36500");
            newTableItem11.ItemColor = new DataColor(@"#ffc04000");
            rolls7.AddOrSet(newTableItem11);

            newTableItem11 = rolls7.CreateItem();
            newTableItem11.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            newTableItem11.LineLocationForMainLine = LineLocation.RightHalf;
            newTableItem11.LineSteppingXInStitches = 0;
            newTableItem11.LineSteppingYInStitches = 0;
            newTableItem11.SteppingFactor = 0;
            newTableItem11.LineSizeXInStitches = -18;
            newTableItem11.LineSizeYInStitches = 0;
            newTableItem11.LineSizeXInCm = -6;
            newTableItem11.LineSizeYInCm = 0;
            newTableItem11.SteppingFactorHandKnitting = 0;
            newTableItem11.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
            newTableItem11.IsDynamicLineFunction = true;
            newTableItem11.BindOffKnittingElement = UnionKeKeyOrId.Parse(@"ae9bad31-0736-454a-b00b-976460f0585b");
            newTableItem11.GradingPointKey = Key16.Parse(@"1366");
            newTableItem11.Key = Key16.Parse(@"36600");
            newTableItem11.ItemColor = new DataColor(@"#ff8c632b");
            rolls7.AddOrSet(newTableItem11);


            // Piece 52's single shape must likewise already exist in this size, or the next line
            // throws.
            var iSingleShapeData2 = iShapeSizeData.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 52);
            var shapeElement2 = iSingleShapeData2.BaseShapeElement;
            // The anchor variable from piece 51 is reused, but it is recomputed from piece 52's
            // own keys before use.
            insertBeforeShapeLineKey = shapeElement2.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
            // Here the inserts are called with 36300 first, then 36100, and the appends with 36400
            // first, then 36200. This call order is the reverse of piece 51's.
            shapeElement2.InsertShapeLineKey(new Key16(36300), insertBeforeShapeLineKey);
            shapeElement2.InsertShapeLineKey(new Key16(36100), insertBeforeShapeLineKey);
            shapeElement2.AddShapeLineKey(new Key16(36400));
            shapeElement2.AddShapeLineKey(new Key16(36200));

            var rolls8 = iSingleShapeData2.TableShapeLine;
            newTableItem11 = rolls8.CreateItem();
            newTableItem11.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            newTableItem11.LineSteppingXInStitches = 0;
            newTableItem11.LineSteppingYInStitches = 0;
            // Here the stitch-per-cm ratio differs by axis: -20 stitches over -8 cm is 2.5 per cm
            // in X, while -30 over -7.5 is 4 per cm in Y.
            newTableItem11.LineSizeXInStitches = -20;
            newTableItem11.LineSizeYInStitches = -30;
            newTableItem11.LineSizeXInCm = -8;
            newTableItem11.LineSizeYInCm = -7.5;
            newTableItem11.SteppingFactorHandKnitting = 0;
            newTableItem11.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            newTableItem11.IsDynamicLineFunction = true;
            newTableItem11.GradingPointKey = Key16.Parse(@"2363");
            newTableItem11.CurveParameterForMainLine.StepWidthNarrowing = 2;
            newTableItem11.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
            // MinStepHeightAtEnd is 4 here, against 2 on piece 51's narrowing rows. The step width
            // and the minimum narrowing height stay at 2.
            newTableItem11.CurveParameterForMainLine.MinStepHeightAtEnd = 4;
            newTableItem11.Key = Key16.Parse(@"36300");
            newTableItem11.ItemColor = new DataColor(@"#ffc04000");
            rolls8.AddOrSet(newTableItem11);

            newTableItem11 = rolls8.CreateItem();
            newTableItem11.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            newTableItem11.LineLocationForMainLine = LineLocation.RightHalf;
            newTableItem11.LineSteppingXInStitches = 0;
            newTableItem11.LineSteppingYInStitches = 0;
            newTableItem11.LineSizeXInStitches = -20;
            newTableItem11.LineSizeYInStitches = -30;
            newTableItem11.LineSizeXInCm = -8;
            newTableItem11.LineSizeYInCm = -7.5;
            newTableItem11.SteppingFactorHandKnitting = 0;
            newTableItem11.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            newTableItem11.IsDynamicLineFunction = true;
            newTableItem11.GradingPointKey = Key16.Parse(@"2364");
            newTableItem11.CurveParameterForMainLine.StepWidthNarrowing = 2;
            newTableItem11.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
            newTableItem11.CurveParameterForMainLine.MinStepHeightAtEnd = 4;
            newTableItem11.Key = Key16.Parse(@"36400");
            newTableItem11.ItemColor = new DataColor(@"#ff8c632b");
            rolls8.AddOrSet(newTableItem11);

            newTableItem11 = rolls8.CreateItem();
            newTableItem11.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            newTableItem11.LineSteppingXInStitches = 0;
            // Rows 36100 and 36200 of piece 52 set IsDynamicLineFunction but no
            // ShapeLineFunctionType. They step 38 stitches in Y against a Y size of -36 stitches
            // and -12 cm, which is again 3 per cm.
            newTableItem11.LineSteppingYInStitches = 38;
            newTableItem11.LineSizeXInStitches = 0;
            newTableItem11.LineSizeYInStitches = -36;
            newTableItem11.LineSizeXInCm = 0;
            newTableItem11.LineSizeYInCm = -12;
            newTableItem11.SteppingFactorHandKnitting = 0;
            newTableItem11.IsDynamicLineFunction = true;
            // Point 2361 is the mirror partner of 2362, which the paired row 36200 uses below.
            newTableItem11.GradingPointKey = Key16.Parse(@"2361");
            newTableItem11.Key = Key16.Parse(@"36100");
            newTableItem11.ItemColor = new DataColor(@"#ffc04000");
            rolls8.AddOrSet(newTableItem11);

            newTableItem11 = rolls8.CreateItem();
            newTableItem11.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            newTableItem11.LineLocationForMainLine = LineLocation.RightHalf;
            newTableItem11.LineSteppingXInStitches = 0;
            newTableItem11.LineSteppingYInStitches = 38;
            newTableItem11.LineSizeXInStitches = 0;
            newTableItem11.LineSizeYInStitches = -36;
            newTableItem11.LineSizeXInCm = 0;
            newTableItem11.LineSizeYInCm = -12;
            newTableItem11.SteppingFactorHandKnitting = 0;
            newTableItem11.IsDynamicLineFunction = true;
            newTableItem11.GradingPointKey = Key16.Parse(@"2362");
            newTableItem11.Key = Key16.Parse(@"36200");
            newTableItem11.ItemColor = new DataColor(@"#ff8c632b");
            rolls8.AddOrSet(newTableItem11);


            // Pieces 63 and 64 are built from scratch. CreateNewSingleShape attaches a new single
            // shape to the size, and CreateBaseShapeElement runs before BaseShapeElement is read.
            // The fabric piece key links the shape to fabric piece row 63 added above.
            var iSingleShapeData3 = shapeData.CreateNewSingleShape(iShapeSizeData);
            iSingleShapeData3.CreateBaseShapeElement();
            // Both new pieces get the same SetDimension(150, 190) and ShapeInputType.Grading
            // before their fabric piece key is assigned.
            iSingleShapeData3.SetDimension(150, 190);
            iSingleShapeData3.ShapeInputType = ShapeInputType.Grading;
            iSingleShapeData3.FabricPieceKey = Key16.Parse(@"63");
            var shapeElement3 = iSingleShapeData3.BaseShapeElement;
            // GeometryMirrorType is set on the element before any line keys are added.
            shapeElement3.GeometryMirrorType = MirrorKind.NoIncorrectUsage;
            // The eight keys are added with the odd hundreds first (30100 to 30700), then the even
            // hundreds (30200 to 30800). This is the same left-then-right split that the inserts
            // keep for pieces 51 and 52. Each odd row has an even RightHalf partner on the
            // mirrored grading point.
            shapeElement3.AddShapeLineKey(new Key16(30100));
            shapeElement3.AddShapeLineKey(new Key16(30300));
            shapeElement3.AddShapeLineKey(new Key16(30500));
            shapeElement3.AddShapeLineKey(new Key16(30700));
            shapeElement3.AddShapeLineKey(new Key16(30200));
            shapeElement3.AddShapeLineKey(new Key16(30400));
            shapeElement3.AddShapeLineKey(new Key16(30600));
            shapeElement3.AddShapeLineKey(new Key16(30800));

            var rolls10 = iSingleShapeData3.TableShapeLine;
            newTableItem11 = rolls10.CreateItem();
            newTableItem11.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            // The left outline of piece 63 is traced by 30100 (+72 stitches in X), 30300 (+15 in
            // Y), 30500 (+171 in Y) and 30700 (-72 in X). X returns to zero and Y adds up to
            // 15+171=186 stitches. Each of these rows keeps 3 stitches per cm: 72/24, 15/5,
            // 171/57.
            newTableItem11.LineSteppingXInStitches = 72;
            newTableItem11.LineSteppingYInStitches = 0;
            newTableItem11.LineSizeXInStitches = 72;
            newTableItem11.LineSizeYInStitches = 0;
            newTableItem11.LineSizeXInCm = 24;
            newTableItem11.LineSizeYInCm = 0;
            newTableItem11.SteppingFactorHandKnitting = 0;
            newTableItem11.IsDynamicLineFunction = true;
            newTableItem11.GradingPointKey = Key16.Parse(@"13301");
            newTableItem11.Key = Key16.Parse(@"30100");
            // FadeOut and the stitch length border fields are set explicitly on every row of
            // pieces 63 and 64: widths of 0 and Key16.Empty border keys. FadeOut is written
            // through a property, so CreateItem must provide that object.
            newTableItem11.FadeOut.Width = 0;
            newTableItem11.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse(@"00000000-0000-0000-0000-000000000000");
            newTableItem11.StitchLengthBorderWidthFront = 0;
            newTableItem11.StitchLengthBorderWidthRear = 0;
            newTableItem11.StitchLengthBorderKeyFront = Key16.Empty;
            newTableItem11.StitchLengthBorderKeyRear = Key16.Empty;
            rolls10.AddOrSet(newTableItem11);

            newTableItem11 = rolls10.CreateItem();
            newTableItem11.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            newTableItem11.LineSteppingXInStitches = 0;
            newTableItem11.LineSteppingYInStitches = 15;
            newTableItem11.LineSizeXInStitches = 0;
            newTableItem11.LineSizeYInStitches = 15;
            newTableItem11.LineSizeXInCm = 0;
            newTableItem11.LineSizeYInCm = 5;
            newTableItem11.SteppingFactorHandKnitting = 0;
            newTableItem11.IsDynamicLineFunction = true;
            newTableItem11.GradingPointKey = Key16.Parse(@"13303");
            // IsStartForMainLine is set only on 30300 and its partner 30400, in each of the two
            // new pieces.
            newTableItem11.IsStartForMainLine = true;
            newTableItem11.Key = Key16.Parse(@"30300");
            newTableItem11.FadeOut.Width = 0;
            newTableItem11.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse(@"00000000-0000-0000-0000-000000000000");
            newTableItem11.StitchLengthBorderWidthFront = 0;
            newTableItem11.StitchLengthBorderWidthRear = 0;
            newTableItem11.StitchLengthBorderKeyFront = Key16.Empty;
            newTableItem11.StitchLengthBorderKeyRear = Key16.Empty;
            rolls10.AddOrSet(newTableItem11);

            newTableItem11 = rolls10.CreateItem();
            newTableItem11.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            newTableItem11.LineLocationForMainLine = LineLocation.RightHalf;
            newTableItem11.LineSteppingXInStitches = 72;
            newTableItem11.LineSteppingYInStitches = 0;
            newTableItem11.LineSizeXInStitches = 72;
            newTableItem11.LineSizeYInStitches = 0;
            newTableItem11.LineSizeXInCm = 24;
            newTableItem11.LineSizeYInCm = 0;
            newTableItem11.SteppingFactorHandKnitting = 0;
            newTableItem11.IsDynamicLineFunction = true;
            newTableItem11.GradingPointKey = Key16.Parse(@"13302");
            newTableItem11.Key = Key16.Parse(@"30200");
            // Rows 30100 and 30300 set no ItemColor, while their partners 30200 and 30400 do.
            newTableItem11.ItemColor = new DataColor(@"#ffffffa4");
            newTableItem11.FadeOut.Width = 0;
            newTableItem11.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse(@"00000000-0000-0000-0000-000000000000");
            newTableItem11.StitchLengthBorderWidthFront = 0;
            newTableItem11.StitchLengthBorderWidthRear = 0;
            newTableItem11.StitchLengthBorderKeyFront = Key16.Empty;
            newTableItem11.StitchLengthBorderKeyRear = Key16.Empty;
            rolls10.AddOrSet(newTableItem11);

            newTableItem11 = rolls10.CreateItem();
            newTableItem11.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            newTableItem11.LineLocationForMainLine = LineLocation.RightHalf;
            newTableItem11.LineSteppingXInStitches = 0;
            newTableItem11.LineSteppingYInStitches = 15;
            newTableItem11.LineSizeXInStitches = 0;
            newTableItem11.LineSizeYInStitches = 15;
            newTableItem11.LineSizeXInCm = 0;
            newTableItem11.LineSizeYInCm = 5;
            newTableItem11.SteppingFactorHandKnitting = 0;
            newTableItem11.IsDynamicLineFunction = true;
            newTableItem11.GradingPointKey = Key16.Parse(@"13304");
            newTableItem11.IsStartForMainLine = true;
            newTableItem11.Key = Key16.Parse(@"30400");
            newTableItem11.ItemColor = new DataColor(@"#ffffffa4");
            newTableItem11.FadeOut.Width = 0;
            newTableItem11.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse(@"00000000-0000-0000-0000-000000000000");
            newTableItem11.StitchLengthBorderWidthFront = 0;
            newTableItem11.StitchLengthBorderWidthRear = 0;
            newTableItem11.StitchLengthBorderKeyFront = Key16.Empty;
            newTableItem11.StitchLengthBorderKeyRear = Key16.Empty;
            rolls10.AddOrSet(newTableItem11);

            newTableItem11 = rolls10.CreateItem();
            newTableItem11.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            newTableItem11.LineSteppingXInStitches = 0;
            // The long vertical run of 171 stitches and 57 cm is the same on both sides and on
            // both new pieces.
            newTableItem11.LineSteppingYInStitches = 171;
            newTableItem11.LineSizeXInStitches = 0;
            newTableItem11.LineSizeYInStitches = 171;
            newTableItem11.LineSizeXInCm = 0;
            newTableItem11.LineSizeYInCm = 57;
            newTableItem11.SteppingFactorHandKnitting = 0;
            newTableItem11.IsDynamicLineFunction = true;
            newTableItem11.GradingPointKey = Key16.Parse(@"13305");
            newTableItem11.Key = Key16.Parse(@"30500");
            newTableItem11.ItemColor = new DataColor(@"#ff4040e0");
            newTableItem11.FadeOut.Width = 0;
            newTableItem11.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse(@"00000000-0000-0000-0000-000000000000");
            newTableItem11.StitchLengthBorderWidthFront = 0;
            newTableItem11.StitchLengthBorderWidthRear = 0;
            newTableItem11.StitchLengthBorderKeyFront = Key16.Empty;
            newTableItem11.StitchLengthBorderKeyRear = Key16.Empty;
            rolls10.AddOrSet(newTableItem11);

            newTableItem11 = rolls10.CreateItem();
            newTableItem11.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            newTableItem11.LineLocationForMainLine = LineLocation.RightHalf;
            newTableItem11.LineSteppingXInStitches = 0;
            newTableItem11.LineSteppingYInStitches = 171;
            newTableItem11.LineSizeXInStitches = 0;
            newTableItem11.LineSizeYInStitches = 171;
            newTableItem11.LineSizeXInCm = 0;
            newTableItem11.LineSizeYInCm = 57;
            newTableItem11.SteppingFactorHandKnitting = 0;
            newTableItem11.IsDynamicLineFunction = true;
            newTableItem11.GradingPointKey = Key16.Parse(@"13306");
            newTableItem11.Key = Key16.Parse(@"30600");
            newTableItem11.ItemColor = new DataColor(@"#ff408080");
            newTableItem11.FadeOut.Width = 0;
            newTableItem11.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse(@"00000000-0000-0000-0000-000000000000");
            newTableItem11.StitchLengthBorderWidthFront = 0;
            newTableItem11.StitchLengthBorderWidthRear = 0;
            newTableItem11.StitchLengthBorderKeyFront = Key16.Empty;
            newTableItem11.StitchLengthBorderKeyRear = Key16.Empty;
            rolls10.AddOrSet(newTableItem11);

            newTableItem11 = rolls10.CreateItem();
            newTableItem11.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            newTableItem11.LineSteppingXInStitches = -72;
            newTableItem11.LineSteppingYInStitches = 0;
            newTableItem11.LineSizeXInStitches = -72;
            newTableItem11.LineSizeYInStitches = 0;
            newTableItem11.LineSizeXInCm = -24;
            newTableItem11.LineSizeYInCm = 0;
            newTableItem11.SteppingFactorHandKnitting = 0;
            // The closing rows 30700 and 30800 use WithoutFunction and do not set
            // IsDynamicLineFunction, unlike the other six rows.
            newTableItem11.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            newTableItem11.GradingPointKey = Key16.Parse(@"13307");
            // Row 30700 lists mark key 10001, which ties it to the line-dependent mark of that key
            // in this piece's TableShapeMark. Its partner 30800 lists no mark.
            newTableItem11.AddShapeMarkKey(new Key16(10001));
            newTableItem11.Key = Key16.Parse(@"30700");
            newTableItem11.ItemColor = new DataColor(@"#ffc04000");
            newTableItem11.FadeOut.Width = 0;
            newTableItem11.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse(@"00000000-0000-0000-0000-000000000000");
            newTableItem11.StitchLengthBorderWidthFront = 0;
            newTableItem11.StitchLengthBorderWidthRear = 0;
            newTableItem11.StitchLengthBorderKeyFront = Key16.Empty;
            newTableItem11.StitchLengthBorderKeyRear = Key16.Empty;
            rolls10.AddOrSet(newTableItem11);

            newTableItem11 = rolls10.CreateItem();
            newTableItem11.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            newTableItem11.LineLocationForMainLine = LineLocation.RightHalf;
            newTableItem11.LineSteppingXInStitches = -72;
            newTableItem11.LineSteppingYInStitches = 0;
            newTableItem11.LineSizeXInStitches = -72;
            newTableItem11.LineSizeYInStitches = 0;
            newTableItem11.LineSizeXInCm = -24;
            newTableItem11.LineSizeYInCm = 0;
            newTableItem11.SteppingFactorHandKnitting = 0;
            newTableItem11.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            newTableItem11.GradingPointKey = Key16.Parse(@"13308");
            newTableItem11.Key = Key16.Parse(@"30800");
            newTableItem11.ItemColor = new DataColor(@"#ff8c632b");
            newTableItem11.FadeOut.Width = 0;
            newTableItem11.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse(@"00000000-0000-0000-0000-000000000000");
            newTableItem11.StitchLengthBorderWidthFront = 0;
            newTableItem11.StitchLengthBorderWidthRear = 0;
            newTableItem11.StitchLengthBorderKeyFront = Key16.Empty;
            newTableItem11.StitchLengthBorderKeyRear = Key16.Empty;
            rolls10.AddOrSet(newTableItem11);


            // Each new piece gets two marks. Key 1 sits on the helper grading point, 65472 here,
            // with OriginPointAllSizes set to the same OriginKind as that point. Key 10001 is
            // placed relative to a shape line instead.
            var rolls11 = iSingleShapeData3.TableShapeMark;
            var newTableItem14 = rolls11.CreateItem();
            newTableItem14.GradingPointKey = Key16.Parse(@"65472");
            // MarkContentKind.KnittingElement is set on mark 1, but mark 1 names no element. Mark
            // 10001 names its element by id without setting a content kind.
            newTableItem14.MarkContentKind = MarkContentKind.KnittingElement;
            newTableItem14.OriginPointAllSizes = OriginKind.GleichesMassMitErsterpassierstelle;
            newTableItem14.Key = Key16.Parse(@"1");
            rolls11.AddOrSet(newTableItem14);

            newTableItem14 = rolls11.CreateItem();
            newTableItem14.ShapeMarkKind = ShapeMarkKind.LineDependend;
            // Mark 10001 is LineDependend and sits at the end position of its line. Its offset is
            // given both in units, (0.3, 0), and in stitches, (1, 0).
            newTableItem14.PositionAtShapeLine = ShapeMarkLinePos.AtEndPosition;
            newTableItem14.KnittingElement = UnionKeKeyOrId.Parse(@"7818be39-6538-4128-8113-5dd8aca12807");
            newTableItem14.OffsetInUnitAtShapeLine = new Position<double>(0.3, 0);
            newTableItem14.GradingPointKey = Key16.Parse(@"0");
            newTableItem14.OffsetInStitchesAtShapeLine = new Position<int>(1, 0);
            newTableItem14.Key = Key16.Parse(@"10001");
            // Alignment RightTop is set last, after the key.
            newTableItem14.Alignment = ShapeSideAnchor.RightTop;
            rolls11.AddOrSet(newTableItem14);


            // Piece 64 repeats piece 63 step for step. Only FabricPieceKey, the 143xx grading
            // points and helper point 65471 change, so keeping the two pieces in step means
            // editing both blocks.
            var iSingleShapeData4 = shapeData.CreateNewSingleShape(iShapeSizeData);
            iSingleShapeData4.CreateBaseShapeElement();
            iSingleShapeData4.SetDimension(150, 190);
            iSingleShapeData4.ShapeInputType = ShapeInputType.Grading;
            iSingleShapeData4.FabricPieceKey = Key16.Parse(@"64");
            var shapeElement4 = iSingleShapeData4.BaseShapeElement;
            shapeElement4.GeometryMirrorType = MirrorKind.NoIncorrectUsage;
            // The key list has the same odd-then-even order as piece 63.
            shapeElement4.AddShapeLineKey(new Key16(30100));
            shapeElement4.AddShapeLineKey(new Key16(30300));
            shapeElement4.AddShapeLineKey(new Key16(30500));
            shapeElement4.AddShapeLineKey(new Key16(30700));
            shapeElement4.AddShapeLineKey(new Key16(30200));
            shapeElement4.AddShapeLineKey(new Key16(30400));
            shapeElement4.AddShapeLineKey(new Key16(30600));
            shapeElement4.AddShapeLineKey(new Key16(30800));

            var rolls12 = iSingleShapeData4.TableShapeLine;
            newTableItem11 = rolls12.CreateItem();
            newTableItem11.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            newTableItem11.LineSteppingXInStitches = 72;
            newTableItem11.LineSteppingYInStitches = 0;
            newTableItem11.LineSizeXInStitches = 72;
            newTableItem11.LineSizeYInStitches = 0;
            newTableItem11.LineSizeXInCm = 24;
            newTableItem11.LineSizeYInCm = 0;
            newTableItem11.SteppingFactorHandKnitting = 0;
            newTableItem11.IsDynamicLineFunction = true;
            // The same +72 stitch, 24 cm line as piece 63's 30100, now anchored on 14301.
            newTableItem11.GradingPointKey = Key16.Parse(@"14301");
            newTableItem11.Key = Key16.Parse(@"30100");
            newTableItem11.FadeOut.Width = 0;
            newTableItem11.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse(@"00000000-0000-0000-0000-000000000000");
            newTableItem11.StitchLengthBorderWidthFront = 0;
            newTableItem11.StitchLengthBorderWidthRear = 0;
            newTableItem11.StitchLengthBorderKeyFront = Key16.Empty;
            newTableItem11.StitchLengthBorderKeyRear = Key16.Empty;
            rolls12.AddOrSet(newTableItem11);

            newTableItem11 = rolls12.CreateItem();
            newTableItem11.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            newTableItem11.LineSteppingXInStitches = 0;
            newTableItem11.LineSteppingYInStitches = 15;
            newTableItem11.LineSizeXInStitches = 0;
            newTableItem11.LineSizeYInStitches = 15;
            newTableItem11.LineSizeXInCm = 0;
            newTableItem11.LineSizeYInCm = 5;
            newTableItem11.SteppingFactorHandKnitting = 0;
            newTableItem11.IsDynamicLineFunction = true;
            newTableItem11.GradingPointKey = Key16.Parse(@"14303");
            // As on piece 63, only 30300 and 30400 are marked as the start of the main line.
            newTableItem11.IsStartForMainLine = true;
            newTableItem11.Key = Key16.Parse(@"30300");
            newTableItem11.FadeOut.Width = 0;
            newTableItem11.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse(@"00000000-0000-0000-0000-000000000000");
            newTableItem11.StitchLengthBorderWidthFront = 0;
            newTableItem11.StitchLengthBorderWidthRear = 0;
            newTableItem11.StitchLengthBorderKeyFront = Key16.Empty;
            newTableItem11.StitchLengthBorderKeyRear = Key16.Empty;
            rolls12.AddOrSet(newTableItem11);

            newTableItem11 = rolls12.CreateItem();
            newTableItem11.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            newTableItem11.LineLocationForMainLine = LineLocation.RightHalf;
            newTableItem11.LineSteppingXInStitches = 72;
            newTableItem11.LineSteppingYInStitches = 0;
            newTableItem11.LineSizeXInStitches = 72;
            newTableItem11.LineSizeYInStitches = 0;
            newTableItem11.LineSizeXInCm = 24;
            newTableItem11.LineSizeYInCm = 0;
            newTableItem11.SteppingFactorHandKnitting = 0;
            newTableItem11.IsDynamicLineFunction = true;
            newTableItem11.GradingPointKey = Key16.Parse(@"14302");
            newTableItem11.Key = Key16.Parse(@"30200");
            newTableItem11.ItemColor = new DataColor(@"#ffffffa4");
            newTableItem11.FadeOut.Width = 0;
            newTableItem11.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse(@"00000000-0000-0000-0000-000000000000");
            newTableItem11.StitchLengthBorderWidthFront = 0;
            newTableItem11.StitchLengthBorderWidthRear = 0;
            newTableItem11.StitchLengthBorderKeyFront = Key16.Empty;
            newTableItem11.StitchLengthBorderKeyRear = Key16.Empty;
            rolls12.AddOrSet(newTableItem11);

            newTableItem11 = rolls12.CreateItem();
            newTableItem11.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            newTableItem11.LineLocationForMainLine = LineLocation.RightHalf;
            newTableItem11.LineSteppingXInStitches = 0;
            newTableItem11.LineSteppingYInStitches = 15;
            newTableItem11.LineSizeXInStitches = 0;
            newTableItem11.LineSizeYInStitches = 15;
            newTableItem11.LineSizeXInCm = 0;
            newTableItem11.LineSizeYInCm = 5;
            newTableItem11.SteppingFactorHandKnitting = 0;
            newTableItem11.IsDynamicLineFunction = true;
            newTableItem11.GradingPointKey = Key16.Parse(@"14304");
            newTableItem11.IsStartForMainLine = true;
            newTableItem11.Key = Key16.Parse(@"30400");
            newTableItem11.ItemColor = new DataColor(@"#ffffffa4");
            newTableItem11.FadeOut.Width = 0;
            newTableItem11.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse(@"00000000-0000-0000-0000-000000000000");
            newTableItem11.StitchLengthBorderWidthFront = 0;
            newTableItem11.StitchLengthBorderWidthRear = 0;
            newTableItem11.StitchLengthBorderKeyFront = Key16.Empty;
            newTableItem11.StitchLengthBorderKeyRear = Key16.Empty;
            rolls12.AddOrSet(newTableItem11);

            newTableItem11 = rolls12.CreateItem();
            newTableItem11.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            newTableItem11.LineSteppingXInStitches = 0;
            newTableItem11.LineSteppingYInStitches = 171;
            newTableItem11.LineSizeXInStitches = 0;
            newTableItem11.LineSizeYInStitches = 171;
            newTableItem11.LineSizeXInCm = 0;
            newTableItem11.LineSizeYInCm = 57;
            newTableItem11.SteppingFactorHandKnitting = 0;
            newTableItem11.IsDynamicLineFunction = true;
            // Point 14305 takes the 171-stitch run, matching 13305 on piece 63.
            newTableItem11.GradingPointKey = Key16.Parse(@"14305");
            newTableItem11.Key = Key16.Parse(@"30500");
            newTableItem11.ItemColor = new DataColor(@"#ff4040e0");
            newTableItem11.FadeOut.Width = 0;
            newTableItem11.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse(@"00000000-0000-0000-0000-000000000000");
            newTableItem11.StitchLengthBorderWidthFront = 0;
            newTableItem11.StitchLengthBorderWidthRear = 0;
            newTableItem11.StitchLengthBorderKeyFront = Key16.Empty;
            newTableItem11.StitchLengthBorderKeyRear = Key16.Empty;
            rolls12.AddOrSet(newTableItem11);

            newTableItem11 = rolls12.CreateItem();
            newTableItem11.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            newTableItem11.LineLocationForMainLine = LineLocation.RightHalf;
            newTableItem11.LineSteppingXInStitches = 0;
            newTableItem11.LineSteppingYInStitches = 171;
            newTableItem11.LineSizeXInStitches = 0;
            newTableItem11.LineSizeYInStitches = 171;
            newTableItem11.LineSizeXInCm = 0;
            newTableItem11.LineSizeYInCm = 57;
            newTableItem11.SteppingFactorHandKnitting = 0;
            newTableItem11.IsDynamicLineFunction = true;
            newTableItem11.GradingPointKey = Key16.Parse(@"14306");
            newTableItem11.Key = Key16.Parse(@"30600");
            newTableItem11.ItemColor = new DataColor(@"#ff408080");
            newTableItem11.FadeOut.Width = 0;
            newTableItem11.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse(@"00000000-0000-0000-0000-000000000000");
            newTableItem11.StitchLengthBorderWidthFront = 0;
            newTableItem11.StitchLengthBorderWidthRear = 0;
            newTableItem11.StitchLengthBorderKeyFront = Key16.Empty;
            newTableItem11.StitchLengthBorderKeyRear = Key16.Empty;
            rolls12.AddOrSet(newTableItem11);

            newTableItem11 = rolls12.CreateItem();
            newTableItem11.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            newTableItem11.LineSteppingXInStitches = -72;
            newTableItem11.LineSteppingYInStitches = 0;
            newTableItem11.LineSizeXInStitches = -72;
            newTableItem11.LineSizeYInStitches = 0;
            newTableItem11.LineSizeXInCm = -24;
            newTableItem11.LineSizeYInCm = 0;
            newTableItem11.SteppingFactorHandKnitting = 0;
            newTableItem11.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            newTableItem11.GradingPointKey = Key16.Parse(@"14307");
            // Row 30700 of piece 64 also lists mark key 10001, which resolves against piece 64's
            // own mark table below.
            newTableItem11.AddShapeMarkKey(new Key16(10001));
            newTableItem11.Key = Key16.Parse(@"30700");
            newTableItem11.ItemColor = new DataColor(@"#ffc04000");
            newTableItem11.FadeOut.Width = 0;
            newTableItem11.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse(@"00000000-0000-0000-0000-000000000000");
            newTableItem11.StitchLengthBorderWidthFront = 0;
            newTableItem11.StitchLengthBorderWidthRear = 0;
            newTableItem11.StitchLengthBorderKeyFront = Key16.Empty;
            newTableItem11.StitchLengthBorderKeyRear = Key16.Empty;
            rolls12.AddOrSet(newTableItem11);

            newTableItem11 = rolls12.CreateItem();
            newTableItem11.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            newTableItem11.LineLocationForMainLine = LineLocation.RightHalf;
            newTableItem11.LineSteppingXInStitches = -72;
            newTableItem11.LineSteppingYInStitches = 0;
            newTableItem11.LineSizeXInStitches = -72;
            newTableItem11.LineSizeYInStitches = 0;
            newTableItem11.LineSizeXInCm = -24;
            newTableItem11.LineSizeYInCm = 0;
            newTableItem11.SteppingFactorHandKnitting = 0;
            newTableItem11.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            newTableItem11.GradingPointKey = Key16.Parse(@"14308");
            newTableItem11.Key = Key16.Parse(@"30800");
            newTableItem11.ItemColor = new DataColor(@"#ff8c632b");
            newTableItem11.FadeOut.Width = 0;
            newTableItem11.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse(@"00000000-0000-0000-0000-000000000000");
            newTableItem11.StitchLengthBorderWidthFront = 0;
            newTableItem11.StitchLengthBorderWidthRear = 0;
            newTableItem11.StitchLengthBorderKeyFront = Key16.Empty;
            newTableItem11.StitchLengthBorderKeyRear = Key16.Empty;
            rolls12.AddOrSet(newTableItem11);


            // The marks of piece 64 are read from its own single shape and reuse keys 1 and 10001.
            var rolls13 = iSingleShapeData4.TableShapeMark;
            newTableItem14 = rolls13.CreateItem();
            // Mark 1 of piece 64 sits on helper point 65471, which is positioned on 14301 in the
            // grading point table.
            newTableItem14.GradingPointKey = Key16.Parse(@"65471");
            newTableItem14.MarkContentKind = MarkContentKind.KnittingElement;
            newTableItem14.OriginPointAllSizes = OriginKind.GleichesMassMitErsterpassierstelle;
            newTableItem14.Key = Key16.Parse(@"1");
            rolls13.AddOrSet(newTableItem14);

            newTableItem14 = rolls13.CreateItem();
            // Mark 10001 repeats piece 63's settings: the same knitting element id, end position,
            // offsets and RightTop alignment.
            newTableItem14.ShapeMarkKind = ShapeMarkKind.LineDependend;
            newTableItem14.PositionAtShapeLine = ShapeMarkLinePos.AtEndPosition;
            newTableItem14.KnittingElement = UnionKeKeyOrId.Parse(@"7818be39-6538-4128-8113-5dd8aca12807");
            newTableItem14.OffsetInUnitAtShapeLine = new Position<double>(0.3, 0);
            newTableItem14.GradingPointKey = Key16.Parse(@"0");
            newTableItem14.OffsetInStitchesAtShapeLine = new Position<int>(1, 0);
            newTableItem14.Key = Key16.Parse(@"10001");
            newTableItem14.Alignment = ShapeSideAnchor.RightTop;
            rolls13.AddOrSet(newTableItem14);
        }
    }
}
