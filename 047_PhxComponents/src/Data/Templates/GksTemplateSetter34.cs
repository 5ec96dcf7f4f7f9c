using System.Linq;
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.Shape;
using DataColor = Phx.Components.Data.DataColor;
using Key16 = Phx.Components.Data.Key16;

namespace Phx.Components.Data.Templates;

/// <summary>
/// The interop Guid attribute gives the class a fixed identifier of its own; it is separate from
/// the shape size and control GUIDs parsed inside the method.
/// </summary>
[Guid("b9596960-6B6B-4E4B-9A2A-27DF22121EBD")]
public sealed class GksTemplateSetter34 : IGksTemplateSetter
{
    /// <summary>
    /// Mutates shapeData in place and returns nothing. The grading tables are filled first, then
    /// the base size is found or created, and the single shapes for pieces 51 and 52 come last. By
    /// then, the grading points their shape lines refer to are already in the table.
    /// </summary>
    public void SetTemplateData(PatternData.Shape.IShapeCollection shapeData)
    {
        // This size id is repeated literally in the size-specific dimensioning entries, in the
        // base size lookup and in the base size creation below. Changing it here alone would leave
        // those entries pointing at a different size.
        shapeData.Grading.SelectedShapeSizeId = System.Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        // Both leg entries go into this one table. They differ by FabricPieceKey and Key (5051 and
        // 5052) and share measurement key 5000 and the same ShapeTypeControlId.
        PatternData.Tables.ITableRefDimensioning tableDimsHorzin = shapeData.Grading.TableDimensioning;

        // Dimensioning Horz in => left leg
        PatternData.Tables.ITableItemRefDimensioning leftLegDimensioning = tableDimsHorzin.CreateItem();
        // The item is created from the table but is handed to AddOrSet only at the end of its
        // block, after its size-specific entry and all three rows are attached.
        leftLegDimensioning.IsHorizontal = true;
        leftLegDimensioning.FabricPieceKey = Key16.Parse("51");
        leftLegDimensioning.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        leftLegDimensioning.Key = Key16.Parse("5051");
        leftLegDimensioning.MeasurementKey = Key16.Parse("5000");
        // Each leg gets one size-specific entry, for the selected size id. This left-leg entry
        // sets no correction values, unlike the right-leg one.
        PatternData.Tables.ISizeSpecificDimensioningData shapeSize6010c7e4e9b80794 = leftLegDimensioning.CreateSizeSpecificDimensioningData();
        shapeSize6010c7e4e9b80794.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        leftLegDimensioning.AddSizeSpecificDimensioningData(shapeSize6010c7e4e9b80794);
        // Each concrete row spans a start and an end grading point. The first row uses 1321 and
        // 1322, the pair that gets mirror dependencies further down. The other two rows use 1301
        // to 1304, which this method does not add to the grading point table.
        PatternData.Tables.IConcreteDimensioningData r1 = leftLegDimensioning.CreateConcreteDimensioningData();
        r1.StartGradingPointKey = Key16.Parse("1321");
        r1.EndGradingPointKey = Key16.Parse("1322");
        r1.Factor = 1.0;
        r1.Offset = 0.0;
        leftLegDimensioning.AddConcreteDimensioningData(r1);
        PatternData.Tables.IConcreteDimensioningData r2 = leftLegDimensioning.CreateConcreteDimensioningData();
        r2.StartGradingPointKey = Key16.Parse("1301");
        r2.EndGradingPointKey = Key16.Parse("1302");
        r2.Factor = 1.0;
        // Only the middle row of each leg has a nonzero offset, -4.0. All three rows use factor
        // 1.0.
        r2.Offset = -4.0;
        leftLegDimensioning.AddConcreteDimensioningData(r2);
        PatternData.Tables.IConcreteDimensioningData r3 = leftLegDimensioning.CreateConcreteDimensioningData();
        r3.StartGradingPointKey = Key16.Parse("1303");
        r3.EndGradingPointKey = Key16.Parse("1304");
        r3.Factor = 1.0;
        r3.Offset = 0.0;
        leftLegDimensioning.AddConcreteDimensioningData(r3);
        // Every property, including Key, is filled in before the item goes to AddOrSet.
        TableExtensionsForTemplates.AddOrSet(tableDimsHorzin, leftLegDimensioning);

        // Dimensioning Horz in => right leg
        PatternData.Tables.ITableItemRefDimensioning rightLegDimensioning = tableDimsHorzin.CreateItem();
        rightLegDimensioning.IsHorizontal = true;
        rightLegDimensioning.FabricPieceKey = Key16.Parse("52");
        rightLegDimensioning.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        rightLegDimensioning.Key = Key16.Parse("5052");
        rightLegDimensioning.MeasurementKey = Key16.Parse("5000");
        PatternData.Tables.ISizeSpecificDimensioningData shapeSize6010c7e4e9b80795 = rightLegDimensioning.CreateSizeSpecificDimensioningData();
        shapeSize6010c7e4e9b80795.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        // Only the right leg sets a correction for this size: 1.5 cm together with 9 stitches.
        shapeSize6010c7e4e9b80795.CorrectionInCm = 1.5;
        shapeSize6010c7e4e9b80795.CorrectionInStitches = 9;
        rightLegDimensioning.AddSizeSpecificDimensioningData(shapeSize6010c7e4e9b80795);
        PatternData.Tables.IConcreteDimensioningData r4 = rightLegDimensioning.CreateConcreteDimensioningData();
        r4.StartGradingPointKey = Key16.Parse("2321");
        r4.EndGradingPointKey = Key16.Parse("2322");
        r4.Factor = 1.0;
        r4.Offset = 0.0;
        rightLegDimensioning.AddConcreteDimensioningData(r4);
        PatternData.Tables.IConcreteDimensioningData r5 = rightLegDimensioning.CreateConcreteDimensioningData();
        r5.StartGradingPointKey = Key16.Parse("2301");
        r5.EndGradingPointKey = Key16.Parse("2302");
        r5.Factor = 1.0;
        r5.Offset = -4.0;
        rightLegDimensioning.AddConcreteDimensioningData(r5);
        PatternData.Tables.IConcreteDimensioningData r6 = rightLegDimensioning.CreateConcreteDimensioningData();
        r6.StartGradingPointKey = Key16.Parse("2303");
        r6.EndGradingPointKey = Key16.Parse("2304");
        r6.Factor = 1.0;
        r6.Offset = 0.0;
        rightLegDimensioning.AddConcreteDimensioningData(r6);
        TableExtensionsForTemplates.AddOrSet(tableDimsHorzin, rightLegDimensioning);
        // Four grading points follow, two per piece, each mirrored on the vertical axis. Each
        // point names the other point of its pair as its mirror: 1321 names 1322 and 1322 names
        // 1321, and likewise for 2321 and 2322.
        PatternData.Tables.ITableRefGradingPoint tableGPoints = shapeData.Grading.TableGradingPoint;
        PatternData.Tables.ITableItemRefGradingPoint leftLegBase;
        // The same variable is reused for all four points, including those of piece 52. A fresh
        // item is created each time, so reassigning the variable does not alter points already
        // handed to AddOrSet.
        leftLegBase = tableGPoints.CreateItem();
        leftLegBase.FabricPieceKey = Key16.Parse("51");
        // The dependency is created from the point and configured before AddDependency attaches
        // it.
        PatternData.Tables.IGradingPointDependencyRef r7 = leftLegBase.CreateDependency(PatternData.Tables.GradingPointDependendyKind.Mirror);
        r7.Orientation = PatternData.Tables.GradingPointDependencyOrientation.OnVerticalAxis;

        // Enter the key of the mirrored grading point
        r7.KindMirrorGradingPointMirrored = Key16.Parse("1322");
        leftLegBase.AddDependency(r7);
        leftLegBase.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        // The point's own key is set after its dependency is attached. The dependency holds the
        // partner's key, not this one.
        leftLegBase.Key = Key16.Parse("1321");
        TableExtensionsForTemplates.AddOrSet(tableGPoints, leftLegBase);
        leftLegBase = tableGPoints.CreateItem();
        leftLegBase.FabricPieceKey = Key16.Parse("51");
        PatternData.Tables.IGradingPointDependencyRef r8 = leftLegBase.CreateDependency(PatternData.Tables.GradingPointDependendyKind.Mirror);
        r8.Orientation = PatternData.Tables.GradingPointDependencyOrientation.OnVerticalAxis;

        // Enter the key of the mirrored grading point
        r8.KindMirrorGradingPointMirrored = Key16.Parse("1321");
        leftLegBase.AddDependency(r8);
        leftLegBase.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        leftLegBase.Key = Key16.Parse("1322");
        TableExtensionsForTemplates.AddOrSet(tableGPoints, leftLegBase);
        leftLegBase = tableGPoints.CreateItem();
        leftLegBase.FabricPieceKey = Key16.Parse("52");
        PatternData.Tables.IGradingPointDependencyRef r9 = leftLegBase.CreateDependency(PatternData.Tables.GradingPointDependendyKind.Mirror);
        r9.Orientation = PatternData.Tables.GradingPointDependencyOrientation.OnVerticalAxis;

        // Enter the key of the mirrored grading point
        r9.KindMirrorGradingPointMirrored = Key16.Parse("2322");
        leftLegBase.AddDependency(r9);
        leftLegBase.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        leftLegBase.Key = Key16.Parse("2321");
        TableExtensionsForTemplates.AddOrSet(tableGPoints, leftLegBase);
        leftLegBase = tableGPoints.CreateItem();
        leftLegBase.FabricPieceKey = Key16.Parse("52");
        PatternData.Tables.IGradingPointDependencyRef r10 = leftLegBase.CreateDependency(PatternData.Tables.GradingPointDependendyKind.Mirror);
        r10.Orientation = PatternData.Tables.GradingPointDependencyOrientation.OnVerticalAxis;

        // Enter the key of the mirrored grading point
        r10.KindMirrorGradingPointMirrored = Key16.Parse("2321");
        leftLegBase.AddDependency(r10);
        leftLegBase.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
        leftLegBase.Key = Key16.Parse("2322");
        TableExtensionsForTemplates.AddOrSet(tableGPoints, leftLegBase);
        // Looks up the same size id that was selected at the top. FirstOrDefault yields null when
        // no size has that id, and the next block handles that case.
        PatternData.Shape.IShapeSizeData baseSize = shapeData.ShapeSizes.FirstOrDefault(size => size.Id == System.Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));

        // Should always be the case, that at least one shapesize exists
        // but we need to appease the compiler, therefore use the null or empty case to create a base size
        if (baseSize == null)
        {
            // The fallback size is named "M", marked as base and given the selected id, so it
            // matches the lookup and the dimensioning entries.
            baseSize = shapeData.CreateShapeSize("M");
            baseSize.IsBase = true;
            baseSize.Id = System.Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        }

        // Pieces are matched by the numeric value of their fabric piece key. If the base size has
        // no single shape for 51, a complete one is built; otherwise, the existing one is
        // extended.
        if (!baseSize.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 51))
        {
            // The new single shape is created under baseSize and given a base shape element before
            // BaseShapeElement is read below.
            PatternData.Shape.ISingleShapeData shapeOfKey51 = shapeData.CreateNewSingleShape(baseSize);
            shapeOfKey51.CreateBaseShapeElement();
            shapeOfKey51.SetDimension(150, 187);
            shapeOfKey51.ShapeInputType = PatternData.Shape.ShapeInputType.Grading;
            shapeOfKey51.FabricPieceKey = Key16.Parse("51");
            PatternData.Shape.IShapeElementData baseSingleShapeData = shapeOfKey51.BaseShapeElement;
            baseSingleShapeData.GeometryMirrorType = PatternData.MirrorKind.None;
            // Adds 32100 and then 32200 to the element's line key list, in that order. Each must
            // equal the Key of a shape line table item written below.
            baseSingleShapeData.AddShapeLineKey(new Key16((ushort)32100));
            baseSingleShapeData.AddShapeLineKey(new Key16((ushort)32200));
            PatternData.Tables.ITableRefShapeLine shapeLines = shapeOfKey51.TableShapeLine;
            PatternData.Tables.ITableItemRefShapeLine aShapeLine;
            // The first line has key 32100 and is tied to grading point 1321. Its height is given
            // as both 102 stitches and 34 cm, which is 3 stitches per cm, and its Y stepping
            // equals the full 102 stitches.
            aShapeLine = shapeLines.CreateItem();
            aShapeLine.ShapeCurveTypeForMainLine = PatternData.Shape.ShapeCurveType.AngularInsideForm;
            aShapeLine.LineSteppingXInStitches = 0;
            aShapeLine.LineSteppingYInStitches = 102;
            aShapeLine.LineSizeXInStitches = 0;
            aShapeLine.LineSizeYInStitches = 102;
            aShapeLine.LineSizeXInCm = 0;
            aShapeLine.LineSizeYInCm = 34;
            aShapeLine.SteppingFactorHandKnitting = 0;
            aShapeLine.IsDynamicLineFunction = true;
            aShapeLine.GradingPointKey = Key16.Parse("1321");
            aShapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
            aShapeLine.Key = Key16.Parse("32100");
            aShapeLine.ItemColor = new DataColor("#ff4040e0");
            TableExtensionsForTemplates.AddOrSet(shapeLines, aShapeLine);
            // The second line uses the same sizes but is placed on the right half, tied to grading
            // point 1322 and given its own color.
            aShapeLine = shapeLines.CreateItem();
            aShapeLine.ShapeCurveTypeForMainLine = PatternData.Shape.ShapeCurveType.AngularInsideForm;
            aShapeLine.LineLocationForMainLine = PatternData.Shape.LineLocation.RightHalf;
            aShapeLine.LineSteppingXInStitches = 0;
            aShapeLine.LineSteppingYInStitches = 102;
            aShapeLine.LineSizeXInStitches = 0;
            aShapeLine.LineSizeYInStitches = 102;
            aShapeLine.LineSizeXInCm = 0;
            aShapeLine.LineSizeYInCm = 34;
            aShapeLine.SteppingFactorHandKnitting = 0;
            aShapeLine.IsDynamicLineFunction = true;
            aShapeLine.GradingPointKey = Key16.Parse("1322");
            aShapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
            aShapeLine.Key = Key16.Parse("32200");
            aShapeLine.ItemColor = new DataColor("#ff408080");
            TableExtensionsForTemplates.AddOrSet(shapeLines, aShapeLine);
        }
        else
        {
            // The Any check above guarantees a match here, so the null-forgiving operator on the
            // next line never meets null.
            PatternData.Shape.ISingleShapeData shapeOfKey51 = baseSize.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 51);
            PatternData.Shape.IShapeElementData baseSingleShapeData = shapeOfKey51!.BaseShapeElement;
            // Finds the first existing line key whose value is a multiple of 200. For example,
            // 32200 (161 × 200) would qualify but 32100 (remainder 100) would not. The search runs
            // before 32100 and 32200 are added here, so only keys already on the element count.
            Key16 aShapeLineKeyBase51 = baseSingleShapeData.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
            // Inserts 32100 relative to the key just found, passing false as the last argument.
            // 32200 is then appended to the end of the list.
            baseSingleShapeData.InsertShapeLineKey(new Key16((ushort)32100), aShapeLineKeyBase51, false);
            baseSingleShapeData.AddShapeLineKey(new Key16((ushort)32200));
            // The table items get the same settings as in the new-shape branch. AddOrSet receives
            // items keyed 32100 and 32200 whatever the table already holds.
            PatternData.Tables.ITableRefShapeLine shapeLines = shapeOfKey51.TableShapeLine;
            PatternData.Tables.ITableItemRefShapeLine aShapeLine;
            aShapeLine = shapeLines.CreateItem();
            aShapeLine.ShapeCurveTypeForMainLine = PatternData.Shape.ShapeCurveType.AngularInsideForm;
            aShapeLine.LineSteppingXInStitches = 0;
            aShapeLine.LineSteppingYInStitches = 102;
            aShapeLine.LineSizeXInStitches = 0;
            aShapeLine.LineSizeYInStitches = 102;
            aShapeLine.LineSizeXInCm = 0;
            aShapeLine.LineSizeYInCm = 34;
            aShapeLine.SteppingFactorHandKnitting = 0;
            aShapeLine.IsDynamicLineFunction = true;
            aShapeLine.GradingPointKey = Key16.Parse("1321");
            aShapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
            aShapeLine.Key = Key16.Parse("32100");
            aShapeLine.ItemColor = new DataColor("#ff4040e0");
            TableExtensionsForTemplates.AddOrSet(shapeLines, aShapeLine);
            aShapeLine = shapeLines.CreateItem();
            aShapeLine.ShapeCurveTypeForMainLine = PatternData.Shape.ShapeCurveType.AngularInsideForm;
            aShapeLine.LineLocationForMainLine = PatternData.Shape.LineLocation.RightHalf;
            aShapeLine.LineSteppingXInStitches = 0;
            aShapeLine.LineSteppingYInStitches = 102;
            aShapeLine.LineSizeXInStitches = 0;
            aShapeLine.LineSizeYInStitches = 102;
            aShapeLine.LineSizeXInCm = 0;
            aShapeLine.LineSizeYInCm = 34;
            aShapeLine.SteppingFactorHandKnitting = 0;
            aShapeLine.IsDynamicLineFunction = true;
            aShapeLine.GradingPointKey = Key16.Parse("1322");
            aShapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
            aShapeLine.Key = Key16.Parse("32200");
            aShapeLine.ItemColor = new DataColor("#ff408080");
            TableExtensionsForTemplates.AddOrSet(shapeLines, aShapeLine);
        }

        // Makes the same build-or-extend choice for piece 52, against the same base size.
        if (!baseSize.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 52))
        {
            PatternData.Shape.ISingleShapeData shapeOfKey52 = shapeData.CreateNewSingleShape(baseSize);
            shapeOfKey52.CreateBaseShapeElement();
            shapeOfKey52.SetDimension(150, 187);
            shapeOfKey52.ShapeInputType = PatternData.Shape.ShapeInputType.Grading;
            shapeOfKey52.FabricPieceKey = Key16.Parse("52");
            PatternData.Shape.IShapeElementData baseSingleShapeData = shapeOfKey52.BaseShapeElement;
            baseSingleShapeData.GeometryMirrorType = PatternData.MirrorKind.None;
            baseSingleShapeData.AddShapeLineKey(new Key16((ushort)32100));
            baseSingleShapeData.AddShapeLineKey(new Key16((ushort)32200));
            PatternData.Tables.ITableRefShapeLine shapeLines = shapeOfKey52.TableShapeLine;
            PatternData.Tables.ITableItemRefShapeLine aShapeLine;
            aShapeLine = shapeLines.CreateItem();
            aShapeLine.ShapeCurveTypeForMainLine = PatternData.Shape.ShapeCurveType.AngularInsideForm;
            aShapeLine.LineSteppingXInStitches = 0;
            aShapeLine.LineSteppingYInStitches = 102;
            aShapeLine.LineSizeXInStitches = 0;
            aShapeLine.LineSizeYInStitches = 102;
            aShapeLine.LineSizeXInCm = 0;
            aShapeLine.LineSizeYInCm = 34;
            aShapeLine.SteppingFactorHandKnitting = 0;
            aShapeLine.IsDynamicLineFunction = true;
            // Piece 52's lines point to 2321 and 2322, its own mirrored pair. Keys 32100 and 32200
            // are reused because each single shape has its own TableShapeLine.
            aShapeLine.GradingPointKey = Key16.Parse("2321");
            aShapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
            aShapeLine.Key = Key16.Parse("32100");
            aShapeLine.ItemColor = new DataColor("#ff4040e0");
            TableExtensionsForTemplates.AddOrSet(shapeLines, aShapeLine);
            aShapeLine = shapeLines.CreateItem();
            aShapeLine.ShapeCurveTypeForMainLine = PatternData.Shape.ShapeCurveType.AngularInsideForm;
            aShapeLine.LineLocationForMainLine = PatternData.Shape.LineLocation.RightHalf;
            aShapeLine.LineSteppingXInStitches = 0;
            aShapeLine.LineSteppingYInStitches = 102;
            aShapeLine.LineSizeXInStitches = 0;
            aShapeLine.LineSizeYInStitches = 102;
            aShapeLine.LineSizeXInCm = 0;
            aShapeLine.LineSizeYInCm = 34;
            aShapeLine.SteppingFactorHandKnitting = 0;
            aShapeLine.IsDynamicLineFunction = true;
            aShapeLine.GradingPointKey = Key16.Parse("2322");
            aShapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
            aShapeLine.Key = Key16.Parse("32200");
            aShapeLine.ItemColor = new DataColor("#ff408080");
            TableExtensionsForTemplates.AddOrSet(shapeLines, aShapeLine);
        }
        else
        {
            PatternData.Shape.ISingleShapeData shapeOfKey52 = baseSize.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 52);
            PatternData.Shape.IShapeElementData baseSingleShapeData = shapeOfKey52!.BaseShapeElement;
            // Runs the same multiple-of-200 search as for piece 51, on piece 52's own line key
            // list.
            Key16 aShapeLineKeyBase52 = baseSingleShapeData.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
            baseSingleShapeData.InsertShapeLineKey(new Key16((ushort)32100), aShapeLineKeyBase52, false);
            baseSingleShapeData.AddShapeLineKey(new Key16((ushort)32200));
            PatternData.Tables.ITableRefShapeLine shapeLines = shapeOfKey52.TableShapeLine;
            PatternData.Tables.ITableItemRefShapeLine aShapeLine;
            aShapeLine = shapeLines.CreateItem();
            aShapeLine.ShapeCurveTypeForMainLine = PatternData.Shape.ShapeCurveType.AngularInsideForm;
            aShapeLine.LineSteppingXInStitches = 0;
            aShapeLine.LineSteppingYInStitches = 102;
            aShapeLine.LineSizeXInStitches = 0;
            aShapeLine.LineSizeYInStitches = 102;
            aShapeLine.LineSizeXInCm = 0;
            aShapeLine.LineSizeYInCm = 34;
            aShapeLine.SteppingFactorHandKnitting = 0;
            aShapeLine.IsDynamicLineFunction = true;
            aShapeLine.GradingPointKey = Key16.Parse("2321");
            aShapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
            aShapeLine.Key = Key16.Parse("32100");
            aShapeLine.ItemColor = new DataColor("#ff4040e0");
            TableExtensionsForTemplates.AddOrSet(shapeLines, aShapeLine);
            aShapeLine = shapeLines.CreateItem();
            aShapeLine.ShapeCurveTypeForMainLine = PatternData.Shape.ShapeCurveType.AngularInsideForm;
            aShapeLine.LineLocationForMainLine = PatternData.Shape.LineLocation.RightHalf;
            aShapeLine.LineSteppingXInStitches = 0;
            aShapeLine.LineSteppingYInStitches = 102;
            aShapeLine.LineSizeXInStitches = 0;
            aShapeLine.LineSizeYInStitches = 102;
            aShapeLine.LineSizeXInCm = 0;
            aShapeLine.LineSizeYInCm = 34;
            aShapeLine.SteppingFactorHandKnitting = 0;
            aShapeLine.IsDynamicLineFunction = true;
            aShapeLine.GradingPointKey = Key16.Parse("2322");
            aShapeLine.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
            aShapeLine.Key = Key16.Parse("32200");
            aShapeLine.ItemColor = new DataColor("#ff408080");
            TableExtensionsForTemplates.AddOrSet(shapeLines, aShapeLine);
        }
    }
}
