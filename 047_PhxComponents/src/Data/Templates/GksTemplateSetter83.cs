/*
 * Fills a shape collection with a fixed grading template. One measurement, one formula, two
 * dimensioning entries, seven grading points and one fabric piece are each created with their
 * table's CreateItem, configured, and stored with AddOrSet; every one carries the same shape-type
 * control id, and all but the measurement and formula are tied to fabric piece key 65. All
 * size-specific records and the selected size use one shape size id, which is then looked up among
 * the collection's sizes and, when absent, created as base size "M". That size feeds
 * CreateNewSingleShape, and the new shape gets six shape lines and one mark. Keys set in one table
 * are read by others: grading point keys by lines, ranges and the fabric piece, and 8600 and 18100
 * by the dimensioning entries. Changing a key therefore means changing every place that repeats
 * it.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Phx.Components.Data.Templates;

/// <summary>
/// Sealed, stateless implementation of IGksTemplateSetter; the GuidAttribute gives the type the
/// fixed identifier that Type.GUID reports.
/// </summary>
[Guid("2c61ccb8-8cd3-42e4-bc87-8c9269d7a644")]
public sealed class GksTemplateSetter83 : IGksTemplateSetter
{
    /// <summary>
    /// Mutates shapeData in place and returns nothing. The grading tables are filled first. The
    /// single shape is created only after the base size has been found or made, because
    /// CreateNewSingleShape takes that size as its argument.
    /// </summary>
    public void SetTemplateData(IShapeCollection shapeData)
    {
        // This size id string recurs on every size-specific record below and in the base-size
        // lookup, through both Guid.Parse and new Guid. All copies must stay identical, or those
        // records will name a different size than the selected one.
        shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        // Measurement 8600 stores 2 cm for the selected size. Dimensioning entry 8665 reads it
        // through MeasurementKey, so that key must stay in step with the one assigned here.
        ITableRefMeasurement measurementTable = shapeData.Grading.TableMeasurement;
        ITableItemRefMeasurement measurementItem = measurementTable.CreateItem();
        measurementItem.ShapeTypeControlId = Guid.Parse("399f79c6-c7cc-49f2-8640-af0d529c2f1e");
        measurementItem.Key = Key16.Parse("8600");
        measurementItem.Description = "gid:{696bfafc-3a81-4a7b-9ba8-eb0374d95268}";
        // The size-specific record is created from the item, given its size id and length, and
        // then added back to the item. The item itself goes into the table with AddOrSet only
        // after all of its fields are set.
        ISizeSpecificMeasurementOrFormulaData measurementSizeData = measurementItem.CreateSizeSpecificMeasurementOrFormulaData();
        measurementSizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        measurementSizeData.LengthInCm = 2;
        measurementItem.AddSizeSpecificMeasurementOrFormulaData(measurementSizeData);
        measurementTable.AddOrSet(measurementItem);
        ITableRefFormula formulaTable = shapeData.Grading.TableFormula;
        ITableItemRefFormula formulaItem = formulaTable.CreateItem();
        // Worked example: with [M5000]=50, [M5600]=30 and [F17100]=5, the difference is 20. Then
        // (20*20)/4 = 100, plus 5*5 = 125, square root about 11.18, times 2 about 22.36, and times
        // 1.08 about 24.15.
        formulaItem.FormulaExpression = "Sqrt(([M5000]-[M5600])*([M5000]-[M5600])/4+[F17100]*[F17100])*2*1.08";
        // Holds one reference per bracketed token in FormulaExpression, in the same left-to-right
        // order, so there are 6 entries and keys repeat. The flag is true for the M-prefixed
        // tokens and false for the F-prefixed ones. Keep this array in step whenever the
        // expression changes.
        formulaItem.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[6]
        {
            new UsedMeasurementOrFormulaReference(true, new Key16((ushort) 5000)),
            new UsedMeasurementOrFormulaReference(true, new Key16((ushort) 5600)),
            new UsedMeasurementOrFormulaReference(true, new Key16((ushort) 5000)),
            new UsedMeasurementOrFormulaReference(true, new Key16((ushort) 5600)),
            new UsedMeasurementOrFormulaReference(false, new Key16((ushort) 17100)),
            new UsedMeasurementOrFormulaReference(false, new Key16((ushort) 17100))
        };
        formulaItem.ShapeTypeControlId = Guid.Parse("399f79c6-c7cc-49f2-8640-af0d529c2f1e");
        // Key 18100 is the value that dimensioning entry 18165 names as its FormulaKey below.
        formulaItem.Key = Key16.Parse("18100");
        formulaItem.Description = "gid:{e74c07ea-dbbe-4e60-ad16-ed4ab5df3862}";
        ISizeSpecificMeasurementOrFormulaData formulaSizeData = formulaItem.CreateSizeSpecificMeasurementOrFormulaData();
        formulaSizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        formulaSizeData.LengthInCm = -1;
        formulaItem.AddSizeSpecificMeasurementOrFormulaData(formulaSizeData);
        formulaTable.AddOrSet(formulaItem);
        // The first dimensioning entry is marked horizontal, driven by formula 18100, bound to
        // fabric piece 65, and given one size-specific record for the selected size.
        ITableRefDimensioning dimensioningTable = shapeData.Grading.TableDimensioning;
        ITableItemRefDimensioning dimensioningItem = dimensioningTable.CreateItem();
        dimensioningItem.IsHorizontal = true;
        dimensioningItem.FabricPieceKey = Key16.Parse("65");
        dimensioningItem.ShapeTypeControlId = Guid.Parse("399f79c6-c7cc-49f2-8640-af0d529c2f1e");
        dimensioningItem.Key = Key16.Parse("18165");
        dimensioningItem.FormulaKey = Key16.Parse("18100");
        ISizeSpecificDimensioningData formulaDimensioningSizeData = dimensioningItem.CreateSizeSpecificDimensioningData();
        formulaDimensioningSizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        dimensioningItem.AddSizeSpecificDimensioningData(formulaDimensioningSizeData);
        // The first range runs from 15301 to 15302 with factor 1 and offset -4. The second, from
        // 15303 to 15304, uses factor 1 and offset +4, so the two differ only in their points and
        // the sign of the offset. Each range is created from the item and added to it before the
        // item is stored.
        IConcreteDimensioningData firstWidthRange = dimensioningItem.CreateConcreteDimensioningData();
        firstWidthRange.StartGradingPointKey = Key16.Parse("15301");
        firstWidthRange.EndGradingPointKey = Key16.Parse("15302");
        firstWidthRange.Factor = 1;
        firstWidthRange.Offset = -4;
        dimensioningItem.AddConcreteDimensioningData(firstWidthRange);
        IConcreteDimensioningData secondWidthRange = dimensioningItem.CreateConcreteDimensioningData();
        secondWidthRange.StartGradingPointKey = Key16.Parse("15303");
        secondWidthRange.EndGradingPointKey = Key16.Parse("15304");
        secondWidthRange.Factor = 1;
        secondWidthRange.Offset = 4;
        dimensioningItem.AddConcreteDimensioningData(secondWidthRange);
        dimensioningTable.AddOrSet(dimensioningItem);
        // The variable is reused for a second, separate item; the first was already stored by
        // AddOrSet above. This one leaves IsHorizontal unset and is driven by measurement 8600
        // instead of a formula.
        dimensioningItem = dimensioningTable.CreateItem();
        dimensioningItem.FabricPieceKey = Key16.Parse("65");
        dimensioningItem.ShapeTypeControlId = Guid.Parse("399f79c6-c7cc-49f2-8640-af0d529c2f1e");
        dimensioningItem.Key = Key16.Parse("8665");
        dimensioningItem.MeasurementKey = Key16.Parse("8600");
        ISizeSpecificDimensioningData measurementDimensioningSizeData = dimensioningItem.CreateSizeSpecificDimensioningData();
        measurementDimensioningSizeData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        dimensioningItem.AddSizeSpecificDimensioningData(measurementDimensioningSizeData);
        // Both ranges of this entry start at 15301 and share factor 1 and offset -4. They end at
        // 15303 and 15305, the first points of the second and third mirror pairs.
        IConcreteDimensioningData firstHeightRange = dimensioningItem.CreateConcreteDimensioningData();
        firstHeightRange.StartGradingPointKey = Key16.Parse("15301");
        firstHeightRange.EndGradingPointKey = Key16.Parse("15303");
        firstHeightRange.Factor = 1;
        firstHeightRange.Offset = -4;
        dimensioningItem.AddConcreteDimensioningData(firstHeightRange);
        IConcreteDimensioningData secondHeightRange = dimensioningItem.CreateConcreteDimensioningData();
        secondHeightRange.StartGradingPointKey = Key16.Parse("15301");
        secondHeightRange.EndGradingPointKey = Key16.Parse("15305");
        secondHeightRange.Factor = 1;
        secondHeightRange.Offset = -4;
        dimensioningItem.AddConcreteDimensioningData(secondHeightRange);
        dimensioningTable.AddOrSet(dimensioningItem);
        // Point 65470 is placed from the shape's left edge and positioned through 15301. Then come
        // three pairs: 15301/15302, 15303/15304 and 15305/15306. In each pair, every point names
        // its partner as mirrored on the vertical axis.
        ITableRefGradingPoint gradingPointTable = shapeData.Grading.TableGradingPoint;
        ITableItemRefGradingPoint referencePoint = gradingPointTable.CreateItem();
        referencePoint.FabricPieceKey = Key16.Parse("65");
        referencePoint.ShapeTypeControlId = Guid.Parse("399f79c6-c7cc-49f2-8640-af0d529c2f1e");
        referencePoint.OriginKind = OriginKind.FromShapeLeft;
        // A dependency is created from the point with its kind, configured, and then added to that
        // same point.
        IGradingPointDependencyRef referencePointPosition = referencePoint.CreateDependency(GradingPointDependendyKind.Position);
        referencePointPosition.KindPositionGradingPoint = Key16.Parse("15301");
        referencePoint.AddDependency(referencePointPosition);
        referencePoint.Key = Key16.Parse("65470");
        gradingPointTable.AddOrSet(referencePoint);
        ITableItemRefGradingPoint point15301 = gradingPointTable.CreateItem();
        point15301.FabricPieceKey = Key16.Parse("65");
        IGradingPointDependencyRef point15301Mirror = point15301.CreateDependency(GradingPointDependendyKind.Mirror);
        point15301Mirror.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        point15301Mirror.KindMirrorGradingPointMirrored = Key16.Parse("15302");
        point15301.AddDependency(point15301Mirror);
        point15301.ShapeTypeControlId = Guid.Parse("399f79c6-c7cc-49f2-8640-af0d529c2f1e");
        IGradingPointDependencyRef point15301Position = point15301.CreateDependency(GradingPointDependendyKind.Position);
        point15301Position.KindPositionGradingPoint = Key16.Parse("65470");
        point15301.AddDependency(point15301Position);
        point15301.Key = Key16.Parse("15301");
        gradingPointTable.AddOrSet(point15301);
        // Point 15302 and every later point get only a mirror dependency, with no position
        // dependency of their own.
        ITableItemRefGradingPoint point15302 = gradingPointTable.CreateItem();
        point15302.FabricPieceKey = Key16.Parse("65");
        IGradingPointDependencyRef point15302Mirror = point15302.CreateDependency(GradingPointDependendyKind.Mirror);
        point15302Mirror.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        point15302Mirror.KindMirrorGradingPointMirrored = Key16.Parse("15301");
        point15302.AddDependency(point15302Mirror);
        point15302.ShapeTypeControlId = Guid.Parse("399f79c6-c7cc-49f2-8640-af0d529c2f1e");
        point15302.Key = Key16.Parse("15302");
        gradingPointTable.AddOrSet(point15302);
        ITableItemRefGradingPoint point15303 = gradingPointTable.CreateItem();
        point15303.FabricPieceKey = Key16.Parse("65");
        IGradingPointDependencyRef point15303Mirror = point15303.CreateDependency(GradingPointDependendyKind.Mirror);
        point15303Mirror.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        point15303Mirror.KindMirrorGradingPointMirrored = Key16.Parse("15304");
        point15303.AddDependency(point15303Mirror);
        point15303.ShapeTypeControlId = Guid.Parse("399f79c6-c7cc-49f2-8640-af0d529c2f1e");
        point15303.Key = Key16.Parse("15303");
        gradingPointTable.AddOrSet(point15303);
        ITableItemRefGradingPoint point15304 = gradingPointTable.CreateItem();
        point15304.FabricPieceKey = Key16.Parse("65");
        IGradingPointDependencyRef point15304Mirror = point15304.CreateDependency(GradingPointDependendyKind.Mirror);
        point15304Mirror.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        point15304Mirror.KindMirrorGradingPointMirrored = Key16.Parse("15303");
        point15304.AddDependency(point15304Mirror);
        point15304.ShapeTypeControlId = Guid.Parse("399f79c6-c7cc-49f2-8640-af0d529c2f1e");
        point15304.Key = Key16.Parse("15304");
        gradingPointTable.AddOrSet(point15304);
        ITableItemRefGradingPoint point15305 = gradingPointTable.CreateItem();
        point15305.FabricPieceKey = Key16.Parse("65");
        IGradingPointDependencyRef point15305Mirror = point15305.CreateDependency(GradingPointDependendyKind.Mirror);
        point15305Mirror.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        point15305Mirror.KindMirrorGradingPointMirrored = Key16.Parse("15306");
        point15305.AddDependency(point15305Mirror);
        point15305.ShapeTypeControlId = Guid.Parse("399f79c6-c7cc-49f2-8640-af0d529c2f1e");
        point15305.Key = Key16.Parse("15305");
        gradingPointTable.AddOrSet(point15305);
        ITableItemRefGradingPoint point15306 = gradingPointTable.CreateItem();
        point15306.FabricPieceKey = Key16.Parse("65");
        IGradingPointDependencyRef point15306Mirror = point15306.CreateDependency(GradingPointDependendyKind.Mirror);
        point15306Mirror.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        point15306Mirror.KindMirrorGradingPointMirrored = Key16.Parse("15305");
        point15306.AddDependency(point15306Mirror);
        point15306.ShapeTypeControlId = Guid.Parse("399f79c6-c7cc-49f2-8640-af0d529c2f1e");
        point15306.Key = Key16.Parse("15306");
        gradingPointTable.AddOrSet(point15306);
        // Key 65, assigned to this item just before it is stored, is the FabricPieceKey repeated
        // on both dimensioning entries, all seven grading points and the single shape.
        ITableRefFabricPiece fabricPieceTable = shapeData.Grading.TableFabricPiece;
        ITableItemRefFabricPiece fabricPieceItem = fabricPieceTable.CreateItem();
        fabricPieceItem.ShapeKind = SingleShapeKind.ModelFabricPiece;
        fabricPieceItem.PositionAtBody = SingleShapePositionAtBody.OnProcessLevel;
        fabricPieceItem.ShapeTypeControlId = Guid.Parse("399f79c6-c7cc-49f2-8640-af0d529c2f1e");
        // The vertical reference is 15301, the same point that anchors the first shape line and
        // starts the dimensioning ranges.
        fabricPieceItem.VerticalReferenceGradingPointKey = Key16.Parse("15301");
        fabricPieceItem.CountOfPiecesToKnit = 2;
        fabricPieceItem.LinkingRowStitchLengthKey = Key16.Parse("4200");
        fabricPieceItem.LinkingRowPosition = LinkingRowPositionKind.WholeBody;
        // The three UnionKeKeyOrId values here are parsed from fixed id strings and are not
        // referenced anywhere else in this method.
        fabricPieceItem.ProtectionRowsRef.WithCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("8d6a2bf2-dece-45a3-8493-64196981b103");
        fabricPieceItem.ProtectionRowsRef.WithoutCombKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("9d8c9677-002d-48fc-a113-29798caf5d16");
        fabricPieceItem.FillKnittingElementOrNeedleAction = UnionKeKeyOrId.Parse("a1159eba-629b-4cc7-93e3-203586fd1bf1");
        fabricPieceItem.Key = Key16.Parse("65");
        fabricPieceItem.ItemColor = new DataColor("#ff000080");
        fabricPieceItem.Name = "gid:{8bac9c30-8ca1-4ca3-8e73-f2c005edcd32}";
        fabricPieceTable.AddOrSet(fabricPieceItem);
        // Looks for a size with the selected id; Guid.Parse runs inside the predicate once for
        // each size compared. FirstOrDefault yields null when nothing matches, including when
        // ShapeSizes is empty.
        IShapeSizeData baseSize = shapeData.ShapeSizes.FirstOrDefault(size => size.Id == Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));
        // When the size is missing, one named "M" is created, marked as base and given the
        // selected id. It then carries the same id as SelectedShapeSizeId and the size-specific
        // records above.
        if (baseSize == null)
        {
            baseSize = shapeData.CreateShapeSize("M");
            baseSize.IsBase = true;
            baseSize.Id = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        }
        // The new shape is built on the base size that was either found or just created.
        ISingleShapeData singleShape = shapeData.CreateNewSingleShape(baseSize);
        // BaseShapeElement is read only after CreateBaseShapeElement has been called here.
        singleShape.CreateBaseShapeElement();
        singleShape.SetDimension(160, 190);
        singleShape.ShapeInputType = ShapeInputType.Grading;
        singleShape.FabricPieceKey = Key16.Parse("65");
        IShapeElementData baseShapeElement = singleShape.BaseShapeElement;
        baseShapeElement.GeometryMirrorType = MirrorKind.None;
        // Line keys are added left-half first (30100, 30300, 30500), then right-half (30200,
        // 30400, 30600). Each key matches a shape line item created below.
        baseShapeElement.AddShapeLineKey(new Key16((ushort) 30100));
        baseShapeElement.AddShapeLineKey(new Key16((ushort) 30300));
        baseShapeElement.AddShapeLineKey(new Key16((ushort) 30500));
        baseShapeElement.AddShapeLineKey(new Key16((ushort) 30200));
        baseShapeElement.AddShapeLineKey(new Key16((ushort) 30400));
        baseShapeElement.AddShapeLineKey(new Key16((ushort) 30600));
        ITableRefShapeLine shapeLineTable = singleShape.TableShapeLine;
        ITableItemRefShapeLine shapeLineItem = shapeLineTable.CreateItem();
        shapeLineItem.LineSteppingXInStitches = 80;
        shapeLineItem.LineSteppingYInStitches = 0;
        shapeLineItem.LineSizeXInStitches = 80;
        shapeLineItem.LineSizeYInStitches = 0;
        shapeLineItem.LineSizeXInCm = 25;
        shapeLineItem.LineSizeYInCm = 0;
        shapeLineItem.SteppingFactorHandKnitting = 0;
        shapeLineItem.IsDynamicLineFunction = true;
        shapeLineItem.GradingPointKey = Key16.Parse("15301");
        shapeLineItem.Key = Key16.Parse("30100");
        shapeLineItem.ItemColor = new DataColor("#ffe9ae5f");
        shapeLineItem.FadeOut.Width = 0;
        shapeLineItem.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
        shapeLineItem.StitchLengthBorderWidthFront = 0;
        shapeLineItem.StitchLengthBorderWidthRear = 0;
        shapeLineItem.StitchLengthBorderKeyFront = Key16.Empty;
        shapeLineItem.StitchLengthBorderKeyRear = Key16.Empty;
        shapeLineTable.AddOrSet(shapeLineItem);
        // The right-half counterpart of 30100 has the same stepping and sizes but is anchored at
        // the mirrored point 15302.
        shapeLineItem = shapeLineTable.CreateItem();
        shapeLineItem.LineLocationForMainLine = LineLocation.RightHalf;
        shapeLineItem.LineSteppingXInStitches = 80;
        shapeLineItem.LineSteppingYInStitches = 0;
        shapeLineItem.LineSizeXInStitches = 80;
        shapeLineItem.LineSizeYInStitches = 0;
        shapeLineItem.LineSizeXInCm = 25;
        shapeLineItem.LineSizeYInCm = 0;
        shapeLineItem.SteppingFactorHandKnitting = 0;
        shapeLineItem.IsDynamicLineFunction = true;
        shapeLineItem.GradingPointKey = Key16.Parse("15302");
        shapeLineItem.Key = Key16.Parse("30200");
        shapeLineItem.ItemColor = new DataColor("#ffffffa4");
        shapeLineItem.FadeOut.Width = 0;
        shapeLineItem.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
        shapeLineItem.StitchLengthBorderWidthFront = 0;
        shapeLineItem.StitchLengthBorderWidthRear = 0;
        shapeLineItem.StitchLengthBorderKeyFront = Key16.Empty;
        shapeLineItem.StitchLengthBorderKeyRear = Key16.Empty;
        shapeLineTable.AddOrSet(shapeLineItem);
        // The third line spans 8 stitches or 2 cm in Y with no X extent, which is 8/2 = 4 stitches
        // per cm. Unlike the first two lines, it also sets SteppingFactor to 0.
        shapeLineItem = shapeLineTable.CreateItem();
        shapeLineItem.LineSteppingXInStitches = 0;
        shapeLineItem.LineSteppingYInStitches = 0;
        shapeLineItem.SteppingFactor = 0;
        shapeLineItem.LineSizeXInStitches = 0;
        shapeLineItem.LineSizeYInStitches = 8;
        shapeLineItem.LineSizeXInCm = 0;
        shapeLineItem.LineSizeYInCm = 2;
        shapeLineItem.SteppingFactorHandKnitting = 0;
        shapeLineItem.IsDynamicLineFunction = true;
        shapeLineItem.GradingPointKey = Key16.Parse("15303");
        shapeLineItem.Key = Key16.Parse("30300");
        shapeLineItem.ItemColor = new DataColor("#ffb88238");
        shapeLineItem.FadeOut.Width = 0;
        shapeLineItem.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
        shapeLineItem.StitchLengthBorderWidthFront = 0;
        shapeLineItem.StitchLengthBorderWidthRear = 0;
        shapeLineItem.StitchLengthBorderKeyFront = Key16.Empty;
        shapeLineItem.StitchLengthBorderKeyRear = Key16.Empty;
        shapeLineTable.AddOrSet(shapeLineItem);
        // The right-half counterpart of 30300 has identical sizes, anchored at 15304, the mirror
        // partner of 15303.
        shapeLineItem = shapeLineTable.CreateItem();
        shapeLineItem.LineLocationForMainLine = LineLocation.RightHalf;
        shapeLineItem.LineSteppingXInStitches = 0;
        shapeLineItem.LineSteppingYInStitches = 0;
        shapeLineItem.SteppingFactor = 0;
        shapeLineItem.LineSizeXInStitches = 0;
        shapeLineItem.LineSizeYInStitches = 8;
        shapeLineItem.LineSizeXInCm = 0;
        shapeLineItem.LineSizeYInCm = 2;
        shapeLineItem.SteppingFactorHandKnitting = 0;
        shapeLineItem.IsDynamicLineFunction = true;
        shapeLineItem.GradingPointKey = Key16.Parse("15304");
        shapeLineItem.Key = Key16.Parse("30400");
        shapeLineItem.ItemColor = new DataColor("#ff98984b");
        shapeLineItem.FadeOut.Width = 0;
        shapeLineItem.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
        shapeLineItem.StitchLengthBorderWidthFront = 0;
        shapeLineItem.StitchLengthBorderWidthRear = 0;
        shapeLineItem.StitchLengthBorderKeyFront = Key16.Empty;
        shapeLineItem.StitchLengthBorderKeyRear = Key16.Empty;
        shapeLineTable.AddOrSet(shapeLineItem);
        // The fifth line spans -80 stitches or -25 cm in X, the negation of 30100. The X sizes of
        // 30100, 30300 and 30500 therefore sum to zero in both stitches and cm.
        shapeLineItem = shapeLineTable.CreateItem();
        shapeLineItem.LineSteppingXInStitches = 0;
        shapeLineItem.LineSteppingYInStitches = 0;
        shapeLineItem.SteppingFactor = 0;
        shapeLineItem.LineSizeXInStitches = -80;
        shapeLineItem.LineSizeYInStitches = 0;
        shapeLineItem.LineSizeXInCm = -25;
        shapeLineItem.LineSizeYInCm = 0;
        shapeLineItem.SteppingFactorHandKnitting = 0;
        shapeLineItem.IsDynamicLineFunction = true;
        shapeLineItem.GradingPointKey = Key16.Parse("15305");
        shapeLineItem.Key = Key16.Parse("30500");
        shapeLineItem.ItemColor = new DataColor("#ff8c8c46");
        shapeLineItem.FadeOut.Width = 0;
        shapeLineItem.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
        shapeLineItem.StitchLengthBorderWidthFront = 0;
        shapeLineItem.StitchLengthBorderWidthRear = 0;
        shapeLineItem.StitchLengthBorderKeyFront = Key16.Empty;
        shapeLineItem.StitchLengthBorderKeyRear = Key16.Empty;
        shapeLineTable.AddOrSet(shapeLineItem);
        // The right-half counterpart of 30500 has identical negative X sizes, anchored at 15306,
        // the mirror partner of 15305.
        shapeLineItem = shapeLineTable.CreateItem();
        shapeLineItem.LineLocationForMainLine = LineLocation.RightHalf;
        shapeLineItem.LineSteppingXInStitches = 0;
        shapeLineItem.LineSteppingYInStitches = 0;
        shapeLineItem.SteppingFactor = 0;
        shapeLineItem.LineSizeXInStitches = -80;
        shapeLineItem.LineSizeYInStitches = 0;
        shapeLineItem.LineSizeXInCm = -25;
        shapeLineItem.LineSizeYInCm = 0;
        shapeLineItem.SteppingFactorHandKnitting = 0;
        shapeLineItem.IsDynamicLineFunction = true;
        shapeLineItem.GradingPointKey = Key16.Parse("15306");
        shapeLineItem.Key = Key16.Parse("30600");
        shapeLineItem.ItemColor = new DataColor("#ffc0dcc0");
        shapeLineItem.FadeOut.Width = 0;
        shapeLineItem.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
        shapeLineItem.StitchLengthBorderWidthFront = 0;
        shapeLineItem.StitchLengthBorderWidthRear = 0;
        shapeLineItem.StitchLengthBorderKeyFront = Key16.Empty;
        shapeLineItem.StitchLengthBorderKeyRear = Key16.Empty;
        shapeLineTable.AddOrSet(shapeLineItem);
        // The single mark, key 1, sits at reference point 65470. It uses the same OriginKind,
        // FromShapeLeft, that was set on that grading point.
        ITableRefShapeMark shapeMarkTable = singleShape.TableShapeMark;
        ITableItemRefShapeMark shapeMarkItem = shapeMarkTable.CreateItem();
        shapeMarkItem.GradingPointKey = Key16.Parse("65470");
        shapeMarkItem.MarkContentKind = MarkContentKind.KnittingElement;
        shapeMarkItem.OriginPointAllSizes = OriginKind.FromShapeLeft;
        shapeMarkItem.Key = Key16.Parse("1");
        shapeMarkTable.AddOrSet(shapeMarkItem);
    }
}
