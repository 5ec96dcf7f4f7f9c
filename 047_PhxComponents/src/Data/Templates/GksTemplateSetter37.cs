/*
 * Fills a shape collection with one fixed template and returns nothing. It first selects a shape
 * size and adds eight dimensioning entries and eight grading points to the collection's grading
 * tables. It then looks up that size by the same Guid, creating a base size "M" if none matches.
 * Finally it adds four shape-line keys, four shape lines and two shape marks to fabric pieces 51
 * and 52 of that size. Dimensioning entries and shape lines refer to the grading points by key,
 * and two of each piece's lines refer to that piece's marks by key.
 */
namespace Phx.Components.Data.Templates;

using System;
using System.Linq;

using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

/// <summary>
/// GuidAttribute fixes the value returned by typeof(GksTemplateSetter37).GUID, so any code that
/// identifies setters by type GUID gets this constant instead of a generated one.
/// </summary>
[System.Runtime.InteropServices.Guid("c51c967b-f2f4-493e-9b5e-7c8e9ceb44a3")]
public sealed class GksTemplateSetter37 : IGksTemplateSetter
{
	/// <summary>
	/// Every table entry below follows one pattern: create it from its table or parent item, set
	/// its properties, then hand it back with AddOrSet or Add... as the last step. All changes are
	/// made on the shapeData passed in, and the only object created outside a table is the fallback
	/// size.
	/// </summary>
	public void SetTemplateData(IShapeCollection shapeData)
	{
		// The same size Guid literal recurs in every size-specific dimensioning entry and in the
		// size lookup further down. If one copy changes and the others do not, the entries and the
		// looked-up size no longer match the size selected here.
		shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

		// Every dimensioning entry in the first part of the method goes through this single table
		// reference.
		var tableDim = shapeData.Grading.TableDimensioning;

		// One variable serves all eight dimensioning entries. Each block reassigns it from
		// CreateItem before setting any field, so no block edits the entry that the previous block
		// already passed to AddOrSet.
		ITableItemRefDimensioning item;
		item = tableDim.CreateItem();
		item.FabricPieceKey = Key16.Parse("51");
		item.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
		item.Key = Key16.Parse("5551");
		item.MeasurementKey = Key16.Parse("5500");

		// These are declared up front but are first assigned much later: sizeData at the size
		// lookup, key at the anchor search, and lineItem and markItem in the shape-line and
		// shape-mark blocks.
		IShapeSizeData sizeData;
		Key16 key;
		ITableItemRefShapeLine lineItem;
		ITableItemRefShapeMark markItem;
		// The size-specific data ties the entry to the selected size. This entry leaves both
		// corrections at their defaults, unlike entries 5651, 5851 and 16151.
		var sizeItem = item.CreateSizeSpecificDimensioningData();
		sizeItem.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
		item.AddSizeSpecificDimensioningData(sizeItem);
		// The entry measures from grading point 1343 to 1353 with factor 1.0 and offset -4.0. 1353
		// is one of the mirrored points added to the grading-point table below.
		var concreteItem = item.CreateConcreteDimensioningData();
		concreteItem.StartGradingPointKey = Key16.Parse("1343");
		concreteItem.EndGradingPointKey = Key16.Parse("1353");
		concreteItem.Factor = 1.0;
		concreteItem.Offset = -4.0;
		item.AddConcreteDimensioningData(concreteItem);
		// The key literals follow the pattern Key = MeasurementKey + FabricPieceKey: 5500 + 51 =
		// 5551. The next entry follows it too: 5500 + 52 = 5552.
		tableDim.AddOrSet(item);

		// This mirrors the previous entry on piece 52. Its grading points are the piece-51 points
		// plus 1000, so 1343 becomes 2343 and 1353 becomes 2353.
		item = tableDim.CreateItem();
		item.FabricPieceKey = Key16.Parse("52");
		item.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
		item.Key = Key16.Parse("5552");
		item.MeasurementKey = Key16.Parse("5500");
		sizeItem = item.CreateSizeSpecificDimensioningData();
		sizeItem.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
		item.AddSizeSpecificDimensioningData(sizeItem);
		concreteItem = item.CreateConcreteDimensioningData();
		concreteItem.StartGradingPointKey = Key16.Parse("2343");
		concreteItem.EndGradingPointKey = Key16.Parse("2353");
		concreteItem.Factor = 1.0;
		concreteItem.Offset = -4.0;
		item.AddConcreteDimensioningData(concreteItem);
		tableDim.AddOrSet(item);

		item = tableDim.CreateItem();
		// IsHorizontal is set only on entries 5651, 5652 and 16151. The other five keep whatever
		// default CreateItem gives them.
		item.IsHorizontal = true;
		item.FabricPieceKey = Key16.Parse("51");
		item.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
		item.Key = Key16.Parse("5651");
		item.MeasurementKey = Key16.Parse("5600");
		sizeItem = item.CreateSizeSpecificDimensioningData();
		sizeItem.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
		// The correction is given as two separate values, -1.0 cm and -5 stitches. Nothing in this
		// method converts one into the other, so changing one does not update the other.
		sizeItem.CorrectionInCm = -1.0;
		sizeItem.CorrectionInStitches = -5;
		item.AddSizeSpecificDimensioningData(sizeItem);
		concreteItem = item.CreateConcreteDimensioningData();
		// This measures between 1352 and 1351, which the grading-point table makes mirror partners
		// of each other. The offset here is 8.0, while the matching piece-52 entry (2351 to 2352)
		// uses 4.0, so the two pieces are not set up identically.
		concreteItem.StartGradingPointKey = Key16.Parse("1352");
		concreteItem.EndGradingPointKey = Key16.Parse("1351");
		concreteItem.Factor = 1.0;
		concreteItem.Offset = 8.0;
		item.AddConcreteDimensioningData(concreteItem);
		tableDim.AddOrSet(item);

		item = tableDim.CreateItem();
		item.IsHorizontal = true;
		item.FabricPieceKey = Key16.Parse("52");
		item.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
		item.Key = Key16.Parse("5652");
		item.MeasurementKey = Key16.Parse("5600");
		sizeItem = item.CreateSizeSpecificDimensioningData();
		sizeItem.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
		item.AddSizeSpecificDimensioningData(sizeItem);
		concreteItem = item.CreateConcreteDimensioningData();
		concreteItem.StartGradingPointKey = Key16.Parse("2351");
		concreteItem.EndGradingPointKey = Key16.Parse("2352");
		concreteItem.Factor = 1.0;
		concreteItem.Offset = 4.0;
		item.AddConcreteDimensioningData(concreteItem);
		tableDim.AddOrSet(item);

		item = tableDim.CreateItem();
		item.FabricPieceKey = Key16.Parse("51");
		item.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
		item.Key = Key16.Parse("5851");
		item.MeasurementKey = Key16.Parse("5800");
		sizeItem = item.CreateSizeSpecificDimensioningData();
		sizeItem.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
		sizeItem.CorrectionInCm = -0.5;
		sizeItem.CorrectionInStitches = -2;
		item.AddSizeSpecificDimensioningData(sizeItem);
		// Entry 5851 gets two concrete measurements, both starting at 1352 with offset 16.0 but
		// ending at 1364 and 1366. Both are added to the item before the single AddOrSet call.
		concreteItem = item.CreateConcreteDimensioningData();
		concreteItem.StartGradingPointKey = Key16.Parse("1352");
		concreteItem.EndGradingPointKey = Key16.Parse("1364");
		concreteItem.Factor = 1.0;
		concreteItem.Offset = 16.0;
		item.AddConcreteDimensioningData(concreteItem);
		concreteItem = item.CreateConcreteDimensioningData();
		concreteItem.StartGradingPointKey = Key16.Parse("1352");
		concreteItem.EndGradingPointKey = Key16.Parse("1366");
		concreteItem.Factor = 1.0;
		concreteItem.Offset = 16.0;
		item.AddConcreteDimensioningData(concreteItem);
		tableDim.AddOrSet(item);

		item = tableDim.CreateItem();
		item.FabricPieceKey = Key16.Parse("51");
		item.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
		// This entry sets FormulaKey instead of MeasurementKey, and MeasurementKey is left unset.
		// The key pattern still holds: 16900 + 51 = 16951.
		item.Key = Key16.Parse("16951");
		item.FormulaKey = Key16.Parse("16900");
		sizeItem = item.CreateSizeSpecificDimensioningData();
		sizeItem.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
		item.AddSizeSpecificDimensioningData(sizeItem);
		concreteItem = item.CreateConcreteDimensioningData();
		concreteItem.StartGradingPointKey = Key16.Parse("1321");
		concreteItem.EndGradingPointKey = Key16.Parse("1343");
		concreteItem.Factor = 1.0;
		concreteItem.Offset = -3.0;
		item.AddConcreteDimensioningData(concreteItem);
		tableDim.AddOrSet(item);

		item = tableDim.CreateItem();
		item.FabricPieceKey = Key16.Parse("52");
		item.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
		item.Key = Key16.Parse("16952");
		item.FormulaKey = Key16.Parse("16900");
		sizeItem = item.CreateSizeSpecificDimensioningData();
		sizeItem.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
		item.AddSizeSpecificDimensioningData(sizeItem);
		concreteItem = item.CreateConcreteDimensioningData();
		concreteItem.StartGradingPointKey = Key16.Parse("2321");
		concreteItem.EndGradingPointKey = Key16.Parse("2343");
		concreteItem.Factor = 1.0;
		concreteItem.Offset = -3.0;
		item.AddConcreteDimensioningData(concreteItem);
		tableDim.AddOrSet(item);

		// Entry 16151 exists only for piece 51, so there is no 16152 counterpart. It also carries
		// the largest correction in the template, -2.0 cm and -11 stitches.
		item = tableDim.CreateItem();
		item.IsHorizontal = true;
		item.FabricPieceKey = Key16.Parse("51");
		item.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
		item.Key = Key16.Parse("16151");
		item.FormulaKey = Key16.Parse("16100");
		sizeItem = item.CreateSizeSpecificDimensioningData();
		sizeItem.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
		sizeItem.CorrectionInCm = -2.0;
		sizeItem.CorrectionInStitches = -11;
		item.AddSizeSpecificDimensioningData(sizeItem);
		concreteItem = item.CreateConcreteDimensioningData();
		concreteItem.StartGradingPointKey = Key16.Parse("1363");
		concreteItem.EndGradingPointKey = Key16.Parse("1364");
		concreteItem.Factor = 1.0;
		concreteItem.Offset = 5.0;
		item.AddConcreteDimensioningData(concreteItem);
		tableDim.AddOrSet(item);

		// The grading-point table gets eight entries in four mutually mirrored pairs: 1351/1352
		// and 1353/1354 on piece 51, and 2351/2352 and 2353/2354 on piece 52.
		var tableData = shapeData.Grading.TableGradingPoint;

		ITableItemRefGradingPoint item2;
		item2 = tableData.CreateItem();
		item2.FabricPieceKey = Key16.Parse("51");
		// Each point gets one Mirror dependency on the vertical axis that names its partner. 1351
		// names 1352 and 1352 names 1351, so each pair refers to each other in both directions.
		// Key is assigned after the dependency is added but before AddOrSet.
		var depenItem = item2.CreateDependency(GradingPointDependendyKind.Mirror);
		depenItem.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
		depenItem.KindMirrorGradingPointMirrored = Key16.Parse("1352");
		item2.AddDependency(depenItem);
		item2.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
		item2.Key = Key16.Parse("1351");
		tableData.AddOrSet(item2);

		item2 = tableData.CreateItem();
		item2.FabricPieceKey = Key16.Parse("51");
		depenItem = item2.CreateDependency(GradingPointDependendyKind.Mirror);
		depenItem.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
		depenItem.KindMirrorGradingPointMirrored = Key16.Parse("1351");
		item2.AddDependency(depenItem);
		item2.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
		item2.Key = Key16.Parse("1352");
		tableData.AddOrSet(item2);

		item2 = tableData.CreateItem();
		item2.FabricPieceKey = Key16.Parse("51");
		depenItem = item2.CreateDependency(GradingPointDependendyKind.Mirror);
		depenItem.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
		depenItem.KindMirrorGradingPointMirrored = Key16.Parse("1354");
		item2.AddDependency(depenItem);
		item2.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
		item2.Key = Key16.Parse("1353");
		tableData.AddOrSet(item2);

		item2 = tableData.CreateItem();
		item2.FabricPieceKey = Key16.Parse("51");
		depenItem = item2.CreateDependency(GradingPointDependendyKind.Mirror);
		depenItem.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
		depenItem.KindMirrorGradingPointMirrored = Key16.Parse("1353");
		item2.AddDependency(depenItem);
		item2.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
		item2.Key = Key16.Parse("1354");
		tableData.AddOrSet(item2);

		item2 = tableData.CreateItem();
		item2.FabricPieceKey = Key16.Parse("52");
		depenItem = item2.CreateDependency(GradingPointDependendyKind.Mirror);
		depenItem.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
		depenItem.KindMirrorGradingPointMirrored = Key16.Parse("2352");
		item2.AddDependency(depenItem);
		item2.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
		item2.Key = Key16.Parse("2351");
		tableData.AddOrSet(item2);

		item2 = tableData.CreateItem();
		item2.FabricPieceKey = Key16.Parse("52");
		depenItem = item2.CreateDependency(GradingPointDependendyKind.Mirror);
		depenItem.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
		depenItem.KindMirrorGradingPointMirrored = Key16.Parse("2351");
		item2.AddDependency(depenItem);
		item2.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
		item2.Key = Key16.Parse("2352");
		tableData.AddOrSet(item2);

		item2 = tableData.CreateItem();
		item2.FabricPieceKey = Key16.Parse("52");
		depenItem = item2.CreateDependency(GradingPointDependendyKind.Mirror);
		depenItem.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
		depenItem.KindMirrorGradingPointMirrored = Key16.Parse("2354");
		item2.AddDependency(depenItem);
		item2.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
		item2.Key = Key16.Parse("2353");
		tableData.AddOrSet(item2);

		item2 = tableData.CreateItem();
		item2.FabricPieceKey = Key16.Parse("52");
		depenItem = item2.CreateDependency(GradingPointDependendyKind.Mirror);
		depenItem.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
		depenItem.KindMirrorGradingPointMirrored = Key16.Parse("2353");
		item2.AddDependency(depenItem);
		item2.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
		item2.Key = Key16.Parse("2354");
		tableData.AddOrSet(item2);

		// The size is looked up by the Guid selected at the start. If none matches, a base size
		// "M" is created and given that same Guid, so the rest of the method works on the selected
		// size either way.
		sizeData = shapeData.ShapeSizes.FirstOrDefault(size => size.Id == Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));
		if (sizeData == null)
		{
			sizeData = shapeData.CreateShapeSize("M");
			sizeData.IsBase = true;
			sizeData.Id = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
		}

		// Piece 51 must already be in this size's SingleShapes. If it is not, FirstOrDefault
		// returns null and reading BaseShapeElement throws NullReferenceException.
		var shapeSingle = sizeData.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 51);
		var shapeEle = shapeSingle.BaseShapeElement;
		// The anchor is the first existing key whose value is a multiple of 200, and it is looked
		// up before any key below is added. Of the keys added below, 35200 and 35400 are also
		// multiples of 200 (35200 = 176 × 200), while 35100 and 35300 leave a remainder of 100.
		key = shapeEle.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
		// Both inserts use the same anchor, so swapping these two calls changes the relative order
		// of 35300 and 35100. After them, 35400 and then 35200 are appended.
		shapeEle.InsertShapeLineKey(new Key16(35300), key);
		shapeEle.InsertShapeLineKey(new Key16(35100), key);
		shapeEle.AddShapeLineKey(new Key16(35400));
		shapeEle.AddShapeLineKey(new Key16(35200));

		// Piece 51's line table gets four entries whose keys match the four keys just placed in
		// the base shape element.
		var tableShapeLine = shapeSingle.TableShapeLine;
		lineItem = tableShapeLine.CreateItem();
		lineItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
		lineItem.LineSteppingXInStitches = 10;
		lineItem.LineSteppingYInStitches = 0;
		lineItem.LineSizeXInStitches = 0;
		lineItem.LineSizeYInStitches = 10;
		lineItem.LineSizeXInCm = 0.0;
		lineItem.LineSizeYInCm = 3.0;
		lineItem.SteppingFactorHandKnitting = 0;
		lineItem.IsDynamicLineFunction = true;
		lineItem.GradingPointKey = Key16.Parse("1353");
		lineItem.AddShapeMarkKey(new Key16(10001));
		lineItem.Key = Key16.Parse("35300");
		lineItem.ItemColor = new DataColor("#ffc04000");
		tableShapeLine.AddOrSet(lineItem);
		lineItem = tableShapeLine.CreateItem();
		lineItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
		lineItem.LineLocationForMainLine = LineLocation.RightHalf;
		lineItem.LineSteppingXInStitches = 10;
		lineItem.LineSteppingYInStitches = 0;
		lineItem.LineSizeXInStitches = 0;
		lineItem.LineSizeYInStitches = 10;
		lineItem.LineSizeXInCm = 0.0;
		lineItem.LineSizeYInCm = 3.0;
		lineItem.SteppingFactorHandKnitting = 0;
		lineItem.IsDynamicLineFunction = true;
		lineItem.GradingPointKey = Key16.Parse("1354");
		lineItem.AddShapeMarkKey(new Key16(10002));
		lineItem.Key = Key16.Parse("35400");
		lineItem.ItemColor = new DataColor("#ff8c632b");
		tableShapeLine.AddOrSet(lineItem);
		lineItem = tableShapeLine.CreateItem();
		lineItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
		lineItem.LineSteppingXInStitches = 0;
		lineItem.LineSteppingYInStitches = 0;
		lineItem.SteppingFactor = 0;
		lineItem.LineSizeXInStitches = -36;
		lineItem.LineSizeYInStitches = 9;
		lineItem.LineSizeXInCm = -12.0;
		lineItem.LineSizeYInCm = 3.0;
		lineItem.SteppingFactorHandKnitting = 0;
		lineItem.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
		lineItem.GradingPointKey = Key16.Parse("1351");
		lineItem.Key = Key16.Parse("35100");
		lineItem.ItemColor = new DataColor("#ff80c0c0");
		tableShapeLine.AddOrSet(lineItem);
		lineItem = tableShapeLine.CreateItem();
		lineItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
		lineItem.LineLocationForMainLine = LineLocation.RightHalf;
		lineItem.LineSteppingXInStitches = 0;
		lineItem.LineSteppingYInStitches = 0;
		lineItem.SteppingFactor = 0;
		lineItem.LineSizeXInStitches = -36;
		lineItem.LineSizeYInStitches = 9;
		lineItem.LineSizeXInCm = -12.0;
		lineItem.LineSizeYInCm = 3.0;
		lineItem.SteppingFactorHandKnitting = 0;
		lineItem.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
		lineItem.GradingPointKey = Key16.Parse("1352");
		lineItem.Key = Key16.Parse("35200");
		lineItem.ItemColor = new DataColor("#ffff40c0");
		tableShapeLine.AddOrSet(lineItem);

		var tableShapeMark = shapeSingle.TableShapeMark;
		markItem = tableShapeMark.CreateItem();
		markItem.ShapeMarkKind = ShapeMarkKind.LineDependend;
		markItem.PositionAtShapeLine = ShapeMarkLinePos.AtStartPosition;
		// The knitting element is parsed from a string whose last part is NotMirrored. The second
		// mark uses the same string ending in Mirrored, negates both offsets (0.3 becomes -0.3 and
		// 1 becomes -1), and anchors at RightBottom instead of LeftBottom.
		markItem.KnittingElement = UnionKeKeyOrId.Parse("33ca440a-b14d-4e6c-bfa8-f76d693e2642;;NotMirrored");
		markItem.OffsetInUnitAtShapeLine = new Position<double>(0.3, 0.0);
		markItem.GradingPointKey = Key16.Parse("0");
		markItem.OffsetInStitchesAtShapeLine = new Position<int>(1, 0);
		markItem.Key = Key16.Parse("10001");
		markItem.Alignment = ShapeSideAnchor.LeftBottom;
		tableShapeMark.AddOrSet(markItem);
		markItem = tableShapeMark.CreateItem();
		markItem.ShapeMarkKind = ShapeMarkKind.LineDependend;
		markItem.PositionAtShapeLine = ShapeMarkLinePos.AtStartPosition;
		markItem.KnittingElement = UnionKeKeyOrId.Parse("33ca440a-b14d-4e6c-bfa8-f76d693e2642;;Mirrored");
		markItem.OffsetInUnitAtShapeLine = new Position<double>(-0.3, 0.0);
		markItem.GradingPointKey = Key16.Parse("0");
		markItem.OffsetInStitchesAtShapeLine = new Position<int>(-1, 0);
		markItem.Key = Key16.Parse("10002");
		markItem.Alignment = ShapeSideAnchor.RightBottom;
		tableShapeMark.AddOrSet(markItem);

		// The same steps are repeated on piece 52, which must also exist or the next line throws.
		// The anchor search runs again on piece 52's own element, so its anchor can differ from
		// piece 51's.
		shapeSingle = sizeData.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 52);
		shapeEle = shapeSingle.BaseShapeElement;
		key = shapeEle.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
		shapeEle.InsertShapeLineKey(new Key16(35300), key);
		shapeEle.InsertShapeLineKey(new Key16(35100), key);
		shapeEle.AddShapeLineKey(new Key16(35400));
		shapeEle.AddShapeLineKey(new Key16(35200));

		tableShapeLine = shapeSingle.TableShapeLine;
		lineItem = tableShapeLine.CreateItem();
		lineItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
		lineItem.LineSteppingXInStitches = 0;
		lineItem.LineSteppingYInStitches = 0;
		lineItem.LineSizeXInStitches = 0;
		lineItem.LineSizeYInStitches = 10;
		lineItem.LineSizeXInCm = 0.0;
		lineItem.LineSizeYInCm = 3.0;
		lineItem.SteppingFactorHandKnitting = 0;
		lineItem.IsDynamicLineFunction = true;
		lineItem.GradingPointKey = Key16.Parse("2353");
		lineItem.AddShapeMarkKey(new Key16(10001));
		lineItem.Key = Key16.Parse("35300");
		lineItem.ItemColor = new DataColor("#ffc04000");
		tableShapeLine.AddOrSet(lineItem);
		lineItem = tableShapeLine.CreateItem();
		lineItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
		lineItem.LineLocationForMainLine = LineLocation.RightHalf;
		lineItem.LineSteppingXInStitches = 0;
		lineItem.LineSteppingYInStitches = 0;
		lineItem.LineSizeXInStitches = 0;
		lineItem.LineSizeYInStitches = 10;
		lineItem.LineSizeXInCm = 0.0;
		lineItem.LineSizeYInCm = 3.0;
		lineItem.SteppingFactorHandKnitting = 0;
		lineItem.IsDynamicLineFunction = true;
		lineItem.GradingPointKey = Key16.Parse("2354");
		lineItem.AddShapeMarkKey(new Key16(10002));
		lineItem.Key = Key16.Parse("35400");
		lineItem.ItemColor = new DataColor("#ff8c632b");
		tableShapeLine.AddOrSet(lineItem);
		lineItem = tableShapeLine.CreateItem();
		lineItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
		lineItem.LineSteppingXInStitches = 0;
		lineItem.LineSteppingYInStitches = 0;
		lineItem.SteppingFactor = 0;
		lineItem.LineSizeXInStitches = -36;
		lineItem.LineSizeYInStitches = 9;
		lineItem.LineSizeXInCm = -12.0;
		lineItem.LineSizeYInCm = 3.0;
		lineItem.SteppingFactorHandKnitting = 0;
		lineItem.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
		lineItem.GradingPointKey = Key16.Parse("2351");
		lineItem.Key = Key16.Parse("35100");
		lineItem.ItemColor = new DataColor("#ff80c0c0");
		tableShapeLine.AddOrSet(lineItem);
		lineItem = tableShapeLine.CreateItem();
		lineItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
		lineItem.LineLocationForMainLine = LineLocation.RightHalf;
		lineItem.LineSteppingXInStitches = 0;
		lineItem.LineSteppingYInStitches = 0;
		lineItem.SteppingFactor = 0;
		lineItem.LineSizeXInStitches = -36;
		lineItem.LineSizeYInStitches = 9;
		lineItem.LineSizeXInCm = -12.0;
		lineItem.LineSizeYInCm = 3.0;
		lineItem.SteppingFactorHandKnitting = 0;
		lineItem.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
		lineItem.GradingPointKey = Key16.Parse("2352");
		lineItem.Key = Key16.Parse("35200");
		lineItem.ItemColor = new DataColor("#ffff40c0");
		tableShapeLine.AddOrSet(lineItem);

		tableShapeMark = shapeSingle.TableShapeMark;
		markItem = tableShapeMark.CreateItem();
		markItem.ShapeMarkKind = ShapeMarkKind.LineDependend;
		markItem.PositionAtShapeLine = ShapeMarkLinePos.AtStartPosition;
		markItem.KnittingElement = UnionKeKeyOrId.Parse("33ca440a-b14d-4e6c-bfa8-f76d693e2642;;NotMirrored");
		markItem.OffsetInUnitAtShapeLine = new Position<double>(0.3, 0.0);
		markItem.GradingPointKey = Key16.Parse("0");
		markItem.OffsetInStitchesAtShapeLine = new Position<int>(1, 0);
		markItem.Key = Key16.Parse("10001");
		markItem.Alignment = ShapeSideAnchor.LeftBottom;
		tableShapeMark.AddOrSet(markItem);
		markItem = tableShapeMark.CreateItem();
		markItem.ShapeMarkKind = ShapeMarkKind.LineDependend;
		markItem.PositionAtShapeLine = ShapeMarkLinePos.AtStartPosition;
		markItem.KnittingElement = UnionKeKeyOrId.Parse("33ca440a-b14d-4e6c-bfa8-f76d693e2642;;Mirrored");
		markItem.OffsetInUnitAtShapeLine = new Position<double>(-0.3, 0.0);
		markItem.GradingPointKey = Key16.Parse("0");
		markItem.OffsetInStitchesAtShapeLine = new Position<int>(-1, 0);
		markItem.Key = Key16.Parse("10002");
		markItem.Alignment = ShapeSideAnchor.RightBottom;
		tableShapeMark.AddOrSet(markItem);
	}
}
