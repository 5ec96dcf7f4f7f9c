/*
 * Loads a fixed grading template into a shape collection. SetTemplateData first marks one size Id
 * as selected. It then writes six dimensioning entries and eight grading points into the
 * collection's grading tables. Last, it makes sure the size with that Id exists and holds single
 * shapes for fabric pieces 51 and 52, each with four shape lines. The tables are linked only by
 * key values: dimensioning entries and shape lines name grading point keys 1321 to 1324 (piece 51)
 * or 2321 to 2324 (piece 52), and each grading point names its mirror partner. Existing shapes are
 * extended rather than rebuilt, so the second half branches on what the collection already holds.
 */
using System;
using System.Linq;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.Templates
{
    /// <summary>
    /// The class declares no fields, so each call affects only the collection passed in and nothing
    /// carries over between calls; the interop GuidAttribute gives the type a fixed GUID.
    /// </summary>
    [System.Runtime.InteropServices.Guid("0bfae4e1-15ac-4574-a7fb-30f75dd68576")]
    public sealed class GksTemplateSetter3 : IGksTemplateSetter
    {
        /// <summary>
        /// Works in three stages: grading dimensioning, grading points, then shape size and single
        /// shapes. Only the last stage depends on the others through shapeSizeM, which both
        /// single-shape blocks use. shapeData and its Grading object are dereferenced without
        /// checks, so a null argument throws NullReferenceException. Nothing is returned; every
        /// effect lands in shapeData.
        /// </summary>
        public void SetTemplateData(IShapeCollection shapeData)
        {
            // The same size Id literal recurs in every ShapeSizeId assignment and in the lookup
            // and creation of shapeSizeM. Changing it here alone would select a size that the rest
            // of the method neither builds nor references.
            var selectedShapeSize = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            shapeData.Grading.SelectedShapeSizeId = selectedShapeSize;

            // Every dimensioning entry below goes into this one table; an item becomes part of it
            // only through the AddOrSet call at the end of its block.
            var tableDimensioning = shapeData.Grading.TableDimensioning;

            // These three locals are shared by all six dimensioning blocks. Each block reassigns
            // them from a Create call before setting any property, so no entry starts from another
            // entry's values.
            ITableItemRefDimensioning tableItem;
            IConcreteDimensioningData concreteDimensioningData;
            ISizeSpecificDimensioningData sizeSpecificDimensioningData;

            // Dimensioning
            tableItem = tableDimensioning.CreateItem();
            // Six entries follow, paired by measurement key: 5051/5052 under 5000, 6151/6152 under
            // 6100, 8951/8952 under 8900. In each pair, the key ending in 51 uses fabric piece 51
            // and points 13xx, and the key ending in 52 uses piece 52 and points 23xx. Only the
            // first four entries set IsHorizontal.
            tableItem.IsHorizontal = true;
            tableItem.FabricPieceKey = Key16.Parse("51");
            // Every table item in this method uses this one ShapeTypeControlId literal; it is
            // repeated per item rather than shared, so a change must be made at each occurrence.
            tableItem.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            tableItem.Key = Key16.Parse("5051");
            tableItem.MeasurementKey = Key16.Parse("5000");

            // Each entry gets exactly one size-specific record bound to the selected size Id. The
            // piece 51 records carry no correction, while entries 5052 and 6152 add one.
            sizeSpecificDimensioningData = tableItem.CreateSizeSpecificDimensioningData();
            // new Guid(string) and Guid.Parse accept the same text and give equal values, so this
            // Id matches the one selected at the top even though the call differs.
            sizeSpecificDimensioningData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            tableItem.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData);

            // A horizontal entry here carries two concrete records: one spans grading points 1321
            // to 1322, the other 1323 to 1324. Both use Factor 1 and Offset 0. Each record is
            // created from tableItem but belongs to it only after AddConcreteDimensioningData.
            concreteDimensioningData = tableItem.CreateConcreteDimensioningData();
            concreteDimensioningData.StartGradingPointKey = Key16.Parse("1321");
            concreteDimensioningData.EndGradingPointKey = Key16.Parse("1322");
            concreteDimensioningData.Factor = 1;
            concreteDimensioningData.Offset = 0;
            tableItem.AddConcreteDimensioningData(concreteDimensioningData);
            // Reassigning the local only rebinds the variable; the object already handed to
            // AddConcreteDimensioningData is not touched by the new record's settings.
            concreteDimensioningData = tableItem.CreateConcreteDimensioningData();
            concreteDimensioningData.StartGradingPointKey = Key16.Parse("1323");
            concreteDimensioningData.EndGradingPointKey = Key16.Parse("1324");
            concreteDimensioningData.Factor = 1;
            concreteDimensioningData.Offset = 0;
            tableItem.AddConcreteDimensioningData(concreteDimensioningData);

            // The entry is handed to the table only after its size-specific and concrete records
            // are attached, so the table never receives a half-filled item.
            tableDimensioning.AddOrSet(tableItem);

            tableItem = tableDimensioning.CreateItem();
            tableItem.IsHorizontal = true;
            tableItem.FabricPieceKey = Key16.Parse("52");
            tableItem.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            tableItem.Key = Key16.Parse("5052");
            tableItem.MeasurementKey = Key16.Parse("5000");

            // The piece 52 record sets CorrectionInCm 1.5 and CorrectionInStitches 9, that is 6
            // stitches per cm. Both are separate literals; nothing here keeps them in step if one
            // is edited.
            sizeSpecificDimensioningData = tableItem.CreateSizeSpecificDimensioningData();
            sizeSpecificDimensioningData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecificDimensioningData.CorrectionInCm = 1.5;
            sizeSpecificDimensioningData.CorrectionInStitches = 9;
            tableItem.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData);

            // Same two spans as entry 5051, moved to the piece 52 points 2321 to 2322 and 2323 to
            // 2324.
            concreteDimensioningData = tableItem.CreateConcreteDimensioningData();
            concreteDimensioningData.StartGradingPointKey = Key16.Parse("2321");
            concreteDimensioningData.EndGradingPointKey = Key16.Parse("2322");
            concreteDimensioningData.Factor = 1;
            concreteDimensioningData.Offset = 0;
            tableItem.AddConcreteDimensioningData(concreteDimensioningData);
            concreteDimensioningData = tableItem.CreateConcreteDimensioningData();
            concreteDimensioningData.StartGradingPointKey = Key16.Parse("2323");
            concreteDimensioningData.EndGradingPointKey = Key16.Parse("2324");
            concreteDimensioningData.Factor = 1;
            concreteDimensioningData.Offset = 0;
            tableItem.AddConcreteDimensioningData(concreteDimensioningData);

            tableDimensioning.AddOrSet(tableItem);

            // Entry 6151 uses piece 51 under measurement key 6100 and spans points 1301 to 1302
            // and 1303 to 1304. This method writes no grading point entries for those four keys.
            tableItem = tableDimensioning.CreateItem();
            tableItem.IsHorizontal = true;
            tableItem.FabricPieceKey = Key16.Parse("51");
            tableItem.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            tableItem.Key = Key16.Parse("6151");
            tableItem.MeasurementKey = Key16.Parse("6100");

            sizeSpecificDimensioningData = tableItem.CreateSizeSpecificDimensioningData();
            sizeSpecificDimensioningData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            tableItem.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData);

            concreteDimensioningData = tableItem.CreateConcreteDimensioningData();
            concreteDimensioningData.StartGradingPointKey = Key16.Parse("1301");
            concreteDimensioningData.EndGradingPointKey = Key16.Parse("1302");
            concreteDimensioningData.Factor = 1;
            // Offset -4 is set only on the first span of this entry; the second span keeps Offset
            // 0 like all spans of 5051.
            concreteDimensioningData.Offset = -4;
            tableItem.AddConcreteDimensioningData(concreteDimensioningData);
            concreteDimensioningData = tableItem.CreateConcreteDimensioningData();
            concreteDimensioningData.StartGradingPointKey = Key16.Parse("1303");
            concreteDimensioningData.EndGradingPointKey = Key16.Parse("1304");
            concreteDimensioningData.Factor = 1;
            concreteDimensioningData.Offset = 0;
            tableItem.AddConcreteDimensioningData(concreteDimensioningData);

            tableDimensioning.AddOrSet(tableItem);

            // Counterpart of 6151 for piece 52. It uses points 2301 to 2304, the same -4 offset on
            // the first span, and the same 1.5 cm / 9 stitch correction as 5052.
            tableItem = tableDimensioning.CreateItem();
            tableItem.IsHorizontal = true;
            tableItem.FabricPieceKey = Key16.Parse("52");
            tableItem.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            tableItem.Key = Key16.Parse("6152");
            tableItem.MeasurementKey = Key16.Parse("6100");

            sizeSpecificDimensioningData = tableItem.CreateSizeSpecificDimensioningData();
            sizeSpecificDimensioningData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecificDimensioningData.CorrectionInCm = 1.5;
            sizeSpecificDimensioningData.CorrectionInStitches = 9;
            tableItem.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData);

            concreteDimensioningData = tableItem.CreateConcreteDimensioningData();
            concreteDimensioningData.StartGradingPointKey = Key16.Parse("2301");
            concreteDimensioningData.EndGradingPointKey = Key16.Parse("2302");
            concreteDimensioningData.Factor = 1;
            concreteDimensioningData.Offset = -4;
            tableItem.AddConcreteDimensioningData(concreteDimensioningData);
            concreteDimensioningData = tableItem.CreateConcreteDimensioningData();
            concreteDimensioningData.StartGradingPointKey = Key16.Parse("2303");
            concreteDimensioningData.EndGradingPointKey = Key16.Parse("2304");
            concreteDimensioningData.Factor = 1;
            concreteDimensioningData.Offset = 0;
            tableItem.AddConcreteDimensioningData(concreteDimensioningData);

            tableDimensioning.AddOrSet(tableItem);

            // Entries 8951 and 8952 leave IsHorizontal at whatever CreateItem gives. Each has one
            // concrete record with Offset 4, running from 1324 (2324) to 1322 (2322). Those are
            // the end points of the two spans used by 5051 (5052).
            tableItem = tableDimensioning.CreateItem();
            tableItem.FabricPieceKey = Key16.Parse("51");
            tableItem.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            tableItem.Key = Key16.Parse("8951");
            tableItem.MeasurementKey = Key16.Parse("8900");

            sizeSpecificDimensioningData = tableItem.CreateSizeSpecificDimensioningData();
            sizeSpecificDimensioningData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            tableItem.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData);

            concreteDimensioningData = tableItem.CreateConcreteDimensioningData();
            concreteDimensioningData.StartGradingPointKey = Key16.Parse("1324");
            concreteDimensioningData.EndGradingPointKey = Key16.Parse("1322");
            concreteDimensioningData.Factor = 1;
            concreteDimensioningData.Offset = 4;
            tableItem.AddConcreteDimensioningData(concreteDimensioningData);
            tableDimensioning.AddOrSet(tableItem);

            // Piece 52 counterpart of 8951, running from 2324 to 2322 with the same Offset 4 and
            // no correction on its size-specific record.
            tableItem = tableDimensioning.CreateItem();
            tableItem.FabricPieceKey = Key16.Parse("52");
            tableItem.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            tableItem.Key = Key16.Parse("8952");
            tableItem.MeasurementKey = Key16.Parse("8900");

            sizeSpecificDimensioningData = tableItem.CreateSizeSpecificDimensioningData();
            sizeSpecificDimensioningData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            tableItem.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData);

            concreteDimensioningData = tableItem.CreateConcreteDimensioningData();
            concreteDimensioningData.StartGradingPointKey = Key16.Parse("2324");
            concreteDimensioningData.EndGradingPointKey = Key16.Parse("2322");
            concreteDimensioningData.Factor = 1;
            concreteDimensioningData.Offset = 4;
            tableItem.AddConcreteDimensioningData(concreteDimensioningData);

            tableDimensioning.AddOrSet(tableItem);

            // Grading point
            var tableGradingPoint = shapeData.Grading.TableGradingPoint;

            // Eight grading point entries follow, four per fabric piece. Each is created, linked
            // to its partner by a Mirror dependency on the vertical axis, then given its control
            // Id and Key and stored. The pairs are 1321/1322 and 1323/1324 for piece 51, and
            // 2321/2322 and 2323/2324 for piece 52. Both members of a pair name each other, so the
            // links are symmetric.
            ITableItemRefGradingPoint tableItemGP;
            tableItemGP = tableGradingPoint.CreateItem();
            tableItemGP.FabricPieceKey = Key16.Parse("51");

            // The dependency is created from the item but belongs to it only after AddDependency.
            // KindMirrorGradingPointMirrored holds the partner's key, so renaming a point means
            // editing both entries of its pair.
            var mirror = tableItemGP.CreateDependency(GradingPointDependendyKind.Mirror);
            mirror.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            mirror.KindMirrorGradingPointMirrored = Key16.Parse("1322");
            tableItemGP.AddDependency(mirror);

            // Key and ShapeTypeControlId are set after the dependency is attached but before
            // AddOrSet, so the table receives only the finished item.
            tableItemGP.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            tableItemGP.Key = Key16.Parse("1321");

            tableGradingPoint.AddOrSet(tableItemGP);

            // tableItemGP and mirror are reassigned for every entry; mirror is declared with var
            // only at its first use and then reused.
            tableItemGP = tableGradingPoint.CreateItem();
            tableItemGP.FabricPieceKey = Key16.Parse("51");

            mirror = tableItemGP.CreateDependency(GradingPointDependendyKind.Mirror);
            mirror.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            mirror.KindMirrorGradingPointMirrored = Key16.Parse("1321");
            tableItemGP.AddDependency(mirror);

            tableItemGP.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            tableItemGP.Key = Key16.Parse("1322");

            tableGradingPoint.AddOrSet(tableItemGP);

            // Second pair for piece 51: 1323 and 1324 are the points of the second span of entries
            // 5051 and 6151's sibling, and 1324 is also where entry 8951 starts.
            tableItemGP = tableGradingPoint.CreateItem();
            tableItemGP.FabricPieceKey = Key16.Parse("51");

            mirror = tableItemGP.CreateDependency(GradingPointDependendyKind.Mirror);
            mirror.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            mirror.KindMirrorGradingPointMirrored = Key16.Parse("1324");
            tableItemGP.AddDependency(mirror);

            tableItemGP.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            tableItemGP.Key = Key16.Parse("1323");

            tableGradingPoint.AddOrSet(tableItemGP);

            tableItemGP = tableGradingPoint.CreateItem();
            tableItemGP.FabricPieceKey = Key16.Parse("51");

            mirror = tableItemGP.CreateDependency(GradingPointDependendyKind.Mirror);
            mirror.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            mirror.KindMirrorGradingPointMirrored = Key16.Parse("1323");
            tableItemGP.AddDependency(mirror);

            tableItemGP.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            tableItemGP.Key = Key16.Parse("1324");

            tableGradingPoint.AddOrSet(tableItemGP);

            // The same four entries now repeat for piece 52, with keys 1000 higher (2321 to 2324)
            // and partners mirrored in the same pattern.
            tableItemGP = tableGradingPoint.CreateItem();
            tableItemGP.FabricPieceKey = Key16.Parse("52");

            mirror = tableItemGP.CreateDependency(GradingPointDependendyKind.Mirror);
            mirror.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            mirror.KindMirrorGradingPointMirrored = Key16.Parse("2322");
            tableItemGP.AddDependency(mirror);

            tableItemGP.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            tableItemGP.Key = Key16.Parse("2321");

            tableGradingPoint.AddOrSet(tableItemGP);

            tableItemGP = tableGradingPoint.CreateItem();
            tableItemGP.FabricPieceKey = Key16.Parse("52");

            mirror = tableItemGP.CreateDependency(GradingPointDependendyKind.Mirror);
            mirror.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            mirror.KindMirrorGradingPointMirrored = Key16.Parse("2321");
            tableItemGP.AddDependency(mirror);

            tableItemGP.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            tableItemGP.Key = Key16.Parse("2322");

            tableGradingPoint.AddOrSet(tableItemGP);

            tableItemGP = tableGradingPoint.CreateItem();
            tableItemGP.FabricPieceKey = Key16.Parse("52");

            mirror = tableItemGP.CreateDependency(GradingPointDependendyKind.Mirror);
            mirror.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            mirror.KindMirrorGradingPointMirrored = Key16.Parse("2324");
            tableItemGP.AddDependency(mirror);

            tableItemGP.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            tableItemGP.Key = Key16.Parse("2323");

            tableGradingPoint.AddOrSet(tableItemGP);

            tableItemGP = tableGradingPoint.CreateItem();
            tableItemGP.FabricPieceKey = Key16.Parse("52");

            mirror = tableItemGP.CreateDependency(GradingPointDependendyKind.Mirror);
            mirror.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            mirror.KindMirrorGradingPointMirrored = Key16.Parse("2323");
            tableItemGP.AddDependency(mirror);

            tableItemGP.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            tableItemGP.Key = Key16.Parse("2324");

            tableGradingPoint.AddOrSet(tableItemGP);


            // Shape size
            var shapeSizeM = shapeData.ShapeSizes.FirstOrDefault(size => size.Id == Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));

            // Each size's Id is compared with the selected Id. If a match exists it is reused as
            // is, and its name and IsBase flag are left untouched. Only when none matches is a new
            // size named "M" created, marked as base and given that Id.
            if (shapeSizeM == null)
            {
                shapeSizeM = shapeData.CreateShapeSize("M");
                shapeSizeM.IsBase = true;
                shapeSizeM.Id = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            }

            // Shared by both pieces and both branches; each row is created from its target table,
            // filled, and then stored with AddOrSet.
            ITableItemRefShapeLine tableShapeLine;

            // Piece 51 is detected by the numeric Key of its fabric piece key being 51, while a
            // new piece is labelled with Key16.Parse("51"); the two must stay in step or the test
            // won't recognise pieces this branch builds. When the piece is absent a full piece is
            // built; otherwise only the four lines are added to the existing one.
            if (!shapeSizeM.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 51))
            {
                // A new piece needs CreateBaseShapeElement before BaseShapeElement is read. It
                // also gets a 150 by 187 dimension, Grading as input type and the fabric piece
                // key.
                var singleShape51 = shapeData.CreateNewSingleShape(shapeSizeM);

                singleShape51.CreateBaseShapeElement();
                singleShape51.SetDimension(150, 187);
                singleShape51.ShapeInputType = ShapeInputType.Grading;
                singleShape51.FabricPieceKey = Key16.Parse("51");

                var shapeElement = singleShape51.BaseShapeElement;

                // Line keys are listed in the order 32300, 32100, 32400, 32200. Each key here
                // needs a TableShapeLine row with the same Key: new Key16(32300) must match the
                // row's Key16.Parse("32300").
                shapeElement.GeometryMirrorType = MirrorKind.NotMirrored;
                shapeElement.AddShapeLineKey(new Key16(32300));
                shapeElement.AddShapeLineKey(new Key16(32100));
                shapeElement.AddShapeLineKey(new Key16(32400));
                shapeElement.AddShapeLineKey(new Key16(32200));

                var tableShapeLine51 = singleShape51.TableShapeLine;

                // Row 32300 is a widening line. LineSteppingX 1 times SteppingFactor 3 equals
                // LineSizeXInStitches 3. Its height is given both as 92 stitches and as 30.5 cm.
                // These are separate literals that nothing here recomputes, so edits must keep
                // them consistent by hand. It is tied to grading point 1323, and
                // MinStepHeightAtEnd is 6.
                tableShapeLine = tableShapeLine51.CreateItem();
                tableShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                tableShapeLine.LineSteppingXInStitches = 1;
                tableShapeLine.LineSteppingYInStitches = 30;
                tableShapeLine.SteppingFactor = 3;
                tableShapeLine.LineSizeXInStitches = 3;
                tableShapeLine.LineSizeYInStitches = 92;
                tableShapeLine.LineSizeXInCm = 1;
                tableShapeLine.LineSizeYInCm = 30.5;
                tableShapeLine.SteppingFactorHandKnitting = 0;
                tableShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
                tableShapeLine.IsDynamicLineFunction = true;
                tableShapeLine.GradingPointKey = Key16.Parse("1323");
                tableShapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                tableShapeLine.Key = Key16.Parse("32300");
                tableShapeLine.ItemColor = new DataColor("#ff4040e0");
                tableShapeLine51.AddOrSet(tableShapeLine);

                // In row 32100 the X size and stepping are 0, and Y is 11 stitches over 3.5 cm. It
                // sets no SteppingFactor, ShapeLineFunctionType or curve parameter, so those keep
                // whatever CreateItem gives.
                tableShapeLine = tableShapeLine51.CreateItem();
                tableShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                tableShapeLine.LineSteppingXInStitches = 0;
                tableShapeLine.LineSteppingYInStitches = 11;
                tableShapeLine.LineSizeXInStitches = 0;
                tableShapeLine.LineSizeYInStitches = 11;
                tableShapeLine.LineSizeXInCm = 0;
                tableShapeLine.LineSizeYInCm = 3.5;
                tableShapeLine.SteppingFactorHandKnitting = 0;
                tableShapeLine.IsDynamicLineFunction = true;
                tableShapeLine.GradingPointKey = Key16.Parse("1321");
                tableShapeLine.Key = Key16.Parse("32100");
                tableShapeLine.ItemColor = new DataColor("#ff40a080");
                tableShapeLine51.AddOrSet(tableShapeLine);

                // Row 32400 repeats 32300 except for LineLocationForMainLine RightHalf, grading
                // point 1324 and its colour; 32300 and 32100 leave the location at its default.
                tableShapeLine = tableShapeLine51.CreateItem();
                tableShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                tableShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
                tableShapeLine.LineSteppingXInStitches = 1;
                tableShapeLine.LineSteppingYInStitches = 30;
                tableShapeLine.SteppingFactor = 3;
                tableShapeLine.LineSizeXInStitches = 3;
                tableShapeLine.LineSizeYInStitches = 92;
                tableShapeLine.LineSizeXInCm = 1;
                tableShapeLine.LineSizeYInCm = 30.5;
                tableShapeLine.SteppingFactorHandKnitting = 0;
                tableShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
                tableShapeLine.IsDynamicLineFunction = true;
                tableShapeLine.GradingPointKey = Key16.Parse("1324");
                tableShapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                tableShapeLine.Key = Key16.Parse("32400");
                tableShapeLine.ItemColor = new DataColor("#ff408080");
                tableShapeLine51.AddOrSet(tableShapeLine);

                // Row 32200 repeats 32100 on the right half, tied to point 1322. Across the four
                // rows, each grading point 1321 to 1324 is used exactly once.
                tableShapeLine = tableShapeLine51.CreateItem();
                tableShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                tableShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
                tableShapeLine.LineSteppingXInStitches = 0;
                tableShapeLine.LineSteppingYInStitches = 11;
                tableShapeLine.LineSizeXInStitches = 0;
                tableShapeLine.LineSizeYInStitches = 11;
                tableShapeLine.LineSizeXInCm = 0;
                tableShapeLine.LineSizeYInCm = 3.5;
                tableShapeLine.SteppingFactorHandKnitting = 0;
                tableShapeLine.IsDynamicLineFunction = true;
                tableShapeLine.GradingPointKey = Key16.Parse("1322");
                tableShapeLine.Key = Key16.Parse("32200");
                tableShapeLine.ItemColor = new DataColor("#ffd09800");
                tableShapeLine51.AddOrSet(tableShapeLine);
            }
            else
            {
                // The Any test used the same predicate, so this FirstOrDefault finds a piece and
                // singleShape is not null unless SingleShapes changed in between.
                var singleShape = shapeSizeM.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 51);
                // The existing piece keeps its dimension, input type and mirror setting; only its
                // line keys and line table are extended.
                var shapeElement = singleShape.BaseShapeElement;

                // nextKey is the first existing line key whose Key is a multiple of 200. For
                // example, 32200 and 32400 qualify (remainder 0), while 32100 and 32300 leave
                // remainder 100. If no key qualifies, FirstOrDefault returns Key16's default, and
                // that value is what InsertShapeLineKey receives.
                var nextKey = shapeElement.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);

                // Both inserts use the nextKey found once above, so inserting 32300 does not move
                // the anchor for 32100; 32400 and 32200 are appended instead.
                shapeElement.InsertShapeLineKey(new Key16(32300), nextKey);
                shapeElement.InsertShapeLineKey(new Key16(32100), nextKey);
                shapeElement.AddShapeLineKey(new Key16(32400));
                shapeElement.AddShapeLineKey(new Key16(32200));

                var tableShapeLine51 = singleShape.TableShapeLine;

                // These four rows equal the ones built for a new piece 51, so any change to a row
                // has to be made in both branches.
                tableShapeLine = tableShapeLine51.CreateItem();
                tableShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                tableShapeLine.LineSteppingXInStitches = 1;
                tableShapeLine.LineSteppingYInStitches = 30;
                tableShapeLine.SteppingFactor = 3;
                tableShapeLine.LineSizeXInStitches = 3;
                tableShapeLine.LineSizeYInStitches = 92;
                tableShapeLine.LineSizeXInCm = 1;
                tableShapeLine.LineSizeYInCm = 30.5;
                tableShapeLine.SteppingFactorHandKnitting = 0;
                tableShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
                tableShapeLine.IsDynamicLineFunction = true;
                tableShapeLine.GradingPointKey = Key16.Parse("1323");
                tableShapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                tableShapeLine.Key = Key16.Parse("32300");
                tableShapeLine.ItemColor = new DataColor("#ff4040e0");
                tableShapeLine51.AddOrSet(tableShapeLine);

                tableShapeLine = tableShapeLine51.CreateItem();
                tableShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                tableShapeLine.LineSteppingXInStitches = 0;
                tableShapeLine.LineSteppingYInStitches = 11;
                tableShapeLine.LineSizeXInStitches = 0;
                tableShapeLine.LineSizeYInStitches = 11;
                tableShapeLine.LineSizeXInCm = 0;
                tableShapeLine.LineSizeYInCm = 3.5;
                tableShapeLine.SteppingFactorHandKnitting = 0;
                tableShapeLine.IsDynamicLineFunction = true;
                tableShapeLine.GradingPointKey = Key16.Parse("1321");
                tableShapeLine.Key = Key16.Parse("32100");
                tableShapeLine.ItemColor = new DataColor("#ff40a080");
                tableShapeLine51.AddOrSet(tableShapeLine);

                tableShapeLine = tableShapeLine51.CreateItem();
                tableShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                tableShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
                tableShapeLine.LineSteppingXInStitches = 1;
                tableShapeLine.LineSteppingYInStitches = 30;
                tableShapeLine.SteppingFactor = 3;
                tableShapeLine.LineSizeXInStitches = 3;
                tableShapeLine.LineSizeYInStitches = 92;
                tableShapeLine.LineSizeXInCm = 1;
                tableShapeLine.LineSizeYInCm = 30.5;
                tableShapeLine.SteppingFactorHandKnitting = 0;
                tableShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
                tableShapeLine.IsDynamicLineFunction = true;
                tableShapeLine.GradingPointKey = Key16.Parse("1324");
                tableShapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                tableShapeLine.Key = Key16.Parse("32400");
                tableShapeLine.ItemColor = new DataColor("#ff408080");
                tableShapeLine51.AddOrSet(tableShapeLine);

                tableShapeLine = tableShapeLine51.CreateItem();
                tableShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                tableShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
                tableShapeLine.LineSteppingXInStitches = 0;
                tableShapeLine.LineSteppingYInStitches = 11;
                tableShapeLine.LineSizeXInStitches = 0;
                tableShapeLine.LineSizeYInStitches = 11;
                tableShapeLine.LineSizeXInCm = 0;
                tableShapeLine.LineSizeYInCm = 3.5;
                tableShapeLine.SteppingFactorHandKnitting = 0;
                tableShapeLine.IsDynamicLineFunction = true;
                tableShapeLine.GradingPointKey = Key16.Parse("1322");
                tableShapeLine.Key = Key16.Parse("32200");
                tableShapeLine.ItemColor = new DataColor("#ffd09800");
                tableShapeLine51.AddOrSet(tableShapeLine);
            }

            // Same check and build for piece 52, using grading points 2321 to 2324 instead of 1321
            // to 1324. The line keys 32300, 32100, 32400 and 32200 are reused because the rows go
            // into piece 52's own TableShapeLine.
            if (!shapeSizeM.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 52))
            {
                var singleShape52 = shapeData.CreateNewSingleShape(shapeSizeM);

                singleShape52.CreateBaseShapeElement();
                singleShape52.SetDimension(150, 187);
                singleShape52.ShapeInputType = ShapeInputType.Grading;
                singleShape52.FabricPieceKey = Key16.Parse("52");

                var shapeElement = singleShape52.BaseShapeElement;

                shapeElement.GeometryMirrorType = MirrorKind.NotMirrored;
                shapeElement.AddShapeLineKey(new Key16(32300));
                shapeElement.AddShapeLineKey(new Key16(32100));
                shapeElement.AddShapeLineKey(new Key16(32400));
                shapeElement.AddShapeLineKey(new Key16(32200));

                var tableShapeLine52 = singleShape52.TableShapeLine;

                // Row 32300 for piece 52 has the same values as for piece 51 but is tied to point
                // 2323; the other three rows follow the same substitution.
                tableShapeLine = tableShapeLine52.CreateItem();
                tableShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                tableShapeLine.LineSteppingXInStitches = 1;
                tableShapeLine.LineSteppingYInStitches = 30;
                tableShapeLine.SteppingFactor = 3;
                tableShapeLine.LineSizeXInStitches = 3;
                tableShapeLine.LineSizeYInStitches = 92;
                tableShapeLine.LineSizeXInCm = 1;
                tableShapeLine.LineSizeYInCm = 30.5;
                tableShapeLine.SteppingFactorHandKnitting = 0;
                tableShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
                tableShapeLine.IsDynamicLineFunction = true;
                tableShapeLine.GradingPointKey = Key16.Parse("2323");
                tableShapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                tableShapeLine.Key = Key16.Parse("32300");
                tableShapeLine.ItemColor = new DataColor("#ff4040e0");
                tableShapeLine52.AddOrSet(tableShapeLine);

                tableShapeLine = tableShapeLine52.CreateItem();
                tableShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                tableShapeLine.LineSteppingXInStitches = 0;
                tableShapeLine.LineSteppingYInStitches = 11;
                tableShapeLine.LineSizeXInStitches = 0;
                tableShapeLine.LineSizeYInStitches = 11;
                tableShapeLine.LineSizeXInCm = 0;
                tableShapeLine.LineSizeYInCm = 3.5;
                tableShapeLine.SteppingFactorHandKnitting = 0;
                tableShapeLine.IsDynamicLineFunction = true;
                tableShapeLine.GradingPointKey = Key16.Parse("2321");
                tableShapeLine.Key = Key16.Parse("32100");
                tableShapeLine.ItemColor = new DataColor("#ff40a080");
                tableShapeLine52.AddOrSet(tableShapeLine);

                tableShapeLine = tableShapeLine52.CreateItem();
                tableShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                tableShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
                tableShapeLine.LineSteppingXInStitches = 1;
                tableShapeLine.LineSteppingYInStitches = 30;
                tableShapeLine.SteppingFactor = 3;
                tableShapeLine.LineSizeXInStitches = 3;
                tableShapeLine.LineSizeYInStitches = 92;
                tableShapeLine.LineSizeXInCm = 1;
                tableShapeLine.LineSizeYInCm = 30.5;
                tableShapeLine.SteppingFactorHandKnitting = 0;
                tableShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
                tableShapeLine.IsDynamicLineFunction = true;
                tableShapeLine.GradingPointKey = Key16.Parse("2324");
                tableShapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                tableShapeLine.Key = Key16.Parse("32400");
                tableShapeLine.ItemColor = new DataColor("#ff408080");
                tableShapeLine52.AddOrSet(tableShapeLine);

                tableShapeLine = tableShapeLine52.CreateItem();
                tableShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                tableShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
                tableShapeLine.LineSteppingXInStitches = 0;
                tableShapeLine.LineSteppingYInStitches = 11;
                tableShapeLine.LineSizeXInStitches = 0;
                tableShapeLine.LineSizeYInStitches = 11;
                tableShapeLine.LineSizeXInCm = 0;
                tableShapeLine.LineSizeYInCm = 3.5;
                tableShapeLine.SteppingFactorHandKnitting = 0;
                tableShapeLine.IsDynamicLineFunction = true;
                tableShapeLine.GradingPointKey = Key16.Parse("2322");
                tableShapeLine.Key = Key16.Parse("32200");
                tableShapeLine.ItemColor = new DataColor("#ffd09800");
                tableShapeLine52.AddOrSet(tableShapeLine);
            }
            else
            {
                // As for piece 51, the preceding Any with the same predicate ensures this lookup
                // finds a piece.
                var singleShape = shapeSizeM.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 52);
                var shapeElement = singleShape.BaseShapeElement;

                // The multiple-of-200 anchor rule is applied to piece 52's own line keys, so the
                // anchor can differ from the one chosen for piece 51.
                var nextKey = shapeElement.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);

                shapeElement.InsertShapeLineKey(new Key16(32300), nextKey);
                shapeElement.InsertShapeLineKey(new Key16(32100), nextKey);
                shapeElement.AddShapeLineKey(new Key16(32400));
                shapeElement.AddShapeLineKey(new Key16(32200));

                var tableShapeLine52 = singleShape.TableShapeLine;

                // These rows must match the new-piece branch for 52; apart from the grading point
                // keys, they must also match both copies for piece 51.
                tableShapeLine = tableShapeLine52.CreateItem();
                tableShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                tableShapeLine.LineSteppingXInStitches = 1;
                tableShapeLine.LineSteppingYInStitches = 30;
                tableShapeLine.SteppingFactor = 3;
                tableShapeLine.LineSizeXInStitches = 3;
                tableShapeLine.LineSizeYInStitches = 92;
                tableShapeLine.LineSizeXInCm = 1;
                tableShapeLine.LineSizeYInCm = 30.5;
                tableShapeLine.SteppingFactorHandKnitting = 0;
                tableShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
                tableShapeLine.IsDynamicLineFunction = true;
                tableShapeLine.GradingPointKey = Key16.Parse("2323");
                tableShapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                tableShapeLine.Key = Key16.Parse("32300");
                tableShapeLine.ItemColor = new DataColor("#ff4040e0");
                tableShapeLine52.AddOrSet(tableShapeLine);

                tableShapeLine = tableShapeLine52.CreateItem();
                tableShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                tableShapeLine.LineSteppingXInStitches = 0;
                tableShapeLine.LineSteppingYInStitches = 11;
                tableShapeLine.LineSizeXInStitches = 0;
                tableShapeLine.LineSizeYInStitches = 11;
                tableShapeLine.LineSizeXInCm = 0;
                tableShapeLine.LineSizeYInCm = 3.5;
                tableShapeLine.SteppingFactorHandKnitting = 0;
                tableShapeLine.IsDynamicLineFunction = true;
                tableShapeLine.GradingPointKey = Key16.Parse("2321");
                tableShapeLine.Key = Key16.Parse("32100");
                tableShapeLine.ItemColor = new DataColor("#ff40a080");
                tableShapeLine52.AddOrSet(tableShapeLine);

                tableShapeLine = tableShapeLine52.CreateItem();
                tableShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                tableShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
                tableShapeLine.LineSteppingXInStitches = 1;
                tableShapeLine.LineSteppingYInStitches = 30;
                tableShapeLine.SteppingFactor = 3;
                tableShapeLine.LineSizeXInStitches = 3;
                tableShapeLine.LineSizeYInStitches = 92;
                tableShapeLine.LineSizeXInCm = 1;
                tableShapeLine.LineSizeYInCm = 30.5;
                tableShapeLine.SteppingFactorHandKnitting = 0;
                tableShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
                tableShapeLine.IsDynamicLineFunction = true;
                tableShapeLine.GradingPointKey = Key16.Parse("2324");
                tableShapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                tableShapeLine.Key = Key16.Parse("32400");
                tableShapeLine.ItemColor = new DataColor("#ff408080");
                tableShapeLine52.AddOrSet(tableShapeLine);

                // The last row, 32200, is on the right half and tied to 2322. After it the method
                // ends, with all results held in shapeData.
                tableShapeLine = tableShapeLine52.CreateItem();
                tableShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                tableShapeLine.LineLocationForMainLine = LineLocation.RightHalf;
                tableShapeLine.LineSteppingXInStitches = 0;
                tableShapeLine.LineSteppingYInStitches = 11;
                tableShapeLine.LineSizeXInStitches = 0;
                tableShapeLine.LineSizeYInStitches = 11;
                tableShapeLine.LineSizeXInCm = 0;
                tableShapeLine.LineSizeYInCm = 3.5;
                tableShapeLine.SteppingFactorHandKnitting = 0;
                tableShapeLine.IsDynamicLineFunction = true;
                tableShapeLine.GradingPointKey = Key16.Parse("2322");
                tableShapeLine.Key = Key16.Parse("32200");
                tableShapeLine.ItemColor = new DataColor("#ffd09800");
                tableShapeLine52.AddOrSet(tableShapeLine);
            }
        }
    }
}
