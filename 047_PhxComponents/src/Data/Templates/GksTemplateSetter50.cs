/*
 * Fills a shape collection with a fixed pattern template: one size, its grading tables, and the
 * shape lines and marks of three fabric pieces. The single method first writes the selected size
 * id and the measurement, formula, dimensioning, grading point and fabric piece rows into
 * shapeData.Grading. It then finds or creates the size and works on the single shapes inside it.
 * Rows refer to one another only through Key16 values, such as a formula naming measurement 5700
 * or a shape line naming grading point 1363, so a changed key must be changed in every table that
 * names it. Every row is built the same way: CreateItem on a table, set its fields, then AddOrSet
 * on that same table.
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
    /// GuidAttribute gives this class a fixed GUID, so a template class copied from this one would
    /// carry the same value unless it is given its own.
    /// </summary>
    [Guid("df4e421f-e6cf-4002-9ffd-46ff4eb84682")]
    public sealed class GksTemplateSetter50 :
        IGksTemplateSetter
    {        
        /// <summary>
        /// Writes the whole template in one pass and reads back only two things: the size lookup
        /// and the existing single shapes of pieces 51 and 52. All Grading table rows are added
        /// before any size or single shape is touched. By the time the shape lines and marks near
        /// the end name grading point keys such as 1363, 11301 or 65474, those points are already
        /// in the grading point table.
        /// </summary>
        public void SetTemplateData(IShapeCollection shapeData)
        {
            // This size id appears again as a literal in every per-size record below and in the
            // size lookup and creation near the end. Change all occurrences together, or the
            // per-size records will point at a size that the lookup neither finds nor creates.
            shapeData.Grading.SelectedShapeSizeId = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            // There is one measurement row, keyed 5700. Formula 18200 reads it as [M5700], and
            // dimensioning row 5752 uses it through MeasurementKey.
            ITableRefMeasurement tableMeasurements = shapeData.Grading.TableMeasurement;
            {
                // The row reaches the table only through AddOrSet at the end of the block, after
                // its fields and its per-size record are set. Every block in this method follows
                // the same create, fill, store order.
                var tableItem = tableMeasurements.CreateItem();
                tableItem.IsPrintOut = true;
                tableItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                // Key 5700 is named as [M5700] in formula 18200 and as the MeasurementKey of
                // dimensioning row 5752, so renaming it means updating both places.
                tableItem.Key = Key16.Parse("5700");
                tableItem.Description = "gid:{27c87e65-03f1-45f2-a909-0c2ca49123a0}";
                // The per-size value is a separate record created from the row. It is tied to the
                // size id, given its length, and attached before AddOrSet, so the stored row
                // already holds it. For the selected size, this gives measurement 5700 a length of
                // 7.0 cm.
                ISizeSpecificMeasurementOrFormulaData measurementOrFormulaData = tableItem.CreateSizeSpecificMeasurementOrFormulaData();
                measurementOrFormulaData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                measurementOrFormulaData.LengthInCm = 7.0;
                tableItem.AddSizeSpecificMeasurementOrFormulaData(measurementOrFormulaData);
                tableMeasurements.AddOrSet(tableItem);
            }
            // In each formula row, FormulaExpression names other rows in square brackets: M for a
            // measurement key and F for a formula key. UsedMeasurementOrFormula lists the same
            // references, with measurement set to true for M terms and false for F terms. The
            // [P...] terms have no entry in that list.
            ITableRefFormula tableFormulas = shapeData.Grading.TableFormula;

            {
                // Formula rows repeat the layout of the measurement row: ShapeTypeControlId, key,
                // a description string, and one per-size record for the selected size.
                var tableItem = tableFormulas.CreateItem();
                // Formula 16500 is twice 18200 plus twice 18300. For example, if those two
                // evaluate to 10 and 12, the result is 10*2 + 12*2 = 44. This row is stored before
                // the 18200 and 18300 rows it names.
                tableItem.FormulaExpression = "[F18200]*2+[F18300]*2";
                // The reference list matches the expression term for term, in the order the terms
                // appear: formula 18200 first, then formula 18300.
                tableItem.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[]
                {
                    new UsedMeasurementOrFormulaReference(
                        measurement:false,
                        new Key16(18200)),
                    new UsedMeasurementOrFormulaReference(
                        measurement:false,
                        new Key16(18300)),
                };
                tableItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                // Dimensioning row 16561 uses this formula through its FormulaKey.
                tableItem.Key = Key16.Parse("16500");
                tableItem.Description = "gid:{23b25722-92bb-448f-9078-2a7b43669c98}";
                ISizeSpecificMeasurementOrFormulaData measurementOrFormulaData = tableItem.CreateSizeSpecificMeasurementOrFormulaData();
                measurementOrFormulaData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                // All three formula rows store -1.0 as their per-size length, unlike the 7.0
                // stored for measurement 5700.
                measurementOrFormulaData.LengthInCm = -1.0;
                tableItem.AddSizeSpecificMeasurementOrFormulaData(measurementOrFormulaData);
                tableFormulas.AddOrSet(tableItem);
            }
            {
                var tableItem = tableFormulas.CreateItem();
                // Formula 18200 takes the root of the sum of squares of [M5700] and
                // ([M5600]-[F16400])/2, adds half of [F16400], then subtracts the [P0.4] term.
                // Worked through: with [M5700] = 7 and a half-difference of 24, the root is
                // Sqrt(49 + 576) = 25, so the result is 25 + [F16400]/2 less [P0.4].
                tableItem.FormulaExpression = "Sqrt(Pow([M5700],2)+Pow(([M5600]-[F16400])/2,2))+[F16400]/2-[P0.4]";
                // The list has one entry per bracketed M or F reference in the expression, in
                // order. That is why 16400 appears twice: the expression uses [F16400] twice. Keep
                // this list in step with the expression whenever the expression changes.
                tableItem.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[]
                {
                    new UsedMeasurementOrFormulaReference(
                        measurement:true,
                        new Key16(5700)),
                    new UsedMeasurementOrFormulaReference(
                        measurement:true,
                        new Key16(5600)),
                    new UsedMeasurementOrFormulaReference(
                        measurement:false,
                        new Key16(16400)),
                    new UsedMeasurementOrFormulaReference(
                        measurement:false,
                        new Key16(16400)),
                };
                tableItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                // Key 18200 is read as [F18200] by formula 16500 above.
                tableItem.Key = Key16.Parse("18200");
                tableItem.Description = "gid:{b319a93d-f588-4c7e-932c-182abff9b6cf}";
                ISizeSpecificMeasurementOrFormulaData measurementOrFormulaData = tableItem.CreateSizeSpecificMeasurementOrFormulaData();
                measurementOrFormulaData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                measurementOrFormulaData.LengthInCm = -1.0;
                tableItem.AddSizeSpecificMeasurementOrFormulaData(measurementOrFormulaData);
                tableFormulas.AddOrSet(tableItem);
            }
            {
                var tableItem = tableFormulas.CreateItem();
                // Built like formula 18200, but from [M5800] and [F16100], ending with [P0.3]. For
                // instance, [M5800] = 5 with a half-difference of 12 gives Sqrt(25 + 144) = 13,
                // before [F16100]/2 is added and [P0.3] is subtracted.
                tableItem.FormulaExpression = "Sqrt(Pow([M5800],2)+Pow(([M5600]-[F16100])/2,2))+[F16100]/2-[P0.3]";
                // Again one entry per reference in expression order, with 16100 listed twice to
                // match its two uses.
                tableItem.UsedMeasurementOrFormula = new UsedMeasurementOrFormulaReference[]
                {
                    new UsedMeasurementOrFormulaReference(
                        measurement:true,
                        new Key16(5800)),
                    new UsedMeasurementOrFormulaReference(
                        measurement:true,
                        new Key16(5600)),
                    new UsedMeasurementOrFormulaReference(
                        measurement:false,
                        new Key16(16100)),
                    new UsedMeasurementOrFormulaReference(
                        measurement:false,
                        new Key16(16100)),
                };
                tableItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                // Key 18300 is read by formula 16500 as [F18300].
                tableItem.Key = Key16.Parse("18300");
                tableItem.Description = "gid:{0c75f80a-b397-4da8-998d-f74b41b9a9c0}";
                ISizeSpecificMeasurementOrFormulaData measurementOrFormulaData = tableItem.CreateSizeSpecificMeasurementOrFormulaData();
                measurementOrFormulaData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                measurementOrFormulaData.LengthInCm = -1.0;
                tableItem.AddSizeSpecificMeasurementOrFormulaData(measurementOrFormulaData);
                tableFormulas.AddOrSet(tableItem);
            }

            // Each dimensioning row ties one measurement or formula to one or more start/end pairs
            // of grading points on one fabric piece. In every row, the key is the referenced key
            // plus the FabricPieceKey: 16400 + 52 = 16452, 5700 + 52 = 5752, 7600 + 61 = 7661,
            // 16500 + 61 = 16561 and 6200 + 61 = 6261. The two rows keyed by a formula set
            // IsHorizontal; the three keyed by a measurement leave it unset.
            ITableRefDimensioning tableDimensionings = shapeData.Grading.TableDimensioning;
            {
                // Row 16452 references formula 16400 on piece 52 and holds a single segment.
                var tableItem = tableDimensionings.CreateItem();
                tableItem.IsHorizontal = true;
                tableItem.FabricPieceKey = Key16.Parse("52");
                tableItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                tableItem.Key = Key16.Parse("16452");
                tableItem.FormulaKey = Key16.Parse("16400");
                // As with the measurement rows, each dimensioning row gets a size-specific record
                // bound to the size id before its segments are added. No length is set on this
                // record.
                ISizeSpecificDimensioningData dimensioningData = tableItem.CreateSizeSpecificDimensioningData();
                dimensioningData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                tableItem.AddSizeSpecificDimensioningData(dimensioningData);
                {
                    // Each concrete segment runs from a start grading point to an end grading
                    // point, with a Factor and an Offset. Here the ends are 2363 and 2364, which
                    // mirror each other in the grading point table below.
                    IConcreteDimensioningData item = tableItem.CreateConcreteDimensioningData();
                    item.StartGradingPointKey = Key16.Parse("2363");
                    item.EndGradingPointKey = Key16.Parse("2364");
                    item.Factor = 1.0;
                    item.Offset = 4.0;
                    tableItem.AddConcreteDimensioningData(item);
                }
                tableDimensionings.AddOrSet(tableItem);
            }
            {
                // Row 5752 has two segments that share start point 2352 and end at 2364 and 2362,
                // each with Factor 1.0 and Offset 4.0.
                var tableItem = tableDimensionings.CreateItem();
                tableItem.FabricPieceKey = Key16.Parse("52");
                tableItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                tableItem.Key = Key16.Parse("5752");
                tableItem.MeasurementKey = Key16.Parse("5700");
                ISizeSpecificDimensioningData dimensioningData = tableItem.CreateSizeSpecificDimensioningData();
                dimensioningData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                tableItem.AddSizeSpecificDimensioningData(dimensioningData);
                {
                    IConcreteDimensioningData item = tableItem.CreateConcreteDimensioningData();
                    item.StartGradingPointKey = Key16.Parse("2352");
                    item.EndGradingPointKey = Key16.Parse("2364");
                    item.Factor = 1.0;
                    item.Offset = 4.0;
                    tableItem.AddConcreteDimensioningData(item);
                }
                {
                    IConcreteDimensioningData item = tableItem.CreateConcreteDimensioningData();
                    item.StartGradingPointKey = Key16.Parse("2352");
                    item.EndGradingPointKey = Key16.Parse("2362");
                    item.Factor = 1.0;
                    item.Offset = 4.0;
                    tableItem.AddConcreteDimensioningData(item);
                }
                tableDimensionings.AddOrSet(tableItem);
            }
            {
                // Row 7661 links measurement 7600 to one segment on piece 61, from 11304 to 11306,
                // with Offset 5.0.
                var tableItem = tableDimensionings.CreateItem();
                tableItem.FabricPieceKey = Key16.Parse("61");
                tableItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                tableItem.Key = Key16.Parse("7661");
                tableItem.MeasurementKey = Key16.Parse("7600");
                ISizeSpecificDimensioningData dimensioningData = tableItem.CreateSizeSpecificDimensioningData();
                dimensioningData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                tableItem.AddSizeSpecificDimensioningData(dimensioningData);
                {
                    IConcreteDimensioningData item = tableItem.CreateConcreteDimensioningData();
                    item.StartGradingPointKey = Key16.Parse("11304");
                    item.EndGradingPointKey = Key16.Parse("11306");
                    item.Factor = 1.0;
                    item.Offset = 5.0;
                    tableItem.AddConcreteDimensioningData(item);
                }
                tableDimensionings.AddOrSet(tableItem);
            }
            {
                // Row 16561 holds three segments, one for each mirrored pair of piece 61 points:
                // 11301–11302 with Offset -4.0, 11303–11304 with 6.0, and 11305–11306 with 10.0.
                // All three use Factor 1.0, so the offsets are the only difference between them.
                var tableItem = tableDimensionings.CreateItem();
                tableItem.IsHorizontal = true;
                tableItem.FabricPieceKey = Key16.Parse("61");
                tableItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                tableItem.Key = Key16.Parse("16561");
                tableItem.FormulaKey = Key16.Parse("16500");
                ISizeSpecificDimensioningData dimensioningData = tableItem.CreateSizeSpecificDimensioningData();
                dimensioningData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                tableItem.AddSizeSpecificDimensioningData(dimensioningData);
                {
                    IConcreteDimensioningData item = tableItem.CreateConcreteDimensioningData();
                    item.StartGradingPointKey = Key16.Parse("11301");
                    item.EndGradingPointKey = Key16.Parse("11302");
                    item.Factor = 1.0;
                    item.Offset = -4.0;
                    tableItem.AddConcreteDimensioningData(item);
                }
                {
                    IConcreteDimensioningData item = tableItem.CreateConcreteDimensioningData();
                    item.StartGradingPointKey = Key16.Parse("11303");
                    item.EndGradingPointKey = Key16.Parse("11304");
                    item.Factor = 1.0;
                    item.Offset = 6.0;
                    tableItem.AddConcreteDimensioningData(item);
                }
                {
                    IConcreteDimensioningData item = tableItem.CreateConcreteDimensioningData();
                    item.StartGradingPointKey = Key16.Parse("11305");
                    item.EndGradingPointKey = Key16.Parse("11306");
                    item.Factor = 1.0;
                    item.Offset = 10.0;
                    tableItem.AddConcreteDimensioningData(item);
                }
                tableDimensionings.AddOrSet(tableItem);
            }
            {
                // Row 6261 fans out from point 11301 to 11305, 11307 and 11308, each segment with
                // Factor 1.0 and Offset -4.0.
                var tableItem = tableDimensionings.CreateItem();
                tableItem.FabricPieceKey = Key16.Parse("61");
                tableItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                tableItem.Key = Key16.Parse("6261");
                tableItem.MeasurementKey = Key16.Parse("6200");
                ISizeSpecificDimensioningData dimensioningData = tableItem.CreateSizeSpecificDimensioningData();
                dimensioningData.ShapeSizeId = new Guid("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
                tableItem.AddSizeSpecificDimensioningData(dimensioningData);
                {
                    IConcreteDimensioningData item = tableItem.CreateConcreteDimensioningData();
                    item.StartGradingPointKey = Key16.Parse("11301");
                    item.EndGradingPointKey = Key16.Parse("11305");
                    item.Factor = 1.0;
                    item.Offset = -4.0;
                    tableItem.AddConcreteDimensioningData(item);
                }
                {
                    IConcreteDimensioningData item = tableItem.CreateConcreteDimensioningData();
                    item.StartGradingPointKey = Key16.Parse("11301");
                    item.EndGradingPointKey = Key16.Parse("11307");
                    item.Factor = 1.0;
                    item.Offset = -4.0;
                    tableItem.AddConcreteDimensioningData(item);
                }
                {
                    IConcreteDimensioningData item = tableItem.CreateConcreteDimensioningData();
                    item.StartGradingPointKey = Key16.Parse("11301");
                    item.EndGradingPointKey = Key16.Parse("11308");
                    item.Factor = 1.0;
                    item.Offset = -4.0;
                    tableItem.AddConcreteDimensioningData(item);
                }
                tableDimensionings.AddOrSet(tableItem);
            }

            // Each grading point row names its fabric piece and holds zero or more dependencies,
            // made with CreateDependency and attached with AddDependency. Keys follow the piece:
            // 136x on piece 51, 236x on piece 52, and 113xx plus 65474 on piece 61. Fourteen of
            // the eighteen points name a partner through a Mirror dependency on the vertical axis,
            // and each partner names them back.
            ITableRefGradingPoint tableGradingPoints = shapeData.Grading.TableGradingPoint;
            {
                var tableItem = tableGradingPoints.CreateItem();
                tableItem.FabricPieceKey = Key16.Parse("51");
                {
                    // The dependency is created with its kind, given an orientation and a partner
                    // key, and only then attached, so the row holds a complete dependency when
                    // AddOrSet stores it. Point 1363 mirrors 1364, and 1364 mirrors 1363 further
                    // down.
                    IGradingPointDependencyRef dependencyRef = tableItem.CreateDependency(GradingPointDependendyKind.Mirror);
                    dependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                    dependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("1364");
                    tableItem.AddDependency(dependencyRef);
                }
                tableItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                tableItem.Key = Key16.Parse("1363");
                tableGradingPoints.AddOrSet(tableItem);
            }
            {
                var tableItem = tableGradingPoints.CreateItem();
                tableItem.FabricPieceKey = Key16.Parse("51");
                {
                    IGradingPointDependencyRef dependencyRef = tableItem.CreateDependency(GradingPointDependendyKind.Mirror);
                    dependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                    dependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("1366");
                    tableItem.AddDependency(dependencyRef);
                }
                tableItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                tableItem.Key = Key16.Parse("1365");
                tableGradingPoints.AddOrSet(tableItem);
            }
            {
                var tableItem = tableGradingPoints.CreateItem();
                tableItem.FabricPieceKey = Key16.Parse("51");
                {
                    IGradingPointDependencyRef dependencyRef = tableItem.CreateDependency(GradingPointDependendyKind.Mirror);
                    dependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                    dependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("1363");
                    tableItem.AddDependency(dependencyRef);
                }
                tableItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                tableItem.Key = Key16.Parse("1364");
                tableGradingPoints.AddOrSet(tableItem);
            }
            {
                // Point 1366 mirrors 1365. With it in place, every piece 51 point has a mirror
                // partner on the same piece.
                var tableItem = tableGradingPoints.CreateItem();
                tableItem.FabricPieceKey = Key16.Parse("51");
                {
                    IGradingPointDependencyRef dependencyRef = tableItem.CreateDependency(GradingPointDependendyKind.Mirror);
                    dependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                    dependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("1365");
                    tableItem.AddDependency(dependencyRef);
                }
                tableItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                tableItem.Key = Key16.Parse("1366");
                tableGradingPoints.AddOrSet(tableItem);
            }
            {
                // Piece 52 follows the same layout: 2363 pairs with 2364, and 2361 pairs with
                // 2362. Segment 2363–2364 of dimensioning row 16452 spans the first of these
                // pairs.
                var tableItem = tableGradingPoints.CreateItem();
                tableItem.FabricPieceKey = Key16.Parse("52");
                {
                    IGradingPointDependencyRef dependencyRef = tableItem.CreateDependency(GradingPointDependendyKind.Mirror);
                    dependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                    dependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("2364");
                    tableItem.AddDependency(dependencyRef);
                }
                tableItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                tableItem.Key = Key16.Parse("2363");
                tableGradingPoints.AddOrSet(tableItem);
            }
            {
                var tableItem = tableGradingPoints.CreateItem();
                tableItem.FabricPieceKey = Key16.Parse("52");
                {
                    IGradingPointDependencyRef dependencyRef = tableItem.CreateDependency(GradingPointDependendyKind.Mirror);
                    dependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                    dependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("2362");
                    tableItem.AddDependency(dependencyRef);
                }
                tableItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                tableItem.Key = Key16.Parse("2361");
                tableGradingPoints.AddOrSet(tableItem);
            }
            {
                var tableItem = tableGradingPoints.CreateItem();
                tableItem.FabricPieceKey = Key16.Parse("52");
                {
                    IGradingPointDependencyRef dependencyRef = tableItem.CreateDependency(GradingPointDependendyKind.Mirror);
                    dependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                    dependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("2363");
                    tableItem.AddDependency(dependencyRef);
                }
                tableItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                tableItem.Key = Key16.Parse("2364");
                tableGradingPoints.AddOrSet(tableItem);
            }
            {
                var tableItem = tableGradingPoints.CreateItem();
                tableItem.FabricPieceKey = Key16.Parse("52");
                {
                    IGradingPointDependencyRef dependencyRef = tableItem.CreateDependency(GradingPointDependendyKind.Mirror);
                    dependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                    dependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("2361");
                    tableItem.AddDependency(dependencyRef);
                }
                tableItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                tableItem.Key = Key16.Parse("2362");
                tableGradingPoints.AddOrSet(tableItem);
            }
            {
                // Point 65474 is the only grading point set to OriginKind.Direct. Instead of a
                // mirror, it has a Position dependency on 11301. Shape mark 1 on piece 61 is
                // placed at this point with the same origin kind.
                var tableItem = tableGradingPoints.CreateItem();
                tableItem.FabricPieceKey = Key16.Parse("61");
                tableItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                tableItem.OriginKind = OriginKind.Direct;
                {
                    IGradingPointDependencyRef dependencyRef = tableItem.CreateDependency(GradingPointDependendyKind.Position);
                    dependencyRef.KindPositionGradingPoint = Key16.Parse("11301");
                    tableItem.AddDependency(dependencyRef);
                }
                tableItem.Key = Key16.Parse("65474");
                tableGradingPoints.AddOrSet(tableItem);
            }
            {
                // Point 11301 has two dependencies: a mirror of 11302 and a Position dependency on
                // 65474, so 11301 and 65474 each name the other by position.
                var tableItem = tableGradingPoints.CreateItem();
                tableItem.FabricPieceKey = Key16.Parse("61");
                {
                    IGradingPointDependencyRef dependencyRef = tableItem.CreateDependency(GradingPointDependendyKind.Mirror);
                    dependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                    dependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("11302");
                    tableItem.AddDependency(dependencyRef);
                }
                tableItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                {
                    IGradingPointDependencyRef dependencyRef = tableItem.CreateDependency(GradingPointDependendyKind.Position);
                    dependencyRef.KindPositionGradingPoint = Key16.Parse("65474");
                    tableItem.AddDependency(dependencyRef);
                }
                tableItem.Key = Key16.Parse("11301");
                tableGradingPoints.AddOrSet(tableItem);
            }
            {
                var tableItem = tableGradingPoints.CreateItem();
                tableItem.FabricPieceKey = Key16.Parse("61");
                {
                    IGradingPointDependencyRef dependencyRef = tableItem.CreateDependency(GradingPointDependendyKind.Mirror);
                    dependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                    dependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("11304");
                    tableItem.AddDependency(dependencyRef);
                }
                tableItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                tableItem.Key = Key16.Parse("11303");
                tableGradingPoints.AddOrSet(tableItem);
            }
            {
                var tableItem = tableGradingPoints.CreateItem();
                tableItem.FabricPieceKey = Key16.Parse("61");
                {
                    IGradingPointDependencyRef dependencyRef = tableItem.CreateDependency(GradingPointDependendyKind.Mirror);
                    dependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                    dependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("11301");
                    tableItem.AddDependency(dependencyRef);
                }
                tableItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                tableItem.Key = Key16.Parse("11302");
                tableGradingPoints.AddOrSet(tableItem);
            }
            {
                var tableItem = tableGradingPoints.CreateItem();
                tableItem.FabricPieceKey = Key16.Parse("61");
                {
                    IGradingPointDependencyRef dependencyRef = tableItem.CreateDependency(GradingPointDependendyKind.Mirror);
                    dependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                    dependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("11303");
                    tableItem.AddDependency(dependencyRef);
                }
                tableItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                tableItem.Key = Key16.Parse("11304");
                tableGradingPoints.AddOrSet(tableItem);
            }
            {
                // Points 11305 and 11306 are the third mirror pair on piece 61; they appear in
                // segments of dimensioning rows 7661, 16561 and 6261.
                var tableItem = tableGradingPoints.CreateItem();
                tableItem.FabricPieceKey = Key16.Parse("61");
                {
                    IGradingPointDependencyRef dependencyRef = tableItem.CreateDependency(GradingPointDependendyKind.Mirror);
                    dependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                    dependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("11306");
                    tableItem.AddDependency(dependencyRef);
                }
                tableItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                tableItem.Key = Key16.Parse("11305");
                tableGradingPoints.AddOrSet(tableItem);
            }
            {
                var tableItem = tableGradingPoints.CreateItem();
                tableItem.FabricPieceKey = Key16.Parse("61");
                {
                    IGradingPointDependencyRef dependencyRef = tableItem.CreateDependency(GradingPointDependendyKind.Mirror);
                    dependencyRef.Orientation = GradingPointDependencyOrientation.OnVerticalAxis;
                    dependencyRef.KindMirrorGradingPointMirrored = Key16.Parse("11305");
                    tableItem.AddDependency(dependencyRef);
                }
                tableItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                tableItem.Key = Key16.Parse("11306");
                tableGradingPoints.AddOrSet(tableItem);
            }
            {
                var tableItem = tableGradingPoints.CreateItem();
                tableItem.FabricPieceKey = Key16.Parse("61");
                tableItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                tableItem.Key = Key16.Parse("11307");
                tableGradingPoints.AddOrSet(tableItem);
            }
            {
                var tableItem = tableGradingPoints.CreateItem();
                tableItem.FabricPieceKey = Key16.Parse("61");
                tableItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                tableItem.Key = Key16.Parse("11308");
                tableGradingPoints.AddOrSet(tableItem);
            }
            {
                var tableItem = tableGradingPoints.CreateItem();
                tableItem.FabricPieceKey = Key16.Parse("61");
                tableItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                tableItem.Key = Key16.Parse("11310");
                tableGradingPoints.AddOrSet(tableItem);
            }

            // This method adds one fabric piece row, keyed 61. That key matches the FabricPieceKey
            // of the piece 61 dimensioning and grading point rows, and of the single shape built
            // at the end. Pieces 51 and 52 get no row here; their single shapes are looked up in
            // the size instead.
            ITableRefFabricPiece tableFabricPieces = shapeData.Grading.TableFabricPiece;
            {
                var tableItem = tableFabricPieces.CreateItem();
                tableItem.ShapeKind = SingleShapeKind.JacquardPiece;
                tableItem.PositionAtBody = SingleShapePositionAtBody.Front;
                tableItem.ShapeTypeControlId = Guid.Parse("c7f2d339-b3a8-4122-9e8e-b33a28f7b109");
                // The vertical reference is point 11303, one of the piece's own mirrored grading
                // points.
                tableItem.VerticalReferenceGradingPointKey = Key16.Parse("11303");
                tableItem.LinkingRowStitchLengthKey = Key16.Parse("4200");
                tableItem.LinkingRowPosition = LinkingRowPositionKind.Left;
                // The protection rows, the fill element, and later the bind-off and mark knitting
                // elements are all given as UnionKeKeyOrId values parsed from GUID strings, not as
                // Key16 keys.
                tableItem.ProtectionRowsRef.WithCombKnittingElementOrNeedleAction =
                    UnionKeKeyOrId.Parse("89daf70e-31a5-471b-acd0-0c801bcc22b1");
                tableItem.ProtectionRowsRef.WithoutCombKnittingElementOrNeedleAction =
                    UnionKeKeyOrId.Parse("bc9b7399-2988-4d39-b70c-bdb283586409");
                tableItem.FillKnittingElementOrNeedleAction = 
                    UnionKeKeyOrId.Parse("2d8cf4ba-6604-4f39-aeac-216c032b581c");
                // Keep key 61 in step with the FabricPieceKey set on the single shape created
                // below and on the grading rows above.
                tableItem.Key = Key16.Parse("61");
                tableItem.Name = "gid:{933953e6-e20e-4230-9eb8-803adc0381a0}";
                tableFabricPieces.AddOrSet(tableItem);
            }

            #region ShapeSizesAndShapeData 

            // Looks up the size by the same id as the selected size. When none matches, a size
            // named "M" is created, marked as base and given that id, so the lookup and the
            // per-size records above agree on one id. When the size already exists, it is reused
            // and its IsBase flag is left as it was.
            var shapeSize = shapeData.ShapeSizes.FirstOrDefault(size => size.Id == Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8"));
            if (shapeSize is null)
            {
                shapeSize = shapeData.CreateShapeSize("M");
                shapeSize.IsBase = true;
                shapeSize.Id = Guid.Parse("6010c7e4-e9b8-4079-98f4-7ae8c32312a8");
            }

            {
                // Piece 51's single shape must already be in the size. FirstOrDefault yields null
                // when no single shape has fabric piece key 51, and reading BaseShapeElement on
                // null throws NullReferenceException. The piece 52 block below has the same
                // precondition.
                ISingleShapeData singleShape = shapeSize.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 51);
                IShapeElementData shapeElement = singleShape.BaseShapeElement;
                // The anchor for both inserts is the first shape line key that is a multiple of
                // 200. For example, 30200 qualifies (30200 % 200 = 0) while 30100 does not
                // (remainder 100). If no key qualifies, k1 is default(Key16) and both inserts
                // receive that value.
                Key16 k1 = shapeElement.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
                // Keys 36300 and 36500 are inserted at anchor k1; these are the rows below that
                // leave LineLocationForMainLine unset. The RightHalf rows 36400 and 36600 go in
                // through AddShapeLineKey instead.
                shapeElement.InsertShapeLineKey(new Key16(36300), k1);
                shapeElement.InsertShapeLineKey(new Key16(36500), k1);
                shapeElement.AddShapeLineKey(new Key16(36400));
                shapeElement.AddShapeLineKey(new Key16(36600));
                // Rows go into this single shape's TableShapeLine. The piece 52 block below uses
                // the same keys, 36300 and 36400, in its own shape's table.
                ITableRefShapeLine shapeLineTable = singleShape.TableShapeLine;
                {
                    // This is a narrowing J-curve at grading point 1363: -8 by -9 stitches and
                    // -2.169 cm in each direction, with stepping zeroed and curve step parameters
                    // of 2. Its partner 36400 below matches it except for RightHalf, grading point
                    // 1364 and colour.
                    var tableItem = shapeLineTable.CreateItem();
                    tableItem.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
                    tableItem.LineSteppingXInStitches = 0;
                    tableItem.LineSteppingYInStitches = 0;
                    tableItem.SteppingFactor = 0;
                    tableItem.LineSizeXInStitches = -8;
                    tableItem.LineSizeYInStitches = -9;
                    tableItem.LineSizeXInCm = -2.169;
                    tableItem.LineSizeYInCm = -2.169;
                    tableItem.SteppingFactorHandKnitting = 0;
                    tableItem.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                    tableItem.IsDynamicLineFunction = true;
                    tableItem.GradingPointKey = Key16.Parse("1363");
                    tableItem.CurveParameterForMainLine.StepWidthNarrowing = 2;
                    tableItem.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
                    tableItem.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
                    tableItem.Key = Key16.Parse("36300");
                    // The left and right lines of each piece 51 pair are given different ItemColor
                    // strings.
                    tableItem.ItemColor = new DataColor("#ffc04000");
                    shapeLineTable.AddOrSet(tableItem);
                }
                {
                    // RightHalf counterpart of 36300, placed at 1364, the mirror partner of 1363.
                    var tableItem = shapeLineTable.CreateItem();
                    tableItem.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
                    tableItem.LineLocationForMainLine = LineLocation.RightHalf;
                    tableItem.LineSteppingXInStitches = 0;
                    tableItem.LineSteppingYInStitches = 0;
                    tableItem.SteppingFactor = 0;
                    tableItem.LineSizeXInStitches = -8;
                    tableItem.LineSizeYInStitches = -9;
                    tableItem.LineSizeXInCm = -2.169;
                    tableItem.LineSizeYInCm = -2.169;
                    tableItem.SteppingFactorHandKnitting = 0;
                    tableItem.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                    tableItem.IsDynamicLineFunction = true;
                    tableItem.GradingPointKey = Key16.Parse("1364");
                    tableItem.CurveParameterForMainLine.StepWidthNarrowing = 2;
                    tableItem.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
                    tableItem.CurveParameterForMainLine.MinStepHeightAtEnd = 2;
                    tableItem.Key = Key16.Parse("36400");
                    tableItem.ItemColor = new DataColor("#ff8c632b");
                    shapeLineTable.AddOrSet(tableItem);
                }
                {
                    // Bind-off line at 1365: -12 stitches and -4.0 cm in X, with no Y extent. Its
                    // right-half counterpart, 36600, is placed at 1366.
                    var tableItem = shapeLineTable.CreateItem();
                    tableItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    tableItem.LineSteppingXInStitches = 0;
                    tableItem.LineSteppingYInStitches = 0;
                    tableItem.SteppingFactor = 0;
                    tableItem.LineSizeXInStitches = -12;
                    tableItem.LineSizeYInStitches = 0;
                    tableItem.LineSizeXInCm = -4.0;
                    tableItem.LineSizeYInCm = 0.0;
                    tableItem.SteppingFactorHandKnitting = 0;
                    tableItem.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
                    tableItem.IsDynamicLineFunction = true;
                    tableItem.BindOffKnittingElement = UnionKeKeyOrId.Parse("ae9bad31-0736-454a-b00b-976460f0585b");
                    tableItem.GradingPointKey = Key16.Parse("1365");
                    tableItem.Key = Key16.Parse("36500");
                    tableItem.ItemColor = new DataColor("#ffc04000");
                    shapeLineTable.AddOrSet(tableItem);
                }
                {
                    // RightHalf counterpart of 36500 at 1366. All four bind-off rows in this
                    // method (36500, 36600, 36100 and 36200) use the same bind-off knitting
                    // element.
                    var tableItem = shapeLineTable.CreateItem();
                    tableItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    tableItem.LineLocationForMainLine = LineLocation.RightHalf;
                    tableItem.LineSteppingXInStitches = 0;
                    tableItem.LineSteppingYInStitches = 0;
                    tableItem.SteppingFactor = 0;
                    tableItem.LineSizeXInStitches = -12;
                    tableItem.LineSizeYInStitches = 0;
                    tableItem.LineSizeXInCm = -4.0;
                    tableItem.LineSizeYInCm = 0.0;
                    tableItem.SteppingFactorHandKnitting = 0;
                    tableItem.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
                    tableItem.IsDynamicLineFunction = true;
                    tableItem.BindOffKnittingElement = UnionKeKeyOrId.Parse("ae9bad31-0736-454a-b00b-976460f0585b");
                    tableItem.GradingPointKey = Key16.Parse("1366");
                    tableItem.Key = Key16.Parse("36600");
                    tableItem.ItemColor = new DataColor("#ff8c632b");
                    shapeLineTable.AddOrSet(tableItem);
                }
            }
            {
                // Same steps for piece 52, with the same null precondition and the same
                // multiple-of-200 anchor. Here the inserted keys are 36300 and 36100, and the keys
                // added with AddShapeLineKey are 36400 and 36200.
                ISingleShapeData singleShape = shapeSize.SingleShapes.FirstOrDefault(siSh => siSh.FabricPieceKey.Key == 52);
                IShapeElementData shapeElement = singleShape.BaseShapeElement;
                Key16 k1 = shapeElement.ShapeLineKeys.FirstOrDefault(k => k.Key % 200 == 0);
                shapeElement.InsertShapeLineKey(new Key16(36300), k1);
                shapeElement.InsertShapeLineKey(new Key16(36100), k1);
                shapeElement.AddShapeLineKey(new Key16(36400));
                shapeElement.AddShapeLineKey(new Key16(36200));
                ITableRefShapeLine shapeLineTable = singleShape.TableShapeLine;
                {
                    // Piece 52's J-curves are -10 by -10 stitches, with cm values of -2.5 and
                    // -2.0. MinStepHeightAtEnd is 4 here, where piece 51 uses 2.
                    var tableItem = shapeLineTable.CreateItem();
                    tableItem.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
                    tableItem.LineSteppingXInStitches = 0;
                    tableItem.LineSteppingYInStitches = 0;
                    tableItem.SteppingFactor = 0;
                    tableItem.LineSizeXInStitches = -10;
                    tableItem.LineSizeYInStitches = -10;
                    tableItem.LineSizeXInCm = -2.5;
                    tableItem.LineSizeYInCm = -2.0;
                    tableItem.SteppingFactorHandKnitting = 0;
                    tableItem.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                    tableItem.IsDynamicLineFunction = true;
                    tableItem.GradingPointKey = Key16.Parse("2363");
                    tableItem.CurveParameterForMainLine.StepWidthNarrowing = 2;
                    tableItem.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
                    tableItem.CurveParameterForMainLine.MinStepHeightAtEnd = 4;
                    tableItem.Key = Key16.Parse("36300");
                    tableItem.ItemColor = new DataColor("#ff80c0c0");
                    shapeLineTable.AddOrSet(tableItem);
                }
                {
                    // Counterpart of piece 52's 36300 at 2364, differing only in line location,
                    // grading point, key and colour.
                    var tableItem = shapeLineTable.CreateItem();
                    tableItem.ShapeCurveTypeForMainLine = ShapeCurveType.JCurve;
                    tableItem.LineLocationForMainLine = LineLocation.RightHalf;
                    tableItem.LineSteppingXInStitches = 0;
                    tableItem.LineSteppingYInStitches = 0;
                    tableItem.SteppingFactor = 0;
                    tableItem.LineSizeXInStitches = -10;
                    tableItem.LineSizeYInStitches = -10;
                    tableItem.LineSizeXInCm = -2.5;
                    tableItem.LineSizeYInCm = -2.0;
                    tableItem.SteppingFactorHandKnitting = 0;
                    tableItem.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                    tableItem.IsDynamicLineFunction = true;
                    tableItem.GradingPointKey = Key16.Parse("2364");
                    tableItem.CurveParameterForMainLine.StepWidthNarrowing = 2;
                    tableItem.CurveParameterForMainLine.MinStepHeightNarrowing = 2;
                    tableItem.CurveParameterForMainLine.MinStepHeightAtEnd = 4;
                    tableItem.Key = Key16.Parse("36400");
                    tableItem.ItemColor = new DataColor("#ffff40c0");
                    shapeLineTable.AddOrSet(tableItem);
                }
                {
                    // The piece 52 bind-off rows set LineSteppingYInStitches to 38. Unlike the
                    // other rows in these two blocks, they never set SteppingFactor, so it keeps
                    // whatever value CreateItem gives.
                    var tableItem = shapeLineTable.CreateItem();
                    tableItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    tableItem.LineSteppingXInStitches = 0;
                    tableItem.LineSteppingYInStitches = 38;
                    tableItem.LineSizeXInStitches = -8;
                    tableItem.LineSizeYInStitches = 0;
                    tableItem.LineSizeXInCm = -2.8;
                    tableItem.LineSizeYInCm = 0.0;
                    tableItem.SteppingFactorHandKnitting = 0;
                    tableItem.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
                    tableItem.IsDynamicLineFunction = true;
                    tableItem.BindOffKnittingElement = UnionKeKeyOrId.Parse("ae9bad31-0736-454a-b00b-976460f0585b");
                    tableItem.GradingPointKey = Key16.Parse("2361");
                    tableItem.Key = Key16.Parse("36100");
                    tableItem.ItemColor = new DataColor("#ffc04000");
                    shapeLineTable.AddOrSet(tableItem);
                }
                {
                    // Right-half bind-off at 2362, matching 36100 except for location, grading
                    // point, key and colour.
                    var tableItem = shapeLineTable.CreateItem();
                    tableItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    tableItem.LineLocationForMainLine = LineLocation.RightHalf;
                    tableItem.LineSteppingXInStitches = 0;
                    tableItem.LineSteppingYInStitches = 38;
                    tableItem.LineSizeXInStitches = -8;
                    tableItem.LineSizeYInStitches = 0;
                    tableItem.LineSizeXInCm = -2.8;
                    tableItem.LineSizeYInCm = 0.0;
                    tableItem.SteppingFactorHandKnitting = 0;
                    tableItem.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
                    tableItem.IsDynamicLineFunction = true;
                    tableItem.BindOffKnittingElement = UnionKeKeyOrId.Parse("ae9bad31-0736-454a-b00b-976460f0585b");
                    tableItem.GradingPointKey = Key16.Parse("2362");
                    tableItem.Key = Key16.Parse("36200");
                    tableItem.ItemColor = new DataColor("#ff8c632b");
                    shapeLineTable.AddOrSet(tableItem);
                }
            }
            {
                // Piece 61 is created rather than looked up. A new single shape is made in the
                // size and given a base element, a dimension of 150 by 190, grading input type and
                // fabric piece key 61. CreateBaseShapeElement runs before BaseShapeElement is
                // read, so the shape line keys below go onto the element it made.
                var singleShape = shapeData.CreateNewSingleShape(shapeSize);
                singleShape.CreateBaseShapeElement();
                singleShape.SetDimension(150, 190);
                singleShape.ShapeInputType = ShapeInputType.Grading;
                singleShape.FabricPieceKey = Key16.Parse("61");
                IShapeElementData shapeElement = singleShape.BaseShapeElement;
                // The element is marked NotMirrored. The key list adds the four lines without a
                // LineLocation first (30100, 30300, 30500, 30700), then the five RightHalf lines
                // (30200, 30400, 30600, 30800, 31000).
                shapeElement.GeometryMirrorType = MirrorKind.NotMirrored;
                shapeElement.AddShapeLineKey(new Key16(30100));
                shapeElement.AddShapeLineKey(new Key16(30300));
                shapeElement.AddShapeLineKey(new Key16(30500));
                shapeElement.AddShapeLineKey(new Key16(30700));
                shapeElement.AddShapeLineKey(new Key16(30200));
                shapeElement.AddShapeLineKey(new Key16(30400));
                shapeElement.AddShapeLineKey(new Key16(30600));
                shapeElement.AddShapeLineKey(new Key16(30800));
                shapeElement.AddShapeLineKey(new Key16(31000));
                // Every piece 61 line keeps its stitch and cm values in a 3 to 1 ratio: 72
                // stitches to 24.0 cm, 15 to 5.0, 171 to 57.0, and -48 to -16.0. Change both
                // values together to keep that pattern.
                ITableRefShapeLine tableShapeLine = singleShape.TableShapeLine;
                {
                    var tableItem = tableShapeLine.CreateItem();
                    tableItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    tableItem.LineSteppingXInStitches = 72;
                    tableItem.LineSteppingYInStitches = 0;
                    tableItem.LineSizeXInStitches = 72;
                    tableItem.LineSizeYInStitches = 0;
                    tableItem.LineSizeXInCm = 24.0;
                    tableItem.LineSizeYInCm = 0.0;
                    tableItem.SteppingFactorHandKnitting = 0;
                    tableItem.IsDynamicLineFunction = true;
                    tableItem.GradingPointKey = Key16.Parse("11301");
                    tableItem.Key = Key16.Parse("30100");
                    // Each piece 61 row sets the fade-out width and filling, the stitch-length
                    // border widths, and the border keys explicitly, all to the same values.
                    tableItem.FadeOut.Width = 0;
                    tableItem.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                    tableItem.StitchLengthBorderWidthFront = 0;
                    tableItem.StitchLengthBorderWidthRear = 0;
                    tableItem.StitchLengthBorderKeyFront = Key16.Empty;
                    tableItem.StitchLengthBorderKeyRear = Key16.Empty;
                    tableShapeLine.AddOrSet(tableItem);
                }
                {
                    var tableItem = tableShapeLine.CreateItem();
                    tableItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    tableItem.LineSteppingXInStitches = 0;
                    tableItem.LineSteppingYInStitches = 15;
                    tableItem.LineSizeXInStitches = 0;
                    tableItem.LineSizeYInStitches = 15;
                    tableItem.LineSizeXInCm = 0.0;
                    tableItem.LineSizeYInCm = 5.0;
                    tableItem.SteppingFactorHandKnitting = 0;
                    tableItem.IsDynamicLineFunction = true;
                    tableItem.GradingPointKey = Key16.Parse("11303");
                    tableItem.IsStartForMainLine = true;
                    tableItem.Key = Key16.Parse("30300");
                    tableItem.FadeOut.Width = 0;
                    tableItem.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                    tableItem.StitchLengthBorderWidthFront = 0;
                    tableItem.StitchLengthBorderWidthRear = 0;
                    tableItem.StitchLengthBorderKeyFront = Key16.Empty;
                    tableItem.StitchLengthBorderKeyRear = Key16.Empty;
                    tableShapeLine.AddOrSet(tableItem);
                }
                {
                    // Right-half copy of 30100 at the mirrored point 11302. From this row on,
                    // every piece 61 row also sets an ItemColor.
                    var tableItem = tableShapeLine.CreateItem();
                    tableItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    tableItem.LineLocationForMainLine = LineLocation.RightHalf;
                    tableItem.LineSteppingXInStitches = 72;
                    tableItem.LineSteppingYInStitches = 0;
                    tableItem.LineSizeXInStitches = 72;
                    tableItem.LineSizeYInStitches = 0;
                    tableItem.LineSizeXInCm = 24.0;
                    tableItem.LineSizeYInCm = 0.0;
                    tableItem.SteppingFactorHandKnitting = 0;
                    tableItem.IsDynamicLineFunction = true;
                    tableItem.GradingPointKey = Key16.Parse("11302");
                    tableItem.Key = Key16.Parse("30200");
                    tableItem.ItemColor = new DataColor("#ffffffa4");
                    tableItem.FadeOut.Width = 0;
                    tableItem.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                    tableItem.StitchLengthBorderWidthFront = 0;
                    tableItem.StitchLengthBorderWidthRear = 0;
                    tableItem.StitchLengthBorderKeyFront = Key16.Empty;
                    tableItem.StitchLengthBorderKeyRear = Key16.Empty;
                    tableShapeLine.AddOrSet(tableItem);
                }
                {
                    var tableItem = tableShapeLine.CreateItem();
                    tableItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    tableItem.LineLocationForMainLine = LineLocation.RightHalf;
                    tableItem.LineSteppingXInStitches = 0;
                    tableItem.LineSteppingYInStitches = 15;
                    tableItem.LineSizeXInStitches = 0;
                    tableItem.LineSizeYInStitches = 15;
                    tableItem.LineSizeXInCm = 0.0;
                    tableItem.LineSizeYInCm = 5.0;
                    tableItem.SteppingFactorHandKnitting = 0;
                    tableItem.IsDynamicLineFunction = true;
                    tableItem.GradingPointKey = Key16.Parse("11304");
                    tableItem.IsStartForMainLine = true;
                    tableItem.Key = Key16.Parse("30400");
                    tableItem.ItemColor = new DataColor("#ffffffa4");
                    tableItem.FadeOut.Width = 0;
                    tableItem.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                    tableItem.StitchLengthBorderWidthFront = 0;
                    tableItem.StitchLengthBorderWidthRear = 0;
                    tableItem.StitchLengthBorderKeyFront = Key16.Empty;
                    tableItem.StitchLengthBorderKeyRear = Key16.Empty;
                    tableShapeLine.AddOrSet(tableItem);
                }
                {
                    var tableItem = tableShapeLine.CreateItem();
                    tableItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    tableItem.LineSteppingXInStitches = 0;
                    tableItem.LineSteppingYInStitches = 171;
                    tableItem.LineSizeXInStitches = 0;
                    tableItem.LineSizeYInStitches = 171;
                    tableItem.LineSizeXInCm = 0.0;
                    tableItem.LineSizeYInCm = 57.0;
                    tableItem.SteppingFactorHandKnitting = 0;
                    tableItem.IsDynamicLineFunction = true;
                    tableItem.GradingPointKey = Key16.Parse("11305");
                    tableItem.Key = Key16.Parse("30500");
                    tableItem.ItemColor = new DataColor("#ff4040e0");
                    tableItem.FadeOut.Width = 0;
                    tableItem.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                    tableItem.StitchLengthBorderWidthFront = 0;
                    tableItem.StitchLengthBorderWidthRear = 0;
                    tableItem.StitchLengthBorderKeyFront = Key16.Empty;
                    tableItem.StitchLengthBorderKeyRear = Key16.Empty;
                    tableShapeLine.AddOrSet(tableItem);
                }
                {
                    // Right-half copy of 30500 at 11306.
                    var tableItem = tableShapeLine.CreateItem();
                    tableItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    tableItem.LineLocationForMainLine = LineLocation.RightHalf;
                    tableItem.LineSteppingXInStitches = 0;
                    tableItem.LineSteppingYInStitches = 171;
                    tableItem.LineSizeXInStitches = 0;
                    tableItem.LineSizeYInStitches = 171;
                    tableItem.LineSizeXInCm = 0.0;
                    tableItem.LineSizeYInCm = 57.0;
                    tableItem.SteppingFactorHandKnitting = 0;
                    tableItem.IsDynamicLineFunction = true;
                    tableItem.GradingPointKey = Key16.Parse("11306");
                    tableItem.Key = Key16.Parse("30600");
                    tableItem.ItemColor = new DataColor("#ff408080");
                    tableItem.FadeOut.Width = 0;
                    tableItem.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                    tableItem.StitchLengthBorderWidthFront = 0;
                    tableItem.StitchLengthBorderWidthRear = 0;
                    tableItem.StitchLengthBorderKeyFront = Key16.Empty;
                    tableItem.StitchLengthBorderKeyRear = Key16.Empty;
                    tableShapeLine.AddOrSet(tableItem);
                }
                {
                    // The last three lines each run -48 stitches along X with
                    // ShapeLineFunctionType.WithoutFunction, and they leave IsDynamicLineFunction
                    // unset, unlike the six piece 61 rows above.
                    var tableItem = tableShapeLine.CreateItem();
                    tableItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    tableItem.LineSteppingXInStitches = -48;
                    tableItem.LineSteppingYInStitches = 0;
                    tableItem.LineSizeXInStitches = -48;
                    tableItem.LineSizeYInStitches = 0;
                    tableItem.LineSizeXInCm = -16.0;
                    tableItem.LineSizeYInCm = 0.0;
                    tableItem.SteppingFactorHandKnitting = 0;
                    tableItem.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                    tableItem.GradingPointKey = Key16.Parse("11307");
                    // Links mark 10001 to this line. The mark row itself is added to the mark
                    // table after the line that names it, and its key must match the key used
                    // here.
                    tableItem.AddShapeMarkKey(Key16.Parse("10001"));
                    tableItem.Key = Key16.Parse("30700");
                    tableItem.ItemColor = new DataColor("#ffc04000");
                    tableItem.FadeOut.Width = 0;
                    tableItem.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                    tableItem.StitchLengthBorderWidthFront = 0;
                    tableItem.StitchLengthBorderWidthRear = 0;
                    tableItem.StitchLengthBorderKeyFront = Key16.Empty;
                    tableItem.StitchLengthBorderKeyRear = Key16.Empty;
                    tableShapeLine.AddOrSet(tableItem);
                }
                {
                    var tableItem = tableShapeLine.CreateItem();
                    tableItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    tableItem.LineLocationForMainLine = LineLocation.RightHalf;
                    tableItem.LineSteppingXInStitches = -48;
                    tableItem.LineSteppingYInStitches = 0;
                    tableItem.LineSizeXInStitches = -48;
                    tableItem.LineSizeYInStitches = 0;
                    tableItem.LineSizeXInCm = -16.0;
                    tableItem.LineSizeYInCm = 0.0;
                    tableItem.SteppingFactorHandKnitting = 0;
                    tableItem.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                    tableItem.GradingPointKey = Key16.Parse("11308");
                    tableItem.Key = Key16.Parse("30800");
                    tableItem.ItemColor = new DataColor("#ff8c632b");
                    tableItem.FadeOut.Width = 0;
                    tableItem.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                    tableItem.StitchLengthBorderWidthFront = 0;
                    tableItem.StitchLengthBorderWidthRear = 0;
                    tableItem.StitchLengthBorderKeyFront = Key16.Empty;
                    tableItem.StitchLengthBorderKeyRear = Key16.Empty;
                    tableShapeLine.AddOrSet(tableItem);
                }
                {
                    var tableItem = tableShapeLine.CreateItem();
                    tableItem.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
                    tableItem.LineLocationForMainLine = LineLocation.RightHalf;
                    tableItem.LineSteppingXInStitches = -48;
                    tableItem.LineSteppingYInStitches = 0;
                    tableItem.LineSizeXInStitches = -48;
                    tableItem.LineSizeYInStitches = 0;
                    tableItem.LineSizeXInCm = -16.0;
                    tableItem.LineSizeYInCm = 0.0;
                    tableItem.SteppingFactorHandKnitting = 0;
                    tableItem.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                    tableItem.GradingPointKey = Key16.Parse("11310");
                    tableItem.AddShapeMarkKey(Key16.Parse("10002"));
                    tableItem.Key = Key16.Parse("31000");
                    tableItem.ItemColor = new DataColor("#ff8c632b");
                    tableItem.FadeOut.Width = 0;
                    tableItem.FadeOut.FillingKnittingElementKeyOrId = UnionKeKeyOrId.Parse("00000000-0000-0000-0000-000000000000");
                    tableItem.StitchLengthBorderWidthFront = 0;
                    tableItem.StitchLengthBorderWidthRear = 0;
                    tableItem.StitchLengthBorderKeyFront = Key16.Empty;
                    tableItem.StitchLengthBorderKeyRear = Key16.Empty;
                    tableShapeLine.AddOrSet(tableItem);
                }
                ITableRefShapeMark tableShapeMarkings = singleShape.TableShapeMark;
                {
                    // Mark 1 sets no ShapeMarkKind, and no shape line lists its key. It is tied
                    // only to grading point 65474, with MarkContentKind.KnittingElement.
                    var tableItem = tableShapeMarkings.CreateItem();
                    tableItem.GradingPointKey = Key16.Parse("65474");
                    tableItem.MarkContentKind = MarkContentKind.KnittingElement;
                    tableItem.OriginPointAllSizes = OriginKind.Direct;
                    tableItem.Key = Key16.Parse("1");
                    tableShapeMarkings.AddOrSet(tableItem);
                }
                {
                    var tableItem = tableShapeMarkings.CreateItem();
                    tableItem.ShapeMarkKind = ShapeMarkKind.LineDependend;
                    tableItem.PositionAtShapeLine = ShapeMarkLinePos.AtEndPosition;
                    tableItem.KnittingElement =
                        UnionKeKeyOrId.Parse("7818be39-6538-4128-8113-5dd8aca12807");
                    tableItem.OffsetInUnitAtShapeLine = new Position<double>(0.3, 0.0);
                    tableItem.GradingPointKey = Key16.Parse("0");
                    tableItem.OffsetInStitchesAtShapeLine = new Position<int>(1, 0);
                    tableItem.Key = Key16.Parse("10001");
                    tableItem.Alignment = ShapeSideAnchor.RightTop;
                    tableShapeMarkings.AddOrSet(tableItem);
                }
                {
                    // Mark 10002 matches 10001 except that it sits at the start position of its
                    // line, 31000.
                    var tableItem = tableShapeMarkings.CreateItem();
                    tableItem.ShapeMarkKind = ShapeMarkKind.LineDependend;
                    tableItem.PositionAtShapeLine = ShapeMarkLinePos.AtStartPosition;
                    tableItem.KnittingElement =
                        UnionKeKeyOrId.Parse("7818be39-6538-4128-8113-5dd8aca12807");
                    tableItem.OffsetInUnitAtShapeLine = new Position<double>(0.3, 0.0);
                    tableItem.GradingPointKey = Key16.Parse("0");
                    tableItem.OffsetInStitchesAtShapeLine = new Position<int>(1, 0);
                    tableItem.Key = Key16.Parse("10002");
                    tableItem.Alignment = ShapeSideAnchor.RightTop;
                    tableShapeMarkings.AddOrSet(tableItem);
                }
            }
            #endregion
        }
    }
}
