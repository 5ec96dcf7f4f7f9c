/*
 * Fills a shape collection's grading data with six dimensioning rules, two for each of fabric
 * pieces 61, 63 and 64, all tied to one selected shape size. The dimensioning table creates each
 * rule, which then gets a key, a formula key, a horizontal flag and a size record carrying only
 * the size GUID. Each rule also gets one or more segments between two grading points, each with a
 * factor and an offset, and is then stored with AddOrSet. The single variable
 * tableItemDimensioning is reused, so each rule must be stored before the next CreateItem replaces
 * it.
 */
using System;
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.Templates
{
    [Guid("8f733c3f-8d67-42e2-864b-cce25e912cbc")]
    public sealed class GksTemplateSetter44: IGksTemplateSetter
    {
        public void SetTemplateData(IShapeCollection shapeData)
        {
            // This setter writes no measurement or formula table. The size selected here is the
            // only size that any of the six size records below names.
            var tableDest = shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            var tableDimensioning = shapeData.Grading.TableDimensioning;
            var tableItemDimensioning = tableDimensioning.CreateItem();
            tableItemDimensioning.IsHorizontal = true;
            // Fabric piece 61 carries rules 18361 and 18261, whose segments use grading points in
            // the 113xx range.
            tableItemDimensioning.FabricPieceKey = Key16.Parse("61");
            tableItemDimensioning.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
            // In every rule here, the key is the formula key's first three digits followed by the
            // fabric piece number; for example, 183 and 61 give 18361.
            tableItemDimensioning.Key = Key16.Parse("18361");
            tableItemDimensioning.FormulaKey = Key16.Parse("18300");

            var sizeData = tableItemDimensioning.CreateSizeSpecificDimensioningData();
            sizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // The size record sets only ShapeSizeId and gives no length, unlike the size records
            // of the measurement and formula setters.
            tableItemDimensioning.AddSizeSpecificDimensioningData(sizeData);

            // Segments are created from the rule, filled in, then added to it. A rule may hold one
            // segment, as here, or several, as rule 18763 does.
            var dimensioningItem = tableItemDimensioning.CreateConcreteDimensioningData();
            dimensioningItem.StartGradingPointKey = Key16.Parse("11305");
            dimensioningItem.EndGradingPointKey = Key16.Parse("11307");
            // Both of piece 61's rules use factor 2 and offset 1.5; this one covers segment 11305
            // to 11307.
            dimensioningItem.Factor = 2;
            dimensioningItem.Offset = 1.5;
            tableItemDimensioning.AddConcreteDimensioningData(dimensioningItem);

            tableDimensioning.AddOrSet(tableItemDimensioning);

            // CreateItem returns a fresh item. The previous rule is already stored, and nothing
            // below changes it through this variable.
            tableItemDimensioning = tableDimensioning.CreateItem();
            tableItemDimensioning.IsHorizontal = true;
            tableItemDimensioning.FabricPieceKey = Key16.Parse("61");
            tableItemDimensioning.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
            tableItemDimensioning.Key = Key16.Parse("18261");
            tableItemDimensioning.FormulaKey = Key16.Parse("18200");

            var sizeData1 = tableItemDimensioning.CreateSizeSpecificDimensioningData();
            sizeData1.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            tableItemDimensioning.AddSizeSpecificDimensioningData(sizeData1);

            var dimensioningItem1 = tableItemDimensioning.CreateConcreteDimensioningData();
            // This segment starts at the higher key 11310 and ends at 11308, the reverse of the
            // ascending order that every other segment here uses.
            dimensioningItem1.StartGradingPointKey = Key16.Parse("11310");
            dimensioningItem1.EndGradingPointKey = Key16.Parse("11308");
            dimensioningItem1.Factor = 2;
            dimensioningItem1.Offset = 1.5;
            tableItemDimensioning.AddConcreteDimensioningData(dimensioningItem1);

            tableDimensioning.AddOrSet(tableItemDimensioning);

            tableItemDimensioning = tableDimensioning.CreateItem();
            tableItemDimensioning.IsHorizontal = true;
            tableItemDimensioning.FabricPieceKey = Key16.Parse("63");
            tableItemDimensioning.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
            tableItemDimensioning.Key = Key16.Parse("18763");
            // Rule 18763 holds three segments on the point pairs 13301–13302, 13303–13304 and
            // 13305–13306. Each has factor 1.0, with offsets −4, 6 and 10, added in that order.
            tableItemDimensioning.FormulaKey = Key16.Parse("18700");

            var sizeData2 = tableItemDimensioning.CreateSizeSpecificDimensioningData();
            sizeData2.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

            tableItemDimensioning.AddSizeSpecificDimensioningData(sizeData2);

            var dimensioningItem2 = tableItemDimensioning.CreateConcreteDimensioningData();
            dimensioningItem2.StartGradingPointKey = Key16.Parse("13301");
            dimensioningItem2.EndGradingPointKey = Key16.Parse("13302");
            // The factor drops from 2 on piece 61 to 1.0 on every segment of pieces 63 and 64, and
            // the offsets now vary per segment.
            dimensioningItem2.Factor = 1.0;
            dimensioningItem2.Offset = -4;
            tableItemDimensioning.AddConcreteDimensioningData(dimensioningItem2);

            var dimensioningItem3 = tableItemDimensioning.CreateConcreteDimensioningData();
            dimensioningItem3.StartGradingPointKey = Key16.Parse("13303");
            dimensioningItem3.EndGradingPointKey = Key16.Parse("13304");
            dimensioningItem3.Factor = 1.0;
            dimensioningItem3.Offset = 6;
            tableItemDimensioning.AddConcreteDimensioningData(dimensioningItem3);

            var dimensioningItem4 = tableItemDimensioning.CreateConcreteDimensioningData();
            dimensioningItem4.StartGradingPointKey = Key16.Parse("13305");
            dimensioningItem4.EndGradingPointKey = Key16.Parse("13306");
            dimensioningItem4.Factor = 1.0;
            dimensioningItem4.Offset = 10;
            tableItemDimensioning.AddConcreteDimensioningData(dimensioningItem4);

            // All three segments belong to this one item, so a single AddOrSet stores them
            // together.
            tableDimensioning.AddOrSet(tableItemDimensioning);

            tableItemDimensioning = tableDimensioning.CreateItem();
            tableItemDimensioning.IsHorizontal = true;
            tableItemDimensioning.FabricPieceKey = Key16.Parse("63");
            tableItemDimensioning.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
            tableItemDimensioning.Key = Key16.Parse("18863");
            // Rule 18863 uses formula 18800 with one segment, 13305 to 13307, which shares its
            // start point with the third segment of rule 18763.
            tableItemDimensioning.FormulaKey = Key16.Parse("18800");

            var sizeData3 = tableItemDimensioning.CreateSizeSpecificDimensioningData();
            sizeData3.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            tableItemDimensioning.AddSizeSpecificDimensioningData(sizeData3);

            var dimensioningItem7 = tableItemDimensioning.CreateConcreteDimensioningData();
            dimensioningItem7.StartGradingPointKey = Key16.Parse("13305");
            dimensioningItem7.EndGradingPointKey = Key16.Parse("13307");
            dimensioningItem7.Factor = 1.0;
            dimensioningItem7.Offset = 1.5;
            tableItemDimensioning.AddConcreteDimensioningData(dimensioningItem7);

            tableDimensioning.AddOrSet(tableItemDimensioning);

            tableItemDimensioning = tableDimensioning.CreateItem();
            tableItemDimensioning.IsHorizontal = true;
            // From here on, piece 64 repeats piece 63's two rules point for point, with 143xx
            // grading points in place of 133xx and the same factors and offsets.
            tableItemDimensioning.FabricPieceKey = Key16.Parse("64");
            tableItemDimensioning.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
            tableItemDimensioning.Key = Key16.Parse("18764");
            // Same formula as the 18763 rule but on piece 64; the distinct key keeps AddOrSet from
            // replacing that rule.
            tableItemDimensioning.FormulaKey = Key16.Parse("18700");

            var sizeData4 = tableItemDimensioning.CreateSizeSpecificDimensioningData();
            sizeData4.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            tableItemDimensioning.AddSizeSpecificDimensioningData(sizeData4);

            var dimensioningItem8 = tableItemDimensioning.CreateConcreteDimensioningData();
            dimensioningItem8.StartGradingPointKey = Key16.Parse("14301");
            dimensioningItem8.EndGradingPointKey = Key16.Parse("14302");
            dimensioningItem8.Factor = 1.0;
            dimensioningItem8.Offset = -4;
            tableItemDimensioning.AddConcreteDimensioningData(dimensioningItem8);

            var dimensioningItem9 = tableItemDimensioning.CreateConcreteDimensioningData();
            dimensioningItem9.StartGradingPointKey = Key16.Parse("14303");
            dimensioningItem9.EndGradingPointKey = Key16.Parse("14304");
            dimensioningItem9.Factor = 1.0;
            dimensioningItem9.Offset = 6;
            tableItemDimensioning.AddConcreteDimensioningData(dimensioningItem9);

            var dimensioningItem10 = tableItemDimensioning.CreateConcreteDimensioningData();
            dimensioningItem10.StartGradingPointKey = Key16.Parse("14305");
            dimensioningItem10.EndGradingPointKey = Key16.Parse("14306");
            dimensioningItem10.Factor = 1.0;
            dimensioningItem10.Offset = 10;
            tableItemDimensioning.AddConcreteDimensioningData(dimensioningItem10);

            tableDimensioning.AddOrSet(tableItemDimensioning);

            tableItemDimensioning = tableDimensioning.CreateItem();
            tableItemDimensioning.IsHorizontal = true;
            tableItemDimensioning.FabricPieceKey = Key16.Parse("64");
            tableItemDimensioning.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
            tableItemDimensioning.Key = Key16.Parse("18864");
            // Same formula as the 18863 rule but on piece 64; the distinct key keeps AddOrSet from
            // replacing that rule.
            tableItemDimensioning.FormulaKey = Key16.Parse("18800");

            var sizeData5 = tableItemDimensioning.CreateSizeSpecificDimensioningData();
            sizeData5.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            tableItemDimensioning.AddSizeSpecificDimensioningData(sizeData5);

            // The fourth segment also starts at 14305, like the third. It mirrors 13305-13307 on
            // piece 63 and belongs to the 18864 rule, apart from the three segments above.
            var dimensioningItem11 = tableItemDimensioning.CreateConcreteDimensioningData();
            dimensioningItem11.StartGradingPointKey = Key16.Parse("14305");
            dimensioningItem11.EndGradingPointKey = Key16.Parse("14307");
            dimensioningItem11.Factor = 1.0;
            dimensioningItem11.Offset = 1.5;
            tableItemDimensioning.AddConcreteDimensioningData(dimensioningItem11);

            // This is the sixth and last AddOrSet call; the six rules go in with keys 18361,
            // 18261, 18763, 18863, 18764 and 18864, all distinct.
            tableDimensioning.AddOrSet(tableItemDimensioning);
        }
    }
}
