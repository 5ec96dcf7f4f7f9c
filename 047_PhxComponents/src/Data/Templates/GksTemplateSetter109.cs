/*
 * Fills a shape collection with one fixed grading template. It picks one shape size, writes
 * entries into the grading tables for measurements, formulas, dimensionings, grading points and
 * fabric pieces, then edits the single shape of fabric piece 52 in that size and creates a new
 * single shape for fabric piece 61. Most entries are built the same way: CreateItem on the table,
 * properties and nested size, segment or dependency records, then AddOrSet. Entries refer to each
 * other only through numeric keys, so formulas name other keys, dimensionings name formulas,
 * measurements and grading points, and shape lines and marks name grading points and each other.
 * The grading points and the fabric piece 61 entry are written before the shape code that refers
 * to them, and the size id chosen first is repeated in every size record and in the later size
 * lookup.
 */
using Key = Phx.Components.Data.Key16;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.Templates
{
    /// <summary>
    /// Plugin-Klasse für das TemplateSetter109-Template.
    /// </summary>
    [Guid("82032a1c-ab9b-49ce-ade3-73a4b1ea1235")]
    sealed public class GksTemplateSetter109 : IGksTemplateSetter
    {
        /// <summary>
        /// Writes the whole template into shapeData in one pass and returns nothing. The only
        /// things it reads back are the shape size list, the first single shape for piece 52 in
        /// that size, and grading point 65483 through the table indexer. Every table key is a
        /// literal except one shape mark, which takes GetNextFreeKey. The new single shape, the
        /// fade-out element and the inserted shape line keys are created by each call.
        /// </summary>
        public void SetTemplateData(IShapeCollection shapeData)
        {
            // Selects the shape size the template is graded for. The same GUID literal is written
            // into every size-specific record below and is compared again in the size lookup after
            // the tables. That lookup compares against the literal, not against
            // SelectedShapeSizeId, so changing the size means changing every occurrence of the
            // literal together.
            shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            {
                // The measurement table gets a single entry, key 5700. None of the formulas or
                // dimensionings in this method refers to 5700.
                ITableRefMeasurement tableExt = shapeData.Grading.TableMeasurement;
                {
                    // The item is passed to AddOrSet only at the end of its block, after all
                    // properties and size records are set. Most blocks in this method use this
                    // order. The one exception is grading point 2380 further down, which is added
                    // before its dependencies are attached.
                    var tableItem = tableExt.CreateItem();
                    // This is the only item in the method that sets IsPrintOut.
                    tableItem.IsPrintOut = true;
                    // Every table item that sets ShapeTypeControlId in this method uses this same
                    // GUID. That covers measurements, formulas, dimensionings, grading points and
                    // the fabric piece. Shape lines and shape marks never set it.
                    tableItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                    tableItem.Key = Key.Parse("5700");
                    tableItem.Description = "gid:{27c87e65-03f1-45f2-a909-0c2ca49123a0}";
                    {
                        // Size-specific data is created from the item, filled, and then handed
                        // back through AddSizeSpecificMeasurementOrFormulaData. The record stays
                        // detached until that call. Each item in this method gets exactly one such
                        // record, for the selected size.
                        var sizeSpecificData = tableItem.CreateSizeSpecificMeasurementOrFormulaData();
                        {
                            sizeSpecificData.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                            // The measurement value for the selected size is 18. All three formula
                            // entries below store -1 in the same field instead.
                            sizeSpecificData.LengthInCm = 18d;
                        }
                        tableItem.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificData);
                    }
                    tableExt.AddOrSet(tableItem);
                }
            }
            {
                // Formula table with three entries. Formula 16500 is built from 18200, 18300 and
                // 17500, and the first two of these are defined in the next two blocks. Formula
                // 18200 reads 16300 and 16100, and formula 18300 reads 16200.
                ITableRefFormula tableExt = shapeData.Grading.TableFormula;
                {
                    var tableItem0 = tableExt.CreateItem();
                    // Each [Fnnnnn] term reads the value stored under that key. Worked example:
                    // with F18200 = 10, F18300 = 5 and F17500 = 3, the expression gives 10*2 + 5*2
                    // + 3*2 = 36, which is twice the sum of the three values.
                    tableItem0.FormulaExpression = "[F18200]*2+[F18300]*2+[F17500]*2";
                    // The reference list names exactly the three F-keys of the expression, in the
                    // same order, each built with false as its first argument. The expression
                    // string and this list are set independently, so editing one means editing the
                    // other to match.
                    tableItem0.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[] {new UsedMeasurementOrFormulaReference(false, new Key(18200)),new UsedMeasurementOrFormulaReference(false, new Key(18300)),new UsedMeasurementOrFormulaReference(false, new Key(17500))};
                    tableItem0.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                    // Key 16500 is also the FormulaKey of dimensioning 16561 for fabric piece 61
                    // further down. That dimensioning is therefore tied to this sum.
                    tableItem0.Key = Key.Parse("16500");
                    tableItem0.Description = "gid:{23b25722-92bb-448f-9078-2a7b43669c98}";
                    {
                        var sizeSpecificData = tableItem0.CreateSizeSpecificMeasurementOrFormulaData();
                        {
                            sizeSpecificData.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                            // Formula entries carry -1 as their size length, unlike the
                            // measurement entry above, which stores 18.
                            sizeSpecificData.LengthInCm = -1d;
                        }
                        tableItem0.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificData);
                    }
                    tableExt.AddOrSet(tableItem0);
                }
                {
                    var tableItem1 = tableExt.CreateItem();
                    // Pow(x,2) squares a value and Sqrt takes the root, so the first part is the
                    // hypotenuse of F16300 and half of F16100. Worked example: with F16300 = 8 and
                    // F16100 = 12, the result is Sqrt(64 + 6*6) = Sqrt(100) = 10, and the [P0.2]
                    // term is then added to it.
                    tableItem1.FormulaExpression = "Sqrt(Pow([F16300],2)+Pow([F16100]/2,2))+[P0.2]";
                    // Only the two F-keys go into the reference list. The [P0.2] term is not
                    // listed, and [P0.1] in the next formula is handled the same way.
                    tableItem1.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[] {new UsedMeasurementOrFormulaReference(false, new Key(16300)),new UsedMeasurementOrFormulaReference(false, new Key(16100))};
                    tableItem1.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                    // Defines key 18200, the first term of formula 16500. Its own inputs, 16300
                    // and 16100, are also the FormulaKeys of dimensionings 16352 and 16152 below.
                    tableItem1.Key = Key.Parse("18200");
                    tableItem1.Description = "gid:{b319a93d-f588-4c7e-932c-182abff9b6cf}";
                    {
                        var sizeSpecificData = tableItem1.CreateSizeSpecificMeasurementOrFormulaData();
                        {
                            sizeSpecificData.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                            sizeSpecificData.LengthInCm = -1d;
                        }
                        tableItem1.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificData);
                    }
                    tableExt.AddOrSet(tableItem1);
                }
                {
                    var tableItem2 = tableExt.CreateItem();
                    // The result is half of F16200 plus the [P0.1] term. Worked example: with
                    // F16200 = 40 the first part is 20, and the term is added to that.
                    tableItem2.FormulaExpression = "[F16200]/2+[P0.1]";
                    tableItem2.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[] {new UsedMeasurementOrFormulaReference(false, new Key(16200))};
                    tableItem2.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                    // Defines key 18300, the second term of formula 16500.
                    tableItem2.Key = Key.Parse("18300");
                    tableItem2.Description = "gid:{0c75f80a-b397-4da8-998d-f74b41b9a9c0}";
                    {
                        var sizeSpecificData = tableItem2.CreateSizeSpecificMeasurementOrFormulaData();
                        {
                            sizeSpecificData.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                            sizeSpecificData.LengthInCm = -1d;
                        }
                        tableItem2.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificData);
                    }
                    tableExt.AddOrSet(tableItem2);
                }
            }
            {
                // Each dimensioning links either a FormulaKey or a MeasurementKey, never both, to
                // one or more segments between grading points of one fabric piece. In all eight
                // entries, the entry key is the linked key plus the fabric piece key. For example,
                // 16100 + 52 = 16152, 17300 + 51 = 17351 and 7600 + 61 = 7661. A new entry that
                // keeps this scheme has to change both parts together.
                ITableRefDimensioning tableExt = shapeData.Grading.TableDimensioning;
                {
                    var tableItem = tableExt.CreateItem();
                    // IsHorizontal is set on only three entries: 16152, 7552 and 16561. The other
                    // entries leave it at whatever CreateItem provides.
                    tableItem.IsHorizontal = true;
                    tableItem.FabricPieceKey = Key.Parse("52");
                    tableItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                    tableItem.Key = Key.Parse("16152");
                    // 16100 is one of the two inputs of formula 18200 above, where it is halved
                    // inside the Pow term.
                    tableItem.FormulaKey = Key.Parse("16100");
                    {
                        // In this table the size record carries only the size id. The exception is
                        // entry 16352, which also sets corrections in centimetres and stitches.
                        var sizeSpecificData = tableItem.CreateSizeSpecificDimensioningData();
                        {
                            sizeSpecificData.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                        }
                        tableItem.AddSizeSpecificDimensioningData(sizeSpecificData);
                    }
                    {
                        // Concrete data describes one segment from StartGradingPointKey to
                        // EndGradingPointKey, and AddConcreteDimensioningData appends it to the
                        // item. Here the segment runs between 2381 and 2382, the mirror pair that
                        // uses 2380 as its axis in the grading-point table.
                        var concreteData = tableItem.CreateConcreteDimensioningData();
                        concreteData.StartGradingPointKey = Key.Parse("2381");
                        concreteData.EndGradingPointKey = Key.Parse("2382");
                        // Factor is 1 in every segment of this method; only Offset differs between
                        // segments.
                        concreteData.Factor = 1d;
                        concreteData.Offset = 13d;
                        tableItem.AddConcreteDimensioningData(concreteData);
                    }
                    tableExt.AddOrSet(tableItem);
                }
                {
                    var tableItem0 = tableExt.CreateItem();
                    tableItem0.FabricPieceKey = Key.Parse("52");
                    tableItem0.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                    tableItem0.Key = Key.Parse("16352");
                    // 16300 is the other input of formula 18200, where it is squared.
                    tableItem0.FormulaKey = Key.Parse("16300");
                    {
                        var sizeSpecificData = tableItem0.CreateSizeSpecificDimensioningData();
                        {
                            sizeSpecificData.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                            // 0.69999999999999996 is the full-precision form of the double nearest
                            // to 0.7, so this correction is 0.7 cm. The next line adds 3 stitches.
                            // This is the only dimensioning size record in the method that sets
                            // any correction.
                            sizeSpecificData.CorrectionInCm = 0.69999999999999996d;
                            sizeSpecificData.CorrectionInStitches = 3;
                        }
                        tableItem0.AddSizeSpecificDimensioningData(sizeSpecificData);
                    }
                    {
                        var concreteData = tableItem0.CreateConcreteDimensioningData();
                        // This segment runs from 2382 to its mirror axis point, 2380.
                        concreteData.StartGradingPointKey = Key.Parse("2382");
                        concreteData.EndGradingPointKey = Key.Parse("2380");
                        concreteData.Factor = 1d;
                        concreteData.Offset = 0d;
                        tableItem0.AddConcreteDimensioningData(concreteData);
                    }
                    tableExt.AddOrSet(tableItem0);
                }
                {
                    // This is the only entry for fabric piece 51. Its grading points 1301, 1345
                    // and 1347 are not among the points this method writes into the grading-point
                    // table.
                    var tableItem1 = tableExt.CreateItem();
                    tableItem1.FabricPieceKey = Key.Parse("51");
                    tableItem1.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                    tableItem1.Key = Key.Parse("17351");
                    tableItem1.FormulaKey = Key.Parse("17300");
                    {
                        var sizeSpecificData = tableItem1.CreateSizeSpecificDimensioningData();
                        {
                            sizeSpecificData.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                        }
                        tableItem1.AddSizeSpecificDimensioningData(sizeSpecificData);
                    }
                    {
                        var concreteData = tableItem1.CreateConcreteDimensioningData();
                        // The two segments of this entry share point 1301. It is the start of the
                        // first segment and the end of the second, with offsets -9 and 0.
                        concreteData.StartGradingPointKey = Key.Parse("1301");
                        concreteData.EndGradingPointKey = Key.Parse("1345");
                        concreteData.Factor = 1d;
                        concreteData.Offset = -9d;
                        tableItem1.AddConcreteDimensioningData(concreteData);
                    }
                    {
                        var concreteData = tableItem1.CreateConcreteDimensioningData();
                        concreteData.StartGradingPointKey = Key.Parse("1347");
                        concreteData.EndGradingPointKey = Key.Parse("1301");
                        concreteData.Factor = 1d;
                        concreteData.Offset = 0d;
                        tableItem1.AddConcreteDimensioningData(concreteData);
                    }
                    tableExt.AddOrSet(tableItem1);
                }
                {
                    // This entry has four segments. Three of them start at 2301 and one ends
                    // there. Two of the end points, 2381 and 2383, are mirror points of piece 52
                    // that depend on axis 2380.
                    var tableItem2 = tableExt.CreateItem();
                    tableItem2.FabricPieceKey = Key.Parse("52");
                    tableItem2.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                    tableItem2.Key = Key.Parse("17252");
                    tableItem2.FormulaKey = Key.Parse("17200");
                    {
                        var sizeSpecificData = tableItem2.CreateSizeSpecificDimensioningData();
                        {
                            sizeSpecificData.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                        }
                        tableItem2.AddSizeSpecificDimensioningData(sizeSpecificData);
                    }
                    {
                        var concreteData = tableItem2.CreateConcreteDimensioningData();
                        concreteData.StartGradingPointKey = Key.Parse("2301");
                        concreteData.EndGradingPointKey = Key.Parse("2345");
                        concreteData.Factor = 1d;
                        concreteData.Offset = -9d;
                        tableItem2.AddConcreteDimensioningData(concreteData);
                    }
                    {
                        var concreteData = tableItem2.CreateConcreteDimensioningData();
                        concreteData.StartGradingPointKey = Key.Parse("2361");
                        concreteData.EndGradingPointKey = Key.Parse("2301");
                        concreteData.Factor = 1d;
                        concreteData.Offset = 0d;
                        tableItem2.AddConcreteDimensioningData(concreteData);
                    }
                    {
                        var concreteData = tableItem2.CreateConcreteDimensioningData();
                        concreteData.StartGradingPointKey = Key.Parse("2301");
                        concreteData.EndGradingPointKey = Key.Parse("2381");
                        concreteData.Factor = 1d;
                        // The segments to 2345, 2381 and 2383 all carry offset -9; only the
                        // segment from 2361 has offset 0.
                        concreteData.Offset = -9d;
                        tableItem2.AddConcreteDimensioningData(concreteData);
                    }
                    {
                        var concreteData = tableItem2.CreateConcreteDimensioningData();
                        concreteData.StartGradingPointKey = Key.Parse("2301");
                        concreteData.EndGradingPointKey = Key.Parse("2383");
                        concreteData.Factor = 1d;
                        concreteData.Offset = -9d;
                        tableItem2.AddConcreteDimensioningData(concreteData);
                    }
                    tableExt.AddOrSet(tableItem2);
                }
                {
                    var tableItem3 = tableExt.CreateItem();
                    tableItem3.IsHorizontal = true;
                    tableItem3.FabricPieceKey = Key.Parse("52");
                    tableItem3.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                    tableItem3.Key = Key.Parse("7552");
                    // This entry uses a MeasurementKey instead of a FormulaKey. The entry key 7552
                    // follows the same sum scheme: 7500 + 52.
                    tableItem3.MeasurementKey = Key.Parse("7500");
                    {
                        var sizeSpecificData = tableItem3.CreateSizeSpecificDimensioningData();
                        {
                            sizeSpecificData.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                        }
                        tableItem3.AddSizeSpecificDimensioningData(sizeSpecificData);
                    }
                    {
                        var concreteData = tableItem3.CreateConcreteDimensioningData();
                        // The segment starts at 2382, which is also the end point of the 16152
                        // segment and the start of the 16352 segment above.
                        concreteData.StartGradingPointKey = Key.Parse("2382");
                        concreteData.EndGradingPointKey = Key.Parse("2346");
                        concreteData.Factor = 1d;
                        concreteData.Offset = 3d;
                        tableItem3.AddConcreteDimensioningData(concreteData);
                    }
                    tableExt.AddOrSet(tableItem3);
                }
                {
                    var tableItem4 = tableExt.CreateItem();
                    // This is the first dimensioning for fabric piece 61. All of its grading
                    // points belong to the 113xx group defined further down.
                    tableItem4.FabricPieceKey = Key.Parse("61");
                    tableItem4.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                    tableItem4.Key = Key.Parse("7661");
                    tableItem4.MeasurementKey = Key.Parse("7600");
                    {
                        var sizeSpecificData = tableItem4.CreateSizeSpecificDimensioningData();
                        {
                            sizeSpecificData.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                        }
                        tableItem4.AddSizeSpecificDimensioningData(sizeSpecificData);
                    }
                    {
                        var concreteData = tableItem4.CreateConcreteDimensioningData();
                        // 11304 and 11306 are each the mirror partner of another piece-61 point:
                        // 11303 and 11305 respectively.
                        concreteData.StartGradingPointKey = Key.Parse("11304");
                        concreteData.EndGradingPointKey = Key.Parse("11306");
                        concreteData.Factor = 1d;
                        concreteData.Offset = 5d;
                        tableItem4.AddConcreteDimensioningData(concreteData);
                    }
                    tableExt.AddOrSet(tableItem4);
                }
                {
                    var tableItem5 = tableExt.CreateItem();
                    tableItem5.IsHorizontal = true;
                    tableItem5.FabricPieceKey = Key.Parse("61");
                    tableItem5.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                    tableItem5.Key = Key.Parse("16561");
                    // FormulaKey 16500 links this entry to the sum formula from the formula table.
                    tableItem5.FormulaKey = Key.Parse("16500");
                    {
                        var sizeSpecificData = tableItem5.CreateSizeSpecificDimensioningData();
                        {
                            sizeSpecificData.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                        }
                        tableItem5.AddSizeSpecificDimensioningData(sizeSpecificData);
                    }
                    {
                        // The three segments run across the three mirror pairs of piece 61, each
                        // from the first point of the pair to the second. They are 11301/11302
                        // with offset -4, 11303/11304 with offset 6, and 11305/11306 with offset
                        // 10.
                        var concreteData = tableItem5.CreateConcreteDimensioningData();
                        concreteData.StartGradingPointKey = Key.Parse("11301");
                        concreteData.EndGradingPointKey = Key.Parse("11302");
                        concreteData.Factor = 1d;
                        concreteData.Offset = -4d;
                        tableItem5.AddConcreteDimensioningData(concreteData);
                    }
                    {
                        var concreteData = tableItem5.CreateConcreteDimensioningData();
                        concreteData.StartGradingPointKey = Key.Parse("11303");
                        concreteData.EndGradingPointKey = Key.Parse("11304");
                        concreteData.Factor = 1d;
                        concreteData.Offset = 6d;
                        tableItem5.AddConcreteDimensioningData(concreteData);
                    }
                    {
                        var concreteData = tableItem5.CreateConcreteDimensioningData();
                        concreteData.StartGradingPointKey = Key.Parse("11305");
                        concreteData.EndGradingPointKey = Key.Parse("11306");
                        concreteData.Factor = 1d;
                        concreteData.Offset = 10d;
                        tableItem5.AddConcreteDimensioningData(concreteData);
                    }
                    tableExt.AddOrSet(tableItem5);
                }
                {
                    var tableItem6 = tableExt.CreateItem();
                    tableItem6.FabricPieceKey = Key.Parse("61");
                    tableItem6.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                    tableItem6.Key = Key.Parse("6261");
                    // 6200 is a MeasurementKey, so the entry key is 6200 + 61 = 6261.
                    tableItem6.MeasurementKey = Key.Parse("6200");
                    {
                        var sizeSpecificData = tableItem6.CreateSizeSpecificDimensioningData();
                        {
                            sizeSpecificData.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                        }
                        tableItem6.AddSizeSpecificDimensioningData(sizeSpecificData);
                    }
                    {
                        var concreteData = tableItem6.CreateConcreteDimensioningData();
                        concreteData.StartGradingPointKey = Key.Parse("11301");
                        concreteData.EndGradingPointKey = Key.Parse("11305");
                        concreteData.Factor = 1d;
                        concreteData.Offset = -4d;
                        tableItem6.AddConcreteDimensioningData(concreteData);
                    }
                    {
                        var concreteData = tableItem6.CreateConcreteDimensioningData();
                        concreteData.StartGradingPointKey = Key.Parse("11301");
                        concreteData.EndGradingPointKey = Key.Parse("11307");
                        concreteData.Factor = 1d;
                        concreteData.Offset = -4d;
                        tableItem6.AddConcreteDimensioningData(concreteData);
                    }
                    {
                        var concreteData = tableItem6.CreateConcreteDimensioningData();
                        concreteData.StartGradingPointKey = Key.Parse("11301");
                        concreteData.EndGradingPointKey = Key.Parse("11308");
                        concreteData.Factor = 1d;
                        concreteData.Offset = -4d;
                        tableItem6.AddConcreteDimensioningData(concreteData);
                    }
                    {
                        var concreteData = tableItem6.CreateConcreteDimensioningData();
                        concreteData.StartGradingPointKey = Key.Parse("11301");
                        concreteData.EndGradingPointKey = Key.Parse("11309");
                        concreteData.Factor = 1d;
                        concreteData.Offset = -4d;
                        tableItem6.AddConcreteDimensioningData(concreteData);
                    }
                    {
                        var concreteData = tableItem6.CreateConcreteDimensioningData();
                        concreteData.StartGradingPointKey = Key.Parse("11301");
                        concreteData.EndGradingPointKey = Key.Parse("11310");
                        concreteData.Factor = 1d;
                        concreteData.Offset = -4d;
                        tableItem6.AddConcreteDimensioningData(concreteData);
                    }
                    tableExt.AddOrSet(tableItem6);
                }
            }
            {
                // Grading points get dependencies of three kinds. Mirror names a partner point and
                // sometimes an axis point, Axis names two points, and Position names one other
                // point. Every mirror partnership here is entered in both directions: 2361/2362,
                // 2381/2382, 2383/2384, 11301/11302, 11303/11304 and 11305/11306. Removing one
                // side of a pair therefore means removing the other as well.
                ITableRefGradingPoint tableExt = shapeData.Grading.TableGradingPoint;
                {
                    var tableItem = tableExt.CreateItem();
                    tableItem.FabricPieceKey = Key.Parse("52");
                    {
                        // The dependency is created by the item for a given kind, then configured,
                        // then attached with AddDependency. Every Mirror dependency in this method
                        // uses OnVerticalAxis.
                        var dependency = tableItem.CreateDependency(GradingPointDependendyKind.Mirror);
                        dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                        // The pair 2361/2362 names only its partner and no axis point, unlike 2381
                        // to 2384, which all name 2380.
                        dependency.KindMirrorGradingPointMirrored = Key.Parse("2362");
                        tableItem.AddDependency(dependency);
                    }
                    tableItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                    tableItem.Key = Key.Parse("2361");
                    tableExt.AddOrSet(tableItem);
                }
                {
                    var tableItem0 = tableExt.CreateItem();
                    tableItem0.FabricPieceKey = Key.Parse("52");
                    {
                        var dependency0 = tableItem0.CreateDependency(GradingPointDependendyKind.Mirror);
                        dependency0.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                        dependency0.KindMirrorGradingPointMirrored = Key.Parse("2361");
                        tableItem0.AddDependency(dependency0);
                    }
                    tableItem0.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                    tableItem0.Key = Key.Parse("2362");
                    tableExt.AddOrSet(tableItem0);
                }
                {
                    // Point 2380 is the hub of piece 52. It is the mirror axis of 2381 to 2384 and
                    // the end of segment 16352. It is also the origin of the fade-out element and
                    // the position of the piece-52 shape mark. That mark's OriginPointAllSizes of
                    // Centre matches the OriginKind set here.
                    var tableItem1 = tableExt.CreateItem();
                    tableItem1.FabricPieceKey = Key.Parse("52");
                    tableItem1.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                    tableItem1.Key = Key.Parse("2380");
                    tableItem1.OriginKind = OriginKind.Centre;
                    // Unlike the other grading points, this item is handed to AddOrSet before its
                    // three dependencies are attached. The dependencies below are then added to
                    // the same object after that call.
                    tableExt.AddOrSet(tableItem1);
                    {
                        // The two Axis dependencies pair 2380 with the two mirror pairs that name
                        // it as their axis: first 2381/2382, then 2383/2384.
                        var dependency0 = tableItem1.CreateDependency(GradingPointDependendyKind.Axis);
                        dependency0.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                        dependency0.KindAxisGradingPoint1 = Key.Parse("2381");
                        dependency0.KindAxisGradingPoint2 = Key.Parse("2382");
                        tableItem1.AddDependency(dependency0);
                    }
                    {
                        var dependency1 = tableItem1.CreateDependency(GradingPointDependendyKind.Axis);
                        dependency1.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                        dependency1.KindAxisGradingPoint1 = Key.Parse("2383");
                        dependency1.KindAxisGradingPoint2 = Key.Parse("2384");
                        tableItem1.AddDependency(dependency1);
                    }
                    {
                        // This Position dependency points to 65483. The block then adds the
                        // reverse link from 65483 back to 2380.
                        var dependency2 = tableItem1.CreateDependency(GradingPointDependendyKind.Position);
                        dependency2.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                        dependency2.KindPositionGradingPoint = Key.Parse("65483");
                        tableItem1.AddDependency(dependency2);
                    }
                    // The table indexer looks up point 65483 by key, and the tableItem1 variable
                    // is reused for it. This method never builds 65483, so the point is fetched
                    // rather than created. It gets a Position dependency back to 2380, which makes
                    // the link two-way. No AddOrSet call follows for it.
                    tableItem1 = tableExt[Key.Parse("65483")];
                    {
                        var dependency = tableItem1.CreateDependency(GradingPointDependendyKind.Position);
                        dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                        dependency.KindPositionGradingPoint = Key.Parse("2380");
                        tableItem1.AddDependency(dependency);
                    }
                }
                {
                    var tableItem = tableExt.CreateItem();
                    tableItem.FabricPieceKey = Key.Parse("52");
                    {
                        var dependency = tableItem.CreateDependency(GradingPointDependendyKind.Mirror);
                        dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                        dependency.KindMirrorGradingPointMirrored = Key.Parse("2382");
                        // This names 2380 as the axis the pair 2381/2382 is mirrored about. The
                        // same axis is used for 2383/2384 below.
                        dependency.KindMirrorGradingPointAxis = Key.Parse("2380");
                        tableItem.AddDependency(dependency);
                    }
                    tableItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                    tableItem.Key = Key.Parse("2381");
                    tableExt.AddOrSet(tableItem);
                }
                {
                    var tableItem0 = tableExt.CreateItem();
                    tableItem0.FabricPieceKey = Key.Parse("52");
                    {
                        var dependency0 = tableItem0.CreateDependency(GradingPointDependendyKind.Mirror);
                        dependency0.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                        dependency0.KindMirrorGradingPointMirrored = Key.Parse("2381");
                        dependency0.KindMirrorGradingPointAxis = Key.Parse("2380");
                        tableItem0.AddDependency(dependency0);
                    }
                    tableItem0.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                    tableItem0.Key = Key.Parse("2382");
                    tableExt.AddOrSet(tableItem0);
                }
                {
                    var tableItem1 = tableExt.CreateItem();
                    tableItem1.FabricPieceKey = Key.Parse("52");
                    {
                        var dependency0 = tableItem1.CreateDependency(GradingPointDependendyKind.Mirror);
                        dependency0.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                        dependency0.KindMirrorGradingPointMirrored = Key.Parse("2384");
                        dependency0.KindMirrorGradingPointAxis = Key.Parse("2380");
                        tableItem1.AddDependency(dependency0);
                    }
                    tableItem1.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                    tableItem1.Key = Key.Parse("2383");
                    tableExt.AddOrSet(tableItem1);
                }
                {
                    var tableItem2 = tableExt.CreateItem();
                    tableItem2.FabricPieceKey = Key.Parse("52");
                    {
                        var dependency0 = tableItem2.CreateDependency(GradingPointDependendyKind.Mirror);
                        dependency0.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                        dependency0.KindMirrorGradingPointMirrored = Key.Parse("2383");
                        dependency0.KindMirrorGradingPointAxis = Key.Parse("2380");
                        tableItem2.AddDependency(dependency0);
                    }
                    tableItem2.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                    tableItem2.Key = Key.Parse("2384");
                    tableExt.AddOrSet(tableItem2);
                }
                {
                    // Point 65474 and point 11301 depend on each other by Position, like 2380 and
                    // 65483. Unlike that pair, both points here are created in this method, with
                    // 65474 added first. Neither of these two Position dependencies sets an
                    // Orientation.
                    var tableItem3 = tableExt.CreateItem();
                    tableItem3.FabricPieceKey = Key.Parse("61");
                    tableItem3.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                    // OriginKind.Top is matched by shape mark 1 of the new shape, which sits on
                    // 65474 with OriginPointAllSizes set to Top.
                    tableItem3.OriginKind = OriginKind.Top;
                    {
                        var dependency0 = tableItem3.CreateDependency(GradingPointDependendyKind.Position);
                        dependency0.KindPositionGradingPoint = Key.Parse("11301");
                        tableItem3.AddDependency(dependency0);
                    }
                    tableItem3.Key = Key.Parse("65474");
                    tableExt.AddOrSet(tableItem3);
                }
                {
                    var tableItem4 = tableExt.CreateItem();
                    tableItem4.FabricPieceKey = Key.Parse("61");
                    {
                        var dependency0 = tableItem4.CreateDependency(GradingPointDependendyKind.Mirror);
                        dependency0.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                        dependency0.KindMirrorGradingPointMirrored = Key.Parse("11302");
                        tableItem4.AddDependency(dependency0);
                    }
                    tableItem4.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                    {
                        // 11301 is the only point in this table that has both a Mirror and a
                        // Position dependency. 2380 combines Axis dependencies with Position
                        // instead.
                        var dependency1 = tableItem4.CreateDependency(GradingPointDependendyKind.Position);
                        dependency1.KindPositionGradingPoint = Key.Parse("65474");
                        tableItem4.AddDependency(dependency1);
                    }
                    tableItem4.Key = Key.Parse("11301");
                    tableExt.AddOrSet(tableItem4);
                }
                {
                    var tableItem5 = tableExt.CreateItem();
                    tableItem5.FabricPieceKey = Key.Parse("61");
                    {
                        var dependency0 = tableItem5.CreateDependency(GradingPointDependendyKind.Mirror);
                        dependency0.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                        dependency0.KindMirrorGradingPointMirrored = Key.Parse("11304");
                        tableItem5.AddDependency(dependency0);
                    }
                    tableItem5.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                    tableItem5.Key = Key.Parse("11303");
                    tableExt.AddOrSet(tableItem5);
                }
                {
                    var tableItem6 = tableExt.CreateItem();
                    tableItem6.FabricPieceKey = Key.Parse("61");
                    {
                        var dependency0 = tableItem6.CreateDependency(GradingPointDependendyKind.Mirror);
                        dependency0.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                        dependency0.KindMirrorGradingPointMirrored = Key.Parse("11301");
                        tableItem6.AddDependency(dependency0);
                    }
                    tableItem6.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                    tableItem6.Key = Key.Parse("11302");
                    tableExt.AddOrSet(tableItem6);
                }
                {
                    var tableItem7 = tableExt.CreateItem();
                    tableItem7.FabricPieceKey = Key.Parse("61");
                    {
                        var dependency0 = tableItem7.CreateDependency(GradingPointDependendyKind.Mirror);
                        dependency0.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                        dependency0.KindMirrorGradingPointMirrored = Key.Parse("11303");
                        tableItem7.AddDependency(dependency0);
                    }
                    tableItem7.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                    tableItem7.Key = Key.Parse("11304");
                    tableExt.AddOrSet(tableItem7);
                }
                {
                    var tableItem8 = tableExt.CreateItem();
                    tableItem8.FabricPieceKey = Key.Parse("61");
                    {
                        var dependency0 = tableItem8.CreateDependency(GradingPointDependendyKind.Mirror);
                        dependency0.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                        dependency0.KindMirrorGradingPointMirrored = Key.Parse("11306");
                        tableItem8.AddDependency(dependency0);
                    }
                    tableItem8.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                    tableItem8.Key = Key.Parse("11305");
                    tableExt.AddOrSet(tableItem8);
                }
                {
                    var tableItem9 = tableExt.CreateItem();
                    tableItem9.FabricPieceKey = Key.Parse("61");
                    {
                        var dependency0 = tableItem9.CreateDependency(GradingPointDependendyKind.Mirror);
                        dependency0.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                        dependency0.KindMirrorGradingPointMirrored = Key.Parse("11305");
                        tableItem9.AddDependency(dependency0);
                    }
                    tableItem9.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                    tableItem9.Key = Key.Parse("11306");
                    tableExt.AddOrSet(tableItem9);
                }
                {
                    // Points 11307 to 11310 and 11312 carry no dependencies and have no mirror
                    // partner. Each one anchors exactly one shape line of the new shape: 30700
                    // through 31000 and 31200. Of these points, only 11312 appears in no
                    // dimensioning segment.
                    var tableItem10 = tableExt.CreateItem();
                    tableItem10.FabricPieceKey = Key.Parse("61");
                    tableItem10.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                    tableItem10.Key = Key.Parse("11307");
                    tableExt.AddOrSet(tableItem10);
                }
                {
                    var tableItem11 = tableExt.CreateItem();
                    tableItem11.FabricPieceKey = Key.Parse("61");
                    tableItem11.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                    tableItem11.Key = Key.Parse("11308");
                    tableExt.AddOrSet(tableItem11);
                }
                {
                    var tableItem12 = tableExt.CreateItem();
                    tableItem12.FabricPieceKey = Key.Parse("61");
                    tableItem12.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                    tableItem12.Key = Key.Parse("11309");
                    tableExt.AddOrSet(tableItem12);
                }
                {
                    var tableItem13 = tableExt.CreateItem();
                    tableItem13.FabricPieceKey = Key.Parse("61");
                    tableItem13.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                    tableItem13.Key = Key.Parse("11310");
                    tableExt.AddOrSet(tableItem13);
                }
                {
                    var tableItem14 = tableExt.CreateItem();
                    tableItem14.FabricPieceKey = Key.Parse("61");
                    tableItem14.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                    tableItem14.Key = Key.Parse("11312");
                    tableExt.AddOrSet(tableItem14);
                }
            }
            {
                // The fabric piece table gets one entry, piece 61. It is written before the single
                // shape with FabricPieceKey 61 is created below. Its key is the same 61 that the
                // piece-61 grading points and dimensionings use.
                ITableRefFabricPiece tableExt = shapeData.Grading.TableFabricPiece;
                {
                    var tableItem = tableExt.CreateItem();
                    // The piece is marked as protection rows at the rear. Its linking row uses
                    // stitch length key 4200 and is placed after the last row.
                    tableItem.ShapeKind = SingleShapeKind.ProtectionRows;
                    tableItem.PositionAtBody = SingleShapePositionAtBody.Rear;
                    tableItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                    tableItem.VerticalReferenceGradingPointKey = Key.Parse("11303");
                    tableItem.LinkingRowStitchLengthKey = Key.Parse("4200");
                    tableItem.LinkingRowPosition = LinkingRowPositionKind.AfterLastRow;
                    // These knitting element or needle action references are parsed from GUID
                    // text. The narrowing lines further down instead build theirs from a
                    // ConstantId.
                    tableItem.ProtectionRowsRef.WithCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("89daf70e-31a5-471b-acd0-0c801bcc22b1");
                    tableItem.ProtectionRowsRef.WithoutCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("bc9b7399-2988-4d39-b70c-bdb283586409");
                    tableItem.FillKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("2d8cf4ba-6604-4f39-aeac-216c032b581c");
                    tableItem.Key = Key.Parse("61");
                    tableItem.Name = "gid:{933953e6-e20e-4230-9eb8-803adc0381a0}";
                    tableExt.AddOrSet(tableItem);
                }
            }
            // This searches the collection's sizes for the same GUID literal that was used as
            // SelectedShapeSizeId. IShapeSizeData is an interface, so FirstOrDefault yields null
            // when no size matches, and the dereference on the next line then throws a
            // NullReferenceException.
            IShapeSizeData shapeSizeData = shapeData.ShapeSizes.FirstOrDefault(size => size.Id == Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));
            {
                // Takes the first single shape of that size whose fabric piece key equals 52,
                // compared through its Key property with the literal 52. The base shape element of
                // that existing shape is then edited in place.
                IShapeElementData refShapeElem = shapeSizeData.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 52).BaseShapeElement;
                {
                    // Finds the first existing shape line key that is a multiple of 200. Worked
                    // example: 36200 % 200 = 0 matches, while 36100 % 200 = 100 does not. In this
                    // method every key with an even hundreds digit belongs to a RightHalf line,
                    // and every key with an odd hundreds digit belongs to a line without a
                    // location.
                    var foundExisting = refShapeElem.ShapeLineKeys.FirstOrDefault(k => ((k.Key % 200) == 0));
                    // Inserts 36100 relative to the key found above, with false as the third
                    // argument.
                    refShapeElem.InsertShapeLineKey(new Key(36100), foundExisting, false);
                }
                // 36200 is appended at the end. Both 36100 and 36200 are defined as shape lines in
                // this shape's table below, anchored at 2361 and 2362.
                refShapeElem.AddShapeLineKey(new Key(36200));
                {
                    // The predicate is the same as the lookup above, so this returns the same
                    // single shape again. That shape is needed itself, not only its base element.
                    var singleShape = shapeSizeData.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 52);
                    {
                        // Adds an extra fade-out element to the piece-52 shape. Its line keys are
                        // listed left lines first (38100, 38300), then their RightHalf
                        // counterparts (38200, 38400).
                        var shapeElem = singleShape.CreateAdditionalShapeElement(ShapeElementType.FadeOut);
                        // Both geometry and attributes are mirrored here. The base element of the
                        // new shape later sets only GeometryMirrorType.
                        shapeElem.GeometryMirrorType = MirrorKind.MirrorAndRetainDirection;
                        shapeElem.AttributesMirrorType = MirrorKind.MirrorAndRetainDirection;
                        // The element originates at 2380, the same axis point the four narrowing
                        // lines' grading points are mirrored about.
                        shapeElem.OriginGradingPointKey = Key.Parse("2380");
                        // Both z-order fields take the same value.
                        shapeElem.ZIndex = 2023000000;
                        shapeElem.ZIndexFadeOut = 2023000000;
                        shapeElem.AddShapeLineKey(new Key(38100));
                        shapeElem.AddShapeLineKey(new Key(38300));
                        shapeElem.AddShapeLineKey(new Key(38200));
                        shapeElem.AddShapeLineKey(new Key(38400));
                    }
                    {
                        // Shape line table of the piece-52 shape. Each line is tied to one grading
                        // point, and its Key matches a key placed in a shape element above. Lines
                        // without a location use colour #ffc04000, and their RightHalf partners
                        // use #ff8c632b.
                        ITableRefShapeLine tableExt = singleShape.TableShapeLine;
                        {
                            var tableItem = tableExt.CreateItem();
                            // Every shape line in this method uses AngularInsideForm as its curve
                            // type.
                            tableItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                            tableItem.LineSteppingXInStitches = 0;
                            tableItem.LineSteppingYInStitches = 0;
                            tableItem.SteppingFactor = 0;
                            // Across all shape lines in this method, stitch sizes are three times
                            // the centimetre sizes. Here -3 stitches corresponds to -1 cm. Further
                            // down, 36 stitches correspond to 12 cm, 72 to 24 and -30 to -10.
                            // Editing one unit means editing the other to keep this 3:1 ratio.
                            tableItem.LineSizeXInStitches = -3;
                            tableItem.LineSizeYInStitches = 0;
                            tableItem.LineSizeXInCm = -1d;
                            tableItem.LineSizeYInCm = 0d;
                            tableItem.SteppingFactorHandKnitting = 0;
                            tableItem.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                            tableItem.GradingPointKey = Key.Parse("2361");
                            tableItem.Key = Key.Parse("36100");
                            tableItem.ItemColor = new DataColor("#ffc04000");
                            tableExt.AddOrSet(tableItem);
                        }
                        {
                            var tableItem0 = tableExt.CreateItem();
                            tableItem0.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                            // RightHalf is set on the partner of each mirrored line pair. All of
                            // these lines have keys with an even hundreds digit, which is what the
                            // % 200 search above relies on.
                            tableItem0.LineLocationForMainLine = LineLocation.RightHalf;
                            tableItem0.LineSteppingXInStitches = 0;
                            tableItem0.LineSteppingYInStitches = 0;
                            tableItem0.SteppingFactor = 0;
                            tableItem0.LineSizeXInStitches = -3;
                            tableItem0.LineSizeYInStitches = 0;
                            tableItem0.LineSizeXInCm = -1d;
                            tableItem0.LineSizeYInCm = 0d;
                            tableItem0.SteppingFactorHandKnitting = 0;
                            tableItem0.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                            tableItem0.GradingPointKey = Key.Parse("2362");
                            tableItem0.Key = Key.Parse("36200");
                            tableItem0.ItemColor = new DataColor("#ff8c632b");
                            tableExt.AddOrSet(tableItem0);
                        }
                        {
                            var tableItem1 = tableExt.CreateItem();
                            tableItem1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                            tableItem1.LineSteppingXInStitches = 0;
                            tableItem1.LineSteppingYInStitches = 0;
                            // This line has sizes on both axes: -18 and 36 stitches, matching -6
                            // and 12 cm at the same 3:1 ratio.
                            tableItem1.LineSizeXInStitches = -18;
                            tableItem1.LineSizeYInStitches = 36;
                            tableItem1.LineSizeXInCm = -6d;
                            tableItem1.LineSizeYInCm = 12d;
                            tableItem1.SteppingFactorHandKnitting = 0;
                            tableItem1.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                            tableItem1.IsDynamicLineFunction = true;
                            tableItem1.Narrowing.Width = 1;
                            tableItem1.Narrowing.FillingUnionKeyOrId = new UnionKeKeyOrId(ConstantId.PetinetAsNarrowingModule);
                            tableItem1.GradingPointKey = Key.Parse("2381");
                            tableItem1.FadeOut.Width = 1;
                            // The step width, minimum step height and minimum end step height are
                            // identical on all four narrowing lines. Changing one usually means
                            // changing the mirrored partner to match.
                            tableItem1.CurveParameterForMainLine.StepWidthNarrowing = 2;
                            tableItem1.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
                            tableItem1.CurveParameterForMainLine.MinStepHeightAtEnd = 4;
                            tableItem1.Key = Key.Parse("38100");
                            tableItem1.ItemColor = new DataColor("#ffc04000");
                            tableExt.AddOrSet(tableItem1);
                        }
                        {
                            var tableItem2 = tableExt.CreateItem();
                            tableItem2.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                            tableItem2.LineLocationForMainLine = LineLocation.RightHalf;
                            tableItem2.LineSteppingXInStitches = 0;
                            tableItem2.LineSteppingYInStitches = 0;
                            tableItem2.LineSizeXInStitches = -18;
                            tableItem2.LineSizeYInStitches = 36;
                            tableItem2.LineSizeXInCm = -6d;
                            tableItem2.LineSizeYInCm = 12d;
                            tableItem2.SteppingFactorHandKnitting = 0;
                            tableItem2.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                            tableItem2.IsDynamicLineFunction = true;
                            tableItem2.Narrowing.Width = 1;
                            tableItem2.Narrowing.FillingUnionKeyOrId = new UnionKeKeyOrId(ConstantId.PetinetAsNarrowingModule);
                            tableItem2.GradingPointKey = Key.Parse("2382");
                            tableItem2.FadeOut.Width = 1;
                            tableItem2.CurveParameterForMainLine.StepWidthNarrowing = 2;
                            tableItem2.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
                            tableItem2.CurveParameterForMainLine.MinStepHeightAtEnd = 4;
                            tableItem2.Key = Key.Parse("38200");
                            tableItem2.ItemColor = new DataColor("#ff8c632b");
                            tableExt.AddOrSet(tableItem2);
                        }
                        {
                            var tableItem3 = tableExt.CreateItem();
                            tableItem3.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                            tableItem3.LineSteppingXInStitches = 0;
                            tableItem3.LineSteppingYInStitches = 0;
                            tableItem3.LineSizeXInStitches = 18;
                            tableItem3.LineSizeYInStitches = 0;
                            tableItem3.LineSizeXInCm = 6d;
                            tableItem3.LineSizeYInCm = 0d;
                            tableItem3.SteppingFactorHandKnitting = 0;
                            tableItem3.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                            tableItem3.IsDynamicLineFunction = true;
                            tableItem3.Narrowing.Width = 1;
                            tableItem3.Narrowing.FillingUnionKeyOrId = new UnionKeKeyOrId(ConstantId.PetinetAsNarrowingModule);
                            tableItem3.GradingPointKey = Key.Parse("2383");
                            tableItem3.FadeOut.Width = 1;
                            tableItem3.CurveParameterForMainLine.StepWidthNarrowing = 2;
                            tableItem3.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
                            tableItem3.CurveParameterForMainLine.MinStepHeightAtEnd = 4;
                            tableItem3.Key = Key.Parse("38300");
                            tableItem3.ItemColor = new DataColor("#ffc04000");
                            tableExt.AddOrSet(tableItem3);
                        }
                        {
                            var tableItem4 = tableExt.CreateItem();
                            tableItem4.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                            tableItem4.LineLocationForMainLine = LineLocation.RightHalf;
                            tableItem4.LineSteppingXInStitches = 0;
                            tableItem4.LineSteppingYInStitches = 0;
                            tableItem4.LineSizeXInStitches = 18;
                            tableItem4.LineSizeYInStitches = 0;
                            tableItem4.LineSizeXInCm = 6d;
                            tableItem4.LineSizeYInCm = 0d;
                            tableItem4.SteppingFactorHandKnitting = 0;
                            tableItem4.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                            tableItem4.IsDynamicLineFunction = true;
                            tableItem4.Narrowing.Width = 1;
                            tableItem4.Narrowing.FillingUnionKeyOrId = new UnionKeKeyOrId(ConstantId.PetinetAsNarrowingModule);
                            tableItem4.GradingPointKey = Key.Parse("2384");
                            tableItem4.FadeOut.Width = 1;
                            tableItem4.CurveParameterForMainLine.StepWidthNarrowing = 2;
                            tableItem4.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
                            tableItem4.CurveParameterForMainLine.MinStepHeightAtEnd = 4;
                            tableItem4.Key = Key.Parse("38400");
                            tableItem4.ItemColor = new DataColor("#ff8c632b");
                            tableExt.AddOrSet(tableItem4);
                        }
                    }
                    {
                        // Shape mark table of the piece-52 shape; it receives one free mark at
                        // 2380.
                        ITableRefShapeMark tableExt = singleShape.TableShapeMark;
                        {
                            var tableItem = tableExt.CreateItem();
                            tableItem.GradingPointKey = Key.Parse("2380");
                            tableItem.MarkContentKind = MarkContentKind.KnittingElement;
                            tableItem.OriginPointAllSizes = OriginKind.Centre;
                            tableItem.ShapeMarkKind = ShapeMarkKind.Free;
                            // The key is taken from the table with GetNextFreeKey instead of a
                            // literal. This is the only key in the method chosen that way, so it
                            // can differ depending on the marks already present.
                            tableItem.Key = tableExt.GetNextFreeKey();
                            tableExt.AddOrSet(tableItem);
                        }
                    }
                }
                {
                    // tempSize is only another name for the selected size. The new shape is
                    // created for the same size that was edited above.
                    IShapeSizeData tempSize = shapeSizeData;
                    {
                        // CreateNewSingleShape makes the piece-61 shape for this size.
                        // CreateBaseShapeElement is called on it before BaseShapeElement is read
                        // in the block below.
                        ISingleShapeData newShape = shapeData.CreateNewSingleShape(tempSize);
                        {
                            newShape.CreateBaseShapeElement();
                            newShape.SetDimension(150, 190);
                            newShape.ShapeInputType = ShapeInputType.Grading;
                            // Fabric piece 61 links this shape to the fabric piece entry and to
                            // the 113xx grading points written earlier.
                            newShape.FabricPieceKey = Key.Parse("61");
                            {
                                IShapeElementData shapeElem = newShape.BaseShapeElement;
                                // Only the geometry mirror type is set on this base element.
                                shapeElem.GeometryMirrorType = MirrorKind.MirrorAndRetainDirection;
                                // The five lines without a location (30100 to 30900) are listed
                                // first, then the six RightHalf lines (30200 to 31200). 31200 is
                                // the only RightHalf key without a matching odd-hundreds key.
                                shapeElem.AddShapeLineKey(new Key(30100));
                                shapeElem.AddShapeLineKey(new Key(30300));
                                shapeElem.AddShapeLineKey(new Key(30500));
                                shapeElem.AddShapeLineKey(new Key(30700));
                                shapeElem.AddShapeLineKey(new Key(30900));
                                shapeElem.AddShapeLineKey(new Key(30200));
                                shapeElem.AddShapeLineKey(new Key(30400));
                                shapeElem.AddShapeLineKey(new Key(30600));
                                shapeElem.AddShapeLineKey(new Key(30800));
                                shapeElem.AddShapeLineKey(new Key(31000));
                                shapeElem.AddShapeLineKey(new Key(31200));
                            }
                            {
                                // Shape line table of the new shape. Every entry here sets
                                // fade-out width 0, border widths 0 and Key.Empty for both
                                // stitch-length border keys.
                                ITableRefShapeLine tableExt = newShape.TableShapeLine;
                                {
                                    var tableItem = tableExt.CreateItem();
                                    tableItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                                    // 72 stitches match 24 cm at the 3:1 ratio. In this line the
                                    // stepping equals the size.
                                    tableItem.LineSteppingXInStitches = 72;
                                    tableItem.LineSteppingYInStitches = 0;
                                    tableItem.LineSizeXInStitches = 72;
                                    tableItem.LineSizeYInStitches = 0;
                                    tableItem.LineSizeXInCm = 24d;
                                    tableItem.LineSizeYInCm = 0d;
                                    tableItem.SteppingFactorHandKnitting = 0;
                                    tableItem.IsDynamicLineFunction = true;
                                    tableItem.GradingPointKey = Key.Parse("11301");
                                    tableItem.Key = Key.Parse("30100");
                                    tableItem.FadeOut.Width = 0;
                                    tableItem.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                                    tableItem.StitchLengthBorderWidthFront = 0;
                                    tableItem.StitchLengthBorderWidthRear = 0;
                                    tableItem.StitchLengthBorderKeyFront = Key.Empty;
                                    tableItem.StitchLengthBorderKeyRear = Key.Empty;
                                    tableExt.AddOrSet(tableItem);
                                }
                                {
                                    var tableItem0 = tableExt.CreateItem();
                                    tableItem0.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                                    tableItem0.LineSteppingXInStitches = 0;
                                    tableItem0.LineSteppingYInStitches = 6;
                                    tableItem0.LineSizeXInStitches = 0;
                                    tableItem0.LineSizeYInStitches = 6;
                                    tableItem0.LineSizeXInCm = 0d;
                                    tableItem0.LineSizeYInCm = 2d;
                                    tableItem0.SteppingFactorHandKnitting = 0;
                                    tableItem0.IsDynamicLineFunction = true;
                                    tableItem0.GradingPointKey = Key.Parse("11303");
                                    // IsStartForMainLine is set only on 30300 and its RightHalf
                                    // partner 30400.
                                    tableItem0.IsStartForMainLine = true;
                                    tableItem0.Key = Key.Parse("30300");
                                    tableItem0.FadeOut.Width = 0;
                                    tableItem0.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                                    tableItem0.StitchLengthBorderWidthFront = 0;
                                    tableItem0.StitchLengthBorderWidthRear = 0;
                                    tableItem0.StitchLengthBorderKeyFront = Key.Empty;
                                    tableItem0.StitchLengthBorderKeyRear = Key.Empty;
                                    tableExt.AddOrSet(tableItem0);
                                }
                                {
                                    var tableItem1 = tableExt.CreateItem();
                                    tableItem1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                                    tableItem1.LineLocationForMainLine = LineLocation.RightHalf;
                                    tableItem1.LineSteppingXInStitches = 72;
                                    tableItem1.LineSteppingYInStitches = 0;
                                    tableItem1.LineSizeXInStitches = 72;
                                    tableItem1.LineSizeYInStitches = 0;
                                    tableItem1.LineSizeXInCm = 24d;
                                    tableItem1.LineSizeYInCm = 0d;
                                    tableItem1.SteppingFactorHandKnitting = 0;
                                    tableItem1.IsDynamicLineFunction = true;
                                    tableItem1.GradingPointKey = Key.Parse("11302");
                                    tableItem1.Key = Key.Parse("30200");
                                    // The pair 30200/30400 shares colour #ffffffa4, while 30500
                                    // and 30600 each have their own colour.
                                    tableItem1.ItemColor = new DataColor("#ffffffa4");
                                    tableItem1.FadeOut.Width = 0;
                                    tableItem1.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                                    tableItem1.StitchLengthBorderWidthFront = 0;
                                    tableItem1.StitchLengthBorderWidthRear = 0;
                                    tableItem1.StitchLengthBorderKeyFront = Key.Empty;
                                    tableItem1.StitchLengthBorderKeyRear = Key.Empty;
                                    tableExt.AddOrSet(tableItem1);
                                }
                                {
                                    var tableItem2 = tableExt.CreateItem();
                                    tableItem2.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                                    tableItem2.LineLocationForMainLine = LineLocation.RightHalf;
                                    tableItem2.LineSteppingXInStitches = 0;
                                    tableItem2.LineSteppingYInStitches = 6;
                                    tableItem2.LineSizeXInStitches = 0;
                                    tableItem2.LineSizeYInStitches = 6;
                                    tableItem2.LineSizeXInCm = 0d;
                                    tableItem2.LineSizeYInCm = 2d;
                                    tableItem2.SteppingFactorHandKnitting = 0;
                                    tableItem2.IsDynamicLineFunction = true;
                                    tableItem2.GradingPointKey = Key.Parse("11304");
                                    tableItem2.IsStartForMainLine = true;
                                    tableItem2.Key = Key.Parse("30400");
                                    tableItem2.ItemColor = new DataColor("#ffffffa4");
                                    tableItem2.FadeOut.Width = 0;
                                    tableItem2.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                                    tableItem2.StitchLengthBorderWidthFront = 0;
                                    tableItem2.StitchLengthBorderWidthRear = 0;
                                    tableItem2.StitchLengthBorderKeyFront = Key.Empty;
                                    tableItem2.StitchLengthBorderKeyRear = Key.Empty;
                                    tableExt.AddOrSet(tableItem2);
                                }
                                {
                                    var tableItem3 = tableExt.CreateItem();
                                    tableItem3.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                                    tableItem3.LineSteppingXInStitches = 0;
                                    tableItem3.LineSteppingYInStitches = 3;
                                    tableItem3.LineSizeXInStitches = 0;
                                    tableItem3.LineSizeYInStitches = 3;
                                    tableItem3.LineSizeXInCm = 0d;
                                    tableItem3.LineSizeYInCm = 1d;
                                    tableItem3.SteppingFactorHandKnitting = 0;
                                    tableItem3.IsDynamicLineFunction = true;
                                    tableItem3.GradingPointKey = Key.Parse("11305");
                                    tableItem3.Key = Key.Parse("30500");
                                    tableItem3.ItemColor = new DataColor("#ff4040e0");
                                    tableItem3.FadeOut.Width = 0;
                                    tableItem3.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                                    tableItem3.StitchLengthBorderWidthFront = 0;
                                    tableItem3.StitchLengthBorderWidthRear = 0;
                                    tableItem3.StitchLengthBorderKeyFront = Key.Empty;
                                    tableItem3.StitchLengthBorderKeyRear = Key.Empty;
                                    tableExt.AddOrSet(tableItem3);
                                }
                                {
                                    var tableItem4 = tableExt.CreateItem();
                                    tableItem4.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                                    tableItem4.LineLocationForMainLine = LineLocation.RightHalf;
                                    tableItem4.LineSteppingXInStitches = 0;
                                    tableItem4.LineSteppingYInStitches = 3;
                                    tableItem4.LineSizeXInStitches = 0;
                                    tableItem4.LineSizeYInStitches = 3;
                                    tableItem4.LineSizeXInCm = 0d;
                                    tableItem4.LineSizeYInCm = 1d;
                                    tableItem4.SteppingFactorHandKnitting = 0;
                                    tableItem4.IsDynamicLineFunction = true;
                                    tableItem4.GradingPointKey = Key.Parse("11306");
                                    tableItem4.Key = Key.Parse("30600");
                                    tableItem4.ItemColor = new DataColor("#ff408080");
                                    tableItem4.FadeOut.Width = 0;
                                    tableItem4.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                                    tableItem4.StitchLengthBorderWidthFront = 0;
                                    tableItem4.StitchLengthBorderWidthRear = 0;
                                    tableItem4.StitchLengthBorderKeyFront = Key.Empty;
                                    tableItem4.StitchLengthBorderKeyRear = Key.Empty;
                                    tableExt.AddOrSet(tableItem4);
                                }
                                {
                                    var tableItem5 = tableExt.CreateItem();
                                    tableItem5.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                                    tableItem5.LineSteppingXInStitches = -48;
                                    tableItem5.LineSteppingYInStitches = 0;
                                    tableItem5.LineSizeXInStitches = -30;
                                    tableItem5.LineSizeYInStitches = 0;
                                    tableItem5.LineSizeXInCm = -10d;
                                    tableItem5.LineSizeYInCm = 0d;
                                    tableItem5.SteppingFactorHandKnitting = 0;
                                    tableItem5.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                                    tableItem5.GradingPointKey = Key.Parse("11307");
                                    tableItem5.AddShapeMarkKey(new Key(10001));
                                    tableItem5.Key = Key.Parse("30700");
                                    tableItem5.ItemColor = new DataColor("#ffc04000");
                                    tableItem5.FadeOut.Width = 0;
                                    tableItem5.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                                    tableItem5.StitchLengthBorderWidthFront = 0;
                                    tableItem5.StitchLengthBorderWidthRear = 0;
                                    tableItem5.StitchLengthBorderKeyFront = Key.Empty;
                                    tableItem5.StitchLengthBorderKeyRear = Key.Empty;
                                    tableExt.AddOrSet(tableItem5);
                                }
                                {
                                    var tableItem6 = tableExt.CreateItem();
                                    tableItem6.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                                    tableItem6.LineLocationForMainLine = LineLocation.RightHalf;
                                    tableItem6.LineSteppingXInStitches = -48;
                                    tableItem6.LineSteppingYInStitches = 0;
                                    tableItem6.LineSizeXInStitches = -30;
                                    tableItem6.LineSizeYInStitches = 0;
                                    tableItem6.LineSizeXInCm = -10d;
                                    tableItem6.LineSizeYInCm = 0d;
                                    tableItem6.SteppingFactorHandKnitting = 0;
                                    tableItem6.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                                    tableItem6.GradingPointKey = Key.Parse("11308");
                                    tableItem6.Key = Key.Parse("30800");
                                    tableItem6.ItemColor = new DataColor("#ff8c632b");
                                    tableItem6.FadeOut.Width = 0;
                                    tableItem6.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                                    tableItem6.StitchLengthBorderWidthFront = 0;
                                    tableItem6.StitchLengthBorderWidthRear = 0;
                                    tableItem6.StitchLengthBorderKeyFront = Key.Empty;
                                    tableItem6.StitchLengthBorderKeyRear = Key.Empty;
                                    tableExt.AddOrSet(tableItem6);
                                }
                                {
                                    var tableItem7 = tableExt.CreateItem();
                                    tableItem7.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                                    tableItem7.LineSteppingXInStitches = -48;
                                    tableItem7.LineSteppingYInStitches = 0;
                                    tableItem7.LineSizeXInStitches = -30;
                                    tableItem7.LineSizeYInStitches = 0;
                                    tableItem7.LineSizeXInCm = -10d;
                                    tableItem7.LineSizeYInCm = 0d;
                                    tableItem7.SteppingFactorHandKnitting = 0;
                                    tableItem7.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                                    tableItem7.GradingPointKey = Key.Parse("11309");
                                    tableItem7.AddShapeMarkKey(new Key(10002));
                                    tableItem7.Key = Key.Parse("30900");
                                    tableItem7.ItemColor = new DataColor("#ffc04000");
                                    tableItem7.FadeOut.Width = 0;
                                    tableItem7.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                                    tableItem7.StitchLengthBorderWidthFront = 0;
                                    tableItem7.StitchLengthBorderWidthRear = 0;
                                    tableItem7.StitchLengthBorderKeyFront = Key.Empty;
                                    tableItem7.StitchLengthBorderKeyRear = Key.Empty;
                                    tableExt.AddOrSet(tableItem7);
                                }
                                {
                                    var tableItem8 = tableExt.CreateItem();
                                    tableItem8.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                                    tableItem8.LineLocationForMainLine = LineLocation.RightHalf;
                                    tableItem8.LineSteppingXInStitches = -48;
                                    tableItem8.LineSteppingYInStitches = 0;
                                    tableItem8.LineSizeXInStitches = -30;
                                    tableItem8.LineSizeYInStitches = 0;
                                    tableItem8.LineSizeXInCm = -10d;
                                    tableItem8.LineSizeYInCm = 0d;
                                    tableItem8.SteppingFactorHandKnitting = 0;
                                    tableItem8.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                                    tableItem8.GradingPointKey = Key.Parse("11310");
                                    tableItem8.AddShapeMarkKey(new Key(10003));
                                    tableItem8.Key = Key.Parse("31000");
                                    tableItem8.ItemColor = new DataColor("#ff8c632b");
                                    tableItem8.FadeOut.Width = 0;
                                    tableItem8.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                                    tableItem8.StitchLengthBorderWidthFront = 0;
                                    tableItem8.StitchLengthBorderWidthRear = 0;
                                    tableItem8.StitchLengthBorderKeyFront = Key.Empty;
                                    tableItem8.StitchLengthBorderKeyRear = Key.Empty;
                                    tableExt.AddOrSet(tableItem8);
                                }
                                {
                                    var tableItem9 = tableExt.CreateItem();
                                    tableItem9.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                                    tableItem9.LineLocationForMainLine = LineLocation.RightHalf;
                                    tableItem9.LineSteppingXInStitches = -48;
                                    tableItem9.LineSteppingYInStitches = 0;
                                    tableItem9.LineSizeXInStitches = -30;
                                    tableItem9.LineSizeYInStitches = 0;
                                    tableItem9.LineSizeXInCm = -10d;
                                    tableItem9.LineSizeYInCm = 0d;
                                    tableItem9.SteppingFactorHandKnitting = 0;
                                    tableItem9.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                                    tableItem9.GradingPointKey = Key.Parse("11312");
                                    tableItem9.AddShapeMarkKey(new Key(10004));
                                    tableItem9.Key = Key.Parse("31200");
                                    tableItem9.ItemColor = new DataColor("#ff8c632b");
                                    tableItem9.FadeOut.Width = 0;
                                    tableItem9.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                                    tableItem9.StitchLengthBorderWidthFront = 0;
                                    tableItem9.StitchLengthBorderWidthRear = 0;
                                    tableItem9.StitchLengthBorderKeyFront = Key.Empty;
                                    tableItem9.StitchLengthBorderKeyRear = Key.Empty;
                                    tableExt.AddOrSet(tableItem9);
                                }
                            }
                            {
                                // Shape mark table of the new shape: one free mark at 65474, plus
                                // four line-dependent marks whose keys are referenced by shape
                                // lines above.
                                ITableRefShapeMark tableExt = newShape.TableShapeMark;
                                {
                                    var tableItem = tableExt.CreateItem();
                                    tableItem.GradingPointKey = Key.Parse("65474");
                                    tableItem.MarkContentKind = MarkContentKind.KnittingElement;
                                    tableItem.OriginPointAllSizes = OriginKind.Top;
                                    // Key 1 is a literal, unlike the piece-52 mark, whose key
                                    // comes from GetNextFreeKey.
                                    tableItem.Key = Key.Parse("1");
                                    tableExt.AddOrSet(tableItem);
                                }
                                {
                                    var shapeMark = tableExt.CreateItem();
                                    shapeMark.ShapeMarkKind = ShapeMarkKind.LineDependend;
                                    shapeMark.PositionAtShapeLine = ShapeMarkLinePos.AtEndPosition;
                                    shapeMark.KnittingElement = UnionKeKeyOrId.Parse("7818be39-6538-4128-8113-5dd8aca12807");
                                    // 0.29999999999999999 is the full-precision double for 0.3.
                                    // All four line-dependent marks use this offset, together with
                                    // a stitch offset of (1, 0) and alignment RightTop.
                                    shapeMark.OffsetInUnitAtShapeLine = new Position<double>(0.29999999999999999d, 0d);
                                    shapeMark.GradingPointKey = Key.Parse("0");
                                    shapeMark.OffsetInStitchesAtShapeLine = new Position<int>(1, 0);
                                    shapeMark.Key = Key.Parse("10001");
                                    shapeMark.Alignment = ShapeSideAnchor.RightTop;
                                    tableExt.AddOrSet(shapeMark);
                                }
                                {
                                    var shapeMark0 = tableExt.CreateItem();
                                    shapeMark0.ShapeMarkKind = ShapeMarkKind.LineDependend;
                                    shapeMark0.PositionAtShapeLine = ShapeMarkLinePos.AtEndPosition;
                                    shapeMark0.KnittingElement = UnionKeKeyOrId.Parse("7818be39-6538-4128-8113-5dd8aca12807");
                                    shapeMark0.OffsetInUnitAtShapeLine = new Position<double>(0.29999999999999999d, 0d);
                                    shapeMark0.GradingPointKey = Key.Parse("0");
                                    shapeMark0.OffsetInStitchesAtShapeLine = new Position<int>(1, 0);
                                    shapeMark0.Key = Key.Parse("10002");
                                    shapeMark0.Alignment = ShapeSideAnchor.RightTop;
                                    tableExt.AddOrSet(shapeMark0);
                                }
                                {
                                    var shapeMark1 = tableExt.CreateItem();
                                    shapeMark1.ShapeMarkKind = ShapeMarkKind.LineDependend;
                                    shapeMark1.PositionAtShapeLine = ShapeMarkLinePos.AtStartPosition;
                                    shapeMark1.KnittingElement = UnionKeKeyOrId.Parse("7818be39-6538-4128-8113-5dd8aca12807");
                                    shapeMark1.OffsetInUnitAtShapeLine = new Position<double>(0.29999999999999999d, 0d);
                                    shapeMark1.GradingPointKey = Key.Parse("0");
                                    shapeMark1.OffsetInStitchesAtShapeLine = new Position<int>(1, 0);
                                    shapeMark1.Key = Key.Parse("10003");
                                    shapeMark1.Alignment = ShapeSideAnchor.RightTop;
                                    tableExt.AddOrSet(shapeMark1);
                                }
                                {
                                    var shapeMark2 = tableExt.CreateItem();
                                    shapeMark2.ShapeMarkKind = ShapeMarkKind.LineDependend;
                                    shapeMark2.PositionAtShapeLine = ShapeMarkLinePos.AtStartPosition;
                                    shapeMark2.KnittingElement = UnionKeKeyOrId.Parse("7818be39-6538-4128-8113-5dd8aca12807");
                                    shapeMark2.OffsetInUnitAtShapeLine = new Position<double>(0.29999999999999999d, 0d);
                                    shapeMark2.GradingPointKey = Key.Parse("0");
                                    shapeMark2.OffsetInStitchesAtShapeLine = new Position<int>(1, 0);
                                    shapeMark2.Key = Key.Parse("10004");
                                    shapeMark2.Alignment = ShapeSideAnchor.RightTop;
                                    tableExt.AddOrSet(shapeMark2);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
