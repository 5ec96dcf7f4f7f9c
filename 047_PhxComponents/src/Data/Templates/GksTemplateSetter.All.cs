/*
 * SetTemplateData writes one fixed template into the passed shape collection for two fabric
 * pieces, keys 51 and 52, both tied to a single shape size id. It first adds two dimensioning
 * items, one per piece, each with a size-specific entry and three start/end grading-point pairs.
 * It then adds four grading points that mirror each other in pairs on the vertical axis. Last, it
 * finds or creates the base size and, for each piece, either builds a new single shape with two
 * shape lines or inserts those lines into the piece's existing shape. These writes are linked by
 * shared key values, not object references, so a key changed in one place must be changed in every
 * place that uses it.
 */
#pragma warning disable

using System;
using System.Linq;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Shape;

///- do not remove after this line --------------------------

namespace Phx.Components.Data.Templates
{
/// <summary>
/// Stateless sealed setter: every value it writes is a literal in the method, so repeated calls
/// write the same data. The Guid attribute gives the type a fixed identifier value.
/// </summary>
[System.Runtime.InteropServices.Guid("b9596960-6b6b-4e4b-9a2a-27df22121ebd")]
public sealed class GksTemplateSetter60 : IGksTemplateSetter
{
   /// <summary>
   /// Mutates shapeData in place and returns nothing; it reads Grading, its two tables and
   /// ShapeSizes without null checks, so the caller must pass a collection where these exist.
   /// </summary>
   public void SetTemplateData(IShapeCollection shapeData)
   {
      // This size id is repeated in the size-specific entries, in the size lookup and in the
      // created size; all copies must match, or the lookup below misses and a second size with
      // this id gets created instead.
      shapeData.Grading.SelectedShapeSizeId = System.Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
      // Dimensioning items are built whole (properties, size-specific entry, grading-point pairs)
      // before AddOrSet hands each one to this table.
      var tableDimensioning = shapeData.Grading.TableDimensioning;

         // Item for fabric piece 51, key 5051; the piece 52 item below uses the same control id
         // and measurement key 5000, with the hundreds digit of each key moved from 1 to 2.
         var newTableItemRefDimensioning = tableDimensioning.CreateItem();
         newTableItemRefDimensioning.IsHorizontal = true;
         newTableItemRefDimensioning.FabricPieceKey = Key16.Parse("51");
         newTableItemRefDimensioning.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
         newTableItemRefDimensioning.Key = Key16.Parse("5051");
         newTableItemRefDimensioning.MeasurementKey = Key16.Parse("5000");

         // Links this item to the base size; unlike the piece 52 item, no correction is set here,
         // so CorrectionInCm and CorrectionInStitches keep whatever defaults
         // CreateSizeSpecificDimensioningData gives them.
         var newSizeSpecificDimensioningData = newTableItemRefDimensioning.CreateSizeSpecificDimensioningData();
         newSizeSpecificDimensioningData.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
         newTableItemRefDimensioning.AddSizeSpecificDimensioningData(newSizeSpecificDimensioningData);

         {var newCd = newTableItemRefDimensioning.CreateConcreteDimensioningData();
         // Each braced block scopes its own newCd so the name can be reused; of the grading points
         // named in these pairs, only 1321 and 1322 are also added to the grading-point table and
         // used by the shape lines below.
         newCd.StartGradingPointKey = Key16.Parse("1321");
         newCd.EndGradingPointKey = Key16.Parse("1322");
         newCd.Factor = 1D;
         newCd.Offset = 0D;
         newTableItemRefDimensioning.AddConcreteDimensioningData(newCd);}

         {var newCd = newTableItemRefDimensioning.CreateConcreteDimensioningData();
         newCd.StartGradingPointKey = Key16.Parse("1301");
         newCd.EndGradingPointKey = Key16.Parse("1302");
         newCd.Factor = 1D;
         // Only this middle pair carries a non-zero offset, -4; the first and third pairs keep
         // factor 1 and offset 0.
         newCd.Offset = -4D;
         newTableItemRefDimensioning.AddConcreteDimensioningData(newCd);}

         {var newCd = newTableItemRefDimensioning.CreateConcreteDimensioningData();
         newCd.StartGradingPointKey = Key16.Parse("1303");
         newCd.EndGradingPointKey = Key16.Parse("1304");
         newCd.Factor = 1D;
         newCd.Offset = 0D;
         newTableItemRefDimensioning.AddConcreteDimensioningData(newCd);}

         // After this call the variable is reassigned to a fresh item, so the stored item is not
         // modified by the steps that follow.
         tableDimensioning.AddOrSet(newTableItemRefDimensioning);

         // Item for fabric piece 52, key 5052, set up like the piece 51 item but with grading
         // points in the 2300 range in place of the 1300 range.
         newTableItemRefDimensioning = tableDimensioning.CreateItem();
         newTableItemRefDimensioning.IsHorizontal = true;
         newTableItemRefDimensioning.FabricPieceKey = Key16.Parse("52");
         newTableItemRefDimensioning.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
         newTableItemRefDimensioning.Key = Key16.Parse("5052");
         newTableItemRefDimensioning.MeasurementKey = Key16.Parse("5000");

         newSizeSpecificDimensioningData = newTableItemRefDimensioning.CreateSizeSpecificDimensioningData();
         newSizeSpecificDimensioningData.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
         // Only this piece gets a size correction, given both as 1.5 cm and as 9 stitches; the two
         // values are set independently and nothing here converts one into the other.
         newSizeSpecificDimensioningData.CorrectionInCm = 1.5D;
         newSizeSpecificDimensioningData.CorrectionInStitches = 9;
         newTableItemRefDimensioning.AddSizeSpecificDimensioningData(newSizeSpecificDimensioningData);
         {var newCd = newTableItemRefDimensioning.CreateConcreteDimensioningData();
         newCd.StartGradingPointKey = Key16.Parse("2321");
         newCd.EndGradingPointKey = Key16.Parse("2322");
         newCd.Factor = 1D;
         newCd.Offset = 0D;
         newTableItemRefDimensioning.AddConcreteDimensioningData(newCd);}

         {var newCd = newTableItemRefDimensioning.CreateConcreteDimensioningData();
         newCd.StartGradingPointKey = Key16.Parse("2301");
         newCd.EndGradingPointKey = Key16.Parse("2302");
         newCd.Factor = 1D;
         newCd.Offset = -4D;
         newTableItemRefDimensioning.AddConcreteDimensioningData(newCd);}

         {var newCd = newTableItemRefDimensioning.CreateConcreteDimensioningData();
         newCd.StartGradingPointKey = Key16.Parse("2303");
         newCd.EndGradingPointKey = Key16.Parse("2304");
         newCd.Factor = 1D;
         newCd.Offset = 0D;
         newTableItemRefDimensioning.AddConcreteDimensioningData(newCd);}

         tableDimensioning.AddOrSet(newTableItemRefDimensioning);

      // Four grading points follow, two per fabric piece: 1321 and 1322 for piece 51, 2321 and
      // 2322 for piece 52.
      var tableGradingPoint = shapeData.Grading.TableGradingPoint;

         var newTableItemRefGradingPoint = tableGradingPoint.CreateItem();
         newTableItemRefGradingPoint.FabricPieceKey = Key16.Parse("51");
         // A Mirror dependency names the partner point in KindMirrorGradingPointMirrored; the
         // partner's own entry points back here (1321 to 1322 and 1322 to 1321), so each pair is
         // declared from both sides.
         var gpDependency = newTableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
         gpDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
         gpDependency.KindMirrorGradingPointMirrored = Key16.Parse("1322");
         newTableItemRefGradingPoint.AddDependency(gpDependency);
         newTableItemRefGradingPoint.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
         // The key is assigned after the dependency is attached and before AddOrSet; it is the
         // value that the dimensioning pairs and the shape lines use to refer to this point.
         newTableItemRefGradingPoint.Key = Key16.Parse("1321");

         tableGradingPoint.AddOrSet(newTableItemRefGradingPoint);

         newTableItemRefGradingPoint = tableGradingPoint.CreateItem();
         newTableItemRefGradingPoint.FabricPieceKey = Key16.Parse("51");
         gpDependency = newTableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
         gpDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
         gpDependency.KindMirrorGradingPointMirrored = Key16.Parse("1321");
         newTableItemRefGradingPoint.AddDependency(gpDependency);
         newTableItemRefGradingPoint.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
         newTableItemRefGradingPoint.Key = Key16.Parse("1322");

         tableGradingPoint.AddOrSet(newTableItemRefGradingPoint);

         newTableItemRefGradingPoint = tableGradingPoint.CreateItem();
         // Same pattern for piece 52: 2321 mirrors 2322 on the vertical axis, and the next entry
         // mirrors 2322 back to 2321.
         newTableItemRefGradingPoint.FabricPieceKey = Key16.Parse("52");
         gpDependency = newTableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
         gpDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
         gpDependency.KindMirrorGradingPointMirrored = Key16.Parse("2322");
         newTableItemRefGradingPoint.AddDependency(gpDependency);
         newTableItemRefGradingPoint.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
         newTableItemRefGradingPoint.Key = Key16.Parse("2321");

         tableGradingPoint.AddOrSet(newTableItemRefGradingPoint);

         newTableItemRefGradingPoint = tableGradingPoint.CreateItem();
         newTableItemRefGradingPoint.FabricPieceKey = Key16.Parse("52");
         gpDependency = newTableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
         gpDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
         gpDependency.KindMirrorGradingPointMirrored = Key16.Parse("2321");
         newTableItemRefGradingPoint.AddDependency(gpDependency);
         newTableItemRefGradingPoint.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
         newTableItemRefGradingPoint.Key = Key16.Parse("2322");

         tableGradingPoint.AddOrSet(newTableItemRefGradingPoint);

      // Looks the base size up by the same id that was selected above; if several sizes had this
      // id, FirstOrDefault takes the first one.
      var shapeSize = shapeData.ShapeSizes.FirstOrDefault(size => size.Id == System.Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));

         // A size is created only when none has the id; it is named "M", marked IsBase and given
         // the id. An existing size is reused as found, and its IsBase flag is left untouched.
         if (shapeSize == null)
         {
            shapeSize                   = shapeData.CreateShapeSize("M");
            shapeSize.IsBase            = true;
            shapeSize.Id                = System.Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
         }

         // Per fabric piece the code either builds a new single shape or extends an existing one;
         // the test compares the numeric Key of each shape's FabricPieceKey with 51.
         if (!shapeSize.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 51))
         {
            // CreateBaseShapeElement must run before BaseShapeElement is read a few lines later,
            // because that property is where the line keys are added.
            var singleStitchShapeData = shapeData.CreateNewSingleShape(shapeSize);
            singleStitchShapeData.CreateBaseShapeElement();
            singleStitchShapeData.SetDimension(150, 187);
            singleStitchShapeData.ShapeInputType = ShapeInputType.Grading;
            singleStitchShapeData.FabricPieceKey = Key16.Parse("51");
            var singleStitchShapeElement = singleStitchShapeData.BaseShapeElement;
            singleStitchShapeElement.GeometryMirrorType = MirrorKind.None;
            // Line keys 32100 and 32200 are added in this order and must match the Key values of
            // the two shape-line items written to this shape's TableShapeLine below.
            singleStitchShapeElement.AddShapeLineKey(new Key16(32100));
            singleStitchShapeElement.AddShapeLineKey(new Key16(32200));
            var newTableItemRefShapeLine = singleStitchShapeData.TableShapeLine;
            
            // First line: AngularInsideForm curve, zero X size and stepping, 102 stitches and 34
            // cm in Y, dynamic line function on, bound to grading point 1321 through
            // GradingPointKey.
            var newTableItemShapeLine = newTableItemRefShapeLine.CreateItem();
            newTableItemShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            newTableItemShapeLine.LineSteppingXInStitches = 0;
            newTableItemShapeLine.LineSteppingYInStitches = 102;
            newTableItemShapeLine.LineSizeXInStitches = 0;
            newTableItemShapeLine.LineSizeYInStitches = 102;
            newTableItemShapeLine.LineSizeXInCm = 0;
            newTableItemShapeLine.LineSizeYInCm = 34;
            newTableItemShapeLine.SteppingFactorHandKnitting = 0;
            newTableItemShapeLine.IsDynamicLineFunction = true;
            newTableItemShapeLine.GradingPointKey = Key16.Parse("1321");
            newTableItemShapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
            newTableItemShapeLine.Key = Key16.Parse("32100");
            newTableItemShapeLine.ItemColor = new DataColor("#ff4040e0");
            newTableItemRefShapeLine.AddOrSet(newTableItemShapeLine);

            newTableItemShapeLine = newTableItemRefShapeLine.CreateItem();
            newTableItemShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            // Only the second line sets LineLocationForMainLine, to RightHalf; the first line
            // keeps the default from CreateItem. The second line is also bound to grading point
            // 1322 and uses key 32200 and its own color.
            newTableItemShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            newTableItemShapeLine.LineSteppingXInStitches = 0;
            newTableItemShapeLine.LineSteppingYInStitches = 102;
            newTableItemShapeLine.LineSizeXInStitches = 0;
            newTableItemShapeLine.LineSizeYInStitches = 102;
            newTableItemShapeLine.LineSizeXInCm = 0;
            newTableItemShapeLine.LineSizeYInCm = 34;
            newTableItemShapeLine.SteppingFactorHandKnitting = 0;
            newTableItemShapeLine.IsDynamicLineFunction = true;
            newTableItemShapeLine.GradingPointKey = Key16.Parse("1322");
            newTableItemShapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
            newTableItemShapeLine.Key = Key16.Parse("32200");
            newTableItemShapeLine.ItemColor = new DataColor("#ff408080");
            newTableItemRefShapeLine.AddOrSet(newTableItemShapeLine);
         }
         else
         {
            // This branch runs only when Any found a matching shape, so FirstOrDefault here
            // returns that shape and not null.
            var singleStitchShapeData = shapeSize.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 51);
            var singleStitchShapeElement = singleStitchShapeData.BaseShapeElement;
            // Picks the first existing line key whose Key value divides evenly by 200; for example
            // 400 % 200 = 0 matches, while 32100 % 200 = 100 would not.
            var lastLineKey = singleStitchShapeElement.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
            // 32100 is inserted relative to the key found above, with false passed as the third
            // argument, while 32200 is appended at the end, so the two new lines need not be
            // adjacent in the existing shape.
            singleStitchShapeElement.InsertShapeLineKey(new Key16(32100), lastLineKey,false);
            singleStitchShapeElement.AddShapeLineKey(new Key16(32200));
            // The same two shape-line items as in the create branch are written here, so both
            // branches leave identical table entries behind and differ only in how the line keys
            // are placed.
            var newTableItemRefShapeLine = singleStitchShapeData.TableShapeLine;
            
            var newTableItemShapeLine = newTableItemRefShapeLine.CreateItem();
            newTableItemShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            newTableItemShapeLine.LineSteppingXInStitches = 0;
            newTableItemShapeLine.LineSteppingYInStitches = 102;
            newTableItemShapeLine.LineSizeXInStitches = 0;
            newTableItemShapeLine.LineSizeYInStitches = 102;
            newTableItemShapeLine.LineSizeXInCm = 0;
            newTableItemShapeLine.LineSizeYInCm = 34;
            newTableItemShapeLine.SteppingFactorHandKnitting = 0;
            newTableItemShapeLine.IsDynamicLineFunction = true;
            newTableItemShapeLine.GradingPointKey = Key16.Parse("1321");
            newTableItemShapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
            newTableItemShapeLine.Key = Key16.Parse("32100");
            newTableItemShapeLine.ItemColor = new DataColor("#ff4040e0");
            // AddOrSet is called without first checking for an existing item with key 32100 in
            // this shape's table.
            newTableItemRefShapeLine.AddOrSet(newTableItemShapeLine);

            newTableItemShapeLine = newTableItemRefShapeLine.CreateItem();
            newTableItemShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            newTableItemShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            newTableItemShapeLine.LineSteppingXInStitches = 0;
            newTableItemShapeLine.LineSteppingYInStitches = 102;
            newTableItemShapeLine.LineSizeXInStitches = 0;
            newTableItemShapeLine.LineSizeYInStitches = 102;
            newTableItemShapeLine.LineSizeXInCm = 0;
            newTableItemShapeLine.LineSizeYInCm = 34;
            newTableItemShapeLine.SteppingFactorHandKnitting = 0;
            newTableItemShapeLine.IsDynamicLineFunction = true;
            newTableItemShapeLine.GradingPointKey = Key16.Parse("1322");
            newTableItemShapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
            newTableItemShapeLine.Key = Key16.Parse("32200");
            newTableItemShapeLine.ItemColor = new DataColor("#ff408080");
            newTableItemRefShapeLine.AddOrSet(newTableItemShapeLine);
         }
         // Piece 52 repeats the piece 51 steps with piece key 52 and grading points 2321 and 2322;
         // line keys 32100 and 32200 are reused because each single shape has its own
         // TableShapeLine.
         if (!shapeSize.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 52))
         {
            var singleStitchShapeData = shapeData.CreateNewSingleShape(shapeSize);
            singleStitchShapeData.CreateBaseShapeElement();
            // The same SetDimension arguments and Grading input type as piece 51 are used here.
            singleStitchShapeData.SetDimension(150, 187);
            singleStitchShapeData.ShapeInputType = ShapeInputType.Grading;
            singleStitchShapeData.FabricPieceKey = Key16.Parse("52");
            var singleStitchShapeElement = singleStitchShapeData.BaseShapeElement;
            singleStitchShapeElement.GeometryMirrorType = MirrorKind.None;
            singleStitchShapeElement.AddShapeLineKey(new Key16(32100));
            singleStitchShapeElement.AddShapeLineKey(new Key16(32200));
            var newTableItemRefShapeLine = singleStitchShapeData.TableShapeLine;
            
            var newTableItemShapeLine = newTableItemRefShapeLine.CreateItem();
            newTableItemShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            newTableItemShapeLine.LineSteppingXInStitches = 0;
            newTableItemShapeLine.LineSteppingYInStitches = 102;
            newTableItemShapeLine.LineSizeXInStitches = 0;
            newTableItemShapeLine.LineSizeYInStitches = 102;
            newTableItemShapeLine.LineSizeXInCm = 0;
            newTableItemShapeLine.LineSizeYInCm = 34;
            newTableItemShapeLine.SteppingFactorHandKnitting = 0;
            newTableItemShapeLine.IsDynamicLineFunction = true;
            // Binds the first line of piece 52 to grading point 2321, which was added to the
            // grading-point table above.
            newTableItemShapeLine.GradingPointKey = Key16.Parse("2321");
            newTableItemShapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
            newTableItemShapeLine.Key = Key16.Parse("32100");
            newTableItemShapeLine.ItemColor = new DataColor("#ff4040e0");
            newTableItemRefShapeLine.AddOrSet(newTableItemShapeLine);

            newTableItemShapeLine = newTableItemRefShapeLine.CreateItem();
            newTableItemShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            newTableItemShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            newTableItemShapeLine.LineSteppingXInStitches = 0;
            newTableItemShapeLine.LineSteppingYInStitches = 102;
            newTableItemShapeLine.LineSizeXInStitches = 0;
            newTableItemShapeLine.LineSizeYInStitches = 102;
            newTableItemShapeLine.LineSizeXInCm = 0;
            newTableItemShapeLine.LineSizeYInCm = 34;
            newTableItemShapeLine.SteppingFactorHandKnitting = 0;
            newTableItemShapeLine.IsDynamicLineFunction = true;
            newTableItemShapeLine.GradingPointKey = Key16.Parse("2322");
            newTableItemShapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
            newTableItemShapeLine.Key = Key16.Parse("32200");
            newTableItemShapeLine.ItemColor = new DataColor("#ff408080");
            newTableItemRefShapeLine.AddOrSet(newTableItemShapeLine);
         }
         else
         {
            // As for piece 51, Any was true on this path, so the lookup returns the piece 52
            // shape.
            var singleStitchShapeData = shapeSize.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 52);
            var singleStitchShapeElement = singleStitchShapeData.BaseShapeElement;
            // The same divisible-by-200 search as for piece 51 picks the key that 32100 is
            // inserted relative to.
            var lastLineKey = singleStitchShapeElement.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
            singleStitchShapeElement.InsertShapeLineKey(new Key16(32100), lastLineKey,false);
            singleStitchShapeElement.AddShapeLineKey(new Key16(32200));
            var newTableItemRefShapeLine = singleStitchShapeData.TableShapeLine;
            
            var newTableItemShapeLine = newTableItemRefShapeLine.CreateItem();
            newTableItemShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            newTableItemShapeLine.LineSteppingXInStitches = 0;
            newTableItemShapeLine.LineSteppingYInStitches = 102;
            newTableItemShapeLine.LineSizeXInStitches = 0;
            newTableItemShapeLine.LineSizeYInStitches = 102;
            newTableItemShapeLine.LineSizeXInCm = 0;
            newTableItemShapeLine.LineSizeYInCm = 34;
            newTableItemShapeLine.SteppingFactorHandKnitting = 0;
            newTableItemShapeLine.IsDynamicLineFunction = true;
            // Grading points 2321 and 2322 here tie the inserted lines of piece 52 to the mirrored
            // pair defined for that piece.
            newTableItemShapeLine.GradingPointKey = Key16.Parse("2321");
            newTableItemShapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
            newTableItemShapeLine.Key = Key16.Parse("32100");
            newTableItemShapeLine.ItemColor = new DataColor("#ff4040e0");
            newTableItemRefShapeLine.AddOrSet(newTableItemShapeLine);

            newTableItemShapeLine = newTableItemRefShapeLine.CreateItem();
            newTableItemShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            newTableItemShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
            newTableItemShapeLine.LineSteppingXInStitches = 0;
            newTableItemShapeLine.LineSteppingYInStitches = 102;
            newTableItemShapeLine.LineSizeXInStitches = 0;
            newTableItemShapeLine.LineSizeYInStitches = 102;
            newTableItemShapeLine.LineSizeXInCm = 0;
            newTableItemShapeLine.LineSizeYInCm = 34;
            newTableItemShapeLine.SteppingFactorHandKnitting = 0;
            newTableItemShapeLine.IsDynamicLineFunction = true;
            newTableItemShapeLine.GradingPointKey = Key16.Parse("2322");
            newTableItemShapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
            newTableItemShapeLine.Key = Key16.Parse("32200");
            newTableItemShapeLine.ItemColor = new DataColor("#ff408080");
            newTableItemRefShapeLine.AddOrSet(newTableItemShapeLine);
         }
   }
}
}
