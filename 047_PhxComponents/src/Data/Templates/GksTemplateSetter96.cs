/*
 * Fills a shape collection with fixed template data for two fabric pieces, 51 and 52, in one size.
 * The single method makes three passes over the shared shapeData. First it fills the grading
 * tables with dimensioning items and mirrored grading points. Then it finds or creates the size,
 * splices new shape line keys into each piece's base shape element, and defines those lines in
 * that piece's shape line table. The shape lines name grading points by key, and the dimensioning
 * items name pairs of them. Changing a grading point key therefore means changing every item that
 * repeats it.
 */
using System;
using System.Linq;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.Templates;

/// <summary>
/// This GUID is the same value written into ShapeTypeControlId on every dimensioning and grading
/// point item below. Changing one without the others would break that match.
/// </summary>
[System.Runtime.InteropServices.GuidAttribute("d31d66d1-23c7-4500-802f-c34e0df7ef55")]
public sealed class GksTemplateSetter96 : IGksTemplateSetter
{
    /// <summary>
    /// Works only through the tables and sizes reachable from shapeData and returns nothing. Both
    /// the dimensioning and the grading point tables are filled with AddOrSet, item by item.
    /// </summary>
    public void SetTemplateData(IShapeCollection shapeData)
    {
        // The size id set here is the one every size-specific dimensioning entry uses and the one
        // the size lookup further down searches for. All of these must stay identical.
        shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

        // ITableRefDimensioning
        var table1 = shapeData.Grading.TableDimensioning;
        // Each dimensioning item follows the same pattern: create it from the table, set its keys,
        // attach one size-specific entry and one concrete entry, then hand it to AddOrSet. Nothing
        // reaches the table until that last call.
        var itemDimension = table1.CreateItem();
        {
            itemDimension.IsHorizontal = true;
            // FabricPieceKey ties the item to piece 51, and its Key ends in that piece number. For
            // example, formula 16200 plus piece 51 gives key 16251.
            itemDimension.FabricPieceKey = Key16.Parse("51");
            itemDimension.ShapeTypeControlId = Guid.Parse("d31d66d1-23c7-4500-802f-c34e0df7ef55");
            itemDimension.Key = Key16.Parse("16251");
            itemDimension.FormulaKey = Key16.Parse("16200");
            // The size-specific entry is created by the item but only takes effect once passed to
            // AddSizeSpecificDimensioningData. Here it carries just the size id, with no
            // correction values.
            var size = itemDimension.CreateSizeSpecificDimensioningData();
            {
                size.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            }
            itemDimension.AddSizeSpecificDimensioningData(size);

            // The concrete entry measures between grading points 1345 and 1346, which are defined
            // below as mirror partners of each other. Factor 1.0 leaves the distance unscaled, and
            // Offset +8.0 is added to it.
            var concreteData = itemDimension.CreateConcreteDimensioningData();
            concreteData.StartGradingPointKey = (Key16)1345;
            concreteData.EndGradingPointKey = (Key16)1346;
            concreteData.Factor = 1.0;
            concreteData.Offset = +8.0;
            itemDimension.AddConcreteDimensioningData(concreteData);
        }
        // The item is complete before it is passed on. Setting properties on itemDimension after
        // this call is not shown to reach the table.
        table1.AddOrSet(itemDimension);

        // itemDimension is reused for the next item, so each block must start with a fresh
        // CreateItem. Otherwise one object would be overwritten and passed in twice. This one
        // spans the mirror pair 1001/1002 with offset +4.0.
        itemDimension = table1.CreateItem();
        {
            itemDimension.IsHorizontal = true;
            itemDimension.FabricPieceKey = Key16.Parse("51");
            itemDimension.ShapeTypeControlId = Guid.Parse("d31d66d1-23c7-4500-802f-c34e0df7ef55");
            itemDimension.Key = Key16.Parse("16851");
            itemDimension.FormulaKey = Key16.Parse("16800");
            var size = itemDimension.CreateSizeSpecificDimensioningData();
            {
                size.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            }
            itemDimension.AddSizeSpecificDimensioningData(size);

            var concreteData = itemDimension.CreateConcreteDimensioningData();
            concreteData.StartGradingPointKey = (Key16)1001;
            concreteData.EndGradingPointKey = (Key16)1002;
            concreteData.Factor = 1.0;
            concreteData.Offset = +4.0;
            itemDimension.AddConcreteDimensioningData(concreteData);
        }
        table1.AddOrSet(itemDimension);

        // This item spans the pair 1343/1344 with a negative offset of -4.0. Its key, 15351,
        // repeats as 15352 for piece 52 further down with the same formula key 15300.
        itemDimension = table1.CreateItem();
        {
            itemDimension.IsHorizontal = true;
            itemDimension.FabricPieceKey = Key16.Parse("51");
            itemDimension.ShapeTypeControlId = Guid.Parse("d31d66d1-23c7-4500-802f-c34e0df7ef55");
            itemDimension.Key = Key16.Parse("15351");
            itemDimension.FormulaKey = Key16.Parse("15300");
            var size = itemDimension.CreateSizeSpecificDimensioningData();
            {
                size.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            }
            itemDimension.AddSizeSpecificDimensioningData(size);

            var concreteData = itemDimension.CreateConcreteDimensioningData();
            concreteData.StartGradingPointKey = (Key16)1343;
            concreteData.EndGradingPointKey = (Key16)1344;
            concreteData.Factor = 1.0;
            concreteData.Offset = -4.0;
            itemDimension.AddConcreteDimensioningData(concreteData);
        }
        table1.AddOrSet(itemDimension);

        // From here on, the piece 51 items do not assign IsHorizontal. They keep whatever value
        // CreateItem gives them, unlike the three items above.
        itemDimension = table1.CreateItem();
        {
            itemDimension.FabricPieceKey = Key16.Parse("51");
            itemDimension.ShapeTypeControlId = Guid.Parse("d31d66d1-23c7-4500-802f-c34e0df7ef55");
            itemDimension.Key = Key16.Parse("17151");
            itemDimension.FormulaKey = Key16.Parse("17100");
            var size = itemDimension.CreateSizeSpecificDimensioningData();
            {
                size.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            }
            itemDimension.AddSizeSpecificDimensioningData(size);

            var concreteData = itemDimension.CreateConcreteDimensioningData();
            // Grading point 1321 is not among the points added to the grading table in this
            // method. This item therefore depends on it already being present in shapeData.
            concreteData.StartGradingPointKey = (Key16)1321;
            concreteData.EndGradingPointKey = (Key16)1345;
            concreteData.Factor = 1.0;
            concreteData.Offset = -4.0;
            itemDimension.AddConcreteDimensioningData(concreteData);
        }
        table1.AddOrSet(itemDimension);

        // This item runs between 1343 and 1345, which belong to different mirror pairs. It pairs
        // with the item above that ends on 1345 as well.
        itemDimension = table1.CreateItem();
        {
            itemDimension.FabricPieceKey = Key16.Parse("51");
            itemDimension.ShapeTypeControlId = Guid.Parse("d31d66d1-23c7-4500-802f-c34e0df7ef55");
            itemDimension.Key = Key16.Parse("16951");
            itemDimension.FormulaKey = Key16.Parse("16900");
            var size = itemDimension.CreateSizeSpecificDimensioningData();
            {
                size.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            }
            itemDimension.AddSizeSpecificDimensioningData(size);

            var concreteData = itemDimension.CreateConcreteDimensioningData();
            concreteData.StartGradingPointKey = (Key16)1343;
            concreteData.EndGradingPointKey = (Key16)1345;
            concreteData.Factor = 1.0;
            concreteData.Offset = -4.0;
            itemDimension.AddConcreteDimensioningData(concreteData);
        }
        table1.AddOrSet(itemDimension);

        // The concrete span, 1346 to 1002, crosses from one mirror pair to another and uses offset
        // +8.0 like the first item.
        itemDimension = table1.CreateItem();
        {
            itemDimension.FabricPieceKey = Key16.Parse("51");
            itemDimension.ShapeTypeControlId = Guid.Parse("d31d66d1-23c7-4500-802f-c34e0df7ef55");
            itemDimension.Key = Key16.Parse("16451");
            itemDimension.FormulaKey = Key16.Parse("16400");
            var size = itemDimension.CreateSizeSpecificDimensioningData();
            {
                size.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            }
            itemDimension.AddSizeSpecificDimensioningData(size);

            var concreteData = itemDimension.CreateConcreteDimensioningData();
            concreteData.StartGradingPointKey = (Key16)1346;
            // 1002 is the right-hand partner of 1001, so this links the second pair of the first
            // item to the second point of the 1001/1002 pair.
            concreteData.EndGradingPointKey = (Key16)1002;
            concreteData.Factor = 1.0;
            concreteData.Offset = +8.0;
            itemDimension.AddConcreteDimensioningData(concreteData);
        }
        table1.AddOrSet(itemDimension);

        // The first piece 52 item mirrors the piece 51 item with key 15351. It uses the same
        // formula 15300, and its points 2343/2344 are the piece 52 counterparts of 1343/1344.
        itemDimension = table1.CreateItem();
        {
            itemDimension.IsHorizontal = true;
            itemDimension.FabricPieceKey = Key16.Parse("52");
            itemDimension.ShapeTypeControlId = Guid.Parse("d31d66d1-23c7-4500-802f-c34e0df7ef55");
            itemDimension.Key = Key16.Parse("15352");
            itemDimension.FormulaKey = Key16.Parse("15300");
            var size = itemDimension.CreateSizeSpecificDimensioningData();
            {
                size.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            }
            itemDimension.AddSizeSpecificDimensioningData(size);

            var concreteData = itemDimension.CreateConcreteDimensioningData();
            concreteData.StartGradingPointKey = (Key16)2343;
            concreteData.EndGradingPointKey = (Key16)2344;
            concreteData.Factor = 1.0;
            concreteData.Offset = -4.0;
            itemDimension.AddConcreteDimensioningData(concreteData);
        }
        table1.AddOrSet(itemDimension);

        itemDimension = table1.CreateItem();
        {
            itemDimension.FabricPieceKey = Key16.Parse("52");
            itemDimension.ShapeTypeControlId = Guid.Parse("d31d66d1-23c7-4500-802f-c34e0df7ef55");
            itemDimension.Key = Key16.Parse("5552");
            // This item sets MeasurementKey instead of FormulaKey. Its key follows the same rule
            // as the others: 5500 plus 52 gives 5552.
            itemDimension.MeasurementKey = Key16.Parse("5500");
            var size = itemDimension.CreateSizeSpecificDimensioningData();
            {
                size.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            }
            itemDimension.AddSizeSpecificDimensioningData(size);

            // This span, 2343 to 2345, joins the two piece 52 mirror pairs, like the 1343 to 1345
            // item does for piece 51.
            var concreteData = itemDimension.CreateConcreteDimensioningData();
            concreteData.StartGradingPointKey = (Key16)2343;
            concreteData.EndGradingPointKey = (Key16)2345;
            concreteData.Factor = 1.0;
            concreteData.Offset = -4.0;
            itemDimension.AddConcreteDimensioningData(concreteData);
        }
        table1.AddOrSet(itemDimension);

        itemDimension = table1.CreateItem();
        {
            itemDimension.FabricPieceKey = Key16.Parse("52");
            itemDimension.ShapeTypeControlId = Guid.Parse("d31d66d1-23c7-4500-802f-c34e0df7ef55");
            itemDimension.Key = Key16.Parse("17052");
            itemDimension.FormulaKey = Key16.Parse("17000");
            // This is the only size-specific entry in the method that carries corrections. It has
            // 0.7 in centimetres and 3 in stitches, both set on the same entry alongside the size
            // id.
            var size = itemDimension.CreateSizeSpecificDimensioningData();
            {
                size.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                size.CorrectionInCm = 0.7;
                size.CorrectionInStitches = 3;
            }
            itemDimension.AddSizeSpecificDimensioningData(size);

            var concreteData = itemDimension.CreateConcreteDimensioningData();
            // Like 1321 for piece 51, point 2321 is not created in this method and must already
            // exist.
            concreteData.StartGradingPointKey = (Key16)2321;
            concreteData.EndGradingPointKey = (Key16)2345;
            concreteData.Factor = 1.0;
            concreteData.Offset = -4.0;
            itemDimension.AddConcreteDimensioningData(concreteData);
        }
        table1.AddOrSet(itemDimension);

        // ITableRefGradingPoint
        var table2 = shapeData.Grading.TableGradingPoint;
        var itemGrading = table2.CreateItem();
        {
            itemGrading.FabricPieceKey = Key16.Parse("51");
            // The dependency is created by the item and only attached through AddDependency. This
            // item's own Key is assigned after that, so the dependency does not read it at
            // creation time.
            var dependency = itemGrading.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency.KindMirrorGradingPointMirrored = Key16.Parse("1002");
            itemGrading.AddDependency(dependency);
            itemGrading.ShapeTypeControlId = Guid.Parse("d31d66d1-23c7-4500-802f-c34e0df7ef55");
            itemGrading.Key = Key16.Parse("1001");
        }
        table2.AddOrSet(itemGrading);

        // This is the reverse half of the 1001/1002 pair. Removing either item would leave the
        // other mirroring a point this method does not define.
        itemGrading = table2.CreateItem();
        {
            itemGrading.FabricPieceKey = Key16.Parse("51");
            var dependency = itemGrading.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency.KindMirrorGradingPointMirrored = Key16.Parse("1001");
            itemGrading.AddDependency(dependency);
            itemGrading.ShapeTypeControlId = Guid.Parse("d31d66d1-23c7-4500-802f-c34e0df7ef55");
            itemGrading.Key = Key16.Parse("1002");
        }
        table2.AddOrSet(itemGrading);

        // Pair 1343/1344 is the pair the left and right J-curve shape lines of piece 51 attach to,
        // through GradingPointKey.
        itemGrading = table2.CreateItem();
        {
            itemGrading.FabricPieceKey = Key16.Parse("51");
            var dependency = itemGrading.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency.KindMirrorGradingPointMirrored = Key16.Parse("1344");
            itemGrading.AddDependency(dependency);
            itemGrading.ShapeTypeControlId = Guid.Parse("d31d66d1-23c7-4500-802f-c34e0df7ef55");
            itemGrading.Key = Key16.Parse("1343");
        }
        table2.AddOrSet(itemGrading);

        // Pair 1345/1346 is used by the outside-form shape lines and by several dimensioning spans
        // above.
        itemGrading = table2.CreateItem();
        {
            itemGrading.FabricPieceKey = Key16.Parse("51");
            var dependency = itemGrading.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency.KindMirrorGradingPointMirrored = Key16.Parse("1346");
            itemGrading.AddDependency(dependency);
            itemGrading.ShapeTypeControlId = Guid.Parse("d31d66d1-23c7-4500-802f-c34e0df7ef55");
            itemGrading.Key = Key16.Parse("1345");
        }
        table2.AddOrSet(itemGrading);

        // Pair 1347/1348 is used only by the inside-form shape lines of piece 51. Piece 52 has no
        // such pair or lines.
        itemGrading = table2.CreateItem();
        {
            itemGrading.FabricPieceKey = Key16.Parse("51");
            var dependency = itemGrading.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency.KindMirrorGradingPointMirrored = Key16.Parse("1348");
            itemGrading.AddDependency(dependency);
            itemGrading.ShapeTypeControlId = Guid.Parse("d31d66d1-23c7-4500-802f-c34e0df7ef55");
            itemGrading.Key = Key16.Parse("1347");
        }
        table2.AddOrSet(itemGrading);

        itemGrading = table2.CreateItem();
        {
            itemGrading.FabricPieceKey = Key16.Parse("51");
            var dependency = itemGrading.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency.KindMirrorGradingPointMirrored = Key16.Parse("1343");
            itemGrading.AddDependency(dependency);
            itemGrading.ShapeTypeControlId = Guid.Parse("d31d66d1-23c7-4500-802f-c34e0df7ef55");
            itemGrading.Key = Key16.Parse("1344");
        }
        table2.AddOrSet(itemGrading);

        itemGrading = table2.CreateItem();
        {
            itemGrading.FabricPieceKey = Key16.Parse("51");
            var dependency = itemGrading.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency.KindMirrorGradingPointMirrored = Key16.Parse("1345");
            itemGrading.AddDependency(dependency);
            itemGrading.ShapeTypeControlId = Guid.Parse("d31d66d1-23c7-4500-802f-c34e0df7ef55");
            itemGrading.Key = Key16.Parse("1346");
        }
        table2.AddOrSet(itemGrading);

        itemGrading = table2.CreateItem();
        {
            itemGrading.FabricPieceKey = Key16.Parse("51");
            var dependency = itemGrading.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency.KindMirrorGradingPointMirrored = Key16.Parse("1347");
            itemGrading.AddDependency(dependency);
            itemGrading.ShapeTypeControlId = Guid.Parse("d31d66d1-23c7-4500-802f-c34e0df7ef55");
            itemGrading.Key = Key16.Parse("1348");
        }
        table2.AddOrSet(itemGrading);

        // Piece 52 defines just two pairs, 2343/2344 and 2345/2346. These match the grading point
        // keys its shape lines use further down.
        itemGrading = table2.CreateItem();
        {
            itemGrading.FabricPieceKey = Key16.Parse("52");
            var dependency = itemGrading.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency.KindMirrorGradingPointMirrored = Key16.Parse("2344");
            itemGrading.AddDependency(dependency);
            itemGrading.ShapeTypeControlId = Guid.Parse("d31d66d1-23c7-4500-802f-c34e0df7ef55");
            itemGrading.Key = Key16.Parse("2343");
        }
        table2.AddOrSet(itemGrading);

        itemGrading = table2.CreateItem();
        {
            itemGrading.FabricPieceKey = Key16.Parse("52");
            var dependency = itemGrading.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency.KindMirrorGradingPointMirrored = Key16.Parse("2346");
            itemGrading.AddDependency(dependency);
            itemGrading.ShapeTypeControlId = Guid.Parse("d31d66d1-23c7-4500-802f-c34e0df7ef55");
            itemGrading.Key = Key16.Parse("2345");
        }
        table2.AddOrSet(itemGrading);

        itemGrading = table2.CreateItem();
        {
            itemGrading.FabricPieceKey = Key16.Parse("52");
            var dependency = itemGrading.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency.KindMirrorGradingPointMirrored = Key16.Parse("2343");
            itemGrading.AddDependency(dependency);
            itemGrading.ShapeTypeControlId = Guid.Parse("d31d66d1-23c7-4500-802f-c34e0df7ef55");
            itemGrading.Key = Key16.Parse("2344");
        }
        table2.AddOrSet(itemGrading);

        itemGrading = table2.CreateItem();
        {
            itemGrading.FabricPieceKey = Key16.Parse("52");
            var dependency = itemGrading.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency.KindMirrorGradingPointMirrored = Key16.Parse("2345");
            itemGrading.AddDependency(dependency);
            itemGrading.ShapeTypeControlId = Guid.Parse("d31d66d1-23c7-4500-802f-c34e0df7ef55");
            itemGrading.Key = Key16.Parse("2346");
        }
        table2.AddOrSet(itemGrading);

        // IShapeSizeData
        var size1 = shapeData.ShapeSizes.FirstOrDefault(size => size.Id == Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));
        // When no size with that id exists, a new size "M" is created, marked as base and given
        // the id. Without the id assignment, the lookup would fail again on a second run and
        // create a duplicate.
        if (size1 == null)
        {
            size1 = shapeData.CreateShapeSize("M");
            size1.IsBase = true;
            size1.Id = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        }

        // The single shape for piece 51 is dereferenced directly on the next line. The size must
        // already hold a single shape whose FabricPieceKey has Key 51.
        var singleShape = size1.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 51);
        var element = singleShape.BaseShapeElement;
        // The anchor is the first existing key whose value is a multiple of 200. For example,
        // 34400 % 200 is 0 but 34300 % 200 is 100. It is found once, before any insertion, so all
        // four inserts below share it.
        var startAt0 = element.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);

        // The inserted keys are the lines that do not set LineLocationForMainLine, and the added
        // keys below are their RightHalf counterparts. Each inserted key pairs with an added key
        // 100 higher, such as 34300 and 34400.
        element.InsertShapeLineKey(new Key16(34300), startAt0);
        element.InsertShapeLineKey(new Key16(34301), startAt0);
        element.InsertShapeLineKey(new Key16(34500), startAt0);
        element.InsertShapeLineKey(new Key16(34700), startAt0);

        // These keys are appended without an anchor, so their position depends only on the order
        // of these calls.
        element.AddShapeLineKey(new Key16(34400));
        element.AddShapeLineKey(new Key16(34401));
        element.AddShapeLineKey(new Key16(34600));
        element.AddShapeLineKey(new Key16(34800));

        // Shape line items live in the table of this single shape. The same keys can be reused for
        // piece 52 because that piece gets its own table.
        var table = singleShape.TableShapeLine;

        // 34300 JCurve
        var shapeLine = table.CreateItem();
        shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
        shapeLine.LineSteppingXInStitches = 0;
        shapeLine.LineSteppingYInStitches = 0;
        shapeLine.SteppingFactor = 0;
        // Size is given both in stitches (-25 by 58) and in centimetres (-7.75 by 15.3). Both
        // pairs are written, so a change to one is not carried over to the other here.
        shapeLine.LineSizeXInStitches = -25;
        shapeLine.LineSizeYInStitches = 58;
        shapeLine.LineSizeXInCm = -7.75;
        shapeLine.LineSizeYInCm = 15.3;
        shapeLine.SteppingFactorHandKnitting = 0;
        shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
        shapeLine.IsDynamicLineFunction = true;
        shapeLine.GradingPointKey = new Key16(1343);
        // These curve parameters are set on the existing CurveParameterForMainLine object of the
        // new item, not on a new object.
        shapeLine.CurveParameterForMainLine.StepWidthNarrowing = 2;
        shapeLine.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
        shapeLine.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
        shapeLine.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;
        shapeLine.Key = new Key16(34300);
        shapeLine.ItemColor = new DataColor("#ff80c0c0");
        table.AddOrSet(shapeLine);

        // 34301
        shapeLine = table.CreateItem();
        shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
        shapeLine.IsDynamicLineFunction = true;
        shapeLine.LineSteppingXInStitches = 0;
        shapeLine.LineSteppingYInStitches = 0;
        shapeLine.LineSizeXInStitches = 0;
        shapeLine.LineSizeYInStitches = 0;
        shapeLine.LineSizeXInCm = -1.5;
        shapeLine.LineSizeYInCm = 0.0;
        // Stitch density key 1 is set only on the two bind-off sub lines of each piece.
        shapeLine.StitchDensityKey = (Key16)1;
        shapeLine.IsInsertedByBindOffForSubLine = true;
        shapeLine.IsSteppingFactorFixedForSubLine = true;
        shapeLine.Key = new Key16(34301);
        shapeLine.ItemColor = new DataColor("#ffa4ffa4");
        table.AddOrSet(shapeLine);

        // 34400 JCurve
        shapeLine = table.CreateItem();
        // This copies 34300 except for RightHalf, grading point 1344 and color. Edits to the left
        // J-curve usually need the same edit here.
        shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
        shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
        shapeLine.LineSteppingXInStitches = 0;
        shapeLine.LineSteppingYInStitches = 0;
        shapeLine.SteppingFactor = 0;
        shapeLine.LineSizeXInStitches = -25;
        shapeLine.LineSizeYInStitches = 58;
        shapeLine.LineSizeXInCm = -7.75;
        shapeLine.LineSizeYInCm = 15.3;
        shapeLine.SteppingFactorHandKnitting = 0;
        shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
        shapeLine.IsDynamicLineFunction = true;
        shapeLine.GradingPointKey = new Key16(1344);
        shapeLine.CurveParameterForMainLine.StepWidthNarrowing = 2;
        shapeLine.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
        shapeLine.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
        shapeLine.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;
        shapeLine.Key = new Key16(34400);
        shapeLine.ItemColor = new DataColor("#ffff40c0");
        table.AddOrSet(shapeLine);

        // 34401
        shapeLine = table.CreateItem();
        shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
        shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
        shapeLine.IsDynamicLineFunction = true;
        shapeLine.LineSteppingXInStitches = 0;
        shapeLine.LineSteppingYInStitches = 0;
        shapeLine.LineSizeXInStitches = 0;
        shapeLine.LineSizeYInStitches = 0;
        shapeLine.LineSizeXInCm = -1.5;
        shapeLine.LineSizeYInCm = 0.0;
        shapeLine.StitchDensityKey = (Key16)1;
        shapeLine.IsInsertedByBindOffForSubLine = true;
        shapeLine.IsSteppingFactorFixedForSubLine = true;
        shapeLine.Key = new Key16(34401);
        shapeLine.ItemColor = new DataColor("#ffc0c0ff");
        table.AddOrSet(shapeLine);

        // 34500 AngularOutsideForm
        shapeLine = table.CreateItem();
        shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularOutsideForm;
        shapeLine.LineSteppingXInStitches = 0;
        shapeLine.LineSteppingYInStitches = 0;
        shapeLine.SteppingFactor = 0;
        shapeLine.LineSizeXInStitches = -33;
        shapeLine.LineSizeYInStitches = 29;
        shapeLine.LineSizeXInCm = -10.4;
        shapeLine.LineSizeYInCm = 7.8;
        shapeLine.SteppingFactorHandKnitting = 0;
        shapeLine.IsDynamicLineFunction = true;
        shapeLine.GradingPointKey = new Key16(1345);
        shapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
        shapeLine.Key = new Key16(34500);
        shapeLine.ItemColor = new DataColor("#ffc04000");
        table.AddOrSet(shapeLine);

        // 34600 AngularOutsideForm
        shapeLine = table.CreateItem();
        // This is the RightHalf copy of 34500 on grading point 1346.
        shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularOutsideForm;
        shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
        shapeLine.LineSteppingXInStitches = 0;
        shapeLine.LineSteppingYInStitches = 0;
        shapeLine.SteppingFactor = 0;
        shapeLine.LineSizeXInStitches = -33;
        shapeLine.LineSizeYInStitches = 29;
        shapeLine.LineSizeXInCm = -10.4;
        shapeLine.LineSizeYInCm = 7.8;
        shapeLine.SteppingFactorHandKnitting = 0;
        shapeLine.IsDynamicLineFunction = true;
        shapeLine.GradingPointKey = new Key16(1346);
        shapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
        shapeLine.Key = new Key16(34600);
        shapeLine.ItemColor = new DataColor("#ff8c632b");
        table.AddOrSet(shapeLine);

        // 34700 AngularInsideForm
        shapeLine = table.CreateItem();
        shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
        shapeLine.LineSteppingXInStitches = 0;
        shapeLine.LineSteppingYInStitches = 0;
        shapeLine.SteppingFactor = 0;
        shapeLine.LineSizeXInStitches = -19;
        shapeLine.LineSizeYInStitches = 0;
        shapeLine.LineSizeXInCm = -6.0;
        shapeLine.LineSizeYInCm = 0.0;
        shapeLine.SteppingFactorHandKnitting = 0;
        shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
        shapeLine.GradingPointKey = new Key16(1347);
        shapeLine.Key = new Key16(34700);
        shapeLine.ItemColor = new DataColor("#ffc04000");
        table.AddOrSet(shapeLine);

        // 34800 AngularInsideForm
        shapeLine = table.CreateItem();
        shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
        shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
        shapeLine.LineSteppingXInStitches = 0;
        shapeLine.LineSteppingYInStitches = 0;
        shapeLine.SteppingFactor = 0;
        shapeLine.LineSizeXInStitches = -19;
        shapeLine.LineSizeYInStitches = 0;
        shapeLine.LineSizeXInCm = -6.0;
        shapeLine.LineSizeYInCm = 0.0;
        shapeLine.SteppingFactorHandKnitting = 0;
        shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
        shapeLine.GradingPointKey = new Key16(1348);
        shapeLine.Key = new Key16(34800);
        shapeLine.ItemColor = new DataColor("#ff8c632b");
        table.AddOrSet(shapeLine);

        // The lookup switches to piece 52, and the same dereference rule applies: that single
        // shape must exist in size1.
        singleShape = size1.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 52);
        element = singleShape.BaseShapeElement;
        // The anchor is searched again in piece 52's own element, because the key found for piece
        // 51 belongs to a different list.
        startAt0 = element.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);

        element.InsertShapeLineKey(new Key16(34300), startAt0);
        element.InsertShapeLineKey(new Key16(34301), startAt0);
        element.InsertShapeLineKey(new Key16(34500), startAt0);

        element.AddShapeLineKey(new Key16(34400));
        element.AddShapeLineKey(new Key16(34401));
        element.AddShapeLineKey(new Key16(34600));

        table = singleShape.TableShapeLine;

        // 34300 JCurve
        shapeLine = table.CreateItem();
        shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
        shapeLine.LineSteppingXInStitches = 0;
        shapeLine.LineSteppingYInStitches = 0;
        shapeLine.SteppingFactor = 0;
        shapeLine.LineSizeXInStitches = -25;
        shapeLine.LineSizeYInStitches = 59;
        shapeLine.LineSizeXInCm = -7.75;
        shapeLine.LineSizeYInCm = 15.5;
        shapeLine.SteppingFactorHandKnitting = 0;
        shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
        shapeLine.IsDynamicLineFunction = true;
        shapeLine.GradingPointKey = new Key16(2343);
        shapeLine.CurveParameterForMainLine.StepWidthNarrowing = 2;
        shapeLine.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
        shapeLine.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
        shapeLine.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;
        shapeLine.Key = new Key16(34300);
        shapeLine.ItemColor = new DataColor("#ff80c0c0");
        table.AddOrSet(shapeLine);

        // 34301
        shapeLine = table.CreateItem();
        shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
        shapeLine.IsDynamicLineFunction = true;
        shapeLine.LineSteppingXInStitches = 0;
        shapeLine.LineSteppingYInStitches = 0;
        shapeLine.LineSizeXInStitches = 0;
        shapeLine.LineSizeYInStitches = 0;
        shapeLine.LineSizeXInCm = -1.5;
        shapeLine.LineSizeYInCm = 0.0;
        shapeLine.StitchDensityKey = (Key16)1;
        shapeLine.IsInsertedByBindOffForSubLine = true;
        shapeLine.IsSteppingFactorFixedForSubLine = true;
        shapeLine.Key = new Key16(34301);
        shapeLine.ItemColor = new DataColor("#ffa4ffa4");
        table.AddOrSet(shapeLine);

        // 34400 JCurve
        shapeLine = table.CreateItem();
        shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
        shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
        shapeLine.LineSteppingXInStitches = 0;
        shapeLine.LineSteppingYInStitches = 0;
        shapeLine.SteppingFactor = 0;
        shapeLine.LineSizeXInStitches = -25;
        shapeLine.LineSizeYInStitches = 59;
        shapeLine.LineSizeXInCm = -7.75;
        shapeLine.LineSizeYInCm = 15.5;
        shapeLine.SteppingFactorHandKnitting = 0;
        shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
        shapeLine.IsDynamicLineFunction = true;
        shapeLine.GradingPointKey = new Key16(2344);
        shapeLine.CurveParameterForMainLine.StepWidthNarrowing = 2;
        shapeLine.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
        shapeLine.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
        shapeLine.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;
        shapeLine.Key = new Key16(34400);
        shapeLine.ItemColor = new DataColor("#ffff40c0");
        table.AddOrSet(shapeLine);

        // 34401
        shapeLine = table.CreateItem();
        shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
        shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
        shapeLine.IsDynamicLineFunction = true;
        shapeLine.LineSteppingXInStitches = 0;
        shapeLine.LineSteppingYInStitches = 0;
        shapeLine.LineSizeXInStitches = 0;
        shapeLine.LineSizeYInStitches = 0;
        shapeLine.LineSizeXInCm = -1.5;
        shapeLine.LineSizeYInCm = 0.0;
        shapeLine.StitchDensityKey = (Key16)1;
        shapeLine.IsInsertedByBindOffForSubLine = true;
        shapeLine.IsSteppingFactorFixedForSubLine = true;
        shapeLine.Key = new Key16(34401);
        shapeLine.ItemColor = new DataColor("#ffc0c0ff");
        table.AddOrSet(shapeLine);

        // 34500 AngularOutsideForm
        shapeLine = table.CreateItem();
        shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularOutsideForm;
        shapeLine.LineSteppingXInStitches = 0;
        shapeLine.LineSteppingYInStitches = 0;
        shapeLine.SteppingFactor = 0;
        shapeLine.LineSizeXInStitches = -34;
        shapeLine.LineSizeYInStitches = 11;
        shapeLine.LineSizeXInCm = -9.0;
        shapeLine.LineSizeYInCm = 3.0;
        shapeLine.SteppingFactorHandKnitting = 0;
        shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
        shapeLine.IsDynamicLineFunction = true;
        shapeLine.GradingPointKey = new Key16(2345);
        shapeLine.BindOffKnittingElement = UnionKeKeyOrId.Parse("2e94c2d0-5216-4453-8b48-51b2b72e873b");
        shapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
        shapeLine.Key = new Key16(34500);
        shapeLine.ItemColor = new DataColor("#ffc04000");
        table.AddOrSet(shapeLine);

        // 34600 AngularOutsideForm
        shapeLine = table.CreateItem();
        shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularOutsideForm;
        shapeLine.LineLocationForMainLine = LineLocation.RightHalf;
        shapeLine.LineSteppingXInStitches = 0;
        shapeLine.LineSteppingYInStitches = 0;
        shapeLine.SteppingFactor = 0;
        shapeLine.LineSizeXInStitches = -34;
        shapeLine.LineSizeYInStitches = 11;
        shapeLine.LineSizeXInCm = -9.0;
        shapeLine.LineSizeYInCm = 3.0;
        shapeLine.SteppingFactorHandKnitting = 0;
        shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
        shapeLine.IsDynamicLineFunction = true;
        shapeLine.GradingPointKey = new Key16(2346);
        shapeLine.BindOffKnittingElement = UnionKeKeyOrId.Parse("2e94c2d0-5216-4453-8b48-51b2b72e873b");
        shapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
        shapeLine.Key = new Key16(34600);
        shapeLine.ItemColor = new DataColor("#ff8c632b");
        // This is the last table update. Nothing after it reads the tables, so their contents are
        // left to whatever consumes shapeData.
        table.AddOrSet(shapeLine);
    }
}
