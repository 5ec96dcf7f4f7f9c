/*
 * Writes one fixed template into an IShapeCollection for two fabric pieces, keys 51 and 52, all
 * under a single shape size whose GUID literal recurs throughout. SetTemplateData works in two
 * regions: the template region fills the grading tables with dimensioning items and mirrored
 * grading points, and the shape region finds or creates the shape size and, for each piece, either
 * builds a new single shape or extends the existing one with four shape lines. The shape lines and
 * the dimensioning spans both refer to grading points by key (13xx for piece 51, 23xx for piece
 * 52), so keys have to stay consistent across all three kinds of table. Nothing is returned; every
 * effect is a change to shapeData and the objects it holds.
 */
using System;
using System.Linq;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.Templates
{
    /// <summary>
    /// Fixes the class's GUID, so Type.GUID returns this value instead of a generated one; anything
    /// that finds this setter by GUID depends on it staying the same.
    /// </summary>
    [System.Runtime.InteropServices.Guid("0bfae4e1-15ac-4574-a7fb-30f75dd68576")]
    public sealed class GksTemplateSetter32 : IGksTemplateSetter
    {
        /// <summary>
        /// Changes shapeData in place through its Grading tables, its ShapeSizes and each single
        /// shape's line table. The selected size is set first, then the grading tables are filled,
        /// then the shape geometry. Each table item is created from its own table, configured,
        /// given its Key and only then handed to AddOrSet. A null shapeData throws on the first
        /// member access.
        /// </summary>
        public void SetTemplateData(IShapeCollection shapeData)
        {
            // The same GUID is used below as ShapeSizeId on every size-specific dimensioning entry
            // and as the Id looked up or assigned in the shape region; changing it only here would
            // select a size that the rest of the template does not fill.
            shapeData.Grading.SelectedShapeSizeId = System.Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            #region template
            // All six dimensioning items come from this table. Each item's key joins the first two
            // digits of its measurement key with the fabric piece key: measurement 5000 with piece
            // 51 gives 5051, and 6100 with piece 52 gives 6152.
            var dimTable = shapeData.Grading.TableDimensioning;
            // First item: horizontal measurement 5000 on piece 51, spanning both mirrored point
            // pairs of that piece.
            var item = dimTable.CreateItem();
            item.IsHorizontal = true;
            item.FabricPieceKey = Key16.Parse("51");
            // Every dimensioning item and grading point in this method uses this same
            // ShapeTypeControlId.
            item.ShapeTypeControlId= Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            item.Key= Key16.Parse("5051");
            item.MeasurementKey = Key16.Parse("5000");

            // Size-specific data ties the item to the template's shape size; piece 51 sets no
            // correction values, unlike the matching piece 52 item.
            var sizeData = item.CreateSizeSpecificDimensioningData();
            sizeData.ShapeSizeId =new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            item.AddSizeSpecificDimensioningData(sizeData);
            // Each concrete entry names a start and an end grading point plus a Factor and an
            // Offset; this item holds two spans, 1321 to 1322 and 1323 to 1324, which are the two
            // mirrored pairs added to the grading point table further down.
            var e = item.CreateConcreteDimensioningData();
            e.StartGradingPointKey = Key16.Parse("1321");
            e.EndGradingPointKey = Key16.Parse("1322");
            e.Factor = 1;
            e.Offset = 0;
            item.AddConcreteDimensioningData(e);
            // Reassigning e starts a fresh entry; the entry already passed to
            // AddConcreteDimensioningData is not touched again after this point.
            e = item.CreateConcreteDimensioningData();
            e.StartGradingPointKey = Key16.Parse("1323");
            e.EndGradingPointKey = Key16.Parse("1324");
            e.Factor = 1;
            e.Offset = 0;
            item.AddConcreteDimensioningData(e);
            // The item is added only once its size data and both spans are attached, so the table
            // receives it complete.
            dimTable.AddOrSet(item);

            // Second item: the same measurement 5000 for piece 52, using that piece's 23xx points
            // in place of 13xx.
            item = dimTable.CreateItem();
            item.IsHorizontal = true;
            item.FabricPieceKey = Key16.Parse("52");
            item.ShapeTypeControlId= Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            item.Key= Key16.Parse("5052");
            item.MeasurementKey = Key16.Parse("5000");

            sizeData = item.CreateSizeSpecificDimensioningData();
            sizeData.ShapeSizeId =new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // Only the horizontal piece 52 items carry a correction; 1.5 cm paired with 9 stitches
            // works out to 6 stitches per cm. Neither value is derived from the other here, both
            // are set as plain numbers.
            sizeData.CorrectionInCm = 1.5;
            sizeData.CorrectionInStitches = 9;
            item.AddSizeSpecificDimensioningData(sizeData);
            e = item.CreateConcreteDimensioningData();
            e.StartGradingPointKey = Key16.Parse("2321");
            e.EndGradingPointKey = Key16.Parse("2322");
            e.Factor = 1;
            e.Offset = 0;
            item.AddConcreteDimensioningData(e);
            e = item.CreateConcreteDimensioningData();
            e.StartGradingPointKey = Key16.Parse("2323");
            e.EndGradingPointKey = Key16.Parse("2324");
            e.Factor = 1;
            e.Offset = 0;
            item.AddConcreteDimensioningData(e);
            dimTable.AddOrSet(item);

            // Measurement 6100 on piece 51 again has two horizontal spans, but over points 1301 to
            // 1304 rather than the 132x points this method adds to the grading point table.
            item = dimTable.CreateItem();
            item.IsHorizontal = true;
            item.FabricPieceKey = Key16.Parse("51");
            item.ShapeTypeControlId= Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            item.Key= Key16.Parse("6151");
            item.MeasurementKey = Key16.Parse("6100");

            sizeData = item.CreateSizeSpecificDimensioningData();
            sizeData.ShapeSizeId =new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            item.AddSizeSpecificDimensioningData(sizeData);
            e = item.CreateConcreteDimensioningData();
            e.StartGradingPointKey = Key16.Parse("1301");
            e.EndGradingPointKey = Key16.Parse("1302");
            e.Factor = 1;
            // Only the first span of each 6100 item is shifted, by -4; the second keeps Offset 0.
            e.Offset = -4;
            item.AddConcreteDimensioningData(e);
            e = item.CreateConcreteDimensioningData();
            e.StartGradingPointKey = Key16.Parse("1303");
            e.EndGradingPointKey = Key16.Parse("1304");
            e.Factor = 1;
            e.Offset = 0;
            item.AddConcreteDimensioningData(e);
            dimTable.AddOrSet(item);

            // Piece 52 counterpart of 6151: points 2301 to 2304, the same -4 on the first span,
            // and the same 1.5 cm / 9 stitch correction as item 5052.
            item = dimTable.CreateItem();
            item.IsHorizontal = true;
            item.FabricPieceKey = Key16.Parse("52");
            item.ShapeTypeControlId= Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            item.Key= Key16.Parse("6152");
            item.MeasurementKey = Key16.Parse("6100");

            sizeData = item.CreateSizeSpecificDimensioningData();
            sizeData.ShapeSizeId =new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeData.CorrectionInCm = 1.5;
            sizeData.CorrectionInStitches = 9;
            item.AddSizeSpecificDimensioningData(sizeData);
            e = item.CreateConcreteDimensioningData();
            e.StartGradingPointKey = Key16.Parse("2301");
            e.EndGradingPointKey = Key16.Parse("2302");
            e.Factor = 1;
            e.Offset = -4;
            item.AddConcreteDimensioningData(e);
            e = item.CreateConcreteDimensioningData();
            e.StartGradingPointKey = Key16.Parse("2303");
            e.EndGradingPointKey = Key16.Parse("2304");
            e.Factor = 1;
            e.Offset = 0;
            item.AddConcreteDimensioningData(e);
            dimTable.AddOrSet(item);

            // The 8900 items do not set IsHorizontal, so they keep whatever value CreateItem
            // gives, unlike the four items above, which set it to true.
            item = dimTable.CreateItem();
            item.FabricPieceKey = Key16.Parse("51");
            item.ShapeTypeControlId= Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            item.Key= Key16.Parse("8951");
            item.MeasurementKey = Key16.Parse("8900");

            sizeData = item.CreateSizeSpecificDimensioningData();
            sizeData.ShapeSizeId =new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            item.AddSizeSpecificDimensioningData(sizeData);
            // A single span running from 1324 to 1322, that is, across the two mirrored pairs,
            // with Offset 4, the opposite sign of the -4 used on the 6100 items.
            e = item.CreateConcreteDimensioningData();
            e.StartGradingPointKey = Key16.Parse("1324");
            e.EndGradingPointKey = Key16.Parse("1322");
            e.Factor = 1;
            e.Offset = 4;
            item.AddConcreteDimensioningData(e);
            dimTable.AddOrSet(item);

            // Piece 52 counterpart of 8951, spanning 2324 to 2322 with Offset 4; unlike the
            // horizontal piece 52 items it sets no correction.
            item = dimTable.CreateItem();
            item.FabricPieceKey = Key16.Parse("52");
            item.ShapeTypeControlId= Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            item.Key= Key16.Parse("8952");
            item.MeasurementKey = Key16.Parse("8900");

            sizeData = item.CreateSizeSpecificDimensioningData();
            sizeData.ShapeSizeId =new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            item.AddSizeSpecificDimensioningData(sizeData);
            e = item.CreateConcreteDimensioningData();
            e.StartGradingPointKey = Key16.Parse("2324");
            e.EndGradingPointKey = Key16.Parse("2322");
            e.Factor = 1;
            e.Offset = 4;
            item.AddConcreteDimensioningData(e);
            dimTable.AddOrSet(item);

            // Eight grading points follow, four per piece, each with one Mirror dependency on the
            // vertical axis. They form two-way pairs: 1321 and 1322 name each other, as do 1323
            // and 1324, and the same holds for 2321/2322 and 2323/2324. The shape lines later bind
            // one point of each pair to a line without a location and its partner to the matching
            // RightHalf line.
            var pointTable = shapeData.Grading.TableGradingPoint;
            var point = pointTable.CreateItem();
            point.FabricPieceKey = Key16.Parse("51");
            // The dependency is created from the point and configured before AddDependency; the
            // point's Key is set after that but still before AddOrSet, which is always the last
            // call on each point.
            var dp =point.CreateDependency(GradingPointDependendyKind.Mirror);
            dp.Orientation =  GradingPointDependencyOrientation.OnVerticalAxis;
            // Names the partner point; the partner's own entry names this point back, so a change
            // to one side of a pair has to be repeated in the other entry to keep the pair
            // symmetric.
            dp.KindMirrorGradingPointMirrored = Key16.Parse("1322");
            point.AddDependency(dp);
            point.ShapeTypeControlId= Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            point.Key= Key16.Parse("1321");
            pointTable.AddOrSet(point);

            // Other half of the first pair: 1322 names 1321.
            point = pointTable.CreateItem();
            point.FabricPieceKey = Key16.Parse("51");
            dp =point.CreateDependency(GradingPointDependendyKind.Mirror);
            dp.Orientation =  GradingPointDependencyOrientation.OnVerticalAxis;
            dp.KindMirrorGradingPointMirrored = Key16.Parse("1321");
            point.AddDependency(dp);
            point.ShapeTypeControlId= Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            point.Key= Key16.Parse("1322");
            pointTable.AddOrSet(point);

            // Second pair of piece 51: 1323 mirrors 1324.
            point = pointTable.CreateItem();
            point.FabricPieceKey = Key16.Parse("51");
            dp =point.CreateDependency(GradingPointDependendyKind.Mirror);
            dp.Orientation =  GradingPointDependencyOrientation.OnVerticalAxis;
            dp.KindMirrorGradingPointMirrored = Key16.Parse("1324");
            point.AddDependency(dp);
            point.ShapeTypeControlId= Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            point.Key= Key16.Parse("1323");
            pointTable.AddOrSet(point);

            // 1324 names 1323 back, closing the second pair.
            point = pointTable.CreateItem();
            point.FabricPieceKey = Key16.Parse("51");
            dp =point.CreateDependency(GradingPointDependendyKind.Mirror);
            dp.Orientation =  GradingPointDependencyOrientation.OnVerticalAxis;
            dp.KindMirrorGradingPointMirrored = Key16.Parse("1323");
            point.AddDependency(dp);
            point.ShapeTypeControlId= Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            point.Key= Key16.Parse("1324");
            pointTable.AddOrSet(point);

            // Piece 52 repeats the same pattern with 23xx keys: 2321 mirrors 2322.
            point = pointTable.CreateItem();
            point.FabricPieceKey = Key16.Parse("52");
            dp =point.CreateDependency(GradingPointDependendyKind.Mirror);
            dp.Orientation =  GradingPointDependencyOrientation.OnVerticalAxis;
            dp.KindMirrorGradingPointMirrored = Key16.Parse("2322");
            point.AddDependency(dp);
            point.ShapeTypeControlId= Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            point.Key= Key16.Parse("2321");
            pointTable.AddOrSet(point);

            // 2322 names 2321 back.
            point = pointTable.CreateItem();
            point.FabricPieceKey = Key16.Parse("52");
            dp =point.CreateDependency(GradingPointDependendyKind.Mirror);
            dp.Orientation =  GradingPointDependencyOrientation.OnVerticalAxis;
            dp.KindMirrorGradingPointMirrored = Key16.Parse("2321");
            point.AddDependency(dp);
            point.ShapeTypeControlId= Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            point.Key= Key16.Parse("2322");
            pointTable.AddOrSet(point);

            // Second pair of piece 52: 2323 mirrors 2324.
            point = pointTable.CreateItem();
            point.FabricPieceKey = Key16.Parse("52");
            dp =point.CreateDependency(GradingPointDependendyKind.Mirror);
            dp.Orientation =  GradingPointDependencyOrientation.OnVerticalAxis;
            dp.KindMirrorGradingPointMirrored = Key16.Parse("2324");
            point.AddDependency(dp);
            point.ShapeTypeControlId= Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            point.Key= Key16.Parse("2323");
            pointTable.AddOrSet(point);

            // 2324 names 2323 back, closing the last pair.
            point = pointTable.CreateItem();
            point.FabricPieceKey = Key16.Parse("52");
            dp =point.CreateDependency(GradingPointDependendyKind.Mirror);
            dp.Orientation =  GradingPointDependencyOrientation.OnVerticalAxis;
            dp.KindMirrorGradingPointMirrored = Key16.Parse("2323");
            point.AddDependency(dp);
            point.ShapeTypeControlId= Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            point.Key= Key16.Parse("2324");
            pointTable.AddOrSet(point);
            #endregion
            #region shape
            // Looks up the shape size by the GUID selected at the start; FirstOrDefault yields
            // null when no size carries that Id, which leads to creating one.
            var shapeSize = shapeData.ShapeSizes.FirstOrDefault(size=>size.Id == Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));
            if(shapeSize==null)
            {
                // A missing size is created with the name "M", marked as base and given the
                // template GUID, so it carries the same Id that the size-specific dimensioning
                // entries reference.
                shapeSize = shapeData.CreateShapeSize("M");
                shapeSize.IsBase = true;
                shapeSize.Id = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            }
            // Each piece takes one of two paths: if the size has no single shape whose
            // FabricPieceKey.Key equals 51, a complete shape is built; otherwise the existing
            // shape is extended with the same four lines.
            if(!shapeSize.SingleShapes.Any(siSh=>siSh.FabricPieceKey.Key == 51))
            {
                // New shape: the base element is created before BaseShapeElement is read, then the
                // dimension, input type and piece key are set before the line keys and line
                // definitions are added.
                var siSh = shapeData.CreateNewSingleShape(shapeSize);
                siSh.CreateBaseShapeElement();
                siSh.SetDimension(150, 187);
                siSh.ShapeInputType = ShapeInputType.Grading;
                siSh.FabricPieceKey = Key16.Parse("51");
                var sh = siSh.BaseShapeElement;
                // GeometryMirrorType is set to None on the element, while the grading points it
                // uses carry Mirror dependencies.
                sh.GeometryMirrorType = MirrorKind.None;
                // Line keys are added in the order 32300, 32100, 32400, 32200; each one matches
                // the Key of a line defined in TableShapeLine below.
                sh.AddShapeLineKey(new Key16(32300));
                sh.AddShapeLineKey(new Key16(32100));
                sh.AddShapeLineKey(new Key16(32400));
                sh.AddShapeLineKey(new Key16(32200));
                var tableShape = siSh.TableShapeLine;
                // 32300 is a widening line bound to point 1323 with no LineLocationForMainLine
                // set. Its steps are 1 stitch across per 30 rows with SteppingFactor 3: 3 × 1 = 3
                // equals LineSizeXInStitches, and 3 × 30 = 90 rows against a LineSizeYInStitches
                // of 92.
                var line = tableShape.CreateItem();
                line.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                line.LineSteppingXInStitches =1;
                line.LineSteppingYInStitches =30;
                line.SteppingFactor = 3;
                line.LineSizeXInStitches = 3;
                line.LineSizeYInStitches =92;
                // Centimetre sizes are set directly beside the stitch sizes and are not converted:
                // 3 stitches over 1 cm and 92 rows over 30.5 cm.
                line.LineSizeXInCm = 1;
                line.LineSizeYInCm = 30.5;
                line.SteppingFactorHandKnitting = 0;
                line.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
                line.IsDynamicLineFunction = true;
                line.GradingPointKey = Key16.Parse("1323");
                // Only the widening lines set MinStepHeightAtEnd, here to 6.
                line.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                line.Key = Key16.Parse("32300");
                // Each line key has its own colour, and the same key gets the same colour on both
                // pieces and in both branches.
                line.ItemColor = new DataColor("#ff4040e0");
                tableShape.AddOrSet(line);
                // 32100 is bound to point 1321 with 0 stitches across over 11 rows (3.5 cm);
                // SteppingFactor and ShapeLineFunctionType are not set, so both keep the values
                // CreateItem gives.
                line = tableShape.CreateItem();
                line.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                line.LineSteppingXInStitches =0;
                line.LineSteppingYInStitches =11;
                line.LineSizeXInStitches = 0;
                line.LineSizeYInStitches =11;
                line.LineSizeXInCm = 0;
                line.LineSizeYInCm = 3.5;
                line.SteppingFactorHandKnitting = 0;
                line.IsDynamicLineFunction = true;
                line.GradingPointKey = Key16.Parse("1321");
                line.Key = Key16.Parse("32100");
                line.ItemColor = new DataColor("#ff40a080");
                tableShape.AddOrSet(line);
                // 32400 repeats the numbers of 32300 but is placed in the right half and bound to
                // 1324, the mirror partner of 1323.
                line = tableShape.CreateItem();
                line.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                line.LineLocationForMainLine = LineLocation.RightHalf;
                line.LineSteppingXInStitches =1;
                line.LineSteppingYInStitches =30;
                line.SteppingFactor = 3;
                line.LineSizeXInStitches = 3;
                line.LineSizeYInStitches =92;
                line.LineSizeXInCm = 1;
                line.LineSizeYInCm = 30.5;
                line.SteppingFactorHandKnitting = 0;
                line.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
                line.IsDynamicLineFunction = true;
                line.GradingPointKey = Key16.Parse("1324");
                line.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                line.Key = Key16.Parse("32400");
                line.ItemColor = new DataColor("#ff408080");
                tableShape.AddOrSet(line);
                // 32200 repeats 32100 in the right half, bound to 1322, the mirror partner of
                // 1321.
                line = tableShape.CreateItem();
                line.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                line.LineLocationForMainLine = LineLocation.RightHalf;
                line.LineSteppingXInStitches =0;
                line.LineSteppingYInStitches =11;
                line.LineSizeXInStitches = 0;
                line.LineSizeYInStitches =11;
                line.LineSizeXInCm = 0;
                line.LineSizeYInCm = 3.5;
                line.SteppingFactorHandKnitting = 0;
                line.IsDynamicLineFunction = true;
                line.GradingPointKey = Key16.Parse("1322");
                line.Key = Key16.Parse("32200");
                line.ItemColor = new DataColor("#ffd09800");
                tableShape.AddOrSet(line);
            }
            else
            {
                // FirstOrDefault uses the same predicate the Any check just matched, so siSh is
                // the shape that check found. Its dimension, input type, piece key and mirror
                // setting are left as they are.
                var siSh = shapeSize.SingleShapes.FirstOrDefault(siSh=>siSh.FabricPieceKey.Key == 51);
                var sh = siSh.BaseShapeElement;
                // Picks the first existing line key whose numeric value divides evenly by 200; for
                // example 32400 qualifies (162 × 200), while 32300 leaves a remainder of 100. The
                // two lines without a location, 32300 then 32100, are inserted relative to that
                // key, while the right-half lines are appended at the end.
                var k = sh.ShapeLineKeys.FirstOrDefault(k=>k.Key%200==0);
                sh.InsertShapeLineKey(new Key16(32300),k);
                sh.InsertShapeLineKey(new Key16(32100),k);
                sh.AddShapeLineKey(new Key16(32400));
                sh.AddShapeLineKey(new Key16(32200));
                var tableShape = siSh.TableShapeLine;
                // The line definitions match the new-shape branch value for value; a change in one
                // branch needs the same change here so both paths produce the same lines.
                var line = tableShape.CreateItem();
                line.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                line.LineSteppingXInStitches =1;
                line.LineSteppingYInStitches =30;
                line.SteppingFactor = 3;
                line.LineSizeXInStitches = 3;
                line.LineSizeYInStitches =92;
                line.LineSizeXInCm = 1;
                line.LineSizeYInCm = 30.5;
                line.SteppingFactorHandKnitting = 0;
                line.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
                line.IsDynamicLineFunction = true;
                line.GradingPointKey = Key16.Parse("1323");
                line.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                line.Key = Key16.Parse("32300");
                line.ItemColor = new DataColor("#ff4040e0");
                // Same key, colour and grading point 1323 as the new-shape branch.
                tableShape.AddOrSet(line);
                line = tableShape.CreateItem();
                line.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                line.LineSteppingXInStitches =0;
                line.LineSteppingYInStitches =11;
                line.LineSizeXInStitches = 0;
                line.LineSizeYInStitches =11;
                line.LineSizeXInCm = 0;
                line.LineSizeYInCm = 3.5;
                line.SteppingFactorHandKnitting = 0;
                line.IsDynamicLineFunction = true;
                line.GradingPointKey = Key16.Parse("1321");
                line.Key = Key16.Parse("32100");
                line.ItemColor = new DataColor("#ff40a080");
                tableShape.AddOrSet(line);
                line = tableShape.CreateItem();
                line.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                line.LineLocationForMainLine = LineLocation.RightHalf;
                line.LineSteppingXInStitches =1;
                line.LineSteppingYInStitches =30;
                line.SteppingFactor = 3;
                line.LineSizeXInStitches = 3;
                line.LineSizeYInStitches =92;
                line.LineSizeXInCm = 1;
                line.LineSizeYInCm = 30.5;
                line.SteppingFactorHandKnitting = 0;
                line.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
                line.IsDynamicLineFunction = true;
                line.GradingPointKey = Key16.Parse("1324");
                line.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                line.Key = Key16.Parse("32400");
                line.ItemColor = new DataColor("#ff408080");
                tableShape.AddOrSet(line);
                // Last of the four: 32200 in the right half, bound to 1322.
                line = tableShape.CreateItem();
                line.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                line.LineLocationForMainLine = LineLocation.RightHalf;
                line.LineSteppingXInStitches =0;
                line.LineSteppingYInStitches =11;
                line.LineSizeXInStitches = 0;
                line.LineSizeYInStitches =11;
                line.LineSizeXInCm = 0;
                line.LineSizeYInCm = 3.5;
                line.SteppingFactorHandKnitting = 0;
                line.IsDynamicLineFunction = true;
                line.GradingPointKey = Key16.Parse("1322");
                line.Key = Key16.Parse("32200");
                line.ItemColor = new DataColor("#ffd09800");
                tableShape.AddOrSet(line);
            }

            // Piece 52 follows the same two paths as piece 51, checked by FabricPieceKey.Key equal
            // to 52; only the piece key and the 23xx grading points differ.
            if(!shapeSize.SingleShapes.Any(siSh=>siSh.FabricPieceKey.Key == 52))
            {
                var siSh = shapeData.CreateNewSingleShape(shapeSize);
                siSh.CreateBaseShapeElement();
                siSh.SetDimension(150, 187);
                siSh.ShapeInputType = ShapeInputType.Grading;
                siSh.FabricPieceKey = Key16.Parse("52");
                var sh = siSh.BaseShapeElement;
                sh.GeometryMirrorType = MirrorKind.None;
                // Same key order as piece 51: 32300, 32100, 32400, 32200.
                sh.AddShapeLineKey(new Key16(32300));
                sh.AddShapeLineKey(new Key16(32100));
                sh.AddShapeLineKey(new Key16(32400));
                sh.AddShapeLineKey(new Key16(32200));
                var tableShape = siSh.TableShapeLine;
                // Same numbers as the piece 51 lines, but the four lines bind to 2323, 2321, 2324
                // and 2322.
                var line = tableShape.CreateItem();
                line.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                line.LineSteppingXInStitches =1;
                line.LineSteppingYInStitches =30;
                line.SteppingFactor = 3;
                line.LineSizeXInStitches = 3;
                line.LineSizeYInStitches =92;
                line.LineSizeXInCm = 1;
                line.LineSizeYInCm = 30.5;
                line.SteppingFactorHandKnitting = 0;
                line.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
                line.IsDynamicLineFunction = true;
                line.GradingPointKey = Key16.Parse("2323");
                line.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                line.Key = Key16.Parse("32300");
                line.ItemColor = new DataColor("#ff4040e0");
                tableShape.AddOrSet(line);
                line = tableShape.CreateItem();
                line.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                line.LineSteppingXInStitches =0;
                line.LineSteppingYInStitches =11;
                line.LineSizeXInStitches = 0;
                line.LineSizeYInStitches =11;
                line.LineSizeXInCm = 0;
                line.LineSizeYInCm = 3.5;
                line.SteppingFactorHandKnitting = 0;
                line.IsDynamicLineFunction = true;
                // 32100 on this piece uses 2321, whose mirror partner 2322 goes to 32200.
                line.GradingPointKey = Key16.Parse("2321");
                line.Key = Key16.Parse("32100");
                line.ItemColor = new DataColor("#ff40a080");
                tableShape.AddOrSet(line);
                line = tableShape.CreateItem();
                line.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                line.LineLocationForMainLine = LineLocation.RightHalf;
                line.LineSteppingXInStitches =1;
                line.LineSteppingYInStitches =30;
                line.SteppingFactor = 3;
                line.LineSizeXInStitches = 3;
                line.LineSizeYInStitches =92;
                line.LineSizeXInCm = 1;
                line.LineSizeYInCm = 30.5;
                line.SteppingFactorHandKnitting = 0;
                line.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
                line.IsDynamicLineFunction = true;
                line.GradingPointKey = Key16.Parse("2324");
                line.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                line.Key = Key16.Parse("32400");
                line.ItemColor = new DataColor("#ff408080");
                tableShape.AddOrSet(line);
                line = tableShape.CreateItem();
                line.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                line.LineLocationForMainLine = LineLocation.RightHalf;
                line.LineSteppingXInStitches =0;
                line.LineSteppingYInStitches =11;
                line.LineSizeXInStitches = 0;
                line.LineSizeYInStitches =11;
                line.LineSizeXInCm = 0;
                line.LineSizeYInCm = 3.5;
                line.SteppingFactorHandKnitting = 0;
                line.IsDynamicLineFunction = true;
                line.GradingPointKey = Key16.Parse("2322");
                line.Key = Key16.Parse("32200");
                line.ItemColor = new DataColor("#ffd09800");
                tableShape.AddOrSet(line);
            }
            else
            {
                // As for piece 51, this returns the shape the Any check matched, and its existing
                // settings are left unchanged.
                var siSh = shapeSize.SingleShapes.FirstOrDefault(siSh=>siSh.FabricPieceKey.Key == 52);
                var sh = siSh.BaseShapeElement;
                // Same rule as piece 51: the first key divisible by 200 marks where 32300 and
                // 32100 are inserted, and 32400 and 32200 are appended.
                var k = sh.ShapeLineKeys.FirstOrDefault(k=>k.Key%200==0);
                sh.InsertShapeLineKey(new Key16(32300),k);
                sh.InsertShapeLineKey(new Key16(32100),k);
                sh.AddShapeLineKey(new Key16(32400));
                sh.AddShapeLineKey(new Key16(32200));
                var tableShape = siSh.TableShapeLine;
                // Identical to the piece 52 lines of the new-shape branch, bound to the same 23xx
                // points.
                var line = tableShape.CreateItem();
                line.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                line.LineSteppingXInStitches =1;
                line.LineSteppingYInStitches =30;
                line.SteppingFactor = 3;
                line.LineSizeXInStitches = 3;
                line.LineSizeYInStitches =92;
                line.LineSizeXInCm = 1;
                line.LineSizeYInCm = 30.5;
                line.SteppingFactorHandKnitting = 0;
                line.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
                line.IsDynamicLineFunction = true;
                line.GradingPointKey = Key16.Parse("2323");
                line.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                line.Key = Key16.Parse("32300");
                line.ItemColor = new DataColor("#ff4040e0");
                tableShape.AddOrSet(line);
                line = tableShape.CreateItem();
                line.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                line.LineSteppingXInStitches =0;
                line.LineSteppingYInStitches =11;
                line.LineSizeXInStitches = 0;
                line.LineSizeYInStitches =11;
                line.LineSizeXInCm = 0;
                line.LineSizeYInCm = 3.5;
                line.SteppingFactorHandKnitting = 0;
                line.IsDynamicLineFunction = true;
                line.GradingPointKey = Key16.Parse("2321");
                line.Key = Key16.Parse("32100");
                line.ItemColor = new DataColor("#ff40a080");
                tableShape.AddOrSet(line);
                line = tableShape.CreateItem();
                line.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                line.LineLocationForMainLine = LineLocation.RightHalf;
                line.LineSteppingXInStitches =1;
                line.LineSteppingYInStitches =30;
                line.SteppingFactor = 3;
                line.LineSizeXInStitches = 3;
                line.LineSizeYInStitches =92;
                line.LineSizeXInCm = 1;
                line.LineSizeYInCm = 30.5;
                line.SteppingFactorHandKnitting = 0;
                line.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
                line.IsDynamicLineFunction = true;
                line.GradingPointKey = Key16.Parse("2324");
                line.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                line.Key = Key16.Parse("32400");
                line.ItemColor = new DataColor("#ff408080");
                tableShape.AddOrSet(line);
                // Final line of the template; after this AddOrSet the method calls nothing further
                // on shapeData.
                line = tableShape.CreateItem();
                line.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                line.LineLocationForMainLine = LineLocation.RightHalf;
                line.LineSteppingXInStitches =0;
                line.LineSteppingYInStitches =11;
                line.LineSizeXInStitches = 0;
                line.LineSizeYInStitches =11;
                line.LineSizeXInCm = 0;
                line.LineSizeYInCm = 3.5;
                line.SteppingFactorHandKnitting = 0;
                line.IsDynamicLineFunction = true;
                line.GradingPointKey = Key16.Parse("2322");
                line.Key = Key16.Parse("32200");
                line.ItemColor = new DataColor("#ffd09800");
                tableShape.AddOrSet(line);
            }
            #endregion
        }
    }
}
