/*
 * Fills a shape collection's grading table with five fixed horizontal dimensioning items and
 * selects one shape size for it. SetTemplateData first sets the selected size, then takes the
 * TableDimensioning table. For each item it asks that table for a fresh item, sets the item's keys
 * and control id, attaches one size-specific entry and one or more start-to-end grading point
 * pairs with a factor and an offset, and hands the item back with AddOrSet. Every item's size
 * entry uses the same size Guid as the selection, and apart from the collection it writes into, no
 * value depends on the incoming data.
 */
using System;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using System.Runtime.InteropServices;

namespace Phx.Components.Data.Templates
{
    /// <summary>
    /// Fixed type GUID, readable through Type.GUID; each setter class in these files carries a
    /// different value.
    /// </summary>
    [Guid("a9d8144d-d70e-4e92-b18a-d4fbbe04b9e9")]
    public sealed class GksTemplateSetter45 : IGksTemplateSetter
    {
        /// <summary>
        /// Writes into shapeData and returns nothing; it reads only the Grading object and its
        /// table, so the items and values it produces are the same on every call.
        /// </summary>
        public void SetTemplateData(IShapeCollection shapeData)
        {
            // Same Guid as every ShapeSizeId set below, so the selection and the items' size
            // entries name one size; changing one literal without the others makes them stop
            // matching.
            shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"); //Default Size
            // hGroup both creates the items and receives them through AddOrSet, so items are built
            // from this table rather than constructed directly.
            var hGroup = shapeData.Grading.TableDimensioning;


                // First item, fabric piece 61, has a single grading point pair; as in every item
                // here, Key is the first three digits of FormulaKey (182) followed by the
                // FabricPieceKey digits (61).
                var concreteItem1 = hGroup.CreateItem();
                concreteItem1.IsHorizontal = true;
                concreteItem1.FabricPieceKey = Key16.Parse("61");
                concreteItem1.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
                concreteItem1.Key = Key16.Parse("18261");
                concreteItem1.FormulaKey = Key16.Parse("18200");
                // The size entry is created from the item, given the default size and attached
                // before any grading point pair, the order every item in these files follows.
                var ssData1 = concreteItem1.CreateSizeSpecificDimensioningData();
                ssData1.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"); //Default Size

                concreteItem1.AddSizeSpecificDimensioningData(ssData1);
                var cData1 = concreteItem1.CreateConcreteDimensioningData();
                cData1.StartGradingPointKey = Key16.Parse("11305");
                cData1.EndGradingPointKey = Key16.Parse("11307");
                // Factor 2.0 appears only here and in the second item; every other pair in these
                // files uses 1.0, while offset 1.5 is shared with the other single-pair items.
                cData1.Factor = 2.0;
                cData1.Offset = 1.5;
                concreteItem1.AddConcreteDimensioningData(cData1);

                // The item is passed to the table only after all its data is set and is not
                // touched afterwards.
                hGroup.AddOrSet(concreteItem1);


                // Second item, also on piece 61 with the same control id, uses Key 18361 and
                // FormulaKey 18300, and its pair runs from 11310 back to 11308, so the end key is
                // lower than the start key.
                var concreteItem2 = hGroup.CreateItem();
                concreteItem2.IsHorizontal = true;
                concreteItem2.FabricPieceKey = Key16.Parse("61");
                concreteItem2.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
                concreteItem2.Key = Key16.Parse("18361");
                concreteItem2.FormulaKey = Key16.Parse("18300");
                var ssData2 = concreteItem2.CreateSizeSpecificDimensioningData();
                ssData2.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"); //Default Size

                concreteItem2.AddSizeSpecificDimensioningData(ssData2);
                var cData2 = concreteItem2.CreateConcreteDimensioningData();
                cData2.StartGradingPointKey = Key16.Parse("11310");
                cData2.EndGradingPointKey = Key16.Parse("11308");
                cData2.Factor = 2.0;
                cData2.Offset = 1.5;
                concreteItem2.AddConcreteDimensioningData(cData2);

                hGroup.AddOrSet(concreteItem2);


                // Third item, piece 63, holds four pairs; the offsets of its first three (-4, 6
                // and 10) repeat in the fourth item on piece 64, which uses 143xx grading points
                // instead of 133xx.
                var concreteItem3 = hGroup.CreateItem();
                concreteItem3.IsHorizontal = true;
                concreteItem3.FabricPieceKey = Key16.Parse("63");
                concreteItem3.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
                concreteItem3.Key = Key16.Parse("18863");
                concreteItem3.FormulaKey = Key16.Parse("18800");
                var ssData3 = concreteItem3.CreateSizeSpecificDimensioningData();
                ssData3.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"); //Default Size
                concreteItem3.AddSizeSpecificDimensioningData(ssData3);
                var gpData3x1 = concreteItem3.CreateConcreteDimensioningData();
                gpData3x1.StartGradingPointKey = Key16.Parse("13301");
                gpData3x1.EndGradingPointKey = Key16.Parse("13302");
                gpData3x1.Factor = 1.0;
                gpData3x1.Offset = -4;
                concreteItem3.AddConcreteDimensioningData(gpData3x1);

                var gpData3x2 = concreteItem3.CreateConcreteDimensioningData();
                gpData3x2.StartGradingPointKey = Key16.Parse("13303");
                gpData3x2.EndGradingPointKey = Key16.Parse("13304");
                gpData3x2.Factor = 1.0;
                gpData3x2.Offset = 6;
                concreteItem3.AddConcreteDimensioningData(gpData3x2);

                var gpData3x3 = concreteItem3.CreateConcreteDimensioningData();
                gpData3x3.StartGradingPointKey = Key16.Parse("13305");
                gpData3x3.EndGradingPointKey = Key16.Parse("13306");
                gpData3x3.Factor = 1.0;
                gpData3x3.Offset = 10;
                concreteItem3.AddConcreteDimensioningData(gpData3x3);

                // This pair starts at the same point, 13305, as the previous one but ends at 13307
                // with offset 1.5; the other two files keep this pair as a separate item with Key
                // 18863.
                var gpData3x4 = concreteItem3.CreateConcreteDimensioningData();
                gpData3x4.StartGradingPointKey = Key16.Parse("13305");
                gpData3x4.EndGradingPointKey = Key16.Parse("13307");
                gpData3x4.Factor = 1.0;
                gpData3x4.Offset = 1.5;
                concreteItem3.AddConcreteDimensioningData(gpData3x4);

                hGroup.AddOrSet(concreteItem3);


                // Fourth item, piece 64 with FormulaKey 18700, mirrors the first three pairs of
                // the third item point for point and offset for offset.
                var concreteItem4 = hGroup.CreateItem();
                concreteItem4.IsHorizontal = true;
                concreteItem4.FabricPieceKey = Key16.Parse("64");
                concreteItem4.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
                concreteItem4.Key = Key16.Parse("18764");
                concreteItem4.FormulaKey = Key16.Parse("18700");
                var ssData4 = concreteItem4.CreateSizeSpecificDimensioningData();
                ssData4.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"); //Default Size
                concreteItem4.AddSizeSpecificDimensioningData(ssData4);
                var gpData4x1 = concreteItem4.CreateConcreteDimensioningData();
                gpData4x1.StartGradingPointKey = Key16.Parse("14301");
                gpData4x1.EndGradingPointKey = Key16.Parse("14302");
                gpData4x1.Factor = 1.0;
                gpData4x1.Offset = -4;
                concreteItem4.AddConcreteDimensioningData(gpData4x1);

                var gpData4x2 = concreteItem4.CreateConcreteDimensioningData();
                gpData4x2.StartGradingPointKey = Key16.Parse("14303");
                gpData4x2.EndGradingPointKey = Key16.Parse("14304");
                gpData4x2.Factor = 1.0;
                gpData4x2.Offset = 6;
                concreteItem4.AddConcreteDimensioningData(gpData4x2);

                var gpData4x3 = concreteItem4.CreateConcreteDimensioningData();
                gpData4x3.StartGradingPointKey = Key16.Parse("14305");
                gpData4x3.EndGradingPointKey = Key16.Parse("14306");
                gpData4x3.Factor = 1.0;
                gpData4x3.Offset = 10;
                concreteItem4.AddConcreteDimensioningData(gpData4x3);

                hGroup.AddOrSet(concreteItem4);


                // Fifth item shares FormulaKey 18800 with the third but has its own Key 18864 and
                // piece 64; its single pair, 14305 to 14307, mirrors the third item's last pair,
                // 13305 to 13307.
                var concreteItem5 = hGroup.CreateItem();
                concreteItem5.IsHorizontal = true;
                concreteItem5.FabricPieceKey = Key16.Parse("64");
                concreteItem5.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
                concreteItem5.Key = Key16.Parse("18864");
                concreteItem5.FormulaKey = Key16.Parse("18800");
                var ssData5 = concreteItem5.CreateSizeSpecificDimensioningData();
                ssData5.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"); //Default Size
                concreteItem5.AddSizeSpecificDimensioningData(ssData5);
                var gpData5x1 = concreteItem5.CreateConcreteDimensioningData();
                gpData5x1.StartGradingPointKey = Key16.Parse("14305");
                gpData5x1.EndGradingPointKey = Key16.Parse("14307");
                gpData5x1.Factor = 1.0;
                gpData5x1.Offset = 1.5;
                concreteItem5.AddConcreteDimensioningData(gpData5x1);

                hGroup.AddOrSet(concreteItem5);
        }
    }
}
