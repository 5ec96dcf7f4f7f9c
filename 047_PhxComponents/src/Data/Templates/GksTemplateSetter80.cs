/*
 * Fills a shape collection with a fixed template for two fabric pieces, keyed 51 and 52, in one
 * base shape size. SetTemplateData first selects that size by id. It then adds dimensioning
 * entries that tie measurement keys to segments between grading points, and grading points that
 * mirror each other in pairs across the vertical axis. Last, it adds the four shape lines that
 * each piece's base shape element lists. The size and each piece are created only when absent; an
 * existing piece instead gets the four line keys placed around one of its existing keys. The three
 * tables refer to one another only through these literal keys, so a key changed in one place must
 * be changed everywhere it appears.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using System.Linq;

namespace Phx.Components.Data.Templates
{
    /// <summary>
    /// Splitting in V form
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("0bfae4e1-15ac-4574-a7fb-30f75dd68576")]
    public sealed class GksTemplateSetter80: IGksTemplateSetter
    {
        /// <summary>
        /// Called to set the template parameters
        /// </summary>
        /// <param name="shapeData"></param>
        public void SetTemplateData(Phx.Components.Data.PatternData.Shape.IShapeCollection shapeData)
        {
            // Setzen der Schnittgröße. Diese muss vorhanden sein.
            shapeData.Grading.SelectedShapeSizeId = System.Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // The dimensioning table is reached through the collection's grading data. Each entry
            // below is made by this table's CreateItem and is passed to AddOrSet only after its
            // fields and child records are filled.
            ITableRefDimensioning tableRefDimensioning = shapeData.Grading.TableDimensioning;
            // Entry 5051 belongs to piece 51 and measurement key 5000. Its value is built from two
            // segments, one for each mirrored grading-point pair: 1321 to 1322 and 1323 to 1324.
            ITableItemRefDimensioning width51_5051 = tableRefDimensioning.CreateItem();
            width51_5051.IsHorizontal = true;
            width51_5051.FabricPieceKey = Key16.Parse("51");
            width51_5051.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            width51_5051.Key = Key16.Parse("5051");
            width51_5051.MeasurementKey = Key16.Parse("5000");
            {
                // The size-specific record uses the same size id as SelectedShapeSizeId above,
                // which ties this entry to that size. No correction is set for piece 51, unlike
                // its piece 52 twin below.
                ISizeSpecificDimensioningData sizeData5051_m = width51_5051.CreateSizeSpecificDimensioningData();
                sizeData5051_m.ShapeSizeId = System.Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                width51_5051.AddSizeSpecificDimensioningData(sizeData5051_m);
            }
            {
                // Factor 1 and Offset 0 take the segment as it is. The next block declares the
                // same variable name again, which C# allows only because each brace block has its
                // own scope.
                IConcreteDimensioningData segment5051 = width51_5051.CreateConcreteDimensioningData();
                segment5051.StartGradingPointKey = Key16.Parse("1321");
                segment5051.EndGradingPointKey = Key16.Parse("1322");
                segment5051.Factor = 1;
                segment5051.Offset = 0;
                width51_5051.AddConcreteDimensioningData(segment5051);
            }
            {
                // The second segment spans the other mirror pair, 1323 to 1324, so entry 5051
                // covers both point pairs that the grading-point table mirrors later.
                IConcreteDimensioningData segment5051 = width51_5051.CreateConcreteDimensioningData();
                segment5051.StartGradingPointKey = Key16.Parse("1323");
                segment5051.EndGradingPointKey = Key16.Parse("1324");
                segment5051.Factor = 1;
                segment5051.Offset = 0;
                width51_5051.AddConcreteDimensioningData(segment5051);
            }
            // The entry is added only after both segments and the size record are attached, so the
            // table receives it complete.
            tableRefDimensioning.AddOrSet(width51_5051);
         
            // Entry 5052 is the piece 52 counterpart of 5051. It uses the same measurement key
            // 5000 and control id, but its grading points lie in the 2300 range instead of the
            // 1300 range.
            ITableItemRefDimensioning width52_5052 = tableRefDimensioning.CreateItem();
            width52_5052.IsHorizontal = true;
            width52_5052.FabricPieceKey = Key16.Parse("52");
            width52_5052.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            width52_5052.Key = Key16.Parse("5052");
            width52_5052.MeasurementKey = Key16.Parse("5000");

            {
                ISizeSpecificDimensioningData sizeData5052_m = width52_5052.CreateSizeSpecificDimensioningData();
                sizeData5052_m.ShapeSizeId = System.Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                // Piece 52 gets a correction of 1.5 cm, also given as 9 stitches. Both values are
                // set together here and again in entry 6152, and never for piece 51.
                sizeData5052_m.CorrectionInCm = 1.5;
                sizeData5052_m.CorrectionInStitches = 9;
                width52_5052.AddSizeSpecificDimensioningData(sizeData5052_m);
            }
            {
                // These segments mirror those of 5051, with each point key raised by 1000: 1321
                // becomes 2321, 1322 becomes 2322, and so on.
                IConcreteDimensioningData segment5052 = width52_5052.CreateConcreteDimensioningData();
                segment5052.StartGradingPointKey = Key16.Parse("2321");
                segment5052.EndGradingPointKey = Key16.Parse("2322");
                segment5052.Factor = 1;
                segment5052.Offset = 0;
                width52_5052.AddConcreteDimensioningData(segment5052);
            }
            {
                IConcreteDimensioningData segment5052 = width52_5052.CreateConcreteDimensioningData();
                segment5052.StartGradingPointKey = Key16.Parse("2323");
                segment5052.EndGradingPointKey = Key16.Parse("2324");
                segment5052.Factor = 1;
                segment5052.Offset = 0;
                width52_5052.AddConcreteDimensioningData(segment5052);
            }
            // After this call the table holds both width entries for measurement key 5000, one for
            // each fabric piece.
            tableRefDimensioning.AddOrSet(width52_5052);

            // Entry 6151 ties measurement key 6100 to piece 51 through points 1301 to 1304. These
            // points are not among the grading points this method adds.
            ITableItemRefDimensioning height1_6151 = tableRefDimensioning.CreateItem();
            height1_6151.IsHorizontal = true;
            height1_6151.FabricPieceKey = Key16.Parse("51");
            height1_6151.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            height1_6151.Key = Key16.Parse("6151");
            height1_6151.MeasurementKey = Key16.Parse("6100");
            {
                ISizeSpecificDimensioningData sizeData6151_m = height1_6151.CreateSizeSpecificDimensioningData();
                sizeData6151_m.ShapeSizeId = System.Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                height1_6151.AddSizeSpecificDimensioningData(sizeData6151_m);
            }
            {
                IConcreteDimensioningData segment6151 = height1_6151.CreateConcreteDimensioningData();
                segment6151.StartGradingPointKey = Key16.Parse("1301");
                segment6151.EndGradingPointKey = Key16.Parse("1302");
                segment6151.Factor = 1;
                // Offset -4 applies only to the first segment. The second segment keeps offset 0,
                // and entry 6152 uses the same split.
                segment6151.Offset = -4;
                height1_6151.AddConcreteDimensioningData(segment6151);
            }
            {
                IConcreteDimensioningData segment6151 = height1_6151.CreateConcreteDimensioningData();
                segment6151.StartGradingPointKey = Key16.Parse("1303");
                segment6151.EndGradingPointKey = Key16.Parse("1304");
                segment6151.Factor = 1;
                segment6151.Offset = 0;
                height1_6151.AddConcreteDimensioningData(segment6151);
            }
            tableRefDimensioning.AddOrSet(height1_6151);

            // Entry 6152 is the piece 52 counterpart of 6151. It uses points 2301 to 2304 and the
            // same 1.5 cm / 9 stitch correction as 5052.
            ITableItemRefDimensioning height1_6152 = tableRefDimensioning.CreateItem();
            height1_6152.IsHorizontal = true;
            height1_6152.FabricPieceKey = Key16.Parse("52");
            height1_6152.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            height1_6152.Key = Key16.Parse("6152");
            height1_6152.MeasurementKey = Key16.Parse("6100");
            {
                ISizeSpecificDimensioningData sizeData6152_m = height1_6152.CreateSizeSpecificDimensioningData();
                sizeData6152_m.ShapeSizeId = System.Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                sizeData6152_m.CorrectionInCm = 1.5;
                sizeData6152_m.CorrectionInStitches = 9;
                height1_6152.AddSizeSpecificDimensioningData(sizeData6152_m);
            }
            {
                IConcreteDimensioningData segment6152 = height1_6152.CreateConcreteDimensioningData();
                segment6152.StartGradingPointKey = Key16.Parse("2301");
                segment6152.EndGradingPointKey = Key16.Parse("2302");
                segment6152.Factor = 1;
                // The offset matches the one in entry 6151, so both pieces are measured the same
                // way apart from the size correction.
                segment6152.Offset = -4;
                height1_6152.AddConcreteDimensioningData(segment6152);
            }
            {
                IConcreteDimensioningData segment6152 = height1_6152.CreateConcreteDimensioningData();
                segment6152.StartGradingPointKey = Key16.Parse("2303");
                segment6152.EndGradingPointKey = Key16.Parse("2304");
                segment6152.Factor = 1;
                segment6152.Offset = 0;
                height1_6152.AddConcreteDimensioningData(segment6152);
            }
            tableRefDimensioning.AddOrSet(height1_6152);

            // 8951 Breite vorher gemessen, nachher berechnet
            {
                // Entries 8951 and 8952 sit in their own brace blocks and each have a single
                // segment. They share measurement key 8900, and their segment offset is +4, the
                // opposite sign of the -4 used in 6151 and 6152.
                ITableItemRefDimensioning width51_8951 = tableRefDimensioning.CreateItem();
                width51_8951.FabricPieceKey = Key16.Parse("51");
                width51_8951.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
                width51_8951.Key = Key16.Parse("8951");
                width51_8951.MeasurementKey = Key16.Parse("8900");
                {
                    ISizeSpecificDimensioningData sizeData8951_m = width51_8951.CreateSizeSpecificDimensioningData();
                    sizeData8951_m.ShapeSizeId = System.Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    width51_8951.AddSizeSpecificDimensioningData(sizeData8951_m);
                }
                {
                    IConcreteDimensioningData segment8951 = width51_8951.CreateConcreteDimensioningData();
                    // The segment crosses the two mirror pairs: it starts at 1324 from the
                    // 1323/1324 pair and ends at 1322 from the 1321/1322 pair, running from the
                    // higher key back to the lower.
                    segment8951.StartGradingPointKey = Key16.Parse("1324");
                    segment8951.EndGradingPointKey = Key16.Parse("1322");
                    segment8951.Factor = 1;
                    segment8951.Offset = 4;
                    width51_8951.AddConcreteDimensioningData(segment8951);
                }
                // This entry gets no size correction, so only the 5052 and 6152 records carry one.
                tableRefDimensioning.AddOrSet(width51_8951);
            }

            {
                // This is the same single-segment layout for piece 52, running from point 2324
                // back to 2322 with offset 4. Like 8951, it sets no correction.
                ITableItemRefDimensioning width52_8952 = tableRefDimensioning.CreateItem();
                width52_8952.FabricPieceKey = Key16.Parse("52");
                width52_8952.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
                width52_8952.Key = Key16.Parse("8952");
                width52_8952.MeasurementKey = Key16.Parse("8900");

                {
                    ISizeSpecificDimensioningData sizeData8952_m = width52_8952.CreateSizeSpecificDimensioningData();
                    sizeData8952_m.ShapeSizeId = System.Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    width52_8952.AddSizeSpecificDimensioningData(sizeData8952_m);
                }
                {
                    IConcreteDimensioningData segment8952 = width52_8952.CreateConcreteDimensioningData();
                    segment8952.StartGradingPointKey = Key16.Parse("2324");
                    segment8952.EndGradingPointKey = Key16.Parse("2322");
                    segment8952.Factor = 1;
                    segment8952.Offset = 4;
                    width52_8952.AddConcreteDimensioningData(segment8952);
                }
                tableRefDimensioning.AddOrSet(width52_8952);
            }

            // The grading points are added after the dimensioning entries that name them. The
            // eight items form four pairs, and each point names its partner as the point it
            // mirrors on the vertical axis.
            ITableRefGradingPoint tableRefGradingPoint = shapeData.Grading.TableGradingPoint;
            // One variable serves all eight items, so each block must call CreateItem first.
            // Setting fields before that call would write to the item just added rather than to a
            // new one.
            ITableItemRefGradingPoint tableItemRefGradingPoint;

            // Point 1321 of piece 51 mirrors 1322, and the next block makes 1322 mirror 1321, so
            // each link is set from both sides.
            tableItemRefGradingPoint = tableRefGradingPoint.CreateItem();
            tableItemRefGradingPoint.FabricPieceKey = Key16.Parse("51");
            // The item itself creates the dependency. The dependency is given its orientation and
            // partner key, then attached with AddDependency.
            IGradingPointDependencyRef gpDependency = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            gpDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gpDependency.KindMirrorGradingPointMirrored = Key16.Parse("1322");
            tableItemRefGradingPoint.AddDependency(gpDependency);
            tableItemRefGradingPoint.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            // The Key is assigned only after the dependency is attached and just before the item
            // is passed to AddOrSet.
            tableItemRefGradingPoint.Key = Key16.Parse("1321");
            tableRefGradingPoint.AddOrSet(tableItemRefGradingPoint);

            // Reusing gpDependency here is safe because CreateDependency returns a new object, and
            // the previous one is already attached to its own item.
            tableItemRefGradingPoint = tableRefGradingPoint.CreateItem();
            tableItemRefGradingPoint.FabricPieceKey = Key16.Parse("51");
            gpDependency = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            gpDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gpDependency.KindMirrorGradingPointMirrored = Key16.Parse("1321");
            tableItemRefGradingPoint.AddDependency(gpDependency);
            tableItemRefGradingPoint.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            tableItemRefGradingPoint.Key = Key16.Parse("1322");
            tableRefGradingPoint.AddOrSet(tableItemRefGradingPoint);

            // The second pair of piece 51: 1323 mirrors 1324, and the next block links them back
            // the other way.
            tableItemRefGradingPoint = tableRefGradingPoint.CreateItem();
            tableItemRefGradingPoint.FabricPieceKey = Key16.Parse("51");
            gpDependency = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            gpDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gpDependency.KindMirrorGradingPointMirrored = Key16.Parse("1324");
            tableItemRefGradingPoint.AddDependency(gpDependency);
            tableItemRefGradingPoint.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            tableItemRefGradingPoint.Key = Key16.Parse("1323");
            tableRefGradingPoint.AddOrSet(tableItemRefGradingPoint);

            tableItemRefGradingPoint = tableRefGradingPoint.CreateItem();
            tableItemRefGradingPoint.FabricPieceKey = Key16.Parse("51");
            gpDependency = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            gpDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gpDependency.KindMirrorGradingPointMirrored = Key16.Parse("1323");
            tableItemRefGradingPoint.AddDependency(gpDependency);
            tableItemRefGradingPoint.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            tableItemRefGradingPoint.Key = Key16.Parse("1324");
            tableRefGradingPoint.AddOrSet(tableItemRefGradingPoint);

            // Piece 52 repeats the four-point layout with keys raised by 1000 (2321 to 2324),
            // matching the points used in entries 5052 and 8952.
            tableItemRefGradingPoint = tableRefGradingPoint.CreateItem();
            tableItemRefGradingPoint.FabricPieceKey = Key16.Parse("52");
            gpDependency = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            gpDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gpDependency.KindMirrorGradingPointMirrored = Key16.Parse("2322");
            tableItemRefGradingPoint.AddDependency(gpDependency);
            tableItemRefGradingPoint.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            tableItemRefGradingPoint.Key = Key16.Parse("2321");
            tableRefGradingPoint.AddOrSet(tableItemRefGradingPoint);

            tableItemRefGradingPoint = tableRefGradingPoint.CreateItem();
            tableItemRefGradingPoint.FabricPieceKey = Key16.Parse("52");
            gpDependency = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            gpDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gpDependency.KindMirrorGradingPointMirrored = Key16.Parse("2321");
            tableItemRefGradingPoint.AddDependency(gpDependency);
            tableItemRefGradingPoint.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            tableItemRefGradingPoint.Key = Key16.Parse("2322");
            tableRefGradingPoint.AddOrSet(tableItemRefGradingPoint);

            // The second piece 52 pair, 2323 and 2324. Its partner keys are the 1323/1324 pair
            // plus 1000.
            tableItemRefGradingPoint = tableRefGradingPoint.CreateItem();
            tableItemRefGradingPoint.FabricPieceKey = Key16.Parse("52");
            gpDependency = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            gpDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gpDependency.KindMirrorGradingPointMirrored = Key16.Parse("2324");
            tableItemRefGradingPoint.AddDependency(gpDependency);
            tableItemRefGradingPoint.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            tableItemRefGradingPoint.Key = Key16.Parse("2323");
            tableRefGradingPoint.AddOrSet(tableItemRefGradingPoint);

            tableItemRefGradingPoint = tableRefGradingPoint.CreateItem();
            tableItemRefGradingPoint.FabricPieceKey = Key16.Parse("52");
            gpDependency = tableItemRefGradingPoint.CreateDependency(GradingPointDependendyKind.Mirror);
            gpDependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gpDependency.KindMirrorGradingPointMirrored = Key16.Parse("2323");
            tableItemRefGradingPoint.AddDependency(gpDependency);
            tableItemRefGradingPoint.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            tableItemRefGradingPoint.Key = Key16.Parse("2324");
            tableRefGradingPoint.AddOrSet(tableItemRefGradingPoint);

            // Form
            IShapeSizeData sizeM = shapeData.ShapeSizes.FirstOrDefault(size => size.Id == System.Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));
            // If no size with this id exists, one is created as the base size named M. It gets the
            // same id that SelectedShapeSizeId and every size-specific record use.
            if (sizeM == null)
            {
                sizeM = shapeData.CreateShapeSize("M");
                sizeM.IsBase = true;
                // The id is assigned after CreateShapeSize, so later lookups by this id, like the
                // one just above, find the new size.
                sizeM.Id = System.Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            }

            // One variable is shared by the four shape-line blocks in every branch, and each block
            // starts with CreateItem so its fields go onto a fresh item.
            ITableItemRefShapeLine shapeLineRefItem;
            // Piece 51 is built from scratch only if size M has no single shape with fabric piece
            // key 51. Otherwise the else branch extends the shape that already exists.
            if (!sizeM.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 51))
            {
                // CreateBaseShapeElement has to run before BaseShapeElement is read below, so the
                // element exists to receive its mirror type and line keys.
                ISingleShapeData sizeM_51 = shapeData.CreateNewSingleShape(sizeM);
                sizeM_51.CreateBaseShapeElement();
                sizeM_51.SetDimension(150, 187);
                sizeM_51.ShapeInputType = ShapeInputType.Grading;
                sizeM_51.FabricPieceKey = Key16.Parse("51");

                IShapeElementData shapeElement = sizeM_51.BaseShapeElement;
                shapeElement.GeometryMirrorType = MirrorKind.NoMirror;
                // The keys are added in the order 32300, 32100, 32400, 32200. The first two name
                // lines with no location set, and the last two name lines set to RightHalf.
                shapeElement.AddShapeLineKey(new Key16(32300));
                shapeElement.AddShapeLineKey(new Key16(32100));
                shapeElement.AddShapeLineKey(new Key16(32400));
                shapeElement.AddShapeLineKey(new Key16(32200));
            
                ITableRefShapeLine tableShapeLine = sizeM_51.TableShapeLine;

                shapeLineRefItem = tableShapeLine.CreateItem();
                shapeLineRefItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeLineRefItem.LineSteppingXInStitches = 1;
                shapeLineRefItem.LineSteppingYInStitches = 30;
                shapeLineRefItem.SteppingFactor = 3;
                shapeLineRefItem.LineSizeXInStitches = 3;
                shapeLineRefItem.LineSizeYInStitches = 92;
                shapeLineRefItem.LineSizeXInCm = 1;
                shapeLineRefItem.LineSizeYInCm = 30.5;
                shapeLineRefItem.SteppingFactorHandKnitting = 0;
                shapeLineRefItem.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
                shapeLineRefItem.IsDynamicLineFunction = true;
                shapeLineRefItem.GradingPointKey = Key16.Parse("1323");
                // MinStepHeightAtEnd is set only on the two widening lines, through the
                // CurveParameterForMainLine object the item exposes.
                shapeLineRefItem.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                shapeLineRefItem.Key = Key16.Parse("32300");
                shapeLineRefItem.ItemColor = new DataColor("#ff4040e0");
                tableShapeLine.AddOrSet(shapeLineRefItem);

                shapeLineRefItem = tableShapeLine.CreateItem();
                shapeLineRefItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeLineRefItem.LineSteppingXInStitches = 0;
                shapeLineRefItem.LineSteppingYInStitches = 11;
                shapeLineRefItem.LineSizeXInStitches = 0;
                shapeLineRefItem.LineSizeYInStitches = 11;
                shapeLineRefItem.LineSizeXInCm = 0;
                shapeLineRefItem.LineSizeYInCm = 3.5;
                shapeLineRefItem.SteppingFactorHandKnitting = 0;
                shapeLineRefItem.IsDynamicLineFunction = true;
                shapeLineRefItem.GradingPointKey = Key16.Parse("1321");
                shapeLineRefItem.Key = Key16.Parse("32100");
                shapeLineRefItem.ItemColor = new DataColor("#ff40a080");
                tableShapeLine.AddOrSet(shapeLineRefItem);

                // The RightHalf location makes this the counterpart of 32300. It has the same
                // sizes and stepping but is tied to 1324, the mirror partner of 1323.
                shapeLineRefItem = tableShapeLine.CreateItem();
                shapeLineRefItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeLineRefItem.LineLocationForMainLine = LineLocation.RightHalf;
                shapeLineRefItem.LineSteppingXInStitches = 1;
                shapeLineRefItem.LineSteppingYInStitches = 30;
                shapeLineRefItem.SteppingFactor = 3;
                shapeLineRefItem.LineSizeXInStitches = 3;
                shapeLineRefItem.LineSizeYInStitches = 92;
                shapeLineRefItem.LineSizeXInCm = 1;
                shapeLineRefItem.LineSizeYInCm = 30.5;
                shapeLineRefItem.SteppingFactorHandKnitting = 0;
                shapeLineRefItem.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
                shapeLineRefItem.IsDynamicLineFunction = true;
                shapeLineRefItem.GradingPointKey = Key16.Parse("1324");
                shapeLineRefItem.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                shapeLineRefItem.Key = Key16.Parse("32400");
                shapeLineRefItem.ItemColor = new DataColor("#ff408080");
                tableShapeLine.AddOrSet(shapeLineRefItem);

                // This is the right-half counterpart of 32100, tied to 1322, the mirror partner of
                // 1321.
                shapeLineRefItem = tableShapeLine.CreateItem();
                shapeLineRefItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeLineRefItem.LineLocationForMainLine = LineLocation.RightHalf;
                shapeLineRefItem.LineSteppingXInStitches = 0;
                shapeLineRefItem.LineSteppingYInStitches = 11;
                shapeLineRefItem.LineSizeXInStitches = 0;
                shapeLineRefItem.LineSizeYInStitches = 11;
                shapeLineRefItem.LineSizeXInCm = 0;
                shapeLineRefItem.LineSizeYInCm = 3.5;
                shapeLineRefItem.SteppingFactorHandKnitting = 0;
                shapeLineRefItem.IsDynamicLineFunction = true;
                shapeLineRefItem.GradingPointKey = Key16.Parse("1322");
                shapeLineRefItem.Key = Key16.Parse("32200");
                shapeLineRefItem.ItemColor = new DataColor("#ffd09800");
                tableShapeLine.AddOrSet(shapeLineRefItem);
            }
            else
            {
                // FirstOrDefault cannot return null here, because the Any check above already
                // found a shape with key 51 using the same predicate.
                ISingleShapeData sizeM_51 = sizeM.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 51);
                IShapeElementData shapeElement = sizeM_51.BaseShapeElement;
                // The anchor is the first existing line key divisible by 200; for example, 32200 %
                // 200 is 0, but 32300 % 200 is 100. The search runs before any new key is added,
                // so only the piece's earlier keys can be chosen. With no match, the default Key16
                // value is passed on.
                Key16 pPlus800 = shapeElement.ShapeLineKeys.FirstOrDefault(k => ((k.Key % 200) == 0));
                // Only 32300 and 32100 are placed relative to the anchor. The right-half keys
                // 32400 and 32200 are appended to the end of the list.
                shapeElement.InsertShapeLineKey(new Key16(32300), pPlus800, false);
                shapeElement.InsertShapeLineKey(new Key16(32100), pPlus800, false);
                shapeElement.AddShapeLineKey(new Key16(32400));
                shapeElement.AddShapeLineKey(new Key16(32200));

                // The four table items here are the same as in the new-piece branch, so both paths
                // give piece 51 the same line definitions. A change in one branch has to be copied
                // into the other.
                ITableRefShapeLine tableShapeLine = sizeM_51.TableShapeLine;

                shapeLineRefItem = tableShapeLine.CreateItem();
                shapeLineRefItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeLineRefItem.LineSteppingXInStitches = 1;
                shapeLineRefItem.LineSteppingYInStitches = 30;
                shapeLineRefItem.SteppingFactor = 3;
                shapeLineRefItem.LineSizeXInStitches = 3;
                shapeLineRefItem.LineSizeYInStitches = 92;
                shapeLineRefItem.LineSizeXInCm = 1;
                shapeLineRefItem.LineSizeYInCm = 30.5;
                shapeLineRefItem.SteppingFactorHandKnitting = 0;
                shapeLineRefItem.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
                shapeLineRefItem.IsDynamicLineFunction = true;
                shapeLineRefItem.GradingPointKey = Key16.Parse("1323");
                shapeLineRefItem.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                shapeLineRefItem.Key = Key16.Parse("32300");
                shapeLineRefItem.ItemColor = new DataColor("#ff4040e0");
                tableShapeLine.AddOrSet(shapeLineRefItem);

                shapeLineRefItem = tableShapeLine.CreateItem();
                shapeLineRefItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeLineRefItem.LineSteppingXInStitches = 0;
                shapeLineRefItem.LineSteppingYInStitches = 11;
                shapeLineRefItem.LineSizeXInStitches = 0;
                shapeLineRefItem.LineSizeYInStitches = 11;
                shapeLineRefItem.LineSizeXInCm = 0;
                shapeLineRefItem.LineSizeYInCm = 3.5;
                shapeLineRefItem.SteppingFactorHandKnitting = 0;
                shapeLineRefItem.IsDynamicLineFunction = true;
                shapeLineRefItem.GradingPointKey = Key16.Parse("1321");
                shapeLineRefItem.Key = Key16.Parse("32100");
                shapeLineRefItem.ItemColor = new DataColor("#ff40a080");
                tableShapeLine.AddOrSet(shapeLineRefItem);

                shapeLineRefItem = tableShapeLine.CreateItem();
                shapeLineRefItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeLineRefItem.LineLocationForMainLine = LineLocation.RightHalf;
                shapeLineRefItem.LineSteppingXInStitches = 1;
                shapeLineRefItem.LineSteppingYInStitches = 30;
                shapeLineRefItem.SteppingFactor = 3;
                shapeLineRefItem.LineSizeXInStitches = 3;
                shapeLineRefItem.LineSizeYInStitches = 92;
                shapeLineRefItem.LineSizeXInCm = 1;
                shapeLineRefItem.LineSizeYInCm = 30.5;
                shapeLineRefItem.SteppingFactorHandKnitting = 0;
                shapeLineRefItem.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
                shapeLineRefItem.IsDynamicLineFunction = true;
                shapeLineRefItem.GradingPointKey = Key16.Parse("1324");
                shapeLineRefItem.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                shapeLineRefItem.Key = Key16.Parse("32400");
                shapeLineRefItem.ItemColor = new DataColor("#ff408080");
                tableShapeLine.AddOrSet(shapeLineRefItem);

                shapeLineRefItem = tableShapeLine.CreateItem();
                shapeLineRefItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeLineRefItem.LineLocationForMainLine = LineLocation.RightHalf;
                shapeLineRefItem.LineSteppingXInStitches = 0;
                shapeLineRefItem.LineSteppingYInStitches = 11;
                shapeLineRefItem.LineSizeXInStitches = 0;
                shapeLineRefItem.LineSizeYInStitches = 11;
                shapeLineRefItem.LineSizeXInCm = 0;
                shapeLineRefItem.LineSizeYInCm = 3.5;
                shapeLineRefItem.SteppingFactorHandKnitting = 0;
                shapeLineRefItem.IsDynamicLineFunction = true;
                shapeLineRefItem.GradingPointKey = Key16.Parse("1322");
                shapeLineRefItem.Key = Key16.Parse("32200");
                shapeLineRefItem.ItemColor = new DataColor("#ffd09800");
                tableShapeLine.AddOrSet(shapeLineRefItem);
            }

            // Piece 52 uses the same create-or-extend choice. Its new-piece branch returns at the
            // end instead of relying on an else.
            if (!sizeM.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 52))
            {

                // The new piece 52 gets the same dimension, input type and line-key order as piece
                // 51; only its fabric piece key and the grading points of its lines differ.
                ISingleShapeData sizeM_52 = shapeData.CreateNewSingleShape(sizeM);
                sizeM_52.CreateBaseShapeElement();
                sizeM_52.SetDimension(150, 187);
                sizeM_52.ShapeInputType = ShapeInputType.Grading;
                sizeM_52.FabricPieceKey = Key16.Parse("52");

                IShapeElementData shapeElement = sizeM_52.BaseShapeElement;
                shapeElement.GeometryMirrorType = MirrorKind.NoMirror;
                shapeElement.AddShapeLineKey(new Key16(32300));
                shapeElement.AddShapeLineKey(new Key16(32100));
                shapeElement.AddShapeLineKey(new Key16(32400));
                shapeElement.AddShapeLineKey(new Key16(32200));

                ITableRefShapeLine tableShapeLine = sizeM_52.TableShapeLine;

                // The lines use the 2300-range points: 32300 to 2323, 32100 to 2321, 32400 to 2324
                // and 32200 to 2322, following the mirror pairs set for piece 52.
                shapeLineRefItem = tableShapeLine.CreateItem();
                shapeLineRefItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeLineRefItem.LineSteppingXInStitches = 1;
                shapeLineRefItem.LineSteppingYInStitches = 30;
                shapeLineRefItem.SteppingFactor = 3;
                shapeLineRefItem.LineSizeXInStitches = 3;
                shapeLineRefItem.LineSizeYInStitches = 92;
                shapeLineRefItem.LineSizeXInCm = 1;
                shapeLineRefItem.LineSizeYInCm = 30.5;
                shapeLineRefItem.SteppingFactorHandKnitting = 0;
                shapeLineRefItem.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
                shapeLineRefItem.IsDynamicLineFunction = true;
                shapeLineRefItem.GradingPointKey = Key16.Parse("2323");
                shapeLineRefItem.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                shapeLineRefItem.Key = Key16.Parse("32300");
                shapeLineRefItem.ItemColor = new DataColor("#ff4040e0");
                tableShapeLine.AddOrSet(shapeLineRefItem);

                shapeLineRefItem = tableShapeLine.CreateItem();
                shapeLineRefItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeLineRefItem.LineSteppingXInStitches = 0;
                shapeLineRefItem.LineSteppingYInStitches = 11;
                shapeLineRefItem.LineSizeXInStitches = 0;
                shapeLineRefItem.LineSizeYInStitches = 11;
                shapeLineRefItem.LineSizeXInCm = 0;
                shapeLineRefItem.LineSizeYInCm = 3.5;
                shapeLineRefItem.SteppingFactorHandKnitting = 0;
                shapeLineRefItem.IsDynamicLineFunction = true;
                shapeLineRefItem.GradingPointKey = Key16.Parse("2321");
                shapeLineRefItem.Key = Key16.Parse("32100");
                shapeLineRefItem.ItemColor = new DataColor("#ff40a080");
                tableShapeLine.AddOrSet(shapeLineRefItem);

                shapeLineRefItem = tableShapeLine.CreateItem();
                shapeLineRefItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeLineRefItem.LineLocationForMainLine = LineLocation.RightHalf;
                shapeLineRefItem.LineSteppingXInStitches = 1;
                shapeLineRefItem.LineSteppingYInStitches = 30;
                shapeLineRefItem.SteppingFactor = 3;
                shapeLineRefItem.LineSizeXInStitches = 3;
                shapeLineRefItem.LineSizeYInStitches = 92;
                shapeLineRefItem.LineSizeXInCm = 1;
                shapeLineRefItem.LineSizeYInCm = 30.5;
                shapeLineRefItem.SteppingFactorHandKnitting = 0;
                shapeLineRefItem.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
                shapeLineRefItem.IsDynamicLineFunction = true;
                shapeLineRefItem.GradingPointKey = Key16.Parse("2324");
                shapeLineRefItem.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                shapeLineRefItem.Key = Key16.Parse("32400");
                shapeLineRefItem.ItemColor = new DataColor("#ff408080");
                tableShapeLine.AddOrSet(shapeLineRefItem);

                shapeLineRefItem = tableShapeLine.CreateItem();
                shapeLineRefItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeLineRefItem.LineLocationForMainLine = LineLocation.RightHalf;
                shapeLineRefItem.LineSteppingXInStitches = 0;
                shapeLineRefItem.LineSteppingYInStitches = 11;
                shapeLineRefItem.LineSizeXInStitches = 0;
                shapeLineRefItem.LineSizeYInStitches = 11;
                shapeLineRefItem.LineSizeXInCm = 0;
                shapeLineRefItem.LineSizeYInCm = 3.5;
                shapeLineRefItem.SteppingFactorHandKnitting = 0;
                shapeLineRefItem.IsDynamicLineFunction = true;
                shapeLineRefItem.GradingPointKey = Key16.Parse("2322");
                shapeLineRefItem.Key = Key16.Parse("32200");
                shapeLineRefItem.ItemColor = new DataColor("#ffd09800");
                tableShapeLine.AddOrSet(shapeLineRefItem);
                
                // The code below handles only a piece 52 that the Any check found, so the path
                // that builds a new piece ends here.
                return;
            }

            // This point is reached only when a piece 52 exists, so FirstOrDefault returns it. The
            // x suffix is needed because C# does not allow a name declared in the nested block
            // above to be reused in the enclosing scope.
            ISingleShapeData sizeM_52x = sizeM.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 52);
            IShapeElementData shapeElementx = sizeM_52x.BaseShapeElement;
            // The anchor rule is the same as for piece 51: the first key with Key % 200 == 0,
            // looked up before any new key is added.
            Key16 pPlus800x = shapeElementx.ShapeLineKeys.FirstOrDefault(k => ((k.Key % 200) == 0));
            shapeElementx.InsertShapeLineKey(new Key16(32300), pPlus800x, false);
            shapeElementx.InsertShapeLineKey(new Key16(32100), pPlus800x, false);
            shapeElementx.AddShapeLineKey(new Key16(32400));
            shapeElementx.AddShapeLineKey(new Key16(32200));

            // The items below match the new piece 52 branch one for one, with the same grading
            // points and colors.
            ITableRefShapeLine tableShapeLinex = sizeM_52x.TableShapeLine;

            shapeLineRefItem = tableShapeLinex.CreateItem();
            shapeLineRefItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLineRefItem.LineSteppingXInStitches = 1;
            shapeLineRefItem.LineSteppingYInStitches = 30;
            shapeLineRefItem.SteppingFactor = 3;
            shapeLineRefItem.LineSizeXInStitches = 3;
            shapeLineRefItem.LineSizeYInStitches = 92;
            shapeLineRefItem.LineSizeXInCm = 1;
            shapeLineRefItem.LineSizeYInCm = 30.5;
            shapeLineRefItem.SteppingFactorHandKnitting = 0;
            shapeLineRefItem.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
            shapeLineRefItem.IsDynamicLineFunction = true;
            // The line is tied to 2323, as in the new-piece branch, so an existing piece 52 ends
            // up linked to the same mirror pair.
            shapeLineRefItem.GradingPointKey = Key16.Parse("2323");
            shapeLineRefItem.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
            shapeLineRefItem.Key = Key16.Parse("32300");
            shapeLineRefItem.ItemColor = new DataColor("#ff4040e0");
            tableShapeLinex.AddOrSet(shapeLineRefItem);

            shapeLineRefItem = tableShapeLinex.CreateItem();
            shapeLineRefItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLineRefItem.LineSteppingXInStitches = 0;
            shapeLineRefItem.LineSteppingYInStitches = 11;
            shapeLineRefItem.LineSizeXInStitches = 0;
            shapeLineRefItem.LineSizeYInStitches = 11;
            shapeLineRefItem.LineSizeXInCm = 0;
            shapeLineRefItem.LineSizeYInCm = 3.5;
            shapeLineRefItem.SteppingFactorHandKnitting = 0;
            shapeLineRefItem.IsDynamicLineFunction = true;
            shapeLineRefItem.GradingPointKey = Key16.Parse("2321");
            shapeLineRefItem.Key = Key16.Parse("32100");
            shapeLineRefItem.ItemColor = new DataColor("#ff40a080");
            tableShapeLinex.AddOrSet(shapeLineRefItem);

            shapeLineRefItem = tableShapeLinex.CreateItem();
            shapeLineRefItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLineRefItem.LineLocationForMainLine = LineLocation.RightHalf;
            shapeLineRefItem.LineSteppingXInStitches = 1;
            shapeLineRefItem.LineSteppingYInStitches = 30;
            shapeLineRefItem.SteppingFactor = 3;
            shapeLineRefItem.LineSizeXInStitches = 3;
            shapeLineRefItem.LineSizeYInStitches = 92;
            shapeLineRefItem.LineSizeXInCm = 1;
            shapeLineRefItem.LineSizeYInCm = 30.5;
            shapeLineRefItem.SteppingFactorHandKnitting = 0;
            shapeLineRefItem.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
            shapeLineRefItem.IsDynamicLineFunction = true;
            shapeLineRefItem.GradingPointKey = Key16.Parse("2324");
            shapeLineRefItem.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
            shapeLineRefItem.Key = Key16.Parse("32400");
            shapeLineRefItem.ItemColor = new DataColor("#ff408080");
            tableShapeLinex.AddOrSet(shapeLineRefItem);

            // This last item is the right-half partner of 32100, tied to 2322. After it is added,
            // the method ends with all four lines defined for piece 52.
            shapeLineRefItem = tableShapeLinex.CreateItem();
            shapeLineRefItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            shapeLineRefItem.LineLocationForMainLine = LineLocation.RightHalf;
            shapeLineRefItem.LineSteppingXInStitches = 0;
            shapeLineRefItem.LineSteppingYInStitches = 11;
            shapeLineRefItem.LineSizeXInStitches = 0;
            shapeLineRefItem.LineSizeYInStitches = 11;
            shapeLineRefItem.LineSizeXInCm = 0;
            shapeLineRefItem.LineSizeYInCm = 3.5;
            shapeLineRefItem.SteppingFactorHandKnitting = 0;
            shapeLineRefItem.IsDynamicLineFunction = true;
            shapeLineRefItem.GradingPointKey = Key16.Parse("2322");
            shapeLineRefItem.Key = Key16.Parse("32200");
            shapeLineRefItem.ItemColor = new DataColor("#ffd09800");
            tableShapeLinex.AddOrSet(shapeLineRefItem);
        }
    }
}
