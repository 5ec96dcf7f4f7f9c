/*
 * Fills an IShapeCollection with one fixed set of pattern data for two fabric pieces, keyed 51 and
 * 52. It first selects a size GUID. It then adds dimensioning rows and grading points, which come
 * in pairs mirrored on the vertical axis. Next it finds or creates size "M" and, for each piece,
 * either builds a new single shape with its shape lines or adds the same shape lines to the shape
 * that already exists. One size GUID is used for the selection, for every size-specific
 * dimensioning entry and for the size lookup. Every table row carries the GUID from the class's
 * Guid attribute as ShapeTypeControlId. The tables are filled before the sizes, and each piece's
 * shape line keys are registered before the rows with those keys are added.
 */
using System;
using System.Linq;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.Templates
{
    /// <summary>
    /// Typed setter for template "79"
    /// </summary>
    [System.Runtime.InteropServices.Guid("d3ebdb74-c807-4923-9d95-242f6814a105")]
    public sealed class GksTemplateSetter79: IGksTemplateSetter
    {
        /// <summary>
        /// Method to set generated template-data into a instance of IShapeCollection. 
        /// </summary>
        public void SetTemplateData(IShapeCollection shapeData)
        {
            // The same GUID is written as ShapeSizeId on every size-specific dimensioning entry
            // and is used again to find or create size "M" near the end. If it changes here, it
            // has to change in all those places, or the selected size, the dimensioning entries
            // and the shape size no longer name one another. The selection is set before size M is
            // looked up, so at this point it can name a size the collection does not yet hold.
            shapeData.Grading.SelectedShapeSizeId = System.Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");

            #region Table Dimensioning Items

            {
                // Every dimensioning row below goes into this one table. Each row is built
                // detached with CreateItem, filled in, given its sub-data, and only then passed to
                // AddOrSet, so the table never receives a half-built row. Each row key is used
                // once per call. On a repeated call the same keys reach AddOrSet again, so
                // AddOrSet decides what the table holds afterwards.
                var table = shapeData.Grading.TableDimensioning;

                #region Item 5651

                {
                    // This row pairs measurement 5600 with piece 51. In every row of this table
                    // the row key equals the measurement or formula key plus the piece number:
                    // 5600 + 51 = 5651, 17000 + 52 = 17052, 8400 + 52 = 8452. Following the same
                    // rule for a new row keeps the rows of the two pieces on distinct keys even
                    // when they share a measurement key.
                    var item = table.CreateItem();
                    // IsHorizontal is set true here and on 7551, 5652, 16851 and 7552. The rows
                    // 17151, 17052, 8551, 8452 and 5851 never touch it, so they keep whatever
                    // value CreateItem gives them.
                    item.IsHorizontal = true;
                    item.FabricPieceKey = Key16.Parse("51");
                    // This literal equals the GUID in the class's Guid attribute, and every row in
                    // both tables repeats it. Changing the attribute without changing each literal
                    // would leave the rows carrying a different id from the class.
                    item.ShapeTypeControlId = System.Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105");
                    item.Key = Key16.Parse("5651");
                    item.MeasurementKey = Key16.Parse("5600");
                    // Each row gets exactly one size-specific entry, and it is always for the
                    // shared size GUID. The constructor new Guid(string) and Guid.Parse accept the
                    // same text form, so the mixed use of the two in this method yields equal
                    // values.
                    var sizeSpecificDimensioningData = item.CreateSizeSpecificDimensioningData();
                    sizeSpecificDimensioningData.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    item.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData);
                    // The first concrete entry spans 1001 to 1002, and the second spans 1341 to
                    // 1342. Both pairs are vertical-axis mirror partners in the grading point
                    // table below, so each span runs between a point and its own mirror image.
                    var concreteDimensioningData = item.CreateConcreteDimensioningData();
                    concreteDimensioningData.StartGradingPointKey = Key16.Parse("1001");
                    concreteDimensioningData.EndGradingPointKey = Key16.Parse("1002");
                    concreteDimensioningData.Factor = 1;
                    concreteDimensioningData.Offset = 0;
                    item.AddConcreteDimensioningData(concreteDimensioningData);
                    // Factor and Offset are set per concrete entry, not per row, so two entries of
                    // one row can differ. Here both use Factor 1, but this entry has Offset 14
                    // while the first has 0.
                    var concreteDimensioningData2 = item.CreateConcreteDimensioningData();
                    concreteDimensioningData2.StartGradingPointKey = Key16.Parse("1341");
                    concreteDimensioningData2.EndGradingPointKey = Key16.Parse("1342");
                    concreteDimensioningData2.Factor = 1;
                    concreteDimensioningData2.Offset = 14;
                    item.AddConcreteDimensioningData(concreteDimensioningData2);
                    // The item is handed to the table only after its size-specific and concrete
                    // data are attached. Calling AddOrSet earlier would pass the table an item
                    // without them.
                    table.AddOrSet(item);
                }

                #endregion

                #region Item 7551

                {
                    // Unlike 5651, this row has a single concrete entry, 1341 to 1343 with Offset
                    // 4. 1343 is the mirror partner of 1344, not of 1341, so this span joins
                    // points from two different mirror pairs of piece 51.
                    var item = table.CreateItem();
                    item.IsHorizontal = true;
                    item.FabricPieceKey = Key16.Parse("51");
                    item.ShapeTypeControlId = System.Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105");
                    item.Key = Key16.Parse("7551");
                    item.MeasurementKey = Key16.Parse("7500");

                    var sizeSpecificDimensioningData = item.CreateSizeSpecificDimensioningData();
                    sizeSpecificDimensioningData.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    item.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData);
                    var concreteDimensioningData2 = item.CreateConcreteDimensioningData();
                    concreteDimensioningData2.StartGradingPointKey = Key16.Parse("1341");
                    concreteDimensioningData2.EndGradingPointKey = Key16.Parse("1343");
                    concreteDimensioningData2.Factor = 1;
                    concreteDimensioningData2.Offset = 4;
                    item.AddConcreteDimensioningData(concreteDimensioningData2);
                    table.AddOrSet(item);
                }

                #endregion

                #region Item 5652

                {
                    // This is the piece 52 counterpart of 5651. It has the same measurement key
                    // 5600 and the same Offsets 0 and 14, with 2001/2002 and 2343/2344 in place of
                    // 1001/1002 and 1341/1342. In both rows the second span uses the grading
                    // points of that piece's J-curve narrowing shape lines: 34100/34200 on piece
                    // 51 and 34300/34400 on piece 52.
                    var item = table.CreateItem();
                    item.IsHorizontal = true;
                    item.FabricPieceKey = Key16.Parse("52");
                    item.ShapeTypeControlId = System.Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105");
                    item.Key = Key16.Parse("5652");
                    item.MeasurementKey = Key16.Parse("5600");
                    var sizeSpecificDimensioningData = item.CreateSizeSpecificDimensioningData();
                    sizeSpecificDimensioningData.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    item.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData);
                    var concreteDimensioningData = item.CreateConcreteDimensioningData();
                    concreteDimensioningData.StartGradingPointKey = Key16.Parse("2001");
                    concreteDimensioningData.EndGradingPointKey = Key16.Parse("2002");
                    concreteDimensioningData.Factor = 1;
                    concreteDimensioningData.Offset = 0;
                    item.AddConcreteDimensioningData(concreteDimensioningData);
                    var concreteDimensioningData2 = item.CreateConcreteDimensioningData();
                    concreteDimensioningData2.StartGradingPointKey = Key16.Parse("2343");
                    concreteDimensioningData2.EndGradingPointKey = Key16.Parse("2344");
                    concreteDimensioningData2.Factor = 1;
                    concreteDimensioningData2.Offset = 14;
                    item.AddConcreteDimensioningData(concreteDimensioningData2);
                    table.AddOrSet(item);
                }

                #endregion

                #region Item 17151

                {
                    // This is a formula row. FormulaKey is set, while MeasurementKey and
                    // IsHorizontal keep CreateItem's values. Its single entry runs from 1321 to
                    // 1341 and has a negative Offset of -3, which shows that offsets are not
                    // limited to zero or positive values.
                    var item = table.CreateItem();
                    item.FabricPieceKey = Key16.Parse("51");
                    item.ShapeTypeControlId = System.Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105");
                    item.Key = Key16.Parse("17151");
                    item.FormulaKey = Key16.Parse("17100");
                    var sizeSpecificDimensioningData = item.CreateSizeSpecificDimensioningData();
                    sizeSpecificDimensioningData.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    item.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData);
                    var concreteDimensioningData = item.CreateConcreteDimensioningData();
                    concreteDimensioningData.StartGradingPointKey = Key16.Parse("1321");
                    concreteDimensioningData.EndGradingPointKey = Key16.Parse("1341");
                    concreteDimensioningData.Factor = 1;
                    concreteDimensioningData.Offset = -3;
                    item.AddConcreteDimensioningData(concreteDimensioningData);
                    table.AddOrSet(item);
                }

                #endregion

                #region Item 17052

                {
                    // This is the piece 52 counterpart of 17151, but it names formula 17000 rather
                    // than 17100. The two pieces therefore refer to different formula keys, while
                    // the entry keeps the same Factor 1 and Offset -3, spanning 2321 to 2341.
                    var item = table.CreateItem();
                    item.FabricPieceKey = Key16.Parse("52");
                    item.ShapeTypeControlId = System.Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105");
                    item.Key = Key16.Parse("17052");
                    item.FormulaKey = Key16.Parse("17000");
                    var sizeSpecificDimensioningData = item.CreateSizeSpecificDimensioningData();
                    sizeSpecificDimensioningData.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    item.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData);
                    var concreteDimensioningData = item.CreateConcreteDimensioningData();
                    concreteDimensioningData.StartGradingPointKey = Key16.Parse("2321");
                    concreteDimensioningData.EndGradingPointKey = Key16.Parse("2341");
                    concreteDimensioningData.Factor = 1;
                    concreteDimensioningData.Offset = -3;
                    item.AddConcreteDimensioningData(concreteDimensioningData);
                    table.AddOrSet(item);
                }

                #endregion

                #region Item 8551

                {
                    // Both entries start at 1001 and use Offset -6. They end at 1341 and 1343,
                    // which on piece 51 are the grading points of the 34100 narrowing line and the
                    // 34300 straight line.
                    var item = table.CreateItem();
                    item.FabricPieceKey = Key16.Parse("51");
                    item.ShapeTypeControlId = System.Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105");
                    item.Key = Key16.Parse("8551");
                    item.MeasurementKey = Key16.Parse("8500");
                    var sizeSpecificDimensioningData = item.CreateSizeSpecificDimensioningData();
                    sizeSpecificDimensioningData.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    item.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData);
                    var concreteDimensioningData = item.CreateConcreteDimensioningData();
                    concreteDimensioningData.StartGradingPointKey = Key16.Parse("1001");
                    concreteDimensioningData.EndGradingPointKey = Key16.Parse("1341");
                    concreteDimensioningData.Factor = 1;
                    concreteDimensioningData.Offset = -6;
                    item.AddConcreteDimensioningData(concreteDimensioningData);
                    var concreteDimensioningData2 = item.CreateConcreteDimensioningData();
                    concreteDimensioningData2.StartGradingPointKey = Key16.Parse("1001");
                    concreteDimensioningData2.EndGradingPointKey = Key16.Parse("1343");
                    concreteDimensioningData2.Factor = 1;
                    concreteDimensioningData2.Offset = -6;
                    item.AddConcreteDimensioningData(concreteDimensioningData2);
                    table.AddOrSet(item);
                }

                #endregion

                #region Item 8452

                {
                    // This piece 52 row names measurement 8400, whereas the matching piece 51 row
                    // names 8500. Its two entries start at 2001 and end at 2341 and 2343, which on
                    // piece 52 belong to the 34100 straight line and the 34300 narrowing line.
                    // This is the reverse of the roles those keys play on piece 51.
                    var item = table.CreateItem();
                    item.FabricPieceKey = Key16.Parse("52");
                    item.ShapeTypeControlId = System.Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105");
                    item.Key = Key16.Parse("8452");
                    item.MeasurementKey = Key16.Parse("8400");
                    var sizeSpecificDimensioningData = item.CreateSizeSpecificDimensioningData();
                    sizeSpecificDimensioningData.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    item.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData);
                    var concreteDimensioningData = item.CreateConcreteDimensioningData();
                    concreteDimensioningData.StartGradingPointKey = Key16.Parse("2001");
                    concreteDimensioningData.EndGradingPointKey = Key16.Parse("2341");
                    concreteDimensioningData.Factor = 1;
                    concreteDimensioningData.Offset = -6;
                    item.AddConcreteDimensioningData(concreteDimensioningData);
                    var concreteDimensioningData2 = item.CreateConcreteDimensioningData();
                    concreteDimensioningData2.StartGradingPointKey = Key16.Parse("2001");
                    concreteDimensioningData2.EndGradingPointKey = Key16.Parse("2343");
                    concreteDimensioningData2.Factor = 1;
                    concreteDimensioningData2.Offset = -6;
                    item.AddConcreteDimensioningData(concreteDimensioningData2);
                    table.AddOrSet(item);
                }

                #endregion

                #region Item 16851

                {
                    // This is the only formula row that sets IsHorizontal. Its one entry spans
                    // 1345 to 1346, the mirror pair behind the 34500/34600 narrowing lines, with
                    // Offset 3.
                    var item = table.CreateItem();
                    item.IsHorizontal = true;
                    item.FabricPieceKey = Key16.Parse("51");
                    item.ShapeTypeControlId = System.Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105");
                    item.Key = Key16.Parse("16851");
                    item.FormulaKey = Key16.Parse("16800");
                    var sizeSpecificDimensioningData = item.CreateSizeSpecificDimensioningData();
                    sizeSpecificDimensioningData.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    item.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData);
                    var concreteDimensioningData = item.CreateConcreteDimensioningData();
                    concreteDimensioningData.StartGradingPointKey = Key16.Parse("1345");
                    concreteDimensioningData.EndGradingPointKey = Key16.Parse("1346");
                    concreteDimensioningData.Factor = 1;
                    concreteDimensioningData.Offset = 3;
                    item.AddConcreteDimensioningData(concreteDimensioningData);
                    table.AddOrSet(item);
                }

                #endregion

                #region Item 5851

                {
                    // This table has a 5800 row only for piece 51. Both entries start at 1344 with
                    // Offset 6 and end at 1346 and 1348, which reach into the 1345/1346 and
                    // 1347/1348 pairs.
                    var item = table.CreateItem();
                    item.FabricPieceKey = Key16.Parse("51");
                    item.ShapeTypeControlId = System.Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105");
                    item.Key = Key16.Parse("5851");
                    item.MeasurementKey = Key16.Parse("5800");
                    var sizeSpecificDimensioningData = item.CreateSizeSpecificDimensioningData();
                    sizeSpecificDimensioningData.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    item.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData);
                    var concreteDimensioningData = item.CreateConcreteDimensioningData();
                    concreteDimensioningData.StartGradingPointKey = Key16.Parse("1344");
                    concreteDimensioningData.EndGradingPointKey = Key16.Parse("1346");
                    concreteDimensioningData.Factor = 1;
                    concreteDimensioningData.Offset = 6;
                    item.AddConcreteDimensioningData(concreteDimensioningData);
                    var concreteDimensioningData2 = item.CreateConcreteDimensioningData();
                    concreteDimensioningData2.StartGradingPointKey = Key16.Parse("1344");
                    concreteDimensioningData2.EndGradingPointKey = Key16.Parse("1348");
                    concreteDimensioningData2.Factor = 1;
                    concreteDimensioningData2.Offset = 6;
                    item.AddConcreteDimensioningData(concreteDimensioningData2);
                    table.AddOrSet(item);
                }

                #endregion

                #region Item 7552

                {
                    // This is the piece 52 counterpart of 7551 with the same Offset 4. Here the
                    // start key 2343 is given before the end key 2341, the opposite order to 1341
                    // then 1343 on piece 51. Which point is the start and which is the end is
                    // taken from these two assignments.
                    var item = table.CreateItem();
                    item.IsHorizontal = true;
                    item.FabricPieceKey = Key16.Parse("52");
                    item.ShapeTypeControlId = System.Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105");
                    item.Key = Key16.Parse("7552");
                    item.MeasurementKey = Key16.Parse("7500");

                    var sizeSpecificDimensioningData = item.CreateSizeSpecificDimensioningData();
                    sizeSpecificDimensioningData.ShapeSizeId = new System.Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                    item.AddSizeSpecificDimensioningData(sizeSpecificDimensioningData);
                    var concreteDimensioningData2 = item.CreateConcreteDimensioningData();
                    concreteDimensioningData2.StartGradingPointKey = Key16.Parse("2343");
                    concreteDimensioningData2.EndGradingPointKey = Key16.Parse("2341");
                    concreteDimensioningData2.Factor = 1;
                    concreteDimensioningData2.Offset = 4;
                    item.AddConcreteDimensioningData(concreteDimensioningData2);
                    table.AddOrSet(item);
                }

                #endregion

            }

            #endregion

            #region Table GradingPointes
            {
                // Each grading point gets exactly one Mirror dependency on the vertical axis, and
                // its partner names it back. On piece 51 the pairs are 1341/1342, 1343/1344,
                // 1345/1346, 1347/1348 and 1001/1002. On piece 52 they are 2341/2342, 2343/2344
                // and 2001/2002. Adding one side of a pair without the other, or naming the wrong
                // partner key, leaves that pair one-sided.
                var table = shapeData.Grading.TableGradingPoint;
                {
                    // In every block the item gets its fabric piece, its dependency, the control
                    // id and its Key, and only then goes to AddOrSet. AddOrSet must stay last,
                    // because the table receives the item in whatever state it has at that call.
                    var item = table.CreateItem();
                    item.FabricPieceKey = Key16.Parse("51");
                    {
                        // CreateDependency takes the kind, Mirror here. The mirror-specific fields
                        // are then filled in on the returned object: the orientation and the key
                        // of the partner point. The dependency is attached with AddDependency only
                        // after both are set.
                        var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                        dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                        dependency.KindMirrorGradingPointMirrored = Key16.Parse("1342");
                        item.AddDependency(dependency);
                    }
                    item.ShapeTypeControlId = System.Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105");
                    // Both directions of each pair are written out: 1341 names 1342 here, and the
                    // next block has 1342 name 1341. Neither side is derived from the other, so an
                    // edit to one pair must touch both blocks.
                    item.Key = Key16.Parse("1341");
                    table.AddOrSet(item);
                }
                {
                    var item = table.CreateItem();
                    item.FabricPieceKey = Key16.Parse("51");
                    {
                        var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                        dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                        dependency.KindMirrorGradingPointMirrored = Key16.Parse("1341");
                        item.AddDependency(dependency);
                    }
                    item.ShapeTypeControlId = System.Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105");
                    item.Key = Key16.Parse("1342");
                    table.AddOrSet(item);
                }
                {
                    // The 1343/1344 pair is the grading points of the straight 34300 and 34400
                    // shape lines of piece 51. It is also used by dimensioning rows 7551 and 8551.
                    var item = table.CreateItem();
                    item.FabricPieceKey = Key16.Parse("51");
                    {
                        var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                        dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                        dependency.KindMirrorGradingPointMirrored = Key16.Parse("1344");
                        item.AddDependency(dependency);
                    }
                    item.ShapeTypeControlId = System.Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105");
                    item.Key = Key16.Parse("1343");
                    table.AddOrSet(item);
                }
                {
                    var item = table.CreateItem();
                    item.FabricPieceKey = Key16.Parse("51");
                    {
                        var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                        dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                        dependency.KindMirrorGradingPointMirrored = Key16.Parse("1343");
                        item.AddDependency(dependency);
                    }
                    item.ShapeTypeControlId = System.Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105");
                    item.Key = Key16.Parse("1344");
                    table.AddOrSet(item);
                }
                {
                    // The 1345/1346 pair backs the 34500/34600 narrowing lines of piece 51 and the
                    // 16851 formula row.
                    var item = table.CreateItem();
                    item.FabricPieceKey = Key16.Parse("51");
                    {
                        var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                        dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                        dependency.KindMirrorGradingPointMirrored = Key16.Parse("1346");
                        item.AddDependency(dependency);
                    }
                    item.ShapeTypeControlId = System.Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105");
                    item.Key = Key16.Parse("1345");
                    table.AddOrSet(item);
                }
                {
                    var item = table.CreateItem();
                    item.FabricPieceKey = Key16.Parse("51");
                    {
                        var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                        dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                        dependency.KindMirrorGradingPointMirrored = Key16.Parse("1345");
                        item.AddDependency(dependency);
                    }
                    item.ShapeTypeControlId = System.Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105");
                    item.Key = Key16.Parse("1346");
                    table.AddOrSet(item);
                }
                {
                    // The 1347/1348 pair backs the 34700/34800 bind-off lines of piece 51.
                    // Dimensioning row 5851 ends on 1348.
                    var item = table.CreateItem();
                    item.FabricPieceKey = Key16.Parse("51");
                    {
                        var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                        dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                        dependency.KindMirrorGradingPointMirrored = Key16.Parse("1348");
                        item.AddDependency(dependency);
                    }
                    item.ShapeTypeControlId = System.Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105");
                    item.Key = Key16.Parse("1347");
                    table.AddOrSet(item);
                }
                {
                    var item = table.CreateItem();
                    item.FabricPieceKey = Key16.Parse("51");
                    {
                        var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                        dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                        dependency.KindMirrorGradingPointMirrored = Key16.Parse("1347");
                        item.AddDependency(dependency);
                    }
                    item.ShapeTypeControlId = System.Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105");
                    item.Key = Key16.Parse("1348");
                    table.AddOrSet(item);
                }
                {
                    // Piece 52's points begin here and are listed as 2343, 2341, 2344, 2342, not
                    // in key order. Each item names its partner by key rather than by position, so
                    // the listing order does not decide which points form a pair.
                    var item = table.CreateItem();
                    item.FabricPieceKey = Key16.Parse("52");
                    {
                        var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                        dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                        dependency.KindMirrorGradingPointMirrored = Key16.Parse("2344");
                        item.AddDependency(dependency);
                    }
                    item.ShapeTypeControlId = System.Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105");
                    item.Key = Key16.Parse("2343");
                    table.AddOrSet(item);
                }
                {
                    var item = table.CreateItem();
                    item.FabricPieceKey = Key16.Parse("52");
                    {
                        var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                        dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                        dependency.KindMirrorGradingPointMirrored = Key16.Parse("2342");
                        item.AddDependency(dependency);
                    }
                    item.ShapeTypeControlId = System.Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105");
                    item.Key = Key16.Parse("2341");
                    table.AddOrSet(item);
                }
                {
                    var item = table.CreateItem();
                    item.FabricPieceKey = Key16.Parse("52");
                    {
                        var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                        dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                        dependency.KindMirrorGradingPointMirrored = Key16.Parse("2343");
                        item.AddDependency(dependency);
                    }
                    item.ShapeTypeControlId = System.Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105");
                    item.Key = Key16.Parse("2344");
                    table.AddOrSet(item);
                }
                {
                    var item = table.CreateItem();
                    item.FabricPieceKey = Key16.Parse("52");
                    {
                        var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                        dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                        dependency.KindMirrorGradingPointMirrored = Key16.Parse("2341");
                        item.AddDependency(dependency);
                    }
                    item.ShapeTypeControlId = System.Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105");
                    item.Key = Key16.Parse("2342");
                    table.AddOrSet(item);
                }
                {
                    // The 1001/1002 pair appears only in dimensioning rows (5651 and 8551) and in
                    // no shape line of this method.
                    var item = table.CreateItem();
                    item.FabricPieceKey = Key16.Parse("51");
                    {
                        var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                        dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                        dependency.KindMirrorGradingPointMirrored = Key16.Parse("1002");
                        item.AddDependency(dependency);
                    }
                    item.ShapeTypeControlId = System.Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105");
                    item.Key = Key16.Parse("1001");
                    table.AddOrSet(item);
                }
                {
                    var item = table.CreateItem();
                    item.FabricPieceKey = Key16.Parse("51");
                    {
                        var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                        dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                        dependency.KindMirrorGradingPointMirrored = Key16.Parse("1001");
                        item.AddDependency(dependency);
                    }
                    item.ShapeTypeControlId = System.Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105");
                    item.Key = Key16.Parse("1002");
                    table.AddOrSet(item);
                }
                {
                    // The 2001/2002 pair likewise serves only the piece 52 dimensioning rows 5652
                    // and 8452.
                    var item = table.CreateItem();
                    item.FabricPieceKey = Key16.Parse("52");
                    {
                        var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                        dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                        dependency.KindMirrorGradingPointMirrored = Key16.Parse("2002");
                        item.AddDependency(dependency);
                    }
                    item.ShapeTypeControlId = System.Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105");
                    item.Key = Key16.Parse("2001");
                    table.AddOrSet(item);
                }
                {
                    var item = table.CreateItem();
                    item.FabricPieceKey = Key16.Parse("52");
                    {
                        var dependency = item.CreateDependency(GradingPointDependendyKind.Mirror);
                        dependency.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                        dependency.KindMirrorGradingPointMirrored = Key16.Parse("2001");
                        item.AddDependency(dependency);
                    }
                    item.ShapeTypeControlId = System.Guid.Parse("d3ebdb74-c807-4923-9d95-242f6814a105");
                    item.Key = Key16.Parse("2002");
                    table.AddOrSet(item);
                }
            }
            #endregion

            #region Size "M", Shaping

            // Size M is found by the shared GUID rather than by name. The lambda parses the GUID
            // string once for each size it checks, and each parse gives the same value.
            // FirstOrDefault returns null when no size matches, and that case is handled next.
            var sizeM = shapeData.ShapeSizes.FirstOrDefault(size => size.Id == System.Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));
            if (sizeM == null)
            {
                // The size is created only when it is absent. It is named "M", marked as base and
                // given the shared GUID. A size that already exists keeps its own name and IsBase
                // value. The Id is assigned right after creation so that the next call's lookup
                // finds this size instead of creating another.
                sizeM = shapeData.CreateShapeSize("M");
                sizeM.IsBase = true;
                sizeM.Id = System.Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            }
            {
                // If size M has no single shape for piece 51, a complete shape is built. Otherwise
                // the existing shape is kept and only its shape line keys and rows are added. The
                // test compares FabricPieceKey.Key with the number 51, while a new shape gets its
                // key from Key16.Parse("51"). The two have to agree for a second call to find the
                // shape and take the else branch.
                if (!sizeM.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 51))
                {
                    // The new single shape is created for size M and gets its base shape element
                    // before BaseShapeElement is read below. The else branch never calls
                    // CreateBaseShapeElement, because it works on the element of a shape that
                    // already exists.
                    var singleShape = shapeData.CreateNewSingleShape(sizeM);
                    singleShape.CreateBaseShapeElement();
                    // Only a new shape gets the dimension 150 by 187, the Grading input type and
                    // the piece key. On the else branch the existing shape's dimension, input type
                    // and mirror type are left as they are.
                    singleShape.SetDimension(150, 187);
                    singleShape.ShapeInputType = ShapeInputType.Grading;
                    singleShape.FabricPieceKey = Key16.Parse("51");
                    var newShapeElement = singleShape.BaseShapeElement;
                    // The element is set to NoMirror. The two halves are not produced by mirroring
                    // geometry but are listed as separate shape lines. Each RightHalf line repeats
                    // a left line with the mirrored grading point and its own colour.
                    newShapeElement.GeometryMirrorType = MirrorKind.NoMirror;
                    // The key order is the five lines without a location setting (34100, 34101,
                    // 34300, 34500, 34700), followed by their five RightHalf counterparts in the
                    // same sequence (34200, 34201, 34400, 34600, 34800). These keys are registered
                    // on the element before the table rows with the same keys are added below.
                    newShapeElement.AddShapeLineKey(new Key16(34100));
                    newShapeElement.AddShapeLineKey(new Key16(34101));
                    newShapeElement.AddShapeLineKey(new Key16(34300));
                    newShapeElement.AddShapeLineKey(new Key16(34500));
                    newShapeElement.AddShapeLineKey(new Key16(34700));
                    newShapeElement.AddShapeLineKey(new Key16(34200));
                    newShapeElement.AddShapeLineKey(new Key16(34201));
                    newShapeElement.AddShapeLineKey(new Key16(34400));
                    newShapeElement.AddShapeLineKey(new Key16(34600));
                    newShapeElement.AddShapeLineKey(new Key16(34800));

                    // The shape line rows live in this single shape's own table. The same key
                    // numbers, such as 34100 and 34300, therefore name different rows on piece 51
                    // and piece 52 without one table overwriting the other.
                    var tableShapeLine = singleShape.TableShapeLine;
                    {
                        // 34100 is the left J-curve narrowing line at grading point 1341. It
                        // measures 42 stitches inward (negative X) and 42 up, and 13 by 11 in
                        // centimetres. The stitch values and the centimetre values are assigned
                        // separately and nothing here computes one from the other, so an edit to
                        // one has to be matched in the other by hand.
                        var item = tableShapeLine.CreateItem();
                        item.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
                        item.LineSteppingXInStitches = 0;
                        item.LineSteppingYInStitches = 0;
                        item.SteppingFactor = 0;
                        item.LineSizeXInStitches = -42;
                        item.LineSizeYInStitches = 42;
                        item.LineSizeXInCm = -13;
                        item.LineSizeYInCm = 11;
                        item.SteppingFactorHandKnitting = 0;
                        item.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                        item.IsDynamicLineFunction = true;
                        item.GradingPointKey = Key16.Parse("1341");
                        // CurveParameterForMainLine is read and its fields are changed on the
                        // object the item already holds, rather than a new object being assigned.
                        // This only compiles because that property returns a reference type, so
                        // these settings land on the item's own parameter object.
                        item.CurveParameterForMainLine.StepWidthNarrowing = 2;
                        // Curve bind-off allowed and a fixed bind-off width in stitches are set
                        // only on the lines that are directly followed by a bind-off sub line in
                        // the key list. On piece 51 those are 34100, followed by 34101, and 34200,
                        // followed by 34201.
                        item.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
                        item.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
                        item.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;
                        item.Key = Key16.Parse("34100");
                        // Colour strings are set per row. A left row and its RightHalf copy get
                        // different strings, as 34100 and 34200 do here.
                        item.ItemColor = new DataColor("#ff80c0c0");
                        tableShapeLine.AddOrSet(item);
                    }
                    {
                        // 34101 is the bind-off sub line that follows 34100 in the key order. It
                        // sets no curve type and no grading point. Its stitch sizes are 0 while
                        // its centimetre width is -3, and it is flagged as inserted by bind-off
                        // with a fixed stepping factor.
                        var item = tableShapeLine.CreateItem();
                        item.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
                        item.IsDynamicLineFunction = true;
                        item.LineSteppingXInStitches = 0;
                        item.LineSteppingYInStitches = 0;
                        item.LineSizeXInStitches = 0;
                        item.LineSizeYInStitches = 0;
                        item.LineSizeXInCm = -3;
                        item.LineSizeYInCm = 0;
                        // StitchDensityKey is set only on the four bind-off sub lines (34101,
                        // 34201, 34301, 34401), always to the same key "1". No other shape line in
                        // this method sets it.
                        item.StitchDensityKey = Key16.Parse("1");
                        item.IsInsertedByBindOffForSubLine = true;
                        item.IsSteppingFactorFixedForSubLine = true;
                        item.Key = Key16.Parse("34101");
                        item.ItemColor = new DataColor("#ffa4ffa4");
                        tableShapeLine.AddOrSet(item);
                    }
                    {
                        // 34200 is the RightHalf copy of 34100. It differs only in location, in
                        // grading point 1342 (the mirror partner of 1341) and in colour. Any
                        // change to the sizes or curve parameters of one should also be made to
                        // the other, or the halves no longer match.
                        var item = tableShapeLine.CreateItem();
                        item.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
                        item.LineLocationForMainLine = LineLocation.RightHalf;
                        item.LineSteppingXInStitches = 0;
                        item.LineSteppingYInStitches = 0;
                        item.SteppingFactor = 0;
                        item.LineSizeXInStitches = -42;
                        item.LineSizeYInStitches = 42;
                        item.LineSizeXInCm = -13;
                        item.LineSizeYInCm = 11;
                        item.SteppingFactorHandKnitting = 0;
                        item.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                        item.IsDynamicLineFunction = true;
                        item.GradingPointKey = Key16.Parse("1342");
                        item.CurveParameterForMainLine.StepWidthNarrowing = 2;
                        item.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
                        item.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
                        item.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;
                        item.Key = Key16.Parse("34200");
                        item.ItemColor = new DataColor("#ffff40c0");
                        tableShapeLine.AddOrSet(item);
                    }
                    {
                        // 34201 is the RightHalf copy of the 34101 sub line. The location is
                        // assigned first and every other field matches 34101 except the colour.
                        var item = tableShapeLine.CreateItem();
                        item.LineLocationForMainLine = LineLocation.RightHalf;
                        item.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
                        item.IsDynamicLineFunction = true;
                        item.LineSteppingXInStitches = 0;
                        item.LineSteppingYInStitches = 0;
                        item.LineSizeXInStitches = 0;
                        item.LineSizeYInStitches = 0;
                        item.LineSizeXInCm = -3;
                        item.LineSizeYInCm = 0;
                        item.StitchDensityKey = Key16.Parse("1");
                        item.IsInsertedByBindOffForSubLine = true;
                        item.IsSteppingFactorFixedForSubLine = true;
                        item.Key = Key16.Parse("34201");
                        item.ItemColor = new DataColor("#ffc0c0ff");
                        tableShapeLine.AddOrSet(item);
                    }
                    {
                        // 34300 is a straight AngularInsideForm line with no line function, 3
                        // stitches (1 cm) inward and no height, at grading point 1343. Unlike the
                        // narrowing and bind-off lines, it leaves IsDynamicLineFunction untouched.
                        var item = tableShapeLine.CreateItem();
                        item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                        item.LineSteppingXInStitches = 0;
                        item.LineSteppingYInStitches = 0;
                        item.SteppingFactor = 0;
                        item.LineSizeXInStitches = -3;
                        item.LineSizeYInStitches = 0;
                        item.LineSizeXInCm = -1;
                        item.LineSizeYInCm = 0;
                        item.SteppingFactorHandKnitting = 0;
                        item.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                        item.GradingPointKey = Key16.Parse("1343");
                        item.Key = Key16.Parse("34300");
                        item.ItemColor = new DataColor("#ffc04000");
                        tableShapeLine.AddOrSet(item);
                    }
                    {
                        // 34400 is the RightHalf copy of 34300 at the partner point 1344.
                        var item = tableShapeLine.CreateItem();
                        item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                        item.LineLocationForMainLine = LineLocation.RightHalf;
                        item.LineSteppingXInStitches = 0;
                        item.LineSteppingYInStitches = 0;
                        item.SteppingFactor = 0;
                        item.LineSizeXInStitches = -3;
                        item.LineSizeYInStitches = 0;
                        item.LineSizeXInCm = -1;
                        item.LineSizeYInCm = 0;
                        item.SteppingFactorHandKnitting = 0;
                        item.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                        item.GradingPointKey = Key16.Parse("1344");
                        item.Key = Key16.Parse("34400");
                        item.ItemColor = new DataColor("#ff8c632b");
                        tableShapeLine.AddOrSet(item);
                    }
                    {
                        // 34500 is a second J-curve narrowing line: 19 stitches in and 8 down, a
                        // negative Y unlike the +42 of 34100. It sets MinStepHeightAtEnd instead
                        // of the bind-off flags, and no sub line follows it in the key list.
                        var item = tableShapeLine.CreateItem();
                        item.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
                        item.LineSteppingXInStitches = 0;
                        item.LineSteppingYInStitches = 0;
                        item.SteppingFactor = 0;
                        item.LineSizeXInStitches = -19;
                        item.LineSizeYInStitches = -8;
                        item.LineSizeXInCm = -6;
                        item.LineSizeYInCm = -2;
                        item.SteppingFactorHandKnitting = 0;
                        item.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                        item.IsDynamicLineFunction = true;
                        item.GradingPointKey = Key16.Parse("1345");
                        item.CurveParameterForMainLine.StepWidthNarrowing = 2;
                        item.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
                        item.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
                        item.Key = Key16.Parse("34500");
                        item.ItemColor = new DataColor("#ffc04000");
                        tableShapeLine.AddOrSet(item);
                    }
                    {
                        // 34600 is the RightHalf copy of 34500 at the partner point 1346, with the
                        // same step settings.
                        var item = tableShapeLine.CreateItem();
                        item.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
                        item.LineLocationForMainLine = LineLocation.RightHalf;
                        item.LineSteppingXInStitches = 0;
                        item.LineSteppingYInStitches = 0;
                        item.SteppingFactor = 0;
                        item.LineSizeXInStitches = -19;
                        item.LineSizeYInStitches = -8;
                        item.LineSizeXInCm = -6;
                        item.LineSizeYInCm = -2;
                        item.SteppingFactorHandKnitting = 0;
                        item.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                        item.IsDynamicLineFunction = true;
                        item.GradingPointKey = Key16.Parse("1346");
                        item.CurveParameterForMainLine.StepWidthNarrowing = 2;
                        item.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
                        item.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
                        item.Key = Key16.Parse("34600");
                        item.ItemColor = new DataColor("#ff8c632b");
                        tableShapeLine.AddOrSet(item);
                    }
                    {
                        var item = tableShapeLine.CreateItem();
                        item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                        item.LineSteppingXInStitches = 0;
                        item.LineSteppingYInStitches = 0;
                        item.SteppingFactor = 0;
                        item.LineSizeXInStitches = -16;
                        item.LineSizeYInStitches = 0;
                        item.LineSizeXInCm = -5;
                        item.LineSizeYInCm = 0;
                        item.SteppingFactorHandKnitting = 0;
                        item.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
                        item.IsDynamicLineFunction = true;
                        // The same element string is parsed on each row that uses it, including
                        // the copies in the else branch, so a change to the element must be made
                        // in all four places.
                        item.BindOffKnittingElement = UnionKeKeyOrId.Parse("ae9bad31-0736-454a-b00b-976460f0585b");
                        item.GradingPointKey = Key16.Parse("1347");
                        item.Key = Key16.Parse("34700");
                        item.ItemColor = new DataColor("#ffc04000");
                        tableShapeLine.AddOrSet(item);
                    }
                    {
                        // 34800 is the RightHalf copy of 34700 at the partner point 1348, with the
                        // same bind-off element and size.
                        var item = tableShapeLine.CreateItem();
                        item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                        item.LineLocationForMainLine = LineLocation.RightHalf;
                        item.LineSteppingXInStitches = 0;
                        item.LineSteppingYInStitches = 0;
                        item.SteppingFactor = 0;
                        item.LineSizeXInStitches = -16;
                        item.LineSizeYInStitches = 0;
                        item.LineSizeXInCm = -5;
                        item.LineSizeYInCm = 0;
                        item.SteppingFactorHandKnitting = 0;
                        item.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
                        item.IsDynamicLineFunction = true;
                        item.BindOffKnittingElement = UnionKeKeyOrId.Parse("ae9bad31-0736-454a-b00b-976460f0585b");
                        item.GradingPointKey = Key16.Parse("1348");
                        item.Key = Key16.Parse("34800");
                        item.ItemColor = new DataColor("#ff8c632b");
                        tableShapeLine.AddOrSet(item);
                    }
                }
                else
                {
                    // This branch is reached only when Any found a piece 51 shape, so
                    // FirstOrDefault returns a shape here, not null. If several shapes match, the
                    // first one is used.
                    var singleShape = sizeM.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 51);
                    // This is the existing shape's base element. Its mirror type, and any keys it
                    // already holds, are kept as they are.
                    var newShapeElement = singleShape.BaseShapeElement;

                    // The anchor is the first existing key divisible by 200. 34200 % 200 == 0 and
                    // 34400 % 200 == 0, but 34100 % 200 == 100. For example, with existing keys
                    // [34100, 34200] the anchor is 34200. If no key qualifies, FirstOrDefault
                    // yields the default value of the key type, and InsertShapeLineKey decides
                    // what happens with it.
                    var insertkey = newShapeElement.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
                    // The five lines without a location setting are inserted against the same
                    // anchor, each with false. Their order relative to one another and to the
                    // anchor follows from how InsertShapeLineKey treats that flag.
                    newShapeElement.InsertShapeLineKey(new Key16(34100), insertkey, false);
                    newShapeElement.InsertShapeLineKey(new Key16(34101), insertkey, false);
                    newShapeElement.InsertShapeLineKey(new Key16(34300), insertkey, false);
                    newShapeElement.InsertShapeLineKey(new Key16(34500), insertkey, false);
                    newShapeElement.InsertShapeLineKey(new Key16(34700), insertkey, false);

                    // The five RightHalf lines are appended after every key already present, in
                    // the same order as in the new-shape branch.
                    newShapeElement.AddShapeLineKey(new Key16(34200));
                    newShapeElement.AddShapeLineKey(new Key16(34201));
                    newShapeElement.AddShapeLineKey(new Key16(34400));
                    newShapeElement.AddShapeLineKey(new Key16(34600));
                    newShapeElement.AddShapeLineKey(new Key16(34800));

                    // The rows below match the new-shape branch key for key. A change to any row
                    // there has to be repeated here, or a freshly built shape and an updated one
                    // end up with different lines.
                    var tableShapeLine = singleShape.TableShapeLine;
                    {
                        // This is 34100 again, with the same J-curve narrowing values at 1341 and
                        // the same bind-off flags as for a new shape.
                        var item = tableShapeLine.CreateItem();
                        item.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
                        item.LineSteppingXInStitches = 0;
                        item.LineSteppingYInStitches = 0;
                        item.SteppingFactor = 0;
                        item.LineSizeXInStitches = -42;
                        item.LineSizeYInStitches = 42;
                        item.LineSizeXInCm = -13;
                        item.LineSizeYInCm = 11;
                        item.SteppingFactorHandKnitting = 0;
                        item.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                        item.IsDynamicLineFunction = true;
                        item.GradingPointKey = Key16.Parse("1341");
                        item.CurveParameterForMainLine.StepWidthNarrowing = 2;
                        item.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
                        item.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
                        item.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;
                        item.Key = Key16.Parse("34100");
                        item.ItemColor = new DataColor("#ff80c0c0");
                        tableShapeLine.AddOrSet(item);
                    }
                    {
                        // This is 34101 again, the bind-off sub line with stitch density key "1".
                        var item = tableShapeLine.CreateItem();
                        item.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
                        item.IsDynamicLineFunction = true;
                        item.LineSteppingXInStitches = 0;
                        item.LineSteppingYInStitches = 0;
                        item.LineSizeXInStitches = 0;
                        item.LineSizeYInStitches = 0;
                        item.LineSizeXInCm = -3;
                        item.LineSizeYInCm = 0;
                        item.StitchDensityKey = Key16.Parse("1");
                        item.IsInsertedByBindOffForSubLine = true;
                        item.IsSteppingFactorFixedForSubLine = true;
                        item.Key = Key16.Parse("34101");
                        item.ItemColor = new DataColor("#ffa4ffa4");
                        tableShapeLine.AddOrSet(item);
                    }
                    {
                        // This is 34200 again, the RightHalf copy at 1342.
                        var item = tableShapeLine.CreateItem();
                        item.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
                        item.LineLocationForMainLine = LineLocation.RightHalf;
                        item.LineSteppingXInStitches = 0;
                        item.LineSteppingYInStitches = 0;
                        item.SteppingFactor = 0;
                        item.LineSizeXInStitches = -42;
                        item.LineSizeYInStitches = 42;
                        item.LineSizeXInCm = -13;
                        item.LineSizeYInCm = 11;
                        item.SteppingFactorHandKnitting = 0;
                        item.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                        item.IsDynamicLineFunction = true;
                        item.GradingPointKey = Key16.Parse("1342");
                        item.CurveParameterForMainLine.StepWidthNarrowing = 2;
                        item.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
                        item.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
                        item.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;
                        item.Key = Key16.Parse("34200");
                        item.ItemColor = new DataColor("#ffff40c0");
                        tableShapeLine.AddOrSet(item);
                    }
                    {
                        // This is 34201 again, the RightHalf sub line.
                        var item = tableShapeLine.CreateItem();
                        item.LineLocationForMainLine = LineLocation.RightHalf;
                        item.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
                        item.IsDynamicLineFunction = true;
                        item.LineSteppingXInStitches = 0;
                        item.LineSteppingYInStitches = 0;
                        item.LineSizeXInStitches = 0;
                        item.LineSizeYInStitches = 0;
                        item.LineSizeXInCm = -3;
                        item.LineSizeYInCm = 0;
                        item.StitchDensityKey = Key16.Parse("1");
                        item.IsInsertedByBindOffForSubLine = true;
                        item.IsSteppingFactorFixedForSubLine = true;
                        item.Key = Key16.Parse("34201");
                        item.ItemColor = new DataColor("#ffc0c0ff");
                        tableShapeLine.AddOrSet(item);
                    }
                    {
                        // This is 34300 again, the straight line at 1343.
                        var item = tableShapeLine.CreateItem();
                        item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                        item.LineSteppingXInStitches = 0;
                        item.LineSteppingYInStitches = 0;
                        item.SteppingFactor = 0;
                        item.LineSizeXInStitches = -3;
                        item.LineSizeYInStitches = 0;
                        item.LineSizeXInCm = -1;
                        item.LineSizeYInCm = 0;
                        item.SteppingFactorHandKnitting = 0;
                        item.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                        item.GradingPointKey = Key16.Parse("1343");
                        item.Key = Key16.Parse("34300");
                        item.ItemColor = new DataColor("#ffc04000");
                        tableShapeLine.AddOrSet(item);
                    }
                    {
                        // This is 34400 again, the RightHalf straight line at 1344.
                        var item = tableShapeLine.CreateItem();
                        item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                        item.LineLocationForMainLine = LineLocation.RightHalf;
                        item.LineSteppingXInStitches = 0;
                        item.LineSteppingYInStitches = 0;
                        item.SteppingFactor = 0;
                        item.LineSizeXInStitches = -3;
                        item.LineSizeYInStitches = 0;
                        item.LineSizeXInCm = -1;
                        item.LineSizeYInCm = 0;
                        item.SteppingFactorHandKnitting = 0;
                        item.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                        item.GradingPointKey = Key16.Parse("1344");
                        item.Key = Key16.Parse("34400");
                        item.ItemColor = new DataColor("#ff8c632b");
                        tableShapeLine.AddOrSet(item);
                    }
                    {
                        // This is 34500 again, the narrowing line at 1345 with MinStepHeightAtEnd.
                        var item = tableShapeLine.CreateItem();
                        item.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
                        item.LineSteppingXInStitches = 0;
                        item.LineSteppingYInStitches = 0;
                        item.SteppingFactor = 0;
                        item.LineSizeXInStitches = -19;
                        item.LineSizeYInStitches = -8;
                        item.LineSizeXInCm = -6;
                        item.LineSizeYInCm = -2;
                        item.SteppingFactorHandKnitting = 0;
                        item.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                        item.IsDynamicLineFunction = true;
                        item.GradingPointKey = Key16.Parse("1345");
                        item.CurveParameterForMainLine.StepWidthNarrowing = 2;
                        item.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
                        item.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
                        item.Key = Key16.Parse("34500");
                        item.ItemColor = new DataColor("#ffc04000");
                        tableShapeLine.AddOrSet(item);
                    }
                    {
                        // This is 34600 again, the RightHalf narrowing line at 1346.
                        var item = tableShapeLine.CreateItem();
                        item.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
                        item.LineLocationForMainLine = LineLocation.RightHalf;
                        item.LineSteppingXInStitches = 0;
                        item.LineSteppingYInStitches = 0;
                        item.SteppingFactor = 0;
                        item.LineSizeXInStitches = -19;
                        item.LineSizeYInStitches = -8;
                        item.LineSizeXInCm = -6;
                        item.LineSizeYInCm = -2;
                        item.SteppingFactorHandKnitting = 0;
                        item.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                        item.IsDynamicLineFunction = true;
                        item.GradingPointKey = Key16.Parse("1346");
                        item.CurveParameterForMainLine.StepWidthNarrowing = 2;
                        item.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
                        item.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
                        item.Key = Key16.Parse("34600");
                        item.ItemColor = new DataColor("#ff8c632b");
                        tableShapeLine.AddOrSet(item);
                    }
                    {
                        // This is 34700 again, the bind-off line at 1347 with the same parsed
                        // knitting element.
                        var item = tableShapeLine.CreateItem();
                        item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                        item.LineSteppingXInStitches = 0;
                        item.LineSteppingYInStitches = 0;
                        item.SteppingFactor = 0;
                        item.LineSizeXInStitches = -16;
                        item.LineSizeYInStitches = 0;
                        item.LineSizeXInCm = -5;
                        item.LineSizeYInCm = 0;
                        item.SteppingFactorHandKnitting = 0;
                        item.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
                        item.IsDynamicLineFunction = true;
                        item.BindOffKnittingElement = UnionKeKeyOrId.Parse("ae9bad31-0736-454a-b00b-976460f0585b");
                        item.GradingPointKey = Key16.Parse("1347");
                        item.Key = Key16.Parse("34700");
                        item.ItemColor = new DataColor("#ffc04000");
                        tableShapeLine.AddOrSet(item);
                    }
                    {
                        // This is 34800 again, the RightHalf bind-off line at 1348.
                        var item = tableShapeLine.CreateItem();
                        item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                        item.LineLocationForMainLine = LineLocation.RightHalf;
                        item.LineSteppingXInStitches = 0;
                        item.LineSteppingYInStitches = 0;
                        item.SteppingFactor = 0;
                        item.LineSizeXInStitches = -16;
                        item.LineSizeYInStitches = 0;
                        item.LineSizeXInCm = -5;
                        item.LineSizeYInCm = 0;
                        item.SteppingFactorHandKnitting = 0;
                        item.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
                        item.IsDynamicLineFunction = true;
                        item.BindOffKnittingElement = UnionKeKeyOrId.Parse("ae9bad31-0736-454a-b00b-976460f0585b");
                        item.GradingPointKey = Key16.Parse("1348");
                        item.Key = Key16.Parse("34800");
                        item.ItemColor = new DataColor("#ff8c632b");
                        tableShapeLine.AddOrSet(item);
                    }
                }
            }

            {
                // Piece 52 follows the same find-or-create pattern with six lines instead of ten:
                // 34300, 34301 and 34100 on the left, and 34400, 34401 and 34200 on the right. The
                // key numbers overlap piece 51's, but they sit in piece 52's own table and point
                // at the 2xxx grading points.
                if (!sizeM.SingleShapes.Any(siSh => siSh.FabricPieceKey.Key == 52))
                {
                    var singleShape = shapeData.CreateNewSingleShape(sizeM);
                    singleShape.CreateBaseShapeElement();
                    // The new piece 52 shape gets the same dimension, 150 by 187, and the same
                    // Grading input type as piece 51.
                    singleShape.SetDimension(150, 187);
                    singleShape.ShapeInputType = ShapeInputType.Grading;
                    singleShape.FabricPieceKey = Key16.Parse("52");
                    var newShapeElement = singleShape.BaseShapeElement;

                    newShapeElement.GeometryMirrorType = MirrorKind.NoMirror;
                    // The left lines (34300, 34301, 34100) are registered first and then their
                    // RightHalf counterparts (34400, 34401, 34200). On this piece the narrowing
                    // line and its sub line come before the straight line.
                    newShapeElement.AddShapeLineKey(new Key16(34300));
                    newShapeElement.AddShapeLineKey(new Key16(34301));
                    newShapeElement.AddShapeLineKey(new Key16(34100));
                    newShapeElement.AddShapeLineKey(new Key16(34400));
                    newShapeElement.AddShapeLineKey(new Key16(34401));
                    newShapeElement.AddShapeLineKey(new Key16(34200));

                    var tableShapeLine = singleShape.TableShapeLine;
                    {
                        // On piece 52, 34300 is the J-curve narrowing line at 2343: 62 stitches in
                        // and 75 up. Its centimetre values, -18.2 and 19.7368421052632, are
                        // decimals where piece 51 uses whole numbers. They are still assigned
                        // alongside the stitch values, not computed from them.
                        var item = tableShapeLine.CreateItem();
                        item.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
                        item.LineSteppingXInStitches = 0;
                        item.LineSteppingYInStitches = 0;
                        item.SteppingFactor = 0;
                        item.LineSizeXInStitches = -62;
                        item.LineSizeYInStitches = 75;
                        item.LineSizeXInCm = -18.2;
                        item.LineSizeYInCm = 19.7368421052632;
                        item.SteppingFactorHandKnitting = 0;
                        item.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                        item.IsDynamicLineFunction = true;
                        item.GradingPointKey = Key16.Parse("2343");
                        item.CurveParameterForMainLine.StepWidthNarrowing = 2;
                        item.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
                        item.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
                        item.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;
                        item.Key = Key16.Parse("34300");
                        item.ItemColor = new DataColor("#ff80c0c0");
                        tableShapeLine.AddOrSet(item);
                    }
                    {
                        // 34301 is the bind-off sub line that follows 34300. It has the same
                        // settings as the piece 51 sub lines, including the -3 cm width.
                        var item = tableShapeLine.CreateItem();
                        item.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
                        item.IsDynamicLineFunction = true;
                        item.LineSteppingXInStitches = 0;
                        item.LineSteppingYInStitches = 0;
                        item.LineSizeXInStitches = 0;
                        item.LineSizeYInStitches = 0;
                        item.LineSizeXInCm = -3;
                        item.LineSizeYInCm = 0;
                        item.StitchDensityKey = Key16.Parse("1");
                        item.IsInsertedByBindOffForSubLine = true;
                        item.IsSteppingFactorFixedForSubLine = true;
                        item.Key = Key16.Parse("34301");
                        item.ItemColor = new DataColor("#ffa4ffa4");
                        tableShapeLine.AddOrSet(item);
                    }
                    {
                        // 34400 is the RightHalf copy of 34300 at the partner point 2344.
                        var item = tableShapeLine.CreateItem();
                        item.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
                        item.LineLocationForMainLine = LineLocation.RightHalf;
                        item.LineSteppingXInStitches = 0;
                        item.LineSteppingYInStitches = 0;
                        item.SteppingFactor = 0;
                        item.LineSizeXInStitches = -62;
                        item.LineSizeYInStitches = 75;
                        item.LineSizeXInCm = -18.2;
                        item.LineSizeYInCm = 19.7368421052632;
                        item.SteppingFactorHandKnitting = 0;
                        item.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                        item.IsDynamicLineFunction = true;
                        item.GradingPointKey = Key16.Parse("2344");
                        item.CurveParameterForMainLine.StepWidthNarrowing = 2;
                        item.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
                        item.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
                        item.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;
                        item.Key = Key16.Parse("34400");
                        item.ItemColor = new DataColor("#ffff40c0");
                        tableShapeLine.AddOrSet(item);
                    }
                    {
                        // 34401 is the RightHalf sub line, matching 34301 except for location and
                        // colour.
                        var item = tableShapeLine.CreateItem();
                        item.LineLocationForMainLine = LineLocation.RightHalf;
                        item.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
                        item.IsDynamicLineFunction = true;
                        item.LineSteppingXInStitches = 0;
                        item.LineSteppingYInStitches = 0;
                        item.LineSizeXInStitches = 0;
                        item.LineSizeYInStitches = 0;
                        item.LineSizeXInCm = -3;
                        item.LineSizeYInCm = 0;
                        item.StitchDensityKey = Key16.Parse("1");
                        item.IsInsertedByBindOffForSubLine = true;
                        item.IsSteppingFactorFixedForSubLine = true;
                        item.Key = Key16.Parse("34401");
                        item.ItemColor = new DataColor("#ffc0c0ff");
                        tableShapeLine.AddOrSet(item);
                    }
                    {
                        // On this piece 34100 is a straight AngularInsideForm line at 2341, not a
                        // narrowing line as on piece 51. It sets LineSteppingYInStitches to 38 and
                        // never sets SteppingFactor, which therefore keeps CreateItem's value. The
                        // piece 51 straight lines set SteppingFactor to 0 and stepping to 0.
                        var item = tableShapeLine.CreateItem();
                        item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                        item.LineSteppingXInStitches = 0;
                        item.LineSteppingYInStitches = 38;
                        item.LineSizeXInStitches = -3;
                        item.LineSizeYInStitches = 0;
                        item.LineSizeXInCm = -1;
                        item.LineSizeYInCm = 0;
                        item.SteppingFactorHandKnitting = 0;
                        item.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                        item.GradingPointKey = Key16.Parse("2341");
                        item.Key = Key16.Parse("34100");
                        item.ItemColor = new DataColor("#ffc04000");
                        tableShapeLine.AddOrSet(item);
                    }
                    {
                        // 34200 is the RightHalf copy of this piece's 34100 at 2342, with the same
                        // Y stepping of 38.
                        var item = tableShapeLine.CreateItem();
                        item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                        item.LineLocationForMainLine = LineLocation.RightHalf;
                        item.LineSteppingXInStitches = 0;
                        item.LineSteppingYInStitches = 38;
                        item.LineSizeXInStitches = -3;
                        item.LineSizeYInStitches = 0;
                        item.LineSizeXInCm = -1;
                        item.LineSizeYInCm = 0;
                        item.SteppingFactorHandKnitting = 0;
                        item.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                        item.GradingPointKey = Key16.Parse("2342");
                        item.Key = Key16.Parse("34200");
                        item.ItemColor = new DataColor("#ff8c632b");
                        tableShapeLine.AddOrSet(item);
                    }

                }
                else
                {
                    // This branch is reached only after Any found a piece 52 shape in size M, so
                    // the shape found here is not null.
                    var singleShape = sizeM.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 52);
                    var newShapeElement = singleShape.BaseShapeElement;

                    // The anchor rule is the same as for piece 51. For example, with existing keys
                    // [34300, 34400] the anchor is 34400, because 34400 % 200 == 0 while 34300 %
                    // 200 == 100.
                    var insertkey = newShapeElement.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
                    // The three left lines are inserted against that one anchor with false, so
                    // their final order follows InsertShapeLineKey.
                    newShapeElement.InsertShapeLineKey(new Key16(34300), insertkey, false);
                    newShapeElement.InsertShapeLineKey(new Key16(34301), insertkey, false);
                    newShapeElement.InsertShapeLineKey(new Key16(34100), insertkey, false);

                    // The three RightHalf lines are appended at the end, in the same order as for
                    // a new piece 52 shape.
                    newShapeElement.AddShapeLineKey(new Key16(34400));
                    newShapeElement.AddShapeLineKey(new Key16(34401));
                    newShapeElement.AddShapeLineKey(new Key16(34200));

                    // The rows below match the piece 52 new-shape branch key for key, and both
                    // copies must be kept in step.
                    var tableShapeLine = singleShape.TableShapeLine;

                    {
                        // This is 34300 again, the narrowing line at 2343 with the decimal
                        // centimetre sizes.
                        var item = tableShapeLine.CreateItem();
                        item.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
                        item.LineSteppingXInStitches = 0;
                        item.LineSteppingYInStitches = 0;
                        item.SteppingFactor = 0;
                        item.LineSizeXInStitches = -62;
                        item.LineSizeYInStitches = 75;
                        item.LineSizeXInCm = -18.2;
                        item.LineSizeYInCm = 19.7368421052632;
                        item.SteppingFactorHandKnitting = 0;
                        item.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                        item.IsDynamicLineFunction = true;
                        item.GradingPointKey = Key16.Parse("2343");
                        item.CurveParameterForMainLine.StepWidthNarrowing = 2;
                        item.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
                        item.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
                        item.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;
                        item.Key = Key16.Parse("34300");
                        item.ItemColor = new DataColor("#ff80c0c0");
                        tableShapeLine.AddOrSet(item);
                    }
                    {
                        // This is 34301 again, the bind-off sub line.
                        var item = tableShapeLine.CreateItem();
                        item.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
                        item.IsDynamicLineFunction = true;
                        item.LineSteppingXInStitches = 0;
                        item.LineSteppingYInStitches = 0;
                        item.LineSizeXInStitches = 0;
                        item.LineSizeYInStitches = 0;
                        item.LineSizeXInCm = -3;
                        item.LineSizeYInCm = 0;
                        item.StitchDensityKey = Key16.Parse("1");
                        item.IsInsertedByBindOffForSubLine = true;
                        item.IsSteppingFactorFixedForSubLine = true;
                        item.Key = Key16.Parse("34301");
                        item.ItemColor = new DataColor("#ffa4ffa4");
                        tableShapeLine.AddOrSet(item);
                    }
                    {
                        // This is 34400 again, the RightHalf narrowing line at 2344.
                        var item = tableShapeLine.CreateItem();
                        item.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
                        item.LineLocationForMainLine = LineLocation.RightHalf;
                        item.LineSteppingXInStitches = 0;
                        item.LineSteppingYInStitches = 0;
                        item.SteppingFactor = 0;
                        item.LineSizeXInStitches = -62;
                        item.LineSizeYInStitches = 75;
                        item.LineSizeXInCm = -18.2;
                        item.LineSizeYInCm = 19.7368421052632;
                        item.SteppingFactorHandKnitting = 0;
                        item.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                        item.IsDynamicLineFunction = true;
                        item.GradingPointKey = Key16.Parse("2344");
                        item.CurveParameterForMainLine.StepWidthNarrowing = 2;
                        item.CurveParameterForMainLine.IsCurveBindOffAllowed = true;
                        item.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
                        item.CurveParameterForMainLine.IsFixedBindOffWidthInStitches = true;
                        item.Key = Key16.Parse("34400");
                        item.ItemColor = new DataColor("#ffff40c0");
                        tableShapeLine.AddOrSet(item);
                    }
                    {
                        // This is 34401 again, the RightHalf sub line.
                        var item = tableShapeLine.CreateItem();
                        item.LineLocationForMainLine = LineLocation.RightHalf;
                        item.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
                        item.IsDynamicLineFunction = true;
                        item.LineSteppingXInStitches = 0;
                        item.LineSteppingYInStitches = 0;
                        item.LineSizeXInStitches = 0;
                        item.LineSizeYInStitches = 0;
                        item.LineSizeXInCm = -3;
                        item.LineSizeYInCm = 0;
                        item.StitchDensityKey = Key16.Parse("1");
                        item.IsInsertedByBindOffForSubLine = true;
                        item.IsSteppingFactorFixedForSubLine = true;
                        item.Key = Key16.Parse("34401");
                        item.ItemColor = new DataColor("#ffc0c0ff");
                        tableShapeLine.AddOrSet(item);
                    }
                    {
                        // This is 34100 again, the straight line at 2341 with Y stepping 38 and
                        // SteppingFactor left unset.
                        var item = tableShapeLine.CreateItem();
                        item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                        item.LineSteppingXInStitches = 0;
                        item.LineSteppingYInStitches = 38;
                        item.LineSizeXInStitches = -3;
                        item.LineSizeYInStitches = 0;
                        item.LineSizeXInCm = -1;
                        item.LineSizeYInCm = 0;
                        item.SteppingFactorHandKnitting = 0;
                        item.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                        item.GradingPointKey = Key16.Parse("2341");
                        item.Key = Key16.Parse("34100");
                        item.ItemColor = new DataColor("#ffc04000");
                        tableShapeLine.AddOrSet(item);
                    }
                    {
                        // This is 34200 again, the RightHalf straight line at 2342.
                        var item = tableShapeLine.CreateItem();
                        item.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                        item.LineLocationForMainLine = LineLocation.RightHalf;
                        item.LineSteppingXInStitches = 0;
                        item.LineSteppingYInStitches = 38;
                        item.LineSizeXInStitches = -3;
                        item.LineSizeYInStitches = 0;
                        item.LineSizeXInCm = -1;
                        item.LineSizeYInCm = 0;
                        item.SteppingFactorHandKnitting = 0;
                        item.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                        item.GradingPointKey = Key16.Parse("2342");
                        item.Key = Key16.Parse("34200");
                        item.ItemColor = new DataColor("#ff8c632b");
                        tableShapeLine.AddOrSet(item);
                    }
                }
            }

            #endregion

        }
    }
}
