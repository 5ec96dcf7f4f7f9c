/*
 * Writes a fixed pattern template into the given shape collection for fabric piece 51. It selects
 * one shape size, adds two dimensioning rows and four mirrored grading points to the grading
 * tables, then makes sure that size exists and holds a piece-51 single shape with six shape lines.
 * The three parts are linked only by literal keys: the shape lines point at grading points 1341 to
 * 1344, the dimensioning rows measure between the same points, and one size GUID ties the
 * selection, the size-specific data and the size lookup together. Changing a key in one place
 * means changing it everywhere it appears. If a piece-51 shape already exists, the line keys are
 * merged into its base element and the same six shape-line rows are written again.
 */
using System;
using System.Linq;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.Templates
{
  using Guid = System.Guid;

  /// <summary>
  /// Carries a fixed COM GUID. The class has no fields, so instances keep no state between calls.
  /// </summary>
  [System.Runtime.InteropServices.Guid("8895bc17-bcd5-465c-a359-b4f0a646b83e")]
  public sealed class GksTemplateSetter54 : IGksTemplateSetter
  {
    #region interface IGksTemplateSetterBase

    /// <summary>
    /// Mutates shapeData in place and returns nothing. A null argument fails on the first property
    /// access. Grading data is written before the size lookup below, so the selected size id may
    /// name a size that is only created further down.
    /// </summary>
    public void SetTemplateData(IShapeCollection shapeData)
    {
      // This GUID is repeated in the size-specific data at 29 and 60 and in the lookup at 112 and
      // 117. All five must match, or the corrections and the created shape end up attached to
      // different sizes.
      shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

      var tblDim = shapeData.Grading.TableDimensioning;
      // The first dimensioning row is horizontal and is measured through measurement key 5100.
      // Every setting is made on the item before it is committed with AddOrSet at 52.
      var tiDim = tblDim.CreateItem();
      tiDim.IsHorizontal = true;
      tiDim.FabricPieceKey = Key16.Parse("51");
      tiDim.ShapeTypeControlId = Guid.Parse("f6bcde64-103f-4960-ac87-be4b45ee56d3");
      tiDim.Key = Key16.Parse("5151");
      tiDim.MeasurementKey = Key16.Parse("5100");
      // The correction for the selected size shrinks this dimension by 1.5 cm, or 9 stitches.
      var sdDim = tiDim.CreateSizeSpecificDimensioningData();
      sdDim.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
      sdDim.CorrectionInCm = -1.5;
      sdDim.CorrectionInStitches = -9;
      tiDim.AddSizeSpecificDimensioningData(sdDim);
      // Three point-to-point segments with factor 1.0 and offsets of -2, -5 and 12. The pairs
      // 1341→1342 and 1343→1344 are the mirror pairs defined in the grading point table below.
      var cdDim = tiDim.CreateConcreteDimensioningData();
      cdDim.StartGradingPointKey = Key16.Parse("1341");
      cdDim.EndGradingPointKey = Key16.Parse("1342");
      cdDim.Factor = 1.0;
      cdDim.Offset = -2;
      tiDim.AddConcreteDimensioningData(cdDim);
      var cd2Dim = tiDim.CreateConcreteDimensioningData();
      cd2Dim.StartGradingPointKey = Key16.Parse("1343");
      cd2Dim.EndGradingPointKey = Key16.Parse("1344");
      cd2Dim.Factor = 1.0;
      cd2Dim.Offset = -5;
      tiDim.AddConcreteDimensioningData(cd2Dim);
      var cd3Dim = tiDim.CreateConcreteDimensioningData();
      cd3Dim.StartGradingPointKey = Key16.Parse("1353");
      cd3Dim.EndGradingPointKey = Key16.Parse("1354");
      cd3Dim.Factor = 1.0;
      cd3Dim.Offset = 12;
      tiDim.AddConcreteDimensioningData(cd3Dim);

      tblDim.AddOrSet(tiDim);

      // The second row leaves IsHorizontal at the value CreateItem gives it. It uses formula key
      // 15200 instead of a measurement key.
      tiDim = tblDim.CreateItem();
      tiDim.FabricPieceKey = Key16.Parse("51");
      tiDim.ShapeTypeControlId = Guid.Parse("f6bcde64-103f-4960-ac87-be4b45ee56d3");
      tiDim.Key = Key16.Parse("15251");
      tiDim.FormulaKey = Key16.Parse("15200");
      // This size-specific entry only names the size and leaves both corrections at their
      // defaults.
      sdDim = tiDim.CreateSizeSpecificDimensioningData();
      sdDim.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
      tiDim.AddSizeSpecificDimensioningData(sdDim);
      // A single segment from 1322 to 1342, with factor 1.0 and an offset of 5.5.
      var cdDim2 = tiDim.CreateConcreteDimensioningData();
      cdDim2.StartGradingPointKey = Key16.Parse("1322");
      cdDim2.EndGradingPointKey = Key16.Parse("1342");
      cdDim2.Factor = 1.0;
      cdDim2.Offset = 5.5;
      tiDim.AddConcreteDimensioningData(cdDim2);

      tblDim.AddOrSet(tiDim);


      // Four grading points, each mirrored on the vertical axis onto its partner: 1343↔1344 and
      // 1341↔1342. Each point names the other, so the relationship is stored in both directions.
      // Removing one point leaves its partner referencing a missing key.
      var tblGp = shapeData.Grading.TableGradingPoint;
      var tiDim2 = tblGp.CreateItem();
      tiDim2.FabricPieceKey = Key16.Parse("51");
      var depDim2 = tiDim2.CreateDependency(GradingPointDependendyKind.Mirror);
      depDim2.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
      depDim2.KindMirrorGradingPointMirrored = Key16.Parse("1344");
      tiDim2.AddDependency(depDim2);
      tiDim2.ShapeTypeControlId = Guid.Parse("f6bcde64-103f-4960-ac87-be4b45ee56d3");
      tiDim2.Key = Key16.Parse("1343");
      tblGp.AddOrSet(tiDim2);

      tiDim2 = tblGp.CreateItem();
      tiDim2.FabricPieceKey = Key16.Parse("51");
      var depDim3 = tiDim2.CreateDependency(GradingPointDependendyKind.Mirror);
      depDim3.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
      depDim3.KindMirrorGradingPointMirrored = Key16.Parse("1342");
      tiDim2.AddDependency(depDim3);
      tiDim2.ShapeTypeControlId = Guid.Parse("f6bcde64-103f-4960-ac87-be4b45ee56d3");
      tiDim2.Key = Key16.Parse("1341");
      tblGp.AddOrSet(tiDim2);

      tiDim2 = tblGp.CreateItem();
      tiDim2.FabricPieceKey = Key16.Parse("51");
      var depDim4 = tiDim2.CreateDependency(GradingPointDependendyKind.Mirror);
      depDim4.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
      depDim4.KindMirrorGradingPointMirrored = Key16.Parse("1343");
      tiDim2.AddDependency(depDim4);
      tiDim2.ShapeTypeControlId = Guid.Parse("f6bcde64-103f-4960-ac87-be4b45ee56d3");
      tiDim2.Key = Key16.Parse("1344");
      tblGp.AddOrSet(tiDim2);
      tiDim2 = tblGp.CreateItem();
      tiDim2.FabricPieceKey = Key16.Parse("51");
      var depDim5 = tiDim2.CreateDependency(GradingPointDependendyKind.Mirror);
      depDim5.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
      depDim5.KindMirrorGradingPointMirrored = Key16.Parse("1341");
      tiDim2.AddDependency(depDim5);
      tiDim2.ShapeTypeControlId = Guid.Parse("f6bcde64-103f-4960-ac87-be4b45ee56d3");
      tiDim2.Key = Key16.Parse("1342");
      tblGp.AddOrSet(tiDim2);

      // Guid.Parse sits inside the lambda, so the string is parsed again for every size compared.
      // If no size matches, a base size "M" is created and given the same GUID, so the selection
      // made at 19 resolves.
      var siSGR = shapeData.ShapeSizes.FirstOrDefault(size => size.Id == Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));
      if (siSGR == null)
      {
        siSGR = shapeData.CreateShapeSize("M");
        siSGR.IsBase = true;
        siSGR.Id = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
      }
      // This test uses the numeric key 51. It is the same predicate that picks the existing shape
      // at 254.
      if (!siSGR.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 51))
      {
        // The new shape gets a base element, a dimension of 150 by 187, and grading as its input
        // type before the lines are attached.
        var singleShapeData = shapeData.CreateNewSingleShape(siSGR);
        singleShapeData.CreateBaseShapeElement();
        singleShapeData.SetDimension(150, 187);
        singleShapeData.ShapeInputType = ShapeInputType.Grading;
        singleShapeData.FabricPieceKey = Key16.Parse("51");

        var baseShapeElement = singleShapeData.BaseShapeElement;

        // Line keys are added in this order: left narrowing, left bind-off, left angular, then the
        // same three for the right half. Each key must match a shape-line row created below.
        baseShapeElement.GeometryMirrorType = MirrorKind.NoMirror;
        baseShapeElement.AddShapeLineKey(new Key16 ( 34100 ));
        baseShapeElement.AddShapeLineKey(new Key16 ( 34101 ));
        baseShapeElement.AddShapeLineKey(new Key16 ( 34300 ));
        baseShapeElement.AddShapeLineKey(new Key16 ( 34200 ));
        baseShapeElement.AddShapeLineKey(new Key16 ( 34201 ));
        baseShapeElement.AddShapeLineKey(new Key16 ( 34400 ));

        var tblSl = singleShapeData.TableShapeLine;

        // Left-half narrowing J-curve anchored at grading point 1341. It spans -19 stitches by 22
        // stitches, or -6 cm by 6 cm, with narrowing steps 2 wide and at least 2 high.
        var tiSL = tblSl.CreateItem();
        tiSL.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
        tiSL.LineSteppingXInStitches = 0;
        tiSL.LineSteppingYInStitches = 0;
        tiSL.SteppingFactor = 0;
        tiSL.LineSizeXInStitches = -19;
        tiSL.LineSizeYInStitches = 22;
        tiSL.LineSizeXInCm = -6;
        tiSL.LineSizeYInCm = 6;
        tiSL.SteppingFactorHandKnitting = 0;
        tiSL.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
        tiSL.IsDynamicLineFunction = true;
        tiSL.GradingPointKey = Key16.Parse("1341");
        tiSL.CurveParameterForMainLine.StepWidthNarrowing = 2;
        tiSL.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
        tiSL.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
        tiSL.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;
        tiSL.Key = Key16.Parse("34100");
        tiSL.ItemColor = new DataColor("#ff80c0c0");

        tblSl.AddOrSet(tiSL);

        // Bind-off sub-line, 1.5 cm wide with zero height. It has no grading point and uses stitch
        // density key 1.
        tiSL = tblSl.CreateItem();
        tiSL.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
        tiSL.IsDynamicLineFunction = true;
        tiSL.LineSteppingXInStitches = 0;
        tiSL.LineSteppingYInStitches = 0;
        tiSL.LineSizeXInStitches = 0;
        tiSL.LineSizeYInStitches = 0;
        tiSL.LineSizeXInCm = -1.5;
        tiSL.LineSizeYInCm = 0;
        tiSL.StitchDensityKey = Key16.Parse("1");
        tiSL.IsInsertedByBindOffForSubLine = true;
        tiSL.IsSteppingFactorFixedForSubLine = true;
        tiSL.Key = Key16.Parse("34101");
        tiSL.ItemColor = new DataColor("#ffa4ffa4");

        tblSl.AddOrSet(tiSL);

        // Right-half mirror of 34100, anchored at grading point 1342 with identical sizes and
        // curve parameters.
        tiSL = tblSl.CreateItem();
        tiSL.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
        tiSL.LineLocationForMainLine = LineLocation.RightHalf;
        tiSL.LineSteppingXInStitches = 0;
        tiSL.LineSteppingYInStitches = 0;
        tiSL.SteppingFactor = 0;
        tiSL.LineSizeXInStitches = -19;
        tiSL.LineSizeYInStitches = 22;
        tiSL.LineSizeXInCm = -6;
        tiSL.LineSizeYInCm = 6;
        tiSL.SteppingFactorHandKnitting = 0;
        tiSL.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
        tiSL.IsDynamicLineFunction = true;
        tiSL.GradingPointKey = Key16.Parse("1342");
        tiSL.CurveParameterForMainLine.StepWidthNarrowing = 2;
        tiSL.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
        tiSL.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
        tiSL.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;
        tiSL.Key = Key16.Parse("34200");
        tiSL.ItemColor = new DataColor("#ffff40c0");

        tblSl.AddOrSet(tiSL);

        // Right-half counterpart of the bind-off row 34101.
        tiSL = tblSl.CreateItem();
        tiSL.LineLocationForMainLine = LineLocation.RightHalf;
        tiSL.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
        tiSL.IsDynamicLineFunction = true;
        tiSL.LineSteppingXInStitches = 0;
        tiSL.LineSteppingYInStitches = 0;
        tiSL.LineSizeXInStitches = 0;
        tiSL.LineSizeYInStitches = 0;
        tiSL.LineSizeXInCm = -1.5;
        tiSL.LineSizeYInCm = 0;
        tiSL.StitchDensityKey = Key16.Parse("1");
        tiSL.IsInsertedByBindOffForSubLine = true;
        tiSL.IsSteppingFactorFixedForSubLine = true;
        tiSL.Key = Key16.Parse("34201");
        tiSL.ItemColor = new DataColor("#ffc0c0ff");

        tblSl.AddOrSet(tiSL);

        // Angular inside-form line anchored at grading point 1343. It rises 30 stitches, or 10 cm,
        // with no width, and steps 10 stitches in X.
        tiSL = tblSl.CreateItem();
        tiSL.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
        tiSL.LineSteppingXInStitches = 10;
        tiSL.LineSteppingYInStitches = 0;
        tiSL.LineSizeXInStitches = 0;
        tiSL.LineSizeYInStitches = 30;
        tiSL.LineSizeXInCm = 0;
        tiSL.LineSizeYInCm = 10;
        tiSL.SteppingFactorHandKnitting = 0;
        tiSL.IsDynamicLineFunction = true;
        tiSL.GradingPointKey = Key16.Parse("1343");
        tiSL.Key = Key16.Parse("34300");
        tiSL.ItemColor = new DataColor("#ffc04000");

        tblSl.AddOrSet(tiSL);

        // Right-half counterpart of 34300, anchored at grading point 1344.
        tiSL = tblSl.CreateItem();
        tiSL.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
        tiSL.LineLocationForMainLine = LineLocation.RightHalf;
        tiSL.LineSteppingXInStitches = 10;
        tiSL.LineSteppingYInStitches = 0;
        tiSL.LineSizeXInStitches = 0;
        tiSL.LineSizeYInStitches = 30;
        tiSL.LineSizeXInCm = 0;
        tiSL.LineSizeYInCm = 10;
        tiSL.SteppingFactorHandKnitting = 0;
        tiSL.IsDynamicLineFunction = true;
        tiSL.GradingPointKey = Key16.Parse("1344");
        tiSL.Key = Key16.Parse("34400");
        tiSL.ItemColor = new DataColor("#ff8c632b");

        tblSl.AddOrSet(tiSL);
      }
      else
      {
        // This cannot return null, because the Any check at 119 already found a match with the
        // same predicate on the same collection.
        var singleShapeData = siSGR.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 51);

        var baseShapeElement = singleShapeData.BaseShapeElement;
        {
          // Picks the first existing line key whose numeric value is a multiple of 200, which is
          // the position the three left-side keys are inserted at. For example, 34000 or 34200
          // qualifies, while 34100 (remainder 100) does not. If no key qualifies, the default key
          // is passed. The right-side keys are appended at the end instead.
          var wwaage = baseShapeElement.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
          baseShapeElement.InsertShapeLineKey(new Key16 ( 34100 ), wwaage );
          baseShapeElement.InsertShapeLineKey(new Key16 ( 34101 ), wwaage);
          baseShapeElement.InsertShapeLineKey(new Key16 ( 34300 ), wwaage);
          baseShapeElement.AddShapeLineKey(new Key16 ( 34200 ));
          baseShapeElement.AddShapeLineKey(new Key16 ( 34201 ));
          baseShapeElement.AddShapeLineKey(new Key16 ( 34400 ));
        }

        // These rows repeat 139–250 field for field. An edit to one branch must be copied to the
        // other, or existing and new shapes will diverge.
        var tblSl = singleShapeData.TableShapeLine;

        var tiSL = tblSl.CreateItem();
        tiSL.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
        tiSL.LineSteppingXInStitches = 0;
        tiSL.LineSteppingYInStitches = 0;
        tiSL.SteppingFactor = 0;
        tiSL.LineSizeXInStitches = -19;
        tiSL.LineSizeYInStitches = 22;
        tiSL.LineSizeXInCm = -6;
        tiSL.LineSizeYInCm = 6;
        tiSL.SteppingFactorHandKnitting = 0;
        tiSL.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
        tiSL.IsDynamicLineFunction = true;
        tiSL.GradingPointKey = Key16.Parse("1341");
        tiSL.CurveParameterForMainLine.StepWidthNarrowing = 2;
        tiSL.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
        tiSL.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
        tiSL.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;
        tiSL.Key = Key16.Parse("34100");
        tiSL.ItemColor = new DataColor("#ff80c0c0");

        // Writes the same row 34100 as the new-shape branch.
        tblSl.AddOrSet(tiSL);

        tiSL = tblSl.CreateItem();
        tiSL.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
        tiSL.IsDynamicLineFunction = true;
        tiSL.LineSteppingXInStitches = 0;
        tiSL.LineSteppingYInStitches = 0;
        tiSL.LineSizeXInStitches = 0;
        tiSL.LineSizeYInStitches = 0;
        tiSL.LineSizeXInCm = -1.5;
        tiSL.LineSizeYInCm = 0;
        tiSL.StitchDensityKey = Key16.Parse("1");
        tiSL.IsInsertedByBindOffForSubLine = true;
        tiSL.IsSteppingFactorFixedForSubLine = true;
        tiSL.Key = Key16.Parse("34101");
        tiSL.ItemColor = new DataColor("#ffa4ffa4");

        tblSl.AddOrSet(tiSL);

        tiSL = tblSl.CreateItem();
        tiSL.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
        tiSL.LineLocationForMainLine = LineLocation.RightHalf;
        tiSL.LineSteppingXInStitches = 0;
        tiSL.LineSteppingYInStitches = 0;
        tiSL.SteppingFactor = 0;
        tiSL.LineSizeXInStitches = -19;
        tiSL.LineSizeYInStitches = 22;
        tiSL.LineSizeXInCm = -6;
        tiSL.LineSizeYInCm = 6;
        tiSL.SteppingFactorHandKnitting = 0;
        tiSL.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
        tiSL.IsDynamicLineFunction = true;
        tiSL.GradingPointKey = Key16.Parse("1342");
        tiSL.CurveParameterForMainLine.StepWidthNarrowing = 2;
        tiSL.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
        tiSL.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
        tiSL.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;
        tiSL.Key = Key16.Parse("34200");
        tiSL.ItemColor = new DataColor("#ffff40c0");

        tblSl.AddOrSet(tiSL);

        // Right-half bind-off row, the same as 34201 in the new-shape branch.
        tiSL = tblSl.CreateItem();
        tiSL.LineLocationForMainLine = LineLocation.RightHalf;
        tiSL.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
        tiSL.IsDynamicLineFunction = true;
        tiSL.LineSteppingXInStitches = 0;
        tiSL.LineSteppingYInStitches = 0;
        tiSL.LineSizeXInStitches = 0;
        tiSL.LineSizeYInStitches = 0;
        tiSL.LineSizeXInCm = -1.5;
        tiSL.LineSizeYInCm = 0;
        tiSL.StitchDensityKey = Key16.Parse("1");
        tiSL.IsInsertedByBindOffForSubLine = true;
        tiSL.IsSteppingFactorFixedForSubLine = true;
        tiSL.Key = Key16.Parse("34201");
        tiSL.ItemColor = new DataColor("#ffc0c0ff");

        tblSl.AddOrSet(tiSL);

        // Left angular row on grading point 1343, matching 34300 in the new-shape branch.
        tiSL = tblSl.CreateItem();
        tiSL.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
        tiSL.LineSteppingXInStitches = 10;
        tiSL.LineSteppingYInStitches = 0;
        tiSL.LineSizeXInStitches = 0;
        tiSL.LineSizeYInStitches = 30;
        tiSL.LineSizeXInCm = 0;
        tiSL.LineSizeYInCm = 10;
        tiSL.SteppingFactorHandKnitting = 0;
        tiSL.IsDynamicLineFunction = true;
        tiSL.GradingPointKey = Key16.Parse("1343");
        tiSL.Key = Key16.Parse("34300");
        tiSL.ItemColor = new DataColor("#ffc04000");
       
        tblSl.AddOrSet(tiSL);

        tiSL = tblSl.CreateItem();
        tiSL.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
        tiSL.LineLocationForMainLine = LineLocation.RightHalf;
        tiSL.LineSteppingXInStitches = 10;
        tiSL.LineSteppingYInStitches = 0;
        tiSL.LineSizeXInStitches = 0;
        tiSL.LineSizeYInStitches = 30;
        tiSL.LineSizeXInCm = 0;
        tiSL.LineSizeYInCm = 10;
        tiSL.SteppingFactorHandKnitting = 0;
        tiSL.IsDynamicLineFunction = true;
        tiSL.GradingPointKey = Key16.Parse("1344");
        tiSL.Key = Key16.Parse("34400");
        tiSL.ItemColor = new DataColor("#ff8c632b");

        // The last of the six rows. The right angular line on grading point 1344 closes the set of
        // keys added at 262–264.
        tblSl.AddOrSet(tiSL);
      }
    }

    #endregion
  }
}
