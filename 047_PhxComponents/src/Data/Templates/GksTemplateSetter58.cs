/*
 * Fills a shape collection with template data for two fabric pieces, keys 51 and 52, built as
 * mirror-linked counterparts under one shape size. A single method writes to three places in
 * order. First it adds six dimensioning items to the grading's dimensioning table. Then it adds
 * eight mirror-linked grading points to the grading-point table. Last it adds four shape lines per
 * piece to the single shapes of that size. The size id, the grading-point keys and the shape-line
 * keys tie the three parts together: dimensioning items and shape lines name grading points by
 * key, and element line keys match the keys of the line items, while shapes that already exist are
 * extended in place rather than rebuilt.
 */
namespace Phx.Components.Data.Templates;

using System;
using System.Linq;
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Template setter that adds dimensioning, mirrored grading points and shape lines for the fabric pieces 51 and 52.
/// </summary>
[Guid("0bfae4e1-15ac-4574-a7fb-30f75dd68576")]
public sealed class GksTemplateSetter58 : IGksTemplateSetter
{
    /// <inheritdoc/>
    public void SetTemplateData(IShapeCollection shapeData)
    {
        // This size id is also used by every size-specific dimensioning entry below and by the
        // shape-size lookup and creation at the end. Changing it in one place only would leave
        // those entries naming a size that this method neither selects nor builds.
        shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

        // The six dimensioning items come in pairs, one for piece 51 and one for piece 52 for each
        // of the measurement keys 5000, 6100 and 8900. Within a pair the grading-point keys differ
        // only in their first digit: 13xx for piece 51 and 23xx for piece 52.
        var tableMeasurements = shapeData.Grading.TableDimensioning;

        // Measurement 5000 dimensioning: gr1321→gr1322 & gr2321→gr2322
        var itemDim = tableMeasurements.CreateItem();
        itemDim.IsHorizontal = true;
        itemDim.FabricPieceKey = Key16.Parse("51");
        itemDim.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        // The item key joins the first two digits of the measurement key with the piece key. For
        // example, 5000 with piece 51 gives 5051, and the other items follow as 5052, 6151, 6152,
        // 8951 and 8952, so no two of the six items share a key.
        itemDim.Key = Key16.Parse("5051");
        itemDim.MeasurementKey = Key16.Parse("5000");
        // Each item gets exactly one size-specific entry, for the selected size. For piece 51 no
        // correction values are set here, so they stay as CreateSizeSpecificDimensioningData
        // leaves them.
        var sizeSpecific = itemDim.CreateSizeSpecificDimensioningData();
        sizeSpecific.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        itemDim.AddSizeSpecificDimensioningData(sizeSpecific);
        // Measurement 5000 on this piece is fed by two spans, 1321 to 1322 and 1323 to 1324. These
        // are the two pairs that are given mirror dependencies in the grading-point table further
        // down.
        var concreteDim = itemDim.CreateConcreteDimensioningData();
        concreteDim.StartGradingPointKey = Key16.Parse("1321");
        concreteDim.EndGradingPointKey = Key16.Parse("1322");
        concreteDim.Factor = 1;
        concreteDim.Offset = 0;
        itemDim.AddConcreteDimensioningData(concreteDim);
        var concreteDim02 = itemDim.CreateConcreteDimensioningData();
        concreteDim02.StartGradingPointKey = Key16.Parse("1323");
        concreteDim02.EndGradingPointKey = Key16.Parse("1324");
        concreteDim02.Factor = 1;
        concreteDim02.Offset = 0;
        itemDim.AddConcreteDimensioningData(concreteDim02);
        // The item is completed, including its size-specific and concrete entries, before it is
        // passed to AddOrSet.
        tableMeasurements.AddOrSet(itemDim);

        // The same local variables are reassigned to objects created from the new piece 52 item,
        // so the assignments that follow go to that item.
        itemDim = tableMeasurements.CreateItem();
        itemDim.IsHorizontal = true;
        itemDim.FabricPieceKey = Key16.Parse("52");
        itemDim.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        itemDim.Key = Key16.Parse("5052");
        itemDim.MeasurementKey = Key16.Parse("5000");
        sizeSpecific = itemDim.CreateSizeSpecificDimensioningData();
        sizeSpecific.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        // Only the piece 52 items of measurements 5000 and 6100 carry a correction: 1.5 cm and 9
        // stitches, a ratio of 9 / 1.5 = 6 stitches per cm. Piece 51 and both 8900 items set none,
        // so the two pieces' entries for these measurements differ by these values.
        sizeSpecific.CorrectionInCm = 1.5;
        sizeSpecific.CorrectionInStitches = 9;
        itemDim.AddSizeSpecificDimensioningData(sizeSpecific);
        concreteDim = itemDim.CreateConcreteDimensioningData();
        concreteDim.StartGradingPointKey = Key16.Parse("2321");
        concreteDim.EndGradingPointKey = Key16.Parse("2322");
        concreteDim.Factor = 1;
        concreteDim.Offset = 0;
        itemDim.AddConcreteDimensioningData(concreteDim);
        concreteDim02 = itemDim.CreateConcreteDimensioningData();
        concreteDim02.StartGradingPointKey = Key16.Parse("2323");
        concreteDim02.EndGradingPointKey = Key16.Parse("2324");
        concreteDim02.Factor = 1;
        concreteDim02.Offset = 0;
        itemDim.AddConcreteDimensioningData(concreteDim02);
        tableMeasurements.AddOrSet(itemDim);

        // Measurement 6100 dimensioning: gr1301→gr1302 & gr2301→gr2302
        itemDim = tableMeasurements.CreateItem();
        // Measurement 6100 repeats the 5000 layout on points 1301 to 1304 and 2301 to 2304. None
        // of these points is given a mirror dependency in this method.
        itemDim.IsHorizontal = true;
        itemDim.FabricPieceKey = Key16.Parse("51");
        itemDim.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        itemDim.Key = Key16.Parse("6151");
        itemDim.MeasurementKey = Key16.Parse("6100");
        sizeSpecific = itemDim.CreateSizeSpecificDimensioningData();
        sizeSpecific.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        itemDim.AddSizeSpecificDimensioningData(sizeSpecific);
        concreteDim = itemDim.CreateConcreteDimensioningData();
        concreteDim.StartGradingPointKey = Key16.Parse("1301");
        concreteDim.EndGradingPointKey = Key16.Parse("1302");
        concreteDim.Factor = 1;
        // Only the first span of each 6100 item is offset, by -4. The second span, 1303 to 1304
        // (2303 to 2304 on piece 52), keeps offset 0, because offset is set per concrete entry and
        // not per item.
        concreteDim.Offset = -4;
        itemDim.AddConcreteDimensioningData(concreteDim);
        concreteDim02 = itemDim.CreateConcreteDimensioningData();
        concreteDim02.StartGradingPointKey = Key16.Parse("1303");
        concreteDim02.EndGradingPointKey = Key16.Parse("1304");
        concreteDim02.Factor = 1;
        concreteDim02.Offset = 0;
        itemDim.AddConcreteDimensioningData(concreteDim02);
        tableMeasurements.AddOrSet(itemDim);

        itemDim = tableMeasurements.CreateItem();
        itemDim.IsHorizontal = true;
        itemDim.FabricPieceKey = Key16.Parse("52");
        itemDim.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        itemDim.Key = Key16.Parse("6152");
        itemDim.MeasurementKey = Key16.Parse("6100");
        sizeSpecific = itemDim.CreateSizeSpecificDimensioningData();
        sizeSpecific.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        sizeSpecific.CorrectionInCm = 1.5;
        sizeSpecific.CorrectionInStitches = 9;
        itemDim.AddSizeSpecificDimensioningData(sizeSpecific);
        concreteDim = itemDim.CreateConcreteDimensioningData();
        concreteDim.StartGradingPointKey = Key16.Parse("2301");
        concreteDim.EndGradingPointKey = Key16.Parse("2302");
        concreteDim.Factor = 1;
        concreteDim.Offset = -4;
        itemDim.AddConcreteDimensioningData(concreteDim);
        concreteDim02 = itemDim.CreateConcreteDimensioningData();
        concreteDim02.StartGradingPointKey = Key16.Parse("2303");
        concreteDim02.EndGradingPointKey = Key16.Parse("2304");
        concreteDim02.Factor = 1;
        concreteDim02.Offset = 0;
        itemDim.AddConcreteDimensioningData(concreteDim02);
        tableMeasurements.AddOrSet(itemDim);

        // Measurement 8900 dimensioning: gr1324→gr1322+4 & gr2324→gr2322+4
        itemDim = tableMeasurements.CreateItem();
        // Unlike the four items above, the 8900 items never set IsHorizontal, so it keeps whatever
        // value CreateItem gives it. Each of these items has a single span, crossing from one
        // mirror pair to the other.
        itemDim.FabricPieceKey = Key16.Parse("51");
        itemDim.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        itemDim.Key = Key16.Parse("8951");
        itemDim.MeasurementKey = Key16.Parse("8900");
        sizeSpecific = itemDim.CreateSizeSpecificDimensioningData();
        sizeSpecific.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        itemDim.AddSizeSpecificDimensioningData(sizeSpecific);
        concreteDim = itemDim.CreateConcreteDimensioningData();
        concreteDim.StartGradingPointKey = Key16.Parse("1324");
        concreteDim.EndGradingPointKey = Key16.Parse("1322");
        concreteDim.Factor = 1;
        // Running from 1324 to 1322, this span carries offset 4, the only positive offset among
        // the dimensioning entries; all the others use 0 or -4.
        concreteDim.Offset = 4;
        itemDim.AddConcreteDimensioningData(concreteDim);
        tableMeasurements.AddOrSet(itemDim);

        // This is the piece 52 counterpart: the same offset of 4 on 2324 to 2322, and, as for
        // piece 51, no correction on its size-specific entry.
        itemDim = tableMeasurements.CreateItem();
        itemDim.FabricPieceKey = Key16.Parse("52");
        itemDim.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        itemDim.Key = Key16.Parse("8952");
        itemDim.MeasurementKey = Key16.Parse("8900");
        sizeSpecific = itemDim.CreateSizeSpecificDimensioningData();
        sizeSpecific.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        itemDim.AddSizeSpecificDimensioningData(sizeSpecific);
        concreteDim = itemDim.CreateConcreteDimensioningData();
        concreteDim.StartGradingPointKey = Key16.Parse("2324");
        concreteDim.EndGradingPointKey = Key16.Parse("2322");
        concreteDim.Factor = 1;
        concreteDim.Offset = 4;
        itemDim.AddConcreteDimensioningData(concreteDim);
        tableMeasurements.AddOrSet(itemDim);

        // Mirror grading points
        var tableGradingPoints = shapeData.Grading.TableGradingPoint;

        // Eight grading points, four per piece, each carry one mirror dependency on the vertical
        // axis that names its partner. 1321 and 1322 name each other, as do 1323 and 1324, and on
        // piece 52 the pairs 2321/2322 and 2323/2324. Each link is written on both points, so
        // renaming one key means changing its partner's dependency too.
        var itemGradingPoint = tableGradingPoints.CreateItem();
        itemGradingPoint.FabricPieceKey = Key16.Parse("51");
        var dependencyGradingPoint = itemGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
        dependencyGradingPoint.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        dependencyGradingPoint.KindMirrorGradingPointMirrored = Key16.Parse("1322");
        itemGradingPoint.AddDependency(dependencyGradingPoint);
        // The control id and key are set after the dependency is attached. Every dimensioning item
        // and grading point in this method uses this same control id.
        itemGradingPoint.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        itemGradingPoint.Key = Key16.Parse("1321");
        tableGradingPoints.AddOrSet(itemGradingPoint);

        // This is the partner of 1321 and names it back as its mirrored point.
        itemGradingPoint = tableGradingPoints.CreateItem();
        itemGradingPoint.FabricPieceKey = Key16.Parse("51");
        var dependencyGradingPoint02 = itemGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
        dependencyGradingPoint02.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        dependencyGradingPoint02.KindMirrorGradingPointMirrored = Key16.Parse("1321");
        itemGradingPoint.AddDependency(dependencyGradingPoint02);
        itemGradingPoint.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        itemGradingPoint.Key = Key16.Parse("1322");
        tableGradingPoints.AddOrSet(itemGradingPoint);

        itemGradingPoint = tableGradingPoints.CreateItem();
        itemGradingPoint.FabricPieceKey = Key16.Parse("51");
        var dependencyGradingPoint03 = itemGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
        dependencyGradingPoint03.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        dependencyGradingPoint03.KindMirrorGradingPointMirrored = Key16.Parse("1324");
        itemGradingPoint.AddDependency(dependencyGradingPoint03);
        itemGradingPoint.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        itemGradingPoint.Key = Key16.Parse("1323");
        tableGradingPoints.AddOrSet(itemGradingPoint);

        itemGradingPoint = tableGradingPoints.CreateItem();
        itemGradingPoint.FabricPieceKey = Key16.Parse("51");
        var dependencyGradingPoint04 = itemGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
        dependencyGradingPoint04.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        dependencyGradingPoint04.KindMirrorGradingPointMirrored = Key16.Parse("1323");
        itemGradingPoint.AddDependency(dependencyGradingPoint04);
        itemGradingPoint.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        itemGradingPoint.Key = Key16.Parse("1324");
        tableGradingPoints.AddOrSet(itemGradingPoint);

        // Piece 52 repeats the same four-point layout with 23xx keys, which its shape lines below
        // refer to instead of the 13xx points.
        itemGradingPoint = tableGradingPoints.CreateItem();
        itemGradingPoint.FabricPieceKey = Key16.Parse("52");
        var dependencyGradingPoint05 = itemGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
        dependencyGradingPoint05.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        dependencyGradingPoint05.KindMirrorGradingPointMirrored = Key16.Parse("2322");
        itemGradingPoint.AddDependency(dependencyGradingPoint05);
        itemGradingPoint.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        itemGradingPoint.Key = Key16.Parse("2321");
        tableGradingPoints.AddOrSet(itemGradingPoint);

        itemGradingPoint = tableGradingPoints.CreateItem();
        itemGradingPoint.FabricPieceKey = Key16.Parse("52");
        var dependencyGradingPoint06 = itemGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
        dependencyGradingPoint06.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        dependencyGradingPoint06.KindMirrorGradingPointMirrored = Key16.Parse("2321");
        itemGradingPoint.AddDependency(dependencyGradingPoint06);
        itemGradingPoint.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        itemGradingPoint.Key = Key16.Parse("2322");
        tableGradingPoints.AddOrSet(itemGradingPoint);

        itemGradingPoint = tableGradingPoints.CreateItem();
        itemGradingPoint.FabricPieceKey = Key16.Parse("52");
        var dependencyGradingPoint07 = itemGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
        dependencyGradingPoint07.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        dependencyGradingPoint07.KindMirrorGradingPointMirrored = Key16.Parse("2324");
        itemGradingPoint.AddDependency(dependencyGradingPoint07);
        itemGradingPoint.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        itemGradingPoint.Key = Key16.Parse("2323");
        tableGradingPoints.AddOrSet(itemGradingPoint);

        itemGradingPoint = tableGradingPoints.CreateItem();
        itemGradingPoint.FabricPieceKey = Key16.Parse("52");
        var dependencyGradingPoint08 = itemGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
        dependencyGradingPoint08.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        dependencyGradingPoint08.KindMirrorGradingPointMirrored = Key16.Parse("2323");
        itemGradingPoint.AddDependency(dependencyGradingPoint08);
        itemGradingPoint.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        itemGradingPoint.Key = Key16.Parse("2324");
        tableGradingPoints.AddOrSet(itemGradingPoint);

        // Shape 1
        var objectgroupShape = shapeData.ShapeSizes.FirstOrDefault(size => size.Id == Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));
        // The size was looked up by the id selected at the start. When it is missing, a size named
        // M is created and given that same id, so the size-specific dimensioning entries and the
        // shapes below all refer to one size.
        if (objectgroupShape == null)
        {
            objectgroupShape = shapeData.CreateShapeSize("M");
            // IsBase and Id are assigned only to a newly created size. A size found by id keeps
            // its own IsBase value.
            objectgroupShape.IsBase = true;
            objectgroupShape.Id = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        }

        // There are two paths per piece. With no single shape for piece 51 yet, one is built with
        // its four line keys appended in a fixed order; otherwise the existing shape's line-key
        // list is extended. The four line items added are identical on both paths; only the
        // element's key order can differ.
        if (!objectgroupShape.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 51))
        {
            // The base element is created first, because BaseShapeElement is read a few lines down
            // to receive the line keys and its mirror setting.
            var objectShape = shapeData.CreateNewSingleShape(objectgroupShape);
            objectShape.CreateBaseShapeElement();
            // Dimension 150 by 187, grading input and the piece key are set only on this path. An
            // existing shape on the else path keeps its own dimension, input type and mirror
            // setting.
            objectShape.SetDimension(150, 187);
            objectShape.ShapeInputType = ShapeInputType.Grading;
            objectShape.FabricPieceKey = Key16.Parse("51");
            var objectelement = objectShape.BaseShapeElement;
            objectelement.GeometryMirrorType = MirrorKind.NoMirror;

            // The element order is 32300, 32100, 32400, 32200. Each key equals the Key of one line
            // item added below, built with new Key16 here and with Key16.Parse for the items.
            objectelement.AddShapeLineKey(new Key16(32300));
            objectelement.AddShapeLineKey(new Key16(32100));
            objectelement.AddShapeLineKey(new Key16(32400));
            objectelement.AddShapeLineKey(new Key16(32200));
            // The line items form two pairs. 32300 and 32400 are widening lines, while 32100 and
            // 32200 have no X extent. Within each pair the grading points are mirror partners from
            // the table above.
            var objectLineItemStart = objectShape.TableShapeLine;
            var objecItem = objectLineItemStart.CreateItem();
            objecItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            // For comparison, three steps of 1 by 30 stitches make 3 by 90, against the line size
            // of 3 by 92 stitches. The metric size, 1.0 by 30.5 cm, gives 92 / 30.5, about 3.0
            // stitches per cm in Y.
            objecItem.LineSteppingXInStitches = 1;
            objecItem.LineSteppingYInStitches = 30;
            objecItem.SteppingFactor = (byte)3;
            objecItem.LineSizeXInStitches = 3;
            objecItem.LineSizeYInStitches = 92;
            objecItem.LineSizeXInCm = 1.0;
            objecItem.LineSizeYInCm = 30.5;

            // SteppingFactorHandKnitting is 0 on every line item in this method.
            objecItem.SteppingFactorHandKnitting = 0;
            // Only the two widening lines set a function type, a stepping factor and
            // MinStepHeightAtEnd 6. The other two lines leave these at their CreateItem values.
            objecItem.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
            objecItem.IsDynamicLineFunction = true;
            // This line is tied to grading point 1323. Its mirror partner, 1324, is the grading
            // point of the right-half counterpart 32400.
            objecItem.GradingPointKey = Key16.Parse("1323");

            objecItem.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
            objecItem.Key = Key16.Parse("32300");
            // Each line key gets the same color on both pieces and on both paths.
            objecItem.ItemColor = new DataColor("#ff4040e0");
            objectLineItemStart.AddOrSet(objecItem);
            objecItem = objectLineItemStart.CreateItem();
            objecItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            // X stepping and X size are 0, while Y stepping and Y size are both 11 stitches. With
            // 3.5 cm in Y this gives 11 / 3.5, about 3.1 stitches per cm, close to the 3.0 of the
            // widening line.
            objecItem.LineSteppingXInStitches = 0;
            objecItem.LineSteppingYInStitches = 11;
            objecItem.LineSizeXInStitches = 0;
            objecItem.LineSizeYInStitches = 11;
            objecItem.LineSizeXInCm = 0.0;
            objecItem.LineSizeYInCm = 3.5;
            objecItem.SteppingFactorHandKnitting = 0;
            objecItem.IsDynamicLineFunction = true;
            objecItem.GradingPointKey = Key16.Parse("1321");
            objecItem.Key = Key16.Parse("32100");
            objecItem.ItemColor = new DataColor("#ff40a080");
            objectLineItemStart.AddOrSet(objecItem);
            objecItem = objectLineItemStart.CreateItem();
            objecItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            // RightHalf is the only shape setting in which 32400 differs from 32300; apart from
            // it, only the key, grading point and color differ. The same holds between 32200 and
            // 32100.
            objecItem.LineLocationForMainLine = LineLocation.RightHalf;
            objecItem.LineSteppingXInStitches = 1;
            objecItem.LineSteppingYInStitches = 30;
            objecItem.SteppingFactor = (byte)3;
            objecItem.LineSizeXInStitches = 3;
            objecItem.LineSizeYInStitches = 92;
            objecItem.LineSizeXInCm = 1.0;
            objecItem.LineSizeYInCm = 30.5;

            objecItem.SteppingFactorHandKnitting = 0;
            objecItem.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
            objecItem.IsDynamicLineFunction = true;
            // Grading point 1324 mirrors the 1323 used by 32300, so both widening lines follow one
            // mirror pair.
            objecItem.GradingPointKey = Key16.Parse("1324");

            objecItem.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
            objecItem.Key = Key16.Parse("32400");
            objecItem.ItemColor = new DataColor("#ff408080");
            objectLineItemStart.AddOrSet(objecItem);
            objecItem = objectLineItemStart.CreateItem();
            objecItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            objecItem.LineLocationForMainLine = LineLocation.RightHalf;
            objecItem.LineSteppingXInStitches = 0;
            objecItem.LineSteppingYInStitches = 11;
            objecItem.LineSizeXInStitches = 0;
            objecItem.LineSizeYInStitches = 11;
            objecItem.LineSizeXInCm = 0.0;
            objecItem.LineSizeYInCm = 3.5;
            objecItem.SteppingFactorHandKnitting = 0;
            objecItem.IsDynamicLineFunction = true;
            // Grading point 1322 mirrors the 1321 used by 32100.
            objecItem.GradingPointKey = Key16.Parse("1322");
            objecItem.Key = Key16.Parse("32200");
            objecItem.ItemColor = new DataColor("#ffd09800");
            objectLineItemStart.AddOrSet(objecItem);
        }
        else
        {
            // Any found a shape with this predicate just before, so FirstOrDefault returns that
            // shape here rather than null.
            var objectShape = objectgroupShape.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 51);
            var objectelement = objectShape.BaseShapeElement;
            // The first existing line key that is a multiple of 200 becomes the anchor for the two
            // inserts. For example, 32000 % 200 is 0 and would match, while 32100 % 200 is 100 and
            // would not. Of the keys added here, 32400 and 32200 are multiples of 200; 32300 and
            // 32100 are not.
            var objectLineKey = objectelement.ShapeLineKeys.FirstOrDefault(k => (k.Key % 200) == 0);
            // 32300 and 32100 are placed relative to the anchor, while 32400 and 32200 are
            // appended at the end. So on this path the final key order depends on the shape's
            // existing keys.
            objectelement.InsertShapeLineKey(new Key16(32300), objectLineKey);
            objectelement.InsertShapeLineKey(new Key16(32100), objectLineKey);
            objectelement.AddShapeLineKey(new Key16(32400));
            objectelement.AddShapeLineKey(new Key16(32200));
            // From here on, the existing shape's table receives the same four line items as in the
            // branch above.
            var objectLineItemStart = objectShape.TableShapeLine;
            var objecItem = objectLineItemStart.CreateItem();
            objecItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            objecItem.LineSteppingXInStitches = 1;
            objecItem.LineSteppingYInStitches = 30;
            objecItem.SteppingFactor = (byte)3;
            objecItem.LineSizeXInStitches = 3;
            objecItem.LineSizeYInStitches = 92;
            objecItem.LineSizeXInCm = 1.0;
            objecItem.LineSizeYInCm = 30.5;

            objecItem.SteppingFactorHandKnitting = 0;
            objecItem.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
            objecItem.IsDynamicLineFunction = true;
            objecItem.GradingPointKey = Key16.Parse("1323");

            objecItem.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
            objecItem.Key = Key16.Parse("32300");
            objecItem.ItemColor = new DataColor("#ff4040e0");
            // AddOrSet is called per item with the same keys on both paths, so the line items
            // always carry the keys the element lists.
            objectLineItemStart.AddOrSet(objecItem);
            objecItem = objectLineItemStart.CreateItem();
            objecItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            objecItem.LineSteppingXInStitches = 0;
            objecItem.LineSteppingYInStitches = 11;
            objecItem.LineSizeXInStitches = 0;
            objecItem.LineSizeYInStitches = 11;
            objecItem.LineSizeXInCm = 0.0;
            objecItem.LineSizeYInCm = 3.5;
            objecItem.SteppingFactorHandKnitting = 0;
            objecItem.IsDynamicLineFunction = true;
            objecItem.GradingPointKey = Key16.Parse("1321");
            objecItem.Key = Key16.Parse("32100");
            objecItem.ItemColor = new DataColor("#ff40a080");
            objectLineItemStart.AddOrSet(objecItem);
            objecItem = objectLineItemStart.CreateItem();
            objecItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            objecItem.LineLocationForMainLine = LineLocation.RightHalf;
            objecItem.LineSteppingXInStitches = 1;
            objecItem.LineSteppingYInStitches = 30;
            objecItem.SteppingFactor = (byte)3;
            objecItem.LineSizeXInStitches = 3;
            objecItem.LineSizeYInStitches = 92;
            objecItem.LineSizeXInCm = 1.0;
            objecItem.LineSizeYInCm = 30.5;

            objecItem.SteppingFactorHandKnitting = 0;
            objecItem.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
            objecItem.IsDynamicLineFunction = true;
            objecItem.GradingPointKey = Key16.Parse("1324");

            objecItem.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
            objecItem.Key = Key16.Parse("32400");
            objecItem.ItemColor = new DataColor("#ff408080");
            objectLineItemStart.AddOrSet(objecItem);
            objecItem = objectLineItemStart.CreateItem();
            objecItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            objecItem.LineLocationForMainLine = LineLocation.RightHalf;
            objecItem.LineSteppingXInStitches = 0;
            objecItem.LineSteppingYInStitches = 11;
            objecItem.LineSizeXInStitches = 0;
            objecItem.LineSizeYInStitches = 11;
            objecItem.LineSizeXInCm = 0.0;
            objecItem.LineSizeYInCm = 3.5;
            objecItem.SteppingFactorHandKnitting = 0;
            objecItem.IsDynamicLineFunction = true;
            objecItem.GradingPointKey = Key16.Parse("1322");
            objecItem.Key = Key16.Parse("32200");
            objecItem.ItemColor = new DataColor("#ffd09800");
            objectLineItemStart.AddOrSet(objecItem);
        }

        // Piece 52 runs through the same two paths with the same line keys, values and colors.
        // Only the grading points change, from 13xx to 23xx, and this check does not depend on
        // what happened for piece 51.
        if (!objectgroupShape.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 52))
        {
            var objectShape = shapeData.CreateNewSingleShape(objectgroupShape);
            objectShape.CreateBaseShapeElement();
            objectShape.SetDimension(150, 187);
            objectShape.ShapeInputType = ShapeInputType.Grading;
            objectShape.FabricPieceKey = Key16.Parse("52");
            var objectelement = objectShape.BaseShapeElement;
            objectelement.GeometryMirrorType = MirrorKind.NoMirror;

            objectelement.AddShapeLineKey(new Key16(32300));
            objectelement.AddShapeLineKey(new Key16(32100));
            objectelement.AddShapeLineKey(new Key16(32400));
            objectelement.AddShapeLineKey(new Key16(32200));
            var objectLineItemStart = objectShape.TableShapeLine;
            var objecItem = objectLineItemStart.CreateItem();
            objecItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            objecItem.LineSteppingXInStitches = 1;
            objecItem.LineSteppingYInStitches = 30;
            objecItem.SteppingFactor = (byte)3;
            objecItem.LineSizeXInStitches = 3;
            objecItem.LineSizeYInStitches = 92;
            objecItem.LineSizeXInCm = 1.0;
            objecItem.LineSizeYInCm = 30.5;

            objecItem.SteppingFactorHandKnitting = 0;
            objecItem.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
            objecItem.IsDynamicLineFunction = true;
            // Grading point 2323 here takes the place of 1323 on piece 51.
            objecItem.GradingPointKey = Key16.Parse("2323");

            objecItem.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
            objecItem.Key = Key16.Parse("32300");
            objecItem.ItemColor = new DataColor("#ff4040e0");
            objectLineItemStart.AddOrSet(objecItem);
            objecItem = objectLineItemStart.CreateItem();
            objecItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            objecItem.LineSteppingXInStitches = 0;
            objecItem.LineSteppingYInStitches = 11;
            objecItem.LineSizeXInStitches = 0;
            objecItem.LineSizeYInStitches = 11;
            objecItem.LineSizeXInCm = 0.0;
            objecItem.LineSizeYInCm = 3.5;
            objecItem.SteppingFactorHandKnitting = 0;
            objecItem.IsDynamicLineFunction = true;
            objecItem.GradingPointKey = Key16.Parse("2321");
            objecItem.Key = Key16.Parse("32100");
            objecItem.ItemColor = new DataColor("#ff40a080");
            objectLineItemStart.AddOrSet(objecItem);
            objecItem = objectLineItemStart.CreateItem();
            objecItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            objecItem.LineLocationForMainLine = LineLocation.RightHalf;
            objecItem.LineSteppingXInStitches = 1;
            objecItem.LineSteppingYInStitches = 30;
            objecItem.SteppingFactor = (byte)3;
            objecItem.LineSizeXInStitches = 3;
            objecItem.LineSizeYInStitches = 92;
            objecItem.LineSizeXInCm = 1.0;
            objecItem.LineSizeYInCm = 30.5;

            objecItem.SteppingFactorHandKnitting = 0;
            objecItem.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
            objecItem.IsDynamicLineFunction = true;
            objecItem.GradingPointKey = Key16.Parse("2324");

            objecItem.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
            objecItem.Key = Key16.Parse("32400");
            objecItem.ItemColor = new DataColor("#ff408080");
            objectLineItemStart.AddOrSet(objecItem);
            objecItem = objectLineItemStart.CreateItem();
            objecItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            objecItem.LineLocationForMainLine = LineLocation.RightHalf;
            objecItem.LineSteppingXInStitches = 0;
            objecItem.LineSteppingYInStitches = 11;
            objecItem.LineSizeXInStitches = 0;
            objecItem.LineSizeYInStitches = 11;
            objecItem.LineSizeXInCm = 0.0;
            objecItem.LineSizeYInCm = 3.5;
            objecItem.SteppingFactorHandKnitting = 0;
            objecItem.IsDynamicLineFunction = true;
            objecItem.GradingPointKey = Key16.Parse("2322");
            objecItem.Key = Key16.Parse("32200");
            objecItem.ItemColor = new DataColor("#ffd09800");
            objectLineItemStart.AddOrSet(objecItem);
        }
        else
        {
            // As for piece 51, the Any check just before ensures that a shape is found here.
            var objectShape = objectgroupShape.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 52);
            var objectelement = objectShape.BaseShapeElement;
            // The multiple-of-200 anchor search runs over piece 52's own keys, so its inserts can
            // land at a different position than those of piece 51.
            var objectLineKey = objectelement.ShapeLineKeys.FirstOrDefault(k => (k.Key % 200) == 0);
            objectelement.InsertShapeLineKey(new Key16(32300), objectLineKey);
            objectelement.InsertShapeLineKey(new Key16(32100), objectLineKey);
            objectelement.AddShapeLineKey(new Key16(32400));
            objectelement.AddShapeLineKey(new Key16(32200));
            var objectLineItemStart = objectShape.TableShapeLine;
            var objecItem = objectLineItemStart.CreateItem();
            objecItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            objecItem.LineSteppingXInStitches = 1;
            objecItem.LineSteppingYInStitches = 30;
            objecItem.SteppingFactor = (byte)3;
            objecItem.LineSizeXInStitches = 3;
            objecItem.LineSizeYInStitches = 92;
            objecItem.LineSizeXInCm = 1.0;
            objecItem.LineSizeYInCm = 30.5;

            objecItem.SteppingFactorHandKnitting = 0;
            objecItem.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
            objecItem.IsDynamicLineFunction = true;
            // On both paths, piece 52's widening lines use 2323 and 2324, one of the two mirror
            // pairs set up for this piece.
            objecItem.GradingPointKey = Key16.Parse("2323");

            objecItem.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
            objecItem.Key = Key16.Parse("32300");
            objecItem.ItemColor = new DataColor("#ff4040e0");
            objectLineItemStart.AddOrSet(objecItem);
            objecItem = objectLineItemStart.CreateItem();
            objecItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            objecItem.LineSteppingXInStitches = 0;
            objecItem.LineSteppingYInStitches = 11;
            objecItem.LineSizeXInStitches = 0;
            objecItem.LineSizeYInStitches = 11;
            objecItem.LineSizeXInCm = 0.0;
            objecItem.LineSizeYInCm = 3.5;
            objecItem.SteppingFactorHandKnitting = 0;
            objecItem.IsDynamicLineFunction = true;
            objecItem.GradingPointKey = Key16.Parse("2321");
            objecItem.Key = Key16.Parse("32100");
            objecItem.ItemColor = new DataColor("#ff40a080");
            objectLineItemStart.AddOrSet(objecItem);
            objecItem = objectLineItemStart.CreateItem();
            objecItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            objecItem.LineLocationForMainLine = LineLocation.RightHalf;
            objecItem.LineSteppingXInStitches = 1;
            objecItem.LineSteppingYInStitches = 30;
            objecItem.SteppingFactor = (byte)3;
            objecItem.LineSizeXInStitches = 3;
            objecItem.LineSizeYInStitches = 92;
            objecItem.LineSizeXInCm = 1.0;
            objecItem.LineSizeYInCm = 30.5;

            objecItem.SteppingFactorHandKnitting = 0;
            objecItem.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
            objecItem.IsDynamicLineFunction = true;
            objecItem.GradingPointKey = Key16.Parse("2324");

            objecItem.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
            objecItem.Key = Key16.Parse("32400");
            objecItem.ItemColor = new DataColor("#ff408080");
            objectLineItemStart.AddOrSet(objecItem);
            objecItem = objectLineItemStart.CreateItem();
            objecItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            objecItem.LineLocationForMainLine = LineLocation.RightHalf;
            objecItem.LineSteppingXInStitches = 0;
            objecItem.LineSteppingYInStitches = 11;
            objecItem.LineSizeXInStitches = 0;
            objecItem.LineSizeYInStitches = 11;
            objecItem.LineSizeXInCm = 0.0;
            objecItem.LineSizeYInCm = 3.5;
            objecItem.SteppingFactorHandKnitting = 0;
            objecItem.IsDynamicLineFunction = true;
            // The last line item is tied to 2322, the mirror partner of the 2321 used by 32100,
            // which completes the second pair of piece 52.
            objecItem.GradingPointKey = Key16.Parse("2322");
            objecItem.Key = Key16.Parse("32200");
            objecItem.ItemColor = new DataColor("#ffd09800");
            objectLineItemStart.AddOrSet(objecItem);
        }
    }

}
