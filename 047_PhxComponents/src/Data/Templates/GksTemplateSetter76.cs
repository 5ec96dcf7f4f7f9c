/*
 * Fills a shape collection with a fixed grading template for fabric pieces 52, 65 and 67.
 * SetTemplateData first fills the grading tables: one measurement, five formulas, ten
 * dimensionings, thirty grading points and two fabric pieces. It then appends key 18900 to the
 * MeasurementSequence metadata, finds or creates the base size, and builds shapes on it. Every
 * item is made the same way: CreateItem on its table, set properties, attach sub-records through
 * the item's Create/Add pair, then AddOrSet. Items refer to one another only by Key16 values, and
 * every size-specific record uses the one size id set first.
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
    /// The type has no fields, so a call changes nothing but the collection passed in. The interop
    /// Guid attribute gives the type itself a fixed identifier, separate from the many Guid values
    /// written below as data.
    /// </summary>
    [Guid("e909c1cd-1a7f-4b62-93ee-854f2799d2dc")]
    public sealed class GksTemplateSetter76 : IGksTemplateSetter
    {
        /// <summary>
        /// Writes the whole template in one pass and returns nothing. The grading tables come
        /// first, then the metadata list, then the size lookup and the shape edits. shapeData and
        /// its Grading, MetaData and ShapeSizes members are dereferenced without checks, so none
        /// may be null. No state marks a finished run, so a second call appends 18900 to the
        /// sequence list again and calls CreateNewSingleShape again for pieces 65 and 67.
        /// </summary>
        public void SetTemplateData(IShapeCollection shapeData)
        {
            // Marks the base size as the selected one. The same id literal is repeated in every
            // ShapeSizeId below and in the size lookup near the end. It is parsed again at each
            // use rather than kept in a variable, so changing the size means changing every copy.
            shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");           
            // The measurement table gets exactly one item from this template. Formulas below read
            // it as [M5700].
            ITableRefMeasurement tableRefMeasurementTable = shapeData.Grading.TableMeasurement;
            // Every table in this method is filled the same way. The item comes from its table's
            // CreateItem, all properties and sub-records are set on it, and it is handed back
            // through AddOrSet as the last step.
            ITableItemRefMeasurement tableItemRefMeasurement = tableRefMeasurementTable.CreateItem();
            // Only this measurement item sets IsPrintOut; none of the formula, dimensioning or
            // grading point items set it.
            tableItemRefMeasurement.IsPrintOut = true;
            tableItemRefMeasurement.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            // Key 5700 is read as [M5700] by formulas 18200 and 18900, and dimensioning 5752 names
            // it as its MeasurementKey, so changing this key means changing those three places
            // too.
            tableItemRefMeasurement.Key = Key16.Parse("5700");
            // The gid: descriptions are written as plain text; nothing in this method reads or
            // resolves them.
            tableItemRefMeasurement.Description = "gid:{27c87e65-03f1-45f2-a909-0c2ca49123a0}";
            {
                // The brace blocks only scope this local, so the same name can be declared again
                // in each later block. The record is created by the item, receives the size id and
                // a length, and is attached through AddSizeSpecificMeasurementOrFormulaData.
                var sizeSpecificMeasurementOrFormulaData = tableItemRefMeasurement.CreateSizeSpecificMeasurementOrFormulaData();
                sizeSpecificMeasurementOrFormulaData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                // The measurement gets 7 cm for the base size, while every formula record below
                // gets -1 as its LengthInCm.
                sizeSpecificMeasurementOrFormulaData.LengthInCm = 7;
                tableItemRefMeasurement.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurementOrFormulaData);
            }
            tableRefMeasurementTable.AddOrSet(tableItemRefMeasurement);

            // Five formula items follow, all built through the one reused variable itemFormula. In
            // the expressions, an M prefix in brackets names a measurement key and an F prefix a
            // formula key. [P0.1] carries no key and never gets a reference entry.
            ITableRefFormula tableRefFormulaTable = shapeData.Grading.TableFormula;
            // Formula 16500 is created first, although it reads 18200, 18300 and 19000, which are
            // created after it.
            ITableItemRefFormula itemFormula = tableRefFormulaTable.CreateItem();
            // Doubles and sums three formulas. Worked example: with 18200 = 10, 18300 = 4 and
            // 19000 = 6, the result is 2*10 + 2*4 + 2*6 = 40.
            itemFormula.FormulaExpression = "[F18200]*2+[F18300]*2+[F19000]*2";
            // The reference array mirrors the expression: one entry per bracketed M or F term, in
            // the order the terms appear. The flag is true for M terms and false for F terms, so
            // here all three flags are false.
            itemFormula.UsedMeasurementOrFormula = new Tables.UsedMeasurementOrFormulaReference[]
            {
                new Tables.UsedMeasurementOrFormulaReference(false, Key16.Parse("18200")),
                new Tables.UsedMeasurementOrFormulaReference(false, Key16.Parse("18300")),
                new Tables.UsedMeasurementOrFormulaReference(false, Key16.Parse("19000")),
            };
            itemFormula.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            // Dimensioning 16565 on piece 65 uses this key as its FormulaKey.
            itemFormula.Key = Key16.Parse("16500");
            itemFormula.Description = "gid:{23b25722-92bb-448f-9078-2a7b43669c98}";
            {
                var sizeSpecificMeasurementOrFormulaData = itemFormula.CreateSizeSpecificMeasurementOrFormulaData();
                sizeSpecificMeasurementOrFormulaData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                // As with every formula record here, the base size gets -1 where the measurement
                // above got a real length.
                sizeSpecificMeasurementOrFormulaData.LengthInCm = -1;
                itemFormula.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurementOrFormulaData);
            }
            
            // Reassigning itemFormula afterwards only points the local at a new item, so nothing
            // set below reaches formula 16500.
            tableRefFormulaTable.AddOrSet(itemFormula);
            itemFormula = tableRefFormulaTable.CreateItem();
            // Formula 18200 takes the hypotenuse of two legs: M5700 minus F16300, and half of
            // F16100 minus F16400. It then adds half of F16400 and the [P0.1] term. Example: M5700
            // = 7, F16300 = 3, F16100 = 14 and F16400 = 8 give legs 4 and 3, a hypotenuse of 5,
            // plus 8/2 = 4, so 9 before [P0.1] is added.
            itemFormula.FormulaExpression = "Sqrt(Pow([M5700]-[F16300],2)+Pow(([F16100]-[F16400])/2,2))+[F16400]/2+[P0.1]";
            // Five entries for five bracketed terms. F16400 occurs twice in the expression, so it
            // is listed twice, and M5700 is the only entry flagged true.
            itemFormula.UsedMeasurementOrFormula = new Tables.UsedMeasurementOrFormulaReference[]
            {
                new Tables.UsedMeasurementOrFormulaReference(true, Key16.Parse("5700")),
                new Tables.UsedMeasurementOrFormulaReference(false, Key16.Parse("16300")),
                new Tables.UsedMeasurementOrFormulaReference(false, Key16.Parse("16100")),
                new Tables.UsedMeasurementOrFormulaReference(false, Key16.Parse("16400")),
                new Tables.UsedMeasurementOrFormulaReference(false, Key16.Parse("16400")),
            };
            itemFormula.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            // Key 18200 feeds formula 16500 above and dimensioning 18265 on piece 65.
            itemFormula.Key = Key16.Parse("18200");
            itemFormula.Description = "gid:{b319a93d-f588-4c7e-932c-182abff9b6cf}";
            {
                var sizeSpecificMeasurementOrFormulaData = itemFormula.CreateSizeSpecificMeasurementOrFormulaData();
                sizeSpecificMeasurementOrFormulaData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                sizeSpecificMeasurementOrFormulaData.LengthInCm = -1;
                itemFormula.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurementOrFormulaData);
            }
            
            tableRefFormulaTable.AddOrSet(itemFormula);
            itemFormula = tableRefFormulaTable.CreateItem();
            // Formula 18300 halves F16200 and adds the [P0.1] term. For F16200 = 20 the result is
            // 10 plus that term. The reference list has one entry, because [P0.1] gets none.
            itemFormula.FormulaExpression = "[F16200]/2+[P0.1]";
            itemFormula.UsedMeasurementOrFormula = new Tables.UsedMeasurementOrFormulaReference[]
            {
                new Tables.UsedMeasurementOrFormulaReference(false, Key16.Parse("16200")),
            };
            itemFormula.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            // Within this method only formula 16500 reads 18300; no dimensioning names it as
            // FormulaKey.
            itemFormula.Key = Key16.Parse("18300");
            itemFormula.Description = "gid:{0c75f80a-b397-4da8-998d-f74b41b9a9c0}";
            {
                var sizeSpecificMeasurementOrFormulaData = itemFormula.CreateSizeSpecificMeasurementOrFormulaData();
                sizeSpecificMeasurementOrFormulaData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                sizeSpecificMeasurementOrFormulaData.LengthInCm = -1;
                itemFormula.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurementOrFormulaData);
            }
            
            tableRefFormulaTable.AddOrSet(itemFormula);
            itemFormula = tableRefFormulaTable.CreateItem();
            // Formula 19000 is a Euclidean distance: the square root of M7200 squared plus the
            // square of F15800 minus F15700. Example: M7200 = 6, F15800 = 20 and F15700 = 12 give
            // sqrt(36 + 64) = 10.
            itemFormula.FormulaExpression = "Sqrt(Pow([M7200],2)+Pow([F15800]-[F15700],2))";
            itemFormula.UsedMeasurementOrFormula = new Tables.UsedMeasurementOrFormulaReference[]
            {
                new Tables.UsedMeasurementOrFormulaReference(true, Key16.Parse("7200")),
                new Tables.UsedMeasurementOrFormulaReference(false, Key16.Parse("15800")),
                new Tables.UsedMeasurementOrFormulaReference(false, Key16.Parse("15700")),
            };
            itemFormula.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            // Formula 16500 reads this key, and dimensioning 19065 on piece 65 names it as its
            // FormulaKey.
            itemFormula.Key = Key16.Parse("19000");
            itemFormula.Description = "gid:{a42a7ee6-53e4-43c7-b448-909090552b11}";
            {
                var sizeSpecificMeasurementOrFormulaData = itemFormula.CreateSizeSpecificMeasurementOrFormulaData();
                sizeSpecificMeasurementOrFormulaData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                sizeSpecificMeasurementOrFormulaData.LengthInCm = -1;
                itemFormula.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurementOrFormulaData);
            }
            
            tableRefFormulaTable.AddOrSet(itemFormula);
            itemFormula = tableRefFormulaTable.CreateItem();
            // Formula 18900 is a plain difference of two measurements, so both reference entries
            // are flagged true. With M5200 = 60 and M5700 = 7 it yields 53.
            itemFormula.FormulaExpression = "[M5200]-[M5700]";
            itemFormula.UsedMeasurementOrFormula = new Tables.UsedMeasurementOrFormulaReference[]
            {
                new Tables.UsedMeasurementOrFormulaReference(true, Key16.Parse("5200")),
                new Tables.UsedMeasurementOrFormulaReference(true, Key16.Parse("5700")),
            };
            itemFormula.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            // Key 18900 is the value appended to the MeasurementSequence metadata further down,
            // and dimensioning 18967 on piece 67 uses it as its FormulaKey.
            itemFormula.Key = Key16.Parse("18900");
            itemFormula.Description = "gid:{e300289e-f08c-40ba-8acd-85fac4edfe00}";
            {
                var sizeSpecificMeasurementOrFormulaData = itemFormula.CreateSizeSpecificMeasurementOrFormulaData();
                sizeSpecificMeasurementOrFormulaData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                sizeSpecificMeasurementOrFormulaData.LengthInCm = -1;
                itemFormula.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurementOrFormulaData);
            }
            
            tableRefFormulaTable.AddOrSet(itemFormula);

            // Ten dimensioning items follow. Each sets exactly one of FormulaKey or
            // MeasurementKey. Each key is that referenced key plus the fabric piece key: 16400 +
            // 52 = 16452, 5700 + 52 = 5752, 18900 + 67 = 18967. Items that name a formula set
            // IsHorizontal; those that name a measurement leave it unset.
            ITableRefDimensioning tableRefDimensioningTable = shapeData.Grading.TableDimensioning;
            ITableItemRefDimensioning tableItemRefDimensioning = tableRefDimensioningTable.CreateItem();
            tableItemRefDimensioning.IsHorizontal = true;
            // The fabric piece key sets which piece's grading points the spans below use. Piece 52
            // uses keys around 2300, piece 65 keys from 15301 and piece 67 keys from 17301.
            tableItemRefDimensioning.FabricPieceKey = Key16.Parse("52");
            tableItemRefDimensioning.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItemRefDimensioning.Key = Key16.Parse("16452");
            tableItemRefDimensioning.FormulaKey = Key16.Parse("16400");
            {
                // Dimensioning size records carry only the size id; unlike the formula records,
                // they set no length.
                var sizeSpecificDimensioningData = tableItemRefDimensioning.CreateSizeSpecificDimensioningData();
                sizeSpecificDimensioningData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                tableItemRefDimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData);
            }
            {
                // A concrete record gives a span between a start and an end grading point, with a
                // Factor and an Offset. Every concrete record in this method uses Factor 1; only
                // the span and Offset vary.
                var concreteDimensioningData = tableItemRefDimensioning.CreateConcreteDimensioningData();
                // 2365 and 2366 are a mirror pair on piece 52, defined in the grading point table
                // below, so this span joins a point to its mirror partner.
                concreteDimensioningData.StartGradingPointKey = Key16.Parse("2365");
                concreteDimensioningData.EndGradingPointKey = Key16.Parse("2366");
                concreteDimensioningData.Factor = 1;
                // Offsets in this table range from -4 to 10 and include 1.5 on two spans. Since a
                // fractional literal is assigned, Offset is a floating-point property.
                concreteDimensioningData.Offset = -4;
                tableItemRefDimensioning.AddConcreteDimensioningData(concreteDimensioningData);
            }
            
            tableRefDimensioningTable.AddOrSet(tableItemRefDimensioning);
            // 5752 measures 5700 on piece 52 through two spans. Both start at 2002, end at 2366
            // and 2364, and use offset 6.
            tableItemRefDimensioning = tableRefDimensioningTable.CreateItem();
            tableItemRefDimensioning.FabricPieceKey = Key16.Parse("52");
            tableItemRefDimensioning.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItemRefDimensioning.Key = Key16.Parse("5752");
            tableItemRefDimensioning.MeasurementKey = Key16.Parse("5700");
            {
                var sizeSpecificDimensioningData = tableItemRefDimensioning.CreateSizeSpecificDimensioningData();
                sizeSpecificDimensioningData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                tableItemRefDimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData);
            }
            {
                var concreteDimensioningData = tableItemRefDimensioning.CreateConcreteDimensioningData();
                concreteDimensioningData.StartGradingPointKey = Key16.Parse("2002");
                concreteDimensioningData.EndGradingPointKey = Key16.Parse("2366");
                concreteDimensioningData.Factor = 1;
                concreteDimensioningData.Offset = 6;
                tableItemRefDimensioning.AddConcreteDimensioningData(concreteDimensioningData);
            }
            {
                // The second span keeps start point 2002 and switches the end to 2364, the mirror
                // partner of 2363 on piece 52.
                var concreteDimensioningData = tableItemRefDimensioning.CreateConcreteDimensioningData();
                concreteDimensioningData.StartGradingPointKey = Key16.Parse("2002");
                concreteDimensioningData.EndGradingPointKey = Key16.Parse("2364");
                concreteDimensioningData.Factor = 1;
                concreteDimensioningData.Offset = 6;
                tableItemRefDimensioning.AddConcreteDimensioningData(concreteDimensioningData);
            }
            
            tableRefDimensioningTable.AddOrSet(tableItemRefDimensioning);
            // 7665 and 7667 both name measurement 7600, once for piece 65 and once for piece 67.
            // Here the span runs from 15304 to 15306 with offset 5.
            tableItemRefDimensioning = tableRefDimensioningTable.CreateItem();
            tableItemRefDimensioning.FabricPieceKey = Key16.Parse("65");
            tableItemRefDimensioning.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItemRefDimensioning.Key = Key16.Parse("7665");
            tableItemRefDimensioning.MeasurementKey = Key16.Parse("7600");
            {
                var sizeSpecificDimensioningData = tableItemRefDimensioning.CreateSizeSpecificDimensioningData();
                sizeSpecificDimensioningData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                tableItemRefDimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData);
            }
            {
                var concreteDimensioningData = tableItemRefDimensioning.CreateConcreteDimensioningData();
                concreteDimensioningData.StartGradingPointKey = Key16.Parse("15304");
                concreteDimensioningData.EndGradingPointKey = Key16.Parse("15306");
                concreteDimensioningData.Factor = 1;
                concreteDimensioningData.Offset = 5;
                tableItemRefDimensioning.AddConcreteDimensioningData(concreteDimensioningData);
            }
            
            tableRefDimensioningTable.AddOrSet(tableItemRefDimensioning);
            // 16565 places formula 16500 on piece 65 with three spans. Each span joins a mirror
            // pair defined below (15301/15302, 15303/15304, 15305/15306), with offsets -4, 6 and
            // 10.
            tableItemRefDimensioning = tableRefDimensioningTable.CreateItem();
            tableItemRefDimensioning.IsHorizontal = true;
            tableItemRefDimensioning.FabricPieceKey = Key16.Parse("65");
            tableItemRefDimensioning.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItemRefDimensioning.Key = Key16.Parse("16565");
            tableItemRefDimensioning.FormulaKey = Key16.Parse("16500");
            {
                var sizeSpecificDimensioningData = tableItemRefDimensioning.CreateSizeSpecificDimensioningData();
                sizeSpecificDimensioningData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                tableItemRefDimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData);
            }
            {
                var concreteDimensioningData = tableItemRefDimensioning.CreateConcreteDimensioningData();
                concreteDimensioningData.StartGradingPointKey = Key16.Parse("15301");
                concreteDimensioningData.EndGradingPointKey = Key16.Parse("15302");
                concreteDimensioningData.Factor = 1;
                concreteDimensioningData.Offset = -4;
                tableItemRefDimensioning.AddConcreteDimensioningData(concreteDimensioningData);
            }
            {
                var concreteDimensioningData = tableItemRefDimensioning.CreateConcreteDimensioningData();
                concreteDimensioningData.StartGradingPointKey = Key16.Parse("15303");
                concreteDimensioningData.EndGradingPointKey = Key16.Parse("15304");
                concreteDimensioningData.Factor = 1;
                concreteDimensioningData.Offset = 6;
                tableItemRefDimensioning.AddConcreteDimensioningData(concreteDimensioningData);
            }
            {
                var concreteDimensioningData = tableItemRefDimensioning.CreateConcreteDimensioningData();
                concreteDimensioningData.StartGradingPointKey = Key16.Parse("15305");
                concreteDimensioningData.EndGradingPointKey = Key16.Parse("15306");
                concreteDimensioningData.Factor = 1;
                concreteDimensioningData.Offset = 10;
                tableItemRefDimensioning.AddConcreteDimensioningData(concreteDimensioningData);
            }
            
            tableRefDimensioningTable.AddOrSet(tableItemRefDimensioning);
            // 6265 names measurement 6200 through six spans. All start at 15301, end at 15305,
            // 15307, 15308, 15309, 15310 and 15311, and use offset -4. 6267 repeats the pattern on
            // piece 67 with three spans from 17301.
            tableItemRefDimensioning = tableRefDimensioningTable.CreateItem();
            tableItemRefDimensioning.FabricPieceKey = Key16.Parse("65");
            tableItemRefDimensioning.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItemRefDimensioning.Key = Key16.Parse("6265");
            tableItemRefDimensioning.MeasurementKey = Key16.Parse("6200");
            {
                var sizeSpecificDimensioningData = tableItemRefDimensioning.CreateSizeSpecificDimensioningData();
                sizeSpecificDimensioningData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                tableItemRefDimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData);
            }
            {
                var concreteDimensioningData = tableItemRefDimensioning.CreateConcreteDimensioningData();
                concreteDimensioningData.StartGradingPointKey = Key16.Parse("15301");
                concreteDimensioningData.EndGradingPointKey = Key16.Parse("15305");
                concreteDimensioningData.Factor = 1;
                concreteDimensioningData.Offset = -4;
                tableItemRefDimensioning.AddConcreteDimensioningData(concreteDimensioningData);
            }
            {
                var concreteDimensioningData = tableItemRefDimensioning.CreateConcreteDimensioningData();
                concreteDimensioningData.StartGradingPointKey = Key16.Parse("15301");
                concreteDimensioningData.EndGradingPointKey = Key16.Parse("15307");
                concreteDimensioningData.Factor = 1;
                concreteDimensioningData.Offset = -4;
                tableItemRefDimensioning.AddConcreteDimensioningData(concreteDimensioningData);
            }
            {
                var concreteDimensioningData = tableItemRefDimensioning.CreateConcreteDimensioningData();
                concreteDimensioningData.StartGradingPointKey = Key16.Parse("15301");
                concreteDimensioningData.EndGradingPointKey = Key16.Parse("15308");
                concreteDimensioningData.Factor = 1;
                concreteDimensioningData.Offset = -4;
                tableItemRefDimensioning.AddConcreteDimensioningData(concreteDimensioningData);
            }
            {
                var concreteDimensioningData = tableItemRefDimensioning.CreateConcreteDimensioningData();
                concreteDimensioningData.StartGradingPointKey = Key16.Parse("15301");
                concreteDimensioningData.EndGradingPointKey = Key16.Parse("15309");
                concreteDimensioningData.Factor = 1;
                concreteDimensioningData.Offset = -4;
                tableItemRefDimensioning.AddConcreteDimensioningData(concreteDimensioningData);
            }
            {
                var concreteDimensioningData = tableItemRefDimensioning.CreateConcreteDimensioningData();
                concreteDimensioningData.StartGradingPointKey = Key16.Parse("15301");
                concreteDimensioningData.EndGradingPointKey = Key16.Parse("15310");
                concreteDimensioningData.Factor = 1;
                concreteDimensioningData.Offset = -4;
                tableItemRefDimensioning.AddConcreteDimensioningData(concreteDimensioningData);
            }
            {
                var concreteDimensioningData = tableItemRefDimensioning.CreateConcreteDimensioningData();
                concreteDimensioningData.StartGradingPointKey = Key16.Parse("15301");
                concreteDimensioningData.EndGradingPointKey = Key16.Parse("15311");
                concreteDimensioningData.Factor = 1;
                concreteDimensioningData.Offset = -4;
                tableItemRefDimensioning.AddConcreteDimensioningData(concreteDimensioningData);
            }
            
            tableRefDimensioningTable.AddOrSet(tableItemRefDimensioning);
            // 18265 places formula 18200 on piece 65 over the span 15305 to 15307, with offset
            // 1.5, one of the two fractional offsets here.
            tableItemRefDimensioning = tableRefDimensioningTable.CreateItem();
            tableItemRefDimensioning.IsHorizontal = true;
            tableItemRefDimensioning.FabricPieceKey = Key16.Parse("65");
            tableItemRefDimensioning.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItemRefDimensioning.Key = Key16.Parse("18265");
            tableItemRefDimensioning.FormulaKey = Key16.Parse("18200");
            {
                var sizeSpecificDimensioningData = tableItemRefDimensioning.CreateSizeSpecificDimensioningData();
                sizeSpecificDimensioningData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                tableItemRefDimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData);
            }
            {
                var concreteDimensioningData = tableItemRefDimensioning.CreateConcreteDimensioningData();
                concreteDimensioningData.StartGradingPointKey = Key16.Parse("15305");
                concreteDimensioningData.EndGradingPointKey = Key16.Parse("15307");
                concreteDimensioningData.Factor = 1;
                concreteDimensioningData.Offset = 1.5;
                tableItemRefDimensioning.AddConcreteDimensioningData(concreteDimensioningData);
            }
            
            tableRefDimensioningTable.AddOrSet(tableItemRefDimensioning);
            // 19065 places formula 19000 on the span 15307 to 15309, also with offset 1.5. It
            // starts at the point where the 18265 span ends, so the two spans adjoin.
            tableItemRefDimensioning = tableRefDimensioningTable.CreateItem();
            tableItemRefDimensioning.IsHorizontal = true;
            tableItemRefDimensioning.FabricPieceKey = Key16.Parse("65");
            tableItemRefDimensioning.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItemRefDimensioning.Key = Key16.Parse("19065");
            tableItemRefDimensioning.FormulaKey = Key16.Parse("19000");
            {
                var sizeSpecificDimensioningData = tableItemRefDimensioning.CreateSizeSpecificDimensioningData();
                sizeSpecificDimensioningData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                tableItemRefDimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData);
            }
            {
                var concreteDimensioningData = tableItemRefDimensioning.CreateConcreteDimensioningData();
                concreteDimensioningData.StartGradingPointKey = Key16.Parse("15307");
                concreteDimensioningData.EndGradingPointKey = Key16.Parse("15309");
                concreteDimensioningData.Factor = 1;
                concreteDimensioningData.Offset = 1.5;
                tableItemRefDimensioning.AddConcreteDimensioningData(concreteDimensioningData);
            }
            
            tableRefDimensioningTable.AddOrSet(tableItemRefDimensioning);
            // 7667 names measurement 7600 on piece 67 with a span from 17306 to 17304. It is the
            // only span in this table whose start key is higher than its end key.
            tableItemRefDimensioning = tableRefDimensioningTable.CreateItem();
            tableItemRefDimensioning.FabricPieceKey = Key16.Parse("67");
            tableItemRefDimensioning.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItemRefDimensioning.Key = Key16.Parse("7667");
            tableItemRefDimensioning.MeasurementKey = Key16.Parse("7600");
            {
                var sizeSpecificDimensioningData = tableItemRefDimensioning.CreateSizeSpecificDimensioningData();
                sizeSpecificDimensioningData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                tableItemRefDimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData);
            }
            {
                var concreteDimensioningData = tableItemRefDimensioning.CreateConcreteDimensioningData();
                concreteDimensioningData.StartGradingPointKey = Key16.Parse("17306");
                concreteDimensioningData.EndGradingPointKey = Key16.Parse("17304");
                concreteDimensioningData.Factor = 1;
                concreteDimensioningData.Offset = 5;
                tableItemRefDimensioning.AddConcreteDimensioningData(concreteDimensioningData);
            }
            
            tableRefDimensioningTable.AddOrSet(tableItemRefDimensioning);
            // 18967 places formula 18900 on piece 67 across the three mirror pairs 17301/17302,
            // 17303/17304 and 17305/17306, with offsets -4, 4 and 8.
            tableItemRefDimensioning = tableRefDimensioningTable.CreateItem();
            tableItemRefDimensioning.IsHorizontal = true;
            tableItemRefDimensioning.FabricPieceKey = Key16.Parse("67");
            tableItemRefDimensioning.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItemRefDimensioning.Key = Key16.Parse("18967");
            tableItemRefDimensioning.FormulaKey = Key16.Parse("18900");
            {
                var sizeSpecificDimensioningData = tableItemRefDimensioning.CreateSizeSpecificDimensioningData();
                sizeSpecificDimensioningData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                tableItemRefDimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData);
            }
            {
                var concreteDimensioningData = tableItemRefDimensioning.CreateConcreteDimensioningData();
                concreteDimensioningData.StartGradingPointKey = Key16.Parse("17301");
                concreteDimensioningData.EndGradingPointKey = Key16.Parse("17302");
                concreteDimensioningData.Factor = 1;
                concreteDimensioningData.Offset = -4;
                tableItemRefDimensioning.AddConcreteDimensioningData(concreteDimensioningData);
            }
            {
                var concreteDimensioningData = tableItemRefDimensioning.CreateConcreteDimensioningData();
                concreteDimensioningData.StartGradingPointKey = Key16.Parse("17303");
                concreteDimensioningData.EndGradingPointKey = Key16.Parse("17304");
                concreteDimensioningData.Factor = 1;
                concreteDimensioningData.Offset = 4;
                tableItemRefDimensioning.AddConcreteDimensioningData(concreteDimensioningData);
            }
            {
                var concreteDimensioningData = tableItemRefDimensioning.CreateConcreteDimensioningData();
                concreteDimensioningData.StartGradingPointKey = Key16.Parse("17305");
                concreteDimensioningData.EndGradingPointKey = Key16.Parse("17306");
                concreteDimensioningData.Factor = 1;
                concreteDimensioningData.Offset = 8;
                tableItemRefDimensioning.AddConcreteDimensioningData(concreteDimensioningData);
            }
            
            tableRefDimensioningTable.AddOrSet(tableItemRefDimensioning);
            // 6267 is the piece-67 counterpart of 6265: measurement 6200, with spans from 17301 to
            // 17305, 17307 and 17308, each with offset -4.
            tableItemRefDimensioning = tableRefDimensioningTable.CreateItem();
            tableItemRefDimensioning.FabricPieceKey = Key16.Parse("67");
            tableItemRefDimensioning.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItemRefDimensioning.Key = Key16.Parse("6267");
            tableItemRefDimensioning.MeasurementKey = Key16.Parse("6200");
            {
                var sizeSpecificDimensioningData = tableItemRefDimensioning.CreateSizeSpecificDimensioningData();
                sizeSpecificDimensioningData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                tableItemRefDimensioning.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData);
            }
            {
                var concreteDimensioningData = tableItemRefDimensioning.CreateConcreteDimensioningData();
                concreteDimensioningData.StartGradingPointKey = Key16.Parse("17301");
                concreteDimensioningData.EndGradingPointKey = Key16.Parse("17305");
                concreteDimensioningData.Factor = 1;
                concreteDimensioningData.Offset = -4;
                tableItemRefDimensioning.AddConcreteDimensioningData(concreteDimensioningData);
            }
            {
                var concreteDimensioningData = tableItemRefDimensioning.CreateConcreteDimensioningData();
                concreteDimensioningData.StartGradingPointKey = Key16.Parse("17301");
                concreteDimensioningData.EndGradingPointKey = Key16.Parse("17307");
                concreteDimensioningData.Factor = 1;
                concreteDimensioningData.Offset = -4;
                tableItemRefDimensioning.AddConcreteDimensioningData(concreteDimensioningData);
            }
            {
                var concreteDimensioningData = tableItemRefDimensioning.CreateConcreteDimensioningData();
                concreteDimensioningData.StartGradingPointKey = Key16.Parse("17301");
                concreteDimensioningData.EndGradingPointKey = Key16.Parse("17308");
                concreteDimensioningData.Factor = 1;
                concreteDimensioningData.Offset = -4;
                tableItemRefDimensioning.AddConcreteDimensioningData(concreteDimensioningData);
            }
            
            tableRefDimensioningTable.AddOrSet(tableItemRefDimensioning);

            // Thirty grading points follow: eight on piece 52, thirteen on piece 65 and nine on
            // piece 67. Most carry a Mirror dependency on the vertical axis that names a partner,
            // and partners name each other both ways. Each odd key pairs with the next even key,
            // such as 2361/2362, 15311/15312 and 17307/17308. Items are not added in key order.
            ITableRefGradingPoint tableRefGradingPointTable = shapeData.Grading.TableGradingPoint;
            ITableItemRefGradingPoint tableItemRefGradingPoint = tableRefGradingPointTable.CreateItem();
            tableItemRefGradingPoint.FabricPieceKey = Key16.Parse("52");
            {
                // Dependencies are created by the item for a chosen kind, filled, then attached
                // with AddDependency. A Mirror dependency fills KindMirrorGradingPointMirrored; a
                // Position dependency fills KindPositionGradingPoint.
                var gradingPointDependencyRef = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
                gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("2364");
                tableItemRefGradingPoint.AddDependency(gradingPointDependencyRef);
            }
            tableItemRefGradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItemRefGradingPoint.Key = Key16.Parse("2363");
            
            tableRefGradingPointTable.AddOrSet(tableItemRefGradingPoint);
            tableItemRefGradingPoint = tableRefGradingPointTable.CreateItem();
            tableItemRefGradingPoint.FabricPieceKey = Key16.Parse("52");
            {
                var gradingPointDependencyRef = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
                gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("2366");
                tableItemRefGradingPoint.AddDependency(gradingPointDependencyRef);
            }
            tableItemRefGradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItemRefGradingPoint.Key = Key16.Parse("2365");
            
            tableRefGradingPointTable.AddOrSet(tableItemRefGradingPoint);
            // 2364 has two dependencies: its mirror partner 2363, and a vertical-axis Position
            // dependency naming 65483, the piece-52 origin point created next.
            tableItemRefGradingPoint = tableRefGradingPointTable.CreateItem();
            tableItemRefGradingPoint.FabricPieceKey = Key16.Parse("52");
            {
                var gradingPointDependencyRef = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
                gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("2363");
                tableItemRefGradingPoint.AddDependency(gradingPointDependencyRef);
            }
            tableItemRefGradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            {
                // This dependency is attached after ShapeTypeControlId is set, while in most items
                // the control id is set after the dependencies. The property and the dependency
                // list are set independently of each other.
                var gradingPointDependencyRef = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Position);
                gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                gradingPointDependencyRef.KindPositionGradingPoint = Key16.Parse("65483");
                tableItemRefGradingPoint.AddDependency(gradingPointDependencyRef);
            }
            tableItemRefGradingPoint.Key = Key16.Parse("2364");
            
            tableRefGradingPointTable.AddOrSet(tableItemRefGradingPoint);
            // 65483 is the origin point of piece 52. Each piece's origin key is 65535 minus the
            // piece key: 65535 - 52 = 65483, 65535 - 65 = 65470, 65535 - 67 = 65468. Origin points
            // set OriginKind.AtLeftAndTopBorder and have Position dependencies but no Mirror
            // dependency.
            tableItemRefGradingPoint = tableRefGradingPointTable.CreateItem();
            tableItemRefGradingPoint.FabricPieceKey = Key16.Parse("52");
            // This point and 2302 are the only two grading points given this second control id;
            // every other item in the template uses the id shared by the rest.
            tableItemRefGradingPoint.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
            tableItemRefGradingPoint.OriginKind = OriginKind.AtLeftAndTopBorder;
            {
                // The first Position dependency, on 2301, sets no Orientation. The second, on
                // 2364, is limited to the vertical axis, and 2364 names 65483 in the same way
                // above.
                var gradingPointDependencyRef = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Position);
                gradingPointDependencyRef.KindPositionGradingPoint = Key16.Parse("2301");
                tableItemRefGradingPoint.AddDependency(gradingPointDependencyRef);
            }
            {
                var gradingPointDependencyRef = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Position);
                gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                gradingPointDependencyRef.KindPositionGradingPoint = Key16.Parse("2364");
                tableItemRefGradingPoint.AddDependency(gradingPointDependencyRef);
            }
            tableItemRefGradingPoint.Key = Key16.Parse("65483");
            
            tableRefGradingPointTable.AddOrSet(tableItemRefGradingPoint);
            tableItemRefGradingPoint = tableRefGradingPointTable.CreateItem();
            tableItemRefGradingPoint.FabricPieceKey = Key16.Parse("52");
            {
                var gradingPointDependencyRef = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
                gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("2365");
                tableItemRefGradingPoint.AddDependency(gradingPointDependencyRef);
            }
            tableItemRefGradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItemRefGradingPoint.Key = Key16.Parse("2366");
            
            tableRefGradingPointTable.AddOrSet(tableItemRefGradingPoint);
            tableItemRefGradingPoint = tableRefGradingPointTable.CreateItem();
            tableItemRefGradingPoint.FabricPieceKey = Key16.Parse("52");
            {
                var gradingPointDependencyRef = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
                gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("2362");
                tableItemRefGradingPoint.AddDependency(gradingPointDependencyRef);
            }
            tableItemRefGradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItemRefGradingPoint.Key = Key16.Parse("2361");
            
            tableRefGradingPointTable.AddOrSet(tableItemRefGradingPoint);
            // Besides its mirror partner, 2362 takes a Position dependency on 2302, with no axis
            // limit set.
            tableItemRefGradingPoint = tableRefGradingPointTable.CreateItem();
            tableItemRefGradingPoint.FabricPieceKey = Key16.Parse("52");
            {
                var gradingPointDependencyRef = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
                gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("2361");
                tableItemRefGradingPoint.AddDependency(gradingPointDependencyRef);
            }
            tableItemRefGradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            {
                var gradingPointDependencyRef = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Position);
                gradingPointDependencyRef.KindPositionGradingPoint = Key16.Parse("2302");
                tableItemRefGradingPoint.AddDependency(gradingPointDependencyRef);
            }
            tableItemRefGradingPoint.Key = Key16.Parse("2362");
            
            tableRefGradingPointTable.AddOrSet(tableItemRefGradingPoint);
            // 2302 mirrors 2301 and takes a Position dependency on 2362, so 2302 and 2362 each
            // name the other as position reference.
            tableItemRefGradingPoint = tableRefGradingPointTable.CreateItem();
            tableItemRefGradingPoint.FabricPieceKey = Key16.Parse("52");
            {
                var gradingPointDependencyRef = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
                gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("2301");
                tableItemRefGradingPoint.AddDependency(gradingPointDependencyRef);
            }
            tableItemRefGradingPoint.ShapeTypeControlId = Guid.Parse("fab3e5c5-d239-47f2-90cf-18e681800a56");
            {
                var gradingPointDependencyRef = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Position);
                gradingPointDependencyRef.KindPositionGradingPoint = Key16.Parse("2362");
                tableItemRefGradingPoint.AddDependency(gradingPointDependencyRef);
            }
            tableItemRefGradingPoint.Key = Key16.Parse("2302");
            
            tableRefGradingPointTable.AddOrSet(tableItemRefGradingPoint);
            // 65470 is the origin of piece 65 (65535 - 65). Its only dependency names 15301, and
            // the piece-65 shape mark with key 1 is placed at it.
            tableItemRefGradingPoint = tableRefGradingPointTable.CreateItem();
            tableItemRefGradingPoint.FabricPieceKey = Key16.Parse("65");
            tableItemRefGradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItemRefGradingPoint.OriginKind = OriginKind.AtLeftAndTopBorder;
            {
                var gradingPointDependencyRef = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Position);
                gradingPointDependencyRef.KindPositionGradingPoint = Key16.Parse("15301");
                tableItemRefGradingPoint.AddDependency(gradingPointDependencyRef);
            }
            tableItemRefGradingPoint.Key = Key16.Parse("65470");
            
            tableRefGradingPointTable.AddOrSet(tableItemRefGradingPoint);
            tableItemRefGradingPoint = tableRefGradingPointTable.CreateItem();
            tableItemRefGradingPoint.FabricPieceKey = Key16.Parse("65");
            {
                var gradingPointDependencyRef = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
                gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("15302");
                tableItemRefGradingPoint.AddDependency(gradingPointDependencyRef);
            }
            tableItemRefGradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            {
                var gradingPointDependencyRef = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Position);
                gradingPointDependencyRef.KindPositionGradingPoint = Key16.Parse("65470");
                tableItemRefGradingPoint.AddDependency(gradingPointDependencyRef);
            }
            tableItemRefGradingPoint.Key = Key16.Parse("15301");
            
            tableRefGradingPointTable.AddOrSet(tableItemRefGradingPoint);
            tableItemRefGradingPoint = tableRefGradingPointTable.CreateItem();
            tableItemRefGradingPoint.FabricPieceKey = Key16.Parse("65");
            {
                var gradingPointDependencyRef = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
                gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("15304");
                tableItemRefGradingPoint.AddDependency(gradingPointDependencyRef);
            }
            tableItemRefGradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItemRefGradingPoint.Key = Key16.Parse("15303");
            
            tableRefGradingPointTable.AddOrSet(tableItemRefGradingPoint);
            tableItemRefGradingPoint = tableRefGradingPointTable.CreateItem();
            tableItemRefGradingPoint.FabricPieceKey = Key16.Parse("65");
            {
                var gradingPointDependencyRef = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
                gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("15301");
                tableItemRefGradingPoint.AddDependency(gradingPointDependencyRef);
            }
            tableItemRefGradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItemRefGradingPoint.Key = Key16.Parse("15302");
            
            tableRefGradingPointTable.AddOrSet(tableItemRefGradingPoint);
            tableItemRefGradingPoint = tableRefGradingPointTable.CreateItem();
            tableItemRefGradingPoint.FabricPieceKey = Key16.Parse("65");
            {
                var gradingPointDependencyRef = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
                gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("15303");
                tableItemRefGradingPoint.AddDependency(gradingPointDependencyRef);
            }
            tableItemRefGradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItemRefGradingPoint.Key = Key16.Parse("15304");
            
            tableRefGradingPointTable.AddOrSet(tableItemRefGradingPoint);
            // 15305 starts the 18265 span and the last 16565 span, and ends the first 6265 span.
            tableItemRefGradingPoint = tableRefGradingPointTable.CreateItem();
            tableItemRefGradingPoint.FabricPieceKey = Key16.Parse("65");
            {
                var gradingPointDependencyRef = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
                gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("15306");
                tableItemRefGradingPoint.AddDependency(gradingPointDependencyRef);
            }
            tableItemRefGradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItemRefGradingPoint.Key = Key16.Parse("15305");
            
            tableRefGradingPointTable.AddOrSet(tableItemRefGradingPoint);
            tableItemRefGradingPoint = tableRefGradingPointTable.CreateItem();
            tableItemRefGradingPoint.FabricPieceKey = Key16.Parse("65");
            {
                var gradingPointDependencyRef = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
                gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("15305");
                tableItemRefGradingPoint.AddDependency(gradingPointDependencyRef);
            }
            tableItemRefGradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItemRefGradingPoint.Key = Key16.Parse("15306");
            
            tableRefGradingPointTable.AddOrSet(tableItemRefGradingPoint);
            tableItemRefGradingPoint = tableRefGradingPointTable.CreateItem();
            tableItemRefGradingPoint.FabricPieceKey = Key16.Parse("65");
            {
                var gradingPointDependencyRef = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
                gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("15308");
                tableItemRefGradingPoint.AddDependency(gradingPointDependencyRef);
            }
            tableItemRefGradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItemRefGradingPoint.Key = Key16.Parse("15307");
            
            tableRefGradingPointTable.AddOrSet(tableItemRefGradingPoint);
            tableItemRefGradingPoint = tableRefGradingPointTable.CreateItem();
            tableItemRefGradingPoint.FabricPieceKey = Key16.Parse("65");
            {
                var gradingPointDependencyRef = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
                gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("15307");
                tableItemRefGradingPoint.AddDependency(gradingPointDependencyRef);
            }
            tableItemRefGradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItemRefGradingPoint.Key = Key16.Parse("15308");
            
            tableRefGradingPointTable.AddOrSet(tableItemRefGradingPoint);
            tableItemRefGradingPoint = tableRefGradingPointTable.CreateItem();
            tableItemRefGradingPoint.FabricPieceKey = Key16.Parse("65");
            {
                var gradingPointDependencyRef = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
                gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("15310");
                tableItemRefGradingPoint.AddDependency(gradingPointDependencyRef);
            }
            tableItemRefGradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItemRefGradingPoint.Key = Key16.Parse("15309");
            
            tableRefGradingPointTable.AddOrSet(tableItemRefGradingPoint);
            tableItemRefGradingPoint = tableRefGradingPointTable.CreateItem();
            tableItemRefGradingPoint.FabricPieceKey = Key16.Parse("65");
            {
                var gradingPointDependencyRef = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
                gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("15309");
                tableItemRefGradingPoint.AddDependency(gradingPointDependencyRef);
            }
            tableItemRefGradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItemRefGradingPoint.Key = Key16.Parse("15310");
            
            tableRefGradingPointTable.AddOrSet(tableItemRefGradingPoint);
            tableItemRefGradingPoint = tableRefGradingPointTable.CreateItem();
            tableItemRefGradingPoint.FabricPieceKey = Key16.Parse("65");
            {
                var gradingPointDependencyRef = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
                gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("15312");
                tableItemRefGradingPoint.AddDependency(gradingPointDependencyRef);
            }
            tableItemRefGradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItemRefGradingPoint.Key = Key16.Parse("15311");
            
            tableRefGradingPointTable.AddOrSet(tableItemRefGradingPoint);
            tableItemRefGradingPoint = tableRefGradingPointTable.CreateItem();
            tableItemRefGradingPoint.FabricPieceKey = Key16.Parse("65");
            {
                var gradingPointDependencyRef = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
                gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("15311");
                tableItemRefGradingPoint.AddDependency(gradingPointDependencyRef);
            }
            tableItemRefGradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItemRefGradingPoint.Key = Key16.Parse("15312");
            
            tableRefGradingPointTable.AddOrSet(tableItemRefGradingPoint);
            // 65468 is the origin of piece 67 (65535 - 67). The piece-67 mark with key 1 is placed
            // at it.
            tableItemRefGradingPoint = tableRefGradingPointTable.CreateItem();
            tableItemRefGradingPoint.FabricPieceKey = Key16.Parse("67");
            tableItemRefGradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItemRefGradingPoint.OriginKind = OriginKind.AtLeftAndTopBorder;
            {
                var gradingPointDependencyRef = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Position);
                gradingPointDependencyRef.KindPositionGradingPoint = Key16.Parse("17301");
                tableItemRefGradingPoint.AddDependency(gradingPointDependencyRef);
            }
            tableItemRefGradingPoint.Key = Key16.Parse("65468");
            
            tableRefGradingPointTable.AddOrSet(tableItemRefGradingPoint);
            // 17301 mirrors 17302 and is positioned by the origin 65468, the same pairing as 15301
            // and 65470 on piece 65.
            tableItemRefGradingPoint = tableRefGradingPointTable.CreateItem();
            tableItemRefGradingPoint.FabricPieceKey = Key16.Parse("67");
            {
                var gradingPointDependencyRef = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
                gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("17302");
                tableItemRefGradingPoint.AddDependency(gradingPointDependencyRef);
            }
            tableItemRefGradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            {
                var gradingPointDependencyRef = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Position);
                gradingPointDependencyRef.KindPositionGradingPoint = Key16.Parse("65468");
                tableItemRefGradingPoint.AddDependency(gradingPointDependencyRef);
            }
            tableItemRefGradingPoint.Key = Key16.Parse("17301");
            
            tableRefGradingPointTable.AddOrSet(tableItemRefGradingPoint);
            tableItemRefGradingPoint = tableRefGradingPointTable.CreateItem();
            tableItemRefGradingPoint.FabricPieceKey = Key16.Parse("67");
            {
                var gradingPointDependencyRef = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
                gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("17304");
                tableItemRefGradingPoint.AddDependency(gradingPointDependencyRef);
            }
            tableItemRefGradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItemRefGradingPoint.Key = Key16.Parse("17303");
            
            tableRefGradingPointTable.AddOrSet(tableItemRefGradingPoint);
            tableItemRefGradingPoint = tableRefGradingPointTable.CreateItem();
            tableItemRefGradingPoint.FabricPieceKey = Key16.Parse("67");
            {
                var gradingPointDependencyRef = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
                gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("17301");
                tableItemRefGradingPoint.AddDependency(gradingPointDependencyRef);
            }
            tableItemRefGradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItemRefGradingPoint.Key = Key16.Parse("17302");
            
            tableRefGradingPointTable.AddOrSet(tableItemRefGradingPoint);
            // 17304 ends the 7667 span and the second 18967 span.
            tableItemRefGradingPoint = tableRefGradingPointTable.CreateItem();
            tableItemRefGradingPoint.FabricPieceKey = Key16.Parse("67");
            {
                var gradingPointDependencyRef = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
                gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("17303");
                tableItemRefGradingPoint.AddDependency(gradingPointDependencyRef);
            }
            tableItemRefGradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItemRefGradingPoint.Key = Key16.Parse("17304");
            
            tableRefGradingPointTable.AddOrSet(tableItemRefGradingPoint);
            tableItemRefGradingPoint = tableRefGradingPointTable.CreateItem();
            tableItemRefGradingPoint.FabricPieceKey = Key16.Parse("67");
            {
                var gradingPointDependencyRef = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
                gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("17306");
                tableItemRefGradingPoint.AddDependency(gradingPointDependencyRef);
            }
            tableItemRefGradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItemRefGradingPoint.Key = Key16.Parse("17305");
            
            tableRefGradingPointTable.AddOrSet(tableItemRefGradingPoint);
            // 17306 starts the 7667 span and ends the last 18967 span.
            tableItemRefGradingPoint = tableRefGradingPointTable.CreateItem();
            tableItemRefGradingPoint.FabricPieceKey = Key16.Parse("67");
            {
                var gradingPointDependencyRef = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
                gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("17305");
                tableItemRefGradingPoint.AddDependency(gradingPointDependencyRef);
            }
            tableItemRefGradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItemRefGradingPoint.Key = Key16.Parse("17306");
            
            tableRefGradingPointTable.AddOrSet(tableItemRefGradingPoint);
            tableItemRefGradingPoint = tableRefGradingPointTable.CreateItem();
            tableItemRefGradingPoint.FabricPieceKey = Key16.Parse("67");
            {
                var gradingPointDependencyRef = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
                gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("17308");
                tableItemRefGradingPoint.AddDependency(gradingPointDependencyRef);
            }
            tableItemRefGradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItemRefGradingPoint.Key = Key16.Parse("17307");
            
            tableRefGradingPointTable.AddOrSet(tableItemRefGradingPoint);
            // 17308 completes the four piece-67 pairs and ends the last 6267 span.
            tableItemRefGradingPoint = tableRefGradingPointTable.CreateItem();
            tableItemRefGradingPoint.FabricPieceKey = Key16.Parse("67");
            {
                var gradingPointDependencyRef = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
                gradingPointDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                gradingPointDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("17307");
                tableItemRefGradingPoint.AddDependency(gradingPointDependencyRef);
            }
            tableItemRefGradingPoint.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItemRefGradingPoint.Key = Key16.Parse("17308");
            
            tableRefGradingPointTable.AddOrSet(tableItemRefGradingPoint);

            // Two fabric piece entries are created, for keys 65 and 67. Both share linking row
            // stitch length key 4200, the BelowLinkBorder position, and the same protection-row
            // and fill identifiers.
            ITableRefFabricPiece tableRefFabricPieceTable = shapeData.Grading.TableFabricPiece;
            ITableItemRefFabricPiece tableItemRefFabricPiece = tableRefFabricPieceTable.CreateItem();
            // Piece 65 is a Single shape with PositionAtBody set to Right. Its vertical reference
            // is 15303, one of the IsStartForMainLine points.
            tableItemRefFabricPiece.ShapeKind = SingleShapeKind.Single;
            tableItemRefFabricPiece.PositionAtBody = SingleShapePositionAtBody.Right;
            tableItemRefFabricPiece.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItemRefFabricPiece.VerticalReferenceGradingPointKey = Key16.Parse("15303");
            tableItemRefFabricPiece.LinkingRowStitchLengthKey = Key16.Parse("4200");
            tableItemRefFabricPiece.LinkingRowPosition = LinkingRowPositionKind.BelowLinkBorder;
            // ProtectionRowsRef is a sub-object reached through the item, so its two identifiers
            // are set on it in place rather than assigned as a new object.
            tableItemRefFabricPiece.ProtectionRowsRef.WithCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("89daf70e-31a5-471b-acd0-0c801bcc22b1");
            tableItemRefFabricPiece.ProtectionRowsRef.WithoutCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("bc9b7399-2988-4d39-b70c-bdb283586409");
            tableItemRefFabricPiece.FillKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("2d8cf4ba-6604-4f39-aeac-216c032b581c");
            tableItemRefFabricPiece.Key = Key16.Parse("65");
            // Name uses the same gid: form as the formula descriptions and is stored as given.
            tableItemRefFabricPiece.Name = "gid:{933953e6-e20e-4230-9eb8-803adc0381a0}";
            
            tableRefFabricPieceTable.AddOrSet(tableItemRefFabricPiece);
            tableItemRefFabricPiece = tableRefFabricPieceTable.CreateItem();
            // Piece 67 is a Ribbing shape with CountOfPiecesToKnit 2. Unlike piece 65, it sets no
            // PositionAtBody.
            tableItemRefFabricPiece.ShapeKind = SingleShapeKind.Ribbing;
            tableItemRefFabricPiece.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
            tableItemRefFabricPiece.VerticalReferenceGradingPointKey = Key16.Parse("17303");
            tableItemRefFabricPiece.CountOfPiecesToKnit = 2;
            tableItemRefFabricPiece.LinkingRowStitchLengthKey = Key16.Parse("4200");
            tableItemRefFabricPiece.LinkingRowPosition = LinkingRowPositionKind.BelowLinkBorder;
            tableItemRefFabricPiece.ProtectionRowsRef.WithCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("89daf70e-31a5-471b-acd0-0c801bcc22b1");
            tableItemRefFabricPiece.ProtectionRowsRef.WithoutCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("bc9b7399-2988-4d39-b70c-bdb283586409");
            tableItemRefFabricPiece.FillKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("2d8cf4ba-6604-4f39-aeac-216c032b581c");
            tableItemRefFabricPiece.Key = Key16.Parse("67");
            tableItemRefFabricPiece.Name = "gid:{a02681f2-7730-44b7-a90d-eacadef83e1b}";
            
            tableRefFabricPieceTable.AddOrSet(tableItemRefFabricPiece);

            // The measurement sequence is stored as a List<Key16> under the name
            // MeasurementSequence, and 18900 is appended to whatever the list already holds.
            CustomMetaDataItem customMetaData = shapeData.MetaData.GetCustomMetaData("MeasurementSequence");
            // If the collection has no such entry, a fresh item wrapping an empty list is made.
            // That wrapper is never stored; only its list is reused below.
            if (customMetaData == null)
            {
                customMetaData = new CustomMetaDataItem {Value = new System.Collections.Generic.List<Key16>()};
            }
            // The as cast gives null when Value is not a List<Key16>, and AddRange would then
            // throw. Any existing entry must therefore hold exactly that list type.
            System.Collections.Generic.List<Key16> list = customMetaData.Value as System.Collections.Generic.List<Key16>;
            // A list allows duplicates, so each call appends another 18900 even when it is already
            // present. The ushort cast builds the key from a number instead of parsing text.
            list.AddRange(new[] { new Key16((ushort)(18900)), });
            // The entry is stored again as a new item around the same list object. This also
            // covers the case where the wrapper was created above and never stored.
            shapeData.MetaData.SetCustomMetaData("MeasurementSequence", new CustomMetaDataItem { Value = list });

            // Looks up the base size by the id used throughout; the lambda parses the literal once
            // for each size it checks.
            IShapeSizeData shapeSizeData = shapeData.ShapeSizes.FirstOrDefault(size => size.Id == Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));
            // If no size has that id, one is created, named M, marked as base and given the id, so
            // it matches every size-specific record written above.
            if (shapeSizeData == null)
            {
                shapeSizeData = shapeData.CreateShapeSize("M");
                shapeSizeData.IsBase = true;
                shapeSizeData.Id = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                
            }
            // The piece-52 single shape must already exist on this size. Otherwise FirstOrDefault
            // returns null and reading BaseShapeElement on the next line throws. The match
            // compares the raw numeric key with 52.
            var shapeData1 = shapeSizeData.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 52);
            IShapeElementData shapeElementData = shapeData1.BaseShapeElement;
            // In the key scheme of this file, left lines sit on odd hundreds and right-half lines
            // on even hundreds. So k.Key % 200 == 0 finds the first even-hundred key: 30100 % 200
            // = 100, 30200 % 200 = 0. If none matches, key holds the Key16 default value.
            var key = shapeElementData.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
            shapeElementData.InsertShapeLineKey(new Key16(36500), key, false);
            shapeElementData.InsertShapeLineKey(new Key16(36300), key, false);
            shapeElementData.InsertShapeLineKey(new Key16(36100), key, false);
            shapeElementData.AddShapeLineKey(new Key16(36600));
            shapeElementData.AddShapeLineKey(new Key16(36400));
            shapeElementData.AddShapeLineKey(new Key16(36200));
            // The piece-52 lines go into the existing shape's own table, TableShapeLine of
            // shapeData1, not into a newly created shape.
            ITableRefShapeLine tableRefShapeLineTable = shapeData1.TableShapeLine;
            ITableItemRefShapeLine tableItemRefShapeLine = tableRefShapeLineTable.CreateItem();
            // 36500 and 36600 form a narrowing pair on grading points 2365 and 2366. They differ
            // only in LineLocationForMainLine, set for 36600 alone, and in ItemColor.
            tableItemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
            tableItemRefShapeLine.LineSteppingXInStitches = 0;
            tableItemRefShapeLine.LineSteppingYInStitches = 0;
            tableItemRefShapeLine.SteppingFactor = 0;
            // Both axes shrink by 10 stitches, given in cm as -2.5 horizontally and -2 vertically.
            tableItemRefShapeLine.LineSizeXInStitches = -10;
            tableItemRefShapeLine.LineSizeYInStitches = -10;
            tableItemRefShapeLine.LineSizeXInCm = -2.5;
            tableItemRefShapeLine.LineSizeYInCm = -2;
            tableItemRefShapeLine.SteppingFactorHandKnitting = 0;
            tableItemRefShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            tableItemRefShapeLine.IsDynamicLineFunction = true;
            tableItemRefShapeLine.GradingPointKey = Key16.Parse("2365");
            // The step width, minimum step height and minimum end step height are 2 each. These
            // curve parameters are set only on the two narrowing lines.
            tableItemRefShapeLine.CurveParameterForMainLine.StepWidthNarrowing = 2;
            tableItemRefShapeLine.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
            tableItemRefShapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
            tableItemRefShapeLine.Key = Key16.Parse("36500");
            // ItemColor takes a # followed by eight hex digits. Left and right lines of a pair
            // often get different colors, as 36500 and 36600 do.
            tableItemRefShapeLine.ItemColor = new DataColor("#ff80c0c0");
            
            tableRefShapeLineTable.AddOrSet(tableItemRefShapeLine);
            tableItemRefShapeLine = tableRefShapeLineTable.CreateItem();
            tableItemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
            // RightHalf is what separates this line from 36500; the stepping, sizes and curve
            // values are copied unchanged.
            tableItemRefShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            tableItemRefShapeLine.LineSteppingXInStitches = 0;
            tableItemRefShapeLine.LineSteppingYInStitches = 0;
            tableItemRefShapeLine.SteppingFactor = 0;
            tableItemRefShapeLine.LineSizeXInStitches = -10;
            tableItemRefShapeLine.LineSizeYInStitches = -10;
            tableItemRefShapeLine.LineSizeXInCm = -2.5;
            tableItemRefShapeLine.LineSizeYInCm = -2;
            tableItemRefShapeLine.SteppingFactorHandKnitting = 0;
            tableItemRefShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            tableItemRefShapeLine.IsDynamicLineFunction = true;
            tableItemRefShapeLine.GradingPointKey = Key16.Parse("2366");
            tableItemRefShapeLine.CurveParameterForMainLine.StepWidthNarrowing = 2;
            tableItemRefShapeLine.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
            tableItemRefShapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
            tableItemRefShapeLine.Key = Key16.Parse("36600");
            tableItemRefShapeLine.ItemColor = new DataColor("#ffff40c0");
            
            tableRefShapeLineTable.AddOrSet(tableItemRefShapeLine);
            // 36300 and 36400 are a bind-off pair on 2363 and 2364. Both have 38 stitches of
            // vertical stepping, a horizontal size of 5 stitches or 2 cm, and the same
            // BindOffKnittingElement id.
            tableItemRefShapeLine = tableRefShapeLineTable.CreateItem();
            tableItemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            tableItemRefShapeLine.LineSteppingXInStitches = 0;
            tableItemRefShapeLine.LineSteppingYInStitches = 38;
            tableItemRefShapeLine.LineSizeXInStitches = 5;
            tableItemRefShapeLine.LineSizeYInStitches = 0;
            tableItemRefShapeLine.LineSizeXInCm = 2;
            tableItemRefShapeLine.LineSizeYInCm = 0;
            tableItemRefShapeLine.SteppingFactorHandKnitting = 0;
            tableItemRefShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
            tableItemRefShapeLine.IsDynamicLineFunction = true;
            tableItemRefShapeLine.BindOffKnittingElement = UnionKeKeyOrId.Parse("a25a32c6-7a75-421e-9728-eeb5aa642bc3");
            tableItemRefShapeLine.GradingPointKey = Key16.Parse("2363");
            tableItemRefShapeLine.Key = Key16.Parse("36300");
            tableItemRefShapeLine.ItemColor = new DataColor("#ffc04000");
            
            tableRefShapeLineTable.AddOrSet(tableItemRefShapeLine);
            tableItemRefShapeLine = tableRefShapeLineTable.CreateItem();
            tableItemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            tableItemRefShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            tableItemRefShapeLine.LineSteppingXInStitches = 0;
            tableItemRefShapeLine.LineSteppingYInStitches = 38;
            tableItemRefShapeLine.LineSizeXInStitches = 5;
            tableItemRefShapeLine.LineSizeYInStitches = 0;
            tableItemRefShapeLine.LineSizeXInCm = 2;
            tableItemRefShapeLine.LineSizeYInCm = 0;
            tableItemRefShapeLine.SteppingFactorHandKnitting = 0;
            tableItemRefShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
            tableItemRefShapeLine.IsDynamicLineFunction = true;
            tableItemRefShapeLine.BindOffKnittingElement = UnionKeKeyOrId.Parse("a25a32c6-7a75-421e-9728-eeb5aa642bc3");
            tableItemRefShapeLine.GradingPointKey = Key16.Parse("2364");
            tableItemRefShapeLine.Key = Key16.Parse("36400");
            tableItemRefShapeLine.ItemColor = new DataColor("#ff8c632b");
            
            tableRefShapeLineTable.AddOrSet(tableItemRefShapeLine);
            // 36100 and 36200 on 2361 and 2362 set no ShapeLineFunctionType. Their vertical size
            // of -36 stitches matches -12 cm at three stitches per cm.
            tableItemRefShapeLine = tableRefShapeLineTable.CreateItem();
            tableItemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            tableItemRefShapeLine.LineSteppingXInStitches = 0;
            tableItemRefShapeLine.LineSteppingYInStitches = 38;
            tableItemRefShapeLine.LineSizeXInStitches = 0;
            tableItemRefShapeLine.LineSizeYInStitches = -36;
            tableItemRefShapeLine.LineSizeXInCm = 0;
            tableItemRefShapeLine.LineSizeYInCm = -12;
            tableItemRefShapeLine.SteppingFactorHandKnitting = 0;
            tableItemRefShapeLine.IsDynamicLineFunction = true;
            tableItemRefShapeLine.GradingPointKey = Key16.Parse("2361");
            tableItemRefShapeLine.Key = Key16.Parse("36100");
            tableItemRefShapeLine.ItemColor = new DataColor("#ffc04000");
            
            tableRefShapeLineTable.AddOrSet(tableItemRefShapeLine);
            tableItemRefShapeLine = tableRefShapeLineTable.CreateItem();
            tableItemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            tableItemRefShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            tableItemRefShapeLine.LineSteppingXInStitches = 0;
            tableItemRefShapeLine.LineSteppingYInStitches = 38;
            tableItemRefShapeLine.LineSizeXInStitches = 0;
            tableItemRefShapeLine.LineSizeYInStitches = -36;
            tableItemRefShapeLine.LineSizeXInCm = 0;
            tableItemRefShapeLine.LineSizeYInCm = -12;
            tableItemRefShapeLine.SteppingFactorHandKnitting = 0;
            tableItemRefShapeLine.IsDynamicLineFunction = true;
            tableItemRefShapeLine.GradingPointKey = Key16.Parse("2362");
            tableItemRefShapeLine.Key = Key16.Parse("36200");
            tableItemRefShapeLine.ItemColor = new DataColor("#ff8c632b");
            
            tableRefShapeLineTable.AddOrSet(tableItemRefShapeLine);

            // A new single shape for piece 65 is created on the base size. CreateBaseShapeElement
            // runs before BaseShapeElement is read, and the piece-67 shape below follows the same
            // order.
            ISingleShapeData singleShapeData = shapeData.CreateNewSingleShape(shapeSizeData);
            singleShapeData.CreateBaseShapeElement();
            // Both new shapes get the same SetDimension(150, 190) call and ShapeInputType.Grading.
            singleShapeData.SetDimension(150, 190);
            singleShapeData.ShapeInputType = ShapeInputType.Grading;
            singleShapeData.FabricPieceKey = Key16.Parse("65");
            IShapeElementData shapeElementData1 = singleShapeData.BaseShapeElement;
            // GeometryMirrorType is None. Instead, each left line has an explicit partner with
            // LineLocation.RightHalf: odd hundreds on the left (30100), even hundreds on the right
            // (30200).
            shapeElementData1.GeometryMirrorType = MirrorKind.None;
            // Key order on the element: the six odd-hundred keys 30100 to 31100 first, then the
            // six even-hundred keys 30200 to 31200.
            shapeElementData1.AddShapeLineKey(new Key16(30100));
            shapeElementData1.AddShapeLineKey(new Key16(30300));
            shapeElementData1.AddShapeLineKey(new Key16(30500));
            shapeElementData1.AddShapeLineKey(new Key16(30700));
            shapeElementData1.AddShapeLineKey(new Key16(30900));
            shapeElementData1.AddShapeLineKey(new Key16(31100));
            shapeElementData1.AddShapeLineKey(new Key16(30200));
            shapeElementData1.AddShapeLineKey(new Key16(30400));
            shapeElementData1.AddShapeLineKey(new Key16(30600));
            shapeElementData1.AddShapeLineKey(new Key16(30800));
            shapeElementData1.AddShapeLineKey(new Key16(31000));
            shapeElementData1.AddShapeLineKey(new Key16(31200));
            // Shape lines for piece 65 go into the new shape's own TableShapeLine. The piece-67
            // shape below fills its own table, reusing keys 30100 to 30800.
            ITableRefShapeLine tableRefShapeLine = singleShapeData.TableShapeLine;
            tableItemRefShapeLine = tableRefShapeLine.CreateItem();
            tableItemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            // Stepping and size are both 72 stitches, which is 24 cm at three stitches per cm (72
            // / 24 = 3). Several lines below keep the same ratio.
            tableItemRefShapeLine.LineSteppingXInStitches = 72;
            tableItemRefShapeLine.LineSteppingYInStitches = 0;
            tableItemRefShapeLine.LineSizeXInStitches = 72;
            tableItemRefShapeLine.LineSizeYInStitches = 0;
            tableItemRefShapeLine.LineSizeXInCm = 24;
            tableItemRefShapeLine.LineSizeYInCm = 0;
            tableItemRefShapeLine.SteppingFactorHandKnitting = 0;
            tableItemRefShapeLine.IsDynamicLineFunction = true;
            tableItemRefShapeLine.GradingPointKey = Key16.Parse("15301");
            tableItemRefShapeLine.Key = Key16.Parse("30100");
            // The fade-out width and filling key, and the stitch-length border widths and keys,
            // are written with the same values on every line of both new shapes.
            tableItemRefShapeLine.FadeOut.Width = 0;
            tableItemRefShapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            tableItemRefShapeLine.StitchLengthBorderWidthFront = 0;
            tableItemRefShapeLine.StitchLengthBorderWidthRear = 0;
            tableItemRefShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
            tableItemRefShapeLine.StitchLengthBorderKeyRear = Key16.Empty;
            tableRefShapeLine.AddOrSet(tableItemRefShapeLine);
            // 30200 is the right-half partner of 30100, on 15302, with identical geometry; only
            // ItemColor is added.
            tableItemRefShapeLine = tableRefShapeLine.CreateItem();
            tableItemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            tableItemRefShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            tableItemRefShapeLine.LineSteppingXInStitches = 72;
            tableItemRefShapeLine.LineSteppingYInStitches = 0;
            tableItemRefShapeLine.LineSizeXInStitches = 72;
            tableItemRefShapeLine.LineSizeYInStitches = 0;
            tableItemRefShapeLine.LineSizeXInCm = 24;
            tableItemRefShapeLine.LineSizeYInCm = 0;
            tableItemRefShapeLine.SteppingFactorHandKnitting = 0;
            tableItemRefShapeLine.IsDynamicLineFunction = true;
            tableItemRefShapeLine.GradingPointKey = Key16.Parse("15302");
            tableItemRefShapeLine.Key = Key16.Parse("30200");
            tableItemRefShapeLine.ItemColor = new DataColor("#ffffffa4");
            tableItemRefShapeLine.FadeOut.Width = 0;
            tableItemRefShapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            tableItemRefShapeLine.StitchLengthBorderWidthFront = 0;
            tableItemRefShapeLine.StitchLengthBorderWidthRear = 0;
            tableItemRefShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
            tableItemRefShapeLine.StitchLengthBorderKeyRear = Key16.Empty;
            tableRefShapeLine.AddOrSet(tableItemRefShapeLine);
            // 30300 and 30400 are the only pair on piece 65 flagged IsStartForMainLine. They rise
            // 6 stitches, or 2 cm.
            tableItemRefShapeLine = tableRefShapeLine.CreateItem();
            tableItemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            tableItemRefShapeLine.LineSteppingXInStitches = 0;
            tableItemRefShapeLine.LineSteppingYInStitches = 6;
            tableItemRefShapeLine.LineSizeXInStitches = 0;
            tableItemRefShapeLine.LineSizeYInStitches = 6;
            tableItemRefShapeLine.LineSizeXInCm = 0;
            tableItemRefShapeLine.LineSizeYInCm = 2;
            tableItemRefShapeLine.SteppingFactorHandKnitting = 0;
            tableItemRefShapeLine.IsDynamicLineFunction = true;
            tableItemRefShapeLine.GradingPointKey = Key16.Parse("15303");
            tableItemRefShapeLine.IsStartForMainLine = true;
            tableItemRefShapeLine.Key = Key16.Parse("30300");
            tableItemRefShapeLine.FadeOut.Width = 0;
            tableItemRefShapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            tableItemRefShapeLine.StitchLengthBorderWidthFront = 0;
            tableItemRefShapeLine.StitchLengthBorderWidthRear = 0;
            tableItemRefShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
            tableItemRefShapeLine.StitchLengthBorderKeyRear = Key16.Empty;
            tableRefShapeLine.AddOrSet(tableItemRefShapeLine);
            tableItemRefShapeLine = tableRefShapeLine.CreateItem();
            tableItemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            tableItemRefShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            tableItemRefShapeLine.LineSteppingXInStitches = 0;
            tableItemRefShapeLine.LineSteppingYInStitches = 6;
            tableItemRefShapeLine.LineSizeXInStitches = 0;
            tableItemRefShapeLine.LineSizeYInStitches = 6;
            tableItemRefShapeLine.LineSizeXInCm = 0;
            tableItemRefShapeLine.LineSizeYInCm = 2;
            tableItemRefShapeLine.SteppingFactorHandKnitting = 0;
            tableItemRefShapeLine.IsDynamicLineFunction = true;
            tableItemRefShapeLine.GradingPointKey = Key16.Parse("15304");
            tableItemRefShapeLine.IsStartForMainLine = true;
            tableItemRefShapeLine.Key = Key16.Parse("30400");
            tableItemRefShapeLine.ItemColor = new DataColor("#ffffffa4");
            tableItemRefShapeLine.FadeOut.Width = 0;
            tableItemRefShapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            tableItemRefShapeLine.StitchLengthBorderWidthFront = 0;
            tableItemRefShapeLine.StitchLengthBorderWidthRear = 0;
            tableItemRefShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
            tableItemRefShapeLine.StitchLengthBorderKeyRear = Key16.Empty;
            tableRefShapeLine.AddOrSet(tableItemRefShapeLine);
            // 30500 and 30600 rise 3 stitches, or 1 cm, again at three stitches per cm.
            tableItemRefShapeLine = tableRefShapeLine.CreateItem();
            tableItemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            tableItemRefShapeLine.LineSteppingXInStitches = 0;
            tableItemRefShapeLine.LineSteppingYInStitches = 3;
            tableItemRefShapeLine.LineSizeXInStitches = 0;
            tableItemRefShapeLine.LineSizeYInStitches = 3;
            tableItemRefShapeLine.LineSizeXInCm = 0;
            tableItemRefShapeLine.LineSizeYInCm = 1;
            tableItemRefShapeLine.SteppingFactorHandKnitting = 0;
            tableItemRefShapeLine.IsDynamicLineFunction = true;
            tableItemRefShapeLine.GradingPointKey = Key16.Parse("15305");
            tableItemRefShapeLine.Key = Key16.Parse("30500");
            tableItemRefShapeLine.ItemColor = new DataColor("#ff4040e0");
            tableItemRefShapeLine.FadeOut.Width = 0;
            tableItemRefShapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            tableItemRefShapeLine.StitchLengthBorderWidthFront = 0;
            tableItemRefShapeLine.StitchLengthBorderWidthRear = 0;
            tableItemRefShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
            tableItemRefShapeLine.StitchLengthBorderKeyRear = Key16.Empty;
            tableRefShapeLine.AddOrSet(tableItemRefShapeLine);
            tableItemRefShapeLine = tableRefShapeLine.CreateItem();
            tableItemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            tableItemRefShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            tableItemRefShapeLine.LineSteppingXInStitches = 0;
            tableItemRefShapeLine.LineSteppingYInStitches = 3;
            tableItemRefShapeLine.LineSizeXInStitches = 0;
            tableItemRefShapeLine.LineSizeYInStitches = 3;
            tableItemRefShapeLine.LineSizeXInCm = 0;
            tableItemRefShapeLine.LineSizeYInCm = 1;
            tableItemRefShapeLine.SteppingFactorHandKnitting = 0;
            tableItemRefShapeLine.IsDynamicLineFunction = true;
            tableItemRefShapeLine.GradingPointKey = Key16.Parse("15306");
            tableItemRefShapeLine.Key = Key16.Parse("30600");
            tableItemRefShapeLine.ItemColor = new DataColor("#ff408080");
            tableItemRefShapeLine.FadeOut.Width = 0;
            tableItemRefShapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            tableItemRefShapeLine.StitchLengthBorderWidthFront = 0;
            tableItemRefShapeLine.StitchLengthBorderWidthRear = 0;
            tableItemRefShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
            tableItemRefShapeLine.StitchLengthBorderKeyRear = Key16.Empty;
            tableRefShapeLine.AddOrSet(tableItemRefShapeLine);
            // From 30700 on, lines set ShapeLineFunctionType.WithoutFunction and leave
            // IsDynamicLineFunction unset. Their stepping of -48 stitches differs from their size
            // of -30 stitches, whereas in the lines above stepping and size match.
            tableItemRefShapeLine = tableRefShapeLine.CreateItem();
            tableItemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            tableItemRefShapeLine.LineSteppingXInStitches = -48;
            tableItemRefShapeLine.LineSteppingYInStitches = 0;
            tableItemRefShapeLine.LineSizeXInStitches = -30;
            tableItemRefShapeLine.LineSizeYInStitches = 0;
            tableItemRefShapeLine.LineSizeXInCm = -10.2;
            tableItemRefShapeLine.LineSizeYInCm = 0;
            tableItemRefShapeLine.SteppingFactorHandKnitting = 0;
            tableItemRefShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            tableItemRefShapeLine.GradingPointKey = Key16.Parse("15307");
            // Links this line to mark 10001, which is created below in the same shape's mark table
            // under that key.
            tableItemRefShapeLine.AddShapeMarkKey(new Key16(10001));
            tableItemRefShapeLine.Key = Key16.Parse("30700");
            tableItemRefShapeLine.ItemColor = new DataColor("#ffc04000");
            tableItemRefShapeLine.FadeOut.Width = 0;
            tableItemRefShapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            tableItemRefShapeLine.StitchLengthBorderWidthFront = 0;
            tableItemRefShapeLine.StitchLengthBorderWidthRear = 0;
            tableItemRefShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
            tableItemRefShapeLine.StitchLengthBorderKeyRear = Key16.Empty;
            tableRefShapeLine.AddOrSet(tableItemRefShapeLine);
            // 30800 is the right-half partner of 30700, on 15308, and carries mark 10002.
            tableItemRefShapeLine = tableRefShapeLine.CreateItem();
            tableItemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            tableItemRefShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            tableItemRefShapeLine.LineSteppingXInStitches = -48;
            tableItemRefShapeLine.LineSteppingYInStitches = 0;
            tableItemRefShapeLine.LineSizeXInStitches = -30;
            tableItemRefShapeLine.LineSizeYInStitches = 0;
            tableItemRefShapeLine.LineSizeXInCm = -10.2;
            tableItemRefShapeLine.LineSizeYInCm = 0;
            tableItemRefShapeLine.SteppingFactorHandKnitting = 0;
            tableItemRefShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            tableItemRefShapeLine.GradingPointKey = Key16.Parse("15308");
            tableItemRefShapeLine.AddShapeMarkKey(new Key16(10002));
            tableItemRefShapeLine.Key = Key16.Parse("30800");
            tableItemRefShapeLine.ItemColor = new DataColor("#ff8c632b");
            tableItemRefShapeLine.FadeOut.Width = 0;
            tableItemRefShapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            tableItemRefShapeLine.StitchLengthBorderWidthFront = 0;
            tableItemRefShapeLine.StitchLengthBorderWidthRear = 0;
            tableItemRefShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
            tableItemRefShapeLine.StitchLengthBorderKeyRear = Key16.Empty;
            tableRefShapeLine.AddOrSet(tableItemRefShapeLine);
            // 30900 and 31000 keep the -30 stitch size but shorten the cm size to -7.4.
            tableItemRefShapeLine = tableRefShapeLine.CreateItem();
            tableItemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            tableItemRefShapeLine.LineSteppingXInStitches = -48;
            tableItemRefShapeLine.LineSteppingYInStitches = 0;
            tableItemRefShapeLine.LineSizeXInStitches = -30;
            tableItemRefShapeLine.LineSizeYInStitches = 0;
            tableItemRefShapeLine.LineSizeXInCm = -7.4;
            tableItemRefShapeLine.LineSizeYInCm = 0;
            tableItemRefShapeLine.SteppingFactorHandKnitting = 0;
            tableItemRefShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            tableItemRefShapeLine.GradingPointKey = Key16.Parse("15309");
            tableItemRefShapeLine.AddShapeMarkKey(new Key16(10003));
            tableItemRefShapeLine.Key = Key16.Parse("30900");
            tableItemRefShapeLine.ItemColor = new DataColor("#ffc04000");
            tableItemRefShapeLine.FadeOut.Width = 0;
            tableItemRefShapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            tableItemRefShapeLine.StitchLengthBorderWidthFront = 0;
            tableItemRefShapeLine.StitchLengthBorderWidthRear = 0;
            tableItemRefShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
            tableItemRefShapeLine.StitchLengthBorderKeyRear = Key16.Empty;
            tableRefShapeLine.AddOrSet(tableItemRefShapeLine);
            // 31000 is the right-half partner of 30900 and carries mark 10004.
            tableItemRefShapeLine = tableRefShapeLine.CreateItem();
            tableItemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            tableItemRefShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            tableItemRefShapeLine.LineSteppingXInStitches = -48;
            tableItemRefShapeLine.LineSteppingYInStitches = 0;
            tableItemRefShapeLine.LineSizeXInStitches = -30;
            tableItemRefShapeLine.LineSizeYInStitches = 0;
            tableItemRefShapeLine.LineSizeXInCm = -7.4;
            tableItemRefShapeLine.LineSizeYInCm = 0;
            tableItemRefShapeLine.SteppingFactorHandKnitting = 0;
            tableItemRefShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            tableItemRefShapeLine.GradingPointKey = Key16.Parse("15310");
            tableItemRefShapeLine.AddShapeMarkKey(new Key16(10004));
            tableItemRefShapeLine.Key = Key16.Parse("31000");
            tableItemRefShapeLine.ItemColor = new DataColor("#ff8c632b");
            tableItemRefShapeLine.FadeOut.Width = 0;
            tableItemRefShapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            tableItemRefShapeLine.StitchLengthBorderWidthFront = 0;
            tableItemRefShapeLine.StitchLengthBorderWidthRear = 0;
            tableItemRefShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
            tableItemRefShapeLine.StitchLengthBorderKeyRear = Key16.Empty;
            tableRefShapeLine.AddOrSet(tableItemRefShapeLine);
            // 31100 and 31200 shorten further to -5.6 cm and carry no mark, so four of the six
            // horizontal lines from 30700 on have marks.
            tableItemRefShapeLine = tableRefShapeLine.CreateItem();
            tableItemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            tableItemRefShapeLine.LineSteppingXInStitches = -48;
            tableItemRefShapeLine.LineSteppingYInStitches = 0;
            tableItemRefShapeLine.LineSizeXInStitches = -30;
            tableItemRefShapeLine.LineSizeYInStitches = 0;
            tableItemRefShapeLine.LineSizeXInCm = -5.6;
            tableItemRefShapeLine.LineSizeYInCm = 0;
            tableItemRefShapeLine.SteppingFactorHandKnitting = 0;
            tableItemRefShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            tableItemRefShapeLine.GradingPointKey = Key16.Parse("15311");
            tableItemRefShapeLine.Key = Key16.Parse("31100");
            tableItemRefShapeLine.ItemColor = new DataColor("#ff8c632b");
            tableItemRefShapeLine.FadeOut.Width = 0;
            tableItemRefShapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            tableItemRefShapeLine.StitchLengthBorderWidthFront = 0;
            tableItemRefShapeLine.StitchLengthBorderWidthRear = 0;
            tableItemRefShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
            tableItemRefShapeLine.StitchLengthBorderKeyRear = Key16.Empty;
            tableRefShapeLine.AddOrSet(tableItemRefShapeLine);
            tableItemRefShapeLine = tableRefShapeLine.CreateItem();
            tableItemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            tableItemRefShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            tableItemRefShapeLine.LineSteppingXInStitches = -48;
            tableItemRefShapeLine.LineSteppingYInStitches = 0;
            tableItemRefShapeLine.LineSizeXInStitches = -30;
            tableItemRefShapeLine.LineSizeYInStitches = 0;
            tableItemRefShapeLine.LineSizeXInCm = -5.6;
            tableItemRefShapeLine.LineSizeYInCm = 0;
            tableItemRefShapeLine.SteppingFactorHandKnitting = 0;
            tableItemRefShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            tableItemRefShapeLine.GradingPointKey = Key16.Parse("15312");
            tableItemRefShapeLine.Key = Key16.Parse("31200");
            tableItemRefShapeLine.ItemColor = new DataColor("#ff8c632b");
            tableItemRefShapeLine.FadeOut.Width = 0;
            tableItemRefShapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            tableItemRefShapeLine.StitchLengthBorderWidthFront = 0;
            tableItemRefShapeLine.StitchLengthBorderWidthRear = 0;
            tableItemRefShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
            tableItemRefShapeLine.StitchLengthBorderKeyRear = Key16.Empty;
            tableRefShapeLine.AddOrSet(tableItemRefShapeLine);
            // The mark table holds one mark at the origin point and four line-dependent marks, one
            // for each marked line.
            ITableRefShapeMark tableRefShapeMark = singleShapeData.TableShapeMark;
            // Mark 1 sits on the piece-65 origin 65470, holds a knitting element as content, and
            // uses the left and top border as origin for all sizes.
            ITableItemRefShapeMark tableItemRefShapeMark = tableRefShapeMark.CreateItem();
            tableItemRefShapeMark.GradingPointKey = Key16.Parse("65470");
            tableItemRefShapeMark.MarkContentKind = Tables.MarkContentKind.KnittingElement;
            tableItemRefShapeMark.OriginPointAllSizes = OriginKind.AtLeftAndTopBorder;
            tableItemRefShapeMark.Key = Key16.Parse("1");
            tableRefShapeMark.AddOrSet(tableItemRefShapeMark);
            // Marks 10001 to 10004 differ only in key. Each is line dependent, placed at the end
            // of its line with zero offsets in units and stitches, aligned LeftTop, and given
            // GradingPointKey 0. The shape lines that list them carry the grading points.
            tableItemRefShapeMark = tableRefShapeMark.CreateItem();
            tableItemRefShapeMark.ShapeMarkKind = ShapeMarkKind.LineDependend;
            tableItemRefShapeMark.PositionAtShapeLine = ShapeMarkLinePos.AtEndPosition;
            tableItemRefShapeMark.KnittingElement = UnionKeKeyOrId.Parse("7818be39-6538-4128-8113-5dd8aca12807");
            tableItemRefShapeMark.OffsetInUnitAtShapeLine = new Position<double>(0, 0);
            tableItemRefShapeMark.GradingPointKey = Key16.Parse("0");
            tableItemRefShapeMark.OffsetInStitchesAtShapeLine = new Position<int>(0, 0);
            tableItemRefShapeMark.Key = Key16.Parse("10001");
            tableItemRefShapeMark.Alignment = ShapeSideAnchor.LeftTop;
            tableRefShapeMark.AddOrSet(tableItemRefShapeMark);
            tableItemRefShapeMark = tableRefShapeMark.CreateItem();
            tableItemRefShapeMark.ShapeMarkKind = ShapeMarkKind.LineDependend;
            tableItemRefShapeMark.PositionAtShapeLine = ShapeMarkLinePos.AtEndPosition;
            tableItemRefShapeMark.KnittingElement = UnionKeKeyOrId.Parse("7818be39-6538-4128-8113-5dd8aca12807");
            tableItemRefShapeMark.OffsetInUnitAtShapeLine = new Position<double>(0, 0);
            tableItemRefShapeMark.GradingPointKey = Key16.Parse("0");
            tableItemRefShapeMark.OffsetInStitchesAtShapeLine = new Position<int>(0, 0);
            tableItemRefShapeMark.Key = Key16.Parse("10002");
            tableItemRefShapeMark.Alignment = ShapeSideAnchor.LeftTop;
            tableRefShapeMark.AddOrSet(tableItemRefShapeMark);
            tableItemRefShapeMark = tableRefShapeMark.CreateItem();
            tableItemRefShapeMark.ShapeMarkKind = ShapeMarkKind.LineDependend;
            tableItemRefShapeMark.PositionAtShapeLine = ShapeMarkLinePos.AtEndPosition;
            tableItemRefShapeMark.KnittingElement = UnionKeKeyOrId.Parse("7818be39-6538-4128-8113-5dd8aca12807");
            tableItemRefShapeMark.OffsetInUnitAtShapeLine = new Position<double>(0, 0);
            tableItemRefShapeMark.GradingPointKey = Key16.Parse("0");
            tableItemRefShapeMark.OffsetInStitchesAtShapeLine = new Position<int>(0, 0);
            tableItemRefShapeMark.Key = Key16.Parse("10003");
            tableItemRefShapeMark.Alignment = ShapeSideAnchor.LeftTop;
            tableRefShapeMark.AddOrSet(tableItemRefShapeMark);
            tableItemRefShapeMark = tableRefShapeMark.CreateItem();
            tableItemRefShapeMark.ShapeMarkKind = ShapeMarkKind.LineDependend;
            tableItemRefShapeMark.PositionAtShapeLine = ShapeMarkLinePos.AtEndPosition;
            tableItemRefShapeMark.KnittingElement = UnionKeKeyOrId.Parse("7818be39-6538-4128-8113-5dd8aca12807");
            tableItemRefShapeMark.OffsetInUnitAtShapeLine = new Position<double>(0, 0);
            tableItemRefShapeMark.GradingPointKey = Key16.Parse("0");
            tableItemRefShapeMark.OffsetInStitchesAtShapeLine = new Position<int>(0, 0);
            tableItemRefShapeMark.Key = Key16.Parse("10004");
            tableItemRefShapeMark.Alignment = ShapeSideAnchor.LeftTop;
            tableRefShapeMark.AddOrSet(tableItemRefShapeMark);
            // The second new shape, for piece 67, follows the same build order on the same base
            // size.
            ISingleShapeData singleShapeData1 = shapeData.CreateNewSingleShape(shapeSizeData);
            singleShapeData1.CreateBaseShapeElement();
            singleShapeData1.SetDimension(150, 190);
            singleShapeData1.ShapeInputType = ShapeInputType.Grading;
            singleShapeData1.FabricPieceKey = Key16.Parse("67");
            IShapeElementData shapeElementData2 = singleShapeData1.BaseShapeElement;
            shapeElementData2.GeometryMirrorType = MirrorKind.None;
            shapeElementData2.AddShapeLineKey(new Key16(30100));
            shapeElementData2.AddShapeLineKey(new Key16(30300));
            shapeElementData2.AddShapeLineKey(new Key16(30500));
            shapeElementData2.AddShapeLineKey(new Key16(30700));
            shapeElementData2.AddShapeLineKey(new Key16(30200));
            shapeElementData2.AddShapeLineKey(new Key16(30400));
            shapeElementData2.AddShapeLineKey(new Key16(30600));
            shapeElementData2.AddShapeLineKey(new Key16(30800));
            ITableRefShapeLine tableRefShapeLine1 = singleShapeData1.TableShapeLine;
            // Piece 67 lines are tied to grading points 17301 to 17308 instead of 15301 to 15312.
            tableItemRefShapeLine = tableRefShapeLine1.CreateItem();
            tableItemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            tableItemRefShapeLine.LineSteppingXInStitches = 72;
            tableItemRefShapeLine.LineSteppingYInStitches = 0;
            tableItemRefShapeLine.LineSizeXInStitches = 72;
            tableItemRefShapeLine.LineSizeYInStitches = 0;
            tableItemRefShapeLine.LineSizeXInCm = 24;
            tableItemRefShapeLine.LineSizeYInCm = 0;
            tableItemRefShapeLine.SteppingFactorHandKnitting = 0;
            tableItemRefShapeLine.IsDynamicLineFunction = true;
            tableItemRefShapeLine.GradingPointKey = Key16.Parse("17301");
            tableItemRefShapeLine.Key = Key16.Parse("30100");
            tableItemRefShapeLine.FadeOut.Width = 0;
            tableItemRefShapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            tableItemRefShapeLine.StitchLengthBorderWidthFront = 0;
            tableItemRefShapeLine.StitchLengthBorderWidthRear = 0;
            tableItemRefShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
            tableItemRefShapeLine.StitchLengthBorderKeyRear = Key16.Empty;
            tableRefShapeLine1.AddOrSet(tableItemRefShapeLine);
            // Items here are created in an order that mixes the pairs (30100, 30300, 30200,
            // 30400), while the element key list above stays grouped odd then even.
            tableItemRefShapeLine = tableRefShapeLine1.CreateItem();
            tableItemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            tableItemRefShapeLine.LineSteppingXInStitches = 0;
            tableItemRefShapeLine.LineSteppingYInStitches = 15;
            tableItemRefShapeLine.LineSizeXInStitches = 0;
            tableItemRefShapeLine.LineSizeYInStitches = 15;
            tableItemRefShapeLine.LineSizeXInCm = 0;
            tableItemRefShapeLine.LineSizeYInCm = 5;
            tableItemRefShapeLine.SteppingFactorHandKnitting = 0;
            tableItemRefShapeLine.IsDynamicLineFunction = true;
            tableItemRefShapeLine.GradingPointKey = Key16.Parse("17303");
            tableItemRefShapeLine.IsStartForMainLine = true;
            tableItemRefShapeLine.Key = Key16.Parse("30300");
            tableItemRefShapeLine.FadeOut.Width = 0;
            tableItemRefShapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            tableItemRefShapeLine.StitchLengthBorderWidthFront = 0;
            tableItemRefShapeLine.StitchLengthBorderWidthRear = 0;
            tableItemRefShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
            tableItemRefShapeLine.StitchLengthBorderKeyRear = Key16.Empty;
            tableRefShapeLine1.AddOrSet(tableItemRefShapeLine);
            tableItemRefShapeLine = tableRefShapeLine1.CreateItem();
            tableItemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            tableItemRefShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            tableItemRefShapeLine.LineSteppingXInStitches = 72;
            tableItemRefShapeLine.LineSteppingYInStitches = 0;
            tableItemRefShapeLine.LineSizeXInStitches = 72;
            tableItemRefShapeLine.LineSizeYInStitches = 0;
            tableItemRefShapeLine.LineSizeXInCm = 24;
            tableItemRefShapeLine.LineSizeYInCm = 0;
            tableItemRefShapeLine.SteppingFactorHandKnitting = 0;
            tableItemRefShapeLine.IsDynamicLineFunction = true;
            tableItemRefShapeLine.GradingPointKey = Key16.Parse("17302");
            tableItemRefShapeLine.Key = Key16.Parse("30200");
            tableItemRefShapeLine.ItemColor = new DataColor("#ffffffa4");
            tableItemRefShapeLine.FadeOut.Width = 0;
            tableItemRefShapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            tableItemRefShapeLine.StitchLengthBorderWidthFront = 0;
            tableItemRefShapeLine.StitchLengthBorderWidthRear = 0;
            tableItemRefShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
            tableItemRefShapeLine.StitchLengthBorderKeyRear = Key16.Empty;
            tableRefShapeLine1.AddOrSet(tableItemRefShapeLine);
            tableItemRefShapeLine = tableRefShapeLine1.CreateItem();
            tableItemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            tableItemRefShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            tableItemRefShapeLine.LineSteppingXInStitches = 0;
            tableItemRefShapeLine.LineSteppingYInStitches = 15;
            tableItemRefShapeLine.LineSizeXInStitches = 0;
            tableItemRefShapeLine.LineSizeYInStitches = 15;
            tableItemRefShapeLine.LineSizeXInCm = 0;
            tableItemRefShapeLine.LineSizeYInCm = 5;
            tableItemRefShapeLine.SteppingFactorHandKnitting = 0;
            tableItemRefShapeLine.IsDynamicLineFunction = true;
            tableItemRefShapeLine.GradingPointKey = Key16.Parse("17304");
            tableItemRefShapeLine.IsStartForMainLine = true;
            tableItemRefShapeLine.Key = Key16.Parse("30400");
            tableItemRefShapeLine.ItemColor = new DataColor("#ffffffa4");
            tableItemRefShapeLine.FadeOut.Width = 0;
            tableItemRefShapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            tableItemRefShapeLine.StitchLengthBorderWidthFront = 0;
            tableItemRefShapeLine.StitchLengthBorderWidthRear = 0;
            tableItemRefShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
            tableItemRefShapeLine.StitchLengthBorderKeyRear = Key16.Empty;
            tableRefShapeLine1.AddOrSet(tableItemRefShapeLine);
            // 30500 and 30600 rise 171 stitches or 57 cm, at three stitches per cm, the largest
            // sizes in this template.
            tableItemRefShapeLine = tableRefShapeLine1.CreateItem();
            tableItemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            tableItemRefShapeLine.LineSteppingXInStitches = 0;
            tableItemRefShapeLine.LineSteppingYInStitches = 171;
            tableItemRefShapeLine.LineSizeXInStitches = 0;
            tableItemRefShapeLine.LineSizeYInStitches = 171;
            tableItemRefShapeLine.LineSizeXInCm = 0;
            tableItemRefShapeLine.LineSizeYInCm = 57;
            tableItemRefShapeLine.SteppingFactorHandKnitting = 0;
            tableItemRefShapeLine.IsDynamicLineFunction = true;
            tableItemRefShapeLine.GradingPointKey = Key16.Parse("17305");
            tableItemRefShapeLine.Key = Key16.Parse("30500");
            tableItemRefShapeLine.ItemColor = new DataColor("#ff4040e0");
            tableItemRefShapeLine.FadeOut.Width = 0;
            tableItemRefShapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            tableItemRefShapeLine.StitchLengthBorderWidthFront = 0;
            tableItemRefShapeLine.StitchLengthBorderWidthRear = 0;
            tableItemRefShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
            tableItemRefShapeLine.StitchLengthBorderKeyRear = Key16.Empty;
            tableRefShapeLine1.AddOrSet(tableItemRefShapeLine);
            tableItemRefShapeLine = tableRefShapeLine1.CreateItem();
            tableItemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            tableItemRefShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            tableItemRefShapeLine.LineSteppingXInStitches = 0;
            tableItemRefShapeLine.LineSteppingYInStitches = 171;
            tableItemRefShapeLine.LineSizeXInStitches = 0;
            tableItemRefShapeLine.LineSizeYInStitches = 171;
            tableItemRefShapeLine.LineSizeXInCm = 0;
            tableItemRefShapeLine.LineSizeYInCm = 57;
            tableItemRefShapeLine.SteppingFactorHandKnitting = 0;
            tableItemRefShapeLine.IsDynamicLineFunction = true;
            tableItemRefShapeLine.GradingPointKey = Key16.Parse("17306");
            tableItemRefShapeLine.Key = Key16.Parse("30600");
            tableItemRefShapeLine.ItemColor = new DataColor("#ff408080");
            tableItemRefShapeLine.FadeOut.Width = 0;
            tableItemRefShapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            tableItemRefShapeLine.StitchLengthBorderWidthFront = 0;
            tableItemRefShapeLine.StitchLengthBorderWidthRear = 0;
            tableItemRefShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
            tableItemRefShapeLine.StitchLengthBorderKeyRear = Key16.Empty;
            tableRefShapeLine1.AddOrSet(tableItemRefShapeLine);
            // 30700 and 30800 go back -72 stitches or -24 cm, matching the 72 stitches of the
            // lines above, and carry no marks on this piece.
            tableItemRefShapeLine = tableRefShapeLine1.CreateItem();
            tableItemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            tableItemRefShapeLine.LineSteppingXInStitches = -72;
            tableItemRefShapeLine.LineSteppingYInStitches = 0;
            tableItemRefShapeLine.LineSizeXInStitches = -72;
            tableItemRefShapeLine.LineSizeYInStitches = 0;
            tableItemRefShapeLine.LineSizeXInCm = -24;
            tableItemRefShapeLine.LineSizeYInCm = 0;
            tableItemRefShapeLine.SteppingFactorHandKnitting = 0;
            tableItemRefShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            tableItemRefShapeLine.GradingPointKey = Key16.Parse("17307");
            tableItemRefShapeLine.Key = Key16.Parse("30700");
            tableItemRefShapeLine.ItemColor = new DataColor("#ffc04000");
            tableItemRefShapeLine.FadeOut.Width = 0;
            tableItemRefShapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            tableItemRefShapeLine.StitchLengthBorderWidthFront = 0;
            tableItemRefShapeLine.StitchLengthBorderWidthRear = 0;
            tableItemRefShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
            tableItemRefShapeLine.StitchLengthBorderKeyRear = Key16.Empty;
            tableRefShapeLine1.AddOrSet(tableItemRefShapeLine);
            tableItemRefShapeLine = tableRefShapeLine1.CreateItem();
            tableItemRefShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            tableItemRefShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            tableItemRefShapeLine.LineSteppingXInStitches = -72;
            tableItemRefShapeLine.LineSteppingYInStitches = 0;
            tableItemRefShapeLine.LineSizeXInStitches = -72;
            tableItemRefShapeLine.LineSizeYInStitches = 0;
            tableItemRefShapeLine.LineSizeXInCm = -24;
            tableItemRefShapeLine.LineSizeYInCm = 0;
            tableItemRefShapeLine.SteppingFactorHandKnitting = 0;
            tableItemRefShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
            tableItemRefShapeLine.GradingPointKey = Key16.Parse("17308");
            tableItemRefShapeLine.Key = Key16.Parse("30800");
            tableItemRefShapeLine.ItemColor = new DataColor("#ff8c632b");
            tableItemRefShapeLine.FadeOut.Width = 0;
            tableItemRefShapeLine.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
            tableItemRefShapeLine.StitchLengthBorderWidthFront = 0;
            tableItemRefShapeLine.StitchLengthBorderWidthRear = 0;
            tableItemRefShapeLine.StitchLengthBorderKeyFront = Key16.Empty;
            tableItemRefShapeLine.StitchLengthBorderKeyRear = Key16.Empty;
            tableRefShapeLine1.AddOrSet(tableItemRefShapeLine);
            // Piece 67 gets only the origin mark with key 1, at 65468. It has the same key as the
            // piece-65 mark but sits in this shape's own table.
            ITableRefShapeMark tableRefShapeMark1 = singleShapeData1.TableShapeMark;
            tableItemRefShapeMark = tableRefShapeMark1.CreateItem();
            tableItemRefShapeMark.GradingPointKey = Key16.Parse("65468");
            tableItemRefShapeMark.MarkContentKind = Tables.MarkContentKind.KnittingElement;
            tableItemRefShapeMark.OriginPointAllSizes = OriginKind.AtLeftAndTopBorder;
            tableItemRefShapeMark.Key = Key16.Parse("1");
            tableRefShapeMark1.AddOrSet(tableItemRefShapeMark);
        }
    }   
}
