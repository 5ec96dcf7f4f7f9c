/*
 * Fills a shape collection with one fixed template for two fabric pieces, 51 and 52.
 * SetTemplateData selects one shape size by id, adds width and height dimensionings to the grading
 * dimensioning table, adds four mirrored pairs of grading points, and then makes sure that size
 * has a single shape for each piece with four shape lines. The same size GUID links the selected
 * size, every size-specific dimensioning entry and the final size lookup. Shape line table items
 * name grading points added earlier in the same call. The shape element's line keys, built as n *
 * 100 + 35000, equal the keys of those table items. When a single shape already exists for a
 * piece, its base shape element is extended in place instead of a new shape being built.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Phx.Components.Data.Templates
{
    /// <summary>
    /// The fixed Guid attribute gives this setter a stable type identifier through Type.GUID that
    /// does not depend on the class name, so it must not be changed or copied to another setter
    /// casually.
    /// </summary>
    [Guid("4a3602b1-a11b-40e6-825c-d05469414977")]
    public sealed class GksTemplateSetter35 : IGksTemplateSetter
    {
        /// <summary>
        /// Writes the whole template into shapeData in one pass: dimensionings first, then grading
        /// points, then the shape size and its single shapes. shapeData, its Grading object and its
        /// tables are dereferenced without null checks, so they must all exist. Nothing is cleared
        /// first; the method only creates items and stores them through AddOrSet or the shape
        /// element calls.
        /// </summary>
        public void SetTemplateData(IShapeCollection shapeData)
        {
            #region Pecular shape size

            // Marks the template's size as the selected one. The same GUID string is repeated in
            // every size-specific dimensioning entry below and in the shape size lookup at the
            // end, so editing it here alone would leave those parts pointing at a different size.
            shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

            #endregion

            #region Horizontal Dimensionings

            #region Bogenbreite diag. linke Hälfte
            // dims is reused for every dimensioning in this method. Each item follows the same
            // order: create it from the table, set piece, control id, key and a measurement or
            // formula key, attach one size-specific entry and one or more concrete entries, then
            // store it with AddOrSet.
            var dims = shapeData.Grading.TableDimensioning;
            var itemDim = dims.CreateItem();
            // Items for piece 51 reference grading points numbered 13xx, and items for piece 52
            // use the matching 23xx points, throughout the method.
            itemDim.FabricPieceKey = Key16.Parse("51");
            itemDim.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
            // Item keys are the measurement or formula key plus the piece number: 5500 + 51 gives
            // 5551, and the right-half item below uses 5500 + 52 = 5552. The same rule gives 5651
            // and 5652, 5851, 16951 and 16952, 16151, and 7551 and 7552.
            itemDim.Key = Key16.Parse("5551");
            itemDim.MeasurementKey = Key16.Parse("5500");

            // The size-specific entry holds the per-size corrections and is tied to the selected
            // size by the same GUID. new Guid(string) and Guid.Parse accept this string alike and
            // yield equal values, so the mix of both forms in this method makes no difference.
            var dimSizeSpecific = itemDim.CreateSizeSpecificDimensioningData();
            dimSizeSpecific.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // Corrections in cm and in stitches are separate fields and neither is derived from
            // the other here; the pairs used in this method are 0.5 and 2, -1 and -5, -0.5 and -2,
            // and -2 and -11.
            dimSizeSpecific.CorrectionInCm = 0.5;
            dimSizeSpecific.CorrectionInStitches = 2;
            itemDim.AddSizeSpecificDimensioningData(dimSizeSpecific);
            // A concrete entry spans two grading points, here 1343 to 1351, with Factor 1 and
            // Offset -4. This method only stores Factor and Offset; how they combine with the span
            // is left to the code that reads the table.
            var refConcreteData = itemDim.CreateConcreteDimensioningData();
            refConcreteData.StartGradingPointKey = Key16.Parse("1343");
            refConcreteData.EndGradingPointKey = Key16.Parse("1351");
            refConcreteData.Factor = 1;
            refConcreteData.Offset = -4;
            itemDim.AddConcreteDimensioningData(refConcreteData);
            // All fields and child entries of the item are filled before it is handed to AddOrSet.
            dims.AddOrSet(itemDim);
            #endregion Bogenbreite diag. linke Hälfte

            #region Bogenbreite diag. rechte Hälfte
            // itemDim, dimSizeSpecific and refConcreteData are reassigned for each new item, so
            // every setter that follows applies to the fresh object from CreateItem and not to the
            // one just stored.
            itemDim = dims.CreateItem();
            itemDim.FabricPieceKey = Key16.Parse("52");
            itemDim.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
            itemDim.Key = Key16.Parse("5552");
            itemDim.MeasurementKey = Key16.Parse("5500");

            dimSizeSpecific = itemDim.CreateSizeSpecificDimensioningData();
            dimSizeSpecific.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimSizeSpecific.CorrectionInCm = 0.5;
            dimSizeSpecific.CorrectionInStitches = 2;
            itemDim.AddSizeSpecificDimensioningData(dimSizeSpecific);
            refConcreteData = itemDim.CreateConcreteDimensioningData();
            // Same offset and corrections as the left half, moved to piece 52's points: 2343 to
            // 2351 in place of 1343 to 1351.
            refConcreteData.StartGradingPointKey = Key16.Parse("2343");
            refConcreteData.EndGradingPointKey = Key16.Parse("2351");
            refConcreteData.Factor = 1;
            refConcreteData.Offset = -4;
            itemDim.AddConcreteDimensioningData(refConcreteData);
            dims.AddOrSet(itemDim);
            #endregion Bogenbreite diag. rechte Hälfte

            #region Bogenbreite unten
            itemDim = dims.CreateItem();
            // IsHorizontal is set only on some items; the two diagonal items above leave it at
            // whatever value CreateItem gives.
            itemDim.IsHorizontal = true;
            itemDim.FabricPieceKey = Key16.Parse("51");
            itemDim.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
            itemDim.Key = Key16.Parse("5651");
            itemDim.MeasurementKey = Key16.Parse("5600");

            dimSizeSpecific = itemDim.CreateSizeSpecificDimensioningData();
            dimSizeSpecific.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // Corrections can be negative: this item uses -1 cm and -5 stitches, while the
            // diagonal items use +0.5 cm and +2 stitches.
            dimSizeSpecific.CorrectionInCm = -1;
            dimSizeSpecific.CorrectionInStitches = -5;
            itemDim.AddSizeSpecificDimensioningData(dimSizeSpecific);
            refConcreteData = itemDim.CreateConcreteDimensioningData();
            refConcreteData.StartGradingPointKey = Key16.Parse("1357");
            refConcreteData.EndGradingPointKey = Key16.Parse("1358");
            refConcreteData.Factor = 1;
            // This span runs between 1357 and 1358, which are added below as a mirrored pair.
            refConcreteData.Offset = 8;
            itemDim.AddConcreteDimensioningData(refConcreteData);
            dims.AddOrSet(itemDim);
            #endregion Bogenbreite unten

            #region Bogenbreite oben
            itemDim = dims.CreateItem();
            itemDim.IsHorizontal = true;
            itemDim.FabricPieceKey = Key16.Parse("52");
            itemDim.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
            itemDim.Key = Key16.Parse("5652");
            itemDim.MeasurementKey = Key16.Parse("5600");

            // No corrections are set on this size-specific entry, so it keeps the values
            // CreateSizeSpecificDimensioningData gives it. It is still added, which gives the item
            // an entry for the selected size like every other item.
            dimSizeSpecific = itemDim.CreateSizeSpecificDimensioningData();
            dimSizeSpecific.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            itemDim.AddSizeSpecificDimensioningData(dimSizeSpecific);
            refConcreteData = itemDim.CreateConcreteDimensioningData();
            refConcreteData.StartGradingPointKey = Key16.Parse("2357");
            refConcreteData.EndGradingPointKey = Key16.Parse("2358");
            refConcreteData.Factor = 1;
            // Offset is 4 here, while the matching piece 51 item uses 8, so the two pieces are not
            // set up with equal values.
            refConcreteData.Offset = 4;
            itemDim.AddConcreteDimensioningData(refConcreteData);
            dims.AddOrSet(itemDim);
            #endregion Bogenbreite oben

            #region Oberbreite diag. linke Hälfte
            // This width item is created for piece 51 only; no piece 52 item with key 5852 is
            // added in this method.
            itemDim = dims.CreateItem();
            itemDim.FabricPieceKey = Key16.Parse("51");
            itemDim.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
            itemDim.Key = Key16.Parse("5851");
            itemDim.MeasurementKey = Key16.Parse("5800");

            dimSizeSpecific = itemDim.CreateSizeSpecificDimensioningData();
            dimSizeSpecific.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimSizeSpecific.CorrectionInCm = -0.5;
            dimSizeSpecific.CorrectionInStitches = -2;
            itemDim.AddSizeSpecificDimensioningData(dimSizeSpecific);
            refConcreteData = itemDim.CreateConcreteDimensioningData();
            refConcreteData.StartGradingPointKey = Key16.Parse("1352");
            refConcreteData.EndGradingPointKey = Key16.Parse("1364");
            refConcreteData.Factor = 1;
            refConcreteData.Offset = 8;
            itemDim.AddConcreteDimensioningData(refConcreteData);
            // A second concrete entry on the same item: both start at 1352 and differ only in the
            // end point, 1364 against 1366, so this one dimensioning holds two spans with equal
            // Factor and Offset.
            refConcreteData = itemDim.CreateConcreteDimensioningData();
            refConcreteData.StartGradingPointKey = Key16.Parse("1352");
            refConcreteData.EndGradingPointKey = Key16.Parse("1366");
            refConcreteData.Factor = 1;
            refConcreteData.Offset = 8;
            itemDim.AddConcreteDimensioningData(refConcreteData);
            dims.AddOrSet(itemDim);
            #endregion Oberbreite diag. linke Hälfte

            #region Oberbreite diag. rechte Hälfte

            // These two items, one per piece, set FormulaKey and leave MeasurementKey unset. Their
            // keys still follow the sum rule: 16900 + 51 = 16951 and 16900 + 52 = 16952.
            itemDim = dims.CreateItem();
            itemDim.FabricPieceKey = Key16.Parse("51");
            itemDim.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
            itemDim.Key = Key16.Parse("16951");
            itemDim.FormulaKey = Key16.Parse("16900");

            // The size-specific entry is added without corrections, as for the arc top width item.
            dimSizeSpecific = itemDim.CreateSizeSpecificDimensioningData();
            dimSizeSpecific.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            itemDim.AddSizeSpecificDimensioningData(dimSizeSpecific);
            refConcreteData = itemDim.CreateConcreteDimensioningData();
            refConcreteData.StartGradingPointKey = Key16.Parse("1321");
            refConcreteData.EndGradingPointKey = Key16.Parse("1343");
            refConcreteData.Factor = 1;
            refConcreteData.Offset = -3;
            itemDim.AddConcreteDimensioningData(refConcreteData);
            dims.AddOrSet(itemDim);
            // Piece 52 counterpart: same formula key 16900, with points 2321 to 2343 in place of
            // 1321 to 1343 and the same Offset -3.
            itemDim = dims.CreateItem();
            itemDim.FabricPieceKey = Key16.Parse("52");
            itemDim.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
            itemDim.Key = Key16.Parse("16952");
            itemDim.FormulaKey = Key16.Parse("16900");

            dimSizeSpecific = itemDim.CreateSizeSpecificDimensioningData();
            dimSizeSpecific.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            itemDim.AddSizeSpecificDimensioningData(dimSizeSpecific);
            refConcreteData = itemDim.CreateConcreteDimensioningData();
            refConcreteData.StartGradingPointKey = Key16.Parse("2321");
            refConcreteData.EndGradingPointKey = Key16.Parse("2343");
            refConcreteData.Factor = 1;
            refConcreteData.Offset = -3;
            itemDim.AddConcreteDimensioningData(refConcreteData);
            dims.AddOrSet(itemDim);

            #endregion Oberbreite diag. rechte Hälfte

            #region Oberbreite oben
            // Only piece 51 gets this formula-based item; its corrections of -2 cm and -11
            // stitches are the largest in the method.
            itemDim = dims.CreateItem();
            itemDim.IsHorizontal = true;
            itemDim.FabricPieceKey = Key16.Parse("51");
            itemDim.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
            itemDim.Key = Key16.Parse("16151");
            itemDim.FormulaKey = Key16.Parse("16100");

            dimSizeSpecific = itemDim.CreateSizeSpecificDimensioningData();
            dimSizeSpecific.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimSizeSpecific.CorrectionInCm = -2;
            dimSizeSpecific.CorrectionInStitches = -11;
            itemDim.AddSizeSpecificDimensioningData(dimSizeSpecific);
            refConcreteData = itemDim.CreateConcreteDimensioningData();
            refConcreteData.StartGradingPointKey = Key16.Parse("1363");
            refConcreteData.EndGradingPointKey = Key16.Parse("1364");
            refConcreteData.Factor = 1;
            refConcreteData.Offset = 5;
            itemDim.AddConcreteDimensioningData(refConcreteData);
            dims.AddOrSet(itemDim);
            #endregion Oberbreite oben

            #endregion Horizontal Dimensionings

            #region Höhe
            // The height pair spans 1351 to 1357 on piece 51 and 2351 to 2357 on piece 52, each
            // with Offset 2, and both use measurement key 7500 with IsHorizontal set to true.
            itemDim = dims.CreateItem();
            itemDim.IsHorizontal = true;
            itemDim.FabricPieceKey = Key16.Parse("51");
            itemDim.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
            itemDim.Key = Key16.Parse("7551");
            itemDim.MeasurementKey = Key16.Parse("7500");

            dimSizeSpecific = itemDim.CreateSizeSpecificDimensioningData();
            dimSizeSpecific.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            itemDim.AddSizeSpecificDimensioningData(dimSizeSpecific);
            refConcreteData = itemDim.CreateConcreteDimensioningData();
            refConcreteData.StartGradingPointKey = Key16.Parse("1351");
            refConcreteData.EndGradingPointKey = Key16.Parse("1357");
            refConcreteData.Factor = 1;
            refConcreteData.Offset = 2;
            itemDim.AddConcreteDimensioningData(refConcreteData);
            dims.AddOrSet(itemDim);
            // Piece 52 height item, built the same way as the piece 51 item just stored.
            itemDim = dims.CreateItem();
            itemDim.IsHorizontal = true;
            itemDim.FabricPieceKey = Key16.Parse("52");
            itemDim.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
            itemDim.Key = Key16.Parse("7552");
            itemDim.MeasurementKey = Key16.Parse("7500");

            dimSizeSpecific = itemDim.CreateSizeSpecificDimensioningData();
            dimSizeSpecific.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            itemDim.AddSizeSpecificDimensioningData(dimSizeSpecific);
            refConcreteData = itemDim.CreateConcreteDimensioningData();
            refConcreteData.StartGradingPointKey = Key16.Parse("2351");
            refConcreteData.EndGradingPointKey = Key16.Parse("2357");
            refConcreteData.Factor = 1;
            refConcreteData.Offset = 2;
            itemDim.AddConcreteDimensioningData(refConcreteData);
            dims.AddOrSet(itemDim);
            #endregion Höhe

            #region Grading points
            // Grading points are added as four mirrored pairs: 1351 with 1352 and 1357 with 1358
            // on piece 51, and 2351 with 2352 and 2357 with 2358 on piece 52. Each point carries a
            // Mirror dependency on the vertical axis that names its partner, and the partner names
            // it back.
            var points = shapeData.Grading.TableGradingPoint;
            var itemPoint = points.CreateItem();
            itemPoint.FabricPieceKey = Key16.Parse("51");
            // The dependency is created from the point item and attached before the point's own
            // key is set; it stores only the partner's key.
            var mirrorDependency = itemPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            mirrorDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            mirrorDependency.KindMirrorGradingPointMirrored = Key16.Parse("1352");
            itemPoint.AddDependency(mirrorDependency);
            itemPoint.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
            itemPoint.Key = Key16.Parse("1351");
            points.AddOrSet(itemPoint);

            itemPoint = points.CreateItem();
            itemPoint.FabricPieceKey = Key16.Parse("51");
            mirrorDependency = itemPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            mirrorDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            mirrorDependency.KindMirrorGradingPointMirrored = Key16.Parse("1351");
            itemPoint.AddDependency(mirrorDependency);
            itemPoint.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
            itemPoint.Key = Key16.Parse("1352");
            points.AddOrSet(itemPoint);

            itemPoint = points.CreateItem();
            itemPoint.FabricPieceKey = Key16.Parse("51");
            mirrorDependency = itemPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            mirrorDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            mirrorDependency.KindMirrorGradingPointMirrored = Key16.Parse("1358");
            itemPoint.AddDependency(mirrorDependency);
            itemPoint.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
            itemPoint.Key = Key16.Parse("1357");
            points.AddOrSet(itemPoint);

            itemPoint = points.CreateItem();
            itemPoint.FabricPieceKey = Key16.Parse("51");
            mirrorDependency = itemPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            mirrorDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            mirrorDependency.KindMirrorGradingPointMirrored = Key16.Parse("1357");
            itemPoint.AddDependency(mirrorDependency);
            itemPoint.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
            itemPoint.Key = Key16.Parse("1358");
            points.AddOrSet(itemPoint);

            itemPoint = points.CreateItem();
            // The piece 52 points repeat the piece 51 layout with a leading 2 in place of the
            // leading 1, keeping the same pairings.
            itemPoint.FabricPieceKey = Key16.Parse("52");
            mirrorDependency = itemPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            mirrorDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            mirrorDependency.KindMirrorGradingPointMirrored = Key16.Parse("2352");
            itemPoint.AddDependency(mirrorDependency);
            itemPoint.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
            itemPoint.Key = Key16.Parse("2351");
            points.AddOrSet(itemPoint);

            itemPoint = points.CreateItem();
            itemPoint.FabricPieceKey = Key16.Parse("52");
            mirrorDependency = itemPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            mirrorDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            mirrorDependency.KindMirrorGradingPointMirrored = Key16.Parse("2351");
            itemPoint.AddDependency(mirrorDependency);
            itemPoint.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
            itemPoint.Key = Key16.Parse("2352");
            points.AddOrSet(itemPoint);

            itemPoint = points.CreateItem();
            itemPoint.FabricPieceKey = Key16.Parse("52");
            mirrorDependency = itemPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            mirrorDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            mirrorDependency.KindMirrorGradingPointMirrored = Key16.Parse("2358");
            itemPoint.AddDependency(mirrorDependency);
            itemPoint.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
            itemPoint.Key = Key16.Parse("2357");
            points.AddOrSet(itemPoint);

            itemPoint = points.CreateItem();
            itemPoint.FabricPieceKey = Key16.Parse("52");
            mirrorDependency = itemPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            mirrorDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            mirrorDependency.KindMirrorGradingPointMirrored = Key16.Parse("2357");
            itemPoint.AddDependency(mirrorDependency);
            itemPoint.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
            itemPoint.Key = Key16.Parse("2358");
            points.AddOrSet(itemPoint);
            #endregion Grading points

            #region shapesizes
            // Looks up the template size by the same GUID as SelectedShapeSizeId. When no size has
            // this id, a new one named M is created, marked as base and given the id, so the code
            // below works on this size whether it was found or created.
            IShapeSizeData shapeSize = shapeData.ShapeSizes.FirstOrDefault(size => size.Id == Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));
            if (shapeSize == null)
            {
                shapeSize = shapeData.CreateShapeSize("M");
                shapeSize.IsBase = true;
                // The id is assigned after creation so that later lookups by this GUID, including
                // the next call of this method, find this size.
                shapeSize.Id = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            }

            // For piece 51 there are two paths: without a single shape for the piece, a new shape
            // is built with all four lines; with one, the existing base shape element gets the
            // same four line keys and table items added.
            if (!shapeSize.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 51))
            {
                // The new single shape is created for shapeSize, and CreateBaseShapeElement is
                // called before BaseShapeElement is read a few lines down.
                ISingleShapeData singleShape = shapeData.CreateNewSingleShape(shapeSize);
                singleShape.CreateBaseShapeElement();
                // Both new pieces use the same dimension values, 150 and 187.
                singleShape.SetDimension(150, 187);
                singleShape.ShapeInputType = ShapeInputType.Grading;
                singleShape.FabricPieceKey = Key16.Parse("51");
                IShapeElementData shapeElement = singleShape.BaseShapeElement;
                shapeElement.GeometryMirrorType = MirrorKind.None;
                // Shape line keys are built as n * 100 + 35000: 1 gives 35100, 7 gives 35700, 2
                // gives 35200 and 8 gives 35800, equal to the Key of the four table items created
                // below. The largest value, 35800, is below 65535, so the ushort cast keeps it
                // unchanged.
                shapeElement.AddShapeLineKey(new Key16((ushort)((1) * 100 + 35000)));
                shapeElement.AddShapeLineKey(new Key16((ushort)((7) * 100 + 35000)));
                shapeElement.AddShapeLineKey(new Key16((ushort)((2) * 100 + 35000)));
                shapeElement.AddShapeLineKey(new Key16((ushort)((8) * 100 + 35000)));

                // Each table item is created, filled and stored with AddOrSet before the next
                // CreateItem call reuses the item variable.
                ITableRefShapeLine tableShape = singleShape.TableShapeLine;
                var item = tableShape.CreateItem();

                // 35100 is a gore line with AngularOutsideForm, no LineLocationForMainLine set and
                // grading point 1351. Its size is -30 by 9 stitches and -10 by 3 cm; the stitch
                // values are three times the cm values, but nothing here computes one from the
                // other.
                item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularOutsideForm;
                item.LineSteppingXInStitches = 0;
                item.LineSteppingYInStitches = 0;
                item.SteppingFactor = 0;
                item.LineSizeXInStitches = -30;
                item.LineSizeYInStitches = 9;
                item.LineSizeXInCm = -10;
                item.LineSizeYInCm = 3;
                item.SteppingFactorHandKnitting = 0;
                item.ShapeLineFunctionType = ShapeLineFunctionType.Gore;
                item.GradingPointKey = Key16.Parse("1351");
                item.IsGoreKnitting = true;
                // Gore settings shared by both gore lines on both pieces: MinStepHeightAtEnd 2,
                // stepping on odd-numbered rows, NumberOfRowsInGore 1, NumberOfRowsAdditional 0,
                // no bind-off and no row alignment.
                item.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
                item.CurveParameterForMainLine.SteppingHeightOption = SteppingHeight.OnOddNumberedRows;
                item.GoreDataForMainLine.IsBindOff = false;
                item.GoreDataForMainLine.IsAlignNumberOfRows = false;
                item.GoreDataForMainLine.NumberOfRowsInGore = 1;
                item.GoreDataForMainLine.NumberOfRowsAdditional = 0;
                item.Key = Key16.Parse("35100");
                // Each line key gets the same ItemColor string everywhere in this method, on both
                // pieces and in both branches.
                item.ItemColor = new DataColor("#ff80c0c0");
                tableShape.AddOrSet(item);


                item = tableShape.CreateItem();

                item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularOutsideForm;
                // 35200 repeats 35100 with LineLocation RightHalf and grading point 1352, the
                // mirror of 1351.
                item.LineLocationForMainLine = LineLocation.RightHalf;
                item.LineSteppingXInStitches = 0;
                item.LineSteppingYInStitches = 0;
                item.SteppingFactor = 0;
                item.LineSizeXInStitches = -30;
                item.LineSizeYInStitches = 9;
                item.LineSizeXInCm = -10;
                item.LineSizeYInCm = 3;
                item.SteppingFactorHandKnitting = 0;
                item.ShapeLineFunctionType = ShapeLineFunctionType.Gore;
                item.GradingPointKey = Key16.Parse("1352");
                item.IsGoreKnitting = true;
                item.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
                item.CurveParameterForMainLine.SteppingHeightOption = SteppingHeight.OnOddNumberedRows;
                item.GoreDataForMainLine.IsBindOff = false;
                item.GoreDataForMainLine.IsAlignNumberOfRows = false;
                item.GoreDataForMainLine.NumberOfRowsInGore = 1;
                item.GoreDataForMainLine.NumberOfRowsAdditional = 0;
                item.Key = Key16.Parse("35200");
                item.ItemColor = new DataColor("#ffff40c0");
                tableShape.AddOrSet(item);


                item = tableShape.CreateItem();

                // 35700 uses AngularInsideForm and ShapeLineFunctionType.WithoutFunction and sets
                // no gore data; its size is -3 stitches or -1 cm in X and zero in Y, at grading
                // point 1357.
                item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                item.LineSteppingXInStitches = 0;
                item.LineSteppingYInStitches = 0;
                item.SteppingFactor = 0;
                item.LineSizeXInStitches = -3;
                item.LineSizeYInStitches = 0;
                item.LineSizeXInCm = -1;
                item.LineSizeYInCm = 0;
                item.SteppingFactorHandKnitting = 0;
                item.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                item.GradingPointKey = Key16.Parse("1357");
                item.Key = Key16.Parse("35700");
                item.ItemColor = new DataColor("#ffc04000");
                tableShape.AddOrSet(item);


                item = tableShape.CreateItem();

                item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                // 35800 repeats 35700 on the right half at 1358, the mirror of 1357.
                item.LineLocationForMainLine = LineLocation.RightHalf;
                item.LineSteppingXInStitches = 0;
                item.LineSteppingYInStitches = 0;
                item.SteppingFactor = 0;
                item.LineSizeXInStitches = -3;
                item.LineSizeYInStitches = 0;
                item.LineSizeXInCm = -1;
                item.LineSizeYInCm = 0;
                item.SteppingFactorHandKnitting = 0;
                item.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                item.GradingPointKey = Key16.Parse("1358");
                item.Key = Key16.Parse("35800");
                item.ItemColor = new DataColor("#ff8c632b");
                tableShape.AddOrSet(item);
            }
            else
            {
                // This FirstOrDefault finds a shape here: the Any check above used the same
                // predicate and was true.
                ISingleShapeData singleShape = shapeSize.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 51);
                IShapeElementData shapeElement = singleShape.BaseShapeElement;
                // Picks the first existing line key that is a multiple of 200 as the anchor for
                // the two lines without RightHalf. Among the keys this method uses, 35200 (176 ×
                // 200) and 35800 (179 × 200) qualify, while 35100 and 35700 leave a remainder of
                // 100. If no key qualifies, the Key16 default value is passed as the anchor.
                var sampleKeyA = shapeElement.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
                // Unlike the new-shape path, only 35200 and 35800 are appended; 35100 and 35700 go
                // through InsertShapeLineKey at sampleKeyA, so their place follows the lines
                // already present instead of the fixed order used for a new shape.
                shapeElement.InsertShapeLineKey(new Key16((ushort)((1) * 100 + 35000)), sampleKeyA);
                shapeElement.InsertShapeLineKey(new Key16((ushort)((7) * 100 + 35000)), sampleKeyA);
                shapeElement.AddShapeLineKey(new Key16((ushort)((2) * 100 + 35000)));
                shapeElement.AddShapeLineKey(new Key16((ushort)((8) * 100 + 35000)));

                // The four table items are the same as in the new-shape path and are stored into
                // the existing shape's table with AddOrSet.
                ITableRefShapeLine tableShape = singleShape.TableShapeLine;
                var item = tableShape.CreateItem();

                item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularOutsideForm;
                item.LineSteppingXInStitches = 0;
                item.LineSteppingYInStitches = 0;
                item.SteppingFactor = 0;
                item.LineSizeXInStitches = -30;
                item.LineSizeYInStitches = 9;
                item.LineSizeXInCm = -10;
                item.LineSizeYInCm = 3;
                item.SteppingFactorHandKnitting = 0;
                item.ShapeLineFunctionType = ShapeLineFunctionType.Gore;
                item.GradingPointKey = Key16.Parse("1351");
                item.IsGoreKnitting = true;
                item.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
                item.CurveParameterForMainLine.SteppingHeightOption = SteppingHeight.OnOddNumberedRows;
                item.GoreDataForMainLine.IsBindOff = false;
                item.GoreDataForMainLine.IsAlignNumberOfRows = false;
                item.GoreDataForMainLine.NumberOfRowsInGore = 1;
                item.GoreDataForMainLine.NumberOfRowsAdditional = 0;
                item.Key = Key16.Parse("35100");
                item.ItemColor = new DataColor("#ff80c0c0");
                tableShape.AddOrSet(item);


                item = tableShape.CreateItem();

                item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularOutsideForm;
                item.LineLocationForMainLine = LineLocation.RightHalf;
                item.LineSteppingXInStitches = 0;
                item.LineSteppingYInStitches = 0;
                item.SteppingFactor = 0;
                item.LineSizeXInStitches = -30;
                item.LineSizeYInStitches = 9;
                item.LineSizeXInCm = -10;
                item.LineSizeYInCm = 3;
                item.SteppingFactorHandKnitting = 0;
                item.ShapeLineFunctionType = ShapeLineFunctionType.Gore;
                item.GradingPointKey = Key16.Parse("1352");
                item.IsGoreKnitting = true;
                item.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
                item.CurveParameterForMainLine.SteppingHeightOption = SteppingHeight.OnOddNumberedRows;
                item.GoreDataForMainLine.IsBindOff = false;
                item.GoreDataForMainLine.IsAlignNumberOfRows = false;
                item.GoreDataForMainLine.NumberOfRowsInGore = 1;
                item.GoreDataForMainLine.NumberOfRowsAdditional = 0;
                item.Key = Key16.Parse("35200");
                item.ItemColor = new DataColor("#ffff40c0");
                tableShape.AddOrSet(item);


                item = tableShape.CreateItem();

                item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                item.LineSteppingXInStitches = 0;
                item.LineSteppingYInStitches = 0;
                item.SteppingFactor = 0;
                item.LineSizeXInStitches = -3;
                item.LineSizeYInStitches = 0;
                item.LineSizeXInCm = -1;
                item.LineSizeYInCm = 0;
                item.SteppingFactorHandKnitting = 0;
                item.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                item.GradingPointKey = Key16.Parse("1357");
                item.Key = Key16.Parse("35700");
                item.ItemColor = new DataColor("#ffc04000");
                tableShape.AddOrSet(item);


                item = tableShape.CreateItem();

                item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                item.LineLocationForMainLine = LineLocation.RightHalf;
                item.LineSteppingXInStitches = 0;
                item.LineSteppingYInStitches = 0;
                item.SteppingFactor = 0;
                item.LineSizeXInStitches = -3;
                item.LineSizeYInStitches = 0;
                item.LineSizeXInCm = -1;
                item.LineSizeYInCm = 0;
                item.SteppingFactorHandKnitting = 0;
                item.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                item.GradingPointKey = Key16.Parse("1358");
                item.Key = Key16.Parse("35800");
                item.ItemColor = new DataColor("#ff8c632b");
                tableShape.AddOrSet(item);
            }




            #endregion
            // Piece 52 is checked after piece 51 is done, against the same shapeSize, with the
            // same two paths.
            if (!shapeSize.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 52))
            {
                ISingleShapeData singleShape = shapeData.CreateNewSingleShape(shapeSize);
                singleShape.CreateBaseShapeElement();
                singleShape.SetDimension(150, 187);
                singleShape.ShapeInputType = ShapeInputType.Grading;
                singleShape.FabricPieceKey = Key16.Parse("52");
                IShapeElementData shapeElement = singleShape.BaseShapeElement;
                shapeElement.GeometryMirrorType = MirrorKind.None;
                shapeElement.AddShapeLineKey(new Key16((ushort)((1) * 100 + 35000)));
                shapeElement.AddShapeLineKey(new Key16((ushort)((7) * 100 + 35000)));
                shapeElement.AddShapeLineKey(new Key16((ushort)((2) * 100 + 35000)));
                shapeElement.AddShapeLineKey(new Key16((ushort)((8) * 100 + 35000)));

                // The table taken here belongs to the piece 52 shape, so the item keys 35100 to
                // 35800 can repeat piece 51's keys.
                ITableRefShapeLine tableShape = (singleShape.TableShapeLine);
                var item = tableShape.CreateItem();

                item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularOutsideForm;
                item.LineSteppingXInStitches = 0;
                item.LineSteppingYInStitches = 0;
                item.SteppingFactor = 0;
                // Piece 52's gore lines have a smaller X size than piece 51's: -24 stitches and -8
                // cm in place of -30 and -10, with the same Y of 9 stitches and 3 cm.
                item.LineSizeXInStitches = -24;
                item.LineSizeYInStitches = 9;
                item.LineSizeXInCm = -8;
                item.LineSizeYInCm = 3;
                item.SteppingFactorHandKnitting = 0;
                item.ShapeLineFunctionType = ShapeLineFunctionType.Gore;
                // Piece 52 lines use the 23xx grading points; 2351 and 2352 are the mirrored pair
                // added above.
                item.GradingPointKey = Key16.Parse("2351");
                item.IsGoreKnitting = true;
                item.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
                item.CurveParameterForMainLine.SteppingHeightOption = SteppingHeight.OnOddNumberedRows;
                item.GoreDataForMainLine.IsBindOff = false;
                item.GoreDataForMainLine.IsAlignNumberOfRows = false;
                item.GoreDataForMainLine.NumberOfRowsInGore = 1;
                item.GoreDataForMainLine.NumberOfRowsAdditional = 0;
                item.Key = Key16.Parse("35100");
                item.ItemColor = new DataColor("#ff80c0c0");
                tableShape.AddOrSet(item);


                item = tableShape.CreateItem();

                item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularOutsideForm;
                item.LineLocationForMainLine = LineLocation.RightHalf;
                item.LineSteppingXInStitches = 0;
                item.LineSteppingYInStitches = 0;
                item.SteppingFactor = 0;
                item.LineSizeXInStitches = -24;
                item.LineSizeYInStitches = 9;
                item.LineSizeXInCm = -8;
                item.LineSizeYInCm = 3;
                item.SteppingFactorHandKnitting = 0;
                item.ShapeLineFunctionType = ShapeLineFunctionType.Gore;
                item.GradingPointKey = Key16.Parse("2352");
                item.IsGoreKnitting = true;
                item.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
                item.CurveParameterForMainLine.SteppingHeightOption = SteppingHeight.OnOddNumberedRows;
                item.GoreDataForMainLine.IsBindOff = false;
                item.GoreDataForMainLine.IsAlignNumberOfRows = false;
                item.GoreDataForMainLine.NumberOfRowsInGore = 1;
                item.GoreDataForMainLine.NumberOfRowsAdditional = 0;
                item.Key = Key16.Parse("35200");
                item.ItemColor = new DataColor("#ffff40c0");
                tableShape.AddOrSet(item);


                item = tableShape.CreateItem();

                item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                item.LineSteppingXInStitches = 0;
                item.LineSteppingYInStitches = 0;
                item.SteppingFactor = 0;
                item.LineSizeXInStitches = -3;
                item.LineSizeYInStitches = 0;
                item.LineSizeXInCm = -1;
                item.LineSizeYInCm = 0;
                item.SteppingFactorHandKnitting = 0;
                item.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                // The inside-form lines keep the same -3 by 0 stitch size on both pieces; only the
                // grading point changes, to 2357 here.
                item.GradingPointKey = Key16.Parse("2357");
                item.Key = Key16.Parse("35700");
                item.ItemColor = new DataColor("#ffc04000");
                tableShape.AddOrSet(item);


                item = tableShape.CreateItem();

                item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                item.LineLocationForMainLine = LineLocation.RightHalf;
                item.LineSteppingXInStitches = 0;
                item.LineSteppingYInStitches = 0;
                item.SteppingFactor = 0;
                item.LineSizeXInStitches = -3;
                item.LineSizeYInStitches = 0;
                item.LineSizeXInCm = -1;
                item.LineSizeYInCm = 0;
                item.SteppingFactorHandKnitting = 0;
                item.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                item.GradingPointKey = Key16.Parse("2358");
                item.Key = Key16.Parse("35800");
                item.ItemColor = new DataColor("#ff8c632b");
                tableShape.AddOrSet(item);
            }
            else
            {
                // A shape is found here for the same reason as in the piece 51 path: the Any check
                // with this predicate returned true.
                ISingleShapeData singleShape = shapeSize.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 52);
                IShapeElementData shapeElement = singleShape.BaseShapeElement;
                // Same anchor search as for piece 51, run on piece 52's own shape element.
                var sampleKeyA = shapeElement.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
                shapeElement.InsertShapeLineKey(new Key16((ushort)((1) * 100 + 35000)), sampleKeyA);
                shapeElement.InsertShapeLineKey(new Key16((ushort)((7) * 100 + 35000)), sampleKeyA);
                shapeElement.AddShapeLineKey(new Key16((ushort)((2) * 100 + 35000)));
                shapeElement.AddShapeLineKey(new Key16((ushort)((8) * 100 + 35000)));

                ITableRefShapeLine tableShape = singleShape.TableShapeLine;
                var item = tableShape.CreateItem();

                item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularOutsideForm;
                item.LineSteppingXInStitches = 0;
                item.LineSteppingYInStitches = 0;
                item.SteppingFactor = 0;
                // Sizes and points match the piece 52 new-shape path; an edit to one path needs
                // the same edit in the other, or the two paths leave different data.
                item.LineSizeXInStitches = -24;
                item.LineSizeYInStitches = 9;
                item.LineSizeXInCm = -8;
                item.LineSizeYInCm = 3;
                item.SteppingFactorHandKnitting = 0;
                item.ShapeLineFunctionType = ShapeLineFunctionType.Gore;
                item.GradingPointKey = Key16.Parse("2351");
                item.IsGoreKnitting = true;
                item.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
                item.CurveParameterForMainLine.SteppingHeightOption = SteppingHeight.OnOddNumberedRows;
                item.GoreDataForMainLine.IsBindOff = false;
                item.GoreDataForMainLine.IsAlignNumberOfRows = false;
                item.GoreDataForMainLine.NumberOfRowsInGore = 1;
                item.GoreDataForMainLine.NumberOfRowsAdditional = 0;
                item.Key = Key16.Parse("35100");
                item.ItemColor = new DataColor("#ff80c0c0");
                tableShape.AddOrSet(item);


                item = tableShape.CreateItem();

                item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularOutsideForm;
                item.LineLocationForMainLine = LineLocation.RightHalf;
                item.LineSteppingXInStitches = 0;
                item.LineSteppingYInStitches = 0;
                item.SteppingFactor = 0;
                item.LineSizeXInStitches = -24;
                item.LineSizeYInStitches = 9;
                item.LineSizeXInCm = -8;
                item.LineSizeYInCm = 3;
                item.SteppingFactorHandKnitting = 0;
                item.ShapeLineFunctionType = ShapeLineFunctionType.Gore;
                item.GradingPointKey = Key16.Parse("2352");
                item.IsGoreKnitting = true;
                item.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
                item.CurveParameterForMainLine.SteppingHeightOption = SteppingHeight.OnOddNumberedRows;
                item.GoreDataForMainLine.IsBindOff = false;
                item.GoreDataForMainLine.IsAlignNumberOfRows = false;
                item.GoreDataForMainLine.NumberOfRowsInGore = 1;
                item.GoreDataForMainLine.NumberOfRowsAdditional = 0;
                item.Key = Key16.Parse("35200");
                item.ItemColor = new DataColor("#ffff40c0");
                tableShape.AddOrSet(item);


                item = tableShape.CreateItem();

                item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                item.LineSteppingXInStitches = 0;
                item.LineSteppingYInStitches = 0;
                item.SteppingFactor = 0;
                item.LineSizeXInStitches = -3;
                item.LineSizeYInStitches = 0;
                item.LineSizeXInCm = -1;
                item.LineSizeYInCm = 0;
                item.SteppingFactorHandKnitting = 0;
                item.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                item.GradingPointKey = Key16.Parse("2357");
                item.Key = Key16.Parse("35700");
                item.ItemColor = new DataColor("#ffc04000");
                tableShape.AddOrSet(item);


                item = tableShape.CreateItem();

                item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                item.LineLocationForMainLine = LineLocation.RightHalf;
                item.LineSteppingXInStitches = 0;
                item.LineSteppingYInStitches = 0;
                item.SteppingFactor = 0;
                item.LineSizeXInStitches = -3;
                item.LineSizeYInStitches = 0;
                item.LineSizeXInCm = -1;
                item.LineSizeYInCm = 0;
                item.SteppingFactorHandKnitting = 0;
                item.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                item.GradingPointKey = Key16.Parse("2358");
                item.Key = Key16.Parse("35800");
                item.ItemColor = new DataColor("#ff8c632b");
                tableShape.AddOrSet(item);
            }
        }
    }
}
