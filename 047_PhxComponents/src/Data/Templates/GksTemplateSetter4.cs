/*
 * Fills the passed shape collection with one fixed template for fabric pieces 51 and 52 in the
 * size whose GUID is hard-coded throughout. It first writes dimensioning items into the grading
 * dimensioning table. It then writes mirror dependencies into the grading point table. Finally it
 * finds or creates the base size and gives it one single shape per piece, whose base element lists
 * eight shape-line keys backed by items in that shape's own line table. Every table item goes
 * through the same steps: create it from its table, fill its fields and nested records, then store
 * it with AddOrSet. Piece 51 uses point keys 13xx and piece 52 uses 23xx; the two pieces share one
 * structure and differ only in a few correction and size numbers.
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
   /// GuidAttribute from System.Runtime.InteropServices fixes the GUID that Type.GUID reports for
   /// this class. It has no link to the shape-size GUID literal used inside the method; changing
   /// one does not affect the other.
   /// </summary>
   [Guid("354e1283-d72b-4725-a406-380192c1ab52")]
   public sealed class GksTemplateSetter4 : IGksTemplateSetter
   {
      /// <summary>
      /// Requires shapeData and shapeData.Grading to be non-null, because both are dereferenced on
      /// the first statement before any check. The method returns nothing: it writes into the two
      /// grading tables and into ShapeSizes of the given collection and reports nothing about what
      /// it added or replaced.
      /// </summary>
      public void SetTemplateData(IShapeCollection shapeData)
      {

        // Selects the template size by id before the method has made sure a size with that id
        // exists; the size is looked up or created near the end. The same GUID literal is repeated
        // in every ShapeSizeId below and in the ShapeSizes lookup, so all copies must be changed
        // together or the dimensioning data will point at a different size than the one selected.
        shapeData.Grading.SelectedShapeSizeId = System.Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

        {
         // Every dimensioning block fetches the table, creates an item from it, fills the item's
         // keys, attaches one size-specific record and one or more concrete records, and stores
         // the item last. Each block declares its own locals inside braces, so no value leaks from
         // one block into the next.
         var t = shapeData.Grading.TableDimensioning;

         // Item keys follow the rule measurement or formula key plus piece number. Here 5000 + 51
         // = 5051, and the next block uses 5000 + 52 = 5052.
         var i = t.CreateItem();
         // IsHorizontal is set only on the 5000, 5900 and 6100 items. The 7000, 8900 and 15000
         // items leave it at whatever CreateItem supplies.
         i.IsHorizontal = true;
         i.FabricPieceKey = Key16.Parse("51");
         // This same ShapeTypeControlId literal is written on every dimensioning item and every
         // grading point item in the method.
         i.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
         i.Key = Key16.Parse("5051");
         i.MeasurementKey = Key16.Parse("5000");
         // The size-specific record is tied to the template size only through ShapeSizeId. For
         // piece 51 no correction is set here, while the matching piece 52 item sets 1.5 cm and 9
         // stitches.
         var d = i.CreateSizeSpecificDimensioningData();
         d.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
         i.AddSizeSpecificDimensioningData(d);
         {
            // Each concrete record spans a start and an end grading point. This item uses
            // 1321→1322 and then 1323→1324, which are exactly the pairs declared as mirrors of
            // each other in the grading point table further down.
            var c= i.CreateConcreteDimensioningData();
            c.StartGradingPointKey = Key16.Parse("1321");
            c.EndGradingPointKey = Key16.Parse("1322");
            c.Factor = 1;
            c.Offset = 0;
            i.AddConcreteDimensioningData(c);
         }

         {
            // Second span of the same item. An item may hold several concrete records; the 7000,
            // 8900 and 15000 items below hold one each.
            var c= i.CreateConcreteDimensioningData();
            c.StartGradingPointKey = Key16.Parse("1323");
            c.EndGradingPointKey = Key16.Parse("1324");
            c.Factor = 1;
            c.Offset = 0;
            i.AddConcreteDimensioningData(c);
         }

         // The item is stored only after its size-specific and concrete records are attached, so
         // AddOrSet receives it complete.
         t.AddOrSet(i);
      }


      {
         var t = shapeData.Grading.TableDimensioning;

         // Piece 52 copy of the block above. It keeps measurement key 5000, uses item key 5000 +
         // 52 = 5052, and shifts every point key by 1000, so 1321 becomes 2321.
         var i = t.CreateItem();
         i.IsHorizontal = true;
         i.FabricPieceKey = Key16.Parse("52");
         i.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
         i.Key = Key16.Parse("5052");
         i.MeasurementKey = Key16.Parse("5000");
         var d = i.CreateSizeSpecificDimensioningData();
         d.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
         // Corrections are given in both centimetres and stitches and set independently; nothing
         // here converts one into the other. The pairs used are 1.5 cm with 9 stitches here, and
         // 0.5 cm with 2 stitches on the 15000 items.
         d.CorrectionInCm = 1.5d;
         d.CorrectionInStitches = 9;
         i.AddSizeSpecificDimensioningData(d);
         {
            var c= i.CreateConcreteDimensioningData();
            c.StartGradingPointKey = Key16.Parse("2321");
            c.EndGradingPointKey = Key16.Parse("2322");
            c.Factor = 1;
            c.Offset = 0;
            i.AddConcreteDimensioningData(c);
         }

         {
            var c= i.CreateConcreteDimensioningData();
            c.StartGradingPointKey = Key16.Parse("2323");
            c.EndGradingPointKey = Key16.Parse("2324");
            c.Factor = 1;
            c.Offset = 0;
            i.AddConcreteDimensioningData(c);
         }

         t.AddOrSet(i);
      }


      {
         var t = shapeData.Grading.TableDimensioning;

         // Measurement 5900 spans the outer pairs 1325→1326 and 1327→1328, giving item key 5900 +
         // 51 = 5951. Like 5051 it carries no correction for piece 51.
         var i = t.CreateItem();
         i.IsHorizontal = true;
         i.FabricPieceKey = Key16.Parse("51");
         i.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
         i.Key = Key16.Parse("5951");
         i.MeasurementKey = Key16.Parse("5900");
         var d = i.CreateSizeSpecificDimensioningData();
         d.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
         i.AddSizeSpecificDimensioningData(d);
         {
            var c= i.CreateConcreteDimensioningData();
            c.StartGradingPointKey = Key16.Parse("1325");
            c.EndGradingPointKey = Key16.Parse("1326");
            c.Factor = 1;
            c.Offset = 0;
            i.AddConcreteDimensioningData(c);
         }

         {
            var c= i.CreateConcreteDimensioningData();
            c.StartGradingPointKey = Key16.Parse("1327");
            c.EndGradingPointKey = Key16.Parse("1328");
            c.Factor = 1;
            c.Offset = 0;
            i.AddConcreteDimensioningData(c);
         }

         t.AddOrSet(i);
      }


      {
         var t = shapeData.Grading.TableDimensioning;

         // Piece 52 counterpart of 5951: 5900 + 52 = 5952, points 2325 to 2328, and again the 1.5
         // cm and 9 stitch correction that the piece 51 item lacks.
         var i = t.CreateItem();
         i.IsHorizontal = true;
         i.FabricPieceKey = Key16.Parse("52");
         i.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
         i.Key = Key16.Parse("5952");
         i.MeasurementKey = Key16.Parse("5900");
         var d = i.CreateSizeSpecificDimensioningData();
         d.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
         d.CorrectionInCm = 1.5d;
         d.CorrectionInStitches = 9;
         i.AddSizeSpecificDimensioningData(d);
         {
            var c= i.CreateConcreteDimensioningData();
            c.StartGradingPointKey = Key16.Parse("2325");
            c.EndGradingPointKey = Key16.Parse("2326");
            c.Factor = 1;
            c.Offset = 0;
            i.AddConcreteDimensioningData(c);
         }

         {
            var c= i.CreateConcreteDimensioningData();
            c.StartGradingPointKey = Key16.Parse("2327");
            c.EndGradingPointKey = Key16.Parse("2328");
            c.Factor = 1;
            c.Offset = 0;
            i.AddConcreteDimensioningData(c);
         }

         t.AddOrSet(i);
      }


      {
         var t = shapeData.Grading.TableDimensioning;

         // Measurement 6100 spans points 1301 to 1304, outside the mirrored group 1321 to 1328.
         // Only its first span gets a non-zero Offset, -4; the second span keeps 0.
         var i = t.CreateItem();
         i.IsHorizontal = true;
         i.FabricPieceKey = Key16.Parse("51");
         i.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
         i.Key = Key16.Parse("6151");
         i.MeasurementKey = Key16.Parse("6100");
         var d = i.CreateSizeSpecificDimensioningData();
         d.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
         i.AddSizeSpecificDimensioningData(d);
         {
            var c= i.CreateConcreteDimensioningData();
            c.StartGradingPointKey = Key16.Parse("1301");
            c.EndGradingPointKey = Key16.Parse("1302");
            c.Factor = 1;
            c.Offset = -4;
            i.AddConcreteDimensioningData(c);
         }

         {
            var c= i.CreateConcreteDimensioningData();
            c.StartGradingPointKey = Key16.Parse("1303");
            c.EndGradingPointKey = Key16.Parse("1304");
            c.Factor = 1;
            c.Offset = 0;
            i.AddConcreteDimensioningData(c);
         }

         t.AddOrSet(i);
      }


      {
         var t = shapeData.Grading.TableDimensioning;

         // Piece 52 counterpart of 6151, using points 2301 to 2304 with the same -4 Offset on the
         // first span only and the 1.5 cm and 9 stitch correction.
         var i = t.CreateItem();
         i.IsHorizontal = true;
         i.FabricPieceKey = Key16.Parse("52");
         i.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
         i.Key = Key16.Parse("6152");
         i.MeasurementKey = Key16.Parse("6100");
         var d = i.CreateSizeSpecificDimensioningData();
         d.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
         d.CorrectionInCm = 1.5d;
         d.CorrectionInStitches = 9;
         i.AddSizeSpecificDimensioningData(d);
         {
            var c= i.CreateConcreteDimensioningData();
            c.StartGradingPointKey = Key16.Parse("2301");
            c.EndGradingPointKey = Key16.Parse("2302");
            c.Factor = 1;
            c.Offset = -4;
            i.AddConcreteDimensioningData(c);
         }

         {
            var c= i.CreateConcreteDimensioningData();
            c.StartGradingPointKey = Key16.Parse("2303");
            c.EndGradingPointKey = Key16.Parse("2304");
            c.Factor = 1;
            c.Offset = 0;
            i.AddConcreteDimensioningData(c);
         }

         t.AddOrSet(i);
      }


      {
         var t = shapeData.Grading.TableDimensioning;

         var i = t.CreateItem();
         i.FabricPieceKey = Key16.Parse("51");
         i.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
         i.Key  = Key16.Parse("7051");
         i.MeasurementKey = Key16.Parse("7000");
         var d = i.CreateSizeSpecificDimensioningData();
         d.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
         i.AddSizeSpecificDimensioningData(d);
         {
            var c= i.CreateConcreteDimensioningData();
            c.StartGradingPointKey = Key16.Parse("1326");
            c.EndGradingPointKey = Key16.Parse("1328");
            c.Factor = 1;
            c.Offset = 6;
            i.AddConcreteDimensioningData(c);
         }

         t.AddOrSet(i);
      }


      {
         var t = shapeData.Grading.TableDimensioning;

         // Same rule for piece 52: 2326→2328 with Offset 6. Neither piece sets a correction on its
         // 7000 item.
         var i = t.CreateItem();
         i.FabricPieceKey = Key16.Parse("52");
         i.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
         i.Key  = Key16.Parse("7052");
         i.MeasurementKey = Key16.Parse("7000");
         var d = i.CreateSizeSpecificDimensioningData();
         d.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
         i.AddSizeSpecificDimensioningData(d);
         {
            var c= i.CreateConcreteDimensioningData();
            c.StartGradingPointKey = Key16.Parse("2326");
            c.EndGradingPointKey = Key16.Parse("2328");
            c.Factor = 1;
            c.Offset = 6;
            i.AddConcreteDimensioningData(c);
         }

         t.AddOrSet(i);
      }


      {
         var t = shapeData.Grading.TableDimensioning;

         // Measurement 8900 spans from 1324 to 1322, running from the higher key to the lower one.
         // Both are right-half points. The start and end are stored exactly as written, with
         // Offset 4.
         var i = t.CreateItem();
         i.FabricPieceKey = Key16.Parse("51");
         i.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
         i.Key  = Key16.Parse("8951");
         i.MeasurementKey = Key16.Parse("8900");
         var d = i.CreateSizeSpecificDimensioningData();
         d.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
         i.AddSizeSpecificDimensioningData(d);
         {
            var c= i.CreateConcreteDimensioningData();
            c.StartGradingPointKey = Key16.Parse("1324");
            c.EndGradingPointKey = Key16.Parse("1322");
            c.Factor = 1;
            c.Offset = 4;
            i.AddConcreteDimensioningData(c);
         }

         t.AddOrSet(i);
      }


      {
         var t = shapeData.Grading.TableDimensioning;

         // Piece 52 counterpart of 8951, spanning 2324→2322 with Offset 4.
         var i = t.CreateItem();
         i.FabricPieceKey = Key16.Parse("52");
         i.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
         i.Key  = Key16.Parse("8952");
         i.MeasurementKey = Key16.Parse("8900");
         var d = i.CreateSizeSpecificDimensioningData();
         d.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
         i.AddSizeSpecificDimensioningData(d);
         {
            var c= i.CreateConcreteDimensioningData();
            c.StartGradingPointKey = Key16.Parse("2324");
            c.EndGradingPointKey = Key16.Parse("2322");
            c.Factor = 1;
            c.Offset = 4;
            i.AddConcreteDimensioningData(c);
         }

         t.AddOrSet(i);
      }


      {
         var t = shapeData.Grading.TableDimensioning;

         // This item sets FormulaKey instead of MeasurementKey, but the key rule still holds:
         // 15000 + 51 = 15051. Its one span joins 1301 from the 6100 group to 1327 from the
         // mirrored group, with Offset -4.
         var i = t.CreateItem();
         i.FabricPieceKey = Key16.Parse("51");
         i.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
         i.Key  = Key16.Parse("15051");
         i.FormulaKey = Key16.Parse("15000");
         var d = i.CreateSizeSpecificDimensioningData();
         d.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
         // Both formula items carry the same 0.5 cm and 2 stitch correction. This differs from the
         // 5000, 5900 and 6100 pairs, where only piece 52 is corrected.
         d.CorrectionInCm = 0.5d;
         d.CorrectionInStitches = 2;
         i.AddSizeSpecificDimensioningData(d);
         {
            var c= i.CreateConcreteDimensioningData();
            c.StartGradingPointKey = Key16.Parse("1301");
            c.EndGradingPointKey = Key16.Parse("1327");
            c.Factor = 1;
            c.Offset = -4;
            i.AddConcreteDimensioningData(c);
         }

         t.AddOrSet(i);
      }


      {
         var t = shapeData.Grading.TableDimensioning;

         // Piece 52 counterpart of 15051: 15000 + 52 = 15052, spanning 2301→2327 with Offset -4
         // and the same correction.
         var i = t.CreateItem();
         i.FabricPieceKey = Key16.Parse("52");
         i.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
         i.Key  = Key16.Parse("15052");
         i.FormulaKey = Key16.Parse("15000");
         var d = i.CreateSizeSpecificDimensioningData();
         d.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
         d.CorrectionInCm = 0.5d;
         d.CorrectionInStitches = 2;
         i.AddSizeSpecificDimensioningData(d);
         {
            var c= i.CreateConcreteDimensioningData();
            c.StartGradingPointKey = Key16.Parse("2301");
            c.EndGradingPointKey = Key16.Parse("2327");
            c.Factor = 1;
            c.Offset = -4;
            i.AddConcreteDimensioningData(c);
         }

         t.AddOrSet(i);
      }


         {
            // Each mirrored point of piece 51 gets one item holding a Mirror dependency on the
            // vertical axis that names its partner. The pairs are 1321↔1322, 1323↔1324, 1325↔1326
            // and 1327↔1328. Both directions are written, so each of the eight points has exactly
            // one such item.
            var tab = shapeData.Grading.TableGradingPoint;
            var i = tab.CreateItem();
            i.FabricPieceKey = Key16.Parse("51");
            // The dependency is filled before AddDependency. The item's ShapeTypeControlId and Key
            // are assigned afterwards, and all of it happens before tab.AddOrSet, which is the
            // last call of every block.
            var c = i.CreateDependency(GradingPointDependendyKind.Mirror);
            c.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            c.KindMirrorGradingPointMirrored = Key16.Parse("1328");
            i.AddDependency(c);
            i.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            // Here 1327 names 1328 as its mirror, and the block for 1328 further down names 1327
            // back.
            i.Key  = Key16.Parse("1327");
            tab.AddOrSet(i);
         }
         {
            var tab = shapeData.Grading.TableGradingPoint;
            var i = tab.CreateItem();
            i.FabricPieceKey = Key16.Parse("51");
            var c = i.CreateDependency(GradingPointDependendyKind.Mirror);
            c.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            c.KindMirrorGradingPointMirrored = Key16.Parse("1326");
            i.AddDependency(c);
            i.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            // 1325 names 1326. This outer pair is the one measured by the 5900 item's first span.
            i.Key  = Key16.Parse("1325");
            tab.AddOrSet(i);
         }
         {
            var tab = shapeData.Grading.TableGradingPoint;
            var i = tab.CreateItem();
            i.FabricPieceKey = Key16.Parse("51");
            var c = i.CreateDependency(GradingPointDependendyKind.Mirror);
            c.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            c.KindMirrorGradingPointMirrored = Key16.Parse("1324");
            i.AddDependency(c);
            i.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            i.Key  = Key16.Parse("1323");
            tab.AddOrSet(i);
         }
         {
            var tab = shapeData.Grading.TableGradingPoint;
            var i = tab.CreateItem();
            i.FabricPieceKey = Key16.Parse("51");
            var c = i.CreateDependency(GradingPointDependendyKind.Mirror);
            c.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            c.KindMirrorGradingPointMirrored = Key16.Parse("1322");
            i.AddDependency(c);
            i.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            // 1321 names 1322. Together with 1323↔1324 these are the two spans measured by the
            // 5000 item.
            i.Key  = Key16.Parse("1321");
            tab.AddOrSet(i);
         }
         {
            var tab = shapeData.Grading.TableGradingPoint;
            var i = tab.CreateItem();
            i.FabricPieceKey = Key16.Parse("51");
            var c = i.CreateDependency(GradingPointDependendyKind.Mirror);
            c.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            c.KindMirrorGradingPointMirrored = Key16.Parse("1327");
            i.AddDependency(c);
            i.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            // Reverse direction of the 1327 entry. Dropping either block would leave one point of
            // the pair without a mirror partner.
            i.Key  = Key16.Parse("1328");
            tab.AddOrSet(i);
         }
         {
            var tab = shapeData.Grading.TableGradingPoint;
            var i = tab.CreateItem();
            i.FabricPieceKey = Key16.Parse("51");
            var c = i.CreateDependency(GradingPointDependendyKind.Mirror);
            c.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            c.KindMirrorGradingPointMirrored = Key16.Parse("1325");
            i.AddDependency(c);
            i.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            i.Key  = Key16.Parse("1326");
            tab.AddOrSet(i);
         }
         {
            var tab = shapeData.Grading.TableGradingPoint;
            var i = tab.CreateItem();
            i.FabricPieceKey = Key16.Parse("51");
            var c = i.CreateDependency(GradingPointDependendyKind.Mirror);
            c.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            c.KindMirrorGradingPointMirrored = Key16.Parse("1323");
            i.AddDependency(c);
            i.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            i.Key  = Key16.Parse("1324");
            tab.AddOrSet(i);
         }
         {
            var tab = shapeData.Grading.TableGradingPoint;
            var i = tab.CreateItem();
            i.FabricPieceKey = Key16.Parse("51");
            var c = i.CreateDependency(GradingPointDependendyKind.Mirror);
            c.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            c.KindMirrorGradingPointMirrored = Key16.Parse("1321");
            i.AddDependency(c);
            i.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            i.Key  = Key16.Parse("1322");
            tab.AddOrSet(i);
         }
         {
            // Piece 52 repeats the same eight entries with every key raised by 1000: 2321↔2322,
            // 2323↔2324, 2325↔2326 and 2327↔2328, all on the vertical axis.
            var tab = shapeData.Grading.TableGradingPoint;
            var i = tab.CreateItem();
            i.FabricPieceKey = Key16.Parse("52");
            var c = i.CreateDependency(GradingPointDependendyKind.Mirror);
            c.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            c.KindMirrorGradingPointMirrored = Key16.Parse("2328");
            i.AddDependency(c);
            i.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            i.Key  = Key16.Parse("2327");
            tab.AddOrSet(i);
         }
         {
            var tab = shapeData.Grading.TableGradingPoint;
            var i = tab.CreateItem();
            i.FabricPieceKey = Key16.Parse("52");
            var c = i.CreateDependency(GradingPointDependendyKind.Mirror);
            c.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            c.KindMirrorGradingPointMirrored = Key16.Parse("2326");
            i.AddDependency(c);
            i.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            i.Key  = Key16.Parse("2325");
            tab.AddOrSet(i);
         }
         {
            var tab = shapeData.Grading.TableGradingPoint;
            var i = tab.CreateItem();
            i.FabricPieceKey = Key16.Parse("52");
            var c = i.CreateDependency(GradingPointDependendyKind.Mirror);
            c.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            c.KindMirrorGradingPointMirrored = Key16.Parse("2324");
            i.AddDependency(c);
            i.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            i.Key  = Key16.Parse("2323");
            tab.AddOrSet(i);
         }
         {
            var tab = shapeData.Grading.TableGradingPoint;
            var i = tab.CreateItem();
            i.FabricPieceKey = Key16.Parse("52");
            var c = i.CreateDependency(GradingPointDependendyKind.Mirror);
            c.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            c.KindMirrorGradingPointMirrored = Key16.Parse("2322");
            i.AddDependency(c);
            i.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            i.Key  = Key16.Parse("2321");
            tab.AddOrSet(i);
         }
         {
            var tab = shapeData.Grading.TableGradingPoint;
            var i = tab.CreateItem();
            i.FabricPieceKey = Key16.Parse("52");
            var c = i.CreateDependency(GradingPointDependendyKind.Mirror);
            c.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            c.KindMirrorGradingPointMirrored = Key16.Parse("2327");
            i.AddDependency(c);
            i.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            // 2328 names 2327 back, closing the outer pair whose right-hand point starts the 7052
            // span.
            i.Key  = Key16.Parse("2328");
            tab.AddOrSet(i);
         }
         {
            var tab = shapeData.Grading.TableGradingPoint;
            var i = tab.CreateItem();
            i.FabricPieceKey = Key16.Parse("52");
            var c = i.CreateDependency(GradingPointDependendyKind.Mirror);
            c.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            c.KindMirrorGradingPointMirrored = Key16.Parse("2325");
            i.AddDependency(c);
            i.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            i.Key  = Key16.Parse("2326");
            tab.AddOrSet(i);
         }
         {
            var tab = shapeData.Grading.TableGradingPoint;
            var i = tab.CreateItem();
            i.FabricPieceKey = Key16.Parse("52");
            var c = i.CreateDependency(GradingPointDependendyKind.Mirror);
            c.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            c.KindMirrorGradingPointMirrored = Key16.Parse("2323");
            i.AddDependency(c);
            i.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            i.Key  = Key16.Parse("2324");
            tab.AddOrSet(i);
         }
         {
            var tab = shapeData.Grading.TableGradingPoint;
            var i = tab.CreateItem();
            i.FabricPieceKey = Key16.Parse("52");
            var c = i.CreateDependency(GradingPointDependendyKind.Mirror);
            c.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            c.KindMirrorGradingPointMirrored = Key16.Parse("2321");
            i.AddDependency(c);
            i.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            i.Key  = Key16.Parse("2322");
            tab.AddOrSet(i);
         }


         #region Darstellung negative Zuschnittsumrisse
         // Looks up the template size by the same GUID that was written to SelectedShapeSizeId.
         // FirstOrDefault yields null when no size has that id, and the check below then creates
         // one.
         var tb1 = shapeData.ShapeSizes.FirstOrDefault(size => size.Id == new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));
         if (tb1 == null)
         {
            // A newly created size is named "M" and is given the template GUID so it matches
            // SelectedShapeSizeId and every ShapeSizeId written above.
            tb1 = shapeData.CreateShapeSize("M");
            // IsBase is set only when the size is created here; an existing size found by id keeps
            // its own IsBase value.
            tb1.IsBase = true;
            tb1.Id = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
         }

         // Piece 51 takes one of two paths. When the size has no shape for it, a new shape is
         // built with all eight line keys. Otherwise the existing shape's base element receives
         // the new keys among its current ones. The check compares FabricPieceKey.Key with the
         // number 51, while new shapes set the key through Key16.Parse("51"), so both must name
         // the same piece.
         if (!tb1.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 51))
         {
            // CreateBaseShapeElement runs before BaseShapeElement is read below. SetDimension, the
            // input type and the piece key are set on the shape itself, not on its base element.
            var x = shapeData.CreateNewSingleShape(tb1);
            x.CreateBaseShapeElement();
            x.SetDimension(150, 187);
            // ShapeInputType.Grading is set on each shape created here. A shape reached through
            // the else branch keeps its existing input type.
            x.ShapeInputType = ShapeInputType.Grading;
            x.FabricPieceKey = Key16.Parse("51");
            var y = x.BaseShapeElement;
            // Geometry mirroring is off, and both halves are listed instead. The first four line
            // items leave LineLocationForMainLine unset; the last four set LineLocation.RightHalf.
            y.GeometryMirrorType = MirrorKind.None;
            // The hundreds digit of each key matches the last digit of its grading point: 32700
            // uses 1327, 32500 uses 1325, and so on. The odd-hundred keys come first in the order
            // 7, 5, 3, 1.
            y.AddShapeLineKey(new Key16(32700));
            y.AddShapeLineKey(new Key16(32500));
            y.AddShapeLineKey(new Key16(32300));
            y.AddShapeLineKey(new Key16(32100));
            // Right-half keys follow in the order 32800, 32600, 32400, 32200, the same order the
            // else branch uses.
            y.AddShapeLineKey(new Key16(32800));
            y.AddShapeLineKey(new Key16(32600));
            y.AddShapeLineKey(new Key16(32400));
            y.AddShapeLineKey(new Key16(32200));
            // Lines live in the shape's own TableShapeLine. Each item below takes one of the eight
            // keys just added to the base element as its Key and ties itself to a mirrored point
            // through GradingPointKey.
            var tz = x.TableShapeLine;

            {
               // Narrowing line ending at 1327: -3 stitches across and 41 up, given in centimetres
               // as -1 and 13.5. The stitch and centimetre figures are stored side by side;
               // neither is computed from the other here.
               var i = tz.CreateItem();
               i.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
               i.LineSteppingXInStitches = 0;
               i.LineSteppingYInStitches = 0;
               i.SteppingFactor = 0;
               i.LineSizeXInStitches = -3;
               i.LineSizeYInStitches = 41;
               i.LineSizeXInCm = -1;
               i.LineSizeYInCm = 13.5;
               i.SteppingFactorHandKnitting = 0;
               i.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
               // IsDynamicLineFunction is set true on all eight lines of both pieces, including
               // the two lines with no function type.
               i.IsDynamicLineFunction = true;
               i.GradingPointKey = Key16.Parse("1327");
               i.Key = Key16.Parse("32700");
               // The same key gets the same ItemColor on both pieces; 32700 uses this value for
               // piece 52 as well.
               i.ItemColor = new DataColor("#ff80ff00");
               tz.AddOrSet(i);
            }

            {
               // Straight rise at 1325 with no function type: X is 0, and the Y size of 9 stitches
               // equals the Y stepping of 9, with 3 cm. This line and 32100 leave
               // ShapeLineFunctionType and SteppingFactor unset.
               var i = tz.CreateItem();
               i.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
               i.LineSteppingXInStitches = 0;
               i.LineSteppingYInStitches = 9;
               i.LineSizeXInStitches = 0;
               i.LineSizeYInStitches = 9;
               i.LineSizeXInCm = 0;
               i.LineSizeYInCm = 3;
               i.SteppingFactorHandKnitting = 0;
               i.IsDynamicLineFunction = true;
               i.GradingPointKey = Key16.Parse("1325");
               i.Key = Key16.Parse("32500");
               i.ItemColor = new DataColor("#ff00c0ff");
               tz.AddOrSet(i);
            }

            {
               // Widening line at 1323: +6 stitches across and 42 up (2 cm and 14 cm). The
               // widening lines are the only ones that set MinStepHeightAtEnd, here to 6.
               var i = tz.CreateItem();
               i.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
               i.LineSteppingXInStitches = 0;
               i.LineSteppingYInStitches = 0;
               i.SteppingFactor = 0;
               i.LineSizeXInStitches = 6;
               i.LineSizeYInStitches = 42;
               i.LineSizeXInCm = 2;
               i.LineSizeYInCm = 14;
               i.SteppingFactorHandKnitting = 0;
               i.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
               i.IsDynamicLineFunction = true;
               i.GradingPointKey = Key16.Parse("1323");
               i.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
               i.Key = Key16.Parse("32300");
               i.ItemColor = new DataColor("#ff4040e0");
               tz.AddOrSet(i);
            }

            {
               // Last left-half line, at 1321: 11 stitches up as both size and stepping, with 3.5
               // cm. The four left lines sum to -3 + 0 + 6 + 0 = 3 stitches across (-1 + 2 = 1 cm)
               // and 41 + 9 + 42 + 11 = 103 stitches up (13.5 + 3 + 14 + 3.5 = 34 cm).
               var i = tz.CreateItem();
               i.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
               i.LineSteppingXInStitches = 0;
               i.LineSteppingYInStitches = 11;
               i.LineSizeXInStitches = 0;
               i.LineSizeYInStitches = 11;
               i.LineSizeXInCm = 0;
               i.LineSizeYInCm = 3.5;
               i.SteppingFactorHandKnitting = 0;
               i.IsDynamicLineFunction = true;
               i.GradingPointKey = Key16.Parse("1321");
               i.Key = Key16.Parse("32100");
               i.ItemColor = new DataColor("#ff40a080");
               tz.AddOrSet(i);
            }

            {
               // The right-half lines copy the left-half values point for point and add RightHalf:
               // 1328 like 1327, 1326 like 1325, 1324 like 1323, 1322 like 1321. Besides keys and
               // location, only ItemColor differs.
               var i = tz.CreateItem();
               i.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
               i.LineLocationForMainLine = LineLocation.RightHalf;
               i.LineSteppingXInStitches = 0;
               i.LineSteppingYInStitches = 0;
               i.SteppingFactor = 0;
               i.LineSizeXInStitches = -3;
               i.LineSizeYInStitches = 41;
               i.LineSizeXInCm = -1;
               i.LineSizeYInCm = 13.5;
               i.SteppingFactorHandKnitting = 0;
               i.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
               i.IsDynamicLineFunction = true;
               i.GradingPointKey = Key16.Parse("1328");
               i.Key = Key16.Parse("32800");
               i.ItemColor = new DataColor("#ff808080");
               tz.AddOrSet(i);
            }

            {
               var i = tz.CreateItem();
               i.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
               i.LineLocationForMainLine = LineLocation.RightHalf;
               i.LineSteppingXInStitches = 0;
               i.LineSteppingYInStitches = 9;
               i.LineSizeXInStitches = 0;
               i.LineSizeYInStitches = 9;
               i.LineSizeXInCm = 0;
               i.LineSizeYInCm = 3;
               i.SteppingFactorHandKnitting = 0;
               i.IsDynamicLineFunction = true;
               i.GradingPointKey = Key16.Parse("1326");
               i.Key = Key16.Parse("32600");
               i.ItemColor = new DataColor("#ffa0a0e0");
               tz.AddOrSet(i);
            }

            {
               var i = tz.CreateItem();
               i.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
               i.LineLocationForMainLine = LineLocation.RightHalf;
               i.LineSteppingXInStitches = 0;
               i.LineSteppingYInStitches = 0;
               i.SteppingFactor = 0;
               i.LineSizeXInStitches = 6;
               i.LineSizeYInStitches = 42;
               i.LineSizeXInCm = 2;
               i.LineSizeYInCm = 14;
               i.SteppingFactorHandKnitting = 0;
               i.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
               i.IsDynamicLineFunction = true;
               // Right-half widening line at 1324, with the same +6/42 stitches and
               // MinStepHeightAtEnd 6 as its left partner at 1323.
               i.GradingPointKey = Key16.Parse("1324");
               i.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
               i.Key = Key16.Parse("32400");
               i.ItemColor = new DataColor("#ff408080");
               tz.AddOrSet(i);
            }

            {
               var i = tz.CreateItem();
               i.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
               i.LineLocationForMainLine = LineLocation.RightHalf;
               i.LineSteppingXInStitches = 0;
               i.LineSteppingYInStitches = 11;
               i.LineSizeXInStitches = 0;
               i.LineSizeYInStitches = 11;
               i.LineSizeXInCm = 0;
               i.LineSizeYInCm = 3.5;
               i.SteppingFactorHandKnitting = 0;
               i.IsDynamicLineFunction = true;
               i.GradingPointKey = Key16.Parse("1322");
               i.Key = Key16.Parse("32200");
               i.ItemColor = new DataColor("#ffd09800");
               tz.AddOrSet(i);
            }
         }
         else
         {
            // Reached only when Any found a shape for piece 51, so this FirstOrDefault returns
            // that shape. None of the shape-level settings of the new-shape path (dimension, input
            // type, mirror kind) are applied here.
            var x = tb1.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 51);
            var y = x.BaseShapeElement;
            // The anchor is the first existing line key divisible by 200. For example, 32200
            // qualifies (32200 / 200 = 161, remainder 0), while 32100 does not (remainder 100).
            var sls1 = y.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
            // The four left-half keys are each inserted against the same anchor, in the order
            // 32700, 32500, 32300, 32100.
            y.InsertShapeLineKey(new Key16(32700), sls1);
            y.InsertShapeLineKey(new Key16(32500), sls1);
            y.InsertShapeLineKey(new Key16(32300), sls1);
            y.InsertShapeLineKey(new Key16(32100), sls1);
            // Right-half keys are added with AddShapeLineKey rather than placed at the anchor,
            // just as in the new-shape path.
            y.AddShapeLineKey(new Key16(32800));
            y.AddShapeLineKey(new Key16(32600));
            y.AddShapeLineKey(new Key16(32400));
            y.AddShapeLineKey(new Key16(32200));

            // The eight line items below repeat those of the new-shape path for piece 51 value for
            // value. A change to one path needs the same change in the other.
            var tz = x.TableShapeLine;

            {
               var i = tz.CreateItem();
               i.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
               i.LineSteppingXInStitches = 0;
               i.LineSteppingYInStitches = 0;
               i.SteppingFactor = 0;
               i.LineSizeXInStitches = -3;
               i.LineSizeYInStitches = 41;
               i.LineSizeXInCm = -1;
               i.LineSizeYInCm = 13.5;
               i.SteppingFactorHandKnitting = 0;
               i.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
               i.IsDynamicLineFunction = true;
               i.GradingPointKey = Key16.Parse("1327");
               i.Key = Key16.Parse("32700");
               i.ItemColor = new DataColor("#ff80ff00");
               tz.AddOrSet(i);
            }

            {
               // Same 32500 rise as in the new-shape path: 9 stitches and 3 cm at 1325, with no
               // function type.
               var i = tz.CreateItem();
               i.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
               i.LineSteppingXInStitches = 0;
               i.LineSteppingYInStitches = 9;
               i.LineSizeXInStitches = 0;
               i.LineSizeYInStitches = 9;
               i.LineSizeXInCm = 0;
               i.LineSizeYInCm = 3;
               i.SteppingFactorHandKnitting = 0;
               i.IsDynamicLineFunction = true;
               i.GradingPointKey = Key16.Parse("1325");
               i.Key = Key16.Parse("32500");
               i.ItemColor = new DataColor("#ff00c0ff");
               tz.AddOrSet(i);
            }

            {
               var i = tz.CreateItem();
               i.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
               i.LineSteppingXInStitches = 0;
               i.LineSteppingYInStitches = 0;
               i.SteppingFactor = 0;
               i.LineSizeXInStitches = 6;
               i.LineSizeYInStitches = 42;
               i.LineSizeXInCm = 2;
               i.LineSizeYInCm = 14;
               i.SteppingFactorHandKnitting = 0;
               i.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
               i.IsDynamicLineFunction = true;
               i.GradingPointKey = Key16.Parse("1323");
               i.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
               i.Key = Key16.Parse("32300");
               i.ItemColor = new DataColor("#ff4040e0");
               tz.AddOrSet(i);
            }

            {
               var i = tz.CreateItem();
               i.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
               i.LineSteppingXInStitches = 0;
               i.LineSteppingYInStitches = 11;
               i.LineSizeXInStitches = 0;
               i.LineSizeYInStitches = 11;
               i.LineSizeXInCm = 0;
               i.LineSizeYInCm = 3.5;
               i.SteppingFactorHandKnitting = 0;
               i.IsDynamicLineFunction = true;
               i.GradingPointKey = Key16.Parse("1321");
               i.Key = Key16.Parse("32100");
               i.ItemColor = new DataColor("#ff40a080");
               tz.AddOrSet(i);
            }

            {
               // Right half again uses LineLocation.RightHalf with the 32800 key at 1328, copying
               // the new-shape path.
               var i = tz.CreateItem();
               i.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
               i.LineLocationForMainLine = LineLocation.RightHalf;
               i.LineSteppingXInStitches = 0;
               i.LineSteppingYInStitches = 0;
               i.SteppingFactor = 0;
               i.LineSizeXInStitches = -3;
               i.LineSizeYInStitches = 41;
               i.LineSizeXInCm = -1;
               i.LineSizeYInCm = 13.5;
               i.SteppingFactorHandKnitting = 0;
               i.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
               i.IsDynamicLineFunction = true;
               i.GradingPointKey = Key16.Parse("1328");
               i.Key = Key16.Parse("32800");
               i.ItemColor = new DataColor("#ff808080");
               tz.AddOrSet(i);
            }

            {
               var i = tz.CreateItem();
               i.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
               i.LineLocationForMainLine = LineLocation.RightHalf;
               i.LineSteppingXInStitches = 0;
               i.LineSteppingYInStitches = 9;
               i.LineSizeXInStitches = 0;
               i.LineSizeYInStitches = 9;
               i.LineSizeXInCm = 0;
               i.LineSizeYInCm = 3;
               i.SteppingFactorHandKnitting = 0;
               i.IsDynamicLineFunction = true;
               i.GradingPointKey = Key16.Parse("1326");
               i.Key = Key16.Parse("32600");
               i.ItemColor = new DataColor("#ffa0a0e0");
               tz.AddOrSet(i);
            }

            {
               var i = tz.CreateItem();
               i.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
               i.LineLocationForMainLine = LineLocation.RightHalf;
               i.LineSteppingXInStitches = 0;
               i.LineSteppingYInStitches = 0;
               i.SteppingFactor = 0;
               i.LineSizeXInStitches = 6;
               i.LineSizeYInStitches = 42;
               i.LineSizeXInCm = 2;
               i.LineSizeYInCm = 14;
               i.SteppingFactorHandKnitting = 0;
               i.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
               i.IsDynamicLineFunction = true;
               i.GradingPointKey = Key16.Parse("1324");
               i.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
               i.Key = Key16.Parse("32400");
               i.ItemColor = new DataColor("#ff408080");
               tz.AddOrSet(i);
            }

            {
               var i = tz.CreateItem();
               i.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
               i.LineLocationForMainLine = LineLocation.RightHalf;
               i.LineSteppingXInStitches = 0;
               i.LineSteppingYInStitches = 11;
               i.LineSizeXInStitches = 0;
               i.LineSizeYInStitches = 11;
               i.LineSizeXInCm = 0;
               i.LineSizeYInCm = 3.5;
               i.SteppingFactorHandKnitting = 0;
               i.IsDynamicLineFunction = true;
               i.GradingPointKey = Key16.Parse("1322");
               i.Key = Key16.Parse("32200");
               i.ItemColor = new DataColor("#ffd09800");
               tz.AddOrSet(i);
            }
         }

         // Same two-path structure for piece 52: the check compares the number 52, and a new shape
         // receives Key16.Parse("52").
         if (!tb1.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 52))
         {
            var x = shapeData.CreateNewSingleShape(tb1);
            x.CreateBaseShapeElement();
            // Piece 52 gets the same SetDimension(150, 187) values as piece 51.
            x.SetDimension(150, 187);
            x.ShapeInputType = ShapeInputType.Grading;
            x.FabricPieceKey = Key16.Parse("52");
            var y = x.BaseShapeElement;
            y.GeometryMirrorType = MirrorKind.None;
            y.AddShapeLineKey(new Key16(32700));
            y.AddShapeLineKey(new Key16(32500));
            y.AddShapeLineKey(new Key16(32300));
            y.AddShapeLineKey(new Key16(32100));
            y.AddShapeLineKey(new Key16(32800));
            y.AddShapeLineKey(new Key16(32600));
            y.AddShapeLineKey(new Key16(32400));
            y.AddShapeLineKey(new Key16(32200));
            var tz = x.TableShapeLine;

                {
                   // Piece 52 lines differ from piece 51 only in a few sizes. The narrowing line
                   // uses -0.9 and 13.9 cm instead of -1 and 13.5, with the same -3 and 41
                   // stitches.
                   var i = tz.CreateItem();
                   i.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                   i.LineSteppingXInStitches = 0;
                   i.LineSteppingYInStitches = 0;
                   i.SteppingFactor = 0;
                   i.LineSizeXInStitches = -3;
                   i.LineSizeYInStitches = 41;
                   i.LineSizeXInCm = -0.9;
                   i.LineSizeYInCm = 13.9;
                   i.SteppingFactorHandKnitting = 0;
                   i.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                   i.IsDynamicLineFunction = true;
                   i.GradingPointKey = Key16.Parse("2327");
                   i.Key = Key16.Parse("32700");
                   i.ItemColor = new DataColor("#ff80ff00");
                   tz.AddOrSet(i);
                }

                {
                   // The short rise uses 3.2 cm for the same 9 stitches that piece 51 stores as 3
                   // cm.
                   var i = tz.CreateItem();
                   i.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                   i.LineSteppingXInStitches = 0;
                   i.LineSteppingYInStitches = 9;
                   i.LineSizeXInStitches = 0;
                   i.LineSizeYInStitches = 9;
                   i.LineSizeXInCm = 0;
                   i.LineSizeYInCm = 3.2;
                   i.SteppingFactorHandKnitting = 0;
                   i.IsDynamicLineFunction = true;
                   i.GradingPointKey = Key16.Parse("2325");
                   i.Key = Key16.Parse("32500");
                   i.ItemColor = new DataColor("#ff00c0ff");
                   tz.AddOrSet(i);
                }

                {
                   // The widening line also changes stitches: 48 up instead of 42, with 1.9 and
                   // 12.3 cm instead of 2 and 14.
                   var i = tz.CreateItem();
                   i.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                   i.LineSteppingXInStitches = 0;
                   i.LineSteppingYInStitches = 0;
                   i.SteppingFactor = 0;
                   i.LineSizeXInStitches = 6;
                   i.LineSizeYInStitches = 48;
                   i.LineSizeXInCm = 1.9;
                   i.LineSizeYInCm = 12.3;
                   i.SteppingFactorHandKnitting = 0;
                   i.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
                   i.IsDynamicLineFunction = true;
                   i.GradingPointKey = Key16.Parse("2323");
                   i.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                   i.Key = Key16.Parse("32300");
                   i.ItemColor = new DataColor("#ff4040e0");
                   tz.AddOrSet(i);
                }

                {
                   // Piece 52 left-half sums: 3 stitches across (-0.9 + 1.9 = 1.0 cm) and 41 + 9 +
                   // 48 + 11 = 109 stitches up (13.9 + 3.2 + 12.3 + 3.5 = 32.9 cm).
                   var i = tz.CreateItem();
                   i.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                   i.LineSteppingXInStitches = 0;
                   i.LineSteppingYInStitches = 11;
                   i.LineSizeXInStitches = 0;
                   i.LineSizeYInStitches = 11;
                   i.LineSizeXInCm = 0;
                   i.LineSizeYInCm = 3.5;
                   i.SteppingFactorHandKnitting = 0;
                   i.IsDynamicLineFunction = true;
                   i.GradingPointKey = Key16.Parse("2321");
                   i.Key = Key16.Parse("32100");
                   i.ItemColor = new DataColor("#ff40a080");
                   tz.AddOrSet(i);
                }

                {
                   // Right-half narrowing line at 2328, repeating the 2327 values with RightHalf.
                   var i = tz.CreateItem();
                   i.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                   i.LineLocationForMainLine = LineLocation.RightHalf;
                   i.LineSteppingXInStitches = 0;
                   i.LineSteppingYInStitches = 0;
                   i.SteppingFactor = 0;
                   i.LineSizeXInStitches = -3;
                   i.LineSizeYInStitches = 41;
                   i.LineSizeXInCm = -0.9;
                   i.LineSizeYInCm = 13.9;
                   i.SteppingFactorHandKnitting = 0;
                   i.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                   i.IsDynamicLineFunction = true;
                   i.GradingPointKey = Key16.Parse("2328");
                   i.Key = Key16.Parse("32800");
                   i.ItemColor = new DataColor("#ff808080");
                   tz.AddOrSet(i);
                }

                {
                   var i = tz.CreateItem();
                   i.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                   i.LineLocationForMainLine = LineLocation.RightHalf;
                   i.LineSteppingXInStitches = 0;
                   i.LineSteppingYInStitches = 9;
                   i.LineSizeXInStitches = 0;
                   i.LineSizeYInStitches = 9;
                   i.LineSizeXInCm = 0;
                   i.LineSizeYInCm = 3.2;
                   i.SteppingFactorHandKnitting = 0;
                   i.IsDynamicLineFunction = true;
                   i.GradingPointKey = Key16.Parse("2326");
                   i.Key = Key16.Parse("32600");
                   i.ItemColor = new DataColor("#ffa0a0e0");
                   tz.AddOrSet(i);
                }

                {
                   // Right-half widening line at 2324, with the same 48 stitch rise and
                   // MinStepHeightAtEnd 6 as 2323.
                   var i = tz.CreateItem();
                   i.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                   i.LineLocationForMainLine = LineLocation.RightHalf;
                   i.LineSteppingXInStitches = 0;
                   i.LineSteppingYInStitches = 0;
                   i.SteppingFactor = 0;
                   i.LineSizeXInStitches = 6;
                   i.LineSizeYInStitches = 48;
                   i.LineSizeXInCm = 1.9;
                   i.LineSizeYInCm = 12.3;
                   i.SteppingFactorHandKnitting = 0;
                   i.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
                   i.IsDynamicLineFunction = true;
                   i.GradingPointKey = Key16.Parse("2324");
                   i.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                   i.Key = Key16.Parse("32400");
                   i.ItemColor = new DataColor("#ff408080");
                   tz.AddOrSet(i);
                }

                {
                   var i = tz.CreateItem();
                   i.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                   i.LineLocationForMainLine = LineLocation.RightHalf;
                   i.LineSteppingXInStitches = 0;
                   i.LineSteppingYInStitches = 11;
                   i.LineSizeXInStitches = 0;
                   i.LineSizeYInStitches = 11;
                   i.LineSizeXInCm = 0;
                   i.LineSizeYInCm = 3.5;
                   i.SteppingFactorHandKnitting = 0;
                   i.IsDynamicLineFunction = true;
                   i.GradingPointKey = Key16.Parse("2322");
                   i.Key = Key16.Parse("32200");
                   i.ItemColor = new DataColor("#ffd09800");
                   tz.AddOrSet(i);
                }
            }
         else
         {
            // Reached only when a piece 52 shape exists, so x is that shape. As for piece 51, its
            // shape-level settings are left untouched.
            var x = tb1.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 52);
            var y = x.BaseShapeElement;
            // Same anchor rule as for piece 51: the first existing key with Key % 200 == 0. For
            // example, 32400 qualifies while 32300 (remainder 100) does not.
            var sls1 = y.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
            y.InsertShapeLineKey(new Key16(32700), sls1);
            y.InsertShapeLineKey(new Key16(32500), sls1);
            y.InsertShapeLineKey(new Key16(32300), sls1);
            y.InsertShapeLineKey(new Key16(32100), sls1);
            y.AddShapeLineKey(new Key16(32800));
            y.AddShapeLineKey(new Key16(32600));
            y.AddShapeLineKey(new Key16(32400));
            y.AddShapeLineKey(new Key16(32200));

            // The items below repeat the piece 52 new-shape values exactly, including 3.2 cm for
            // 32500 and 48 stitches for 32300 and 32400.
            var tz = x.TableShapeLine;

            {
               var i = tz.CreateItem();
               i.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
               i.LineSteppingXInStitches = 0;
               i.LineSteppingYInStitches = 0;
               i.SteppingFactor = 0;
               i.LineSizeXInStitches = -3;
               i.LineSizeYInStitches = 41;
               i.LineSizeXInCm = -0.9;
               i.LineSizeYInCm = 13.9;
               i.SteppingFactorHandKnitting = 0;
               i.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
               i.IsDynamicLineFunction = true;
               i.GradingPointKey = Key16.Parse("2327");
               i.Key = Key16.Parse("32700");
               i.ItemColor = new DataColor("#ff80ff00");
               tz.AddOrSet(i);
            }

            {
               // This is the 3.2 cm rise for piece 52, not the 3 cm used for piece 51.
               var i = tz.CreateItem();
               i.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
               i.LineSteppingXInStitches = 0;
               i.LineSteppingYInStitches = 9;
               i.LineSizeXInStitches = 0;
               i.LineSizeYInStitches = 9;
               i.LineSizeXInCm = 0;
               i.LineSizeYInCm = 3.2;
               i.SteppingFactorHandKnitting = 0;
               i.IsDynamicLineFunction = true;
               i.GradingPointKey = Key16.Parse("2325");
               i.Key = Key16.Parse("32500");
               i.ItemColor = new DataColor("#ff00c0ff");
               tz.AddOrSet(i);
            }

            {
               var i = tz.CreateItem();
               i.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
               i.LineSteppingXInStitches = 0;
               i.LineSteppingYInStitches = 0;
               i.SteppingFactor = 0;
               i.LineSizeXInStitches = 6;
               i.LineSizeYInStitches = 48;
               i.LineSizeXInCm = 1.9;
               i.LineSizeYInCm = 12.3;
               i.SteppingFactorHandKnitting = 0;
               i.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
               i.IsDynamicLineFunction = true;
               i.GradingPointKey = Key16.Parse("2323");
               i.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
               i.Key = Key16.Parse("32300");
               i.ItemColor = new DataColor("#ff4040e0");
               tz.AddOrSet(i);
            }

            {
               var i = tz.CreateItem();
               i.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
               i.LineSteppingXInStitches = 0;
               i.LineSteppingYInStitches = 11;
               i.LineSizeXInStitches = 0;
               i.LineSizeYInStitches = 11;
               i.LineSizeXInCm = 0;
               i.LineSizeYInCm = 3.5;
               i.SteppingFactorHandKnitting = 0;
               i.IsDynamicLineFunction = true;
               i.GradingPointKey = Key16.Parse("2321");
               i.Key = Key16.Parse("32100");
               i.ItemColor = new DataColor("#ff40a080");
               tz.AddOrSet(i);
            }

            {
               // Right-half narrowing line at 2328: -3 and 41 stitches, -0.9 and 13.9 cm, as on
               // the left.
               var i = tz.CreateItem();
               i.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
               i.LineLocationForMainLine = LineLocation.RightHalf;
               i.LineSteppingXInStitches = 0;
               i.LineSteppingYInStitches = 0;
               i.SteppingFactor = 0;
               i.LineSizeXInStitches = -3;
               i.LineSizeYInStitches = 41;
               i.LineSizeXInCm = -0.9;
               i.LineSizeYInCm = 13.9;
               i.SteppingFactorHandKnitting = 0;
               i.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
               i.IsDynamicLineFunction = true;
               i.GradingPointKey = Key16.Parse("2328");
               i.Key = Key16.Parse("32800");
               i.ItemColor = new DataColor("#ff808080");
               tz.AddOrSet(i);
            }

            {
               var i = tz.CreateItem();
               i.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
               i.LineLocationForMainLine = LineLocation.RightHalf;
               i.LineSteppingXInStitches = 0;
               i.LineSteppingYInStitches = 9;
               i.LineSizeXInStitches = 0;
               i.LineSizeYInStitches = 9;
               i.LineSizeXInCm = 0;
               i.LineSizeYInCm = 3.2;
               i.SteppingFactorHandKnitting = 0;
               i.IsDynamicLineFunction = true;
               i.GradingPointKey = Key16.Parse("2326");
               i.Key = Key16.Parse("32600");
               i.ItemColor = new DataColor("#ffa0a0e0");
               tz.AddOrSet(i);
            }

            {
               // Right-half widening line at 2324, copying the 2323 values with RightHalf.
               var i = tz.CreateItem();
               i.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
               i.LineLocationForMainLine = LineLocation.RightHalf;
               i.LineSteppingXInStitches = 0;
               i.LineSteppingYInStitches = 0;
               i.SteppingFactor = 0;
               i.LineSizeXInStitches = 6;
               i.LineSizeYInStitches = 48;
               i.LineSizeXInCm = 1.9;
               i.LineSizeYInCm = 12.3;
               i.SteppingFactorHandKnitting = 0;
               i.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
               i.IsDynamicLineFunction = true;
               i.GradingPointKey = Key16.Parse("2324");
               i.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
               i.Key = Key16.Parse("32400");
               i.ItemColor = new DataColor("#ff408080");
               tz.AddOrSet(i);
            }

            {
               // Last item: key 32200 at 2322 in the right half. The method returns after this
               // block, leaving the base element keys and the line table as written.
               var i = tz.CreateItem();
               i.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
               i.LineLocationForMainLine = LineLocation.RightHalf;
               i.LineSteppingXInStitches = 0;
               i.LineSteppingYInStitches = 11;
               i.LineSizeXInStitches = 0;
               i.LineSizeYInStitches = 11;
               i.LineSizeXInCm = 0;
               i.LineSizeYInCm = 3.5;
               i.SteppingFactorHandKnitting = 0;
               i.IsDynamicLineFunction = true;
               i.GradingPointKey = Key16.Parse("2322");
               i.Key = Key16.Parse("32200");
               i.ItemColor = new DataColor("#ffd09800");
               tz.AddOrSet(i);
            }
         }
         #endregion
      }
   }
}
