/*
 * Fills a shape collection with a fixed template for fabric pieces 51 and 52 and one shape size.
 * SetTemplateData first writes two entries to the grading dimensioning table and four mirrored
 * grading points. It then finds or creates the shape size and, for each piece, either builds a new
 * single shape or extends the one already there. Three kinds of value tie the parts together: the
 * shape size GUID, the grading point keys 1361/1362/2361/2362, and the shape line keys
 * 36100/36200, each of which must match wherever it appears.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Shape;

using System;
using System.Runtime.InteropServices;
using System.Linq;

#nullable enable annotations

namespace Phx.Components.Data.Templates
{
  [Guid("4a3602b1-a11b-40e6-825c-d05469414977")]
  public sealed class GksTemplateSetter118 : IGksTemplateSetter
  {

    /// <summary>
    /// Works only on the given collection and keeps no state of its own. The grading tables are
    /// filled before any single shape is touched, so the points that the shape lines refer to are
    /// already in place when the lines are added.
    /// </summary>
    public void SetTemplateData(IShapeCollection shapeData)
    {
      // This GUID also appears as the size id of both correction entries and in the lookup that
      // finds or creates the size. All four places must stay equal so that the selected size, the
      // corrections and the shapes share one size.
      shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

      // Both dimensioning entries go into this one table and are told apart by Key 5551 and 5552,
      // one per fabric piece.
      var dimensioningTable = shapeData.Grading.TableDimensioning;

      //,"FabricPieceKey":"51","DimensioningShapeTypeKind":"Abnaehern","DimensioningMeasurementKey":"5500","Key":5551,"ItemColor":"#ff813323","SizesSpecificDimensioning":[{"ShapeSizeId":"6010c7e4-e9b8-4079-98f4-7ae8c32312a8","CorrectionInCm":0.5,"CorrectionInStitches":2}],"ConcreteDimensioning":[{"StartGradingPointKey":"1341","EndGradingPointKey":"1361","Factor":1,"Offset":-4}]},
      var item118 = dimensioningTable.CreateItem();
      // This ShapeTypeControlId value is repeated on every dimensioning item and grading point
      // written here, so both pieces share one control.
      item118.FabricPieceKey = Key16.Parse("51");
      item118.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
      item118.Key = Key16.Parse("5551");
      item118.MeasurementKey = Key16.Parse("5500");
      // The size-specific entry is created from the item, filled, and then attached with
      // AddSizeSpecificDimensioningData. Filling it without the Add call would leave the item with
      // no correction for this size.
      var sizeData118 = item118.CreateSizeSpecificDimensioningData();
      sizeData118.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
      sizeData118.CorrectionInCm = 0.5;
      sizeData118.CorrectionInStitches = 2;

      // Correction for the selected size: 0.5 cm and 2 stitches for this piece.
      item118.AddSizeSpecificDimensioningData(sizeData118);

      // Spans grading point 1341 to 1361 with factor 1 and offset -4. The end key 1361 is the
      // grading point added to the grading point table further down, which links the measurement
      // to that point.
      var concreteData118 = item118.CreateConcreteDimensioningData();
      concreteData118.StartGradingPointKey = Key16.Parse("1341");
      concreteData118.EndGradingPointKey = Key16.Parse("1361");
      concreteData118.Factor = 1;
      concreteData118.Offset = -4;

      item118.AddConcreteDimensioningData(concreteData118);

      // Stored only after both sub-entries are attached, so the table receives the finished item.
      dimensioningTable.AddOrSet(item118);

      //,"FabricPieceKey":"52","DimensioningShapeTypeKind":"Abnaehern","DimensioningMeasurementKey":"5500","Key":5552,"ItemColor":"#ff197d35","SizesSpecificDimensioning":[{"ShapeSizeId":"6010c7e4-e9b8-4079-98f4-7ae8c32312a8","CorrectionInCm":0.5,"CorrectionInStitches":2}],"ConcreteDimensioning":[{"StartGradingPointKey":"2341","EndGradingPointKey":"2361","Factor":1,"Offset":-4}]}]}

      var item118b = dimensioningTable.CreateItem();
      // Same setup as for piece 51, with key 5552 and grading points 2341 to 2361 in place of 1341
      // to 1361. The size correction, factor and offset are the same.
      item118b.FabricPieceKey = Key16.Parse("52");
      item118b.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
      item118b.Key = Key16.Parse("5552");
      item118b.MeasurementKey = Key16.Parse("5500");
      var sizeData118b = item118b.CreateSizeSpecificDimensioningData();
      sizeData118b.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
      sizeData118b.CorrectionInCm = 0.5;
      sizeData118b.CorrectionInStitches = 2;

      item118b.AddSizeSpecificDimensioningData(sizeData118b);

      var concreteData118b = item118b.CreateConcreteDimensioningData();
      concreteData118b.StartGradingPointKey = Key16.Parse("2341");
      concreteData118b.EndGradingPointKey = Key16.Parse("2361");
      concreteData118b.Factor = 1;
      concreteData118b.Offset = -4;

      item118b.AddConcreteDimensioningData(concreteData118b);

      dimensioningTable.AddOrSet(item118b);


      //[{"GradingTableItems":[{"Key":1361,"ItemColor":"#ffb3ff6f","FabricPieceKey":"51","ShapeTypeControlId":"1162e547-aeb8-4b8f-8188-a3c59f707294","GradingPointDependency":{"Kind":"Mirror","KindMirrorGradingPointMirrored":1362,"Orientation":"OnVerticalAxis"}}],"FabricPieceKey":"51"},
      var table = shapeData.Grading.TableGradingPoint;
      // Four grading points are added in two pairs: 1361/1362 on piece 51 and 2361/2362 on piece
      // 52. Each point of a pair mirrors the other on the vertical axis.
      var gradingPoint = table.CreateItem();
      gradingPoint.FabricPieceKey = Key16.Parse("51");

      // The dependency is built and set up on its own, then attached with AddDependency. Only
      // after that are the control id and key set and the point stored.
      var dependency = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
      dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
      dependency.KindMirrorGradingPointMirrored = Key16.Parse("1362");

      gradingPoint.AddDependency(dependency);

      gradingPoint.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
      gradingPoint.Key = Key16.Parse("1361");
      table.AddOrSet(gradingPoint);


      //{"GradingTableItems":[{"Key":1362,"ItemColor":"#ffa2d8ff","FabricPieceKey":"51","ShapeTypeControlId":"1162e547-aeb8-4b8f-8188-a3c59f707294","GradingPointDependency":{"Kind":"Mirror","KindMirrorGradingPointMirrored":1361,"Orientation":"OnVerticalAxis"}}],"FabricPieceKey":"51"},

      gradingPoint = table.CreateItem();
      // Second half of the piece 51 pair: key 1362 points back to 1361, so each point names the
      // other.
      gradingPoint.FabricPieceKey = Key16.Parse("51");
      var dependency2 = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
      dependency2.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
      dependency2.KindMirrorGradingPointMirrored = Key16.Parse("1361");

      gradingPoint.AddDependency(dependency2);

      gradingPoint.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
      gradingPoint.Key = Key16.Parse("1362");
      table.AddOrSet(gradingPoint);

      gradingPoint = table.CreateItem();
      gradingPoint.FabricPieceKey = Key16.Parse("52");

      var dependency3 = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
      dependency3.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
      dependency3.KindMirrorGradingPointMirrored = Key16.Parse("2362");

      gradingPoint.AddDependency(dependency3);

      gradingPoint.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
      gradingPoint.Key = Key16.Parse("2361");
      table.AddOrSet(gradingPoint);

      gradingPoint = table.CreateItem();
      gradingPoint.FabricPieceKey = Key16.Parse("52");
      var dependency4 = gradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
      dependency4.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
      dependency4.KindMirrorGradingPointMirrored = Key16.Parse("2361");

      gradingPoint.AddDependency(dependency4);

      gradingPoint.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
      gradingPoint.Key = Key16.Parse("2362");
      table.AddOrSet(gradingPoint);




      // The size is matched by the same GUID that was set as SelectedShapeSizeId. The Guid.Parse
      // in the lambda runs once for each size that is checked.
      var sizeData = shapeData.ShapeSizes.FirstOrDefault(size => size.Id == Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));
      // When no size has that id, a base size named "M" is created and given the expected id.
      // After this block sizeData is never null, and both piece blocks below rely on that.
      if (sizeData == null)
      {
        sizeData = shapeData.CreateShapeSize("M");
        sizeData.IsBase = true;
        sizeData.Id = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
      }

      //[{"SingleShapes":[{
      if (!sizeData.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 51))
      {
        // New single shape for piece 51 in the size found above. CreateBaseShapeElement has to run
        // first, because BaseShapeElement is read from the shape a few lines later.
        var singleShape = shapeData.CreateNewSingleShape(sizeData);
        singleShape.CreateBaseShapeElement();
        // Both pieces get the same dimension values, 150 and 187.
        singleShape.SetDimension(150, 187);

        //,"WorkingTime":0,"HasTolerance":false,"ToleranceInPercent":0,"ShapeInputType":"Grading","FabricPieceKey":"51","BaseShapeElement":{"
        singleShape.ShapeInputType = ShapeInputType.Grading;
        singleShape.FabricPieceKey = Key16.Parse("51");

        var shapeElement = singleShape.BaseShapeElement;
        //ShapeLineKeys":["36100","36200"],"HasLinearBinOff":false,"IntersectionLinesMainDistance":0,"GeometryMirrorType":"None"},

        //"Lines":[{"Key":36100,"ItemColor":"#ff80c0c0","GradingPointKey":"1361","ShapeLocationKeys":[],"BindOffKnittingElement":"df5571ef-20d9-4f96-87c6-fe2ed5076db4","ShapeCurveTypeForMainLine":"AngularOutsideForm","CurveParameterForMainLine":{"MinStepHeightAtEnd":2,"SteppingHeightOption":"OnOddNumberedRows"},"IsGoreKnitting":true,"GoreDataForMainLine":{"IsBindOff":false,"IsAlignNumberOfRows":false,"NumberOfRowsInGore":1,"NumberOfRowsAdditional":0},"LineSteppingXInStitches":0,"LineSteppingYInStitches":0,"SteppingFactor":0,"LineSizeXInStitches":-30,"LineSizeYInStitches":9,"LineSizeXInCm":-10,"LineSizeYInCm":3,"SteppingFactorHandKnitting":0,"ShapeLineFunctionType":"Gore"}]}]}]}
        shapeElement.GeometryMirrorType = Phx.Components.Data.PatternData.MirrorKind.None;
        // The base element lists lines by key only. Each key added here needs a row with the same
        // Key in TableShapeLine below, which is 36100 and 36200.
        shapeElement.AddShapeLineKey(new Key16(36100));
        shapeElement.AddShapeLineKey(new Key16(36200));

        // Lines are created by the piece's own table and stored with AddOrSet under their Key.
        var shapeLinesTable = singleShape.TableShapeLine;
        var shapeLine = shapeLinesTable.CreateItem();
        shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularOutsideForm;

        shapeLine.LineSteppingXInStitches = 0;
        shapeLine.LineSteppingYInStitches = 0;
        shapeLine.SteppingFactor = 0;
        // The stitch and centimetre sizes keep one ratio on both axes. X is -30 stitches for -10
        // cm and Y is 9 stitches for 3 cm, so 3 stitches per cm each way.
        shapeLine.LineSizeXInStitches = -30;
        shapeLine.LineSizeYInStitches = 9;
        shapeLine.LineSizeXInCm = -10f;
        shapeLine.LineSizeYInCm = 3f;

        shapeLine.SteppingFactorHandKnitting = 0;
        shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Gore;
        // Links this line to grading point 1361, which was added to the grading point table above.
        shapeLine.GradingPointKey = Key16.Parse("1361");//Original
        shapeLine.BindOffKnittingElement = UnionKeKeyOrId.Parse("df5571ef-20d9-4f96-87c6-fe2ed5076db4");
        shapeLine.IsGoreKnitting = true;
        shapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
        shapeLine.CurveParameterForMainLine.SteppingHeightOption = SteppingHeight.OnOddNumberedRows;
        shapeLine.GoreDataForMainLine.IsBindOff = false;
        shapeLine.GoreDataForMainLine.IsAlignNumberOfRows = false;
        shapeLine.GoreDataForMainLine.NumberOfRowsInGore = 1;
        shapeLine.GoreDataForMainLine.NumberOfRowsAdditional = 0;

        shapeLine.Key = Key16.Parse("36100");
        shapeLine.ItemColor = new DataColor("#ff80c0c0");

        shapeLinesTable.AddOrSet(shapeLine);

        // Second line with the same geometry and gore settings as 36100. It differs only in
        // LineLocation RightHalf, grading point 1362, key 36200 and its color.
        shapeLine = shapeLinesTable.CreateItem();
        shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularOutsideForm;
        // Only the second line sets LineLocationForMainLine, so the first keeps whatever value
        // CreateItem gives it.
        shapeLine.LineLocationForMainLine = LineLocation.RightHalf;

        shapeLine.LineSteppingXInStitches = 0;
        shapeLine.LineSteppingYInStitches = 0;
        shapeLine.SteppingFactor = 0;
        shapeLine.LineSizeXInStitches = -30;
        shapeLine.LineSizeYInStitches = 9;
        shapeLine.LineSizeXInCm = -10f;
        shapeLine.LineSizeYInCm = 3f;

        shapeLine.SteppingFactorHandKnitting = 0;
        shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Gore;
        // Uses the mirror partner 1362 of the first line's point 1361.
        shapeLine.GradingPointKey = Key16.Parse("1362");
        shapeLine.BindOffKnittingElement = UnionKeKeyOrId.Parse("df5571ef-20d9-4f96-87c6-fe2ed5076db4");
        shapeLine.IsGoreKnitting = true;
        shapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
        shapeLine.CurveParameterForMainLine.SteppingHeightOption = SteppingHeight.OnOddNumberedRows;
        shapeLine.GoreDataForMainLine.IsBindOff = false;
        shapeLine.GoreDataForMainLine.IsAlignNumberOfRows = false;
        shapeLine.GoreDataForMainLine.NumberOfRowsInGore = 1;
        shapeLine.GoreDataForMainLine.NumberOfRowsAdditional = 0;

        shapeLine.Key = Key16.Parse("36200");
        shapeLine.ItemColor = new DataColor("#ffff40c0");

        shapeLinesTable.AddOrSet(shapeLine);
      }
      else
      {
        // This branch runs only when Any found a piece 51 shape, so FirstOrDefault returns a match
        // here.
        var shapeElementExisting = sizeData.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 51).BaseShapeElement;
        // Picks the first line key that divides evenly by 200. For keys 36100 and 36200, 36100 %
        // 200 is 100 and 36200 % 200 is 0, so 36200 is chosen.
        var lastKeyOfOriginalShapeLine = shapeElementExisting.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
        // Places 36100 in the key list relative to the key chosen above, with false passed as the
        // third argument. 36200 is then appended at the end.
        shapeElementExisting.InsertShapeLineKey(new Key16(36100), lastKeyOfOriginalShapeLine, false);
        shapeElementExisting.AddShapeLineKey(new Key16(36200));

        // Looks up the same piece 51 shape a second time to reach its line table. The lines added
        // below carry the same settings as in the new-shape branch.
        var shapeLinesTableExisting = sizeData.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 51).TableShapeLine;
        var shapeLineExisting = shapeLinesTableExisting.CreateItem();
        shapeLineExisting.ShapeCurveTypeForMainLine = ShapeCurveType.AngularOutsideForm;

        shapeLineExisting.LineSteppingXInStitches = 0;
        shapeLineExisting.LineSteppingYInStitches = 0;
        shapeLineExisting.SteppingFactor = 0;
        shapeLineExisting.LineSizeXInStitches = -30;
        shapeLineExisting.LineSizeYInStitches = 9;
        shapeLineExisting.LineSizeXInCm = -10f;
        shapeLineExisting.LineSizeYInCm = 3f;

        shapeLineExisting.SteppingFactorHandKnitting = 0;
        shapeLineExisting.ShapeLineFunctionType = ShapeLineFunctionType.Gore;
        shapeLineExisting.GradingPointKey = Key16.Parse("1361");//Original
        shapeLineExisting.BindOffKnittingElement = UnionKeKeyOrId.Parse("df5571ef-20d9-4f96-87c6-fe2ed5076db4");
        shapeLineExisting.IsGoreKnitting = true;
        shapeLineExisting.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
        shapeLineExisting.CurveParameterForMainLine.SteppingHeightOption = SteppingHeight.OnOddNumberedRows;
        shapeLineExisting.GoreDataForMainLine.IsBindOff = false;
        shapeLineExisting.GoreDataForMainLine.IsAlignNumberOfRows = false;
        shapeLineExisting.GoreDataForMainLine.NumberOfRowsInGore = 1;
        shapeLineExisting.GoreDataForMainLine.NumberOfRowsAdditional = 0;

        shapeLineExisting.Key = Key16.Parse("36100");
        shapeLineExisting.ItemColor = new DataColor("#ff80c0c0");

        shapeLinesTableExisting.AddOrSet(shapeLineExisting);

        shapeLineExisting = shapeLinesTableExisting.CreateItem();
        shapeLineExisting.ShapeCurveTypeForMainLine = ShapeCurveType.AngularOutsideForm;
        shapeLineExisting.LineLocationForMainLine = LineLocation.RightHalf;

        shapeLineExisting.LineSteppingXInStitches = 0;
        shapeLineExisting.LineSteppingYInStitches = 0;
        shapeLineExisting.SteppingFactor = 0;
        shapeLineExisting.LineSizeXInStitches = -30;
        shapeLineExisting.LineSizeYInStitches = 9;
        shapeLineExisting.LineSizeXInCm = -10f;
        shapeLineExisting.LineSizeYInCm = 3f;

        shapeLineExisting.SteppingFactorHandKnitting = 0;
        shapeLineExisting.ShapeLineFunctionType = ShapeLineFunctionType.Gore;
        shapeLineExisting.GradingPointKey = Key16.Parse("1362");
        shapeLineExisting.BindOffKnittingElement = UnionKeKeyOrId.Parse("df5571ef-20d9-4f96-87c6-fe2ed5076db4");
        shapeLineExisting.IsGoreKnitting = true;
        shapeLineExisting.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
        shapeLineExisting.CurveParameterForMainLine.SteppingHeightOption = SteppingHeight.OnOddNumberedRows;
        shapeLineExisting.GoreDataForMainLine.IsBindOff = false;
        shapeLineExisting.GoreDataForMainLine.IsAlignNumberOfRows = false;
        shapeLineExisting.GoreDataForMainLine.NumberOfRowsInGore = 1;
        shapeLineExisting.GoreDataForMainLine.NumberOfRowsAdditional = 0;

        shapeLineExisting.Key = Key16.Parse("36200");
        shapeLineExisting.ItemColor = new DataColor("#ffff40c0");

        shapeLinesTableExisting.AddOrSet(shapeLineExisting);
      }

      //,{"SingleShapes":[{
      if (!sizeData.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 52))
      {
        // Piece 52 goes through the same steps as piece 51. Only FabricPieceKey and the grading
        // point keys 2361/2362 differ, while the line keys 36100/36200 are the same within each
        // piece's own table.
        var singleShape52 = shapeData.CreateNewSingleShape(sizeData);
        singleShape52.CreateBaseShapeElement();
        singleShape52.SetDimension(150, 187);

        //,"WorkingTime":0,"HasTolerance":false,"ToleranceInPercent":0,"ShapeInputType":"Grading","FabricPieceKey":"52","BaseShapeElement":{"
        singleShape52.ShapeInputType = ShapeInputType.Grading;
        singleShape52.FabricPieceKey = Key16.Parse("52");
        // The element gets the same key list, 36100 then 36200, as piece 51.
        var shapeElement52 = singleShape52.BaseShapeElement;
        //ShapeLineKeys":["36100","36200"],"HasLinearBinOff":false,"IntersectionLinesMainDistance":0,"GeometryMirrorType":"None"},

        shapeElement52.GeometryMirrorType = Phx.Components.Data.PatternData.MirrorKind.None;
        shapeElement52.AddShapeLineKey(new Key16(36100));
        shapeElement52.AddShapeLineKey(new Key16(36200));


        var shapeLinesTable52 = singleShape52.TableShapeLine;
        var shapeLine52 = shapeLinesTable52.CreateItem();
        shapeLine52.ShapeCurveTypeForMainLine = ShapeCurveType.AngularOutsideForm;

        shapeLine52.LineSteppingXInStitches = 0;
        shapeLine52.LineSteppingYInStitches = 0;
        shapeLine52.SteppingFactor = 0;
        shapeLine52.LineSizeXInStitches = -30;
        shapeLine52.LineSizeYInStitches = 9;
        shapeLine52.LineSizeXInCm = -10f;
        shapeLine52.LineSizeYInCm = 3f;

        shapeLine52.SteppingFactorHandKnitting = 0;
        shapeLine52.ShapeLineFunctionType = ShapeLineFunctionType.Gore;
        // Refers to grading point 2361 of piece 52, not 1361.
        shapeLine52.GradingPointKey = Key16.Parse("2361");//Original
        shapeLine52.BindOffKnittingElement = UnionKeKeyOrId.Parse("df5571ef-20d9-4f96-87c6-fe2ed5076db4");
        shapeLine52.IsGoreKnitting = true;
        shapeLine52.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
        shapeLine52.CurveParameterForMainLine.SteppingHeightOption = SteppingHeight.OnOddNumberedRows;
        shapeLine52.GoreDataForMainLine.IsBindOff = false;
        shapeLine52.GoreDataForMainLine.IsAlignNumberOfRows = false;
        shapeLine52.GoreDataForMainLine.NumberOfRowsInGore = 1;
        shapeLine52.GoreDataForMainLine.NumberOfRowsAdditional = 0;

        shapeLine52.Key = Key16.Parse("36100");
        shapeLine52.ItemColor = new DataColor("#ff80c0c0");

        shapeLinesTable52.AddOrSet(shapeLine52);

        shapeLine52 = shapeLinesTable52.CreateItem();
        shapeLine52.ShapeCurveTypeForMainLine = ShapeCurveType.AngularOutsideForm;
        shapeLine52.LineLocationForMainLine = LineLocation.RightHalf;

        shapeLine52.LineSteppingXInStitches = 0;
        shapeLine52.LineSteppingYInStitches = 0;
        shapeLine52.SteppingFactor = 0;
        shapeLine52.LineSizeXInStitches = -30;
        shapeLine52.LineSizeYInStitches = 9;
        shapeLine52.LineSizeXInCm = -10f;
        shapeLine52.LineSizeYInCm = 3f;

        shapeLine52.SteppingFactorHandKnitting = 0;
        shapeLine52.ShapeLineFunctionType = ShapeLineFunctionType.Gore;
        // Mirror partner 2362, the same pairing that the grading point table holds.
        shapeLine52.GradingPointKey = Key16.Parse("2362");
        shapeLine52.BindOffKnittingElement = UnionKeKeyOrId.Parse("df5571ef-20d9-4f96-87c6-fe2ed5076db4");
        shapeLine52.IsGoreKnitting = true;
        shapeLine52.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
        shapeLine52.CurveParameterForMainLine.SteppingHeightOption = SteppingHeight.OnOddNumberedRows;
        shapeLine52.GoreDataForMainLine.IsBindOff = false;
        shapeLine52.GoreDataForMainLine.IsAlignNumberOfRows = false;
        shapeLine52.GoreDataForMainLine.NumberOfRowsInGore = 1;
        shapeLine52.GoreDataForMainLine.NumberOfRowsAdditional = 0;

        shapeLine52.Key = Key16.Parse("36200");
        shapeLine52.ItemColor = new DataColor("#ffff40c0");

        shapeLinesTable52.AddOrSet(shapeLine52);
      }
      else
      {
        // Reached only when a piece 52 shape exists. The key list is then extended in the same way
        // as for piece 51: 36100 goes relative to the first key divisible by 200, and 36200 is
        // appended.
        var shapeElementExisting = sizeData.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 52).BaseShapeElement;
        var lastKeyOfOriginalShapeLine = shapeElementExisting.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
        shapeElementExisting.InsertShapeLineKey(new Key16(36100), lastKeyOfOriginalShapeLine, false);
        shapeElementExisting.AddShapeLineKey(new Key16(36200));

        // The two lines added here match the piece 52 new-shape branch, with grading points 2361
        // and 2362.
        var shapeLinesTableExisting = sizeData.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 52).TableShapeLine;
        var shapeLineExisting = shapeLinesTableExisting.CreateItem();
        shapeLineExisting.ShapeCurveTypeForMainLine = ShapeCurveType.AngularOutsideForm;

        shapeLineExisting.LineSteppingXInStitches = 0;
        shapeLineExisting.LineSteppingYInStitches = 0;
        shapeLineExisting.SteppingFactor = 0;
        shapeLineExisting.LineSizeXInStitches = -30;
        shapeLineExisting.LineSizeYInStitches = 9;
        shapeLineExisting.LineSizeXInCm = -10f;
        shapeLineExisting.LineSizeYInCm = 3f;

        shapeLineExisting.SteppingFactorHandKnitting = 0;
        shapeLineExisting.ShapeLineFunctionType = ShapeLineFunctionType.Gore;
        shapeLineExisting.GradingPointKey = Key16.Parse("2361");//Original
        shapeLineExisting.BindOffKnittingElement = UnionKeKeyOrId.Parse("df5571ef-20d9-4f96-87c6-fe2ed5076db4");
        shapeLineExisting.IsGoreKnitting = true;
        shapeLineExisting.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
        shapeLineExisting.CurveParameterForMainLine.SteppingHeightOption = SteppingHeight.OnOddNumberedRows;
        shapeLineExisting.GoreDataForMainLine.IsBindOff = false;
        shapeLineExisting.GoreDataForMainLine.IsAlignNumberOfRows = false;
        shapeLineExisting.GoreDataForMainLine.NumberOfRowsInGore = 1;
        shapeLineExisting.GoreDataForMainLine.NumberOfRowsAdditional = 0;

        shapeLineExisting.Key = Key16.Parse("36100");
        shapeLineExisting.ItemColor = new DataColor("#ff80c0c0");

        shapeLinesTableExisting.AddOrSet(shapeLineExisting);

        shapeLineExisting = shapeLinesTableExisting.CreateItem();
        shapeLineExisting.ShapeCurveTypeForMainLine = ShapeCurveType.AngularOutsideForm;
        shapeLineExisting.LineLocationForMainLine = LineLocation.RightHalf;

        shapeLineExisting.LineSteppingXInStitches = 0;
        shapeLineExisting.LineSteppingYInStitches = 0;
        shapeLineExisting.SteppingFactor = 0;
        shapeLineExisting.LineSizeXInStitches = -30;
        shapeLineExisting.LineSizeYInStitches = 9;
        shapeLineExisting.LineSizeXInCm = -10f;
        shapeLineExisting.LineSizeYInCm = 3f;

        shapeLineExisting.SteppingFactorHandKnitting = 0;
        shapeLineExisting.ShapeLineFunctionType = ShapeLineFunctionType.Gore;
        shapeLineExisting.GradingPointKey = Key16.Parse("2362");
        shapeLineExisting.BindOffKnittingElement = UnionKeKeyOrId.Parse("df5571ef-20d9-4f96-87c6-fe2ed5076db4");
        shapeLineExisting.IsGoreKnitting = true;
        shapeLineExisting.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
        shapeLineExisting.CurveParameterForMainLine.SteppingHeightOption = SteppingHeight.OnOddNumberedRows;
        shapeLineExisting.GoreDataForMainLine.IsBindOff = false;
        shapeLineExisting.GoreDataForMainLine.IsAlignNumberOfRows = false;
        shapeLineExisting.GoreDataForMainLine.NumberOfRowsInGore = 1;
        shapeLineExisting.GoreDataForMainLine.NumberOfRowsAdditional = 0;

        shapeLineExisting.Key = Key16.Parse("36200");
        shapeLineExisting.ItemColor = new DataColor("#ffff40c0");

        shapeLinesTableExisting.AddOrSet(shapeLineExisting);
      }
    }
  }
}
