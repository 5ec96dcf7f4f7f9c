/*
 * Writes a fixed template into a shape collection: the selected grading size, two dimensioning
 * rows, six grading points joined in mirror pairs, and shape lines for fabric pieces 51 and 52 of
 * size "M". The size and each piece are looked up first and created only when absent. A piece that
 * already exists keeps its shape line keys and gets the new keys inserted or appended around its
 * first key divisible by 200. Every dimensioning row and grading point is stamped with the class's
 * own Guid as ShapeTypeControlId. The grading points are written before the shape lines that name
 * them by key.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.Templates;

/// <summary>
/// This Guid is the one written into ShapeTypeControlId of each dimensioning row and grading point
/// below.
/// </summary>
[Guid("b8f5abc9-ecfc-4e2a-8aa5-af50980a4ce5")]
public sealed class GksTemplateSetter30 : IGksTemplateSetter
{
    /// <summary>
    /// Keeps no state of its own; all output goes into shapeData through its Grading tables, its
    /// ShapeSizes and the shape line table of each fabric piece.
    /// </summary>
    public void SetTemplateData(IShapeCollection shapeData)
    {
        // Grid
        shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        // Each dimensioning row ties a fabric piece to a span between two grading points. item1
        // uses a FormulaKey, while item2 uses a MeasurementKey and is horizontal. Each row carries
        // one size-specific entry for the selected size and one concrete span.
        var tableDimensioning = shapeData.Grading.TableDimensioning;
        var item1 = tableDimensioning.CreateItem();
        item1.FabricPieceKey = Key16.Parse("51");
        item1.ShapeTypeControlId = Guid.Parse("b8f5abc9-ecfc-4e2a-8aa5-af50980a4ce5");
        item1.Key = Key16.Parse("16851");
        item1.FormulaKey = Key16.Parse("16800");
        // item1's size-specific entry only names the size Guid and sets no corrections, unlike
        // item2's.
        var item1Col1 = item1.CreateSizeSpecificDimensioningData();
        item1Col1.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        item1.AddSizeSpecificDimensioningData(item1Col1);
        // The span runs from grading point 1343 to 1351 with Factor 1 and Offset -4; 1351 is one
        // of the mirror points written below for piece 51.
        var item1Col2 = item1.CreateConcreteDimensioningData();
        item1Col2.StartGradingPointKey = Key16.Parse("1343");
        item1Col2.EndGradingPointKey = Key16.Parse("1351");
        item1Col2.Factor = 1;
        item1Col2.Offset = -4;
        item1.AddConcreteDimensioningData(item1Col2);
        // The row goes to AddOrSet only after both entries are attached, so the table receives it
        // complete.
        tableDimensioning.AddOrSet(item1);
        var item2 = tableDimensioning.CreateItem();
        // item2 is the horizontal row on piece 52; its span from 2353 to 2354 is one of that
        // piece's mirror pairs below, with Offset 8.
        item2.IsHorizontal = true;
        item2.FabricPieceKey = Key16.Parse("52");
        item2.ShapeTypeControlId = Guid.Parse("b8f5abc9-ecfc-4e2a-8aa5-af50980a4ce5");
        item2.Key = Key16.Parse("5652");
        item2.MeasurementKey = Key16.Parse("5600");
        var item2Col1 = item2.CreateSizeSpecificDimensioningData();
        item2Col1.ShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        // Corrections are given in both units side by side, -2 cm and -11 stitches, for the
        // selected size only.
        item2Col1.CorrectionInCm = -2;
        item2Col1.CorrectionInStitches = -11;
        item2.AddSizeSpecificDimensioningData(item2Col1);
        var item2Col2 = item2.CreateConcreteDimensioningData();
        item2Col2.StartGradingPointKey = Key16.Parse("2353");
        item2Col2.EndGradingPointKey = Key16.Parse("2354");
        item2Col2.Factor = 1;
        item2Col2.Offset = 8;
        item2.AddConcreteDimensioningData(item2Col2);
        tableDimensioning.AddOrSet(item2);

        // Punkte

        var tableGradingPoint = shapeData.Grading.TableGradingPoint;
        // One variable is reused for all six grading points; each one is filled and passed to
        // AddOrSet before the next CreateItem call.
        ITableItemRefGradingPoint item = null;

        item = tableGradingPoint.CreateItem();
        item.FabricPieceKey = Key16.Parse("51");
        // Each point gets a Mirror dependency on the vertical axis that names its partner, and the
        // partner names it back. Here that pairs 1351 with 1352 for piece 51.
        var item1_dep = item.CreateDependency(GradingPointDependendyKind.Mirror);
        item1_dep.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        item1_dep.KindMirrorGradingPointMirrored = Key16.Parse("1352");
        item.AddDependency(item1_dep);
        item.ShapeTypeControlId = Guid.Parse("b8f5abc9-ecfc-4e2a-8aa5-af50980a4ce5");
        item.Key = Key16.Parse("1351");

        tableGradingPoint.AddOrSet(item);

        item = tableGradingPoint.CreateItem();
        item.FabricPieceKey = Key16.Parse("51");
        var item2_dep = item.CreateDependency(GradingPointDependendyKind.Mirror);
        item2_dep.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        item2_dep.KindMirrorGradingPointMirrored = Key16.Parse("1351");
        item.AddDependency(item2_dep);
        item.ShapeTypeControlId = Guid.Parse("b8f5abc9-ecfc-4e2a-8aa5-af50980a4ce5");
        item.Key = Key16.Parse("1352");

        tableGradingPoint.AddOrSet(item);

        item = tableGradingPoint.CreateItem();
        item.FabricPieceKey = Key16.Parse("52");
        var item5_dep = item.CreateDependency(GradingPointDependendyKind.Mirror);
        item5_dep.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        item5_dep.KindMirrorGradingPointMirrored = Key16.Parse("2352");
        item.AddDependency(item5_dep);
        item.ShapeTypeControlId = Guid.Parse("b8f5abc9-ecfc-4e2a-8aa5-af50980a4ce5");
        item.Key = Key16.Parse("2351");

        tableGradingPoint.AddOrSet(item);

        item = tableGradingPoint.CreateItem();
        item.FabricPieceKey = Key16.Parse("52");
        var item6_dep = item.CreateDependency(GradingPointDependendyKind.Mirror);
        item6_dep.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        item6_dep.KindMirrorGradingPointMirrored = Key16.Parse("2351");
        item.AddDependency(item6_dep);
        item.ShapeTypeControlId = Guid.Parse("b8f5abc9-ecfc-4e2a-8aa5-af50980a4ce5");
        item.Key = Key16.Parse("2352");

        tableGradingPoint.AddOrSet(item);

        item = tableGradingPoint.CreateItem();
        item.FabricPieceKey = Key16.Parse("52");
        var item7_dep = item.CreateDependency(GradingPointDependendyKind.Mirror);
        item7_dep.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        item7_dep.KindMirrorGradingPointMirrored = Key16.Parse("2354");
        item.AddDependency(item7_dep);
        item.ShapeTypeControlId = Guid.Parse("b8f5abc9-ecfc-4e2a-8aa5-af50980a4ce5");
        item.Key = Key16.Parse("2353");

        tableGradingPoint.AddOrSet(item);

        item = tableGradingPoint.CreateItem();
        item.FabricPieceKey = Key16.Parse("52");
        var item8_dep = item.CreateDependency(GradingPointDependendyKind.Mirror);
        item8_dep.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
        item8_dep.KindMirrorGradingPointMirrored = Key16.Parse("2353");
        item.AddDependency(item8_dep);
        item.ShapeTypeControlId = Guid.Parse("b8f5abc9-ecfc-4e2a-8aa5-af50980a4ce5");
        item.Key = Key16.Parse("2354");

        tableGradingPoint.AddOrSet(item);

        // Edit Shape M
        var shapeM = shapeData.ShapeSizes.FirstOrDefault(size => size.Id == Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));
        // The lookup is by the size Guid, not by the name. A size is created only when none has
        // that Guid. It is then marked as the base and given that Guid, so the dimensioning
        // entries above refer to it.
        if (shapeM is null)
        {
            shapeM = shapeData.CreateShapeSize("M");
            shapeM.IsBase = true;
            shapeM.Id = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        }

        // Both locals are assigned in every branch before use; oldBaseLineKey is read only in the
        // branches that edit an existing piece.
        IShapeElementData baseShapeElement;
        Key16 oldBaseLineKey;

        // Create or Modifiy FabPiece 51

        if (!shapeM!.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 51))
        {
            // For a new piece 51, the base shape element is created before it is read. The piece
            // is sized with SetDimension(150, 187), set to grading input and mirrored
            // horizontally.
            var baseFabricPiece1 = shapeData.CreateNewSingleShape(shapeM);
            baseFabricPiece1.CreateBaseShapeElement();
            baseFabricPiece1.SetDimension(150, 187);
            baseFabricPiece1.ShapeInputType = ShapeInputType.Grading;
            baseFabricPiece1.FabricPieceKey = Key16.Parse("51");

            baseShapeElement = baseFabricPiece1.BaseShapeElement;
            baseShapeElement.GeometryMirrorType = MirrorKind.Horizontal;
            // The line keys are added as 35100 then 35200, matching the two table rows written
            // next.
            baseShapeElement.AddShapeLineKey(new Key16(35100));
            baseShapeElement.AddShapeLineKey(new Key16(35200));

            ITableItemRefShapeLine itemRef = null;
            var baseTableShapeLine = baseFabricPiece1.TableShapeLine;

            itemRef = baseTableShapeLine.CreateItem();
            itemRef.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            itemRef.LineSteppingXInStitches = 10;
            itemRef.LineSteppingYInStitches = 0;
            itemRef.LineSizeXInStitches = -32;
            itemRef.LineSizeYInStitches = 38;
            itemRef.LineSizeXInCm = -10;
            itemRef.LineSizeYInCm = 10;
            itemRef.SteppingFactorHandKnitting = 0;
            itemRef.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            itemRef.IsDynamicLineFunction = true;
            itemRef.GradingPointKey = Key16.Parse("1351");
            itemRef.Key = Key16.Parse("35100");
            itemRef.ItemColor = new DataColor("#ffc04000");

            baseTableShapeLine.AddOrSet(itemRef);

            itemRef = baseTableShapeLine.CreateItem();
            itemRef.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            itemRef.LineLocationForMainLine = LineLocation.RightHalf;
            itemRef.LineSteppingXInStitches = 10;
            itemRef.LineSteppingYInStitches = 0;
            itemRef.LineSizeXInStitches = -32;
            itemRef.LineSizeYInStitches = 38;
            itemRef.LineSizeXInCm = -10;
            itemRef.LineSizeYInCm = 10;
            itemRef.SteppingFactorHandKnitting = 0;
            itemRef.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            itemRef.IsDynamicLineFunction = true;
            itemRef.GradingPointKey = Key16.Parse("1352");
            itemRef.Key = Key16.Parse("35200");
            itemRef.ItemColor = new DataColor("#ff8c632b");

            baseTableShapeLine.AddOrSet(itemRef);
        }
        else
        {
            // The Any check above used the same predicate, so this lookup finds a piece and siSh
            // is not null here.
            var siSh = shapeM.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 51);

            baseShapeElement = siSh.BaseShapeElement;

            // The anchor is the first existing key divisible by 200. For example, 35200 qualifies
            // (176 × 200), while 35100 leaves a remainder of 100.
            oldBaseLineKey = baseShapeElement.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);

            // 35100 is inserted relative to the anchor, with false as the third argument, while
            // 35200 is appended at the end; the piece's existing keys are kept.
            baseShapeElement.InsertShapeLineKey(new Key16(35100), oldBaseLineKey, false);
            baseShapeElement.AddShapeLineKey(new Key16(35200));

            ITableItemRefShapeLine itemRef = null;
            var baseTableShapeLine = siSh.TableShapeLine;

            // These rows match the ones written for a new piece 51; only the way the key list is
            // built differs between the two branches.
            itemRef = baseTableShapeLine.CreateItem();
            itemRef.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            itemRef.LineSteppingXInStitches = 10;
            itemRef.LineSteppingYInStitches = 0;
            itemRef.LineSizeXInStitches = -32;
            itemRef.LineSizeYInStitches = 38;
            itemRef.LineSizeXInCm = -10;
            itemRef.LineSizeYInCm = 10;
            itemRef.SteppingFactorHandKnitting = 0;
            itemRef.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            itemRef.IsDynamicLineFunction = true;
            itemRef.GradingPointKey = Key16.Parse("1351");
            itemRef.Key = Key16.Parse("35100");
            itemRef.ItemColor = new DataColor("#ffc04000");

            baseTableShapeLine.AddOrSet(itemRef);

            itemRef = baseTableShapeLine.CreateItem();
            itemRef.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            itemRef.LineLocationForMainLine = LineLocation.RightHalf;
            itemRef.LineSteppingXInStitches = 10;
            itemRef.LineSteppingYInStitches = 0;
            itemRef.LineSizeXInStitches = -32;
            itemRef.LineSizeYInStitches = 38;
            itemRef.LineSizeXInCm = -10;
            itemRef.LineSizeYInCm = 10;
            itemRef.SteppingFactorHandKnitting = 0;
            itemRef.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            itemRef.IsDynamicLineFunction = true;
            itemRef.GradingPointKey = Key16.Parse("1352");
            itemRef.Key = Key16.Parse("35200");
            itemRef.ItemColor = new DataColor("#ff8c632b");

            baseTableShapeLine.AddOrSet(itemRef);
        }

        if (!shapeM!.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 52))
        {
            // A new piece 52 gets the same size, input type and mirroring as piece 51, but four
            // line keys instead of two.
            var baseFabricPiece2 = shapeData.CreateNewSingleShape(shapeM);
            baseFabricPiece2.CreateBaseShapeElement();
            baseFabricPiece2.SetDimension(150, 187);
            baseFabricPiece2.ShapeInputType = ShapeInputType.Grading;
            baseFabricPiece2.FabricPieceKey = Key16.Parse("52");

            baseShapeElement = baseFabricPiece2.BaseShapeElement;
            baseShapeElement.GeometryMirrorType = MirrorKind.Horizontal;

            // On a new piece the order is 35100, 35300, 35200, 35400: both left-hand lines first,
            // then their right-half counterparts.
            baseShapeElement.AddShapeLineKey(new Key16(35100));
            baseShapeElement.AddShapeLineKey(new Key16(35300));
            baseShapeElement.AddShapeLineKey(new Key16(35200));
            baseShapeElement.AddShapeLineKey(new Key16(35400));

            ITableItemRefShapeLine itemRef = null;
            var baseTableShapeLine = baseFabricPiece2.TableShapeLine;

            itemRef = baseTableShapeLine.CreateItem();
            itemRef.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            itemRef.LineSteppingXInStitches = 0;
            itemRef.LineSteppingYInStitches = 38;
            itemRef.LineSizeXInStitches = 0;
            itemRef.LineSizeYInStitches = 30;
            itemRef.LineSizeXInCm = 0;
            itemRef.LineSizeYInCm = 10;
            itemRef.SteppingFactorHandKnitting = 0;
            itemRef.IsDynamicLineFunction = true;
            itemRef.GradingPointKey = Key16.Parse("2351");
            itemRef.Key = Key16.Parse("35100");
            itemRef.ItemColor = new DataColor("#ffc04000");

            baseTableShapeLine.AddOrSet(itemRef);

            itemRef = baseTableShapeLine.CreateItem();
            itemRef.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            itemRef.LineSteppingXInStitches = 0;
            itemRef.LineSteppingYInStitches = 0;
            itemRef.SteppingFactor = 0;
            itemRef.LineSizeXInStitches = -15;
            itemRef.LineSizeYInStitches = 0;
            itemRef.LineSizeXInCm = -5;
            itemRef.LineSizeYInCm = 0;
            itemRef.SteppingFactorHandKnitting = 0;
            itemRef.IsDynamicLineFunction = true;
            itemRef.GradingPointKey = Key16.Parse("2353");
            itemRef.Key = Key16.Parse("35300");
            itemRef.ItemColor = new DataColor("#ff80c0c0");

            baseTableShapeLine.AddOrSet(itemRef);

            // 35200 and 35400 carry the values of 35100 and 35300 into the right half, using the
            // partner points 2352 and 2354. The colour strings for 35100 and 35200 are the same as
            // on piece 51.
            itemRef = baseTableShapeLine.CreateItem();
            itemRef.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            itemRef.LineLocationForMainLine = LineLocation.RightHalf;
            itemRef.LineSteppingXInStitches = 0;
            itemRef.LineSteppingYInStitches = 38;
            itemRef.LineSizeXInStitches = 0;
            itemRef.LineSizeYInStitches = 30;
            itemRef.LineSizeXInCm = 0;
            itemRef.LineSizeYInCm = 10;
            itemRef.SteppingFactorHandKnitting = 0;
            itemRef.IsDynamicLineFunction = true;
            itemRef.GradingPointKey = Key16.Parse("2352");
            itemRef.Key = Key16.Parse("35200");
            itemRef.ItemColor = new DataColor("#ff8c632b");

            baseTableShapeLine.AddOrSet(itemRef);

            itemRef = baseTableShapeLine.CreateItem();
            itemRef.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            itemRef.LineLocationForMainLine = LineLocation.RightHalf;
            itemRef.LineSteppingXInStitches = 0;
            itemRef.LineSteppingYInStitches = 0;
            itemRef.SteppingFactor = 0;
            itemRef.LineSizeXInStitches = -15;
            itemRef.LineSizeYInStitches = 0;
            itemRef.LineSizeXInCm = -5;
            itemRef.LineSizeYInCm = 0;
            itemRef.SteppingFactorHandKnitting = 0;
            itemRef.IsDynamicLineFunction = true;
            itemRef.GradingPointKey = Key16.Parse("2354");
            itemRef.Key = Key16.Parse("35400");
            itemRef.ItemColor = new DataColor("#ffff40c0");

            baseTableShapeLine.AddOrSet(itemRef);
        }
        else
        {
            // As for piece 51, the preceding Any check guarantees that this lookup finds the
            // piece.
            var siSh = shapeM.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 52);

            baseShapeElement = siSh.BaseShapeElement;

            // The same rule as for piece 51 (first key divisible by 200), applied to piece 52's
            // own key list.
            oldBaseLineKey = baseShapeElement.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);

            // 35100 and 35300 are inserted against the same anchor in that order, and 35200 and
            // 35400 are appended. The resulting order therefore depends on how InsertShapeLineKey
            // places keys relative to the anchor.
            baseShapeElement.InsertShapeLineKey(new Key16(35100), oldBaseLineKey, false);
            baseShapeElement.InsertShapeLineKey(new Key16(35300), oldBaseLineKey, false);
            baseShapeElement.AddShapeLineKey(new Key16(35200));
            baseShapeElement.AddShapeLineKey(new Key16(35400));

            ITableItemRefShapeLine itemRef = null;
            var baseTableShapeLine = siSh.TableShapeLine;

            // The four rows below repeat the new-piece branch for piece 52 exactly: the same keys,
            // grading points, sizes and colours.
            itemRef = baseTableShapeLine.CreateItem();
            itemRef.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            itemRef.LineSteppingXInStitches = 0;
            itemRef.LineSteppingYInStitches = 38;
            itemRef.LineSizeXInStitches = 0;
            itemRef.LineSizeYInStitches = 30;
            itemRef.LineSizeXInCm = 0;
            itemRef.LineSizeYInCm = 10;
            itemRef.SteppingFactorHandKnitting = 0;
            itemRef.IsDynamicLineFunction = true;
            itemRef.GradingPointKey = Key16.Parse("2351");
            itemRef.Key = Key16.Parse("35100");
            itemRef.ItemColor = new DataColor("#ffc04000");

            baseTableShapeLine.AddOrSet(itemRef);

            itemRef = baseTableShapeLine.CreateItem();
            itemRef.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            itemRef.LineSteppingXInStitches = 0;
            itemRef.LineSteppingYInStitches = 0;
            itemRef.SteppingFactor = 0;
            itemRef.LineSizeXInStitches = -15;
            itemRef.LineSizeYInStitches = 0;
            itemRef.LineSizeXInCm = -5;
            itemRef.LineSizeYInCm = 0;
            itemRef.SteppingFactorHandKnitting = 0;
            itemRef.IsDynamicLineFunction = true;
            itemRef.GradingPointKey = Key16.Parse("2353");
            itemRef.Key = Key16.Parse("35300");
            itemRef.ItemColor = new DataColor("#ff80c0c0");

            baseTableShapeLine.AddOrSet(itemRef);

            itemRef = baseTableShapeLine.CreateItem();
            itemRef.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            itemRef.LineLocationForMainLine = LineLocation.RightHalf;
            itemRef.LineSteppingXInStitches = 0;
            itemRef.LineSteppingYInStitches = 38;
            itemRef.LineSizeXInStitches = 0;
            itemRef.LineSizeYInStitches = 30;
            itemRef.LineSizeXInCm = 0;
            itemRef.LineSizeYInCm = 10;
            itemRef.SteppingFactorHandKnitting = 0;
            itemRef.IsDynamicLineFunction = true;
            itemRef.GradingPointKey = Key16.Parse("2352");
            itemRef.Key = Key16.Parse("35200");
            itemRef.ItemColor = new DataColor("#ff8c632b");

            baseTableShapeLine.AddOrSet(itemRef);

            // This is the last row. After it, the two pieces have line rows 35100 and 35200, and
            // piece 52 also has 35300 and 35400.
            itemRef = baseTableShapeLine.CreateItem();
            itemRef.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            itemRef.LineLocationForMainLine = LineLocation.RightHalf;
            itemRef.LineSteppingXInStitches = 0;
            itemRef.LineSteppingYInStitches = 0;
            itemRef.SteppingFactor = 0;
            itemRef.LineSizeXInStitches = -15;
            itemRef.LineSizeYInStitches = 0;
            itemRef.LineSizeXInCm = -5;
            itemRef.LineSizeYInCm = 0;
            itemRef.SteppingFactorHandKnitting = 0;
            itemRef.IsDynamicLineFunction = true;
            itemRef.GradingPointKey = Key16.Parse("2354");
            itemRef.Key = Key16.Parse("35400");
            itemRef.ItemColor = new DataColor("#ffff40c0");

            baseTableShapeLine.AddOrSet(itemRef);
        }
    }
}
