/*
 * Fills a shape collection with a fixed set of pattern data for two fabric pieces, keys 51 and 52.
 * It marks one shape size as selected, writes six rows into the grading dimensioning table and
 * eight into the grading point table, and makes sure a shape size with that id exists, creating it
 * as base size if missing. For each piece it either builds a new single shape with four shape
 * lines or splices the same four line keys into the existing shape. Tables are tied only by keys,
 * so a changed key must change everywhere it appears.
 */
using System;
using System.Linq;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.Templates
{
    #region GksTemplateSetter115
    
    /// <summary>
    /// Implementation of the new project template.
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("0bfae4e1-15ac-4574-a7fb-30f75dd68576")]
    public sealed class GksTemplateSetter115 : IGksTemplateSetter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GksTemplateSetter115"/> class.
        /// </summary>
        public GksTemplateSetter115() { }
        
        /// <summary>
        /// Sets the template data.
        /// </summary>
        /// <param name="shapeData">The shape data.</param>
        public void SetTemplateData(Phx.Components.Data.PatternData.Shape.IShapeCollection shapeData) {
                    // The same size id is parsed again for every size-specific dimensioning entry
                    // and for the shape size lookup further down; if one copy is changed alone,
                    // the selection, the corrections and the created size no longer refer to the
                    // same size.
                    shapeData.Grading.SelectedShapeSizeId = System.Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
        // All six dimensioning blocks below create their rows from this one table and hand them
        // back to it through TableExtensionsForTemplates.AddOrSet. Each block has its own braces,
        // so the local names item_0, specData_0 and concData_0/1 can repeat.
        ITableRefDimensioning originalModelItem_0 = shapeData.Grading.TableDimensioning;
        {
            // Row key 5051 is MeasurementKey 5000 plus FabricPieceKey 51. The same sum holds for
            // every dimensioning row in this method: 5052, 6151, 6152, 8951 and 8952.
            ITableItemRefDimensioning item_0 = originalModelItem_0.CreateItem();
            // Only the four rows under measurements 5000 and 6100 set IsHorizontal. The two 8900
            // rows leave it at whatever CreateItem gives them.
            item_0.IsHorizontal = true;
            item_0.FabricPieceKey = Key16.Parse("51");
            item_0.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            item_0.Key = Key16.Parse("5051");
            item_0.MeasurementKey = Key16.Parse("5000");
            // Each row gets one size-specific entry bound to the selected size id. For piece 51
            // the entry carries no correction values, while the matching piece 52 row sets them.
            ISizeSpecificDimensioningData specData_0 = item_0.CreateSizeSpecificDimensioningData();
            specData_0.ShapeSizeId = System.Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            item_0.AddSizeSpecificDimensioningData(specData_0);
            // The two concrete entries span grading points 1321 to 1322 and 1323 to 1324. The
            // grading point table below declares each of these pairs as mirror partners.
            IConcreteDimensioningData concData_0 = item_0.CreateConcreteDimensioningData();
            concData_0.StartGradingPointKey = Key16.Parse("1321");
            concData_0.EndGradingPointKey = Key16.Parse("1322");
            // Factor 1 with Offset 0 is the setting for most concrete entries here. Only the first
            // entry of the 6100 rows (Offset -4) and the single entry of the 8900 rows (Offset 4)
            // differ.
            concData_0.Factor = 1d;
            concData_0.Offset = 0d;
            item_0.AddConcreteDimensioningData(concData_0);
            // The second entry is created from the same item and added after the first, so each
            // row holds its two spans in this order.
            IConcreteDimensioningData concData_1 = item_0.CreateConcreteDimensioningData();
            concData_1.StartGradingPointKey = Key16.Parse("1323");
            concData_1.EndGradingPointKey = Key16.Parse("1324");
            concData_1.Factor = 1d;
            concData_1.Offset = 0d;
            item_0.AddConcreteDimensioningData(concData_1);
            // AddOrSet is called only after every field and sub-entry of the row is filled, so the
            // row reaches the table complete.
            TableExtensionsForTemplates.AddOrSet(originalModelItem_0, item_0);
        }
        {
            // This piece 52 row matches the 5051 row above, except that its grading point keys
            // move from the 13xx to the 23xx range and it carries a size-specific correction.
            ITableItemRefDimensioning item_0 = originalModelItem_0.CreateItem();
            item_0.IsHorizontal = true;
            item_0.FabricPieceKey = Key16.Parse("52");
            item_0.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            item_0.Key = Key16.Parse("5052");
            item_0.MeasurementKey = Key16.Parse("5000");
            ISizeSpecificDimensioningData specData_0 = item_0.CreateSizeSpecificDimensioningData();
            specData_0.ShapeSizeId = System.Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // A correction of 1.5 cm and 9 stitches is set only on the 5052 and 6152 rows. Both
            // values are written explicitly, so this code does not derive one from the other when
            // one is changed.
            specData_0.CorrectionInCm = 1.5d;
            specData_0.CorrectionInStitches = 9;
            item_0.AddSizeSpecificDimensioningData(specData_0);
            IConcreteDimensioningData concData_0 = item_0.CreateConcreteDimensioningData();
            concData_0.StartGradingPointKey = Key16.Parse("2321");
            concData_0.EndGradingPointKey = Key16.Parse("2322");
            concData_0.Factor = 1d;
            concData_0.Offset = 0d;
            item_0.AddConcreteDimensioningData(concData_0);
            IConcreteDimensioningData concData_1 = item_0.CreateConcreteDimensioningData();
            concData_1.StartGradingPointKey = Key16.Parse("2323");
            concData_1.EndGradingPointKey = Key16.Parse("2324");
            concData_1.Factor = 1d;
            concData_1.Offset = 0d;
            item_0.AddConcreteDimensioningData(concData_1);
            TableExtensionsForTemplates.AddOrSet(originalModelItem_0, item_0);
        }
        {
            // Measurement 6100 for piece 51 spans grading points 1301 to 1302 and 1303 to 1304, a
            // different set of points from the 5000 row.
            ITableItemRefDimensioning item_0 = originalModelItem_0.CreateItem();
            item_0.IsHorizontal = true;
            item_0.FabricPieceKey = Key16.Parse("51");
            item_0.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            item_0.Key = Key16.Parse("6151");
            item_0.MeasurementKey = Key16.Parse("6100");
            ISizeSpecificDimensioningData specData_0 = item_0.CreateSizeSpecificDimensioningData();
            specData_0.ShapeSizeId = System.Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            item_0.AddSizeSpecificDimensioningData(specData_0);
            IConcreteDimensioningData concData_0 = item_0.CreateConcreteDimensioningData();
            concData_0.StartGradingPointKey = Key16.Parse("1301");
            concData_0.EndGradingPointKey = Key16.Parse("1302");
            concData_0.Factor = 1d;
            // Offset -4 applies only to the 1301 to 1302 span. The second span of this row keeps
            // Offset 0.
            concData_0.Offset = -4d;
            item_0.AddConcreteDimensioningData(concData_0);
            IConcreteDimensioningData concData_1 = item_0.CreateConcreteDimensioningData();
            concData_1.StartGradingPointKey = Key16.Parse("1303");
            concData_1.EndGradingPointKey = Key16.Parse("1304");
            concData_1.Factor = 1d;
            concData_1.Offset = 0d;
            item_0.AddConcreteDimensioningData(concData_1);
            TableExtensionsForTemplates.AddOrSet(originalModelItem_0, item_0);
        }
        {
            // This is the piece 52 counterpart of row 6151, using points 2301 to 2304 with the
            // same -4 offset on the first span and the same correction as row 5052.
            ITableItemRefDimensioning item_0 = originalModelItem_0.CreateItem();
            item_0.IsHorizontal = true;
            item_0.FabricPieceKey = Key16.Parse("52");
            item_0.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            item_0.Key = Key16.Parse("6152");
            item_0.MeasurementKey = Key16.Parse("6100");
            ISizeSpecificDimensioningData specData_0 = item_0.CreateSizeSpecificDimensioningData();
            specData_0.ShapeSizeId = System.Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            specData_0.CorrectionInCm = 1.5d;
            specData_0.CorrectionInStitches = 9;
            item_0.AddSizeSpecificDimensioningData(specData_0);
            IConcreteDimensioningData concData_0 = item_0.CreateConcreteDimensioningData();
            concData_0.StartGradingPointKey = Key16.Parse("2301");
            concData_0.EndGradingPointKey = Key16.Parse("2302");
            concData_0.Factor = 1d;
            concData_0.Offset = -4d;
            item_0.AddConcreteDimensioningData(concData_0);
            IConcreteDimensioningData concData_1 = item_0.CreateConcreteDimensioningData();
            concData_1.StartGradingPointKey = Key16.Parse("2303");
            concData_1.EndGradingPointKey = Key16.Parse("2304");
            concData_1.Factor = 1d;
            concData_1.Offset = 0d;
            item_0.AddConcreteDimensioningData(concData_1);
            TableExtensionsForTemplates.AddOrSet(originalModelItem_0, item_0);
        }
        {
            // IsHorizontal is not set here, and this row carries a single concrete entry instead
            // of two.
            ITableItemRefDimensioning item_0 = originalModelItem_0.CreateItem();
            item_0.FabricPieceKey = Key16.Parse("51");
            item_0.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            item_0.Key = Key16.Parse("8951");
            item_0.MeasurementKey = Key16.Parse("8900");
            ISizeSpecificDimensioningData specData_0 = item_0.CreateSizeSpecificDimensioningData();
            specData_0.ShapeSizeId = System.Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            item_0.AddSizeSpecificDimensioningData(specData_0);
            IConcreteDimensioningData concData_0 = item_0.CreateConcreteDimensioningData();
            // The span runs from 1324 back to 1322, so it joins one point from each of the two
            // mirror pairs rather than both points of one pair.
            concData_0.StartGradingPointKey = Key16.Parse("1324");
            concData_0.EndGradingPointKey = Key16.Parse("1322");
            concData_0.Factor = 1d;
            // Offset 4 here is the positive counterpart of the -4 used on the 6100 rows. The sign
            // is kept exactly as given.
            concData_0.Offset = 4d;
            item_0.AddConcreteDimensioningData(concData_0);
            TableExtensionsForTemplates.AddOrSet(originalModelItem_0, item_0);
        }
        {
            // This is the piece 52 counterpart of row 8951, spanning 2324 to 2322 with Offset 4
            // and, likewise, no size-specific correction.
            ITableItemRefDimensioning item_0 = originalModelItem_0.CreateItem();
            item_0.FabricPieceKey = Key16.Parse("52");
            item_0.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
            item_0.Key = Key16.Parse("8952");
            item_0.MeasurementKey = Key16.Parse("8900");
            ISizeSpecificDimensioningData specData_0 = item_0.CreateSizeSpecificDimensioningData();
            specData_0.ShapeSizeId = System.Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            item_0.AddSizeSpecificDimensioningData(specData_0);
            IConcreteDimensioningData concData_0 = item_0.CreateConcreteDimensioningData();
            concData_0.StartGradingPointKey = Key16.Parse("2324");
            concData_0.EndGradingPointKey = Key16.Parse("2322");
            concData_0.Factor = 1d;
            concData_0.Offset = 4d;
            item_0.AddConcreteDimensioningData(concData_0);
            TableExtensionsForTemplates.AddOrSet(originalModelItem_0, item_0);
        }
                    // The grading point table gets four rows per fabric piece: 1321 to 1324 for
                    // piece 51 and 2321 to 2324 for piece 52. Each row points at its mirror
                    // partner on the vertical axis.
                    ITableRefGradingPoint originalModelItem_1 = shapeData.Grading.TableGradingPoint;
            {
                // Point 1321 names 1322 as its mirror, and the next block names 1321 back from
                // 1322, so both halves of a pair refer to each other. Removing one block leaves
                // the other pointing at a key this method no longer writes.
                ITableItemRefGradingPoint item_1 = originalModelItem_1.CreateItem();
                item_1.FabricPieceKey = Key16.Parse("51");
                // The dependency is created from the item with its kind fixed at creation.
                // Orientation and the mirrored key are set before AddDependency attaches it.
                IGradingPointDependencyRef dependencyRef_2 = item_1.CreateDependency(GradingPointDependendyKind.Mirror);
                dependencyRef_2.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependencyRef_2.KindMirrorGradingPointMirrored = Key16.Parse("1322");
                item_1.AddDependency(dependencyRef_2);
                item_1.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
                // The row's own Key is set after the dependency is attached. Dimensioning rows and
                // shape lines use this value to find the point.
                item_1.Key = Key16.Parse("1321");
                TableExtensionsForTemplates.AddOrSet(originalModelItem_1, item_1);
            }
            {
                // Point 1322 closes the first pair for piece 51 by naming 1321 as its mirror.
                ITableItemRefGradingPoint item_2 = originalModelItem_1.CreateItem();
                item_2.FabricPieceKey = Key16.Parse("51");
                IGradingPointDependencyRef dependencyRef_4 = item_2.CreateDependency(GradingPointDependendyKind.Mirror);
                dependencyRef_4.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependencyRef_4.KindMirrorGradingPointMirrored = Key16.Parse("1321");
                item_2.AddDependency(dependencyRef_4);
                item_2.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
                item_2.Key = Key16.Parse("1322");
                TableExtensionsForTemplates.AddOrSet(originalModelItem_1, item_2);
            }
            {
                ITableItemRefGradingPoint item_3 = originalModelItem_1.CreateItem();
                item_3.FabricPieceKey = Key16.Parse("51");
                IGradingPointDependencyRef dependencyRef_6 = item_3.CreateDependency(GradingPointDependendyKind.Mirror);
                dependencyRef_6.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependencyRef_6.KindMirrorGradingPointMirrored = Key16.Parse("1324");
                item_3.AddDependency(dependencyRef_6);
                item_3.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
                item_3.Key = Key16.Parse("1323");
                TableExtensionsForTemplates.AddOrSet(originalModelItem_1, item_3);
            }
            {
                // Point 1324 names 1323 back, completing the pair that the 8951 row spans across
                // together with 1322.
                ITableItemRefGradingPoint item_4 = originalModelItem_1.CreateItem();
                item_4.FabricPieceKey = Key16.Parse("51");
                IGradingPointDependencyRef dependencyRef_8 = item_4.CreateDependency(GradingPointDependendyKind.Mirror);
                dependencyRef_8.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependencyRef_8.KindMirrorGradingPointMirrored = Key16.Parse("1323");
                item_4.AddDependency(dependencyRef_8);
                item_4.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
                item_4.Key = Key16.Parse("1324");
                TableExtensionsForTemplates.AddOrSet(originalModelItem_1, item_4);
            }
            {
                // Piece 52 repeats the same pairing in the 23xx range: 2321 with 2322, and 2323
                // with 2324.
                ITableItemRefGradingPoint item_5 = originalModelItem_1.CreateItem();
                item_5.FabricPieceKey = Key16.Parse("52");
                IGradingPointDependencyRef dependencyRef_10 = item_5.CreateDependency(GradingPointDependendyKind.Mirror);
                dependencyRef_10.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependencyRef_10.KindMirrorGradingPointMirrored = Key16.Parse("2322");
                item_5.AddDependency(dependencyRef_10);
                item_5.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
                item_5.Key = Key16.Parse("2321");
                TableExtensionsForTemplates.AddOrSet(originalModelItem_1, item_5);
            }
            {
                ITableItemRefGradingPoint item_6 = originalModelItem_1.CreateItem();
                item_6.FabricPieceKey = Key16.Parse("52");
                IGradingPointDependencyRef dependencyRef_12 = item_6.CreateDependency(GradingPointDependendyKind.Mirror);
                dependencyRef_12.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependencyRef_12.KindMirrorGradingPointMirrored = Key16.Parse("2321");
                item_6.AddDependency(dependencyRef_12);
                item_6.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
                item_6.Key = Key16.Parse("2322");
                TableExtensionsForTemplates.AddOrSet(originalModelItem_1, item_6);
            }
            {
                ITableItemRefGradingPoint item_7 = originalModelItem_1.CreateItem();
                item_7.FabricPieceKey = Key16.Parse("52");
                IGradingPointDependencyRef dependencyRef_14 = item_7.CreateDependency(GradingPointDependendyKind.Mirror);
                dependencyRef_14.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependencyRef_14.KindMirrorGradingPointMirrored = Key16.Parse("2324");
                item_7.AddDependency(dependencyRef_14);
                item_7.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
                item_7.Key = Key16.Parse("2323");
                TableExtensionsForTemplates.AddOrSet(originalModelItem_1, item_7);
            }
            {
                // Point 2324 is the last grading row. The shape size handling below does not
                // depend on these tables being filled first, but shape lines reference these keys.
                ITableItemRefGradingPoint item_8 = originalModelItem_1.CreateItem();
                item_8.FabricPieceKey = Key16.Parse("52");
                IGradingPointDependencyRef dependencyRef_16 = item_8.CreateDependency(GradingPointDependendyKind.Mirror);
                dependencyRef_16.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                dependencyRef_16.KindMirrorGradingPointMirrored = Key16.Parse("2323");
                item_8.AddDependency(dependencyRef_16);
                item_8.ShapeTypeControlId = System.Guid.Parse("0e56a142-affb-47d9-a11e-4ef98d9c9af7");
                item_8.Key = Key16.Parse("2324");
                TableExtensionsForTemplates.AddOrSet(originalModelItem_1, item_8);
            }
            #region Create all shape sizes, if they don't exist.

            // Looks up the shape size by the same id that was selected at the start. A collection
            // without it falls through to the creation below.
            IShapeSizeData shapeSize = shapeData.ShapeSizes.FirstOrDefault(size => size.Id == System.Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));
            if (shapeSize == null)
            {
                // A missing size is created with the name "M", marked as the base size and given
                // the selected id, so a later call finds it by id. An existing size keeps its
                // current name and IsBase flag.
                shapeSize = shapeData.CreateShapeSize("M");
                shapeSize.IsBase = true;
                shapeSize.Id = System.Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            }
            #endregion

                // Single shapes are found per fabric piece by the numeric Key of FabricPieceKey,
                // 51 here. A missing piece gets a whole new shape, while an existing one only gets
                // the four lines added.
                if(!shapeSize.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 51))
                {
                    #region Create all single shapes, if they don't exist.
                    
                    // The new single shape is created against the size that was found or made
                    // above.
                    ISingleShapeData singleShape = shapeData.CreateNewSingleShape(shapeSize);
                    // CreateBaseShapeElement runs before BaseShapeElement is read a few lines
                    // below, so the element exists when line keys are added to it.
                    singleShape.CreateBaseShapeElement();
                    // A dimension of 150 by 187 is applied only to newly created shapes. The
                    // adjust branch leaves an existing shape's dimension as it is.
                    singleShape.SetDimension(150, 187);
                    // Input type Grading and FabricPieceKey 51 are likewise set only on creation.
                    // The FabricPieceKey set here is what the Any check above matches on a later
                    // call.
                    singleShape.ShapeInputType = ShapeInputType.Grading;
                    singleShape.FabricPieceKey = Key16.Parse("51");
                    IShapeElementData baseElement = singleShape.BaseShapeElement;
                    baseElement.GeometryMirrorType = MirrorKind.None;
                    // Keys are appended in the order 32300, 32100, 32400, 32200. Each key needs a
                    // row with the same Key in TableShapeLine, and the four blocks below supply
                    // those rows.
                    baseElement.AddShapeLineKey(new Key16(32300));
                    baseElement.AddShapeLineKey(new Key16(32100));
                    baseElement.AddShapeLineKey(new Key16(32400));
                    baseElement.AddShapeLineKey(new Key16(32200));
                    // These shape line rows go into this single shape's own table, not into the
                    // collection-wide grading tables.
                    ITableRefShapeLine singleShapeItem_3 = singleShape.TableShapeLine;
                    {
                        // Row 32300 is a widening line attached to grading point 1323. It steps 1
                        // stitch across and 30 up, with an overall size of 3 by 92 stitches, also
                        // given as 1 by 30.5 cm.
                        ITableItemRefShapeLine item_9 = singleShapeItem_3.CreateItem();
                        item_9.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                        item_9.LineSteppingXInStitches = 1;
                        item_9.LineSteppingYInStitches = 30;
                        // SteppingFactor 3 is set only on the two widening lines; the two short
                        // lines leave it unset.
                        item_9.SteppingFactor = 3;
                        item_9.LineSizeXInStitches = 3;
                        item_9.LineSizeYInStitches = 92;
                        item_9.LineSizeXInCm = 1d;
                        item_9.LineSizeYInCm = 30.5d;
                        item_9.SteppingFactorHandKnitting = 0;
                        item_9.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
                        item_9.IsDynamicLineFunction = true;
                        item_9.GradingPointKey = Key16.Parse("1323");
                        // MinStepHeightAtEnd is written through CurveParameterForMainLine, so that
                        // property must already return an object on a freshly created item.
                        item_9.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                        // Key 32300 matches the first key added to the base element above.
                        item_9.Key = Key16.Parse("32300");
                        // Each line key carries the same color for both fabric pieces and in both
                        // branches.
                        item_9.ItemColor = new DataColor("#ff4040e0");
                        TableExtensionsForTemplates.AddOrSet(singleShapeItem_3, item_9);
                    }
                    {
                        // Row 32100 is a short line on grading point 1321: 0 stitches across and
                        // 11 up, also 0 by 3.5 cm. It has no function type or stepping factor set.
                        ITableItemRefShapeLine item_10 = singleShapeItem_3.CreateItem();
                        item_10.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                        item_10.LineSteppingXInStitches = 0;
                        item_10.LineSteppingYInStitches = 11;
                        item_10.LineSizeXInStitches = 0;
                        item_10.LineSizeYInStitches = 11;
                        item_10.LineSizeXInCm = 0d;
                        item_10.LineSizeYInCm = 3.5d;
                        item_10.SteppingFactorHandKnitting = 0;
                        item_10.IsDynamicLineFunction = true;
                        item_10.GradingPointKey = Key16.Parse("1321");
                        item_10.Key = Key16.Parse("32100");
                        item_10.ItemColor = new DataColor("#ff40a080");
                        TableExtensionsForTemplates.AddOrSet(singleShapeItem_3, item_10);
                    }
                    {
                        // Row 32400 copies the widening values of 32300 but sits on point 1324,
                        // the mirror of 1323, and is placed in the right half.
                        ITableItemRefShapeLine item_11 = singleShapeItem_3.CreateItem();
                        item_11.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                        item_11.LineLocationForMainLine = LineLocation.RightHalf;
                        item_11.LineSteppingXInStitches = 1;
                        item_11.LineSteppingYInStitches = 30;
                        item_11.SteppingFactor = 3;
                        item_11.LineSizeXInStitches = 3;
                        item_11.LineSizeYInStitches = 92;
                        item_11.LineSizeXInCm = 1d;
                        item_11.LineSizeYInCm = 30.5d;
                        item_11.SteppingFactorHandKnitting = 0;
                        item_11.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
                        item_11.IsDynamicLineFunction = true;
                        item_11.GradingPointKey = Key16.Parse("1324");
                        item_11.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                        item_11.Key = Key16.Parse("32400");
                        item_11.ItemColor = new DataColor("#ff408080");
                        TableExtensionsForTemplates.AddOrSet(singleShapeItem_3, item_11);
                    }
                    {
                        // Row 32200 copies 32100 but sits on point 1322, the mirror of 1321, and
                        // is placed in the right half.
                        ITableItemRefShapeLine item_12 = singleShapeItem_3.CreateItem();
                        item_12.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                        item_12.LineLocationForMainLine = LineLocation.RightHalf;
                        item_12.LineSteppingXInStitches = 0;
                        item_12.LineSteppingYInStitches = 11;
                        item_12.LineSizeXInStitches = 0;
                        item_12.LineSizeYInStitches = 11;
                        item_12.LineSizeXInCm = 0d;
                        item_12.LineSizeYInCm = 3.5d;
                        item_12.SteppingFactorHandKnitting = 0;
                        item_12.IsDynamicLineFunction = true;
                        item_12.GradingPointKey = Key16.Parse("1322");
                        item_12.Key = Key16.Parse("32200");
                        item_12.ItemColor = new DataColor("#ffd09800");
                        TableExtensionsForTemplates.AddOrSet(singleShapeItem_3, item_12);
                    }
                    
                    #endregion
                }
                else
                {
                    #region Adjust single shape(s).
                    
                    // Any above has just found a shape with key 51, so FirstOrDefault returns that
                    // shape here as long as the collection did not change in between.
                    ISingleShapeData singleShape = shapeSize.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 51);
                    // Only the base element's line list is changed in this branch. The shape's
                    // dimension, input type and mirror setting stay as they were.
                    IShapeElementData baseElement = singleShape.BaseShapeElement;
                    // The reference key is the first existing line key that is a multiple of 200,
                    // taken before any insertion. Of the keys added here, 32400 and 32200 qualify
                    // (32400 = 162 × 200), while 32300 and 32100 leave remainder 100. With no
                    // matching key, FirstOrDefault yields the default Key16 value, and
                    // InsertShapeLineKey decides what happens then.
                    Key16 refShapeLineKey = baseElement.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
                    // Both left-hand keys are inserted relative to the same reference key, while
                    // the two right-hand keys are appended at the end. The final order therefore
                    // depends on the keys already present, unlike the fixed order of the creation
                    // branch.
                    baseElement.InsertShapeLineKey(new Key16(32300), refShapeLineKey);
                    baseElement.InsertShapeLineKey(new Key16(32100), refShapeLineKey);
                    baseElement.AddShapeLineKey(new Key16(32400));
                    baseElement.AddShapeLineKey(new Key16(32200));
                    // The four rows written below use the same values as in the creation branch,
                    // keyed 32300, 32100, 32400 and 32200, and are passed to AddOrSet on the
                    // existing shape's table.
                    ITableRefShapeLine singleShapeItem_2 = singleShape.TableShapeLine;
                    {
                        // Row 32300 again attaches to point 1323 with the widening settings.
                        ITableItemRefShapeLine item_9 = singleShapeItem_2.CreateItem();
                        item_9.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                        item_9.LineSteppingXInStitches = 1;
                        item_9.LineSteppingYInStitches = 30;
                        item_9.SteppingFactor = 3;
                        item_9.LineSizeXInStitches = 3;
                        item_9.LineSizeYInStitches = 92;
                        item_9.LineSizeXInCm = 1d;
                        item_9.LineSizeYInCm = 30.5d;
                        item_9.SteppingFactorHandKnitting = 0;
                        item_9.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
                        item_9.IsDynamicLineFunction = true;
                        item_9.GradingPointKey = Key16.Parse("1323");
                        item_9.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                        item_9.Key = Key16.Parse("32300");
                        item_9.ItemColor = new DataColor("#ff4040e0");
                        TableExtensionsForTemplates.AddOrSet(singleShapeItem_2, item_9);
                    }
                    {
                        // Row 32100 again attaches to point 1321.
                        ITableItemRefShapeLine item_10 = singleShapeItem_2.CreateItem();
                        item_10.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                        item_10.LineSteppingXInStitches = 0;
                        item_10.LineSteppingYInStitches = 11;
                        item_10.LineSizeXInStitches = 0;
                        item_10.LineSizeYInStitches = 11;
                        item_10.LineSizeXInCm = 0d;
                        item_10.LineSizeYInCm = 3.5d;
                        item_10.SteppingFactorHandKnitting = 0;
                        item_10.IsDynamicLineFunction = true;
                        item_10.GradingPointKey = Key16.Parse("1321");
                        item_10.Key = Key16.Parse("32100");
                        item_10.ItemColor = new DataColor("#ff40a080");
                        TableExtensionsForTemplates.AddOrSet(singleShapeItem_2, item_10);
                    }
                    {
                        // Row 32400 again attaches to point 1324 in the right half.
                        ITableItemRefShapeLine item_11 = singleShapeItem_2.CreateItem();
                        item_11.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                        item_11.LineLocationForMainLine = LineLocation.RightHalf;
                        item_11.LineSteppingXInStitches = 1;
                        item_11.LineSteppingYInStitches = 30;
                        item_11.SteppingFactor = 3;
                        item_11.LineSizeXInStitches = 3;
                        item_11.LineSizeYInStitches = 92;
                        item_11.LineSizeXInCm = 1d;
                        item_11.LineSizeYInCm = 30.5d;
                        item_11.SteppingFactorHandKnitting = 0;
                        item_11.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
                        item_11.IsDynamicLineFunction = true;
                        item_11.GradingPointKey = Key16.Parse("1324");
                        item_11.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                        item_11.Key = Key16.Parse("32400");
                        item_11.ItemColor = new DataColor("#ff408080");
                        TableExtensionsForTemplates.AddOrSet(singleShapeItem_2, item_11);
                    }
                    {
                        // Row 32200 again attaches to point 1322 in the right half.
                        ITableItemRefShapeLine item_12 = singleShapeItem_2.CreateItem();
                        item_12.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                        item_12.LineLocationForMainLine = LineLocation.RightHalf;
                        item_12.LineSteppingXInStitches = 0;
                        item_12.LineSteppingYInStitches = 11;
                        item_12.LineSizeXInStitches = 0;
                        item_12.LineSizeYInStitches = 11;
                        item_12.LineSizeXInCm = 0d;
                        item_12.LineSizeYInCm = 3.5d;
                        item_12.SteppingFactorHandKnitting = 0;
                        item_12.IsDynamicLineFunction = true;
                        item_12.GradingPointKey = Key16.Parse("1322");
                        item_12.Key = Key16.Parse("32200");
                        item_12.ItemColor = new DataColor("#ffd09800");
                        TableExtensionsForTemplates.AddOrSet(singleShapeItem_2, item_12);
                    }
                    
                    #endregion
                }

                // The same create-or-adjust choice is made for fabric piece 52. Its shape lines
                // reuse the 32xxx keys of piece 51, because each single shape has its own line
                // table.
                if(!shapeSize.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 52))
                {
                    #region Create all single shapes, if they don't exist.
                    
                    // This new shape is created against the same size as piece 51, after the piece
                    // 51 shape may already have been added to it.
                    ISingleShapeData singleShape = shapeData.CreateNewSingleShape(shapeSize);
                    singleShape.CreateBaseShapeElement();
                    singleShape.SetDimension(150, 187);
                    singleShape.ShapeInputType = ShapeInputType.Grading;
                    // Piece 52 is stamped here. Its lines below attach to grading points 2321 to
                    // 2324 instead of 1321 to 1324.
                    singleShape.FabricPieceKey = Key16.Parse("52");
                    IShapeElementData baseElement = singleShape.BaseShapeElement;
                    baseElement.GeometryMirrorType = MirrorKind.None;
                    // The key order matches piece 51: 32300, 32100, 32400, 32200.
                    baseElement.AddShapeLineKey(new Key16(32300));
                    baseElement.AddShapeLineKey(new Key16(32100));
                    baseElement.AddShapeLineKey(new Key16(32400));
                    baseElement.AddShapeLineKey(new Key16(32200));
                    // This table belongs to the new piece 52 shape, separate from the piece 51
                    // table filled above.
                    ITableRefShapeLine singleShapeItem_1 = singleShape.TableShapeLine;
                    {
                        ITableItemRefShapeLine item_9 = singleShapeItem_1.CreateItem();
                        item_9.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                        item_9.LineSteppingXInStitches = 1;
                        item_9.LineSteppingYInStitches = 30;
                        item_9.SteppingFactor = 3;
                        item_9.LineSizeXInStitches = 3;
                        item_9.LineSizeYInStitches = 92;
                        item_9.LineSizeXInCm = 1d;
                        item_9.LineSizeYInCm = 30.5d;
                        item_9.SteppingFactorHandKnitting = 0;
                        item_9.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
                        item_9.IsDynamicLineFunction = true;
                        // Only GradingPointKey changes from the piece 51 version of this row: 2323
                        // instead of 1323.
                        item_9.GradingPointKey = Key16.Parse("2323");
                        item_9.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                        item_9.Key = Key16.Parse("32300");
                        item_9.ItemColor = new DataColor("#ff4040e0");
                        TableExtensionsForTemplates.AddOrSet(singleShapeItem_1, item_9);
                    }
                    {
                        // Row 32100 for piece 52 attaches to point 2321.
                        ITableItemRefShapeLine item_10 = singleShapeItem_1.CreateItem();
                        item_10.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                        item_10.LineSteppingXInStitches = 0;
                        item_10.LineSteppingYInStitches = 11;
                        item_10.LineSizeXInStitches = 0;
                        item_10.LineSizeYInStitches = 11;
                        item_10.LineSizeXInCm = 0d;
                        item_10.LineSizeYInCm = 3.5d;
                        item_10.SteppingFactorHandKnitting = 0;
                        item_10.IsDynamicLineFunction = true;
                        item_10.GradingPointKey = Key16.Parse("2321");
                        item_10.Key = Key16.Parse("32100");
                        item_10.ItemColor = new DataColor("#ff40a080");
                        TableExtensionsForTemplates.AddOrSet(singleShapeItem_1, item_10);
                    }
                    {
                        // Row 32400 for piece 52 uses point 2324, the mirror of 2323 in the
                        // grading point table.
                        ITableItemRefShapeLine item_11 = singleShapeItem_1.CreateItem();
                        item_11.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                        item_11.LineLocationForMainLine = LineLocation.RightHalf;
                        item_11.LineSteppingXInStitches = 1;
                        item_11.LineSteppingYInStitches = 30;
                        item_11.SteppingFactor = 3;
                        item_11.LineSizeXInStitches = 3;
                        item_11.LineSizeYInStitches = 92;
                        item_11.LineSizeXInCm = 1d;
                        item_11.LineSizeYInCm = 30.5d;
                        item_11.SteppingFactorHandKnitting = 0;
                        item_11.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
                        item_11.IsDynamicLineFunction = true;
                        item_11.GradingPointKey = Key16.Parse("2324");
                        item_11.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                        item_11.Key = Key16.Parse("32400");
                        item_11.ItemColor = new DataColor("#ff408080");
                        TableExtensionsForTemplates.AddOrSet(singleShapeItem_1, item_11);
                    }
                    {
                        // Row 32200 for piece 52 uses point 2322, the mirror of 2321.
                        ITableItemRefShapeLine item_12 = singleShapeItem_1.CreateItem();
                        item_12.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                        item_12.LineLocationForMainLine = LineLocation.RightHalf;
                        item_12.LineSteppingXInStitches = 0;
                        item_12.LineSteppingYInStitches = 11;
                        item_12.LineSizeXInStitches = 0;
                        item_12.LineSizeYInStitches = 11;
                        item_12.LineSizeXInCm = 0d;
                        item_12.LineSizeYInCm = 3.5d;
                        item_12.SteppingFactorHandKnitting = 0;
                        item_12.IsDynamicLineFunction = true;
                        item_12.GradingPointKey = Key16.Parse("2322");
                        item_12.Key = Key16.Parse("32200");
                        item_12.ItemColor = new DataColor("#ffd09800");
                        TableExtensionsForTemplates.AddOrSet(singleShapeItem_1, item_12);
                    }
                    
                    #endregion
                }
                else
                {
                    #region Adjust single shape(s).
                    
                    // The Any check just above guarantees a shape with key 52 here, unless the
                    // collection changed in between.
                    ISingleShapeData singleShape = shapeSize.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 52);
                    IShapeElementData baseElement = singleShape.BaseShapeElement;
                    // The reference key is chosen as for piece 51, by the first existing key
                    // divisible by 200, and is taken before the new keys go in.
                    Key16 refShapeLineKey = baseElement.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
                    // Keys 32300 and 32100 go in relative to the reference key, while 32400 and
                    // 32200 are appended at the end.
                    baseElement.InsertShapeLineKey(new Key16(32300), refShapeLineKey);
                    baseElement.InsertShapeLineKey(new Key16(32100), refShapeLineKey);
                    baseElement.AddShapeLineKey(new Key16(32400));
                    baseElement.AddShapeLineKey(new Key16(32200));
                    // The rows below are identical to the piece 52 creation branch and go to the
                    // existing shape's own line table.
                    ITableRefShapeLine singleShapeItem_0 = singleShape.TableShapeLine;
                    {
                        // Row 32300 attaches to point 2323 with the widening settings.
                        ITableItemRefShapeLine item_9 = singleShapeItem_0.CreateItem();
                        item_9.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                        item_9.LineSteppingXInStitches = 1;
                        item_9.LineSteppingYInStitches = 30;
                        item_9.SteppingFactor = 3;
                        item_9.LineSizeXInStitches = 3;
                        item_9.LineSizeYInStitches = 92;
                        item_9.LineSizeXInCm = 1d;
                        item_9.LineSizeYInCm = 30.5d;
                        item_9.SteppingFactorHandKnitting = 0;
                        item_9.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
                        item_9.IsDynamicLineFunction = true;
                        item_9.GradingPointKey = Key16.Parse("2323");
                        item_9.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                        item_9.Key = Key16.Parse("32300");
                        item_9.ItemColor = new DataColor("#ff4040e0");
                        TableExtensionsForTemplates.AddOrSet(singleShapeItem_0, item_9);
                    }
                    {
                        // Row 32100 attaches to point 2321.
                        ITableItemRefShapeLine item_10 = singleShapeItem_0.CreateItem();
                        item_10.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                        item_10.LineSteppingXInStitches = 0;
                        item_10.LineSteppingYInStitches = 11;
                        item_10.LineSizeXInStitches = 0;
                        item_10.LineSizeYInStitches = 11;
                        item_10.LineSizeXInCm = 0d;
                        item_10.LineSizeYInCm = 3.5d;
                        item_10.SteppingFactorHandKnitting = 0;
                        item_10.IsDynamicLineFunction = true;
                        item_10.GradingPointKey = Key16.Parse("2321");
                        item_10.Key = Key16.Parse("32100");
                        item_10.ItemColor = new DataColor("#ff40a080");
                        TableExtensionsForTemplates.AddOrSet(singleShapeItem_0, item_10);
                    }
                    {
                        // Row 32400 attaches to point 2324 in the right half.
                        ITableItemRefShapeLine item_11 = singleShapeItem_0.CreateItem();
                        item_11.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                        item_11.LineLocationForMainLine = LineLocation.RightHalf;
                        item_11.LineSteppingXInStitches = 1;
                        item_11.LineSteppingYInStitches = 30;
                        item_11.SteppingFactor = 3;
                        item_11.LineSizeXInStitches = 3;
                        item_11.LineSizeYInStitches = 92;
                        item_11.LineSizeXInCm = 1d;
                        item_11.LineSizeYInCm = 30.5d;
                        item_11.SteppingFactorHandKnitting = 0;
                        item_11.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
                        item_11.IsDynamicLineFunction = true;
                        item_11.GradingPointKey = Key16.Parse("2324");
                        item_11.CurveParameterForMainLine.MinStepHeightAtEnd = 6;
                        item_11.Key = Key16.Parse("32400");
                        item_11.ItemColor = new DataColor("#ff408080");
                        TableExtensionsForTemplates.AddOrSet(singleShapeItem_0, item_11);
                    }
                    {
                        // Row 32200 attaches to point 2322 in the right half. It is the last write
                        // of the method.
                        ITableItemRefShapeLine item_12 = singleShapeItem_0.CreateItem();
                        item_12.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                        item_12.LineLocationForMainLine = LineLocation.RightHalf;
                        item_12.LineSteppingXInStitches = 0;
                        item_12.LineSteppingYInStitches = 11;
                        item_12.LineSizeXInStitches = 0;
                        item_12.LineSizeYInStitches = 11;
                        item_12.LineSizeXInCm = 0d;
                        item_12.LineSizeYInCm = 3.5d;
                        item_12.SteppingFactorHandKnitting = 0;
                        item_12.IsDynamicLineFunction = true;
                        item_12.GradingPointKey = Key16.Parse("2322");
                        item_12.Key = Key16.Parse("32200");
                        item_12.ItemColor = new DataColor("#ffd09800");
                        TableExtensionsForTemplates.AddOrSet(singleShapeItem_0, item_12);
                    }
                    #endregion

                }
        }
    }
    
    #endregion
}
