/*
 * Fills a shape collection with one fixed template for fabric piece 51 in the base size M: three
 * table dimensioning entries, four grading points that mirror each other in pairs, and six shape
 * lines on that piece's base shape element. SetTemplateData writes the grading tables first, then
 * looks up the size by its identifier and creates it as the base size when it is absent. If the
 * size has no single shape for piece 51, a new shape is built and its six line keys are appended
 * in order. Otherwise the existing shape gets the three left-side keys inserted at an anchor key
 * and the three right-side keys appended. Both branches then write the same six shape line
 * records, and the size identifier appears as a literal in six places that must stay equal.
 */
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.Templates;

/// <summary>
/// The GuidAttribute gives this type a fixed identifier, which Type.GUID returns instead of a
/// generated one.
/// </summary>
[Guid("583c4123-a389-413c-8f71-7e63eecb51ba")]
public sealed class GksTemplateSetter53 : IGksTemplateSetter
{
	/// <summary>
	/// Works on shapeData in place and returns nothing. On a repeat call, the size and piece-51
	/// shape from the first call are found, so the second shape branch is taken instead of the
	/// first.
	/// </summary>
	public void SetTemplateData(IShapeCollection shapeData)
	{
		// Selects size M before the ShapeSize region has made sure that size exists. The same
		// identifier is used in the lookup and creation further down.
		shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

		#region TableDimensioning
		// Each of the three entries for piece 51 is built with CreateItem, filled, and then passed
		// to AddOrSet. Each Key is its measurement or formula key plus the piece number: 5400 + 51
		// = 5451, 5100 + 51 = 5151 and 15200 + 51 = 15251.
		var tableDimensioning = shapeData.Grading.TableDimensioning;

		// Breite, mit DimWert aus Gradingpunkten
		var tdim = tableDimensioning.CreateItem();
		tdim.IsHorizontal = true;
		tdim.FabricPieceKey = Key16.Parse("51");
		tdim.ShapeTypeControlId = Guid.Parse("f6bcde64-103f-4960-ac87-be4b45ee56d3"); // Control Nr 99
		tdim.Key = Key16.Parse("5451");
		tdim.MeasurementKey = Key16.Parse("5400");

		// The size-specific record ties this entry to size M. Unlike the second entry, it sets no
		// correction.
		var tdimsize = tdim.CreateSizeSpecificDimensioningData();
		tdimsize.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"); // ShapeSize M
		tdim.AddSizeSpecificDimensioningData(tdimsize);
		// Dimensionierung in cm mittels Gradingpunkten
		var tdimcon = tdim.CreateConcreteDimensioningData();
		// The span runs from grading point 1341 to 1342, a pair that the grading point table below
		// defines as mirror images of each other.
		tdimcon.StartGradingPointKey = Key16.Parse("1341");
		tdimcon.EndGradingPointKey = Key16.Parse("1342");
		tdimcon.Factor = 1;
		tdimcon.Offset = -2.0;
		tdim.AddConcreteDimensioningData(tdimcon);

		tableDimensioning.AddOrSet(tdim);

		// Breite, mit DimWert aus Gradingpunkten mit Abweichung
		tdim = tableDimensioning.CreateItem();
		tdim.IsHorizontal = true;
		tdim.FabricPieceKey = Key16.Parse("51");
		tdim.ShapeTypeControlId = Guid.Parse("f6bcde64-103f-4960-ac87-be4b45ee56d3"); // Control Nr 99
		tdim.Key = Key16.Parse("5151");
		tdim.MeasurementKey = Key16.Parse("5100");

		tdimsize = tdim.CreateSizeSpecificDimensioningData();
		tdimsize.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"); // ShapeSize M
		// This entry carries a correction in both units, -1.5 cm and -9 stitches, on top of its
		// grading point data.
		tdimsize.CorrectionInCm = -1.5;
		tdimsize.CorrectionInStitches = -9;
		tdim.AddSizeSpecificDimensioningData(tdimsize);
		// Dimensionierung in cm mittels Gradingpunkten
		tdimcon = tdim.CreateConcreteDimensioningData();
		tdimcon.StartGradingPointKey = Key16.Parse("1343");
		tdimcon.EndGradingPointKey = Key16.Parse("1344");
		tdimcon.Factor = 1;
		tdimcon.Offset = -5.0;
		tdim.AddConcreteDimensioningData(tdimcon);
		// A second concrete record goes into the same entry, so this dimension draws on two
		// grading point pairs: 1343 to 1344 with offset -5.0, and 1353 to 1354 with offset 12.0.
		tdimcon = tdim.CreateConcreteDimensioningData();
		tdimcon.StartGradingPointKey = Key16.Parse("1353");
		tdimcon.EndGradingPointKey = Key16.Parse("1354");
		tdimcon.Factor = 1;
		tdimcon.Offset = 12.0;
		tdim.AddConcreteDimensioningData(tdimcon);

		tableDimensioning.AddOrSet(tdim);


		// Weite mit Formel
		tdim = tableDimensioning.CreateItem();
		// IsHorizontal is left unset here, while both width entries set it to true. This entry
		// uses FormulaKey where the others use MeasurementKey.
		tdim.FabricPieceKey = Key16.Parse("51");
		tdim.ShapeTypeControlId = Guid.Parse("f6bcde64-103f-4960-ac87-be4b45ee56d3"); // Control Nr 99
		tdim.Key = Key16.Parse("15251");
		tdim.FormulaKey = Key16.Parse("15200");

		tdimsize = tdim.CreateSizeSpecificDimensioningData();
		tdimsize.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"); // ShapeSize M
		tdim.AddSizeSpecificDimensioningData(tdimsize);
		// Dimensionierung in cm mittels Gradingpunkten
		tdimcon = tdim.CreateConcreteDimensioningData();
		tdimcon.StartGradingPointKey = Key16.Parse("1322");
		tdimcon.EndGradingPointKey = Key16.Parse("1342");
		tdimcon.Factor = 1;
		tdimcon.Offset = 4.0;
		tdim.AddConcreteDimensioningData(tdimcon);

		tableDimensioning.AddOrSet(tdim);

		#endregion TableDimensioning
		#region TableGradingPoint
		// Four points for piece 51 follow, each with one mirror dependency on the vertical axis.
		// They form two pairs that name each other: 1341 with 1342, and 1343 with 1344. The shape
		// lines below attach to these same keys, with left lines on 1341 and 1343 and right-half
		// lines on 1342 and 1344.
		var tableGradingPoint = shapeData.Grading.TableGradingPoint;

		var gp = tableGradingPoint.CreateItem();
		gp.FabricPieceKey = Key16.Parse("51");

		// The dependency is created from gp and added back to it before gp's own Key is set. Its
		// mirrored key names the partner point.
		var gpdep = gp.CreateDependency(GradingPointDependendyKind.Mirror);
		gpdep.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
		gpdep.KindMirrorGradingPointMirrored = Key16.Parse("1342");
		gp.AddDependency(gpdep);

		gp.ShapeTypeControlId = Guid.Parse("f6bcde64-103f-4960-ac87-be4b45ee56d3"); // Control Nr 99
		gp.Key = Key16.Parse("1341");

		tableGradingPoint.AddOrSet(gp);

		gp = tableGradingPoint.CreateItem();
		gp.FabricPieceKey = Key16.Parse("51");

		gpdep = gp.CreateDependency(GradingPointDependendyKind.Mirror);
		gpdep.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
		gpdep.KindMirrorGradingPointMirrored = Key16.Parse("1344");
		gp.AddDependency(gpdep);

		gp.ShapeTypeControlId = Guid.Parse("f6bcde64-103f-4960-ac87-be4b45ee56d3"); // Control Nr 99
		gp.Key = Key16.Parse("1343");

		tableGradingPoint.AddOrSet(gp);

		gp = tableGradingPoint.CreateItem();
		gp.FabricPieceKey = Key16.Parse("51");

		gpdep = gp.CreateDependency(GradingPointDependendyKind.Mirror);
		gpdep.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
		// 1342 points back to 1341, which closes the first pair. The next point closes the second
		// pair the same way, with 1344 pointing back to 1343.
		gpdep.KindMirrorGradingPointMirrored = Key16.Parse("1341");
		gp.AddDependency(gpdep);

		gp.ShapeTypeControlId = Guid.Parse("f6bcde64-103f-4960-ac87-be4b45ee56d3"); // Control Nr 99
		gp.Key = Key16.Parse("1342");

		tableGradingPoint.AddOrSet(gp);

		gp = tableGradingPoint.CreateItem();
		gp.FabricPieceKey = Key16.Parse("51");

		gpdep = gp.CreateDependency(GradingPointDependendyKind.Mirror);
		gpdep.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
		gpdep.KindMirrorGradingPointMirrored = Key16.Parse("1343");
		gp.AddDependency(gpdep);

		gp.ShapeTypeControlId = Guid.Parse("f6bcde64-103f-4960-ac87-be4b45ee56d3"); // Control Nr 99
		gp.Key = Key16.Parse("1344");

		tableGradingPoint.AddOrSet(gp);

		#endregion TableGradingPoint
		#region ShapeSize
		// Looks up size M by the same identifier as SelectedShapeSizeId. FirstOrDefault yields
		// null when no size in the collection has that Id.
		var shapeSize = shapeData.ShapeSizes.FirstOrDefault(size => size.Id == Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));
		if (shapeSize == null)
		{
			// Danger: shapeSize.CreateSingleShape is not working here, because the shapeSize is not part of the shapeData here.
			// That's why we need to create the shapeSize here and add it to the shapeData.
			shapeSize = shapeData.CreateShapeSize("M");
			// A newly created size becomes the base size and receives the fixed identifier, so
			// later lookups by that identifier find it.
			shapeSize.IsBase = true;
			shapeSize.Id = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
		}
		// Piece 51 is matched by the numeric value of its key. The else branch uses the same test
		// to pick its shape, so that branch always finds one.
		if (!shapeSize.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 51))
		{
			var siSh = shapeData.CreateNewSingleShape(shapeSize);
			// CreateBaseShapeElement runs before BaseShapeElement is read a few lines down.
			siSh.CreateBaseShapeElement();
			siSh.SetDimension(150, 187);
			siSh.ShapeInputType = ShapeInputType.Grading;
			siSh.FabricPieceKey = Key16.Parse("51");

			var shapeElement = siSh.BaseShapeElement;
			shapeElement.GeometryMirrorType = MirrorKind.None;
			// Left-side keys 34100, 34101 and 34300 come first, then right-side keys 34200, 34201
			// and 34400, in the order added.
			shapeElement.AddShapeLineKey(new Key16(34100));
			shapeElement.AddShapeLineKey(new Key16(34101));
			shapeElement.AddShapeLineKey(new Key16(34300));

			shapeElement.AddShapeLineKey(new Key16(34200));
			shapeElement.AddShapeLineKey(new Key16(34201));
			shapeElement.AddShapeLineKey(new Key16(34400));

			// Each of the six keys added above gets a record in this table with the same Key
			// value.
			var tableShapeLine = siSh.TableShapeLine;

			var tsl = tableShapeLine.CreateItem();
			tsl.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
			tsl.LineSteppingXInStitches = 0;
			tsl.LineSteppingYInStitches = 0;
			tsl.SteppingFactor = 0;
			tsl.LineSizeXInStitches = -19;
			tsl.LineSizeYInStitches = 22;
			tsl.LineSizeXInCm = -6;
			tsl.LineSizeYInCm = 6;
			tsl.SteppingFactorHandKnitting = 0;
			tsl.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
			tsl.IsDynamicLineFunction = true;
			tsl.GradingPointKey = Key16.Parse("1341");

			tsl.CurveParameterForMainLine.StepWidthNarrowing = 2;
			tsl.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
			tsl.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
			tsl.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;
			tsl.Key = Key16.Parse("34100");
			tsl.ItemColor = new DataColor("#ff80c0c0");

			tableShapeLine.AddOrSet(tsl);

			tsl = tableShapeLine.CreateItem();

			tsl.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
			tsl.IsDynamicLineFunction = true;
			tsl.LineSteppingXInStitches = 0; //SteppingXInStitches,
			tsl.LineSteppingYInStitches = 0; //SteppingYInStitches,
			tsl.LineSizeXInStitches = 0; //ShapeSizeNormalWidthInSt,
			tsl.LineSizeYInStitches = 0; //ShapeSizeNormalHeightInSt,
			tsl.LineSizeXInCm = -1.5; //ShapeSizeNormalWidthInCm,
			tsl.LineSizeYInCm = 0; //ShapeSizeNormalHeightInCm,
			tsl.StitchDensityKey = Key16.Parse("1");
			tsl.IsInsertedByBindOffForSubLine = true; //IsInsertBindOff,
			tsl.IsSteppingFactorFixedForSubLine = true; //IsSteppingFactorFixed,
			tsl.Key = Key16.Parse("34101");
			tsl.ItemColor = new DataColor("#ffa4ffa4");
			tableShapeLine.AddOrSet(tsl);

			tsl = tableShapeLine.CreateItem();
			tsl.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
			tsl.LineLocationForMainLine = LineLocation.RightHalf;
			tsl.LineSteppingXInStitches = 0;
			tsl.LineSteppingYInStitches = 0;
			tsl.SteppingFactor = 0;
			tsl.LineSizeXInStitches = -19;
			tsl.LineSizeYInStitches = 22;
			tsl.LineSizeXInCm = -6;
			tsl.LineSizeYInCm = 6;
			tsl.SteppingFactorHandKnitting = 0;
			tsl.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
			tsl.IsDynamicLineFunction = true;
			tsl.GradingPointKey = Key16.Parse("1342");

			tsl.CurveParameterForMainLine.StepWidthNarrowing = 2;
			tsl.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
			tsl.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
			tsl.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;
			tsl.Key = Key16.Parse("34200");
			tsl.ItemColor = new DataColor("#ffff40c0");

			tableShapeLine.AddOrSet(tsl);

			tsl = tableShapeLine.CreateItem();

			tsl.LineLocationForMainLine = LineLocation.RightHalf;
			tsl.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
			tsl.IsDynamicLineFunction = true;
			tsl.LineSteppingXInStitches = 0; //SteppingXInStitches,
			tsl.LineSteppingYInStitches = 0; //SteppingYInStitches,
			tsl.LineSizeXInStitches = 0; //ShapeSizeNormalWidthInSt,
			tsl.LineSizeYInStitches = 0; //ShapeSizeNormalHeightInSt,
			tsl.LineSizeXInCm = -1.5; //ShapeSizeNormalWidthInCm,
			tsl.LineSizeYInCm = 0; //ShapeSizeNormalHeightInCm,
			tsl.StitchDensityKey = Key16.Parse("1");
			tsl.IsInsertedByBindOffForSubLine = true; //IsInsertBindOff,
			tsl.IsSteppingFactorFixedForSubLine = true; //IsSteppingFactorFixed,
			tsl.Key = Key16.Parse("34201");
			tsl.ItemColor = new DataColor("#ffc0c0ff");
			tableShapeLine.AddOrSet(tsl);

			// An angular inside form of 0 by 30 stitches (0 by 10 cm) on grading point 1343.
			// Unlike the four lines before, it sets no ShapeLineFunctionType and no curve
			// parameters.
			tsl = tableShapeLine.CreateItem();
			tsl.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			tsl.LineSteppingXInStitches = 0;
			tsl.LineSteppingYInStitches = 0;
			tsl.SteppingFactor = 0;
			tsl.LineSizeXInStitches = 0;
			tsl.LineSizeYInStitches = 30;
			tsl.LineSizeXInCm = 0;
			tsl.LineSizeYInCm = 10;
			tsl.SteppingFactorHandKnitting = 0;
			tsl.IsDynamicLineFunction = true;
			tsl.GradingPointKey = Key16.Parse("1343");

			tsl.Key = Key16.Parse("34300");
			tsl.ItemColor = new DataColor("#ffc04000");

			tableShapeLine.AddOrSet(tsl);

			tsl = tableShapeLine.CreateItem();
			tsl.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			tsl.LineLocationForMainLine = LineLocation.RightHalf;
			tsl.LineSteppingXInStitches = 0;
			tsl.LineSteppingYInStitches = 0;
			tsl.SteppingFactor = 0;
			tsl.LineSizeXInStitches = 0;
			tsl.LineSizeYInStitches = 30;
			tsl.LineSizeXInCm = 0;
			tsl.LineSizeYInCm = 10;
			tsl.SteppingFactorHandKnitting = 0;
			tsl.IsDynamicLineFunction = true;
			tsl.GradingPointKey = Key16.Parse("1344");

			tsl.Key = Key16.Parse("34400");
			tsl.ItemColor = new DataColor("#ff8c632b");

			tableShapeLine.AddOrSet(tsl);

		}
		else
		{
			// siSh is non-null here, because the condition above already found a piece-51 shape in
			// this size.
			var siSh = shapeSize.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 51);
			var shapeElement = siSh.BaseShapeElement;

			// The anchor is the first existing key divisible by 200. For example, 34200 % 200 = 0
			// qualifies, while 34100 % 200 = 100 does not. All three left-side keys are inserted
			// relative to this one anchor.
			var FirstIncreasingKey = shapeElement.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
			shapeElement.InsertShapeLineKey(new Key16(34100), FirstIncreasingKey, false);
			shapeElement.InsertShapeLineKey(new Key16(34101), FirstIncreasingKey, false);
			shapeElement.InsertShapeLineKey(new Key16(34300), FirstIncreasingKey, false);

			// Right-side keys go to the end of the list, as in the branch that builds a new shape.
			shapeElement.AddShapeLineKey(new Key16(34200));
			shapeElement.AddShapeLineKey(new Key16(34201));
			shapeElement.AddShapeLineKey(new Key16(34400));

			// From here on, the six records are identical to those the other branch writes, so a
			// change to any line has to be made in both places.
			var tableShapeLine = siSh.TableShapeLine;

			var tsl = tableShapeLine.CreateItem();
			tsl.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
			tsl.LineSteppingXInStitches = 0;
			tsl.LineSteppingYInStitches = 0;
			tsl.SteppingFactor = 0;
			tsl.LineSizeXInStitches = -19;
			tsl.LineSizeYInStitches = 22;
			tsl.LineSizeXInCm = -6;
			tsl.LineSizeYInCm = 6;
			tsl.SteppingFactorHandKnitting = 0;
			tsl.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
			tsl.IsDynamicLineFunction = true;
			tsl.GradingPointKey = Key16.Parse("1341");

			tsl.CurveParameterForMainLine.StepWidthNarrowing = 2;
			tsl.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
			tsl.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
			tsl.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;
			tsl.Key = Key16.Parse("34100");
			tsl.ItemColor = new DataColor("#ff80c0c0");

			tableShapeLine.AddOrSet(tsl);

			tsl = tableShapeLine.CreateItem();

			tsl.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
			tsl.IsDynamicLineFunction = true;
			tsl.LineSteppingXInStitches = 0; //SteppingXInStitches,
			tsl.LineSteppingYInStitches = 0; //SteppingYInStitches,
			tsl.LineSizeXInStitches = 0; //ShapeSizeNormalWidthInSt,
			tsl.LineSizeYInStitches = 0; //ShapeSizeNormalHeightInSt,
			tsl.LineSizeXInCm = -1.5; //ShapeSizeNormalWidthInCm,
			tsl.LineSizeYInCm = 0; //ShapeSizeNormalHeightInCm,
			tsl.StitchDensityKey = Key16.Parse("1");
			tsl.IsInsertedByBindOffForSubLine = true; //IsInsertBindOff,
			tsl.IsSteppingFactorFixedForSubLine = true; //IsSteppingFactorFixed,
			tsl.Key = Key16.Parse("34101");
			tsl.ItemColor = new DataColor("#ffa4ffa4");
			tableShapeLine.AddOrSet(tsl);

			tsl = tableShapeLine.CreateItem();
			tsl.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
			tsl.LineLocationForMainLine = LineLocation.RightHalf;
			tsl.LineSteppingXInStitches = 0;
			tsl.LineSteppingYInStitches = 0;
			tsl.SteppingFactor = 0;
			tsl.LineSizeXInStitches = -19;
			tsl.LineSizeYInStitches = 22;
			tsl.LineSizeXInCm = -6;
			tsl.LineSizeYInCm = 6;
			tsl.SteppingFactorHandKnitting = 0;
			tsl.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
			tsl.IsDynamicLineFunction = true;
			tsl.GradingPointKey = Key16.Parse("1342");

			tsl.CurveParameterForMainLine.StepWidthNarrowing = 2;
			tsl.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
			tsl.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
			tsl.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;
			tsl.Key = Key16.Parse("34200");
			tsl.ItemColor = new DataColor("#ffff40c0");

			tableShapeLine.AddOrSet(tsl);

			tsl = tableShapeLine.CreateItem();

			tsl.LineLocationForMainLine = LineLocation.RightHalf;
			tsl.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
			tsl.IsDynamicLineFunction = true;
			tsl.LineSteppingXInStitches = 0; //SteppingXInStitches,
			tsl.LineSteppingYInStitches = 0; //SteppingYInStitches,
			tsl.LineSizeXInStitches = 0; //ShapeSizeNormalWidthInSt,
			tsl.LineSizeYInStitches = 0; //ShapeSizeNormalHeightInSt,
			tsl.LineSizeXInCm = -1.5; //ShapeSizeNormalWidthInCm,
			tsl.LineSizeYInCm = 0; //ShapeSizeNormalHeightInCm,
			tsl.StitchDensityKey = Key16.Parse("1");
			tsl.IsInsertedByBindOffForSubLine = true; //IsInsertBindOff,
			tsl.IsSteppingFactorFixedForSubLine = true; //IsSteppingFactorFixed,
			tsl.Key = Key16.Parse("34201");
			tsl.ItemColor = new DataColor("#ffc0c0ff");
			tableShapeLine.AddOrSet(tsl);

			tsl = tableShapeLine.CreateItem();
			tsl.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			tsl.LineSteppingXInStitches = 0;
			tsl.LineSteppingYInStitches = 0;
			tsl.SteppingFactor = 0;
			tsl.LineSizeXInStitches = 0;
			tsl.LineSizeYInStitches = 30;
			tsl.LineSizeXInCm = 0;
			tsl.LineSizeYInCm = 10;
			tsl.SteppingFactorHandKnitting = 0;
			tsl.IsDynamicLineFunction = true;
			tsl.GradingPointKey = Key16.Parse("1343");

			tsl.Key = Key16.Parse("34300");
			tsl.ItemColor = new DataColor("#ffc04000");

			tableShapeLine.AddOrSet(tsl);

			tsl = tableShapeLine.CreateItem();
			tsl.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
			tsl.LineLocationForMainLine = LineLocation.RightHalf;
			tsl.LineSteppingXInStitches = 0;
			tsl.LineSteppingYInStitches = 0;
			tsl.SteppingFactor = 0;
			tsl.LineSizeXInStitches = 0;
			tsl.LineSizeYInStitches = 30;
			tsl.LineSizeXInCm = 0;
			tsl.LineSizeYInCm = 10;
			tsl.SteppingFactorHandKnitting = 0;
			tsl.IsDynamicLineFunction = true;
			tsl.GradingPointKey = Key16.Parse("1344");

			tsl.Key = Key16.Parse("34400");
			tsl.ItemColor = new DataColor("#ff8c632b");

			tableShapeLine.AddOrSet(tsl);

		}
		#endregion ShapeSize
	}
}
