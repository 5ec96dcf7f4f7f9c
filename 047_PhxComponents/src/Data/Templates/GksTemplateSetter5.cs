using System;
using System.Linq;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.Templates
{
    /// <summary>
    /// GuidAttribute gives this type a fixed identifier, which Type.GUID reports; changing the
    /// string gives the class a different identity wherever that GUID is used.
    /// </summary>
    [System.Runtime.InteropServices.Guid("b9596960-6b6b-4e4b-9a2a-27df22121ebd")]
    public sealed class GksTemplateSetter5 : IGksTemplateSetter
    {
        /// <summary>
        /// Writes into the tables and sizes that shapeData already holds, so shapeData and its
        /// Grading tables must be non-null. Nothing is returned; every result is a side effect on
        /// the collection passed in.
        /// </summary>
        public void SetTemplateData(IShapeCollection shapeData)
        {
            // This GUID must match the ShapeSizeId given to each size-specific dimensioning entry
            // and the Id of the size found or created further down. If they differ, the grading
            // selection would point at a size this template never fills.
            shapeData.Grading.SelectedShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

            var dimensioningTable = shapeData.Grading.TableDimensioning;
            ITableItemRefDimensioning dimensioningItem;

            #region TableDimensioning
            // Item 5051 belongs to fabric piece 51 and measurement 5000. Its size-specific and
            // concrete data are created through the item's own factory methods and attached to the
            // item before the item is stored in the table.
            dimensioningItem = dimensioningTable.CreateItem();
            dimensioningItem.IsHorizontal = true;
            dimensioningItem.FabricPieceKey = Key16.Parse("51");
            dimensioningItem.ShapeTypeControlId = new Guid("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            dimensioningItem.Key = Key16.Parse("5051");
            dimensioningItem.MeasurementKey = Key16.Parse("5000");
            // The base-size entry for 5051 sets no correction values, so CorrectionInCm and
            // CorrectionInStitches keep whatever the factory gives them. Item 5052 below sets 1.5
            // cm and 9 stitches instead.
            var sizeSpecificDimensioningData = dimensioningItem.CreateSizeSpecificDimensioningData();
            sizeSpecificDimensioningData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimensioningItem.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData);
            // 5051
            var concreteDimensioningData = dimensioningItem.CreateConcreteDimensioningData();
            // Each concrete entry names a start and an end grading point plus a factor and an
            // offset. Here the pair is the mirrored points 1321/1322, with factor 1 and offset 0.
            concreteDimensioningData.StartGradingPointKey = Key16.Parse("1321");
            concreteDimensioningData.EndGradingPointKey = Key16.Parse("1322");
            concreteDimensioningData.Factor = 1;
            concreteDimensioningData.Offset = 0;
            dimensioningItem.AddConcreteDimensioningData(concreteDimensioningData);
            // 5051
            concreteDimensioningData = dimensioningItem.CreateConcreteDimensioningData();
            // This is the only one of the three segments for 5051 with a non-zero offset (-4). The
            // pairs 1301/1302 and 1303/1304 are referenced by key only; this method adds no
            // grading points for them.
            concreteDimensioningData.StartGradingPointKey = Key16.Parse("1301");
            concreteDimensioningData.EndGradingPointKey = Key16.Parse("1302");
            concreteDimensioningData.Factor = 1;
            concreteDimensioningData.Offset = -4;
            dimensioningItem.AddConcreteDimensioningData(concreteDimensioningData);
            // 5051
            concreteDimensioningData = dimensioningItem.CreateConcreteDimensioningData();
            concreteDimensioningData.StartGradingPointKey = Key16.Parse("1303");
            concreteDimensioningData.EndGradingPointKey = Key16.Parse("1304");
            concreteDimensioningData.Factor = 1;
            concreteDimensioningData.Offset = 0;
            dimensioningItem.AddConcreteDimensioningData(concreteDimensioningData);
            // The item is stored only after all its sub-entries have been added.
            dimensioningTable.AddOrSet(dimensioningItem);
            // 5052
            dimensioningItem = dimensioningTable.CreateItem();
            dimensioningItem.IsHorizontal = true;
            dimensioningItem.FabricPieceKey = Key16.Parse("52");
            dimensioningItem.ShapeTypeControlId = new Guid("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            dimensioningItem.Key = Key16.Parse("5052");
            dimensioningItem.MeasurementKey = Key16.Parse("5000");
            sizeSpecificDimensioningData = dimensioningItem.CreateSizeSpecificDimensioningData();
            sizeSpecificDimensioningData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecificDimensioningData.CorrectionInCm = 1.5;
            sizeSpecificDimensioningData.CorrectionInStitches = 9;
            dimensioningItem.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData);
            concreteDimensioningData = dimensioningItem.CreateConcreteDimensioningData();
            concreteDimensioningData.StartGradingPointKey = Key16.Parse("2321");
            concreteDimensioningData.EndGradingPointKey = Key16.Parse("2322");
            concreteDimensioningData.Factor = 1;
            concreteDimensioningData.Offset = 0;
            dimensioningItem.AddConcreteDimensioningData(concreteDimensioningData);
            concreteDimensioningData = dimensioningItem.CreateConcreteDimensioningData();
            concreteDimensioningData.StartGradingPointKey = Key16.Parse("2301");
            concreteDimensioningData.EndGradingPointKey = Key16.Parse("2302");
            concreteDimensioningData.Factor = 1;
            concreteDimensioningData.Offset = -4;
            dimensioningItem.AddConcreteDimensioningData(concreteDimensioningData);
            concreteDimensioningData = dimensioningItem.CreateConcreteDimensioningData();
            concreteDimensioningData.StartGradingPointKey = Key16.Parse("2303");
            concreteDimensioningData.EndGradingPointKey = Key16.Parse("2304");
            concreteDimensioningData.Factor = 1;
            concreteDimensioningData.Offset = 0;
            dimensioningItem.AddConcreteDimensioningData(concreteDimensioningData);
            dimensioningTable.AddOrSet(dimensioningItem);
            #endregion

            #region TableGradingPoint
            // Four grading points follow, two per fabric piece. Each point is keyed to the partner
            // it mirrors.
            var gradingPointTable = shapeData.Grading.TableGradingPoint;
            ITableItemRefGradingPoint gradingPointItem;

            // 1321 mirror 1322
            gradingPointItem = gradingPointTable.CreateItem();
            gradingPointItem.FabricPieceKey = Key16.Parse("51");
            // The Mirror dependency on 1321 names 1322, and the entry for 1322 below names 1321.
            // Both halves of a pair are needed for the mirroring to be symmetric, so renaming one
            // key means changing its partner's dependency too.
            var mirroringDependencyRef = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            mirroringDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            mirroringDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("1322");
            gradingPointItem.AddDependency(mirroringDependencyRef);
            // All grading points and dimensioning items in this method share this
            // ShapeTypeControlId.
            gradingPointItem.ShapeTypeControlId = new Guid("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            gradingPointItem.Key = Key16.Parse("1321");
            gradingPointTable.AddOrSet(gradingPointItem);

            // 1322 mirror 1321
            gradingPointItem = gradingPointTable.CreateItem();
            gradingPointItem.FabricPieceKey = Key16.Parse("51");
            mirroringDependencyRef = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            mirroringDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            mirroringDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("1321");
            gradingPointItem.AddDependency(mirroringDependencyRef);
            gradingPointItem.ShapeTypeControlId = new Guid("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            gradingPointItem.Key = Key16.Parse("1322");
            gradingPointTable.AddOrSet(gradingPointItem);

            // 2321 mirror 2322
            gradingPointItem = gradingPointTable.CreateItem();
            // Piece 52 gets the same mirrored pair under keys 2321/2322. Its shape lines and
            // dimensioning item 5052 refer to these keys.
            gradingPointItem.FabricPieceKey = Key16.Parse("52");
            mirroringDependencyRef = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            mirroringDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            mirroringDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("2322");
            gradingPointItem.AddDependency(mirroringDependencyRef);
            gradingPointItem.ShapeTypeControlId = new Guid("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            gradingPointItem.Key = Key16.Parse("2321");
            gradingPointTable.AddOrSet(gradingPointItem);

            // 2322 mirror 2321
            gradingPointItem = gradingPointTable.CreateItem();
            gradingPointItem.FabricPieceKey = Key16.Parse("52");
            mirroringDependencyRef = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            mirroringDependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            mirroringDependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("2321");
            gradingPointItem.AddDependency(mirroringDependencyRef);
            gradingPointItem.ShapeTypeControlId = new Guid("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            gradingPointItem.Key = Key16.Parse("2322");
            gradingPointTable.AddOrSet(gradingPointItem);
            #endregion

            #region TableShapeLine

            #region SkeletonLine

            // FirstOrDefault returns null when no size in ShapeSizes has the template GUID. In
            // that case a size named "M" is created, marked as base and given that GUID, so both
            // later branches work on the same size object.
            var shapeData6010c7e4 = shapeData.ShapeSizes.FirstOrDefault(size =>
                size.Id == new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));
            if (shapeData6010c7e4 == null)
            {
                shapeData6010c7e4 = shapeData.CreateShapeSize("M");
                shapeData6010c7e4.IsBase = true;
                shapeData6010c7e4.Id = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            }

            // The fabric-piece check compares the numeric Key. When piece 51 is absent a complete
            // single shape is built; when it is present, the two template lines are spliced into
            // the existing line list instead.
            if (!shapeData6010c7e4.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 51))
            {
                // A new single shape is given the dimension (150, 187), grading input and no
                // geometry mirroring. Its base shape element lists line keys 32100 and then 32200
                // in that order; each key has a matching row added to the shape's own
                // TableShapeLine below.
                var singleData = shapeData.CreateNewSingleShape(shapeData6010c7e4);
                singleData.CreateBaseShapeElement();
                singleData.SetDimension(150, 187);
                singleData.ShapeInputType = ShapeInputType.Grading;
                singleData.FabricPieceKey = Key16.Parse("51");
                var shapeElementData = singleData.BaseShapeElement;
                shapeElementData.GeometryMirrorType = MirrorKind.None;
                // Line keys are built from integers here, while the table rows below set the same
                // keys through Key16.Parse; both spellings must name the same lines.
                shapeElementData.AddShapeLineKey(new Key16(32100));
                shapeElementData.AddShapeLineKey(new Key16(32200));
                var tableShapeLine = singleData.TableShapeLine;
                ITableItemRefShapeLine shapeLineItem;

                // 32100
                shapeLineItem = tableShapeLine.CreateItem();
                shapeLineItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeLineItem.LineSteppingXInStitches = 0;
                shapeLineItem.LineSteppingYInStitches = 102;
                shapeLineItem.LineSizeXInStitches = 0;
                shapeLineItem.LineSizeYInStitches = 102;
                shapeLineItem.LineSizeXInCm = 0;
                shapeLineItem.LineSizeYInCm = 34;
                shapeLineItem.SteppingFactorHandKnitting = 0;
                // IsDynamicLineFunction and a minimum end-step height of 6 are set the same way on
                // every shape line this method writes.
                shapeLineItem.IsDynamicLineFunction = true;
                shapeLineItem.GradingPointKey = Key16.Parse("1321");
                shapeLineItem.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                shapeLineItem.Key = Key16.Parse("32100");
                shapeLineItem.ItemColor = new DataColor("#ff4040e0");
                tableShapeLine.AddOrSet(shapeLineItem);

                // 32200
                shapeLineItem = tableShapeLine.CreateItem();
                shapeLineItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeLineItem.LineLocationForMainLine = LineLocation.RightHalf;
                shapeLineItem.LineSteppingXInStitches = 0;
                shapeLineItem.LineSteppingYInStitches = 102;
                shapeLineItem.LineSizeXInStitches = 0;
                shapeLineItem.LineSizeYInStitches = 102;
                shapeLineItem.LineSizeXInCm = 0;
                shapeLineItem.LineSizeYInCm = 34;
                shapeLineItem.SteppingFactorHandKnitting = 0;
                shapeLineItem.IsDynamicLineFunction = true;
                shapeLineItem.GradingPointKey = Key16.Parse("1322");
                shapeLineItem.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                shapeLineItem.Key = Key16.Parse("32200");
                shapeLineItem.ItemColor = new DataColor("#ff408080");
                tableShapeLine.AddOrSet(shapeLineItem);
            }
            else
            {
                // This branch runs only when the Any check above found piece 51 in the same
                // collection, so FirstOrDefault returns a shape here and not null.
                var singleData = shapeData6010c7e4.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 51);
                var shapeElementData = singleData.BaseShapeElement;
                // Picks the first existing line key whose numeric value is a multiple of 200. For
                // example, 32200 or 400 qualify, but 32100 does not, because 32100 % 200 = 100. If
                // no key qualifies, the default Key16 value is passed on to InsertShapeLineKey.
                var someNumber = shapeElementData.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
                // Key 32100 is inserted relative to the key found above, with the third argument
                // false. Key 32200 is then appended at the end of the list, so the two new lines
                // do not have to sit next to each other.
                shapeElementData.InsertShapeLineKey(new Key16(32100), someNumber, false);
                shapeElementData.AddShapeLineKey(new Key16(32200));
                // The shape-line rows written here are the same as those in the new-shape branch.
                // These rows appear in four blocks in this method, and any change to a value has
                // to be made in each of them.
                var tableShapeLine = singleData.TableShapeLine;
                ITableItemRefShapeLine shapeLineItem;

                // 32100
                shapeLineItem = tableShapeLine.CreateItem();
                shapeLineItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeLineItem.LineSteppingXInStitches = 0;
                shapeLineItem.LineSteppingYInStitches = 102;
                shapeLineItem.LineSizeXInStitches = 0;
                shapeLineItem.LineSizeYInStitches = 102;
                shapeLineItem.LineSizeXInCm = 0;
                shapeLineItem.LineSizeYInCm = 34;
                shapeLineItem.SteppingFactorHandKnitting = 0;
                shapeLineItem.IsDynamicLineFunction = true;
                shapeLineItem.GradingPointKey = Key16.Parse("1321");
                shapeLineItem.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                shapeLineItem.Key = Key16.Parse("32100");
                shapeLineItem.ItemColor = new DataColor("#ff4040e0");
                tableShapeLine.AddOrSet(shapeLineItem);

                // 32200
                shapeLineItem = tableShapeLine.CreateItem();
                shapeLineItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeLineItem.LineLocationForMainLine = LineLocation.RightHalf;
                shapeLineItem.LineSteppingXInStitches = 0;
                shapeLineItem.LineSteppingYInStitches = 102;
                shapeLineItem.LineSizeXInStitches = 0;
                shapeLineItem.LineSizeYInStitches = 102;
                shapeLineItem.LineSizeXInCm = 0;
                shapeLineItem.LineSizeYInCm = 34;
                shapeLineItem.SteppingFactorHandKnitting = 0;
                shapeLineItem.IsDynamicLineFunction = true;
                shapeLineItem.GradingPointKey = Key16.Parse("1322");
                shapeLineItem.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                shapeLineItem.Key = Key16.Parse("32200");
                shapeLineItem.ItemColor = new DataColor("#ff408080");
                tableShapeLine.AddOrSet(shapeLineItem);
            }

            // Piece 52 goes through the same create-or-extend logic as piece 51, on the same base
            // size. The only differences are its fabric-piece key and grading points 2321/2322.
            if (!shapeData6010c7e4.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 52))
            {
                // The dimension, input type, mirroring and line order of this new shape are the
                // same as for piece 51.
                var singleData = shapeData.CreateNewSingleShape(shapeData6010c7e4);
                singleData.CreateBaseShapeElement();
                singleData.SetDimension(150, 187);
                singleData.ShapeInputType = ShapeInputType.Grading;
                singleData.FabricPieceKey = Key16.Parse("52");
                var shapeElementData = singleData.BaseShapeElement;
                shapeElementData.GeometryMirrorType = MirrorKind.None;
                shapeElementData.AddShapeLineKey(new Key16(32100));
                shapeElementData.AddShapeLineKey(new Key16(32200));
                var tableShapeLine = singleData.TableShapeLine;
                ITableItemRefShapeLine shapeLineItem;

                // 32100
                shapeLineItem = tableShapeLine.CreateItem();
                shapeLineItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeLineItem.LineSteppingXInStitches = 0;
                shapeLineItem.LineSteppingYInStitches = 102;
                shapeLineItem.LineSizeXInStitches = 0;
                shapeLineItem.LineSizeYInStitches = 102;
                shapeLineItem.LineSizeXInCm = 0;
                shapeLineItem.LineSizeYInCm = 34;
                shapeLineItem.SteppingFactorHandKnitting = 0;
                shapeLineItem.IsDynamicLineFunction = true;
                shapeLineItem.GradingPointKey = Key16.Parse("2321");
                shapeLineItem.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                shapeLineItem.Key = Key16.Parse("32100");
                shapeLineItem.ItemColor = new DataColor("#ff4040e0");
                tableShapeLine.AddOrSet(shapeLineItem);

                // 32200
                shapeLineItem = tableShapeLine.CreateItem();
                shapeLineItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeLineItem.LineLocationForMainLine = LineLocation.RightHalf;
                shapeLineItem.LineSteppingXInStitches = 0;
                shapeLineItem.LineSteppingYInStitches = 102;
                shapeLineItem.LineSizeXInStitches = 0;
                shapeLineItem.LineSizeYInStitches = 102;
                shapeLineItem.LineSizeXInCm = 0;
                shapeLineItem.LineSizeYInCm = 34;
                shapeLineItem.SteppingFactorHandKnitting = 0;
                shapeLineItem.IsDynamicLineFunction = true;
                shapeLineItem.GradingPointKey = Key16.Parse("2322");
                shapeLineItem.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                shapeLineItem.Key = Key16.Parse("32200");
                shapeLineItem.ItemColor = new DataColor("#ff408080");
                tableShapeLine.AddOrSet(shapeLineItem);
            }
            else
            {
                // Reached only when piece 52 already exists in this size, so singleData is not
                // null here.
                var singleData = shapeData6010c7e4.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 52);
                var shapeElementData = singleData.BaseShapeElement;
                // Uses the same multiple-of-200 rule as piece 51 to choose where 32100 is
                // inserted. For example, an existing list of 200 and 32200 would select 200.
                var someNumber = shapeElementData.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
                shapeElementData.InsertShapeLineKey(new Key16(32100), someNumber, false);
                // As for piece 51, 32200 is appended after every existing key rather than placed
                // next to 32100.
                shapeElementData.AddShapeLineKey(new Key16(32200));
                var tableShapeLine = singleData.TableShapeLine;
                ITableItemRefShapeLine shapeLineItem;

                // 32100
                shapeLineItem = tableShapeLine.CreateItem();
                shapeLineItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeLineItem.LineSteppingXInStitches = 0;
                shapeLineItem.LineSteppingYInStitches = 102;
                shapeLineItem.LineSizeXInStitches = 0;
                shapeLineItem.LineSizeYInStitches = 102;
                shapeLineItem.LineSizeXInCm = 0;
                shapeLineItem.LineSizeYInCm = 34;
                shapeLineItem.SteppingFactorHandKnitting = 0;
                shapeLineItem.IsDynamicLineFunction = true;
                // These rows repeat the piece 52 rows of the new-shape branch and must stay
                // identical to them.
                shapeLineItem.GradingPointKey = Key16.Parse("2321");
                shapeLineItem.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                shapeLineItem.Key = Key16.Parse("32100");
                shapeLineItem.ItemColor = new DataColor("#ff4040e0");
                tableShapeLine.AddOrSet(shapeLineItem);

                // 32200
                shapeLineItem = tableShapeLine.CreateItem();
                shapeLineItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                shapeLineItem.LineLocationForMainLine = LineLocation.RightHalf;
                shapeLineItem.LineSteppingXInStitches = 0;
                shapeLineItem.LineSteppingYInStitches = 102;
                shapeLineItem.LineSizeXInStitches = 0;
                shapeLineItem.LineSizeYInStitches = 102;
                shapeLineItem.LineSizeXInCm = 0;
                shapeLineItem.LineSizeYInCm = 34;
                shapeLineItem.SteppingFactorHandKnitting = 0;
                shapeLineItem.IsDynamicLineFunction = true;
                shapeLineItem.GradingPointKey = Key16.Parse("2322");
                shapeLineItem.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                shapeLineItem.Key = Key16.Parse("32200");
                shapeLineItem.ItemColor = new DataColor("#ff408080");
                tableShapeLine.AddOrSet(shapeLineItem);
            }
            #endregion

            #endregion
        }
    }
}
