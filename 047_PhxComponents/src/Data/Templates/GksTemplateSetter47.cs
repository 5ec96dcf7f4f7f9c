/*
 * Writes a fixed template of five horizontal dimensioning items into a shape collection's grading
 * table and selects the default shape size. The method takes the collection's TableDimensioning
 * table once, then repeats one sequence per item: create it from the table, set its fabric piece,
 * control id, Key and FormulaKey, attach one size entry and its grading point pairs, and pass it
 * back with AddOrSet. The data equals the previous setter's except for the first item's Key 18261
 * and FormulaKey 18200, which the first setter in these files also uses for its piece 61 item.
 */
using System;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using System.Runtime.InteropServices;

namespace Phx.Components.Data.Templates
{
    /// <summary>
    /// Type GUID, readable through Type.GUID; it differs from the other setters here, whose method
    /// bodies are nearly the same.
    /// </summary>
    [Guid("ecba72d1-4cab-45d6-92f7-ee859b8a89f4")]
    public sealed class GksTemplateSetter47 : IGksTemplateSetter
    {
        /// <summary>
        /// Reads nothing from shapeData beyond the table it fills, so its output is the same fixed
        /// set on every call.
        /// </summary>
        public void SetTemplateData(IShapeCollection shapeData)
        {
            // The selected size and every item's ShapeSizeId share this Guid; they have to change
            // together to keep naming one size.
            shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"); //Default Size
            var hGroup = shapeData.Grading.TableDimensioning;


                // Piece 61 item with Key 18261 and FormulaKey 18200, where the previous setter
                // uses 18361 and 18300; the two pairs that follow are identical to that setter's.
                var concreteItem1 = hGroup.CreateItem();
                concreteItem1.IsHorizontal = true;
                concreteItem1.FabricPieceKey = Key16.Parse("61");
                concreteItem1.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
                concreteItem1.Key = Key16.Parse("18261");
                concreteItem1.FormulaKey = Key16.Parse("18200");
                var ssData1 = concreteItem1.CreateSizeSpecificDimensioningData();
                ssData1.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"); //Default Size

                concreteItem1.AddSizeSpecificDimensioningData(ssData1);
                // Both pairs of this item use factor 1.0 and offset 1.5; the first setter's item
                // with the same Key has one pair with factor 2.0 instead.
                var cData1 = concreteItem1.CreateConcreteDimensioningData();
                cData1.StartGradingPointKey = Key16.Parse("11305");
                cData1.EndGradingPointKey = Key16.Parse("11307");
                cData1.Factor = 1.0;
                cData1.Offset = 1.5;
                concreteItem1.AddConcreteDimensioningData(cData1);
                var cData2 = concreteItem1.CreateConcreteDimensioningData();
                cData2.StartGradingPointKey = Key16.Parse("11306");
                cData2.EndGradingPointKey = Key16.Parse("11308");
                cData2.Factor = 1.0;
                cData2.Offset = 1.5;
                concreteItem1.AddConcreteDimensioningData(cData2);

                hGroup.AddOrSet(concreteItem1);


                // Piece 63 item, Key 18663, with three pairs whose offsets -4, 6 and 10 match, in
                // order, the three pairs of the piece 64 item after it.
                var concreteItem = hGroup.CreateItem();
                concreteItem.IsHorizontal = true;
                concreteItem.FabricPieceKey = Key16.Parse("63");
                concreteItem.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
                concreteItem.Key = Key16.Parse("18663");
                concreteItem.FormulaKey = Key16.Parse("18600");
                var ssData = concreteItem.CreateSizeSpecificDimensioningData();
                ssData.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"); //Default Size

                concreteItem.AddSizeSpecificDimensioningData(ssData);
                var gpData1 = concreteItem.CreateConcreteDimensioningData();
                gpData1.StartGradingPointKey = Key16.Parse("13301");
                gpData1.EndGradingPointKey = Key16.Parse("13302");
                gpData1.Factor = 1.0;
                gpData1.Offset = -4;
                concreteItem.AddConcreteDimensioningData(gpData1);

                var gpData2 = concreteItem.CreateConcreteDimensioningData();
                gpData2.StartGradingPointKey = Key16.Parse("13303");
                gpData2.EndGradingPointKey = Key16.Parse("13304");
                gpData2.Factor = 1.0;
                gpData2.Offset = 6;
                concreteItem.AddConcreteDimensioningData(gpData2);

                var gpData3 = concreteItem.CreateConcreteDimensioningData();
                gpData3.StartGradingPointKey = Key16.Parse("13305");
                gpData3.EndGradingPointKey = Key16.Parse("13306");
                gpData3.Factor = 1.0;
                gpData3.Offset = 10;
                concreteItem.AddConcreteDimensioningData(gpData3);

                hGroup.AddOrSet(concreteItem);


                // Same FormulaKey 18600 as the piece 63 item; its grading points run 14301 to
                // 14306 in place of 13301 to 13306.
                var concreteItem2 = hGroup.CreateItem();
                concreteItem2.IsHorizontal = true;
                concreteItem2.FabricPieceKey = Key16.Parse("64");
                concreteItem2.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
                concreteItem2.Key = Key16.Parse("18664");
                concreteItem2.FormulaKey = Key16.Parse("18600");
                var ssData2 = concreteItem2.CreateSizeSpecificDimensioningData();
                ssData2.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"); //Default Size
                concreteItem2.AddSizeSpecificDimensioningData(ssData2);
                var gpData4 = concreteItem2.CreateConcreteDimensioningData();
                gpData4.StartGradingPointKey = Key16.Parse("14301");
                gpData4.EndGradingPointKey = Key16.Parse("14302");
                gpData4.Factor = 1.0;
                gpData4.Offset = -4;
                concreteItem2.AddConcreteDimensioningData(gpData4);

                var gpData5 = concreteItem2.CreateConcreteDimensioningData();
                gpData5.StartGradingPointKey = Key16.Parse("14303");
                gpData5.EndGradingPointKey = Key16.Parse("14304");
                gpData5.Factor = 1.0;
                gpData5.Offset = 6;
                concreteItem2.AddConcreteDimensioningData(gpData5);

                var gpData6 = concreteItem2.CreateConcreteDimensioningData();
                gpData6.StartGradingPointKey = Key16.Parse("14305");
                gpData6.EndGradingPointKey = Key16.Parse("14306");
                gpData6.Factor = 1.0;
                gpData6.Offset = 10;
                concreteItem2.AddConcreteDimensioningData(gpData6);

                hGroup.AddOrSet(concreteItem2);


                // Single-pair item on piece 63 under FormulaKey 18800, starting again at point
                // 13305, which the three-pair item above also uses.
                var concreteItem3 = hGroup.CreateItem();
                concreteItem3.IsHorizontal = true;
                concreteItem3.FabricPieceKey = Key16.Parse("63");
                concreteItem3.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
                concreteItem3.Key = Key16.Parse("18863");
                concreteItem3.FormulaKey = Key16.Parse("18800");
                var ssData4 = concreteItem3.CreateSizeSpecificDimensioningData();
                ssData4.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"); //Default Size
                concreteItem3.AddSizeSpecificDimensioningData(ssData4);
                var gpData7 = concreteItem3.CreateConcreteDimensioningData();
                gpData7.StartGradingPointKey = Key16.Parse("13305");
                gpData7.EndGradingPointKey = Key16.Parse("13307");
                gpData7.Factor = 1.0;
                gpData7.Offset = 1.5;
                concreteItem3.AddConcreteDimensioningData(gpData7);

                hGroup.AddOrSet(concreteItem3);

                // Last item, piece 64, also under FormulaKey 18800; its pair 14306 to 14308 starts
                // one point later than the piece 63 pair 13305 to 13307.
                var concreteItem4 = hGroup.CreateItem();
                concreteItem4.IsHorizontal = true;
                concreteItem4.FabricPieceKey = Key16.Parse("64");
                concreteItem4.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
                concreteItem4.Key = Key16.Parse("18864");
                concreteItem4.FormulaKey = Key16.Parse("18800");
                var ssData5 = concreteItem4.CreateSizeSpecificDimensioningData();
                ssData5.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"); //Default Size
                concreteItem4.AddSizeSpecificDimensioningData(ssData5);
                var gpData8 = concreteItem4.CreateConcreteDimensioningData();
                gpData8.StartGradingPointKey = Key16.Parse("14306");
                gpData8.EndGradingPointKey = Key16.Parse("14308");
                gpData8.Factor = 1.0;
                gpData8.Offset = 1.5;
                concreteItem4.AddConcreteDimensioningData(gpData8);

                // After this call the table has been handed five items, each with exactly one size
                // entry.
                hGroup.AddOrSet(concreteItem4);
        }
    }
}
