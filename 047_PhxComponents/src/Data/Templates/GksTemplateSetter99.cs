using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using System;
using System.Linq;

namespace Phx.Components.Data.Templates
{
    /// <summary>
    /// GuidAttribute gives this setter class a fixed GUID, distinct from the one on
    /// GksTemplateSetter100.
    /// </summary>
    [System.Runtime.InteropServices.Guid("b9596960-6b6b-4e4b-9a2a-27df22121ebd")]
    public sealed class GksTemplateSetter99 : IGksTemplateSetter
    {
        public void SetTemplateData(IShapeCollection shapeData)
        {
            // This GUID is the same one written into every size-specific row below and looked up
            // again at the end, where a size with this Id is created if none exists.
            shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

            #region Table Dimensioning Data

            // Two dimensioning rows follow, 5051 for piece 51 and 5052 for piece 52. Each is
            // horizontal, uses measurement 5000 and holds three grading-point pairs.
            ITableRefDimensioning dim = shapeData.Grading.TableDimensioning;

            var tbD = dim.CreateItem();
            tbD.IsHorizontal = true;
            tbD.FabricPieceKey = Key16.Parse("51");
            tbD.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            tbD.Key = Key16.Parse("5051");
            tbD.MeasurementKey = Key16.Parse("5000"); // Only for the initial creation, because we should += the measurement-default-values later.
            // The first row's size-specific data only names the size; unlike row 5052, it sets no
            // correction values.
            var szD = tbD.CreateSizeSpecificDimensioningData();
            szD.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            tbD.AddSizeSpecificDimensioningData(szD);
            // Each concrete entry spans a start and an end grading point. All three use factor
            // 1.0, and only the middle pair (1301 to 1302) carries an offset, of -4.0.
            var dd1 = tbD.CreateConcreteDimensioningData();
            dd1.StartGradingPointKey = Key16.Parse("1321");
            dd1.EndGradingPointKey = Key16.Parse("1322");
            dd1.Factor = 1.0;
            dd1.Offset = 0.0;
            tbD.AddConcreteDimensioningData(dd1);
            var dd2 = tbD.CreateConcreteDimensioningData();
            dd2.StartGradingPointKey = Key16.Parse("1301");
            dd2.EndGradingPointKey = Key16.Parse("1302");
            dd2.Factor = 1.0;
            dd2.Offset = -4.0;
            tbD.AddConcreteDimensioningData(dd2);
            var dd3 = tbD.CreateConcreteDimensioningData();
            dd3.StartGradingPointKey = Key16.Parse("1303");
            dd3.EndGradingPointKey = Key16.Parse("1304");
            dd3.Factor = 1.0;
            dd3.Offset = 0.0;
            tbD.AddConcreteDimensioningData(dd3);
            dim.AddOrSet(tbD);



            // The same variables are reused for the second row, so each object must be finished
            // and added before it is overwritten. The only differences from row 5051 are the piece
            // key, the row key, the corrections and grading points renumbered from 13xx to 23xx.
            tbD = dim.CreateItem();
            tbD.IsHorizontal = true;
            tbD.FabricPieceKey = Key16.Parse("52");
            tbD.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            tbD.Key = Key16.Parse("5052");
            tbD.MeasurementKey = Key16.Parse("5000"); // Only for the initial creation, because we should += the measurement-default-values later.
            szD = tbD.CreateSizeSpecificDimensioningData();
            szD.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // Only this row gets corrections: 1.5 cm and 9 stitches, which works out to 6 stitches
            // per cm.
            szD.CorrectionInCm = 1.5;
            szD.CorrectionInStitches = 9;
            tbD.AddSizeSpecificDimensioningData(szD);
            dd1 = tbD.CreateConcreteDimensioningData();
            dd1.StartGradingPointKey = Key16.Parse("2321");
            dd1.EndGradingPointKey = Key16.Parse("2322");
            dd1.Factor = 1.0;
            dd1.Offset = 0.0;
            tbD.AddConcreteDimensioningData(dd1);
            dd2 = tbD.CreateConcreteDimensioningData();
            dd2.StartGradingPointKey = Key16.Parse("2301");
            dd2.EndGradingPointKey = Key16.Parse("2302");
            dd2.Factor = 1.0;
            dd2.Offset = -4.0;
            tbD.AddConcreteDimensioningData(dd2);
            dd3 = tbD.CreateConcreteDimensioningData();
            dd3.StartGradingPointKey = Key16.Parse("2303");
            dd3.EndGradingPointKey = Key16.Parse("2304");
            dd3.Factor = 1.0;
            dd3.Offset = 0.0;
            tbD.AddConcreteDimensioningData(dd3);
            dim.AddOrSet(tbD);


            #endregion Table Dimensioning Data

            // Four grading points are created in two mutually mirrored pairs: 1321 and 1322 on
            // piece 51, and 2321 and 2322 on piece 52. These are the points the shape lines below
            // reference through GradingPointKey.
            ITableRefGradingPoint gpTable = shapeData.Grading.TableGradingPoint;

            ITableItemRefGradingPoint gp;
            IGradingPointDependencyRef gpDep;
            
            // Each point gets one Mirror dependency on the vertical axis that names its partner.
            // Point 1321 names 1322 and the next point names 1321 back, so each pair refers both
            // ways.
            gp = gpTable.CreateItem();
            gp.FabricPieceKey = Key16.Parse("51");
            gpDep = gp.CreateDependency(GradingPointDependendyKind.Mirror);
            gpDep.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gpDep.KindMirrorGradingPointMirrored = Key16.Parse("1322");
            gp.AddDependency(gpDep);
            gp.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            gp.Key = Key16.Parse("1321");
            gpTable.AddOrSet(gp);



            gp = gpTable.CreateItem();
            gp.FabricPieceKey = Key16.Parse("51");
            gpDep = gp.CreateDependency(GradingPointDependendyKind.Mirror);
            gpDep.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gpDep.KindMirrorGradingPointMirrored = Key16.Parse("1321");
            gp.AddDependency(gpDep);
            gp.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            gp.Key = Key16.Parse("1322");
            gpTable.AddOrSet(gp);



            gp = gpTable.CreateItem();
            gp.FabricPieceKey = Key16.Parse("52");
            gpDep = gp.CreateDependency(GradingPointDependendyKind.Mirror);
            gpDep.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gpDep.KindMirrorGradingPointMirrored = Key16.Parse("2322");
            gp.AddDependency(gpDep);
            gp.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            gp.Key = Key16.Parse("2321");
            gpTable.AddOrSet(gp);



            gp = gpTable.CreateItem();
            gp.FabricPieceKey = Key16.Parse("52");
            gpDep = gp.CreateDependency(GradingPointDependendyKind.Mirror);
            gpDep.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
            gpDep.KindMirrorGradingPointMirrored = Key16.Parse("2321");
            gp.AddDependency(gpDep);
            gp.ShapeTypeControlId = Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            gp.Key = Key16.Parse("2322");
            gpTable.AddOrSet(gp);








            // Guid.Parse sits inside the lambda, so it runs for each size checked. If no size has
            // the selected GUID, a new one named "M" is created, marked as base and given that
            // GUID, so the references set above resolve to it.
            IShapeSizeData size = shapeData.ShapeSizes.FirstOrDefault(size => size.Id == Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));
            if (size == null)
            {
                size = shapeData.CreateShapeSize("M");
                size.IsBase = true;
                size.Id = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            }

            // Declared once outside the branches because all four blocks below fill these two
            // shape-line items the same way.
            ITableItemRefShapeLine t1;
            ITableItemRefShapeLine t2;

            // Piece 51 is handled one of two ways. If the size has no single shape for it, a fresh
            // shape is built. Otherwise its existing shape gets the two lines spliced in, and
            // nothing already in it is removed.
            if (!size.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 51))
            {
                ISingleShapeData BASE1 = shapeData.CreateNewSingleShape(size);
                BASE1.CreateBaseShapeElement();
                // The fresh shape is sized with SetDimension and marked as Grading input, which is
                // the same for both pieces.
                BASE1.SetDimension(150, 187);
                BASE1.ShapeInputType = ShapeInputType.Grading;

                BASE1.FabricPieceKey = Key16.Parse("51");
                BASE1.BaseShapeElement.GeometryMirrorType = MirrorKind.None;
                // Shape line keys 32100 and 32200 are listed on the base element in that order,
                // and table rows with matching keys are added next.
                BASE1.BaseShapeElement.AddShapeLineKey(new Key16(32100));
                BASE1.BaseShapeElement.AddShapeLineKey(new Key16(32200));

                ITableRefShapeLine shl = BASE1.TableShapeLine;

                t1 = shl.CreateItem();
                t1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                t1.LineSteppingXInStitches = 0;
                t1.LineSteppingYInStitches = 102;
                t1.LineSizeXInStitches = 0;
                t1.LineSizeYInStitches = 102;
                t1.LineSizeXInCm = 0;
                // The vertical size is given both ways: 102 stitches and 34 cm, which is 3
                // stitches per cm. The X sizes and X stepping are zero.
                t1.LineSizeYInCm = 34;
                t1.SteppingFactorHandKnitting = 0;
                t1.IsDynamicLineFunction = true;
                t1.GradingPointKey = Key16.Parse("1321");
                t1.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                t1.Key = Key16.Parse("32100");
                t1.ItemColor = new DataColor("#ff4040e0");
                shl.AddOrSet(t1);

                t2 = shl.CreateItem();
                t2.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                t2.LineLocationForMainLine = LineLocation.RightHalf;
                t2.LineSteppingXInStitches = 0;
                t2.LineSteppingYInStitches = 102;
                t2.LineSizeXInStitches = 0;
                t2.LineSizeYInStitches = 102;
                t2.LineSizeXInCm = 0;
                t2.LineSizeYInCm = 34;
                t2.SteppingFactorHandKnitting = 0;
                t2.IsDynamicLineFunction = true;
                t2.GradingPointKey = Key16.Parse("1322");
                t2.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                t2.Key = Key16.Parse("32200");
                t2.ItemColor = new DataColor("#ff408080");
                shl.AddOrSet(t2);
            }
            else
            {
                // The Any test above has just found a shape with fabric piece key 51 in this size,
                // so this lookup returns that shape.
                ISingleShapeData BASE1 = size.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 51);
                IShapeElementData se1 = BASE1.BaseShapeElement;

                // This looks for the first existing key divisible by 200. For example, 32000 % 200
                // == 0 matches, but 32100 % 200 == 100 does not. The new key 32100 is inserted
                // relative to that match, and 32200 is appended at the end. If no key matches, ky1
                // is the default Key16.
                var ky1 = se1.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
                se1.InsertShapeLineKey(new Key16(32100), ky1, false);
                se1.AddShapeLineKey(new Key16(32200));

                ITableRefShapeLine shl = BASE1.TableShapeLine;

                // These rows are identical to those in the new-shape branch above, so a change to
                // one branch must be copied to the other to keep both paths producing the same
                // lines.
                t1 = shl.CreateItem();
                t1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                t1.LineSteppingXInStitches = 0;
                t1.LineSteppingYInStitches = 102;
                t1.LineSizeXInStitches = 0;
                t1.LineSizeYInStitches = 102;
                t1.LineSizeXInCm = 0;
                t1.LineSizeYInCm = 34;
                t1.SteppingFactorHandKnitting = 0;
                t1.IsDynamicLineFunction = true;
                t1.GradingPointKey = Key16.Parse("1321");
                t1.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                t1.Key = Key16.Parse("32100");
                t1.ItemColor = new DataColor("#ff4040e0");
                shl.AddOrSet(t1);

                t2 = shl.CreateItem();
                t2.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                t2.LineLocationForMainLine = LineLocation.RightHalf;
                t2.LineSteppingXInStitches = 0;
                t2.LineSteppingYInStitches = 102;
                t2.LineSizeXInStitches = 0;
                t2.LineSizeYInStitches = 102;
                t2.LineSizeXInCm = 0;
                t2.LineSizeYInCm = 34;
                t2.SteppingFactorHandKnitting = 0;
                t2.IsDynamicLineFunction = true;
                t2.GradingPointKey = Key16.Parse("1322");
                t2.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                t2.Key = Key16.Parse("32200");
                t2.ItemColor = new DataColor("#ff408080");
                shl.AddOrSet(t2);
            }

            // Piece 52 runs the same create-or-splice logic as piece 51. It uses the same shape
            // line keys, 32100 and 32200, inside its own TableShapeLine, but anchors them to
            // grading points 2321 and 2322.
            if (!size.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 52))
            {
                ISingleShapeData BASE1 = shapeData.CreateNewSingleShape(size);
                BASE1.CreateBaseShapeElement();
                BASE1.SetDimension(150, 187);
                BASE1.ShapeInputType = ShapeInputType.Grading;

                BASE1.FabricPieceKey = Key16.Parse("52");
                BASE1.BaseShapeElement.GeometryMirrorType = MirrorKind.None;
                BASE1.BaseShapeElement.AddShapeLineKey(new Key16(32100));
                BASE1.BaseShapeElement.AddShapeLineKey(new Key16(32200));

                ITableRefShapeLine shl = BASE1.TableShapeLine;

                t1 = shl.CreateItem();
                t1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                t1.LineSteppingXInStitches = 0;
                t1.LineSteppingYInStitches = 102;
                t1.LineSizeXInStitches = 0;
                t1.LineSizeYInStitches = 102;
                t1.LineSizeXInCm = 0;
                t1.LineSizeYInCm = 34;
                t1.SteppingFactorHandKnitting = 0;
                t1.IsDynamicLineFunction = true;
                // Here the grading points are 2321 and 2322 instead of 1321 and 1322; this is the
                // only difference from piece 51's new-shape lines.
                t1.GradingPointKey = Key16.Parse("2321");
                t1.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                t1.Key = Key16.Parse("32100");
                t1.ItemColor = new DataColor("#ff4040e0");
                shl.AddOrSet(t1);

                t2 = shl.CreateItem();
                t2.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                t2.LineLocationForMainLine = LineLocation.RightHalf;
                t2.LineSteppingXInStitches = 0;
                t2.LineSteppingYInStitches = 102;
                t2.LineSizeXInStitches = 0;
                t2.LineSizeYInStitches = 102;
                t2.LineSizeXInCm = 0;
                t2.LineSizeYInCm = 34;
                t2.SteppingFactorHandKnitting = 0;
                t2.IsDynamicLineFunction = true;
                t2.GradingPointKey = Key16.Parse("2322");
                t2.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                t2.Key = Key16.Parse("32200");
                t2.ItemColor = new DataColor("#ff408080");
                shl.AddOrSet(t2);
            }
            else
            {
                // The Any test above has just found a shape with fabric piece key 52, so this
                // lookup returns that shape.
                ISingleShapeData BASE1 = size.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 52);
                IShapeElementData se1 = BASE1.BaseShapeElement;

                // The same divisible-by-200 search as for piece 51 picks the key that 32100 is
                // inserted relative to in this piece's base element.
                var ky1 = se1.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
                se1.InsertShapeLineKey(new Key16(32100), ky1, false);
                se1.AddShapeLineKey(new Key16(32200));

                ITableRefShapeLine shl = BASE1.TableShapeLine;

                t1 = shl.CreateItem();
                t1.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                t1.LineSteppingXInStitches = 0;
                t1.LineSteppingYInStitches = 102;
                t1.LineSizeXInStitches = 0;
                t1.LineSizeYInStitches = 102;
                t1.LineSizeXInCm = 0;
                t1.LineSizeYInCm = 34;
                t1.SteppingFactorHandKnitting = 0;
                t1.IsDynamicLineFunction = true;
                t1.GradingPointKey = Key16.Parse("2321");
                t1.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                t1.Key = Key16.Parse("32100");
                t1.ItemColor = new DataColor("#ff4040e0");
                shl.AddOrSet(t1);

                t2 = shl.CreateItem();
                t2.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                t2.LineLocationForMainLine = LineLocation.RightHalf;
                t2.LineSteppingXInStitches = 0;
                t2.LineSteppingYInStitches = 102;
                t2.LineSizeXInStitches = 0;
                t2.LineSizeYInStitches = 102;
                t2.LineSizeXInCm = 0;
                t2.LineSizeYInCm = 34;
                t2.SteppingFactorHandKnitting = 0;
                t2.IsDynamicLineFunction = true;
                t2.GradingPointKey = Key16.Parse("2322");
                t2.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                t2.Key = Key16.Parse("32200");
                t2.ItemColor = new DataColor("#ff408080");
                shl.AddOrSet(t2);
            }
        }
    }
}
