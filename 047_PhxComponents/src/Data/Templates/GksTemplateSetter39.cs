/*
 * Writes a fixed template into a shape collection. It first selects one shape size by Guid, then
 * adds three dimensioning entries and four mirrored grading points for fabric piece 52 to the
 * grading tables. After that it makes sure the size has a single shape for piece 52 that carries
 * six shape lines. The grading data is written every time; the shape part branches on whether that
 * size and its piece-52 shape already exist. A missing shape is built from scratch and the method
 * returns early, while an existing one gets the six line keys spliced into its base element plus
 * the same six table items. Keys tie the parts together: dimensioning entries and shape lines name
 * grading point keys, and the base element lists shape line keys.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Phx.Components.Data.Templates
{
    /// <summary>
    /// Template class for GKS object with ID 39
    /// </summary>
    [Guid("d115c49f-2e8e-4ee5-a3a4-161e27e8738f")]
    public sealed class GksTemplateSetter39 : IGksTemplateSetter
    {
        /// <summary>
        /// Works in three stages: dimensioning table, grading point table, then the shape size and
        /// its piece-52 single shape. The shape stage has two branches that write the same six
        /// shape line items field for field, so any change to one item must be repeated in the
        /// other branch or new and existing shapes will end up different.
        /// </summary>
        public void SetTemplateData(IShapeCollection shapeData)
        {
            // The same Guid is written into every size-specific dimensioning entry below and is
            // the one used later to look up or create the shape size, so all of these places must
            // change together.
            shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            //DimensioningReferenceTable
            var dimRef = shapeData.Grading.TableDimensioning;
            // Every table item follows one pattern: CreateItem gives an item, its fields are
            // filled in, and AddOrSet puts it into the table. The variable is then rebound to a
            // fresh CreateItem result, so later assignments never touch an item that has already
            // been stored.
            var dimRefItem = dimRef.CreateItem();
            dimRefItem.IsHorizontal = true;
            dimRefItem.FabricPieceKey = Key16.Parse("52");
            dimRefItem.ShapeTypeControlId = Guid.Parse("4131fbd1-cf92-491f-859a-f42863e67e95");
            // Key and MeasurementKey identify this first entry; it and the second entry carry a
            // MeasurementKey, while the third uses a FormulaKey instead.
            dimRefItem.Key = Key16.Parse("5452");
            dimRefItem.MeasurementKey = Key16.Parse("5400");
            // The size-specific data for this entry is attached with no corrections, unlike the
            // second entry, which sets -1.5 cm and -9 stitches for the same size Guid.
            var sizeSpecificDimData = dimRefItem.CreateSizeSpecificDimensioningData();
            sizeSpecificDimData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimRefItem.AddSizeSpecificDimensioningData(sizeSpecificDimData);
            // A single concrete dimension spans grading points 2341 to 2342 with factor 1 and
            // offset -2; these two keys form one of the mirrored pairs defined in the grading
            // point table below.
            var concreteDimData = dimRefItem.CreateConcreteDimensioningData();
            concreteDimData.StartGradingPointKey = Key16.Parse("2341");
            concreteDimData.EndGradingPointKey = Key16.Parse("2342");
            concreteDimData.Factor = 1;
            concreteDimData.Offset = -2;
            dimRefItem.AddConcreteDimensioningData(concreteDimData);
            // The item is stored only after its size-specific and concrete data have been
            // attached, so the table receives the complete entry.
            dimRef.AddOrSet(dimRefItem);
            dimRefItem = dimRef.CreateItem();
            dimRefItem.IsHorizontal = true;
            dimRefItem.FabricPieceKey = Key16.Parse("52");
            dimRefItem.ShapeTypeControlId = Guid.Parse("4131fbd1-cf92-491f-859a-f42863e67e95");
            dimRefItem.Key = Key16.Parse("5152");
            dimRefItem.MeasurementKey = Key16.Parse("5100");
            sizeSpecificDimData = dimRefItem.CreateSizeSpecificDimensioningData();
            sizeSpecificDimData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            sizeSpecificDimData.CorrectionInCm = -1.5;
            sizeSpecificDimData.CorrectionInStitches = -9;
            dimRefItem.AddSizeSpecificDimensioningData(sizeSpecificDimData);
            // Unlike the first entry, this one gets two concrete dimensions, each created and
            // added in turn: 2343 to 2344 with offset -7, then 2353 to 2354 with offset 12, both
            // with factor 1.
            concreteDimData = dimRefItem.CreateConcreteDimensioningData();
            concreteDimData.StartGradingPointKey = Key16.Parse("2343");
            concreteDimData.EndGradingPointKey = Key16.Parse("2344");
            concreteDimData.Factor = 1;
            concreteDimData.Offset = -7;
            dimRefItem.AddConcreteDimensioningData(concreteDimData);
            concreteDimData = dimRefItem.CreateConcreteDimensioningData();
            concreteDimData.StartGradingPointKey = Key16.Parse("2353");
            concreteDimData.EndGradingPointKey = Key16.Parse("2354");
            concreteDimData.Factor = 1;
            concreteDimData.Offset = 12;
            dimRefItem.AddConcreteDimensioningData(concreteDimData);
            dimRef.AddOrSet(dimRefItem);
            // The third entry, keyed 15252, never assigns IsHorizontal, unlike the two before it.
            dimRefItem = dimRef.CreateItem();
            dimRefItem.FabricPieceKey = Key16.Parse("52");
            dimRefItem.ShapeTypeControlId = Guid.Parse("4131fbd1-cf92-491f-859a-f42863e67e95");
            dimRefItem.Key = Key16.Parse("15252");
            // FormulaKey 15200 takes the place of the MeasurementKey used by the first two
            // entries.
            dimRefItem.FormulaKey = Key16.Parse("15200");
            sizeSpecificDimData = dimRefItem.CreateSizeSpecificDimensioningData();
            sizeSpecificDimData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            dimRefItem.AddSizeSpecificDimensioningData(sizeSpecificDimData);
            concreteDimData = dimRefItem.CreateConcreteDimensioningData();
            // Its one concrete dimension runs from 2322 to 2342 with factor 1 and offset 4, so it
            // ends on the same point as the first entry's span.
            concreteDimData.StartGradingPointKey = Key16.Parse("2322");
            concreteDimData.EndGradingPointKey = Key16.Parse("2342");
            concreteDimData.Factor = 1;
            concreteDimData.Offset = 4;
            dimRefItem.AddConcreteDimensioningData(concreteDimData);
            dimRef.AddOrSet(dimRefItem);
            //GradingPointTable
            var gradingPoint = shapeData.Grading.TableGradingPoint;
            // Four grading points for piece 52 follow. Each holds one Mirror dependency on the
            // vertical axis that names its partner: 2341 and 2342 point at each other, and so do
            // 2343 and 2344.
            var gradingPointItem = gradingPoint.CreateItem();
            gradingPointItem.FabricPieceKey = Key16.Parse("52");
            // The dependency is created from the item, its orientation and mirrored key are set,
            // and only then is it passed to AddDependency.
            var dependency = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            // Point 2341 names 2342 as its mirror before 2342 has been added to the table, so this
            // table is filled with a reference that the third item completes.
            dependency.KindMirrorGradingPointMirrored = Key16.Parse("2342");
            gradingPointItem.AddDependency(dependency);
            gradingPointItem.ShapeTypeControlId = Guid.Parse("4131fbd1-cf92-491f-859a-f42863e67e95");
            // Key is assigned just before AddOrSet, after the dependency and control Guid are in
            // place.
            gradingPointItem.Key = Key16.Parse("2341");
            gradingPoint.AddOrSet(gradingPointItem);
            gradingPointItem = gradingPoint.CreateItem();
            gradingPointItem.FabricPieceKey = Key16.Parse("52");
            dependency = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency.KindMirrorGradingPointMirrored = Key16.Parse("2344");
            gradingPointItem.AddDependency(dependency);
            gradingPointItem.ShapeTypeControlId = Guid.Parse("4131fbd1-cf92-491f-859a-f42863e67e95");
            gradingPointItem.Key = Key16.Parse("2343");
            gradingPoint.AddOrSet(gradingPointItem);
            gradingPointItem = gradingPoint.CreateItem();
            gradingPointItem.FabricPieceKey = Key16.Parse("52");
            dependency = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency.KindMirrorGradingPointMirrored = Key16.Parse("2341");
            gradingPointItem.AddDependency(dependency);
            gradingPointItem.ShapeTypeControlId = Guid.Parse("4131fbd1-cf92-491f-859a-f42863e67e95");
            gradingPointItem.Key = Key16.Parse("2342");
            gradingPoint.AddOrSet(gradingPointItem);
            gradingPointItem = gradingPoint.CreateItem();
            gradingPointItem.FabricPieceKey = Key16.Parse("52");
            dependency = gradingPointItem.CreateDependency(GradingPointDependendyKind.Mirror);
            dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            dependency.KindMirrorGradingPointMirrored = Key16.Parse("2343");
            gradingPointItem.AddDependency(dependency);
            gradingPointItem.ShapeTypeControlId = Guid.Parse("4131fbd1-cf92-491f-859a-f42863e67e95");
            gradingPointItem.Key = Key16.Parse("2344");
            gradingPoint.AddOrSet(gradingPointItem);
            // The size is looked up by the Guid selected at the top, so the shape work below lands
            // in the size the grading data refers to.
            var shapeSize = shapeData.ShapeSizes.FirstOrDefault(size => size.Id == Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));
            if (shapeSize == null)
            {
                // When the size is absent, a new size named "M" is created, marked as base and
                // given the selected Guid, so it matches the selection and the dimensioning
                // entries.
                shapeSize = shapeData.CreateShapeSize("M");
                shapeSize.IsBase = true;
                shapeSize.Id = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            }
            // The piece is matched by its numeric key 52. When this size has no single shape for
            // it, a whole new one is built and the method returns; otherwise control falls through
            // to the branch that extends the existing shape.
            if (!shapeSize.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 52))
            {
                var singleShape = shapeData.CreateNewSingleShape(shapeSize);
                // The base element is created here because the code reads BaseShapeElement further
                // down to add the line keys.
                singleShape.CreateBaseShapeElement();

                // Dimension and input type are set on the new shape before its fabric piece key is
                // assigned.
                singleShape.SetDimension(150, 187);
                singleShape.ShapeInputType = ShapeInputType.Grading;

                singleShape.FabricPieceKey = Key16.Parse("52");
                var element = singleShape.BaseShapeElement;
                element.GeometryMirrorType = Phx.Components.Data.PatternData.MirrorKind.None;
                // The base element gets six line keys in this order: 34100, 34101 and 34300, which
                // set no line location, then 34200, 34201 and 34400, which are marked RightHalf.
                // Each key gets a matching table item below.
                element.AddShapeLineKey(new Key16(34100));
                element.AddShapeLineKey(new Key16(34101));
                element.AddShapeLineKey(new Key16(34300));
                element.AddShapeLineKey(new Key16(34200));
                element.AddShapeLineKey(new Key16(34201));
                element.AddShapeLineKey(new Key16(34400));
                var tableShapeLine = singleShape.TableShapeLine;
                var tabShapeLineItem = tableShapeLine.CreateItem();
                tabShapeLineItem.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
                tabShapeLineItem.LineSteppingXInStitches = 0;
                tabShapeLineItem.LineSteppingYInStitches = 0;
                tabShapeLineItem.SteppingFactor = 0;
                tabShapeLineItem.LineSizeXInStitches = -19;
                tabShapeLineItem.LineSizeYInStitches = 22;
                tabShapeLineItem.LineSizeXInCm = -6;
                tabShapeLineItem.LineSizeYInCm = 6;
                tabShapeLineItem.SteppingFactorHandKnitting = 0;
                tabShapeLineItem.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                tabShapeLineItem.IsDynamicLineFunction = true;
                tabShapeLineItem.GradingPointKey = Key16.Parse("2341");
                // Curve parameters are set through CurveParameterForMainLine on the item itself,
                // before the item is stored.
                tabShapeLineItem.CurveParameterForMainLine.StepWidthNarrowing = 2;
                tabShapeLineItem.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
                tabShapeLineItem.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
                tabShapeLineItem.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;
                tabShapeLineItem.Key = Key16.Parse("34100");
                tabShapeLineItem.ItemColor = new DataColor("#ff80c0c0");
                tableShapeLine.AddOrSet(tabShapeLineItem);
                tabShapeLineItem = tableShapeLine.CreateItem();
                // Bind-off item 34101 sets no curve type and no grading point. It has zero stitch
                // sizes, -1.5 cm in X and stitch density key 1. Its twin 34201 differs only in its
                // RightHalf location and color.
                tabShapeLineItem.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
                tabShapeLineItem.IsDynamicLineFunction = true;
                tabShapeLineItem.LineSteppingXInStitches = 0;
                tabShapeLineItem.LineSteppingYInStitches = 0;
                tabShapeLineItem.LineSizeXInStitches = 0;
                tabShapeLineItem.LineSizeYInStitches = 0;
                tabShapeLineItem.LineSizeXInCm = -1.5;
                tabShapeLineItem.LineSizeYInCm = 0;
                tabShapeLineItem.StitchDensityKey = Key16.Parse("1");
                tabShapeLineItem.IsInsertedByBindOffForSubLine = true;
                tabShapeLineItem.IsSteppingFactorFixedForSubLine = true;
                tabShapeLineItem.Key = Key16.Parse("34101");
                tabShapeLineItem.ItemColor = new DataColor("#ffa4ffa4");
                tableShapeLine.AddOrSet(tabShapeLineItem);
                tabShapeLineItem = tableShapeLine.CreateItem();
                tabShapeLineItem.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
                tabShapeLineItem.LineLocationForMainLine = LineLocation.RightHalf;
                tabShapeLineItem.LineSteppingXInStitches = 0;
                tabShapeLineItem.LineSteppingYInStitches = 0;
                tabShapeLineItem.SteppingFactor = 0;
                tabShapeLineItem.LineSizeXInStitches = -19;
                tabShapeLineItem.LineSizeYInStitches = 22;
                tabShapeLineItem.LineSizeXInCm = -6;
                tabShapeLineItem.LineSizeYInCm = 6;
                tabShapeLineItem.SteppingFactorHandKnitting = 0;
                tabShapeLineItem.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                tabShapeLineItem.IsDynamicLineFunction = true;
                // The grading point here is 2342, the mirror partner of 2341 used by 34100, which
                // pairs the two narrowing lines across the vertical axis.
                tabShapeLineItem.GradingPointKey = Key16.Parse("2342");
                tabShapeLineItem.CurveParameterForMainLine.StepWidthNarrowing = 2;
                tabShapeLineItem.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
                tabShapeLineItem.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
                tabShapeLineItem.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;
                tabShapeLineItem.Key = Key16.Parse("34200");
                tabShapeLineItem.ItemColor = new DataColor("#ffff40c0");
                tableShapeLine.AddOrSet(tabShapeLineItem);
                tabShapeLineItem = tableShapeLine.CreateItem();
                tabShapeLineItem.LineLocationForMainLine = LineLocation.RightHalf;
                tabShapeLineItem.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
                tabShapeLineItem.IsDynamicLineFunction = true;
                tabShapeLineItem.LineSteppingXInStitches = 0;
                tabShapeLineItem.LineSteppingYInStitches = 0;
                tabShapeLineItem.LineSizeXInStitches = 0;
                tabShapeLineItem.LineSizeYInStitches = 0;
                tabShapeLineItem.LineSizeXInCm = -1.5;
                tabShapeLineItem.LineSizeYInCm = 0;
                tabShapeLineItem.StitchDensityKey = Key16.Parse("1");
                tabShapeLineItem.IsInsertedByBindOffForSubLine = true;
                tabShapeLineItem.IsSteppingFactorFixedForSubLine = true;
                tabShapeLineItem.Key = Key16.Parse("34201");
                tabShapeLineItem.ItemColor = new DataColor("#ffc0c0ff");
                tableShapeLine.AddOrSet(tabShapeLineItem);
                tabShapeLineItem = tableShapeLine.CreateItem();
                tabShapeLineItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                tabShapeLineItem.LineSteppingXInStitches = 0;
                tabShapeLineItem.LineSteppingYInStitches = 38;
                tabShapeLineItem.LineSizeXInStitches = 0;
                tabShapeLineItem.LineSizeYInStitches = 30;
                tabShapeLineItem.LineSizeXInCm = 0;
                tabShapeLineItem.LineSizeYInCm = 10;
                tabShapeLineItem.SteppingFactorHandKnitting = 0;
                tabShapeLineItem.IsDynamicLineFunction = true;
                tabShapeLineItem.GradingPointKey = Key16.Parse("2343");
                tabShapeLineItem.Key = Key16.Parse("34300");
                tabShapeLineItem.ItemColor = new DataColor("#ffc04000");
                tableShapeLine.AddOrSet(tabShapeLineItem);
                tabShapeLineItem = tableShapeLine.CreateItem();
                tabShapeLineItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                tabShapeLineItem.LineLocationForMainLine = LineLocation.RightHalf;
                tabShapeLineItem.LineSteppingXInStitches = 0;
                tabShapeLineItem.LineSteppingYInStitches = 38;
                tabShapeLineItem.LineSizeXInStitches = 0;
                tabShapeLineItem.LineSizeYInStitches = 30;
                tabShapeLineItem.LineSizeXInCm = 0;
                tabShapeLineItem.LineSizeYInCm = 10;
                tabShapeLineItem.SteppingFactorHandKnitting = 0;
                tabShapeLineItem.IsDynamicLineFunction = true;
                tabShapeLineItem.GradingPointKey = Key16.Parse("2344");
                tabShapeLineItem.Key = Key16.Parse("34400");
                tabShapeLineItem.ItemColor = new DataColor("#ff8c632b");
                tableShapeLine.AddOrSet(tabShapeLineItem);
                // Returning here keeps the branch below from adding the six keys and items a
                // second time to the shape that was just built.
                return;
            }
            // This cannot be null, because the Any check above used the same predicate and found a
            // match.
            var singleShapX = shapeSize.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 52);
            var elementX = singleShapX.BaseShapeElement;
            // The anchor for the insertions is the first existing line key divisible by 200. For
            // example, 34200 % 200 is 0 and would qualify, while 34100 % 200 is 100 and would not.
            // If no key qualifies, FirstOrDefault returns the default value of the key type.
            var pointerX = elementX.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
            // All three inserts use the same anchor, fetched once before any insertion, so the
            // keys being added cannot become the anchor themselves.
            elementX.InsertShapeLineKey(new Key16(34100), pointerX);
            elementX.InsertShapeLineKey(new Key16(34101), pointerX);
            elementX.InsertShapeLineKey(new Key16(34300), pointerX);
            //ohne insert an einer anderen Position einfügen
            elementX.AddShapeLineKey(new Key16(34200));
            elementX.AddShapeLineKey(new Key16(34201));
            elementX.AddShapeLineKey(new Key16(34400));
            // From here the six table items match the new-shape branch field for field; they are
            // stored in the existing shape's own line table.
            var tableShapeLineX = singleShapX.TableShapeLine;
            // As in the other branch, each item is filled in completely and its Key assigned
            // before AddOrSet, then the variable is rebound to a new item.
            var tabShapeLineItemX = tableShapeLineX.CreateItem();
            tabShapeLineItemX.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
            tabShapeLineItemX.LineSteppingXInStitches = 0;
            tabShapeLineItemX.LineSteppingYInStitches = 0;
            tabShapeLineItemX.SteppingFactor = 0;
            tabShapeLineItemX.LineSizeXInStitches = -19;
            tabShapeLineItemX.LineSizeYInStitches = 22;
            tabShapeLineItemX.LineSizeXInCm = -6;
            tabShapeLineItemX.LineSizeYInCm = 6;
            tabShapeLineItemX.SteppingFactorHandKnitting = 0;
            tabShapeLineItemX.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            tabShapeLineItemX.IsDynamicLineFunction = true;
            tabShapeLineItemX.GradingPointKey = Key16.Parse("2341");
            tabShapeLineItemX.CurveParameterForMainLine.StepWidthNarrowing = 2;
            tabShapeLineItemX.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
            tabShapeLineItemX.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
            tabShapeLineItemX.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;
            tabShapeLineItemX.Key = Key16.Parse("34100");
            tabShapeLineItemX.ItemColor = new DataColor("#ff80c0c0");
            tableShapeLineX.AddOrSet(tabShapeLineItemX);
            tabShapeLineItemX = tableShapeLineX.CreateItem();
            tabShapeLineItemX.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
            tabShapeLineItemX.IsDynamicLineFunction = true;
            tabShapeLineItemX.LineSteppingXInStitches = 0;
            tabShapeLineItemX.LineSteppingYInStitches = 0;
            tabShapeLineItemX.LineSizeXInStitches = 0;
            tabShapeLineItemX.LineSizeYInStitches = 0;
            tabShapeLineItemX.LineSizeXInCm = -1.5;
            tabShapeLineItemX.LineSizeYInCm = 0;
            tabShapeLineItemX.StitchDensityKey = Key16.Parse("1");
            tabShapeLineItemX.IsInsertedByBindOffForSubLine = true;
            tabShapeLineItemX.IsSteppingFactorFixedForSubLine = true;
            tabShapeLineItemX.Key = Key16.Parse("34101");
            tabShapeLineItemX.ItemColor = new DataColor("#ffa4ffa4");
            tableShapeLineX.AddOrSet(tabShapeLineItemX);
            // RightHalf twin of 34100, tied to grading point 2342, as in the new-shape branch.
            tabShapeLineItemX = tableShapeLineX.CreateItem();
            tabShapeLineItemX.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
            tabShapeLineItemX.LineLocationForMainLine = LineLocation.RightHalf;
            tabShapeLineItemX.LineSteppingXInStitches = 0;
            tabShapeLineItemX.LineSteppingYInStitches = 0;
            tabShapeLineItemX.SteppingFactor = 0;
            tabShapeLineItemX.LineSizeXInStitches = -19;
            tabShapeLineItemX.LineSizeYInStitches = 22;
            tabShapeLineItemX.LineSizeXInCm = -6;
            tabShapeLineItemX.LineSizeYInCm = 6;
            tabShapeLineItemX.SteppingFactorHandKnitting = 0;
            tabShapeLineItemX.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            tabShapeLineItemX.IsDynamicLineFunction = true;
            tabShapeLineItemX.GradingPointKey = Key16.Parse("2342");
            tabShapeLineItemX.CurveParameterForMainLine.StepWidthNarrowing = 2;
            tabShapeLineItemX.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
            tabShapeLineItemX.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
            tabShapeLineItemX.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;
            tabShapeLineItemX.Key = Key16.Parse("34200");
            tabShapeLineItemX.ItemColor = new DataColor("#ffff40c0");
            tableShapeLineX.AddOrSet(tabShapeLineItemX);
            tabShapeLineItemX = tableShapeLineX.CreateItem();
            tabShapeLineItemX.LineLocationForMainLine = LineLocation.RightHalf;
            tabShapeLineItemX.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
            tabShapeLineItemX.IsDynamicLineFunction = true;
            tabShapeLineItemX.LineSteppingXInStitches = 0;
            tabShapeLineItemX.LineSteppingYInStitches = 0;
            tabShapeLineItemX.LineSizeXInStitches = 0;
            tabShapeLineItemX.LineSizeYInStitches = 0;
            tabShapeLineItemX.LineSizeXInCm = -1.5;
            tabShapeLineItemX.LineSizeYInCm = 0;
            tabShapeLineItemX.StitchDensityKey = Key16.Parse("1");
            tabShapeLineItemX.IsInsertedByBindOffForSubLine = true;
            tabShapeLineItemX.IsSteppingFactorFixedForSubLine = true;
            tabShapeLineItemX.Key = Key16.Parse("34201");
            tabShapeLineItemX.ItemColor = new DataColor("#ffc0c0ff");
            tableShapeLineX.AddOrSet(tabShapeLineItemX);
            tabShapeLineItemX = tableShapeLineX.CreateItem();
            tabShapeLineItemX.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            tabShapeLineItemX.LineSteppingXInStitches = 0;
            tabShapeLineItemX.LineSteppingYInStitches = 38;
            tabShapeLineItemX.LineSizeXInStitches = 0;
            tabShapeLineItemX.LineSizeYInStitches = 30;
            tabShapeLineItemX.LineSizeXInCm = 0;
            tabShapeLineItemX.LineSizeYInCm = 10;
            tabShapeLineItemX.SteppingFactorHandKnitting = 0;
            tabShapeLineItemX.IsDynamicLineFunction = true;
            tabShapeLineItemX.GradingPointKey = Key16.Parse("2343");
            tabShapeLineItemX.Key = Key16.Parse("34300");
            tabShapeLineItemX.ItemColor = new DataColor("#ffc04000");
            tableShapeLineX.AddOrSet(tabShapeLineItemX);
            tabShapeLineItemX = tableShapeLineX.CreateItem();
            tabShapeLineItemX.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            tabShapeLineItemX.LineLocationForMainLine = LineLocation.RightHalf;
            tabShapeLineItemX.LineSteppingXInStitches = 0;
            tabShapeLineItemX.LineSteppingYInStitches = 38;
            tabShapeLineItemX.LineSizeXInStitches = 0;
            tabShapeLineItemX.LineSizeYInStitches = 30;
            tabShapeLineItemX.LineSizeXInCm = 0;
            tabShapeLineItemX.LineSizeYInCm = 10;
            tabShapeLineItemX.SteppingFactorHandKnitting = 0;
            tabShapeLineItemX.IsDynamicLineFunction = true;
            tabShapeLineItemX.GradingPointKey = Key16.Parse("2344");
            tabShapeLineItemX.Key = Key16.Parse("34400");
            tabShapeLineItemX.ItemColor = new DataColor("#ff8c632b");
            // After this last AddOrSet, the existing shape holds a table item for each of the six
            // keys that were inserted or appended into its base element.
            tableShapeLineX.AddOrSet(tabShapeLineItemX);
        }
    }
}
