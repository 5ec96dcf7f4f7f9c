/*
 * Fills a shape collection with a fixed template for two mirrored fabric pieces, keys 51 and 52.
 * It picks a shape size Guid, then adds one dimensioning row and four grading points per piece.
 * Next it finds or creates the base shape size with that same Guid. In each piece's single shape
 * it inserts four shape-line keys into the base element and adds the matching shape-line and
 * shape-mark rows. Every table entry is built the same way: CreateItem, set fields and child data,
 * then AddOrSet, so nothing half-filled reaches a table. The later shape rows point back by key to
 * the grading points added earlier.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.Templates
{
	/// <summary>
	/// Represents the GksTemplateSetter119.
	/// </summary>
	[Guid("c51c967b-f2f4-493e-9b5e-7c8e9ceb44a3")]
	public sealed class GksTemplateSetter119 : IGksTemplateSetter
	{
		/// <summary>
		/// Sets the template data.
		/// </summary>
		public void SetTemplateData(IShapeCollection shapeData)
		{
			#region Block SetTemplateData.Block1

			// Triceps Trousers mit MpNaht-Muster, welches über die mirrored-Dependency den MpNaht mirroredGradingPoints abspeichert

			#region Grading.Tables

			#region GradingTableRow10000001
			shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			#endregion GradingTableRow10000001

			#region GradingTableRow10000010
			{
				// Dimensioning row for fabric piece 51, key 5551 with measurement key 5500. Piece
				// 52's row below uses 5552 and the same measurement key. The row is built
				// unattached and only enters the table at AddOrSet, after both child entries are
				// added.
				var newItem = shapeData.Grading.TableDimensioning.CreateItem();
				newItem.FabricPieceKey = Key16.Parse("51");
				newItem.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
				newItem.Key = Key16.Parse("5551");
				newItem.MeasurementKey = Key16.Parse("5500");

				#region RowItem10000001

				// Binds this row to the same shape size Guid as SelectedShapeSizeId above and the
				// ShapeSizes lookup further down, so all three refer to one size.
				var item = newItem.CreateSizeSpecificDimensioningData();
				item.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
				newItem.AddSizeSpecificDimensioningData(item);

				#endregion RowItem10000001
				#region RowItem10000002

				// Runs from grading point 1341 to 1361 with Factor 1 and Offset -4. Piece 52 uses
				// the same factor and offset with 2341 to 2361, so the two rows differ only in the
				// leading digit of their point keys.
				var item1 = newItem.CreateConcreteDimensioningData();
				item1.StartGradingPointKey = Key16.Parse("1341");
				item1.EndGradingPointKey = Key16.Parse("1361");
				item1.Factor = 1;
				item1.Offset = -4;
				newItem.AddConcreteDimensioningData(item1);

				#endregion RowItem10000002
				// AddOrSet is reached only once the size-specific and concrete entries are
				// attached to newItem.
				shapeData.Grading.TableDimensioning.AddOrSet(newItem);
			}
			{
				var newItem = shapeData.Grading.TableDimensioning.CreateItem();
				newItem.FabricPieceKey = Key16.Parse("52");
				newItem.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
				newItem.Key = Key16.Parse("5552");
				newItem.MeasurementKey = Key16.Parse("5500");

				#region RowItem10000003

				var item = newItem.CreateSizeSpecificDimensioningData();
				item.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
				newItem.AddSizeSpecificDimensioningData(item);

				#endregion RowItem10000003
				#region RowItem10000004

				var item1 = newItem.CreateConcreteDimensioningData();
				item1.StartGradingPointKey = Key16.Parse("2341");
				item1.EndGradingPointKey = Key16.Parse("2361");
				item1.Factor = 1;
				item1.Offset = -4;
				newItem.AddConcreteDimensioningData(item1);

				#endregion RowItem10000004
				shapeData.Grading.TableDimensioning.AddOrSet(newItem);
			}
			#endregion GradingTableRow10000010

			#region GradingTableRow10000020
			{
				// Grading points come in mirror pairs that name each other: 1361↔1362, 1363↔1364,
				// and for piece 52 2361↔2362, 2363↔2364, all on the vertical axis. When one key
				// changes, its partner's KindMirrorGradingPointMirrored has to change too, or the
				// pair breaks.
				var newItem = shapeData.Grading.TableGradingPoint.CreateItem();
				newItem.FabricPieceKey = Key16.Parse("51");
				{
					// The dependency is created from the item, configured, and attached with
					// AddDependency before the item's own key is set and before the item is handed
					// to the table.
					var dependency = newItem.CreateDependency(GradingPointDependendyKind.Mirror);
					dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
					dependency.KindMirrorGradingPointMirrored = Key16.Parse("1362");
					newItem.AddDependency(dependency);
				}
				newItem.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
				newItem.Key = Key16.Parse("1361");
				shapeData.Grading.TableGradingPoint.AddOrSet(newItem);
			}
			{
				var newItem = shapeData.Grading.TableGradingPoint.CreateItem();
				newItem.FabricPieceKey = Key16.Parse("51");
				{
					var dependency = newItem.CreateDependency(GradingPointDependendyKind.Mirror);
					dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
					dependency.KindMirrorGradingPointMirrored = Key16.Parse("1361");
					newItem.AddDependency(dependency);
				}
				newItem.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
				newItem.Key = Key16.Parse("1362");
				shapeData.Grading.TableGradingPoint.AddOrSet(newItem);
			}
			{
				var newItem = shapeData.Grading.TableGradingPoint.CreateItem();
				newItem.FabricPieceKey = Key16.Parse("51");
				{
					var dependency = newItem.CreateDependency(GradingPointDependendyKind.Mirror);
					dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
					dependency.KindMirrorGradingPointMirrored = Key16.Parse("1364");
					newItem.AddDependency(dependency);
				}
				newItem.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
				newItem.Key = Key16.Parse("1363");
				shapeData.Grading.TableGradingPoint.AddOrSet(newItem);
			}
			{
				var newItem = shapeData.Grading.TableGradingPoint.CreateItem();
				newItem.FabricPieceKey = Key16.Parse("51");
				{
					var dependency = newItem.CreateDependency(GradingPointDependendyKind.Mirror);
					dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
					dependency.KindMirrorGradingPointMirrored = Key16.Parse("1363");
					newItem.AddDependency(dependency);
				}
				newItem.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
				newItem.Key = Key16.Parse("1364");
				shapeData.Grading.TableGradingPoint.AddOrSet(newItem);
			}
			{
				// Piece 52 repeats the four points with keys 2361 to 2364, so each piece has its
				// own mirror pairs, matched by fabric piece key 52.
				var newItem = shapeData.Grading.TableGradingPoint.CreateItem();
				newItem.FabricPieceKey = Key16.Parse("52");
				{
					var dependency = newItem.CreateDependency(GradingPointDependendyKind.Mirror);
					dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
					dependency.KindMirrorGradingPointMirrored = Key16.Parse("2362");
					newItem.AddDependency(dependency);
				}
				newItem.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
				newItem.Key = Key16.Parse("2361");
				shapeData.Grading.TableGradingPoint.AddOrSet(newItem);
			}
			{
				var newItem = shapeData.Grading.TableGradingPoint.CreateItem();
				newItem.FabricPieceKey = Key16.Parse("52");
				{
					var dependency = newItem.CreateDependency(GradingPointDependendyKind.Mirror);
					dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
					dependency.KindMirrorGradingPointMirrored = Key16.Parse("2361");
					newItem.AddDependency(dependency);
				}
				newItem.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
				newItem.Key = Key16.Parse("2362");
				shapeData.Grading.TableGradingPoint.AddOrSet(newItem);
			}
			{
				var newItem = shapeData.Grading.TableGradingPoint.CreateItem();
				newItem.FabricPieceKey = Key16.Parse("52");
				{
					var dependency = newItem.CreateDependency(GradingPointDependendyKind.Mirror);
					dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
					dependency.KindMirrorGradingPointMirrored = Key16.Parse("2364");
					newItem.AddDependency(dependency);
				}
				newItem.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
				newItem.Key = Key16.Parse("2363");
				shapeData.Grading.TableGradingPoint.AddOrSet(newItem);
			}
			{
				var newItem = shapeData.Grading.TableGradingPoint.CreateItem();
				newItem.FabricPieceKey = Key16.Parse("52");
				{
					var dependency = newItem.CreateDependency(GradingPointDependendyKind.Mirror);
					dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
					dependency.KindMirrorGradingPointMirrored = Key16.Parse("2363");
					newItem.AddDependency(dependency);
				}
				newItem.ShapeTypeControlId = Guid.Parse("1162e547-aeb8-4b8f-8188-a3c59f707294");
				newItem.Key = Key16.Parse("2364");
				shapeData.Grading.TableGradingPoint.AddOrSet(newItem);
			}
			#endregion GradingTableRow10000020
			#endregion

			#region Shape.ShapeSize

			// Reuses a size whose Id matches the Guid chosen in the grading section. Only when
			// none exists is a base size named "M" created, so the selected size id and the size
			// that holds the shape data always match.
			var shapeSizeItem1 = shapeData.ShapeSizes.FirstOrDefault(size => size.Id == new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));

			if (shapeSizeItem1 == null)
			{
				// The new size gets the same Guid that the lookup searched for, which keeps it in
				// line with SelectedShapeSizeId and the size-specific dimensioning entries.
				shapeSizeItem1 = shapeData.CreateShapeSize("M");
				shapeSizeItem1.IsBase = true;
				shapeSizeItem1.Id = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			}

			#region SingleShape.FabricPiece51

			// Single shape of fabric piece 51, matched on its numeric key. This is the same piece
			// key used by the dimensioning row 5551 and grading points 1361 to 1364.
			var singleShape = shapeSizeItem1.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 51);

			#region SingleShape.BaseShapeElementData

			var shapeElement1 = singleShape.BaseShapeElement;

			// The anchor is the first existing line key divisible by 200. For example, 36000 % 200
			// == 0 matches while 36100 % 200 == 100 does not. The search must run before the keys
			// below are added, because 36200 and 36400 are themselves multiples of 200.
			var shapeLine2 = shapeElement1.ShapeLineKeys.FirstOrDefault(k => (k.Key % 200) == 0);

			// Both keys are inserted at the same anchor, 36300 first and 36100 second. Swapping
			// the two calls changes how they sit relative to each other in the element's line
			// sequence.
			shapeElement1.InsertShapeLineKey(new Key16(36300), shapeLine2);

			shapeElement1.InsertShapeLineKey(new Key16(36100), shapeLine2);

			// 36400 and 36200 are appended to the end of the element instead of going in at the
			// anchor, 36400 before 36200.
			shapeElement1.AddShapeLineKey(new Key16(36400));

			shapeElement1.AddShapeLineKey(new Key16(36200));

			#endregion SingleShape.BaseShapeElementData

			#region Shape.TableShapeLine

			#region TableShapeLine.Item1

			// Each key placed in the base element needs a TableShapeLine row with the same Key;
			// this one is for 36100. It is a horizontal line of -30 stitches or -10 cm in X with
			// no Y size and no stepping, graded by point 1361 and given a bind-off knitting
			// element. The stitch and cm values agree at 3 stitches per cm (30/10), as do the
			// vertical lines (9/3).
			var itemTableShapeLine1 = singleShape.TableShapeLine.CreateItem();
			itemTableShapeLine1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			itemTableShapeLine1.LineSteppingXInStitches = 0;
			itemTableShapeLine1.LineSteppingYInStitches = 0;
			itemTableShapeLine1.SteppingFactor = 0;
			itemTableShapeLine1.LineSizeXInStitches = - 30;
			itemTableShapeLine1.LineSizeYInStitches = 0;
			itemTableShapeLine1.LineSizeXInCm = - 10;
			itemTableShapeLine1.LineSizeYInCm = 0;
			itemTableShapeLine1.SteppingFactorHandKnitting = 0;
			itemTableShapeLine1.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
			itemTableShapeLine1.GradingPointKey = Key16.Parse("1361");
			itemTableShapeLine1.BindOffKnittingElement = UnionKeKeyOrId.Parse("df5571ef-20d9-4f96-87c6-fe2ed5076db4");
			itemTableShapeLine1.Key = Key16.Parse("36100");
			itemTableShapeLine1.ItemColor = new DataColor("#ff80c0c0");
			singleShape.TableShapeLine.AddOrSet(itemTableShapeLine1);

			#endregion TableShapeLine.Item1

			#region TableShapeLine.Item2

			var itemTableShapeLine2 = singleShape.TableShapeLine.CreateItem();
			itemTableShapeLine2.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			itemTableShapeLine2.LineLocationForMainLine = LineLocation.RightHalf;
			itemTableShapeLine2.LineSteppingXInStitches = 0;
			itemTableShapeLine2.LineSteppingYInStitches = 0;
			itemTableShapeLine2.SteppingFactor = 0;
			itemTableShapeLine2.LineSizeXInStitches = - 30;
			itemTableShapeLine2.LineSizeYInStitches = 0;
			itemTableShapeLine2.LineSizeXInCm = - 10;
			itemTableShapeLine2.LineSizeYInCm = 0;
			itemTableShapeLine2.SteppingFactorHandKnitting = 0;
			itemTableShapeLine2.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
			itemTableShapeLine2.GradingPointKey = Key16.Parse("1362");
			itemTableShapeLine2.BindOffKnittingElement = UnionKeKeyOrId.Parse("df5571ef-20d9-4f96-87c6-fe2ed5076db4");
			itemTableShapeLine2.Key = Key16.Parse("36200");
			itemTableShapeLine2.ItemColor = new DataColor("#ffff40c0");
			singleShape.TableShapeLine.AddOrSet(itemTableShapeLine2);

			#endregion TableShapeLine.Item2

			#region TableShapeLine.Item3

			var itemTableShapeLine3 = singleShape.TableShapeLine.CreateItem();
			itemTableShapeLine3.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			itemTableShapeLine3.LineSteppingXInStitches = 0;
			itemTableShapeLine3.LineSteppingYInStitches = 0;
			itemTableShapeLine3.SteppingFactor = 0;
			itemTableShapeLine3.LineSizeXInStitches = 0;
			itemTableShapeLine3.LineSizeYInStitches = 9;
			itemTableShapeLine3.LineSizeXInCm = 0;
			itemTableShapeLine3.LineSizeYInCm = 3;
			itemTableShapeLine3.SteppingFactorHandKnitting = 0;
			itemTableShapeLine3.IsDynamicLineFunction = true;
			itemTableShapeLine3.GradingPointKey = Key16.Parse("1363");
			itemTableShapeLine3.AddShapeMarkKey(new Key16(0x2713));
			itemTableShapeLine3.Key = Key16.Parse("36300");
			itemTableShapeLine3.ItemColor = new DataColor("#ff80c0c0");
			singleShape.TableShapeLine.AddOrSet(itemTableShapeLine3);

			#endregion TableShapeLine.Item3

			#region TableShapeLine.Item4

			var itemTableShapeLine4 = singleShape.TableShapeLine.CreateItem();
			itemTableShapeLine4.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			itemTableShapeLine4.LineLocationForMainLine = LineLocation.RightHalf;
			itemTableShapeLine4.LineSteppingXInStitches = 0;
			itemTableShapeLine4.LineSteppingYInStitches = 0;
			itemTableShapeLine4.SteppingFactor = 0;
			itemTableShapeLine4.LineSizeXInStitches = 0;
			itemTableShapeLine4.LineSizeYInStitches = 9;
			itemTableShapeLine4.LineSizeXInCm = 0;
			itemTableShapeLine4.LineSizeYInCm = 3;
			itemTableShapeLine4.SteppingFactorHandKnitting = 0;
			itemTableShapeLine4.IsDynamicLineFunction = true;
			itemTableShapeLine4.GradingPointKey = Key16.Parse("1364");
			itemTableShapeLine4.AddShapeMarkKey(new Key16(0x2714));
			itemTableShapeLine4.Key = Key16.Parse("36400");
			itemTableShapeLine4.ItemColor = new DataColor("#ffff40c0");
			singleShape.TableShapeLine.AddOrSet(itemTableShapeLine4);

			#endregion TableShapeLine.Item4

			#endregion Shape.TableShapeLine

			#region Shape.TableShapeMark

			#region TableShapeMark.StdNetTrouser.Item1

			var itemTableShapeMark1 = singleShape.TableShapeMark.CreateItem();
			itemTableShapeMark1.ShapeMarkKind = ShapeMarkKind.LineDependend;
			itemTableShapeMark1.PositionAtShapeLine = ShapeMarkLinePos.AtStartPosition;
			// Both marks use the same knitting element id. The suffix after ";;" picks the
			// NotMirrored variant here and the Mirrored variant for 10004, matching the left and
			// right anchors.
			itemTableShapeMark1.KnittingElement = UnionKeKeyOrId.Parse("33ca440a-b14d-4e6c-bfa8-f76d693e2642;;NotMirrored");
			itemTableShapeMark1.OffsetInUnitAtShapeLine = new Position<double>(0.3, 0);
			itemTableShapeMark1.GradingPointKey = Key16.Parse("0");
			itemTableShapeMark1.OffsetInStitchesAtShapeLine = new Position<int>(1, 0);
			itemTableShapeMark1.Key = Key16.Parse("10003");
			itemTableShapeMark1.Alignment = ShapeSideAnchor.LeftBottom;
			singleShape.TableShapeMark.AddOrSet(itemTableShapeMark1);

			#endregion TableShapeMark.StdNetTrouser.Item1

			#region TableShapeMark.StdNetTrouser.Item2

			var itemTableShapeMark2 = singleShape.TableShapeMark.CreateItem();
			itemTableShapeMark2.ShapeMarkKind = ShapeMarkKind.LineDependend;
			itemTableShapeMark2.PositionAtShapeLine = ShapeMarkLinePos.AtStartPosition;
			itemTableShapeMark2.KnittingElement = UnionKeKeyOrId.Parse("33ca440a-b14d-4e6c-bfa8-f76d693e2642;;Mirrored");
			itemTableShapeMark2.OffsetInUnitAtShapeLine = new Position<double>(-0.3, 0);
			itemTableShapeMark2.GradingPointKey = Key16.Parse("0");
			itemTableShapeMark2.OffsetInStitchesAtShapeLine = new Position<int>(-1, 0);
			itemTableShapeMark2.Key = Key16.Parse("10004");
			itemTableShapeMark2.Alignment = ShapeSideAnchor.RightBottom;
			singleShape.TableShapeMark.AddOrSet(itemTableShapeMark2);

			#endregion TableShapeMark.StdNetTrouser.Item2

			#endregion Shape.TableShapeMark

			#endregion SingleShape.FabricPiece51

			#region SingleShape.FabricPiece52

			// Piece 52 repeats piece 51's shape setup. Shape-line keys 36100 to 36400 and mark
			// keys 10003 and 10004 are reused unchanged because each single shape has its own
			// TableShapeLine and TableShapeMark. Only the grading point keys change, to 2361 to
			// 2364.
			var singleShape1 = shapeSizeItem1.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 52);

			#region SingleShape.BaseShapeElementData

			var shapeElement2 = singleShape1.BaseShapeElement;

			// Same anchor rule as piece 51, searched in piece 52's own base element before any of
			// its new keys are added.
			var shapeLine4 = shapeElement2.ShapeLineKeys.FirstOrDefault(k => (k.Key % 200) == 0);

			shapeElement2.InsertShapeLineKey(new Key16(36300), shapeLine4);

			shapeElement2.InsertShapeLineKey(new Key16(36100), shapeLine4);

			shapeElement2.AddShapeLineKey(new Key16(36400));

			shapeElement2.AddShapeLineKey(new Key16(36200));

			#endregion SingleShape.BaseShapeElementData

			#region Shape.TableShapeLine

			#region TableShapeLine.Item1

			var itemTableShapeLine5 = singleShape1.TableShapeLine.CreateItem();
			itemTableShapeLine5.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			itemTableShapeLine5.LineSteppingXInStitches = 0;
			itemTableShapeLine5.LineSteppingYInStitches = 0;
			itemTableShapeLine5.SteppingFactor = 0;
			itemTableShapeLine5.LineSizeXInStitches = - 30;
			itemTableShapeLine5.LineSizeYInStitches = 0;
			itemTableShapeLine5.LineSizeXInCm = - 10;
			itemTableShapeLine5.LineSizeYInCm = 0;
			itemTableShapeLine5.SteppingFactorHandKnitting = 0;
			itemTableShapeLine5.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
			itemTableShapeLine5.GradingPointKey = Key16.Parse("2361");
			itemTableShapeLine5.BindOffKnittingElement = UnionKeKeyOrId.Parse("df5571ef-20d9-4f96-87c6-fe2ed5076db4");
			itemTableShapeLine5.Key = Key16.Parse("36100");
			itemTableShapeLine5.ItemColor = new DataColor("#ff80c0c0");
			singleShape1.TableShapeLine.AddOrSet(itemTableShapeLine5);

			#endregion TableShapeLine.Item1

			#region TableShapeLine.Item2

			var itemTableShapeLine6 = singleShape1.TableShapeLine.CreateItem();
			itemTableShapeLine6.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			itemTableShapeLine6.LineLocationForMainLine = LineLocation.RightHalf;
			itemTableShapeLine6.LineSteppingXInStitches = 0;
			itemTableShapeLine6.LineSteppingYInStitches = 0;
			itemTableShapeLine6.SteppingFactor = 0;
			itemTableShapeLine6.LineSizeXInStitches = - 30;
			itemTableShapeLine6.LineSizeYInStitches = 0;
			itemTableShapeLine6.LineSizeXInCm = - 10;
			itemTableShapeLine6.LineSizeYInCm = 0;
			itemTableShapeLine6.SteppingFactorHandKnitting = 0;
			itemTableShapeLine6.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
			itemTableShapeLine6.GradingPointKey = Key16.Parse("2362");
			itemTableShapeLine6.BindOffKnittingElement = UnionKeKeyOrId.Parse("df5571ef-20d9-4f96-87c6-fe2ed5076db4");
			itemTableShapeLine6.Key = Key16.Parse("36200");
			itemTableShapeLine6.ItemColor = new DataColor("#ffff40c0");
			singleShape1.TableShapeLine.AddOrSet(itemTableShapeLine6);

			#endregion TableShapeLine.Item2

			#region TableShapeLine.Item3

			var itemTableShapeLine7 = singleShape1.TableShapeLine.CreateItem();
			itemTableShapeLine7.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			itemTableShapeLine7.LineSteppingXInStitches = 0;
			itemTableShapeLine7.LineSteppingYInStitches = 0;
			itemTableShapeLine7.SteppingFactor = 0;
			itemTableShapeLine7.LineSizeXInStitches = 0;
			itemTableShapeLine7.LineSizeYInStitches = 9;
			itemTableShapeLine7.LineSizeXInCm = 0;
			itemTableShapeLine7.LineSizeYInCm = 3;
			itemTableShapeLine7.SteppingFactorHandKnitting = 0;
			itemTableShapeLine7.IsDynamicLineFunction = true;
			itemTableShapeLine7.GradingPointKey = Key16.Parse("2363");
			// 0x2713 again resolves to mark 10003, but in this piece's own TableShapeMark, added
			// below.
			itemTableShapeLine7.AddShapeMarkKey(new Key16(0x2713));
			itemTableShapeLine7.Key = Key16.Parse("36300");
			itemTableShapeLine7.ItemColor = new DataColor("#ff80c0c0");
			singleShape1.TableShapeLine.AddOrSet(itemTableShapeLine7);

			#endregion TableShapeLine.Item3

			#region TableShapeLine.Item4

			var itemTableShapeLine8 = singleShape1.TableShapeLine.CreateItem();
			itemTableShapeLine8.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			itemTableShapeLine8.LineLocationForMainLine = LineLocation.RightHalf;
			itemTableShapeLine8.LineSteppingXInStitches = 0;
			itemTableShapeLine8.LineSteppingYInStitches = 0;
			itemTableShapeLine8.SteppingFactor = 0;
			itemTableShapeLine8.LineSizeXInStitches = 0;
			itemTableShapeLine8.LineSizeYInStitches = 9;
			itemTableShapeLine8.LineSizeXInCm = 0;
			itemTableShapeLine8.LineSizeYInCm = 3;
			itemTableShapeLine8.SteppingFactorHandKnitting = 0;
			itemTableShapeLine8.IsDynamicLineFunction = true;
			itemTableShapeLine8.GradingPointKey = Key16.Parse("2364");
			itemTableShapeLine8.AddShapeMarkKey(new Key16(0x2714));
			itemTableShapeLine8.Key = Key16.Parse("36400");
			itemTableShapeLine8.ItemColor = new DataColor("#ffff40c0");
			singleShape1.TableShapeLine.AddOrSet(itemTableShapeLine8);

			#endregion TableShapeLine.Item4

			#endregion Shape.TableShapeLine

			#region Shape.TableShapeMark

			#region TableShapeMark.Item1

			// Same values as piece 51's marks. Written into singleShape1's table, so keys 10003
			// and 10004 here are separate from the identical keys on piece 51.
			var itemTableShapeMark3 = singleShape1.TableShapeMark.CreateItem();
			itemTableShapeMark3.ShapeMarkKind = ShapeMarkKind.LineDependend;
			itemTableShapeMark3.PositionAtShapeLine = ShapeMarkLinePos.AtStartPosition;
			itemTableShapeMark3.KnittingElement = UnionKeKeyOrId.Parse("33ca440a-b14d-4e6c-bfa8-f76d693e2642;;NotMirrored");
			itemTableShapeMark3.OffsetInUnitAtShapeLine = new Position<double>(0.3, 0);
			itemTableShapeMark3.GradingPointKey = Key16.Parse("0");
			itemTableShapeMark3.OffsetInStitchesAtShapeLine = new Position<int>(1, 0);
			itemTableShapeMark3.Key = Key16.Parse("10003");
			itemTableShapeMark3.Alignment = ShapeSideAnchor.LeftBottom;
			singleShape1.TableShapeMark.AddOrSet(itemTableShapeMark3);

			#endregion TableShapeMark.Item1

			#region TableShapeMark.Item2

			var itemTableShapeMark4 = singleShape1.TableShapeMark.CreateItem();
			itemTableShapeMark4.ShapeMarkKind = ShapeMarkKind.LineDependend;
			itemTableShapeMark4.PositionAtShapeLine = ShapeMarkLinePos.AtStartPosition;
			itemTableShapeMark4.KnittingElement = UnionKeKeyOrId.Parse("33ca440a-b14d-4e6c-bfa8-f76d693e2642;;Mirrored");
			itemTableShapeMark4.OffsetInUnitAtShapeLine = new Position<double>(-0.3, 0);
			itemTableShapeMark4.GradingPointKey = Key16.Parse("0");
			itemTableShapeMark4.OffsetInStitchesAtShapeLine = new Position<int>(-1, 0);
			itemTableShapeMark4.Key = Key16.Parse("10004");
			itemTableShapeMark4.Alignment = ShapeSideAnchor.RightBottom;
			singleShape1.TableShapeMark.AddOrSet(itemTableShapeMark4);

			#endregion TableShapeMark.Item2

			#endregion Shape.TableShapeMark

			#endregion SingleShape.FabricPiece52

			#endregion Shape.ShapeSize

			#endregion
		}
	}
}
