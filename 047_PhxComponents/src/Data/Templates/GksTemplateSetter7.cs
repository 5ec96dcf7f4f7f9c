/*
 * Applies a fixed grading template to a shape collection. It selects one shape size by id, then
 * writes dimensioning rows and mirrored grading points for fabric pieces 51 and 52 into the
 * grading tables. It then makes sure that size holds a single shape for each piece, each with four
 * shape lines. Everything runs top to bottom in SetTemplateData with no state kept between calls;
 * all results are written into the passed shapeData. Dimensioning rows and shape lines both refer
 * to grading points by key, so the keys must stay consistent across the three tables. When a piece
 * already has a single shape, the four line keys are merged into its existing base element rather
 * than building a new one.
 */
using System.Linq;
using Phx.Components.Data.PatternData.Shape;

namespace Phx.Components.Data.Templates
	{
	/// <summary>
	/// Implementation of the gks template GksTemplateSetter7.
	/// </summary>
	[System.Runtime.InteropServices.GuidAttribute("be86676b-8a4b-4b24-84e1-e17644b038ac")]
	public sealed class GksTemplateSetter7
		:
		Phx.Components.Data.Templates.IGksTemplateSetter
	{
		/// <summary>
		/// Method to set the template GksTemplateSetter7.
		/// </summary>
		/// <param name="shapeData">The shape data the template will be applied on.</param>
		public void SetTemplateData(Phx.Components.Data.PatternData.Shape.IShapeCollection shapeData)
			{
			// The size is selected before it is known to exist; the lookup further down creates it
			// if it is missing. The same id string recurs in every size-specific row and in that
			// lookup, so all copies must stay identical or the rows will point at a different size
			// than the one selected.
			shapeData.Grading.SelectedShapeSizeId = System.Guid.Parse(@"6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
			// Each brace block below builds one dimensioning row in the same order: CreateItem,
			// set flags and keys, attach one size-specific entry, attach one or more
			// point-to-point spans, and finally AddOrSet. A row is handed to the table only after
			// it is fully filled.
			Phx.Components.Data.PatternData.Tables.ITableRefDimensioning element1 = shapeData.Grading.TableDimensioning;
			{
				// Piece 51, measurement 5400: a horizontal span between grading points 1341 and
				// 1342, which are defined below as mirror images of each other.
				Phx.Components.Data.PatternData.Tables.ITableItemRefDimensioning tableItem = element1.CreateItem();
				tableItem.IsHorizontal = true;
				// In every row here, Key is the measurement or formula key plus the fabric piece
				// key. For example, 5400 + 51 gives 5451, and 15200 + 52 gives 15252. New rows
				// should follow the same sum so that keys stay unique per piece.
				tableItem.FabricPieceKey = Key16.Parse(@"51");
				tableItem.ShapeTypeControlId = System.Guid.Parse(@"24511bf5-20a4-4eb9-b365-3423b0fbb0e3");
				tableItem.Key = Key16.Parse(@"5451");
				tableItem.MeasurementKey = Key16.Parse(@"5400");
				// The size-specific entry only ties the row to the selected size id. Leaving
				// CorrectionInCm and CorrectionInStitches unset keeps their defaults; only the
				// 5151 row below sets them.
				Phx.Components.Data.PatternData.Tables.ISizeSpecificDimensioningData tableItemData0 = tableItem.CreateSizeSpecificDimensioningData();
				tableItemData0.ShapeSizeId = new System.Guid(@"6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
				tableItem.AddSizeSpecificDimensioningData(tableItemData0);
				// A concrete span runs from StartGradingPointKey to EndGradingPointKey. Factor 1
				// and Offset 0 take the distance between the two points unchanged.
				Phx.Components.Data.PatternData.Tables.IConcreteDimensioningData tableItemData1 = tableItem.CreateConcreteDimensioningData();
				tableItemData1.StartGradingPointKey = Key16.Parse(@"1341");
				tableItemData1.EndGradingPointKey = Key16.Parse(@"1342");
				// Factor scales the span and Offset shifts it; with 1 and 0 this row adds no
				// adjustment on top of the measured distance.
				tableItemData1.Factor = 1;
				tableItemData1.Offset = 0;
				tableItem.AddConcreteDimensioningData(tableItemData1);
				// AddOrSet is called last, after Key has been assigned, so the row is stored under
				// its final key.
				element1.AddOrSet(tableItem);
			}
			{
				// Piece 51, measurement 5100: a horizontal span between the mirrored points 1343
				// and 1344.
				Phx.Components.Data.PatternData.Tables.ITableItemRefDimensioning tableItem = element1.CreateItem();
				tableItem.IsHorizontal = true;
				tableItem.FabricPieceKey = Key16.Parse(@"51");
				tableItem.ShapeTypeControlId = System.Guid.Parse(@"24511bf5-20a4-4eb9-b365-3423b0fbb0e3");
				tableItem.Key = Key16.Parse(@"5151");
				tableItem.MeasurementKey = Key16.Parse(@"5100");
				Phx.Components.Data.PatternData.Tables.ISizeSpecificDimensioningData tableItemData0 = tableItem.CreateSizeSpecificDimensioningData();
				tableItemData0.ShapeSizeId = new System.Guid(@"6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
				// This is the only row that carries a correction for the selected size: minus 1.5
				// cm, or minus 9 stitches when worked in stitches.
				tableItemData0.CorrectionInCm = -1.5;
				tableItemData0.CorrectionInStitches = -9;
				tableItem.AddSizeSpecificDimensioningData(tableItemData0);
				Phx.Components.Data.PatternData.Tables.IConcreteDimensioningData tableItemData1 = tableItem.CreateConcreteDimensioningData();
				tableItemData1.StartGradingPointKey = Key16.Parse(@"1343");
				tableItemData1.EndGradingPointKey = Key16.Parse(@"1344");
				tableItemData1.Factor = 1;
				tableItemData1.Offset = 0;
				tableItem.AddConcreteDimensioningData(tableItemData1);
				element1.AddOrSet(tableItem);
			}
			{
				// Piece 51, formula 17000: IsHorizontal is left unset here, and the span runs from
				// point 1321 to point 1343. It is keyed by FormulaKey rather than MeasurementKey.
				Phx.Components.Data.PatternData.Tables.ITableItemRefDimensioning tableItem = element1.CreateItem();
				tableItem.FabricPieceKey = Key16.Parse(@"51");
				tableItem.ShapeTypeControlId = System.Guid.Parse(@"24511bf5-20a4-4eb9-b365-3423b0fbb0e3");
				tableItem.Key = Key16.Parse(@"17051");
				tableItem.FormulaKey = Key16.Parse(@"17000");
				Phx.Components.Data.PatternData.Tables.ISizeSpecificDimensioningData tableItemData0 = tableItem.CreateSizeSpecificDimensioningData();
				tableItemData0.ShapeSizeId = new System.Guid(@"6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
				tableItem.AddSizeSpecificDimensioningData(tableItemData0);
				Phx.Components.Data.PatternData.Tables.IConcreteDimensioningData tableItemData1 = tableItem.CreateConcreteDimensioningData();
				tableItemData1.StartGradingPointKey = Key16.Parse(@"1321");
				tableItemData1.EndGradingPointKey = Key16.Parse(@"1343");
				tableItemData1.Factor = 1;
				tableItemData1.Offset = 0;
				tableItem.AddConcreteDimensioningData(tableItemData1);
				element1.AddOrSet(tableItem);
			}
			{
				// Piece 52 uses measurement 5400 like row 5451, but sums two spans: 2341 to 2342
				// and 2343 to 2344. Each span is created and added separately, and they are added
				// in that order.
				Phx.Components.Data.PatternData.Tables.ITableItemRefDimensioning tableItem = element1.CreateItem();
				tableItem.IsHorizontal = true;
				tableItem.FabricPieceKey = Key16.Parse(@"52");
				tableItem.ShapeTypeControlId = System.Guid.Parse(@"24511bf5-20a4-4eb9-b365-3423b0fbb0e3");
				tableItem.Key = Key16.Parse(@"5452");
				tableItem.MeasurementKey = Key16.Parse(@"5400");
				Phx.Components.Data.PatternData.Tables.ISizeSpecificDimensioningData tableItemData0 = tableItem.CreateSizeSpecificDimensioningData();
				tableItemData0.ShapeSizeId = new System.Guid(@"6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
				tableItem.AddSizeSpecificDimensioningData(tableItemData0);
				Phx.Components.Data.PatternData.Tables.IConcreteDimensioningData tableItemData1 = tableItem.CreateConcreteDimensioningData();
				tableItemData1.StartGradingPointKey = Key16.Parse(@"2341");
				tableItemData1.EndGradingPointKey = Key16.Parse(@"2342");
				tableItemData1.Factor = 1;
				tableItemData1.Offset = 0;
				tableItem.AddConcreteDimensioningData(tableItemData1);
				// The second span is a separate object from CreateConcreteDimensioningData.
				// Reusing tableItemData1 would add the same instance twice.
				Phx.Components.Data.PatternData.Tables.IConcreteDimensioningData tableItemData2 = tableItem.CreateConcreteDimensioningData();
				tableItemData2.StartGradingPointKey = Key16.Parse(@"2343");
				tableItemData2.EndGradingPointKey = Key16.Parse(@"2344");
				tableItemData2.Factor = 1;
				tableItemData2.Offset = 0;
				tableItem.AddConcreteDimensioningData(tableItemData2);
				element1.AddOrSet(tableItem);
			}
			{
				// Piece 51, formula 15200: a span from point 1321 to point 1341, with no
				// horizontal flag.
				Phx.Components.Data.PatternData.Tables.ITableItemRefDimensioning tableItem = element1.CreateItem();
				tableItem.FabricPieceKey = Key16.Parse(@"51");
				tableItem.ShapeTypeControlId = System.Guid.Parse(@"24511bf5-20a4-4eb9-b365-3423b0fbb0e3");
				tableItem.Key = Key16.Parse(@"15251");
				tableItem.FormulaKey = Key16.Parse(@"15200");
				Phx.Components.Data.PatternData.Tables.ISizeSpecificDimensioningData tableItemData0 = tableItem.CreateSizeSpecificDimensioningData();
				tableItemData0.ShapeSizeId = new System.Guid(@"6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
				tableItem.AddSizeSpecificDimensioningData(tableItemData0);
				Phx.Components.Data.PatternData.Tables.IConcreteDimensioningData tableItemData1 = tableItem.CreateConcreteDimensioningData();
				tableItemData1.StartGradingPointKey = Key16.Parse(@"1321");
				tableItemData1.EndGradingPointKey = Key16.Parse(@"1341");
				tableItemData1.Factor = 1;
				tableItemData1.Offset = 0;
				tableItem.AddConcreteDimensioningData(tableItemData1);
				element1.AddOrSet(tableItem);
			}
			{
				// Same formula as row 15251 but for piece 52. It uses points 2321 and 2341,
				// following the piece-52 numbering used throughout.
				Phx.Components.Data.PatternData.Tables.ITableItemRefDimensioning tableItem = element1.CreateItem();
				tableItem.FabricPieceKey = Key16.Parse(@"52");
				tableItem.ShapeTypeControlId = System.Guid.Parse(@"24511bf5-20a4-4eb9-b365-3423b0fbb0e3");
				tableItem.Key = Key16.Parse(@"15252");
				tableItem.FormulaKey = Key16.Parse(@"15200");
				Phx.Components.Data.PatternData.Tables.ISizeSpecificDimensioningData tableItemData0 = tableItem.CreateSizeSpecificDimensioningData();
				tableItemData0.ShapeSizeId = new System.Guid(@"6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
				tableItem.AddSizeSpecificDimensioningData(tableItemData0);
				Phx.Components.Data.PatternData.Tables.IConcreteDimensioningData tableItemData1 = tableItem.CreateConcreteDimensioningData();
				tableItemData1.StartGradingPointKey = Key16.Parse(@"2321");
				tableItemData1.EndGradingPointKey = Key16.Parse(@"2341");
				tableItemData1.Factor = 1;
				tableItemData1.Offset = 0;
				tableItem.AddConcreteDimensioningData(tableItemData1);
				element1.AddOrSet(tableItem);
			}
			// Eight grading point rows follow, four for each piece. Each row names one partner
			// point that it mirrors on the vertical axis. The pairs are symmetric: 1341 with 1342,
			// 1343 with 1344, 2341 with 2342, and 2343 with 2344. Changing one side of a pair
			// without changing the other breaks that symmetry.
			Phx.Components.Data.PatternData.Tables.ITableRefGradingPoint element2 = shapeData.Grading.TableGradingPoint;
			{
				// The dependency is created from the item with its kind fixed to Mirror.
				// Orientation and the mirrored point are set on it before AddDependency attaches
				// it to this point.
				Phx.Components.Data.PatternData.Tables.ITableItemRefGradingPoint tableItem = element2.CreateItem();
				tableItem.FabricPieceKey = Key16.Parse(@"51");
				Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef tableItemData0 = tableItem.CreateDependency(Phx.Components.Data.PatternData.Tables.GradingPointDependendyKind.Mirror);
				tableItemData0.Orientation = Phx.Components.Data.PatternData.Tables.GradingPointDependencyOrientation.OnVerticalAxis;
				tableItemData0.KindMirrorGradingPointMirrored = Key16.Parse(@"1342");
				tableItem.AddDependency(tableItemData0);
				// ShapeTypeControlId and Key are assigned after the dependency is attached but
				// before AddOrSet, so the stored row has its key when it enters the table.
				tableItem.ShapeTypeControlId = System.Guid.Parse(@"24511bf5-20a4-4eb9-b365-3423b0fbb0e3");
				tableItem.Key = Key16.Parse(@"1341");
				element2.AddOrSet(tableItem);
			}
			{
				// Point 1343 mirrors 1344; these are the end points of the 5151 dimensioning span.
				Phx.Components.Data.PatternData.Tables.ITableItemRefGradingPoint tableItem = element2.CreateItem();
				tableItem.FabricPieceKey = Key16.Parse(@"51");
				Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef tableItemData0 = tableItem.CreateDependency(Phx.Components.Data.PatternData.Tables.GradingPointDependendyKind.Mirror);
				tableItemData0.Orientation = Phx.Components.Data.PatternData.Tables.GradingPointDependencyOrientation.OnVerticalAxis;
				tableItemData0.KindMirrorGradingPointMirrored = Key16.Parse(@"1344");
				tableItem.AddDependency(tableItemData0);
				tableItem.ShapeTypeControlId = System.Guid.Parse(@"24511bf5-20a4-4eb9-b365-3423b0fbb0e3");
				tableItem.Key = Key16.Parse(@"1343");
				element2.AddOrSet(tableItem);
			}
			{
				// Point 1342 mirrors back to 1341, closing the first pair for piece 51.
				Phx.Components.Data.PatternData.Tables.ITableItemRefGradingPoint tableItem = element2.CreateItem();
				tableItem.FabricPieceKey = Key16.Parse(@"51");
				Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef tableItemData0 = tableItem.CreateDependency(Phx.Components.Data.PatternData.Tables.GradingPointDependendyKind.Mirror);
				tableItemData0.Orientation = Phx.Components.Data.PatternData.Tables.GradingPointDependencyOrientation.OnVerticalAxis;
				tableItemData0.KindMirrorGradingPointMirrored = Key16.Parse(@"1341");
				tableItem.AddDependency(tableItemData0);
				tableItem.ShapeTypeControlId = System.Guid.Parse(@"24511bf5-20a4-4eb9-b365-3423b0fbb0e3");
				tableItem.Key = Key16.Parse(@"1342");
				element2.AddOrSet(tableItem);
			}
			{
				// Point 1344 mirrors back to 1343, closing the second pair for piece 51.
				Phx.Components.Data.PatternData.Tables.ITableItemRefGradingPoint tableItem = element2.CreateItem();
				tableItem.FabricPieceKey = Key16.Parse(@"51");
				Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef tableItemData0 = tableItem.CreateDependency(Phx.Components.Data.PatternData.Tables.GradingPointDependendyKind.Mirror);
				tableItemData0.Orientation = Phx.Components.Data.PatternData.Tables.GradingPointDependencyOrientation.OnVerticalAxis;
				tableItemData0.KindMirrorGradingPointMirrored = Key16.Parse(@"1343");
				tableItem.AddDependency(tableItemData0);
				tableItem.ShapeTypeControlId = System.Guid.Parse(@"24511bf5-20a4-4eb9-b365-3423b0fbb0e3");
				tableItem.Key = Key16.Parse(@"1344");
				element2.AddOrSet(tableItem);
			}
			{
				// Point 2341 mirrors 2342; piece 52 repeats the piece-51 layout with keys in the
				// 2xxx range.
				Phx.Components.Data.PatternData.Tables.ITableItemRefGradingPoint tableItem = element2.CreateItem();
				tableItem.FabricPieceKey = Key16.Parse(@"52");
				Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef tableItemData0 = tableItem.CreateDependency(Phx.Components.Data.PatternData.Tables.GradingPointDependendyKind.Mirror);
				tableItemData0.Orientation = Phx.Components.Data.PatternData.Tables.GradingPointDependencyOrientation.OnVerticalAxis;
				tableItemData0.KindMirrorGradingPointMirrored = Key16.Parse(@"2342");
				tableItem.AddDependency(tableItemData0);
				tableItem.ShapeTypeControlId = System.Guid.Parse(@"24511bf5-20a4-4eb9-b365-3423b0fbb0e3");
				tableItem.Key = Key16.Parse(@"2341");
				element2.AddOrSet(tableItem);
			}
			{
				// Point 2343 mirrors 2344; both are end points of the second span in row 5452.
				Phx.Components.Data.PatternData.Tables.ITableItemRefGradingPoint tableItem = element2.CreateItem();
				tableItem.FabricPieceKey = Key16.Parse(@"52");
				Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef tableItemData0 = tableItem.CreateDependency(Phx.Components.Data.PatternData.Tables.GradingPointDependendyKind.Mirror);
				tableItemData0.Orientation = Phx.Components.Data.PatternData.Tables.GradingPointDependencyOrientation.OnVerticalAxis;
				tableItemData0.KindMirrorGradingPointMirrored = Key16.Parse(@"2344");
				tableItem.AddDependency(tableItemData0);
				tableItem.ShapeTypeControlId = System.Guid.Parse(@"24511bf5-20a4-4eb9-b365-3423b0fbb0e3");
				tableItem.Key = Key16.Parse(@"2343");
				element2.AddOrSet(tableItem);
			}
			{
				// Point 2342 mirrors back to 2341.
				Phx.Components.Data.PatternData.Tables.ITableItemRefGradingPoint tableItem = element2.CreateItem();
				tableItem.FabricPieceKey = Key16.Parse(@"52");
				Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef tableItemData0 = tableItem.CreateDependency(Phx.Components.Data.PatternData.Tables.GradingPointDependendyKind.Mirror);
				tableItemData0.Orientation = Phx.Components.Data.PatternData.Tables.GradingPointDependencyOrientation.OnVerticalAxis;
				tableItemData0.KindMirrorGradingPointMirrored = Key16.Parse(@"2341");
				tableItem.AddDependency(tableItemData0);
				tableItem.ShapeTypeControlId = System.Guid.Parse(@"24511bf5-20a4-4eb9-b365-3423b0fbb0e3");
				tableItem.Key = Key16.Parse(@"2342");
				element2.AddOrSet(tableItem);
			}
			{
				// Point 2344 mirrors back to 2343, closing the last pair.
				Phx.Components.Data.PatternData.Tables.ITableItemRefGradingPoint tableItem = element2.CreateItem();
				tableItem.FabricPieceKey = Key16.Parse(@"52");
				Phx.Components.Data.PatternData.Tables.IGradingPointDependencyRef tableItemData0 = tableItem.CreateDependency(Phx.Components.Data.PatternData.Tables.GradingPointDependendyKind.Mirror);
				tableItemData0.Orientation = Phx.Components.Data.PatternData.Tables.GradingPointDependencyOrientation.OnVerticalAxis;
				tableItemData0.KindMirrorGradingPointMirrored = Key16.Parse(@"2343");
				tableItem.AddDependency(tableItemData0);
				tableItem.ShapeTypeControlId = System.Guid.Parse(@"24511bf5-20a4-4eb9-b365-3423b0fbb0e3");
				tableItem.Key = Key16.Parse(@"2344");
				element2.AddOrSet(tableItem);
			}
			// Looks up the shape size whose Id equals the selected size id. FirstOrDefault returns
			// null when no size matches, and that case is handled next.
			Phx.Components.Data.PatternData.Shape.IShapeSizeData shapeSizeData = shapeData.ShapeSizes.FirstOrDefault(size => size.Id == System.Guid.Parse(@"6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));
			// When the size is missing it is created here, so everything after this block can rely
			// on shapeSizeData being non-null.
			if (shapeSizeData == null)
				{
				// A newly created size is named "M", marked as the base size and given the
				// selected id. Without this id the lookup above would not find it on a later run.
				shapeSizeData = shapeData.CreateShapeSize(@"M");
				shapeSizeData.IsBase = true;
				shapeSizeData.Id = System.Guid.Parse(@"6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
				}
			// Piece 51 takes one of two paths. If the size has no single shape for this piece, one
			// is built from scratch. Otherwise the four line keys and their rows are merged into
			// the existing shape.
			if (!shapeSizeData.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 51))
				{
				// The new single shape is created for shapeSizeData. CreateBaseShapeElement must
				// run before BaseShapeElement is read below.
				Phx.Components.Data.PatternData.Shape.ISingleShapeData singleShapeData = shapeData.CreateNewSingleShape(shapeSizeData);
				singleShapeData.CreateBaseShapeElement();
				// Every single shape built by this template gets the same dimension, 150 by 187,
				// and is marked as grading input.
				singleShapeData.SetDimension(150, 187);
				singleShapeData.ShapeInputType = Phx.Components.Data.PatternData.Shape.ShapeInputType.Grading;
				singleShapeData.FabricPieceKey = Key16.Parse(@"51");
				Phx.Components.Data.PatternData.Shape.IShapeElementData shapeElement0 = singleShapeData.BaseShapeElement;
				shapeElement0.GeometryMirrorType = Phx.Components.Data.PatternData.MirrorKind.None;
				shapeElement0.AddShapeLineKey(new Key16(34100));
				shapeElement0.AddShapeLineKey(new Key16(34300));
				shapeElement0.AddShapeLineKey(new Key16(34200));
				shapeElement0.AddShapeLineKey(new Key16(34400));
				// The rows below define the four lines named above. Each row is keyed by the same
				// value that was added to the base element, and each points at one grading point
				// of piece 51.
				Phx.Components.Data.PatternData.Tables.ITableRefShapeLine element3 = singleShapeData.TableShapeLine;
				{
					Phx.Components.Data.PatternData.Tables.ITableItemRefShapeLine tableItem = element3.CreateItem();
					tableItem.ShapeCurveTypeForMainLine = Phx.Components.Data.PatternData.Shape.ShapeCurveType.JCurve;
					tableItem.LineSteppingXInStitches = 0;
					tableItem.LineSteppingYInStitches = 0;
					tableItem.SteppingFactor = 0;
					tableItem.LineSizeXInStitches = -19;
					tableItem.LineSizeYInStitches = 22;
					tableItem.LineSizeXInCm = -6;
					tableItem.LineSizeYInCm = 6;
					tableItem.SteppingFactorHandKnitting = 0;
					tableItem.ShapeLineFunctionType = Phx.Components.Data.PatternData.Shape.ShapeLineFunctionType.Narrowing;
					tableItem.IsDynamicLineFunction = true;
					tableItem.GradingPointKey = Key16.Parse(@"1341");
					tableItem.Key = Key16.Parse(@"34100");
					tableItem.ItemColor = new DataColor("#ff80c0c0");
					element3.AddOrSet(tableItem);
				}
				{
					Phx.Components.Data.PatternData.Tables.ITableItemRefShapeLine tableItem = element3.CreateItem();
					tableItem.ShapeCurveTypeForMainLine = Phx.Components.Data.PatternData.Shape.ShapeCurveType.JCurve;
					tableItem.LineLocationForMainLine = Phx.Components.Data.PatternData.Shape.LineLocation.RightHalf;
					tableItem.LineSteppingXInStitches = 0;
					tableItem.LineSteppingYInStitches = 0;
					tableItem.SteppingFactor = 0;
					tableItem.LineSizeXInStitches = -19;
					tableItem.LineSizeYInStitches = 22;
					tableItem.LineSizeXInCm = -6;
					tableItem.LineSizeYInCm = 6;
					tableItem.SteppingFactorHandKnitting = 0;
					tableItem.ShapeLineFunctionType = Phx.Components.Data.PatternData.Shape.ShapeLineFunctionType.Narrowing;
					tableItem.IsDynamicLineFunction = true;
					tableItem.GradingPointKey = Key16.Parse(@"1342");
					tableItem.Key = Key16.Parse(@"34200");
					tableItem.ItemColor = new DataColor("#ffff40c0");
					element3.AddOrSet(tableItem);
				}
				{
					Phx.Components.Data.PatternData.Tables.ITableItemRefShapeLine tableItem = element3.CreateItem();
					tableItem.ShapeCurveTypeForMainLine = Phx.Components.Data.PatternData.Shape.ShapeCurveType.AngularInsideForm;
					tableItem.LineSteppingXInStitches = 0;
					tableItem.LineSteppingYInStitches = 0;
					tableItem.SteppingFactor = 0;
					tableItem.LineSizeXInStitches = 0;
					tableItem.LineSizeYInStitches = 30;
					tableItem.LineSizeXInCm = 0;
					tableItem.LineSizeYInCm = 10;
					tableItem.SteppingFactorHandKnitting = 0;
					tableItem.IsDynamicLineFunction = true;
					tableItem.GradingPointKey = Key16.Parse(@"1343");
					tableItem.Key = Key16.Parse(@"34300");
					tableItem.ItemColor = new DataColor("#ffc04000");
					element3.AddOrSet(tableItem);
				}
				{
					Phx.Components.Data.PatternData.Tables.ITableItemRefShapeLine tableItem = element3.CreateItem();
					tableItem.ShapeCurveTypeForMainLine = Phx.Components.Data.PatternData.Shape.ShapeCurveType.AngularInsideForm;
					tableItem.LineLocationForMainLine = Phx.Components.Data.PatternData.Shape.LineLocation.RightHalf;
					tableItem.LineSteppingXInStitches = 0;
					tableItem.LineSteppingYInStitches = 0;
					tableItem.SteppingFactor = 0;
					tableItem.LineSizeXInStitches = 0;
					tableItem.LineSizeYInStitches = 30;
					tableItem.LineSizeXInCm = 0;
					tableItem.LineSizeYInCm = 10;
					tableItem.SteppingFactorHandKnitting = 0;
					tableItem.IsDynamicLineFunction = true;
					tableItem.GradingPointKey = Key16.Parse(@"1344");
					tableItem.Key = Key16.Parse(@"34400");
					tableItem.ItemColor = new DataColor("#ff8c632b");
					element3.AddOrSet(tableItem);
				}
				}
			else
				{
				// Reached only when Any found a shape for piece 51, so FirstOrDefault returns that
				// shape here and not null.
				Phx.Components.Data.PatternData.Shape.ISingleShapeData singleShapeData = shapeSizeData.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 51);
				Phx.Components.Data.PatternData.Shape.IShapeElementData shapeElement0 = singleShapeData.BaseShapeElement;
				// Finds the first existing line key that divides evenly by 200. For example, 34200
				// % 200 is 0, while 34100 % 200 is 100. That key is the anchor for the two inserts
				// that follow.
				Key16 key = shapeElement0.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
				// InsertShapeLineKey places 34100 and then 34300 relative to the anchor key, in
				// that order. The other two keys are appended at the end of the list.
				shapeElement0.InsertShapeLineKey(new Key16(34100), key);
				shapeElement0.InsertShapeLineKey(new Key16(34300), key);
				// The right-half lines are appended rather than inserted, so they end up after
				// every existing key.
				shapeElement0.AddShapeLineKey(new Key16(34200));
				shapeElement0.AddShapeLineKey(new Key16(34400));
				// These four rows match the ones in the new-shape branch exactly. Any change to a
				// line's values has to be made in both branches.
				Phx.Components.Data.PatternData.Tables.ITableRefShapeLine element3 = singleShapeData.TableShapeLine;
				{
					Phx.Components.Data.PatternData.Tables.ITableItemRefShapeLine tableItem = element3.CreateItem();
					tableItem.ShapeCurveTypeForMainLine = Phx.Components.Data.PatternData.Shape.ShapeCurveType.JCurve;
					tableItem.LineSteppingXInStitches = 0;
					tableItem.LineSteppingYInStitches = 0;
					tableItem.SteppingFactor = 0;
					tableItem.LineSizeXInStitches = -19;
					tableItem.LineSizeYInStitches = 22;
					tableItem.LineSizeXInCm = -6;
					tableItem.LineSizeYInCm = 6;
					tableItem.SteppingFactorHandKnitting = 0;
					tableItem.ShapeLineFunctionType = Phx.Components.Data.PatternData.Shape.ShapeLineFunctionType.Narrowing;
					tableItem.IsDynamicLineFunction = true;
					tableItem.GradingPointKey = Key16.Parse(@"1341");
					tableItem.Key = Key16.Parse(@"34100");
					tableItem.ItemColor = new DataColor("#ff80c0c0");
					element3.AddOrSet(tableItem);
				}
				{
					Phx.Components.Data.PatternData.Tables.ITableItemRefShapeLine tableItem = element3.CreateItem();
					tableItem.ShapeCurveTypeForMainLine = Phx.Components.Data.PatternData.Shape.ShapeCurveType.JCurve;
					tableItem.LineLocationForMainLine = Phx.Components.Data.PatternData.Shape.LineLocation.RightHalf;
					tableItem.LineSteppingXInStitches = 0;
					tableItem.LineSteppingYInStitches = 0;
					tableItem.SteppingFactor = 0;
					tableItem.LineSizeXInStitches = -19;
					tableItem.LineSizeYInStitches = 22;
					tableItem.LineSizeXInCm = -6;
					tableItem.LineSizeYInCm = 6;
					tableItem.SteppingFactorHandKnitting = 0;
					tableItem.ShapeLineFunctionType = Phx.Components.Data.PatternData.Shape.ShapeLineFunctionType.Narrowing;
					tableItem.IsDynamicLineFunction = true;
					tableItem.GradingPointKey = Key16.Parse(@"1342");
					tableItem.Key = Key16.Parse(@"34200");
					tableItem.ItemColor = new DataColor("#ffff40c0");
					element3.AddOrSet(tableItem);
				}
				{
					Phx.Components.Data.PatternData.Tables.ITableItemRefShapeLine tableItem = element3.CreateItem();
					tableItem.ShapeCurveTypeForMainLine = Phx.Components.Data.PatternData.Shape.ShapeCurveType.AngularInsideForm;
					tableItem.LineSteppingXInStitches = 0;
					tableItem.LineSteppingYInStitches = 0;
					tableItem.SteppingFactor = 0;
					tableItem.LineSizeXInStitches = 0;
					tableItem.LineSizeYInStitches = 30;
					tableItem.LineSizeXInCm = 0;
					tableItem.LineSizeYInCm = 10;
					tableItem.SteppingFactorHandKnitting = 0;
					tableItem.IsDynamicLineFunction = true;
					tableItem.GradingPointKey = Key16.Parse(@"1343");
					tableItem.Key = Key16.Parse(@"34300");
					tableItem.ItemColor = new DataColor("#ffc04000");
					element3.AddOrSet(tableItem);
				}
				{
					Phx.Components.Data.PatternData.Tables.ITableItemRefShapeLine tableItem = element3.CreateItem();
					tableItem.ShapeCurveTypeForMainLine = Phx.Components.Data.PatternData.Shape.ShapeCurveType.AngularInsideForm;
					tableItem.LineLocationForMainLine = Phx.Components.Data.PatternData.Shape.LineLocation.RightHalf;
					tableItem.LineSteppingXInStitches = 0;
					tableItem.LineSteppingYInStitches = 0;
					tableItem.SteppingFactor = 0;
					tableItem.LineSizeXInStitches = 0;
					tableItem.LineSizeYInStitches = 30;
					tableItem.LineSizeXInCm = 0;
					tableItem.LineSizeYInCm = 10;
					tableItem.SteppingFactorHandKnitting = 0;
					tableItem.IsDynamicLineFunction = true;
					tableItem.GradingPointKey = Key16.Parse(@"1344");
					tableItem.Key = Key16.Parse(@"34400");
					tableItem.ItemColor = new DataColor("#ff8c632b");
					element3.AddOrSet(tableItem);
				}
				}
			// Piece 52 takes the same two paths as piece 51. Both checks run against the same
			// shapeSizeData, so the two pieces are handled independently of each other.
			if (!shapeSizeData.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 52))
				{
				// The new piece-52 shape gets the same dimension, input type and line key order as
				// the piece-51 shape, but is tied to fabric piece 52.
				Phx.Components.Data.PatternData.Shape.ISingleShapeData singleShapeData = shapeData.CreateNewSingleShape(shapeSizeData);
				singleShapeData.CreateBaseShapeElement();
				singleShapeData.SetDimension(150, 187);
				singleShapeData.ShapeInputType = Phx.Components.Data.PatternData.Shape.ShapeInputType.Grading;
				singleShapeData.FabricPieceKey = Key16.Parse(@"52");
				Phx.Components.Data.PatternData.Shape.IShapeElementData shapeElement0 = singleShapeData.BaseShapeElement;
				shapeElement0.GeometryMirrorType = Phx.Components.Data.PatternData.MirrorKind.None;
				shapeElement0.AddShapeLineKey(new Key16(34100));
				shapeElement0.AddShapeLineKey(new Key16(34300));
				shapeElement0.AddShapeLineKey(new Key16(34200));
				shapeElement0.AddShapeLineKey(new Key16(34400));
				// The line rows use the same keys, 34100 to 34400, as piece 51. They are stored in
				// this shape's own TableShapeLine and anchored at the 2xxx grading points.
				Phx.Components.Data.PatternData.Tables.ITableRefShapeLine element3 = singleShapeData.TableShapeLine;
				{
					Phx.Components.Data.PatternData.Tables.ITableItemRefShapeLine tableItem = element3.CreateItem();
					tableItem.ShapeCurveTypeForMainLine = Phx.Components.Data.PatternData.Shape.ShapeCurveType.JCurve;
					tableItem.LineSteppingXInStitches = 0;
					tableItem.LineSteppingYInStitches = 0;
					tableItem.SteppingFactor = 0;
					tableItem.LineSizeXInStitches = -19;
					tableItem.LineSizeYInStitches = 22;
					tableItem.LineSizeXInCm = -6;
					tableItem.LineSizeYInCm = 6;
					tableItem.SteppingFactorHandKnitting = 0;
					tableItem.ShapeLineFunctionType = Phx.Components.Data.PatternData.Shape.ShapeLineFunctionType.Narrowing;
					tableItem.IsDynamicLineFunction = true;
					tableItem.GradingPointKey = Key16.Parse(@"2341");
					tableItem.Key = Key16.Parse(@"34100");
					tableItem.ItemColor = new DataColor("#ff80c0c0");
					element3.AddOrSet(tableItem);
				}
				{
					Phx.Components.Data.PatternData.Tables.ITableItemRefShapeLine tableItem = element3.CreateItem();
					tableItem.ShapeCurveTypeForMainLine = Phx.Components.Data.PatternData.Shape.ShapeCurveType.JCurve;
					tableItem.LineLocationForMainLine = Phx.Components.Data.PatternData.Shape.LineLocation.RightHalf;
					tableItem.LineSteppingXInStitches = 0;
					tableItem.LineSteppingYInStitches = 0;
					tableItem.SteppingFactor = 0;
					tableItem.LineSizeXInStitches = -19;
					tableItem.LineSizeYInStitches = 22;
					tableItem.LineSizeXInCm = -6;
					tableItem.LineSizeYInCm = 6;
					tableItem.SteppingFactorHandKnitting = 0;
					tableItem.ShapeLineFunctionType = Phx.Components.Data.PatternData.Shape.ShapeLineFunctionType.Narrowing;
					tableItem.IsDynamicLineFunction = true;
					tableItem.GradingPointKey = Key16.Parse(@"2342");
					tableItem.Key = Key16.Parse(@"34200");
					tableItem.ItemColor = new DataColor("#ffff40c0");
					element3.AddOrSet(tableItem);
				}
				{
					// Unlike the piece-51 version, this line steps 38 stitches in Y and leaves
					// SteppingFactor unset.
					Phx.Components.Data.PatternData.Tables.ITableItemRefShapeLine tableItem = element3.CreateItem();
					tableItem.ShapeCurveTypeForMainLine = Phx.Components.Data.PatternData.Shape.ShapeCurveType.AngularInsideForm;
					tableItem.LineSteppingXInStitches = 0;
					tableItem.LineSteppingYInStitches = 38;
					tableItem.LineSizeXInStitches = 0;
					tableItem.LineSizeYInStitches = 30;
					tableItem.LineSizeXInCm = 0;
					tableItem.LineSizeYInCm = 10;
					tableItem.SteppingFactorHandKnitting = 0;
					tableItem.IsDynamicLineFunction = true;
					tableItem.GradingPointKey = Key16.Parse(@"2343");
					tableItem.Key = Key16.Parse(@"34300");
					tableItem.ItemColor = new DataColor("#ffc04000");
					element3.AddOrSet(tableItem);
				}
				{
					Phx.Components.Data.PatternData.Tables.ITableItemRefShapeLine tableItem = element3.CreateItem();
					tableItem.ShapeCurveTypeForMainLine = Phx.Components.Data.PatternData.Shape.ShapeCurveType.AngularInsideForm;
					tableItem.LineLocationForMainLine = Phx.Components.Data.PatternData.Shape.LineLocation.RightHalf;
					tableItem.LineSteppingXInStitches = 0;
					tableItem.LineSteppingYInStitches = 38;
					tableItem.LineSizeXInStitches = 0;
					tableItem.LineSizeYInStitches = 30;
					tableItem.LineSizeXInCm = 0;
					tableItem.LineSizeYInCm = 10;
					tableItem.SteppingFactorHandKnitting = 0;
					tableItem.IsDynamicLineFunction = true;
					tableItem.GradingPointKey = Key16.Parse(@"2344");
					tableItem.Key = Key16.Parse(@"34400");
					tableItem.ItemColor = new DataColor("#ff8c632b");
					element3.AddOrSet(tableItem);
				}
				}
			else
				{
				// Reached only when a piece-52 shape exists, so the result here is that shape and
				// not null.
				Phx.Components.Data.PatternData.Shape.ISingleShapeData singleShapeData = shapeSizeData.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 52);
				Phx.Components.Data.PatternData.Shape.IShapeElementData shapeElement0 = singleShapeData.BaseShapeElement;
				// The same anchor search as for piece 51: the first line key that divides evenly
				// by 200 marks where 34100 and 34300 are inserted.
				Key16 key = shapeElement0.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
				shapeElement0.InsertShapeLineKey(new Key16(34100), key);
				shapeElement0.InsertShapeLineKey(new Key16(34300), key);
				shapeElement0.AddShapeLineKey(new Key16(34200));
				shapeElement0.AddShapeLineKey(new Key16(34400));
				// These rows must stay identical to the new-shape piece-52 rows, including the
				// 38-stitch Y stepping on 34300 and 34400.
				Phx.Components.Data.PatternData.Tables.ITableRefShapeLine element3 = singleShapeData.TableShapeLine;
				{
					Phx.Components.Data.PatternData.Tables.ITableItemRefShapeLine tableItem = element3.CreateItem();
					tableItem.ShapeCurveTypeForMainLine = Phx.Components.Data.PatternData.Shape.ShapeCurveType.JCurve;
					tableItem.LineSteppingXInStitches = 0;
					tableItem.LineSteppingYInStitches = 0;
					tableItem.SteppingFactor = 0;
					tableItem.LineSizeXInStitches = -19;
					tableItem.LineSizeYInStitches = 22;
					tableItem.LineSizeXInCm = -6;
					tableItem.LineSizeYInCm = 6;
					tableItem.SteppingFactorHandKnitting = 0;
					tableItem.ShapeLineFunctionType = Phx.Components.Data.PatternData.Shape.ShapeLineFunctionType.Narrowing;
					tableItem.IsDynamicLineFunction = true;
					tableItem.GradingPointKey = Key16.Parse(@"2341");
					tableItem.Key = Key16.Parse(@"34100");
					tableItem.ItemColor = new DataColor("#ff80c0c0");
					element3.AddOrSet(tableItem);
				}
				{
					Phx.Components.Data.PatternData.Tables.ITableItemRefShapeLine tableItem = element3.CreateItem();
					tableItem.ShapeCurveTypeForMainLine = Phx.Components.Data.PatternData.Shape.ShapeCurveType.JCurve;
					tableItem.LineLocationForMainLine = Phx.Components.Data.PatternData.Shape.LineLocation.RightHalf;
					tableItem.LineSteppingXInStitches = 0;
					tableItem.LineSteppingYInStitches = 0;
					tableItem.SteppingFactor = 0;
					tableItem.LineSizeXInStitches = -19;
					tableItem.LineSizeYInStitches = 22;
					tableItem.LineSizeXInCm = -6;
					tableItem.LineSizeYInCm = 6;
					tableItem.SteppingFactorHandKnitting = 0;
					tableItem.ShapeLineFunctionType = Phx.Components.Data.PatternData.Shape.ShapeLineFunctionType.Narrowing;
					tableItem.IsDynamicLineFunction = true;
					tableItem.GradingPointKey = Key16.Parse(@"2342");
					tableItem.Key = Key16.Parse(@"34200");
					tableItem.ItemColor = new DataColor("#ffff40c0");
					element3.AddOrSet(tableItem);
				}
				{
					Phx.Components.Data.PatternData.Tables.ITableItemRefShapeLine tableItem = element3.CreateItem();
					tableItem.ShapeCurveTypeForMainLine = Phx.Components.Data.PatternData.Shape.ShapeCurveType.AngularInsideForm;
					tableItem.LineSteppingXInStitches = 0;
					tableItem.LineSteppingYInStitches = 38;
					tableItem.LineSizeXInStitches = 0;
					tableItem.LineSizeYInStitches = 30;
					tableItem.LineSizeXInCm = 0;
					tableItem.LineSizeYInCm = 10;
					tableItem.SteppingFactorHandKnitting = 0;
					tableItem.IsDynamicLineFunction = true;
					tableItem.GradingPointKey = Key16.Parse(@"2343");
					tableItem.Key = Key16.Parse(@"34300");
					tableItem.ItemColor = new DataColor("#ffc04000");
					element3.AddOrSet(tableItem);
				}
				{
					Phx.Components.Data.PatternData.Tables.ITableItemRefShapeLine tableItem = element3.CreateItem();
					tableItem.ShapeCurveTypeForMainLine = Phx.Components.Data.PatternData.Shape.ShapeCurveType.AngularInsideForm;
					tableItem.LineLocationForMainLine = Phx.Components.Data.PatternData.Shape.LineLocation.RightHalf;
					tableItem.LineSteppingXInStitches = 0;
					tableItem.LineSteppingYInStitches = 38;
					tableItem.LineSizeXInStitches = 0;
					tableItem.LineSizeYInStitches = 30;
					tableItem.LineSizeXInCm = 0;
					tableItem.LineSizeYInCm = 10;
					tableItem.SteppingFactorHandKnitting = 0;
					tableItem.IsDynamicLineFunction = true;
					tableItem.GradingPointKey = Key16.Parse(@"2344");
					tableItem.Key = Key16.Parse(@"34400");
					tableItem.ItemColor = new DataColor("#ff8c632b");
					element3.AddOrSet(tableItem);
				}
				}
			}
		}
	}
