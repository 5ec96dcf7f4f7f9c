/*
 * Loads five fixed horizontal dimensioning items into a shape collection's grading table after
 * selecting one shape size. For each item, the method asks TableDimensioning for a new item and
 * fills in its fabric piece, control id, Key and FormulaKey. It then attaches one size-specific
 * entry for the selected size and one or more grading point pairs, and returns the item through
 * AddOrSet. The values match the next setter in these files, except that here the first item uses
 * Key 18361 and FormulaKey 18300 rather than 18261 and 18200.
 */
using System;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using System.Runtime.InteropServices;

namespace Phx.Components.Data.Templates
{
    /// <summary>
    /// Type GUID, readable through Type.GUID; it is the only class-level mark that tells this
    /// setter apart from the others here.
    /// </summary>
    [Guid("bb28ebe6-8ab7-404c-8fac-40e945b1a192")]
    public sealed class GksTemplateSetter46 : IGksTemplateSetter
    {
        /// <summary>
        /// Only writes to shapeData; nothing read from it changes which items or values are
        /// produced.
        /// </summary>
        public void SetTemplateData(IShapeCollection shapeData)
        {
            // Must stay equal to the ShapeSizeId given to each item's size entry below, since all
            // of them name the same size.
            shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"); //Default Size
            // Every item below is created from and handed back to this one table.
            var hGroup = shapeData.Grading.TableDimensioning;


                // First item, piece 61, carries two pairs, 11305 to 11307 and 11306 to 11308, both
                // with factor 1.0 and offset 1.5; its Key 18361 is FormulaKey's first three digits
                // followed by the FabricPieceKey, as for every item here.
                var concreteItem1 = hGroup.CreateItem();
                concreteItem1.IsHorizontal = true;
                concreteItem1.FabricPieceKey = Key16.Parse("61");
                concreteItem1.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
                concreteItem1.Key = Key16.Parse("18361");
                concreteItem1.FormulaKey = Key16.Parse("18300");
                var ssData1 = concreteItem1.CreateSizeSpecificDimensioningData();
                ssData1.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"); //Default Size

                concreteItem1.AddSizeSpecificDimensioningData(ssData1);
                var cData1 = concreteItem1.CreateConcreteDimensioningData();
                cData1.StartGradingPointKey = Key16.Parse("11305");
                cData1.EndGradingPointKey = Key16.Parse("11307");
                cData1.Factor = 1.0;
                cData1.Offset = 1.5;
                concreteItem1.AddConcreteDimensioningData(cData1);
                // The second pair is added to the same item, so one item carries several start/end
                // pairs, added in this order.
                var cData2 = concreteItem1.CreateConcreteDimensioningData();
                cData2.StartGradingPointKey = Key16.Parse("11306");
                cData2.EndGradingPointKey = Key16.Parse("11308");
                cData2.Factor = 1.0;
                cData2.Offset = 1.5;
                concreteItem1.AddConcreteDimensioningData(cData2);

                hGroup.AddOrSet(concreteItem1);


                // Item for piece 63 with three pairs; its offsets -4, 6 and 10 are repeated in the
                // same order by the piece 64 item that follows.
                var concreteItem = hGroup.CreateItem();
                concreteItem.IsHorizontal = true;
                concreteItem.FabricPieceKey = Key16.Parse("63");
                concreteItem.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
                concreteItem.Key = Key16.Parse("18663");
                concreteItem.FormulaKey = Key16.Parse("18600");
                var ssData = concreteItem.CreateSizeSpecificDimensioningData();
                ssData.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"); //Default Size

                concreteItem.AddSizeSpecificDimensioningData(ssData);
                // The pairs run between consecutive grading points, 13301/13302, 13303/13304 and
                // 13305/13306, all with factor 1.0.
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


                // Shares FormulaKey 18600 with the previous item; only the fabric piece, the Key
                // and the 143xx grading points differ.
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


                // Items three and four both use FormulaKey 18800 and each holds one pair with
                // offset 1.5; this one reuses point 13305, which the piece 63 item above already
                // used.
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

                var concreteItem4 = hGroup.CreateItem();
                concreteItem4.IsHorizontal = true;
                concreteItem4.FabricPieceKey = Key16.Parse("64");
                concreteItem4.ShapeTypeControlId = Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
                concreteItem4.Key = Key16.Parse("18864");
                concreteItem4.FormulaKey = Key16.Parse("18800");
                var ssData5 = concreteItem4.CreateSizeSpecificDimensioningData();
                ssData5.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"); //Default Size
                concreteItem4.AddSizeSpecificDimensioningData(ssData5);
                // Starts at 14306, while the matching piece 63 item starts at 13305, so these two
                // single pairs are not mirror images of each other.
                var gpData8 = concreteItem4.CreateConcreteDimensioningData();
                gpData8.StartGradingPointKey = Key16.Parse("14306");
                gpData8.EndGradingPointKey = Key16.Parse("14308");
                gpData8.Factor = 1.0;
                gpData8.Offset = 1.5;
                concreteItem4.AddConcreteDimensioningData(gpData8);

                // Final item; by this point the table has received five items from this call.
                hGroup.AddOrSet(concreteItem4);
        }
    }
}
