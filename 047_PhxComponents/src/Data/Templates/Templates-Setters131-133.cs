/*
 * Fills a shape collection's grading data with fixed dimensioning presets, one hard-coded preset
 * per sealed IGksTemplateSetter class, each written when SetTemplateData is called. Each call
 * first sets Grading.SelectedShapeSizeId, then takes Grading.TableDimensioning. For each preset
 * item it asks that table for a new item, fills the item's keys, attaches one size-specific entry
 * and one or more concrete entries that the item itself creates, and passes the built item to
 * AddOrSet. The classes hold no fields, so the only state they touch is the shapeData passed in.
 * There is no try/catch, so a throw partway through leaves the earlier writes in place.
 */
using System;

using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

#pragma warning disable

namespace Phx.Components.Data.Templates;

/// <summary>
/// GuidAttribute fixes the GUID that typeof(GksTemplateSetter131).GUID reports; each of the three
/// classes carries a different one. This setter adds five items, is the only one using Factor 2
/// (for both piece 61 items), keeps all four piece 63 entries in a single item, and splits piece 64
/// across two items.
/// </summary>
[System.Runtime.InteropServices.Guid("a9d8144d-d70e-4e92-b18a-d4fbbe04b9e9")]
public sealed class GksTemplateSetter131 : IGksTemplateSetter {
   /// <summary>
   /// Returns nothing; every effect is a write into shapeData. A null shapeData or a null Grading
   /// throws NullReferenceException on the first statement, before anything is written.
   /// </summary>
   public void SetTemplateData(IShapeCollection shapeData) {
      // The same size GUID literal is repeated in every size-specific entry below, so changing the
      // selected size means editing each of those literals as well.
      shapeData.Grading.SelectedShapeSizeId = System.Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
      {
         // Fetched once and reused, so all five items are created by and handed back to this one
         // table instance.
         ITableRefDimensioning refDimensioning = shapeData.Grading.TableDimensioning;
         {
            // The item comes from the table's own factory and is filled here before it is passed
            // to AddOrSet further down.
            var item = refDimensioning.CreateItem();
            // Every item in all three setters sets IsHorizontal to true.
            item.IsHorizontal = true;
            // Piece keys in this file are 61, 63 and 64. Grading point keys used with piece 61 all
            // start with 113, with piece 63 with 133, and with piece 64 with 143.
            item.FabricPieceKey = Key16.Parse("61");
            // This control GUID is identical in every item of all three setters.
            item.ShapeTypeControlId = System.Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
            // In every item in this file, Key equals FormulaKey plus FabricPieceKey; here 18200 +
            // 61 = 18261. Changing the piece or formula without the Key breaks that pattern.
            item.Key = Key16.Parse("18261");
            item.FormulaKey = Key16.Parse("18200");
            {
               // The size-specific entry is created through the item and attached to that same
               // item, mirroring how the item itself comes from the table.
               var sizeSpecificItem = item.CreateSizeSpecificDimensioningData();
               // new Guid(string) and Guid.Parse accept this same text and produce equal values,
               // so this matches SelectedShapeSizeId set above.
               sizeSpecificItem.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
               item.AddSizeSpecificDimensioningData(sizeSpecificItem);
            }
            {
               // Each concrete entry pairs a start and an end grading point key with a Factor and
               // an Offset. The item collects them through AddConcreteDimensioningData in the
               // order added.
               var concreteItem = item.CreateConcreteDimensioningData();
               concreteItem.StartGradingPointKey = Key16.Parse("11305");
               concreteItem.EndGradingPointKey = Key16.Parse("11307");
               // Factor 2 appears only in this setter's two piece 61 items; all other entries in
               // the file use 1.
               concreteItem.Factor = 2;
               concreteItem.Offset = 1.5;
               item.AddConcreteDimensioningData(concreteItem);
            }
            refDimensioning.AddOrSet(item);
         }
         {
            // The second piece 61 item: Key 18361 = 18300 + 61. It holds one concrete entry with
            // the same Factor 2 and Offset 1.5 as the first item.
            var item = refDimensioning.CreateItem();
            item.IsHorizontal = true;
            item.FabricPieceKey = Key16.Parse("61");
            item.ShapeTypeControlId = System.Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
            item.Key = Key16.Parse("18361");
            item.FormulaKey = Key16.Parse("18300");
            {
               var sizeSpecificItem = item.CreateSizeSpecificDimensioningData();
               sizeSpecificItem.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
               item.AddSizeSpecificDimensioningData(sizeSpecificItem);
            }
            {
               var concreteItem = item.CreateConcreteDimensioningData();
               concreteItem.StartGradingPointKey = Key16.Parse("11310");
               concreteItem.EndGradingPointKey = Key16.Parse("11308");
               concreteItem.Factor = 2;
               concreteItem.Offset = 1.5;
               item.AddConcreteDimensioningData(concreteItem);
            }
            refDimensioning.AddOrSet(item);
         }
         {
            // The piece 63 item under formula 18800 (18800 + 63 = 18863) carries four concrete
            // entries. Their offsets are -4, 6, 10 and 1.5, all with Factor 1.
            var item = refDimensioning.CreateItem();
            item.IsHorizontal = true;
            item.FabricPieceKey = Key16.Parse("63");
            item.ShapeTypeControlId = System.Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
            item.Key = Key16.Parse("18863");
            item.FormulaKey = Key16.Parse("18800");
            {
               var sizeSpecificItem = item.CreateSizeSpecificDimensioningData();
               sizeSpecificItem.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
               item.AddSizeSpecificDimensioningData(sizeSpecificItem);
            }
            {
               var concreteItem = item.CreateConcreteDimensioningData();
               concreteItem.StartGradingPointKey = Key16.Parse("13301");
               concreteItem.EndGradingPointKey = Key16.Parse("13302");
               concreteItem.Factor = 1;
               concreteItem.Offset = -4;
               item.AddConcreteDimensioningData(concreteItem);
            }
            {
               var concreteItem = item.CreateConcreteDimensioningData();
               concreteItem.StartGradingPointKey = Key16.Parse("13303");
               concreteItem.EndGradingPointKey = Key16.Parse("13304");
               concreteItem.Factor = 1;
               concreteItem.Offset = 6;
               item.AddConcreteDimensioningData(concreteItem);
            }
            {
               var concreteItem = item.CreateConcreteDimensioningData();
               concreteItem.StartGradingPointKey = Key16.Parse("13305");
               concreteItem.EndGradingPointKey = Key16.Parse("13306");
               concreteItem.Factor = 1;
               concreteItem.Offset = 10;
               item.AddConcreteDimensioningData(concreteItem);
            }
            {
               // This fourth entry reuses start point 13305 from the third entry but ends at
               // 13307, so two entries of this item share a start point.
               var concreteItem = item.CreateConcreteDimensioningData();
               concreteItem.StartGradingPointKey = Key16.Parse("13305");
               concreteItem.EndGradingPointKey = Key16.Parse("13307");
               concreteItem.Factor = 1;
               concreteItem.Offset = 1.5;
               item.AddConcreteDimensioningData(concreteItem);
            }
            refDimensioning.AddOrSet(item);
         }
         {
            // Piece 64 gets the same -4, 6, 10 offsets as piece 63, but under formula 18700 (18700
            // + 64 = 18764). Its Offset 1.5 entry goes into a separate item further down rather
            // than into this one.
            var item = refDimensioning.CreateItem();
            item.IsHorizontal = true;
            item.FabricPieceKey = Key16.Parse("64");
            item.ShapeTypeControlId = System.Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
            item.Key = Key16.Parse("18764");
            item.FormulaKey = Key16.Parse("18700");
            {
               var sizeSpecificItem = item.CreateSizeSpecificDimensioningData();
               sizeSpecificItem.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
               item.AddSizeSpecificDimensioningData(sizeSpecificItem);
            }
            {
               var concreteItem = item.CreateConcreteDimensioningData();
               concreteItem.StartGradingPointKey = Key16.Parse("14301");
               concreteItem.EndGradingPointKey = Key16.Parse("14302");
               concreteItem.Factor = 1;
               concreteItem.Offset = -4;
               item.AddConcreteDimensioningData(concreteItem);
            }
            {
               var concreteItem = item.CreateConcreteDimensioningData();
               concreteItem.StartGradingPointKey = Key16.Parse("14303");
               concreteItem.EndGradingPointKey = Key16.Parse("14304");
               concreteItem.Factor = 1;
               concreteItem.Offset = 6;
               item.AddConcreteDimensioningData(concreteItem);
            }
            {
               var concreteItem = item.CreateConcreteDimensioningData();
               concreteItem.StartGradingPointKey = Key16.Parse("14305");
               concreteItem.EndGradingPointKey = Key16.Parse("14306");
               concreteItem.Factor = 1;
               concreteItem.Offset = 10;
               item.AddConcreteDimensioningData(concreteItem);
            }
            refDimensioning.AddOrSet(item);
         }
         {
            // Same FormulaKey 18800 as the piece 63 item above. Key 18864 = 18800 + 64 stays
            // distinct from 18863, so no two items in this setter share a Key.
            var item = refDimensioning.CreateItem();
            item.IsHorizontal = true;
            item.FabricPieceKey = Key16.Parse("64");
            item.ShapeTypeControlId = System.Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
            item.Key = Key16.Parse("18864");
            item.FormulaKey = Key16.Parse("18800");
            {
               var sizeSpecificItem = item.CreateSizeSpecificDimensioningData();
               sizeSpecificItem.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
               item.AddSizeSpecificDimensioningData(sizeSpecificItem);
            }
            {
               // Starts at 14305, the same start as the third entry of item 18764, and ends at
               // 14307. The other two setters use 14306 to 14308 for this item.
               var concreteItem = item.CreateConcreteDimensioningData();
               concreteItem.StartGradingPointKey = Key16.Parse("14305");
               concreteItem.EndGradingPointKey = Key16.Parse("14307");
               concreteItem.Factor = 1;
               concreteItem.Offset = 1.5;
               item.AddConcreteDimensioningData(concreteItem);
            }
            // The fifth and last AddOrSet of this setter; the method returns right after it.
            refDimensioning.AddOrSet(item);
         }
      }
   }
}

/// <summary>
/// Adds five items, all with Factor 1. One piece 61 item under formula 18300 holds two entries.
/// Pieces 63 and 64 each get an 18600 item with offsets -4, 6, 10 and an 18800 item with a single
/// Offset 1.5 entry.
/// </summary>
[System.Runtime.InteropServices.Guid("bb28ebe6-8ab7-404c-8fac-40e945b1a192")]
public sealed class GksTemplateSetter132 : IGksTemplateSetter {
   public void SetTemplateData(IShapeCollection shapeData) {
      // The same size GUID as in the other setters, repeated again in each size-specific entry
      // below.
      shapeData.Grading.SelectedShapeSizeId = System.Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
      {
         ITableRefDimensioning refDimensioning = shapeData.Grading.TableDimensioning;
         {
            var item = refDimensioning.CreateItem();
            item.IsHorizontal = true;
            item.FabricPieceKey = Key16.Parse("61");
            item.ShapeTypeControlId = System.Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
            // Key 18361 = 18300 + 61, the same Key and FormulaKey as the second item of
            // GksTemplateSetter131. Here it carries two Factor 1 entries instead of one Factor 2
            // entry.
            item.Key = Key16.Parse("18361");
            item.FormulaKey = Key16.Parse("18300");
            {
               var sizeSpecificItem = item.CreateSizeSpecificDimensioningData();
               sizeSpecificItem.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
               item.AddSizeSpecificDimensioningData(sizeSpecificItem);
            }
            {
               var concreteItem = item.CreateConcreteDimensioningData();
               concreteItem.StartGradingPointKey = Key16.Parse("11305");
               concreteItem.EndGradingPointKey = Key16.Parse("11307");
               concreteItem.Factor = 1;
               concreteItem.Offset = 1.5;
               item.AddConcreteDimensioningData(concreteItem);
            }
            {
               // The second entry shifts both grading points up by one from the first (11306 to
               // 11308 against 11305 to 11307) and keeps Offset 1.5.
               var concreteItem = item.CreateConcreteDimensioningData();
               concreteItem.StartGradingPointKey = Key16.Parse("11306");
               concreteItem.EndGradingPointKey = Key16.Parse("11308");
               concreteItem.Factor = 1;
               concreteItem.Offset = 1.5;
               item.AddConcreteDimensioningData(concreteItem);
            }
            refDimensioning.AddOrSet(item);
         }
         {
            var item = refDimensioning.CreateItem();
            item.IsHorizontal = true;
            item.FabricPieceKey = Key16.Parse("63");
            item.ShapeTypeControlId = System.Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
            // Key 18663 = 18600 + 63. Pieces 63 and 64 share FormulaKey 18600 in this setter,
            // where GksTemplateSetter131 used 18800 and 18700 for the -4, 6, 10 entries.
            item.Key = Key16.Parse("18663");
            item.FormulaKey = Key16.Parse("18600");
            {
               var sizeSpecificItem = item.CreateSizeSpecificDimensioningData();
               sizeSpecificItem.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
               item.AddSizeSpecificDimensioningData(sizeSpecificItem);
            }
            {
               var concreteItem = item.CreateConcreteDimensioningData();
               concreteItem.StartGradingPointKey = Key16.Parse("13301");
               concreteItem.EndGradingPointKey = Key16.Parse("13302");
               concreteItem.Factor = 1;
               // The three entries of this item use consecutive point pairs 13301/13302,
               // 13303/13304 and 13305/13306 with offsets -4, 6 and 10.
               concreteItem.Offset = -4;
               item.AddConcreteDimensioningData(concreteItem);
            }
            {
               var concreteItem = item.CreateConcreteDimensioningData();
               concreteItem.StartGradingPointKey = Key16.Parse("13303");
               concreteItem.EndGradingPointKey = Key16.Parse("13304");
               concreteItem.Factor = 1;
               concreteItem.Offset = 6;
               item.AddConcreteDimensioningData(concreteItem);
            }
            {
               var concreteItem = item.CreateConcreteDimensioningData();
               concreteItem.StartGradingPointKey = Key16.Parse("13305");
               concreteItem.EndGradingPointKey = Key16.Parse("13306");
               concreteItem.Factor = 1;
               concreteItem.Offset = 10;
               item.AddConcreteDimensioningData(concreteItem);
            }
            refDimensioning.AddOrSet(item);
         }
         {
            var item = refDimensioning.CreateItem();
            item.IsHorizontal = true;
            item.FabricPieceKey = Key16.Parse("64");
            item.ShapeTypeControlId = System.Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
            // Key 18664 = 18600 + 64; same formula and offsets as the piece 63 item, with 143
            // grading points.
            item.Key = Key16.Parse("18664");
            item.FormulaKey = Key16.Parse("18600");
            {
               var sizeSpecificItem = item.CreateSizeSpecificDimensioningData();
               sizeSpecificItem.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
               item.AddSizeSpecificDimensioningData(sizeSpecificItem);
            }
            {
               var concreteItem = item.CreateConcreteDimensioningData();
               concreteItem.StartGradingPointKey = Key16.Parse("14301");
               concreteItem.EndGradingPointKey = Key16.Parse("14302");
               concreteItem.Factor = 1;
               concreteItem.Offset = -4;
               item.AddConcreteDimensioningData(concreteItem);
            }
            {
               var concreteItem = item.CreateConcreteDimensioningData();
               concreteItem.StartGradingPointKey = Key16.Parse("14303");
               concreteItem.EndGradingPointKey = Key16.Parse("14304");
               concreteItem.Factor = 1;
               concreteItem.Offset = 6;
               item.AddConcreteDimensioningData(concreteItem);
            }
            {
               var concreteItem = item.CreateConcreteDimensioningData();
               concreteItem.StartGradingPointKey = Key16.Parse("14305");
               concreteItem.EndGradingPointKey = Key16.Parse("14306");
               concreteItem.Factor = 1;
               concreteItem.Offset = 10;
               item.AddConcreteDimensioningData(concreteItem);
            }
            refDimensioning.AddOrSet(item);
         }
         {
            var item = refDimensioning.CreateItem();
            item.IsHorizontal = true;
            item.FabricPieceKey = Key16.Parse("63");
            item.ShapeTypeControlId = System.Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
            // Key 18863 = 18800 + 63. This item holds only the Offset 1.5 entry for piece 63,
            // split off from the 18663 item.
            item.Key = Key16.Parse("18863");
            item.FormulaKey = Key16.Parse("18800");
            {
               var sizeSpecificItem = item.CreateSizeSpecificDimensioningData();
               sizeSpecificItem.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
               item.AddSizeSpecificDimensioningData(sizeSpecificItem);
            }
            {
               var concreteItem = item.CreateConcreteDimensioningData();
               // Shares start point 13305 with the third entry of item 18663 and ends at 13307.
               concreteItem.StartGradingPointKey = Key16.Parse("13305");
               concreteItem.EndGradingPointKey = Key16.Parse("13307");
               concreteItem.Factor = 1;
               concreteItem.Offset = 1.5;
               item.AddConcreteDimensioningData(concreteItem);
            }
            refDimensioning.AddOrSet(item);
         }
         {
            var item = refDimensioning.CreateItem();
            item.IsHorizontal = true;
            item.FabricPieceKey = Key16.Parse("64");
            item.ShapeTypeControlId = System.Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
            // Key 18864 = 18800 + 64. It has the same Key as the last item of GksTemplateSetter131
            // but different grading points.
            item.Key = Key16.Parse("18864");
            item.FormulaKey = Key16.Parse("18800");
            {
               var sizeSpecificItem = item.CreateSizeSpecificDimensioningData();
               sizeSpecificItem.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
               item.AddSizeSpecificDimensioningData(sizeSpecificItem);
            }
            {
               var concreteItem = item.CreateConcreteDimensioningData();
               // Runs from 14306 to 14308, whereas GksTemplateSetter131 uses 14305 to 14307 for
               // this Key.
               concreteItem.StartGradingPointKey = Key16.Parse("14306");
               concreteItem.EndGradingPointKey = Key16.Parse("14308");
               concreteItem.Factor = 1;
               concreteItem.Offset = 1.5;
               item.AddConcreteDimensioningData(concreteItem);
            }
            // The fifth AddOrSet; every Key in this setter (18361, 18663, 18664, 18863, 18864) is
            // distinct.
            refDimensioning.AddOrSet(item);
         }
      }
   }
}

/// <summary>
/// Writes the same five items as GksTemplateSetter132 except the first, which uses Key 18261 and
/// FormulaKey 18200 instead of 18361 and 18300. Its GuidAttribute value differs from the other two
/// classes.
/// </summary>
[System.Runtime.InteropServices.Guid("ecba72d1-4cab-45d6-92f7-ee859b8a89f4")]
public sealed class GksTemplateSetter133 : IGksTemplateSetter {
   public void SetTemplateData(IShapeCollection shapeData) {
      // The same selected size as the other two setters.
      shapeData.Grading.SelectedShapeSizeId = System.Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
      {
         ITableRefDimensioning refDimensioning = shapeData.Grading.TableDimensioning;
         {
            var item = refDimensioning.CreateItem();
            item.IsHorizontal = true;
            item.FabricPieceKey = Key16.Parse("61");
            item.ShapeTypeControlId = System.Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
            // Key 18261 = 18200 + 61, the Key of the first item in GksTemplateSetter131. Here it
            // has the two Factor 1 entries that GksTemplateSetter132 stores under 18361.
            item.Key = Key16.Parse("18261");
            item.FormulaKey = Key16.Parse("18200");
            {
               var sizeSpecificItem = item.CreateSizeSpecificDimensioningData();
               sizeSpecificItem.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
               item.AddSizeSpecificDimensioningData(sizeSpecificItem);
            }
            {
               var concreteItem = item.CreateConcreteDimensioningData();
               concreteItem.StartGradingPointKey = Key16.Parse("11305");
               concreteItem.EndGradingPointKey = Key16.Parse("11307");
               concreteItem.Factor = 1;
               concreteItem.Offset = 1.5;
               item.AddConcreteDimensioningData(concreteItem);
            }
            {
               var concreteItem = item.CreateConcreteDimensioningData();
               // As in GksTemplateSetter132, the second entry is the first one shifted by one
               // grading point, with the same Offset 1.5.
               concreteItem.StartGradingPointKey = Key16.Parse("11306");
               concreteItem.EndGradingPointKey = Key16.Parse("11308");
               concreteItem.Factor = 1;
               concreteItem.Offset = 1.5;
               item.AddConcreteDimensioningData(concreteItem);
            }
            refDimensioning.AddOrSet(item);
         }
         {
            var item = refDimensioning.CreateItem();
            item.IsHorizontal = true;
            item.FabricPieceKey = Key16.Parse("63");
            item.ShapeTypeControlId = System.Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
            // From this item on, every item matches GksTemplateSetter132 in piece, Key, FormulaKey
            // and concrete entries.
            item.Key = Key16.Parse("18663");
            item.FormulaKey = Key16.Parse("18600");
            {
               var sizeSpecificItem = item.CreateSizeSpecificDimensioningData();
               sizeSpecificItem.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
               item.AddSizeSpecificDimensioningData(sizeSpecificItem);
            }
            {
               var concreteItem = item.CreateConcreteDimensioningData();
               concreteItem.StartGradingPointKey = Key16.Parse("13301");
               concreteItem.EndGradingPointKey = Key16.Parse("13302");
               concreteItem.Factor = 1;
               concreteItem.Offset = -4;
               item.AddConcreteDimensioningData(concreteItem);
            }
            {
               var concreteItem = item.CreateConcreteDimensioningData();
               concreteItem.StartGradingPointKey = Key16.Parse("13303");
               concreteItem.EndGradingPointKey = Key16.Parse("13304");
               concreteItem.Factor = 1;
               concreteItem.Offset = 6;
               item.AddConcreteDimensioningData(concreteItem);
            }
            {
               var concreteItem = item.CreateConcreteDimensioningData();
               concreteItem.StartGradingPointKey = Key16.Parse("13305");
               concreteItem.EndGradingPointKey = Key16.Parse("13306");
               concreteItem.Factor = 1;
               concreteItem.Offset = 10;
               item.AddConcreteDimensioningData(concreteItem);
            }
            refDimensioning.AddOrSet(item);
         }
         {
            var item = refDimensioning.CreateItem();
            item.IsHorizontal = true;
            item.FabricPieceKey = Key16.Parse("64");
            item.ShapeTypeControlId = System.Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
            // Shares FormulaKey 18600 with the piece 63 item just added; Key 18664 = 18600 + 64
            // keeps them apart.
            item.Key = Key16.Parse("18664");
            item.FormulaKey = Key16.Parse("18600");
            {
               var sizeSpecificItem = item.CreateSizeSpecificDimensioningData();
               sizeSpecificItem.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
               item.AddSizeSpecificDimensioningData(sizeSpecificItem);
            }
            {
               var concreteItem = item.CreateConcreteDimensioningData();
               concreteItem.StartGradingPointKey = Key16.Parse("14301");
               concreteItem.EndGradingPointKey = Key16.Parse("14302");
               concreteItem.Factor = 1;
               concreteItem.Offset = -4;
               item.AddConcreteDimensioningData(concreteItem);
            }
            {
               var concreteItem = item.CreateConcreteDimensioningData();
               concreteItem.StartGradingPointKey = Key16.Parse("14303");
               concreteItem.EndGradingPointKey = Key16.Parse("14304");
               concreteItem.Factor = 1;
               concreteItem.Offset = 6;
               item.AddConcreteDimensioningData(concreteItem);
            }
            {
               var concreteItem = item.CreateConcreteDimensioningData();
               concreteItem.StartGradingPointKey = Key16.Parse("14305");
               concreteItem.EndGradingPointKey = Key16.Parse("14306");
               concreteItem.Factor = 1;
               concreteItem.Offset = 10;
               item.AddConcreteDimensioningData(concreteItem);
            }
            refDimensioning.AddOrSet(item);
         }
         {
            var item = refDimensioning.CreateItem();
            item.IsHorizontal = true;
            item.FabricPieceKey = Key16.Parse("63");
            item.ShapeTypeControlId = System.Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
            // The Offset 1.5 entry for piece 63, kept in its own 18800 item.
            item.Key = Key16.Parse("18863");
            item.FormulaKey = Key16.Parse("18800");
            {
               var sizeSpecificItem = item.CreateSizeSpecificDimensioningData();
               sizeSpecificItem.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
               item.AddSizeSpecificDimensioningData(sizeSpecificItem);
            }
            {
               var concreteItem = item.CreateConcreteDimensioningData();
               concreteItem.StartGradingPointKey = Key16.Parse("13305");
               concreteItem.EndGradingPointKey = Key16.Parse("13307");
               concreteItem.Factor = 1;
               concreteItem.Offset = 1.5;
               item.AddConcreteDimensioningData(concreteItem);
            }
            refDimensioning.AddOrSet(item);
         }
         {
            var item = refDimensioning.CreateItem();
            item.IsHorizontal = true;
            item.FabricPieceKey = Key16.Parse("64");
            item.ShapeTypeControlId = System.Guid.Parse("c55d49dd-62f5-4963-80cb-562d9f50f73d");
            item.Key = Key16.Parse("18864");
            item.FormulaKey = Key16.Parse("18800");
            {
               var sizeSpecificItem = item.CreateSizeSpecificDimensioningData();
               sizeSpecificItem.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
               item.AddSizeSpecificDimensioningData(sizeSpecificItem);
            }
            {
               var concreteItem = item.CreateConcreteDimensioningData();
               // 14306 to 14308, the same pair GksTemplateSetter132 uses.
               concreteItem.StartGradingPointKey = Key16.Parse("14306");
               concreteItem.EndGradingPointKey = Key16.Parse("14308");
               concreteItem.Factor = 1;
               concreteItem.Offset = 1.5;
               item.AddConcreteDimensioningData(concreteItem);
            }
            // Last write of the method; shapeData now holds the selected size plus whatever the
            // table keeps from these five AddOrSet calls.
            refDimensioning.AddOrSet(item);
         }
      }
   }
}
