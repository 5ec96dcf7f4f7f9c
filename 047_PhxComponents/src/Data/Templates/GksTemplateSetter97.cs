/*
 * Fills an IShapeCollection with a fixed template of two fabric pieces, 51 and 52, each outlined
 * by four shape lines that are tied to grading points and dimensioning entries. It selects the
 * template size by Guid, adds six dimensioning entries and eight mirrored grading points to the
 * Grading tables, then finds or creates that size. For each piece it then builds a new single
 * shape or adds the four lines to the existing one. The parts are linked only by shared values:
 * grading point Keys, shape line Keys and one size Guid, so a change to any of them must be
 * repeated wherever it appears.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xaml;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.Templates;

/// <summary>
/// The IGksTemplateSetter for the shape template.
/// </summary>
[Guid("0BFAE4E1-15AC-4574-A7FB-30F75DD68576")]
public sealed class GksTemplateSetter97 : IGksTemplateSetter
{
	/// <summary>
	/// Sets the values in <see cref="IShapeCollection" />
	/// </summary>
	/// <param name="shapeData">The shape data to set the values.</param>
	public void SetTemplateData(IShapeCollection shapeData)
	{
		// Stores the template's shape size Guid as the selected size before that size is looked up
		// or created further down. The same Guid string appears in every size-specific
		// dimensioning entry and in the shape size lookup and creation, so all copies must change
		// together or the selection and the dimensioning will point at a size the template does
		// not create.
		shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

		#region Setting for TableDimensioning

		// Six dimensioning entries follow, three per fabric piece. In this data each entry's Key
		// is its MeasurementKey plus its FabricPieceKey, for example 5000 + 51 = 5051 and 8900 +
		// 52 = 8952. Every StartGradingPointKey and EndGradingPointKey refers to a grading point
		// Key by value.
		var tableDimensioning = shapeData.Grading.TableDimensioning;
		// setting for item 1

		var newItem = tableDimensioning.CreateItem();
		newItem.IsHorizontal = true;
		// FabricPieceKey 51 ties this entry to the first fabric piece, whose single shape is built
		// or extended further down.
		newItem.FabricPieceKey = Key16.Parse("51");
		newItem.ShapeTypeControlId = Guid.Parse("0E56A142-AFFB-47D9-A11E-4EF98D9C9AF7");
		newItem.Key = Key16.Parse("5051");
		newItem.MeasurementKey = Key16.Parse("5000");
		// The size-specific part links the entry to the template shape size through the same Guid
		// as the selection above. For piece 51 no correction is set, so the values
		// CreateSizeSpecificDimensioningData gives are kept.
		var dimensioningSizeSpecificData = newItem.CreateSizeSpecificDimensioningData();
		dimensioningSizeSpecificData.ShapeSizeId = new("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
		newItem.AddSizeSpecificDimensioningData(dimensioningSizeSpecificData);
		// Two concrete segments are attached, each running between one mirrored pair of grading
		// points: 1321 to 1322 and 1323 to 1324. Both use a factor of 1.0 and no offset. Each
		// segment gets its own object from CreateConcreteDimensioningData, and the variable is
		// reassigned only after the previous object has been added.
		var concreteDimensioningData = newItem.CreateConcreteDimensioningData();
		concreteDimensioningData.StartGradingPointKey = Key16.Parse("1321");
		concreteDimensioningData.EndGradingPointKey = Key16.Parse("1322");
		concreteDimensioningData.Factor = 1.0;
		concreteDimensioningData.Offset = 0.0;
		newItem.AddConcreteDimensioningData(concreteDimensioningData);
		concreteDimensioningData = newItem.CreateConcreteDimensioningData();
		concreteDimensioningData.StartGradingPointKey = Key16.Parse("1323");
		concreteDimensioningData.EndGradingPointKey = Key16.Parse("1324");
		concreteDimensioningData.Factor = 1.0;
		concreteDimensioningData.Offset = 0.0;
		newItem.AddConcreteDimensioningData(concreteDimensioningData);
		tableDimensioning.AddOrSet(newItem);

		// setting for item 2

		newItem = tableDimensioning.CreateItem();
		newItem.IsHorizontal = true;
		// Entry 2 repeats entry 1 for fabric piece 52. Its Key is 5000 + 52, and its segments use
		// the 23xx grading points that belong to piece 52 instead of the 13xx ones.
		newItem.FabricPieceKey = Key16.Parse("52");
		newItem.ShapeTypeControlId = Guid.Parse("0E56A142-AFFB-47D9-A11E-4EF98D9C9AF7");
		newItem.Key = Key16.Parse("5052");
		newItem.MeasurementKey = Key16.Parse("5000");
		dimensioningSizeSpecificData = newItem.CreateSizeSpecificDimensioningData();
		dimensioningSizeSpecificData.ShapeSizeId = new("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
		// Only the piece 52 entries, 2 and 4, carry a correction of 1.5 cm and 9 stitches. The two
		// values are set independently, so changing one here does not update the other.
		dimensioningSizeSpecificData.CorrectionInCm = 1.5;
		dimensioningSizeSpecificData.CorrectionInStitches = 9;
		newItem.AddSizeSpecificDimensioningData(dimensioningSizeSpecificData);
		concreteDimensioningData = newItem.CreateConcreteDimensioningData();
		concreteDimensioningData.StartGradingPointKey = Key16.Parse("2321");
		concreteDimensioningData.EndGradingPointKey = Key16.Parse("2322");
		concreteDimensioningData.Factor = 1.0;
		concreteDimensioningData.Offset = 0.0;
		newItem.AddConcreteDimensioningData(concreteDimensioningData);
		concreteDimensioningData = newItem.CreateConcreteDimensioningData();
		concreteDimensioningData.StartGradingPointKey = Key16.Parse("2323");
		concreteDimensioningData.EndGradingPointKey = Key16.Parse("2324");
		concreteDimensioningData.Factor = 1.0;
		concreteDimensioningData.Offset = 0.0;
		newItem.AddConcreteDimensioningData(concreteDimensioningData);
		tableDimensioning.AddOrSet(newItem);

		// setting for item 3

		newItem = tableDimensioning.CreateItem();
		newItem.IsHorizontal = true;
		newItem.FabricPieceKey = Key16.Parse("51");
		newItem.ShapeTypeControlId = Guid.Parse("0E56A142-AFFB-47D9-A11E-4EF98D9C9AF7");
		// Entry 3 uses fabric piece 51 again but a different MeasurementKey, 6100, which gives Key
		// 6100 + 51 = 6151.
		newItem.Key = Key16.Parse("6151");
		newItem.MeasurementKey = Key16.Parse("6100");
		dimensioningSizeSpecificData = newItem.CreateSizeSpecificDimensioningData();
		dimensioningSizeSpecificData.ShapeSizeId = new("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
		newItem.AddSizeSpecificDimensioningData(dimensioningSizeSpecificData);
		concreteDimensioningData = newItem.CreateConcreteDimensioningData();
		// This entry measures between 1301 and 1302 and between 1303 and 1304, rather than the
		// 132x points used by entry 1. Only the first segment gets an offset, -4.0, and both keep
		// factor 1.0.
		concreteDimensioningData.StartGradingPointKey = Key16.Parse("1301");
		concreteDimensioningData.EndGradingPointKey = Key16.Parse("1302");
		concreteDimensioningData.Factor = 1.0;
		concreteDimensioningData.Offset = -4.0;
		newItem.AddConcreteDimensioningData(concreteDimensioningData);
		concreteDimensioningData = newItem.CreateConcreteDimensioningData();
		concreteDimensioningData.StartGradingPointKey = Key16.Parse("1303");
		concreteDimensioningData.EndGradingPointKey = Key16.Parse("1304");
		concreteDimensioningData.Factor = 1.0;
		concreteDimensioningData.Offset = 0.0;
		newItem.AddConcreteDimensioningData(concreteDimensioningData);
		tableDimensioning.AddOrSet(newItem);

		// setting for item 4

		newItem = tableDimensioning.CreateItem();
		newItem.IsHorizontal = true;
		newItem.FabricPieceKey = Key16.Parse("52");
		newItem.ShapeTypeControlId = Guid.Parse("0E56A142-AFFB-47D9-A11E-4EF98D9C9AF7");
		newItem.Key = Key16.Parse("6152");
		newItem.MeasurementKey = Key16.Parse("6100");
		dimensioningSizeSpecificData = newItem.CreateSizeSpecificDimensioningData();
		dimensioningSizeSpecificData.ShapeSizeId = new("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
		dimensioningSizeSpecificData.CorrectionInCm = 1.5;
		dimensioningSizeSpecificData.CorrectionInStitches = 9;
		newItem.AddSizeSpecificDimensioningData(dimensioningSizeSpecificData);
		concreteDimensioningData = newItem.CreateConcreteDimensioningData();
		// Entry 4 is entry 3 for piece 52. It uses the 230x points, the same -4.0 offset on the
		// first segment only, and the same correction as entry 2.
		concreteDimensioningData.StartGradingPointKey = Key16.Parse("2301");
		concreteDimensioningData.EndGradingPointKey = Key16.Parse("2302");
		concreteDimensioningData.Factor = 1.0;
		concreteDimensioningData.Offset = -4.0;
		newItem.AddConcreteDimensioningData(concreteDimensioningData);
		concreteDimensioningData = newItem.CreateConcreteDimensioningData();
		concreteDimensioningData.StartGradingPointKey = Key16.Parse("2303");
		concreteDimensioningData.EndGradingPointKey = Key16.Parse("2304");
		concreteDimensioningData.Factor = 1.0;
		concreteDimensioningData.Offset = 0.0;
		newItem.AddConcreteDimensioningData(concreteDimensioningData);
		tableDimensioning.AddOrSet(newItem);

		// setting for item 5

		newItem = tableDimensioning.CreateItem();
		// Entries 5 and 6 do not set IsHorizontal, so they keep whatever value CreateItem gives.
		// Entries 1 to 4, by contrast, set it to true.
		newItem.FabricPieceKey = Key16.Parse("51");
		newItem.ShapeTypeControlId = Guid.Parse("0E56A142-AFFB-47D9-A11E-4EF98D9C9AF7");
		newItem.Key = Key16.Parse("8951");
		newItem.MeasurementKey = Key16.Parse("8900");
		dimensioningSizeSpecificData = newItem.CreateSizeSpecificDimensioningData();
		dimensioningSizeSpecificData.ShapeSizeId = new("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
		newItem.AddSizeSpecificDimensioningData(dimensioningSizeSpecificData);
		// A single segment runs from 1324 to 1322, so it spans points from the two different
		// mirrored pairs rather than within one pair. Its offset is +4.0, the opposite sign of the
		// offset in entries 3 and 4.
		concreteDimensioningData = newItem.CreateConcreteDimensioningData();
		concreteDimensioningData.StartGradingPointKey = Key16.Parse("1324");
		concreteDimensioningData.EndGradingPointKey = Key16.Parse("1322");
		concreteDimensioningData.Factor = 1.0;
		concreteDimensioningData.Offset = 4.0;
		newItem.AddConcreteDimensioningData(concreteDimensioningData);
		tableDimensioning.AddOrSet(newItem);

		// setting for item 6

		newItem = tableDimensioning.CreateItem();
		newItem.FabricPieceKey = Key16.Parse("52");
		newItem.ShapeTypeControlId = Guid.Parse("0E56A142-AFFB-47D9-A11E-4EF98D9C9AF7");
		newItem.Key = Key16.Parse("8952");
		newItem.MeasurementKey = Key16.Parse("8900");
		dimensioningSizeSpecificData = newItem.CreateSizeSpecificDimensioningData();
		dimensioningSizeSpecificData.ShapeSizeId = new("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
		newItem.AddSizeSpecificDimensioningData(dimensioningSizeSpecificData);
		concreteDimensioningData = newItem.CreateConcreteDimensioningData();
		// Entry 6 is entry 5 for piece 52: the same MeasurementKey 8900, Key 8952, and a single
		// segment from 2324 to 2322 with offset 4.0.
		concreteDimensioningData.StartGradingPointKey = Key16.Parse("2324");
		concreteDimensioningData.EndGradingPointKey = Key16.Parse("2322");
		concreteDimensioningData.Factor = 1.0;
		concreteDimensioningData.Offset = 4.0;
		newItem.AddConcreteDimensioningData(concreteDimensioningData);
		tableDimensioning.AddOrSet(newItem);

		#endregion
		#region Setting for GradingPoint

		// Eight grading points follow, four per fabric piece, in pairs mirrored on the vertical
		// axis: 1321 with 1322 and 1323 with 1324 for piece 51, and 2321 with 2322 and 2323 with
		// 2324 for piece 52. Each point names its partner and the partner names it back. A changed
		// key must therefore be updated in both items of the pair, in the dimensioning entries and
		// in the shape lines' GradingPointKey.
		var tableGradingPoint = shapeData.Grading.TableGradingPoint;
		// setting for item 1

		var gradingPointItem = tableGradingPoint.CreateItem();
		// Each grading point is given its mirror dependency, ShapeTypeControlId and Key before it
		// is passed to AddOrSet. The gradingPointItem and gradingRef variables are reused for
		// every following point.
		gradingPointItem.FabricPieceKey = Key16.Parse("51");

		// The dependency is created from the item with kind Mirror and fully configured with
		// orientation and partner before AddDependency attaches it. The partner is referred to
		// only by key, here 1322, which is added to the table as the next item.
		var gradingRef = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
		gradingRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
		gradingRef.KindMirrorGradingPointMirrored = Key16.Parse("1322");
		gradingPointItem.AddDependency(gradingRef);
		gradingPointItem.ShapeTypeControlId = Guid.Parse("0E56A142-AFFB-47D9-A11E-4EF98D9C9AF7");
		gradingPointItem.Key = Key16.Parse("1321");

		tableGradingPoint.AddOrSet(gradingPointItem);

		// setting for item 2

		gradingPointItem = tableGradingPoint.CreateItem();
		// Item 2 is the counterpart of item 1: it mirrors 1321, which closes the pair.
		gradingPointItem.FabricPieceKey = Key16.Parse("51");

		gradingRef = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
		gradingRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
		gradingRef.KindMirrorGradingPointMirrored = Key16.Parse("1321");
		gradingPointItem.AddDependency(gradingRef);
		gradingPointItem.ShapeTypeControlId = Guid.Parse("0E56A142-AFFB-47D9-A11E-4EF98D9C9AF7");
		gradingPointItem.Key = Key16.Parse("1322");

		tableGradingPoint.AddOrSet(gradingPointItem);

		// setting for item 3

		gradingPointItem = tableGradingPoint.CreateItem();
		gradingPointItem.FabricPieceKey = Key16.Parse("51");

		gradingRef = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
		gradingRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
		gradingRef.KindMirrorGradingPointMirrored = Key16.Parse("1324");
		gradingPointItem.AddDependency(gradingRef);
		gradingPointItem.ShapeTypeControlId = Guid.Parse("0E56A142-AFFB-47D9-A11E-4EF98D9C9AF7");
		gradingPointItem.Key = Key16.Parse("1323");

		tableGradingPoint.AddOrSet(gradingPointItem);

		// setting for item 4

		gradingPointItem = tableGradingPoint.CreateItem();
		gradingPointItem.FabricPieceKey = Key16.Parse("51");

		gradingRef = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
		gradingRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
		gradingRef.KindMirrorGradingPointMirrored = Key16.Parse("1323");
		gradingPointItem.AddDependency(gradingRef);
		gradingPointItem.ShapeTypeControlId = Guid.Parse("0E56A142-AFFB-47D9-A11E-4EF98D9C9AF7");
		gradingPointItem.Key = Key16.Parse("1324");

		tableGradingPoint.AddOrSet(gradingPointItem);

		// setting for item 5

		gradingPointItem = tableGradingPoint.CreateItem();
		// Items 5 to 8 repeat the same two pairs for fabric piece 52 with the 23xx keys.
		gradingPointItem.FabricPieceKey = Key16.Parse("52");

		gradingRef = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
		gradingRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
		gradingRef.KindMirrorGradingPointMirrored = Key16.Parse("2322");
		gradingPointItem.AddDependency(gradingRef);
		gradingPointItem.ShapeTypeControlId = Guid.Parse("0E56A142-AFFB-47D9-A11E-4EF98D9C9AF7");
		gradingPointItem.Key = Key16.Parse("2321");

		tableGradingPoint.AddOrSet(gradingPointItem);

		// setting for item 6

		gradingPointItem = tableGradingPoint.CreateItem();
		gradingPointItem.FabricPieceKey = Key16.Parse("52");

		gradingRef = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
		gradingRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
		gradingRef.KindMirrorGradingPointMirrored = Key16.Parse("2321");
		gradingPointItem.AddDependency(gradingRef);
		gradingPointItem.ShapeTypeControlId = Guid.Parse("0E56A142-AFFB-47D9-A11E-4EF98D9C9AF7");
		gradingPointItem.Key = Key16.Parse("2322");

		tableGradingPoint.AddOrSet(gradingPointItem);

		// setting for item 7

		gradingPointItem = tableGradingPoint.CreateItem();
		gradingPointItem.FabricPieceKey = Key16.Parse("52");

		gradingRef = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
		gradingRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
		gradingRef.KindMirrorGradingPointMirrored = Key16.Parse("2324");
		gradingPointItem.AddDependency(gradingRef);
		gradingPointItem.ShapeTypeControlId = Guid.Parse("0E56A142-AFFB-47D9-A11E-4EF98D9C9AF7");
		gradingPointItem.Key = Key16.Parse("2323");

		tableGradingPoint.AddOrSet(gradingPointItem);

		// setting for item 8

		gradingPointItem = tableGradingPoint.CreateItem();
		gradingPointItem.FabricPieceKey = Key16.Parse("52");

		gradingRef = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
		gradingRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
		gradingRef.KindMirrorGradingPointMirrored = Key16.Parse("2323");
		gradingPointItem.AddDependency(gradingRef);
		gradingPointItem.ShapeTypeControlId = Guid.Parse("0E56A142-AFFB-47D9-A11E-4EF98D9C9AF7");
		gradingPointItem.Key = Key16.Parse("2324");

		tableGradingPoint.AddOrSet(gradingPointItem);

		#endregion

		// Looks up the template shape size by the same Guid used above. When it is missing, a size
		// named M is created, marked as base and given that Guid, so a later lookup by Id finds
		// it. When it already exists, its name and IsBase are left as they are.
		var templateShapeSize = shapeData.ShapeSizes.FirstOrDefault(size => size.Id == Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));
		if (templateShapeSize == null)
		{
			templateShapeSize = shapeData.CreateShapeSize("M");
			templateShapeSize.IsBase = true;
			templateShapeSize.Id = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
		}

		#region Fabric Piece 1

		// Piece 51 is matched by the numeric Key of its FabricPieceKey, which has to stay in step
		// with the Key16.Parse("51") used when the shape is created. If this size has no shape for
		// the piece, a complete single shape is built; otherwise the existing one is extended in
		// the else branch.
		if (!templateShapeSize.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 51))
		{
			// CreateNewSingleShape ties the new shape to the template size, and
			// CreateBaseShapeElement must run before BaseShapeElement is read below. The
			// dimension, grading input type and fabric piece key are set only in this branch, so
			// an existing shape keeps its own values.
			var templateSingleShape = shapeData.CreateNewSingleShape(templateShapeSize);
			templateSingleShape.CreateBaseShapeElement();
			templateSingleShape.SetDimension(150, 187);
			templateSingleShape.ShapeInputType = ShapeInputType.Grading;
			templateSingleShape.FabricPieceKey = Key16.Parse("51");

			var baseShape = templateSingleShape.BaseShapeElement;
			// The base shape lists its shape lines by key in the order 32300, 32100, 32400, 32200.
			// Each of these keys must match the Key of a shape line item added to TableShapeLine
			// below.
			baseShape.GeometryMirrorType = MirrorKind.None;
			baseShape.AddShapeLineKey(new(32300));
			baseShape.AddShapeLineKey(new(32100));
			baseShape.AddShapeLineKey(new(32400));
			baseShape.AddShapeLineKey(new(32200));

			// setting for item 2

			var templateTableShapeLine = templateSingleShape.TableShapeLine;

			var iPosition = templateTableShapeLine.CreateItem();
			iPosition.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			iPosition.LineSteppingXInStitches = 1;
			iPosition.LineSteppingYInStitches = 30;
			iPosition.SteppingFactor = 3;
			iPosition.LineSizeXInStitches = 3;
			// Sizes are given both in stitches and in centimetres: 92 stitches against 30.5 cm
			// here, and 11 against 3.5 cm for 32100. These are separate properties, so an edit in
			// one unit has to be repeated in the other.
			iPosition.LineSizeYInStitches = 92;
			iPosition.LineSizeXInCm = 1.0;
			iPosition.LineSizeYInCm = 30.5;
			iPosition.SteppingFactorHandKnitting = 0;
			iPosition.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
			iPosition.IsDynamicLineFunction = true;
			iPosition.GradingPointKey = Key16.Parse("1323");
			iPosition.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
			iPosition.Key = Key16.Parse("32300");
			// Each of the four lines has its own color string, and a given key carries the same
			// color in both fabric pieces and in both branches.
			iPosition.ItemColor = new("#FF4040E0");
			templateTableShapeLine.AddOrSet(iPosition);

			// setting for item 3

			iPosition = templateTableShapeLine.CreateItem();
			iPosition.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			iPosition.LineSteppingXInStitches = 0;
			iPosition.LineSteppingYInStitches = 11;
			iPosition.LineSizeXInStitches = 0;
			iPosition.LineSizeYInStitches = 11;
			iPosition.LineSizeXInCm = 0;
			iPosition.LineSizeYInCm = 3.5;
			iPosition.SteppingFactorHandKnitting = 0;
			iPosition.IsDynamicLineFunction = true;
			// 32100 uses grading point 1321, while its right-half counterpart 32200 uses 1322, the
			// point that mirrors 1321. Likewise 32300 uses 1323 and 32400 uses its mirror, 1324.
			iPosition.GradingPointKey = Key16.Parse("1321");
			iPosition.Key = Key16.Parse("32100");
			iPosition.ItemColor = new("#FF40A080");
			templateTableShapeLine.AddOrSet(iPosition);

			// setting for item 4

			iPosition = templateTableShapeLine.CreateItem();
			iPosition.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			iPosition.LineLocationForMainLine = LineLocation.RightHalf;
			iPosition.LineSteppingXInStitches = 1;
			iPosition.LineSteppingYInStitches = 30;
			iPosition.SteppingFactor = 3;
			iPosition.LineSizeXInStitches = 3;
			iPosition.LineSizeYInStitches = 92;
			iPosition.LineSizeXInCm = 1.0;
			iPosition.LineSizeYInCm = 30.5;
			iPosition.SteppingFactorHandKnitting = 0;
			iPosition.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
			iPosition.IsDynamicLineFunction = true;
			iPosition.GradingPointKey = Key16.Parse("1324");
			iPosition.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
			iPosition.Key = Key16.Parse("32400");
			iPosition.ItemColor = new("#FF408080");
			templateTableShapeLine.AddOrSet(iPosition);

			// setting for item 5

			iPosition = templateTableShapeLine.CreateItem();
			iPosition.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			iPosition.LineLocationForMainLine = LineLocation.RightHalf;
			iPosition.LineSteppingXInStitches = 0;
			iPosition.LineSteppingYInStitches = 11;
			iPosition.LineSizeXInStitches = 0;
			iPosition.LineSizeYInStitches = 11;
			iPosition.LineSizeXInCm = 0;
			iPosition.LineSizeYInCm = 3.5;
			iPosition.SteppingFactorHandKnitting = 0;
			iPosition.IsDynamicLineFunction = true;
			iPosition.GradingPointKey = Key16.Parse("1322");
			iPosition.Key = Key16.Parse("32200");
			iPosition.ItemColor = new("#FFD09800");
			templateTableShapeLine.AddOrSet(iPosition);
		}
		else
		{
			// The shape exists here because Any returned true for the same condition, so
			// FirstOrDefault finds it.
			var templateSingleShape = templateShapeSize.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 51);

			var baseShape = templateSingleShape.BaseShapeElement;
			// refKey is the first existing shape line key divisible by 200, for example 32400,
			// since 32400 % 200 = 0. The template's own 32300 and 32100 give a remainder of 100
			// and never qualify. refKey is computed once, before any insertion.
			var refKey = baseShape.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
			// 32300 and 32100 are both inserted relative to the same refKey with the same flag,
			// and 32400 and 32200 are then appended at the end. The order of the existing keys
			// therefore decides where the first two lines land.
			baseShape.InsertShapeLineKey(new(32300), refKey, false);
			baseShape.InsertShapeLineKey(new(32100), refKey, false);
			baseShape.AddShapeLineKey(new(32400));
			baseShape.AddShapeLineKey(new(32200));

			// setting for item 2

			var templateTableShapeLine = templateSingleShape.TableShapeLine;

			// These four shape line items are the same as in the new-shape branch above; only the
			// handling of the base shape key list differs. A change to a line here has to be made
			// in that branch too.
			var iPosition = templateTableShapeLine.CreateItem();
			iPosition.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			iPosition.LineSteppingXInStitches = 1;
			iPosition.LineSteppingYInStitches = 30;
			iPosition.SteppingFactor = 3;
			iPosition.LineSizeXInStitches = 3;
			iPosition.LineSizeYInStitches = 92;
			iPosition.LineSizeXInCm = 1.0;
			iPosition.LineSizeYInCm = 30.5;
			iPosition.SteppingFactorHandKnitting = 0;
			iPosition.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
			iPosition.IsDynamicLineFunction = true;
			iPosition.GradingPointKey = Key16.Parse("1323");
			iPosition.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
			iPosition.Key = Key16.Parse("32300");
			iPosition.ItemColor = new("#FF4040E0");
			templateTableShapeLine.AddOrSet(iPosition);

			// setting for item 3

			iPosition = templateTableShapeLine.CreateItem();
			iPosition.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			iPosition.LineSteppingXInStitches = 0;
			iPosition.LineSteppingYInStitches = 11;
			iPosition.LineSizeXInStitches = 0;
			iPosition.LineSizeYInStitches = 11;
			iPosition.LineSizeXInCm = 0;
			iPosition.LineSizeYInCm = 3.5;
			iPosition.SteppingFactorHandKnitting = 0;
			iPosition.IsDynamicLineFunction = true;
			iPosition.GradingPointKey = Key16.Parse("1321");
			iPosition.Key = Key16.Parse("32100");
			iPosition.ItemColor = new("#FF40A080");
			templateTableShapeLine.AddOrSet(iPosition);

			// setting for item 4

			iPosition = templateTableShapeLine.CreateItem();
			iPosition.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			iPosition.LineLocationForMainLine = LineLocation.RightHalf;
			iPosition.LineSteppingXInStitches = 1;
			iPosition.LineSteppingYInStitches = 30;
			iPosition.SteppingFactor = 3;
			iPosition.LineSizeXInStitches = 3;
			iPosition.LineSizeYInStitches = 92;
			iPosition.LineSizeXInCm = 1.0;
			iPosition.LineSizeYInCm = 30.5;
			iPosition.SteppingFactorHandKnitting = 0;
			iPosition.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
			iPosition.IsDynamicLineFunction = true;
			iPosition.GradingPointKey = Key16.Parse("1324");
			iPosition.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
			iPosition.Key = Key16.Parse("32400");
			iPosition.ItemColor = new("#FF408080");
			templateTableShapeLine.AddOrSet(iPosition);

			// setting for item 5

			iPosition = templateTableShapeLine.CreateItem();
			iPosition.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			iPosition.LineLocationForMainLine = LineLocation.RightHalf;
			iPosition.LineSteppingXInStitches = 0;
			iPosition.LineSteppingYInStitches = 11;
			iPosition.LineSizeXInStitches = 0;
			iPosition.LineSizeYInStitches = 11;
			iPosition.LineSizeXInCm = 0;
			iPosition.LineSizeYInCm = 3.5;
			iPosition.SteppingFactorHandKnitting = 0;
			iPosition.IsDynamicLineFunction = true;
			iPosition.GradingPointKey = Key16.Parse("1322");
			iPosition.Key = Key16.Parse("32200");
			iPosition.ItemColor = new("#FFD09800");
			templateTableShapeLine.AddOrSet(iPosition);
		}

		#endregion

		#region Fabric Piece 2

		// Fabric piece 52 is handled exactly like piece 51, with FabricPieceKey 52 and the 23xx
		// grading points in place of the 13xx ones. The shape line keys and colors are the same,
		// and each piece's lines go into the TableShapeLine of its own single shape.
		if (!templateShapeSize.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 52))
		{
			var templateSingleShape = shapeData.CreateNewSingleShape(templateShapeSize);
			templateSingleShape.CreateBaseShapeElement();
			templateSingleShape.SetDimension(150, 187);
			templateSingleShape.ShapeInputType = ShapeInputType.Grading;
			templateSingleShape.FabricPieceKey = Key16.Parse("52");

			var baseShape = templateSingleShape.BaseShapeElement;
			baseShape.GeometryMirrorType = MirrorKind.None;
			baseShape.AddShapeLineKey(new(32300));
			baseShape.AddShapeLineKey(new(32100));
			baseShape.AddShapeLineKey(new(32400));
			baseShape.AddShapeLineKey(new(32200));

			// setting for item 2

			var templateTableShapeLine = templateSingleShape.TableShapeLine;

			var iPosition = templateTableShapeLine.CreateItem();
			iPosition.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			iPosition.LineSteppingXInStitches = 1;
			iPosition.LineSteppingYInStitches = 30;
			iPosition.SteppingFactor = 3;
			iPosition.LineSizeXInStitches = 3;
			iPosition.LineSizeYInStitches = 92;
			iPosition.LineSizeXInCm = 1.0;
			iPosition.LineSizeYInCm = 30.5;
			iPosition.SteppingFactorHandKnitting = 0;
			iPosition.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
			iPosition.IsDynamicLineFunction = true;
			// Piece 52's lines use 2323, 2321, 2324 and 2322, the piece 52 counterparts of 1323,
			// 1321, 1324 and 1322.
			iPosition.GradingPointKey = Key16.Parse("2323");
			iPosition.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
			iPosition.Key = Key16.Parse("32300");
			iPosition.ItemColor = new("#FF4040E0");
			templateTableShapeLine.AddOrSet(iPosition);

			// setting for item 3

			iPosition = templateTableShapeLine.CreateItem();
			iPosition.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			iPosition.LineSteppingXInStitches = 0;
			iPosition.LineSteppingYInStitches = 11;
			iPosition.LineSizeXInStitches = 0;
			iPosition.LineSizeYInStitches = 11;
			iPosition.LineSizeXInCm = 0;
			iPosition.LineSizeYInCm = 3.5;
			iPosition.SteppingFactorHandKnitting = 0;
			iPosition.IsDynamicLineFunction = true;
			iPosition.GradingPointKey = Key16.Parse("2321");
			iPosition.Key = Key16.Parse("32100");
			iPosition.ItemColor = new("#FF40A080");
			templateTableShapeLine.AddOrSet(iPosition);

			// setting for item 4

			iPosition = templateTableShapeLine.CreateItem();
			iPosition.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			iPosition.LineLocationForMainLine = LineLocation.RightHalf;
			iPosition.LineSteppingXInStitches = 1;
			iPosition.LineSteppingYInStitches = 30;
			iPosition.SteppingFactor = 3;
			iPosition.LineSizeXInStitches = 3;
			iPosition.LineSizeYInStitches = 92;
			iPosition.LineSizeXInCm = 1.0;
			iPosition.LineSizeYInCm = 30.5;
			iPosition.SteppingFactorHandKnitting = 0;
			iPosition.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
			iPosition.IsDynamicLineFunction = true;
			iPosition.GradingPointKey = Key16.Parse("2324");
			iPosition.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
			iPosition.Key = Key16.Parse("32400");
			iPosition.ItemColor = new("#FF408080");
			templateTableShapeLine.AddOrSet(iPosition);

			// setting for item 5

			iPosition = templateTableShapeLine.CreateItem();
			iPosition.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			iPosition.LineLocationForMainLine = LineLocation.RightHalf;
			iPosition.LineSteppingXInStitches = 0;
			iPosition.LineSteppingYInStitches = 11;
			iPosition.LineSizeXInStitches = 0;
			iPosition.LineSizeYInStitches = 11;
			iPosition.LineSizeXInCm = 0;
			iPosition.LineSizeYInCm = 3.5;
			iPosition.SteppingFactorHandKnitting = 0;
			iPosition.IsDynamicLineFunction = true;
			iPosition.GradingPointKey = Key16.Parse("2322");
			iPosition.Key = Key16.Parse("32200");
			iPosition.ItemColor = new("#FFD09800");
			templateTableShapeLine.AddOrSet(iPosition);
		}
		else
		{
			// As for piece 51, the existing shape is found by the same condition that Any has just
			// matched.
			var templateSingleShape = templateShapeSize.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 52);

			var baseShape = templateSingleShape.BaseShapeElement;
			// refKey is chosen the same way, but from piece 52's own key list. If the existing
			// keys of the two pieces differ, the two pieces can end up with different line orders.
			var refKey = baseShape.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
			baseShape.InsertShapeLineKey(new(32300), refKey, false);
			baseShape.InsertShapeLineKey(new(32100), refKey, false);
			baseShape.AddShapeLineKey(new(32400));
			baseShape.AddShapeLineKey(new(32200));

			// setting for item 2

			var templateTableShapeLine = templateSingleShape.TableShapeLine;

			// Same four line items as the piece 52 new-shape branch, with the 23xx grading points,
			// so edits must be kept in step across both branches.
			var iPosition = templateTableShapeLine.CreateItem();
			iPosition.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			iPosition.LineSteppingXInStitches = 1;
			iPosition.LineSteppingYInStitches = 30;
			iPosition.SteppingFactor = 3;
			iPosition.LineSizeXInStitches = 3;
			iPosition.LineSizeYInStitches = 92;
			iPosition.LineSizeXInCm = 1.0;
			iPosition.LineSizeYInCm = 30.5;
			iPosition.SteppingFactorHandKnitting = 0;
			iPosition.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
			iPosition.IsDynamicLineFunction = true;
			iPosition.GradingPointKey = Key16.Parse("2323");
			iPosition.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
			iPosition.Key = Key16.Parse("32300");
			iPosition.ItemColor = new("#FF4040E0");
			templateTableShapeLine.AddOrSet(iPosition);

			// setting for item 3

			iPosition = templateTableShapeLine.CreateItem();
			iPosition.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			iPosition.LineSteppingXInStitches = 0;
			iPosition.LineSteppingYInStitches = 11;
			iPosition.LineSizeXInStitches = 0;
			iPosition.LineSizeYInStitches = 11;
			iPosition.LineSizeXInCm = 0;
			iPosition.LineSizeYInCm = 3.5;
			iPosition.SteppingFactorHandKnitting = 0;
			iPosition.IsDynamicLineFunction = true;
			iPosition.GradingPointKey = Key16.Parse("2321");
			iPosition.Key = Key16.Parse("32100");
			iPosition.ItemColor = new("#FF40A080");
			templateTableShapeLine.AddOrSet(iPosition);

			// setting for item 4

			iPosition = templateTableShapeLine.CreateItem();
			iPosition.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			iPosition.LineLocationForMainLine = LineLocation.RightHalf;
			iPosition.LineSteppingXInStitches = 1;
			iPosition.LineSteppingYInStitches = 30;
			iPosition.SteppingFactor = 3;
			iPosition.LineSizeXInStitches = 3;
			iPosition.LineSizeYInStitches = 92;
			iPosition.LineSizeXInCm = 1.0;
			iPosition.LineSizeYInCm = 30.5;
			iPosition.SteppingFactorHandKnitting = 0;
			iPosition.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
			iPosition.IsDynamicLineFunction = true;
			iPosition.GradingPointKey = Key16.Parse("2324");
			iPosition.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
			iPosition.Key = Key16.Parse("32400");
			iPosition.ItemColor = new("#FF408080");
			templateTableShapeLine.AddOrSet(iPosition);

			// setting for item 5

			iPosition = templateTableShapeLine.CreateItem();
			iPosition.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			iPosition.LineLocationForMainLine = LineLocation.RightHalf;
			iPosition.LineSteppingXInStitches = 0;
			iPosition.LineSteppingYInStitches = 11;
			iPosition.LineSizeXInStitches = 0;
			iPosition.LineSizeYInStitches = 11;
			iPosition.LineSizeXInCm = 0;
			iPosition.LineSizeYInCm = 3.5;
			iPosition.SteppingFactorHandKnitting = 0;
			iPosition.IsDynamicLineFunction = true;
			iPosition.GradingPointKey = Key16.Parse("2322");
			iPosition.Key = Key16.Parse("32200");
			iPosition.ItemColor = new("#FFD09800");
			templateTableShapeLine.AddOrSet(iPosition);
		}

		#endregion
	}
}
